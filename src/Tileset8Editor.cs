using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class Tileset8Editor : UserControl
    {
        private TileManager tileManager;

        public void setTileManager(TileManager t)
        {
            this.tileManager = t;
        }

        public void init()
        {
            ShowTileset(0, 0);
        }

        public void SaveTilesetsToProject(ProjectFile p)
        {
            for (int i = 0; i < GlobalOffsetsAndStuff.numTileset8s; i++)
            {
                Tileset8 t = tileManager.getTileset8(i);
                if (t.modified)
                {
                    p.addFile(new Tileset8ContainedFile(t));
                }
            }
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
