/*
 * Stores the display settings of all 64 maps as one project file entry and reads them back.
 * Writing lays out a version byte of 1 followed by 64 fixed records in list order. Reading checks
 * that version and walks the same field order, so the reader and the writer must be changed
 * together. Both sides map the five transparency setting objects to codes 0 to 4 with the same
 * table.
 */
using System;
using System.Collections.Generic;
using Ralrator.fullmap;
using System.IO;

namespace Ralrator.ProjectFiles
{
    public class DisplaySettingsContainedFile : ContainedFile
    {

        public DisplaySettingsContainedFile(String name, byte[] data)
        {
            this.data = data;
            this.filename = name;
            this.id = 1;
        }

        /// <summary>
        /// The list must hold at least 64 entries, because generateData indexes 0 through 63 and
        /// the list indexer throws for a shorter list; entries past 63 are not written.
        /// </summary>
        public DisplaySettingsContainedFile(List<DisplaySettings> ds)
        {
            this.filename = "displaysettings";
            this.id = 1;
            this.generateData(ds);
        }

        /// <summary>
        /// Returns null for any version other than 1, so callers must check the result before using
        /// the list.
        /// </summary>
        public List<DisplaySettings> decodeSettings()
        {
            return DeSerialize();
        }

        private List<DisplaySettings> DeSerialize()
        {

            MemoryStream ms = new MemoryStream(this.data);

            BinaryReader br = new BinaryReader(ms);

            List<DisplaySettings> settings = new List<DisplaySettings>();

            // Truncated data makes BinaryReader throw EndOfStreamException here or inside the
            // loop, except for ReadBytes, which returns a shorter array at the end of the stream.
            byte version = br.ReadByte();
            if (version == 1)
            {
                // Each record takes 24 bytes: three colour bytes, eight flags of one byte each,
                // mosaic level, transparency mode, transparency type code, the over-sprites flag
                // and 9 bytes of original data.
                for (int i = 0; i < 64; i++)
                {
                    DisplaySettings setting = new DisplaySettings();
                    setting.backgroundRed = br.ReadByte();
                    setting.backgroundGreen = br.ReadByte();
                    setting.backgroundBlue = br.ReadByte();
                    setting.enableLayer1 = br.ReadBoolean();
                    setting.enableLayer2 = br.ReadBoolean();
                    setting.enableLayer3 = br.ReadBoolean();
                    setting.enableLayer4 = br.ReadBoolean();
                    setting.enableSprites = br.ReadBoolean();
                    setting.mosaicLayer1 = br.ReadBoolean();
                    setting.mosaicLayer2 = br.ReadBoolean();
                    setting.mosaicLayer3 = br.ReadBoolean();
                    setting.mosaicLevel = br.ReadByte();
                    setting.transparencyMode = br.ReadByte();
                    // Codes map 0 to NONE, 1 to LAYER1, 2 to LAYER2, 3 to SPRITES_OVER_LAYER1 and
                    // 4 to SPRITES_OVER_LAYER2; any other code leaves the field as the new
                    // DisplaySettings set it.
                    byte type = br.ReadByte();
                    switch (type)
                    {
                        case 0:
                            setting.transparencySettings = TransparencySettingsEnum.NONE;
                            break;
                        case 1:
                            setting.transparencySettings = TransparencySettingsEnum.LAYER1;
                            break;
                        case 2:
                            setting.transparencySettings = TransparencySettingsEnum.LAYER2;
                            break;
                        case 3:
                            setting.transparencySettings = TransparencySettingsEnum.SPRITES_OVER_LAYER1;
                            break;
                        case 4:
                            setting.transparencySettings = TransparencySettingsEnum.SPRITES_OVER_LAYER2;
                            break;
                    }
                    setting.transparentOverSprites = br.ReadBoolean();
                    // The 9 raw bytes are carried through unchanged so that generateData can write
                    // them back as they are.
                    setting.originalData = br.ReadBytes(9);
                    settings.Add(setting);
                }
            }
            else
            {
                // Version not recognized.
                return null;
            }


            return settings;


        }

        private void generateData( List<DisplaySettings> ds)
        {

            LoggingServer.logDebug("Writing display settings.","project");
            // The buffer is sized exactly: 1 version byte plus 64 records of 24 bytes gives 1537
            // bytes. The MemoryStream wraps this fixed array and cannot grow, so any write past
            // the end throws NotSupportedException.
            this.data = new byte[1 + (64*24)];
            MemoryStream ms = new MemoryStream(this.data);
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write((byte) 1);
            for (int i = 0; i < 64; i++)
            {
                DisplaySettings setting =ds[i];
                bw.Write(setting.backgroundRed);
                bw.Write(setting.backgroundGreen);
                bw.Write(setting.backgroundBlue);
                bw.Write(setting.enableLayer1);
                bw.Write(setting.enableLayer2);
                bw.Write(setting.enableLayer3);
                bw.Write(setting.enableLayer4);
                bw.Write(setting.enableSprites);
                bw.Write(setting.mosaicLayer1);
                bw.Write(setting.mosaicLayer2);
                bw.Write(setting.mosaicLayer3);
                bw.Write(setting.mosaicLevel);
                bw.Write(setting.transparencyMode);
                // Each setting is compared by reference against the five shared instances and
                // written with the codes the reader expects.
                if(setting.transparencySettings == TransparencySettingsEnum.NONE){
                    bw.Write((byte) 0);
                }
                if(setting.transparencySettings == TransparencySettingsEnum.LAYER1){
                    bw.Write((byte)1);
                }
                if(setting.transparencySettings == TransparencySettingsEnum.LAYER2)
                {
                    bw.Write((byte)2);
                }
                if(setting.transparencySettings == TransparencySettingsEnum.SPRITES_OVER_LAYER1){
                    bw.Write((byte)3);
                }
                if(setting.transparencySettings == TransparencySettingsEnum.SPRITES_OVER_LAYER2){
                    bw.Write((byte)4);
                }
                bw.Write(setting.transparentOverSprites);
                // originalData must be exactly 9 bytes, or every later record moves off the
                // 24-byte offset the reader expects.
                bw.Write(setting.originalData);


            }
        }
    }
}
