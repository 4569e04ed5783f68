/*
 * Tests for the static Utilities helpers on sample databases. The diagnostics count where a
 * colorant, a base or a can is used through the level tree and report the counts as text or as
 * tree nodes. The merge joins several structures under system levels, with colorants and cans
 * matched by code. Other tests build the advanced-search database and remove empty levels. The
 * merge and advanced-search tests set the globalVariables paths before they call, and the results
 * they check lie under those paths.
 */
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
    /// Diagnostics, merging, the advanced-search database and empty levels.
    /// </summary>
    public class UtilitiesTests
    {
        /// <summary>
        /// Renders a diagnostic's per-base counts as "code:count" pairs, for example "BW:1 BD:1".
        /// </summary>
        static string Bases(Diagnostica d)
        {
            return string.Join(" ", d.BaseName.Select(b => b.BaseName + ":" + b.BaseCount));
        }

        /// <summary>
        /// Flattens nodes into one line, with children in brackets after their parent, for example
        /// "A1 (2) [L (2) [BW (1) BD (1)]]". A whole tree then compares as one string.
        /// </summary>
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
            // The diagnostic for YEL from A1 has one entry per next level: E with 0 uses and L
            // with 2. Its total of 2 is their sum, and L splits its count one per base.
            Assert.Equal(new[] { "E", "L" }, d.myList.Select(x => x.nomeSF));
            Assert.Equal(new long[] { 2, 0, 2 }, new[] { d.Totale, d.myList[0].Totale, d.myList[1].Totale });
            Assert.Equal("BW:1 BD:1", Bases(d.myList[1]));

            // Entries with no uses are dropped, so only L stays.
            Utilities.DeleteEmptyDiagnostic(d.myList);
            Assert.Equal("L", d.myList.Single().nomeSF);
            string text = "";
            long lap = 2;
            // text gathers the report. lap starts at 2, matching the two dashes before the first
            // level line, and deeper lines carry more dashes.
            Utilities.GetDiagnosticResult(d, yellow, null, null, ref text, ref lap);
            Assert.Equal("--Level: A1\r\n----Level: L\r\n---------Base: 1 BW - Total: 1\r\n---------Base: 2 BD - Total: 1\r\n", text);
            TreeView tree = new TreeView();
            // The tree form of the report shows each count in brackets after the name.
            Utilities.GetDiagnosticResult(d, yellow, null, null, tree.Nodes);
            Assert.Equal("A1 (2) [L (2) [BW (1) BD (1)]]", Texts(tree.Nodes));

            // A base counts its formulas; a can counts its associations, the intermediate's too.
            d = Utilities.CreateDiagnostic(new Diagnostica(), s.firstLevels[0], null, s.bases.ItemFromCode("BD"), null);
            Assert.Equal("BD:1", Bases(d.myList[1]));
            Assert.Equal(1, d.Totale);
            d = Utilities.CreateDiagnostic(new Diagnostica(), s.firstLevels[0], null, null, s.cans.ItemFromCode("5L"));
            tree = new TreeView();
            // Once empty entries are removed, the can's tree is A1 alone, counted once.
            Utilities.GetDiagnosticResult(Utilities.DeleteEmptyDiagnostic(new List<Diagnostica> { d })[0], null, null, s.cans.ItemFromCode("5L"), tree.Nodes);
            Assert.Equal("A1 (1)", Texts(tree.Nodes));

            // DiagnosticaLatte called with 1 lists one can with its level path in brackets. Called
            // with 2, it gives a single entry for A1.
            Can_LevelList milk = Utilities.DiagnosticaLatte(1);
            Assert.Equal(1, milk.total);
            Assert.Equal("[Level A1]---Last level One litre", milk.myList[0].levelDescription + " " + milk.myList[0].CanDescription);
            milk = Utilities.DiagnosticaLatte(2);
            Assert.Equal("Level A1", milk.myList.Single().levelDescription);
        }

        /// <summary>
        /// Creates a sample structure with nSF levels in a new folder and returns the folder path.
        /// </summary>
        static string SampleDir(int nSF)
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, nSF);
            return dir;
        }

        /// <summary>
        /// The merge ends with a message box: a timer closes it as a user would.
        /// </summary>
        static DbStructure Merge(List<string> dirs, string name, bool isRefresh)
        {
            DbStructure merged = null;
            // A WinForms timer ticks only while a message loop runs. Every 100 ms it closes every
            // open form. ToList copies the collection first, because closing a form removes it
            // from Application.OpenForms.
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); };
                timer.Start();
                merged = Utilities.MergingDataBases(dirs.Select(d => new DbStructure(d)).ToList(), new List<string> { "SysA", "SysB" }, name, isRefresh);
            }
            // Both systems get an entry with the Test database checked, for WriteXml to record
            // next to the source folders and the merge name.
            List<Sistema_DB> systems = new List<Sistema_DB>();
            foreach (string system in new[] { "SysA", "SysB" })
            {
                Sistema_DB sd = new Sistema_DB();
                sd.sistema = system;
                sd.databases.Add(new myDB { dbName = "Test", isChecked = true });
                systems.Add(sd);
            }
            Utilities.WriteXml(systems, dirs, name, isRefresh);
            return merged;
        }

        [Fact]
        public void MergeRemapsOverlappingColorantsAndCansByCode()
        {
            string data = Sample.NewFolder();
            globalVariables.GstDataPath = data;
            // The merged database goes under LAB\Merging and the record of the merge under
            // LAB\AppData, so both folders are made first.
            Directory.CreateDirectory(Path.Combine(data, "LAB", "Merging"));
            Directory.CreateDirectory(Path.Combine(data, "LAB", "AppData"));
            string a = SampleDir(3), b = Sample.NewFolder();
            // In B colorant 1 is YEL (A's colorant 2) and 2 is new; can 1 is 5L (A's can 2) and 2 is new.
            DbStructure sb = Sample.Create(b, 3);
            sb.components[0].code = "YEL"; sb.components[1].code = "BLU";
            sb.cans[0].code = "5L"; sb.cans[1].code = "10L";
            sb.saveAll();

            // A and B become systems SysA and SysB in a new merge named "Mix", written as version
            // 1.0.0.
            DbStructure m = Merge(new List<string> { a, b }, "Mix", false);
            Assert.Equal(Path.Combine(data, "LAB", "Merging", "Mix 1.0.0"), m.path.Replace('\\', '/'));
            DbStructure r = Sample.Load(m.path);
            // The merge adds one level: nSF grows from 3 to 4, sf1 and sf2 are named Systems and
            // Brand, and isMerge is set.
            Assert.Equal(new object[] { 4, "Systems", "Brand", true }, new object[] { r.config.nSF, r.config.sf1, r.config.sf2, r.config.isMerge });
            // Colorants and cans that share a code keep one entry, with B's new codes appended.
            // The bases are all kept, four in all.
            Assert.Equal("RED YEL BLU", string.Join(" ", r.components.Cast<Component>().Select(c => c.code)));
            Assert.Equal("1L 5L 10L", string.Join(" ", r.cans.Cast<Can>().Select(c => c.code)));
            Assert.Equal(4, r.bases.Count);
            foreach (int sys in new[] { 0, 1 })
            {
                IntermediateLevel system = (IntermediateLevel)r.firstLevels[sys];
                Assert.Equal(sys == 0 ? "SysA" : "SysB", system.code);
                IntermediateLevel first = (IntermediateLevel)system.nextLevels[0];
                LastLevel last = (LastLevel)first.nextLevels[first.nextLevels.search("L")];
                Assert.Equal(sys == 0 ? "5L" : "10L", r.cans.ItemFromID(first.cansAss[0].canID).code);
                Assert.Equal(sys == 0 ? "1L" : "5L", r.cans.ItemFromID(last.cansAss[0].canID).code);
                // The sf1 of each base is the system's position plus one, so it shows which source
                // the base came from.
                Assert.Equal(sys + 1, r.bases.ItemFromID(last.cansAss[0].baseID).sf1);
                foreach (Formula f in last.formulas)
                {
                    string[] parts = f.formula.Split(';');
                    // The formula string alternates colorant ID and amount. "1;10.5;2;3;" splits
                    // into five parts, with colorant IDs at 0 and 2, while "2;7;" gives three
                    // parts and one colorant.
                    string named = r.components.ItemFromID(long.Parse(parts[0])).code + (parts.Length > 3 ? "," + r.components.ItemFromID(long.Parse(parts[2])).code : "");
                    string expected = f.key1 == "K1" ? (sys == 0 ? "RED,YEL" : "YEL,BLU") : (sys == 0 ? "YEL" : "BLU");
                    Assert.Equal(expected, named);
                    Assert.Equal(sys == 0 ? "1L" : "5L", r.cans.ItemFromID(f.canId).code);
                    Assert.Equal(sys + 1, r.bases.ItemFromID(f.baseId).sf1);
                }
            }
            AMS.Profile.Xml xml = new AMS.Profile.Xml(Path.Combine(data, "LAB", "AppData", "MergingDatabases.xml"));
            // The XML has one section per merge name, holding the source count and each source's
            // path and system name, numbered from 1.
            Assert.Equal(new[] { "Mix 1.0.0" }, xml.GetSectionNames());
            Assert.Equal(new[] { "Mix 1.0.0", "2", b, "SysB" }, new[] { "Merging Name", "CountDB", "System Path2", "System Name2" }.Select(e => (string)xml.GetValue("Mix 1.0.0", e)));

            // A refresh of "Mix 1.0.0" gives revision 1.1.
            m = Merge(new List<string> { a, b }, "Mix 1.0.0", true);
            Assert.Equal(1, Sample.Load(m.path).config.updateVersion);
            // The refresh writes a new folder and a new XML section under the raised version.
            Assert.True(Directory.Exists(Path.Combine(data, "LAB", "Merging", "Mix 1.1.0")));
            Assert.Equal("Mix 1.1.0", (string)xml.GetValue("Mix 1.1.0", "Merging Name"));
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void AdvancedSearchHasARowPerKeyAndPerFormula(int nSF)
        {
            string root = Sample.NewFolder();
            // The database sits in DATA\Test. The systems folder and the TMP\Sys1\"Test 7.0.0"
            // folder are laid out before the call.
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

            // In the AdvSearch.mdb it writes to the TMP folder, table AdvSearch holds one row per
            // distinct key: K1 appears once though two formulas carry it. Table ID1 holds one row
            // per formula.
            Utilities.CreaAdvSearchDB();
            DataAccess db = new DataAccess();
            db.setDbPath(Path.Combine(tmp, "AdvSearch.mdb"));
            DataTable keys = db.restituisciTabella("SELECT * FROM AdvSearch ORDER BY ID");
            Assert.Equal(new[] { "1 K1 K1 name", "2 K2 K2 name" }, keys.Rows.Cast<DataRow>().Select(x => x[0] + " " + x[1] + " " + x[2]));
            DataTable rows = db.restituisciTabella("SELECT ID, SF1, SF2, SF3, FSel FROM ID1 ORDER BY FSel");
            // Unused SF columns come back empty, so with fewer levels the joined row has extra
            // spaces. FSel ends with the formula's own ID, for example 5 for the K1 copy in E.
            string[] expected = nSF == 2
                ? new[] { "1 Last level   1;1", "2 Last level   1;2", "1 Empty level   2;5" }
                : nSF == 3
                ? new[] { "1 Level A1 Last level  1;1;1", "2 Level A1 Last level  1;1;2", "1 Level A1 Empty level  1;2;5" }
                : new[] { "1 Level A1 Level A2 Last level 1;1;1;1", "2 Level A1 Level A2 Last level 1;1;1;2", "1 Level A1 Level A2 Empty level 1;1;2;5" };
            Assert.Equal(expected, rows.Rows.Cast<DataRow>().Select(x => x[0] + " " + x[1] + " " + x[2] + " " + x[3] + " " + x[4]));
        }

        [Fact]
        public void EmptyLastLevelsAreLeftOut()
        {
            string dir = SampleDir(3), dest = Sample.NewFolder();
            // The copy written to dest keeps only L, because E holds no formulas.
            Utilities.DeleteEmptyLastLevels(Sample.Load(dir), dest);
            IntermediateLevel a = (IntermediateLevel)Sample.Load(dest).firstLevels[0];
            Assert.Equal("L", a.nextLevels.Cast<AbstractLevel>().Single().code);
            Assert.Equal(2, ((LastLevel)a.nextLevels[0]).formulas.Count);

            // In memory: E goes, and so does an intermediate left without children.
            DbStructure s = Sample.Load(SampleDir(4));
            IntermediateLevel b = new IntermediateLevel(2, "B1", "Level B1");
            b.nextLevels.Add(new LastLevel(3, "E2", "Empty too"));
            s.firstLevels.Add(b);
            // In memory, E goes from A1's branch. E2 goes from B1, which is then childless and
            // goes too, and the call returns true.
            Assert.True(Utilities.DeleteEmptyLevels(s.firstLevels));
            Assert.Equal("A1", s.firstLevels.Cast<AbstractLevel>().Single().code);
            Assert.Single(Sample.Last(s).parent);
        }
    }
}
