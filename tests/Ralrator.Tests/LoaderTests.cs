using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Ralrator.events;
using Ralrator.fullmap;
using Ralrator.ProjectFiles;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>
    /// [loaders]: songs, sound effects, events, map pieces, doors, display settings and composite
    /// maps load from the test ROM, and a change to each survives Save project, reopening and
    /// Export to ROM.
    /// </summary>
    public class LoaderTests : IDisposable
    {
        private static T Field<T>(string name)
        {
            return TestApp.Get<T>(TestApp.Form, name);
        }

        public void Dispose()
        {
            TestApp.Reset();
        }

        /// <summary>Runs a loader on ROM bytes as the program's current ROM.</summary>
        private static void WithRom(byte[] data, Action<ProjectFile> load)
        {
            TestApp.UI(() =>
            {
                RomContainedFile old = Form1.currentRom;
                ProjectFile p = TestApp.Rom(data);
                Form1.currentRom = p.getRom();
                try
                {
                    load(p);
                }
                finally
                {
                    Form1.currentRom = old;
                }
            });
        }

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
            Assert.Equal(new byte[] { 4, 4, 4, 4, 4, 4, 4, 4, 4, 5 }, songs[0].channels[0].Where(e => e.type <= 0xD1).Select(e => e.args[0]));
            Assert.Equal(new byte[] { 0xEA, 0x10, 0x3A, 0x62 }, Types(songs[1].channels[0]));
            Assert.Equal(new byte[] { 3, 4 }, songs[0].sampletable.Take(2));

            List<SoundEffect> effects = Field<music.SoundEffectEditor>("soundEffectEditor").soundEffects;
            Assert.Equal(new byte[] { 0xEA, 0x30, 0x40, 0x3E }, Types(effects[0].events));
            Assert.Equal(new byte[] { 0xD2, 0xEA, 0x50, 0x52 }, Types(effects[1].events));

            List<Events> events = Field<EventEditorControl>("eventEditor").getEvents();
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
            Assert.Equal(new[] { 0, 5, 2 }, map.bgpieces.Cast<PiecePlacement>().Select(p => (int)p.x).Concat(map.fgpieces.Cast<PiecePlacement>().Select(p => (int)p.x)));
            Assert.Equal(new[] { 1, 2 }, map.objects.Cast<ObjectPlacement>().Select(o => o.ev));
            Assert.Equal(new[] { 1, 7 }, map.triggers.Cast<Trigger>().Select(t => (int)t.data));
            Assert.True(map.hasWalkonEvent && map.walkOnEvent.data == 2 && map.specialEvents[0].data == 3 && map.npcpal == 5);
        }

        private static byte[][] Serialized(List<Song> songs, int song)
        {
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
            music.songs[0].modified = music.songs[1].modified = true;
            byte[] exported = TestApp.SaveReopenExport(path);

            MusicEditorControl back = TestApp.UI(() => new MusicEditorControl(null));
            back.setMusicLoader(new SOMMusicLoader(back, null));
            back.LoadMusic(TestApp.Rom(exported));
            foreach (MusicEditorControl m in new[] { music, back })
            {
                Assert.Equal(new byte[] { 0xEA, 2, 0x1E, 2, 0x1E, 2, 0x1E, 2, 0x1E, 0x2C, 5, 0xFA }, Types(m.songs[0].channels[0]));
                Assert.Equal(new byte[] { 4, 4, 5, 4, 4, 4, 4, 4, 4, 5 }, m.songs[0].channels[0].Where(e => e.type <= 0xD1).Select(e => e.args[0]));
                Assert.Equal(new byte[] { 0xD2, 0x75, 0x8A }, Types(m.songs[1].channels[2]));
                Assert.Equal(new byte[] { 7, 8, 9 }, m.songs[1].sampletable.Take(3));
            }
            Assert.Equal(1, back.songs[0].channels[0].Last().args[0]);
            Assert.Equal(song1.Where((c, i) => i != 2), Serialized(back.songs, 1).Where((c, i) => i != 2));
        }

        [Fact]
        public void EventRoundTrip()
        {
            string path = TestApp.NewProject(TestRom.Build(), "event");
            EventEditorControl editor = Field<EventEditorControl>("eventEditor");
            int types = editor.getEventTypes().Count;
            Event text = editor.getEvents()[0].getEvent(2);
            editor.getEvents()[0].setEvent(2, new Event(text.getType(), new object[] { "Hello [GIRL]", 1 }));
            byte[] exported = TestApp.SaveReopenExport(path);

            Assert.Equal("Hello [GIRL]", editor.getEvents()[0].getEvent(2).getArgs()[0]);
            Assert.False(editor.getEvents()[1].modified);
            Assert.Equal(types, editor.getEventTypes().Count);
            int[] at = Enumerable.Range(0, 3).Select(i => TestRom.EventTableA + exported[TestRom.EventTableA + i * 2] + (exported[TestRom.EventTableA + i * 2 + 1] << 8)).ToArray();
            Events e0 = (Events)TestApp.Call(new SOMEventLoader(editor), "getEvents", exported.Skip(at[0]).Take(at[1] - at[0]).ToArray(), 0);
            Assert.Equal(new object[] { "Hello [GIRL]", 1 }, e0.getEvent(2).getArgs());
            Assert.Equal(new[] { 0x0B }, e0.getEvent(1).getType().getType());
            Assert.Same(EventEditorControl.getEventByType(new[] { 0x51 }), e0.getEvent(4).getType());
            Assert.Equal(TestRom.Event1, exported.Skip(at[1]).Take(at[2] - at[1]));
        }

        [Fact]
        public void MapPieceRoundTrip()
        {
            string path = TestApp.NewProject(TestRom.Build(), "piece");
            MapEditorControl.allmaps[4].data[2] = 0x31;
            MapEditorControl.allmaps[4].data[3] = 0x30;
            MapEditorControl.allmaps[4].modified = true;
            byte[] exported = TestApp.SaveReopenExport(path);

            byte[] changed = { 0x30, 0x31, 0x31, 0x30, 0x30, 0x31 };
            Assert.Equal(changed, MapEditorControl.allmaps[4].data);
            map.MapPiece[] mine = MapEditorControl.allmaps;
            WithRom(exported, p => new MapEditorControl().LoadMaps(p));
            map.MapPiece[] back = MapEditorControl.allmaps;
            MapEditorControl.allmaps = mine;
            Assert.Equal(changed, back[4].data);
            Assert.True(back[4].width == 3 && back[4].height == 2);
            Assert.Equal(mine[3].data, back[3].data);
        }

        [Fact]
        public void DoorRoundTrip()
        {
            string path = TestApp.NewProject(TestRom.Build(), "door");
            DoorEditorControl doors = Field<DoorEditorControl>("doorEditor");
            doors.allDoors[1].targetX = 9;
            doors.allDoors[1].ignoreCollision = true;
            doors.modified = true;
            byte[] exported = TestApp.SaveReopenExport(path);

            DoorEditorControl back = TestApp.UI(() => new DoorEditorControl());
            back.LoadDoors(TestApp.Rom(exported));
            foreach (DoorEditorControl d in new[] { doors, back })
            {
                Assert.True(d.allDoors[1].targetX == 9 && d.allDoors[1].ignoreCollision && d.allDoors[1].targetMap == 2 && d.allDoors[1].targetY == 6);
                Assert.True(d.allDoors[0].targetX == 10 && d.allDoors[0].transitionType == 2 && d.allDoors.Count == 1024);
            }
        }

        [Fact]
        public void DisplaySettingsRoundTrip()
        {
            string path = TestApp.NewProject(TestRom.Build(), "display");
            DisplaySettingsEditor settings = Field<DisplaySettingsEditor>("displaySettingsEditor");
            settings.displaySettings[1].backgroundRed = 0x1A;
            settings.displaySettings[1].transparencySettings = TransparencySettingsEnum.SPRITES_OVER_LAYER2;
            settings.displaySettings[1].modified = true;
            byte[] exported = TestApp.SaveReopenExport(path);

            DisplaySettingsEditor back = TestApp.UI(() => new DisplaySettingsEditor());
            back.loadDisplaySettings(TestApp.Rom(exported));
            foreach (DisplaySettingsEditor e in new[] { settings, back })
            {
                DisplaySettings s = e.displaySettings[1];
                Assert.True(s.backgroundRed == 0x1A && s.transparencySettings == TransparencySettingsEnum.SPRITES_OVER_LAYER2);
                Assert.True(s.enableLayer4 && s.mosaicLevel == 3 && s.mosaicLayer2 && !s.mosaicLayer3 && s.transparentOverSprites && s.backgroundBlue == 0x1F);
                Assert.True(e.displaySettings[0].enableSprites && !e.displaySettings[0].enableLayer3 && e.displaySettings[0].backgroundGreen == 0x20);
            }
        }

        [Fact]
        public void CompositeMapRoundTrip()
        {
            string path = TestApp.NewProject(TestRom.Build(), "fullmap");
            FullMapEditorControl maps = Field<FullMapEditorControl>("mapEditor");
            Map m = maps.allmaps[0];
            ((ObjectPlacement)m.objects[0]).ev = 0x123;
            ((PiecePlacement)m.bgpieces[1]).x = 7;
            ((Trigger)m.triggers[0]).data = 0x44;
            m.npcpal = 9;
            m.modified = true;
            byte[] exported = TestApp.SaveReopenExport(path);

            FullMapEditorControl back = TestApp.UI(() => new FullMapEditorControl(Field<DisplaySettingsEditor>("displaySettingsEditor"), Field<DoorEditorControl>("doorEditor")));
            back.setTileManager(Field<TileManager>("tileManager"));
            WithRom(exported, p => back.LoadFullMaps(p));
            foreach (Map r in new[] { maps.allmaps[0], back.allmaps[0] })
            {
                ObjectPlacement o = (ObjectPlacement)r.objects[0];
                Assert.True(o.ev == 0x123 && o.x == 10 && o.y == 5 && o.mobile && o.direction == DirectionEnum.DOWN && o.objectType == ObjectTypeEnum.NPC);
                Assert.True(((ObjectPlacement)r.objects[1]).originalData[7] == 8 && !((ObjectPlacement)r.objects[1]).mobile);
                Assert.Equal(new[] { 0, 7, 2 }, r.bgpieces.Cast<PiecePlacement>().Concat(r.fgpieces.Cast<PiecePlacement>()).Select(p => (int)p.x));
                Assert.Equal(new[] { 0x44, 7 }, r.triggers.Cast<Trigger>().Select(t => (int)t.data));
                Assert.True(r.hasWalkonEvent && r.walkOnEvent.data == 2 && r.specialEventType == SpecialEventTileNumberEnum.TILE_BF && r.specialEvents[0].data == 3);
                Assert.True(r.npcpal == 9 && r.tileset8 == 3 && r.tileset16 == 1 && r.paletteSet == 4 && r.displaySettingsIndex == 1 && r.flammieAvailable);
            }
            Assert.True(back.allmaps[1].hostile && back.allmaps[1].objects.Count == 1);
        }
    }
}
