/*
 * Saves all tiles from a TileManager as one project file entry and loads them back into it. The
 * format is a version byte of 1 followed by three sections in fixed order: 4BPP tiles, 3BPP tiles
 * and animated 4BPP tiles. Each section is an Int32 count followed by that many 64-byte tiles.
 */
using System;
using Ralrator.tile;
using System.IO;

namespace Ralrator.ProjectFiles
{
    class TileContainedFile:ContainedFile
    {
        public TileContainedFile(String name, byte[] data)
        {
            this.data = data;
            this.filename = name;
            this.id = 1;
        }

        public TileContainedFile( TileManager m)
        {
            this.filename = "tile";
            this.id = 1;
            this.generateData(m);
        }

        /// <summary>
        /// Returns false for a version other than 1 before clearing anything, so the manager keeps
        /// its tiles. On success it replaces all of them and marks them modified.
        /// </summary>
        public Boolean decodeTiles(TileManager t)
        {
            MemoryStream ms = new MemoryStream(this.data);
            BinaryReader br = new BinaryReader(ms);

            byte version = br.ReadByte();
            if (version == 1)
            {
                t.clearAllTiles();

                int tilecount = br.ReadInt32();
                for (int i = 0; i < tilecount; i++)
                {
                    // ReadBytes returns a shorter array instead of throwing if the data ends
                    // early, so a truncated file yields short tiles.
                    byte[] buffer = br.ReadBytes(64);
                    SNESTile tile = new SNESTile();
                    tile.data = buffer;
                    t.add4BPPTile(tile);
                }

                tilecount = br.ReadInt32();
                for (int i = 0; i < tilecount; i++)
                {
                    byte[] buffer = br.ReadBytes(64);
                    SNESTile tile = new SNESTile();
                    tile.data = buffer;
                    t.add3BPPTile(tile);
                }

                tilecount = br.ReadInt32();
                for (int i = 0; i < tilecount; i++)
                {
                    byte[] buffer = br.ReadBytes(64);
                    SNESTile tile = new SNESTile();
                    tile.data = buffer;
                    t.add4BPPAnimatedTile(tile);
                }

                t.tilesModified = true;
                return true;
            }

            return false;
        }

        private void generateData( TileManager tm)
        {
            int numTiles = tm.num4BPPTiles();
            int numFonts = tm.num3BPPTiles();
            int numAnimated = tm.numAnimatedTiles();
            // The size is exact: 64 bytes per tile, one version byte and three 4-byte counts, so
            // 100, 20 and 10 tiles give 130*64 + 13 = 8333 bytes. Every tile's data must be 64
            // bytes, because a longer one overruns this fixed, non-growing stream and throws
            // NotSupportedException.
            this.data= new byte[((numTiles + numFonts + numAnimated) * 64) + 1 + 3*4];
            MemoryStream ms = new MemoryStream(this.data);
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write((byte)1);
            bw.Write(numTiles);
            for (int i = 0; i < numTiles; i++)
            {
                SNESTile tile = tm.get4BPPTile(i);
                bw.Write(tile.data);
            }

            bw.Write(numFonts);
            for (int i = 0; i < numFonts; i++)
            {
                SNESTile font = tm.get3BPPTile(i);
                bw.Write(font.data);
            }

            bw.Write(numAnimated);
            for (int i = 0; i < numAnimated; i++)
            {
                SNESTile aTile = tm.getAnimatedTile(i);
                bw.Write(aTile.data);
            }
        }
    }
}
