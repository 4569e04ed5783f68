/*
 * Keeps one configuration record whose settings are stored as key/value rows in a Config table of
 * the database at path, and tracks whether its values differ from those last loaded or saved. load
 * resets the fields, maps each row's key to a field, then fills in code, description and counts
 * when they are missing; save empties the table and writes one row per field, but only when dirty
 * or new. Each setter stores a changed value and has checkPropertyChanged recompute the dirty flag
 * against a snapshot taken by BeginEdit. EndEditIntern, run after each loaded row, after save and
 * after delete, retakes that snapshot and clears the dirty and new flags.
 */
using System;

using System.Data.OleDb;


namespace Formula
{
    /// <summary>
    /// Implements INotifyPropertyChanged so listeners hear each property change, and
    /// IEditableObject so an edit can be rolled back; the snapshot fields taken in BeginEdit serve
    /// both for the rollback and as the baseline for the dirty flag.
    /// </summary>
    public class Config : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IEditableObject
    {
        /// <summary>
        /// Explicit database file path; when it is null or empty, the path property falls back to a
        /// file under the parent's folder instead.
        /// </summary>
        private string _path;
        private long _ID;
        private int _updateVersion;
        private int _revision;
        private string _code;
        private string _description;
        private int _nKeys;
        private string _key1;
        private string _key2;
        private string _key3;
        private int _nSF;
        private string _sf1;
        private string _sf2;
        private string _sf3;
        /// <summary>
        /// The constructors overwrite this initializer, so it only matters while the object is
        /// being built.
        /// </summary>
        private string _sf4 = "";
        /// <summary>
        /// Persisted under the key LDate rather than Date, and load matches it as LDATE.
        /// </summary>
        private long _date;
        private string _compatibility;
        private bool _allowCustomPrice;
        private double _vat;
        private double _vat2;

        /// <summary>
        /// No constructor takes these labels, so every new object starts with them, and
        /// initializeFields puts them back before each load.
        /// </summary>
        private string _PriceDescription1 = "[Price] 1";
        private string _PriceDescription2 = "[Price] 2";

        /// <summary>
        /// Supplies the folder used by path when no explicit path is set.
        /// </summary>
        private DbStructure _parent;

        /// <summary>
        /// True when any field differs from the snapshot taken by BeginEdit; recomputed on every
        /// setter call, cleared by EndEditIntern and forced on by reset.
        /// </summary>
        private bool _isDirty;
        private bool _isMerge;
        private bool _DoublePriceComponents;
        private bool _DoublePriceBases;
        //Notify property changes
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared format with "." as the decimal separator, used both when writing and when parsing
        /// the VAT values so the stored text does not depend on the current culture; for example
        /// 22.5 is written as "22.5" on any machine.
        /// </summary>
        public static System.Globalization.NumberFormatInfo _nfi;

        static Config()
        {
            _nfi = new System.Globalization.NumberFormatInfo();
            _nfi.NumberDecimalSeparator = ".";
        }

        //Original Values used to check dirty
        private long _IDOriginal;
        private int _updateVersionOriginal;
        private int _revisionOriginal;
        private string _codeOriginal;
        private string _descriptionOriginal;
        private int _nKeysOriginal;
        private string _key1Original;
        private string _key2Original;
        private string _key3Original;
        private int _nSFOriginal;
        private string _sf1Original;
        private string _sf2Original;
        private string _sf3Original;
        private string _sf4Original;
        private bool _isMergeOriginal;
        private long _dateOriginal;
        private string _compatibilityOriginal;
        private bool _allowCustomPriceOriginal;
        private double _vatOriginal;
        private double _vat2Original;
        private bool _DoublePriceComponentsOriginal;
        private bool _DoublePriceBasesOriginal;
        private string _PriceDescription1Original;
        private string _PriceDescription2Original;
        /// <summary>
        /// Copy of the dirty flag at snapshot time; checkPropertyChanged does not compare it, only
        /// CancelEdit reads it back into _isDirty.
        /// </summary>
        private bool _isDirtyOriginal;

