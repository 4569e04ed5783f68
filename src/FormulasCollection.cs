using System;
using System.Data;
using System.Data.OleDb;
using System.ComponentModel;     // For BindingList<T>
using System.Globalization;//x il numbernumberformat
using System.Collections.Generic;
using System.Windows.Forms;

namespace Formula
{
    /// <summary>
    /// Collection of generic formula to be suggested.
    /// </summary>
    public class FormulasCollection : BindingList<Formula>
    {
        private string _path;
        private bool _isEmpty;
        private LastLevel _parent;
        /// <summary>
        /// Costruttore
        /// </summary>
        public FormulasCollection() : this(null, "", false)
        {
        }

        /// <summary>
        /// Costruttore
        /// </summary>
        public FormulasCollection(LastLevel pParent): this(pParent, "", false)
        {
        }
        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pLoad"></param>
        public FormulasCollection(LastLevel pParent, bool pLoad): this(pParent, "", pLoad)
        {
        }
        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="pPath"></param>
        public FormulasCollection(string pPath): this(null, pPath, false)
        {
        }
        /// <summary>
        /// Costruttore
        /// </summary>
        public FormulasCollection(string pPath, bool pLoad): this(null, pPath, pLoad)
        {
        }
        /// <summary>
        /// Costruttore
        /// </summary>
        public FormulasCollection(LastLevel pParent, string pPath, bool pLoad)
            : base()
        {
            // Every constructor ends here. A null parent and an empty path leave path as the empty
            // value.
            _parent = pParent;
            _path = pPath;
            _isEmpty = true;
            // Keeps _isEmpty tied to the notifications this list raises.
            this.ListChanged += new ListChangedEventHandler( FormulasCollection_ListChanged );
            if (pLoad)
                this.loadFormulas();
        }

        public static NumberFormatInfo _nfi;

        static FormulasCollection()
        {
            // Decimal separator fixed to ".", independent of the current culture.
            _nfi = new NumberFormatInfo();
            _nfi.NumberDecimalSeparator = ".";
        }
      
        /// <summary>
        /// path del database per l'istanza corrente
        /// </summary>
        public string path
        {
            get
            {
                // An explicit path wins; otherwise the parent's folder plus Formulas.mdb is used.
                if (_path == "" || _path == null)
                    if (_parent != null)
                        return _parent.path + "\\Formulas.mdb";

                return _path;
            }

            set
            {
                _path = value;
            }
        }

        /// <summary>
        /// Flag per verificare se collezione e' vuota o meno
        /// </summary>
        public bool isEmpty
        {
            get
            {
                return _isEmpty;
            }
        }
        /// <summary>
        /// Flag per verificare se collezione e' vuota o meno
        /// </summary>
        public bool isNotEmpty
        {
            get
            {
                return ! _isEmpty;
            }
        }
        /// <summary>
        /// Riferimento all'istanza della categoria a cui appartiene questa collezione di formule.
        /// </summary>
        public LastLevel parent
        {
            get
            {
                return _parent;
            }

            set
            {
                _parent = value;
            }
        }
        /// <summary>
        /// Metodo per il caricamento di tutte le formule del database
        /// </summary>
        /// <remarks>
        /// Effettua il caricamento di tutte le formule del database
        /// e le aggiunge alla collezione.
        /// </remarks>
        public void loadFormulas()
        {
            string stSql;

            stSql = "SELECT DISTINCTROW Formulas.* FROM Formulas;";

            loadFormulas(stSql);
        }
        /// <summary>
        /// Cancella le formule vuote dal DB
        /// </summary>
        public void DeleteEmptyFormulas()
        {
            // The shared data access object must point at this formulas database before the
            // delete.
            globalVariables.GdataAccess.setDbPath(this.path);
            //'Cancello le formule vuote dal DB
            string stSql = "DELETE *  FROM Formulas  WHERE ((Key1='' OR Key1 Is NULL) AND (Key2='' OR KEY2 Is NULL) AND (Key3='' OR KEY3 Is NULL) OR (Formula='' OR Formula Is NULL))  ";
            globalVariables.GdataAccess.eseguiNonQuery(stSql);
        }

