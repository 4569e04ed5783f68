using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Formula;
using Xunit;

namespace Formula.Tests
{
    public class LabExportTests
    {
        /// <summary>
        /// A data path whose LAB\Systems holds the given "system\database" folders.
        /// </summary>
        static void Lab(params string[] databases)
        {
            globalVariables.GstDataPath = Sample.NewFolder();
            foreach (string db in databases)
                Directory.CreateDirectory(globalVariables.GstDataPath + "\\LAB\\Systems\\" + db);
        }

        /// <summary>
        /// Runs an export and returns the databases that Tmp.iss installs (its DestDirs below
        /// {app}, sorted), each matched with its component and source folder. The code reads its
        /// template at Application.StartupPath, which under the test host is the host's folder, not
        /// this assembly's: the shipped template is put there for the run. The export stops after
        /// Tmp.iss, at the Windows-only GetShortPathName / ISCC.exe step. A message box would
        /// block, so the export runs on its own thread.
        /// </summary>
        static List<string> Export(ThreadStart export)
        {
            string inno = Path.Combine(Application.StartupPath, "INNO");
            bool made = !Directory.Exists(inno);
            Directory.CreateDirectory(inno);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "INNO", "UpdateData_Lab.iss"), Path.Combine(inno, "UpdateData_Lab.iss"), true);
            Exception error = null;
            try
            {
                Thread t = new Thread(() => { try { export(); } catch (Exception e) { error = e; } });
                t.IsBackground = true;
                t.Start();
                Assert.True(t.Join(30000), "the export is waiting in a message box");
            }
            finally
            {
                if (made)
                    Directory.Delete(inno, true);
            }
            Assert.NotNull(error);
            Assert.Contains("GetShortPath", error.StackTrace);

            string[] lines = File.ReadAllLines(globalVariables.GstDataPath + "\\LAB\\INNO\\Tmp.iss");
            Assert.Contains("AppName=Nuovo", lines);
            Assert.Contains("OutputBaseFilename=NuovoDB", lines);
            List<string> entries = new List<string>();
            string[] sources = lines.Where(l => l.StartsWith("Source:")).ToArray();
            for (int i = 0; i < sources.Length; i++)
            {
                // Source: "<data path>\LAB\Systems\<system>\<database>\*"; DestDir: "{app}\LAB\..."; Components: db<i>
                string[] parts = sources[i].Split('"');
                string name = lines.Single(l => l.StartsWith("Name: \"db" + (i + 1) + "\"")).Split('"')[3];
                Assert.Equal(globalVariables.GstDataPath + parts[3].Substring(5) + "\\*", parts[1]);
                Assert.EndsWith("\\" + name, parts[3]);
                Assert.StartsWith("; Components: db" + (i + 1) + ";", parts[4]);
                entries.Add(parts[3].Substring(6));
            }
            entries.Sort();
            return entries;
        }

        [Fact]
        public void ExportAllWritesOneEntryPerDatabase()
        {
            Lab("SysA\\DB 1.0.0", "SysA\\DB 1.0.1", "SysB\\X 2.0.0");
            Assert.Equal(new List<string> { "LAB\\Systems\\SysA\\DB 1.0.0", "LAB\\Systems\\SysA\\DB 1.0.1", "LAB\\Systems\\SysB\\X 2.0.0" },
                Export(() => Utilities.ExportAll("out", "Pack")));
        }

        [Fact]
        public void SystemsAreChosenByNameOrUpToANumberOfDatabasesEach()
        {
            Lab("SysA\\DB 1.0.0", "SysA\\DB 1.0.1", "SysB\\X 2.0.0", "SysB\\X 2.0.1", "SysC\\Z 3.0.0", "SysC\\Z 3.0.1", "SysC\\Z 3.0.2", "SysC\\Z 3.0.3");
            Assert.Equal(new List<string> { "LAB\\Systems\\SysB\\X 2.0.0", "LAB\\Systems\\SysB\\X 2.0.1" },
                Export(() => Utilities.ExportFromListSystems(new List<string> { "SysB" }, "out", "Pack")));
            // Up to three databases of each system; within a system all have the same version
            // number here, so which three of SysC's four is left open.
            List<string> chosen = Export(() => Utilities.systemWithVersion(3, "out", "Pack"));
            Assert.Equal(new[] { 2, 2, 3 }, new[] { "SysA", "SysB", "SysC" }.Select(n => chosen.Count(e => e.StartsWith("LAB\\Systems\\" + n + "\\"))));
            // The newest databases are taken by version, however the folders come listed.
            Lab("SysA\\Alpha 1.0.0", "SysA\\Alpha 1.0.1", "SysA\\Alpha 2.1.0");
            Assert.Equal(new List<string> { "LAB\\Systems\\SysA\\Alpha 2.1.0" }, Export(() => Utilities.systemWithVersion(2, "out", "Pack")));
        }

        [Fact]
        public void TableAndColumnNamesOfAWorkbookAndADatabase()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            string xls = dir + "\\Book.xls";
            File.Copy(globalVariables._baseDirectory + "\\StandardHERO.xls", xls);
            File.Copy(xls, dir + "\\Book.xlsx");
            Assert.Contains("Cans$", Utilities.RestituisciNomiTabelle(xls));
            List<string> cans = new List<string> { "Code", "Description", "Capacity ml" };
            Assert.Equal(cans, Utilities.RestituisciNomiColonne(xls, "Cans"));
            Assert.Equal(cans, Utilities.RestituisciNomiColonneXLSX(dir + "\\Book.xlsx", "Cans$"));
            Assert.Contains("Cans", Utilities.RestituisciNomiTabelleAccess(dir + "\\Main.mdb"));
            Assert.Equal(new[] { "ID", "Code", "Description" }, Utilities.RestituisciNomiColonneAccess(dir + "\\Main.mdb", "Cans").Take(3));
        }

        [Fact]
        public void FoldersFilesCopiesAndLookups()
        {
            string dir = Sample.NewFolder();
            DbStructure s = Sample.Create(dir, 3);
            string all = Sample.NewFolder() + "\\All", top = Sample.NewFolder() + "\\Top";
            Utilities.copyDirectory(dir, all, true);
            Utilities.copyDirectory(dir, top, false);
            Assert.Equal(new[] { "SF1" }, Utilities.RestituisciMergingDB(all));
            Assert.Equal(new[] { "Key.mdb" }, Utilities.RestituisciFileName(all + "\\SF1"));
            Assert.Equal(new[] { "SF1", "SF2" }, Utilities.RestituisciMergingDB(all + "\\SF1").OrderBy(n => n));
            Assert.Equal(new[] { "Main.mdb" }, Utilities.RestituisciFileName(top));
            Assert.Empty(Utilities.RestituisciMergingDB(top));
            Assert.Empty(Utilities.RestituisciMergingDB(dir + "\\none"));

            Assert.True(Utilities.searchInAll(new List<DbStructure> { s }, "YEL"));
            Assert.False(Utilities.searchInAll(new List<DbStructure> { s }, "BLU"));
            List<RefreshID> pairs = new List<RefreshID> { new RefreshID { OldID = 5, NewID = 50 }, new RefreshID { OldID = 5, NewID = 60 } };
            Assert.Equal(50, Utilities.GetNewIDFromOld(pairs, 5));
            Assert.Equal(0, Utilities.GetNewIDFromOld(pairs, 6));
            // The icon shipped beside the assembly, as a program passes its own folder.
            Assert.Equal(new Size(16, 16), Utilities.setIcon(AppDomain.CurrentDomain.BaseDirectory).Size);
        }
    }
}
