/*
 * Maps named ROM offsets to integers for each cartridge region and version. Each region-version
 * pair's property resource is loaded on first use and cached in a static dictionary. romLoaded
 * reads the region and version bytes from the ROM, accepts the ROM only when a non-empty table
 * exists for that pair, and makes that pair current. Lookups try the current or given pair first,
 * then the default table for USA version 0, and return 0 if both miss. All state is static and
 * shared across the program.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Globalization;
using Ralrator.ProjectFiles;

namespace Ralrator
{
	public class RegionSettings
	{

        /// <summary>
        /// Dictionary key for one cartridge; two keys are equal when both the region object and the
        /// version byte match.
        /// </summary>
        public class RomVersion{
            public RegionEnum region;
            public byte version;

            public RomVersion(RegionEnum region, byte version)
            {
                this.region = region;
                this.version = version;
            }

            public override bool Equals(object obj){
                if(obj is RomVersion){
                    RomVersion rv = (RomVersion)obj;
                    return region == rv.region && version == rv.version;
                }
                return false;
            }

            public override int GetHashCode() {
                // Example: USA (1) version 0 hashes to 256, and version 2 to 258; regions compare
                // by reference, which works because each RegionEnum exists once as a static field.
                return ((region.RomValue*256)+version).GetHashCode();
            }

        }

        public class RegionEnum
        {
            private byte romValue;
            private String name;

            /// <summary>
            /// The private constructor limits the regions to the static fields below.
            /// </summary>
            private RegionEnum(byte romValue, String name)
            {
                this.romValue = romValue;
                this.name = name;
            }

            public static RegionEnum UNKNOWN = new RegionEnum(255, "Unknown");
            public static RegionEnum JAPAN = new RegionEnum(0, "Japan");
            public static RegionEnum USA = new RegionEnum(1, "USA");
            public static RegionEnum AUS_EURO = new RegionEnum(2, "Australia/Europe");
            public static RegionEnum SWEDEN = new RegionEnum(3, "Sweden");
            public static RegionEnum FINLAND = new RegionEnum(4, "Finland");
            public static RegionEnum DENMARK = new RegionEnum(5, "Denmark");
            public static RegionEnum FRANCE = new RegionEnum(6, "France");
            public static RegionEnum HOLLAND = new RegionEnum(7, "Holland");
            public static RegionEnum SPAIN = new RegionEnum(8, "Spain");
            public static RegionEnum GERM_AUS_SWIT = new RegionEnum(9, "Germany/Austria/Switzerland");
            public static RegionEnum ITALY = new RegionEnum(10, "Italy");
            public static RegionEnum CHINA = new RegionEnum(11, "China");
            public static RegionEnum INDONESIA = new RegionEnum(12, "Indonesia");
            public static RegionEnum KOREA = new RegionEnum(13, "Korea");

            public static RegionEnum[] values = new RegionEnum[]{UNKNOWN,JAPAN, USA, AUS_EURO, SWEDEN, FINLAND, DENMARK, FRANCE, HOLLAND, SPAIN, GERM_AUS_SWIT, ITALY, CHINA, INDONESIA, KOREA };
            /// <summary>
            /// Searches values in order by ROM byte; a byte that matches no entry yields UNKNOWN.
            /// </summary>
            public static RegionEnum getByRomValue(byte romValue){
                foreach (RegionEnum region in values){
                    if (region.romValue == romValue){
                        return region;
                    }
                }
                return UNKNOWN;
            }

            public byte RomValue
            {
                get { return romValue; }
            }

            public String Name
            {
                get { return name; }
            }


        }

        private static RegionEnum regionDefault = RegionEnum.USA;
        private static byte versionDefault = 0;
        private static RomVersion defaultVersion = new RomVersion(regionDefault,versionDefault);
        /// <summary>
        /// Until setCurrentRegion runs, lookups use the default USA version 0 table.
        /// </summary>
        private static RomVersion romVersion =  defaultVersion;

        private static Dictionary<RomVersion, Dictionary<String, int>> offsets = new Dictionary<RomVersion, Dictionary<String, int>>();


        public static RegionEnum LOADED_REGION
        {
            get { return RegionSettings.romVersion.region; } 
        }

        public static byte LOADED_VERSION
        {
            get { return RegionSettings.romVersion.version; }
        }


        public static int getValue(String name, RegionEnum specificRegion, byte specificVersion)
        {
            RomVersion rvSpecific = new RomVersion(specificRegion, specificVersion);
            // parseFile either adds an entry for this key or throws, so the indexing below finds
            // it.
            if (!offsets.ContainsKey(rvSpecific)){
                parseFile(rvSpecific);
            }
            if (offsets[rvSpecific].ContainsKey(name))
            {
                return offsets[rvSpecific][name];
            }

            //default loading?
            if (!offsets.ContainsKey(defaultVersion))
            {
                parseFile(defaultVersion);
            }

            if (offsets[defaultVersion].ContainsKey(name))
            {
                return offsets[defaultVersion][name];
            }

            // A name found in neither table yields 0.
            return 0;
        }

        public static int getValue(String name, RegionEnum specificRegion)
        {
            return getValue(name, specificRegion, 0);
        }

        public static void setCurrentRegion(RegionEnum value, byte version)
        {
            // Only records the pair; its table is parsed the next time getValue needs it.
            RegionSettings.romVersion = new RomVersion(value, version);
        }

        /// <summary>
        /// Same lookup as the overload above, but it uses the pair set by setCurrentRegion or
        /// romLoaded.
        /// </summary>
        public static int getValue(String name)
        {
            if (!offsets.ContainsKey(romVersion))
            {
                parseFile(romVersion);
            }

            if (offsets[romVersion].ContainsKey(name))
            {
                return offsets[romVersion][name];
            }

            //default loading?
            if (!offsets.ContainsKey(defaultVersion))
            {
                parseFile(defaultVersion);
            }

            if (offsets[defaultVersion].ContainsKey(name))
            {
                return offsets[defaultVersion][name];
            }

            return 0;
        }

        public static Boolean romLoaded(RomContainedFile rom)
        {
            // Reads the region byte and the version byte at these fixed ROM offsets.
            rom.Seek(66009);
            byte value = rom.ReadByte();

            rom.Seek(66011);
            byte version = rom.ReadByte();

            RomVersion rv = new RomVersion(RegionEnum.getByRomValue(value), version);

            if (!offsets.ContainsKey(rv))
            {
                parseFile(rv);
            }


            // A resource that parses to no keys also counts as unsupported, and the current region
            // is left unchanged.
            if (!offsets.ContainsKey(rv) || offsets[rv].Count==0)
            {
                LoggingServer.log("Unsupported ROM: Region: " + rv.region.Name+" Version: "+version);
                return false;
            }
            LoggingServer.log("Processing supported ROM: Region: " + rv.region.Name + " Version: " + version);

            setCurrentRegion(RegionEnum.getByRomValue(value),version);

            return true;
        }

        private static void parseFile(RomVersion version)
        {
            // Example: USA version 0 reads offsets1_0.properties.
            String resourceName = "offsets" + version.region.RomValue + "_" + version.version+".properties";
            Dictionary<String, String> values = new PropertyFileReader().readPropertyResourceFile(resourceName);

            Dictionary<String, int> parsed = new Dictionary<string, int>();
            foreach (String key in values.Keys)
            {
                String value = values[key];
                // Values that start with 0x are parsed as hex, so 0x1F gives 31; other values are
                // parsed as decimal. A malformed value makes int.Parse throw before anything is
                // cached.
                if (value.StartsWith("0x"))
                {
                    int hexValue = int.Parse(value.Replace("0x", ""), System.Globalization.NumberStyles.AllowHexSpecifier);
                    parsed.Add(key, hexValue);
                }
                else
                {
                    int normalValue = int.Parse(value);
                    parsed.Add(key, normalValue);
                }
                
            }

            // Add throws on a pair that is already present; every caller parses only pairs that
            // are not yet in offsets.
            offsets.Add(version, parsed);
        }
	}
}
