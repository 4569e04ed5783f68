/*
 * Holds the lab's persisted settings: units, source, installer and database paths, layout values,
 * plugin class and folder, export and search options, and the two halves of a Jet OLE DB
 * connection string. The constructor points the inherited XML location at a Lab subfolder of the
 * shared data path, with the file name LabSettings.xml. DoCloneInfoFrom copies every field from
 * another instance, and SetDefaultData resets every field to its initializer value, so a new field
 * must be added in all three places. The Xml location overrides forward to the base class and stay
 * out of XML serialization and property grids.
 */
using System;
using System.ComponentModel;
using HERO_Utilities.BaseClasses;
using System.Xml.Serialization;
using System.Drawing;
using Formula;

namespace Formula
{
   public class LabSettings: BaseSerializableClass
   {
      /// <summary>
      /// Each unit starts as a new HERO_UnitText.Unit; SetDefaultData builds fresh ones again
      /// rather than reusing these.
      /// </summary>
      HERO_UnitText.Unit _UnitFormula = new HERO_UnitText.Unit();
      HERO_UnitText.Unit _UnitBaseWeight = new HERO_UnitText.Unit();
      HERO_UnitText.Unit _UnitBase = new HERO_UnitText.Unit();

      string _stSourceDir = "";
      string _stInstallerPath = "";
      /// <summary>
      /// Relative file and folder names that carry no directory of their own.
      /// </summary>
      string _stConnDbPath = "Main.mdb";
      string _stBaseDir = "base";

      /// <summary>
      /// Layout defaults of 390 and 780, which SetDefaultData restores with the same numbers.
      /// </summary>
      int _StandardSplitterDistance = 390;
      int _StandardFormWidth = 780;
      string _selectedSystem = "";
      string _PluginClassName = "PluginStandardNITExcel";
      /// <summary>
      /// Built from Application.StartupPath each time an instance is created, giving a Plugins
      /// folder beside the running executable.
      /// </summary>
      string _PluginAssemblyPath = System.Windows.Forms.Application.StartupPath + "\\Plugins";

      bool _HomeButtonsVisible = false;
      /// <summary>
      /// Point is a value type, so the stored location is a copy that later changes to a caller's
      /// Point do not affect.
      /// </summary>
      Point _FormLocation = new Point(0,0);

      int _exportType = 0;
      bool _DoMerging = false;

      bool _CeckAdvSearch = false;

      /// <summary>
      /// The prefix ends with Data Source= and the suffix starts with a semicolon, so a database
      /// path placed between them completes a Jet 4.0 OLE DB connection string.
      /// </summary>
      string _stConnPrefix = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
      string _stConnSuffix = @";Persist Security Info=False";

      public LabSettings()
      {

         // Places the settings file in a Lab subfolder of the shared HERO data path.
         this.XmlPath = HERO_Utilities.Statics.HEROPath.HERODataPath + "\\Lab\\\\";

         this.XmlFileName = "LabSettings.xml";
      }

      #region Getter | Setter

      public HERO_UnitText.Unit UnitFormula
      {
         get { return _UnitFormula; }
         set { _UnitFormula = value; }
      }

      public HERO_UnitText.Unit UnitBaseWeight
      {
         get { return _UnitBaseWeight; }
         set { _UnitBaseWeight = value; }
      }

      public HERO_UnitText.Unit UnitBase
      {
         get { return _UnitBase; }
         set { _UnitBase = value; }
      }

      public string stSourceDir
      {
         get { return _stSourceDir; }
         set { _stSourceDir = value; }
      }

      public string stInstallerPath
      {
         get { return _stInstallerPath; }
         set { _stInstallerPath = value; }
      }

      public string stConnDbPath
      {
         get { return _stConnDbPath; }
         set { _stConnDbPath = value; }
      }

      public string stBaseDir
      {
         get { return _stBaseDir; }
         set { _stBaseDir = value; }
      }


      public int StandardSplitterDistance
      {
         get { return _StandardSplitterDistance; }
         set { _StandardSplitterDistance = value; }
      }

      public int StandardFormWidth
      {
         get { return _StandardFormWidth; }
         set { _StandardFormWidth = value; }
      }

      public string selectedSystem
      {
         get { return _selectedSystem; }
         set { _selectedSystem = value; }
      }

      public string PluginClassName
      {
         get { return _PluginClassName; }
         set { _PluginClassName = value; }
      }

      public string PluginAssemblyPath
      {
         get { return _PluginAssemblyPath; }
         set { _PluginAssemblyPath = value; }
      }

      public bool HomeButtonsVisible
      {
         get { return _HomeButtonsVisible; }
         set { _HomeButtonsVisible = value; }
      }

