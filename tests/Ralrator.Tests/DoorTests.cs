/*
 * Drives the door, display settings and collision type views of the shared test form on projects
 * built from the test ROM. It checks what each view shows, that edits reach the view's data, and
 * that they survive saving, reopening and ROM export. Each test makes a new project through
 * TestApp and does its UI work inside TestApp.UI. Dispose resets TestApp so the next test starts
 * again from scratch.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Ralrator.fullmap;
using Ralrator.ProjectFiles;
using Ralrator.tile;
using Xunit;

namespace Ralrator.Tests
{
    /// <summary>The door, display settings and collision type views, reached as Form1 and the composite map reach them.</summary>
    public class DoorTests : IDisposable
    {
        private static T Get<T>(object o, string name)
        {
            return TestApp.Get<T>(o, name);
        }

        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so this reset runs
        /// after every test, including a failed one.
        /// </summary>
        public void Dispose()
        {
            TestApp.Reset();
        }

        /// <summary>
        /// Gives the name of the category node the form has selected, which tells which view a jump
        /// has brought up.
        /// </summary>
        private static string Shown()
        {
            return Get<TreeView>(TestApp.Form, "categoriesTree").SelectedNode.Name;
        }

        [Fact]
        public void DoorViewShowsEditsAndLinksDoorsKeptThroughSaveAndExport()
        {
            string path = TestApp.NewProject(TestRom.Build(), "doorview");
            DoorEditorControl doors = Get<DoorEditorControl>(TestApp.Form, "doorEditor");
            TestApp.UI(() =>
            {
                // Door 0 holds target X 10 with collision ignored; door 1, shown next, targets map
                // 2 at Y 6 and must select the doors node.
                TestApp.Form.ShowDoor(0);
                Assert.True(Get<NumericUpDown>(doors, "targetX").Value == 10 && Get<CheckBox>(doors, "ignoreCollision").Checked);
                TestApp.Form.ShowDoor(1);
                Assert.Equal("doorsNode", Shown());
                Assert.True(Get<NumericUpDown>(doors, "targetMap").Value == 2 && Get<NumericUpDown>(doors, "targetY").Value == 6);
                // Merely showing a door must not set modified; the two edits below must set it and
                // write straight into allDoors[1].
                Assert.False(doors.modified);
                Get<NumericUpDown>(doors, "targetX").Value = 9;
                Get<CheckBox>(doors, "ignoreCollision").Checked = true;
                Assert.True(doors.modified && doors.allDoors[1].targetX == 9 && doors.allDoors[1].ignoreCollision);
                // The list line is rebuilt from the edited door: index 0x001, map 2, the new X 9
                // and the unchanged Y 6.
                Assert.Equal("Door 0x001: map 2 (9, 6)", Get<ListBox>(doors, "doorList").Items[1]);
                // The map link must open the composite map view at the door's target map, 2.
                TestApp.Call(Get<LinkLabel>(doors, "mapLink"), "OnClick", EventArgs.Empty);
                Assert.Equal("fullMapsNode", Shown());
                Assert.Equal(2, Get<NumericUpDown>(Get<FullMapEditorControl>(TestApp.Form, "mapEditor"), "mapNumberUpDown").Value);
            });
            TestApp.SaveProject();
            TestApp.OpenProject(path);
            byte[] exported = TestApp.ExportRom();
            // A fresh control loaded from the exported bytes checks the ROM itself, while the
            // form's editor checks the reopened project.
            DoorEditorControl back = TestApp.UI(() => new DoorEditorControl());
            back.LoadDoors(TestApp.Rom(exported));
            foreach (DoorEditorControl d in new[] { Get<DoorEditorControl>(TestApp.Form, "doorEditor"), back })
                Assert.True(d.allDoors[1].targetX == 9 && d.allDoors[1].ignoreCollision && d.allDoors[1].targetMap == 2);
        }

        [Fact]
        public void DisplaySettingsViewShowsAndEditsSettingsUsedByTheMapAndKeptThroughSaveAndExport()
        {
            string path = TestApp.NewProject(TestRom.Build(), "displayview");
            DisplaySettingsEditor view = Get<DisplaySettingsEditor>(TestApp.Form, "displaySettingsEditor");
            TestApp.UI(() =>
            {
                // Setting 0 has 0x20 in background box 1 and layer box 2 unchecked; setting 1 has
                // layer box 3 checked, mosaic 3 and transparency item 2.
                TestApp.Form.showDisplaySettings(0);
                Assert.True(Get<NumericUpDown[]>(view, "background")[1].Value == 0x20 && !Get<CheckBox[]>(view, "layers")[2].Checked);
                TestApp.Form.showDisplaySettings(1);
                Assert.Equal("displaySettingsNode", Shown());
                Assert.True(Get<CheckBox[]>(view, "layers")[3].Checked && Get<NumericUpDown>(view, "mosaicLevel").Value == 3);
                Assert.Equal(2, Get<ComboBox>(view, "transparency").SelectedIndex);
                Assert.False(view.displaySettings[1].modified);
                // Box 0 is the red channel: setting it to 0x1A and transparency to item 4 must
                // land in backgroundRed and SPRITES_OVER_LAYER2 of setting 1.
                Get<NumericUpDown[]>(view, "background")[0].Value = 0x1A;
                Get<ComboBox>(view, "transparency").SelectedIndex = 4;
                DisplaySettings s = view.displaySettings[1];
                Assert.True(s.modified && s.backgroundRed == 0x1A && s.transparencySettings == TransparencySettingsEnum.SPRITES_OVER_LAYER2);
                FullMapEditorControl map = Get<FullMapEditorControl>(TestApp.Form, "mapEditor");
                // Map 0 uses display setting 1, so redrawing it through the private no-argument
                // GenerateEntireMap must put the new red into the map buffer.
                Get<NumericUpDown>(map, "mapNumberUpDown").Value = 0;
                typeof(FullMapEditorControl).GetMethod("GenerateEntireMap", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(map, null);
                byte[] b = Get<byte[]>(map, "mapBuffer");
                // The buffer is scanned in 3-byte groups; at least one group must be 0x1F, 0,
                // 0x1A, ending in the edited red value.
                Assert.Contains(System.Linq.Enumerable.Range(0, b.Length / 3), i => b[i * 3] == 0x1F && b[i * 3 + 1] == 0 && b[i * 3 + 2] == 0x1A);
            });
            TestApp.SaveProject();
            TestApp.OpenProject(path);
            Assert.Equal(0x1A, Get<DisplaySettingsEditor>(TestApp.Form, "displaySettingsEditor").displaySettings[1].backgroundRed);
            byte[] exported = TestApp.ExportRom();
            // Entries are 9 bytes apart, so setting 1 starts at DisplaySettings + 9; its byte 3
            // must hold transparency index 4 and its byte 6 the red 0x1A.
            Assert.True(exported[TestRom.DisplaySettings + 9 + 3] == 4 && exported[TestRom.DisplaySettings + 9 + 6] == 0x1A);
        }

        [Fact]
        public void CompositeMapMenuShowsTheCollisionTypeItNames()
        {
            TestApp.NewProject(TestRom.Build(), "collisionview");
            CollisionView view = Get<CollisionView>(TestApp.Form, "collisions");
            TestApp.UI(() =>
            {
                ToolStripMenuItem item = new ToolStripMenuItem();
                // A bare menu item carrying this name is passed to the map editor's private click
                // handler; type 16 is shown in hex as [x10].
                item.Name = "collision 16";
                TestApp.Call(Get<FullMapEditorControl>(TestApp.Form, "mapEditor"), "menuItem_Click", item, EventArgs.Empty);
                Assert.Equal("collisionNode", Shown());
                Assert.Equal(16, Get<ListBox>(view, "typeList").SelectedIndex);
                Assert.Equal("Type [x10]: SIGN", Get<Label>(view, "typeName").Text);
                Assert.Equal(Util.getCollisionDescription(CollisionTypeEnum.SIGN), Get<Label>(view, "description").Text);
                // Showing type 1 must change the table entry text so that it ends with the bytes
                // 34 00 00 00.
                TestApp.Form.ShowCollision(1);
                Assert.EndsWith("34 00 00 00", Get<Label>(view, "tableEntry").Text);
            });
        }
    }
}
