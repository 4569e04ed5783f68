/*
 * Holds one row of the Bases table as a record that can be bound and edited. Each property setter
 * uses checkDirty to test whether the value really changes. If it does, checkPropertyChanged
 * recomputes isDirty against a snapshot of original values and raises PropertyChanged. load reads
 * a row by ID through globalVariables.GdataAccess, and save writes an INSERT or an UPDATE. Both
 * end with EndEditIntern, which turns the current values into the snapshot that the WHERE clauses
 * of UPDATE and DELETE match on. The database path comes from the record itself, or from its
 * owning BasesCollection when the record's own path is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Formula
{
    /// <summary>
    /// Every value field has a matching *Original field. Together the two sets drive the dirty
    /// check, the rollback in CancelEdit and the row matching in save and delete. Any new persisted
    /// field therefore has to be added in the constructors, load, save, BeginEdit, CancelEdit and
    /// checkPropertyChanged.
    /// </summary>
    public class Base : INotifyPropertyChanged, IEditableObject
    {
        #region oggetti privati
        /// <summary>
        /// This is the record's own table path. When it is null or empty, the path getter falls
        /// back to the parent collection's path.
        /// </summary>
        private string _path;
        private long _ID;
        private string _code;
        private string _description;
        private string _extCode;
        private float _sw;
        /// <summary>
        /// The three-argument constructor gives this the same starting value that load passes as
        /// the second argument when reading the Color column.
        /// </summary>
        private long _color;
        private float _cost;
        private bool _costByWeight;
        private float _price;
        private bool _priceByWeight;
        /// <summary>
        /// The three-argument constructor gives this 100, and load passes 100 as the second
        /// argument when reading FillPerc.
        /// </summary>
        private float _fillPerc;
        private long _unitId;
        private long _kind;
        private string _note1;
        private string _note2;
        private string _note3;
        private long _sf1;
        private long _sf2;
        private long _sf3;
        private long _sf4;
        /// <summary>
        /// This is read and written right after SF3, or after SF4 when the table has that column.
        /// </summary>
        private long _users;
        private long _flags;
        private string _barcode;
        /// <summary>
        /// This is stored in the [Formula] column, not in a column named after the field.
        /// </summary>
        private string _FormulaBase;
        /// <summary>
        /// This is stored in the [Formula_byWeight] column, which load adds as a boolean when it is
        /// missing.
        /// </summary>
        private bool _FormulaByWeight;
        /// <summary>
        /// This is not part of any query, of the dirty check or of CancelEdit's rollback, so it
        /// survives every database operation unchanged.
        /// </summary>
        private string _info;
        /// <summary>
        /// checkPropertyChanged recomputes this after each real change, and EndEditIntern clears
        /// it. The public isDirty setter can also overwrite it directly.
        /// </summary>
        private bool _isDirty;
        #endregion
        #region propertyChanged

        /// <summary>
        /// This is the backing delegate behind the explicit event accessors. checkPropertyChanged
        /// invokes it directly and skips the call when no handler is attached.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        #endregion
        #region campi globali
        /// <summary>
        /// This shared format has "." as its decimal separator, so floats written into SQL do not
        /// depend on the thread culture. For example, 1.5 becomes "1.5" even under a culture whose
        /// decimal separator is a comma.
        /// </summary>
        public static System.Globalization.NumberFormatInfo _nfi = new System.Globalization.NumberFormatInfo();
        /// <summary>
        /// This runs once, before the first use of Base, so _nfi is configured before any save
        /// formats a number.
        /// </summary>
        static Base()
        {
            _nfi.NumberDecimalSeparator = ".";
        }
        #endregion
        #region EditableObject implementation
        /// <summary>
        /// The original values form a snapshot. BeginEdit fills it, and EndEditIntern fills it
        /// again after load, save and delete. checkPropertyChanged compares against it, CancelEdit
        /// restores from it, and save and delete match the stored row through the original ID and
        /// SF1 to SF3.
        /// </summary>
        private long _IDOriginal;
        private string _codeOriginal;
        private string _descriptionOriginal;
        private string _extCodeOriginal;
        private float _swOriginal;
        private long _colorOriginal;
        private float _costOriginal;
        private bool _costByWeightOriginal;
        private float _priceOriginal;
        private bool _priceByWeightOriginal;
        private float _fillPercOriginal;
        private long _unitIdOriginal;
        private long _kindOriginal;
        private string _note1Original;
        private string _note2Original;
        private string _note3Original;
        private long _sf1Original;
        private long _sf2Original;
        private long _sf3Original;
        private long _sf4Original;
        private long _usersOriginal;
        private long _flagsOriginal;
        private string _barcodeOriginal;
        private string _FormulaBaseOriginal;
        private bool _FormulaByWeightOriginal;
        /// <summary>
        /// This is kept so that CancelEdit can put the dirty flag back to what it was when the
        /// snapshot was taken.
        /// </summary>
        private bool _isDirtyOriginal;
        /// <summary>
        /// This guards BeginEdit. While it is true, further BeginEdit calls leave the snapshot
        /// alone, so it keeps the values from the start of the edit.
        /// </summary>
        private bool _editing = false;
        /// <summary>
        /// This is the owning collection, set through setParent. The path getter falls back to its
        /// path, and CancelEdit removes a new record from it.
        /// </summary>
        private BasesCollection _parent;
        /// <summary>
        /// This is true from construction until EndEditIntern. It makes save issue an INSERT
        /// instead of an UPDATE, and makes delete skip its SQL.
        /// </summary>
        private bool _new;
        #endregion
        #region Constructors

        /// <summary>
        /// Costruttore senza argomenti
        /// </summary>
        public Base():this(0, "", "") { }
        /// <summary>
        /// Costruttore con argomenti pId, pCode and pDescription
        /// </summary>
        /// <param name="pId">chiave</param>
        /// <param name="pCode">la quota definita dall'utente</param>
        /// <param name="pDescription">la descrizione</param>
        public Base(long pId, string pCode, string pDescription)  : this(pId, pCode, pDescription, "", 1, 16777215, 0, false, 0, false, 100, 0, 0, "", "", "", 0, 0, 0, 0, 0) { }

        /// <summary>
        /// Costruttore con argomenti
        /// </summary>
        /// <param name="ID">chiave</param>
        /// <param name="code">la quota, definita dall'utente</param>
        /// <param name="description">la descrizione</param>
        /// <param name="extCode">il codice esterno</param>
        /// <param name="sw">lo specific weight</param>
        /// <param name="color">il colore</param>
        /// <param name="unitId">l'unita</param>
        /// <param name="kind">la tipologia</param>
        /// <param name="cost">il prezzo di costo</param>
        /// <param name="costByWeigth">true se il prezzo di costo é al peso, false a quantitá</param>
        /// <param name="price">il prezzo di vendita</param>
        /// <param name="priceByWeight">true se il prezzo é al peso, false a quantitá</param>
        /// <param name="fillPerc">la percentuale di riempimento</param>
        /// <param name="note1">nota 1</param>
        /// <param name="note2">nota 2</param>
        /// <param name="note3">nota 3</param>
        /// <param name="sf1">area applicazione (materia, semilavorato, additivo)</param>
        /// <param name="sf2">area applicazione (interno, esterno, ...)</param>
        /// <param name="sf3">area applicazione (opaco, lucido, satinato, ...)</param>
        /// <param name="users">utente</param>
        /// <param name="flags">flags</param>
        public Base(long ID, string code, string description, string extCode, float sw, long color, float cost, bool costByWeight,
            float price, bool priceByWeight, float fillPerc, long unitId, long kind, string note1, string note2, string note3,
            long sf1, long sf2, long sf3, long users, long flags)
        {
            //assegno l'ID
            _ID = ID;
            //assegno la quota
            _code = code;
            //assegno la descrizione
            _description = description;
            //assegno l'extCode
            _extCode = extCode;
            //assegno lo SW
            _sw = sw;
            // The remaining arguments are copied straight into their fields without going through
            // the setters. No change event is raised and the snapshot is not touched.
            _color = color;
            //assegno il costo
            _cost = cost;
            //assegno la modalitá (prezzo peso)
            _costByWeight = costByWeight;
            //assegno il prezzo
            _price = price;
            //assegno la modalitá (prezzo peso)
            _priceByWeight = priceByWeight;
            //assegno fillPerc
            _fillPerc = fillPerc;
            _unitId = unitId;
            _kind = kind;
            _note1 = note1;
            _note2 = note2;
            _note3 = note3;
            _sf1 = sf1;
            _sf2 = sf2;
            _sf3 = sf3;
            // This constructor takes no sf4 argument, so _sf4 keeps its default of 0. As a result,
            // save leaves the [SF4] column out of an INSERT.
            _users = users;
            _flags = flags;
            // A fresh object starts clean, but the originals are still at their defaults (0, null,
            // false). A setter called before BeginEdit or EndEditIntern therefore compares against
            // those defaults. For example, _code "" against a null _codeOriginal makes isDirty
            // true.
            _isDirty = false;
            _editing = false;
            _barcode = "";
            _FormulaBase = "";
            _FormulaByWeight = false;
            // A constructed record counts as not yet stored. Its first save issues an INSERT, and
            // delete runs no SQL for it.
            _new = true;
        }

        /// <summary>
        /// This matches the previous constructor except that it also takes sf4. The argument count,
        /// 21 or 22, decides which of the two runs.
        /// </summary>
        public Base(long ID, string code, string description, string extCode, float sw, long color, float cost, bool costByWeight,
            float price, bool priceByWeight, float fillPerc, long unitId, long kind, string note1, string note2, string note3,
            long sf1, long sf2, long sf3, long sf4, long users, long flags)
        {
            //assegno l'ID
            _ID = ID;
            //assegno la quota
            _code = code;
            //assegno la descrizione
            _description = description;
            //assegno l'extCode
            _extCode = extCode;
            //assegno lo SW
            _sw = sw;
            _color = color;
            //assegno il costo
            _cost = cost;
            //assegno la modalitá (prezzo peso)
            _costByWeight = costByWeight;
            //assegno il prezzo
            _price = price;
            //assegno la modalitá (prezzo peso)
            _priceByWeight = priceByWeight;
            //assegno fillPerc
            _fillPerc = fillPerc;
            _unitId = unitId;
            _kind = kind;
            _note1 = note1;
            _note2 = note2;
            _note3 = note3;
            _sf1 = sf1;
            _sf2 = sf2;
            _sf3 = sf3;
            // A non-zero value here makes save include the [SF4] column in the INSERT.
            _sf4 = sf4;
            _users = users;
            _flags = flags;
            _isDirty = false;
            _editing = false;
            _barcode = "";
            _FormulaBase = "";
            _FormulaByWeight = false;
            _new = true;
        }

        #endregion Constructors
        #region Properties
        public string path
        {
            get
            {
                // The fallback needs both an empty or null local path and a parent. Without a
                // parent, _path is returned as it is, possibly null.
                if (_path == "" || _path == null)
                {
                    if (_parent != null)
                        return _parent.path;
                }
                return _path;
            }
            set
            {
                _path = value;
            }
        }
        public bool isDirty
        {
            get { return _isDirty; }
            // This sets the flag directly, without raising PropertyChanged. The next real property
            // change recomputes the flag from the snapshot and overwrites whatever was set here.
            set { _isDirty = value; }
        }
        public string isDirtyMessage
        {
            get
            {
                // The message is empty for a clean record and fixed text for a dirty one. It is
                // not refreshed by any PropertyChanged notification.
                if (!_isDirty)
                    return string.Empty;
                else
                    return "BASE NOT SAVED";
            }
        }
        public string statusMessage
        {
            get
            {
                // The string is built from the current fields. For example, a dirty record with ID
                // 5, code "A1" and description "Red" gives "(*) 5 - A1 - Red", and a clean one
                // gives "5 - A1 - Red".
                string sRet = _isDirty ? "(*) " : string.Empty;
                sRet += _ID + " - "  + _code + " - " + _description;
                return sRet;
            }
        }
        /// <summary>
        /// la chiave
        /// </summary>
        public long ID
        {
            get { return _ID; }
            set
            {
                try
                {
                    // Assigning the same value changes nothing and raises no event.
                    if (checkDirty(_ID, value))
                    {
                        // _IDOriginal is not changed here. save still targets the row stored under
                        // the old ID and writes the new ID into it through the SET clause.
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
        /// <summary>
        /// la quota, definita dall'utente
        /// </summary>
        public string code
        {
            get { return _code; }
            set
            {
                try
                {
                    // For strings, checkDirty compares by content. A null old value with a
                    // non-null new one counts as a change, and a non-null old value with a null
                    // new one does too.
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
        /// la descrizione
        /// </summary>
        public string description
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
        /// il codice esterno
        /// </summary>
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
                        checkPropertyChanged("extCode");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// lo specific weight
        /// </summary>
        public float sw
        {
            get { return _sw; }
            set
            {
                try
                {
                    // checkDirty compares floats for exact equality, so any difference in the
                    // stored bits counts as a change, however small.
                    if (checkDirty(_sw, value))
                    {
                        _sw = value;
                        checkPropertyChanged("sw");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// il colore
        /// </summary>
        public long color
        {
            get { return _color; }
            set
            {
                try
                {
                    // The long values are boxed when passed to checkDirty. It uses Equals, so two
                    // equal longs compare as equal even though the boxes are different objects.
                    if (checkDirty(_color, value))
                    {
                        _color = value;
                        checkPropertyChanged("color");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// il prezzo di costo
        /// </summary>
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
                        checkPropertyChanged("cost");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// true se il prezzo è al peso , false a quantità
        /// </summary>
        public bool costByWeight
        {
            get { return _costByWeight; }
            set
            {
                try
                {
                    // Boolean flags go through the same compare-then-notify path. Setting the
                    // current value again raises nothing.
                    if (checkDirty(_costByWeight, value))
                    {
                        _costByWeight = value;
                        checkPropertyChanged("costByWeight");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// il prezzo di vendita
        /// </summary>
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
                        checkPropertyChanged("price");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// true se il prezzo è al peso , false a quantità
        /// </summary>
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
                        checkPropertyChanged("priceByWeight");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// la percentuale di riempimento
        /// </summary>
        public float fillPerc
        {
            get { return _fillPerc; }
            set
            {
                try
                {
                    if (checkDirty(_fillPerc, value))
                    {
                        _fillPerc = value;
                        checkPropertyChanged("fillPerc");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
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
                        checkPropertyChanged("unitId");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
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
                        checkPropertyChanged("kind");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// nota 1
        /// </summary>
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
                        checkPropertyChanged("note1");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// nota 2
        /// </summary>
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
                        checkPropertyChanged("note2");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// nota 3
        /// </summary>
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
                        checkPropertyChanged("note3");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// area applicazione
        /// </summary>
        public long sf1
        {
            get { return _sf1; }
            set
            {
                try
                {
                    // SF1 to SF3 take part in identifying the stored row. Changing one does not
                    // move the match, because save's WHERE clause uses _sf1Original to
                    // _sf3Original.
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
        /// <summary>
        /// area applicazione
        /// </summary>
        public long sf2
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
        /// <summary>
        /// area applicazione
        /// </summary>
        public long sf3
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
        /// <summary>
        /// area applicazione
        /// </summary>
        public long sf4
        {
            get { return _sf4; }
            set
            {
                try
                {
                    if (checkDirty(_sf4, value))
                    {
                        // save writes [SF4] in an UPDATE when this value or its original is
                        // non-zero. If both are 0, the column is left out, so tables without SF4
                        // keep working.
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
        /// utente
        /// </summary>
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
                        checkPropertyChanged("users");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// flag
        /// </summary>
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
                        checkPropertyChanged("flags");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// BarCode
        /// </summary>
        public string barcode
        {
            get { return _barcode;}
            set
            {
                try
                {
                    // save clears the stored barcode whenever the license lacks the barcode flag,
                    // whatever value is set here.
                    if (checkDirty(_barcode, value))
                    {
                        _barcode = value;
                        checkPropertyChanged("barcode");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// FormulaBase
        /// </summary>
        public string FormulaBase
        {
            get { return _FormulaBase; }
            set
            {
                try
                {
                    if (checkDirty(_FormulaBase, value))
                    {
                        // This value reaches the database through the [Formula] column.
                        _FormulaBase = value;
                        checkPropertyChanged("FormulaBase");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// FormulaBase by weight
        /// </summary>
        public bool FormulaByWeight
        {
            get { return _FormulaByWeight; }
            set
            {
                try
                {
                    if (checkDirty(_FormulaByWeight, value))
                    {
                        _FormulaByWeight = value;
                        checkPropertyChanged("FormulaByWeight");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// informazioni supplementari sul prodotto
        /// NON É L'OGGETTO RELATIVO alla proprietá della tabella
        /// </summary>
        public string info
        {
            get { return _info; }
            // Unlike the other properties, this setter raises no PropertyChanged event and does
            // not touch isDirty.
            set { _info = value; }
        }

        #endregion properties
        #region Methods
        /// <summary>
        /// carica le caratteristiche della base che ha l'ID passato come argomento
        /// </summary>
        /// <param name="ID">l'ID della base da caricare</param>
        public void load(long ID)
        {
            //creo la query da esguire
            string sql = "SELECT Bases.* FROM Bases WHERE ID=" + ID;
            //definisco il percorso tabella
            globalVariables.GdataAccess.setDbPath(path);
            //eseguo la query
            WithNullDataReader dr = globalVariables.GdataAccess.restituisciDataReader(sql);
            //leggo i dati
            if (dr.Read())
            {
                // This block runs only when a row with the given ID exists. Otherwise every field
                // keeps its value and the record stays new. Columns are read by position, and
                // indices 0 to 18 hold ID through SF3. Column 19 is therefore SF4 on tables that
                // have it and Users on tables that do not, which is how the table layout is
                // detected.
                string sName19 = dr.GetName(19);
                bool bIsSF4 = sName19.Equals("SF4", StringComparison.OrdinalIgnoreCase);
                // This is a positional cursor that each read moves forward. The order of the reads
                // below must match the column order of the table. Without SF4, Users is read at
                // 19, Flags at 20 and BarCode at 21.
                int iCol = 0;
                //assegno l'ID appena letto alla property relativa
                _ID = dr.GetInt32(iCol++);
                //assegno il code alla property relativa
                _code = dr[iCol++].ToString();
                //assegno la description alla property relativa
                _description = dr[iCol++].ToString();
                //assegno l'extCode alla property relativa
                _extCode = dr[iCol++].ToString();
                //assegno i dati.
                _sw = dr.GetFloat(iCol++, 1);
                // The second argument here, and on the sw and fillPerc reads, is the value the
                // three-argument constructor gives those fields.
                _color = dr.GetInt32(iCol++, 16777215);
                _cost = dr.GetFloat(iCol++);
                _costByWeight = dr.GetBoolean(iCol++);
                _price = dr.GetFloat(iCol++);
                _priceByWeight = dr.GetBoolean(iCol++);
                _fillPerc = dr.GetFloat(iCol++, 100);
                _unitId = dr.GetInt32(iCol++);
                _kind = dr.GetInt32(iCol++);
                _note1 = dr[iCol++].ToString();
                _note2 = dr[iCol++].ToString();
                _note3 = dr[iCol++].ToString();
                _sf1 = dr.GetInt32(iCol++);
                _sf2 = dr.GetInt32(iCol++);
                _sf3 = dr.GetInt32(iCol++);
                // When the table has no SF4 column, _sf4 keeps its current value, 0 for a freshly
                // constructed record, and the cursor does not advance.
                if (bIsSF4)
                    _sf4 = dr.GetInt32(iCol++);
                _users = dr.GetInt32(iCol++);
                _flags = dr.GetInt32(iCol++);

                // If the BarCode column cannot be read, the catch adds it to the table and leaves
                // the barcode empty. The load itself continues.
                try
                {
                    _barcode = dr[iCol++].ToString();
                }
                catch
                {
                    _barcode = "";
                    //se non ci riesco é perché la colonna non é stata creata.
                    //la creo
                    globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Bases] ADD COLUMN [BarCode] NVARCHAR(255)");
                }

                // This works the same way for the [Formula] column, which holds _FormulaBase.
                try
                {
                    _FormulaBase = dr[iCol++].ToString();
                }
                catch
                {
                    _FormulaBase = "";
                    //se non ci riesco é perché la colonna non é stata creata.
                    //la creo
                    globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Bases] ADD COLUMN [Formula] NVARCHAR(255)");
                }
                // This branch closes the reader before adding the boolean [Formula_byWeight]
                // column with a default of false, then leaves the field false.
                try
                {
                    _FormulaByWeight = dr.GetBoolean(iCol++);
                }
                catch
                {
                    _FormulaByWeight = false;
                    dr.Close();
                    globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Bases] ADD COLUMN [Formula_byWeight] boolean NOT NULL default false");
                }
                // The record read from the database is now neither new nor dirty, and its values
                // become the originals.
                EndEditIntern();
            }
            //chiudo il datareader
            dr.Close();
        }
        /// <summary>
        /// salva le caratteristiche della base nel DB
        /// </summary>
        public void save()
        {
            try
            {
                // If the license lacks the barcode flag, the barcode is blanked without using the
                // setter, so isDirty is not affected. When nothing else changed, no statement runs
                // and the blank is never stored.
                if (globalVariables.Glicense.GetFlag(HERO_License.SoftwareLicenses.E_TintWiseLabLicenseFlags.eVTWLLicenseFlagBarcode) == false)
                {//se la licenza non contempla la gestione del barcode, non salvo il barcode
                    _barcode = "";
                }

                // A clean record that has already been stored writes nothing. In that case
                // EndEditIntern is also skipped, so the snapshot stays as it was.
                if (_isDirty || _new)
                {
                    string sql;
                    // A new record is inserted with the ID it already holds in _ID. This method
                    // does not generate keys.
                    if (_new)
                    {
                        // Every text value has its single quotes doubled so it can sit inside a
                        // quoted SQL literal. Float values go through _nfi. Booleans are
                        // concatenated as True or False. SF4 is written only when set, since only the
                        // newer table layout has that column.
                        sql = "INSERT INTO Bases ([ID], [Code], [Description], [Ext_Code], [SW], [Color], [Cost], [Cost_byWeight], [Price]," +
                              " [Price_byWeight], [FillPerc], [Unit_ID], [Kind], [Note1], [Note2], [Note3], [SF1], [SF2], [SF3]," + (_sf4 != 0 ? " [SF4]," : "") + " [Users], [Flags], [BarCode], [Formula], [Formula_byWeight]) VALUES(" +
                                _ID + ", '" + _code.Replace("'", "''") + "', '" + _description.Replace("'", "''") + "', '" + _extCode.Replace("'", "''") + "', " +
                                _sw.ToString(_nfi) + ", " + _color + ", " + _cost.ToString(_nfi) + ", " + _costByWeight + ", " + _price.ToString(_nfi) + ", " +
                                _priceByWeight.ToString() + ", " + _fillPerc.ToString(_nfi) + ", " + _unitId + ", " + _kind + ", '" + _note1.Replace("'", "''") +
                                "', '" + _note2.Replace("'", "''") + "', '" + _note3.Replace("'", "''") + "', " + _sf1 + ", " + _sf2 + ", " + _sf3 + ", " + (_sf4 != 0 ? _sf4 + ", " : "") + _users +
                                ", " + _flags + ", '" + _barcode.Replace("'", "''") + "', '" + _FormulaBase.Replace("'", "''") + "', " + _FormulaByWeight + ");";
                    }
                    else
                    {
                        // The SET clause includes [ID], so a changed key is written to the row.
                        // The WHERE clause uses _IDOriginal and the original SF values, so the row
                        // is found under its stored identity.
                        sql = "UPDATE Bases SET " +
                                " [ID]=" + _ID + ", [Code]='" + _code.Replace("'", "''") + "', [Description]='" + _description.Replace("'", "''") +
                                "', [Ext_Code]='" + _extCode.Replace("'", "''") + "', [SW]=" + _sw.ToString(_nfi) +
                                ", [Color]=" + _color + ", [Cost]=" + _cost.ToString(_nfi) +
                                ", [Cost_byWeight]=" + _costByWeight + ", [Price]=" + _price.ToString(_nfi) +
                                ", [Price_byWeight]=" + _priceByWeight + ", [FillPerc]=" + _fillPerc.ToString(_nfi) + ", [Unit_ID]=" + _unitId +
                                ", [Kind]=" + _kind + ", [Note1]='" + _note1.Replace("'", "''") + "', [Note2]='" + _note2.Replace("'", "''") +
                                "', [Note3]='" + _note3.Replace("'", "''") + "', [SF1]=" + _sf1 +
                                ", [SF2]=" + _sf2 + ", [SF3]=" + _sf3 + (_sf4 != 0 || _sf4Original != 0 ? ", [SF4]=" + _sf4 : "") + ", [Users]=" + _users.ToString() + ", [Flags]=" + _flags.ToString() +
                                ", [BarCode]='" + _barcode.Replace("'", "''") +
                                "', [Formula]='" + _FormulaBase.Replace("'", "''") + "', [Formula_byWeight]=" + _FormulaByWeight +
                                " WHERE [ID]=" + _IDOriginal;

                        // An original SF1 above 0 is matched exactly. 0 or below matches a column
                        // that is 0 or NULL. For example, an original of 0 adds " AND ([SF1]=0 or
                        // SF1 Is NULL)".
                        if (_sf1Original > 0)
                            sql += " AND [SF1]=" + _sf1Original.ToString() ;
                        else
                            sql += " AND ([SF1]=0 or SF1 Is NULL)";

                        // SF2 uses the same rule as SF1: a positive original is matched exactly,
                        // otherwise 0 or NULL is matched.
                        if (_sf2Original > 0)
                            sql += " AND [SF2]=" + _sf2Original.ToString();
                        else
                            sql += " AND ([SF2]=0 or SF2 Is NULL)";

                        // SF3 uses the same rule, which completes the key of ID plus SF1 to SF3
                        // that identifies the row to update.
                        if (_sf3Original > 0)
                            sql += " AND [SF3]=" + _sf3Original.ToString();
                        else
                            sql += " AND ([SF3]=0 or SF3 Is NULL)";
                    }
                    // GdataAccess is a shared global, so its database path has to be set to this
                    // record's path right before each statement runs.
                    globalVariables.GdataAccess.setDbPath(path);
                    // If this call throws, EndEditIntern is skipped and the record keeps its new
                    // and dirty state, so save can be tried again.
                    globalVariables.GdataAccess.eseguiNonQuery(sql);
                    // After a successful write the record is neither new nor dirty, and its values
                    // become the originals.
                    EndEditIntern();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// cancella la base dal database
        /// </summary>
        public void delete()
        {
            try
            {
                // A new record has no stored row, so only records that are already stored run the
                // DELETE.
                if (!_new)
                {
                    string sql = "";
                    // The row is matched on the original ID and the original SF1 to SF3, as in the
                    // UPDATE. An original value of 0 also matches NULL.
                    sql = "DELETE * FROM Bases WHERE [ID]=" + _IDOriginal;
                    // Only an original of exactly 0 takes the branch that also matches NULL. Any
                    // other value, including a negative one, is matched exactly.
                    if (_sf1Original == 0)
                    {
                        sql += " and (SF1 = 0 or SF1 Is NULL)";
                    }
                    else
                    {
                        sql += " and [SF1] = " + _sf1Original.ToString();
                    }
                    if (_sf2Original == 0)
                    {
                        sql += " and (SF2 = 0 or SF2 Is NULL)";
                    }
                    else
                    {
                        sql += " and [SF2] = " + _sf2Original.ToString();
                    }
                    if (_sf3Original == 0)
                    {
                        sql += " and (SF3 = 0 or SF3 Is NULL)";
                    }
                    else
                    {
                        sql += " and [SF3] = " + _sf3Original.ToString();
                    }


                    // As in save, the shared data access must point at this record's path before
                    // the statement runs.
                    globalVariables.GdataAccess.setDbPath(path);
                    globalVariables.GdataAccess.eseguiNonQuery(sql);
                }

                // This runs for new records too. It clears _new and snapshots the current values,
                // so a later save on this object issues an UPDATE rather than an INSERT.
                EndEditIntern();

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Resets the value fields to zero, false or empty and clears isDirty. _sf4, the originals,
        /// _new, _editing, _path, _info and _parent are left as they are, and no event is raised.
        /// </summary>
        private void initializeFields()
        {
            _ID = 0;
            _code = string.Empty;
            _description = string.Empty;
            _extCode = string.Empty;
            _sw = 0;
            _color = 0;
            _cost = 0;
            _costByWeight = false;
            _price = 0;
            _priceByWeight = false;
            _fillPerc = 0;
            _unitId = 0;
            _kind = 0;
            _note1 = string.Empty;
            _note2 = string.Empty;
            _note3 = string.Empty;
            _sf1 = 0;
            _sf2 = 0;
            _sf3 = 0;
            _users = 0;
            _flags = 0;
            _barcode = "";
            _FormulaBase = "";
            _FormulaByWeight = false;
            _isDirty = false;
        }
        /// <summary>
        /// Both values arrive boxed as object. Equals compares boxed longs, floats, bools and
        /// strings by value, whereas == on object would compare references. Both null gives false,
        /// and null on only one side gives true. For example, an old 5L and a new 5L give false, so
        /// the setter does nothing.
        /// </summary>
        private bool checkDirty(object oldValue, object newValue)
        {
            bool blRet = false;
            try
            {
                if (oldValue == null)
                {
                    if (newValue != null) { blRet = true; }
                }
                else
                {
                    blRet = (oldValue.Equals(newValue) == false);
                }
                return blRet;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void checkPropertyChanged(string propName)
        {
            // isDirty is recomputed against the snapshot every time rather than simply set to
            // true. Setting a field back to its original value therefore clears the flag again.
            // The originals are filled by BeginEdit, and by load and save through EndEditIntern.
            isDirty = (_ID != _IDOriginal || _code != _codeOriginal || _description != _descriptionOriginal
                || _extCode != _extCodeOriginal || _sw != _swOriginal || _color != _colorOriginal || _cost != _costOriginal
                || _costByWeight != _costByWeightOriginal || _price != _priceOriginal || _priceByWeight != _priceByWeightOriginal 
                || _fillPerc != _fillPercOriginal || _unitId != _unitIdOriginal || _kind != _kindOriginal || _note1 != _note1Original
                || _note2 != _note2Original || _note3 != _note3Original || _sf1 != _sf1Original || _sf2 != _sf2Original
                || _sf3 != _sf3Original || _sf4 != _sf4Original || _users != _usersOriginal || _flags != _flagsOriginal || _barcode != _barcodeOriginal
                || _FormulaBase != _FormulaBaseOriginal || _FormulaByWeight != _FormulaByWeightOriginal);

            // Handlers see isDirty already updated. Only the changed property is named: no
            // notification is raised for isDirty, isDirtyMessage or statusMessage.
            if (_propertyChanged != null) { _propertyChanged(this, new PropertyChangedEventArgs(propName)); }
        }

        #endregion

        #region IEditableObject Members

        /// <summary>
        /// Copies values through the public setters, so each differing value raises PropertyChanged
        /// and updates isDirty. flags, sf4, barcode, FormulaBase, FormulaByWeight, info and path
        /// are not copied. A copied ID leaves _IDOriginal alone, so save rewrites the old row.
        /// </summary>
        public void paste(Base pPasteBase)
        {
            ID = pPasteBase.ID;
            fillPerc = pPasteBase.fillPerc;
            price = pPasteBase.price;
            code = pPasteBase.code;
            description = pPasteBase.description;
            cost = pPasteBase.cost;
            costByWeight = pPasteBase.costByWeight;
            color = pPasteBase.color;
            extCode = pPasteBase.extCode;
            kind = pPasteBase.kind;
            note1 = pPasteBase.note1;
            note2 = pPasteBase.note2;
            note3 = pPasteBase.note3;
            price = pPasteBase.price;
            priceByWeight = pPasteBase.priceByWeight;
            sf1 = pPasteBase.sf1;
            sf2 = pPasteBase.sf2;
            sf3 = pPasteBase.sf3;
            sw = pPasteBase.sw;
            users = pPasteBase.users;
            unitId = pPasteBase.unitId;
        }
        /// <summary>
        /// The parent provides the fallback database path and receives the Remove call when a new
        /// record is cancelled.
        /// </summary>
        internal void setParent(BasesCollection parent)
        {
            this._parent = parent;
        }
        /// <summary>
        /// This lets the owner set the new flag directly, which switches save between INSERT and
        /// UPDATE and decides whether delete runs SQL.
        /// </summary>
        internal void setNew(bool value)
        {
            this._new = value;
        }
        /// <summary>
        /// Only the first call of an edit takes the snapshot. Repeated calls while _editing is set
        /// keep the values from the start of the edit, which CancelEdit restores.
        /// </summary>
        public void BeginEdit()
        {
            if (!_editing)
            {
                this._IDOriginal = this._ID;
                this._codeOriginal = this._code;
                this._descriptionOriginal = this._description;
                this._extCodeOriginal = this._extCode;
                this._swOriginal = this._sw;
                this._colorOriginal = this._color;
                this._costOriginal = this._cost;
                this._costByWeightOriginal = this._costByWeight;
                this._priceOriginal = this._price;
                this._priceByWeightOriginal = this._priceByWeight;
                this._fillPercOriginal = this._fillPerc;
                this._unitIdOriginal = this._unitId;
                this._kindOriginal = this._kind;
                this._note1Original = this._note1;
                this._note2Original = this._note2;
                this._note3Original = this._note3;
                this._sf1Original = this._sf1;
                this._sf2Original = this._sf2;
                this._sf3Original = this._sf3;
                this._sf4Original = this._sf4;
                this._usersOriginal = this._users;
                this._flagsOriginal = this._flags;
                this._barcodeOriginal = this._barcode;
                this._FormulaBaseOriginal = this._FormulaBase;
                this._FormulaByWeightOriginal = this._FormulaByWeight;
                // The dirty flag is captured as well, so a cancelled edit brings back the earlier
                // dirty or clean state.
                this._isDirtyOriginal = this._isDirty;
                this._editing = true;
            }
        }

        /// <summary>
        /// A new record is removed from its parent instead of being rolled back, which requires
        /// setParent to have been called. A record that is already stored gets every field back
        /// from the snapshot, with no PropertyChanged events.
        /// </summary>
        public void CancelEdit()
        {
            if (_new)
            {
                // The record leaves the collection but keeps its field values.
                this._parent.Remove(this);
            }
            else {
                // The fields are restored directly, not through the setters, so bound controls are
                // not notified of the reverted values.
                this._ID = this._IDOriginal;
                this._code = this._codeOriginal;
                this._description = this._descriptionOriginal;
                this._extCode = this._extCodeOriginal;
                this._sw = this._swOriginal;
                this._color = this._colorOriginal;
                this._cost = this._costOriginal;
                this._costByWeight = this._costByWeightOriginal;
                this._price = this._priceOriginal;
                this._priceByWeight = this._priceByWeightOriginal;
                this._fillPerc = this._fillPercOriginal;
                this._unitId = this._unitIdOriginal;
                this._kind = this._kindOriginal;
                this._note1 = this._note1Original;
                this._note2 = this._note2Original;
                this._note3 = this._note3Original;
                this._sf1 = this._sf1Original;
                this._sf2 = this._sf2Original;
                this._sf3 = this._sf3Original;
                this._sf4 = this._sf4Original;
                this._users = this._usersOriginal;
                this._flags = this._flagsOriginal;
                this._barcode = this._barcodeOriginal;
                this._FormulaBase = this._FormulaBaseOriginal;
                this._FormulaByWeight = this._FormulaByWeightOriginal;
                // _info and _path are not part of the snapshot and keep their current values.
                this._isDirty = this._isDirtyOriginal;
            } 
            // Clearing the flag lets the next BeginEdit take a fresh snapshot.
            _editing = false;
        }

        /// <summary>
        /// Values, snapshot and _editing are left as they are. Because _editing stays set, a later
        /// BeginEdit keeps the existing snapshot until CancelEdit or EndEditIntern clears the flag.
        /// </summary>
        public void EndEdit()
        {
        }
        /// <summary>
        /// Called after load, save and delete. It marks the record as stored and makes its current
        /// values the new originals.
        /// </summary>
        public void EndEditIntern()
        { 
            // Once this is cleared, save issues UPDATE and delete runs its SQL for this record.
            _new= false;
            // This must be false before BeginEdit runs, otherwise BeginEdit skips the copy and the
            // old snapshot remains.
            _editing = false;
            // The stored values become the originals that UPDATE and DELETE match.
            BeginEdit();
            // BeginEdit set the flag to true, so it is cleared again here. The next edit session
            // then takes its own snapshot.
            _editing = false;
            // Current values now equal the originals, so the record is clean. This is assigned
            // directly and raises no notification.
            _isDirty=false;
        }
        #endregion
    }
}
