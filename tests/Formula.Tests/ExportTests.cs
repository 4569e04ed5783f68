using System;
using System.IO;
using Formula;
using Xunit;

namespace Formula.Tests
{
    /// <summary>
    /// J10 export to the standard workbook and J11 units.
    /// </summary>
    public class ExportTests
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// A system folder whose parent holds AppData\Units.xml, copied from the shipped one, and
        /// no units set yet; returns the copy's path.
        /// </summary>
        static string ShippedUnits()
        {
            globalVariables.GUnitOfFormula = null;
            globalVariables.GUnitOfBase = null;
            string root = Sample.NewFolder();
            Directory.CreateDirectory(Path.Combine(root, "System"));
            Directory.CreateDirectory(Path.Combine(root, "AppData"));
            string units = Path.Combine(root, "AppData", "Units.xml");
            File.Copy(Path.Combine(Bin, "AppData", "Units.xml"), units);
            globalVariables.GsystemPath = Path.Combine(root, "System");
            return units;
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
            string[] entries = { "Code", "g", "Description", "Grams", "UnitShowType", "1", "Factor", "0,5",
                                 "FirstFraction", "2", "NumberFractions", "2", "EntireSymbol", "g", "MinDigitsShown", "0",
                                 "MaxDigitsShown", "2", "ByWeight", "True", "viewZero", "True", "ID", "2" };
            for (int i = 0; i < entries.Length; i += 2)
                profile.SetValue("Unit2", entries[i], entries[i + 1]);

            Utilities.rimuoviFormula("ml");

            Assert.Equal(new[] { "Unit2" }, profile.GetSectionNames());
            Assert.Equal("1", profile.GetValue("Unit2", "ID"));
            Utilities.ImpostaPrimaUnit("formula");
            Assert.Equal(1L, globalVariables.GUnitOfFormula.ID);
            Assert.Equal("g", globalVariables.GUnitOfFormula.Code);
            Assert.Equal(0.5, globalVariables.GUnitOfFormula.Factor);
            Assert.True(globalVariables.GUnitOfFormula.ByWeight);
        }
    }
}