        /// <summary>
        /// Metodo per il caricamento delle formule tramite query passata come parametro
        /// </summary>
        public void loadFormulas(string stSql)
        {
            // Clear does not go through RemoveItem, so no formula is deleted from the database
            // here.
            this.Clear();  // lancia eventi
            this.RaiseListChangedEvents = false;

            globalVariables.GdataAccess.setDbPath(this.path);

            Formula oFormula;

            WithNullDataReader oleDataReader = globalVariables.GdataAccess.restituisciDataReader(stSql);
            // Lets the UI process messages after the query opens, before the row loop.
            Application.DoEvents();
            while (oleDataReader.Read())
            {
                // Fields are read by column position, so the Formulas table must keep this order.
                oFormula = new Formula(
                    oleDataReader.GetInt32(0),
                    oleDataReader[1].ToString(),
                    oleDataReader[2].ToString(),
                    oleDataReader[3].ToString(),
                    oleDataReader[4].ToString(),
                    oleDataReader.GetFloat(5, 1),
                    oleDataReader.GetInt64(6, -1),
                    oleDataReader.GetFloat(7),
                    oleDataReader.GetBoolean(8),
                    oleDataReader.GetFloat(9),
                    oleDataReader.GetBoolean(10),
                    oleDataReader.GetInt32(11),
                    oleDataReader.GetInt32(12),
                    oleDataReader.GetInt32(13),
                    oleDataReader.GetFloat(14), //qta_dic
                    oleDataReader.GetBoolean(15),
                    oleDataReader[16].ToString(),
                    oleDataReader.GetBoolean(17),
                    oleDataReader.GetInt32(18),
                    oleDataReader[19].ToString(), //code2
                    oleDataReader[20].ToString(), //barcode
                    oleDataReader[21].ToString(),
                    oleDataReader.GetInt32(22),
                    oleDataReader.GetInt32(23),
                    oleDataReader.GetInt32(24)
                    ,""
                    );

                // The column 25 value replaces the barcode passed to the constructor. When the
                // column is missing it is added, the query reopened and the first row read again.
                try
                {
                    oFormula.barcode = oleDataReader[25].ToString();
                }
                catch
                {
                    oleDataReader.Close();
                    globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Formulas] ADD COLUMN [BarCode] NVARCHAR(255)");
                    oleDataReader = globalVariables.GdataAccess.restituisciDataReader(stSql);
                    oleDataReader.Read();
                    oFormula.barcode = "";
                }


                // The item is added, linked to this collection, then its edit state is closed so
                // loaded rows are not dirty.
                this.Add(oFormula);
                oFormula.setParent(this);
                oFormula.EndEditIntern();
            }

            oleDataReader.Close();
            // One reset reaches bound controls and refreshes _isEmpty.
            this.RaiseListChangedEvents = true;
            this.ResetBindings();

        }

        /// <summary>
        /// Lightweight load of only the three keys and the ID; every other field keeps its default
        /// from the empty constructor.
        /// </summary>
        public void loadFormulasKey()
        {
            string stSql = "SELECT Key1, Key2, Key3, ID FROM Formulas;";
            this.Clear();  // lancia eventi
            this.RaiseListChangedEvents = false;

            globalVariables.GdataAccess.setDbPath(this.path);

            Formula oFormula;

            WithNullDataReader oleDataReader = globalVariables.GdataAccess.restituisciDataReader(stSql);
            Application.DoEvents();
            while (oleDataReader.Read())
            {
                oFormula = new Formula();
                oFormula.key1 = oleDataReader[0].ToString();
                oFormula.key2 = oleDataReader[1].ToString();
                oFormula.key3 = oleDataReader[2].ToString();
                // An ID that is null or not numeric makes long.Parse throw.
                oFormula.ID = long.Parse(oleDataReader[3].ToString());

                this.Add(oFormula);
                oFormula.setParent(this);
                oFormula.EndEditIntern();
            }

            oleDataReader.Close();
            this.RaiseListChangedEvents = true;
            this.ResetBindings();

        }

