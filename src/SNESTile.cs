/*
 * An 8x8 tile stores one palette index per pixel and converts between that layout and several
 * bit-packed formats: interleaved 4bpp and 3bpp bitplanes, row-major 3bpp planes, 2bpp pairs and
 * linear nibbles. The ROM loaders seek and read from Form1.currentRom, and the Buffer variants
 * decode a byte array the caller supplies. The writers emit the same interleaved layouts at the
 * writer's current position. The Draw methods paint into a temporary bitmap scaled by m and blit
 * it to the target Graphics, while DrawToBuffer writes 3-byte pixels straight into a raw buffer.
 */
using System;
using System.Drawing;
using System.IO;

namespace Ralrator
{
	public class SNESTile
	{
		//pixel information.
		//index into this using y*8+x
		public byte[] data= new byte[64];

		public SNESTile()
		{

		}

		/// <summary>
		/// Copies element by element, so the returned tile has its own array and later edits to
		/// either tile do not affect the other.
		/// </summary>
		public SNESTile copy(){
			SNESTile ret = new SNESTile ();
			for(int i= 0;i< 64;i++){
				ret.data [i] = this.data [i];
			}
			return ret;
		}

		/// <summary>
		/// Copies exactly the first 64 entries into the existing array. A shorter newData throws
		/// IndexOutOfRangeException, and extra entries are ignored.
		/// </summary>
		public void setData(byte[] newData){
			for(int i= 0;i< 64;i++){
				data[i] = newData[i];
			}
		}

		/// <summary>
		/// The output is one byte per pixel in the same y*8+x order as data, so DeSerialize
		/// restores it unchanged.
		/// </summary>
		public byte[] Serialize(){
			byte[] ret = new byte[64];
			for(int y= 0;y< 64;y++){
				ret[y] = data[y];
			}
			return ret;
		}

		public static SNESTile DeSerialize(byte[] data){
			SNESTile ret = new SNESTile ();
			for(int y= 0;y< 64;y++){
				ret.data [y] = data [y];
			}
			return ret;
		}

		/// <summary>
		/// Bit 0 is the most significant bit, which makes bit numbers match pixel columns from left
		/// to right. For example, src=0x80 and bit=0 gives 0x80&gt;&gt;7 = 1, which is true.
		/// </summary>
		public static bool bitTest(byte src,int bit)
		{
			if (((src>>(7-bit))%2) == 1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a 16-entry color table up front, so any pixel value above 15 would index past it.
		/// Pixels equal to 0 are left untouched on the bitmap unless drawIndex0 is set.
		/// </summary>
		public void Draw(int xpos, int ypos, int m, Graphics g, SNESPalette p,bool drawIndex0,bool highlight)
		{
			Bitmap b= new Bitmap(8*m,8*m);
				
			Graphics gf = Graphics.FromImage(b);
			gf.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			//draw tile first

			Color[] colors = new Color[16];
			Color[] highlightColors = new Color[16];
			for(int i=0;i<16;i++)
			{
				byte r = p.data[i, 0];
				byte gg = p.data[i, 1];
				byte bb = p.data[i, 2];
				colors[i] = Color.FromArgb(r, gg, bb);

				// Highlight mode reduces each color to light or dark by its channel sum. For
				// example, (200,100,90) sums to 390, which is at least 384, so it becomes the
				// light color.
				if ((r + gg + bb) >= (256 + 128))
				{
					r = 192;
					gg = 212;
					bb = 255;
				}else{
					r = 0;
					gg = 32;
					bb = 64;
				}
				highlightColors[i] = Color.FromArgb(r, gg, bb);
			}

			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					byte val = data[(y<<3)+x];
					if (drawIndex0 || val != 0)
					{
						Color toUse = highlight ? highlightColors[val] : colors[val];

						// At scale 1 a single SetPixel is enough; larger scales fill an m-by-m
						// square for each pixel.
						if (m == 1)
						{
							b.SetPixel(x, y, toUse);
						}else{
							using (SolidBrush brush = new SolidBrush(toUse))
								gf.FillRectangle(brush,x*m,y*m,m,m);
						}
					}

				}
			}
			// The destination is multiplied by m, so xpos and ypos are unscaled pixel coordinates,
			// not tile coordinates.
			g.DrawImage(b,xpos*m,ypos*m);
			gf.Dispose();
			b.Dispose();
		}

