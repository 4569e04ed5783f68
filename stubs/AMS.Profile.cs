// Stand-in for the outside AMS.Profile library: an INI-like store of sections and entries kept in
// an XML file (<profile><section name=".."><entry name="..">value</entry></section></profile>),
// written from this project's callers. Every change is saved at once.
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace AMS.Profile
{
    public class Xml
    {
        private readonly string _file;

        public Xml(string file)
        {
            _file = file;
        }

        private XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(_file))
                doc.Load(_file);
            else
                doc.AppendChild(doc.CreateElement("profile"));
            return doc;
        }

        private static XmlElement Find(XmlNode parent, string tag, string name)
        {
            foreach (XmlNode node in parent.ChildNodes)
                if (node is XmlElement && node.Name == tag && ((XmlElement)node).GetAttribute("name") == name)
                    return (XmlElement)node;
            return null;
        }

        public string[] GetSectionNames()
        {
            List<string> names = new List<string>();
            foreach (XmlNode node in Load().DocumentElement.ChildNodes)
                if (node is XmlElement && node.Name == "section")
                    names.Add(((XmlElement)node).GetAttribute("name"));
            return names.ToArray();
        }

        public object GetValue(string section, string entry)
        {
            XmlElement sect = Find(Load().DocumentElement, "section", section);
            XmlElement item = sect == null ? null : Find(sect, "entry", entry);
            return item == null ? null : item.InnerText;
        }

        public void SetValue(string section, string entry, object value)
        {
            XmlDocument doc = Load();
            XmlElement sect = Find(doc.DocumentElement, "section", section);
            if (sect == null)
            {
                sect = doc.CreateElement("section");
                sect.SetAttribute("name", section);
                doc.DocumentElement.AppendChild(sect);
            }
            XmlElement item = Find(sect, "entry", entry);
            if (item == null)
            {
                item = doc.CreateElement("entry");
                item.SetAttribute("name", entry);
                sect.AppendChild(item);
            }
            // A null value is saved as an empty entry in this stub, unlike AMS.Profile, whose
            // SetValue removes the entry when it is given null.
            item.InnerText = value == null ? "" : value.ToString();
            doc.Save(_file);
        }

        public void RemoveSection(string section)
        {
            XmlDocument doc = Load();
            XmlElement sect = Find(doc.DocumentElement, "section", section);
            if (sect == null)
                return;
            doc.DocumentElement.RemoveChild(sect);
            doc.Save(_file);
        }
    }
}
