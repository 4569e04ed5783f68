using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Formula;
using Xunit;

namespace Formula.Tests
{
    /// <summary>
    /// Diagnostics (J12), the advanced-search database (J14) and empty levels (J15).
    /// </summary>
    public class UtilitiesTests
    {
        static string Bases(Diagnostica d)
        {
            return string.Join(" ", d.BaseName.Select(b => b.BaseName + ":" + b.BaseCount));
        }

        static string Texts(TreeNodeCollection nodes)
        {
            return string.Join(" ", nodes.Cast<TreeNode>().Select(n => n.Text + (n.Nodes.Count > 0 ? " [" + Texts(n.Nodes) + "]" : "")));
        }

        [Fact]
        public void DiagnosticsCountUsesPerLevelAndBase()
        {
            DbStructure s = Sample.Load(SampleDir(3));
            Component yellow = s.components.ItemFromCode("YEL");
            Diagnostica d = Utilities.CreateDiagnostic(new Diagnostica(), s.firstLevels[0], yellow, null, null);
            Assert.Equal(new[] { "E", "L" }, d.myList.Select(x => x.nomeSF));
            Assert.Equal(new long[] { 2, 0, 2 }, new[] { d.Totale, d.myList[0].Totale, d.myList[1].Totale });
            Assert.Equal("BW:1 BD:1", Bases(d.myList[1]));

            Utilities.DeleteEmptyDiagnostic(d.myList);
            Assert.Equal("L", d.myList.Single().nomeSF);
            string text = "";
            long lap = 2;
            Utilities.GetDiagnosticResult(d, yellow, null, null, ref text, ref lap);
            Assert.Equal("--Level: A1\r\n----Level: L\r\n---------Base: 1 BW - Total: 1\r\n---------Base: 2 BD - Total: 1\r\n", text);
            TreeView tree = new TreeView();
            Utilities.GetDiagnosticResult(d, yellow, null, null, tree.Nodes);
            Assert.Equal("A1 (2) [L (2) [BW (1) BD (1)]]", Texts(tree.Nodes));

            // A base counts its formulas; a can counts its associations, the intermediate's too.
            d = Utilities.CreateDiagnostic(new Diagnostica(), s.firstLevels[0], null, s.bases.ItemFromCode("BD"), null);
            Assert.Equal("BD:1", Bases(d.myList[1]));
            Assert.Equal(1, d.Totale);
            d = Utilities.CreateDiagnostic(new Diagnostica(), s.firstLevels[0], null, null, s.cans.ItemFromCode("5L"));
            tree = new TreeView();
            Utilities.GetDiagnosticResult(Utilities.DeleteEmptyDiagnostic(new List<Diagnostica> { d })[0], null, null, s.cans.ItemFromCode("5L"), tree.Nodes);
            Assert.Equal("A1 (1)", Texts(tree.Nodes));

            Can_LevelList milk = Utilities.DiagnosticaLatte(1);
            Assert.Equal(1, milk.total);
            Assert.Equal("[Level A1]---Last level One litre", milk.myList[0].levelDescription + " " + milk.myList[0].CanDescription);
            milk = Utilities.DiagnosticaLatte(2);
            Assert.Equal("Level A1", milk.myList.Single().levelDescription);
        }

        static string SampleDir(int nSF)
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, nSF);
            return dir;
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void AdvancedSearchHasARowPerKeyAndPerFormula(int nSF)
        {
            string root = Sample.NewFolder();
            string dir = Path.Combine(root, "DATA", "Test");
            Directory.CreateDirectory(dir);
            DbStructure s = Sample.Create(dir, nSF);
            // A second formula with the key of K1, in the other last level.
            LastLevel e = (LastLevel)Sample.Last(s).parent[Sample.Last(s).parent.search("E")];
            e.formulas.Add(Sample.NewFormula(5, "K1", 2, 700, "2;1;"));
            s.saveAll();
            Sample.Load(dir);
            globalVariables.GstDataPath = Path.Combine(root, "DATA");
            globalVariables.GsystemPath = Path.Combine(root, "DATA", "SYSTEMS");
            globalVariables.GstSelectedSystem = "Sys1";
            Directory.CreateDirectory(globalVariables.GsystemPath);
            string tmp = Path.Combine(root, "DATA", "TMP", "Sys1", "Test 7.0.0");
            Directory.CreateDirectory(tmp);

            Utilities.CreaAdvSearchDB();
            DataAccess db = new DataAccess();
            db.setDbPath(Path.Combine(tmp, "AdvSearch.mdb"));
            DataTable keys = db.restituisciTabella("SELECT * FROM AdvSearch ORDER BY ID");
            Assert.Equal(new[] { "1 K1 K1 name", "2 K2 K2 name" }, keys.Rows.Cast<DataRow>().Select(x => x[0] + " " + x[1] + " " + x[2]));
            DataTable rows = db.restituisciTabella("SELECT ID, SF1, SF2, FSel FROM ID1 ORDER BY FSel");
            string[] expected = nSF == 2
                ? new[] { "1 Last level  1;1", "2 Last level  1;2", "1 Empty level  2;5" }
                : new[] { "1 Level A1 Last level 1;1;1", "2 Level A1 Last level 1;1;2", "1 Level A1 Empty level 1;2;5" };
            Assert.Equal(expected, rows.Rows.Cast<DataRow>().Select(x => x[0] + " " + x[1] + " " + x[2] + " " + x[3]));
        }

        [Fact]
        public void EmptyLastLevelsAreLeftOut()
        {
            string dir = SampleDir(3), dest = Sample.NewFolder();
            Utilities.DeleteEmptyLastLevels(Sample.Load(dir), dest);
            IntermediateLevel a = (IntermediateLevel)Sample.Load(dest).firstLevels[0];
            Assert.Equal("L", a.nextLevels.Cast<AbstractLevel>().Single().code);
            Assert.Equal(2, ((LastLevel)a.nextLevels[0]).formulas.Count);

            // In memory: E goes, and so does an intermediate left without children.
            DbStructure s = Sample.Load(SampleDir(4));
            IntermediateLevel b = new IntermediateLevel(2, "B1", "Level B1");
            b.nextLevels.Add(new LastLevel(3, "E2", "Empty too"));
            s.firstLevels.Add(b);
            Assert.True(Utilities.DeleteEmptyLevels(s.firstLevels));
            Assert.Equal("A1", s.firstLevels.Cast<AbstractLevel>().Single().code);
            Assert.Single(Sample.Last(s).parent);
        }
    }
}
