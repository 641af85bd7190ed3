using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class Tileset16Editor : UserControl
    {
        private TileManager tileManager;

        public void setTileManager(TileManager t)
        {
            this.tileManager = t;
        }

        public void init()
        {
            ShowTileset(0, 0, 0);
        }

        public void SaveTilesetsToProject(ProjectFile p)
        {
            for (int i = 0; i < GlobalOffsetsAndStuff.numTileset16s; i++)
            {
                Tileset16 t = tileManager.getTileset16(i);
                if (t.modified)
                {
                    p.addFile(new Tileset16ContainedFile(t));
                }
            }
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
