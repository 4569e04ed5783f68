using System;
using System.Data;
using System.Data.OleDb;
using System.ComponentModel;     // For BindingList<T>
using System.Globalization;//x il numbernumberformat

namespace Formula
{
    /// <summary>
    /// Collection of components.
    /// </summary>
    public class ComponentsCollection : BindingList<Component>
    {
        private string _path;
        private bool _isEmpty;
        private DbStructure _parent;
        /// <summary>
        /// Costruttore
        /// </summary>
        public ComponentsCollection() : this(false)
        {
        }

        /// <summary>
        /// Shared number format that always uses "." as the decimal separator, whatever the machine
        /// locale.
        /// </summary>
        public static NumberFormatInfo _nfi;

        /// <summary>
        /// Runs once per type, before any instance or static member is used.
        /// </summary>
        static ComponentsCollection()
        {
            _nfi = new NumberFormatInfo();
            _nfi.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Costruttore
        /// </summary>
        public ComponentsCollection(bool pLoad)
            : base()
        {
            // Stays true until a ListChanged notification recounts the items.
            _isEmpty = true;
            // Keeps _isEmpty in step with Count on every list change the collection raises.
            this.ListChanged += new ListChangedEventHandler( ComponentsCollection_ListChanged );
            if( pLoad )
                this.loadComponents();

        }

        /// <summary>
        /// path del database per l'istanza corrente
        /// </summary>
        public string path
        {
            get
            {
                // An explicit path wins. With no explicit path, the parent's folder plus Main.mdb
                // is used. With no parent either, the stored null or empty value is returned.
                if( _path=="" || _path==null )
                    if( _parent != null )
                        return _parent.path + "\\Main.mdb";

                return _path;
            }

            set
            {
                _path = value;
            }
        }
        /// <summary>
        /// Riferimento all'istanza della struttura di formula
        /// a cui appartiene questa collezione di formule.
        /// </summary>
        public DbStructure parent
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
                return !_isEmpty;
            }
        }
        /// <summary>
        /// Metodo per il caricamento di tutte le componenti del database
        /// </summary>
        /// <remarks>
        /// Effettua il caricamento di tutte le componenti del database
        /// e le aggiunge alla collezione.
        /// </remarks>
        public void loadComponents()
        {
            string stSql;

            stSql = "SELECT DISTINCTROW Components.* FROM Components ORDER BY [ID];";

            loadComponents(stSql);
        }
        /// <summary>
        /// Metodo per il caricamento delle componenti tramite query passata come parametro
        /// </summary>
        /// <remarks>
        /// Effettua il caricamento delle componenti tramite le query passata 
        /// come parametro.
        /// </remarks>
        public void loadComponents(string stSql)
        {
            // BindingList.Clear goes through ClearItems, not RemoveItem, so reloading never
            // deletes components from the database.
            this.Clear();
            // Suppresses one notification per row during the bulk load; events are restored after
            // the reader closes.
            this.RaiseListChangedEvents = false;

            // The shared data access object must point at this database before the query is
            // opened.
            globalVariables.GdataAccess.setDbPath( this.path );

            Component oComponent;
            WithNullDataReader oleDataReader;

            oleDataReader = globalVariables.GdataAccess.restituisciDataReader(stSql);

            while (oleDataReader.Read())
            {
                // Fields are read by column position, so the Components table must keep this
                // column order. Column 4 becomes 1 and column 5 becomes 16777215 when they hold
                // null.
                oComponent = new Component(
                             oleDataReader.GetInt32(0),
                             oleDataReader[1].ToString(),
                             oleDataReader[2].ToString(),
                             oleDataReader[3].ToString(),
                             oleDataReader.GetFloat(4, 1), //settato a 1 x la nuova versione x FA
                             oleDataReader.GetInt32(5, 16777215),
                             oleDataReader.GetFloat(6),
                             oleDataReader.GetBoolean(7),
                             oleDataReader.GetFloat(8),
                             oleDataReader.GetBoolean(9),
                             oleDataReader.GetInt32(10),
                             oleDataReader.GetInt32(11),
                             oleDataReader[12].ToString(),
                             oleDataReader[13].ToString(),
                             oleDataReader[14].ToString(),
                             oleDataReader.GetInt32(15),
                             oleDataReader.GetInt32(16),
                             oleDataReader.GetInt32(17),
                             oleDataReader.GetInt32(18),
                             oleDataReader.GetInt32(19)
                             );
            
                // Reading column 20 throws when the table has no BarCode column. That is found on
                // the first row, so the column is added and the query reopened. Reading again
                // lands on that same first row and the loop carries on from the second.
                try
                {
                    oComponent.barcode = oleDataReader[20].ToString();
                }
                catch
                {
                    oleDataReader.Close();
                    globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Components] ADD COLUMN [BarCode] NVARCHAR(255)");
                    oleDataReader = globalVariables.GdataAccess.restituisciDataReader(stSql);
                    oleDataReader.Read();
                    oComponent.barcode = "";
                }


                // The item is added first, then linked to this collection, then its edit state is
                // closed so freshly loaded rows are not treated as changes.
                this.Add(oComponent);
                oComponent.setParent(this);
                oComponent.EndEditIntern();
            }

