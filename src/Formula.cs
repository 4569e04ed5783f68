/*
 * Holds one row of the Formulas table as an editable, bindable object, and reads, writes and
 * deletes that row through globalVariables.GdataAccess. Each tracked setter first checks that the
 * value really changes. It then recomputes isDirty against a snapshot taken by SetOriginals and
 * raises PropertyChanged. load and save end in EndEditIntern, which refreshes that snapshot, so
 * UPDATE and DELETE match the row by the ID it had when last read or written. The formula text is
 * a list of "componentId;quantity;" pairs that caricaFormula, salvaFormulaModificata and
 * manageComponents decode and build, while the base members look up baseId in a BasesCollection.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;

namespace Formula
{
    public class Formula : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IEditableObject
    {
        #region prop
        /// <summary>
        /// Own database path; when it is empty or null, the path property falls back to the parent
        /// collection's path. It is not part of the row, so changing it never marks the object
        /// dirty.
        /// </summary>
        private string _path;
        private long _ID;
        private string _key1;
        private string _key2;
        private string _key3;
        private string _barCode;
        private string _extCode;
        private float _sw;
        /// <summary>
        /// Set to -1 by the parameterless constructor, and reset to -1 by save when the
        /// FORMULA_COLOR license flag is off.
        /// </summary>
        private long _color;
        private float _cost;
        private bool _costByWeight;
        private float _price;
        private bool _priceByWeight;
        private long _unitId;
        private long _kind;
        private long _baseId;
        private double _baseQuantity;
        private bool _baseByWeight;
        /// <summary>
        /// Encoded as "componentId;quantity;" pairs, each ending in a semicolon, for example
        /// "3;10;7;2.5;"; formulaByWeight tells whether the stored quantities are weights or
        /// volumes.
        /// </summary>
        private string _formula;
        private bool _formulaByWeight;
        private long _canId;
        private string _note1;
        private string _note2;
        private string _note3;
        private long _date;
        private long _users;
        private long _flags;
        /// <summary>
        /// True when at least one persisted field differs from its Original snapshot; recomputed by
        /// checkPropertyChanged after every effective setter call and cleared by EndEditIntern.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Free-use tag that is neither persisted nor tracked for changes.
        /// </summary>
        private string _tmpTag;

        /// <summary>
        /// Backing delegate for the PropertyChanged event; null while nobody is subscribed.
        /// </summary>
        private PropertyChangedEventHandler propertyChangedHandler;
        /// <summary>
        /// Culture-independent format with "." as decimal mark, shared by all instances; save uses
        /// it to write float and double values into SQL text and caricaFormula to parse stored
        /// quantities, so a culture with "," as decimal mark cannot change the numbers.
        /// </summary>
        public static NumberFormatInfo _nfi =new NumberFormatInfo();

        #endregion

        #region Costruttori
        /// <summary>
        /// Runs once before the type is first used, so _nfi is ready before any save or
        /// caricaFormula formats or parses a number.
        /// </summary>
        static Formula()
        {
            _nfi.NumberDecimalSeparator = ".";
        }
        /// <summary>
        /// Builds an empty formula: all numbers 0, all strings empty, color -1. Like every
        /// constructed object it starts clean and new, so its first save is an INSERT.
        /// </summary>
        public Formula()
            : this(0, "", "", "", "", 0f, -1, 0f, false, 0f, false, 0, 0, 0, 0d, false, "", false, 0, "", "", "", 0, 0, 0, "")
        {
        }

        /// <summary>
        /// Values go straight into the fields without setters, so no PropertyChanged is raised.
        /// SetOriginals then makes these values the snapshot, leaving isDirty false, and _new stays
        /// true until EndEditIntern runs, so save will INSERT rather than UPDATE.
        /// </summary>
        public Formula(long ID, string key1, string key2, string key3, string extCode, float sw, long color, float cost,
                       bool costByWeight, float price, bool priceByWeight, long unitId, long kind, long baseId, double baseQuantity, bool baseByWeight,
                       string formula, bool formulaByWeight, long canId, string note1, string note2, string note3, long date, long users, long flags, string barcode)
        {
            _ID = ID;
            _key1 = key1;
            _key2 = key2;
            _key3 = key3;
            _extCode = extCode;
            _sw = sw;
            _color = color;
            _cost = cost;
            _costByWeight = costByWeight;
            _price = price;
            _priceByWeight = priceByWeight;
            _unitId = unitId;
            _kind = kind;
            _baseId = baseId;
            _baseQuantity = baseQuantity;
            _baseByWeight = baseByWeight;
            _formula = formula;
            _formulaByWeight = formulaByWeight;
            _canId = canId;
            _note1 = note1;
            _note2 = note2;
            _note3 = note3;
            _date = date;
            _users = users;
            _flags = flags;
            _barCode = barcode;
            _isDirty = false;
            // Must follow the field assignments: a snapshot taken earlier would hold default
            // values, and the first setter call would find every field changed.
            SetOriginals();
            _editing = false;
            _new = true;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The setter writes the flag directly with no notification; salvaFormulaModificata uses it
        /// to force a write. The next effective property change recomputes the flag from the
        /// snapshot.
        /// </summary>
        public bool isDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        /// <summary>
        /// Status text that is empty when the object has no unsaved changes.
        /// </summary>
        public string isDirtyMessage
        {
            get
            {
                if (_isDirty)
                    return "BASE NOT SAVED";
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Example: a dirty formula with ID 12, key1 "A" and key2 "B" gives "(*) 12 - A - B"; a
        /// clean one gives "12 - A - B".
        /// </summary>
        public string statusMessage
        {
            get
            {
                string strTemp = _isDirty ? "(*) " : string.Empty;
                strTemp += _ID + " - " + _key1 + " - " + _key2;
                return strTemp;
            }
        }


        /// <summary>
        /// Changing ID does not move the database row by itself: save's UPDATE still matches [ID]
        /// against the ID held at the last load or save and writes the new value into that row.
        /// </summary>
        public long ID
        {
            get { return _ID; }
            set
            {
                try
                {
                    // checkDirty stops a repeated assignment of the same value from raising
                    // PropertyChanged; every tracked setter below follows the same pattern.
                    if (checkDirty(_ID, value))
                    {
                        _ID = value;
                        // Recomputes isDirty against the whole snapshot, so setting a value back
                        // to its stored one makes the object clean again.
                        this.checkPropertyChanged("ID");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public string key1
        {
            get { return _key1; }
            set
            {
                try
                {
                    if (checkDirty(_key1, value))
                    {
                        _key1 = value;
                        this.checkPropertyChanged("key1");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public string key2
        {
            get { return _key2; }
            set
            {
                try
                {
                    if (checkDirty(_key2, value))
                    {
                        _key2 = value;
                        this.checkPropertyChanged("key2");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public string key3
        {
            get { return _key3; }
            set
            {
                try
                {
                    if (checkDirty(_key3, value))
                    {
                        _key3 = value;
                        this.checkPropertyChanged("key3");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public string extCode
        {
            get { return _extCode; }
            set
            {
                try
                {
                    if (checkDirty(_extCode, value))
                    {
                        _extCode = value;
                        this.checkPropertyChanged("extCode");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public float sw
        {
            get { return _sw; }
            set
            {
                try
                {
                    if (checkDirty(_sw, value))
                    {
                        _sw = value;
                        this.checkPropertyChanged("sw");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public long color
        {
            get { return _color; }
            set
            {
                try
                {
                    if (checkDirty(_color, value))
                    {
                        _color = value;
                        this.checkPropertyChanged("color");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public float cost
        {
            get { return _cost; }
            set
            {
                try
                {
                    if (checkDirty(_cost, value))
                    {
                        _cost = value;
                        this.checkPropertyChanged("cost");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public bool costByWeight
        {
            get { return _costByWeight; }
            set
            {
                try
                {
                    if (checkDirty(_costByWeight, value))
                    {
                        _costByWeight = value;
                        this.checkPropertyChanged("costByWeight");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public float price
        {
            get { return _price; }
            set
            {
                try
                {
                    if (checkDirty(_price, value))
                    {
                        _price = value;
                        this.checkPropertyChanged("price");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public bool priceByWeight
        {
            get { return _priceByWeight; }
            set
            {
                try
                {
                    if (checkDirty(_priceByWeight, value))
                    {
                        _priceByWeight = value;
                        this.checkPropertyChanged("priceByWeight");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public long unitId
        {
            get { return _unitId; }
            set
            {
                try
                {
                    if (checkDirty(_unitId, value))
                    {
                        _unitId = value;
                        this.checkPropertyChanged("unitId");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public long kind
        {
            get { return _kind; }
            set
            {
                try
                {
                    if (checkDirty(_kind, value))
                    {
                        _kind = value;
                        this.checkPropertyChanged("kind");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public long baseId
        {
            get { return _baseId; }
            set
            {
                try
                {
                    if (checkDirty(_baseId, value))
                    {
                        _baseId = value;
                        this.checkPropertyChanged("baseId");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public double baseQuantity
        {
            get { return _baseQuantity; }
            set
            {
                try
                {
                    if (checkDirty(_baseQuantity, value))
                    {
                        _baseQuantity = value;
                        this.checkPropertyChanged("baseQuantity");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public bool baseByWeight
        {
            get { return _baseByWeight; }
            set
            {
                try
                {
                    if (checkDirty(_baseByWeight, value))
                    {
                        _baseByWeight = value;
                        this.checkPropertyChanged("baseByWeight");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        /// <summary>
        /// Setting the formula text through this property marks the object dirty; manageComponents
        /// writes the field directly and does not.
        /// </summary>
        public string formula
        {
            get { return _formula; }
            set
            {
                try
                {
                    if (checkDirty(_formula, value))
                    {
                        _formula = value;
                        this.checkPropertyChanged("formula");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public bool formulaByWeight
        {
            get { return _formulaByWeight; }
            set
            {
                try
                {
                    if (checkDirty(_formulaByWeight, value))
                    {
                        _formulaByWeight = value;
                        this.checkPropertyChanged("formulaByWeight");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public long canId
        {
            get { return _canId; }
            set
            {
                try
                {
                    if (checkDirty(_canId, value))
                    {
                        _canId = value;
                        this.checkPropertyChanged("canId");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public string note1
        {
            get { return _note1; }
            set
            {
                try
                {
                    if (checkDirty(_note1, value))
                    {
                        _note1 = value;
                        this.checkPropertyChanged("note1");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public string note2
        {
            get { return _note2; }
            set
            {
                try
                {
                    if (checkDirty(_note2, value))
                    {
                        _note2 = value;
                        this.checkPropertyChanged("note2");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public string note3
        {
            get { return _note3; }
            set
            {
                try
                {
                    if (checkDirty(_note3, value))
                    {
                        _note3 = value;
                        this.checkPropertyChanged("note3");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        /// <summary>
        /// Example: with _path null or "" and a parent set, the parent's path is returned; with no
        /// parent, the own null or empty value comes back unchanged. The setter raises no
        /// notification and leaves isDirty as it is.
        /// </summary>
        public string path
        {
            get
            {
                if (_path == "" || _path == null)
                {
                    if (_parent != null)
                    {
                        return _parent.path;
                    }
                }
                return _path; 
            }
            set { _path = value; }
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
                        this.checkPropertyChanged("date");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public long users
        {
            get { return _users; }
            set
            {
                try
                {
                    if (checkDirty(_users, value))
                    {
                        _users = value;
                        this.checkPropertyChanged("users");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }
        public long flags
        {
            get { return _flags; }
            set
            {
                try
                {
                    if (checkDirty(_flags, value))
                    {
                        _flags = value;
                        this.checkPropertyChanged("flags");
                    }
                }
                catch (Exception e) { throw e; }
            }
        }

        public string barcode
        {
            get { return _barCode; }
            set
            {
                try
                {
                    if (checkDirty(_barCode, value))
                    {
                        _barCode = value;
                        this.checkPropertyChanged("barcode");
                    }
                }
                catch (Exception p_err) { throw p_err; }
            }
        }


        /// <summary>
        /// Plain storage that bypasses checkDirty and PropertyChanged.
        /// </summary>
        public string tmpTag
        {
            get { return _tmpTag; }
            set
            {
                try
                {
                    _tmpTag = value;
                }
                catch (Exception err) { throw err; }
            }
        }

        /// <summary>
        /// Reads the matching row into the fields by column position 0 to 25, so the table's column
        /// order must match the order used in save's INSERT. When no row matches, the fields, the
        /// snapshot and the new flag stay as they were.
        /// </summary>
        public void load(long ID)
        {
            string strSql = "SELECT Formulas.* FROM Formulas WHERE ID=" + ID;
            // Only a non-null path (own, else the parent's) switches the database. A null path
            // leaves whatever database is currently selected.
            if (path != null)
            {
                globalVariables.GdataAccess.setDbPath(path);
            }
            WithNullDataReader myReader = globalVariables.GdataAccess.restituisciDataReader(strSql);
            if (myReader.Read())
            {
                // ID and the other whole-number columns are read as 32-bit integers and widened
                // into the long fields.
                _ID = myReader.GetInt32(0);
                _key1 = myReader[1].ToString();
                _key2 = myReader[2].ToString();
                _key3 = myReader[3].ToString();
                _extCode = myReader[4].ToString();
                // sw and color use the two-argument reader overloads with 1 and -1 as the second
                // argument; the other numeric columns use the one-argument forms.
                _sw = myReader.GetFloat(5, 1);
                _color = myReader.GetInt32(6, -1);
                _cost = myReader.GetFloat(7);
                _costByWeight = myReader.GetBoolean(8);
                _price = myReader.GetFloat(9);
                _priceByWeight = myReader.GetBoolean(10);
                _unitId = myReader.GetInt32(11);
                _kind = myReader.GetInt32(12);
                _baseId = myReader.GetInt32(13);
                _baseQuantity = myReader.GetDouble(14);
                _baseByWeight = myReader.GetBoolean(15);
                _formula = myReader[16].ToString();
                _formulaByWeight = myReader.GetBoolean(17);
                _canId = myReader.GetInt32(18);
                _note1 = myReader[19].ToString();
                _note2 = myReader[20].ToString();
                _note3 = myReader[21].ToString();
                _date = myReader.GetInt32(22);
                _users = myReader.GetInt32(23);
                _flags = myReader.GetInt32(24);
                _barCode = myReader[25].ToString();

                // Turns the loaded values into the snapshot and clears the new and dirty flags, so
                // a later save issues an UPDATE keyed on this ID.
                this.EndEditIntern();
            }
            myReader.Close();
        }

        /// <summary>
        /// Same read as load(long), but the database is chosen by pPath instead of the path
        /// property; a null pPath keeps the database currently selected.
        /// </summary>
        public void load(long ID, string pPath)
        {
            string strSql = "SELECT Formulas.* FROM Formulas WHERE ID=" + ID;
            if (pPath != null)
            {
                globalVariables.GdataAccess.setDbPath(pPath);
            }
            WithNullDataReader myReader = globalVariables.GdataAccess.restituisciDataReader(strSql);
            if (myReader.Read())
            {
                _ID = myReader.GetInt32(0);
                _key1 = myReader[1].ToString();
                _key2 = myReader[2].ToString();
                _key3 = myReader[3].ToString();
                _extCode = myReader[4].ToString();
                _sw = myReader.GetFloat(5, 1);
                _color = myReader.GetInt32(6, -1);
                _cost = myReader.GetFloat(7);
                _costByWeight = myReader.GetBoolean(8);
                _price = myReader.GetFloat(9);
                _priceByWeight = myReader.GetBoolean(10);
                _unitId = myReader.GetInt32(11);
                _kind = myReader.GetInt32(12);
                _baseId = myReader.GetInt32(13);
                _baseQuantity = myReader.GetDouble(14);
                _baseByWeight = myReader.GetBoolean(15);
                _formula = myReader[16].ToString();
                _formulaByWeight = myReader.GetBoolean(17);
                _canId = myReader.GetInt32(18);
                _note1 = myReader[19].ToString();
                _note2 = myReader[20].ToString();
                _note3 = myReader[21].ToString();
                _date = myReader.GetInt32(22);
                _users = myReader.GetInt32(23);
                _flags = myReader.GetInt32(24);
                _barCode = myReader[25].ToString();

                this.EndEditIntern();
            }
            myReader.Close();
        }

        /// <summary>
        /// Forces an INSERT with the current ID even for an object loaded from a row, so the same
        /// data is written as another row. EndEditIntern clears the flag afterwards, so only this
        /// one save inserts.
        /// </summary>
        public void saveAsNew()
        {
            _new = true;
            this.save();
        }
        /// <summary>
        /// Writes nothing unless the object is new or dirty. It does not select a database, so the
        /// caller must have set the path first, or call save(true). Text fields are wrapped in
        /// single quotes with each ' doubled, floats and doubles are formatted with _nfi, and bools
        /// appear as their .NET text True or False.
        /// </summary>
        public void save()
        {
            string strSql;
            try
            {
                // The license checks run on every call, before the new-or-dirty test, so the
                // in-memory barcode or color is cleared even when no statement is then sent. These
                // writes skip the setters, so there is no notification and no dirty recalculation.
                if (!globalVariables.Glicense.GetFlag(HERO_License.SoftwareLicenses.E_TintWiseLabLicenseFlags.FORMULA_BARCODE))
                    this._barCode = "";
                if (!globalVariables.Glicense.GetFlag(HERO_License.SoftwareLicenses.E_TintWiseLabLicenseFlags.FORMULA_COLOR))
                    this._color = -1;

                // Example: a loaded object with no changes is neither new nor dirty, so nothing is
                // written; a constructed object, or one after saveAsNew, is new and gets an
                // INSERT.
                if (_isDirty || _new)
                {
                    if (_new)
                    {
                        // The column order here matches the positional reads in load. Unlike the
                        // UPDATE, the formula is enclosed in double quotes with each " doubled. In
                        // both statements, commas in the formula become dots, so "3;1,5;" is
                        // stored as "3;1.5;".
                        strSql = "INSERT INTO Formulas ([ID], [Key1], [Key2], [Key3], [Ext_Code], [SW], [Color], [Cost], [Cost_byWeight], [Price], [Price_byWeight], [Unit_ID], [Kind], [Base_ID], [Base_Quantity], [Base_byWeight], [Formula], [Formula_byWeight], [Can_ID], [Note1], [Note2], [Note3], [Date], [Users], [Flags], [Barcode]) " +
                                "VALUES(" +
                                _ID + ", " +
                                "'" + _key1.Replace("'", "''") + "', " +
                                "'" + _key2.Replace("'", "''") + "', " +
                                "'" + _key3.Replace("'", "''") + "', " +
                                "'" + _extCode.Replace("'", "''") + "', " +
                                _sw.ToString(_nfi) + ", " +
                                _color + ", " +
                                _cost.ToString(_nfi) + ", " +
                                _costByWeight + ", " +
                                _price.ToString(_nfi) + ", " +
                                _priceByWeight + ", " +
                                _unitId + ", " +
                                _kind + ", " +
                                _baseId + ", " +
                                _baseQuantity.ToString(_nfi) + ", " +
                                _baseByWeight + ", " +
                                "\"" + _formula.Replace(",", ".").Replace("\"", "\"\"") + "\", " +
                                _formulaByWeight + ", " +
                                _canId + ", " +
                                "'" + _note1.Replace("'", "''") + "', " +
                                "'" + _note2.Replace("'", "''") + "', " +
                                "'" + _note3.Replace("'", "''") + "', " +
                                _date + ", " +
                                _users + ", " +
                                _flags + ",'" + _barCode.Replace("'", "''") + "');";
                    }
                    else
                    {
                        // Every column, ID included, is rewritten from the current fields. The row
                        // is found by _IDOriginal, the ID of the last load or save, so an ID
                        // change renumbers the row instead of creating a new one.
                        strSql = "UPDATE Formulas SET " +
                            " [ID]=" + _ID + "," +
                            " [Key1]='" + _key1.Replace("'", "''") + "'," +
                            " [Key2]='" + _key2.Replace("'", "''") + "'," +
                            " [Key3]='" + _key3.Replace("'", "''") + "'," +
                            " [Ext_Code]='" + _extCode.Replace("'", "''") + "'," +
                            " [SW]=" + _sw.ToString(_nfi) + "," +
                            " [Color]=" + _color + "," +
                            " [Cost]=" + _cost.ToString(_nfi) + "," +
                            " [Cost_byWeight]=" + _costByWeight + "," +
                            " [Price]=" + _price.ToString(_nfi) + "," +
                            " [Price_byWeight]=" + _priceByWeight + "," +
                            " [Unit_ID]=" + _unitId + "," +
                            " [Kind]=" + _kind + "," +
                            " [Base_Id]=" + _baseId + "," +
                            " [Base_Quantity]=" + _baseQuantity.ToString(_nfi) + "," +
                            " [Base_byWeight]=" + _baseByWeight + "," +
                            " [Formula]='" + _formula.Replace(",", ".").Replace("'", "''") + "'," +
                            " [Formula_byWeight]=" + _formulaByWeight + "," +
                            " [Can_ID]=" + _canId + "," +
                            " [Note1]='" + _note1.Replace("'", "''") + "'," +
                            " [Note2]='" + _note2.Replace("'", "''") + "'," +
                            " [Note3]='" + _note3.Replace("'", "''") + "'," +
                            " [Date]=" + _date + "," +
                            " [Users]=" + _users + "," +
                            " [Flags]=" + _flags + "," +
                            " [Barcode]='" + _barCode.Replace("'", "''") + "' " +
                          "WHERE [ID]=" + _IDOriginal;
                    }
                    // If this throws, EndEditIntern is skipped and the object keeps its new or
                    // dirty state, so a later save sends the same kind of statement again.
                    globalVariables.GdataAccess.eseguiNonQuery(strSql);
                    // Makes the written values the snapshot and clears the new flag, so the next
                    // save becomes an UPDATE keyed on the ID just written.
                    this.EndEditIntern();
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// With true, selects the database from the path property, own or parent's, before saving;
        /// with false it behaves exactly as save().
        /// </summary>
        public void save(bool settaPath)
        {
            if (settaPath)
            {
                globalVariables.GdataAccess.setDbPath(this.path);
            }
            this.save();
        }

        /// <summary>
        /// For a stored object, selects the database from path and deletes the row by its last
        /// loaded or saved ID; a new object sends no statement. In both cases EndEditIntern then
        /// marks the object stored and clean. The object stays in its parent collection.
        /// </summary>
        public void delete()
        {
            try
            {
                if (!_new)
                {
                    string strSql = "DELETE * FROM Formulas WHERE [ID]=" + _IDOriginal;
                    globalVariables.GdataAccess.setDbPath(this.path);
                    globalVariables.GdataAccess.eseguiNonQuery(strSql);
                }
                this.EndEditIntern();
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// One decoded formula entry: the component's ID, code and sw copied from the components
        /// collection, plus its quantity in qtaMl or qtaG depending on the unit caricaFormula was
        /// asked for.
        /// </summary>
        public class SFormula
        {
            public long ID;
            public string code;
            public float sw;
            public double qtaMl;
            public double qtaG;
            public SFormula()
            { }
        }

        /// <summary>
        /// Decodes the formula text into one SFormula per component, in stored order.
        /// loadComponents runs on the selected structure's components at every call. An empty
        /// formula yields an empty list; a non-numeric component ID makes long.Parse throw, and the
        /// exception reaches the caller.
        /// </summary>
        public List<SFormula> caricaFormula(bool pbyWeight)
        {
            List<SFormula> myFormulaStruttura = new List<SFormula>();
            try
            {
                globalVariables.GselectedDbStructure.components.loadComponents();
                string strTemp = "";
                int i = 0;
                Component elementoAnalizzato = null;
                string[] strAppoggiaSplit = this.formula.Split(';');
                // Stops before the last element because the trailing ";" leaves an empty string
                // there: "3;10;7;2.5;" splits into five items and x runs 0 to 3. Even indexes hold
                // a component ID and odd ones its quantity; without the trailing ";", "3;10" only
                // reaches x 0 and gives one entry with no quantity.
                for (int x = 0; x < strAppoggiaSplit.Length - 1; x++)
                {
                    if (x % 2 == 0)
                    {
                        strTemp = strAppoggiaSplit[x];
                        elementoAnalizzato = globalVariables.GselectedDbStructure.components.ItemFromID(long.Parse(strTemp));

                        // Entries are added at an ID and filled at the next quantity, so i, the
                        // index of the current entry, advances only after a quantity is read.
                        myFormulaStruttura.Add(new SFormula());
                        myFormulaStruttura[i].ID = elementoAnalizzato.ID;
                        myFormulaStruttura[i].code = elementoAnalizzato.code;
                        myFormulaStruttura[i].sw = elementoAnalizzato.sw;
                    }
                    else
                    {
                        strTemp = strAppoggiaSplit[x];
                        // Stored quantities may use a comma as the decimal mark. It is turned into
                        // a dot and parsed with _nfi, so the result does not depend on the current
                        // culture.
                        // These four branches convert between the stored unit and the requested
                        // one, using the component's sw as grams per millilitre. For example, with
                        // sw 1.5, a stored 10 ml becomes 15 g, and a stored 15 g becomes 10 ml.
                        // Only qtaG is filled when pbyWeight is true, and only qtaMl when it is
                        // false.
                        if (pbyWeight && this.formulaByWeight)
                            myFormulaStruttura[i].qtaG = double.Parse(strTemp.Replace(",", "."), _nfi);
                        if (pbyWeight && !this.formulaByWeight)
                            myFormulaStruttura[i].qtaG = double.Parse(strTemp.Replace(",", "."), _nfi) * elementoAnalizzato.sw;
                        if (!pbyWeight && this.formulaByWeight)
                            myFormulaStruttura[i].qtaMl = double.Parse(strTemp.Replace(",", "."), _nfi) / elementoAnalizzato.sw;
                        if (!pbyWeight && !this.formulaByWeight)
                            myFormulaStruttura[i].qtaMl = double.Parse(strTemp.Replace(",", "."), _nfi);
                        i++;
                    }
                    strTemp = "";
                }
            }
            catch (Exception err) { throw err; }
            return myFormulaStruttura;
        }
        /// <summary>
        /// Same as the three-argument form with an empty external code, so calling it clears
        /// extCode.
        /// </summary>
        public void salvaFormulaModificata(List<SFormula> myFormulaStruttura, bool byWeight)
        {
            salvaFormulaModificata(myFormulaStruttura, byWeight, "");
        }
        /// <summary>
        /// Rebuilds the formula text from the list and writes it at once through save(true), so the
        /// database comes from the path property. Example: entries (3, qtaG 15) and (7, qtaG 2.5)
        /// with byWeight true give "3;15;7;2.5;". Quantities become text in the current culture; a
        /// comma produced that way is turned into a dot by save and accepted by caricaFormula.
        /// </summary>
        public void salvaFormulaModificata(List<SFormula> myFormulaStruttura, bool byWeight, string pExtCode)
        {
            try
            {
                string strFormula = "";
                for (int i = 0; i < myFormulaStruttura.Count; i++)
                {
                    if (byWeight)
                    {
                        // Assigned inside the loop, so an empty list leaves formulaByWeight as it
                        // was while the formula becomes "".
                        this.formulaByWeight = true;
                        strFormula += myFormulaStruttura[i].ID + ";" + myFormulaStruttura[i].qtaG + ";";
                    }
                    else
                    {
                        this.formulaByWeight = false;
                        strFormula += myFormulaStruttura[i].ID + ";" + myFormulaStruttura[i].qtaMl + ";";
                    }
                }
                this.formula = strFormula;
                // Forced so save writes even when the rebuilt text equals the stored one. The
                // extCode assignment that follows keeps the flag true: an equal value skips
                // checkPropertyChanged, and a different value is itself a change.
                this.isDirty = true;
                this.extCode = pExtCode;
                this.save(true);
            }
            catch (Exception err) { throw err; }
        }
        #endregion

        #region private methods
        private void initializeFields()
        {
            _ID = 0;
            _key1 = string.Empty;
            _key2 = string.Empty;
            _key3 = string.Empty;
            _extCode = string.Empty;
            _sw = 0;
            _color = 0;
            _cost = 0;
            _costByWeight = false;
            _price = 0;
            _priceByWeight = false;
            _unitId = 0;
            _kind = 0;
            _baseId = 0;
            _baseQuantity = 0;
            _baseByWeight = false;
            _formula = string.Empty;
            _formulaByWeight = false;
            _canId = 0;
            _note1 = string.Empty;
            _note2 = string.Empty;
            _note3 = string.Empty;
            _barCode = string.Empty;
            _date = 0;
            _users = 0;
            _flags = 0;
            _isDirty = false;
        }
        /// <summary>
        /// Decides whether a setter stores and notifies. Values arrive boxed, so Equals compares by
        /// value: two strings with the same text, or two longs of 5, count as unchanged. null to
        /// null is unchanged; null to any value is a change.
        /// </summary>
        private bool checkDirty(object oldValue, object newValue)
        {
            bool bIsDirty = false;
            try
            {
                if (oldValue == null)
                {
                    if (newValue != null)
                        bIsDirty = true;
                }
                else
                    bIsDirty = !(oldValue.Equals(newValue));
                return bIsDirty;
            }
            catch (Exception err) { throw err; }
        }
        /// <summary>
        /// Recomputes isDirty from all 26 persisted fields against their snapshot instead of only
        /// setting it, then raises PropertyChanged with the given name. path and tmpTag play no
        /// part, and strings compare by text with !=.
        /// </summary>
        private void checkPropertyChanged(string propName)
        {
            _isDirty = (_ID != _IDOriginal ||
                        _key1 != _key1Original ||
                        _key2 != _key2Original ||
                        _key3 != _key3Original ||
                        _extCode != _extCodeOriginal ||
                        _sw != _swOriginal ||
                        _color != _colorOriginal ||
                        _cost != _costOriginal ||
                        _costByWeight != _costByWeightOriginal ||
                        _price != _priceOriginal ||
                        _priceByWeight != _priceByWeightOriginal ||
                        _unitId != _unitIdOriginal ||
                        _kind != _kindOriginal ||
                        _baseId != _baseIdOriginal ||
                        _baseQuantity != _baseQuantityOriginal ||
                        _baseByWeight != _baseByWeightOriginal ||
                        _formula != _formulaOriginal ||
                        _formulaByWeight != _formulaByWeightOriginal ||
                        _canId != _canIdOriginal ||
                        _note1 != _note1Original ||
                        _note2 != _note2Original ||
                        _note3 != _note3Original ||
                        _date != _dateOriginal ||
                        _users != _usersOriginal ||
                        _flags != _flagsOriginal ||
                        _barCode != _barcodeOriginal);
            if (this.propertyChangedHandler != null)
                propertyChangedHandler(this, new PropertyChangedEventArgs(propName));
        }


        #endregion

        #region INotifyPropertyChanged
        /// <summary>
        /// The add and remove accessors are synchronized on the instance, so concurrent subscribe
        /// and unsubscribe calls cannot lose a handler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.propertyChangedHandler += value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.propertyChangedHandler -=value;
            }
        }
        #endregion

        #region managing parent

        /// <summary>
        /// The parent supplies the fallback for path, and it is the list that CancelEdit removes a
        /// new object from.
        /// </summary>
        internal void setParent(FormulasCollection parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Lets the collection mark an object as already stored (false), so save issues an UPDATE,
        /// or as new (true), so save issues an INSERT.
        /// </summary>
        internal void setNew(bool value)
        {
            _new = value;
        }
        #endregion

        #region presa decisione in merito a un suggerimento di implementare IEditableObject
        /// <summary>
        /// Guards BeginEdit so that only the first call of an edit session takes a snapshot.
        /// </summary>
        private bool _editing;
        /// <summary>
        /// Start of the snapshot of the last stored or edit-start values: checkPropertyChanged
        /// compares against it, CancelEdit restores it, and save and delete use _IDOriginal to find
        /// the row.
        /// </summary>
        private long _IDOriginal;
        private string _key1Original;
        private string _key2Original;
        private string _key3Original;
        private string _extCodeOriginal;
        private float _swOriginal;
        private long _colorOriginal;
        private float _costOriginal;
        private bool _costByWeightOriginal;
        private float _priceOriginal;
        private bool _priceByWeightOriginal;
        private long _unitIdOriginal;
        private long _kindOriginal;
        private long _baseIdOriginal;
        private double _baseQuantityOriginal;
        private bool _baseByWeightOriginal;
        private string _formulaOriginal;
        private bool _formulaByWeightOriginal;
        private long _canIdOriginal;
        private string _note1Original;
        private string _note2Original;
        private string _note3Original;
        private long _dateOriginal;
        private long _usersOriginal;
        private long _flagsOriginal;
        private string _barcodeOriginal;
        private bool _isDirtyOriginal;
        /// <summary>
        /// Set by setParent; null for an object that was never added to a collection.
        /// </summary>
        private FormulasCollection _parent; 
        /// <summary>
        /// True until EndEditIntern runs; it selects INSERT over UPDATE in save, makes delete skip
        /// the statement, and makes CancelEdit remove the object instead of restoring it.
        /// </summary>
        private bool _new;

        /// <summary>
        /// Part of IEditableObject, as used by data-binding controls. Repeated calls keep the first
        /// snapshot until CancelEdit ends the session. Because the snapshot is replaced, unsaved
        /// changes made before the first call stop counting as dirty, and _IDOriginal moves to the
        /// current ID.
        /// </summary>
        public void BeginEdit()
        {
            if (!_editing)
            {
                this.SetOriginals();
                _editing = true;
            }
        }

        /// <summary>
        /// Copies every persisted field and the dirty flag. A field added to the row must also be
        /// added here, in CancelEdit and in checkPropertyChanged to be tracked.
        /// </summary>
        private void SetOriginals()
        {
            _IDOriginal = _ID;
            _key1Original = _key1;
            _key2Original = _key2;
            _key3Original = _key3;
            _extCodeOriginal = _extCode;
            _swOriginal = _sw;
            _colorOriginal = _color;
            _costOriginal = _cost;
            _costByWeightOriginal = _costByWeight;
            _priceOriginal = _price;
            _priceByWeightOriginal = _priceByWeight;
            _unitIdOriginal = _unitId;
            _kindOriginal = _kind;
            _baseIdOriginal = _baseId;
            _baseQuantityOriginal = _baseQuantity;
            _baseByWeightOriginal = _baseByWeight;
            _formulaOriginal = _formula;
            _formulaByWeightOriginal = _formulaByWeight;
            _canIdOriginal = _canId;
            _note1Original = _note1;
            _note2Original = _note2;
            _note3Original = _note3;
            _dateOriginal = _date;
            _usersOriginal = _users;
            _flagsOriginal = _flags;
            _barcodeOriginal = _barCode;
            _isDirtyOriginal = _isDirty;
        }

        /// <summary>
        /// A new object is removed from its parent, which must be set, rather than reset. A stored
        /// object gets every field and the dirty flag back from the snapshot directly, so no
        /// PropertyChanged is raised for the restored values.
        /// </summary>
        public void CancelEdit()
        {
            if (_new)
            {
                _parent.Remove(this);
            }
            else
            {
                _ID = _IDOriginal;
                _key1 = _key1Original;
                _key2 = _key2Original;
                _key3 = _key3Original;
                _extCode = _extCodeOriginal;
                _sw = _swOriginal;
                _color = _colorOriginal;
                _cost = _costOriginal;
                _costByWeight = _costByWeightOriginal;
                _price = _priceOriginal;
                _priceByWeight = _priceByWeightOriginal;
                _unitId = _unitIdOriginal;
                _kind = _kindOriginal;
                _baseId = _baseIdOriginal;
                _baseQuantity = _baseQuantityOriginal;
                _baseByWeight = _baseByWeightOriginal;
                _formula = _formulaOriginal;
                _formulaByWeight = _formulaByWeightOriginal;
                _canId = _canIdOriginal;
                _note1 = _note1Original;
                _note2 = _note2Original;
                _note3 = _note3Original;
                _date = _dateOriginal;
                _users = _usersOriginal;
                _flags = _flagsOriginal;
                _barCode = _barcodeOriginal;
                _isDirty = _isDirtyOriginal;
            }
            _editing = false;
        }

        public void EndEdit()
        {
        }

        /// <summary>
        /// Marks the object as stored, not editing and clean. The stored values become the snapshot.
        /// </summary>
        public void EndEditIntern()
        {
            _new = false;
            _editing = false;
            _isDirty = false;
            // The stored values become the originals that UPDATE and DELETE match.
            SetOriginals();
        }
        #endregion

        #region Base
        /// <summary>
        /// Loads a fresh BasesCollection from the selected database structure on every call, then
        /// searches it by baseId. Callers doing many lookups can pass a loaded collection to the
        /// overload and skip the repeated loads.
        /// </summary>
        public Base GetBase()
        {
            BasesCollection c ;
            try
            {
                c = new BasesCollection();
                c.parent = globalVariables.GselectedDbStructure;
                c.loadBases();
                return GetBase(c);
            }
            catch (Exception errore) { throw errore; }
        }

        public Base GetBase(BasesCollection pBases)
        {
            try
            {
                int pos = 0;
                return GetBase(pBases, out pos);
            }
            catch (Exception errore) { throw errore; }
        }
        /// <summary>
        /// A linear scan with no early exit, so with duplicate IDs the last match wins. When
        /// nothing matches, it returns a new empty Base and position 0, so 0 alone does not mean
        /// the first base matched; Validate tells the two apart.
        /// </summary>
        private Base GetBase(BasesCollection pBases, out int oPos)
        {
            oPos = 0;
            Base found = new Base();
            try
            {
                for (int i = 0; i < pBases.Count; i++)
                {
                    if (this._baseId == pBases[i].ID)
                    {
                        oPos = i;
                        found = pBases[i];
                    }
                }
                return found;
            }
            catch (Exception errore) { throw errore; }
        }

        public string GetBaseDescription()
        {
            try
            {
                return GetBase().description;
            }
            catch (Exception errore) { throw errore; }
        }

        /// <summary>
        /// Description of the matched base, or of the empty Base when baseId is not in the
        /// collection.
        /// </summary>
        public string GetBaseDescription(BasesCollection pBases)
        {
            return GetBase(pBases).description;
        }


        /// <summary>
        /// Any failure while loading or searching is swallowed and reported as false.
        /// </summary>
        public bool SetBaseDescription(string pBaseDesc)
        {
            bool bRet = false;
            BasesCollection myBaseColl;
            try
            {
                myBaseColl = new BasesCollection();
                myBaseColl.parent = globalVariables.GselectedDbStructure;
                myBaseColl.loadBases();
                bRet = SetBaseDescription(pBaseDesc, myBaseColl);
            }
            catch { }
            return bRet;
        }
        /// <summary>
        /// Goes through the baseId setter, so a different ID marks the object dirty and raises
        /// PropertyChanged. Returns false, leaving baseId unchanged, when no description matches.
        /// </summary>
        public bool SetBaseDescription(string pBaseDesc, BasesCollection pBases)
        {
            bool bRet = false;
            try
            {
                // The last base of the collection passed in whose description matches sets baseId.
                for (int i = 0; i < pBases.Count; i++)
                {
                    if (pBases[i].description == pBaseDesc)
                    {
                        this.baseId = pBases[i].ID;
                        bRet = true;
                    }
                }
            }
            catch { }
            return bRet;
        }

        /// <summary>
        /// Position of the base in a freshly loaded collection; see GetBase for why 0 is also the
        /// not-found result.
        /// </summary>
        public int GetBasePosition()
        {
            int pos = 0;
            BasesCollection myBaseColl;
            try
            {
                myBaseColl = new BasesCollection();
                myBaseColl.parent = globalVariables.GselectedDbStructure;
                myBaseColl.loadBases();
                GetBase(myBaseColl, out pos);
                return pos;
            }
            catch (Exception errore) { throw errore; }
        }

        public int GetBasePosition(BasesCollection myBaseColl)
        {
            int pos = 0;
            try
            {
                GetBase(myBaseColl, out pos);
                return pos;
            }
            catch (Exception errore) { throw errore; }
        }

        public bool SetBasePosition(int pBasePos)
        {
            BasesCollection myBaseColl;
            try
            {
                myBaseColl = new BasesCollection();
                myBaseColl.parent = globalVariables.GselectedDbStructure;
                myBaseColl.loadBases();
                return SetBasePosition(pBasePos, myBaseColl);
            }
            catch { return false; }
        }
        /// <summary>
        /// An out-of-range position, or any other failure, returns false and leaves baseId
        /// unchanged; a valid one goes through the baseId setter.
        /// </summary>
        public bool SetBasePosition(int pBasePos, BasesCollection pBases)
        {
            try
            {
                this.baseId = pBases[pBasePos].ID;
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// True only when baseId equals the ID of some base in the collection; setting i to Count
        /// ends the loop at the first match.
        /// </summary>
        public bool Validate(BasesCollection pBases)
        {
            try
            {
                bool retValue = false;
                for (int i = 0; i < pBases.Count; i++)
                {
                    if (this._baseId == pBases[i].ID)
                    {
                        retValue = true;
                        i = pBases.Count;
                    }
                }
                return retValue;
            }
            catch (Exception errore) { throw errore; }
        }
        /// <summary>
        /// Same check against a collection freshly loaded from the selected database structure.
        /// </summary>
        public bool Validate()
        {
            BasesCollection myBaseColl;
            try
            {
                myBaseColl = new BasesCollection();
                myBaseColl.parent = globalVariables.GselectedDbStructure;
                myBaseColl.loadBases();
                return this.Validate(myBaseColl);
            }
            catch (Exception errore) { throw errore; }
        }

        #endregion
        #region SFormula handling
        /// <summary>
        /// Uses a factor of 1, so the quantity is written unscaled.
        /// </summary>
        public string manageComponents(string cod, double quant, ComponentsCollection components)
        {
            return manageComponents(cod, quant, components, 1d);
        }

        public string manageComponents(string cod, double quant, ComponentsCollection components, double dblFactor)
        {
            return manageComponents(cod, quant, components, dblFactor, false);
        }

        /// <summary>
        /// Appends, or with AddHead prepends, one "componentId;quantity;" pair to the formula text
        /// and returns the whole text. An unknown code gets a new component with FirstFreeID, added
        /// to the collection passed in. When cod is empty or quant is not positive, nothing is
        /// added, but the current formula is still returned.
        /// </summary>
        public string manageComponents(string cod, double quant, ComponentsCollection components, double dblFactor, bool AddHead)
        {
            string temp = "";
            if (cod.Length > 0 && quant > 0)
            {
                long compId = 0;
                int pos = components.search(cod);
                if (pos < 0)
                {
                    compId = components.FirstFreeID();
                    components.Add(new Component(compId, cod, cod));
                }
                else
                {
                    compId = components[pos].ID;
                }
                temp += compId + ";";
                if (quant > 0)
                {
                    // The quantity is scaled by dblFactor and formatted in the current culture,
                    // and text longer than 16 characters keeps only its first 16. Example: quant
                    // 2.5 and factor 2 for component 12 add "12;5;".
                    string strTemp = (quant * dblFactor).ToString();
                    temp += (strTemp.Length > 16 ? strTemp.Remove(16) : strTemp) + ";";
                }
                else
                    temp += "0" + ";";
            }
            if (!AddHead)
            {
                // Writes the field directly, so isDirty and PropertyChanged are untouched; isDirty
                // is recomputed only when a tracked setter next changes a value, and save skips an
                // object that is neither new nor dirty.
                this._formula += temp;
            }
            else
            {
                this._formula = temp + this._formula;
            }
            return this._formula;
        }

        /// <summary>
        /// Resolves a base code to an ID, adding a new base with FirstFreeID to the collection when
        /// the code is unknown. It stores that ID and quant times dblFactor straight into the
        /// fields, bypassing the setters. An empty code sets baseId to 0. Example: quant 4 with
        /// factor 0.25 stores a base quantity of 1.
        /// </summary>
        public long manageBases(string code, double quant, BasesCollection bases, double dblFactor)
        {
            long baseId = 0;
            if (code.Length > 0)
            {
                int pos = bases.search(code);
                if (pos < 0)
                {
                    baseId = bases.FirstFreeID();
                    bases.Add(new Base(baseId, code, code));
                }
                else
                {
                    baseId = bases[pos].ID;
                }
            }
            this._baseQuantity = quant * dblFactor;
            this._baseId = baseId;
            return baseId;
        }

        /// <summary>
        /// Passes 0 for pSF1.
        /// </summary>
        public long manageBases(string code, double quant,  float pSw, BasesCollection bases, double dblFactor)
        {
            return manageBases(code, quant, pSw, bases, dblFactor, 0);
        }

        /// <summary>
        /// Like the four-argument overload, but a newly created base also receives pSw and pSF1; an
        /// existing base found by code keeps its own values.
        /// </summary>
        public long manageBases(string code, double quant,  float pSw, BasesCollection bases, double dblFactor, long pSF1)  
        {
            long baseId = 0;
            if (code.Length > 0)
            {
                int pos = bases.search(code);
                if (pos < 0)
                {
                    baseId = bases.FirstFreeID();
                    Base myTemp = new Base(baseId, code, code);
                    myTemp.sw = pSw;
                    myTemp.sf1 = pSF1;
                    bases.Add(myTemp);
                }
                else
                {
                    baseId = bases[pos].ID;
                }
            }
            this._baseQuantity = quant * dblFactor;
            this._baseId = baseId;
            return baseId;
        }
        #endregion
    }
}