        /// <summary>
        /// Guards BeginEdit so a second call during an edit keeps the first snapshot; EndEditIntern
        /// clears it on purpose before calling BeginEdit.
        /// </summary>
        private bool _editing;
        /// <summary>
        /// True from construction until the first EndEditIntern; while it is true, save writes
        /// every row even when nothing is dirty.
        /// </summary>
        private bool _new;

        //Constructor for code/manual edit purposes; dirty set to false to start with
        public Config()
            : this(0, 0, 0, "", "", 3, "Key1", "Key2", "Key3", 3, "Level1", "Level2", "Level3", "", 0, "", true, 0.0)
        {
        }


        /// <summary>
        /// Overload without sf4; it passes an empty string for that value and otherwise forwards
        /// every argument unchanged.
        /// </summary>
        public Config(long ID, int updateVersion, int revision, string code, string description, int nKeys, string key1, string key2, string key3, int nSF, string sf1, string sf2, string sf3, long date, string compatibility, bool allowCustomPrice, double vat)
            : this(ID, updateVersion, revision, code, description, nKeys, key1, key2, key3, nSF, sf1, sf2, sf3, "", date, compatibility, allowCustomPrice, vat)
        {}

        /// <summary>
        /// Stores the values straight into the fields, so no event is raised and the object starts
        /// clean but marked new. The snapshot fields stay at their type defaults (0, null, false)
        /// until BeginEdit or EndEditIntern runs, so the first setter call compares against those:
        /// after Config() then code = "X", nKeys 3 differs from the snapshot's 0 and the object
        /// turns dirty. vat2 and the price descriptions are not parameters; they keep 0 and their
        /// field initializers.
        /// </summary>
        public Config(long ID, int updateVersion, int revision, string code, string description, int nKeys, string key1, string key2, string key3, int nSF, string sf1, string sf2, string sf3, string sf4, long date, string compatibility, bool allowCustomPrice, double vat)
        {
            _ID = ID;
            _updateVersion = updateVersion;
            _revision = revision;
            _code = code;
            _description = description;
            _nKeys = nKeys;
            _key1 = key1;
            _key2 = key2;
            _key3 = key3;
            _nSF = nSF;
            _sf1 = sf1;
            _sf2 = sf2;
            _sf3 = sf3;
            _sf4 = sf4;
            _date = date;
            _compatibility = compatibility;
            _allowCustomPrice = allowCustomPrice;
            _vat = vat;


            _isDirty = false;
            _editing = false;
            _new = true;
        }

        #region Path

