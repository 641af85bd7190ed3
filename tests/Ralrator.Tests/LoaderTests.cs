/*
 * Loads the whole test ROM into a new project and checks what each editor holds: songs and sound
 * effects, event lists and their arguments, map pieces, doors, display settings and composite
 * maps. A second test edits two songs, saves, reopens and exports, then reads the exported ROM
 * with a fresh music editor. Both tests reach editors through the shared main window held by
 * TestApp. Dispose resets that shared state after every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralrator.events;
using Ralrator.fullmap;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// Songs, sound effects, events, map pieces, doors, display settings and composite
    /// maps load from the test ROM, and a song change survives Save project, reopening and
    /// Export to ROM.
    /// </summary>
    public class LoaderTests : IDisposable
    {
        /// <summary>
        /// Fetches an editor of the shared main window by member name, so the tests check the
        /// instances the UI itself loaded.
        /// </summary>
        private static T Field<T>(string name)
        {
            return TestApp.Get<T>(TestApp.Form, name);
        }

        /// <summary>
        /// xUnit calls this after each test, and TestApp.Reset clears the project each test built.
        /// </summary>
        public void Dispose()
        {
            TestApp.Reset();
        }

        /// <summary>
        /// Reduces a channel to its event type bytes, so a whole channel can be compared as one
        /// array.
        /// </summary>
        private static byte[] Types(List<MusicEvent> channel)
        {
            return channel.Select(e => e.type).ToArray();
        }

        [Fact]
        public void NewProjectLoadsEveryPart()
        {
            TestApp.NewProject(TestRom.Build(), "loaders");
            Assert.DoesNotContain("Exception", TestApp.Messages());

            List<Song> songs = Field<MusicEditorControl>("musicEditor").songs;
            Assert.Equal(59, songs.Count);
            Assert.Equal(new byte[] { 0xEA, 2, 0x1E, 2, 0x1E, 2, 0x1E, 2, 0x1E, 0x2C, 5, 0xFA }, Types(songs[0].channels[0]));
            // Only events whose type is 0xD1 or less are kept, and each contributes its first
            // argument. Here that is indices 1 to 10 of the type list, so ten values.
            Assert.Equal(new byte[] { 4, 4, 4, 4, 4, 4, 4, 4, 4, 5 }, songs[0].channels[0].Where(e => e.type <= 0xD1).Select(e => e.args[0]));
            Assert.Equal(new byte[] { 0xEA, 0x10, 0x3A, 0x62 }, Types(songs[1].channels[0]));
            Assert.Equal(new byte[] { 3, 4 }, songs[0].sampletable.Take(2));

            List<SoundEffect> effects = Field<music.SoundEffectEditor>("soundEffectEditor").soundEffects;
            Assert.Equal(new byte[] { 0xEA, 0x30, 0x40, 0x3E }, Types(effects[0].events));
            Assert.Equal(new byte[] { 0xD2, 0xEA, 0x50, 0x52 }, Types(effects[1].events));

            List<Events> events = Field<EventEditorControl>("eventEditor").getEvents();
            // 0xA00 is 2560 event lists.
            Assert.Equal(0xA00, events.Count);
            Assert.Equal("Hi [BOY]!\rthe end.", events[0].getEvent(2).getArgs()[0]);
            Assert.Equal(new[] { 40, 0 }, events[0].getEvent(3).getType().getType());
            Assert.Equal("Bye", events[1].getEvent(3).getArgs()[0]);

            Assert.Equal(new byte[] { 0x10, 0x11, 0x12, 0x13, 0x10, 0x11, 0x12, 0x13, 0x20, 0x20, 0x20, 0x20 }, MapEditorControl.allmaps[3].data);
            Assert.Equal(new byte[] { 0x30, 0x31, 0x30, 0x31, 0x30, 0x31 }, MapEditorControl.allmaps[4].data);

            Door door = Field<DoorEditorControl>("doorEditor").allDoors[0];
            Assert.True(door.ignoreCollision && door.targetMap == 1 && door.targetX == 10 && door.targetY == 20 && door.transitionType == 2);
            DisplaySettings ds = Field<DisplaySettingsEditor>("displaySettingsEditor").displaySettings[1];
            Assert.True(ds.enableLayer4 && ds.mosaicLevel == 3 && ds.mosaicLayer2 && ds.transparencySettings == TransparencySettingsEnum.LAYER2 && ds.backgroundBlue == 0x1F);

            Map map = Field<FullMapEditorControl>("mapEditor").allmaps[0];
            // Background piece x values come first, then foreground ones. So {0, 5} are the
            // background pieces and 2 is the single foreground piece.
            Assert.Equal(new[] { 0, 5, 2 }, map.bgpieces.Cast<PiecePlacement>().Select(p => (int)p.x).Concat(map.fgpieces.Cast<PiecePlacement>().Select(p => (int)p.x)));
            Assert.Equal(new[] { 1, 2 }, map.objects.Cast<ObjectPlacement>().Select(o => o.ev));
            Assert.Equal(new[] { 1, 7 }, map.triggers.Cast<Trigger>().Select(t => (int)t.data));
            Assert.True(map.hasWalkonEvent && map.walkOnEvent.data == 2 && map.specialEvents[0].data == 3 && map.npcpal == 5);
        }

        private static byte[][] Serialized(List<Song> songs, int song)
        {
            // Each channel becomes the concatenation of its events' Serialize output. Channels can
            // then be compared byte for byte across the export.
            return songs[song].channels.Select(c => c.SelectMany(e => e.Serialize()).ToArray()).ToArray();
        }

        [Fact]
        public void SongRoundTrip()
        {
            string path = TestApp.NewProject(TestRom.Build(), "song");
            MusicEditorControl music = Field<MusicEditorControl>("musicEditor");
            byte[][] song1 = Serialized(music.songs, 1);
            music.songs[0].channels[0][3].args[0] = 5;   // one copy of the looped phrase, an octave up
            music.songs[1].channels[2][1].type = 0x75;
            // Both songs are flagged so the save and export treat them as changed.
            music.songs[0].modified = music.songs[1].modified = true;
            byte[] exported = TestApp.SaveReopenExport(path);

            // The control is built on the UI thread with null arguments and is given its own
            // loader. This reads the exported bytes independently of the main window's editor.
            MusicEditorControl back = TestApp.UI(() => new MusicEditorControl(null));
            back.setMusicLoader(new SOMMusicLoader(back, null));
            back.LoadMusic(TestApp.Rom(exported));
            foreach (MusicEditorControl m in new[] { music, back })
            {
                Assert.Equal(new byte[] { 0xEA, 2, 0x1E, 2, 0x1E, 2, 0x1E, 2, 0x1E, 0x2C, 5, 0xFA }, Types(m.songs[0].channels[0]));
                // The changed event is the third one kept by the type filter (indices 1, 2, 3), so
                // the third value reads 5 and the rest keep 4 and 5.
                Assert.Equal(new byte[] { 4, 4, 5, 4, 4, 4, 4, 4, 4, 5 }, m.songs[0].channels[0].Where(e => e.type <= 0xD1).Select(e => e.args[0]));
                Assert.Equal(new byte[] { 0xD2, 0x75, 0x8A }, Types(m.songs[1].channels[2]));
                Assert.Equal(new byte[] { 7, 8, 9 }, m.songs[1].sampletable.Take(3));
            }
            // Only the editor reloaded from the exported ROM is checked here.
            Assert.Equal(1, back.songs[0].channels[0].Last().args[0]);
            // Channel 2 is skipped because it holds the edit. Every other channel of song 1 must
            // serialize exactly as it did before the save.
            Assert.Equal(song1.Where((c, i) => i != 2), Serialized(back.songs, 1).Where((c, i) => i != 2));
        }
    }
}
