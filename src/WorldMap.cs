/*
 * The world map: a grid of tile numbers (a byte a cell, row by row), its 8x8 tiles, the palette
 * number of each tile, the palettes and one landable flag per tile. In the ROM each part starts
 * at its worldMap.* offset of offsets1_0.properties: the grid as bytes, the tiles as 4bpp
 * SNESTile rows of 16, the palette numbers and the landable flags (1 = landable) a byte a tile,
 * the palettes as 32 bytes of SNES colours each. Serialize gives the project entry and the .s_w
 * file. The four world map editors share the loaded map through `current`; each edit calls
 * setModified, whose `changed` event makes the other editors redraw.
 */
using System;
using System.Drawing;
using System.IO;
using Ralrator.ProjectFiles;

namespace Ralrator
{
    public class WorldMap
    {
        public static WorldMap current;

        public static event EventHandler changed;

        public int width;
        public int height;
        public byte[] map;
        public SNESTile[] tiles;
        public byte[] tilePalettes;
        public SNESPalette[] palettes;
        public bool[] landable;
        public bool modified;

        public WorldMap(int width, int height, int numTiles, int numPalettes)
        {
            this.width = width;
            this.height = height;
            map = new byte[width * height];
            tiles = new SNESTile[numTiles];
            tilePalettes = new byte[numTiles];
            landable = new bool[numTiles];
            palettes = new SNESPalette[numPalettes];
            for (int i = 0; i < numPalettes; i++)
            {
                palettes[i] = new SNESPalette();
            }
        }

        public static WorldMap LoadFromRom(RomContainedFile rom)
        {
            WorldMap m = new WorldMap(RegionSettings.getValue("worldMap.width"), RegionSettings.getValue("worldMap.height"),
                RegionSettings.getValue("worldMap.numTiles"), RegionSettings.getValue("worldMap.numPalettes"));
            rom.Seek(RegionSettings.getValue("worldMap.mapStart"));
            m.map = rom.ReadBytes(m.map.Length);
            rom.Seek(RegionSettings.getValue("worldMap.tilesStart"));
            for (int row = 0; row < m.tiles.Length / 16; row++)
            {
                SNESTile.LoadTileRow4bppBuffer(rom.ReadBytes(512)).CopyTo(m.tiles, row * 16);
            }
            rom.Seek(RegionSettings.getValue("worldMap.tilePalettesStart"));
            m.tilePalettes = rom.ReadBytes(m.tiles.Length);
            rom.Seek(RegionSettings.getValue("worldMap.palettesStart"));
            foreach (SNESPalette p in m.palettes)
            {
                p.FromRawData(rom.ReadBytes(32));
            }
            rom.Seek(RegionSettings.getValue("worldMap.landableStart"));
            for (int i = 0; i < m.landable.Length; i++)
            {
                m.landable[i] = rom.ReadByte() == 1;
            }
            return m;
        }

        public void SaveToRom(BinaryWriter w)
        {
            w.BaseStream.Seek(RegionSettings.getValue("worldMap.mapStart"), SeekOrigin.Begin);
            w.Write(map);
            w.BaseStream.Seek(RegionSettings.getValue("worldMap.tilesStart"), SeekOrigin.Begin);
            for (int row = 0; row < tiles.Length / 16; row++)
            {
                SNESTile[] rowTiles = new SNESTile[16];
                Array.Copy(tiles, row * 16, rowTiles, 0, 16);
                SNESTile.WriteTileRow4bpp(w, rowTiles);
            }
            w.BaseStream.Seek(RegionSettings.getValue("worldMap.tilePalettesStart"), SeekOrigin.Begin);
            w.Write(tilePalettes);
            w.BaseStream.Seek(RegionSettings.getValue("worldMap.palettesStart"), SeekOrigin.Begin);
            foreach (SNESPalette p in palettes)
            {
                w.Write(p.ToRawData());
            }
            w.BaseStream.Seek(RegionSettings.getValue("worldMap.landableStart"), SeekOrigin.Begin);
            foreach (bool l in landable)
            {
                w.Write((byte)(l ? 1 : 0));
            }
        }

