/*
 * Stores a width-by-height grid of SNESTile entries.
 */
namespace Ralrator
{
    class TileGroup
    {
        public SNESTile[,] group;
        public int width, height;

        public TileGroup(int w, int h)
        {
            this.width = w;
            this.height = h;
            // First index spans width, second spans height.
            group = new SNESTile[w, h];
        }
    }
}
