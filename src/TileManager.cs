/*
 * Holds the editor's in-memory tiles, tilesets, palettes and collision entries in public lists.
 * Its accessors index those lists directly, so an out-of-range index throws
 * ArgumentOutOfRangeException. LoadTilesets clears the tilesets, hands this manager to its
 * SOMTilesetLoader, and has the loader load the 8x8 tiles and then the tilesets from a project.
 * The save methods pass through to the same loader. A static blank tile, shared by every instance,
 * is zeroed after each load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ralrator.tile;
using Ralrator.ProjectFiles;

namespace Ralrator
{
	public class TileManager
	{

		public List<CollisionTableEntry> collisionTableEntries = new List<CollisionTableEntry>();

        public List<SNESTile> allAnimatedTiles4BPP = new List<SNESTile>();
        public List<SNESTile> all8x8BGTiles4BPP = new List<SNESTile>();
        public List<SNESTile> all8x8BGTiles3BPP = new List<SNESTile>();
        public List<SNESTile> allCharSpriteTiles = new List<SNESTile>();
        public List<Tileset8> tileset8s = new List<Tileset8>();
        public List<Tileset16> tileset16s = new List<Tileset16>();
        public List<SNESPalette> palettes = new List<SNESPalette>();


        /// <summary>
        /// Plain flags that nothing in this class reads or sets; callers keep them.
        /// </summary>
        public Boolean tilesModified = false;
        public Boolean palettesModified = false;

        /// <summary>
        /// Clears only the four tile lists; palettes, tilesets and collision entries stay.
        /// </summary>
        public void clearAllTiles()
        {
            allAnimatedTiles4BPP.Clear();
            all8x8BGTiles4BPP.Clear();
            all8x8BGTiles3BPP.Clear();
            allCharSpriteTiles.Clear();
        }

        public void clearAllPalettes()
        {
            palettes.Clear();
        }

        public void clearAllTilesets()
        {
            tileset16s.Clear();
            tileset8s.Clear();
        }

        /// <summary>
        /// Adds to the 8x8 background list, not to the animated list, which has its own add method.
        /// </summary>
        public void add4BPPTile(SNESTile tile)
        {
            all8x8BGTiles4BPP.Add(tile);
        }
        public void addCharSpriteTile(SNESTile tile)
        {
            allCharSpriteTiles.Add(tile);
        }

        public void addPalette(SNESPalette palette)
        {
            palettes.Add(palette);
        }

        /// <summary>
        /// Flat index into palettes; the getPalette(set, index) overload below computes it.
        /// </summary>
        public SNESPalette getPalette(int pal)
        {
            return this.palettes[pal];
        }

        public void add4BPPAnimatedTile(SNESTile tile)
        {
            allAnimatedTiles4BPP.Add(tile);
        }
        
        public void add3BPPTile(SNESTile tile)
        {
            all8x8BGTiles3BPP.Add(tile);
        }

        public SNESTile get4BPPTile(int index)
        {
            return all8x8BGTiles4BPP[index];
        }

        public SNESTile getCharSpriteTile(int index)
        {
            return allCharSpriteTiles[index];
        }

        public void set4BPPTile(int index, SNESTile tile)
        {
            all8x8BGTiles4BPP[index] = tile;
        }

        public SNESTile getAnimatedTile(int index)
        {
            return allAnimatedTiles4BPP[index];
        }

        public void setAnimatedTile(int index, SNESTile tile)
        {
            allAnimatedTiles4BPP[index] = tile;
        }


        public int num4BPPTiles()
        {
            return all8x8BGTiles4BPP.Count;
        }

        public int num3BPPTiles()
        {
            return all8x8BGTiles3BPP.Count;
        }

        public int numCharSpriteTiles()
        {
            return allCharSpriteTiles.Count;
        }

        public int numAnimatedTiles()
        {
            return allAnimatedTiles4BPP.Count;
        }

        public SNESTile get3BPPTile(int index)
        {
            return all8x8BGTiles3BPP[index];
        }

        public void set3BPPTile(int index, SNESTile tile)
        {
            all8x8BGTiles3BPP[index] = tile;
        }

        public void addTileset8(Tileset8 set)
        {
            tileset8s.Add(set);
        }

        public Tileset8 getTileset8(int index)
        {
            return tileset8s[index];
        }

        public void setTileset8(int index, Tileset8 set)
        {
            tileset8s[index] = set;
        }


        public void addTileset16(Tileset16 set)
        {
            tileset16s.Add(set);
        }

        public SNESPalette getPalette(int paletteSet, int palIndex)
        {
            // Palettes are stored in one flat list, seven per set: set 2, index 3 gives palette
            // 17.
            return getPalette(paletteSet * 7 + palIndex);
        }

        public Tileset16 getTileset16(int tileIndex)
        {
            return tileset16s[tileIndex];
        }

        public void setTileset16(int tileIndex, Tileset16 set)
        {
            tileset16s[tileIndex] = set;
        }

        /// <summary>
        /// One loader instance handles both loading and saving for this manager.
        /// </summary>
        SOMTilesetLoader loader = new SOMTilesetLoader();



        public void LoadTilesets(ProjectFile project)
        {
            // Clearing first keeps a second load from adding to the tilesets already held.
            clearAllTilesets();
            // Must come before the load calls so the loader has this manager to work with.
            this.loader.setTileManager(this);
            loader.LoadAll8x8Tiles(project);
            loader.LoadTilesets(project);

            // Runs after every load, and because blankTile is static, it resets the blank tile for
            // all managers.
            for (int i = 0; i < TileManager.blankTile.data.Length; i++) {
                //transparent - because it should be transparent in most contexts?
                TileManager.blankTile.data[i] = 0;

            }
        }

        public static SNESTile blankTile = new SNESTile();

        /// <summary>
        /// Passes through to the loader, which decides what is written and where.
        /// </summary>
        public void SaveTiles(BinaryWriter romFile)
        {
			loader.SaveTiles(romFile);
        }

        public void SaveTilesets(BinaryWriter romFile)
        {
			loader.SaveTilesets(romFile);
        }

		

    }
}
