/*
 * Defines the search modes, the kinds of file entry, and hotkey modifier flags whose power-of-two
 * values combine bitwise.
 */
using System;

namespace FastOpen {
   public enum Mode {
      FileMode = 0,
      UrlMode,
      GoogleMode,
      BaiduMode,
      DictMode,
      WeatherMode,
   }

   public enum FileType {
      Inner = 0,
      Auto,
      Manual,
   }

   [Flags]
   public enum KeyModifiers{
      None = 0,
      Alt = 1,
      Control = 2,
      Shift = 4,
      Windows = 8,
   }
}
