/*
 * Holds one row of the Cans table as an editable, change-notifying object, and loads, inserts,
 * updates and deletes that row by sending SQL text through a shared data-access object. Every
 * tracked property setter goes through checkDirty and then checkPropertyChanged. That second step
 * recomputes the dirty flag by comparing all stored fields with a snapshot taken by BeginEdit,
 * then raises PropertyChanged. load, save and delete finish with EndEditIntern, which clears the
 * new flag and takes a fresh snapshot, so the next UPDATE or DELETE targets the row as now stored.
 * The same snapshot lets CancelEdit restore values, or drop a new record from its parent
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.ComponentModel;

namespace Formula
{
    public class Can : INotifyPropertyChanged, IEditableObject
    {
        #region Variabili private

        /// <summary>
        /// The record's own database path; when null or empty, the path property falls back to the
        /// parent collection's path.
        /// </summary>
        string _path;

        long _ID;
        string _code;
        string _description;
        string _extCode;
        float _capacity;
        float _cost;
        bool _costByWeight;
        float _price;
        bool _priceByWeight;
        long _unitId;
        long _kind;
        float _tare;
        float _bfQuantity;
        bool _bfByWeight;
        bool _bfAll;
        float _fpQuantity;
        bool _fpByWeight;
        bool _fpAll;
        float _height;
        float _width;
        float _minFill;
        float _maxFill;
        long _users;

        long _flags;

        string _barcode;

        /// <summary>
        /// Scratch value exposed by tmpTag; it is never written to the database, never compared for
        /// dirtiness and never raises PropertyChanged.
        /// </summary>
        string _tmpTag;

        /// <summary>
        /// Recomputed by checkPropertyChanged from current versus original values and cleared by
        /// EndEditIntern; save writes only when this or _new is set.
        /// </summary>
        bool _isDirty;
        
        #endregion

        #region Eventi

        /// <summary>
        /// Backing delegate for the PropertyChanged event, reached only through the synchronized
        /// add and remove accessors.
        /// </summary>
        PropertyChangedEventHandler _propertyChanged;

        #endregion

        #region Inizializzazione

        /// <summary>
        /// Runs once before the class is first used, so _nfi is ready before any save builds its
        /// SQL.
        /// </summary>
        static Can()
        {
            // Inizializzazione per la gestione dei punti al posto delle virgole nel parsing dei float nei comandi SQL
            _nfi = new System.Globalization.NumberFormatInfo();
            _nfi.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Chains to the full constructor with zero, empty and false values; the record starts as
        /// new, so its first save inserts it.
        /// </summary>
        public Can()
            : this(
                0,      // ID
                "",     // Code
                "",     // Description
                "",     // Ext Code
                0,           // Capacity
                0,          // Cost
                false,      // Cost by Weight
                0,          // Price
                false,      // Price by Weight
                0,          // Unit Id
                0,          // Kind
                0,          // Tare
                0,          // BF Quantity
                false,      // BF by Weight
                false,      // BF All
                0,          // FP Quantity
                false,      // FP by Weight
                false,      // FP All
                0,          // Height
                0,          // Width
                0,          // Min Fill
                0,          // Max Fill
                0,          // Users
                0           // Flags
                ) { }

        /// <summary>
        /// Crea un istanza di Can, inizializzando il nuovo record al pId e al pCode indicati
        /// </summary>
        /// <param name="pId">Id con il quale inizializzare il nuovo clor</param>
        /// <param name="pCode">Code con il quale inizializzare il nuovo clor</param>
        /// <param name="pDescription">Description con il quale inizializzare il nuovo clor</param>
        public Can(long pId, string pCode, string pDescription)
            : this(
                pId,    // Id
                pCode,  // code
                pDescription,        // description
                "",      // extended code
                0,           // Capacity
                0,          // Cost
                false,      // Cost by Weight
                0,          // Price
                false,      // Price by Weight
                0,          // Unit Id
                0,          // Kind
                0,          // Tare
                0,          // BF Quantity
                false,      // BF by Weight
                false,      // BF All
                0,          // FP Quantity
                false,      // FP by Weight
                false,      // FP All
                0,          // Height
                0,          // Width
                0,          // Min Fill
                0,          // Max Fill
                0,          // Users
                0           // Flags
                ) { }

        /// <summary>
        /// Crea un'istanza di Can, inizializzando il nuovo record ai valori indicati
        /// </summary>
        /// <param name="ID">Id con il quale inizializzare il nuovo clor</param>
        /// <param name="code">Code con il quale inizializzare il nuovo clor</param>
        /// <param name="description">Description con il quale inizializzare il nuovo clor</param>
        /// <param name="extCode">Tingacolor code con il quale inizializzare il nuovo clor</param>
        /// <param name="capacity">Capacity con il quale inizializzare il nuovo clor</param>
        /// <param name="cost">Cost con il quale inizializzare il nuovo clor</param>
        /// <param name="costByWeight">Cost By Weight con il quale inizializzare il nuovo clor</param>
        /// <param name="price">Price con il quale inizializzare il nuovo clor</param>
        /// <param name="priceByWeight">Price By Weight con il quale inizializzare il nuovo clor</param>
        /// <param name="unitId">Unit Id con il quale inizializzare il nuovo clor</param>
        /// <param name="kind">Kind con il quale inizializzare il nuovo clor</param>
        /// <param name="tare">Tare con il quale inizializzare il nuovo clor</param>
        /// <param name="bfQuantity">BF Quantity con il quale inizializzare il nuovo clor</param>
        /// <param name="bfByWeight">BF By Weight con il quale inizializzare il nuovo clor</param>
        /// <param name="bfAll">BF All con il quale inizializzare il nuovo clor</param>
        /// <param name="fpQuantity">FP Quantity con il quale inizializzare il nuovo clor</param>
        /// <param name="fpByWeight">FP By Weight con il quale inizializzare il nuovo clor</param>
        /// <param name="fpAll">FP All con il quale inizializzare il nuovo clor</param>
        /// <param name="height">Height con il quale inizializzare il nuovo clor</param>
        /// <param name="width">Width con il quale inizializzare il nuovo clor</param>
        /// <param name="minFill">Min Fill con il quale inizializzare il nuovo clor</param>
        /// <param name="maxFill">Max Fill con il quale inizializzare il nuovo clor</param>
        /// <param name="users">Users con il quale inizializzare il nuovo clor</param>
        /// <param name="flags">Flags con il quale inizializzare il nuovo clor</param>
        public Can(long ID, string code, string description, string extCode, float capacity, float cost, bool costByWeight, float price, bool priceByWeight,
            long unitId, long kind, float tare, float bfQuantity, bool bfByWeight, bool bfAll, float fpQuantity, bool fpByWeight, bool fpAll,
            float height, float width, float minFill, float maxFill, long users, long flags)
        {
            // Originals are not set here, so until a snapshot is taken they hold defaults (zero,
            // false, null strings), and any tracked property change marks the record dirty.
            _ID = ID;
            _code = code;
            _description = description;
            _extCode = extCode;
            _capacity = capacity;
            _cost = cost;
            _costByWeight = costByWeight;
            _price = price;
            _priceByWeight = priceByWeight;
            _unitId = unitId;
            _kind = kind;
            _tare = tare;

            _bfQuantity = bfQuantity;
            _bfByWeight = bfByWeight;
            _bfAll = bfAll;
            _fpQuantity = fpQuantity;
            _fpByWeight = fpByWeight;
            _fpAll = fpAll;

            _height = height;
            _width = width;
            _minFill = minFill;
            _maxFill = maxFill;
            _users = users;

            _flags = flags;

            _isDirty = false;
            _editing = false;
            // A constructed record is new: save will INSERT it, and CancelEdit will remove it from
            // its parent collection instead of restoring values.
            _new = true;
            // Barcode has no constructor parameter and always starts empty.
            _barcode = "";
        }

        #endregion

        #region Proprieta pubbliche
        
        /// <summary>
        /// Path del database
        /// </summary>
        public string path
        {
            get
            {
                // A null or empty own path defers to the parent collection's path; with no parent,
                // the null or empty value is returned as is.
                if (_path == "" || _path == null)
                {
                    if (_parent != null) return _parent.path;
                }

                return _path;
            }
            set { _path = value; }
        }
        /// <summary>
        /// Indica se non sono state salvate le modifiche
        /// </summary>
        public bool isDirty
        {
            get { return _isDirty; }
            // Assigning directly skips the comparison in checkPropertyChanged; the next tracked
            // property change recomputes the flag from the snapshot.
            set { _isDirty = value; }
        }
        /// <summary>
        /// Messaggio di dati modificati
        /// </summary>
        public string isDirtyMessage
        {
            get
            {
                // Empty when there are no unsaved changes, otherwise a fixed message for display.
                if (_isDirty == false)
                    return string.Empty;

                return "CAN NOT SAVED";
            }
        }
        /// <summary>
        /// Messaggio di stato per presentazione in StatusBar
        /// </summary>
        public string statusMessage
        {
            get
            {
                // Example: dirty, ID 7, code "A1", description "Red" gives "(*) 7 - A1 - Red";
                // when clean the "(*) " prefix is omitted.
                string temp = _isDirty ? "(*) " : string.Empty;

                temp = temp + _ID + " - " + _code + " - " + _description;

                return temp;
            }
        }
        public long ID
        {
            get
            { return _ID; }
            set
            {
                try
                {
                    // Same pattern in every tracked setter: checkDirty skips equal values, so
                    // assigning the current value raises no event; a real change is stored, then
                    // checkPropertyChanged recomputes the dirty flag over all fields.
                    if (checkDirty(_ID, value))
                    {
                        // Changing ID does not move the database row until save, whose UPDATE
                        // still locates the row by the snapshot ID.
                        _ID = value;
                        checkPropertyChanged("ID");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public string code
        {
            get
            { return _code; }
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
                { throw ex; }
            }
        }
        public string description
        {
            get
            { return _description; }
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
                { throw ex; }
            }
        }
        public string extCode
        {
            get
            { return _extCode; }
            set
            {
                try
                {
                    if (checkDirty(_extCode, value))
                    {
                        _extCode = value;
                        checkPropertyChanged("extCode");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        
        public float capacity
        {
            get
            { return _capacity; }
            set
            {
                try
                {
                    // Values arrive boxed in checkDirty, so floats compare exactly; 1.5 replacing
                    // 1.5 is ignored, and 1.50001 counts as a change.
                    if (checkDirty(_capacity, value))
                    {
                        _capacity = value;
                        checkPropertyChanged("capacity");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public float cost
        {
            get
            { return _cost; }
            set
            {
                try
                {
                    if (checkDirty(_cost, value))
                    {
                        _cost = value;
                        checkPropertyChanged("cost");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public bool costByWeight
        {
            get
            { return _costByWeight; }
            set
            {
                try
                {
                    if (checkDirty(_costByWeight, value))
                    {
                        _costByWeight = value;
                        checkPropertyChanged("costByWeight");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public float price
        {
            get
            { return _price; }
            set
            {
                try
                {
                    if (checkDirty(_price, value))
                    {
                        _price = value;
                        checkPropertyChanged("price");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public bool priceByWeight
        {
            get
            { return _priceByWeight; }
            set
            {
                try
                {
                    if (checkDirty(_priceByWeight, value))
                    {
                        _priceByWeight = value;
                        checkPropertyChanged("priceByWeight");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public long unitId
        {
            get
            { return _unitId; }
            set
            {
                try
                {
                    if (checkDirty(_unitId, value))
                    {
                        _unitId = value;
                        checkPropertyChanged("unitId");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public long kind
        {
            get
            { return _kind; }
            set
            {
                try
                {
                    if (checkDirty(_kind, value))
                    {
                        _kind = value;
                        checkPropertyChanged("kind");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public float tare
        {
            get
            { return _tare; }
            set
            {
                try
                {
                    if (checkDirty(_tare, value))
                    {
                        _tare = value;
                        checkPropertyChanged("tare");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public float bfQuantity
        {
            get
            { return _bfQuantity; }
            set
            {
                try
                {
                    if (checkDirty(_bfQuantity, value))
                    {
                        _bfQuantity = value;
                        checkPropertyChanged("bfQuantity");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public bool bfByWeight
        {
            get
            { return _bfByWeight; }
            set
            {
                try
                {
                    if (checkDirty(_bfByWeight, value))
                    {
                        _bfByWeight = value;
                        checkPropertyChanged("bfByWeight");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public bool bfAll
        {
            get
            { return _bfAll; }
            set
            {
                try
                {
                    if (checkDirty(_bfAll, value))
                    {
                        _bfAll = value;
                        checkPropertyChanged("bfAll");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public float fpQuantity
        {
            get
            { return _fpQuantity; }
            set
            {
                try
                {
                    if (checkDirty(_fpQuantity, value))
                    {
                        _fpQuantity = value;
                        checkPropertyChanged("fpQuantity");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public bool fpByWeight
        {
            get
            { return _fpByWeight; }
            set
            {
                try
                {
                    if (checkDirty(_fpByWeight, value))
                    {
                        _fpByWeight = value;
                        checkPropertyChanged("fpByWeight");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public bool fpAll
        {
            get
            { return _fpAll; }
            set
            {
                try
                {
                    if (checkDirty(_fpAll, value))
                    {
                        _fpAll = value;
                        checkPropertyChanged("fpAll");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public float height
        {
            get
            { return _height; }
            set
            {
                try
                {
                    if (checkDirty(_height, value))
                    {
                        _height = value;
                        checkPropertyChanged("height");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public float width
        {
            get
            { return _width; }
            set
            {
                try
                {
                    if (checkDirty(_width, value))
                    {
                        _width = value;
                        checkPropertyChanged("width");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public float minFill
        {
            get
            { return _minFill; }
            set
            {
                try
                {
                    if (checkDirty(_minFill, value))
                    {
                        _minFill = value;
                        checkPropertyChanged("minFill");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public float maxFill
        {
            get
            { return _maxFill; }
            set
            {
                try
                {
                    if (checkDirty(_maxFill, value))
                    {
                        _maxFill = value;
                        checkPropertyChanged("maxFill");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public long users
        {
            get
            { return _users; }
            set
            {
                try
                {
                    if (checkDirty(_users, value))
                    {
                        _users = value;
                        checkPropertyChanged("users");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public long flags
        {
            get
            { return _flags; }
            set
            {
                try
                {
                    if (checkDirty(_flags, value))
                    {
                        _flags = value;
                        checkPropertyChanged("flags");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        public string barcode
        {
            get
            { return _barcode; }
            set
            {
                try
                {
                    if (checkDirty(_barcode, value))
                    {
                        _barcode = value;
                        checkPropertyChanged("barcode");
                    }
                }
                catch (Exception ex)
                { throw ex; }
            }
        }

        public string tmpTag
        {
            get
            { return _tmpTag; }
            set
            {
                try
                {
                    // Assigned directly, without checkDirty or checkPropertyChanged, so it never
                    // affects isDirty.
                    _tmpTag = value;
                }
                catch (Exception ex)
                { throw ex; }
            }
        }
        #endregion

        #region Variabili
        /// <summary>
        /// Formats floats with a point regardless of the current culture; under a culture that
        /// writes 1,5 for one and a half, ToString(_nfi) gives 1.5, which the SQL text needs.
        /// </summary>
        static public System.Globalization.NumberFormatInfo _nfi;

        #endregion
 
        #region metodi pubblici

        /// <summary>
        /// Carica il record del database di tipo Cans corrispondente all'Id indicato come parametro
        /// </summary>
        /// <param name="ID">ID del cloruo da carica re dal database</param>
        public void load(long ID)
        {
            // The long ID is concatenated as plain digits; for example, 42 gives "SELECT Cans.*
            // FROM Cans WHERE ID=42".
            string cmdString = "SELECT Cans.* FROM Cans WHERE ID=" + ID;

            // Points the shared data-access object at this record's database before querying,
            // because the same object in globalVariables is used for every database access.
            globalVariables.GdataAccess.setDbPath(path);

            WithNullDataReader myReader = globalVariables.GdataAccess.restituisciDataReader(cmdString);

            // Only the first matching row is read; if none matches, the fields keep their values
            // and no snapshot is taken.
            if (myReader.Read())
            {
                // Columns are read by ordinal, so the table's column order must match this
                // sequence; integer columns are read with GetInt32 and widened to long.
                _ID = myReader.GetInt32(0);
                _code = myReader[1].ToString();
                _description = myReader[2].ToString();
                _extCode = myReader[3].ToString();

                _capacity = myReader.GetFloat(4);
                _cost = myReader.GetFloat(5);
                _costByWeight = myReader.GetBoolean(6);
                _price = myReader.GetFloat(7);
                _priceByWeight = myReader.GetBoolean(8);
                _unitId = myReader.GetInt32(9);
                _kind = myReader.GetInt32(10);
                _tare = myReader.GetFloat(11);

                _bfQuantity = myReader.GetFloat(12);
                _bfByWeight = myReader.GetBoolean(13);
                _bfAll = myReader.GetBoolean(14);
                _fpQuantity = myReader.GetFloat(15);
                _fpByWeight = myReader.GetBoolean(16);
                _fpAll = myReader.GetBoolean(17);

                _height = myReader.GetFloat(18);
                _width = myReader.GetFloat(19);
                _minFill = myReader.GetFloat(20);
                _maxFill = myReader.GetFloat(21);
                _users = myReader.GetInt32(22);

                _flags = myReader.GetInt32(23);

                try
                {
                    // Ordinal 24 holds the barcode. If reading it fails, the barcode becomes
                    // empty, the reader is closed, and a BarCode text column is added to the table
                    // so later loads and saves find it.
                    _barcode = myReader[24].ToString();
                }
                catch
                {
                    _barcode = "";
                    myReader.Close();

                    globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Cans] ADD COLUMN [BarCode] NVARCHAR(255)");
                }

                // Loaded values become the snapshot and the record counts as stored and clean, so
                // a later save runs UPDATE rather than INSERT.
                EndEditIntern();
            }

            myReader.Close();
        }
        /// <summary>
        /// Salva il record corrente in una tabella di tipo Cans nel database corrispondente al parametro path
        /// </summary>
        public void save()
        {
            try
            {
                // When the barcode license flag is off, the barcode is emptied before anything is
                // written; this runs ahead of the dirty check, so it happens even when save writes
                // nothing.
                if (!globalVariables.Glicense.GetFlag(HERO_License.SoftwareLicenses.E_TintWiseLabLicenseFlags.cbe_TintWiseLabLicenseFlags_Barcode)) _barcode = "";


                // Nothing is sent when the record is both stored and clean, so repeated saves
                // without edits cost no database call.
                if (_isDirty || _new)
                {
                    string strCmd;

                    if (_new == true)
                    {
                        // Single quotes in text are doubled, so it's becomes 'it''s'; floats go
                        // through _nfi for a point separator, and booleans are concatenated as
                        // True or False.
                        strCmd = "INSERT INTO Cans ([ID], [Code], [Description], [Ext_Code], [Capacity], [Cost], [Cost_byWeight], [Price], [Price_byWeight], [Unit_ID], [Kind], [Tare], [BF_Quantity], [BF_byWeight], [BF_All], [FP_Quantity], [FP_byWeight], [FP_All], [Height], [Width], [Min_Fill], [Max_Fill], [Users], [Flags], [BarCode]) VALUES(" +
                                _ID + ", '" + 
                                _code.Replace("'","''") + "', '" +
                                _description.Replace("'", "''") + "', '" +
                                _extCode.Replace("'", "''") + "'," +
                                _capacity.ToString(_nfi)  + ", " +
                                _cost.ToString(_nfi) + ", " +
                                _costByWeight + ", " +
                                _price.ToString(_nfi) + ", " +
                                _priceByWeight + ", " +
                                _unitId + ", " +
                                _kind + ", " +
                                _tare.ToString(_nfi) + ", " +
                                _bfQuantity.ToString().Replace(",", ".") + ", " +
                                _bfByWeight + ", " +
                                _bfAll + ", " +
                                _fpQuantity.ToString(_nfi) + ", " +
                                _fpByWeight + ", " +
                                _fpAll + ", " +
                                _height.ToString(_nfi) + ", " +
                                _width.ToString(_nfi) + ", " +
                                _minFill.ToString(_nfi) + ", " +
                                _maxFill.ToString(_nfi) + ", " +
                                _users  + ", " +
                                _flags + 
                                ", '" + _barcode.Replace("'", "''") + "'" +
                                ");";
                    }
                    else
                    {
                        // The WHERE clause uses the ID from the snapshot that BeginEdit, load and
                        // save take, so the row can be found even when the ID itself was edited.
                        strCmd = "UPDATE Cans SET " +
                                " [ID]=" + _ID +
                                ", [Code]='" + _code.Replace("'", "''") + "'" +
                                ", [Description]='" + _description.Replace("'", "''") + "'" +
                                ", [Ext_Code]='" + _extCode.Replace("'", "''") + "'" +
                                ", [Capacity]=" + _capacity.ToString(_nfi) +
                                ", [Cost]=" + _cost.ToString(_nfi) +
                                ", [Cost_byWeight]=" + _costByWeight +
                                ", [Price]=" + _price.ToString(_nfi) +
                                ", [Price_byWeight]=" + _priceByWeight +
                                ", [Unit_ID]=" + _unitId +
                                ", [Kind]=" + _kind +
                                ", [Tare]=" + _tare.ToString(_nfi) +
                                ", [BF_Quantity]=" + _bfQuantity.ToString(_nfi) +
                                ", [BF_byWeight]=" + _bfByWeight +
                                ", [BF_All]=" + _bfAll +
                                ", [FP_Quantity]=" + _fpQuantity.ToString(_nfi) +
                                ", [FP_byWeight]=" + _fpByWeight +
                                ", [FP_All]=" + _fpAll +
                                ", [Height]=" + _height.ToString(_nfi) +
                                ", [Width]=" + _width.ToString(_nfi) +
                                ", [Min_Fill]=" + _minFill.ToString(_nfi) +
                                ", [Max_Fill]=" + _maxFill.ToString(_nfi) +
                                ", [Users]=" + _users.ToString() +
                                ", [Flags]=" + _flags.ToString() +
                                ", [BarCode]='" + _barcode.Replace("'", "''") + "'" +
                                " WHERE [ID]=" + _IDOriginal;
                    }

                    // Like load and delete, the write goes to this record's database.
                    globalVariables.GdataAccess.setDbPath(path);
                    // The statement runs on the database selected just above; any failure
                    // propagates to the caller before the snapshot is refreshed, so the record
                    // stays dirty or new.
                    globalVariables.GdataAccess.eseguiNonQuery(strCmd);

                    // The saved values become the snapshot, so a later UPDATE or DELETE matches
                    // the ID just written, and the record is no longer treated as new.
                    EndEditIntern();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Cancella il record corrente del database di tipo Cans corrispondente al parametro path
        /// </summary>
        public void delete()
        {
            try
            {
                // Deletes by the snapshot ID, so an unsaved ID edit does not change which row is
                // removed; loaded as 5 then set to 9, row 5 is deleted.
                string strCmd = "DELETE * FROM Cans WHERE [ID]=" + _IDOriginal;

                globalVariables.GdataAccess.setDbPath(path);
                globalVariables.GdataAccess.eseguiNonQuery(strCmd);

                // The object remains with _new cleared and its current values as snapshot, so a
                // later save on it would run UPDATE rather than INSERT.
                EndEditIntern();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region metodi privati

        /// <summary>
        /// Inizializza i parametri di formula a valori 0, string.Empty e false
        /// </summary>
        private void initializeFields()
        {
            // Resets values and the dirty flag only; originals, _new, _editing, path and parent
            // are left as they were.
            _ID = 0;
            _code = string.Empty;
            _description = string.Empty;
            _extCode = string.Empty;
            _capacity = 0;
            _cost = 0;
            _costByWeight = false;
            _price = 0;
            _priceByWeight = false;
            _unitId = 0;
            _kind = 0;
            _tare = 0;

            _bfQuantity = 0;
            _bfByWeight = false;
            _bfAll = false;
            _fpQuantity = 0;
            _fpByWeight = false;
            _fpAll = false;

            _height = 0;
            _width = 0;
            _minFill = 0;
            _maxFill = 0;
            _users = 0;

            _flags = 0;
            _barcode = "";

            _isDirty = false;
        }
        /// <summary>
        /// Metodo di utility
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        private bool checkDirty(object oldValue, object newValue)
        {
            // Decides whether a setter proceeds: a null old value counts as changed only if the
            // new one is non-null; otherwise Equals decides, so strings compare by content.
            bool rVal = false;

            try
            {
                if (oldValue == null)
                {
                    // Example: old null, new "" returns true; old null, new null returns false.
                    if (newValue != null) rVal = true;
                }
                else rVal = (!oldValue.Equals(newValue));

                return rVal;
            }
            catch (Exception ex)
            { throw ex; }
        }
        /// <summary>
        /// Verifica se qualcuna delle proprietà della formula è stato modificata e in caso richiama l'evento checkPropertyChanged
        /// </summary>
        /// <param name="propName"></param>
        private void checkPropertyChanged(string propName)
        {
            // Compares every stored field with its snapshot, so an edit that is set back clears
            // the flag again: capacity 5 to 6 marks dirty, then 6 to 5 clears it if nothing else
            // differs.
            _isDirty = _ID != _IDOriginal ||
                       _code != _codeOriginal ||
                       _description != _descriptionOriginal ||
                       _extCode != _extCodeOriginal ||
                       _capacity != _capacityOriginal ||
                       _cost != _costOriginal ||
                       _costByWeight != _costByWeightOriginal ||
                       _price != _priceOriginal ||
                       _priceByWeight != _priceByWeightOriginal ||
                       _unitId != _unitIdOriginal ||
                       _kind != _kindOriginal ||
                       _tare != _tareOriginal ||
                       _bfQuantity != _bfQuantityOriginal ||
                       _bfByWeight != _bfByWeightOriginal ||
                       _bfAll != _bfAllOriginal ||
                       _fpQuantity != _fpQuantityOriginal ||
                       _fpByWeight != _fpByWeightOriginal ||
                       _fpAll != _fpAllOriginal ||
                       _height != _heightOriginal ||
                       _width != _widthOriginal ||
                       _minFill != _minFillOriginal ||
                       _maxFill != _maxFillOriginal ||
                       _users != _usersOriginal ||
                       _flags != _flagsOriginal ||
                       _barcode != _barcodeOriginal;

            // Raised after the flag is updated, so handlers reading isDirty, isDirtyMessage or
            // statusMessage already see the new state.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #endregion

        #region Eventi

        /// <summary>
        /// Evento genete quando una formula viene modificata
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized makes each accessor lock the instance, so concurrent subscribe and
            // unsubscribe calls on one record run one at a time.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _propertyChanged += value;
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _propertyChanged -= value;
            }
        }

        #endregion

        #region Implementazione di IEditableObject
        /// <summary>
        /// True between BeginEdit and CancelEdit or EndEditIntern; while set, further BeginEdit
        /// calls keep the existing snapshot.
        /// </summary>
        bool _editing;
        /// <summary>
        /// Snapshot fields serve three uses: the dirty comparison, the values CancelEdit restores,
        /// and the ID matched by UPDATE and DELETE.
        /// </summary>
        long _IDOriginal;
        string _codeOriginal;
        string _descriptionOriginal;
        string _extCodeOriginal;
        float _capacityOriginal;
        float _costOriginal;
        bool _costByWeightOriginal;
        float _priceOriginal;
        bool _priceByWeightOriginal;
        long _unitIdOriginal;
        long _kindOriginal;
        float _tareOriginal;
        float _bfQuantityOriginal;
        bool _bfByWeightOriginal;
        bool _bfAllOriginal;
        float _fpQuantityOriginal;
        bool _fpByWeightOriginal;
        bool _fpAllOriginal;
        float _heightOriginal;
        float _widthOriginal;
        float _minFillOriginal;
        float _maxFillOriginal;
        long _usersOriginal;
        long _flagsOriginal;
        string _barcodeOriginal;

        /// <summary>
        /// Restored by CancelEdit, so cancelling returns the flag to what it was when the edit
        /// began.
        /// </summary>
        bool _isDirtyOriginal;
        /// <summary>
        /// Set through setParent; supplies the fallback database path and is the collection a
        /// cancelled new record is removed from.
        /// </summary>
        CansCollection _parent;
        /// <summary>
        /// Chooses INSERT over UPDATE in save; cleared by EndEditIntern after any load, save or
        /// delete.
        /// </summary>
        bool _new;

        public void BeginEdit()
        {
            // Nested BeginEdit calls leave the first snapshot in place, so CancelEdit returns to
            // the state before the outermost edit.
            if (!_editing)
            {
                _IDOriginal = _ID;
                _codeOriginal = _code;
                _descriptionOriginal = _description;
                _extCodeOriginal = _extCode;
                _capacityOriginal = _capacity;
                _costOriginal = _cost;
                _costByWeightOriginal = _costByWeight;
                _priceOriginal = _price;
                _priceByWeightOriginal = _priceByWeight;
                _unitIdOriginal = _unitId;
                _kindOriginal = _kind;
                _tareOriginal = _tare;
                _bfQuantityOriginal = _bfQuantity;
                _bfByWeightOriginal = _bfByWeight;
                _bfAllOriginal = _bfAll;
                _fpQuantityOriginal = _fpQuantity;
                _fpByWeightOriginal = _fpByWeight;
                _fpAllOriginal = _fpAll;
                _heightOriginal = _height;
                _widthOriginal = _width;
                _minFillOriginal = _minFill;
                _maxFillOriginal = _maxFill;
                _usersOriginal = _users;
                _flagsOriginal = _flags;
                _barcodeOriginal = _barcode;

                _isDirtyOriginal = _isDirty;
                _editing = true;
            }
        }

        public void CancelEdit()
        {

            // A new record is removed from its parent collection rather than restored, since it
            // has no stored values to go back to.
            if (_new)
            {
                _parent.Remove(this);
            }
            else
            {
                // Restores every tracked field from the snapshot; no PropertyChanged is raised for
                // the restored values.
                _ID = _IDOriginal;
                _code = _codeOriginal;
                _description = _descriptionOriginal;
                _extCode = _extCodeOriginal;
                _capacity = _capacityOriginal;
                _cost = _costOriginal;
                _costByWeight = _costByWeightOriginal;
                _price = _priceOriginal;
                _priceByWeight = _priceByWeightOriginal;
                _unitId = _unitIdOriginal;
                _kind = _kindOriginal;
                _tare = _tareOriginal;
                _bfQuantity = _bfQuantityOriginal;
                _bfByWeight = _bfByWeightOriginal;
                _bfAll = _bfAllOriginal;
                _fpQuantity = _fpQuantityOriginal;
                _fpByWeight = _fpByWeightOriginal;
                _fpAll = _fpAllOriginal;
                _height = _heightOriginal;
                _width = _widthOriginal;
                _minFill = _minFillOriginal;
                _maxFill = _maxFillOriginal;
                _users = _usersOriginal;
                _flags = _flagsOriginal;
                _barcode = _barcodeOriginal;

                _isDirty = _isDirtyOriginal;
            }
            // Clearing the flag lets the next BeginEdit take a fresh snapshot.
            _editing = false;
        }

        public void EndEdit()
        {
        }
        #endregion

        /// <summary>
        /// Parent link used by path and CancelEdit; with none set, path returns only the own value.
        /// </summary>
        internal void setParent(CansCollection parent)
        {
            _parent = parent;
        }
        /// <summary>
        /// Lets the owning collection mark a record as stored or new, which decides whether save
        /// inserts or updates.
        /// </summary>
        internal void setNew(bool value)
        {
            _new = value;
        }
        public void EndEditIntern()
        {
            // Clearing _editing first forces the following BeginEdit to take a new snapshot even
            // if an edit was in progress.
            _new = false;
            _editing = false;
            // The stored values become the originals that UPDATE and DELETE match.
            BeginEdit();
            // Left not editing, so the next BeginEdit from a binding snapshots again instead of
            // being skipped.
            _editing = false;
            // Set after the snapshot, since current and original values are now equal and the
            // record matches the database.
            _isDirty = false;

        }
    }
}
