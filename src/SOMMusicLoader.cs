/*
 * Loads the game's song and sound-effect command streams out of the ROM as editable event lists,
 * and writes edited songs back. LoadMusic and LoadSoundEffects read pointer tables, work out each
 * channel's byte range, and pass each range to processChannel. processChannel gives every note its
 * octave, turns jump addresses into event indices, and expands F9 repeats and F0/F1 loops.
 * encodeChannel reverses this: it puts octave commands back, recompresses repeats into F0/F1
 * loops, and turns jump indices back into 16-bit addresses. SaveAllMusic encodes each song twice,
 * once to measure it and once at the offset the expansion controller grants.
 */
using Ralrator.music;
using Ralrator.ProjectFiles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace Ralrator
{
	public class SOMMusicLoader
	{
		/// <summary>
		/// Song pointer table: one 3-byte little-endian entry per song, read by LoadMusic and
		/// rewritten by SaveAllMusic at the same stride.
		/// </summary>
		private const int SONG_LOCATION_DEFINITIONS_START = 0x033F39;

		/// <summary>
		/// Per-song sample tables, 32 bytes per song as 16 little-endian words; LoadMusic keeps
		/// only the low byte of each word.
		/// </summary>
		private const int SONG_SAMPLETABLE_DEFINITIONS_START = 0x034122;

		/// <summary>
		/// Wrapper used only while decoding and encoding, carrying temporary markers alongside the
		/// event that MusicEvent itself does not hold.
		/// </summary>
		protected class ParsingMusicEvent
		{
			public MusicEvent mEvent;
			/// <summary>
			/// Comma-delimited hex numbers of every FA jump that targets this event, e.g. ",3,,A,";
			/// empty means nothing jumps here. Matching on ",n," with both commas keeps jump 1 from
			/// matching ",11,".
			/// </summary>
			public String jumpsourcetemp = "";
			/// <summary>
			/// 0 for ordinary events and 1 for copies made by F9 expansion; UnwindF0F1Loops sets a
			/// 1 to -1 after emitting it once, and events at -1 are no longer emitted.
			/// </summary>
			public int f9temp;

			/// <summary>
			/// Builds a new wrapper around mEvent.copy() and carries both markers over; F9
			/// expansion calls it once per repetition, so each repetition gets its own wrapper.
			/// </summary>
			public ParsingMusicEvent copy()
			{
				ParsingMusicEvent copy = new ParsingMusicEvent();
				copy.mEvent = this.mEvent.copy();
				copy.jumpsourcetemp = this.jumpsourcetemp;
				copy.f9temp = this.f9temp;
				return copy;
			}
		}

		/// <summary>
		/// Filled by LoadMusic: [song, 0] is the song's start offset and [song, 1..8] are its eight
		/// channel start offsets; the 59 rows match LoadMusic's song loop bound.
		/// </summary>
		public int[,] songoffsets = new int[59, 9];

		private MusicEditorControl musicEditor;
		private SoundEffectEditor soundEffectEditor;
	
		/// <summary>
		/// Both editors receive results: LoadMusic appends songs to musicEditor and
		/// LoadSoundEffects appends to soundEffectEditor.soundEffects.
		/// </summary>
		public SOMMusicLoader(MusicEditorControl musicEditor, SoundEffectEditor soundEffectEditor) 
		{
			this.musicEditor = musicEditor;
			this.soundEffectEditor = soundEffectEditor;
		}

		/// <summary>
		/// Reads a table of 512 two-byte words where 0 marks an empty slot. Each effect's data runs
		/// from its offset to the next non-zero offset in the table, and is parsed with
		/// sampleOffset 0, so sample numbers are left unchanged.
		/// </summary>
		public void LoadSoundEffects(ProjectFile project)
		{
			int numberFx = 512;
			RomContainedFile rom = project.getRom();
			int[] effectOffsets = new int[numberFx];

			for (int fxID = 0; fxID < numberFx; fxID++)
			{
				// Entry fxID sits at 0x32339 + 2 * fxID, e.g. entry 3 at 0x3233F.
				rom.Seek(0x32339 + fxID * 2); // sound effect table begins at 32339
				ushort offsetInsideSpcRam = rom.ReadUInt16();
				if (offsetInsideSpcRam != 0)
				{
					int tableStart = 0x32339; // start of table = start of sound data
					// Worked example: a word of 0x2C10 gives 0x32339 + 0x2C10 - 0x2C00 = 0x32349.
					effectOffsets[fxID] = tableStart + offsetInsideSpcRam - 0x2C00; // the offset is treated as startoftable + (ushort16)(offsetinspcram) - 0x2c00
				}
				else
				{
					effectOffsets[fxID] = 0;
				}
			}

			// The body reads effectOffsets[fxID + 1], so the bound keeps that index inside the
			// array.
			for (int fxID = 0; fxID < numberFx - 1; fxID++)
			{
				SoundEffect fx = new SoundEffect();
				int offset = effectOffsets[fxID];
				int nextOffset = effectOffsets[fxID + 1];
				// When the following slot is empty, this scans forward to the first non-zero
				// offset; if none is found, nextOffset stays 0 and the effect is loaded empty.
				for (int i = fxID + 2; nextOffset == 0 && i < numberFx; i++)
				{
					nextOffset = effectOffsets[(i)]; // skip empty entries to find where this sound effect ends
				}

				// An effect with no offset of its own, or no later effect to end it, gets an empty
				// event list rather than being skipped.
				if (offset != 0 && nextOffset != 0)
				{ // no data exists if that eventoffset doesn't exist
					rom.Seek(offset);

					fx.events = processChannel(rom, offset, nextOffset, 0);
					
					rom.ReadUInt16();
				}
				else
				{
					fx.events = new List<MusicEvent>();
				}
				// Effects are appended in table order, empty ones included, so a list index equals
				// its fxID.
				soundEffectEditor.soundEffects.Add(fx);
			}

		}

		/// <summary>
		/// For each of the 59 song indices, a song stored in the project takes priority; only when
		/// there is none, or it fails to decode, is the song read from the ROM. Songs reach
		/// musicEditor in index order.
		/// </summary>
		public void LoadMusic(ProjectFile project)
        {
			int numberMusic = 0;
			int thistempoffset = 0;
			int hi_word_shift = 0;
			RomContainedFile rom = project.getRom();

			while (numberMusic < 59)
			{
				// try to open an open file
				SongContainedFile songFile = project.getFileById<SongContainedFile>(typeof(SongContainedFile), numberMusic);

				bool isOpenedFromFile = false;
				if (songFile != null)
				{
					// A null result falls through to the ROM path below instead of skipping the
					// index.
					Song song = songFile.decodeSong();
					if (song != null)
					{
						song.songIndex = numberMusic;
						// Project songs are flagged modified, so SaveAllMusic will write the ROM
						// back when any of them is present.
						song.modified = true;
						musicEditor.addSong(song);

						isOpenedFromFile = true;
						numberMusic++;
						continue;
					}
				}

				if(!isOpenedFromFile)
				{
					Song song = new Song();
					song.songIndex = numberMusic;
					rom.Seek((SONG_LOCATION_DEFINITIONS_START + (numberMusic * 3)));
					byte a1 = rom.ReadByte();
					byte a2 = rom.ReadByte();
					byte a3 = rom.ReadByte();
					// Little-endian 24-bit pointer minus 0xC00000 plus 512. Example: bytes 00 80
					// C4 give 0xC48000, then 0x48000, then 0x48200.
					thistempoffset = ((a1 + (a2 * 0x100) + (a3 * 0x10000)) - 0xC00000 + 512);
					// Keeps only the bits above 16 of the song start; the channel words in the
					// header are 16-bit and get these bits added back.
					hi_word_shift = thistempoffset & 0xFF0000;
					rom.Seek((SONG_SAMPLETABLE_DEFINITIONS_START + (numberMusic * 32)));
					for (int index = 0; index < 16; index++)
					{
						// Only the low byte of each word is kept, e.g. 0x0123 becomes 0x23.
						song.sampletable[index] = (byte)(rom.ReadUInt16() % 0x100);
					}
					// Skips the two header words (size and duplicate channel-0 pointer, as
					// SaveAllMusic writes them) to reach the eight channel words.
					rom.Seek((thistempoffset + 4));
					songoffsets[numberMusic, 0] = thistempoffset;
					// Previous raw 16-bit word, used to detect that the offsets wrapped past a 64
					// KiB boundary.
					ushort prev = 0;
					LoggingServer.logDebug("- Loading Song " + numberMusic + " from ROM.", "music");
					for (int channel = 0; channel < 8; channel++)
					{
						UInt16 thischanneloffset = rom.ReadUInt16();
						
						// A word lower than the one before means the data crossed into the next
						// bank. Example: prev 0xFF00, this 0x0100, hi_word_shift 0x040000 becomes
						// 0x050000, giving 0x050100 + 512 = 0x050300.
						if (prev > thischanneloffset)
						{
							hi_word_shift += 0x10000; // page breaks cross banks, undesirable
						}
						// hi_word_shift holds only bits above 16, so this adds the bank bits to
						// the 16-bit word plus 512, e.g. 0x8000 with 0x040000 gives 0x048200.
						song.channeloffsets[channel] = thischanneloffset + (hi_word_shift / 0x10000) * 0x10000 + 512;
						songoffsets[numberMusic, channel + 1] = song.channeloffsets[channel];
						LoggingServer.logDebug("-- Song " + numberMusic + " channel " + channel + " offset = " + song.channeloffsets[channel].ToString("X"), "music");
						prev = thischanneloffset;
					}

					// get the offset of the next song
					ushort nextsong = rom.ReadUInt16();
					// The ninth header word is the next song's start; it gets the same wrap check
					// and ends channel 7.
					if (prev > nextsong)
					{
						hi_word_shift = hi_word_shift + 0x10000; // page breaks cross banks, undesirable
					}
					prev = nextsong;
					song.nextsongoffset = nextsong + (hi_word_shift / 0x10000) * 0x10000 + 512;

					// Each channel ends where the next one starts, and channel 7 ends at the next
					// song. Passing 32 stores sample numbers 32 lower, which encodeChannel undoes
					// by adding 0x20.
					for (int channelIndex = 0; channelIndex < 8; channelIndex++)
					{
						rom.Seek(song.channeloffsets[channelIndex]);
						int nextchanneloffset;
						if (channelIndex < 7)
						{
							nextchanneloffset = song.channeloffsets[(channelIndex + 1)];
						}
						else
						{
							nextchanneloffset = song.nextsongoffset;
						}
						LoggingServer.logDebug("-- Song " + numberMusic + " channel " + channelIndex + " reading in music data", "music");
						song.channels.Add(processChannel(rom, song.channeloffsets[channelIndex], nextchanneloffset, 32));
					}
					musicEditor.addSong(song);
					thistempoffset = song.nextsongoffset;
					rom.Seek(thistempoffset);
					numberMusic++;
				}
			}
		}

		/// <summary>
		/// Decodes the bytes from tempoffset up to nextchanneloffset; the ROM must already be
		/// positioned at tempoffset. Later passes tag notes with octaves, turn jumps into event
		/// indices, and expand F9 repeats. They then drop octave commands, unroll F0/F1 loops,
		/// renumber jumps against the final list and recompute xdraw. Each pass relies on the one
		/// before.
		/// </summary>
		private List<MusicEvent> processChannel(RomContainedFile rom, int tempoffset, int nextchanneloffset, byte sampleOffset)
		{
			List<ParsingMusicEvent> evs = new List<ParsingMusicEvent>();
			int currentposition = 0;
			int startoffset = tempoffset;

			// Read in all the song data for this channel
			LoggingServer.logDebug("--- Reading initial song data", "music");
			// Each event advances by its full byte length, so an event starting just before
			// nextchanneloffset is still read whole.
			while (tempoffset < nextchanneloffset)
			{
				ParsingMusicEvent pEvent = new ParsingMusicEvent();
				MusicEvent mEvent = new MusicEvent();
				byte eventtype = rom.ReadByte();
				LoggingServer.logDebug("---- Music event type " + eventtype.ToString("X"), "music");
				mEvent.type = eventtype;
				// xdraw and width are display positions; they are recomputed at the end, once
				// expansion has changed the event list.
				int width = GlobalOffsetsAndStuff.GetEventWidth(eventtype);
				mEvent.xdraw = currentposition;
				currentposition += width;
				mEvent.width = width;

				int eventlength = GlobalOffsetsAndStuff.GetMusicEventLength(eventtype);
				// The length includes the type byte, so a one-byte event gets no args array here.
				if (eventlength - 1 > 0)
				{
					mEvent.args = new byte[eventlength - 1];
				}
				for (int i = 0; i < eventlength - 1; i++)
				{
					mEvent.args[i] = rom.ReadByte();
					LoggingServer.logDebug("----- Parameter [" + i + "]: " + mEvent.args[i].ToString("X"), "music");
				}
				tempoffset += eventlength;
				pEvent.mEvent = mEvent;
				evs.Add(pEvent);
			}

			 // octave tracking; assume 5th octave default
			byte curoctave = 5;
			// Counts FA events in stream order; this count is the number written into
			// jumpsourcetemp and matched again later.
			int jumpnum = 0;
			int index = 0;
			// One expanded event list per F9, in the order the F9 events are met; the reinsertion
			// pass consumes them in the same order.
			ArrayList f9datas = new ArrayList();

			LoggingServer.logDebug("--- Removing and consolidating some things to make editing easier.", "music");
			foreach (ParsingMusicEvent pEvent in evs)
			{
				MusicEvent mEvent = pEvent.mEvent;

				// Octave fixing
				if (mEvent.type <= 0xD1)
				{
					// A note's args are replaced by a single byte, the octave in effect at that
					// point, so octave commands can be dropped later. Example: E4 04, note, E5,
					// note tags the notes 4 and 5.
					mEvent.args = new byte[1];
					mEvent.args[0] = curoctave;
					LoggingServer.logDebug("---- Note at event index " + index + " is assigned current octave " + curoctave, "music");
				}
				if (mEvent.type == 0xE4)
				{
					// E4 sets the octave outright, E5 and E6 step it by one, and notes after them
					// pick up the new value.
					curoctave = mEvent.args[0];
					LoggingServer.logDebug("---- Octave set at event index " + index + " sets current octave to " + curoctave, "music");
				}
				if (mEvent.type == 0xE5)
				{
					curoctave++;
					LoggingServer.logDebug("---- Octave++ at event index " + index + " sets current octave to " + curoctave, "music");
				}
				if (mEvent.type == 0xE6)
				{
					curoctave--;
					LoggingServer.logDebug("---- Octave-- at event index " + index + " sets current octave to " + curoctave, "music");
				}

				// Sample fixing
				if (mEvent.type == 234)
				{
					// Subtracts 32 for songs and 0 for effects; the byte arithmetic wraps, so a
					// value below 32 wraps around.
					mEvent.args[0] -= sampleOffset;
				}

				// Jump consolidation
				if (mEvent.type == 0xFA)
				{
					// FA's two args are the low and high bytes of a target address. This walks the
					// events from startoffset - 512, adding each event's length, until the low 16
					// bits match; the count reached is the target's event index.
					byte low = mEvent.args[0];
					byte high = mEvent.args[1];
					// Positions are compared minus the 512 that LoadMusic added. Example: a
					// channel at 0x48200 starts the walk at 0x48000, whose low bytes are 00 80.
					int currentpos = startoffset - 512;
					int musevpos = 0;
					while (currentpos < nextchanneloffset && musevpos < evs.Count)
					{
						byte loc_low = ((byte)(currentpos % 256));
						byte loc_high = ((byte)((currentpos >> 8) % 256));
						if (loc_low == low && loc_high == high)
						{
							break;
						}
						currentpos += GlobalOffsetsAndStuff.GetMusicEventLength(evs[(musevpos)].mEvent.type);
						musevpos++;
					}
					// The args now hold an event index instead of an address. A target never
					// matched leaves the index at evs.Count, or wherever the walk reached the
					// channel end.
					mEvent.args[0] = ((byte)((musevpos) % 256));
					mEvent.args[1] = ((byte)((musevpos >> 8) % 256));
					LoggingServer.logDebug("---- Jump at event index " + index + " jumps to event index " + musevpos
						+ " [offset " + (low + (high << 8)).ToString("X") + "]"
						+ " jumpsrc = " + jumpnum, "music");

					// The target records this jump's number between commas; an index past the list
					// gets no marker.
					if (musevpos < evs.Count)
					{
						evs[(musevpos)].jumpsourcetemp = evs[(musevpos)].jumpsourcetemp + "," + jumpnum.ToString("X") + ","; // jumpnum is in hexadecimal, between commas
					}
					jumpnum++;
				}
				index++;
			}

			LoggingServer.logDebug("--- Processing the F9 cmd bullshit.  This is only used in one original song, and I don't write it back out, ever.", "music");
			// F9 carries a repeat count and a 16-bit address found by the same walk as FA. Every
			// event from that address to the channel end is copied numreps times into f9datas and
			// removed from evs. The F9 itself stays as a placeholder for reinsertion.
			for(int i = 0; i < evs.Count; i++)
			{
				ParsingMusicEvent pEvent = evs[(i)];
				MusicEvent mEvent = pEvent.mEvent;
				if (mEvent.type == 0xF9)
				{
					ArrayList repeated = new ArrayList();
					byte numreps = mEvent.args[0];
					byte addrlow = mEvent.args[1];
					byte addrhigh = mEvent.args[2];
					int currentpos = startoffset - 512;
					int musevpos = 0;
					while (currentpos < nextchanneloffset && musevpos < evs.Count)
					{
						byte loc_low = ((byte)(currentpos % 256));
						byte loc_high = ((byte)((currentpos >> 8) % 256));
						if (loc_low == addrlow && loc_high == addrhigh)
						{
							break;
						}
						currentpos += GlobalOffsetsAndStuff.GetMusicEventLength(evs[(musevpos)].mEvent.type);
						musevpos++;
					}
					// The repeated span always runs to the end of the list; it has no separate end
					// address.
					for (int j = musevpos; j < evs.Count; j++)
					{
						repeated.Add(evs[(j)]);
					}
					ArrayList newdata = new ArrayList();
					for (int j = 0; j < numreps; j++)
					{
						for (int k = 0; k < repeated.Count; k++)
						{
							ParsingMusicEvent newun = ((ParsingMusicEvent)repeated[(k)]).copy();
							// Marks the copies so UnwindF0F1Loops can emit each one only once.
							newun.f9temp = 1;
							newdata.Add(newun);
						}
					}
					f9datas.Add(newdata);
					int size = evs.Count;
					// Deletes at the same index size - musevpos times, which clears everything
					// from musevpos to the end.
					for (int j = musevpos; j < size; j++)
					{
						evs.RemoveAt(musevpos);
					}
				}
			}

			// Remove octave tracking
			LoggingServer.logDebug("--- Removing octave commands", "music");
			// Notes now carry their own octave, so E4 to E6 are dropped; i-- rechecks the event
			// that shifts into slot i.
			for (int i = 0; i < evs.Count; i++) // octaves need to be removed b4 the next stage which handles variable-octave music sections
			{
				ParsingMusicEvent pEvent = evs[(i)];
				MusicEvent mEvent = pEvent.mEvent;
				if (mEvent.type >= 0xE4 && mEvent.type <= 0xE6)
				{
					// jump fixing in case a jump is inserted at a tempo command or part of the song calls one
					if (pEvent.jumpsourcetemp != null
						&& pEvent.jumpsourcetemp.Length > 0
						&& i + 1 < evs.Count)
					{
						if (evs[(i + 1)].jumpsourcetemp == null)
						{
							evs[(i + 1)].jumpsourcetemp = "";
						}
						// Markers are appended rather than replaced, so the next event stays the
						// target of both jump groups.
						evs[(i + 1)].jumpsourcetemp += evs[(i)].jumpsourcetemp;
					}
					evs.RemoveAt(i);
					i--;
				}
			}
			LoggingServer.logDebug("--- Processing some more F9 bullshit", "music");
			// Indexes f9datas; both passes scan forward, so the n-th F9 found here gets the n-th
			// expansion.
			int replacementloop = 0;
			for (int i = 0; i < evs.Count; i++) // I decided to put this whole thing back after the octave tracking cuz its easier this way
			{
				ParsingMusicEvent pEvent = evs[(i)];
				MusicEvent mEvent = pEvent.mEvent;
				if (mEvent.type == 0xF9)
				{
					ArrayList replacement = (ArrayList)f9datas[(replacementloop)];
					evs.RemoveAt(i);
					// Inserting at i from the last element back leaves the copies in their
					// original order where the F9 was.
					for (int j = replacement.Count - 1; j >= 0; j--)
					{// have to insert these things in reverse order!
						evs.Insert(i, (ParsingMusicEvent)replacement[(j)]);
					}
					replacementloop++;
				}
			}
			LoggingServer.logDebug("--- Unwinding F0/F1 loops", "music");
			// -------
			// this finds nonpaired f0's and f1's, so we can handle incorrectly marked music.
			// I found that some not-music offsets are being marked as music (two instances so far)
			// and I just need to strip tailing 0's and 0xFFFF's, because those don't imply loops anyway.
			List<ParsingMusicEvent> fixed_evs = UnwindF0F1Loops(evs);
			// Clears a later event's marker when it equals an earlier marker exactly, so unrolled
			// copies carrying the same marker do not claim the same jumps twice.
			int eventIndex = 0;
			for (eventIndex = 0; eventIndex < fixed_evs.Count; eventIndex++)
			{
				ParsingMusicEvent pEvent = fixed_evs[(eventIndex)];
				if (pEvent.jumpsourcetemp != "")
				{
					for (int laterIndex = eventIndex + 1; laterIndex < fixed_evs.Count; laterIndex++)
					{
						ParsingMusicEvent pEvent2 = fixed_evs[(laterIndex)];
						if (pEvent2.jumpsourcetemp.Equals(pEvent.jumpsourcetemp))
						{
							pEvent2.jumpsourcetemp = ""; // prevent duplicate jump entries of one offset
						}
						fixed_evs[(laterIndex)] = pEvent2;
					}
				}
			}
			evs = fixed_evs; // done with the fixing

			eventIndex = 0;
			LoggingServer.logDebug("--- Fixing jump targets", "music");
			// Renumbers jumps against the final list. For a marked event, every FA event is
			// counted in order, and those whose number is in the marker point to this event.
			// Example: marker ",0,,2," at index 14 sets the first and third FA to args 0E 00.
			foreach (ParsingMusicEvent pEvent in evs)
			{
				if (pEvent.jumpsourcetemp != "")
				{
					int jumpIndex = 0;
					foreach (ParsingMusicEvent pEvent2 in evs)
					{

						MusicEvent mEvent = pEvent2.mEvent;
						if (mEvent.type == 0xFA)
						{

							if (pEvent.jumpsourcetemp.Contains("," + jumpIndex.ToString("X") + ",")) // convert jumpnum to hexidecimal
							{
								LoggingServer.logDebug("---- Fixing jump from jumpsrc " + jumpIndex + " to event index " + eventIndex, "music");
								mEvent.args[0] = ((byte)((eventIndex) % 256));
								mEvent.args[1] = ((byte)((eventIndex >> 8) % 256));
							}
							jumpIndex++;
						}
					}
				}
				eventIndex++;
			}
			List<MusicEvent> finalEvents = new List<MusicEvent>();
			currentposition = 0;
			// Lays the events out end to end: xdraw is the sum of the widths of the events before
			// it.
			foreach (ParsingMusicEvent pEvent in evs)
			{
				// each event starts where the one before it ends
				pEvent.mEvent.xdraw = currentposition;
				currentposition += pEvent.mEvent.width;
				finalEvents.Add(pEvent.mEvent);
			}
			return finalEvents;
		}


		// this is an internal function for processChannel(...)
		private List<ParsingMusicEvent> UnwindF0F1Loops(List<ParsingMusicEvent> evs)
		{
			// Expands each F0 count ... F1 loop into count copies of its body, then unwinds nested
			// loops in that body recursively. An F1 found outside this handling is not copied to
			// the result.
			List<ParsingMusicEvent> fixed_evs = new List<ParsingMusicEvent>();
			// Loop depth while searching for the F1 that matches an F0; a balanced loop returns it
			// to 0 at its matching F1.
			int depth = 0;
			int index = 0;
			foreach (ParsingMusicEvent pEvent in evs)
			{
				MusicEvent mEvent = pEvent.mEvent;
				if (mEvent.type == 0xF0)
				{ // openloop
					int count = mEvent.args[0];

					int startpos = index;
					int endpos = index; // just init it

					LoggingServer.logDebug("---- Found F0 openloop at position " + index + "; seeking ahead for matching F1 closeloop (accounting for nested loops).", "music");
					// The scan starts on the F0 itself, so depth becomes 1 at once. Example: F0 at
					// 3, note, F0, note, F1, F1 at 8 gives endpos 8; with no matching F1, endpos
					// ends at evs.Count.
					for (int j = index; j < evs.Count; j++)
					{
						if (evs[(j)].mEvent.type == 0xF0)
						{
							depth++;
							LoggingServer.logDebug("----- Found F0 openloop at position " + index + "; current depth = " + depth, "music");
						}
						if (evs[(j)].mEvent.type == 0xF1)
						{
							depth--;
							LoggingServer.logDebug("----- Found F1 closeloop at position " + index + "; current depth = " + depth, "music");
							if (depth == 0)
							{
								LoggingServer.logDebug("----- This was the F1 we were looking for; ending loop", "music");
								break; // found the start and end point of this loop.  let's unroll it!
							}
						}
						endpos++;
					}

					List<ParsingMusicEvent> newlist = new List<ParsingMusicEvent>();
					LoggingServer.logDebug("---- Unwrapping this loop.  " + count + " iterations.", "music");
					// Copies the events strictly between F0 and its F1 count times; inner F0/F1
					// pairs are copied as they are and unwound by the recursive call.
					for (int i = 0; i < count; i++)
					{
						for (int j = startpos + 1; j < endpos; j++)
						{
							ParsingMusicEvent otherun = evs[(j)];
							ParsingMusicEvent newun = new ParsingMusicEvent();
							newun.mEvent = otherun.mEvent.copy();
							// Only the first event of the first copy inherits the F0's jump
							// marker, so a jump to the loop start still has a target.
							if (i == 0 && j == startpos + 1)
							{
								newun.jumpsourcetemp = pEvent.jumpsourcetemp; // so unrolled loops can still be jumped to
							}
							// An F9 copy (f9temp 1) is emitted on its first use, then set to -1 on
							// the source event so later repetitions skip it.
							if (otherun.f9temp != -1)
							{
								newlist.Add(newun);
							}
							if (otherun.f9temp == 1)
							{
								otherun.f9temp = -1;
							}
						}
					}
					LoggingServer.logDebug("---- Recursively unwrapping nested loops in unwrapped segment.", "music");
					List<ParsingMusicEvent> fixed_newlist = UnwindF0F1Loops(newlist);
					LoggingServer.logDebug("---- Adding unwrapped segment to song data.", "music");
					for (int i = 0; i < fixed_newlist.Count; i++)
					{
						fixed_evs.Add(fixed_newlist[(i)]);
					}
				}
				else if (mEvent.type != 0xF1)
				{
					// Events outside loops follow the same F9 rule: emitted unless already marked
					// -1.
					if (pEvent.f9temp != -1)
					{
						fixed_evs.Add(pEvent);
					}
					if (pEvent.f9temp == 1)
					{
						pEvent.f9temp = -1;
					}
				} // avoid adding remaining F1's to the fixed list.
				index++;
			}
			return fixed_evs;
		}

		/// <summary>
		/// Stores every song the editor reports as modified as a project file; LoadMusic picks
		/// these up before the ROM on the next load.
		/// </summary>
		public void saveMusicToProject(ProjectFile project)
		{
			List<Song> songs = musicEditor.getModifiedSongs();
			foreach (Song s in songs)
			{
				project.addFile(new SongContainedFile(s));
			}
		}

		/// <summary>
		/// Writes nothing unless at least one song is modified; otherwise all songs are rewritten.
		/// Pointer and sample slots follow list position (numberSongsDone), not song.songIndex.
		/// </summary>
		public void SaveAllMusic(BinaryWriter stream, List<Song> songs)
		{
			bool shouldWriteMusic = false;
			foreach (Song song in songs)
			{
				if (song.modified)
				{
					shouldWriteMusic = true; // "modified after the fact!
				}
			}
			if (!shouldWriteMusic)
			{
				return;
			}

			LoggingServer.logDebug("Music modified! Writing it back to the ROM.", "music");

			// none of this shit is guaranteed to work;  we're implementing it
			// all from scratch here.  the file offsets and everything will probably move,
			// garbage might appear and music might break somehow.  WE'RE ON A ROLL, LET'S GOOO!

			stream.BaseStream.Seek(SONG_SAMPLETABLE_DEFINITIONS_START, SeekOrigin.Begin);
			LoggingServer.logDebug("Writing sample tables to " + SONG_SAMPLETABLE_DEFINITIONS_START.ToString("X"), "music");
			foreach (Song song in songs)
			{
				for (int i = 0; i < 16; i++)
				{
					stream.Write((ushort)song.sampletable[(i)]);
				}
			}

			List<ContiguousDataBlock> blocks = new List<ContiguousDataBlock>();
			// Songs are placed within this block list, starting from its startInclusive.
			blocks.Add(new ContiguousDataBlock(0x04D53D, 0x60200));

			int songoffset = blocks[0].startInclusive;
			int numberSongsDone = 0;
			foreach (Song song in songs)
            {
				// Header size: size word, duplicate channel-0 word and nine channel words, 2 + 2 +
				// 18 = 22 bytes.
				int songSize = 22;

				int[] channelStarts = new int[9];
				// Channel 0 starts right after the 22-byte header; each later channel starts where
				// the previous one ends.
				channelStarts[0] = songoffset + 22; // special case for first channel

				Dictionary<int, List<ParsingMusicEvent>> encodedMusicEvents = new Dictionary<int, List<ParsingMusicEvent>>();
				LoggingServer.logDebug("- First encode pass on song " + numberSongsDone, "music");

				// first pass only measures the size of the encoded song
				for (int channelIndex = 0; channelIndex < 8; channelIndex++)
				{
					LoggingServer.logDebug("-- Processing channel " + channelIndex, "music");
					// encodeChannel uses channelStart only for jump argument values, so event
					// lengths, and thus this size, do not depend on the provisional offset.
					List<ParsingMusicEvent> newevs = encodeChannel(song.channels[channelIndex], channelStarts[channelIndex], false);
					int bytes_written = 0;

					foreach (ParsingMusicEvent pEvent in newevs)
					{
						bytes_written += GlobalOffsetsAndStuff.GetMusicEventLength(pEvent.mEvent.type);
					}
					songSize += bytes_written;
					channelStarts[(channelIndex + 1)] = channelStarts[(channelIndex)] + bytes_written;
					LoggingServer.logDebug("--- Channel " + channelIndex + "'s total length in bytes: " + bytes_written, "music");
				}
				LoggingServer.logDebug("-- Song's total length in bytes (without 22 byte header): " + songSize, "music");
				LoggingServer.logDebug("Requesting space for song " + song.songIndex, "music");
				// The granted offset can differ from the requested one, which is why the channels
				// are encoded a second time below.
				songoffset = (int)RomExpansionController.getInstance().getNextWriteOffset(blocks, (uint)songoffset, songSize);
				channelStarts[0] = songoffset + 22;

				// second pass encodes again with the final offsets
				for (int channelIndex = 0; channelIndex < 8; channelIndex++)
				{
					LoggingServer.logDebug("-- Processing channel " + channelIndex, "music");
					// Encoded again so that jump arguments are computed from the final channel
					// start.
					List<ParsingMusicEvent> newevs = encodeChannel(song.channels[channelIndex], channelStarts[channelIndex], true);
					int bytes_written = 0;

					foreach (ParsingMusicEvent pEvent in newevs)
					{
						bytes_written += GlobalOffsetsAndStuff.GetMusicEventLength(pEvent.mEvent.type);
					}
					LoggingServer.logDebug("--- Total channel length in bytes: " + bytes_written, "music");
					channelStarts[(channelIndex + 1)] = channelStarts[(channelIndex)] + bytes_written;
					encodedMusicEvents.Add(channelIndex, newevs);
				}
				LoggingServer.logDebug("-- Starting song write at file offset: " + songoffset.ToString("X"), "music");
				stream.BaseStream.Seek(songoffset, SeekOrigin.Begin);
				LoggingServer.logDebug("-- Writing song total size (2 bytes): " + songSize, "music");
				// Stored size excludes the size word itself; songSize already includes the 22
				// header bytes.
				stream.Write((ushort)(songSize - 2));
				LoggingServer.logDebug("-- Writing channel 0 16bit ROM offset (dup): " + ((ushort)((channelStarts[0] - 512) % 0x10000)).ToString("X"), "music");
				// Channel 0 is written twice; LoadMusic skips this duplicate together with the
				// size word.
				stream.Write((ushort)((channelStarts[0] - 512) % 0x10000));
				for (int i = 0; i < 9; i++)
				{
					LoggingServer.logDebug("-- Writing channel " + i + " 16bit ROM offset: " + ((ushort)((channelStarts[i] - 512) % 0x10000)).ToString("X"), "music");
					// Nine words: channels 0 to 7 and channelStarts[8], the end of channel 7,
					// which LoadMusic reads as the next song's start. Each word is the file offset
					// minus 512, keeping the low 16 bits.
					stream.Write((ushort)((channelStarts[i] - 512) % 0x10000)); // beginning words to channelStarts are 16bit offsets to channelStarts
				}
				LoggingServer.logDebug("-- Writing channel data", "music");
				for (int i = 0; i < 8; i++)
				{
					LoggingServer.logDebug("--- Writing channel " + i + " data at file offset " + channelStarts[(i)].ToString("X"), "music");
					stream.Seek(channelStarts[(i)], SeekOrigin.Begin);
					List<ParsingMusicEvent> events = encodedMusicEvents[(i)];
					foreach (ParsingMusicEvent pEvent in events)
					{
						LoggingServer.logDebug("--- Writing event type " + pEvent.mEvent.type.ToString("X"), "music");
						stream.Write(pEvent.mEvent.type);
						int length = GlobalOffsetsAndStuff.GetMusicEventLength(pEvent.mEvent.type) - 1;
						for (int j = 0; j < length; j++)
						{
							LoggingServer.logDebug("--- Writing arg [" + j + "]: " + pEvent.mEvent.args[j].ToString("X"), "music");
							stream.Write(pEvent.mEvent.args[j]);
						}
					}
				}

				stream.BaseStream.Seek(SONG_LOCATION_DEFINITIONS_START + (numberSongsDone * 3), SeekOrigin.Begin); // update the 3-byte song pointer
				// Inverse of LoadMusic's pointer decoding. Example: songoffset 0x4D53D gives
				// 0xC4D53D, minus 512 is 0xC4D33D, written as 3D D3 C4; LoadMusic then computes
				// 0xC4D33D - 0xC00000 + 512 = 0x4D53D.
				int writepoint = songoffset + 0xC00000;
				LoggingServer.logDebug("-- Writing new location for song to " + (SONG_LOCATION_DEFINITIONS_START + (numberSongsDone * 3)).ToString("X") + ": " + writepoint.ToString("X"), "music");
				byte a1 = ((byte)(((writepoint - 512) % 0x100)));
				byte a2 = ((byte)((((writepoint - 512) >> 8) % 0x100)));
				byte a3 = ((byte)((((writepoint - 512) >> 16) % 0x100)));
				stream.Write(a1);
				stream.Write(a2);
				stream.Write(a3);

				numberSongsDone++; // done writing the song at this point
				// The next song's space request starts right after this song's bytes.
				songoffset += songSize; // next song data to write
			}
		}

		// encodes one channel of a song; channelStart is the file offset the channel will be written to
		private List<ParsingMusicEvent> encodeChannel(List<MusicEvent> channel, int channelStart, bool logDetails)
		{
			// this is our source.  song.channels is our new destination
			List<MusicEvent> srcEvents = new List<MusicEvent>();
			// Type and args are copied into new MusicEvent objects with fresh byte arrays, so the
			// octave, loop and sample edits below do not change the editor's song. xdraw and width
			// are not carried over.
			for(int ei=0;ei<channel.Count;ei++)
            {
				MusicEvent src = new MusicEvent();
				src.type = channel[ei].type;
				if(channel[ei].args != null)
                {
					src.args = new byte[channel[ei].args.Length];
					for (int i=0;i< src.args.Length;i++)
						src.args[i] = channel[ei].args[i];
				}
				srcEvents.Add(src);
			}

			List<ParsingMusicEvent> evs = new List<ParsingMusicEvent>();
			// ------------------
			// parsing that puts jump references into the loop
			if (logDetails)
			{
				LoggingServer.logDebug("--- Marking song event jump destinations.", "music");
			}
			// Each FA's two args are read as an event index; every event whose index matches gets
			// that jump's stream-order number in its marker.
			int index = 0;
			foreach (MusicEvent mEvent in srcEvents)
			{
				ParsingMusicEvent pEvent = new ParsingMusicEvent();
				pEvent.mEvent = mEvent;
				pEvent.jumpsourcetemp = "";
				int jumpnum = 0; // jumps are numbered in stream order, as the replacement below counts them
				foreach (MusicEvent qEvent in srcEvents)
				{
					if (qEvent.type == 0xFA)
					{
						int num = qEvent.args[0] + qEvent.args[1] * 256;
						if (num == index)
						{
							if (logDetails)
							{
								LoggingServer.logDebug("---- Event #" + index + " jumps to index " + num + "; marking as jump point #" + jumpnum, "music");
							}
							pEvent.jumpsourcetemp += "," + jumpnum.ToString("X") + ","; // since it's internal bullshit, it uses hex instead of straight integers
						}
						jumpnum++;
					}
				}
				evs.Add(pEvent);
				index++;
			}
			if (logDetails)
			{
				LoggingServer.logDebug("--- Injecting octave setters at jump destinations.", "music");
			}
			// At each jump target, an E4 carrying the octave of the next note at or after the
			// target is inserted, and the marker moves to it. Jumps then land on a known octave
			// whatever octave was in effect before the jump.
			for (int i = 0; i < evs.Count; i++)
			{
				ParsingMusicEvent ev = evs[(i)];
				if (ev.jumpsourcetemp != "")
				{ // if it's not empty, shit jumps at this event!
					   // we inject octave set commands there
					int oct = -1;
					int j;
					for (j = i; j < evs.Count; j++)
					{ // find the octave of the next note
						ParsingMusicEvent nextev = evs[(j)];
						// Notes are types up to 0xB3; their single arg is the octave tagged on
						// load.
						if (nextev.mEvent.type <= 0xB3)
						{
							oct = nextev.mEvent.args[0];
							break;
						}
					}
					// With no later note, no setter is inserted and the marker stays on the
					// original event.
					if (oct != -1)
					{ // found the next octave that's needed?
						ParsingMusicEvent octsetter = new ParsingMusicEvent();
						MusicEvent mEvent = new MusicEvent();
						octsetter.mEvent = mEvent;
						mEvent.args = new byte[1];
						mEvent.args[0] = ((byte)oct);
						octsetter.jumpsourcetemp = ev.jumpsourcetemp;
						mEvent.type = 0xE4; // set octave
						ev.jumpsourcetemp = "";
						evs.Insert(i, octsetter);
						if (logDetails)
						{
							LoggingServer.logDebug("---- Inserted octave setter at index " + i + " and we now jump there instead.", "music");
						}
					}
				}
			}
			List<ParsingMusicEvent> newevs = new List<ParsingMusicEvent>();
			// The first note always gets an E4, even when its octave matches the starting value of
			// 5.
			bool beginning = true;
			byte curoctave = 5; // init it
			if (logDetails)
			{
				LoggingServer.logDebug("--- Processing octaves for notes", "music");
			}
			foreach (ParsingMusicEvent pEvent in evs)
			{
				if (pEvent.mEvent.type <= 0xB3)
				{
					if (beginning)
					{
						ParsingMusicEvent firstSetter = new ParsingMusicEvent();
						MusicEvent mEvent = new MusicEvent();
						firstSetter.mEvent = mEvent;
						mEvent.type = 0xE4;
						mEvent.args = new byte[1];
						mEvent.args[0] = pEvent.mEvent.args[0];
						curoctave = mEvent.args[0];
						beginning = false;
						newevs.Add(firstSetter);
						if (logDetails)
						{
							LoggingServer.logDebug("---- First note in song: adding octave setter; octave " + mEvent.args[0], "music");
						}
					}
					else
					{
						// A change of exactly one uses E5 or E6; any larger change uses E4.
						// Example: current octave 4 and a note in 6 gives E4 06.
						if (pEvent.mEvent.args[0] != curoctave)
						{
							if (pEvent.mEvent.args[0] - curoctave == 1)
							{
								ParsingMusicEvent jumpup = new ParsingMusicEvent();
								MusicEvent mEvent = new MusicEvent();
								jumpup.mEvent = mEvent;
								mEvent.type = 0xE5;
								curoctave++;
								newevs.Add(jumpup);
								if (logDetails)
								{
									LoggingServer.logDebug("---- Adding octave increase cmd", "music");
								}
							}
							else if (curoctave - pEvent.mEvent.args[0] == 1)
							{
								ParsingMusicEvent jumpdown = new ParsingMusicEvent();
								MusicEvent mEvent = new MusicEvent();
								jumpdown.mEvent = mEvent;
								mEvent.type = 0xE6;
								curoctave--;
								newevs.Add(jumpdown);
								if (logDetails)
								{
									LoggingServer.logDebug("---- Adding octave decrease cmd", "music");
								}
							}
							else
							{
								ParsingMusicEvent setter = new ParsingMusicEvent();
								MusicEvent mEvent = new MusicEvent();
								setter.mEvent = mEvent;
								mEvent.type = 0xE4;
								mEvent.args = new byte[1];
								mEvent.args[0] = pEvent.mEvent.args[0];
								curoctave = mEvent.args[0];
								newevs.Add(setter);
								if (logDetails)
								{
									LoggingServer.logDebug("---- Adding octave set cmd", "music");
								}
							}
						}
					}
				}
				// E4 events already in the list, such as the setters inserted at jump targets,
				// update the tracked octave.
				if (pEvent.mEvent.type == 0xE4)
				{
					curoctave = pEvent.mEvent.args[0];
					if (logDetails)
					{
						LoggingServer.logDebug("---- Found existing octave set cmd; updating octave to " + curoctave, "music");
					}
				}
				// Each original event is appended after any octave command inserted for it.
				newevs.Add(pEvent);
			}

			// ------------------
			// compress repeated ranges of events into F0/F1 loops
			if (logDetails)
			{
				LoggingServer.logDebug("--- Searching for potential loops", "music");
			}
			// Looks for repeats: i is the range length in events, from 1 to 69, and j is the range
			// start.
			for (int i = 1; i < 70; i++)
			{
				for (int j = 0; j < newevs.Count - i; j++)
				{ // outer range loop

					bool balanced = true;
					int iter = 0;
					List<ParsingMusicEvent> inner_range = new List<ParsingMusicEvent>();
					for (int k = j; k < j + i; k++)
					{
						inner_range.Add(newevs[(k)]);
					}

					// A range must have balanced F0/F1 that never dip below zero, so the loops it
					// produces nest correctly.
					int loop0 = 0;
					foreach (ParsingMusicEvent pEvent in inner_range)
					{
						if (pEvent.mEvent.type == 0xF0)
						{
							loop0++;
						}
						if (pEvent.mEvent.type == 0xF1)
						{
							loop0--;
						}
						if (loop0 < 0)
						{
							balanced = false;
						}

					}
					if (loop0 != 0)
					{
						balanced = false;
					}

					// iter counts the complete copies of the range that follow it directly.
					// Example: A B A B A B with i = 2 and j = 0 gives iter 2 when the list
					// continues past them.
					while (balanced && j + i * (iter + 2) < newevs.Count)
					{ // inner while loop to determine iter (amount we can repeat this range of bytes after itself to equal itself)
						List<ParsingMusicEvent> repeated_inner_range = new List<ParsingMusicEvent>();
						for (int k = j + i * (iter + 1); k < j + i * (iter + 2); k++)
						{
							repeated_inner_range.Add(newevs[(k)]);
						}
						for (int k = 0; k < i; k++)
						{
							ParsingMusicEvent inner = inner_range[(k)];
							ParsingMusicEvent repeated_inner = repeated_inner_range[(k)];
							if (!repeated_inner.mEvent.EqualTo(inner.mEvent))
							{
								balanced = false;
								break;
							}
							else
							{
								// A range is not compressed when any event in it, or in a repeat,
								// is a jump target.
								if (repeated_inner.jumpsourcetemp.Length != 0 || inner.jumpsourcetemp.Length != 0)
								{
									balanced = false; // do not do any jumping into loops
								}
							}
						}
						if (balanced)
						{
							iter++;
						}
					}

					if (iter > 0)
					{ // found something to compress!
						int len_inner_range = 0;
						foreach (ParsingMusicEvent pEvent in inner_range)
						{
							len_inner_range += GlobalOffsetsAndStuff.GetMusicEventLength(pEvent.mEvent.type);
						}
						if (logDetails)
						{
							LoggingServer.logDebug("---- Found a loop at position " + j + " of length " + i + " events (" + len_inner_range + " bytes)", "music");
						}
						// Compresses only when the range's bytes times (iter + 1) exceed 4; a
						// one-byte event seen three times totals 3 and is left alone.
						if (len_inner_range * (iter + 1) > 4)
						{
							if (logDetails)
							{
								LoggingServer.logDebug("----- Inserting F0 and F1 commands for loop; resetting search", "music");
							}
							// Replaces the range and its repeats with F0 (args[0] = iter), one
							// copy of the range, then F1. Setting j to -1 restarts the scan from
							// position 0 for the same length.
							newevs.RemoveRange(j, i * (iter + 1));
							ParsingMusicEvent closeloop = new ParsingMusicEvent();
							MusicEvent mEvent = new MusicEvent();
							closeloop.mEvent = mEvent;
							mEvent.type = 0xF1; // close loop
							ParsingMusicEvent openloop = new ParsingMusicEvent();
							MusicEvent mEvent2 = new MusicEvent();
							openloop.mEvent = mEvent2;
							mEvent2.type = 0xF0; // open loop!
							mEvent2.args = new byte[1];
							mEvent2.args[0] = ((byte)(iter));
							newevs.Insert(j, closeloop);
							for (int k = inner_range.Count - 1; k >= 0; k--)
							{
								newevs.Insert(j, inner_range[(k)]);
							}
							newevs.Insert(j, openloop);
							j = -1;
						}
					}
				}
			}

			// ------------------
			// parsing that adjusts sample numbers
			if (logDetails)
			{
				LoggingServer.logDebug("--- Adjusting sample numbers (+x20)", "music");
			}
			// Adds back the 32 that LoadMusic subtracted from sample numbers; byte arithmetic
			// wraps.
			foreach (ParsingMusicEvent pEvent in newevs)
			{
				if (pEvent.mEvent.type == 0xEA)
				{
					pEvent.mEvent.args[0] += 0x20;
				}
			}

			// ------------------
			// parsing that replaces jump references with the real offsets
			if (logDetails)
			{
				LoggingServer.logDebug("--- Done changing shit around; replacing jump references with actual offsets", "music");
			}
			// tempprogress is the byte offset of event i from the channel start. Jump args become
			// (channelStart + tempprogress - 512), low 16 bits. Example: start 0x4D553 and
			// progress 0x10 give 0xD363, so args 63 D3.
			int tempprogress = 0;
			for (int i = 0; i < newevs.Count; i++)
			{
				ParsingMusicEvent pEvent = newevs[(i)];
				if (pEvent.jumpsourcetemp != "")
				{
					int jumpIndex = 0;
					for (int j = 0; j < newevs.Count; j++)
					{
						ParsingMusicEvent qEvent = newevs[(j)];
						if (qEvent.mEvent.type == 0xFA)
						{
							// need to convert tempprogress into RELATIVE OFFSET - so remove beginning
							if (pEvent.jumpsourcetemp.Contains("," + jumpIndex.ToString("X") + ",")) // since it's internal bullshit, it uses hex instead of straight integers
							{
								int num = ((ushort)((channelStart + tempprogress - 512) % 0x10000));
								qEvent.mEvent.args[0] = ((byte)(num % 0x100));
								qEvent.mEvent.args[1] = ((byte)((num >> 8) % 0x100));
								if (logDetails)
								{
									LoggingServer.logDebug("---- Event at position " + j + " jumps to ROM offset " + num.ToString("X") + " (event " + i + ")", "music");
								}
							}
							jumpIndex++;
						}
					}
				}
				tempprogress += GlobalOffsetsAndStuff.GetMusicEventLength(pEvent.mEvent.type);
			}
			if (logDetails)
			{
				LoggingServer.logDebug("--- Holy shit, we're done encoding the music!", "music");
			}
			return newevs;
		}
	}
}
