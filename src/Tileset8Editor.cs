using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class Tileset8Editor : UserControl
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

        public void ShowTileset(int tileset, int paletteSet)
        {
            // TODO [tiles]
        }

        public void ShowTile(int tileset, int tile, int paletteSet, int palette)
        {
            // TODO [tiles]
        }

        public void abortThread()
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
