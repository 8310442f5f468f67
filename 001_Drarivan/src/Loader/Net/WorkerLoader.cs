/*
 * Extracts a native worker library, embedded as a manifest resource, into a per-GUID folder on
 * disk and loads it into the process. WorkerLoaderInitialize checks the platform and counts
 * callers. On the first caller it runs LoadWorkerDllFromAssemblyResource, which reads the resource
 * and unpacks it with SSMUnpack when it starts with the SSM signature. That method then picks the
 * target folder, writes or verifies the file with retries, and calls LoadLibrary. The resulting
 * handle and path go to WorkerCleanUp, which frees the library and deletes the file at exit.
 * Static fields hold the handle, path, count and initialized flag, so every instance shares them.
 */
using System;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
using System.Diagnostics.CodeAnalysis;
namespace Drarivan.Loader.Net
{
    /// <summary>
    /// This class handles loading the worker dll found in the OEM assemblies 
    /// as an embedded resource. The dll may be stored there as a compressed SSM file.
    /// The loader 1) checks it has not already been initilized. 2) It builds
    /// a directory (in the temp directory, the Common Application Data directory or an ini override) 
    /// using the GUID passed in 3) Checks if the worker dll file is in 
    /// the directory already 4) If it is not there it decompresses the worker from the embedded
    /// resource and writes it to the directory. 5) It loads the worker dll.
    /// </summary>
    internal class WorkerLoader
    {
#region fields
        /// <summary>
        /// Byte length of the Name field. The whole header is 28 bytes: 4 for the signature, 12 for
        /// the name, 2 each for date and time, 4 for the unpacked size and 4 for the window size.
        /// </summary>
        const int _SSMHEAD_SIZEOF_NAME = 12;
        /// <summary>
        /// Compared with the first four bytes of the resource, which BinaryReader reads as a
        /// little-endian UInt32.
        /// </summary>
        const uint _SSM_SIGNATURE = 0x004d5353; // actually "SSM" + NULL
        /// <summary>
        /// Header of a packed resource, filled field by field from a BinaryReader rather than by
        /// marshaling. The reader replaces the Name array that the constructor allocates.
        /// </summary>
        [CLSCompliant(false)]
        private struct _SSMHEAD
        {
            public UInt32 Sig;
            public byte[] Name;  // 12 datatype removed do to compiler issues 
            public UInt16 Date;
            public UInt16 Time;
            /// <summary>
            /// Unpacked size in bytes. It sizes the output buffer, and SSMUnpack fails unless it
            /// produces exactly this many bytes.
            /// </summary>
            public UInt32 UPSize;
            public Int32 WinSize;

