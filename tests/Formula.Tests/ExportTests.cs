/*
 * Checks that a loaded sample structure exports to a copy of the standard workbook template, and
 * that the units file supplies the formula and base units. ShippedUnits clears both unit globals
 * and points globalVariables.GsystemPath at a fresh System folder whose sibling AppData holds a
 * copy of the shipped Units.xml. Prepare builds and loads a sample structure, turns the export on
 * and copies the template. The export tests call Prepare, then ShippedUnits, then ImpostaPrimaUnit
 * for "formula" and "base", because the export reads those globals. Sheet and Setting read the
 * written workbook back with a query per sheet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Formula;
using Xunit;

namespace Formula.Tests
{
    /// <summary>
    /// Export to the standard workbook and units.
    /// </summary>
    public class ExportTests
    {
        /// <summary>
        /// Folder the test assembly runs from; the shipped AppData\Units.xml and
        /// Base\StandardHERO.xls are copied from below it.
        /// </summary>
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// A system folder whose parent holds AppData\Units.xml, copied from the shipped one, and
        /// no units set yet; returns the copy's path.
        /// </summary>
        static string ShippedUnits()
        {
            // Cleared first because the unit globals are static and would carry over from an
            // earlier test; ShippedUnitIsTheFormulaAndTheBaseUnit needs the base unit still null
            // after only the formula unit is set.
            globalVariables.GUnitOfFormula = null;
            globalVariables.GUnitOfBase = null;
            string root = Sample.NewFolder();
            Directory.CreateDirectory(Path.Combine(root, "System"));
            Directory.CreateDirectory(Path.Combine(root, "AppData"));
            string units = Path.Combine(root, "AppData", "Units.xml");
            // root is a new random folder, so this copy without overwrite never finds its target
            // already there.
            File.Copy(Path.Combine(Bin, "AppData", "Units.xml"), units);
            globalVariables.GsystemPath = Path.Combine(root, "System");
            return units;
        }

        static DataTable Sheet(string xls, string sheet)
        {
            DataAccess da = new DataAccess();
            da.setXLSPath(xls);
            // A worksheet is addressed as [name$] in the query, the form the Excel data provider
            // uses for sheets.
            return da.restituisciTabella("SELECT * FROM [" + sheet + "$]");
        }

        /// <summary>
        /// Returns the cell at the 0-based column of the first Settings row whose first cell equals
        /// name, or null if no row matches; for example, Setting(xls, "Formula", 14) reads the
        /// fifteenth cell of the Formula row.
        /// </summary>
        static string Setting(string xls, string name, int column)
        {
            foreach (DataRow row in Sheet(xls, "Settings").Rows)
                if (row[0].ToString() == name)
                    return row[column].ToString();
            return null;
        }

        /// <summary>
        /// A structure of nSF levels built by Sample, loaded, made the selected one with the
        /// export on, and a copy of the shipped workbook template.
        /// </summary>
        static DbStructure Prepare(int nSF, out string xls)
        {
            string dir = Sample.NewFolder();
            Sample.Create(dir, nSF);
            DbStructure s = Sample.Load(dir);
            // The Write* methods write nothing while this is false, as the export-off test shows.
            s.eseguiWriteExcel = true;
            // The workbook goes to a folder of its own, so each call gets an untouched template
            // copy.
            xls = Path.Combine(Sample.NewFolder(), "Export.xls");
            File.Copy(Path.Combine(Bin, "Base", "StandardHERO.xls"), xls);
            return s;
        }

        [Fact]
        public void ShippedUnitIsTheFormulaAndTheBaseUnit()
        {
            ShippedUnits();
            Utilities.ImpostaPrimaUnit("formula");
            Assert.Equal("ml", globalVariables.GUnitOfFormula.Code);
            Assert.Equal("ml", globalVariables.GUnitOfFormula.EntireSymbol);
            Assert.Equal(1.0, globalVariables.GUnitOfFormula.Factor);
            Assert.Null(globalVariables.GUnitOfBase);
            Utilities.ImpostaPrimaUnit("base");
            Assert.Equal("ml", globalVariables.GUnitOfBase.Code);
        }

        [Fact]
        public void RemovingAUnitRenumbersTheRestAndTheNextBecomesFirst()
        {
            string units = ShippedUnits();
            AMS.Profile.Xml profile = new AMS.Profile.Xml(units);
            // Name/value pairs for section Unit2, written two at a time by the loop; ID 2 places
            // it after the shipped unit, and the Factor written as 0,5 is expected back as 0.5.
            string[] entries = { "Code", "g", "Description", "Grams", "UnitShowType", "1", "Factor", "0,5",
                                 "FirstFraction", "2", "NumberFractions", "2", "EntireSymbol", "g", "MinDigitsShown", "0",
                                 "MaxDigitsShown", "2", "ByWeight", "True", "viewZero", "True", "ID", "2" };
            for (int i = 0; i < entries.Length; i += 2)
                profile.SetValue("Unit2", entries[i], entries[i + 1]);

            // Removing ml leaves Unit2 as the only section and renumbers its ID from 2 to 1, so it
            // becomes the first unit that ImpostaPrimaUnit picks.
            Utilities.rimuoviFormula("ml");

            Assert.Equal(new[] { "Unit2" }, profile.GetSectionNames());
            Assert.Equal("1", profile.GetValue("Unit2", "ID"));
            Utilities.ImpostaPrimaUnit("formula");
            Assert.Equal(1L, globalVariables.GUnitOfFormula.ID);
            Assert.Equal("g", globalVariables.GUnitOfFormula.Code);
            Assert.Equal(0.5, globalVariables.GUnitOfFormula.Factor);
            Assert.True(globalVariables.GUnitOfFormula.ByWeight);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void ExportWritesSettingsListsAndFormulas(int nSF)
        {
            string xls;
            DbStructure s = Prepare(nSF, out xls);
            // Runs after Prepare, so the units set next are the ones the export reads.
            ShippedUnits();
            Utilities.ImpostaPrimaUnit("formula");
            Utilities.ImpostaPrimaUnit("base");
            Assert.NotNull(globalVariables.GUnitOfBase);   // else the export stops at a "Settings Error" MessageBox
            int events = 0;
            // Expected count is one event per first level plus one per formula: with nSF 2 the
            // first levels are L and E, giving 2 + 2 = 4; with nSF 3 the only first level is A1,
            // giving 1 + 2 = 3.
            s.WriteExcel += (sender, e) => events++;

            // An empty string is the success result of the whole export.
            Assert.Equal("", s.ExportOnStandardHERO(xls));

            // Column 1 holds the value beside each setting name; Level Structure equals nSF, not
            // the number of levels Sample builds.
            Assert.Equal(nSF.ToString(), Setting(xls, "Level Structure", 1));
            Assert.Equal("Brand", Setting(xls, "Level1 Name", 1));
            Assert.Equal("Line", Setting(xls, "Level3 Name", 1));
            Assert.Equal("Card", Setting(xls, "Key3 Name", 1));
            Assert.Equal("1", Setting(xls, "Formula", 1));
            Assert.Equal("1", Setting(xls, "Formula", 3));
            Assert.Equal("0", Setting(xls, "Formula", 14));
            Assert.Equal("1", Setting(xls, "Base Quantity Conversion Factor", 1));
            Assert.Equal("10", Setting(xls, "Maximum number of colorants", 1));

            DataTable colorants = Sheet(xls, "Colorants");
            // RED was added with colour 0x0000FF and is written as R 255, G 0, B 0, so the low
            // byte reads as red; YEL has colour -1 and its R cell stays empty.
            Assert.Equal(new object[] { "RED", "Oxide red", "1.5", "255", "0", "0" }, colorants.Rows[0].ItemArray);
            Assert.Equal(DBNull.Value, colorants.Rows[1]["R"]);
            Assert.Equal(2, Sheet(xls, "Bases").Rows.Count);
            DataTable cans = Sheet(xls, "Cans");
            Assert.Equal("5000", cans.Rows[1]["Capacity ml"]);

            List<string> header = Utilities.RestituisciNomiColonne(xls, "Formulas");
            DataTable formulas = Sheet(xls, "Formulas");
            Assert.Equal(2, formulas.Rows.Count);
            DataRow k1 = formulas.Rows[0];
            // K1's first three header columns hold its path of intermediate levels down to L,
            // padded with empty strings; empty cells read as DBNull, hence the as string ?? ""
            // comparison.
            string[] levels = { "L", "", "" };
            if (nSF == 3) levels = new[] { "A1", "L", "" };
            if (nSF == 4) levels = new[] { "A1", "A2", "L" };
            for (int i = 0; i < 3; i++)
                Assert.Equal(levels[i], k1[header[i]] as string ?? "");
            // K1's formula 1;10.5;2;3; is read as component/amount pairs: component 1 (RED) with
            // 10.5 and component 2 (YEL) with 3; base 1 is BW, and its base quantity of 900
            // appears as 0.9 LT.
            Assert.Equal(new object[] { "K1", "K1 name", "BW", "0.9 LT", "RED", "YEL", "10.5", "3" },
                new[] { k1["Key1"], k1["Key2"], k1["Base"], k1["Base_Qty"], k1["Col1"], k1["Col2"], k1["Qty1"], k1["Qty2"] });
            Assert.Equal("note of K1", k1["Note1"]);
            Assert.Equal(DBNull.Value, k1["R"]);   // the licence stand-in keeps formula colours at -1
            // K2's formula 2;7; gives 7 as its first quantity.
            Assert.Equal("7", formulas.Rows[1]["Qty1"]);
            Assert.Equal(s.firstLevels.Count + 2, events);   // one per first level, one per formula
        }

        [Fact]
        public void AFormulaThatCannotBeWrittenFailsTheExport()
        {
            string xls;
            DbStructure s = Prepare(3, out xls);
            ShippedUnits();
            Utilities.ImpostaPrimaUnit("formula");
            Utilities.ImpostaPrimaUnit("base");
            LastLevel last = Sample.Last(s);
            // A quantity that is no number, or more colorants than the workbook has columns for.
            foreach (string formula in new[] { "1;x;", string.Concat(Enumerable.Repeat("2;1;", 13)) })
            {
                // Thirteen repeats of 2;1; make thirteen component/amount pairs, and the formula
                // is saved before each write is tried.
                last.formulas[0].formula = formula;
                last.formulas.saveAll();
                Assert.False(s.WriteFormulasOnStandardHERO(xls));
            }
        }

        // ExportOnStandardHERO reports "Settings Error" in a MessageBox, which would block here: the
        // off path is followed through the Write* methods' return values.
        [Fact]
        public void ExportOffWritesNothingAndAWriteExcelHandlerStopsTheFormulas()
        {
            string xls;
            DbStructure s = Prepare(2, out xls);
            ShippedUnits();
            Utilities.ImpostaPrimaUnit("formula");
            Utilities.ImpostaPrimaUnit("base");
            // With the export off, both writers return false and the template's Level Structure
            // cell and Colorants sheet stay empty.
            s.eseguiWriteExcel = false;
            Assert.False(s.WriteSettingsOnStandardHERO(xls));
            Assert.False(s.WriteComponentOnStandardHERO(xls));
            Assert.Equal("", Setting(xls, "Level Structure", 1));
            Assert.Equal(0, Sheet(xls, "Colorants").Rows.Count);

            s.eseguiWriteExcel = true;
            int events = 0;
            // The handler turns the export off on the first event, so the formula write still
            // returns true, having raised one event and written no formula rows.
            s.WriteExcel += (sender, e) => { events++; s.eseguiWriteExcel = false; };
            Assert.True(s.WriteFormulasOnStandardHERO(xls));
            Assert.Equal(1, events);
            Assert.Equal(0, Sheet(xls, "Formulas").Rows.Count);
        }
    }
}
