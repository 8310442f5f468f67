/*
 * Loads a native library that ships with this assembly and frees it again at shutdown.
 * LibraryLoader can reach the library in three ways. It can extract an embedded resource to a disk
 * cache file and load that file, decompressing the resource first when it carries a manifest
 * header. It can build the library in memory from the same resource bytes. Or it can open an
 * existing file found on disk. All three share static handles, a cached path, a loaded flag and a
 * reference count behind one lock, so only the call that raises the count to one does any loading.
 * Each load registers its handle with UnloadHandler, which hooks domain unload and process exit to
 * free the module and delete the cache file. NativeMethods wraps the platform calls, and IniFile
 * parses the configuration file consulted for directories.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using App.EncodedStrings;

namespace CaseMappings
{
   /// <summary>
   /// Exception thrown by the loader when the library file or resource is missing, cannot be
   /// decoded, or cannot be opened; the three constructors only forward to Exception.
   /// </summary>
   [Serializable]
   class LoaderException : Exception, ISerializable
   {
      public LoaderException() : base() { }
      public LoaderException(string m) : base(m) { }
      public LoaderException(string m, Exception i) : base(m, i) { }
   }

   /// <summary>
   /// Static state (handles, cachedPath, loaded, refCount) is shared by every instance, so all
   /// instances stand for one loaded library per process; only loadedPath is per instance.
   /// </summary>
   class LibraryLoader
   {
      /// <summary>
      /// Number of signature bytes read after the magic value; together with the other header
      /// fields the manifest header takes 28 bytes (4 + 12 + 2 + 2 + 4 + 4).
      /// </summary>
      const int SignatureLength = 12;
      /// <summary>
      /// ReadResource compares the first four bytes of the resource, read as a little-endian
      /// UInt32, with this value to decide whether the data is compressed.
      /// </summary>
      const uint ManifestMagic = 0x004D5353;

      /// <summary>
      /// Directory chosen by the caller for the cache file; when non-empty, GetCacheFilePath uses
      /// it ahead of the INI setting and the system fallbacks.
      /// </summary>
      string loadedPath;
      public string LoadedPath { get { return loadedPath; } set { loadedPath = value; } }

      /// <summary>
      /// Full path of the cache file written by ExtractAndLoad; it stays null for in-memory and
      /// path loads.
      /// </summary>
      static string cachedPath;
      static bool loaded;
      /// <summary>
      /// Number of successful load calls; every load method increments it under syncRoot and
      /// decrements it again when its own load attempt fails.
      /// </summary>
      static int refCount;

      /// <summary>
      /// Holds the fields of the optional header in front of a compressed resource. ReadResource
      /// fills it field by field with a BinaryReader, so the layout attribute does not affect
      /// parsing. After parsing, only UncompressedLength is used.
      /// </summary>
      [CLSCompliant(false)]
      [StructLayout(LayoutKind.Sequential)]
         struct ManifestHeader
      {
         public uint Magic;
         public byte[] Signature;
         public UInt16 MajorVersion;
         public UInt16 MinorVersion;
         public UInt32 UncompressedLength;
         public Int32 Crc;

         /// <summary>
         /// Allocates the signature buffer at the requested size and zeroes the scalar fields; a
         /// struct constructor must assign every field.
         /// </summary>
         public ManifestHeader(Int32 iSizeOfSignature)
         {
            Signature = new byte[iSizeOfSignature];
            Magic = 0;
            MajorVersion = 0;
            MinorVersion = 0;
            UncompressedLength = 0;
            Crc = 0;
         }
      }

      /// <summary>
      /// Single lock serializing all load methods, so the refCount test and the load it guards
      /// happen as one step.
      /// </summary>
      static readonly object syncRoot = new object();

      /// <summary>
      /// Clears the shared handles and flags only while no load is counted; constructing a loader
      /// after a successful load leaves the existing library state untouched.
      /// </summary>
      internal LibraryLoader()
      {
         if (refCount == 0)
         {
            moduleHandle = IntPtr.Zero;
            memoryModule = IntPtr.Zero;
            cachedPath = null;
            loaded = false;
         }
      }

      /// <summary>
      /// Reports the shared static count, not a per-instance value.
      /// </summary>
      internal int GetRefCount()
      {
         return refCount;
      }

      /// <summary>
      /// Despite its name, it checks that the platform is supported and throws
      /// PlatformNotSupportedException if not; it does not check whether a library is loaded.
      /// </summary>
      internal static bool RequireLoaded()
      {
         return CheckLoaded(true);
      }

      /// <summary>
      /// With bThrow false it only returns the platform check result. With true, an unsupported
      /// platform raises an exception whose message holds the executing assembly's name and the
      /// offending processor-architecture number.
      /// </summary>
      internal static bool CheckLoaded(bool bThrow)
      {
         string sOffendingVersion;
         bool bSupported = NativeMethods.CheckWindowsVersion(out sOffendingVersion);
         if (bThrow && !bSupported)
         {
            AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
            throw new PlatformNotSupportedException(StringTable.StringEntry007() + assemblyName.Name + StringTable.StringEntry008() + sOffendingVersion);
         }
         return bSupported;
      }

      /// <summary>
      /// Extracts the embedded library to the disk cache and loads it; returns the shared loaded
      /// flag, which may already be true from an earlier caller.
      /// </summary>
      internal bool LoadFromFile(string sAssemblyName, string sDrarivanInformation, string sNonce)
      {
         lock(syncRoot)
         {
            // Runs the platform check before the count is touched, so an unsupported platform
            // throws without changing refCount.
            RequireLoaded();
            // Only the call that takes the count from 0 to 1 may extract. It is skipped when
            // AtomX64.ini exists in the system directory or when a library is already loaded. In
            // that case the count still rises and the method returns false unless an earlier load
            // succeeded. Example: a second caller raises the count to 2, skips this block and
            // returns true.
            if(++refCount == 1
               && !File.Exists(Path.Combine(NativeMethods.GetSystemDirectoryPath(), @"AtomX64.ini"))
               && !loaded)
            {
               try
               {
                  ExtractAndLoad(sAssemblyName, sDrarivanInformation, sNonce);
               }
               catch
               {
                  // Undoes this call's increment so a later call can again reach count 1 and retry
                  // the extraction.
                  --refCount;
                  throw;
               }
               // Registering the cache path lets the shutdown handler delete the file, but only
               // after the module handle has been freed.
               UnloadHandler.Register(GetCachedPath(), moduleHandle);
               loaded = true;
            }
         }
         return loaded;
      }

      /// <summary>
      /// Same counting rules as LoadFromFile, but the resource bytes are mapped in memory and no
      /// cache file is written.
      /// </summary>
      internal bool LoadFromMemory(string sAssemblyName, string sDrarivanInformation, string sNonce)
      {
         lock(syncRoot)
         {
            RequireLoaded();
            if(++refCount == 1 && !loaded)
            {
               try
               {
                  LoadIntoMemory(sAssemblyName, sDrarivanInformation, sNonce);
               }
               catch
               {
                  --refCount;
                  throw;
               }
               // Memory modules go into UnloadHandler's separate pending handle, which is released
               // through MemoryModule rather than FreeLibrary.
               UnloadHandler.RegisterHandle(memoryModule);
               loaded = true;
            }
         }
         return loaded;
      }

      /// <summary>
      /// Opens a library file already on disk. sPkdPath, when given, names its directory; otherwise
      /// the directory is searched for. The file must exist before the count is touched.
      /// </summary>
      internal bool LoadFromPath(string sPkdFileName, string sPkdPath)
      {
         lock (syncRoot)
         {
            RequireLoaded();
            string sInclusivePkdPath = String.Empty;
            if (!string.IsNullOrEmpty(sPkdPath))
               sInclusivePkdPath = sPkdPath;                  // use the given PKD path
            else
               sInclusivePkdPath = FindLibraryDirectory(sPkdFileName);
            // When neither the argument nor the search yields a directory, the current directory
            // (".\" on Windows) is used; GetFullPath below resolves it.
            if (string.IsNullOrEmpty(sInclusivePkdPath))
               sInclusivePkdPath = String.Concat(".", System.IO.Path.DirectorySeparatorChar.ToString());
            string sTargetPkdFile = Path.GetFullPath(Path.Combine(sInclusivePkdPath, sPkdFileName));
            if (!File.Exists(sTargetPkdFile))
               throw new LoaderException(StringTable.StringEntry012() + sTargetPkdFile);
            // Only the first counted caller opens the file; later callers just add to the count
            // and return the current loaded flag.
            if (++refCount == 1 && !loaded)
            {
               moduleHandle = NativeMethods.OpenLibrary(sTargetPkdFile);
               if(IntPtr.Zero == moduleHandle)
               {
                  --refCount;
                  throw new LoaderException("Could not open static library " + sTargetPkdFile);
               }
               // A null cleanup path tells the shutdown handler to free the module without
               // deleting any file.
               UnloadHandler.Register((string)null, moduleHandle);
               loaded = true;
            }

            return loaded;
         }
      }

      /// <summary>
      /// Tries five base directories in a fixed order and returns the first one for which
      /// SearchDirectory finds the file: the executable's directory, the application base, this
      /// assembly's location, its code base (the pre-shadow-copy location), and the current
      /// directory. Returns an empty string when none matches.
      /// </summary>
      internal static string FindLibraryDirectory(string sFileName)
      {
         List<string> subDirectories = new List<string>() { StringTable.StringEntry014() };
         string sDirectory = String.Empty;

         // the directory of the running executable
         using (Process currentProcess = Process.GetCurrentProcess())
         {
            // MainModule is read inside the using block so the Process object is disposed right
            // after the lookup.
            sDirectory = SearchDirectory(sFileName, Path.GetDirectoryName(currentProcess.MainModule.FileName), subDirectories);
         }
         if (!string.IsNullOrEmpty(sDirectory))
            return sDirectory;

         // the application base directory
         sDirectory = SearchDirectory(sFileName, AppDomain.CurrentDomain.BaseDirectory, subDirectories);
         if (!string.IsNullOrEmpty(sDirectory))
            return sDirectory;

         // the directory of this assembly
         sDirectory = SearchDirectory(sFileName, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), subDirectories);
         if (!string.IsNullOrEmpty(sDirectory))
            return sDirectory;

         // the original location of this assembly (before shadow copying)
         string sCodeBase = Uri.UnescapeDataString(new Uri(Assembly.GetExecutingAssembly().EscapedCodeBase).LocalPath);
         sDirectory = SearchDirectory(sFileName, Path.GetDirectoryName(sCodeBase), subDirectories);
         if (!string.IsNullOrEmpty(sDirectory))
            return sDirectory;

         // the current directory
         sDirectory = SearchDirectory(sFileName, Directory.GetCurrentDirectory(), subDirectories);
         if (!string.IsNullOrEmpty(sDirectory))
            return sDirectory;

         // Empty rather than null, which LoadFromPath treats the same as no result.
         return string.Empty;
      }

      /// <summary>
      /// First checks the base directory itself, then searches each existing listed subdirectory
      /// recursively. It returns the directory holding the first match, or null. Example: base
      /// C:\App with the file in C:\App\&lt;sub&gt;\x64 returns C:\App\&lt;sub&gt;\x64.
      /// </summary>
      internal static string SearchDirectory(string sFileName, string sDirectory, List<string> subDirectories)
      {
         if (File.Exists(Path.Combine(sDirectory, sFileName)))
            return sDirectory;

         foreach (string sSubDirectory in subDirectories)
         {
            string sCandidate = Path.Combine(sDirectory, sSubDirectory);
            if (!Directory.Exists(sCandidate))
               continue;

            // sFileName is passed as the search pattern, so wildcard characters in it would match
            // several files; only matches[0] is used.
            string[] matches = Directory.GetFiles(sCandidate, sFileName, SearchOption.AllDirectories);
            if (matches.Length != 0)
               return Path.GetDirectoryName(Path.GetFullPath(matches[0]));
         }
         return null;
      }


      /// <summary>
      /// Prefers the in-memory module over the file handle; returns zero when neither has been
      /// loaded.
      /// </summary>
      internal IntPtr GetSymbol(string procName)
      {
         if (System.IntPtr.Zero != memoryModule)
         {
            return MemoryModule.GetMemoryModuleProcAddress(memoryModule, procName);
         }
         else if (System.IntPtr.Zero != moduleHandle)
         {
            return NativeMethods.GetSymbol(moduleHandle, procName);
         }
         return System.IntPtr.Zero;
      }

      /// <summary>
      /// Reflects only UnloadHandler's file-module handle; an in-memory module held as the pending
      /// handle does not count.
      /// </summary>
      internal bool HasUnloadHandle()
      {
         return UnloadHandler.HasModuleHandle();
      }

      internal bool UsesManagedFallback()
      {
         return false;
      }

      /// <summary>
      /// Null until ExtractAndLoad has run, including after in-memory or path loads.
      /// </summary>
      internal string GetCachedPath()
      {
         return cachedPath;
      }

      /// <summary>
      /// Read the *.pkd resource and decompress it if it carries a manifest header.
      /// </summary>
      private byte[] ReadResource(string fileName, string resourceName)
      {
         // With a null resourceName, the name is built as the last dot-separated part of the
         // assembly name, a dot, and the uppercased file name with its extension replaced by
         // "pkd". Example: assembly A.B and file lib.dll give "B.LIB.pkd".
         Assembly currentAssembly = Assembly.GetExecutingAssembly();
         if (null == resourceName)
         {
            string prefix = currentAssembly.GetName().Name;
            resourceName = prefix;
            int lastSeparator = prefix.LastIndexOf('.');
            if (lastSeparator > -1)
               resourceName = prefix.Remove(0, lastSeparator + 1);
            string pkdFileNameUpperCase = fileName.ToUpperInvariant();
            // the resource carries the pkd extension
            pkdFileNameUpperCase = Path.ChangeExtension(pkdFileNameUpperCase, @"pkd");
            resourceName += '.' + pkdFileNameUpperCase;
         }
            // Make sure that the PKD is actually there
         using (Stream resourceStream = currentAssembly.GetManifestResourceStream(resourceName))
         {
            if (null == resourceStream)
               throw new LoaderException(StringTable.StringEntry016() + resourceName);
            // An empty resource is rejected here, before any header read could hit end of stream.
            if (0 == resourceStream.Length)
               throw new LoaderException(StringTable.StringEntry017() + resourceName);
            using (BinaryReader binReader = new BinaryReader(resourceStream))
            {
               var header = new ManifestHeader(SignatureLength);
               bool bEncoded = false;
               // If the first four bytes are not the magic value, the stream is rewound so the raw
               // data is returned whole.
               header.Magic = binReader.ReadUInt32();
               if (ManifestMagic == header.Magic)
               {
                  bEncoded = true;
                  header.Signature = binReader.ReadBytes(SignatureLength);
                  header.MajorVersion = binReader.ReadUInt16();
                  header.MinorVersion = binReader.ReadUInt16();
                  header.UncompressedLength = binReader.ReadUInt32();
                  header.Crc = binReader.ReadInt32();
               }
               else
                  resourceStream.Seek(0, SeekOrigin.Begin);


               #region digest dll

               // slam the bits into a byte[]
               byte[] data = new byte[resourceStream.Length];
               int dataLen = (int)resourceStream.Length;
               int offset = 0;
               // Stream.Read may return fewer bytes than asked, so reading repeats until the count
               // is reached or the stream ends.
               while(dataLen > 0)
               {
                  int bytesRead = resourceStream.Read(data, offset, dataLen);
                  if (bytesRead == 0)
                     break;

                  offset += bytesRead;
                  dataLen -= bytesRead;
               }
               #endregion

               // If the dll is not an encoded version
               if (!bEncoded)
                  return data;

               #region decompress pkd
               // The output size comes from the header, and Decompress succeeds only if it fills
               // exactly this many bytes.
               byte[] decoded = new byte[(int)header.UncompressedLength];
               if(!Decompress(data, decoded))
               {
                  throw new LoaderException("Decoding error for resource " + resourceName);
               }
               return decoded;
               #endregion
            }
         }
      }

      // try to find the directory for the disk cache.
      private string GetCacheFilePath(string sFilename, string sDrarivanPath)
      {
         String sTempDirectory = String.Empty;

         // configured directory
         if(LoadedPath != null && LoadedPath.Length > 0)
            sTempDirectory = LoadedPath;

         // configuration file
         if (sTempDirectory.Length == 0)
         {
            // A missing or unreadable INI file must not stop the load, so any exception leaves the
            // directory empty and moves on to the fallbacks.
            try { sTempDirectory = NativeMethods.ReadConfigDirectory(); }
            catch {/*safely ignore*/}
         }

         bool bVistaOrHigher = false;
         if (sTempDirectory.Length == 0)
         {
            try
            {
               // True on NT platforms with a major version above 4; such systems use the user temp
               // path, and others use the common application data folder.
               bVistaOrHigher =
                  (Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version.Major > 4);
               if (bVistaOrHigher == true)
                  sTempDirectory = Path.GetTempPath();
               else
                  sTempDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            catch {/* safely ignore */}
            // If both fallbacks fail or throw, the Windows directory is tried, and an empty string
            // results if that call fails as well.
            if (sTempDirectory.Length == 0)
            {
               var sbWindowsDirectory = new StringBuilder((int)NativeMethods.MaxPathBuffer);
               sTempDirectory = (NativeMethods.GetWindowsDirectory(sbWindowsDirectory, NativeMethods.MaxPathBuffer) > 0) ? sbWindowsDirectory.ToString() : String.Empty;
            }
            // GetTempPath can return a short 8.3 form, so it is expanded; if expansion fails the
            // directory becomes empty and the combined path turns relative.
            if (bVistaOrHigher)
            {
               StringBuilder sbLongPath = new StringBuilder((int)NativeMethods.MaxPathBuffer);
               // expand the short temp directory to its long form
               sTempDirectory = (NativeMethods.GetLongPathName(sTempDirectory, sbLongPath, NativeMethods.MaxPathBuffer) > 0) ? sbLongPath.ToString() : String.Empty;
            }
            // The Drarivan and sDrarivanPath subfolders are added only to the fallback
            // directories, not to a configured or INI directory.
            sTempDirectory = Path.Combine(sTempDirectory, @"Drarivan");
            sTempDirectory = Path.Combine(sTempDirectory, sDrarivanPath);
         }
         // A separate X64 folder keeps 32-bit and 64-bit processes from sharing one cache file.
         // Example: temp directory T, sDrarivanPath P and file lib.dll in a 64-bit process give
         // T\Drarivan\P\X64\lib.dll.
         if (IntPtr.Size == 8)
            sTempDirectory = Path.Combine(sTempDirectory, @"X64");
         return Path.Combine(sTempDirectory, sFilename);

      }

      /// <summary>
      /// Write the library data to the cache file unless it already exists.
      /// </summary>
      private static bool WriteCacheFile(string sFullFilename, byte[] data)
      {
         string sPath = Path.GetDirectoryName(sFullFilename);

         try
         {
            if (!Directory.Exists(sPath))
            {
               Directory.CreateDirectory(sPath);
               return false;
            }
         }
         catch (IOException)
         {
            return false;
         }

         // An existing file is accepted without reading it; ExtractAndLoad compares its content
         // afterwards.
         if (File.Exists(sFullFilename))
            return true;


         try
         {
            // CreateNew fails with IOException if another process or thread creates the file
            // first, so only one writer produces it; the loser retries and later compares the
            // winner's file.
            using (FileStream fs = File.Open(sFullFilename, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
               using (BinaryWriter binWriter = new BinaryWriter(fs))
               {
                  binWriter.Write(data);
               }
            }
            return true;
         }
         catch (IOException)
         {
            return false;
         }
      }



      /// <summary>
      /// Writes, verifies and loads the cache file in up to 100 attempts with a 100 ms pause
      /// between them, so failures can cost about ten seconds before the final exception. An
      /// UnauthorizedAccessException from WriteCacheFile is not caught here and reaches the caller.
      /// </summary>
      private void ExtractAndLoad(string assemblyName, string drarivanInformation, string sNonce)
      {
         // The nonce argument is passed as the resource name; when it is null, ReadResource
         // derives the name from the assembly and file names.
         byte[] dll = ReadResource(assemblyName, sNonce);
         cachedPath = GetCacheFilePath(assemblyName, drarivanInformation);
         int maxRetries = 100;
         int iSleepDuration = 100; // in milliseconds
         for (int sleepCnt = 0; sleepCnt < maxRetries; sleepCnt++)
         {
            if (!WriteCacheFile(cachedPath, dll))
            {
               Thread.Sleep(iSleepDuration); // transient error - another thread may be in the middle of setting up the dll.
               continue;
            }
            bool bMatches = false;
            try
            {
               // keep the file open against writes and deletes while it is compared and loaded
               using (FileStream fs = new FileStream(cachedPath, FileMode.Open, FileAccess.Read, FileShare.Read))
               {
                  // The content is compared and the library loaded while this read-sharing handle
                  // is open, so no other writer or deleter can change the file between the check
                  // and LoadLibrary.
                  bMatches = ContentEquals(fs, dll);
                  if (bMatches)
                     moduleHandle = NativeMethods.OpenLibrary(cachedPath);
               }
            }
            catch (IOException)
            {
               Thread.Sleep(iSleepDuration);
               continue;
            }
            catch (UnauthorizedAccessException)
            {
               Thread.Sleep(iSleepDuration);
               continue;
            }
            // A cache file that differs from the resource is deleted (failures are ignored), and
            // the next attempt writes it again.
            if (!bMatches)
            {
               try
               {
                  File.Delete(cachedPath);
               }
               catch (IOException)
               {
               }
               catch (UnauthorizedAccessException)
               {
               }
               Thread.Sleep(iSleepDuration);
               continue;
            }
            // A matching file that still fails to load is retried until the attempts run out.
            if (moduleHandle != IntPtr.Zero)
               break;
            else
            {
               Thread.Sleep(iSleepDuration);
               continue;
            }
         }
         // Reached after all attempts fail; moduleHandle stays zero, and LoadFromFile then undoes
         // its count.
         if (moduleHandle == IntPtr.Zero)
            throw new LoaderException("Static library could not be loaded: " + cachedPath);

      }

      /// <summary>
      /// Returns true only when the stream has the same length and every byte matches; a short read
      /// also counts as a mismatch.
      /// </summary>
      private static bool ContentEquals(Stream stream, byte[] expected)
      {
         if (stream.Length != expected.Length)
            return false;
         byte[] buffer = new byte[expected.Length];
         int offset = 0;
         while (offset < buffer.Length)
         {
            int bytesRead = stream.Read(buffer, offset, buffer.Length - offset);
            if (bytesRead == 0)
               return false;
            offset += bytesRead;
         }
         for (int i = 0; i < buffer.Length; i++)
         {
            if (buffer[i] != expected[i])
               return false;
         }
         return true;
      }

      /// <summary>
      /// Builds the library in memory from the resource bytes; a zero handle means the build
      /// failed.
      /// </summary>
      private void LoadIntoMemory(string sAssemblyName, string sDrarivanInformation, string sNonce)
      {
         memoryModule = MemoryModule.BuildMemDll(ReadResource(sAssemblyName, sNonce));
         if (IntPtr.Zero == memoryModule)
            throw new LoaderException("Static library could not be loaded: " + sAssemblyName);
      }



      /// <summary>
      /// Expands the compressed format byte by byte into outData, reading inData from its start.
      /// There are three kinds of token: a single-byte code mapped through symbolTable, a literal
      /// run, and a back reference into output already produced. A 255 byte followed by 0xff ends
      /// the data.
      /// </summary>
      private bool Decompress(byte[] inData, byte[] outData)
      {
         uint nextByte;
         uint distance;
         uint count;
         int inPos = 0;
         int outPos = 0;

         while ( true )
         {
            byte ch = inData[inPos++];

            // Codes 0 to 191 each produce one output byte, taken from symbolTable at that index.
            if(ch < 192)
            {
               /* emit single character */
               outData[outPos++] = symbolTable[ch];
               continue;
            }
            else if(ch >= 240)
            {
               // 255 is the end marker and must be followed by 0xff; any other following byte
               // fails the decode.
               if( ch == 255)
               {
                  if(inData[inPos++] != 0xff)
                     return false;
                  break;
               }

               // Codes 240 to 254 start a literal run of (low nibble + 1) bytes copied from the
               // input; the do/while copies once more than the nibble. Example: 0xF2 copies three
               // bytes.
               ch &= 15;
               do
               {
                  outData[outPos++] = inData[inPos++];
               }while ( ch-- != 0 );
               continue;
            }
            // Codes 192 to 239 combine with the next input byte into a 16-bit value, whose bit 13
            // equals bit 5 of the code. That bit is clear for 0xC0 to 0xDF and set for 0xE0 to
            // 0xEF.
            nextByte = ((uint)((ch << 8) + inData[inPos++]));
            if((nextByte & 8192) == 0)
            {
               // Short form: count 3 to 10 and distance 0 to 1023. Example: bytes 0xC5 0x10 give
               // 0xC510, count ((0xC510 >> 10) & 7) + 3 = 4, and distance 0xC510 & 1023 = 272.
               count = ((nextByte >> 10) & 7) + 3;
               distance = (nextByte & 1023) ;

            }
            else
            {
               // Long form: a third input byte follows, giving count 4 to 67 from bits 6 to 11 and
               // a 14-bit distance of 0 to 16383.
               count = ((nextByte >> 6) & 63) + 4;
               distance = ((nextByte & 63) << 8) + inData[inPos++] ;
            }
               // The copy starts distance + 1 bytes back, so distance 0 repeats the last output
               // byte. A count larger than distance + 1 reads bytes written by this same loop and
               // repeats the pattern. Example: distance 0 and count 4 write the last byte four
               // more times.
               int inDataPos = (int)(outPos - (distance + 1));
            while (count-- > 0)
               outData[outPos++] = outData[inDataPos++];

         }
         // Success needs the output filled exactly to the header's length; trailing input after
         // the end marker is allowed.
         return inPos <= inData.Length && outData.Length == outPos;
      }
      #region private members

      /// <summary>
      /// Decompress reads this table only at indices below 192, one output byte per single-byte
      /// code.
      /// </summary>
      static byte[] symbolTable = {
      0x00,0xFF,0x8B,0x01,0x45,0x03,0x80,0xE8,
      0x02,0x66,0x89,0x08,0x26,0x04,0x67,0x05,
      0x83,0x77,0x10,0x50,0xC3,0xCD,0x0A,0x76,
      0x0F,0xCB,0x06,0x90,0x0C,0xC0,0x0B,0xEB,
      0x85,0xB7,0xE9,0xA1,0x55,0x47,0xC7,0x14,
      0x75,0xF0,0x74,0x46,0x09,0x20,0x18,0x88,
      0x07,0x4C,0x56,0xEC,0x8A,0x8D,0xC4,0xC1,
      0x1C,0x5E,0x31,0xE0,0x0E,0xB8,0xF8,0x3B,
      0x40,0x3F,0xFE,0xD0,0xC2,0x72,0x7D,0x81,
      0x44,0x52,0x6A,0xB6,0x24,0xE4,0x57,0xD8,
      0x1F,0x0D,0x5D,0x1E,0x8E,0x5F,0x16,0xFC,
      0x34,0xE5,0x11,0xA0,0xD2,0x30,0xFA,0x33,
      0x12,0xC8,0x8C,0x65,0x94,0x2B,0xC6,0x7E,
      0x53,0xDC,0x32,0x35,0x1A,0x64,0x15,0x19,
      0x7C,0x38,0x4E,0xF4,0xB0,0x51,0xD3,0x73,
      0x5B,0xA3,0x29,0x28,0x4D,0x3D,0x82,0x58,
      0xF6,0xC9,0xCA,0x36,0x2C,0x39,0x78,0xF7,
      0xE2,0x84,0xD1,0x70,0x5A,0x13,0x68,0xD4,
      0xFB,0x9A,0x6C,0xF3,0xBD,0x21,0xCC,0xB4,
      0x69,0x3E,0x2E,0x60,0x42,0x3C,0x98,0x6E,
      0x1D,0x54,0xB3,0xA4,0xDB,0x25,0xB2,0xA5,
      0x6F,0x2D,0xE1,0x61,0x49,0x95,0x5C,0x59,
      0x6D,0xEA,0xF2,0x17,0xD6,0xBC,0x4A,0xA8,
      0xDA,0xEF,0x3A,0x37,0xFD,0x22,0x86,0x2A,
      0x41,0x63,0x7B,0x9C,0xEE,0xF9,0x48,0x7F,
      0x92,0x43,0xE3,0x6B,0x7A,0xB9,0xBA,0x62,
      0xE6,0x79,0x4F,0xF1,0xD9,0x2F,0xDE,0xA7,
      0xBF,0x4B,0xF5,0xCE,0x71,0xD7,0xED,0x96,
      0xAE,0xAC,0xA2,0x9D,0xCF,0xC5,0x1B,0xAF,
      0xAA,0xBE,0xB1,0x87,0xB5,0xBB,0xDF,0xA6,
      0x99,0x91,0x27,0xE7,0xDD,0x9E,0x23,0xA9,
      0x93,0xAD,0x8F,0xD5,0x9B,0x9F,0xAB,0x97 };


      /// <summary>
      /// Set by ExtractAndLoad or LoadFromPath; UnloadHandler keeps its own copy, given to it at
      /// registration.
      /// </summary>
      static IntPtr moduleHandle = IntPtr.Zero;             // library loaded from the cache file

      static IntPtr memoryModule = IntPtr.Zero;             // library loaded from memory

      #endregion

   }

   /// <summary>
   /// Frees registered modules and deletes the cache file when the domain unloads or the process
   /// exits. Its state is static and is set from LibraryLoader while syncRoot is held.
   /// </summary>
   class UnloadHandler
   {
      public static string CleanupPath;      // cached library file to delete at shutdown
      static bool registered;                // whether the shutdown handlers are registered

      /// <summary>
      /// True while a file-loaded module is registered and not yet freed.
      /// </summary>
      public static bool HasModuleHandle()
      {
         return ModuleHandle != IntPtr.Zero;
      }


      // invoked at AppDomain.Unload/ProcessExit events
      public static void OnUnload(object sender, EventArgs e)
      {
         // finalize managed objects before freeing the library
         System.GC.Collect();
         // Waiting for finalizers between two collections lets finalizers that call into the
         // library run while it is still loaded.
         System.GC.WaitForPendingFinalizers();
         System.GC.Collect();
         if(ModuleHandle != IntPtr.Zero)
         {
            // The library's exported ShouldFreeDll decides whether it may be unloaded; if it
            // returns false the handle stays registered and the file is kept.
            if(( ( UnloadCallback ) Marshal.GetDelegateForFunctionPointer(
                 NativeMethods.GetSymbol(ModuleHandle, "MemoryKarma_DLL_ShouldFreeDll"), typeof(UnloadCallback) ))())
            {
               int internalRefCount = 0;
               int iMaxRetries = 100;
               // Calls FreeModule until it reports nonzero (success) or 100 attempts pass; only
               // success clears the handle.
               for (int iRetries = 0; internalRefCount == 0 && iRetries < iMaxRetries; iRetries++)
               {
                  internalRefCount = NativeMethods.FreeModule(ModuleHandle);
               }

               // if we have actually freed the library
               if(internalRefCount != 0)
                  ModuleHandle = IntPtr.Zero;
            }
         }
         try
         {
            // The cache file is deleted only after its module is freed, since a loaded file cannot
            // be removed; IO and access errors are ignored.
            if(CleanupPath != null)
               if( ModuleHandle == IntPtr.Zero )
                  if( CleanupPath.Length > 0 )
                     File.Delete ( CleanupPath );

         }
         catch (IOException)
         {
            /* IGNORE */
         }
         catch (UnauthorizedAccessException)
         {
            /* IGNORE */
         }
         // The in-memory module gets the same ShouldFreeDll check, looked up through MemoryModule.
         // A missing export leaves retValue false, and the module is then kept.
         if (IntPtr.Zero != PendingHandle)
         {
            bool retValue = false;
            IntPtr iPhandle;
            iPhandle = MemoryModule.GetMemoryModuleProcAddress(PendingHandle, "MemoryKarma_DLL_ShouldFreeDll");
            if (IntPtr.Zero != iPhandle)
               retValue = ((UnloadCallback)Marshal.GetDelegateForFunctionPointer(iPhandle, typeof(UnloadCallback)))();
            if (retValue)
            {
               bool freefailed;
               // Repeats while MemoryFreeLibrary returns true, then clears the pending handle.
               do
               {
                  freefailed = MemoryModule.MemoryFreeLibrary(PendingHandle);
               } while (freefailed);
               PendingHandle = IntPtr.Zero;
            }
         }
      }
      /// <summary>
      /// Replaces any previously registered path and handle; a null path means no file is deleted
      /// at shutdown.
      /// </summary>
      public static void               // library lifetime control
          Register(string f, IntPtr d)
          {
         CleanupPath = f;
         ModuleHandle = d;
         HookShutdown();
          }
      /// <summary>
      /// Records the in-memory module separately from the file handle, so OnUnload frees it through
      /// MemoryModule.
      /// </summary>
      public static void               // library lifetime control
          RegisterHandle(IntPtr handle)
          {
         PendingHandle = handle;
         HookShutdown();
          }

      /// <summary>
      /// The flag is set before subscribing, so the handlers are attached at most once, and a
      /// failed subscription is not tried again. OnUnload is attached to both events, and the
      /// cleared handles keep a second run from freeing a module twice.
      /// </summary>
      static void HookShutdown()
      {
         if(registered) return;

         registered = true;
         try
         {
            if(AppDomain.CurrentDomain != null)
            {
               AppDomain.CurrentDomain.DomainUnload += OnUnload;
               AppDomain.CurrentDomain.ProcessExit += OnUnload;
            }
         }
         catch
         { }
      }

      // internal fields
      public static IntPtr ModuleHandle = IntPtr.Zero;
      public static IntPtr PendingHandle = IntPtr.Zero;
      delegate bool UnloadCallback();
   }
   /// <summary>
   /// Thin wrappers that send library and system calls to kernel32 or libdl. IsWindows returns
   /// true, so the wrappers take their kernel32 branch.
   /// </summary>
   class NativeMethods
   {
      /// <summary>
      /// Processor-architecture values compared with SystemInfo.ProcessorArchitecture in
      /// CheckWindowsVersion.
      /// </summary>
      internal const ushort ArchIntel = 0;
      internal const ushort ArchAmd64 = 9;
      internal const ushort ArchWow64 = 10;
      internal const ushort ArchUnknown = 0xffff;

      internal const uint MaxPathBuffer = 516;

      [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
      internal static extern IntPtr LoadLibrary(string filename);
      [DllImport("libdl.so.2", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      internal static extern IntPtr dlopen([MarshalAs(UnmanagedType.LPStr)] string lib, LoadFlags flag);


      [DllImport("kernel32.dll", SetLastError = true)]
      internal static extern int FreeLibrary(IntPtr hModule);
      [DllImport("libdl.so.2")]
      internal static extern int dlclose(IntPtr handle);
      [DllImport("kernel32.dll", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      internal static extern IntPtr GetProcAddress(IntPtr hinst_string, string zsymbol);
      [DllImport("libdl.so.2", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      internal static extern IntPtr dlsym(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)] string symbol);
      [DllImport("libc", CharSet = CharSet.Ansi, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      static extern int chmod([MarshalAs(UnmanagedType.LPStr)] string path, int mode);

      [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
      internal static extern uint GetLongPathName(string lpszShortPath,
         [Out] StringBuilder lpszLongPath,
         uint cchBuffer);

      [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
      internal static extern uint GetSystemDirectory([Out] StringBuilder lpBuffer, uint uSize);

      [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
      internal static extern uint GetWindowsDirectory([Out] StringBuilder lpBuffer, uint uSize);

      [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
      internal static extern uint GetPrivateProfileString(string lpAppName,
                                                          string lpKeyName,
                                                          string lpDefault,
                                                          [Out] StringBuilder lpReturnedString,
                                                          uint nSize,
                                                          string lpFileName);

      [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
      internal static extern uint GetModuleFileName(IntPtr hModule, [Out] StringBuilder name, uint bufferSize);

      [DllImport("kernel32.dll")]
      internal static extern void GetNativeSystemInfo(ref SystemInfo si);


      #region Platform Definitions

      internal enum LoadFlags
      {
         Lazy = 1,
         Now = 2,
         LazyNow = 3,
         NoLoad = 4,
         DeepBind = 8,
         Global = 256,
         NoDelete = 4096
      }

      internal enum PlatformKind
      {
         Unspecified = 0,
         Primary = 1,
         Secondary = 2
      }

      /// <summary>
      /// Sequential managed mirror of the structure filled by GetNativeSystemInfo; the field order
      /// and sizes must stay as declared for the call to fill it correctly.
      /// </summary>
      [StructLayout(LayoutKind.Sequential)]
      internal struct SystemInfo
      {
         public ushort ProcessorArchitecture;
         ushort reserved;
         public uint PageSize;
         public IntPtr MinimumApplicationAddress;    // minimum address
         public IntPtr MaximumApplicationAddress;    // maximum address
         public IntPtr ActiveProcessorMask;
         public uint NumberOfProcessors;
         public uint ProcessorType;
         public uint AllocationGranularity;
         public ushort ProcessorLevel;
         public ushort ProcessorRevision;
      }
      #endregion


      internal static bool IsWindows { get { return true; } }
      internal static bool IsUnix { get { return false; } }


      /// <summary>
      /// Calls the platform-specific Load Library function
      /// </summary>
      /// <param name="f">the library to load</param>
      /// <returns>Module handle</returns>
      internal static IntPtr OpenLibrary(string f)
      {
         // With IsWindows true this calls LoadLibrary, and a failed load returns zero, which
         // callers check.
         if(IsWindows) return LoadLibrary(f);

         IntPtr handle = dlopen(f, LoadFlags.Lazy);
            if (IntPtr.Zero == handle) handle = dlopen("lib" + f, LoadFlags.Lazy);

            return handle;
      }

      /// <summary>
      /// Calls the platform-specific Free Library function
      /// </summary>
      /// <param name="hModule"></param>
      /// <returns>Nonzero on success</returns>
      internal static int FreeModule(IntPtr hModule)
      {
         // Normalizes both platforms to nonzero on success and zero on failure, the convention
         // OnUnload's retry loop relies on.
         if(IsWindows) return FreeLibrary(hModule);
         if(dlclose(hModule) != 0) return 0;
         return 1;
      }

      /// <summary>
      /// Calls the platform-specific Get Proc Address function
      /// </summary>
      /// <param name="module"></param>
      /// <param name="proc"></param>
      /// <returns>A pointer to the exported function</returns>
      internal static IntPtr GetSymbol(IntPtr module, string proc)
      {
         if(IsWindows) return GetProcAddress(module, proc);
         return dlsym(module, proc);
      }

      /// <summary>
      /// Determines the location of the System directory
      /// </summary>
      /// <returns>A platform-dependent string that is the location of the system directory</returns>
      internal static string GetSystemDirectoryPath()
      {
         // Returns an empty string if GetSystemDirectory fails, so LoadFromFile then checks for
         // AtomX64.ini relative to the current directory.
         if(IsWindows)
         {
            var sbSystemFolder = new StringBuilder((int)MaxPathBuffer);
            return GetSystemDirectory(sbSystemFolder, MaxPathBuffer) > 0 ? sbSystemFolder.ToString() : String.Empty;
         }
         else
            return "/tmp/";
      }

      /// <summary>
      /// Determines the working directory given in the configuration file
      /// </summary>
      /// <returns>The working directory in the configuration file</returns>
      internal static string ReadConfigDirectory()
      {
         // Reads Directories/DefaultWD from atomx64.ini beside this assembly; returns an empty
         // string when the file or value is absent. Exceptions from reading the file reach the
         // caller, and GetCacheFilePath ignores them.
         String sAccuInfo = String.Empty;
         // read from the atomx64.ini file beside this assembly

         string sSDKIni = Path.Combine(
                              Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "atomx64.ini");
         if (File.Exists(sSDKIni))
         {
            var ini = new IniFile(sSDKIni);
            sAccuInfo = ini.GetValue("Directories", "DefaultWD");
            // chop off trailing '\' or '/' in path e.g. c:\Temp\
            if (!string.IsNullOrEmpty(sAccuInfo) && sAccuInfo[sAccuInfo.Length - 1] == Path.DirectorySeparatorChar)
               sAccuInfo = sAccuInfo.Substring(0, sAccuInfo.Length - 1);
         }
         return sAccuInfo;
      }

      /// <summary>
      /// Determines if the OS is a version supported or not supported by this library
      /// </summary>
      /// <returns><i>true</i> if the OS is supported; <i>false</i> otherwise</returns>
      internal static bool CheckWindowsVersion(out string sOffendingVersion)
      {
         // Windows 5.0 is accepted before the architecture check. Otherwise only architecture
         // values 0 and 9 pass; any other value is returned as its decimal number in
         // sOffendingVersion.
         sOffendingVersion = string.Empty;
         if(IsWindows)
         {
            if(Environment.OSVersion.Version.Major == 5 &&
                     Environment.OSVersion.Version.Minor == 0)
               return true;

            var sysInfo = new SystemInfo();
            GetNativeSystemInfo(ref sysInfo);
            switch(sysInfo.ProcessorArchitecture)
            {
               case ArchIntel:
               case ArchAmd64: // x64 (AMD or Intel)
                  return true;
            }

            sOffendingVersion = sysInfo.ProcessorArchitecture.ToString(CultureInfo.InvariantCulture);
            return false;
         }
         // assumption: If we are not Win32, we are on *NIX and we know what to do.
         return true;
      }
   }
   /// <summary>
   /// Minimal INI reader that loads the whole file at construction. Sections and keys are matched
   /// case-insensitively.
   /// </summary>
   class IniFile
   {
      private Dictionary<string, Dictionary<string, string>> sections =
                     new Dictionary<string, Dictionary<string, string>>(StringComparer.InvariantCultureIgnoreCase);

      internal IniFile(string sFile)
      {
         // Lines are split on CRLF or LF and empty lines are dropped; lines starting with ';' or
         // '#' after trimming are comments.
         string sBuf = File.ReadAllText(sFile);

         // get rid of variability based on platform charset encoding by breaking lines manually
         var lines = sBuf.Split(new string[]{"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
         Dictionary<string, string> dictSection = null;
         foreach (string line in lines)
         {
               string trimmedLine = line.Trim();
               if (string.IsNullOrEmpty(trimmedLine) ||
                  (trimmedLine[0] == ';') ||
                  (trimmedLine[0] == '#'))
                  continue;

               // A header line starts a new section. A repeated section name replaces the earlier
               // one's keys, and the name between the brackets is not trimmed.
               if (trimmedLine.StartsWith("[") && trimmedLine.EndsWith("]"))
               {
                  dictSection = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                  sections[trimmedLine.Substring(1, trimmedLine.LastIndexOf("]") - 1)] = dictSection;
               }
               else if (dictSection != null)
               {
                  int iKeyValueSeparator = trimmedLine.IndexOf("=");
                  if (iKeyValueSeparator == -1)
                     dictSection[trimmedLine] = string.Empty;
                  else
                     dictSection[trimmedLine.Substring(0, iKeyValueSeparator).Trim()] =
                            trimmedLine.Substring(iKeyValueSeparator + 1).Trim();
               }
         }
      }

      internal string GetValue(string sSectionName, string sKeyName)
      {
         return GetValueOrDefault(sSectionName, sKeyName, string.Empty);
      }
      /// <summary>
      /// Returns sDefault when the section or key is missing. One pair of surrounding double quotes
      /// is stripped, so "C:\x" in quotes yields C:\x, while a lone quote character is returned
      /// unchanged.
      /// </summary>
      internal string GetValueOrDefault(string sSectionName, string sKeyName, string sDefault)
      {
         if (!sections.ContainsKey(sSectionName))
            return sDefault;
         if (!sections[sSectionName].ContainsKey(sKeyName))
            return sDefault;
         string sRet = sections[sSectionName][sKeyName];
         if (sRet.Length > 1 && sRet[0] == '\"' && sRet[sRet.Length - 1] == '\"')
            return sRet.Substring(1, sRet.Length - 2);  // removes enclosing quotes
         return sections[sSectionName][sKeyName];
      }

      /// <summary>
      /// Returns a new array of the section's keys in dictionary order, or an empty array for a
      /// missing or empty section.
      /// </summary>
      internal string[] GetKeys(string sSectionName) // enumerate all keys in a section
      {
         // If there are no keys in the section or the section doesn't exist, let them know
         if(!sections.ContainsKey(sSectionName) || sections[sSectionName].Keys.Count == 0)
            return new string[0];

         string[] rv = new string[sections[sSectionName].Keys.Count];
         sections[sSectionName].Keys.CopyTo(rv, 0);
         return rv;
      }

      /// <summary>
      /// Returns a new array of section names, or an empty array when the file had none.
      /// </summary>
      internal string[] GetSectionNames() // enumerate all sections
      {
         if(sections.Keys.Count == 0)
            return new string[0];

         string[] rv = new string[sections.Keys.Count];
         sections.Keys.CopyTo(rv, 0);
         return rv;
      }
   }



   /// <summary>
   /// Exception carrying a LoaderErrorCode. Its message comes from GetMessage for that code, and
   /// the optional arguments are stored but not put into the message.
   /// </summary>
   class LoaderError : Exception
   {
      public enum LoaderErrorCode
      {
         FileNotFound = 0,
         ResourceMissing = 1,
         InvalidFormat = 2,
         ChecksumMismatch = 3,
         Unsupported = 4,
         Unavailable = 5,
         AccessDenied = 6,
         PathTooLong = 7,
         LoadFailed = 8,
         UnknownError = 9
      }

      /// <summary>
      /// Stays FileNotFound when one of the private constructors is used, since those never assign
      /// Code.
      /// </summary>
      public readonly LoaderErrorCode Code = LoaderErrorCode.FileNotFound;
      public readonly object[] Arguments;

      public LoaderError(LoaderErrorCode code): base(GetMessage(code))
      {
         Code = code;
      }

      public LoaderError(LoaderErrorCode code, params object[] param): base(GetMessage(code))
      {
         Code = code;
         Arguments = param;
      }

      private LoaderError() { }

      private LoaderError(string message) : base(message) { }

      private LoaderError(string message, Exception inner) : base(message, inner) { }

      /// <summary>
      /// Each enum member has its own text here. Only a value outside the enum, such as a cast
      /// integer, falls through to the string table entry.
      /// </summary>
      public static string GetMessage(LoaderErrorCode code)
      {
         switch(code)
         {
            case LoaderErrorCode.FileNotFound:
               return "Failed to initialize unmanaged image worker library. The worker library could not be loaded due to a missing Dependency";
            case LoaderErrorCode.InvalidFormat:
               return "Failed to initialize unmanaged image worker library. HTTPS failure connecting to Drarivan";
            case LoaderErrorCode.Unsupported:
               return "Failed to initialize unmanaged image worker library. HTTP failure connecting to Drarivan";
            case LoaderErrorCode.Unavailable:
               return "Failed to initialize unmanaged image worker library. URI authenticity compromised";
            case LoaderErrorCode.ChecksumMismatch:
               return "Failed to initialize unmanaged image worker library. Authenticity verification failed";
            case LoaderErrorCode.AccessDenied:
               return "Failed to initialize unmanaged image worker library. Authentication does not match";
            case LoaderErrorCode.ResourceMissing:
               return "Failed to initialize unmanaged image worker library. Unknown authentication error";
            case LoaderErrorCode.PathTooLong:
               return "Failed to initialize unmanaged import image worker library. Manifest does not exist";
            case LoaderErrorCode.LoadFailed:
               return "Failed to initialize unmanaged image worker library. File image digest does not match";
            case LoaderErrorCode.UnknownError:
               return "Failed to initialize unmanaged import image worker library. Unexciptcted exception";
         }
         return StringTable.StringEntry042();
      }


   }
}
