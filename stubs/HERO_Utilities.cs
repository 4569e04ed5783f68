// Stand-in for the outside HERO_Utilities library (form base class, serialisable settings base
// class and the data path setting), written from this project's callers.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace HERO_Utilities
{
    /// <summary>
    /// A Form that paints its background with a vertical gradient.
    /// </summary>
    public class BaseFormGradient : Form
    {
        public BaseFormGradient()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (ClientRectangle.Width == 0 || ClientRectangle.Height == 0)
                return;
            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, Color.White, BackColor, LinearGradientMode.Vertical))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }
    }
}

namespace HERO_Utilities.BaseClasses
{
    /// <summary>
    /// Base of settings classes kept in an XML file: it holds the file's folder and name.
    /// </summary>
    public abstract class BaseSerializableClass
    {
        private string _xmlPath = "";
        private string _xmlFileName = "";
        private string _xmlFullFileName;

        public virtual string XmlPath
        {
            get { return _xmlPath; }
            set { _xmlPath = value; }
        }

        public virtual string XmlFileName
        {
            get { return _xmlFileName; }
            set { _xmlFileName = value; }
        }

        /// <summary>
        /// XmlPath joined with XmlFileName unless a full name was set.
        /// </summary>
        public virtual string XmlFullFileName
        {
            get { return _xmlFullFileName ?? Path.Combine(XmlPath, XmlFileName); }
            set { _xmlFullFileName = value; }
        }

        protected abstract void DoCloneInfoFrom(object pClone);

        protected abstract void SetDefaultData();
    }
}

namespace HERO_Utilities.Statics
{
    /// <summary>
    /// The data folder of the program: the HERO_DATA_PATH environment variable, else a HERO
    /// folder under the user's local application data.
    /// </summary>
    public static class HEROPath
    {
        public static string HERODataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("HERO_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HERO");
                return path;
            }
        }
    }
}
