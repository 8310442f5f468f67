using System;
using System.Runtime.InteropServices;
using Drarivan.Loader.Net;

namespace Drarivan.PdfXpressSdk
{
    /// <summary>
    /// The error record every worker call fills in. It is a class, so the marshaler copies the
    /// worker's values back into it. Bits 16 to 23 of Code give the source (ErrorType), bits 0 to
    /// 15 the error; Message is the worker's text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class WorkerErrorInfo
    {
        public int Code;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string Message;
    }

    /// <summary>
    /// Describes the client that creates a workspace.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class WorkspaceInfo
    {
        public string clientName;
        public string clientModule;
        public string clientDescription;
    }

    /// <summary>
    /// The four corners of a quadrilateral as the worker reports them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class InternalQuadrilateral
    {
        public float TopLeftH;
        public float TopLeftV;
        public float TopRightH;
        public float TopRightV;
        public float BottomLeftH;
        public float BottomLeftV;
        public float BottomRightH;
        public float BottomRightV;
    }

    /// <summary>
    /// The annotation the worker has just marshaled to or from XFDF.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class WorkerAnnotationEventArgs
    {
        public int PageIndex;
        public int AnnotationIndex;
    }

    /// <summary>
    /// Where the worker takes the image data from.
    /// </summary>
    internal enum InternalWorkerImageDataSource
    {
        userData,
        file,
        memory,
        handle
    }

    /// <summary>
    /// The colour component a decode matrix entry applies to.
    /// </summary>
    internal enum ImageColorComponent
    {
        red,
        green,
        blue,
        alpha
    }

   internal partial class NativeMethods
   {
      /// <summary>
      /// Where a document is read from or saved to.
      /// </summary>
      internal enum WorkerFileStorageMode
      {
         file,
         buffer,
         handle
      }

      internal delegate bool CancelInsertPagesCallback(IntPtr instance);
      internal delegate bool WorkerXmlDataBindingContinueProc(IntPtr clientData);
      internal delegate void WorkerXmlDataBindingDidMarshalAnnotationProc(WorkerAnnotationEventArgs args, IntPtr clientData);
      internal delegate bool WorkerDesignRunProc(int dwID);
      internal delegate bool WorkerRenderCancelProc(IntPtr clientData);

      /// <summary>
      /// Loads the worker through the shared WorkerLoader; the first call creates the loader.
      /// </summary>
      internal static void LoadWorkerDllFromResource()
      {
         if (workerLoader == null)
            workerLoader = new WorkerLoader();
         workerLoader.WorkerLoaderInitialize(workerDLL, "{6F3D1C52-9B27-4E08-A3C1-7D2B5E4F9A60}", null);
      }

      internal static void UnloadWorkerDll()
      {
         if (workerLoader != null)
            workerLoader.WorkerLoaderTerminate();
      }
   }
}