            oleDataReader.Close();
            // One reset tells bound controls to reread the list and refreshes _isEmpty.
            this.RaiseListChangedEvents = true;
            this.ResetBindings();
        }

        /// <summary>
        /// cancellazione di tutte le componenti modificate della collezione.
        /// </summary>
        public void cancelAll()
        {
            for (int i = this.Count - 1; i >= 0; i--)
            {
                Component oComponent = this.Items[i];
                // Only items with pending edits are rolled back.
                if (oComponent.isDirty)
                {
                    oComponent.CancelEdit();
                }
            }
        }
        /// <summary>
        /// salvataggio di tutte le componenti della collezione.
        /// </summary>
        public void saveAll()
        {
            // One static connection is shared by every save in the loop instead of opening one per
            // component.
            globalVariables.GdataAccess.setDbPath(this.path);
            globalVariables.GdataAccess.OpenStaticConnection();
            try
            {

                foreach (Component componente in this)
                {
                    componente.save();
                }
            }
            finally
            {
                globalVariables.GdataAccess.CloseStaticConnection();
            }
        }

        /// <summary>
        /// Dato un codice restituisce l'ID relativo se esiste
        /// </summary>
        /// <param name="code">Codice del componente da ricercare</param>
        /// <returns>ID se esiste il codice altrimenti -1</returns>
        public long IDfromCode(string code)
        {
            // Exact, case-sensitive match on code. The first match wins and -1 means not found.
            // search() instead ignores case.
            for (int i = 0; i < this.Count; i++)
            {
                Component componente = this.Items[i];
                if (componente.code == code)
                {
                    return componente.ID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Metodo per la ricerca di una componente tramite code
        /// </summary>
        /// <remarks>
        /// Ricerca una componente tramite code all'interno della collezione.
        /// </remarks>
        /// <param name="pCod">code che definisce la chiave della componente che si stà ricercando
        /// codice in formato stringa.</param>
        /// <returns> contenete l'indice della collezione contenente la componente cercata,
        /// altrimenti un valore negativo.</returns>
        public int search(string pCod)
        {
            for (int i = 0; i < this.Count; i++)
	        {
                Component k = this.Items[i];
                // Ordinal, case-insensitive comparison. An item whose code is null throws here.
                if (k.code.Equals(pCod, StringComparison.OrdinalIgnoreCase))
                    return i;
	        };

            //componente non trovata
            return -1;
        }

        /// <summary>
        /// Ritrova l'elemento dall'ID
        /// </summary>
        /// <param name="pID"></param>
        /// <param name="pPosition"></param>
        /// <returns></returns>
        public Component ItemFromID(long pID, out int pPosition)
        {
            // Returns null when not found. pPosition is then 0, the same as a hit on the first
            // item, so check the result for null.
            Component c = null;
            pPosition = 0;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].ID == pID)
                    {
                        c = this[i];
                        pPosition = i;
                        // Setting i to Count ends the loop, so the first match is kept.
                        i = this.Count;
                    }
                }
            }
            catch { }

            return c;
        }

        /// <summary>
        /// Ritrova l'elemento dall'ID
        /// </summary>
        /// <param name="pID"></param>
        /// <returns></returns>
        public Component ItemFromID(long pID)
        {
            // Same lookup as the overload above, without reporting the index.
            Component c = null;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].ID == pID)
                    {
                        c = this[i];
                        i = this.Count;
                    }
                }
            }
            catch { }

            return c;
        }

        /// <summary>
        /// ritrova l'elemento dalla nota 1
        /// </summary>
        /// <param name="pNote1"></param>
        /// <returns></returns>
        public Component ItemFromNOTE1(string pNote1)
        {
            Component c = null;
            try
            {

                for (int i = 0; i < this.Count; i++)
                {
                    // Exact, case-sensitive match on note1. The first match wins and null means
                    // not found.
                    if (this[i].note1 == pNote1)
                    {
                        c = this[i];
                        i = this.Count;
                    }
                }
            }
            catch { }
            return c;
        }
        
        /// <summary>
        /// Ritrova l'elemento dalla descrizione, se esiste.
        /// </summary>
        /// <param name="pDesc"></param>
        /// <param name="pPosition"></param>
        /// <returns></returns>
        public Component ItemFromDesc(string pDesc, out int pPosition)
        {
            Component c = null;
            pPosition = 0;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    // Exact match on description. pPosition stays 0 when nothing matches.
                    if (this[i].description == pDesc)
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
        /// Ritrova l'elemento dalla descrizione, se esiste.
        /// </summary>
        /// <param name="pDesc"></param>
        /// <returns></returns>
        public Component ItemFromDesc(string pDesc)
        {
            Component c = null;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].description == pDesc)
                    {
                        c = this[i];
                        i = this.Count;
                    }
                }
            }
            catch { }
            return c;
        }
        /// <summary>
        /// Rinstitutuisce il primo elemento trovato che contiene il parametro.
        /// </summary>
        /// <param name="pCode">Codice usato come parametro di ricerca.</param>
        /// <returns>Elemento trovato o null se non viene trovato nulla.</returns>
        public Component ItemFromCode(string pCode)
        {
            Component c = null;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    // Exact, case-sensitive match, unlike search(), which ignores case.
                    if (this[i].code == pCode)
                    {
                        c = this[i];
                        i = this.Count;
                    }
                }
            }
            catch { }
            return c;
        }
        /// <summary>
        /// Rinstitutuisce il primo elemento trovato che contiene il parametro.
        /// </summary>
        /// <param name="pCode">Codice usato come parametro di ricerca.</param>
        /// <param name="pPosition"></param>
        /// <returns>Elemento trovato o null se non viene trovato nulla.</returns>
        public Component ItemFromCode(string pCode, out int pPosition)
        {
            Component c=null;
            pPosition =0;
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].code == pCode)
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
        /// Metodo per il calcolo del primo ID di componente non utilizzato
        /// </summary>
        /// <remarks>
        /// Calcola l'ID da assegnare ad una eventuale nuova componente
        /// oppure quando viene aggiunta una componente alla collezione.
        /// </remarks>
        /// <returns>Primo ID non utilizzato.</returns>
        public long FirstFreeID()
        {
            // Highest loaded ID plus one, so gaps are never reused. For example, IDs 3 and 7 give
            // 8, and an empty collection gives 1. Only items already in memory are considered.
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
 
        private void ComponentsCollection_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Sole place where _isEmpty is recomputed.
            _isEmpty = (this.Count == 0);
        }

        protected override object AddNewCore()
        {
            // The new component gets the next free ID and is flagged dirty and new, so a later
            // save treats it as an insert.
            Component oComponent = new Component();
            oComponent.ID = this.FirstFreeID();
            oComponent.isDirty = true;
            oComponent.setNew(true);
            oComponent.setParent(this);
            this.Add(oComponent);
            return oComponent;
        }

        protected override void RemoveItem(int index)
        {
            // Removing an item also deletes it from the database before it leaves the list.
            this.Items[index].delete();
            base.RemoveItem(index);
        }
    }
}
