using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ralrator
{
    public class WorldMapEditorControl : UserControl
    {
        public void undo()
        {
            // TODO [worldmap]
        }

        public void DrawMap(bool whole, bool tiles)
        {
            // TODO [worldmap]
        }

        public void RefreshTileView()
        {
            // TODO [worldmap]
        }

        public void LoadWorldMap(ProjectFile p)
        {
            // TODO [worldmap]
        }

        public void SaveWorldMapToProject(ProjectFile p)
        {
            // TODO [worldmap]
        }

        public void SaveWorldMap(BinaryWriter w)
        {
            // TODO [worldmap]
        }

        public void WriteToFile(BinaryWriter w)
        {
            // TODO [worldmap]
        }

        public void ReadFromFile(BinaryReader r)
        {
            // TODO [worldmap]
        }

        public void WriteToPng(string fileName)
        {
            // TODO [worldmap]
        }

    }
}
