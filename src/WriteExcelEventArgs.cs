using System;

namespace Formula
{
    //Dichiarazione di sotto-classe publica che estende EventArgs 
    public class WriteExcelEventArgs : EventArgs
    {   
        /// <summary>
        /// The progress value sent with each event while an Excel export is being written.
        /// </summary>
        public double Step;
    }
}