      public Point FormLocation
      {
         get { return _FormLocation; }
         set { _FormLocation = value; }
      }

      public int exportType
      {
         get { return _exportType; }
         set { _exportType = value; }
      }

      public bool DoMerging
      {
         get { return _DoMerging; }
         set { _DoMerging = value; }
      }

      public bool CeckAdvSearch
      {
         get { return _CeckAdvSearch; }
         set { _CeckAdvSearch = value; }
      }

      public string stConnPrefix
      {
         get { return _stConnPrefix; }
         set { _stConnPrefix = value; }
      }

      public string stConnSuffix
      {
         get { return _stConnSuffix; }
         set { _stConnSuffix = value; }
      }


      #endregion


      #region EditSave


      /// <summary>
      /// Metodo obbligatorio da implementare
      /// </summary>
      /// <param name="pClone"></param>
      protected override void DoCloneInfoFrom(object pClone)
      {
         try
         {
            // A non-LabSettings argument throws InvalidCastException here; a null argument passes
            // the cast but fails on the first field read, and the catch rethrows either exception
            // to the caller.
            LabSettings obj = (LabSettings)pClone;

            // Every field is copied, so a field left out here would keep its old value after
            // cloning.
            this._UnitFormula = obj._UnitFormula;
            this._UnitBaseWeight = obj._UnitBaseWeight;
            this._UnitBase = obj._UnitBase;

            this._stSourceDir = obj._stSourceDir;
            this._stInstallerPath = obj._stInstallerPath;
            this._stConnDbPath = obj._stConnDbPath;
            this._stBaseDir = obj._stBaseDir;

            this._StandardSplitterDistance = obj._StandardSplitterDistance;
            this._StandardFormWidth = obj._StandardFormWidth;
            this._selectedSystem = obj._selectedSystem;
            this._PluginClassName = obj._PluginClassName;
            this._PluginAssemblyPath = obj._PluginAssemblyPath;

            this._HomeButtonsVisible = obj._HomeButtonsVisible;
            this._FormLocation = obj._FormLocation;

            this._exportType = obj._exportType;
            this._DoMerging = obj._DoMerging;

            this._CeckAdvSearch = obj._CeckAdvSearch;

            this._stConnPrefix = obj._stConnPrefix;
            this._stConnSuffix = obj._stConnSuffix;
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }


      /// <summary>
      /// Metodo obbligatorio da implementare
      /// </summary>
      protected override void SetDefaultData()
      {
         // Each value matches its field initializer, so a reset instance reads the same as a newly
         // constructed one.
         _UnitFormula = new HERO_UnitText.Unit();
         _UnitBaseWeight = new HERO_UnitText.Unit();
         _UnitBase = new HERO_UnitText.Unit();

         _stSourceDir = "";
         _stInstallerPath = "";
         _stConnDbPath = "Main.mdb";
         _stBaseDir = "base";

         _StandardSplitterDistance = 390;
         _StandardFormWidth = 780;
         _selectedSystem = "";
         _PluginClassName = "PluginStandardNITExcel";
         // StartupPath is read again at reset time rather than kept from construction.
         _PluginAssemblyPath = System.Windows.Forms.Application.StartupPath + "\\Plugins";

         _HomeButtonsVisible = false;
         _FormLocation = new Point(0, 0);

         _exportType = 0;
         _DoMerging = false;

         _CeckAdvSearch = false;

         _stConnPrefix = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
         _stConnSuffix = @";Persist Security Info=False";
      }

      #endregion

      #region Private property

      /// <summary>
      /// XmlIgnore keeps the file name out of the serialized XML and Browsable(false) hides it from
      /// property grids, while the accessors only forward to the base class.
      /// </summary>
      [XmlIgnore, Browsable(false)]
      public override string XmlFileName
      {
         get
         {
            return base.XmlFileName;
         }
         set
         {
            base.XmlFileName = value;
         }
      }

      /// <summary>
      /// The full file name gets the same treatment and also forwards both ways to the base.
      /// </summary>
      [XmlIgnore]
      [Browsable(false)]
      public override string XmlFullFileName
      {
         get
         {
            return base.XmlFullFileName;
         }
         set
         {
            base.XmlFullFileName = value;
         }
      }


      /// <summary>
      /// The folder the constructor sets is likewise left out of the XML and the property grid.
      /// </summary>
      [Browsable(false)]
      [XmlIgnore]
      public override string XmlPath
      {
         get
         {
            return base.XmlPath;
         }
         set
         {
            base.XmlPath = value;
         }
      }

      #endregion

   }
}
