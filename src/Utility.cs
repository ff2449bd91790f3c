/*
 * Holds a shared log4net logger and turns comma-separated text into a Hashtable keyed by its
 * trimmed, non-empty items.
 */
using System;
using System.Collections;
using log4net;

namespace FastOpen {
   public class Utility {
      public static readonly ILog Log = LogManager.GetLogger("FastOpen");

      public static Hashtable StrToMap(string str) {
         Hashtable map = new Hashtable();
         foreach (string s in str.Split(',')) {
            string ss = s.Trim();
            if (ss.Length > 0) {
               // A repeated item makes Hashtable.Add throw an ArgumentException.
               map.Add(ss, null);
            }
         }
         return map;
      }

   }
}
