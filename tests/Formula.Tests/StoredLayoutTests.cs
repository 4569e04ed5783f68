/*
 * Checks how loading treats NULL columns and tables stored in older, narrower layouts. AddRow and
 * Execute change the Access files behind a sample structure directly through DataAccess, not
 * through the record classes. Each test then reloads the structure with Sample.Load and compares
 * what the records hold. Sample.Create runs first, so that Main.mdb and the formulas database of
 * level L exist.
 */
using System;
using System.Data;
using Formula;
using Xunit;

namespace Formula.Tests
{
    /// <summary>
    /// The rules loading rests on: NULL columns read as the record's defaults, and tables written
    /// by older versions, with fewer columns, are brought up to the current layout.
    /// </summary>
    public class StoredLayoutTests
    {
        /// <summary>Adds a row through the library's own table editing; unset columns stay NULL.</summary>
        static void AddRow(string database, string table, params object[] namesAndValues)
        {
            DataAccess data = new DataAccess();
            data.setDbPath(database);
            // The table is loaded under its own name so that riferimentoTabella can return it;
            // salvaDati then writes the added row back.
            data.caricaTabella("SELECT * FROM " + table, table);
            DataTable rows = data.riferimentoTabella(table);
            DataRow row = rows.NewRow();
            // Boolean columns are set to false first, since Access Yes/No columns do not take
            // NULL.
            foreach (DataColumn column in rows.Columns)
                if (column.DataType == typeof(bool))
                    row[column] = false;
            // The remaining arguments come in pairs: an even index holds a column name, the
            // following odd index its value.
            for (int i = 0; i < namesAndValues.Length; i += 2)
                row[(string)namesAndValues[i]] = namesAndValues[i + 1];
            rows.Rows.Add(row);
            data.salvaDati();
        }

        static void Execute(string database, string sql)
        {
            DataAccess data = new DataAccess();
            data.setDbPath(database);
            data.eseguiNonQuery(sql);
        }

        [Fact]
        public void NullColumnsReadAsDefaults()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            AddRow(dir + "\\Main.mdb", "Bases", "ID", 3, "Code", "BN", "Description", "No values");
            AddRow(dir + "\\Main.mdb", "Components", "ID", 3, "Code", "CN", "Description", "No values");
            // The formula row goes into L's own database, found through formulas.path of a freshly
            // loaded structure.
            AddRow(Sample.Last(Sample.Load(dir)).formulas.path, "Formulas", "ID", 9, "Key1", "KN", "Formula", "1;1;");

            DbStructure s = Sample.Load(dir);
            Base b = s.bases.ItemFromID(3);
            // Defaults expected for a base whose SW, Color, FillPerc and Price are NULL: specific
            // gravity 1, fill percentage 100 and price 0.
            Assert.Equal(new object[] { 1f, 16777215L, 100f, 0f }, new object[] { b.sw, b.color, b.fillPerc, b.price });
            Component c = s.components.ItemFromID(3);
            Assert.Equal(new object[] { 1f, 16777215L }, new object[] { c.sw, c.color });
            int position;
            Formula f = Sample.Last(s).formulas.ItemFromID(9, out position);
            // A formula's colour defaults to -1, unlike a base's or component's, and its can ID
            // defaults to 0.
            Assert.Equal(new object[] { 1f, -1L, 0L, "" }, new object[] { f.sw, f.color, f.canId, f.note1 });
        }

        [Fact]
        public void OldTablesGainTheirMissingColumns()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            string main = dir + "\\Main.mdb";
            string formulas = Sample.Last(Sample.Load(dir)).formulas.path;
            // SF without BarCode, Cans_Ass without BarCode and Unit_ID (the oldest layout).
            Execute(main, "DROP TABLE SF");
            // Eleven columns with no BarCode; loading must add it, as the later check of SF's
            // columns shows.
            Execute(main, "CREATE TABLE SF (ID int, Code text(50), Description text(50), Ext_Code text(50), Path text(50), Note1 text(50), Note2 text(50), Note3 text(50), Reserved1 text(50), Reserved2 text(50), Flags int)");
            AddRow(main, "SF", "ID", 1, "Code", "A1", "Description", "Level A1", "Path", "SF1");
            Execute(formulas, "DROP TABLE Cans_Ass");
            // Fourteen columns, with neither Unit_ID nor BarCode.
            Execute(formulas, "CREATE TABLE Cans_Ass (Can_ID int, Base_ID int, Cost single, Cost_byWeight bit, Price single, Price_byWeight bit, BF_Quantity single, BF_byWeight bit, BF_All bit, FP_Quantity single, FP_byWeight bit, FP_All bit, Users int, Flags int)");
            AddRow(formulas, "Cans_Ass", "Can_ID", 2, "Base_ID", 1, "Price", 7.5, "BF_Quantity", 500, "Flags", 4);

