using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ralrator.tile;
using Xunit;

namespace Ralrator.Tests
{
    public class ProjectTests : System.IDisposable
    {
        /// <summary>Leaves the window as the other tests expect it: no project, the tree off.</summary>
        public void Dispose()
        {
            TestApp.UI(() =>
            {
                Form1.currentProject = null;
                Form1.currentRom = null;
                Field<TreeView>("categoriesTree").Enabled = false;
                TestApp.Call(TestApp.Form, "refreshWindowTitle");
            });
        }

        private static T Field<T>(string name)
        {
            return TestApp.Get<T>(TestApp.Form, name);
        }

        /// <summary>The message box once it shows text (the log thread writes it).</summary>
        private static string WaitForMessage(string text)
        {
            for (int i = 0; i < 100 && !TestApp.Messages().Contains(text); i++)
                Thread.Sleep(50);
            return TestApp.Messages();
        }

        [Fact]
        public void NewProjectLoadsEveryPartOfTheTestRomAndEnablesTheTree()
        {
            string path = TestApp.NewProject(TestRom.Build(), "new");
            string messages = WaitForMessage(path + " loaded");
            Assert.Contains(path + " loaded", messages);
            Assert.DoesNotContain("Exception", messages);
            Assert.True(TestApp.UI(() => Field<TreeView>("categoriesTree").Enabled));

            TileManager tm = Field<TileManager>("tileManager");
            Assert.Equal(1, tm.get4BPPTile(0).data[0]);
            Assert.Equal(897, tm.palettes.Count);
            Assert.Equal(3, tm.getTileset8(0).getTile(16).getBpp());
            Assert.Equal(TestRom.Tileset16Tile(4, 0), tm.getTileset16(0).getTile(4).getTile(0).getTileIndex());
            Assert.Equal(CollisionTypeEnum.DOOR, tm.getTileset16(0).getTile(0).getCollisionType().getTypeEnum());
            Assert.Equal(5, Field<ArmorEditor>("armorEditor").armors[0].def);
            Assert.Equal(90, Field<WeaponEditor>("weaponEditor").weapons[0].hitRate);
            Assert.Equal(25, Field<SpellEditor>("spellEditor").spells[0].tileStart);
        }
    }
}