            /// <summary>
            /// Allocates Name with the given length and zeroes every other field.
            /// </summary>
            public _SSMHEAD(int iNameSize)
            {
                Name = new byte[iNameSize];
                Sig = 0;
                Date = 0;
                Time = 0;
                UPSize = 0;
                WinSize = 0;
            }
        }
        /// <summary>
        /// Module handle returned by LoadLibrary. Zero means not loaded, and the retry loop tests
        /// this value after each attempt.
        /// </summary>
        static IntPtr m_hWorkerLib = (System.IntPtr)0;
        /// <summary>
        /// Set after the first successful load has been handed to WorkerCleanUp and never reset. A
        /// later caller that brings the count from 0 to 1 again therefore does not load a second
        /// time.
        /// </summary>
        static private bool m_bInitialized = false;
        /// <summary>
        /// Full path of the extracted worker file. It is set before any file access, so it holds a
        /// value even when the load then throws.
        /// </summary>
        static string m_strWorkerLibNameAndPath;
        /// <summary>
        /// Number of initialize calls minus terminate calls. Only the call that raises it from 0 to
        /// 1 attempts a load.
        /// </summary>
        private static int m_iRefCount = 0;
        private static int m_iReadWriteBufferSize = 512000;
        /// <summary>
        /// Lookup table for SSMUnpack: each token byte below 0xC0 is replaced by the entry at that
        /// index, so only indexes 0 through 0xBF are read.
        /// </summary>
        static byte [] SSMInverseFreq = new byte [] {  
0x00 , 0xff , 0x8b , 0x01 , 0x45 , 0x03 , 0x80 , 0xe8 , 
0x02 , 0x66 , 0x89 , 0x08 , 0x26 , 0x04 , 0x67 , 0x05 , 
0x83 , 0x77 , 0x10 , 0x50 , 0xc3 , 0xcd , 0x0a , 0x76 , 
0x0f , 0xcb , 0x06 , 0x90 , 0x0c , 0xc0 , 0x0b , 0xeb , 
0x85 , 0xb7 , 0xe9 , 0xa1 , 0x55 , 0x47 , 0xc7 , 0x14 , 
0x75 , 0xf0 , 0x74 , 0x46 , 0x09 , 0x20 , 0x18 , 0x88 , 
0x07 , 0x4c , 0x56 , 0xec , 0x8a , 0x8d , 0xc4 , 0xc1 , 
0x1c , 0x5e , 0x31 , 0xe0 , 0x0e , 0xb8 , 0xf8 , 0x3b , 
0x40 , 0x3f , 0xfe , 0xd0 , 0xc2 , 0x72 , 0x7d , 0x81 , 
0x44 , 0x52 , 0x6a , 0xb6 , 0x24 , 0xe4 , 0x57 , 0xd8 , 
0x1f , 0x0d , 0x5d , 0x1e , 0x8e , 0x5f , 0x16 , 0xfc , 
0x34 , 0xe5 , 0x11 , 0xa0 , 0xd2 , 0x30 , 0xfa , 0x33 , 
0x12 , 0xc8 , 0x8c , 0x65 , 0x94 , 0x2b , 0xc6 , 0x7e , 
0x53 , 0xdc , 0x32 , 0x35 , 0x1a , 0x64 , 0x15 , 0x19 , 
0x7c , 0x38 , 0x4e , 0xf4 , 0xb0 , 0x51 , 0xd3 , 0x73 , 
0x5b , 0xa3 , 0x29 , 0x28 , 0x4d , 0x3d , 0x82 , 0x58 , 
0xf6 , 0xc9 , 0xca , 0x36 , 0x2c , 0x39 , 0x78 , 0xf7 , 
0xe2 , 0x84 , 0xd1 , 0x70 , 0x5a , 0x13 , 0x68 , 0xd4 , 
0xfb , 0x9a , 0x6c , 0xf3 , 0xbd , 0x21 , 0xcc , 0xb4 , 
0x69 , 0x3e , 0x2e , 0x60 , 0x42 , 0x3c , 0x98 , 0x6e , 
0x1d , 0x54 , 0xb3 , 0xa4 , 0xdb , 0x25 , 0xb2 , 0xa5 , 
0x6f , 0x2d , 0xe1 , 0x61 , 0x49 , 0x95 , 0x5c , 0x59 , 
0x6d , 0xea , 0xf2 , 0x17 , 0xd6 , 0xbc , 0x4a , 0xa8 , 
0xda , 0xef , 0x3a , 0x37 , 0xfd , 0x22 , 0x86 , 0x2a , 
0x41 , 0x63 , 0x7b , 0x9c , 0xee , 0xf9 , 0x48 , 0x7f , 
0x92 , 0x43 , 0xe3 , 0x6b , 0x7a , 0xb9 , 0xba , 0x62 , 
0xe6 , 0x79 , 0x4f , 0xf1 , 0xd9 , 0x2f , 0xde , 0xa7 , 
0xbf , 0x4b , 0xf5 , 0xce , 0x71 , 0xd7 , 0xed , 0x96 , 
0xae , 0xac , 0xa2 , 0x9d , 0xcf , 0xc5 , 0x1b , 0xaf , 
0xaa , 0xbe , 0xb1 , 0x87 , 0xb5 , 0xbb , 0xdf , 0xa6 , 
0x99 , 0x91 , 0x27 , 0xe7 , 0xdd , 0x9e , 0x23 , 0xa9 , 
0x93 , 0xad , 0x8f , 0xd5 , 0x9b , 0x9f , 0xab , 0x97 
            };
#endregion

