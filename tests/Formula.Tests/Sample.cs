using System;
using System.IO;
using Formula;
using Xunit;

// The library keeps its state in static fields (globalVariables), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Formula.Tests
{
    /// <summary>
    /// Builds structures on disk through the library, as a calling program does.
    /// </summary>
    internal static class Sample
    {
        static Sample()
        {
            globalVariables._baseDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Base");
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "formula-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A structure of nSF - 1 levels (nSF 2, 3 or 4): at each depth an intermediate level A
        /// (ID 1) holds the next depth, and the last depth has the last level L (ID 1) and an
        /// empty last level E (ID 2). Two bases, two colorants, two cans, one can association
        /// per level and two formulas in L.
        /// </summary>
        public static DbStructure Create(string dir, int nSF)
        {
            DbStructure s = new DbStructure(dir);
            globalVariables.GselectedDbStructure = s;
            Config c = s.config;
            c.ID = 7; c.code = "TST"; c.description = "Test"; c.nSF = nSF; c.nKeys = 3;
            c.sf1 = "Brand"; c.sf2 = "Product"; c.sf3 = "Line"; c.sf4 = "";
            c.key1 = "Code"; c.key2 = "Name"; c.key3 = "Card";

            AddBase(s, "BW", "White base", 1.25f);
            AddBase(s, "BD", "Deep base", 1.1f);
            AddComponent(s, "RED", "Oxide red", 1.5f, 0x0000FF);
            AddComponent(s, "YEL", "Yellow", 2f, -1);
            AddCan(s, "1L", "One litre", 1000);
            AddCan(s, "5L", "Five litres", 5000);

            LevelsCollection levels = s.firstLevels;
            for (int depth = 1; depth < nSF - 1; depth++)
            {
                IntermediateLevel a = new IntermediateLevel(1, "A" + depth, "Level A" + depth);
                a.note1 = "note " + depth;
                levels.Add(a);
                a.cansAss.Add(new CansAss(2, 2, 3f, false, 4.5f, false, 0, 0f, false, false, 0f, false, false, 0, 1));
                levels = a.nextLevels;
            }
            LastLevel last = new LastLevel(1, "L", "Last level", "EXT", "n1", "n2", "n3", 0, "");
            levels.Add(last);
            levels.Add(new LastLevel(2, "E", "Empty level"));
            last.cansAss.Add(new CansAss(1, 1, 2f, false, 9.5f, false, 0, 900f, false, true, 0f, false, false, 0, 3));
            last.formulas.Add(NewFormula(1, "K1", 1, 900, "1;10.5;2;3;"));
            last.formulas.Add(NewFormula(2, "K2", 2, 800, "2;7;"));
            s.saveAll();
            return s;
        }

        public static Formula NewFormula(long id, string key1, long baseId, double baseQuantity, string formula)
        {
            Formula f = new Formula();
            f.ID = id;
            f.key1 = key1;
            f.key2 = key1 + " name";
            f.baseId = baseId;
            f.baseQuantity = baseQuantity;
            f.formula = formula;
            f.canId = 1;
            f.color = 0x102030;
            f.note1 = "note of " + key1;
            return f;
        }

        static void AddBase(DbStructure s, string code, string description, float sw)
        {
            Base b = (Base)s.bases.AddNew();
            b.code = code;
            b.description = description;
            b.sw = sw;
        }

        static void AddComponent(DbStructure s, string code, string description, float sw, long color)
        {
            Component c = (Component)s.components.AddNew();
            c.code = code;
            c.description = description;
            c.sw = sw;
            c.color = color;
        }

        static void AddCan(DbStructure s, string code, string description, float capacity)
        {
            Can c = (Can)s.cans.AddNew();
            c.code = code;
            c.description = description;
            c.capacity = capacity;
        }

        /// <summary>
        /// The structure at dir, loaded as the program loads it.
        /// </summary>
        public static DbStructure Load(string dir)
        {
            DbStructure s = new DbStructure(dir);
            globalVariables.GselectedDbStructure = s;
            s.loadAll();
            return s;
        }

        /// <summary>
        /// The last level L of a structure built by Create.
        /// </summary>
        public static LastLevel Last(DbStructure s)
        {
            LevelsCollection levels = s.firstLevels;
            while (levels[0] is IntermediateLevel)
                levels = ((IntermediateLevel)levels[0]).nextLevels;
            return (LastLevel)levels[levels.search("L")];
        }
    }
}
