/*
 * Represents one row of the Cans_Ass table, which pairs a can ID with a base ID and adds cost,
 * price, unit, two quantity groups (BF and FP), users, flags and a barcode. It reads, inserts,
 * updates and deletes that row through globalVariables.GdataAccess, with the SQL built as text.
 * Most setters pass through checkDirty and checkPropertyChanged, which recompute _isDirty against
 * a snapshot held in the "Original" fields and raise PropertyChanged. BeginEdit fills the snapshot
 * and EndEditIntern refreshes it after a successful load, save or delete. CancelEdit restores the
 * snapshot, or removes a new object from its parent CansAssCollection. SETifISbaseQuantity picks
 * which quantity group save writes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Formula
{
    // Questa classe dovrebbe essere solo per l'associazione di lavorazioni a prodotto.
    // Per fare questo uso la tabella degli imballi e delle selezioni.

    // Ma cosa succede se anche il packaging usa questa tabella?
    // Infatti è così... come facciamo a dire se è un'associazione o un imballo?
    // Si può dire se Base_ID = 0 allora è un imballo stando attenti a renderlo impossibile per l'associazione in tabella (si spera sia identificativo)
    public class CansAss : INotifyPropertyChanged, IEditableObject
    {
        // membri privati usati per la classe
        private string _path;
        /// <summary>
        /// Together with _baseID this is the row key. load selects by the pair, and the UPDATE and
        /// DELETE statements match on the snapshot copies of the pair. Validate accepts a base ID
        /// of 0 without a base lookup, and delete also matches NULL for it.
        /// </summary>
        private long _canID;
        private long _baseID;
        /// <summary>
        /// Every insert and update writes cost and price, with their ByWeight flags, unchanged,
        /// whichever quantity group is active.
        /// </summary>
        private float _cost;
        private bool _costByWeight;
        private float _price;
        private bool _priceByWeight;
        private long _unitId;
        /// <summary>
        /// The BF fields (quantity, by-weight, all) and the FP fields below form two groups.
        /// SETifISbaseQuantity chooses between them from the two quantities. save stores only the
        /// chosen group's quantity and All flag, and writes 0 and false for the other group. Both
        /// by-weight flags are stored in either case.
        /// </summary>
        private float _bfQuantity;
        private bool _bfByWeight;
        private bool _bfAll;
        private float _fpQuantity;
        private bool _fpByWeight;
        private bool _fpAll;
        /// <summary>
        /// Users and flags take no part in mode selection or validation. They are copied to and
        /// from the table and counted in the dirty check.
        /// </summary>
        private long _users;
        private long _flags;
        private string _barcode;
        /// <summary>
        /// Derived flag: true means the BF group is the one stored, false means the FP group is.
        /// The constructors, load and the bfQuantity and fpQuantity setters recompute it, so a
        /// value set directly lasts only until one of those runs.
        /// </summary>
        private bool _ISbaseQuantity;
        private bool _ISfinishProduct;

#region tmp vari

        // variabili di controllo colore per la trasparenza e inidicatori al volo
        private bool _isDirty;  // usata principalmente per sapere se salvare
        private bool _fpByVolume;
        private bool _bfByVolume;

        // variabile di controllo per alcune proprietà
        private string _tmpTag;

#endregion

        // questo è l'evento che viene sollevato ad ogni cambiamento
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Questa classe abilita la formattazione propria a seconda della regione USA o EU
        /// </summary>
        public static System.Globalization.NumberFormatInfo _nfi = new System.Globalization.NumberFormatInfo();
        // questo è il membro privato della collezione che riesce a svalidare l'ultima correzione all'oggetto
        private long _canIDOriginal;
        /// <summary>
        /// With _canIDOriginal above, this holds the key the row had when the snapshot was taken.
        /// UPDATE and DELETE search by these copies, so the stored row is still found after canID
        /// or baseID change in memory.
        /// </summary>
        private long _baseIDOriginal;
        /// <summary>
        /// The remaining Original fields mirror each data field. They start at their type defaults
        /// (0, false, null) and get real values only when BeginEdit runs, either directly or
        /// through EndEditIntern.
        /// </summary>
        private float _costOriginal;
        private bool _costByWeightOriginal;
        private float _priceOriginal;
        private bool _priceByWeightOriginal;
        private long _unitIdOriginal;
        private float _bfQuantityOriginal;
        private bool _bfByWeightOriginal;
        private bool _bfAllOriginal;
        private float _fpQuantityOriginal;
        private bool _fpByWeightOriginal;
        private bool _fpAllOriginal;
        private long _usersOriginal;
        private long _flagsOriginal;
        private string _barcodeOriginal;
        /// <summary>
        /// CancelEdit restores this into _isDirty, so cancelling brings back the dirty state the
        /// object had when the snapshot was taken.
        /// </summary>
        private bool _isDirtyOriginal;
        /// <summary>
        /// True between BeginEdit and CancelEdit or EndEditIntern. While it is set, further
        /// BeginEdit calls leave the snapshot as it is.
        /// </summary>
        private bool _editing;
        private bool _ISbaseQuantityOriginal;
        private bool _ISfinishProductOriginal;
        /// <summary>
        /// Set through setParent. path falls back to the parent's path, and CancelEdit on a new
        /// object removes it from this collection, so a new object needs a parent before
        /// CancelEdit.
        /// </summary>
        private CansAssCollection _parent;
        // flag per capire se è un oggetto vecchio o nuovo
        bool _new;

        // static contructor per alcuni membri statici (che valgono per tutte le istanze della classe)
        static CansAss()
        {
            // Every instance shares this format and uses it for the float values in the SQL text,
            // so the decimal separator is a dot under any culture: 2.5f becomes "2.5" rather than
            // "2,5". The field is public and static, so changing it alters the SQL of all
            // instances.
            _nfi.NumberDecimalSeparator = ".";
        }

        // costruttore
        public CansAss()
            : this(0, 0, 0.0f, false, 0.0f, false, 0, 0.0f, false, false, 0.0f, false, false, 0, 0)
        {
        }

        /// <summary>
        /// Shortcut for a row with only its key set. Every other value is zero or false and the
        /// barcode is empty, as in the parameterless constructor.
        /// </summary>
        public CansAss(long pCanId, long pBaseId)
            : this(pCanId, pBaseId, 0.0f, false, 0.0f, false, 0, 0.0f, false, false, 0.0f, false, false, 0, 0)
        {
        }

        public CansAss(long canId, long baseId, float cost, bool costByWeight, float price, bool priceByWeight, long unitId, float bfQuantity, bool bfByWeight, bool bfAll, float fpQuantity, bool fpByWeight, bool fpAll, long users, long flags)
            : this(canId, baseId, cost, costByWeight, price, priceByWeight, unitId, bfQuantity, bfByWeight, bfAll, fpQuantity, fpByWeight, fpAll, users, flags, "")
        {}

        /// <summary>
        /// Every constructor ends here. The Original snapshot is not filled, so until BeginEdit,
        /// load or save runs, the dirty check compares against type defaults. For example, with
        /// canId 5 the first setter that changes any value sets isDirty, because 5 differs from the
        /// default original of 0.
        /// </summary>
        public CansAss(long canId, long baseId, float cost, bool costByWeight, float price, bool priceByWeight, long unitId, float bfQuantity, bool bfByWeight, bool bfAll, float fpQuantity, bool fpByWeight, bool fpAll, long users, long flags, string barcode)
        {
            // assegnamento ai membri privati
            _canID = canId;
            _baseID = baseId;
            _cost = cost;
            _costByWeight = costByWeight;
            _price = price;
            _priceByWeight = priceByWeight;
            _unitId = unitId;
            _bfQuantity = bfQuantity;
            _bfByWeight = bfByWeight;
            _bfAll = bfAll;
            _fpQuantity = fpQuantity;
            _fpByWeight = fpByWeight;
            _fpAll = fpAll;
            _users = users;
            _flags = flags;
            _barcode = barcode;

            // inizializzazione per la collezione
            _isDirty = false;
            _editing = false;
            // Marks the object as absent from the table, so save runs an INSERT. EndEditIntern
            // clears this after a save, a delete, or a load that finds a row.
            _new = true;
            // Derives the quantity mode from the quantities passed in. For example, bfQuantity 0
            // and fpQuantity 3 give ISbaseQuantity false.
            SETifISbaseQuantity();
        }

        /// <summary>
        /// Per sapere se questo oggetto è stato modificato e dunque da salvare
        /// </summary>
        public Boolean isDirty
        {
            get { return _isDirty; }
            // Writes the flag without touching the snapshot. The next change that goes through
            // checkPropertyChanged recomputes the flag from the field comparison and replaces this
            // value.
            set { _isDirty = value; }
        }

        public String isDirtyMessage
        {
            get
            {
                // Non-empty text only while unsaved changes exist, for direct display.
                if (_isDirty)
                    return "CAN NOT SAVED";
                else
                    return String.Empty;
            }
        }

        public String statusMessage
        {
            get
            {
                // A dirty marker followed by the key pair. Can 5 and base 3 with pending changes
                // give "(*) 5 - 3", and give "5 - 3" when clean.
                return (_isDirty ? "(*) " : String.Empty) + _canID + " - " + _baseID;
            }
        }

        public bool ISbaseQuantity
        {
            get
            {
                return _ISbaseQuantity;
            }
            set
            {
                try
                {
                    // Raises the event only on a real change. The bfQuantity and fpQuantity
                    // setters and load overwrite this flag from the quantities.
                    if (checkDirty(_ISbaseQuantity, value))
                    {
                        _ISbaseQuantity = value;
                        checkPropertyChanged("ISbaseQuantity");
                    }
                }
                catch (Exception Exc)
                {
                    throw Exc;
                }

            }
        }

        public bool ISfinishProduct
        {
            get
            {
                // Plain negation of ISbaseQuantity, with no separate state behind it.
                return !_ISbaseQuantity;
            }
            set
            {
                // Writes the field directly, so no PropertyChanged is raised and _isDirty is not
                // recomputed until another tracked setter runs.
                _ISbaseQuantity = !value;
            }
        }

        public Int64 canID
        {
            get
            {
                return _canID;
            }
            set
            {
                try
                {
                    // Like every tracked setter, this goes through checkDirty, so assigning the
                    // current value again raises no event and leaves isDirty as it was.
                    if (checkDirty(_canID, value))
                    {
                        _canID = value;
                        checkPropertyChanged("canID");
                    }
                }
                catch (Exception Exc)
                {
                    throw Exc;
                }
            }
        }

        public Int64 baseID
        {
            get
            {
                return _baseID;
            }
            set
            {
                try
                {
                    if (checkDirty(_baseID, value))
                    {
                        _baseID = value;
                        checkPropertyChanged("baseID");
                    }
                }
                catch (Exception Exc)
                {
                    throw Exc;
                }
            }
        }

        public Single cost
        {
            get
            {
                return _cost;
            }
            set
            {
                try
                {
                    // checkDirty compares the boxed floats with Equals, so only an exactly equal
                    // value counts as unchanged. Setting 1.5f over 1.5f does nothing, while
                    // 1.50001f over 1.5f is a change.
                    if (checkDirty(_cost, value))
                    {
                        _cost = value;
                        checkPropertyChanged("cost");
                    }
                }
                catch (Exception Exc)
                {
                    throw Exc;
                }
            }
        }

        public Boolean costByWeight
        {
            get
            {
                return _costByWeight;
            }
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
                catch (Exception Exc)
                {
                    throw Exc;
                }
            }
        }

        public Single price
        {
            get
            {
                return _price;
            }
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
                catch (Exception Exc)
                {
                    throw Exc;
                }

            }
        }

        public Boolean priceByWeight
        {
            get
            {
                return _priceByWeight;
            }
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
                catch (Exception Exc)
                {
                    throw Exc;
                }
            }
        }

        public Int64 unitId
        {
            get
            {
                return _unitId;
            }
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
                catch (Exception Exc)
                {
                    throw Exc;
                }
            }
        }

        public Single bfQuantity
        {
            get
            {
                return _bfQuantity;
            }
            set
            {
                try
                {
                    if (checkDirty(_bfQuantity, value))
                    {
                        _bfQuantity = value;
                        // The mode is recomputed before checkPropertyChanged, so the new _isDirty
                        // already counts a mode switch. Only "bfQuantity" is announced, not
                        // ISbaseQuantity. For example, with fpQuantity 2, setting bfQuantity from
                        // 1 to 0 turns ISbaseQuantity false.
                        SETifISbaseQuantity();
                        checkPropertyChanged("bfQuantity");
                    }
                }
                catch (Exception Exc)
                {
                    throw Exc;
                }
            }
        }

        public Boolean bfByWeight
        {
            get
            {
                return _bfByWeight;
            }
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
                catch (Exception Exc)
                {
                    throw Exc;
                }
            }
        }

        public Boolean bfByVolume
        {
            get
            {
               // Read-only negation of the by-weight flag, with no field of its own. No change
               // event is raised for it when bfByWeight changes.
               return !_bfByWeight;
            }
        }

        public Boolean fpByVolume
        {
            get
            {
                return !_fpByWeight;
            }
        }
        public Boolean bfAll
        {
            get
            {
                return _bfAll;
            }
            set
            {
                try
                {
                    // Stored only while ISbaseQuantity is true. In FP mode save writes false for
                    // BF_All, whatever this holds.
                    if (checkDirty(_bfAll, value))
                    {
                        _bfAll = value;
                        checkPropertyChanged("bfAll");
                    }
                }
                catch (Exception Exc)
                {
                    throw Exc;
                }
            }
        }

        public Single fpQuantity
        {
            get
            {
                return _fpQuantity;
            }
            set
            {
                try
                {
                    if (checkDirty(_fpQuantity, value))
                    {
                        _fpQuantity = value;
                        // Same order as in bfQuantity. For example, with bfQuantity 0, setting
                        // fpQuantity from 0 to 4 switches ISbaseQuantity from true to false, and
                        // setting it back to 0 switches it back.
                        SETifISbaseQuantity();
                        checkPropertyChanged("fpQuantity");
                    }
                }
                catch (Exception Exc)
                {
                    throw Exc;
                }

            }
        }

        public Boolean fpByWeight
        {
            get
            {
                return _fpByWeight;
            }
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
                catch (Exception Exc)
                {
                    throw Exc;
                }
            }
        }

        public Boolean fpAll
        {
            get
            {
                return _fpAll;
            }
            set
            {
                try
                {
                    if (checkDirty(_fpAll, value))
                    {
                        // Stored only while ISbaseQuantity is false. In BF mode save writes false
                        // for FP_All.
                        _fpAll = value;
                        checkPropertyChanged("fpAll");
                    }
                }
                catch (Exception Exc)
                {
                    throw Exc;
                }

            }
        }

        public Int64 users
        {
            get
            {
                return _users;
            }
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
                catch (Exception Exc)
                {
                    throw Exc;
                }

            }
        }

        public Int64 flags
        {
            get
            {
                return _flags;
            }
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
                catch (Exception Exc)
                {
                    throw Exc;
                }

            }
        }
        /// <summary>
        /// Bar code of the can
        /// </summary>
        public string barcode
        {
            get
            {
                return _barcode;
            }
            set
            {
                try
                {
                    if (checkDirty(_barcode, value))
                    {
                        // save calls Replace on this value, so it must not be null when the object
                        // is saved. The constructors and initializeFields give it an empty string.
                        _barcode = value;
                        checkPropertyChanged("barcode");
                    }
                }
                catch (Exception Exc)
                {
                    throw Exc;
                }
            }
        }

        /// <summary>
        /// Path di sorgente delle infomazioni dell'oggetto
        /// </summary>
        public String path
        {
            get
            {
                // An own path that is empty or null defers to the parent collection's path.
                // Without a parent, the null or empty value is returned as it is, and load, save
                // and delete pass it on to setDbPath.
                if ((_path == "" || _path == null))
                    if (_parent != null)
                        // istanziamento del parent prego
                        return _parent.path;
                return _path;

            }
            set
            {
                _path = value;
            }
        }

        public String tmpTag
        {
            get
            {
                return _tmpTag;
            }
            set
            {
                try
                {
                    // tmpTag is outside the dirty check, the snapshot, the event and all SQL; it
                    // only carries a value for callers.
                    _tmpTag = value;
                }
                catch (Exception Exc)
                {
                    throw Exc;
                }

            }
        }

        /// <summary>
        /// Caricamento tramite canID e baseId il record di produzione
        /// </summary>
        public void load(long canID, long baseID)
        {
            // The key values are concatenated as numbers into the WHERE clause. The columns of the
            // selected row are then read by position.
            string rowQuery = "SELECT Cans_Ass.* " +
                              "FROM Cans_Ass " +
                              "WHERE Can_ID="+canID+" AND Base_ID="+baseID;

            // The database path is set on the shared data access object before each query, so each
            // CansAss can point at its own database or its parent's.
            globalVariables.GdataAccess.setDbPath(path);

            WithNullDataReader DR = globalVariables.GdataAccess.restituisciDataReader(rowQuery);
            // Only the first matching row is read. With no match, the fields, _new and the
            // snapshot stay as they were, so a new object stays new and its next save inserts.
            if (DR.Read())
            {
                // Ordinals 0 to 14 follow the column order of the INSERT statements below. The
                // integer columns are read with GetInt32 and widened to long.
                this._canID = DR.GetInt32(0);
                this._baseID = DR.GetInt32(1);
                this._cost = DR.GetFloat(2);
                this._costByWeight = DR.GetBoolean(3);
                this._price = DR.GetFloat(4);
                this._priceByWeight = DR.GetBoolean(5);
                this._unitId = DR.GetInt32(6);
                this._bfQuantity = DR.GetFloat(7);
                this._bfByWeight = DR.GetBoolean(8);
                this._bfAll = DR.GetBoolean(9);
                this._fpQuantity = DR.GetFloat(10);
                this._fpByWeight = DR.GetBoolean(11);
                this._fpAll = DR.GetBoolean(12);
                this._users = DR.GetInt32(13);
                this._flags = DR.GetInt32(14);

                try
                {
                    // Column 15 holds BarCode. Reading it by index throws when the table was
                    // created without that column.
                    this._barcode = DR[15].ToString();
                }
                catch
                {
                    // When reading column 15 fails, the barcode is left empty, the reader is
                    // closed and the column is added with ALTER TABLE. The values already read are
                    // kept and loading goes on.
                    this._barcode = "";
                    DR.Close();
                    globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Cans_Ass] ADD COLUMN [BarCode] NVARCHAR(50)");
                }

                // Recomputes the mode from the loaded quantities. EndEditIntern then clears _new
                // and the dirty flag and snapshots the loaded values, so a later save updates this
                // row by its loaded key.
                SETifISbaseQuantity();
                EndEditIntern();
            }

            // Closed on both paths, including the one where the catch above already closed it.
            DR.Close();
        }

        /// <summary>
        /// Per salvare con il flag di new su true
        /// </summary>
        public void saveAsNew()
        {
            // Forces the INSERT branch even for a loaded object, for example to store a copy under
            // keys changed in memory. Because _new is true, save runs even when nothing is dirty.
            this._new = true;
            save();
        }

        /// <summary>
        /// Per salvare l'oggetto nella tabella
        /// </summary>
        public void save()
        {
            try
            {
                // An already stored object with no changes writes nothing, while a new object is
                // inserted even with no changes.
                if (this._isDirty || this._new)
                {
                    string saveQuery;
                    if (this._new)
                    {
                        // BF mode stores FP_Quantity as 0 and FP_All as false. Floats are
                        // formatted through _nfi and booleans are concatenated as their .NET text,
                        // True or False. Each single quote in the barcode is doubled so it stays
                        // inside the SQL string literal, so O'K becomes 'O''K'.
                        if (_ISbaseQuantity == true)
                        {
                            saveQuery = "INSERT INTO Cans_Ass ([Can_ID], [Base_ID], [Cost], [Cost_byWeight], [Price], [Price_byWeight], [Unit_ID], [BF_Quantity], [BF_byWeight], [BF_All], [FP_Quantity], [FP_byWeight], [FP_All], [Users], [Flags], [BarCode]) " +
                                               "VALUES(" + this._canID + ", " +
                                               this._baseID + ", " +
                                               this._cost.ToString(_nfi) + ", " +
                                               this._costByWeight + ", " +
                                               this._price.ToString(_nfi) + ", " +
                                               this._priceByWeight + ", " +
                                               this._unitId + ", " +
                                               this._bfQuantity.ToString(_nfi) + ", " +
                                               this._bfByWeight + ", " +
                                               this._bfAll + ", " +
                                               0 + ", " +
                                               this._fpByWeight + ", " +
                                               false + ", " +
                                               this._users + ", " +
                                               this._flags + ", '" +
                                               this._barcode.Replace("'", "''") + "');";
                        }
                        else
                        {
                            // FP mode stores BF_Quantity as 0 and BF_All as false. The other
                            // values are formatted as in the branch above.
                            saveQuery = "INSERT INTO Cans_Ass ([Can_ID], [Base_ID], [Cost], [Cost_byWeight], [Price], [Price_byWeight], [Unit_ID], [BF_Quantity], [BF_byWeight], [BF_All], [FP_Quantity], [FP_byWeight], [FP_All], [Users], [Flags], [BarCode]) " +
                                               "VALUES(" + this._canID + ", " +
                                               this._baseID + ", " +
                                               this._cost.ToString(_nfi) + ", " +
                                               this._costByWeight + ", " +
                                               this._price.ToString(_nfi) + ", " +
                                               this._priceByWeight + ", " +
                                               this._unitId + ", " +
                                               0 + ", " +
                                               this._bfByWeight + ", " +
                                                false + ", " +
                                               this._fpQuantity.ToString(_nfi) + ", " +
                                               this._fpByWeight + ", " +
                                               this._fpAll + ", " +
                                               this._users + ", " +
                                               this._flags + ", '" +
                                               this._barcode.Replace("'", "''") + "');";
                        }
                    }
                    else
                    {
                        if (_ISbaseQuantity == true)
                        {
                            // The WHERE clause uses the key values captured by BeginEdit, load or
                            // save, not the current ones, so changing canID or baseID in an edit
                            // moves the existing row instead of matching nothing.
                            saveQuery =    "UPDATE Cans_Ass SET " +
                                            " [Can_ID]=" + this._canID +
                                            ", [Base_ID]=" + this._baseID +
                                            ", [Cost]=" + this._cost.ToString(_nfi) +
                                            ", [Cost_byWeight]=" + this._costByWeight +
                                            ", [Price]=" + this._price.ToString(_nfi) +
                                            ", [Price_byWeight]=" + this._priceByWeight +
                                            ", [Unit_ID]=" + this._unitId +
                                            ", [BF_Quantity]=" + this._bfQuantity.ToString(_nfi) +
                                            ", [BF_byWeight]=" + this._bfByWeight +
                                            ", [BF_All]=" + this._bfAll +  
                                            ", [FP_Quantity]=" + 0 + 
                                            ", [FP_byWeight]=" + this._fpByWeight +
                                            ", [FP_All]=" + false +
                                            ", [Users]=" + this._users +
                                            ", [Flags]=" + this._flags +
                                            ", [BarCode]='" + this._barcode.Replace("'", "''") +
                                            "' WHERE [Can_ID]=" + this._canIDOriginal +
                                            " AND [Base_ID]=" + this._baseIDOriginal;
                        }
                        else
                        {
                            // The FP mode update zeroes BF_Quantity and BF_All as the insert does.
                            // The BF values in memory are left untouched, so they differ from the
                            // row until it is reloaded.
                            saveQuery = "UPDATE Cans_Ass SET " +
                                            " [Can_ID]=" + this._canID +
                                            ", [Base_ID]=" + this._baseID +
                                            ", [Cost]=" + this._cost.ToString(_nfi) +
                                            ", [Cost_byWeight]=" + this._costByWeight +
                                            ", [Price]=" + this._price.ToString(_nfi) +
                                            ", [Price_byWeight]=" + this._priceByWeight +
                                            ", [Unit_ID]=" + this._unitId +
                                            ", [BF_Quantity]=" + 0 +
                                            ", [BF_byWeight]=" + this._bfByWeight +
                                            ", [BF_All]=" + false +
                                            ", [FP_Quantity]=" + this._fpQuantity.ToString(_nfi) +
                                            ", [FP_byWeight]=" + this._fpByWeight +
                                            ", [FP_All]=" + this._fpAll +
                                            ", [Users]=" + this._users +
                                            ", [Flags]=" + this._flags +
                                            ", [BarCode]='" + this._barcode.Replace("'", "''") +
                                            "' WHERE [Can_ID]=" + this._canIDOriginal +
                                            " AND [Base_ID]=" + this._baseIDOriginal;
                        }
                   
                      }

                    globalVariables.GdataAccess.setDbPath(path);
                    // If the statement throws, EndEditIntern below does not run, so _new, _isDirty
                    // and the snapshot keep their values and save can be called again.
                    globalVariables.GdataAccess.eseguiNonQuery(saveQuery);
                    // After success the object is no longer new and its snapshot equals what was
                    // written, so the next UPDATE finds the row by the key just saved.
                    EndEditIntern();
                }
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        #region MostraByVolume
        public void SETifISbaseQuantity()
        {
            // FP mode is chosen only when bfQuantity is 0 and fpQuantity is not. With bf 0 and fp
            // 2.5 the result is false; bf 0 and fp 0 give true; bf 1 and fp 3 give true. In that
            // last case the row saves its BF values and stores FP_Quantity as 0.
            if (_bfQuantity == 0 && _fpQuantity != 0)
                _ISbaseQuantity = false;
            else
                _ISbaseQuantity = true;
        }
        #endregion

        public void delete()
        {
            try
            {
                string deleteQUERY = "";
                // A new object has no table row yet, so no statement is run. The delete matches
                // the snapshot key, not the current one.
                if (!this._new)
                {
                    if (this._baseIDOriginal == 0)

                        //  Essendo in access da problema settare BaseId=0 quindi usiamo is null
                        deleteQUERY =   "DELETE * " +
                                        "FROM Cans_Ass " +
                                        "WHERE [Can_ID]=" + _canIDOriginal +
                                        " AND ([Base_ID]=0 or [Base_ID] Is Null)";
                    else
                        deleteQUERY =   "DELETE * " +
                                        "FROM Cans_Ass " +
                                        "WHERE [Can_ID]=" + _canIDOriginal +
                                        " AND [Base_ID]=" + _baseIDOriginal;

                    globalVariables.GdataAccess.setDbPath(path);

                    globalVariables.GdataAccess.eseguiNonQuery(deleteQUERY);
                }
                // Runs in both cases, so afterwards _new and isDirty are both false. A later save
                // writes nothing until a property changes, and then runs an UPDATE rather than an
                // INSERT. saveAsNew stores the row again.
                EndEditIntern();
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        private void initializeFields()
        {
            // Resets the data fields to the constructor defaults. It leaves the snapshot, _new,
            // _editing and the mode flag as they are, and raises no events.
            _canID = 0;
            _baseID = 0;
            _cost = 0.0F;
            _costByWeight = false;
            _price = 0.0F;
            _priceByWeight = false;
            _unitId = 0;
            _bfQuantity = 0.0F;
            _bfByWeight = false;
            _bfAll = false;
            _fpQuantity = 0.0F;
            _fpByWeight = false;
            _fpAll = false;
            _users = 0;
            _flags = 0;
            _barcode = "";
            _isDirty = false;
        }

        /// <summary>
        /// Funzioncina che ci permette di controllare se l'oggetto è stato modificato
        /// </summary>
        private bool checkDirty(object oldValue, object newValue)
        {
            bool tempval = false;
            try
            {
                // Compares boxed values. Both null counts as unchanged, and null to a value counts
                // as changed; otherwise Equals decides. For example, strings "A" and "A" are
                // equal, and a boxed long is compared by value.
                if (oldValue == null)
                {
                    if (newValue != null)
                        tempval = true;
                }
                else
                    tempval = !oldValue.Equals(newValue);

                return tempval;
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        private void checkPropertyChanged(string propName)
        {
            // Dirtiness is recomputed from every field rather than just set, so returning a value
            // to its snapshot clears it. With cost 2 in the snapshot, setting 3 makes isDirty
            // true, and setting 2 again makes it false if nothing else differs.
            _isDirty = ((_canID != _canIDOriginal) ||
                       (_baseID != _baseIDOriginal) ||
                       (_cost != _costOriginal) ||
                       (_costByWeight != _costByWeightOriginal) ||
                       (_price != _priceOriginal) ||
                       (_priceByWeight != _priceByWeightOriginal) ||
                       (_unitId != _unitIdOriginal) ||
                       (_bfQuantity != _bfQuantityOriginal) ||
                       (_bfByWeight != _bfByWeightOriginal) ||
                       (_bfAll != _bfAllOriginal) ||
                       (_fpQuantity != _fpQuantityOriginal) ||
                       (_fpByWeight != _fpByWeightOriginal) ||
                       (_fpAll != _fpAllOriginal) ||
                       (_users != _usersOriginal) ||
                       (_flags != _flagsOriginal) ||
                       (_barcode != _barcodeOriginal) ||
                       (_ISbaseQuantity != _ISbaseQuantityOriginal));

            // se la proprietà è cambiata e l'event handler è stato assegnato allora lo sollevo
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        // questo è l'evento
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized on an instance accessor locks the object itself, so concurrent
            // subscribe and unsubscribe calls do not overlap in the += and -= updates.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _propertyChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _propertyChanged -= value;
            }
        }

        /// <summary>
        /// Metodo per riferirsi al parent
        /// </summary>
        internal void setParent(CansAssCollection parent)
        {
            // Links the owning collection that path and CancelEdit rely on.
            this._parent = parent;
        }

        internal void setNew(bool value)
        {
            // Tells save whether to insert (true) or update (false) on its next run.
            this._new = value;
        }

        #region IEditableObject Members

        public void BeginEdit()
        {
            // inizializzo la balla di backup
            if (!(_editing))
            {
                // Copies every tracked field. Because of the _editing guard, repeated BeginEdit
                // calls keep the first snapshot.
                this._canIDOriginal = this._canID;
                this._baseIDOriginal = this._baseID;
                this._costOriginal = this._cost;
                this._costByWeightOriginal = this._costByWeight;
                this._priceOriginal = this._price;
                this._priceByWeightOriginal = this._priceByWeight;
                this._unitIdOriginal = this._unitId;
                this._bfQuantityOriginal = this._bfQuantity;
                this._bfByWeightOriginal = this._bfByWeight;
                this._bfAllOriginal = this._bfAll;
                this._fpQuantityOriginal = this._fpQuantity;
                this._fpByWeightOriginal = this._fpByWeight;
                this._fpAllOriginal = this._fpAll;
                this._usersOriginal = this._users;
                this._flagsOriginal = this._flags;
                this._barcodeOriginal = this._barcode;
                this._isDirtyOriginal = this._isDirty;
                this._ISbaseQuantityOriginal = this._ISbaseQuantity;
                // Read through the ISfinishProduct property, so it is the negation of the
                // ISbaseQuantity value copied just above.
                this._ISfinishProductOriginal = this._ISfinishProduct;
                this._editing = true;
            }
        }

        public void CancelEdit()
        {
            // A new object was never stored, so cancelling removes it from its parent collection
            // instead of restoring values. _parent must be set for this branch.
            if (this._new)
                this._parent.Remove(this);
            else
            {
                // riporto tutte le variabili alla condizione corrente dell'oggetto,
                // lo abilito per un altra edit e poi aggiorno lo stato delle collection
                this._canID = this._canIDOriginal;
                // Fields are restored without raising PropertyChanged, so anything showing the
                // values must read them again.
                this._baseID = this._baseIDOriginal;
                this._cost = this._costOriginal;
                this._costByWeight = this._costByWeightOriginal;
                this._price = this._priceOriginal;
                this._priceByWeight = this._priceByWeightOriginal;
                this._unitId = this._unitIdOriginal;
                this._bfQuantity = this._bfQuantityOriginal;
                this._bfByWeight = this._bfByWeightOriginal;
                this._bfAll = this._bfAllOriginal;
                this._fpQuantity = this._fpQuantityOriginal;
                this._fpByWeight = this._fpByWeightOriginal;
                this._fpAll = this._fpAllOriginal;
                this._users = this._usersOriginal;
                this._flags = this._flagsOriginal;
                this._barcode = this._barcodeOriginal;
                this._isDirty = this._isDirtyOriginal;
                this._ISbaseQuantity = this._ISbaseQuantityOriginal;
            }
            // Ends the edit in both branches, so the next BeginEdit takes a fresh snapshot.
            this._editing = false;
        }

        /// <summary>
        /// Accepts the edit without saving or refreshing the snapshot. If an edit was open,
        /// _editing stays true, so a later BeginEdit keeps the earlier snapshot and isDirty stays
        /// measured against it.
        /// </summary>
        public void EndEdit()
        {
            // richiamato alla fine di un'operazione di editing, solo se l'oggetto era in edit
        }

        public void EndEditIntern()
        {
            // svaluto la balla di backup
            this._new = false;
            // Clearing _editing first makes the BeginEdit call below take a new snapshot even if
            // an edit was open.
            this._editing = false;
            // The stored values become the originals that UPDATE and DELETE match.
            BeginEdit();
            // Clears the flag BeginEdit just set, so the object is not left in edit mode. A
            // CancelEdit afterwards still restores this snapshot.
            _editing = false;
            // Cleared after the snapshot, so _isDirtyOriginal keeps the value from before the
            // save, load or delete.
            this._isDirty = false;
        }

        #endregion


        #region GESTIONE INDIVIDUALE SIA DELLE KEY CHE DELLA DESCRIZIONE DELLA BASE

        /// <summary>
        /// Metodi per conoscere un puntatore base
        /// </summary>
        #region Base
        public Base GetBase()
        {
            try
            {


                // Loads a fresh BasesCollection from globalVariables.GselectedDbStructure on every
                // call. The overload that takes a collection avoids this load when many rows are
                // looked up.
                BasesCollection myBaseColl = new BasesCollection();
                myBaseColl.parent = globalVariables.GselectedDbStructure;
                myBaseColl.loadBases();
                return GetBase(myBaseColl);

            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public Base GetBase(BasesCollection pBases)
        {
            try
            {


                int oPos=0;

                return GetBase(pBases, out oPos);

            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        private Base GetBase(BasesCollection pBases, out int oPos)
        {
            oPos=0;
            // With no matching ID the result is a new default Base and oPos is 0, the same
            // position as the first entry. Position 0 alone therefore does not prove a match.
            Base found=new Base();
            try
            {
                // The loop does not stop at a match, so with duplicate IDs the last one wins. For
                // example, baseID 7 among IDs 3, 7, 9 gives position 1.
                for (int i = 0; i < pBases.Count; i++)
                {
                    if (this.baseID == pBases[i].ID)
                    {
                        oPos = i;
                        found = pBases[i];
                    }
                }
                return found;
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public String GetBaseDescription()
        {
            try
            {
                return this.GetBase().description;
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public String GetBaseDescription(BasesCollection pBases)
        {
            // With no matching base this returns the description of a default Base.
            return this.GetBase(pBases).description;
        }

        public bool SetBaseDescription(String pBaseDesc)
        {
            bool val = false;
            try
            {
                BasesCollection myBases = new BasesCollection();
                myBases.parent = globalVariables.GselectedDbStructure;
                myBases.loadBases();
                // Any exception while loading or matching is swallowed and reported as false.
                val = SetBaseDescription(pBaseDesc, myBases);
            }
            catch
            {
            }
            return val;
        }

        public bool SetBaseDescription(String pBaseDesc, BasesCollection pBases)
        {
            bool bSet = false;
            try
            {
                for (int i = 0; i < pBases.Count; i++)
                {
                    // Compares exact strings over the whole list. Each match assigns baseID
                    // through the property, so dirty tracking and PropertyChanged apply, and the
                    // last matching base wins.
                    if (pBases[i].description == pBaseDesc)
                    {
                        this.baseID = pBases[i].ID;
                        bSet = true;
                    }
                }
            }
            catch
            {
            }
            return bSet;
        }

        public int GetBasePosition()
        {
            int oPos = 0;
            try
            {
                BasesCollection myBasesColl = new BasesCollection();
                myBasesColl.parent = globalVariables.GselectedDbStructure;
                myBasesColl.loadBases();
                // Returns the position in the freshly loaded list, with the same rule as GetBase
                // that 0 also means no match.
                GetBase(myBasesColl, out oPos);
                return oPos;
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public int GetBasePosition(BasesCollection myBaseColl)
        {
            int oPos = 0;
            try
            {
                GetBase(myBaseColl, out oPos);
                return oPos;
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public bool SetBasePosition(int pBasePos)
        {
            try
            {
                BasesCollection myBases = new BasesCollection();
                myBases.parent = globalVariables.GselectedDbStructure;
                myBases.loadBases();
                return SetBasePosition(pBasePos, myBases);
            }
            catch
            {
                return false;
            }
        }

        public bool SetBasePosition(int pBasePos, BasesCollection pBases)
        {
            // Assigns the ID found at that index through the baseID property. Any exception from
            // the lookup or the setter is reported as false rather than thrown.
            try
            {
                //invece di settare la descrizione settiamo la base
                this.baseID = pBases[pBasePos].ID;
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Metodi per conoscere un puntatore can
        /// </summary>
        #region Can
        public Can GetCan()
        {
            try
            {
                // The can helpers mirror the base helpers. GetCan loads the whole CansCollection
                // each time, and the private overload scans every entry so the last match wins. A
                // default Can at position 0 is returned when no ID matches.
                CansCollection myCanColl = new CansCollection();
                myCanColl.parent = globalVariables.GselectedDbStructure;
                myCanColl.loadCans();
                return GetCan(myCanColl);

            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public Can GetCan(CansCollection pCans)
        {
            try
            {
                int oPos = 0;
                return GetCan(pCans, out oPos);
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        private Can GetCan(CansCollection pCans, out int oPos)
        {
            oPos = 0;
            Can found=new Can();
            try
            {
                for (int i = 0; i < pCans.Count; i++)
                    if (this.canID == pCans[i].ID)
                    {
                        oPos = i;
                        found = pCans[i];
                    }
                return found;
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public String GetCanDescription()
        {
            try
            {
                return this.GetCan().description;
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public String GetCanDescription(CansCollection pCans)
        {
            return this.GetCan(pCans).description;
        }

        public bool SetCanDescription(String pCanDesc)
        {
            bool val = false;
            try
            {
                CansCollection myCans = new CansCollection();
                myCans.parent = globalVariables.GselectedDbStructure;
                myCans.loadCans();
                val = SetCanDescription(pCanDesc, myCans);
            }
            catch
            {
            }
            return val;
        }

        public bool SetCanDescription(String pCanDesc, CansCollection pCans)
        {
            bool bSet = false;
            try
            {
                for (int i = 0; i < pCans.Count; i++)
                {
                    if (pCans[i].description == pCanDesc)
                    {
                        // Like SetBaseDescription, this goes through the canID property and keeps
                        // the last can whose description matches exactly.
                        this.canID = pCans[i].ID;
                        bSet = true;
                    }
                }
            }
            catch
            {
            }
            return bSet;
        }

        public int GetCanPosition()
        {
            int oPos = 0;
            try
            {
                CansCollection myCanColl = new CansCollection();
                myCanColl.parent = globalVariables.GselectedDbStructure;
                myCanColl.loadCans();
                GetCan(myCanColl, out oPos);
                return oPos;
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public int GetCanPosition(CansCollection myCanColl)
        {
            int oPos = 0;
            try
            {
                GetCan(myCanColl, out oPos);
                return oPos;
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public bool SetCanPosition(int pCanPos)
        {
            try
            {


                CansCollection myCans = new CansCollection();
                myCans.parent = globalVariables.GselectedDbStructure;
                myCans.loadCans();
                return SetCanPosition(pCanPos, myCans);
            }
            catch
            {
                return false;
            }
        }

        public bool SetCanPosition(int pCanPos, CansCollection pCans)
        {
            // Looks up the index and sets the property, reporting any failure as false.
            try
            {


                //invece di settare la descrizione settiamo la Can
                this.canID = pCans[pCanPos].ID;
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        public bool Validate(CansCollection c, BasesCollection b)
        {
            try
            {
                // canID must exist in c. A baseID of 0 is accepted without looking at b; any other
                // baseID must also exist in b.
                bool val = false;
                // prima controlliamo l'unità
                for (int i = 0; i < c.Count; i++)
                {
                    // Setting i to the count ends the loop at the first match.
                    if (this._canID == c[i].ID)
                    {
                        val = true;
                        // optimization
                        i = c.Count;
                    }
                }

                // se poi la base non è sbagliata allora abbiamo connsentito il salvataggio
                if (val && this._baseID != 0)
                {
                    // reset for the next loop
                    val = false;
                    // The base loop runs only after the can matched, so a missing can returns
                    // false without scanning the bases.
                    for (int i = 0; i < b.Count; i++)
                    {
                        if (this._baseID == b[i].ID)
                        {
                            val = true;
                            // optimization
                            i = b.Count;
                        }
                    }
                }
                // Can 4 present with base 0 gives true. Can 4 present with base 9 absent gives
                // false. Can 8 absent gives false whatever the base.
                return val;
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public bool Validate(CansCollection c)
        {
            try
            {
                // Loads only the bases; the caller supplies the cans.
                BasesCollection tmpB = new BasesCollection();
                tmpB.parent = globalVariables.GselectedDbStructure;
                tmpB.loadBases();

                return Validate(c, tmpB);
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public bool Validate(BasesCollection b)
        {
            try
            {
                // Loads only the cans; the caller supplies the bases.
                CansCollection tmpC = new CansCollection();
                tmpC.parent = globalVariables.GselectedDbStructure;
                tmpC.loadCans();

                return Validate(tmpC, b);

            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        public bool Validate()
        {
            try
            {
                // Loads both collections from the selected database structure on each call.
                // Validating many rows costs less through Validate(c, b) with collections loaded
                // once.
                CansCollection tmpC = new CansCollection();
                tmpC.parent = globalVariables.GselectedDbStructure;
                tmpC.loadCans();
                BasesCollection tmpB = new BasesCollection();
                tmpB.parent = globalVariables.GselectedDbStructure;
                tmpB.loadBases();

                return Validate(tmpC, tmpB);
            }
            catch (Exception Exc)
            {
                throw Exc;
            }
        }

        #endregion

    }
}
