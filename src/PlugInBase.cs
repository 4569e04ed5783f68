using System;
using System.Windows.Forms;

namespace Formula
{
    /// <summary>
    /// pValue is the progress amount reported by the plugin. pType says whether it is loading or
    /// saving.
    /// </summary>
    public delegate void ProgressBarUpdateEvent(object sender, float pValue, PluginProgressBarEventType pType);

    public delegate void WriteExcelEventHandler(object sender, WriteExcelEventArgs e);

    public interface IImportPlugin
    {
        /// <summary>
        /// "*.*" means the plugin accepts any file type.
        /// </summary>
        string FileExtension();//L'estensione del file che processa; restituisce '*.*' se non supportata
        bool EntireFolder();

        string Code();//Codice da mettete nel DB
        string Description();//Descrizione da mettere nel DB
        /// <summary>
        /// Funzione chiamata da formula per fare l'import di un progetto
        /// </summary>
        /// <param name="sourcePath">Percorso dove si trova il progetto da importare</param>
        /// <param name="destinationPath">Percorso dove si deve importare</param>
        /// <param name="PreviousVersionPath">Percorso dove si trova il progetto della versione precendente</param>
        /// <param name="OverwriteFormulasTable">Sovrascriviamo la tabella delle formule?</param>
        /// <param name="ID">ID della struttura</param>
        /// <param name="UpdateVersion">Se è un aggiornamento, Version da scrivere</param>
        /// <param name="Revision">Se è un aggiornamento, Revision da scrivere</param>
        /// <param name="Description">Se è un aggiornamento, stringa da scrivere in Description</param>
        /// <returns></returns>
        PluginResult createStructure(string sourcePath, string destinationPath, string PreviousVersionPath, bool OverwriteFormulasTable, long ID,
                                     int UpdateVersion, int Revision, string Description);

        /// <summary>
        /// Evento lanciato per gestire la barra di progresso
        /// </summary>
        event ProgressBarUpdateEvent ProgressBarUpdate;
    }

    /// <summary>
    /// Extended contract: callers can test for this interface to show a closing message and fall
    /// back to the base interface otherwise.
    /// </summary>
    public interface IImportPlugin2 : IImportPlugin
    {
        /// <summary>
        /// Returns the user message to show at the end of a successfull plugin execution
        /// </summary>
        string ResultMessage();
    }

    public enum PluginResult
    {
        OK = 0,//Nessun problema
        SOURCE_NOT_FOUND = 1,//La source non c'è
        SOURCE_NOT_COMPATIBLE = 2,//Strutture non compatibili
        DATA_ERROR = 3,//Errori nei dati della struttura
        /// <summary>
        /// The unexpected-failure code is kept apart from the specific codes 1–3.
        /// </summary>
        RUNTIME_ERROR = 99
    }

    /// <summary>
    /// Cosa sta facendo il Plugin quando lancia l'evento ProgressBarUpdate?
    /// </summary>
    public enum PluginProgressBarEventType
    {
        Loading = 0,
        Saving = 1
    }

    /// <summary>
    /// This static class handles the global ImageList of the Formula application.
    /// </summary>
    public static class ImageClassList
    {
        /// <summary>
        /// Global ImageList in which are stored all the images used in Formula.
        /// </summary>
        public static ImageList myImagesList;
    }
}