        /// <summary>
        /// cancellazione di tutti le formule modificate della collezione.
        /// </summary>
        public void cancelAll()
        {
            for (int i = this.Count - 1; i >= 0; i--)
            {
                Formula oFormula = this.Items[i];
                if (oFormula.isDirty)
                {
                    oFormula.CancelEdit();
                }
            }
        }
        /// <summary>
        /// salvataggio come nuove delle formule della collezione.
        /// </summary>
        public void saveAllAsNew()
        {
            // No database path is set here; the path set by the last caller is used.
            globalVariables.GdataAccess.OpenStaticConnection();  
            try
            {
                foreach (Formula formula in this)
                {
                    formula.saveAsNew();
                }
            }
            finally
            {
                globalVariables.GdataAccess.CloseStaticConnection();  
            }
        }
        /// <summary>
        /// salvataggio di tutti le formule della collezione.
        /// </summary>
        public void saveAll()
        {
            // The path is set before the connection opens, so every save goes to this collection's
            // database.
            globalVariables.GdataAccess.setDbPath(this.path);
            globalVariables.GdataAccess.OpenStaticConnection();  
            try
            {
                foreach (Formula formula in this)
                  formula.save();
            }
            finally
            {
                globalVariables.GdataAccess.CloseStaticConnection();
            }
        }
        /// <summary>
        /// returns a list of strings that contain the keys of the formulas collection.
        /// returns string type - > format is key1;key2;key3.
        /// </summary>
        /// <remarks>
        /// Generate a list of strings that contain the keys of all the formulas
        /// that are in the collection.
        /// </remarks>
        /// <returns>List of strings that contain the keys
        /// of the formulas that are in the Formulas collection.</returns>
        public List<string> GetKeys(int pKeys)
        {
            List<string> oList = new List<string>();
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    // Only 1, 2 or 3 add entries; any other value returns an empty list. Keys are
                    // joined with ';'.
                    if (pKeys == 1)
                    {
                        oList.Add(this[i].key1);
                    }
                    if (pKeys == 2)
                    {
                        oList.Add(this[i].key1 + ";" + this[i].key2);
                    }
                    if (pKeys == 3)
                    {
                        oList.Add(this[i].key1 + ";" + this[i].key2 + ";" + this[i].key3);
                    }
                    
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return oList;
        }
        /// <summary>
        /// return the  Formula from his ID
        /// </summary>
        /// <param name="pID"></param>
        /// <param name="pPosition"></param>
        /// <returns></returns>
        public Formula ItemFromID(long pID, out int pPosition)
        {
            // When not found, this returns a new empty Formula rather than null, and pPosition
            // stays 0.
            Formula c = new Formula();
            pPosition = 0;
            try
            {

                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].ID == pID)
                    {
                        c = this[i];
                        pPosition = i;
                        i = this.Count;
                    }
                }
            }
            catch { }

            return c;
        }

        /// <summary>
        /// Modifica quantita' di tutte le formule in collezione
        /// </summary>
        /// <param name="Factor"> fattore di cambiamento per la quantità</param>        
        public void ChangeBF(float Factor)
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Scales every base quantity. For example, a factor of 2 turns 0.5 into 1.
                this[i].baseQuantity = this[i].baseQuantity * Factor;
            }
        }
        /// <summary>
        /// settaggio del flag di nuova formula per tutte le formule in collezione
        /// </summary>
        /// <param name="value"> vero o falso</param>        
        public void setNew(bool value)
        {
            for (int i = 0; i < this.Count; i++)
            {
                this[i].setNew(value);
            }

        }
        /// <summary>
        /// Metodo per la ricerca di una formula tramite le chiavi
        /// </summary>
        /// <remarks>
        /// Ricerca una formula tramite tramite le chiavi all'interno della collezione.
        /// </remarks>
        /// <param name="nKey">Numero di chiavi per la ricerca</param>
        /// <param name="Key1">prima chiave per eseguire la ricerca.</param>
        /// <param name="Key2">seconda chiave per eseguire la ricerca.</param>
        /// <param name="Key3">terza chiave per eseguire la ricerca.</param>
        /// <returns> contenete l'indice della collezione contenente la formula cercata,
        /// altrimenti un valore negativo.</returns>
        public int search(long nKey, string Key1, string Key2, string Key3)
        {
            for (int i = 0; i < this.Count; i++)
            {
                Formula k = this.Items[i];
                // nKey sets how many keys must match, all ignoring case. Any other nKey never
                // matches, and a null key on an item throws.
                if ((nKey == 1) && k.key1.Equals(Key1, StringComparison.OrdinalIgnoreCase))
                    return i;
                if ((nKey == 2) && k.key1.Equals(Key1, StringComparison.OrdinalIgnoreCase) && k.key2.Equals(Key2, StringComparison.OrdinalIgnoreCase))
                    return i;
                if ((nKey == 3) && k.key1.Equals(Key1, StringComparison.OrdinalIgnoreCase) && k.key2.Equals(Key2, StringComparison.OrdinalIgnoreCase) && k.key3.Equals(Key3, StringComparison.OrdinalIgnoreCase))
                    return i;
            };
            
            //formula non trovata
            return -1;
        }
        /// <summary>
        /// Modifica quantità delle componenti della formula base filtrando per l'id della formula base
        /// </summary>
        /// <param name="Factor"> fattore di cambiamento per la quantità</param>        
        /// <param name="BaseID">ID base</param>        
        public void ChangeBF(float Factor, long BaseID)
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Only formulas whose baseId equals BaseID are scaled.
                if (this[i].baseId == BaseID)
                {
                    this[i].baseQuantity = this[i].baseQuantity * Factor;
                }
            }
        }

        /// <summary>
        /// Metodo per il calcolo del primo ID di formula non utilizzato
        /// </summary>
        /// <remarks>
        /// Calcola l'ID di formula da assegnare ad una eventuale nuova formula
        /// oppure quando viene aggiunto una formula alla collezione.
        /// </remarks>
        /// <returns>Primo ID di formula non utilizzato.</returns>
        public long FirstFreeID()
        {
            // Maximum loaded ID plus one; an empty collection gives 1.
            long iFirstFreeId = 0;
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].ID > iFirstFreeId)
                {
                    iFirstFreeId = this[i].ID;
                }
            }
            return iFirstFreeId + 1;
        }
        private void FormulasCollection_ListChanged(object sender, ListChangedEventArgs e)
        {
            _isEmpty = (this.Count == 0);
        }

        /// <summary>
        /// crea nella collezione una nuova formula
        /// </summary>        
        protected override object AddNewCore() // IMPLEMENTAZIONE DI ADDNEW()
        {
            Formula oFormula = new Formula();
            // A new formula gets the next free ID and is flagged dirty and new, so saving inserts
            // it.
            oFormula.ID = this.FirstFreeID();
            oFormula.isDirty = true;
            oFormula.setNew(true);
            oFormula.setParent(this);
            this.Add(oFormula);
            return oFormula;
        }
        /// <summary>
        /// A formula added to the collection belongs to it, so it saves and deletes in its database.
        /// </summary>
        protected override void InsertItem(int index, Formula item)
        {
            item.setParent(this);
            base.InsertItem(index, item);
        }
        /// <summary>
        /// cancella elemento dalla collezione
        /// </summary>
        /// <param name="index">indice della formula da cancellare</param>
        protected override void RemoveItem(int index)
        {
            // Deletes the formula from the database before removing it from the list.
            this.Items[index].delete();
            base.RemoveItem(index);
        }
        /// <summary>
        /// cancella elemento dalla collezione
        /// </summary>
        /// <param name="index">indice della formula da cancellare</param>
        /// <param name="pDeleteFromDB">se true cancella anche dal db</param>        
        public void RemoveItem(int index, bool pDeleteFromDB)
        {
            // false removes the formula from the list only and leaves the database row.
            if (pDeleteFromDB)
                this.RemoveItem(index);
            else
                base.RemoveItem(index);
        }
        /// <summary>
        /// validazione di tutte le formule della collezione.
        /// </summary>
        /// <param name="pRemuveIfFail">se true le formule non valide verranno cancellate altrimenti invece no</param>        
        /// <param name="pBases">collezione delle basi caricata </param>        
        public bool validate(bool pRemuveIfFail, BasesCollection pBases)
        {
            try
            {
                if (pRemuveIfFail)
                {
                    // Runs backwards so removing index i does not shift the items still to check.
                    // In this mode the method returns true regardless of failures.
                    for (int i = this.Count - 1; i >= 0; i--)
                    {
                        bool OK = this[i].Validate(pBases);
                        if (!OK)
                        {
                            this[i].delete();  // ELIMINA DA DATABASE
                            // RemoveAt goes through the overridden RemoveItem.
                            this.RemoveAt(i);  // ELIMINA DALLA COLLEZIONE
                        }
                    }

                    return true;
                }
                else
                {
                    bool OK = true;
                    // Stops at the first invalid formula and returns false; an empty collection
                    // returns true.
                    for (int i = 0; i < this.Count; i++)
                    {
                        OK = this[i].Validate(pBases);
                        if (!OK)
                        {
                            i = this.Count;
                        }
                    }
                    return OK;
                }
            }
            catch
            {
                // Any exception during validation is reported as a failed validation.
                return false;
            }
        }

        /// <summary>
        /// validazione di tutte le formule della collezione.
        /// </summary>
        /// <param name="pRemoveIfFail">se true le formule non valide verranno cancellate altrimenti invece no</param>        
        public bool validate(bool pRemoveIfFail)
        {
            try
            {
                // Bases are reloaded from the database on every call.
                BasesCollection oBaseCol = new BasesCollection();
                oBaseCol.parent = globalVariables.GselectedDbStructure;
                oBaseCol.loadBases();

                return validate(pRemoveIfFail, oBaseCol);
            }
            catch (Exception err)
            {
                throw err;
            }
        }
    }
}