		/// <summary>
		/// Skips whichever index equals noDrawIndex instead of index 0. Passing a value outside
		/// 0..255, such as -1, draws every pixel because a byte never matches it.
		/// </summary>
		public void Draw(int xpos, int ypos, int m, Graphics g, SNESPalette p,int noDrawIndex,bool highlight)
		{
			Bitmap b= new Bitmap(8*m,8*m);
				
			Graphics gf = Graphics.FromImage(b);
			gf.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			//draw tile first
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					byte val = data[y*8+x];
					if (val != noDrawIndex)
					{
						byte r,gg,bb;
						r=p.data[val,0];
						gg=p.data[val,1];
						bb=p.data[val,2];

						if(highlight){
							if ((r + gg + bb) >= (256 + 128))
							{
								r = 192;
								gg = 212;
								bb = 255;
							}else{
								r = 0;
								gg = 32;
								bb = 64;
							}
						}

						Color toUse = Color.FromArgb(r, gg, bb);
						
						using (SolidBrush brush = new SolidBrush(toUse))
							gf.FillRectangle(brush,x*m,y*m,m,m);
					}

				}
			}
			g.DrawImage(b,xpos*m,ypos*m);
			gf.Dispose();
			b.Dispose();
		}

		/// <summary>
		/// this is where it draws,on the inside of the buffer.
		/// </summary>
		/// <param name="xpos">Xpos.</param>
		/// <param name="ypos">Ypos.</param>
		/// <param name="buffer">Buffer.</param>
		/// <param name="bufferWidth">Buffer width.</param>
		/// <param name="bufferHeight">Buffer height.</param>
		/// <param name="p">P.</param>
		/// <param name="drawIndex0">If set to <c>true</c> draw index0.</param>
		public void DrawToBuffer(int xpos, int ypos,byte[] buffer,int bufferWidth,int bufferHeight,SNESPalette p,bool drawIndex0,bool mirror)
		{
			// Mirroring flips columns inside the 8-pixel cell, so column 0 lands at xpos+7. Pixels
			// that fall outside the buffer are skipped, so tiles may hang off any edge.
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					byte val = data[(y<<3)+x];
					int setX = mirror ? 7 - x + xpos : x + xpos;
					int setY = y + ypos;

					if (drawIndex0 || val != 0)
					{
						// The buffer is packed at 3 bytes per pixel with a stride of
						// bufferWidth*3. For example, width 256 and pixel (10,2) gives
						// (2*256+10)*3 = 1566, so blue goes to 1566, green to 1567 and red to
						// 1568.
						if (setX >= 0 && setX < bufferWidth &&
							setY >= 0 && setY < bufferHeight)
						{
							byte r=p.data[val,0];
							byte g=p.data[val,1];
							byte b=p.data[val,2];

							//byte order is BBGGRR

							buffer[((setY*bufferWidth+setX)*3)+2] = r;
							buffer[((setY*bufferWidth+setX)*3)+1] = g;
							buffer[((setY*bufferWidth+setX)*3)] = b;
						}
					}
					
				}
			}
		}

		/// <summary>
		/// Mirroring is applied in scaled coordinates. For example, with m=2 and x=0 the xMirror
		/// branch gives setX = 14, which fills columns 14..15 of the 16-pixel bitmap.
		/// </summary>
		public void Draw(int xpos, int ypos, int m, Graphics g, SNESPalette p,int noDrawIndex,bool highlight,bool xMirror,bool yMirror)
		{
			Bitmap b= new Bitmap(8*m,8*m);
			
			Graphics gf = Graphics.FromImage(b);
			gf.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			//draw tile first
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					byte val = data[y*8+x];
					if (val != noDrawIndex)
					{
						byte r,gg,bb;
						r=p.data[val,0];
						gg=p.data[val,1];
						bb=p.data[val,2];
						
						if(highlight){
							if ((r + gg + bb) >= (256 + 128))
							{
								r = 192;
								gg = 212;
								bb = 255;
							}else{
								r = 0;
								gg = 32;
								bb = 64;
							}
						}
						
						Color toUse = Color.FromArgb(r, gg, bb);
						int setX = x*m;
						if(xMirror){
							setX = m*7- x*m;
						}
						int setY = y*m;
						if(yMirror){
							setY = m*7 - y*m;
						}
						
						using (SolidBrush brush = new SolidBrush(toUse))
							gf.FillRectangle(brush,setX,setY,m,m);
					}
					
				}
			}
			g.DrawImage(b,xpos*m,ypos*m);
			gf.Dispose();
			b.Dispose();

		}
		
		/// <summary>
		/// Works like the drawIndex0 overload of Draw but reflects columns, so column x is filled
		/// at m*7-x*m.
		/// </summary>
		public void DrawXMirror(int xpos,int ypos,int m,Graphics g,SNESPalette p,bool drawIndex0,bool highlight)
		{
			Bitmap b= new Bitmap(8*m,8*m);

			Graphics gf = Graphics.FromImage(b);

			gf.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			//draw tile first
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					byte val = data[(y<<3)+x];
					if (drawIndex0 || val != 0)
					{
						byte r=p.data[data[(y<<3)+x],0];
						byte gg=p.data[data[(y<<3)+x],1];
						byte bb=p.data[data[(y<<3)+x],2];
						
						if (highlight){
							if ((r + gg + bb) >= (256 + 128))
							{
								r = 192;
								gg = 212;
								bb = 255;
							}else{
								r = 0;
								gg = 32;
								bb = 64;
							}
						}
						
						Color toUse = Color.FromArgb(r, gg, bb);

						using (SolidBrush brush = new SolidBrush(toUse))
							gf.FillRectangle(brush,m*7-x*m,y*m,m,m);
					}
					
				}
			}
			g.DrawImage(b,xpos*m,ypos*m);
			gf.Dispose();
			b.Dispose();
		}

		/// <summary>
		/// Reads 16&lt;&lt;5 = 512 bytes, 32 per tile. Bytes 0..15 of a tile interleave planes 0
		/// and 1 row by row, and bytes 16..31 do the same for planes 2 and 3. Because bits are ORed
		/// into freshly zeroed tiles, no clearing is needed.
		/// </summary>
		public static SNESTile[] LoadTileRow4bpp(int offset)
		{

			SNESTile[] ret = new SNESTile[16];
			Form1.currentRom.Seek(offset);
			byte[] temp = Form1.currentRom.ReadBytes(16 << 5);

			for (int tile = 0; tile < 16; tile++)
			{
				ret[tile] = new SNESTile();
				for (int location = 0; location < 32; location++)
				{
					// Each row takes two consecutive bytes in each half. For example, location 21
					// gives (21%16)>>1 = 2, and since 21 is odd and at least 16 it sets 0x8 on row
					// 2.
					int rowAddress = ((location%16)>>1);
					//reverse all the bits.

					for (int bit = 0; bit < 8; bit++)
					{
						if (location < 16 && location % 2 == 0 && bitTest(temp[tile * 32 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x1;
						}
						if (location < 16 && location % 2 == 1 && bitTest(temp[tile * 32 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x2;
						}
						if (location >= 16 && location % 2 == 0 && bitTest(temp[tile * 32 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x4;
						}
						if (location >= 16 && location % 2 == 1 && bitTest(temp[tile * 32 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x8;
						}

					}
				}

			}

			return ret;
		}
        
		/// <summary>
		/// Writes 24 bytes for each of the 16 tiles in row, so row must hold at least 16 tiles.
		/// Only bits 0..2 of each pixel are stored, and bit 3 is dropped.
		/// </summary>
		public static void WriteTileRow3bpp(BinaryWriter romFile, SNESTile[] row)
		{
			for (int tile = 0; tile < 16; tile++)
			{
				SNESTile curTile = row[tile];

				byte[] data = new byte[24];
				for(int numRow= 0; numRow< 24;numRow++){
					//per row of the entire 3bpp tile.
					data[numRow] = 0;
					for(int x= 0;x< 8;x++){
						int ypos;
						if(numRow < 16){
							// For numRow below 16, numRow/2 is already 0..7, so the %8 never
							// changes it.
							ypos = (numRow/2)%8;
						}else{
							// Bytes 16..23 each hold a whole row of plane 2. For example, numRow
							// 19 gives ypos 3, and the computed plane 3 is clamped to 2 below.
							ypos = (numRow - 16);
						}
						//this gets which bitplane this row belongs to.
						int plane = ((numRow/16)*2) + numRow%2;
						if(plane > 2){
							//the third plane is not interleaved, so clamp to it
							plane = 2;
						}
						int flag = 1<<plane;
						bool bit = ((curTile.data[ypos*8+x] & flag) > 0);
						//this is the bit we need to set if we are using the plane's pixel.
						if(bit){
							// The MSB holds pixel x=0, matching how bitTest reads bits back.
							int flagy = 1<<(7-x);
							data[numRow] |= (byte)flagy;
						}
					}
				}



				romFile.Write(data);
			}

		}

		/// <summary>
		/// Produces exactly the layout LoadTileRow4bpp decodes. For example, numRow 17 gives ypos
		/// (17/2)%8 = 0 and plane 2+1 = 3.
		/// </summary>
		public static void WriteTileRow4bpp(BinaryWriter romFile, SNESTile[] row)
		{
			for (int tile = 0; tile < 16; tile++)
			{
				SNESTile curTile = row[tile];
				
				byte[] data = new byte[32];
				for(int numRow= 0; numRow< 32;numRow++){
					//per row of the entire 4bpp tile.
					data[numRow] = 0;
					for(int x= 0;x< 8;x++){
						int ypos;
						ypos = (numRow/2)%8;
						//this gets which bitplane this row belongs to.
						int plane = ((numRow/16)*2) + numRow%2;
						int flag = 1<<plane;
						bool bit = ((curTile.data[ypos*8+x] & flag) > 0);
						//this is the bit we need to set if we are using the plane's pixel.
						if(bit){
							int flagy = 1<<(7-x);
							data[numRow] |= (byte)flagy;
						}
					}
				}
				
				romFile.Write(data);
			}
		}

		/// <summary>
		/// Uses the same encoding as WriteTileRow4bpp but for a single tile, returning the 32 bytes
		/// instead of writing them.
		/// </summary>
		public static byte[] To4BppData(SNESTile tile){
			byte[] data = new byte[32];

			for(int numRow= 0; numRow< 32;numRow++){
				//per row of the entire 4bpp tile.
				data[numRow] = 0;
				for(int x= 0;x< 8;x++){
					int ypos;
					ypos = (numRow/2)%8;
					//this gets which bitplane this row belongs to.
					int plane = ((numRow/16)*2) + numRow%2;
					int flag = 1<<plane;
					bool bit = ((tile.data[ypos*8+x] & flag) > 0);
					//this is the bit we need to set if we are using the plane's pixel.
					if(bit){
						int flagy = 1<<(7-x);
						data[numRow] |= (byte)flagy;
					}
				}
			}

			return data;
		}

		/// <summary>
		/// Decodes the same layout as LoadTileRow4bpp from a caller buffer, which must hold at
		/// least 512 bytes.
		/// </summary>
		public static SNESTile[] LoadTileRow4bppBuffer(byte[] buffer)
		{

			SNESTile[] ret = new SNESTile[16];
			
			for (int tile = 0; tile < 16; tile++)
			{
				ret[tile] = new SNESTile();
				for (int location = 0; location < 32; location++)
				{
					int rowAddress = ((location%16)>>1);
					//reverse all the bits.
					
					for (int bit = 0; bit < 8; bit++)
					{
						if (location < 16 && location % 2 == 0 && bitTest(buffer[tile * 32 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x1;
						}
						if (location < 16 && location % 2 == 1 && bitTest(buffer[tile * 32 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x2;
						}
						if (location >= 16 && location % 2 == 0 && bitTest(buffer[tile * 32 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x4;
						}
						if (location >= 16 && location % 2 == 1 && bitTest(buffer[tile * 32 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x8;
						}						
					}
				}				
			}			
			return ret;
		}

		/// <summary>
		/// Decodes one tile in the 4bpp interleaved layout from the first 32 bytes of buffer.
		/// </summary>
		public static SNESTile LoadSingleTile4bppBuffer(byte[] buffer){
			SNESTile ret = new SNESTile();

			for (int location = 0; location < 32; location++)
			{
				int rowAddress = ((location%16)>>1);
				//reverse all the bits.
				
				for (int bit = 0; bit < 8; bit++)
				{
					if (location < 16 && location % 2 == 0 && bitTest(buffer[location], bit))
					{
						ret.data[rowAddress * 8 + bit] |= 0x1;
					}
					if (location < 16 && location % 2 == 1 && bitTest(buffer[location], bit))
					{
						ret.data[rowAddress * 8 + bit] |= 0x2;
					}
					if (location >= 16 && location % 2 == 0 && bitTest(buffer[location], bit))
					{
						ret.data[rowAddress * 8 + bit] |= 0x4;
					}
					if (location >= 16 && location % 2 == 1 && bitTest(buffer[location], bit))
					{
						ret.data[rowAddress * 8 + bit] |= 0x8;
					}						
				}
			}
			return ret;
		}

		/// <summary>
		/// Reads 16*24 = 384 bytes in the layout WriteTileRow3bpp produces: planes 0 and 1 are
		/// interleaved in bytes 0..15 and plane 2 has one byte per row in bytes 16..23.
		/// </summary>
		public static SNESTile[] LoadTileRow3bpp(int offset)
		{

			SNESTile[] ret = new SNESTile[16];
			Form1.currentRom.Seek(offset);
			byte[] temp = Form1.currentRom.ReadBytes(16 * 24);

			for (int tile = 0; tile < 16; tile++)
			{
				ret[tile] = new SNESTile();
				for (int location = 0; location < 24; location++)
				{
					int rowAddress;
					if(location < 16){
						rowAddress = ((location%16)>>1);
					}else{
						// In the plane-2 section each byte is one row, so its offset from 16 is
						// the row number directly.
						rowAddress = (location - 16);
					}

					for (int bit = 0; bit < 8; bit++)
					{
						if (location < 16 && location % 2 == 0 && bitTest(temp[tile * 24 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x1;
						}
						if (location < 16 && location % 2 == 1 && bitTest(temp[tile * 24 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x2;
						}
						// Parity does not matter here, since every byte from 16 on belongs to
						// plane 2.
						if (location >= 16  && bitTest(temp[tile * 24 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x4;
						}
					}
				}
				
			}
			
			return ret;
		}

		/// <summary>
		/// Uses the same 3bpp decoding as LoadTileRow3bpp, reading from a caller buffer of at least
		/// 384 bytes.
		/// </summary>
		public static SNESTile[] LoadTileRow3bppBuffer(byte[] buffer)
		{
			
			SNESTile[] ret = new SNESTile[16];
			
			for (int tile = 0; tile < 16; tile++)
			{
				ret[tile] = new SNESTile();
				for (int location = 0; location < 24; location++)
				{
					int rowAddress;
					if(location < 16){
						rowAddress = ((location%16)>>1);
					}else{
						rowAddress = (location - 16);
					}
					
					for (int bit = 0; bit < 8; bit++)
					{
						if (location < 16 && location % 2 == 0 && bitTest(buffer[tile * 24 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x1;
						}
						if (location < 16 && location % 2 == 1 && bitTest(buffer[tile * 24 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x2;
						}
						if (location >= 16  && bitTest(buffer[tile * 24 + location], bit))
						{
							ret[tile].data[rowAddress * 8 + bit] |= 0x4;
						}
					}
				}
				
			}
			
			return ret;
		}
		
		/// <summary>
		/// Reads 24 bytes as a different layout, in which each row has three consecutive bytes
		/// giving planes 0, 1 and 2. Row y uses bytes y*3 through y*3+2.
		/// </summary>
		public static SNESTile LoadTile3bppCompressed(int offset)
		{
			SNESTile ret= new SNESTile();

			Form1.currentRom.Seek(offset);
			byte[] temp = Form1.currentRom.ReadBytes(8*3);
			byte[] temp2 = new byte[64];
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					byte bitset = 0;
					if (bitTest(temp[y * 3], x))
					{
						bitset ++;
					}
					if (bitTest(temp[y * 3 + 1], x))
					{
						bitset+= 2;
					}
					if (bitTest(temp[y * 3 + 2], x))
					{
						bitset += 4;
					}
					temp2[y * 8 + x] = bitset;
				}
			}
			
			// The decoded values are gathered in temp2 first and then copied into the tile's pixel
			// array.
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{					
					ret.data[y*8+x]=temp2[y*8+x];
				}
			}
			return ret;
		}


		/// <summary>
		/// Packs two pixels per byte across 32 bytes. The low nibble is the even (left) pixel; for
		/// example, 0x3A gives pixel 0 = 10 and pixel 1 = 3.
		/// </summary>
		public static SNESTile LoadTileLinear(int offset){
			SNESTile ret= new SNESTile();
			Form1.currentRom.Seek(offset);
			byte[] temp = Form1.currentRom.ReadBytes(32);
			for(int i = 0;i<32;i++){
				ret.data[i*2] = (byte)(temp[i] & 15);
				ret.data[i*2 + 1] = (byte)((temp[i] & 240)>>4);
			}

			return ret;
		}

		/// <summary>
		/// The inverse of LoadTileLinear, seeking to offset first. Each pixel gets four bits, so
		/// only values 0..15 round-trip.
		/// </summary>
		public static void SaveTileLinear(BinaryWriter romFile, int offset,SNESTile tile){
			romFile.Seek (offset, SeekOrigin.Begin);
			for(int i = 0;i<32;i++){
				byte write =(byte)((tile.data[i*2]) | ((tile.data[i*2 + 1]) << 4));
				romFile.Write(write);
			}
		}

		/// <summary>
		/// Each of the 16 bytes covers four pixels, which is half a row, as two-bit pairs read from
		/// the MSB. For example, 0x93 (1001 0011) yields pixels 1, 2, 0, 3.
		/// </summary>
		public static SNESTile LoadTile2BPPPlanar (int offset) {
			SNESTile ret = new SNESTile ();
			Form1.currentRom.Seek (offset);

			byte[] temp = Form1.currentRom.ReadBytes (16);
		
			for (int i = 0; i < 16; i++) {
				byte data = temp[i];

				for (int x = 0; x < 4; x++) {
					if(bitTest(data,x*2)){
						ret.data[i*4+x] |= 0x1;
					}
					if(bitTest(data,x*2 + 1)){
						ret.data[i*4+x] |= 0x2;
					}
				}

			}

			return ret;
		}

		/// <summary>
		/// Decodes 24 bytes in the row-major layout LoadTile3bppCompressed uses, reading from a
		/// buffer instead of the ROM; i advances once per plane byte.
		/// </summary>
		public static SNESTile LoadTile3BPPPlanar (byte[] buffer) {
			SNESTile ret = new SNESTile ();
			
			int i = 0;
			for (int y = 0; y < 8; y++) {
				for(int plane = 0; plane < 3; plane++) {
					byte data = buffer[i];
					i++;
					for (int x = 0; x < 8; x++) {
						if(bitTest(data,x)){
							// Math.Pow(2,plane) yields 1, 2 or 4, so the three plane bytes of a
							// row build a value from 0 to 7.
							ret.data[y*8+x] |= (byte)(Math.Pow(2,plane));
						}
					}
				}
				
			}
			
			return ret;
		}

		/// <summary>
		/// The inverse of LoadTile3BPPPlanar, and bit 3 of each pixel is dropped.
		/// </summary>
		public static byte[] To3BPPPlanar(SNESTile tile){
			// 24 byte array: 8 rows of 3 planes.
			byte[] ret = new byte[24];

			for (int i = 0;i< 24;i++) {
				ret[i] = 0;
			}

			//8 rows of 8 pixels.
			for(int row = 0 ; row < 8; row++){
				for(int col = 0; col < 8; col++){
					//3 bits / planes
					for(int plane = 0; plane < 3; plane++){
						if((tile.data[row*8+col] & (1<<plane)) > 0){
							int flag = (1<<(7-col));
							// For example, a value of 5 at row 1, column 0 sets 0x80 in ret[3]
							// (plane 0) and in ret[5] (plane 2).
							int where = row*3 + plane;
							ret[where] |= (byte)flag;
						}
					}
				}
			}

			return ret;
		}
	}
}
