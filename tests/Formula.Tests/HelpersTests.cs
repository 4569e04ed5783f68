/*
 * Checks small Utilities and LabSettings helpers one by one: formula string edits, colour packing,
 * database folder naming, the plug-in folder, space collapsing and picking can associations by
 * base.
 */
using System.Drawing;
using System.IO;
using Formula;
using Xunit;

namespace Formula.Tests
{
    public class HelpersTests
    {
        [Fact]
        public void FormulaStringsReplaceAndFindOnlyComponentIDs()
        {
            // "7" is both a component (position 0) and an amount (position 3).
            Assert.Equal("9;2;3;7;", Utilities.RestituisciNuovaFormula("7;2;3;7;", "7", "9"));
            // In 7;2;3;7; components sit at even positions (7 and 3) and amounts at odd ones (2
            // and 7), so 3 is found while 2, only an amount, is not.
            Assert.True(Utilities.ExistComp("7;2;3;7;", "3"));
            Assert.False(Utilities.ExistComp("7;2;3;7;", "2"));
        }

        [Fact]
        public void ColourPacksAsBgrAndBack()
        {
            Color colour = Color.FromArgb(0x12, 0x34, 0x56);
            long packed = Utilities.GetLongFromColor(colour);
            // Packing puts red in the low byte and blue in the high one: R 0x12, G 0x34, B 0x56
            // give 0x563412.
            Assert.Equal(0x563412L, packed);
            Color back = Utilities.GetColorFromLong(packed);
            Assert.Equal(new[] { 0x12, 0x34, 0x56 }, new int[] { back.R, back.G, back.B });
        }

        [Fact]
        public void NewDbNameSkipsExistingRevisionsAndCleansTheDescription()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "Base 5.1.0"));
            try
            {
                int revision = 0;
                // Base 5.1.0 already exists in dir, so revision 0 is skipped and the name moves to
                // 5.1.1; the chosen revision comes back through ref as 1.
                Assert.Equal(dir + "\\Base 5.1.1", Utilities.newDBname(dir, "Base", 5, 1, ref revision));
                Assert.Equal(1, revision);
                Assert.Equal("a_b", Utilities.ValidFileorFolderName("a/b"));
                // An empty description does not come back empty but as a single underscore.
                Assert.Equal("_", Utilities.ValidFileorFolderName(""));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void PlugInsAreLookedForInThePluginsFolderBesideTheProgram()
        {
            Assert.Equal(System.Windows.Forms.Application.StartupPath + "\\Plugins", new LabSettings().PluginAssemblyPath);
        }

        [Fact]
        public void DeleteDoubleSpaceCollapsesRuns()
        {
            Assert.Equal("a b c", Utilities.DeleteDoubleSpace("a     b  c"));
        }

        [Fact]
        public void CansAssOfOneBaseAreSelected()
        {
            CansAssCollection all = new CansAssCollection();
            all.Add(new CansAss(1, 10));
            all.Add(new CansAss(2, 20));
            all.Add(new CansAss(3, 10));
            // Selection is by the second constructor argument, the base ID: associations 1 and 3
            // have base 10 and keep their order, while base 30 matches none and yields an empty
            // collection.
            CansAssCollection found = Utilities.GetCansAssFromBaseID(all, 10);
            Assert.Equal(new long[] { 1, 3 }, new[] { found[0].canID, found[1].canID });
            Assert.Empty(Utilities.GetCansAssFromBaseID(all, 30));
        }
    }
}
