/*
 * Converts one song between its in-memory Song form and a versioned byte array kept in the
 * inherited data field, keyed by song index. Building from a Song encodes it at once as version 2.
 * Building from a name and bytes keeps the raw bytes, and decodeSong parses them into a new Song
 * when called. Both directions use one layout: a version byte, eight channel sizes, a 16-byte
 * sample table, then each channel's events in order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ralrator.ProjectFiles
{
    class SongContainedFile : ContainedFile
    {
        /// <summary>
        /// Both constructors also copy this into id, so the two always match.
        /// </summary>
        public int songIndex = 0;

        /// <summary>
        /// Keeps the bytes without checking them; they are only parsed when decodeSong runs.
        /// </summary>
        public SongContainedFile(string name, byte[] data, int index)
        {
            this.data = data;
            this.filename = name;
            this.songIndex = index;
            this.id = songIndex;
        }

        /// <summary>
        /// Names the file from the index, so song 3 becomes song_3, and encodes at once; the Song
        /// needs eight channels and a 16-entry sample table or generateData throws.
        /// </summary>
        public SongContainedFile(Song s)
        {
            this.filename = "song_" + s.songIndex;
            this.songIndex = s.songIndex;
            this.id = songIndex;
            this.generateData(s);
        }


        /// <summary>
        /// An unknown version only shows a status message and returns a Song with no channels, so
        /// callers get an object rather than null.
        /// </summary>
        public Song decodeSong()
        {
            Song s = new Song();
            s.modified = true;

            LoggingServer.logDebug("Loading project-contained song.","music");

            MemoryStream ms = new MemoryStream(data);
            BinaryReader reader = new BinaryReader(ms);
            
            byte version = reader.ReadByte();
            switch (version) //version check
            {
                case 1:
                case 2:
                    {
                        // Sizes are read little-endian, matching the low-then-high bytes
                        // generateData writes; in version 2 a size counts events, in version 1 it
                        // counts bytes.
                        ushort[] sizes = new ushort[8];
                        for (int i = 0; i < 8; i++)
                        {
                            sizes[i] = reader.ReadUInt16();
                            LoggingServer.logDebug("Channel " + i + " length = " + sizes[i], "music");
                        }
                        for (int i = 0; i < 16; i++) //sample table
                        {
                            s.sampletable[i] = reader.ReadByte();
                        }
                        for (int i = 0; i < 8; i++) //read each channel
                        {
                            List<MusicEvent> currentChannel = new List<MusicEvent>(); //current channel being read
                            int pcount = 0; //count progress against song length to know when to exit
                            // Events sit side by side, each starting where the previous one ended,
                            // so widths 4, 2 and 6 give xdraw values 0, 4 and 6.
                            int xpos = 0; //xpos accumulates for placement of the notes
                            LoggingServer.logDebug("Reading channel " + i + " data.","music");
                            while (pcount < sizes[i]) //exit loop when song is finished
                            {
                                if (version == 2)
                                {
                                    MusicEvent evt = MusicEvent.DeSerialize(ms);
                                    // A version 2 size counts whole events, so each event adds one
                                    // however many bytes it used.
                                    pcount++;
                                    evt.xdraw = xpos;
                                    xpos += evt.width;

                                    currentChannel.Add(evt);
                                }
                                else
                                {
                                    MusicEvent evt = new MusicEvent();
                                    byte type = reader.ReadByte();
                                    evt.type = type;
                                    // Version 1 counts every byte, this type byte and each
                                    // argument below, so the loop ends once sizes[i] bytes are
                                    // consumed.
                                    pcount++;

                                    int eventLength = GlobalOffsetsAndStuff.GetMusicEventLength(type);

                                    // Types up to 0xd1 carry two extra bytes in this layout, which
                                    // are read into args.
                                    if (type >= 0 && type <= 0xd1) {
			                            eventLength += 2; //old format uses 2 bytes next to type for no good reason.
                                    }

                                    if (eventLength > 1) {
                                        evt.args = new byte[eventLength - 1];
                                    }
                                    for (int argNum = 0; argNum < eventLength - 1; argNum++) {
                                        evt.args[argNum] = reader.ReadByte();
                                        pcount++;
                                    }

                                    // Version 1 stores no width, so it is looked up from the event
                                    // type.
                                    int xwidth = GlobalOffsetsAndStuff.GetEventWidth(type);

                                    evt.xdraw = xpos;
                                    evt.width = xwidth;

                                    xpos += xwidth;
                                    currentChannel.Add(evt);
                                }
                            }
                            LoggingServer.logDebug("Done!","music");
                            s.channels.Add(currentChannel);
                        }
                        break;
                    }
                default:
                    Form1.instance.StatusMessage("Music file - invalid version o_O");
                    break;
            }

            return s;
        }

        //assigns object variable data according to song encoding
        private void generateData(Song song)
        {
            LoggingServer.logDebug("Writing song " + song.songIndex,"music");
            List<byte> alldata = new List<byte>();
            // Always writes version 2, where each event serializes itself.
            alldata.Add(2); //write version number
            for (int i = 0; i < 8; i++) //getting and writing sizes
            {
                List<MusicEvent> chan = song.channels[i];
                ushort usz;
                // The size is the event count, written low byte first, so 300 events give 44 then
                // 1.
                usz = (ushort)chan.Count;
                alldata.Add((byte)(usz % 256));
                alldata.Add((byte)(usz / 256));
            }
            for (int i = 0; i < 16; i++) //writing sample table
            {
                alldata.Add(song.sampletable[i]);
            }
            for (int i = 0; i < 8; i++)//write each channel
            {
                List<MusicEvent> currentchan = song.channels[i];
                foreach (MusicEvent currentevt in currentchan)
                {
                    byte[] b = currentevt.Serialize();
                    for (int k = 0; k < b.Length; k++)
                    {
                        alldata.Add(b[k]);
                    }
                }
            }
            data = alldata.ToArray();
            LoggingServer.logDebug("Total song size = " + alldata.Count,"project");
        }
    }
}
