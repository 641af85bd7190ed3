using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class MapEditorControl : UserControl
    {
        public static Ralrator.map.MapPiece[] allmaps;

        public void setTileManager(TileManager t)
        {
            // TODO [loaders]
        }

        public void LoadMaps(ProjectFile p)
        {
            // TODO [loaders]
        }

        public void SaveMapPiecesToProject(ProjectFile p)
        {
            // TODO [loaders]
        }

        public void SaveMapPieces(BinaryWriter w)
        {
            // TODO [loaders]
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