        /// <summary>
        /// Resolves the database file. A non-empty explicit value wins; otherwise, with a parent
        /// set, it is built from the parent's path, e.g. parent path D:\Work gives
        /// D:\Work\Main.mdb. With neither, the stored null or empty value is returned as it is and
        /// passed on to setDbPath by load, save and delete.
        /// </summary>
        public string path
        {
            get
            {
                if (_path == "" || _path == null)
                {
                    if (_parent != null)
                    {
                        // The built path is not stored, so it is rebuilt on every read and follows
                        // later changes to the parent's path.
                        return _parent.path + @"\Main.mdb";
                    }
                }
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        public DbStructure parent
        {
            get { return _parent; }
            set { _parent = value; }
        }


        #endregion

        #region Dirty
        /// <summary>
        /// Setting this directly skips the comparison with the snapshot; the next property setter
        /// overwrites it with the result of comparing every field again.
        /// </summary>
        public Boolean isDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        /// <summary>
        /// Returns a fixed warning only while dirty and an empty string otherwise, so it can be
        /// shown as is.
        /// </summary>
        public String isDirtyMessage
        {
            get
            {
                if (!(_isDirty))
                {
                    return string.Empty;
                }
                else
                {
                    return "CONFIGURATION NOT SAVED";
                }
            }
        }

        #endregion

        #region Elementi e proprietà
        //Messaggio di stato
        public String statusMessage//with the remark if the configuration is dirty
        {
            get
            {
                // Example: dirty, ID 5, code F01, description Kitchen gives "(*) 5 - F01 -
                // Kitchen"; a clean object gives the same text without the "(*) " prefix.
                string dirtyMessage = _isDirty ? "(*) " : string.Empty;
                
                dirtyMessage = dirtyMessage + _ID + " - " + _code + " - " + _description;
                

                return dirtyMessage;
            }
        }

        /// <summary>
        /// Every setter in this region follows one pattern: the value is stored only when
        /// checkDirty reports a difference, then checkPropertyChanged recomputes the dirty flag and
        /// raises PropertyChanged with the property name. Assigning an equal value therefore
        /// changes nothing and raises no event.
        /// </summary>
        public long ID
        {
            get { return _ID; }
            set
            {
                try
                {
                    if (checkDirty(_ID, value))
                    {
                        _ID = value;
                        checkPropertyChanged("ID");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public int updateVersion
        {
            get { return _updateVersion; }
            set
            {
                try
                {
                    if (checkDirty(_updateVersion, value))
                    {
                        _updateVersion = value;
                        checkPropertyChanged("updateVersion");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public int revision
        {
            get { return _revision; }
            set
            {
                try
                {
                    if (checkDirty(_revision, value))
                    {
                        _revision = value;
                        checkPropertyChanged("revision");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// load also assigns this through the setter when no Code row exists, so the derived value
        /// is compared against the snapshot and can mark the object dirty.
        /// </summary>
        public String code
        {
            get { return _code; }
            set
            {
                try
                {
                    if (checkDirty(_code, value))
                    {
                        _code = value;
                        checkPropertyChanged("code");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

        }
        /// <summary>
        /// Like code, load assigns this through the setter when it is empty, copying the code into
        /// it.
        /// </summary>
        public String description
        {
            get { return _description; }
            set
            {
                try
                {
                    if (checkDirty(_description, value))
                    {
                        _description = value;
                        checkPropertyChanged("description");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Number of key fields; load replaces a stored 0 with 3.
        /// </summary>
        public int nKeys
        {
            get { return _nKeys; }
            set
            {
                try
                {
                    if (checkDirty(_nKeys, value))
                    {
                        _nKeys = value;
                        checkPropertyChanged("nKeys");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public String key1
        {
            get { return _key1; }
            set
            {
                try
                {
                    if (checkDirty(_key1, value))
                    {
                        _key1 = value;
                        checkPropertyChanged("key1");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public String key2
        {
            get { return _key2; }
            set
            {
                try
                {
                    if (checkDirty(_key2, value))
                    {
                        _key2 = value;
                        checkPropertyChanged("key2");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public String key3
        {
            get { return _key3; }
            set
            {
                try
                {
                    if (checkDirty(_key3, value))
                    {
                        _key3 = value;
                        checkPropertyChanged("key3");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Number of formula fields; initializeFields sets it to 0, so a missing NSF row ends up as
        /// 3 through load's fallback.
        /// </summary>
        public int nSF
        {
            get { return _nSF; }
            set
            {
                try
                {
                    if (checkDirty(_nSF, value))
                    {
                        _nSF = value;
                        checkPropertyChanged("nSF");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public String sf1
        {
            get { return _sf1; }
            set
            {
                try
                {
                    if (checkDirty(_sf1, value))
                    {
                        _sf1 = value;
                        checkPropertyChanged("sf1");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public String sf2
        {
            get { return _sf2; }
            set
            {
                try
                {
                    if (checkDirty(_sf2, value))
                    {
                        _sf2 = value;
                        checkPropertyChanged("sf2");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public String sf3
        {
            get { return _sf3; }
            set
            {
                try
                {
                    if (checkDirty(_sf3, value))
                    {
                        _sf3 = value;
                        checkPropertyChanged("sf3");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public String sf4
        {
            get { return _sf4; }
            set
            {
                try
                {
                    if (checkDirty(_sf4, value))
                    {
                        _sf4 = value;
                        checkPropertyChanged("sf4");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Unlike the other setters, there is no equality check: every assignment, even of the
        /// current value, recomputes dirty and raises the event.
        /// </summary>
        public bool isMerge
        {
            get { return _isMerge; }
            set { _isMerge = value; checkPropertyChanged("isMerge"); }
        }
        public long date
        {
            get { return _date; }
            set
            {
                try
                {
                    if (checkDirty(_date, value))
                    {
                        _date = value;
                        checkPropertyChanged("date");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        public string compatibility
        {
            get { return _compatibility; }
            set
            {
                try
                {
                    if (checkDirty(_compatibility, value))
                    {
                        _compatibility = value;
                        checkPropertyChanged("compatibility");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Moves the snapshot value that ID is compared against, without raising an event or
        /// recomputing dirty; the new baseline counts from the next setter call. Example: with ID 7
        /// and IDOriginal set to 7, ID no longer counts as a difference.
        /// </summary>
        public long IDOriginal
        {
            get { return _IDOriginal; }
            set
            {
                try
                {
                    if (checkDirty(_IDOriginal, value))
                    {
                        _IDOriginal = value;
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Saved as "1" or "0"; on load any text other than "0" after trimming, even an empty
        /// value, reads as true.
        /// </summary>
        public bool allowCustomPrice
        {
            get { return _allowCustomPrice; }
            set
            {
                try
                {
                    if (checkDirty(_allowCustomPrice, value))
                    {
                        _allowCustomPrice = value;
                        checkPropertyChanged("allowCustomPrice");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Written with the "." separator from _nfi; load accepts either "," or "." so "22,5" and
        /// "22.5" both read back as 22.5.
        /// </summary>
        public double vat
        {
            get { return _vat; }
            set
            {
                try
                {
                    if (checkDirty(_vat, value))
                    {
                        _vat = value;
                        checkPropertyChanged("vat");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public double vat2
        {
            get { return _vat2; }
            set
            {
                try
                {
                    if (checkDirty(_vat2, value))
                    {
                        _vat2 = value;
                        checkPropertyChanged("vat2");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Saved as "1" or "0" like the other flags and read back with the same rule, where only
        /// "0" means false.
        /// </summary>
        public bool DoublePriceComponents
        {
            get { return _DoublePriceComponents; }
            set
            {
                try
                {
                    if (checkDirty(_DoublePriceComponents, value))
                    {
                        _DoublePriceComponents = value;
                        checkPropertyChanged("DoublePriceComponents");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public bool DoublePriceBases
        {
            get { return _DoublePriceBases; }
            set
            {
                try
                {
                    if (checkDirty(_DoublePriceBases, value))
                    {
                        _DoublePriceBases = value;
                        checkPropertyChanged("DoublePriceBases");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Unlike the other text fields, save writes a null here as empty text instead of calling
        /// Replace on null.
        /// </summary>
        public string PriceDescription1

        {
            get { return _PriceDescription1; }
            set
            {
                try
                {
                    if (checkDirty(_PriceDescription1, value))
                    {
                        _PriceDescription1 = value;
                        checkPropertyChanged("PriceDescription1");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public string PriceDescription2

        {
            get { return _PriceDescription2; }
            set
            {
                try
                {
                    if (checkDirty(_PriceDescription2, value))
                    {
                        _PriceDescription2 = value;
                        checkPropertyChanged("PriceDescription2");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        #endregion

        #region Metodi

        //Legge da database
        public void load()
        {
            // Resets every field first so keys missing from the table keep their defaults rather
            // than values left from an earlier load.
            initializeFields();

            string SQLCmd = "SELECT Config.* FROM Config";

            // Points the shared data access object at this record's database before the query
            // runs.
            globalVariables.GdataAccess.setDbPath(path);
            
            WithNullDataReader nrd = globalVariables.GdataAccess.restituisciDataReader(SQLCmd);
            // Each row holds one setting: column 0 is the key and column 1 the value, both read as
            // text.
            while (nrd.Read())
            {
                string nomeCampo = nrd[0].ToString();
                string valCampo = nrd[1].ToString();

                // Keys match case-insensitively through ToUpper; unknown keys are ignored, and
                // when a key appears twice the later row wins. Numeric values go through Parse, so
                // text that is not a number throws FormatException and stops the load part way.
                switch (nomeCampo.ToUpper())
                {
                    case "ID":
                        _ID = Int64.Parse(valCampo);
                        break;
                    case "UPDATEVERSION":
                        _updateVersion = Int32.Parse(valCampo);
                        break;
                    case "REVISION":
                        _revision = Int32.Parse(valCampo);
                        break;
                    case "CODE":
                        _code = valCampo;
                        break;
                    case "DESCRIPTION":
                        _description = valCampo;
                        break;
                    case "NKEYS":
                        _nKeys = Int32.Parse(valCampo);
                        break;
                    case "KEY1":
                        _key1 = valCampo;
                        break;
                    case "KEY2":
                        _key2 = valCampo;
                        break;
                    case "KEY3":
                        _key3 = valCampo;
                        break;
                    case "NSF":
                        _nSF = int.Parse(valCampo);
                        break;
                    case "SF1":
                        _sf1 = valCampo;
                        break;
                    case "SF2":
                        _sf2 = valCampo;
                        break;
                    case "SF3":
                        _sf3 = valCampo;
                        break;
                    case "SF4":
                        _sf4 = valCampo;
                        break;
                    case "LDATE":
                        _date = Int64.Parse(valCampo);
                        break;
                    case "ISMERGE":
                        // Any value except "0" after trimming, including empty text, reads as
                        // true; save writes "1" or "0", so saved values read back as they were.
                        if (valCampo.Trim() == "0") _isMerge = false;
                        else _isMerge = true;
                        break;
                    case "COMPATIBILITY":
                        _compatibility = valCampo;
                        break;
                    case "ALLOWCUSTOMPRICE":
                        if (valCampo.Trim() == "0") _allowCustomPrice = false;
                        else _allowCustomPrice = true;
                        break;
                    case "VAT":
                        // Commas become dots first, so "22,5" and "22.5" both parse to 22.5 with
                        // the "." separator in _nfi.
                        _vat = double.Parse(valCampo.Replace(",", "."), _nfi);
                        break;

                    case "VAT2":
                        _vat2 = double.Parse(valCampo.Replace(",", "."), _nfi);
                        break;
                    case "DOUBLEPRICECOMPONENTS":
                        if (valCampo.Trim() == "0") _DoublePriceComponents = false;
                        else _DoublePriceComponents = true;
                        break;
                    case "DOUBLEPRICEBASES":
                        if (valCampo.Trim() == "0") _DoublePriceBases = false;
                        else _DoublePriceBases = true;
                        break ;
                    case "PRICEDESCRIPTION1":
                        _PriceDescription1 = valCampo;
                         break ;
                    case "PRICEDESCRIPTION2":
                        _PriceDescription2 = valCampo;
                        break;

                }

                // Runs after every row, so once the loop ends the snapshot matches all loaded
                // values, dirty is false and _new is false. With an empty table it never runs:
                // _new keeps its earlier value and the snapshot stays as it was.
                EndEditIntern();
            }

            nrd.Close();

            // Without a Code row the code comes from the name of the folder holding the database,
            // cut at the first space, e.g. folder "F01 Kitchen" gives "F01". These assignments go
            // through the setters; when rows were read they compare against the snapshot of loaded
            // values and mark the object dirty, so the next save writes them.
            if (code == "")
            {
                System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(new System.IO.FileInfo(path).DirectoryName);
                code = dirInfo.Name;

                //Rimozione del codice dalla descrizione

                int blankPos = code.IndexOf(' ');
                // With no space, IndexOf returns -1 and the whole folder name is kept as the code.
                if (blankPos >= 0)
                {
                    try
                    {
                        code = code.Substring(0, blankPos);
                    }
                    catch { }
                }

            }

            // An empty description falls back to the code, e.g. "F01" in the example above.
            if (description == "")
            {
                description = code;
            }

            // Assigned to the field, not through the setter, so no event fires and dirty is not
            // set now; the snapshot still holds the stored 0, so the next setter call's
            // recomputation counts this difference.
            if (_nKeys == 0)
            {
                //Numero campi per codifica mancante
                //Si assume che sia 3

                _nKeys = 3;
            }

            // Same fallback as for the keys; because initializeFields sets 0, this also covers a
            // table with no NSF row at all.
            if (_nSF == 0)
            {
                //Numero campi per formula mancante
                //Si assume che sia 3

                _nSF = 3;
            }
        }

        //Salva nel database
        public void save()
        {
            try
            {
                //SALVATAGGIO SU DB

                if (_isDirty || _new)
                {
                    // Reached only when dirty or new; otherwise save does nothing. The table is
                    // emptied and rebuilt with one row per field, 24 rows in all, under key names
                    // that load's switch recognises case-insensitively.
                    globalVariables.GdataAccess.setDbPath(path);
                    globalVariables.GdataAccess.eseguiNonQuery("DELETE * FROM Config");
                    string sqlCmd = "INSERT INTO Config ([Key], [Value]) VALUES ('ID', '" + _ID.ToString() + "');";


                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    // Single quotes are doubled inside the literal, e.g. O'Neil is written as
                    // O''Neil. code, description, the keys, sf1 to sf4 and compatibility must not
                    // be null here because Replace is called on them directly.
                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('Code', '" + _code.Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('Description', '" + _description.Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('NKeys', '" + _nKeys.ToString().Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('Key1', '" + _key1.Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('Key2', '" + _key2.Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('Key3', '" + _key3.Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('NSF', '" + _nSF.ToString().Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('SF1', '" + _sf1.Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('SF2', '" + _sf2.Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('SF3', '" + _sf3.Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('SF4', '" + _sf4.Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    // The date goes under LDate, the key load reads back as LDATE.
                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('LDate', '" + _date.ToString().Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('Compatibility', '" + _compatibility.Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    // Flags are written as "1" or "0", which load turns back into true or false
                    // since it treats only "0" as false.
                    string strIsMerge;
                    if (_isMerge)
                        strIsMerge = "1";
                    else
                        strIsMerge = "0";

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('IsMerge', '" + strIsMerge + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);
                    string strDoublePriceComponents;

                    if (_DoublePriceComponents)
                        strDoublePriceComponents = "1";
                    else
                        strDoublePriceComponents = "0";

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('DoublePriceComponents', '" + strDoublePriceComponents + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);
                    string strDoublePriceBases;

                    if (_DoublePriceBases)
                        strDoublePriceBases = "1";
                    else
                        strDoublePriceBases = "0";

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('DoublePriceBases', '" + strDoublePriceBases + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    // The null check turns a null label into an empty row value rather than an
                    // exception.
                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('PriceDescription1', '" + (_PriceDescription1 ?? string.Empty).Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);
                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('PriceDescription2', '" + (_PriceDescription2 ?? string.Empty).Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    string strAllowCustomPrice;

                    if (_allowCustomPrice)
                        strAllowCustomPrice = "1";
                    else
                        strAllowCustomPrice = "0";

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('AllowCustomPrice', '" + strAllowCustomPrice + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    // Formatted with _nfi, so 22.5 is stored as "22.5" whatever the current
                    // culture is.
                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('VAT', '" + _vat.ToString(_nfi).Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('VAT2', '" + _vat2.ToString(_nfi).Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('UpdateVersion', '" + _updateVersion.ToString().Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    sqlCmd = " INSERT INTO Config ([Key], [Value]) VALUES ('Revision', '" + _revision.ToString().Replace("'", "''") + "');";
                    globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);

                    // Reached only after every insert has run; it makes the saved values the new
                    // snapshot and clears dirty and new. If a statement throws, the later inserts
                    // are skipped and both flags keep their values.
                    EndEditIntern();
                }
            }
            catch (Exception ec)
            {
                throw ec;
            }
        }

        /// <summary>
        /// Empties the table but leaves the values in memory; EndEditIntern then takes them as the
        /// baseline with dirty and new cleared, so a later save writes nothing until a property
        /// changes, reset runs or setNew(true) is called.
        /// </summary>
        public void delete()
        {
            try
            {
                string sqlCmd = "DELETE * FROM Config";
                globalVariables.GdataAccess.setDbPath(path);
                globalVariables.GdataAccess.eseguiNonQuery(sqlCmd);
                EndEditIntern();
            }
            catch (Exception ec)
            {
                throw ec;
            }
        }

        /// <summary>
        /// Puts every field back to its defaults and forces dirty without touching the snapshot or
        /// raising events, so the next save writes the defaults, including NSF 0, which load turns
        /// into 3 when reading. Any later setter call recomputes dirty from the snapshot instead.
        /// </summary>
        public void reset()
        {
            initializeFields ();
            _isDirty = true;
        }

        //Restituisce la stringa completa della descrizione
        //contiene il codice. Utile per le liste
        public String CompleteDescription()
        {
            // Example: description Kitchen, ID 5, updateVersion 2 and revision 7 give "Kitchen
            // 5.2.7".
            return this._description + " " + this._ID.ToString() + "." + this._updateVersion.ToString() + "." + this._revision.ToString();
        }

        /// <summary>
        /// Defaults used by load and reset; nSF starts at 0 while nKeys starts at 3, which is why
        /// load's fallback for nSF fires when the row is missing.
        /// </summary>
        private void initializeFields()
        {
            //Inizializza i campi

            _ID = 0;
            _updateVersion = 0;
            _revision = 0;
            _code = string.Empty;
            _description = string.Empty;
            _nKeys = 3;
            _key1 = string.Empty;
            _key2 = string.Empty;
            _key3 = string.Empty;
            _nSF = 0;
            _sf1 = string.Empty;
            _sf2 = string.Empty;
            _sf3 = string.Empty;
            _sf4 = string.Empty;
            _date = 0;
            _compatibility = string.Empty;
            _allowCustomPrice = true;
            _vat = 0;
            _vat2 = 0;

            _isDirty = false;
            _isMerge = false;
            _DoublePriceComponents = false;
            _DoublePriceBases = false;
            _PriceDescription1 = "[Price] 1";
            _PriceDescription2 = "[Price] 2";

        }

        /// <summary>
        /// Returns true when the values differ, so setters only store and
        /// notify on a real change; null to non-null counts as a change, null to null does not.
        /// </summary>
        private bool checkDirty(object oldValue, object newValue)
        {
            //Ritorna true se il nuovo valore non è uguale a quello attuale

            bool isChanged = false;

            try
            {

                if (oldValue == null)
                {
                    if (newValue != null)
                    {
                        isChanged = true;
                    }
                }
                else
                {
                    // Values arrive boxed, so Equals compares same-type numbers by value and
                    // strings by content; an old vat of 22.0 against a new 22.0 gives false, and
                    // the setter skips both the store and the event.
                    isChanged = oldValue.Equals(newValue);
                    isChanged = !isChanged;
                }

                return isChanged;
            }
            catch (Exception ec)
            {

                throw ec;

            }
        }

        /// <summary>
        /// Dirty is recomputed by comparing every field with its snapshot from BeginEdit, so
        /// setting a value back to its original clears dirty again.
        /// </summary>
        private void checkPropertyChanged(string propName)
        {
            //Controlla se ci sono modifiche rispetto all'originale
            //Se si, imposta il dirty
            _isDirty = (_ID != _IDOriginal || _updateVersion != _updateVersionOriginal || _revision != _revisionOriginal || _code != _codeOriginal || _description != _descriptionOriginal || _nKeys != _nKeysOriginal || _key1 != _key1Original || _key2 != _key2Original || _key3 != _key3Original || _nSF != _nSFOriginal || _sf1 != _sf1Original || _sf2 != _sf2Original || _sf3 != _sf3Original || _sf4 != _sf4Original || _isMerge != _isMergeOriginal || _date != _dateOriginal || _compatibility != _compatibilityOriginal || _allowCustomPrice != _allowCustomPriceOriginal || _vat != _vatOriginal || _vat2 != _vat2Original  || _DoublePriceComponents != _DoublePriceComponentsOriginal  || _DoublePriceBases != _DoublePriceBasesOriginal || _PriceDescription1 != _PriceDescription1Original || _PriceDescription2 != _PriceDescription2Original  );

            //Events raise
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Lets other code in the assembly set or clear the flag that makes save write all rows
        /// even when nothing is dirty.
        /// </summary>
        internal void setNew(bool value)
        {
            _new = value;
        }



        #endregion

        #region IEditableObject Members

        /// <summary>
        /// Copies every field, and the dirty flag, into the snapshot only when no edit is in
        /// progress; a second call keeps the first snapshot. checkPropertyChanged measures dirty
        /// against this copy, so it also defines what counts as unsaved.
        /// </summary>
        public void BeginEdit()
        {
            if (!_editing)
            {
                //Salva tutti i campi, così se si scarta quello che viene fatto, è possibile ripristinarli
                _IDOriginal = _ID;
                _updateVersionOriginal = _updateVersion;
                _revisionOriginal = _revision;
                _codeOriginal = _code;
                _descriptionOriginal = _description;
                _nKeysOriginal = _nKeys;
                _key1Original = _key1;
                _key2Original = _key2;
                _key3Original = _key3;
                _nSFOriginal = _nSF;
                _sf1Original = _sf1;
                _sf2Original = _sf2;
                _sf3Original = _sf3;
                _sf4Original = _sf4;
                _isMergeOriginal = _isMerge;
                _dateOriginal = _date;
                _compatibilityOriginal = _compatibility;
                _allowCustomPriceOriginal = _allowCustomPrice;
                _vatOriginal = _vat;
                _vat2Original = _vat2;
                _isDirtyOriginal = _isDirty;
                _DoublePriceComponentsOriginal = _DoublePriceComponents;
                 _DoublePriceBasesOriginal  = _DoublePriceBases;
                _PriceDescription1Original = _PriceDescription1 ;
               _PriceDescription2Original = _PriceDescription2 ;
                _editing = true;
            }
        }

        /// <summary>
        /// Writes the snapshot back into the fields directly, so no PropertyChanged event is raised
        /// for the restored values. There is no _editing check, so calling it without BeginEdit
        /// restores the snapshot left by the last EndEditIntern.
        /// </summary>
        public void CancelEdit()
        {
            //Riporta agli originali
            _ID = _IDOriginal;
            _updateVersion = _updateVersionOriginal;
            _revision = _revisionOriginal;
            _code = _codeOriginal;
            _description = _descriptionOriginal;
            _nKeys = _nKeysOriginal;
            _key1 = _key1Original;
            _key2 = _key2Original;
            _key3 = _key3Original;
            _nSF = _nSFOriginal;
            _sf1 = _sf1Original;
            _sf2 = _sf2Original;
            _sf3 = _sf3Original;
            _date = _dateOriginal;
            _compatibility = _compatibilityOriginal;
            _allowCustomPrice = _allowCustomPriceOriginal;
            _vat = _vatOriginal;
            _vat2 = _vat2Original;
            _isDirty = _isDirtyOriginal;
            _editing = false;
            _DoublePriceComponents = _DoublePriceComponentsOriginal;
            _DoublePriceBases = _DoublePriceBasesOriginal ;
            _PriceDescription1 = _PriceDescription1Original;
            _PriceDescription2 = _PriceDescription2Original;
        }

        /// <summary>
        /// Empty, so _editing stays true after an edit is committed through this interface; later
        /// BeginEdit calls keep the old snapshot until CancelEdit or EndEditIntern clears the flag.
        /// </summary>
        public void EndEdit()
        {
            //Da alcune prove non sembra che funzioni bene nel caso di salvataggio (lo stato dirty non viene propagato))
        }

        /// <summary>
        /// Marks the current values as persisted; they become the snapshot that the next property
        /// change compares against.
        /// </summary>
        public void EndEditIntern()
        {
            _new = false;
            // Must be false before BeginEdit, which otherwise would skip taking the new snapshot.
            _editing = false;
            BeginEdit();
            // BeginEdit leaves _editing true; clearing it again lets the next BeginEdit take a
            // fresh snapshot.
            _editing = false;
            // Cleared after BeginEdit has copied it, so _isDirtyOriginal keeps the value from
            // before this call; a later CancelEdit restores that value, e.g. true right after
            // saving a dirty object.
            _isDirty = false;
        }
        #endregion
    }
}
