/*
 * Once any map is flagged modified, this rewrites every full map's header, object, piece and
 * trigger data into the ROM, and patches 65816 machine code so the game can find data that may now
 * sit in different banks. Each data pass packs one map's bytes, places them with
 * RomExpansionController.getNextWriteOffset inside fixed file ranges, stores a 16-bit pointer per
 * map, and records the map index where the 64 KB bank changes. From those records it emits a
 * lookup routine in space from requestSpace and writes a JSL to it at a fixed file offset. File
 * offsets sit 512 bytes past CPU addresses, and adding 12<<20 (0xC00000) forms long addresses.
 * With fixTriggers set, trigger entries grow to four bytes, and more routines are emitted that
 * search a map's entries using a per-map count table.
 */
using System;
using System.Windows.Forms;
using Ralrator.fullmap;

using System.IO;


using System.Collections.Generic;



namespace Ralrator
{
	public partial class FullMapEditorControl : UserControl, SomeditVScrollable, MouseWheelControl
	{
		/// <summary>
		/// Takes a writer over the whole ROM file and writes nothing unless some map is modified.
		/// It then rewrites maps 0 to numFullMaps-2 and all the generated code, and each block is
		/// written after an explicit Seek.
		/// </summary>
		public void SaveAllMaps(BinaryWriter romFile)
		{
			bool foundMod = false;

			// One modified map is enough to rewrite every map.
			foreach (Map m in allmaps)
			{
				if (m.modified)
				{
					foundMod = true;
				}
			}

			if (foundMod)
			{
				var mapsBlocks = new List<ContiguousDataBlock>();
				// Headers and objects are placed only within this one file range; offset carries
				// the running write position from its inclusive start across all maps.
				mapsBlocks.Add(new ContiguousDataBlock(561664, 582248));

				uint offset = (uint) mapsBlocks[0].startInclusive;
				// prevOffset starts at 0, so (prevOffset - 512) wraps as uint to 0xFFFFFE00 and
				// shifts to 0xFFFF. No real offset has that bank, so map 0 always gets a bankMap
				// entry.
				uint prevOffset = 0;

				// Maps each map index where the bank changes to that bank number, which is (file
				// offset - 512) >> 16.
				var bankMap = new Dictionary<int, uint>();

				// Runs numFullMaps - 1 times, so the last index in allmaps is not written here.
				for (int i = 0; i < GlobalOffsetsAndStuff.numFullMaps - 1; i++)
				{
					Map m = allmaps[i];
					List<byte> bytes = new List<byte>();
					byte[] header = new byte[8];

					// Starts from the map's stored 8 header bytes, so bits the editor does not
					// model keep their values and unmodified maps are written back unchanged.
					for (int b = 0; b < 8; b++)
					{
						header[b] = m.headerData[b];
					}

					if (m.modified)
					{
						// Each AND keeps the bits owned by other fields, and the OR that follows
						// drops in the edited value. Here the top two bits stay and tileset8 fills
						// the low six.
						header[0] &= 192;
						header[0] |= (byte) m.tileset8;
						
						header[1] &= 128;
						header[1] |= (byte) m.paletteSet;
						
						// Only bit 5 survives. Bit 7 marks a layer2offset of 192, bit 6 marks a
						// layer1offset of 192, and tileset16 is ORed into the low bits.
						header[2] &= 32;
						if (m.layer2offset == 192)
						{
							header[2] |= 128;
						}
						if (m.layer1offset == 192)
						{
							header[2] |= 64;
						}
						header[2] |= (byte) m.tileset16;
						
						// Bit 2 holds the walk-on flag. The later mask of 252 clears only bits 0
						// and 1 for the special-event RomValue, so the two fields share byte 3
						// without disturbing each other.
						header[3] &= 251;
						if (m.hasWalkonEvent)
						{
							header[3] |= 4;
						}

						header[3] &= 252;
						header[3] |= m.specialEventType.RomValue;

						// 95 is 0x5F, which clears bits 7 and 5 before flammieAvailable and
						// magicRopeAvailable set them again.
						header[4] &= 95;
						if (m.flammieAvailable)
						{
							header[4] |= 128;
						}
						if (m.magicRopeAvailable)
						{
							header[4] |= 32;
						}
						
						header[5] &= 192;
						header[5] |= m.displaySettingsIndex;

                        // A hostile map stores 255 in byte 7 outright. Otherwise bit 7 is kept and
                        // npcpal fills the low seven bits. Byte 6 is never edited.
                        if (m.hostile)
                        {
                        	header[7] = 255;
                        } else
                        {
                        	header[7] &= 128;
                        	header[7] |= (byte) m.npcpal;
                        }
					}


					// The header opens this map's block, followed by 8 bytes per object.
					for (int b = 0; b < 8; b++)
					{
						bytes.Add(header[b]);
					}

					//Now do objects
					for (int k = 0; k < m.objects.Count; k++)
					{
						ObjectPlacement o = (ObjectPlacement) (m.objects[k]);
						// Each object record starts from its stored 8 bytes and is re-encoded only
						// when the map is modified.
						byte[] od = new byte[8];
						for (int l = 0; l < 8; l++)
						{
							od[l] = o.originalData[l];
						}
						if (m.modified)
						{
							// x goes in the low seven bits of byte 2 and y in byte 3. Bit 7 of
							// byte 3 is set further down for objects that are not mobile.
							od[2] &= 128;
							od[2] |= (byte) o.x;
							od[3] = 0;
							od[3] |= (byte) o.y;

							od[6] = 0;
							od[7] &= 248;
							// ev is split across bytes 6 and 7. For ev 0x2AB, byte 6 becomes 0xAB,
							// and byte 7 keeps its top five bits with 0x02 ORed in.
							od[6] = (byte) o.ev;
							od[7] |= (byte) (o.ev >> 8);
							od[5] = (byte) o.graphicSet;
							od[0] = o.visibilityFlag;
							od[1] = 0;
							// visMinimum goes in the high nibble and visMaximum in the low nibble,
							// so 3 and 9 give 0x39.
							od[1] |= (byte) (o.visMinimum << 4);
							od[1] |= o.visMaximum;
							od[4] &= 63;
							// direction takes the top two bits of byte 4; the low six stored bits
							// are kept.
							od[4] |= (byte) (o.direction.value << 6);
							if (!o.mobile)
							{
								od[3] |= 128;
							}
						}

						
						for (int l = 0; l < 8; l++)
						{
							bytes.Add(od[l]);
						}
					}

					// The controller picks where a block of bytes.Count bytes goes, given the
					// running offset and the allowed ranges. Everything after this uses the
					// returned offset.
					offset = RomExpansionController.getInstance().getNextWriteOffset(mapsBlocks, offset, bytes.Count);
					
					// An entry is added only when this map's bank differs from the previous map's,
					// so maps sharing a bank share one entry. For example, offsets 0x8FE00 then
					// 0x90400 give banks 8 and 9, so the second map gets an entry.
					if (((offset - 512) >> 16) != ((prevOffset - 512) >> 16))
					{
						bankMap.Add(i, (offset - 512)>>16);
					}

					romFile.Seek((int) offset, SeekOrigin.Begin);
					romFile.Write(bytes.ToArray());


					// Each map's pointer slot is two bytes at fullMapObjectsStart + i*2. The
					// ushort cast keeps only the low 16 bits, so offset 0x90400 stores 0x0200
					// little-endian, and the bank comes from the generated routine.
					romFile.Seek(GlobalOffsetsAndStuff.fullMapObjectsStart + (i*2), SeekOrigin.Begin);
					romFile.Write((ushort) (offset - 512));

                    

                    // The next map is placed from just past this block, so blocks are laid down in
                    // map order.
                    prevOffset = offset;
					offset += (uint) (bytes.Count);
				}

				//Write bank list and code to retrieve it
				int funcOffset = RomExpansionController.getInstance().requestSpace(2 + 12*bankMap.Count);
				int funcFileOffset = funcOffset;
				funcOffset -= 512;
				// Converts the file offset to a long address. File offset 0x201000 becomes
				// 0x200E00 after subtracting 512, then 0xE00E00 after adding 0xC00000.
				funcOffset += (12 << 20);
				
				// Writes a JSL to the new routine at this fixed file offset, address bytes low to
				// high, then two NOPs to make six bytes.
				romFile.BaseStream.Seek(50834, SeekOrigin.Begin);
				romFile.Write((byte) 0x22);
				romFile.Write((byte) funcOffset);
				romFile.Write((byte) (funcOffset >> 8));
				romFile.Write((byte) (funcOffset >> 16));
				romFile.Write((byte) 0xEA);
				romFile.Write((byte) 0xEA);

				romFile.Seek(funcFileOffset, SeekOrigin.Begin);

				// The routine opens with TXA and LSR, so it compares half of X against the
				// recorded indices.
				romFile.Write((byte) 0x8A);
				romFile.Write((byte) 0x4A);

				// Emits one 12-byte block per entry except the last, from the largest index down:
				// CMP #index, BCC +7, SEP #$30, LDA #(bank+0xC0), STA $1F, RTL. The 7 skips
				// exactly the last four instructions, so a smaller value falls through to the
				// next, smaller index.
				while (bankMap.Count > 1)
				{


					// Does a linear scan for the largest remaining key. Removing it means the next
					// pass finds the next smaller one.
					int largestKey = 0;

					foreach (int k in bankMap.Keys)
					{
						if (k > largestKey)
						{
							largestKey = k;
						}
					}

					uint highbits = bankMap[largestKey];
					bankMap.Remove(largestKey);

					romFile.Write((byte) 0xC9);
					// The index is written as a two-byte operand, low byte first.
					romFile.Write((byte) largestKey);
					romFile.Write((byte) (largestKey>>8));
					romFile.Write((byte) 0x90);
					romFile.Write((byte) 0x07);
					romFile.Write((byte) 0xE2);
					romFile.Write((byte) 0x30);
					romFile.Write((byte) 0xA9);
					// Adding 0xC0 turns a bank number into the high address byte, so bank 9
					// becomes 0xC9.
					romFile.Write((byte) (highbits+0xC0));
					romFile.Write((byte) 0x85);
					romFile.Write((byte) 0x1F);
					romFile.Write((byte) 0x6B);
				}

				// The while loop leaves at most one entry, the smallest index. This loop reads its
				// bank for the fallback block.
				uint last_highbyte = 0;

				foreach (int k in bankMap.Keys)
				{
					last_highbyte = (bankMap[k]);
				}

				// The fallback block has no compare or branch and is reached when the value is
				// below every larger index.
				romFile.Write((byte) 0xE2);
				romFile.Write((byte) 0x30);
				romFile.Write((byte) 0xA9);
				romFile.Write((byte) (last_highbyte+0xC0));
				romFile.Write((byte) 0x85);
				romFile.Write((byte) 0x1F);
				romFile.Write((byte) 0x6B);

				//START BACKGROUND PIECE//

				var backBlocks = new List<ContiguousDataBlock>();
				// Piece data may go in either of these two file ranges, and the controller is
				// given both.
				backBlocks.Add(new ContiguousDataBlock(546304+2, 553389));
				backBlocks.Add(new ContiguousDataBlock(554504, 559863));
				
				offset = (uint) backBlocks[0].startInclusive;
				prevOffset = 0;

				var bankMap2 = new Dictionary<int, uint>();

				for (int i = 0; i < GlobalOffsetsAndStuff.numFullMaps - 1; i++)
				{
					Map m = allmaps[i];
					List<byte> bytes = new List<byte>();

					// A piece block is 0xFE, then 5 bytes per background piece, then 0xFF, then 5
					// bytes per foreground piece. Unlike headers and objects, these bytes are
					// rebuilt from the editor's fields for every map.
					bytes.Add(0xFE);
					for (int k = 0; k < m.bgpieces.Count; k++)
					{
						PiecePlacement bp = (PiecePlacement) (m.bgpieces[k]);
						byte visFlag = bp.visibilityFlag;
						byte vis = (byte) ((bp.visMinimum << 4) | (bp.visMaximum));
						byte piece = (byte) (bp.piecenum);
						// x and y are doubled, and their low bits carry bits 8 and 9 of piecenum,
						// whose low eight bits form the piece byte. For example, piecenum 0x1A5 at
						// x 10, y 3 gives piece 0xA5, x 0x15 and y 0x06.
						byte x = (byte) (bp.x << 1);
						byte y = (byte) (bp.y << 1);

						if (((bp.piecenum & 0x100) > 0))
						{
							x |= 1;
						}
						if (((bp.piecenum & 0x200) > 0))
						{
							y |= 1;
						}

						bytes.Add(visFlag);
						bytes.Add(vis);
						bytes.Add(piece);
						bytes.Add(x);
						bytes.Add(y);

					}

					bytes.Add(0xFF);

					// Foreground pieces use the same five-byte encoding as background ones.
					for (int k = 0; k < m.fgpieces.Count; k++)
					{
						PiecePlacement fg = (PiecePlacement) (m.fgpieces[k]);
						byte visFlag = fg.visibilityFlag;
						byte vis = (byte) ((fg.visMinimum << 4) | (fg.visMaximum));
						byte piece = (byte) (fg.piecenum);
						byte x = (byte) (fg.x << 1);
						byte y = (byte) (fg.y << 1);

						if (((fg.piecenum & 0x100) > 0))
						{
							x |= 1;
						}
						if (((fg.piecenum & 0x200) > 0))
						{
							y |= 1;
						}

						bytes.Add(visFlag);
						bytes.Add(vis);
						bytes.Add(piece);
						bytes.Add(x);
						bytes.Add(y);

					}

					// Placement, bank tracking and pointer writing work as in the header pass,
					// against the piece ranges and fullMapPiecePlacementStart.
					offset = RomExpansionController.getInstance().getNextWriteOffset(backBlocks, offset, bytes.Count);
					
					if (((offset - 512) >> 16) != ((prevOffset - 512) >> 16))
					{
						bankMap2.Add(i, (offset - 512)>>16);
					}

					romFile.Seek((int) offset, SeekOrigin.Begin);
					romFile.Write(bytes.ToArray());

					romFile.Seek(GlobalOffsetsAndStuff.fullMapPiecePlacementStart + (i*2), SeekOrigin.Begin);
					romFile.Write((ushort) (offset - 512));

					prevOffset = offset;
					offset += (uint) (bytes.Count);
				}

				//Write bank list and code to retrieve it
				int funcOffset2 = RomExpansionController.getInstance().requestSpace(2 + 12*bankMap2.Count);
				int funcFileOffset2 = funcOffset2;
				funcOffset2 -= 512;
				funcOffset2 += (12 << 20);
				
				// The piece routine has the same 12-byte-per-entry shape but is hooked at its own
				// fixed offset.
				romFile.BaseStream.Seek(52642, SeekOrigin.Begin);
				romFile.Write((byte) 0x22);
				romFile.Write((byte) funcOffset2);
				romFile.Write((byte) (funcOffset2 >> 8));
				romFile.Write((byte) (funcOffset2 >> 16));
				romFile.Write((byte) 0xEA);
				romFile.Write((byte) 0xEA);

				romFile.Seek(funcFileOffset2, SeekOrigin.Begin);

				romFile.Write((byte) 0x8A);
				romFile.Write((byte) 0x4A);

				while (bankMap2.Count > 1)
				{


					int largestKey = 0;

					foreach (int k in bankMap2.Keys)
					{
						if (k > largestKey)
						{
							largestKey = k;
						}
					}

					uint highbits = bankMap2[largestKey];
					bankMap2.Remove(largestKey);

					romFile.Write((byte) 0xC9);
					romFile.Write((byte) largestKey);
					romFile.Write((byte) (largestKey>>8));
					romFile.Write((byte) 0x90);
					romFile.Write((byte) 0x07);
					romFile.Write((byte) 0xE2);
					romFile.Write((byte) 0x30);
					romFile.Write((byte) 0xA9);
					romFile.Write((byte) (highbits+0xC0));
					romFile.Write((byte) 0x85);
					// This routine stores the bank byte to $22, where the header routine uses $1F.
					romFile.Write((byte) 0x22);
					romFile.Write((byte) 0x6B);
				}

				last_highbyte = 0;

				foreach (int k in bankMap2.Keys)
				{
					last_highbyte = (bankMap2[k]);
				}

				romFile.Write((byte) 0xE2);
				romFile.Write((byte) 0x30);
				romFile.Write((byte) 0xA9);
				romFile.Write((byte) (last_highbyte+0xC0));
				romFile.Write((byte) 0x85);
				romFile.Write((byte) 0x22);
				romFile.Write((byte) 0x6B);

				//START TRIGGERS//


				if (!fixTriggers)
				{
					// Without fixTriggers, a map's trigger block is a list of two-byte entries:
					// the walk-on event if present, then RomValue special events, then every
					// trigger.
					var triggerBlocks = new List<ContiguousDataBlock>();
					triggerBlocks.Add(new ContiguousDataBlock(542208, 545150));
					triggerBlocks.Add(new ContiguousDataBlock(560128, 561576));

					offset = (uint) triggerBlocks[0].startInclusive;
					prevOffset = 0;

					var bankMap3 = new Dictionary<int, uint>();

					for (int i = 0; i < GlobalOffsetsAndStuff.numFullMaps - 1; i++)
					{
						Map m = allmaps[i];
						List<byte> bytes = new List<byte>();

						//write walk on event
						if (m.hasWalkonEvent)
						{
							bytes.Add((byte) (m.walkOnEvent.data));
							bytes.Add((byte) (m.walkOnEvent.data >> 8));
						}

						//write special events
						for (int k = 0; k < m.specialEventType.RomValue; k++)
						{
							// The special-event type's RomValue doubles as the number of entries
							// read from specialEvents.
							bytes.Add((byte) (m.specialEvents[k].data));
							bytes.Add((byte) (m.specialEvents[k].data >> 8));
						}

						//write triggers
						for (int k = 0; k < m.triggers.Count; k++)
						{
							Trigger tr = (Trigger) (m.triggers[k]);

							bytes.Add((byte) (tr.data));
							bytes.Add((byte) (tr.data >> 8));
						}

						offset = RomExpansionController.getInstance().getNextWriteOffset(triggerBlocks, offset, bytes.Count);

						if (((offset - 512) >> 16) != ((prevOffset - 512) >> 16))
						{
							bankMap3.Add(i, (offset - 512)>>16);
						}

						romFile.Seek((int) offset, SeekOrigin.Begin);
						romFile.Write(bytes.ToArray());

						romFile.Seek(GlobalOffsetsAndStuff.fullMapTriggerDefinitionsStart + (i*2), SeekOrigin.Begin);
						romFile.Write((ushort) (offset - 512));

						prevOffset = offset;
						offset += (uint) (bytes.Count);
					}

					//Write bank list and code to retrieve it
					int funcOffset3 = RomExpansionController.getInstance().requestSpace(2 + 18*bankMap3.Count);
					// Each bank entry in this routine takes 18 bytes, after the same 2-byte TXA,
					// LSR prefix.
					int funcFileOffset3 = funcOffset3;
					funcOffset3 -= 512;
					funcOffset3 += (12 << 20);

					// This hook is the JSL plus eight NOPs, twelve bytes in all.
					romFile.BaseStream.Seek(47207, SeekOrigin.Begin);
					romFile.Write((byte) 0x22);
					romFile.Write((byte) funcOffset3);
					romFile.Write((byte) (funcOffset3 >> 8));
					romFile.Write((byte) (funcOffset3 >> 16));

					for (int i = 0; i < 8; i++)
					{
						romFile.Write((byte) 0xEA);
					}

					romFile.Seek(funcFileOffset3, SeekOrigin.Begin);

					romFile.Write((byte) 0x8A);
					romFile.Write((byte) 0x4A); //SHIFTED ONCE

					while (bankMap3.Count > 1)
					{


						int largestKey = 0;

						foreach (int k in bankMap3.Keys)
						{
							if (k > largestKey)
							{
								largestKey = k;
							}
						}

						uint highbits = bankMap3[largestKey];
						bankMap3.Remove(largestKey);

						// Each block is CMP #index, then BCC +13, where 13 covers every byte from
						// the first 0xBF through the 0x6B. On the taken path a value is read from
						// a fixed long address indexed by X and $00 is added with CLC/ADC. The sum
						// goes to X, and the final long load reads from the chosen bank at offset
						// X.
						romFile.Write((byte) 0xC9);
						romFile.Write((byte) largestKey);
						romFile.Write((byte) (largestKey>>8));
						romFile.Write((byte) 0x90);
						romFile.Write((byte) 0x0D);
						romFile.Write((byte) 0xBF);
						romFile.Write((byte) 0x00);
						romFile.Write((byte) 0x40);
						romFile.Write((byte) 200);
						romFile.Write((byte) 0x18);
						romFile.Write((byte) 0x65);
						romFile.Write((byte) 0x00);
						romFile.Write((byte) 0xAA);
						romFile.Write((byte) 0xBF);
						romFile.Write((byte) 0);
						romFile.Write((byte) 0);
						romFile.Write((byte) (highbits+0xC0));
						romFile.Write((byte) 0x6B);
					}

					last_highbyte = 0;

					foreach (int k in bankMap3.Keys)
					{
						last_highbyte = (bankMap3[k]);
					}

					// The fallback block carries the smallest remaining entry's bank.
					romFile.Write((byte) 0xBF);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x40);
					romFile.Write((byte) 0xC8);
					romFile.Write((byte) 0x18);
					romFile.Write((byte) 0x65);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0xAA);
					romFile.Write((byte) 0xBF);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) (last_highbyte+0xC0));
					romFile.Write((byte) 0x6B);
				}
				else
				{
					// With fixTriggers, a table with one byte per map is placed first. Each byte
					// counts triggers, plus one for a walk-on event, plus RomValue special events:
					// 3 triggers, a walk-on event and RomValue 2 give 6. A count over 255 wraps in
					// the byte cast.
					int triggerCountList = RomExpansionController.getInstance().requestSpace(GlobalOffsetsAndStuff.numFullMaps);
					// This is the long address of the count table, used later by the search
					// routine's indexed load.
					int triggerCountListPC = triggerCountList + (12 << 20) - 512;
					romFile.Seek(triggerCountList, SeekOrigin.Begin);
					for (int i = 0; i < GlobalOffsetsAndStuff.numFullMaps - 1; i++)
					{
						byte num = (byte) (allmaps[i].triggers.Count);
						if (allmaps[i].hasWalkonEvent)
							num++;
						if (allmaps[i].specialEventType != SpecialEventTileNumberEnum.NO_SPECIAL_EVENT)
							num += allmaps[i].specialEventType.RomValue;
						romFile.Write(num);
					}


					var triggerBlocks = new List<ContiguousDataBlock>();
					triggerBlocks.Add(new ContiguousDataBlock(542208, 545150));
					triggerBlocks.Add(new ContiguousDataBlock(560128, 561576));

					offset = (uint) triggerBlocks[0].startInclusive;
					prevOffset = 0;

					var bankMap3 = new Dictionary<int, uint>();
					var bankMapScrCheck = new Dictionary<int, uint>();

					for (int i = 0; i < GlobalOffsetsAndStuff.numFullMaps - 1; i++)
					{
						Map m = allmaps[i];
						List<byte> bytes = new List<byte>();

						//write walk on event
						if (m.hasWalkonEvent)
						{
							// Entries are four bytes here. Walk-on and special-event entries get
							// 128,128 in the extra slots, while triggers get sourcex and sourcey.
							bytes.Add((byte) (m.walkOnEvent.data));
							bytes.Add((byte) (m.walkOnEvent.data >> 8));
							bytes.Add((byte) 128);
							bytes.Add((byte) 128);
						}

						//write special events
						for (int k = 0; k < m.specialEventType.RomValue; k++)
						{
							bytes.Add((byte) (m.specialEvents[k].data));
							bytes.Add((byte) (m.specialEvents[k].data >> 8));
							bytes.Add((byte) 128);
							bytes.Add((byte) 128);
						}

						//write triggers
						for (int k = 0; k < m.triggers.Count; k++)
						{
							Trigger tr = (Trigger) (m.triggers[k]);

							bytes.Add((byte) (tr.data));
							bytes.Add((byte) (tr.data >> 8));
							bytes.Add((byte) (tr.sourcex));
							bytes.Add((byte) (tr.sourcey));
						}


						offset = RomExpansionController.getInstance().getNextWriteOffset(triggerBlocks, offset, bytes.Count);

						if (((offset - 512) >> 16) != ((prevOffset - 512) >> 16))
						{
							bankMap3.Add(i, (offset - 512)>>16);
							// A second copy of each entry goes into bankMapScrCheck, because
							// emitting the first routine removes entries from bankMap3 as it goes.
							bankMapScrCheck.Add(i, (offset - 512)>>16);
						}

						romFile.Seek((int) offset, SeekOrigin.Begin);
						romFile.Write(bytes.ToArray());

						romFile.Seek(GlobalOffsetsAndStuff.fullMapTriggerDefinitionsStart + (i*2), SeekOrigin.Begin);
						romFile.Write((ushort) (offset - 512));

						prevOffset = offset;
						offset += (uint) (bytes.Count);
					}



					//Write bank list and code to retrieve it
					int funcOffset3 = RomExpansionController.getInstance().requestSpace(7 + 18*bankMap3.Count);
					// Space is 7 bytes of prefix plus 18 per entry. The prefix doubles $00 before
					// the blocks add it to the looked-up value.
					int funcFileOffset3 = funcOffset3;
					funcOffset3 -= 512;
					funcOffset3 += (12 << 20);

					romFile.BaseStream.Seek(47207, SeekOrigin.Begin);
					romFile.Write((byte) 0x22);
					romFile.Write((byte) funcOffset3);
					romFile.Write((byte) (funcOffset3 >> 8));
					romFile.Write((byte) (funcOffset3 >> 16));


					//write NOPs just in case
					for (int i = 0; i < 8; i++)
					{
						romFile.Write((byte) 0xEA);
					}

					romFile.Seek(funcFileOffset3, SeekOrigin.Begin);

					romFile.Write((byte)0xA5); //LDA $00
					romFile.Write((byte)0x00);
					romFile.Write((byte)0x0A); //ASL
					romFile.Write((byte)0x85); //STA $00
					romFile.Write((byte)0x00);
					romFile.Write((byte) 0x8A); //TXA
					romFile.Write((byte) 0x4A); //LSR

					// These blocks are byte-for-byte those of the two-byte case.
					while (bankMap3.Count > 1)
					{


						int largestKey = 0;

						foreach (int k in bankMap3.Keys)
						{
							if (k > largestKey)
							{
								largestKey = k;
							}
						}

						uint highbits = bankMap3[largestKey];
						bankMap3.Remove(largestKey);

						romFile.Write((byte) 0xC9); //CMP
						romFile.Write((byte) largestKey); //check bank
						romFile.Write((byte) (largestKey>>8));
						romFile.Write((byte) 0x90); //BCC
						romFile.Write((byte) 0x0D); //jump to next bank
						romFile.Write((byte) 0xBF);
						romFile.Write((byte) 0x00);
						romFile.Write((byte) 0x40);

						romFile.Write((byte) 200); // iny
						romFile.Write((byte) 0x18); // CLC
						romFile.Write((byte) 0x65); // ADC $00
						romFile.Write((byte) 0x00);
						romFile.Write((byte) 0xAA); // TAX
						romFile.Write((byte) 0xBF);
						romFile.Write((byte) 0);
						romFile.Write((byte) 0);
						romFile.Write((byte) (highbits+0xC0));
						romFile.Write((byte) 0x6B);
					}

					last_highbyte = 0;

					foreach (int k in bankMap3.Keys)
					{
						last_highbyte = (bankMap3[k]);
					}



					romFile.Write((byte) 0xBF);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x40);
					romFile.Write((byte) 0xC8); // iny
					romFile.Write((byte) 0x18); // CLC
					romFile.Write((byte) 0x65); // ADC $00
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0xAA); // TAX
					romFile.Write((byte) 0xBF);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) (last_highbyte+0xC0));
					romFile.Write((byte) 0x6B);

					// Builds a second helper with a 9-byte prefix (REP #$20 plus the doubling
					// prefix) and 22 bytes per entry. The search routine below calls it with $00
					// set, and it returns its result in $00 with the accumulator back in 8-bit
					// mode.
					int funcOffset3New = RomExpansionController.getInstance().requestSpace(9 + 22*bankMapScrCheck.Count);
					int funcFileOffset3New = funcOffset3New;
					funcOffset3New -= 512;
					funcOffset3New += (12 << 20);
					romFile.Seek(funcFileOffset3New, SeekOrigin.Begin);
					romFile.Write((byte)0xC2); //REP
					romFile.Write((byte)0x20);

					romFile.Write((byte)0xA5); //LDA $00
					romFile.Write((byte)0x00);
					romFile.Write((byte)0x0A); //ASL
					romFile.Write((byte)0x85); //STA $00
					romFile.Write((byte)0x00);

					romFile.Write((byte)0x8A); //TXA
					romFile.Write((byte)0x4A); //LSR

					while (bankMapScrCheck.Count > 1)
					{
						int largestKey = 0;

						foreach (int k in bankMapScrCheck.Keys)
						{
							if (k > largestKey)
							{
								largestKey = k;
							}
						}

						uint highbits = bankMapScrCheck[largestKey];
						bankMapScrCheck.Remove(largestKey);

						romFile.Write((byte)0xC9); //CMP
						romFile.Write((byte)largestKey); //check bank
						romFile.Write((byte)(largestKey >> 8));
						romFile.Write((byte)0x90); //BCC: Branch on Carry Clear
						// 17 skips the rest of this 22-byte block: both loads, the STA $00, the
						// SEP and the RTL.
						romFile.Write((byte)17); //jump to next bank

						romFile.Write((byte)0xBF); //LDA address from bank
						romFile.Write((byte)0x00);
						romFile.Write((byte)0x40);

						romFile.Write((byte)200); // iny
						romFile.Write((byte)0x18); // CLC
						romFile.Write((byte)0x65); // ADC $00
						romFile.Write((byte)0x00);
						romFile.Write((byte)0xAA); // TAX
						romFile.Write((byte)0xBF); //LDA long, X
						// The operand 0x0002 reads two bytes further on than the first routine's
						// 0x0000.
						romFile.Write((byte)0x02);
						romFile.Write((byte)0x00);
						romFile.Write((byte)(highbits+0xC0));

						romFile.Write((byte)0x85); //STA $00
						romFile.Write((byte)0x00);
						romFile.Write((byte)0xE2); //SEP
						romFile.Write((byte)0x20);
						romFile.Write((byte)0x6B);
					}

					last_highbyte = 0;

					foreach (int k in bankMapScrCheck.Keys)
					{
						last_highbyte = (bankMapScrCheck[k]);
					}

					// The fallback block is the same 17 bytes without the compare and branch.
					romFile.Write((byte)0xBF);
					romFile.Write((byte)0x00);
					romFile.Write((byte)0x40);

					romFile.Write((byte)200); // iny
					romFile.Write((byte)0x18); // CLC
					romFile.Write((byte)0x65); // ADC $00
					romFile.Write((byte)0x00);
					romFile.Write((byte)0xAA); // TAX
					romFile.Write((byte)0xBF); //LDA long, X
					romFile.Write((byte)0x02);
					romFile.Write((byte)0x00);
					romFile.Write((byte)(last_highbyte+0xC0));
					romFile.Write((byte)0x85); //STA $00
					romFile.Write((byte)0x00);
					romFile.Write((byte)0xE2); //SEP
					romFile.Write((byte)0x20);
					romFile.Write((byte)0x6B);

					// Three NOPs overwrite the bytes at this fixed offset.
					romFile.Seek(52213, SeekOrigin.Begin);
					romFile.Write((byte) 0xEA);
					romFile.Write((byte) 0xEA);
					romFile.Write((byte) 0xEA);

					// 157 bytes is exactly the length of the routine written at conveyoradj below.
					int conveyoradj = RomExpansionController.getInstance().requestSpace(157);
					int conveyoradjPC = conveyoradj;
					conveyoradjPC -= 512;
					conveyoradjPC += (12 << 20);

					// The patched caller branches away when the routine returns $FF. Otherwise it
					// marks the slot at $7EE04B,X with $C0.
					romFile.Seek(47174, SeekOrigin.Begin);

					romFile.Write((byte) 0x22);
					romFile.Write((byte) conveyoradjPC);
					romFile.Write((byte) (conveyoradjPC >> 8));
					romFile.Write((byte) (conveyoradjPC >> 16));
					romFile.Write((byte) 0xc9); //CMP
					romFile.Write((byte) 0xff); //#$ff
					romFile.Write((byte) 0xF0); //BEQ
					romFile.Write((byte) 42);
					romFile.Write((byte) 0xA9); //LDA #$C0
					romFile.Write((byte) 0xC0);
					romFile.Write((byte) 0x9F); //STA $7EE04B,X
					romFile.Write((byte) 0x4B);
					romFile.Write((byte) 0xE0);
					romFile.Write((byte) 0x7E);
					romFile.Write((byte) 0xC2); //REP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0xA5); //LDA $DC
					romFile.Write((byte) 0xDC);
					romFile.Write((byte) 0x0A); //ASL
					romFile.Write((byte) 0xDA); //PHX
					romFile.Write((byte) 0xAA); //TAX
					for (int i = 0; i < 12; i++)
					{
						romFile.Write((byte) 0xEA); //NOP
					}

					romFile.Seek(conveyoradj, SeekOrigin.Begin);
					romFile.Write((byte) 0xBF); //LDA $7EE04B,X
					romFile.Write((byte) 0x4B);
					romFile.Write((byte) 0xE0);
					romFile.Write((byte) 0x7E);
					// A slot already holding $C0 returns $FF at once, which makes the patched
					// caller take its BEQ.
					romFile.Write((byte) 0xc9); //CMP #$C0
					romFile.Write((byte) 0xC0);
					romFile.Write((byte) 0xD0); //BNE
					romFile.Write((byte) 3);
					romFile.Write((byte) 0xA9); //LDA #$FF
					romFile.Write((byte) 0xFF);
					romFile.Write((byte) 0x6B); //RTL
					romFile.Write((byte) 0xC5); //CMP $4D
					romFile.Write((byte) 0x4D);
					// Values below $4D branch 17 bytes, the length of the SBC-to-RTL run, to the
					// search below. Otherwise carry is still set from CMP, so $00 becomes (A -
					// $4D)*2 plus bit 2 of $B8 shifted to 0 or 2. With A = $50 and that bit set,
					// the result is 8.
					romFile.Write((byte) 0x90); //BCC
					romFile.Write((byte) 17);
					romFile.Write((byte) 0xE5); //SBC $4D
					romFile.Write((byte) 0x4D);
					romFile.Write((byte) 0x0A); //ASL
					romFile.Write((byte) 0x85); //STA $00
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x85); //STA $00
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0xA5); //LDA $B8
					romFile.Write((byte) 0xB8);
					romFile.Write((byte) 0x29); //AND #$04
					romFile.Write((byte) 0x04);
					romFile.Write((byte) 0x4A); //LSR
					romFile.Write((byte) 0x65); //ADC $00
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x85); //STA $00
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x6B); //RTL
					romFile.Write((byte) 0xAF); //LDA $7EE04B
					romFile.Write((byte) 0x4B);
					romFile.Write((byte) 0xE0);
					romFile.Write((byte) 0x7E);
					// When the two values are equal, BEQ 6 skips the LDA #$C0 and the four-byte
					// STA, so $C0 is stored only when they differ.
					romFile.Write((byte) 0xCF); //CMP $00004D
					romFile.Write((byte) 0x4D);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0xF0); //BEQ
					romFile.Write((byte) 6);
					romFile.Write((byte) 0xA9); //LDA #$C0
					romFile.Write((byte) 0xC0);
					romFile.Write((byte) 0x9F); //STA $7EE04B,X
					romFile.Write((byte) 0x4B);
					romFile.Write((byte) 0xE0);
					romFile.Write((byte) 0x7E);
					romFile.Write((byte) 0xC2); //REP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0xDA); //PHX
					romFile.Write((byte) 0xA5); //LDA $DC
					romFile.Write((byte) 0xDC);
					romFile.Write((byte) 0xAA); //TAX
					romFile.Write((byte) 0xE2); //SEP
					romFile.Write((byte) 0x20);
					// Loads the entry count for the map indexed by $DC into $02, and $03 is the
					// loop index starting at 0.
					romFile.Write((byte) 0xBF); //LDA trigger count list,X
					romFile.Write((byte) triggerCountListPC);
					romFile.Write((byte) (triggerCountListPC >> 8));
					romFile.Write((byte) (triggerCountListPC >> 16));
					romFile.Write((byte) 0x85); //STA $02
					romFile.Write((byte) 0x02);
					romFile.Write((byte) 0xFA); //PLX
					romFile.Write((byte) 0xA9); //LDA #$00
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x85); //STA $03
					romFile.Write((byte) 0x03);
					romFile.Write((byte) 0xC5); //CMP $02
					romFile.Write((byte) 0x02);
					romFile.Write((byte) 0xF0); //BEQ
					// 63 bytes is the loop body from the REP below through the closing BNE. A
					// count of 0 therefore lands on the exit that sets $00 to $FFFF.
					romFile.Write((byte) 63);
					romFile.Write((byte) 0xC2); //REP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0xDA); //PHX
					romFile.Write((byte) 0xA5); //LDA $DC
					romFile.Write((byte) 0xDC);
					romFile.Write((byte) 0x0A); //ASL
					romFile.Write((byte) 0xAA); //TAX
					// Each pass sets $00 to $03*2 and calls the 22-byte-per-bank helper with X =
					// $DC*2. It then compares $00 and $01 with the low bytes of the words at
					// $7EE002,X and $7EE004,X shifted right four bits.
					romFile.Write((byte) 0xA5); //LDA $03
					romFile.Write((byte) 0x03);
					romFile.Write((byte) 0x29); //AND #$00FF
					romFile.Write((byte) 0xFF);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x0A); //ASL
					romFile.Write((byte) 0x85); //STA $00
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0xE2); //SEP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0x22); //JSL
					romFile.Write((byte) funcOffset3New);
					romFile.Write((byte) (funcOffset3New >> 8));
					romFile.Write((byte) (funcOffset3New >> 16));
					romFile.Write((byte) 0xFA); //PLX
					romFile.Write((byte) 0xC2); //REP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0xBF); //LDA $7EE002,X
					romFile.Write((byte) 0x02);
					romFile.Write((byte) 0xE0);
					romFile.Write((byte) 0x7E);
					romFile.Write((byte) 0x4A); //LSR x 4
					romFile.Write((byte) 0x4A);
					romFile.Write((byte) 0x4A);
					romFile.Write((byte) 0x4A);
					romFile.Write((byte) 0xE2); //SEP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0xC5); //CMP $00
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0xD0); //BNE
					// A mismatch on $00 skips 16 bytes to the increment. A match on $01 as well
					// takes BEQ 19 to the exit that returns $03*2 in $00.
					romFile.Write((byte) 16);
					romFile.Write((byte) 0xC2); //REP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0xBF); //LDA $7EE004,X
					romFile.Write((byte) 0x04);
					romFile.Write((byte) 0xE0);
					romFile.Write((byte) 0x7E);
					romFile.Write((byte) 0x4A); //LSR x 4
					romFile.Write((byte) 0x4A);
					romFile.Write((byte) 0x4A);
					romFile.Write((byte) 0x4A);
					romFile.Write((byte) 0xE2); //SEP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0xC5); //CMP $01
					romFile.Write((byte) 0x01);
					romFile.Write((byte) 0xF0); //BEQ
					romFile.Write((byte) 19);
					romFile.Write((byte) 0xA5); //LDA $03
					romFile.Write((byte) 0x03);
					romFile.Write((byte) 0x1A); //INC
					romFile.Write((byte) 0x85); //STA $03
					romFile.Write((byte) 0x03);
					romFile.Write((byte) 0xC5); //CMP $02
					romFile.Write((byte) 0x02);
					romFile.Write((byte) 0xD0); //BNE
					// 0xC1 is -63, which jumps back to the loop's REP while $03 has not reached
					// the count in $02.
					romFile.Write((byte) 0xC1);
					romFile.Write((byte) 0xC2); //REP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0xA9); //LDA #$FFFF
					romFile.Write((byte) 0xFF);
					romFile.Write((byte) 0xFF);
					romFile.Write((byte) 0x85); //STA $00
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0xE2); //SEP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0x6B); //RTL
					romFile.Write((byte) 0xA5); //LDA $03
					romFile.Write((byte) 0x03);
					romFile.Write((byte) 0xC2); //REP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0x29); //AND #$00FF
					romFile.Write((byte) 0xFF);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x0A); //ASL
					romFile.Write((byte) 0x85); //STA $00
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0xE2); //SEP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0x6B); //RTL

					// Eleven NOPs overwrite the bytes at this fixed offset.
					romFile.Seek(55434, SeekOrigin.Begin);
					for (int i = 0; i < 11; i++)
					{
						romFile.Write((byte) 0xEA);
					}

					// 28 bytes is exactly the length of the routine written below.
					int exInitEvChkCode = RomExpansionController.getInstance().requestSpace(28);
					int exInitEvChkCodePC = exInitEvChkCode;
					exInitEvChkCodePC -= 512;
					exInitEvChkCodePC += (12 << 20);

					// Writes a JSL to that routine, followed by seven NOPs.
					romFile.Seek(47248, SeekOrigin.Begin);
					romFile.Write((byte) 0x22);
					romFile.Write((byte) exInitEvChkCodePC);
					romFile.Write((byte) (exInitEvChkCodePC >> 8));
					romFile.Write((byte) (exInitEvChkCodePC >> 16));

					for (int i = 0; i < 7; i++)
					{
						romFile.Write((byte) 0xEA);
					}

					romFile.Seek(exInitEvChkCode, SeekOrigin.Begin); //FREESPACE

					romFile.Write((byte) 0xAF); //LDA $000000
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0xC9); //CMP #$1000
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x10);
					// BNE 10 skips the SEP, LDA #$80, four-byte STA and BRA, landing on STX $D4.
					// When the word at $000000 equals $1000, $80 goes to $7EE04A and BRA 6 skips
					// STX $D4 and the JSL. Both paths end at REP and RTL.
					romFile.Write((byte) 0xD0); //BNE
					romFile.Write((byte) 10);
					romFile.Write((byte) 0xE2); //SEP
					romFile.Write((byte) 32);
					romFile.Write((byte) 0xA9); //LDA #$80
					romFile.Write((byte) 128);
					romFile.Write((byte) 0x8F); //STA $7EE04A
					romFile.Write((byte) 0x4A);
					romFile.Write((byte) 0xE0);
					romFile.Write((byte) 0x7E);
					romFile.Write((byte) 0x80); //BRA
					romFile.Write((byte) 6);
					romFile.Write((byte) 0x86); //STX $D4
					romFile.Write((byte) 0xD4);
					romFile.Write((byte) 0x22); //JSL $01E76D
					romFile.Write((byte) 0x6D);
					romFile.Write((byte) 0xE7);
					romFile.Write((byte) 0x01);
					romFile.Write((byte) 0xC2); //REP
					romFile.Write((byte) 32);
					romFile.Write((byte) 0x6B); //RTL

					// 12 bytes is exactly the length of the routine below.
					int triggerResetCode = RomExpansionController.getInstance().requestSpace(12);
					int triggerResetCodePC = triggerResetCode;
					triggerResetCodePC -= 512;
					triggerResetCodePC += (12 << 20);

					// Writes a JSL to the reset routine, followed by five NOPs, at this fixed
					// offset.
					romFile.Seek(49387, SeekOrigin.Begin);
					romFile.Write((byte) 0x22);
					romFile.Write((byte) triggerResetCodePC);
					romFile.Write((byte) (triggerResetCodePC >> 8));
					romFile.Write((byte) (triggerResetCodePC >> 16));

					for (int i = 0; i < 5; i++)
					{
						romFile.Write((byte) 0xEA);
					}

					romFile.Seek(triggerResetCode, SeekOrigin.Begin);
					romFile.Write((byte) 0xC2); //REP
					romFile.Write((byte) 0x20);
					romFile.Write((byte) 0xA9); //LDA #$0000
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x00);
					romFile.Write((byte) 0x85); //STA $00
					romFile.Write((byte) 0x00);
					// Calls the first fixTriggers lookup routine, funcOffset3, which is already a
					// long address. $00 is cleared in 16-bit mode first, so the routine's doubling
					// of $00 leaves 0.
					romFile.Write((byte) 0x22); //JSL
					romFile.Write((byte) funcOffset3);
					romFile.Write((byte) (funcOffset3 >> 8));
					romFile.Write((byte) (funcOffset3 >> 16));
					romFile.Write((byte) 0x6B); //RTL
				}
			}

		}
	}
}
