using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class TilesetPaletteEditor : UserControl
    {
        private TileManager tileManager;

        public void setTileManager(TileManager t)
        {
            this.tileManager = t;
        }

        public void init()
        {
            showPaletteSet(0);
        }

        public void SavePalettesToProject(ProjectFile p)
        {
            if (tileManager.palettesModified)
            {
                p.addFile(new TilesetPalettesContainedFile(tileManager));
            }
        }

        public void DrawPalette()
        {
            // TODO [tiles]
        }

        public void GetColor()
        {
            // TODO [tiles]
        }

        public void showPaletteSet(int set)
        {
            // TODO [tiles]
        }

        public void showTilesetPalette(int set, int palette)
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
