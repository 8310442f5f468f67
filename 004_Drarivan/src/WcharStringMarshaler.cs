using System;
using System.Runtime.InteropServices;
using System.Text;

class WcharStringMarshaler : ICustomMarshaler
{
   // The manner of freeing native data, taken from the cookie.
   string mCleanup = null;
   // Buffers this marshaler allocated for strings passed in; the instance serves every call with
   // its cookie, so the cookie's manner of freeing stays for the engine's own strings.
   readonly System.Collections.Generic.HashSet<IntPtr> mAllocated = new System.Collections.Generic.HashSet<IntPtr>();
   public IntPtr MarshalManagedToNative(object managedObject)
   {
      if (managedObject == null)
         return IntPtr.Zero;

      string managedString = managedObject as string;

      if (managedString == null)
         throw new MarshalDirectiveException(@"Out of memory conditions cause a MarshalDirectiveException to be thrown.");

      // The terminator is appended before encoding so it becomes two zero bytes in UTF-16,
      // matching the two-byte scan in MarshalNativeToManaged.
      byte[] buffer = WcharEncoding.GetBytes(managedString + '\0');

      IntPtr nativeData = Marshal.AllocHGlobal(buffer.Length);

      Marshal.Copy(buffer, 0, nativeData, buffer.Length);

      // Memory from AllocHGlobal must be released with FreeHGlobal, whatever cleanup the cookie
      // names.
      lock (mAllocated)
         mAllocated.Add(nativeData);

      return nativeData;
   }

   public object MarshalNativeToManaged(IntPtr pNativeData)
   {
      if (pNativeData == IntPtr.Zero)
         return null;

      int i = 0;

      // Find the NULL terminator
      while (true)
      {
         // Reads one UTF-16 code unit at a time; i counts bytes, so "AB" followed by a zero unit
         // ends with i = 4.
         short curr = Marshal.ReadInt16(pNativeData, i);
         if (curr == 0)
            break;

         i += 2;
      }

      byte[] buffer = new byte[i];

      // Copy the stuff to a managed array of bytes
      Marshal.Copy(pNativeData, buffer, 0, i);

      return WcharEncoding.GetString(buffer);
   }

   public void CleanUpNativeData(IntPtr pNativeData)
   {
      int iStatus = 0;

      lock (mAllocated)
         if (mAllocated.Remove(pNativeData))
         {
            Marshal.FreeHGlobal(pNativeData);
            return;
         }

      // Null and empty cookies leave native data alone, and so does "APIDELETE"; the other cases
      // free the buffer and turn a nonzero status into an exception.
      switch (mCleanup)
      {
         case null: // do nothing
         case "": // do nothing
            break;
         case "APIDELETE":
            break;
         case "GLOBALFREE":
            iStatus = Drarivan.SmartZoneOCRSdk.WorkerImports.WorkerGlobalFree(pNativeData);
            if (iStatus != 0)
               throw CaseMappings.ErrorFactory.CreateException(iStatus);
            break;
         case "COTASKMEMFREE":
            iStatus = Drarivan.SmartZoneOCRSdk.WorkerImports.WorkerCoTaskMemFree(pNativeData);
            if (iStatus != 0)
               throw CaseMappings.ErrorFactory.CreateException(iStatus);
            break;
         case "FREEHGLOBAL":
            Marshal.FreeHGlobal(pNativeData);
            break;
         case "FREE":
            iStatus = Drarivan.SmartZoneOCRSdk.WorkerImports.WorkerFree(pNativeData);
            if (iStatus != 0)
               throw CaseMappings.ErrorFactory.CreateException(iStatus);
            break;
      }
   }

   public void CleanUpManagedData(object managedObj) { }

   public int GetNativeDataSize()
   {
      // -1 marks the native size as variable, as ICustomMarshaler requires for strings.
      return -1;
   }

   /// <summary>
   /// The cookie selects how CleanUpNativeData frees the engine's buffers; each cookie gets its
   /// own instance, which the runtime keeps for every call that names it.
   /// </summary>
   public static ICustomMarshaler GetInstance(string cookie)
   {
      return new WcharStringMarshaler() { mCleanup = cookie };
   }

   private static Encoding WcharEncoding = Encoding.Unicode;
}