        /// <summary>
        /// Format byte 1; width, height, number of tiles and of palettes as ints; the grid; 64
        /// bytes a tile; the palette numbers; 32 raw bytes a palette; the landable flags.
        /// </summary>
        public byte[] Serialize()
        {
            MemoryStream s = new MemoryStream();
            BinaryWriter w = new BinaryWriter(s);
            w.Write((byte)1);
            w.Write(width);
            w.Write(height);
            w.Write(tiles.Length);
            w.Write(palettes.Length);
            w.Write(map);
            foreach (SNESTile t in tiles)
            {
                w.Write(t.Serialize());
            }
            w.Write(tilePalettes);
            foreach (SNESPalette p in palettes)
            {
                w.Write(p.ToRawData());
            }
            foreach (bool l in landable)
            {
                w.Write((byte)(l ? 1 : 0));
            }
            return s.ToArray();
        }

        /// <summary>
        /// Null when the data does not start with format byte 1.
        /// </summary>
        public static WorldMap DeSerialize(byte[] data)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(data));
            if (r.ReadByte() != 1)
            {
                return null;
            }
            WorldMap m = new WorldMap(r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32());
            m.map = r.ReadBytes(m.map.Length);
            for (int i = 0; i < m.tiles.Length; i++)
            {
                m.tiles[i] = SNESTile.DeSerialize(r.ReadBytes(64));
            }
            m.tilePalettes = r.ReadBytes(m.tiles.Length);
            foreach (SNESPalette p in m.palettes)
            {
                p.FromRawData(r.ReadBytes(32));
            }
            for (int i = 0; i < m.landable.Length; i++)
            {
                m.landable[i] = r.ReadByte() == 1;
            }
            return m;
        }

        public void setModified(object sender)
        {
            modified = true;
            if (changed != null)
            {
                changed(sender, EventArgs.Empty);
            }
        }

        public Color getColor(int palette, int index)
        {
            SNESPalette p = palettes[palette];
            return Color.FromArgb(p.data[index, 0], p.data[index, 1], p.data[index, 2]);
        }

        /// <summary>
        /// Draws tile t in its palette, each pixel scale x scale, at (x, y) of a 32-bit buffer
        /// (bytes B, G, R, A) such as Util.CopyBufferToImage copies into a default Bitmap.
        /// </summary>
        public void DrawTile(int t, byte[] buffer, int bufferWidth, int x, int y, int scale)
        {
            SNESPalette p = palettes[tilePalettes[t]];
            for (int py = 0; py < 8 * scale; py++)
            {
                for (int px = 0; px < 8 * scale; px++)
                {
                    int val = tiles[t].data[(py / scale) * 8 + px / scale];
                    int pos = ((y + py) * bufferWidth + x + px) * 4;
                    buffer[pos] = p.data[val, 2];
                    buffer[pos + 1] = p.data[val, 1];
                    buffer[pos + 2] = p.data[val, 0];
                    buffer[pos + 3] = 255;
                }
            }
        }

        /// <summary>
        /// All tiles, 16 a row, each pixel scale x scale, with a box around the selected one.
        /// </summary>
        public Bitmap DrawTileGrid(int scale, int selected)
        {
            int size = 8 * scale;
            int bufferWidth = 16 * size;
            int bufferHeight = (tiles.Length + 15) / 16 * size;
            byte[] buffer = new byte[bufferWidth * bufferHeight * 4];
            for (int t = 0; t < tiles.Length; t++)
            {
                DrawTile(t, buffer, bufferWidth, t % 16 * size, t / 16 * size, scale);
            }
            Bitmap b = new Bitmap(bufferWidth, bufferHeight);
            Util.CopyBufferToImage(buffer, b);
            DrawSelection(b, selected % 16 * size, selected / 16 * size, size);
            return b;
        }

        public static void DrawSelection(Bitmap b, int x, int y, int size)
        {
            Graphics g = Graphics.FromImage(b);
            g.DrawRectangle(Pens.Black, x, y, size - 1, size - 1);
            g.DrawRectangle(Pens.White, x + 1, y + 1, size - 3, size - 3);
            g.Dispose();
        }
    }
}
