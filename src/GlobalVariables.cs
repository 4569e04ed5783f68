/*
 * Holds application-wide state in public static fields of globalVariables, most starting null,
 * empty or zero, so any code can read or replace them without passing references around. Alongside
 * sit small data carriers: a code paired with an old and a new ID, progress event arguments, and a
 * record of four settings.
 */
using System;
using HERO_UnitText;
using HERO_License.SoftwareLicenses;
using HERO_Utilities;

namespace Formula
{
    public class globalVariables
    {
        public static LabSettings Settings = new LabSettings();
        public static string _stTintWisePath = "";
        public static string _baseDirectory = "";
        public static string DBname = "";
        public static string StandardHeroExcelPath = "";
        public static DbStructure GselectedDbStructure = null;
        public static bool GCompattaDatabase = false;
        public static DataAccess GdataAccess = new DataAccess();
        public static CansAssCollection GcansAss = null;
        public static FormulasCollection GFormuleColl = null;
        public static AbstractLevel GcurrentLevel = null;
        public static AbstractLevel GlevelCopy = null;
        public static Unit GUnitOfFormula = null;
        public static Unit GUnitOfBase = null;
        public static Unit GUnitOfBaseW = null;
        public static string GsystemPath = null;
        public static string GstDataPath = null;
        public static string GstSelectedSystem = null;
        public static bool eseguiLoadAll = true;
        public static long SystyemID = 0L;
        public static TintWiseLabLicense Glicense = new TintWiseLabLicense(new byte[]
		{
			0,
			0,
			0,
			0,
			0,
			0,
			0,
			0
		});
        public globalVariables() { }
        /// <summary>
        /// Instance accessor over the static _baseDirectory, so every instance, and any direct use
        /// of the field, see one shared value.
        /// </summary>
        public string baseDirectory
        {
            get { return _baseDirectory; }
            set { _baseDirectory = value; }
        }
    }
    public class RefreshID
    {
        public string Code;
        public long OldID;
        public long NewID;
    }
    /// <summary>
    /// Deriving from EventArgs lets this travel through standard event handlers, and its fields are
    /// public and writable by any handler.
    /// </summary>
    public class ProgressStepEventArgs : EventArgs
    {
        public bool annulla;
        public int step;
    }
    public class Nit_Tint
    {
        public int TypeBase;
        public int ProductIndex;
        public int NumberKeys;
        public bool FormulationByWeight;
    }
}
