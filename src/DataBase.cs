using System.Collections.Generic;
using System.ComponentModel;     // For BindingList<T>

namespace Formula
{
    #region 'Classi per i mastellini di Feedback'
    /// <summary>
    /// Classe per il calcolo dei mastellini di feedback su formule nelle ricerche
    /// </summary>
    public class BaseID_Total
    {
        /// <summary>
        /// Base ID della corrente base in esame
        /// </summary>
        public long BaseID;
        
        /// <summary>
        /// numero di mastellini da mostrare se HasBasicKeys = 1
        /// </summary>
        public int CurrentTotal;

    /// <summary>
    /// Costruttore
    /// </summary>
        public BaseID_Total()
        {
        }
    }

    /// <summary>
    /// Classe che gestisce una lista di BaseID_Total.
    /// Lista dei totali generali e delle basi con il tipo di feedback
    /// </summary>
    public class ListBasesAndTotal
    {
        /// <summary>
        /// lista delle basi con i relativi totali
        /// </summary>
        public List<BaseID_Total> myBasesList = new List<BaseID_Total>();

        /// <summary>
        /// numero di mastellini da mostrare
        /// </summary>
        public int Total;
        
    /// <summary>
    /// Costruttore
    /// </summary>
        public ListBasesAndTotal()
        {
        }
    }

    /// <summary>
    /// Classe per il calcolo dei mastellini di feedback su categorie che hanno la report
    /// x la visualizzazione del nome base e del totale riferito alla base in oggetto
    /// </summary>
    public class BaseName_Count
    {
        /// <summary>
        /// numero di istanze della stessa base
        /// </summary>
        public long BaseCount;

        /// <summary>
        /// nome della base
        /// </summary>
        public string BaseName = "";
    /// <summary>
    /// Costruttore
    /// </summary>
        public BaseName_Count()
        {
        }
    }

    /// <summary>
    /// Classe per il calcolo dei mastellini di feedback su categorie che hanno la report
    /// </summary>
    public class Diagnostica
    {
        /// <summary>
        /// somma totale basi e formule incluse a partire da nSfLevel+1
        /// </summary>
        public long Totale;

        /// <summary>
        /// nome della SF di appartenenza
        /// </summary>
        public string nomeSF;

        /// <summary>
        /// nomi delle basi con eventuali totali
        /// </summary>
        public List<BaseName_Count> BaseName = new List<BaseName_Count>();

        /// <summary>
        /// intanza della classe
        /// </summary>
        public List<Diagnostica> myList = new List<Diagnostica>();
    
        /// <summary>
        /// calcola il totale delle formule a partire da nSfLevel+1
        /// </summary>
        public void CalculateOnLast()
        {
            // Totale is replaced by the sum of the children's totals, computed depth-first. A node
            // whose list is empty ends with 0, even if Totale was set beforehand.
            if (myList != null)
            {
                Totale = 0;
                for (int i = 0; i < myList.Count; i++)
                {
                    myList[i].CalculateOnLast();
                    Totale += myList[i].Totale;
                }
            }
        }
        /// <summary>
        /// Costruttore
        /// </summary>
        public Diagnostica()
        {
        }
    }

    #endregion
}
