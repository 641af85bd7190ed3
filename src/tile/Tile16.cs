/*
 * Builds a 16x16 tile from four 8x8 tile entries plus a collision type, and converts it to and
 * from a 25-byte record. The record holds four 6-byte entries followed by one collision byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Ralrator.tile
{
    /// <summary>
    /// 16x16 tile consisting of 4 8x8 tiles.
    /// </summary>
    public class Tile16
    {
        public List<Tile8WithinTile16> tile8s = new List<Tile8WithinTile16>(4);

        private SomCollisionType collisionType;

        /// <summary>
        /// A fifth or later entry is dropped without notice, so the list never holds more than
        /// four.
        /// </summary>
        public void addTile8(Tile8WithinTile16 tile8)
        {
            if (tile8s.Count < 4)
            {
                tile8s.Add(tile8);
            }
        }

        public Tile8WithinTile16 getTile(int index)
        {
            return tile8s[index];
        }

        public void setCollision(SomCollisionType type)
        {
            this.collisionType = type;
        }

        public SomCollisionType getCollisionType()
        {
            return this.collisionType;
        }

        /// <summary>
        /// Requires all four entries to be present; with fewer, the list indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] retVal = new byte[4 * 6 + 1];
            MemoryStream ms = new MemoryStream(retVal);
            BinaryWriter bw = new BinaryWriter(ms);
            for (int i = 0; i < 4; i++)
            {
                bw.Write(this.tile8s[i].Serialize());
            }

            bw.Write(collisionType.getSomType());
            return retVal;
        }

        public static Tile16 DeSerialize(byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            BinaryReader br = new BinaryReader(ms);
            Tile16 retVal = new Tile16();


            for (int i = 0; i < 4;i++ )
            {
                    // Each entry is decoded from the next 6 bytes, in the slot order that
                    // Serialize writes.
                    retVal.addTile8(Tile8WithinTile16.DeSerialize(br.ReadBytes(6)));
            }

            retVal.collisionType = new SomCollisionType(br.ReadByte());


            return retVal;
        }


    }
}
