/*
 * Frees the loaded worker library and deletes its extracted file when the process exits.
 * Initialize stores the handle and path and subscribes ProcessExitHandler. That handler runs
 * pending finalizers, frees the library only if the worker agrees, and deletes the file only once
 * the handle is zero.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
namespace Drarivan.Loader.Net
{
    /// <summary>
    /// Frees the worker library and deletes its extracted file when the process exits.
    /// </summary>
    internal class WorkerCleanUp
    {
		public static IntPtr hWorkerLib = (IntPtr)0;

		[DllImport("kernel32.dll", SetLastError=true)]
		static private extern bool FreeLibrary(IntPtr hModule) ;

		[DllImport("Drarivan.PdfXpress7.Worker.7.3.0.102.dll")]
        internal extern static bool WorkerCanDestroy();

		public static bool WorkerLoaded()
		{
			return hWorkerLib != (IntPtr) 0;
		}


		public static string strFilePath;

		private static EventHandler eventH = new EventHandler(ProcessExitHandler);


        public static void ProcessExitHandler(object sender, EventArgs e)
		{
			// Pending finalizers run while the library is still loaded, before any attempt to free
			// it.
			GC.Collect();
			GC.WaitForPendingFinalizers();


			if(hWorkerLib != (IntPtr) 0)
			{
				bool canDestroy = false;
				canDestroy = WorkerCanDestroy();
				if(canDestroy == true)
				{
					bool bRet = false;
					// FreeLibrary is called repeatedly until it returns false, which releases
					// every load reference this process holds on the module.
					do{ bRet = FreeLibrary(hWorkerLib);}while(bRet == true);
					hWorkerLib =(IntPtr) 0;
				}
			}
			try
			{
				// A library that is still loaded keeps its file; IO and access errors from the
				// delete are ignored.
				if(strFilePath != null && hWorkerLib == (IntPtr) 0)
			  	if(strFilePath.Length > 0)
					File.Delete(strFilePath);
			}
			catch (IOException)
			{
				return;
			}
			catch (UnauthorizedAccessException)
			{
				return;
			}
		}

		public static void Initialize(string FilePath, IntPtr WorkerLib)
		{
			strFilePath = FilePath;
			hWorkerLib = WorkerLib;

			try
			{
                AppDomain.CurrentDomain.ProcessExit += eventH;
			}
			catch
			{
			}
		}
    }
}
