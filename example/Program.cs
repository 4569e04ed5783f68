// Example program: does the caller's part for the Formula library and runs its dialog.
// Usage: FormulaExample.exe <structure folder>
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Formula;

namespace FormulaExample
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: FormulaExample.exe <structure folder>");
                return;
            }
            // The empty template databases ship in Base\ next to the library.
            globalVariables._baseDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Base");
            DbStructure structure = new DbStructure(Path.GetFullPath(args[0]));
            structure.loadAll();
            globalVariables.GselectedDbStructure = structure;
            // The program's image list; blank placeholders stand for its art.
            ImageClassList.myImagesList = new ImageList();
            for (int i = 0; i < 16; i++)
                ImageClassList.myImagesList.Images.Add(new Bitmap(16, 16));
            Application.Run(new frmCansAss());
        }
    }
}
