/*
 * Renders a map editor's tile maps into 24-bit BGR byte buffers and shows them in a scrolling
 * picture box. Maps are built from placed pieces: grids of 16x16 tiles, each split into four 8x8
 * tiles that look up colors in a palette. GenerateEntireMap sizes the whole map from its piece
 * placements and resets the per-pixel layer flags. It fills the background, then asks
 * DrawLayersNewFull to run renderMapLayerFull once per layer pass, overlays markers and copies the
 * buffer into the fullMap bitmap. DrawMap then crops fullMap at the scroll offsets. renderMapLayer
 * is a viewport-only variant of the layer renderer that also highlights a selected piece.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Ralrator.fullmap;
using Ralrator.map;
using Ralrator.tile;
namespace Ralrator
{
	public partial class FullMapEditorControl : UserControl, SomeditVScrollable, MouseWheelControl
	{
		/// <summary>
		/// Renders one layer pass for the visible window only, into the buffer field, indexed from
		/// the scroll origin. Pieces are walked in list order and every viewport pixel is tested
		/// against each one. The written array records which piece last drew a pixel on this layer.
		/// writeflags records which layer last drew it, and decides whether blending applies.
		/// subLayer picks which 8x8 tiles are drawn: those whose drawFgLayer equals it.
		/// </summary>
		private void renderMapLayer(int layerNum, bool bgcolor, bool transparent, bool subLayer)
		{
			int mapnum = (int)this.mapNumberUpDown.Value;
			int width4 = this.pictureBox1Width;
			int height4 = this.pictureBox1Height;
			DisplaySettings dispSettings = this.dispSettings.displaySettings[this.allmaps[mapnum].displaySettingsIndex];
			
			// Rounds the viewport size down to a multiple of 4, matching DrawMap, so the row
			// length used for indexing equals the captured bitmap width; e.g. 203 becomes 200.
			width4 &= 0x7FFFFFFC;
			height4 &= 0x7FFFFFFC;

			// Holds the piece mark (list index + 1) of the piece that last drew each pixel on this
			// layer. It persists across the background and foreground passes of the same layer.
			byte[] written = (layerNum == 1) ? this.writeflags1 : this.writeflags2;
			// Collects the layer number for every pixel this pass covers. It is merged into
			// writeflags only after the loop, so blending decisions during the pass see the state
			// left by earlier passes.
			byte[] write = new byte[this.writeflags.Length];

			int startX = hscroll;
			int endX = hscroll + width4;
			int startY = vscroll;
			int endY = vscroll + height4;

			
			int tileset16Number = allmaps[mapnum].tileset16;


			// Offset added to every 16x16 tile index of a piece, chosen per layer, before looking
			// the tile up in the tileset.
			int tile8MinDataIndex = (layerNum == 2) ? allmaps[mapnum].layer2offset : allmaps[mapnum].layer1offset;
			Tileset16 tileset16 = this.tileManager.getTileset16(tileset16Number);
			Tileset8 tileset8 = this.tileManager.getTileset8(allmaps[mapnum].tileset8);
			ArrayList pieces = (layerNum == 1) ? allmaps[mapnum].bgpieces : allmaps[mapnum].fgpieces;

			byte layerByte = (byte)layerNum;

			for (int ii = 0; ii < pieces.Count; ii++)
			{
				bool highlight = false;

				PiecePlacement piecePlacement = (PiecePlacement)pieces[ii];

				// The highlight index is compared per layer, so the same list index can be
				// highlighted on the fg list and on the bg list separately.
				if (ii == this.fg_piece_highlight && layerNum == 2)
				{
					highlight = true;
				}
				if (ii == this.bg_piece_highlight && layerNum == 1)
				{
					highlight = true;
				}

				bool visOk = true;

				// Piece filtering: when hiding is on and the filter has a value for the piece's
				// flag, that value must lie within visMinimum..visMaximum inclusive. A flag
				// missing from the filter never hides the piece.
				if (hidePiecesCheck.Checked)
				{
					if (flagFilterValues.ContainsKey(piecePlacement.visibilityFlag))
					{
						if (flagFilterValues[piecePlacement.visibilityFlag] < piecePlacement.visMinimum || flagFilterValues[piecePlacement.visibilityFlag] > piecePlacement.visMaximum)
						{
							visOk = false;
						}
					}
				}
				if (!piecePlacement.visible)
				{
					continue;
				}
				if (!visOk)
				{
					continue;
				}

				int piecenum = piecePlacement.piecenum;

				// Pieces are looked up in the shared allmaps array at piecenum + 2.
				MapPiece piece = MapEditorControl.allmaps[piecenum + 2];

				int placementDataBufferlen = piece.data.Length;

				// Placement coordinates and piece sizes are in 16-pixel tiles; shifting by 4
				// converts them to pixels, e.g. x = 3 becomes pixel 48.
				int placementX = piecePlacement.x << 4;
				int placementY = piecePlacement.y << 4;
				int placementWidthPixels = piece.width << 4;
				int placementHeightPixels = piece.height << 4;

				int mosaicIntensity = 0;
				if (layerNum == 1 && dispSettings.mosaicLayer1)
				{
					// The mosaic block size is level + 1, so level 0 still gives 1, which samples
					// every pixel unchanged but goes through the division path.
					mosaicIntensity = dispSettings.mosaicLevel + 1;
				}
				if (layerNum == 2 && dispSettings.mosaicLayer2)
				{
					mosaicIntensity = dispSettings.mosaicLevel + 1;
				}

				for (int y = startY; y < endY; y++)
				{
					int pieceRelativeY = y - placementY; //should map to within 0-height
					if (pieceRelativeY < 0 || pieceRelativeY >= placementHeightPixels)
					{
						continue; //out of bounds
					}

					// Index of the first tile of this piece row in piece.data, which is row-major
					// with piece.width entries per row.
					int placementYTile16Multiple = (pieceRelativeY >> 4) * piece.width;
					int placementYWithinTile16 = pieceRelativeY & 0xF;

					// Picks the top or bottom pair of 8x8 tiles inside the 16x16 tile: rows 0-7
					// give 0, rows 8-15 give 2.
					int tile8DataIndexLo = (placementYWithinTile16 >> 3) << 1;
					

					for (int x = startX; x < endX; x++)
					{
						int pieceRelativeX = x - placementX; //should map to within 0-width

						if (pieceRelativeX < 0 || pieceRelativeX >= placementWidthPixels)
						{
							continue; //out of bounds
								
						}

						//calculate pixel coordinates, push pixel to buffer.  its that
						int placementWithinPiece = placementYTile16Multiple + (pieceRelativeX >>  4);
						// Skips cells outside piece.data, in case the data is shorter than width
						// times height.
						if(placementWithinPiece < 0 || placementWithinPiece >= placementDataBufferlen)
						{
							continue;
						}
					
						int placementXWithinTile16 = pieceRelativeX & 0xF;
								
						// The piece data value plus the layer offset selects the 16x16 tile in the
						// tileset.
						Tile16 tiledata = tileset16.tiles[piece.data[placementWithinPiece] + tile8MinDataIndex];

						// Adds left/right (0 or 1) to top/bottom (0 or 2). For example, pixel (12,
						// 9) inside the tile gives 1 + 2 = 3, the bottom-right 8x8 tile.
						Tile8WithinTile16 tile8s = tiledata.tile8s[(placementXWithinTile16 >> 3) + tile8DataIndexLo];
						SNESTile tile8 = tile8s.getTile(this.tileManager, tileset8);
						
						if(tile8 == null)
						{
							continue;
						}
						
						// Only 8x8 tiles whose foreground flag matches this pass are drawn, so
						// each layer is split across two passes.
						if(tile8s.drawFgLayer != subLayer)
						{
							continue;
						}
							
						int placementYWithinTile8 = placementYWithinTile16 & 0x7;
						placementXWithinTile16 &= 0x7;
							
						// Flips mirror the coordinate inside the 8x8 tile, e.g. column 2 reads
						// column 5.
						if (tile8s.hflip)
						{
							placementXWithinTile16 = 0x7 - placementXWithinTile16;
						}
						if (tile8s.vflip)
						{
							placementYWithinTile8 = 0x7 - placementYWithinTile8;
						}

						int tileData;

						if (mosaicIntensity == 0)
						{
							// Tile pixel data is 8x8 row-major, so the index is row * 8 + column.
							tileData = tile8.data[(placementYWithinTile8 << 3) + placementXWithinTile16];
						}
						else
						{
							// Mosaic snaps both coordinates down to a multiple of the block size
							// before the lookup. With size 3, row 5 and column 7 become 3 and 6,
							// giving index 3 * 8 + 6 = 30. The shift binds after the multiply, so
							// the row is scaled by 8 after snapping.
							tileData = tile8.data[
								(placementYWithinTile8 / mosaicIntensity * mosaicIntensity << 3) + 
								(placementXWithinTile16 / mosaicIntensity * mosaicIntensity)];
						}	
							
						// Color index 0 is treated as see-through: nothing is written, and the
						// pixel is not marked for this layer.
						if (tileData != 0)
						{
							int displayPixelRelativeX = x - startX;
							int displayPixelRelativeY = y - startY;
								
							int displayWriteIndex = displayPixelRelativeY * width4 + displayPixelRelativeX;
								
							write[displayWriteIndex] = layerByte;
								
							// A pixel already marked with mark m is redrawn only when ii >= m,
							// that is, by a later piece in the list. For example, if piece 5 drew
							// it in the background pass (mark 6), piece 2 cannot overwrite it in
							// the foreground pass, because 2 >= 6 is false.
							if (written[displayWriteIndex] == 0 || (ii >= written[displayWriteIndex]))
							{												
								Tile8 tile8OrientationData = tileset8.getTile(tile8s.tile);
								SNESPalette tile8Palette = tileManager.getPalette(allmaps[mapnum].paletteSet, tile8s.palette);
										
								int colorIndex = tileData;
								// For 3-bpp tiles with the b1 flag, colors come from the upper
								// half of a 16-entry range; color 5 reads palette entry 13.
								if (tile8OrientationData.bpp == 3 && tile8OrientationData.b1)
								{
									colorIndex += 0x8;
								}
										
								byte finalRed = tile8Palette.data[colorIndex, 0];
								byte finalGreen = tile8Palette.data[colorIndex, 1];
								byte finalBlue = tile8Palette.data[colorIndex, 2];

								if(highlight)
								{
									// Highlight brightens each channel by 128, clamped at 255;
									// e.g. red 200 becomes 255 and green 40 becomes 168.
									int highlightVariation = 128;

									int highlightedRed = finalRed + highlightVariation;
									if (highlightedRed > 0xFF) { highlightedRed = 0xFF; }
									int highlightedGreen = finalGreen + highlightVariation;
									if (highlightedGreen > 0xFF) { highlightedGreen = 0xFF; }
									int highlightedBlue = finalBlue + highlightVariation;
									if (highlightedBlue > 0xFF) { highlightedBlue = 0xFF; }

									finalRed = (byte)highlightedRed;
									finalGreen = (byte)highlightedGreen;
									finalBlue = (byte)highlightedBlue;
								}
										
								written[displayWriteIndex] = (byte)(ii + 1);

								int pixel_index = displayWriteIndex * 3;
								bool useTransparency = transparent;

								// Blending applies only where the other layer has already drawn
								// this pixel. An empty pixel or one drawn by the same layer takes
								// the plain color.
								if( writeflags[displayWriteIndex] == 0 || writeflags[displayWriteIndex] == (byte)layerNum)
								{
									useTransparency = false;
								}

								int blendedRed;
								int blendedGreen;
								int blendedBlue;
								
								if (useTransparency)
								{
	
									// Mode 0 adds the new color to the existing one, clamped; any
									// other mode averages them. For existing 100 and new 200, mode
									// 0 gives 255 and other modes give 150.
									if (dispSettings.transparencyMode == 0)
									{

										blendedRed = buffer[pixel_index + 2] + finalRed;
										if (blendedRed > 0xFF) { blendedRed = 0xFF; }

										blendedGreen = buffer[pixel_index + 1] + finalGreen;
										if (blendedGreen > 0xFF) { blendedGreen = 0xFF; }

										blendedBlue = buffer[pixel_index] + finalBlue;
										if (blendedBlue > 0xFF) { blendedBlue = 0xFF; }
									}
									else
									{
										blendedRed = (buffer[pixel_index + 2] + finalRed) >> 1;
										blendedGreen = (buffer[pixel_index + 1] + finalGreen) >> 1;
										blendedBlue = (buffer[pixel_index] + finalBlue) >> 1;
									}
											
								}
								else
								{
									blendedRed = finalRed;
									blendedGreen = finalGreen;
									blendedBlue = finalBlue;
								}

								//set result with bgr
								buffer[pixel_index + 0] = (byte)blendedBlue;
								buffer[pixel_index + 1] = (byte)blendedGreen;
								buffer[pixel_index + 2] = (byte)blendedRed;
										
							}
						}
					}
				}
			}
				
			// Merges this pass's layer marks into writeflags, leaving pixels this pass did not
			// touch unchanged.
			for (int i = 0; i < this.writeflags.Length; i++)
			{
				if (write[i] != 0)
				{
					this.writeflags[i] = write[i];
				}
			}
		}

		/// <summary>
		/// Clamps the requested region to the map, then draws the layer passes in a fixed order so
		/// later passes cover earlier ones. Layer 2 background tiles come first, then layer 1
		/// background, layer 2 foreground and layer 1 foreground. The first pass never blends; the
		/// others blend when the display settings name their layer for transparency.
		/// </summary>
		private void DrawLayersNewFull(byte[] buffer, bool bgcolor, int totalWidth, int totalHeight, int startX, int endX, int startY, int endY)
		{
			int mapnum = (int)this.mapNumberUpDown.Value;
			DisplaySettings settings = this.dispSettings.displaySettings[allmaps[mapnum].displaySettingsIndex];
			

			if (startX < 0) startX = 0;
			if (startY < 0) startY = 0;
			if (endX > totalWidth) endX = totalWidth;
			if (endY > totalHeight) endY = totalHeight;


			if (this.drawBG2 && settings.enableLayer2)
			{
				this.renderMapLayerFull(buffer, 2, bgcolor, false, false, totalWidth, totalHeight, startX, endX, startY, endY);
			}

			if (this.drawBG1 && settings.enableLayer1)
			{
				this.renderMapLayerFull(buffer, 1, bgcolor, settings.transparencySettings == TransparencySettingsEnum.LAYER1, false, totalWidth, totalHeight, startX, endX, startY, endY);
			}
			if (this.drawFG2 && settings.enableLayer2)
			{
				this.renderMapLayerFull(buffer, 2, bgcolor, settings.transparencySettings == TransparencySettingsEnum.LAYER2, true, totalWidth, totalHeight, startX, endX, startY, endY);
			}

			if (this.drawFG1 && settings.enableLayer1)
			{
				this.renderMapLayerFull(buffer, 1, bgcolor, settings.transparencySettings == TransparencySettingsEnum.LAYER1, true, totalWidth, totalHeight, startX, endX, startY, endY);
			}


		}


		/// <summary>
		/// Full-map version of renderMapLayer. It writes into the given buffer at absolute pixel
		/// positions with row length totalWidth, covering only startX..endX by startY..endY. It
		/// never highlights. It follows the same visibility, flip, mosaic, piece-order and blending
		/// rules, and shares the written, writeflags and write arrays in the same way.
		/// </summary>
		private void renderMapLayerFull(byte[] buffer, int layerNum, bool bgcolor, bool transparent, bool subLayer, int totalWidth, int totalHeight, int startX, int endX, int startY, int endY)
		{
			int mapnum = (int)this.mapNumberUpDown.Value;
			DisplaySettings dispSettings = this.dispSettings.displaySettings[allmaps[mapnum].displaySettingsIndex];


			byte[] written = (layerNum == 1) ? this.writeflags1 : this.writeflags2;
			byte[] write = new byte[this.writeflags.Length];

			
			int tileset16Number = allmaps[mapnum].tileset16;


			int tile8MinDataIndex = (layerNum == 2) ? allmaps[mapnum].layer2offset : allmaps[mapnum].layer1offset;
			Tileset16 tileset16 = this.tileManager.getTileset16(tileset16Number);
			Tileset8 tileset8 = this.tileManager.getTileset8(allmaps[mapnum].tileset8);
			ArrayList pieces = (layerNum == 1) ? allmaps[mapnum].bgpieces : allmaps[mapnum].fgpieces;

			byte layerByte = (byte)layerNum;

			for (int ii = 0; ii < pieces.Count; ii++)
			{
				// Mark stored in the per-layer written array; one more than the list index, so 0
				// can mean "no piece yet".
				byte pieceMark = (byte)(ii + 1);

				PiecePlacement piecePlacement = (PiecePlacement)pieces[ii];

				bool visOk = true;

				if (hidePiecesCheck.Checked)
				{
					if (flagFilterValues.ContainsKey(piecePlacement.visibilityFlag))
					{
						if (flagFilterValues[piecePlacement.visibilityFlag] < piecePlacement.visMinimum || flagFilterValues[piecePlacement.visibilityFlag] > piecePlacement.visMaximum)
						{
							visOk = false;
						}
					}
				}
				if (!piecePlacement.visible)
				{
					continue;
				}
				if (!visOk)
				{
					continue;
				}

				int piecenum = piecePlacement.piecenum;

				MapPiece piece = MapEditorControl.allmaps[piecenum + 2];

				int placementDataBufferlen = piece.data.Length;

				int placementX = piecePlacement.x << 4;
				int placementY = piecePlacement.y << 4;
				int placementWidthPixels = piece.width << 4;
				int placementHeightPixels = piece.height << 4;

				int mosaicIntensity = 0;
				if (layerNum == 1 && dispSettings.mosaicLayer1)
				{
					mosaicIntensity = dispSettings.mosaicLevel + 1;
				}
				else if (layerNum == 2 && dispSettings.mosaicLayer2)
				{
					mosaicIntensity = dispSettings.mosaicLevel + 1;
				}

				for (int y = startY; y < endY; y++)
				{
					int pieceRelativeY = y - placementY; //should map to within 0-height
					if (pieceRelativeY < 0 || pieceRelativeY >= placementHeightPixels)
					{
						continue; //out of bounds
					}

					int placementYTile16Multiple = (pieceRelativeY >> 4) * piece.width;
					int placementYWithinTile16 = pieceRelativeY & 0xF;

					int tile8DataIndexLo = (placementYWithinTile16 >> 3) << 1;


					// The piece-relative column is computed once per row and stepped with x,
					// rather than recomputed for each pixel.
					int pieceRelativeX = startX - placementX;

					for (int x = startX; x < endX; x++)
					{


						if (pieceRelativeX >= 0 && pieceRelativeX < placementWidthPixels)
						{
							//calculate pixel coordinates, push pixel to buffer.  its that
							int placementWithinPiece = placementYTile16Multiple + (pieceRelativeX >> 4);

							if (placementWithinPiece >= 0 && placementWithinPiece < placementDataBufferlen)
							{
								int placementXWithinTile16 = pieceRelativeX & 0xF;

								Tile16 tiledata = tileset16.tiles[piece.data[placementWithinPiece] + tile8MinDataIndex];

								Tile8WithinTile16 tile8s = tiledata.tile8s[(placementXWithinTile16 >> 3) + tile8DataIndexLo];
								SNESTile tile8 = tile8s.getTile(this.tileManager, tileset8);
						
								if(tile8 != null)
								{
									if(tile8s.drawFgLayer == subLayer)
									{
										int placementYWithinTile8 = placementYWithinTile16 & 0x7;
										placementXWithinTile16 &= 0x7;
							
										if (tile8s.hflip)
										{
											placementXWithinTile16 = 0x7 - placementXWithinTile16;
										}
										if (tile8s.vflip)
										{
											placementYWithinTile8 = 0x7 - placementYWithinTile8;
										}

										int tileData;

										if (mosaicIntensity == 0)
										{
											tileData = tile8.data[(placementYWithinTile8 << 3) + placementXWithinTile16];
										}
										else
										{
											tileData = tile8.data[
												(placementYWithinTile8 / mosaicIntensity * mosaicIntensity << 3) + 
												(placementXWithinTile16 / mosaicIntensity * mosaicIntensity)];
										}	
							
										if (tileData != 0)
										{
											// The buffer spans the whole map, so the absolute
											// coordinates index it directly, e.g. (5, 2) with
											// width 320 is pixel 645.
											int displayWritePixelposY = y * totalWidth;
											int displayWritePixelpos = displayWritePixelposY + x;
								
											write[displayWritePixelpos] = layerByte;

											// Same piece-order rule as the viewport renderer: a
											// pixel is overwritten only by a piece whose list
											// index is at least the stored mark.
											if (written[displayWritePixelpos] == 0 || (ii >= written[displayWritePixelpos]))
											{												
												Tile8 tile8OrientationData = tileset8.getTile(tile8s.tile);
												SNESPalette tile8Palette = tileManager.getPalette(allmaps[mapnum].paletteSet, tile8s.palette);
										
												int colorIndex = tileData;
												if (tile8OrientationData.bpp == 3 && tile8OrientationData.b1)
												{
													colorIndex = colorIndex + 0x8;
												}
										
												byte finalRed = tile8Palette.data[colorIndex, 0];
												byte finalGreen = tile8Palette.data[colorIndex, 1];
												byte finalBlue = tile8Palette.data[colorIndex, 2];

												written[displayWritePixelpos] = pieceMark;
													
												int pixel_index = displayWritePixelpos * 3;
												bool useTransparency = transparent;

												if (this.writeflags[displayWritePixelpos] == 0 || this.writeflags[displayWritePixelpos] == (byte)layerNum)
												{
													useTransparency = false;
												}
													
												int blendedRed;
												int blendedGreen;
												int blendedBlue;
								
												if (useTransparency)
												{
	
													if (dispSettings.transparencyMode == 0)
													{

														blendedRed = buffer[pixel_index + 2] + finalRed;
														if (blendedRed > 0xFF) { blendedRed = 0xFF; }

														blendedGreen = buffer[pixel_index + 1] + finalGreen;
														if (blendedGreen > 0xFF) { blendedGreen = 0xFF; }

														blendedBlue = buffer[pixel_index] + finalBlue;
														if (blendedBlue > 0xFF) { blendedBlue = 0xFF; }
													}
													else
													{
														blendedRed = (buffer[pixel_index + 2] + finalRed) >> 1;
														blendedGreen = (buffer[pixel_index + 1] + finalGreen) >> 1;
														blendedBlue = (buffer[pixel_index] + finalBlue) >> 1;
													}
											
												}
												else
												{
													blendedRed = finalRed;
													blendedGreen = finalGreen;
													blendedBlue = finalBlue;
												}

												//set result with bgr
												buffer[pixel_index + 0] = (byte)blendedBlue;
												buffer[pixel_index + 1] = (byte)blendedGreen;
												buffer[pixel_index + 2] = (byte)blendedRed;
										
											}
										}
									}
								}
							}
						}
						// Stepped for every column, including skipped ones, so it stays equal to x
						// - placementX.
						pieceRelativeX++;

					}

				}
			}
				
			for (int i = 0; i < this.writeflags.Length; i++)
			{
				if (write[i] != 0)
				{
					this.writeflags[i] = write[i];
				}
			}
		}

		/// <summary>
		/// Sizes the map from the furthest right and bottom edges of all bg and fg placements, in
		/// 16-pixel tiles, then renders the whole area. For example, a piece at x = 3 with width 10
		/// ends at tile 13, giving 208 pixels.
		/// </summary>
		private void GenerateEntireMap()
		{
			int totalWidth = 0;
			int totalHeight = 0;
			
			int mapnum = (int)this.mapNumberUpDown.Value;
			foreach (PiecePlacement piecePlacement in allmaps[mapnum].bgpieces)
			{
				int pieceNum = piecePlacement.piecenum + 2;
				int widthEnd = piecePlacement.x + MapEditorControl.allmaps[pieceNum].width;
				if (widthEnd > totalWidth)
				{
					totalWidth = widthEnd;
				}
				int heightEnd = piecePlacement.y + MapEditorControl.allmaps[pieceNum].height;
				if (heightEnd > totalHeight)
				{
					totalHeight = heightEnd;
				}
			}

			
			foreach (PiecePlacement piecePlacement in allmaps[mapnum].fgpieces)
			{
				int pieceNum = piecePlacement.piecenum + 2;
				int widthEnd = piecePlacement.x + MapEditorControl.allmaps[pieceNum].width;
				if (widthEnd > totalWidth)
				{
					totalWidth = widthEnd;
				}
				int heightEnd = piecePlacement.y + MapEditorControl.allmaps[pieceNum].height;
				if (heightEnd > totalHeight)
				{
					totalHeight = heightEnd;
				}
			}

			fullMapWidth = totalWidth * 16;
			fullMapHeight = totalHeight * 16;





			GenerateEntireMap(0, fullMapWidth, 0, fullMapHeight);
		}

		/// <summary>
		/// Rebuilds the map buffer for the given pixel region and replaces fullMap with a new
		/// bitmap made from it. Large regions get a fresh buffer. Smaller ones reuse the existing
		/// buffer when its size still matches, so pixels outside the region keep their old content.
		/// The layer flag arrays are always reallocated, so layer and piece ordering restart on
		/// every call.
		/// </summary>
		private void GenerateEntireMap(int startX, int endX, int startY, int endY)
		{
			if (this.pictureBox1.Image != null)
			{
				// Only regions wider or taller than 150 pixels show the busy overlay. It darkens
				// the current image and writes a centered label, and Refresh repaints it before
				// the render starts.
				if (endX - startX > 150 || endY - startY > 150)
				{
					Graphics overlay = Graphics.FromImage(this.pictureBox1.Image);
					Font f = new Font(FontFamily.GenericSansSerif, 15, FontStyle.Regular);
					SizeF s = overlay.MeasureString("Rendering...", f);
					
					SolidBrush shade = new SolidBrush(Color.FromArgb(127,0,0,0));
					overlay.FillRectangle(shade, 0, 0, this.pictureBox1.Width, this.pictureBox1.Height);
					overlay.DrawString("Rendering...", f, Brushes.White, new Point((int)(pictureBox1.Width / 2 - s.Width / 2f), pictureBox1.Height / 2 - 7));
					shade.Dispose(); f.Dispose(); overlay.Dispose();
					pictureBox1.Refresh();
				}
			}
			Bitmap oldbm = fullMap;
			int totalWidth = 0;
			int totalHeight = 0;
			int mapnum = (int)this.mapNumberUpDown.Value;
			// Recomputes the map size from the placements, the same way the parameterless overload
			// does, so this overload also works when called directly.
			foreach (PiecePlacement piecePlacement in allmaps[mapnum].bgpieces)
			{
				int pieceNum = piecePlacement.piecenum + 2;
				int widthEnd = piecePlacement.x + MapEditorControl.allmaps[pieceNum].width;
				if (widthEnd > totalWidth)
				{
					totalWidth = widthEnd;
				}
				int heightEnd = piecePlacement.y + MapEditorControl.allmaps[pieceNum].height;
				if (heightEnd > totalHeight)
				{
					totalHeight = heightEnd;
				}
			}

			
			foreach (PiecePlacement piecePlacement in allmaps[mapnum].fgpieces)
			{
				int pieceNum = piecePlacement.piecenum + 2;
				int widthEnd = piecePlacement.x + MapEditorControl.allmaps[pieceNum].width;
				if (widthEnd > totalWidth)
				{
					totalWidth = widthEnd;
				}
				int heightEnd = piecePlacement.y + MapEditorControl.allmaps[pieceNum].height;
				if (heightEnd > totalHeight)
				{
					totalHeight = heightEnd;
				}
			}

			fullMapWidth = totalWidth * 16;
			fullMapHeight = totalHeight * 16;
			
			// An empty map still gets a 16x16 pixel image, so the arrays and the bitmap are never
			// zero-sized.
			if (fullMapWidth == 0)
			{
				fullMapWidth = 16;
			}
			if (fullMapHeight == 0)
			{
				fullMapHeight = 16;
			}

			// Fresh zeroed flags: no layer and no piece has drawn any pixel yet.
			this.writeflags = new byte[fullMapWidth * fullMapHeight];
			this.writeflags1 = new byte[fullMapWidth * fullMapHeight];
			this.writeflags2 = new byte[fullMapWidth * fullMapHeight];


			if (this.mapBuffer == null || this.mapBuffer.Length != (fullMapWidth * fullMapHeight * 3) || endX - startX > 150 || endY - startY > 150)
			{

				this.mapBuffer = new byte[fullMapWidth * fullMapHeight * 3];
			}

			//set map background
			DisplaySettings dsp = this.dispSettings.displaySettings[allmaps[mapnum].displaySettingsIndex];
			// Fills the clamped region with the background color, written in blue, green, red
			// order to match the layer renderers.
			for (int y = Math.Max(startY, 0); y < Math.Min(endY, fullMapHeight); y++)
			{
				for (int i = (y * fullMapWidth + Math.Max(startX, 0)) * 3; i < (y * fullMapWidth + Math.Min(endX, fullMapWidth)) * 3; i += 3)
				{
					this.mapBuffer[i] = dsp.backgroundBlue;
					this.mapBuffer[i + 1] = dsp.backgroundGreen;
					this.mapBuffer[i + 2] = dsp.backgroundRed;
				}
			}


			
			string headerText = "";		
			// Shows the first eight header bytes as unpadded hex separated by spaces, e.g. 10
			// becomes "A".
			for (int i = 0; i < 8; i++)
			{	
				headerText += allmaps[mapnum].headerData[i].ToString("X") + " ";
			}


			
			Util.SetFormField(this.headerLabel, "Text", headerText);

			// A failure while drawing layers is logged and skipped. The markers and bitmap copy
			// still run on whatever the buffer holds.
			try
			{
				DrawLayersNewFull(this.mapBuffer, false, fullMapWidth, fullMapHeight, startX, endX, startY, endY);
			}
			catch (Exception er)
			{
				LoggingServer.log(er.ToString());
			}

			// The map width is a multiple of 16, so each 24-bit row is a multiple of 4 bytes. The
			// bitmap rows therefore need no padding, which lets mapBuffer be copied in one block
			// below.
			Bitmap withLayers = new Bitmap(fullMapWidth, fullMapHeight, PixelFormat.Format24bppRgb);



			//draw mini tile images where needed

			if (this.drawObjects)
			{
				// Objects are drawn straight into mapBuffer, after the layers, using the same flag
				// filter as pieces, applied when the hide-objects box is checked.
				foreach (ObjectPlacement op in allmaps[mapnum].objects)
				{
					bool visOk = true;

					if (hideObjectsCheck.Checked)
					{
						if (flagFilterValues.ContainsKey(op.visibilityFlag))
						{
							if (flagFilterValues[op.visibilityFlag] < op.visMinimum || flagFilterValues[op.visibilityFlag] > op.visMaximum)
							{
								visOk = false;
							}
						}
					}
					if (op.visible)
					{
						if (visOk)
						{
							int objectPixelX = op.x * 16;
							int objectPixelY = op.y * 16;

							if (objectPixelX < this.fullMapWidth && objectPixelY < this.fullMapHeight)
							{
								// Objects whose graphics cannot be drawn get an 8x8 green box,
								// offset by 4 so it sits centered in its 16-pixel cell.
								bool success = Form1.instance.drawNpcOrEnemy(op.direction, this.mapBuffer, this.fullMapWidth, this.fullMapHeight, op.graphicSet, objectPixelX, objectPixelY);
							
								if (!success)
								{
									Color col = Color.FromArgb(0, 255, 0);

									Util.DrawBoxBuffer(new Point(objectPixelX + 4,objectPixelY + 4), new Point(8, 8), col, this.mapBuffer, this.fullMapWidth, this.fullMapHeight, true);
								}
							}
						}
					}
				}
			}

			if (this.drawTriggers)
			{
				int tileset16 = allmaps[mapnum].tileset16;

				Tileset16 tilesetData = this.tileManager.getTileset16(tileset16);

				ArrayList piecePlacements = new ArrayList();
				if (allmaps[mapnum].layer1offset == 0)
				{
					foreach (PiecePlacement placement in allmaps[mapnum].bgpieces)
					{
						piecePlacements.Add(placement);
					}
				}
				if (allmaps[mapnum].layer2offset == 0)
				{
					foreach (PiecePlacement placement in allmaps[mapnum].fgpieces)
					{
						piecePlacements.Add(placement);
					}
				}

				// Each trigger's source cell gets an 8x8 blue box.
				foreach (Trigger trigger in allmaps[mapnum].triggers)
				{
					int sourceX = trigger.sourcex * 16;
					int sourceY = trigger.sourcey * 16;
					Util.DrawBoxBuffer(new Point(sourceX + 4, sourceY + 4), new Point(8, 8), Color.Blue, this.mapBuffer, this.fullMapWidth, this.fullMapHeight, false);
				}
			}

			// Gathers the pieces of the collision layer: bg pieces when layer 1 collision is used
			// and a layer 1 pass is shown, or fg pieces when layer 2 collision is used and a layer
			// 2 pass is shown.
			if (this.drawTriggers)
			{
				ArrayList collisionLayerPieces = new ArrayList();
				if (this.drawBG1 || this.drawFG1)
				{
					if (!allmaps[mapnum].useLayer2Collision)
					{
						foreach (PiecePlacement placement in allmaps[mapnum].bgpieces)
						{
							collisionLayerPieces.Add(placement);
						}
					}
				}
				if (this.drawBG2 || this.drawFG2)
				{
					if (allmaps[mapnum].useLayer2Collision)
					{
						foreach (PiecePlacement placement in allmaps[mapnum].fgpieces)
						{
							collisionLayerPieces.Add(placement);
						}
					}
				}
				foreach(PiecePlacement placement in collisionLayerPieces){
					bool visOk = true;

					if (hidePiecesCheck.Checked)
					{
						if (flagFilterValues.ContainsKey(placement.visibilityFlag))
						{
							if (flagFilterValues[placement.visibilityFlag] < placement.visMinimum || flagFilterValues[placement.visibilityFlag] > placement.visMaximum)
							{
								visOk = false;
							}
						}
					}
					if (placement.visible)
					{
						if (visOk)
						{
							int piecenum = placement.piecenum;
							// Only piece numbers whose allmaps index is at least 3 and inside the
							// array are considered here and in the later marker blocks.
							if(piecenum + 2 >= 3 && piecenum + 2 < MapEditorControl.allmaps.Length)
							{
								MapPiece thisPiece = MapEditorControl.allmaps[piecenum + 2];

								for (int i = 0; i < thisPiece.height; i++)
								{
									for (int j = 0; j < thisPiece.width; j++)
									{
										int yi = placement.y * 16 + i * 16;
										int xi = placement.x * 16 + j * 16;

										// Cells are kept if they start within one tile of the map,
										// which lets partly visible cells at the top or left edge
										// through.
										if(xi >= -16 && xi < fullMapWidth && yi >= -16 && yi < fullMapHeight)
										{
											int tileIndex = thisPiece.data[i * thisPiece.width + j];
											int tileset16 = allmaps[mapnum].tileset16;
									
											
											Tileset16 tsColData = this.tileManager.getTileset16(tileset16);

											// Cells whose tile index equals the special event's
											// tile get a yellow box.
											if (tileIndex == allmaps[mapnum].specialEventType.AssociatedTileIndex)
											{
												Util.DrawBoxBuffer(new Point(xi + 4, yi + 4), new Point(8, 8), Color.Yellow, this.mapBuffer, this.fullMapWidth, this.fullMapHeight, false);

											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Draws each visible collision-layer cell's collision type into the buffer, using the
			// same piece selection as the trigger markers.
			if (this.drawCollisions)
			{
				ArrayList collisionLayerPieces = new ArrayList();
				if (this.drawBG1 || this.drawFG1)
				{
					if (!allmaps[mapnum].useLayer2Collision)
					{
						foreach (PiecePlacement placement in allmaps[mapnum].bgpieces)
						{
							collisionLayerPieces.Add(placement);
						}
					}
				}
				if (this.drawBG2 || this.drawFG2)
				{
					if (allmaps[mapnum].useLayer2Collision)
					{
						foreach (PiecePlacement placement in allmaps[mapnum].fgpieces)
						{
							collisionLayerPieces.Add(placement);
						}
					}
				}
				foreach(PiecePlacement placement in collisionLayerPieces){
					bool visOk = true;

					if (hidePiecesCheck.Checked)
					{
						if (flagFilterValues.ContainsKey(placement.visibilityFlag))
						{
							if (flagFilterValues[placement.visibilityFlag] < placement.visMinimum || flagFilterValues[placement.visibilityFlag] > placement.visMaximum)
							{
								visOk = false;
							}
						}
					}
					if (placement.visible)
					{
						if (visOk)
						{
							int piecenum = placement.piecenum;
							if(piecenum + 2 >= 3 && piecenum + 2 < MapEditorControl.allmaps.Length)
							{
								MapPiece thisPiece = MapEditorControl.allmaps[piecenum + 2];

								for (int i = 0; i < thisPiece.height; i++)
								{
									for (int j = 0; j < thisPiece.width; j++)
									{
										int yi = placement.y * 16 + i * 16;
										int xi = placement.x * 16 + j * 16;

										if(xi >= -16 && xi < fullMapWidth && yi >= -16 && yi < fullMapHeight)
										{
											int tileIndex = thisPiece.data[i * thisPiece.width + j];
											if (allmaps[mapnum].useLayer2Collision)
											{
												// With layer 2 collision, tile indices are shifted
												// by 192 before lookup; tile 5 reads entry 197.
												// getDoorTileCount applies the same shift.
												tileIndex += 192;
											}
											int tileset16 = allmaps[mapnum].tileset16;
									
											
											Tileset16 tsColData = this.tileManager.getTileset16(tileset16);

											Tile16 t = tsColData.getTile(tileIndex);
											Util.DrawCollisionBuffer(this.mapBuffer, this.fullMapWidth, this.fullMapHeight, new Point(xi, yi), t.getCollisionType().getTypeEnum());

										}
									}
								}
							}
						}
					}
				}
			}

			// Outlines only bg pieces in white, at their full pixel extent.
			if (this.drawPieceBorders)
			{
				foreach (PiecePlacement placement in allmaps[mapnum].bgpieces)
				{
					int piecenum = placement.piecenum;
					if (piecenum + 2 >= 3 && piecenum + 2 < MapEditorControl.allmaps.Length)
					{
						MapPiece thisPiece = MapEditorControl.allmaps[piecenum + 2];

						int top = placement.y * 16;
						int left = placement.x * 16;
						int bottom = placement.y * 16 + thisPiece.height * 16;
						int right = placement.x * 16 + thisPiece.width * 16;


						Util.DrawRectangleBuffer(new Point(left, top), new Point(right - left, bottom - top), Color.White, this.mapBuffer, this.fullMapWidth, this.fullMapHeight, false);
						




					}
				}
			}

			// Copies the BGR buffer into the bitmap. On any exception it logs and tries again, and
			// only leaves the loop once a lock and copy go through.
			lock (withLayers)
			{
				for (; ; )
				{
					try
					{
						BitmapData destBitmapData = withLayers.LockBits(new Rectangle(0, 0, withLayers.Width, withLayers.Height), ImageLockMode.WriteOnly, withLayers.PixelFormat);
						System.Runtime.InteropServices.Marshal.Copy(mapBuffer, 0, destBitmapData.Scan0, withLayers.Width * withLayers.Height * 3);
						withLayers.UnlockBits(destBitmapData);
						break;
					}
					catch (Exception ex)
					{
						LoggingServer.logDebug("Oh shit.", "map");
						LoggingServer.log("" + ex);
					}
				}
			}

			// fullMap is replaced before the previous bitmap is disposed, so it never refers to a
			// disposed image.
			fullMap = withLayers;
			if (oldbm != null)
			{
				oldbm.Dispose();
			}
		}

		/// <summary>
		/// Shows the part of fullMap under the scroll offsets by drawing it shifted left and up
		/// onto a viewport-sized bitmap. With hscroll 32, map column 32 appears at column 0. The
		/// full map is generated only when fullMap is still null. The viewport size is rounded down
		/// to a multiple of 4, e.g. 203 becomes 200.
		/// </summary>
		private void DrawMap()
		{
			if (this.pictureBox1Width <= 0 || this.pictureBox1Height <= 0)
			{
				return;
			}
			int width4 = pictureBox1Width;
			int height4 = pictureBox1Height;
			if (width4 % 4 != 0)
			{
				width4 -= width4 % 4;
			}
			if (height4 % 4 != 0)
			{
				height4 -= height4 % 4;
			}
			Bitmap capture = new Bitmap(width4, height4, PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(capture);
			
			if(fullMap == null)
			{
				GenerateEntireMap();
			}
			g.DrawImage(fullMap, new Point(-hscroll, -vscroll));	
			g.Dispose();
			
			Util.SetFormField(this.pictureBox1, "Image", capture);
		}

		/// <summary>
		/// Counts distinct 16x16 cells in the collision layer (fg pieces when layer 2 collision is
		/// used, otherwise bg pieces) whose collision table entry has bit 128 set in b2. The
		/// 128x128 grid, indexed by tile position, keeps overlapping pieces from counting the same
		/// cell twice.
		/// </summary>
		int getDoorTileCount(int mapnum)
		{
			int tileset16 = allmaps[mapnum].tileset16;
			int retval = 0;

			Tileset16 tileset = this.tileManager.getTileset16(tileset16);
			
			ArrayList pieces = (allmaps[mapnum].useLayer2Collision) ? allmaps[mapnum].fgpieces : allmaps[mapnum].bgpieces;


			bool[,] doorsfound = new bool[128,128];
			foreach (PiecePlacement placement in pieces)
			{
				int pieceNum = placement.piecenum;
				MapPiece thisPiece = MapEditorControl.allmaps[pieceNum + 2];
				// The loops step in pixels by 16, but every use divides back to tile units, so i
				// and j act as tile row and column times 16.
				for (int i = 0; i < thisPiece.height * 16; i += 16)
				{
					for (int j = 0; j < thisPiece.width * 16; j += 16)
					{
						int tileIndexData = (i >> 4) * thisPiece.width + (j >> 4);
						int tileIndex = thisPiece.data[tileIndexData];
						if (allmaps[mapnum].useLayer2Collision)
						{
							tileIndex += 192;
						}
						Tile16 tData = tileset.getTile(tileIndex);

						// The cell's tile position is placement plus offset inside the piece; e.g.
						// a piece at x = 4 with j = 32 gives column 6.
						bool notfound = !doorsfound[(placement.x + (j / 16)),(placement.y + (i / 16))];

						if (notfound && (tileManager.collisionTableEntries[tData.getCollisionType().getSomType()].b2 & 128) > 0)
						{
							retval ++;
							doorsfound[(placement.x + (j / 16)),(placement.y + (i / 16))] = true;
						}
					}
				}


				
			}

			return retval;
		}
    }
}
