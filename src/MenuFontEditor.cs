using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class MenuFontEditor : UserControl
    {
        public static Ralrator.menufont.Somfont font;

        public void LoadFont(ProjectFile p)
        {
            // TODO [font]
        }

        public void LoadMenus(ProjectFile p)
        {
            // TODO [font]
        }

        public void RenderFont()
        {
            // TODO [font]
        }

        public void DrawRingMenuTile()
        {
            // TODO [font]
        }

        public void SetPalette()
        {
            // TODO [font]
        }

        public void ShowRingMenuIcon(int icon, int palette)
        {
            // TODO [font]
        }

        public void SaveMenuFontToProject(ProjectFile p)
        {
            // TODO [font]
        }

        public void SaveFont(BinaryWriter w, RomContainedFile rom)
        {
            // TODO [font]
        }

        public void ImportTTF()
        {
            // TODO [font]
        }

        public void WriteToFile(BinaryWriter w)
        {
            // TODO [font]
        }

        public void ReadFromFileOld(BinaryReader r)
        {
            // TODO [font]
        }

        public void ReadFromFileNew(BinaryReader r)
        {
            // TODO [font]
        }

    }
}
