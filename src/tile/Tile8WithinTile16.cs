/*
 * Holds one Tile8 entry of a larger tile: its tile number, flip flags, palette and a foreground
 * flag. It converts to and from a six-byte form. getTile resolves the number through a Tileset8 to
 * graphics held by a TileManager, choosing the 3bpp, animated or 4bpp bank.
 */
namespace Ralrator.tile
{
    public class Tile8WithinTile16
    {
        public ushort tile;
        public bool hflip;
        public bool vflip;
        public byte palette;
        public bool drawFgLayer;
        public Tile8WithinTile16(ushort tile, bool hflip, bool vflip, byte palette, bool drawFgLayer)
        {
            this.tile = tile;
            this.hflip = hflip;
            this.vflip = vflip;
            this.palette = palette;
            this.drawFgLayer = drawFgLayer;
        }

        public ushort getTileIndex(){
            return this.tile;
        }

        public bool isHFlipped(){
            return hflip;
        }
        public bool isVFlipped()
        {
            return vflip;
        }
        public bool isDrawFgLayer()
        {
            return drawFgLayer;
        }
        public byte getPalette()
        {
            return palette;
        }
        public void setPalette(byte pal)
        {
            palette = pal;
        }
        public void setHFlip(bool hflip)
        {
            this.hflip = hflip;
        }
        public void setVFlip(bool vflip)
        {
            this.vflip = vflip;
        }
        public void setDrawFgLayer(bool drawFgLayer)
        {
            this.drawFgLayer = drawFgLayer;
        }
        public void setTileIndex(ushort t)
        {
            this.tile = t;
        }

        public byte[] Serialize()
        {
            // Six bytes: tile low byte then high byte, hflip, vflip, palette, drawFgLayer; e.g.
            // tile 0x1234 becomes 0x34, 0x12.
            return new byte[] { 
                (byte)(tile % 256),
                (byte)(tile / 256),
                (byte) (hflip ? 1 : 0),
                (byte) (vflip ? 1 : 0),
                palette,
                (byte) (drawFgLayer ? 1 : 0)
            };
        }
        /// <summary>
        /// Needs at least six bytes; a flag reads true only when its byte is exactly 1.
        /// </summary>
        public static Tile8WithinTile16 DeSerialize(byte[] data)
        {
            ushort tile = (ushort) (data[0] + data[1] * 256);
            bool hflip = data[2] == 1;
            bool vflip = data[3] == 1;
            byte palette = data[4];
            bool drawFgLayer = data[5] == 1;

            return new Tile8WithinTile16(tile, hflip, vflip, palette, drawFgLayer);
        }

        public SNESTile getTile(TileManager tileManager, Tileset8 tileset)
        {
            // A tile number the tileset does not resolve gives null.
            Tile8 tile8 = tileset.getTile(tile);
            if (tile8 == null)
                return null;
            // The bank index comes from the Tile8, not from this.tile, which only decides the
            // animated case.
            int index = tile8.tileIndex;
            bool is3bpp = tile8.bpp == 3;
            // 3bpp takes precedence: a 3bpp tile numbered 864 or above still reads from the 3bpp
            // bank.
            bool isAnimated = this.tile >= 864;
			int total = tileManager.num4BPPTiles();
            if (is3bpp)
                total = tileManager.num3BPPTiles();
            else if (isAnimated)
                total = tileManager.numAnimatedTiles();
            SNESTile tileGfxEntry = null;
            // An index at or past the chosen bank's count returns null, e.g. index 500 when that
            // bank holds 400 tiles.
            if (index < total)
            {
                if (is3bpp)
                    tileGfxEntry = tileManager.get3BPPTile(index);
                else if (isAnimated)
                    tileGfxEntry = tileManager.getAnimatedTile(index);
                else
                    tileGfxEntry = tileManager.get4BPPTile(index);
            }
            
            return tileGfxEntry;
        }
    }
}
