/*
 * Holds a system name with its list of databases, each a name plus a checked flag; parameterless
 * constructors suit XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Formula
{
   public class Sistema_DB
   {
      public string sistema;
      public List<myDB> databases = new List<myDB>();

      public Sistema_DB()
      {
      }
   }


   public class myDB
   {
      public string dbName;
      public bool isChecked;

      public myDB()
      {
      }
   }
}