            DbStructure s = Sample.Load(dir);
            Assert.Equal("Level A1", s.firstLevels[0].description);
            CansAss ca = Sample.Last(s).cansAss[0];
            // The BarCode missing from the old table reads as an empty string.
            Assert.Equal(new object[] { 2L, 7.5f, 500f, 4L, "" }, new object[] { ca.canID, ca.price, ca.bfQuantity, ca.flags, ca.barcode });
            Assert.Contains("BarCode", Utilities.RestituisciNomiColonneAccess(main, "SF"));
            // After loading, the table has all 16 columns: the 14 created here plus Unit_ID and
            // BarCode.
            Assert.Equal(16, Utilities.RestituisciNomiColonneAccess(formulas, "Cans_Ass").Count);

            // The 15-column layout (no BarCode) gains its column when first read.
            Execute(formulas, "DROP TABLE Cans_Ass");
            // Fifteen columns including Unit_ID; only BarCode is missing.
            Execute(formulas, "CREATE TABLE Cans_Ass (Can_ID int, Base_ID int, Cost single, Cost_byWeight bit, Price single, Price_byWeight bit, Unit_ID int, BF_Quantity single, BF_byWeight bit, BF_All bit, FP_Quantity single, FP_byWeight bit, FP_All bit, Users int, Flags int)");
            AddRow(formulas, "Cans_Ass", "Can_ID", 1, "Base_ID", 2, "Unit_ID", 3);
            // Reloading just the can associations is enough to upgrade the table, without loading
            // the whole structure again.
            Sample.Last(s).cansAss.loadCansAss();
            Assert.Equal(3L, Sample.Last(s).cansAss[0].unitId);
            Assert.Equal(16, Utilities.RestituisciNomiColonneAccess(formulas, "Cans_Ass").Count);
        }

        /// <summary>
        /// Every base made here has ID 1 and SF1 and SF2 of 1, so two of them differ only in SF3
        /// and SF4; the code is B followed by sf3.
        /// </summary>
        static Base AddBase(DbStructure s, long sf3, long sf4)
        {
            Base b = (Base)s.bases.AddNew();
            b.ID = 1;
            b.code = "B" + sf3;
            b.sf1 = 1;
            b.sf2 = 1;
            b.sf3 = sf3;
            b.sf4 = sf4;
            return b;
        }

        /// <summary>The newer Bases layout has SF4 after SF3; bases sharing an ID differ by SF1 to SF3.</summary>
        [Fact]
        public void BasesKeepSF4AndAreDeletedByAllTheirLevels()
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, 3);
            string main = dir + "\\Main.mdb";
            Execute(main, "DROP TABLE Bases");
            // Recreated with SF4 after SF3, and with bit columns NOT NULL DEFAULT 0.
            Execute(main, "CREATE TABLE Bases (ID int, Code text, Description text, Ext_Code text, SW double, Color int, Cost double, Cost_byWeight bit NOT NULL DEFAULT 0, Price double, Price_byWeight bit NOT NULL DEFAULT 0, FillPerc double, Unit_ID int, Kind int, Note1 text, Note2 text, Note3 text, SF1 int, SF2 int, SF3 int, SF4 int, Users int, Flags int, BarCode text, Formula text, Formula_byWeight bit NOT NULL DEFAULT 0)");
            DbStructure s = Sample.Load(dir);
            AddBase(s, 0, 3);
            AddBase(s, 2, 0);
            s.bases.saveAll();

            s = Sample.Load(dir);
            // SF4 of 3 survives a save and a reload.
            Assert.Equal(3, s.bases.ItemFromCode("B0").sf4);
            s.bases.ItemFromCode("B0").sf4 = 4;
            s.bases.saveAll();
            s = Sample.Load(dir);
            // No saveAll follows, yet the reload below finds B2 gone, so RemoveAt writes the
            // removal to the database at once.
            s.bases.RemoveAt(s.bases.search("B2"));

            s = Sample.Load(dir);
            Assert.Single(s.bases);
            // The one base left is B0, with its updated SF4.
            Assert.Equal(4, s.bases[0].sf4);
        }
    }
}
