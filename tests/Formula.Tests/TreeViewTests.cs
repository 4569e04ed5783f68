using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Formula;
using Xunit;

namespace Formula.Tests
{
    public class TreeViewTests
    {
        /// <summary>
        /// The formula colour tree as a calling program shows it: built under a "MAIN" node whose
        /// children then become the tree view's top nodes.
        /// </summary>
        static TreeView Build(DbStructure s, params bool[] flags)
        {
            TreeNode main = new TreeNode("MAIN");
            ManageTreeViewForm.ManageFormulaColor(s.firstLevels, new List<bool>(flags), 0, main, true, true, false);
            TreeView tv = new TreeView();
            while (main.Nodes.Count > 0)
            {
                TreeNode n = main.Nodes[0];
                n.Remove();
                tv.Nodes.Add(n);
            }
            return tv;
        }

        static List<string> Paths(TreeNodeCollection nodes, List<string> into)
        {
            foreach (TreeNode n in nodes)
            {
                into.Add(n.FullPath.Trim());
                Paths(n.Nodes, into);
            }
            return into;
        }

        static TreeNode Find(TreeNodeCollection nodes, string path)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.FullPath.Trim() == path)
                    return n;
                TreeNode found = Find(n.Nodes, path);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Theory]
        [InlineData(2, "")]
        [InlineData(4, "A1\\A2\\")]
        public void FormulaColourTreeIsBuiltAndRecolouredFormulasAreSaved(int nSF, string above)
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, nSF);
            DbStructure s = Sample.Load(dir);
            LastLevel last = Sample.Last(s);
            Formula k1 = last.formulas[last.formulas.search(1, "K1", "", "")];
            k1.color = 0x563412;

            TreeView tv = Build(s, Enumerable.Repeat(true, nSF - 1).ToArray());
            // The level nodes above L ("A1", "A1\\A2"), then E and L with L's formulas.
            List<string> expected = new List<string>();
            for (int i = 0; i < above.Length; i += 3)
                expected.Add(above.Substring(0, i + 2));
            expected.AddRange(new[] { above + "E", above + "L", above + "L\\K1-K1 name", above + "L\\K2-K2 name" });
            Assert.Equal(expected, Paths(tv.Nodes, new List<string>()));
            TreeNode node = Find(tv.Nodes, above + "L\\K1-K1 name");
            Assert.Equal(new[] { 0x12, 0x34, 0x56 }, new int[] { node.BackColor.R, node.BackColor.G, node.BackColor.B });
            Assert.Equal(new[] { 0xED, 0xCB, 0xA9 }, new int[] { node.ForeColor.R, node.ForeColor.G, node.ForeColor.B });

            // A recoloured node is written back through the formula's save, where the refused
            // FORMULA_COLOR flag turns the colour into -1.
            node.BackColor = Color.Red;
            ManageTreeViewForm.SaveTreeView(tv);
            Assert.True(last.modified);
            Assert.Equal(-1, k1.color);
            Assert.Equal(-1, Sample.Last(Sample.Load(dir)).formulas[0].color);
        }

        [Fact]
        public void HiddenLevelsAndSiblingBranchesKeepTheirDepth()
        {
            string dir = Sample.NewFolder();
            DbStructure s = Sample.Create(dir, 4);
            IntermediateLevel b1 = new IntermediateLevel(2, "B1", "Level B1");
            s.firstLevels.Add(b1);
            IntermediateLevel b2 = new IntermediateLevel(1, "B2", "Level B2");
            b1.nextLevels.Add(b2);
            LastLevel m = new LastLevel(1, "M", "Last level M");
            b2.nextLevels.Add(m);
            m.formulas.Add(Sample.NewFormula(1, "KM", 1, 900, "1;5;"));
            s.saveAll();
            s = Sample.Load(dir);

            // The first level is hidden: A2 and B2 become top nodes.
            TreeView tv = Build(s, false, true, true);
            Assert.Equal(new List<string> { "A2", "A2\\E", "A2\\L", "A2\\L\\K1-K1 name", "A2\\L\\K2-K2 name", "B2", "B2\\M", "B2\\M\\KM-KM name" },
                Paths(tv.Nodes, new List<string>()));
            Assert.Equal("B2\\M\\KM-KM name", ((LastLevel)((IntermediateLevel)((IntermediateLevel)s.firstLevels[1]).nextLevels[0]).nextLevels[0]).formulas[0].tmpTag);

            // The last level is hidden: formulas hang under A2 and B2, and keep their full path.
            tv = Build(s, true, true, false);
            Assert.Contains("A1\\A2\\K1-K1 name", Paths(tv.Nodes, new List<string>()));
            Assert.Equal("A1\\A2\\K1-K1 name", Sample.Last(s).formulas[0].tmpTag);
        }
    }
}
