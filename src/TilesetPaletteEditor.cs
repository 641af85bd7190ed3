using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class TilesetPaletteEditor : UserControl
    {
        public void setTileManager(TileManager t)
        {
            // TODO [project]
        }

        public void init()
        {
            // TODO [project]
        }

        public void SavePalettesToProject(ProjectFile p)
        {
            // TODO [project]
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
