using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class MapEditorControl : UserControl
    {
        /// <summary>
        /// Indexed by piece number + 2; entries 0-2 stay null. The loader's own array, so edits
        /// made here are the ones it saves.
        /// </summary>
        public static Ralrator.map.MapPiece[] allmaps;
        private Ralrator.som.SOMMapPieceLoader loader;
        private TileManager tileManager;

        public void setTileManager(TileManager t)
        {
            tileManager = t;
        }

        public void LoadMaps(ProjectFile p)
        {
            loader = new Ralrator.som.SOMMapPieceLoader();
            loader.LoadMaps(p);
            allmaps = loader.allmaps;
        }

        public void SaveMapPiecesToProject(ProjectFile p)
        {
            loader.SaveMapPiecesToProject(p);
        }

        public void SaveMapPieces(BinaryWriter w)
        {
            loader.SaveMaps(w);
        }

        public void undo()
        {
            // TODO [pieces]
        }

        public void ShowMap(int map, bool foreground, int tileset16, int tileset8, int paletteSet)
        {
            // TODO [pieces]
        }

        public void SaveMaps()
        {
            // TODO [pieces]
        }

        public void WriteToFile(BinaryWriter w)
        {
            // TODO [pieces]
        }

        public void ReadFromFile(BinaryReader r)
        {
            // TODO [pieces]
        }

    }
}
