/*
 * Stores a tile manager's palettes as one binary blob and reads them back into it. The layout is
 * one format byte (1), then n*7+1 records where n is numPalettesPerTileset, each holding 48
 * serialized palette bytes followed by 16 flag bytes, one per color.
 */
using System.IO;

namespace Ralrator.ProjectFiles {
	class TilesetPalettesContainedFile : ContainedFile {
		public TilesetPalettesContainedFile(string name, byte[] data) {
			this.data = data;
			this.filename = name;
			this.id = 1;
		}



		public TilesetPalettesContainedFile(TileManager m) {
			filename = "tilesetpalettes";
			id = 1;
			generateData(m);
		}


		/*
		 * attempts to read the palettes out of the file and
		 * adds them onto the TileManager if the data's in the correct
		 * format
		 * 
		 * Returns true on success.
		 */
		public bool decodePalettes(TileManager t) {

			MemoryStream str = new MemoryStream(data);
			BinaryReader read = new BinaryReader(str);

			byte format = read.ReadByte(); //first, the encode format indicator
			// Any other format byte leaves the manager untouched and returns false.
			if(format == 0x01) {

				// Existing palettes are dropped first, so decoding replaces them rather than
				// appending.
				t.clearAllPalettes();
				for(int i = 0; i < 
				    GlobalOffsetsAndStuff.numPalettesPerTileset * 7+1; i++) {
					byte[] pal = read.ReadBytes(48);


					byte[] bits = read.ReadBytes(16);

					SNESPalette p = SNESPalette.DeSerialize(pal);
					for(int q = 0; q < 16; q++) {
						// Only a byte of exactly 1 becomes true, matching the 1/0 that
						// generateData writes.
						p.otherBit[q] = bits[q] == 1;
					}
					t.addPalette(p);
				}

				t.palettesModified = true;
				return true;
			}

			return false; //unknown format, fail

		}


		private void generateData(TileManager tm) {
			// Sized exactly as 64 bytes per record plus the format byte; the stream over this
			// array cannot grow, so Serialize must yield 48 bytes.
			data = new byte[(GlobalOffsetsAndStuff.numPalettesPerTileset
				*7 +1)*64+1];
			MemoryStream s = new MemoryStream(data);
			BinaryWriter write = new BinaryWriter(s);

			write.Write((byte)1);


			for(int i = 0; i < GlobalOffsetsAndStuff.numPalettesPerTileset*7+1; i++) {
				write.Write(tm.getPalette(i).Serialize());

				byte[] bits = new byte[16];

				for(int q = 0; q < 16; q++) {
					bits[q] = tm.getPalette(i).otherBit[q] ? (byte)1 : (byte)0;
				}

				write.Write(bits);
			}
		}


	}
}