        #region operating system specific imports


        /// <summary>
        /// Returns zero on failure; the retry loop treats zero as a reason to try again.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static private extern IntPtr LoadLibrary(string strDllName);

        [DllImport("kernel32.dll")]
        static private extern uint GetLongPathName(
            string strShortPath, [Out]StringBuilder sbLongPath, uint nBufferLength);

        [DllImport("kernel32.dll")]
        static private extern uint GetSystemDirectory(
            [Out]StringBuilder sbSystemDir, uint nBufferLength);

        [DllImport("kernel32.dll")]
        static private extern uint GetWindowsDirectory(
            [Out]StringBuilder sbWindowsDir, uint nBufferLength);

        /// <summary>
        /// Returns the number of characters copied. When the key or file is missing, it copies the
        /// empty default and returns 0, which leaves the default folder logic in charge.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static private extern uint GetPrivateProfileString(
            string strSectionName,
            string strKeyName,
            string strDefaulValue,
            [Out] StringBuilder sbValue,
            uint dwValueSize,
            string strIniName);

        /// <summary>
        /// With a zero module handle this yields the path of the process executable, which locates
        /// the ini override file.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static private extern uint GetModuleFileName(IntPtr hModule,
            [Out]StringBuilder sbModuleFilename, uint dwFilenameSize);

        /// <summary>
        /// Reports the machine's processor architecture even when a 32-bit process runs on 64-bit
        /// Windows.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);
        /// <summary>
        /// Sequential layout mirrors the native structure field by field. The pointer-sized fields
        /// make its size follow the process bitness.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEM_INFO
        {
            public ushort processorArchitecture;
            ushort reserved;
            public uint pageSize;
            public IntPtr minimumApplicationAddress;
            public IntPtr maximumApplicationAddress;
            public IntPtr activeProcessorMask;
            public uint numberOfProcessors;
            public uint processorType;
            public uint allocationGranularity;
            public ushort processorLevel;
            public ushort processorRevision;
        }
        public enum Platform
        {
            X86 = 0,
            X64 = 1,
            Unknown = 2
        }
        /// <summary>
        /// CheckSupportedPlatform accepts only the INTEL and AMD64 values. Any other architecture,
        /// including the other two listed here, counts as unsupported.
        /// </summary>
        internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
        internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
        internal const ushort PROCESSOR_ARCHITECTURE_X86_WIN64 = 10;
        internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = ushort.MaxValue;
        /// <summary>
        /// Character capacity used for every path buffer in this class and passed as that buffer's
        /// length to the native calls.
        /// </summary>
        const uint MAX_PATH_AND_FILENAME = 516;

        #endregion

        #region Constructor

        internal WorkerLoader()
        {
        }

        #endregion

        #region Public Methods

        internal int WorkerLoaderRefCount ()
        {
            return m_iRefCount;
        }
        /// <summary>
        /// Throwing overload: an unsupported architecture raises PlatformNotSupportedException.
        /// </summary>
        static internal bool CheckSupportedPlatform()
        {
            return CheckSupportedPlatform(true);
        }
        /// <summary>
        /// Windows version 5.0 passes without an architecture query; otherwise only x86 and x64
        /// machines pass. A machine reporting any other architecture value makes the call throw
        /// with that number in the message, or return false when bThrowException is false.
        /// </summary>
        static internal bool CheckSupportedPlatform(bool bThrowException)
        {
            //we do not need to check platform on Windows 2000 
            if ((Environment.OSVersion.Version.Major == 5) && (Environment.OSVersion.Version.Minor == 0))
                return true;
            SYSTEM_INFO sinfo = new SYSTEM_INFO();
            GetNativeSystemInfo(ref sinfo);
            switch (sinfo.processorArchitecture)
            {
                case PROCESSOR_ARCHITECTURE_INTEL:
                    return true;
                case PROCESSOR_ARCHITECTURE_AMD64:
                    return true;
            }
            if (bThrowException)
            {
                Assembly assm = Assembly.GetExecutingAssembly();
                AssemblyName assmName = assm.GetName();
                // The numeric architecture code is appended directly after the sentence, with no
                // separator.
                string strMsg = "The " + assmName.Name + " component does not support this environment." + sinfo.processorArchitecture.ToString();
                throw new PlatformNotSupportedException(strMsg);
            }
            return false;
        }

        /// <summary>
        /// Returns true once a load has completed and throws if the platform is unsupported or
        /// extraction or loading fails. A failed first load leaves the count raised, so later calls
        /// skip the load and return false until terminate calls bring the count back to zero.
        /// </summary>
        internal bool WorkerLoaderInitialize
        (
        string strWorkerDllName,
        string strGUID,
        string strResourceName )
        {
        // Locking on the type serializes initialize calls, so two first callers cannot extract and
        // load the file at the same time.
        lock(typeof(WorkerLoader))
        {
            // Runs before the count changes, so an unsupported platform throws without counting
            // the caller.
            CheckSupportedPlatform();
            // Interlocked is needed because WorkerLoaderTerminate decrements the count without
            // taking this lock.
            if (Interlocked.Increment(ref m_iRefCount) == 1)
            {
                // Builds the path of PicWorkerLoaderDebug.txt in the system directory. When that
                // file exists, extraction and loading are skipped and the method returns the
                // current flag.
                StringBuilder sbTemp = new StringBuilder((int)MAX_PATH_AND_FILENAME);
                GetSystemDirectory(sbTemp, MAX_PATH_AND_FILENAME);
                string  strDirSeperator = new String(System.IO.Path.DirectorySeparatorChar, 1);
                if (!sbTemp.ToString().EndsWith(strDirSeperator))
                    sbTemp.Append(strDirSeperator);
                sbTemp.Append("PicWorkerLoaderDebug.txt");

                if (File.Exists(sbTemp.ToString()) == false)
                    if (!m_bInitialized)
                    {
                        LoadWorkerDllFromAssemblyResource(strWorkerDllName, strGUID, strResourceName);
                        // The handle and path are passed on only after a successful load, because
                        // a failure throws out of the call above.
                        WorkerCleanUp.Initialize(GetExtractionNameAndPath(), m_hWorkerLib);
                        m_bInitialized = true;
                    }               
            }
        }
            return m_bInitialized;
        }
        internal bool WorkerLoaded()
        {
            return (WorkerCleanUp.WorkerLoaded());
        }
       
        /// <summary>
        /// Only lowers the count and always returns false. It neither frees the library nor deletes
        /// the file; WorkerCleanUp handles both at process exit.
        /// </summary>
        internal bool WorkerLoaderTerminate()
        {
            bool bRet = false;
            Interlocked.Decrement(ref m_iRefCount);
            return bRet;
        }

        /// <summary>
        /// Get the name and path of the file in which the worker was extracted to.
        /// </summary>

        internal string GetExtractionNameAndPath()
        {
            return m_strWorkerLibNameAndPath;
        }

        #endregion

        #region Private Methods
       
        /// <summary>
        /// Extract the worker dll from the embedded resource and load it into memory.
        /// Notes: If the resource is SSM compressed it is decompressed into the workers
        /// directory.  Otherwise, it is copied from the OEM assembly to the same directory.
        /// </summary>
        /// <param name="strWorkerDllName">The worker file to extract
        /// </param>
        /// <param name="strGUID">The GUID which names the workers directory.
        /// </param>
        /// <param name="strResourceName">The name of the embedded resource, or null to derive it.
        /// </param>
        void LoadWorkerDllFromAssemblyResource(string strWorkerDllName, string strGUID, string strResourceName)
        {
            Assembly this_assem = Assembly.GetExecutingAssembly();

            //Get the simple name of source executable
            if (strResourceName == null)
            {
                // Keeps only the text after the last dot of the assembly's simple name. Example:
                // an assembly named A.B.Core with worker name worker.dll gives the resource name
                // Core.WORKER.ssm.
                int iIndex = this_assem.GetName().Name.LastIndexOf(".");
                if (iIndex > -1)
                    strResourceName = this_assem.GetName().Name.Remove(0, iIndex + 1);
                else
                    strResourceName = this_assem.GetName().Name;

                //resource name is formed by appending to simple name the upper case name of the worker dll with a .ssm extension
                string strPartialResourceName = strWorkerDllName.ToUpperInvariant();
                strPartialResourceName = System.IO.Path.ChangeExtension(strPartialResourceName, ".ssm");
                strResourceName += "." + strPartialResourceName;
            }
            //find the resource in Manifest
            Stream manifestResourceStream = this_assem.GetManifestResourceStream(strResourceName);

            // A missing resource and an empty one are reported separately, each with the name that
            // was looked up.
            if (manifestResourceStream == null)
            {
                string msg = "No resource found by the name of ";
                msg += strResourceName;
                throw new WorkerLoaderException(msg);
            }
            if (manifestResourceStream.Length == 0)
            {
                string msg = "Zero length resource found by the name of ";
                msg += strResourceName;
                throw new WorkerLoaderException(msg);
            }

            BinaryReader br = new BinaryReader(manifestResourceStream);
            _SSMHEAD ssmHEAD = new _SSMHEAD(_SSMHEAD_SIZEOF_NAME);
            bool blPicworker = false;
            // The first four bytes decide the format. The SSM signature means a 28-byte header
            // follows and the rest is packed. Anything else is taken as the raw library, and the
            // stream is rewound so those four bytes are kept.
            ssmHEAD.Sig = br.ReadUInt32();
            if (_SSM_SIGNATURE == ssmHEAD.Sig)
            {
                blPicworker = true;
                ssmHEAD.Name = br.ReadBytes(_SSMHEAD_SIZEOF_NAME);
                ssmHEAD.Date = br.ReadUInt16();
                ssmHEAD.Time = br.ReadUInt16();
                ssmHEAD.UPSize = br.ReadUInt32();
                ssmHEAD.WinSize = br.ReadInt32();
            }
            else
            {
                manifestResourceStream.Seek(0, SeekOrigin.Begin);
            }

            // Build the exact image of the worker dll from the embedded resource
            byte[] workerImage;
            {
                // The buffer is sized to the whole stream, but reading continues from the current
                // position. After an SSM header it therefore receives Length minus 28 bytes, and
                // its tail stays zero. The loop stops on a zero-byte read, and iBytesRead counts
                // what arrived.
                byte[] resourceBuffer = new byte[(int)manifestResourceStream.Length];
                int iNumRead = resourceBuffer.Length;
                int iBytesRead = 0;
                while (iNumRead > 0)
                {
                    int iNumBytesLeft = manifestResourceStream.Read(resourceBuffer, iBytesRead, iNumRead);
                    if (iNumBytesLeft == 0)
                        break;
                    iBytesRead += iNumBytesLeft;
                    iNumRead -= iNumBytesLeft;
                }
                if (blPicworker)
                {
                    // The packed data must expand to exactly UPSize bytes. SSMUnpack returns false
                    // otherwise, or when the end marker is bad.
                    workerImage = new byte[(int)ssmHEAD.UPSize];
                    if (!SSMUnpack(resourceBuffer, workerImage))
                    {
                        StringBuilder sb = new StringBuilder(2048 + 8);
                        sb.Append("Error occurred decompressing resource: ");
                        sb.Append(strResourceName);
                        throw new WorkerLoaderException(sb.ToString());
                    }
                }
                else
                {
                    // An unpacked resource is copied into an array of exactly the bytes read, so a
                    // short read shrinks the image instead of padding it.
                    workerImage = new byte[iBytesRead];
                    Array.Copy(resourceBuffer, workerImage, iBytesRead);
                }
            }

            String strDirSeperator = new String(System.IO.Path.DirectorySeparatorChar, 1);
            string strWorkerLibPathName = "";

            // The override comes from an ini file beside the process executable: the executable
            // path is cut at its last separator and the ini name appended. A non-empty tempdir
            // value, with one trailing separator removed, becomes the folder as it is. Any
            // exception here is swallowed, and the default folder is used instead.
            try
            {
                // check for ini override
                StringBuilder sbLDIPath = new StringBuilder((int)MAX_PATH_AND_FILENAME);
                if (GetModuleFileName((IntPtr)0, sbLDIPath, MAX_PATH_AND_FILENAME) > 0)
                {
                    int iCutHere = sbLDIPath.ToString().LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                    if (iCutHere > 0)
                    {
                        int iDelLength = sbLDIPath.Length - iCutHere;
                        sbLDIPath.Remove(iCutHere, iDelLength);
                        sbLDIPath.Append("\\pegasusworkerloader.ini");
                        StringBuilder sbIniStringValue = new StringBuilder((int)MAX_PATH_AND_FILENAME);
                        if (GetPrivateProfileString("pegasusworkerloader", "tempdir", "", sbIniStringValue, MAX_PATH_AND_FILENAME, sbLDIPath.ToString()) > 0)
                            if (sbIniStringValue.Length > 0)
                            {
                                if (sbIniStringValue[sbIniStringValue.Length - 1] == System.IO.Path.DirectorySeparatorChar)
                                    sbIniStringValue.Remove(sbIniStringValue.Length - 1, 1);
                                strWorkerLibPathName = sbIniStringValue.ToString();
                            }
                    }
                }
            }
            catch
            {
            }

            // NT-family systems with a major version above 4 use the temp folder, and others use
            // the common application data folder. If that yields nothing, the Windows directory is
            // used.
            if (strWorkerLibPathName.Length == 0)
            {
                bool bXp = false;
                try
                {
                    bXp = (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major > 4);
                    if (bXp)
                    {
                        strWorkerLibPathName = System.IO.Path.GetTempPath();
                    }
                    else
                    {
                        strWorkerLibPathName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    }
                }
                catch
                {
                }
                if (strWorkerLibPathName.Length == 0)
                {
                    StringBuilder sbPath = new StringBuilder((int)MAX_PATH_AND_FILENAME);
                    GetWindowsDirectory(sbPath, MAX_PATH_AND_FILENAME);

                    strWorkerLibPathName = sbPath.ToString();
                }
                if (bXp)
                {
                    StringBuilder sbPathL = new StringBuilder((int)MAX_PATH_AND_FILENAME);
                    // GetTempPath can return an 8.3 short path, so it is expanded here so the
                    // folder name stays the same from run to run.
                    // A failed expansion (0) keeps the temp path as it is.
                    if (GetLongPathName(strWorkerLibPathName, sbPathL, MAX_PATH_AND_FILENAME) > 0)
                        strWorkerLibPathName = sbPathL.ToString();
                }

                // Default layout is <base>\Drarivan\<GUID>. An ini override is used exactly as
                // given, without the GUID part.
                strWorkerLibPathName = System.IO.Path.Combine(strWorkerLibPathName, "Drarivan");
                if (!strWorkerLibPathName.EndsWith(strDirSeperator))
                    strWorkerLibPathName += strDirSeperator;
                // Example: a base of C:\Temp and GUID {G} give C:\Temp\Drarivan\{G}.
                string strPath2Append = strGUID;
                strWorkerLibPathName += strPath2Append;

                
            }
            // A 64-bit process adds an x64 subfolder, even under an ini override, so 32-bit and
            // 64-bit processes use different files.
            if (8 == IntPtr.Size)  
                strWorkerLibPathName = strWorkerLibPathName + strDirSeperator + "x64";
            // Example: C:\Temp\Drarivan\{G} in a 64-bit process with worker.dll gives
            // C:\Temp\Drarivan\{G}\x64\worker.dll. strWorkerLibPathName keeps only the folder,
            // which CreateDirectory needs.
            m_strWorkerLibNameAndPath = strWorkerLibPathName + strDirSeperator + strWorkerDllName;

            FileStream fsSrc =null;
            FileStream fsTarget = null;

            // Makes up to 100 attempts, and the same value is the pause in milliseconds between
            // failed steps. Each attempt opens an existing file, creates the folder, or writes a
            // new file, then compares the content and loads it. Only a successful load ends the
            // loop early.
            int iRetryPause = 100;
            for(int iWaitTime = 0; iWaitTime < iRetryPause; iWaitTime++)
            {
                try
                {
                    // FileShare.Read lets other processes read and load the same file while
                    // blocking writers.
                    fsSrc = File.Open(m_strWorkerLibNameAndPath,FileMode.Open,FileAccess.Read,FileShare.Read);
                }
                catch (DirectoryNotFoundException)
                {
                    // After creating the folder the attempt restarts, so the next open hits the
                    // FileNotFoundException branch and writes the file.
                    try
                    {
                        Directory.CreateDirectory(strWorkerLibPathName);
                        continue;
                    }
                    catch (IOException)
                    {
                        // If this fails, it is most likely that it failed because it was run at the same time as another one at the same time
                        // so that it can't be tested for existence. If it doesn't exist, there is a serious circumstance that needs to be returned 
                        // to the caller.
                        Thread.Sleep(iRetryPause);
                        bool directoryExists = System.IO.Directory.Exists(strWorkerLibPathName);
                        if (directoryExists)
                        {
                            continue;
                        }
                        throw;
                    }

                }
                catch (FileNotFoundException)
                {
                    try
                    {
                        // CreateNew fails if another process created the file first. That
                        // IOException leads to a pause and a new attempt, which then opens and
                        // checks the other process's file.
                        fsTarget = File.Open(m_strWorkerLibNameAndPath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                        fsTarget.Write(workerImage, 0, workerImage.Length);
                    }
                    catch (IOException)
                    {
                        // A failed write closes the file, so the next attempt can check and delete it.
                        fsTarget?.Close();
                        fsTarget = null;
                        Thread.Sleep(iRetryPause);
                        continue;
                    }
                }
                catch (IOException)
                {
                    // Any other open failure, such as a sharing violation while another process
                    // writes the file, waits and retries.
                    Thread.Sleep(iRetryPause);
                    continue;
                }

                // The written file must be closed before the library can be loaded from it
                fsTarget?.Close();
                fsTarget = null;

                // The file stays open for reading while it is compared and loaded, so it cannot be replaced in between
                bool bCorrectContent = false;
                try
                {
                    // After a fresh write fsSrc is still null, so the file is reopened for reading
                    // and compared with the image just written.
                    if (fsSrc == null)
                        fsSrc = File.Open(m_strWorkerLibNameAndPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    bCorrectContent = FileContentEquals(fsSrc, workerImage);
                }
                catch (IOException)
                {
                    fsSrc?.Close();
                    fsSrc = null;
                    Thread.Sleep(iRetryPause);
                    continue;
                }
                // If the content matches but LoadLibrary returns zero, the file is kept, and the
                // next attempt reopens, compares and loads it again.
                if (bCorrectContent)
                    m_hWorkerLib = LoadLibrary(m_strWorkerLibNameAndPath);

                fsSrc.Close();
                fsSrc = null;

                // A mismatched file is deleted so the next attempt writes a fresh copy. If the
                // delete fails, the attempt pauses and retries.
                if (!bCorrectContent)
                {
                    try
                    {
                        File.Delete(m_strWorkerLibNameAndPath);
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(iRetryPause);
                        continue;
                    }
                }
                if (m_hWorkerLib != (IntPtr)0)
                    break;
            }
            // After 100 attempts without a handle, the path is reported in a
            // WorkerLoaderException.
            if (m_hWorkerLib == (IntPtr)0)
            {
                string msg = "Failed to load worker dll: ";
                msg += m_strWorkerLibNameAndPath;
                throw new WorkerLoaderException(msg);
            }
        }
        /// <summary>
        /// Compares lengths first, then reads the whole file from the start and compares it byte by
        /// byte. A file that ends early also counts as different.
        /// </summary>
        private static bool FileContentEquals(FileStream fs, byte[] expected)
        {
            if (fs.Length != expected.Length)
                return false;
            fs.Seek(0, SeekOrigin.Begin);
            byte[] buffer = new byte[expected.Length];
            int iTotal = 0;
            while (iTotal < buffer.Length)
            {
                int iRead = fs.Read(buffer, iTotal, buffer.Length - iTotal);
                if (iRead == 0)
                    return false;
                iTotal += iRead;
            }
            for (int i = 0; i < expected.Length; i++)
            {
                if (buffer[i] != expected[i])
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Decodes the packed stream token by token until the end marker FF FF. Tokens below 0xC0
        /// emit one byte through the lookup table. Tokens 0xF0 to 0xFE copy the next (low nibble +
        /// 1) bytes literally, and 0xC0 to 0xEF are back-references into earlier output. Indexes
        /// are not checked, so malformed input can raise IndexOutOfRangeException instead of
        /// returning false.
        /// </summary>
        bool SSMUnpack(byte[] InBuffer, byte[] OutBuffer)
        {
            uint p1;
            uint p2;
            uint p3;
            byte bTempProcChar;
            int iInBufferIndex = 0;
            int iOutBufferIndex = 0;
            while (true)
            {
                bTempProcChar = InBuffer[iInBufferIndex++];
                if (bTempProcChar < 0xC0)
                {
                    OutBuffer[iOutBufferIndex++] = SSMInverseFreq[bTempProcChar];
                    continue;
                }
                if (bTempProcChar >= 0xF0)
                {
                    // Example: 0xF2 keeps nibble 2, and the post-decrement loop copies before it
                    // tests, so 3 literal bytes follow.
                    if (bTempProcChar != 0xFF)
                    {
                        bTempProcChar &= 0x0F;
                        do
                        {
                            OutBuffer[iOutBufferIndex++] = InBuffer[iInBufferIndex++];
                        } while ((bTempProcChar--) != 0);
                        continue;
                    }
                    // 0xFF must be followed by a second 0xFF to end decoding; any other byte makes
                    // the whole unpack fail.
                    if (InBuffer[iInBufferIndex++] == 0xFF)
                        break;
                    return (false);
                }
                // Joins the token with the next byte into a 16-bit value. Bit 0x2000 is clear for
                // tokens 0xC0 to 0xDF and set for 0xE0 to 0xEF.
                p1 = (UInt32)((bTempProcChar << 8) + InBuffer[iInBufferIndex++]);
                if ((p1 & 0x2000) == 0)
                {
                    // Short form: length 3 to 10 from bits 10 to 12, distance 0 to 1023 from the
                    // low 10 bits. Example: C4 05 gives p1 0xC405, length 4 and distance 5, so 4
                    // bytes are copied starting 6 bytes back.
                    p2 = ((p1 >> 10) & 0x07) + 3;
                    p3 = p1 & 1023;
                }
                else
                {
                    // Long form: length 4 to 67 from bits 6 to 11, and a 14-bit distance from the
                    // low 6 bits plus a third byte. Example: E1 42 10 gives length 9 and distance
                    // 0x210, copying from 529 bytes back.
                    p2 = ((p1 >> 6) & 0x3F) + 4;
                    p3 = ((p1 & 0x3F) << 8) + InBuffer[iInBufferIndex++];
                }
                // The source starts p3 + 1 bytes behind the write position and advances with it,
                // so a distance shorter than the length repeats recent bytes. For example,
                // distance 0 repeats the last byte.
                int ix2 = iOutBufferIndex - ((int)p3 + 1);
                while (p2-- > 0)
                {
                    OutBuffer[iOutBufferIndex++] = OutBuffer[ix2++];
                }
            }
            // Success also requires the output to be filled exactly to its allocated size, which
            // is UPSize.
            return (iInBufferIndex <= InBuffer.Length && OutBuffer.Length == iOutBufferIndex);
        }
        #endregion
    }
}
