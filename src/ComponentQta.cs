namespace Formula
{
    /// <summary>
    /// Classe che contiene l'id di una componente e la sua quantità riferita ad una base
    /// </summary>
    public class Component_Qta
    {
        /// <summary>
        /// contiene l'id di una componente di una formula
        /// </summary>
        public long comp_ID;
        /// <summary>
        /// contiene la quantità della componente riferita alla formula di appartenenza
        /// </summary>
        public double comp_Qta;
        /// <summary>
        /// Costruttore
        /// </summary>
        public Component_Qta()
        {
        }
    }

    /// <summary>
    /// Classe che contiene descrizione e quantità di una componente
    /// </summary>
    /// <remarks> 
    /// Viene usato x la gestione componenti condivisibili.
    /// </remarks>    
    public class Component_Desc
    {
        /// <summary>
        /// descrizione componente
        /// </summary>
        public string CompDesc;
        /// <summary>
        /// quantità della componente riferita alla formula di appartenenza
        /// </summary>
        public double comp_Qta;
        ///<summary>
        ///richiede la sostituzione x una componente condivisibile? true / false
        ///</summary>
        public double sw;
    /// <summary>
    /// Costruttore
    /// </summary>
        public Component_Desc()
        {
        }
    }
};
