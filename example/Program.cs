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
            string folder = Path.GetFullPath(args[0]);
            // A folder that holds no structure yet gets a small one first.
            if (!File.Exists(Path.Combine(folder, "Main.mdb")))
                CreateStructure(folder);
            DbStructure structure = new DbStructure(folder);
            structure.loadAll();
            globalVariables.GselectedDbStructure = structure;
            // The program's image list; blank placeholders stand for its art.
            ImageClassList.myImagesList = new ImageList();
            for (int i = 0; i < 16; i++)
                ImageClassList.myImagesList.Images.Add(new Bitmap(16, 16));
            Application.Run(new frmCansAss());
        }

        /// <summary>
        /// Makes and saves a structure of two levels (brands, then products) and two keys: three
        /// bases, colorants and cans, two brands with two products each, a can association on a
        /// brand and on a product, and a formula.
        /// </summary>
        static void CreateStructure(string folder)
        {
            Directory.CreateDirectory(folder);
            DbStructure s = new DbStructure(folder);
            globalVariables.GselectedDbStructure = s;
            Config c = s.config;
            c.ID = 1; c.code = "EX"; c.description = "Example"; c.nSF = 3; c.nKeys = 2;
            c.sf1 = "Brand"; c.sf2 = "Product"; c.sf3 = ""; c.sf4 = "";
            c.key1 = "Code"; c.key2 = "Name"; c.key3 = "";
            string[] shades = { "White", "Medium", "Deep" };
            string[] colorants = { "Red", "Yellow", "Black" };
            for (int i = 0; i < 3; i++)
            {
                Base b = (Base)s.bases.AddNew();
                b.code = "B" + shades[i][0];
                b.description = shades[i] + " base";
                b.sw = 1.2f;
                Component k = (Component)s.components.AddNew();
                k.code = colorants[i].Substring(0, 3).ToUpper();
                k.description = colorants[i];
                k.sw = 1.5f;
                Can can = (Can)s.cans.AddNew();
                can.code = (i * 2 + 1) + "L";
                can.description = (i * 2 + 1) + " litres";
                can.capacity = (i * 2 + 1) * 1000;
            }
            for (int brand = 1; brand <= 2; brand++)
            {
                IntermediateLevel b = new IntermediateLevel(brand, "BR" + brand, "Brand " + brand);
                s.firstLevels.Add(b);
                b.cansAss.Add(new CansAss(3, 3));
                for (int product = 1; product <= 2; product++)
                    b.nextLevels.Add(new LastLevel(product, "P" + brand + product, "Product " + brand + "." + product));
            }
            LastLevel last = (LastLevel)((IntermediateLevel)s.firstLevels[0]).nextLevels[0];
            last.cansAss.Add(new CansAss(1, 1, 2f, false, 9.5f, false, 0, 900f, false, true, 0f, false, false, 0, 0));
            Formula.Formula f = new Formula.Formula();
            f.ID = 1;
            f.key1 = "F001";
            f.key2 = "Sunset";
            f.baseId = 1;
            f.baseQuantity = 900;
            f.formula = "1;10.5;2;3;";
            f.canId = 1;
            last.formulas.Add(f);
            s.saveAll();
        }
    }
}
