using System;
using System.IO;

namespace CaseMappings
{
   /// <summary>
   /// Loads a library image held in memory: the image is written to a temporary file, which is
   /// loaded through the platform loader of NativeMethods.
   /// </summary>
   static class MemoryModule
   {
      internal static IntPtr BuildMemDll(byte[] image)
      {
         string path = Path.GetTempFileName();
         File.WriteAllBytes(path, image);
         return NativeMethods.OpenLibrary(path);
      }

      internal static IntPtr GetMemoryModuleProcAddress(IntPtr module, string procName)
      {
         return NativeMethods.GetSymbol(module, procName);
      }

      /// <summary>
      /// Returns true when the library could not be freed.
      /// </summary>
      internal static bool MemoryFreeLibrary(IntPtr module)
      {
         return NativeMethods.FreeModule(module) == 0;
      }
   }
}
