using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class Tileset16Editor : UserControl
    {
        public void setTileManager(TileManager t)
        {
            // TODO [project]
        }

        public void init()
        {
            // TODO [project]
        }

        public void SaveTilesetsToProject(ProjectFile p)
        {
            // TODO [project]
        }

        public void ShowTileset(int tileset16, int tileset8, int paletteSet)
        {
            // TODO [tiles]
        }

        public void ShowTile(int tile, int tileset16, int tileset8, int paletteSet, bool foreground)
        {
            // TODO [tiles]
        }

        public void WriteToFile(BinaryWriter w)
        {
            // TODO [tiles]
        }

        public void ReadFromFile(BinaryReader r)
        {
            // TODO [tiles]
        }

    }
}
