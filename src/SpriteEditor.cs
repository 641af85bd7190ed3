using Ralrator.fullmap;
using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ralrator
{
    public class SpriteEditor : UserControl
    {
        public class sprite
        {
            public List<byte> originalData = new List<byte>();
            public List<tile16> tiles = new List<tile16>();
        }

        public class tile16
        {
            public ushort[] tiles = new ushort[4];
            public byte x;
            public byte y;
        }

        public void setTileManager(TileManager t)
        {
            // TODO [sprites]
        }

        public void LoadCharacters(ProjectFile p)
        {
            // TODO [sprites]
        }

        public void SaveCharactersToRom(BinaryWriter w)
        {
            // TODO [sprites]
        }

        public bool drawNpcOrEnemy(DirectionEnum direction, byte[] buffer, int bufferWidth, int bufferHeight, int charNum, int x, int y)
        {
            // TODO [sprites]
            return false;
        }

    }
}
