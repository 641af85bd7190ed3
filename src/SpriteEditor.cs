/*
 * Loads every character's animation and palette from the ROM, along with the sprites its frames
 * point to. The user steps through character, frame and part, and can change a part's x, y and
 * tile; changed characters' sprites are written back. The up-downs form a chain: a new character
 * resets the frame, a new frame resets the part, and a new part fills x, y and tile under the
 * updating flag, so only a user edit reaches PartChanged. Sprites live in one dictionary keyed by
 * frame pointer, so an edit shows in every frame and character that shares it. The modified list
 * marks characters for SaveCharactersToRom, and drawNpcOrEnemy lets map views draw the same
 * sprites.
 */
using Ralrator.fullmap;
using Ralrator.ProjectFiles;
using System.IO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Ralrator
{
    /// <summary>
    /// Characters' sprites: each character has an animation (SpriteAnimation.LoadAnim) whose frames
    /// point to sprites (Util.MakeSprite) in the animation bank, one palette, and the shared 4bpp
    /// sprite tiles held by the tile manager. A part (tile16) is four 8x8 tiles (top left, top
    /// right, bottom left, bottom right) at a signed x, y from the character's position.
    /// </summary>
    public class SpriteEditor : UserControl
    {
        /// <summary>
        /// originalData keeps the bytes as read: EncodeSprite takes the header and flip bytes from
        /// it, and SaveCharactersToRom uses its length as the room the sprite has in place.
        /// </summary>
        public class sprite
        {
            public List<byte> originalData = new List<byte>();
            public List<tile16> tiles = new List<tile16>();
        }

        /// <summary>
        /// Each entry of tiles holds a sprite tile index times 32, since tiles[i] / 32 gives the
        /// index; x and y are bytes that are read back as sbyte, so 0xF8 means -8.
        /// </summary>
        public class tile16
        {
            public ushort[] tiles = new ushort[4];
            public byte x;
            public byte y;
        }

        // the bank of the frame pointer table; frame pointers are offsets into it
        internal const int animationBank = 1114624;
        /// <summary>
        /// Entries are two bytes, high byte first, holding offsets from animationBank;
        /// SaveCharactersToRom scans the first 256 of them.
        /// </summary>
        internal const int framePointerTable = animationBank + 8768;

        private TileManager tileManager;
        public List<SpriteAnimation> animations = new List<SpriteAnimation>();
        public List<SNESPalette> palettes = new List<SNESPalette>();
        /// <summary>
        /// One flag per character, parallel to animations and palettes; PartChanged sets it and
        /// SaveCharactersToRom reads it.
        /// </summary>
        public List<bool> modified = new List<bool>();
        // the sprites by frame pointer; frames with one pointer share the sprite
        public Dictionary<int, sprite> sprites = new Dictionary<int, sprite>();

        private NumericUpDown characterUpDown = new NumericUpDown();
        private NumericUpDown frameUpDown = new NumericUpDown();
        private NumericUpDown partUpDown = new NumericUpDown();
        private NumericUpDown xUpDown = new NumericUpDown();
        private NumericUpDown yUpDown = new NumericUpDown();
        private NumericUpDown tileUpDown = new NumericUpDown();
        private Label infoLabel = new Label();
        private PictureBox framePicture = new PictureBox();
        /// <summary>
        /// True while ShowPart fills the part controls, so the ValueChanged events this raises do
        /// not write back into the part.
        /// </summary>
        private bool updating;

        public SpriteEditor()
        {
            this.Dock = DockStyle.Fill;
            string[] names = { "Character", "Frame", "Part", "X", "Y", "Tile" };
            NumericUpDown[] upDowns = { characterUpDown, frameUpDown, partUpDown, xUpDown, yUpDown, tileUpDown };
            for (int i = 0; i < upDowns.Length; i++)
            {
                Label label = new Label();
                label.Text = names[i];
                label.AutoSize = true;
                label.Location = new Point(8, 12 + i * 28);
                upDowns[i].Location = new Point(80, 8 + i * 28);
                upDowns[i].Width = 70;
                // A maximum of 0 holds each control at 0 until loading and ShowPart set real
                // limits.
                upDowns[i].Maximum = 0;
                this.Controls.Add(label);
                this.Controls.Add(upDowns[i]);
            }
            // x and y are signed bytes, so they run from -128; ShowPart sets the maximum to 127.
            xUpDown.Minimum = -128;
            yUpDown.Minimum = -128;
            infoLabel.AutoSize = true;
            infoLabel.Location = new Point(8, 180);
            framePicture.Location = new Point(170, 8);
            framePicture.Size = new Size(256, 256);
            framePicture.BackColor = Color.Gray;
            this.Controls.Add(infoLabel);
            this.Controls.Add(framePicture);
            characterUpDown.ValueChanged += delegate { ShowCharacter(); };
            frameUpDown.ValueChanged += delegate { ShowFrame(); };
            partUpDown.ValueChanged += delegate { ShowPart(); };
            xUpDown.ValueChanged += delegate { PartChanged(); };
            yUpDown.ValueChanged += delegate { PartChanged(); };
            tileUpDown.ValueChanged += delegate { PartChanged(); };
        }

        public void setTileManager(TileManager t)
        {
            this.tileManager = t;
        }

        /// <summary>
        /// Clears all per-character lists first, so a second call reloads from scratch;
        /// setTileManager must come first, because the tiles go straight into the tile manager.
        /// </summary>
        public void LoadCharacters(ProjectFile p)
        {
            RomContainedFile rom = p.getRom();
            animations.Clear();
            palettes.Clear();
            modified.Clear();
            sprites.Clear();

            // 1024 tiles: the 15 bits of a sprite's tile position
            tileManager.allCharSpriteTiles.Clear();
            rom.Seek(RegionSettings.getValue("characterSpriteTilesStart"));
            // Each 512-byte row holds 16 tiles of 32 bytes (8x8 at 4 bits per pixel), so 64 rows
            // give the 1024 tiles.
            for (int row = 0; row < 64; row++)
            {
                foreach (SNESTile t in SNESTile.LoadTileRow4bppBuffer(rom.ReadBytes(512)))
                {
                    tileManager.addCharSpriteTile(t);
                }
            }

            int count = RegionSettings.getValue("numSpriteCharacters");
            for (int c = 0; c < count; c++)
            {
                // Animation pointers are two bytes per character.
                SpriteAnimation anim = new SpriteAnimation().LoadAnim(RegionSettings.getValue("characterAnimationsStart") + c * 2);
                foreach (SpriteAnimation.AnimationFrame f in anim.frames)
                {
                    // Frames that share a pointer load its sprite once, so an edit to it shows in
                    // each of them.
                    if (!sprites.ContainsKey(f.framenum))
                    {
                        rom.Seek(animationBank + f.framenum);
                        sprites[f.framenum] = Util.MakeSprite(rom);
                    }
                }
                animations.Add(anim);
                // Each character's palette is 32 bytes: 16 colours of two bytes each.
                rom.Seek(RegionSettings.getValue("characterPalettesStart") + c * 32);
                SNESPalette pal = new SNESPalette();
                pal.FromRawData(rom.ReadBytes(32));
                palettes.Add(pal);
                modified.Add(false);
            }

            // Setting Value to 0 raises no event when it is already 0, so ShowCharacter is also
            // called directly.
            characterUpDown.Maximum = Math.Max(0, count - 1);
            characterUpDown.Value = 0;
            ShowCharacter();
        }

        private sprite getFrame(int character, int frame)
        {
            // The frame index leads to a sprite through its frame pointer; LoadCharacters loads a
            // sprite for every pointer it meets, so the lookup finds one.
            return sprites[((SpriteAnimation.AnimationFrame)animations[character].frames[frame]).framenum];
        }

        private void ShowCharacter()
        {
            if (animations.Count == 0)
                return;
            int frames = animations[(int)characterUpDown.Value].frames.Count;
            infoLabel.Text = frames + " frames";
            frameUpDown.Maximum = Math.Max(0, frames - 1);
            // As with the character, the explicit ShowFrame call covers a frame value that was
            // already 0.
            frameUpDown.Value = 0;
            ShowFrame();
        }

        private void ShowFrame()
        {
            int c = (int)characterUpDown.Value;
            // A character without frames gets zero parts, which leaves the part controls at 0 and
            // lets ShowPart disable them.
            int parts = animations[c].frames.Count == 0 ? 0 : getFrame(c, (int)frameUpDown.Value).tiles.Count;
            partUpDown.Maximum = Math.Max(0, parts - 1);
            partUpDown.Value = 0;
            ShowPart();
        }

        private tile16 selectedPart()
        {
            int c = (int)characterUpDown.Value;
            if (animations[c].frames.Count == 0)
                return null;
            sprite s = getFrame(c, (int)frameUpDown.Value);
            // Returns null when the frame has no parts, which disables x, y and tile.
            return s.tiles.Count == 0 ? null : s.tiles[(int)partUpDown.Value];
        }

        private void ShowPart()
        {
            tile16 part = selectedPart();
            // updating is set before the maxima change, because lowering a maximum clamps Value
            // and raises ValueChanged, which would otherwise reach PartChanged.
            updating = true;
            xUpDown.Enabled = yUpDown.Enabled = tileUpDown.Enabled = part != null;
            xUpDown.Maximum = yUpDown.Maximum = part == null ? 0 : 127;
            tileUpDown.Maximum = part == null ? 0 : 1023;
            if (part != null)
            {
                xUpDown.Value = (sbyte)part.x;
                yUpDown.Value = (sbyte)part.y;
                // Only the top left tile's index is shown; the other three follow it when it
                // changes.
                tileUpDown.Value = part.tiles[0] / 32;
            }
            updating = false;
            DrawFrame();
        }

        /// <summary>
        /// Sets the part's x, y and tile from the view; a new tile moves its four tiles together.
        /// </summary>
        private void PartChanged()
        {
            tile16 part = selectedPart();
            if (updating || part == null)
                return;
            // The value is cast back through sbyte, so -8 is stored as 0xF8.
            part.x = (byte)(sbyte)xUpDown.Value;
            part.y = (byte)(sbyte)yUpDown.Value;
            // All four tiles move by the same step and keep their layout. For example, a top left
            // of 96 (tile 3) set to tile 5 gives a shift of 64, so 96, 128, 608 and 640 become
            // 160, 192, 672 and 704. The mask keeps each value a multiple of 32 within 15 bits.
            int shift = (int)tileUpDown.Value * 32 - part.tiles[0];
            for (int i = 0; i < 4; i++)
            {
                part.tiles[i] = (ushort)((part.tiles[i] + shift) & 0x7FE0);
            }
            modified[(int)characterUpDown.Value] = true;
            DrawFrame();
        }

        /// <summary>
        /// The frame four times as large, its position at the middle of the view; the selected
        /// part is framed.
        /// </summary>
        private void DrawFrame()
        {
            // The view is 64 frame pixels drawn at scale 4; the frame's position sits at 32, 32,
            // which is 128, 128 in the view, where the grey box one 16x16 part wide is drawn.
            Bitmap image = new Bitmap(256, 256);
            Graphics g = Graphics.FromImage(image);
            g.DrawRectangle(Pens.DarkGray, 128, 128, 64, 64);
            int c = (int)characterUpDown.Value;
            if (animations.Count > c && animations[c].frames.Count > 0)
            {
                sprite s = getFrame(c, (int)frameUpDown.Value);
                foreach (tile16 part in s.tiles)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        // Quarter i lies at column i % 2 and row i / 2, 8 pixels apart: for a part
                        // at x -8, y 0, the bottom right tile draws at 32, 40 in frame pixels.
                        tileManager.getCharSpriteTile(part.tiles[i] / 32).Draw(32 + (sbyte)part.x + (i % 2) * 8, 32 + (sbyte)part.y + (i / 2) * 8, 4, g, palettes[c], false, false);
                    }
                }
                tile16 selected = selectedPart();
                // The yellow box spans 64 view pixels, one part; a part x of -8 puts its left edge
                // at (32 - 8) * 4 = 96.
                if (selected != null)
                    g.DrawRectangle(Pens.Yellow, (32 + (sbyte)selected.x) * 4, (32 + (sbyte)selected.y) * 4, 63, 63);
            }
            g.Dispose();
            // The previous bitmap is disposed before it is replaced, so each redraw releases the
            // last image.
            if (framePicture.Image != null)
                framePicture.Image.Dispose();
            framePicture.Image = image;
        }

        /// <summary>
        /// Encodes a sprite as Util.MakeSprite reads it: the header, runs of up to 16 tiles that
        /// repeat one tile or count up from it, y and x of each part, and a flipped sprite's two
        /// extra bytes.
        /// </summary>
        private static byte[] EncodeSprite(sprite s)
        {
            List<byte> data = new List<byte>();
            // The header byte is copied unchanged from the original.
            data.Add(s.originalData[0]);
            List<ushort> all = new List<ushort>();
            foreach (tile16 part in s.tiles)
                all.AddRange(part.tiles);
            for (int i = 0; i < all.Count; )
            {
                // A run counts up when the second tile is 32 past the first and otherwise repeats
                // the first tile; a lone last tile forms a run of one.
                bool iter = i + 1 < all.Count && all[i + 1] == all[i] + 32;
                int n = 1;
                while (n < 16 && i + n < all.Count && all[i + n] == all[i] + (iter ? n * 32 : 0))
                    n++;
                // Tile values are multiples of 32, so halving one frees the low four bits for the
                // run length less one. Tiles 64, 96, 128, 160 give w = 32 | 3 = 35 and the bytes
                // 35, 0x40. Halved values stay below 0x4000, so the high byte does not reach the
                // 0x40 count-up flag.
                int w = (all[i] >> 1) | (n - 1);
                data.Add((byte)w);
                data.Add((byte)((w >> 8) | (iter ? 0x40 : 0)));
                i += n;
            }
            // Positions follow the runs, y before x, one pair per part.
            foreach (tile16 part in s.tiles)
            {
                data.Add(part.y);
                data.Add(part.x);
            }
            // Header bit 0x40 marks a flipped sprite, whose last two original bytes are carried
            // over.
            if ((s.originalData[0] & 0x40) > 0)
            {
                data.Add(s.originalData[s.originalData.Count - 2]);
                data.Add(s.originalData[s.originalData.Count - 1]);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Writes the sprites of the modified characters in place; one that no longer fits goes to
        /// the spare space of the bank, and the frame pointers to it follow.
        /// </summary>
        public void SaveCharactersToRom(BinaryWriter w)
        {
            int spare = RegionSettings.getValue("characterSpriteSpareStart");
            int spareEnd = RegionSettings.getValue("characterSpriteSpareEnd");
            // A shared sprite is written once, even when several modified characters use it.
            HashSet<int> written = new HashSet<int>();
            for (int c = 0; c < animations.Count; c++)
            {
                if (!modified[c])
                    continue;
                foreach (SpriteAnimation.AnimationFrame f in animations[c].frames)
                {
                    if (!written.Add(f.framenum))
                        continue;
                    byte[] data = EncodeSprite(sprites[f.framenum]);
                    int offset = animationBank + f.framenum;
                    // A sprite no larger than its original bytes is written over them in place.
                    if (data.Length > sprites[f.framenum].originalData.Count)
                    {
                        // Spare space is handed out from characterSpriteSpareStart upward and is
                        // not reused within the call; a sprite that does not fit is logged and
                        // skipped, so the ROM keeps its old copy.
                        if (spare + data.Length > spareEnd)
                        {
                            LoggingServer.log("No room left for the sprite of character " + c + "; it was not written.");
                            continue;
                        }
                        offset = spare;
                        spare += data.Length;
                        // Every pointer table entry that holds the old pointer is repointed, high
                        // byte first, to the new offset less animationBank; the old entries are
                        // read from Form1.currentRom.
                        for (int k = 0; k < 256; k++)
                        {
                            Form1.currentRom.Seek(framePointerTable + k * 2);
                            if (Form1.currentRom.ReadByte() * 256 + Form1.currentRom.ReadByte() == f.framenum)
                            {
                                w.BaseStream.Seek(framePointerTable + k * 2, SeekOrigin.Begin);
                                w.Write((byte)((offset - animationBank) >> 8));
                                w.Write((byte)(offset - animationBank));
                            }
                        }
                    }
                    // offset is either the original place or the spare place chosen above.
                    w.BaseStream.Seek(offset, SeekOrigin.Begin);
                    w.Write(data);
                }
            }
        }

        /// <summary>
        /// Draws the character's standing frame for the direction, its frame (up, right, down,
        /// left) modulo its frame count, at x, y of a BGR buffer; false for a character without
        /// frames.
        /// </summary>
        public bool drawNpcOrEnemy(DirectionEnum direction, byte[] buffer, int bufferWidth, int bufferHeight, int charNum, int x, int y)
        {
            // Characters out of range or without frames draw nothing and return false.
            if (charNum < 0 || charNum >= animations.Count || animations[charNum].frames.Count == 0)
                return false;
            // The frame is the direction's value modulo the frame count: with 2 frames, value 3
            // takes frame 1.
            sprite s = getFrame(charNum, direction.value % animations[charNum].frames.Count);
            foreach (tile16 part in s.tiles)
            {
                for (int i = 0; i < 4; i++)
                {
                    // The quarters are placed as in DrawFrame, but at scale 1 around x, y in the
                    // buffer.
                    tileManager.getCharSpriteTile(part.tiles[i] / 32).DrawToBuffer(x + (sbyte)part.x + (i % 2) * 8, y + (sbyte)part.y + (i / 2) * 8, buffer, bufferWidth, bufferHeight, palettes[charNum], false, false);
                }
            }
            return true;
        }

    }
}
