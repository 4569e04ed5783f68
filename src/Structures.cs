/*
 * Plain data holders: an entry pairing a total with level and can descriptions, and a list of
 * entries carrying its own total.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Formula
{
   public class Can_Level
   {
      public long total;
      public string levelDescription = "";
      public string CanDescription = "";

      public Can_Level()
      {
      }
   }

   public class Can_LevelList
   {
      public long total;
      public List<Can_Level> myList = new List<Can_Level>();

      public Can_LevelList()
      {
      }
   }
}
