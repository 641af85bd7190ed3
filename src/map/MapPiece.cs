/*
 * Holds a rectangular map piece as one byte per tile, with copying and binary save and load. The
 * saved form is a version byte of 1, then width, height and data length as little-endian Int32
 * values, then the tile bytes. Only these fields are saved, so a loaded piece has an empty
 * origData, modified false and mapNum 0.
 */
using System.Collections.Generic;
using System.IO;

namespace Ralrator.map
{
    public class MapPiece
    {
        /// <summary>        
        /// All the bytes in this piece. Each LevelmapTile is one byte, so that is 1 index into this array.
        /// From left to right, top to bottom=2 dimensional arrary -> 1 dimensional.
        /// </summary>
        public byte[] data;

        /// <summary>
        /// Width of this piece.
        /// </summary>
        public int width;

        /// <summary>
        /// Height of this piece.
        /// </summary>
        public int height;

        /// <summary>
        /// Whether or not this piece has been modified by the user.
        /// </summary>
        public bool modified;

        /// <summary>
        /// The mapnumber that this pieces corresponds to.
        /// </summary>
        public int mapNum;

        /// <summary>
        /// This is a list of the original, unmodified bytes in this Map Piece. This is needed as we do
        /// not write back to the ROM data, variables, etc. when the user edits map tiles.
        /// </summary>
        public List<byte> origData = new List<byte>();



        /// <summary>
        /// Copies width, height and modified, and gives the copy its own data array and origData
        /// list, so editing the copy leaves this piece unchanged.
        /// </summary>
        public MapPiece clone()
        {
            MapPiece retVal = new MapPiece();
            retVal.width = this.width;
            retVal.height = this.height;
            retVal.data = new byte[this.data.Length];
            for (int i = 0; i < this.data.Length; i++)
            {
                retVal.data[i] = this.data[i];
            }

            retVal.modified = this.modified;
            retVal.origData = new List<byte>(this.origData);
            return retVal;
        }

        public byte[] Serialize()
        {

            // The size is the tile bytes plus 13 header bytes, so a 16 by 8 piece with 128 bytes
            // gives 141.
            byte[] retVal = new byte[data.Length + 4*3 + 1];
            MemoryStream ms = new MemoryStream(retVal);
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write((byte)1);
            bw.Write(this.width);
            bw.Write(this.height);
            // The length is written separately from width and height, and the reader takes the
            // byte count from here rather than from width times height.
            bw.Write(data.Length );
            bw.Write(data);
            LoggingServer.logDebug("Serialized map piece: width = " + width + " height = " + height + " data length = " + data.Length + " total size = " + retVal.Length, "map");
            return retVal;
        }

        public static MapPiece DeSerialize(byte[] d)
        {
            
            MemoryStream ms = new MemoryStream(d);
            BinaryReader br = new BinaryReader(ms);
            MapPiece retVal = new MapPiece();
            // An unrecognized version is logged and yields null, so callers must check the result.
            byte version = br.ReadByte();
            if (version == 1)
            {
                retVal.width = br.ReadInt32();
                retVal.height = br.ReadInt32();
                int dataLength = br.ReadInt32();
                // If the data ends early, ReadBytes returns fewer bytes than dataLength without
                // throwing.
                retVal.data = br.ReadBytes(dataLength);
                LoggingServer.logDebug("DeSerialized map piece: width = " + retVal.width + " height = " + retVal.height + " data length = " + retVal.data.Length + " total size = " + d.Length, "map");
                
            }
            else
            {
                LoggingServer.log("Map piece indicated unrecognized version: " + version + ", ignoring.");
                retVal = null;
            }

            return retVal;
        }
    }
}
