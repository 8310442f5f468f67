/*
 * Gives the rest of the assembly its string entries through parameterless static methods on a
 * static class, so no instance is needed and each call returns at once without any state.
 */
using System;

namespace App.EncodedStrings
{
   /// <summary>
   /// The code's hidden strings. Their text is not part of this source, so every entry that the
   /// code calls answers String.Empty.
   /// </summary>
   static class StringTable
   {
      /// <summary>
      /// The entry numbers skip values, so calling an entry that is not listed here fails to
      /// compile.
      /// </summary>
      internal static string StringEntry007() { return String.Empty; }
      internal static string StringEntry008() { return String.Empty; }
      internal static string StringEntry012() { return String.Empty; }
      internal static string StringEntry014() { return String.Empty; }
      internal static string StringEntry016() { return String.Empty; }
      internal static string StringEntry017() { return String.Empty; }
      internal static string StringEntry042() { return String.Empty; }
      internal static string StringEntry077() { return String.Empty; }
      internal static string StringEntry082() { return String.Empty; }
      internal static string StringEntry087() { return String.Empty; }
      internal static string StringEntry088() { return String.Empty; }
      internal static string StringEntry089() { return String.Empty; }
      internal static string StringEntry090() { return String.Empty; }
      internal static string StringEntry091() { return String.Empty; }
      internal static string StringEntry092() { return String.Empty; }
      internal static string StringEntry093() { return String.Empty; }
      internal static string StringEntry094() { return String.Empty; }
      internal static string StringEntry095() { return String.Empty; }
      internal static string StringEntry096() { return String.Empty; }
      internal static string StringEntry097() { return String.Empty; }
      internal static string StringEntry098() { return String.Empty; }
      internal static string StringEntry099() { return String.Empty; }
      internal static string StringEntry100() { return String.Empty; }
      internal static string StringEntry101() { return String.Empty; }
      internal static string StringEntry102() { return String.Empty; }
      internal static string StringEntry103() { return String.Empty; }
      internal static string StringEntry104() { return String.Empty; }
      internal static string StringEntry105() { return String.Empty; }
      internal static string StringEntry106() { return String.Empty; }
      internal static string StringEntry107() { return String.Empty; }
      internal static string StringEntry108() { return String.Empty; }
      internal static string StringEntry109() { return String.Empty; }
      internal static string StringEntry110() { return String.Empty; }
      internal static string StringEntry111() { return String.Empty; }
      internal static string StringEntry112() { return String.Empty; }
      internal static string StringEntry113() { return String.Empty; }
      internal static string StringEntry114() { return String.Empty; }
      internal static string StringEntry115() { return String.Empty; }
      internal static string StringEntry116() { return String.Empty; }
      internal static string StringEntry117() { return String.Empty; }
      internal static string StringEntry118() { return String.Empty; }
      internal static string StringEntry119() { return String.Empty; }
      internal static string StringEntry120() { return String.Empty; }
      internal static string StringEntry121() { return String.Empty; }
      internal static string StringEntry122() { return String.Empty; }
      internal static string StringEntry123() { return String.Empty; }
      internal static string StringEntry124() { return String.Empty; }
      internal static string StringEntry125() { return String.Empty; }
      internal static string StringEntry126() { return String.Empty; }
      internal static string StringEntry127() { return String.Empty; }
      internal static string StringEntry128() { return String.Empty; }
      internal static string StringEntry129() { return String.Empty; }
      internal static string StringEntry130() { return String.Empty; }
      internal static string StringEntry131() { return String.Empty; }
      internal static string StringEntry132() { return String.Empty; }
      internal static string StringEntry133() { return String.Empty; }
      internal static string StringEntry134() { return String.Empty; }
      internal static string StringEntry135() { return String.Empty; }
      internal static string StringEntry136() { return String.Empty; }
      internal static string StringEntry137() { return String.Empty; }
      internal static string StringEntry138() { return String.Empty; }
      internal static string StringEntry139() { return String.Empty; }
      internal static string StringEntry140() { return String.Empty; }
      internal static string StringEntry141() { return String.Empty; }
      internal static string StringEntry142() { return String.Empty; }
      internal static string StringEntry171() { return String.Empty; }
      internal static string StringEntry172() { return String.Empty; }
      internal static string StringEntry173() { return String.Empty; }
      internal static string StringEntry174() { return String.Empty; }
   }
}
