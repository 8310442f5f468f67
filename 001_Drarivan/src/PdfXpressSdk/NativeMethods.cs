/*
 * Declares the managed side of a native worker library as static extern P/Invoke stubs, so no
 * member has a managed body and each call goes straight into the library named by workerDLL, which
 * the runtime loads on first use. Each stub returns a bool status and passes a WorkerErrorInfo
 * marshaled in and back out for native error detail. The workspace id that WorkerCreateWorkspace
 * writes is the first argument of each other stub. Most feature groups share one shape: a Create
 * stub writes an Int32 handle through a ref parameter, Set stubs configure it, an action stub
 * consumes it and a Release stub hands it back.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Drarivan.Loader.Net;


namespace Drarivan.PdfXpressSdk
{
   internal partial class NativeMethods
   {
      #region Worker2 Constants
      /// <summary>
      /// Library name that every DllImport in this class points at. Being a const, it is compiled
      /// into each attribute, so a different file name means editing this value and rebuilding. The
      /// runtime looks for the file through its normal native search when the first stub runs, so a
      /// missing file shows up as DllNotFoundException, and a missing export as
      /// EntryPointNotFoundException, at that call rather than when the class loads.
      /// </summary>
      public const string workerDLL = "Drarivan.PdfXpress7.Worker.7.3.0.102.dll";
      #endregion

      private static Drarivan.Loader.Net.WorkerLoader workerLoader = null;

      #region Public helper methods

      #region WorkerCreateWorkspace
      /// <summary>
      /// Start of the whole chain: workspaceId is passed by address, and the number the native side
      /// writes there is what every other stub takes as its first argument. controlType and
      /// workspaceInfo only travel in. errorInfo is marshaled both ways so the native side can fill
      /// in failure detail that the caller reads after the bool comes back.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateWorkspace")]
      internal static extern bool WorkerCreateWorkspace(
          [In, Out] ref Int32 workspaceId,
          [In] Int32 controlType,
          [In] WorkspaceInfo workspaceInfo,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerInitialize
      /// <summary>
      /// Both folder paths are marshaled as LPStr, which converts them through the current ANSI
      /// code page. A character that code page lacks is replaced during conversion, so the native
      /// side may get a path other than the one intended. A null string arrives as a null pointer.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerInitialize")]
      internal static extern bool WorkerInitialize(
          [In] Int32 workspaceId,
          [In, MarshalAs(UnmanagedType.LPStr)] String fontFolder,
          [In, MarshalAs(UnmanagedType.LPStr)] String cmapFolder,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerTerminate
      /// <summary>
      /// Takes only the workspace id and error info, so it acts on the workspace as a whole rather
      /// than on any handle created inside it. The id is passed by value and the caller's variable
      /// is left as it was.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerTerminate")]
      internal static extern bool WorkerTerminate(
          [In] Int32 workspaceId,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseWorkspace
      /// <summary>
      /// Counterpart of WorkerCreateWorkspace by signature. The id goes in by value, so nothing in
      /// the caller's variable changes, and clearing or discarding that number afterwards is up to
      /// the calling code.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseWorkspace")]
      internal static extern bool WorkerReleaseWorkspace(
          [In] Int32 workspaceId,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateDocumentOptions
      /// <summary>
      /// Writes a new document options handle into docOptRef. The WorkerSetDocumentOptions stubs
      /// configure that handle, and WorkerCreateDocument, WorkerOpenDocument, WorkerSaveDocument
      /// and WorkerSaveDocumentEx read it as docOptRef until WorkerReleaseDocumentOptions hands it
      /// back.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateDocumentOptions")]
      internal static extern bool WorkerCreateDocumentOptions(
          [In] Int32 workspaceId,
          ref Int32 docOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetDocumentOptionsFilename
      /// <summary>
      /// CharSet.Unicode makes this String travel as a UTF-16 LPWStr pointer, so any file name a
      /// .NET string can hold reaches native code unchanged, unlike the LPStr paths elsewhere in
      /// this class. Because ExactSpelling is left false, the runtime on Windows looks for an entry
      /// point with a W suffix before it falls back to the plain name.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDocumentOptionsFilename", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerSetDocumentOptionsFilename(
          [In] Int32 workspaceId,
          [In] Int32 docOptRef,
          [In] String filename,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetDocumentOptionsPassword
      /// <summary>
      /// The password is marshaled as LPStr: it is copied through the system ANSI code page into a
      /// temporary native buffer that lasts for the call. A character outside that code page does
      /// not survive the conversion, so such a password reaches native code altered.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDocumentOptionsPassword")]
      internal static extern bool WorkerSetDocumentOptionsPassword(
          [In] Int32 workspaceId,
          [In] Int32 docOptRef,
          [In, MarshalAs(UnmanagedType.LPStr)] String password,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetDocumentOptionsMutexTimeout
      /// <summary>
      /// The timeout is a single Int32 passed by value. The stub puts no range on it, so the
      /// meaning of zero or a negative number is settled on the native side.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDocumentOptionsMutexTimeout")]
      internal static extern bool WorkerSetDocumentOptionsMutexTimeout(
          [In] Int32 workspaceId,
          [In] Int32 docOptRef,
          [In] Int32 timeoutMilliseconds,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetDocumentOptionsOpenRepair
      /// <summary>
      /// The bool has no MarshalAs, so it is sent with the P/Invoke default for bool: a 4-byte
      /// Win32 BOOL holding 0 or 1. The same default applies to each unannotated bool parameter in
      /// this class and to the bool that every stub here returns.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDocumentOptionsOpenRepair")]
      internal static extern bool WorkerSetDocumentOptionsOpenRepair(
          [In] Int32 workspaceId,
          [In] Int32 docOptRef,
          [In] bool repair,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetDocumentOptionsSaveLinearize
      /// <summary>
      /// Flag stored on the options handle and sent as a 4-byte BOOL. It matters only through the
      /// save stubs that later receive the handle as docOptRef.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDocumentOptionsSaveLinearize")]
      internal static extern bool WorkerSetDocumentOptionsSaveLinearize(
          [In] Int32 workspaceId,
          [In] Int32 docOptRef,
          [In] bool linearize,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetDocumentOptionsSaveOverwrite
      /// <summary>
      /// Second save-related flag on the same options handle, also a 4-byte BOOL. The save stubs
      /// later receive the handle as docOptRef.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDocumentOptionsSaveOverwrite")]
      internal static extern bool WorkerSetDocumentOptionsSaveOverwrite(
          [In] Int32 workspaceId,
          [In] Int32 docOptRef,
          [In] bool overwrite,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseDocumentOptions
      /// <summary>
      /// Hands back the handle from WorkerCreateDocumentOptions. The Int32 is passed by value, so
      /// the caller's copy keeps its number and nothing on the managed side stops it from being
      /// passed again.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseDocumentOptions")]
      internal static extern bool WorkerReleaseDocumentOptions(
          [In] Int32 workspaceId,
          [In] Int32 docOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerCreateDocument
      /// <summary>
      /// Builds a document from the settings on docOptRef and writes the new document handle into
      /// docInfoRef. docOptRef has no direction attribute, but as a by-value Int32 it can only
      /// travel in.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateDocument")]
      internal static extern bool WorkerCreateDocument(
          [In] Int32 workspaceId,
          ref Int32 docInfoRef,
          Int32 docOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerOpenDocument
      /// <summary>
      /// Has exactly the same signature as WorkerCreateDocument, so swapping the two at a call site
      /// still compiles; only the entry point differs. The handle written into docInfoRef is what
      /// the page, bookmark, security and save stubs take as docInfoRef.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerOpenDocument")]
      internal static extern bool WorkerOpenDocument(
          [In] Int32 workspaceId,
          ref Int32 docInfoRef,
          Int32 docOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSaveDocument
      /// <summary>
      /// Takes three handles at once, all by value: the document to write, its options, and a
      /// compress options handle from WorkerCreateCompressOptions. WorkerSaveDocumentEx takes the
      /// same three in the same order and also writes a save-result handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSaveDocument")]
      internal static extern bool WorkerSaveDocument(
          [In] Int32 workspaceId,
          Int32 docInfoRef,
          Int32 docOptRef,
          Int32 compressOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetDocumentInfoPageCount
      /// <summary>
      /// The count is written through the ref parameter, separately from the bool return value. The
      /// caller therefore reads two results: the bool for the status of the call and the Int32 for
      /// the count itself.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetDocumentInfoPageCount")]
      internal static extern bool WorkerGetDocumentInfoPageCount(
          [In] Int32 workspaceId,
          Int32 docInfoRef,
          ref Int32 pageCount,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetDocumentInfoLinearized
      /// <summary>
      /// Reported as an Int32 through ref rather than as a bool, so callers turn it into a flag
      /// themselves, for example by comparing it with zero.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetDocumentInfoLinearized")]
      internal static extern bool WorkerGetDocumentInfoLinearized(
          [In] Int32 workspaceId,
          Int32 docInfoRef,
          ref Int32 linearized,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseDocumentInfo
      /// <summary>
      /// Hands back a document handle from WorkerCreateDocument or WorkerOpenDocument. The page,
      /// security, bookmark and other handles that were obtained through it are released by their
      /// own stubs.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseDocumentInfo")]
      internal static extern bool WorkerReleaseDocumentInfo(
          [In] Int32 workspaceId,
          Int32 docInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreatePageOptions
      /// <summary>
      /// Writes a page options handle. WorkerCreatePage and WorkerOpenPage take it as pageOptRef,
      /// and the two rectangle stubs below fill it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreatePageOptions")]
      internal static extern bool WorkerCreatePageOptions(
          [In] Int32 workspaceId,
          ref Int32 pageOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetPageOptionsMediaRect
      /// <summary>
      /// The media rectangle is four doubles by value in x, y, width, height order. The native side
      /// reads them purely by position, so the compiler does not catch arguments swapped at a call
      /// site.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageOptionsMediaRect")]
      internal static extern bool WorkerSetPageOptionsMediaRect(
          [In] Int32 workspaceId,
          Int32 pageOptRef,
          Double mediaX,
          Double mediaY,
          Double mediaWidth,
          Double mediaHeight,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetPageOptionsClipRect
      /// <summary>
      /// Same four-double layout as WorkerSetPageOptionsMediaRect, stored as a separate clip
      /// rectangle on the same options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageOptionsClipRect")]
      internal static extern bool WorkerSetPageOptionsClipRect(
          [In] Int32 workspaceId,
          Int32 pageOptRef,
          Double clipX,
          Double clipY,
          Double clipWidth,
          Double clipHeight,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleasePageOptions
      /// <summary>
      /// Hands back the page options handle. Pages created or opened with it received only the
      /// Int32 by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleasePageOptions")]
      internal static extern bool WorkerReleasePageOptions(
          [In] Int32 workspaceId,
          Int32 pageOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerCreatePage
      /// <summary>
      /// Takes the document handle, a page number and a page options handle, and writes the new
      /// page handle into pageInfoRef. Unlike WorkerCreateDocument, the output comes after all the
      /// inputs here rather than right after the workspace id.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreatePage")]
      internal static extern bool WorkerCreatePage(
          [In] Int32 workspaceId,
          Int32 docInfoRef,
          Int32 pageNumber,
          Int32 pageOptRef,
          ref Int32 pageInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerOpenPage
      /// <summary>
      /// Same parameter order as WorkerCreatePage (document, page number, options, then the output
      /// page handle), so the compiler cannot tell the two apart at a call site.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerOpenPage")]
      internal static extern bool WorkerOpenPage(
          [In] Int32 workspaceId,
          Int32 docInfoRef,
          Int32 pageNumber,
          Int32 pageOptRef,
          ref Int32 pageInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerOpenPageEx
      /// <summary>
      /// Alternative to WorkerOpenPage that takes a PdfCoordinateSystem in place of a page options
      /// handle. pageInfoRef is marked [In, Out] and passed by reference, so whatever the caller's
      /// variable holds is sent in before the new handle is written back.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerOpenPageEx")]
      internal static extern bool WorkerOpenPageEx(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         [In] Int32 pageNumber,
         [In] PdfCoordinateSystem coordinateSystem,
         [In, Out] ref Int32 pageInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
     );
      #endregion

      #region WorkerDeletePage
      /// <summary>
      /// Works on the document handle and a page number alone, with no page handle involved. Any
      /// page handle the caller still holds is a separate Int32 and is not touched by this call's
      /// arguments.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDeletePage")]
      internal static extern bool WorkerDeletePage(
          [In] Int32 workspaceId,
          Int32 docInfoRef,
          Int32 pageNumber,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerGetPageInfoMediaRect
      /// <summary>
      /// Each of the four doubles is passed by address, so the native side overwrites all four
      /// caller variables. They are assigned before the call only because C# requires ref arguments
      /// to be definitely assigned.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetPageInfoMediaRect")]
      internal static extern bool WorkerGetPageInfoMediaRect(
          [In] Int32 workspaceId,
          Int32 pageInfoRef,
          ref Double mediaX,
          ref Double mediaY,
          ref Double mediaWidth,
          ref Double mediaHeight,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetPageInfoClipRect
      /// <summary>
      /// Same four-ref layout as WorkerGetPageInfoMediaRect, read from the page's clip rectangle
      /// instead of its media rectangle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetPageInfoClipRect")]
      internal static extern bool WorkerGetPageInfoClipRect(
          [In] Int32 workspaceId,
          Int32 pageInfoRef,
          ref Double clipX,
          ref Double clipY,
          ref Double clipWidth,
          ref Double clipHeight,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetPageInfoRotated
      /// <summary>
      /// The angle comes back through a ref of type RotateAngle, so the size of that type has to
      /// match what the native side writes there. WorkerRotatePage at the end of this class sends
      /// an angle as a plain Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetPageInfoRotated")]
      internal static extern bool WorkerGetPageInfoRotated(
          [In] Int32 workspaceId,
          Int32 pageInfoRef,
          ref RotateAngle rotateAngle,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetPageInfoUserSpaceResolution
      /// <summary>
      /// The resolution is written through the ref double. This stub ends with an extra IntPtr
      /// after errorInfo, as many later stubs do; callers must pass a value there, such as
      /// IntPtr.Zero, because the managed argument list has to match the native export.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetPageInfoUserSpaceResolution")]
      internal static extern bool WorkerGetPageInfoUserSpaceResolution(
          [In] Int32 workspaceId,
          Int32 pageInfoRef,
          ref Double dpi,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerReleasePageInfo
      /// <summary>
      /// Hands back a page handle from WorkerCreatePage, WorkerOpenPage or WorkerOpenPageEx.
      /// Render, annotation, image and hyperlink calls all take that page handle as pageInfoRef.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleasePageInfo")]
      internal static extern bool WorkerReleasePageInfo(
          [In] Int32 workspaceId,
          Int32 pageInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateRenderOptions
      /// <summary>
      /// renderOptRef is marked [In] yet receives the new handle. Int32 is blittable, so a ref
      /// Int32 is pinned and passed by address, and the native write lands directly in the caller's
      /// variable whatever the attribute says.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateRenderOptions")]
      internal static extern bool WorkerCreateRenderOptions(
          [In] Int32 workspaceId,
          [In] ref Int32 renderOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetRenderOptionsSelection
      /// <summary>
      /// The selection rectangle is four doubles in x, y, width, height order. The [In] on only the
      /// last two changes nothing, because doubles passed by value only ever travel in.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderOptionsSelection")]
      internal static extern bool WorkerSetRenderOptionsSelection(
          [In] Int32 workspaceId,
          Int32 renderOptRef,
          Double selectionX,
          Double selectionY,
          [In] Double selectionWidth,
          [In] Double selectionHeight,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetRenderOptionsResolution
      /// <summary>
      /// Horizontal and vertical resolution are separate doubles and neither is derived from the
      /// other, so rendering at 300 by 300 means passing 300 twice, while 300 and 150 gives a
      /// non-square result.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderOptionsResolution")]
      internal static extern bool WorkerSetRenderOptionsResolution(
          [In] Int32 workspaceId,
          Int32 renderOptRef,
          Double xResolution,
          Double yResolution,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetRenderOptionsRenderAnnotations
      /// <summary>
      /// Flag on the render options handle, sent as a 4-byte BOOL. It affects the render stubs that
      /// later take this handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderOptionsRenderAnnotations")]
      internal static extern bool WorkerSetRenderOptionsRenderAnnotations(
          [In] Int32 workspaceId,
          Int32 renderOptRef,
          [In] bool renderAnnotations,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetRenderOptionsRenderBitonal
      /// <summary>
      /// Another render flag on the same handle, sent as a 4-byte BOOL and read by the render stubs
      /// that take the handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderOptionsRenderBitonal")]
      internal static extern bool WorkerSetRenderOptionsRenderBitonal(
          [In] Int32 workspaceId,
          Int32 renderOptRef,
          [In] bool renderBitonal,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetRenderOptionsExternalOwner
      /// <summary>
      /// Sends a 4-byte BOOL to the render options. The managed side keeps no record of the
      /// setting, so code that needs to know it later must track it itself.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderOptionsExternalOwner")]
      internal static extern bool WorkerSetRenderOptionsExternalOwner(
          [In] Int32 workspaceId,
          Int32 renderOptRef,
          [In] bool externalOwner,
          [In, Out] WorkerErrorInfo errorInfo
          );
      #endregion

      #region WorkerSetRenderOptionsProduceDIBSection
       /// <summary>
       /// Flag on the render options handle, sent as a 4-byte BOOL like the other render flags. The
       /// bracketed parameters are indented differently from their neighbours but mean the same.
       /// </summary>
       [DllImport(workerDLL, EntryPoint = "WorkerSetRenderOptionsProduceDIBSection")]
      internal static extern bool WorkerSetRenderOptionsProduceDIBSection(
         [In] Int32 workspaceId,
         Int32 renderOptRef,
         [In] bool produceDibSection,
         [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetRenderOptionsUserData
      /// <summary>
      /// userData is an Int32 sent by value. userDataPtr is a ref object, which default interop
      /// marshaling sends as a pointer to a native VARIANT rather than as a managed reference;
      /// whatever the native side puts in that VARIANT is converted back into the caller's variable
      /// when the call returns.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderOptionsUserData")]
      internal static extern bool WorkerSetRenderOptionsUserData(
          [In] Int32 workspaceId,
          Int32 renderOptRef,
          Int32 userData,
          ref object userDataPtr,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerSetRenderOptionsCancelProc
      /// <summary>
      /// The delegate is turned into a native function pointer for this call, but that pointer does
      /// not keep the delegate alive. The caller must hold a reference to the delegate, for example
      /// in a field, for as long as native code may call it; otherwise the garbage collector can
      /// collect it and a later callback goes to freed memory.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderOptionsCancelProc")]
      internal static extern bool WorkerSetRenderOptionsCancelProc(
          [In] Int32 workspaceId,
          Int32 renderOptRef,
          WorkerRenderCancelProc proc,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerReleaseRenderOptions
      /// <summary>
      /// Hands back the render options handle. A cancel delegate set on it stays the caller's to
      /// keep referenced while any render that uses these options can still call it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseRenderOptions")]
      internal static extern bool WorkerReleaseRenderOptions(
          [In] Int32 workspaceId,
          Int32 renderOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerRenderBitmap
      /// <summary>
      /// Renders the page held by pageInfoRef with renderOptRef and writes a render-result handle
      /// into renderInfoRef. The WorkerGetRenderInfo stubs read that handle and
      /// WorkerReleaseRenderInfo hands it back.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerRenderBitmap")]
      internal static extern bool WorkerRenderBitmap(
          [In] Int32 workspaceId,
          Int32 pageInfoRef,
          Int32 renderOptRef,
          ref Int32 renderInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerRenderImageData
      /// <summary>
      /// Same signature as WorkerRenderBitmap, so the two are interchangeable to the compiler. Its
      /// result handle is read with the same WorkerGetRenderInfo stubs.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerRenderImageData")]
      internal static extern bool WorkerRenderImageData(
          [In] Int32 workspaceId,
          Int32 pageInfoRef,
          Int32 renderOptRef,
          ref Int32 renderInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerRenderEPSData
      /// <summary>
      /// Third render stub with an identical signature. Only the entry point name tells it apart
      /// from WorkerRenderBitmap and WorkerRenderImageData.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerRenderEPSData")]
      internal static extern bool WorkerRenderEPSData(
          [In] Int32 workspaceId,
          Int32 pageInfoRef,
          Int32 renderOptRef,
          ref Int32 renderInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetRenderInfoDimensions
      /// <summary>
      /// Width and height come back together through two refs in one call. Both are written by
      /// address into the caller's variables.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetRenderInfoDimensions")]
      internal static extern bool WorkerGetRenderInfoDimensions(
          [In] Int32 workspaceId,
          Int32 renderInfoRef,
          ref Int32 width,
          ref Int32 height,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetRenderInfoBitmap
      /// <summary>
      /// The bitmap arrives as a bare IntPtr. The marshaler copies only the pointer value and
      /// attaches no managed owner, so turning it into a managed image and deciding when it is
      /// freed is left to the caller's code.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetRenderInfoBitmap")]
      internal static extern bool WorkerGetRenderInfoBitmap(
          [In] Int32 workspaceId,
          Int32 renderInfoRef,
          ref IntPtr bitmap,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetRenderInfoDataSize
      /// <summary>
      /// Byte count that belongs with the pointer from WorkerGetRenderInfoData. The two are read in
      /// separate calls on the same render-result handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetRenderInfoDataSize")]
      internal static extern bool WorkerGetRenderInfoDataSize(
          [In] Int32 workspaceId,
          Int32 renderInfoRef,
          ref Int32 dataSize,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetRenderInfoData
      /// <summary>
      /// Returns where the rendered bytes are, not a copy of them. Together with
      /// WorkerGetRenderInfoDataSize a caller copies them out, for example with Marshal.Copy(data,
      /// buffer, 0, dataSize), so a dataSize of 4096 means copying 4096 bytes starting at data.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetRenderInfoData")]
      internal static extern bool WorkerGetRenderInfoData(
          [In] Int32 workspaceId,
          Int32 renderInfoRef,
          ref IntPtr data,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetRenderInfoStride
      /// <summary>
      /// Stride is the distance in bytes from one row to the next, and it can exceed width times
      /// bytes per pixel when rows are padded. At 3 bytes per pixel with rows rounded up to a
      /// multiple of 4, width 100 gives 300 but width 101 gives 303 rounded up to 304, so row
      /// offsets are computed from stride, not from width.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetRenderInfoStride")]
      internal static extern bool WorkerGetRenderInfoStride(
          [In] Int32 workspaceId,
          Int32 renderInfoRef,
          ref Int32 stride,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseRenderInfo
      /// <summary>
      /// Hands back a render-result handle written by WorkerRenderBitmap, WorkerRenderImageData or
      /// WorkerRenderEPSData. The managed side holds only raw pointers obtained from it, so bytes
      /// still needed are copied out first.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseRenderInfo")]
      internal static extern bool WorkerReleaseRenderInfo(
          [In] Int32 workspaceId,
          Int32 renderInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateImagePlacementOptions
      /// <summary>
      /// Writes an image placement options handle. WorkerAddImage takes it as its second handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateImagePlacementOptions")]
      internal static extern bool WorkerCreateImagePlacementOptions(
          [In] Int32 workspaceId,
          ref Int32 imagePlacementOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImagePlacementOptionsLocation
      /// <summary>
      /// Placement rectangle as four doubles by value in x, y, width, height order. Like the page
      /// rectangles, arguments are matched by position only.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImagePlacementOptionsLocation")]
      internal static extern bool WorkerSetImagePlacementOptionsLocation(
          [In] Int32 workspaceId,
          Int32 imagePlacementOptRef,
          Double x,
          Double y,
          Double width,
          Double height,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImagePlacementOptionsFit
      /// <summary>
      /// The fit mode is a raw Int32, so no managed type checks the value before it reaches native
      /// code.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImagePlacementOptionsFit")]
      internal static extern bool WorkerSetImagePlacementOptionsFit(
          [In] Int32 workspaceId,
          Int32 imagePlacementOptRef,
          Int32 fit,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseImagePlacementOptions
      /// <summary>
      /// Hands back the placement options handle from WorkerCreateImagePlacementOptions.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseImagePlacementOptions")]
      internal static extern bool WorkerReleaseImagePlacementOptions(
          [In] Int32 workspaceId,
          Int32 imagePlacementOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateImageDataOptions
      /// <summary>
      /// Writes an image data options handle. WorkerAddImage and WorkerCreateThumbnail both take
      /// it, and the many SetImageDataOptions stubs fill it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateImageDataOptions")]
      internal static extern bool WorkerCreateImageDataOptions(
          [In] Int32 workspaceId,
          ref Int32 imageDataOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsSource
      /// <summary>
      /// Source selector as a raw Int32. The stubs that follow set a file, memory, handle or page
      /// number on the same options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsSource")]
      internal static extern bool WorkerSetImageDataOptionsSource(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          Int32 source,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsSourceFile
      /// <summary>
      /// The file path is marshaled as LPStr through the ANSI code page, unlike the UTF-16 file
      /// name on the document options, so a path outside that code page does not survive the
      /// conversion.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsSourceFile")]
      internal static extern bool WorkerSetImageDataOptionsSourceFile(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          [In, MarshalAs(UnmanagedType.LPStr)] string filePath,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsSourceMemory
      /// <summary>
      /// The only unsafe stub here: the caller passes a Byte* and its length, so the enclosing code
      /// must be compiled with unsafe enabled and the bytes must stay pinned, for example inside a
      /// fixed statement, for at least the duration of the call. copy and fixInPlace go as 4-byte
      /// BOOLs.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsSourceMemory")]
      unsafe internal static extern bool WorkerSetImageDataOptionsSourceMemory(
         [In] Int32 workspaceId,
         Int32 imageDataOptRef,
         [In] Byte* memory,
         [In] Int32 memorySize,
         [In] bool copy,
         [In] bool fixInPlace,
         [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsSourceHandle
      /// <summary>
      /// Same trailing flags as WorkerSetImageDataOptionsSourceMemory, but the source is an IntPtr
      /// handle rather than a byte pointer and length, so no unsafe context is needed. The
      /// marshaler passes the IntPtr through unchanged.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsSourceHandle")]
      internal static extern bool WorkerSetImageDataOptionsSourceHandle(
         [In] Int32 workspaceId,
         Int32 imageDataOptRef,
         [In] IntPtr handle,
         [In] bool copy,
         [In] bool fixInPlace,
         [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsSourcePageNumber
      /// <summary>
      /// Page number within the image source, passed as a plain Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsSourcePageNumber")]
      internal static extern bool WorkerSetImageDataOptionsSourcePageNumber(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          Int32 pageNumber,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsData
      /// <summary>
      /// Describes raw image data in one call: the bytes as an IntPtr with an explicit byte count,
      /// two 4-byte BOOL flags, then format, width, height, colorSpace and bitsPerComponent as
      /// positional Int32s. For an uncompressed 100 by 50 image with 3 components of 8 bits and no
      /// row padding, imageDataSize is 100 × 50 × 3 = 15000.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsData")]
      internal static extern bool WorkerSetImageDataOptionsData(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          IntPtr imageData,
          Int32 imageDataSize,
          bool copy,
          bool fixInPlace,
          Int32 format,
          Int32 width,
          Int32 height,
          Int32 colorSpace,
          Int32 bitsPerComponent,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsDecodeMatrix
      /// <summary>
      /// Sets a dark and light pair for the one component chosen by componentIndex, so covering
      /// three components means three calls with three different indexes.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsDecodeMatrix")]
      internal static extern bool WorkerSetImageDataOptionsDecodeMatrix(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          Int32 componentIndex,
          Double dark,
          Double light,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsPalette
      /// <summary>
      /// The palette is an IntPtr plus its length, then a 4-byte BOOL copy flag and the palette's
      /// own colorSpace and bitsPerComponent as Int32s. The pointer is passed as-is, so its memory
      /// must be valid while native code reads it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsPalette")]
      internal static extern bool WorkerSetImageDataOptionsPalette(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          IntPtr palette,
          Int32 paletteLength,
          bool copy,
          Int32 colorSpace,
          Int32 bitsPerComponent,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsUncompressed
      /// <summary>
      /// Sets the row stride in bytes on the image data options. At 8 bits per component and 3
      /// components, a 100-pixel row with no padding has stride 300.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsUncompressed")]
      internal static extern bool WorkerSetImageDataOptionsUncompressed(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          Int32 stride,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsLZW
      /// <summary>
      /// The four Int32s go by position as predictor, colors, bitsPerComponent and columns,
      /// followed by one BOOL. WorkerSetImageDataOptionsFlate takes the same four in the same order
      /// without that BOOL, so a call to one can be mirrored for the other.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsLZW")]
      internal static extern bool WorkerSetImageDataOptionsLZW(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          Int32 predictor,
          Int32 colors,
          Int32 bitsPerComponent,
          Int32 columns,
          bool earlyChangeTIFF,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsFlate
      /// <summary>
      /// Same predictor, colors, bitsPerComponent and columns order as the LZW stub above, with no
      /// trailing flag.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsFlate")]
      internal static extern bool WorkerSetImageDataOptionsFlate(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          Int32 predictor,
          Int32 colors,
          Int32 bitsPerComponent,
          Int32 columns,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsCCITT
      /// <summary>
      /// One Int32 k followed by three 4-byte BOOL flags, all positional, so two swapped flags
      /// compile without complaint.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsCCITT")]
      internal static extern bool WorkerSetImageDataOptionsCCITT(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          Int32 k,
          bool encodedByteAlign,
          bool endOfBlock,
          bool oneIsBlack,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsJPEG
      /// <summary>
      /// A single Int32 colorTransform value on the image data options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsJPEG")]
      internal static extern bool WorkerSetImageDataOptionsJPEG(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          Int32 colorTransform,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageDataOptionsJBIG2
      /// <summary>
      /// The global segments buffer is an IntPtr with its byte size and a copy flag. The pointer is
      /// passed as-is, so its memory must stay valid while native code reads it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageDataOptionsJBIG2")]
      internal static extern bool WorkerSetImageDataOptionsJBIG2(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          IntPtr globalSegments,
          Int32 globalSegmentsSize,
          bool copy,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseImageDataOptions
      /// <summary>
      /// Hands back the image data options handle from WorkerCreateImageDataOptions.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseImageDataOptions")]
      internal static extern bool WorkerReleaseImageDataOptions(
          [In] Int32 workspaceId,
          Int32 imageDataOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateImageManipOptions
      /// <summary>
      /// Writes an image manipulation options handle, the last of the four handles WorkerAddImage
      /// takes.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateImageManipOptions")]
      internal static extern bool WorkerCreateImageManipOptions(
          [In] Int32 workspaceId,
          ref Int32 imageManipOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageManipOptionsResolution
      /// <summary>
      /// Resolution here is two Int32s, unlike the double resolutions on the render and
      /// device-context options, so a fractional value has to be turned into a whole number by the
      /// caller before it is sent.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageManipOptionsResolution")]
      internal static extern bool WorkerSetImageManipOptionsResolution(
          [In] Int32 workspaceId,
          Int32 imageManipOptRef,
          Int32 xResolution,
          Int32 yResolution,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageManipOptionsClip
      /// <summary>
      /// Clip rectangle as four Int32s in x, y, width, height order, again matched only by
      /// position.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageManipOptionsClip")]
      internal static extern bool WorkerSetImageManipOptionsClip(
          [In] Int32 workspaceId,
          Int32 imageManipOptRef,
          Int32 clipX,
          Int32 clipY,
          Int32 clipWidth,
          Int32 clipHeight,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetImageManipOptionsOrient
      /// <summary>
      /// Three independent 4-byte BOOLs in mirrorVertical, mirrorHorizontal, rotateLeft order.
      /// Being positional, two swapped flags compile without complaint.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetImageManipOptionsOrient")]
      internal static extern bool WorkerSetImageManipOptionsOrient(
          [In] Int32 workspaceId,
          Int32 imageManipOptRef,
          bool mirrorVertical,
          bool mirrorHorizontal,
          bool rotateLeft,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseImageManipOptions
      /// <summary>
      /// Hands back the manipulation options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseImageManipOptions")]
      internal static extern bool WorkerReleaseImageManipOptions(
          [In] Int32 workspaceId,
          Int32 imageManipOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerAddImage
      /// <summary>
      /// Places an image on a page by combining four handles, all by value: the page, then the
      /// placement, data and manipulation options in that order. Each options handle is created and
      /// configured through its own Create and Set stubs before this call.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerAddImage")]
      internal static extern bool WorkerAddImage(
          [In] Int32 workspaceId,
          Int32 pageInfoRef,
          Int32 imagePlacementOptRef,
          Int32 imageDataOptRef,
          Int32 imageManipOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerCreateThumbnail
      /// <summary>
      /// Pairs the page handle with an image data options handle that supplies the thumbnail image.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateThumbnail")]
      internal static extern bool WorkerCreateThumbnail(
          [In] Int32 workspaceId,
          Int32 pageInfoRef,
          Int32 imageDataOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerDeleteThumbnail
      /// <summary>
      /// Takes only the page handle, with no options involved.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDeleteThumbnail")]
      internal static extern bool WorkerDeleteThumbnail(
          [In] Int32 workspaceId,
          Int32 pageInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerGetBookmarkRoot
      /// <summary>
      /// Writes the handle of the document's bookmark root into bookmarkInfoRef.
      /// WorkerGetBookmarkChild and WorkerGetBookmarkSibling walk the tree from there.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkRoot")]
      internal static extern bool WorkerGetBookmarkRoot(
          [In] Int32 workspaceId,
          Int32 docInfoRef,
          ref Int32 bookmarkInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerCreateBookmarkOptions
      /// <summary>
      /// Writes a bookmark options handle. The WorkerSetBookmarkOptions stubs fill it, and
      /// WorkerAddBookmarkChild or WorkerAddBookmarkSibling consume it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateBookmarkOptions")]
      internal static extern bool WorkerCreateBookmarkOptions(
          [In] Int32 workspaceId,
          ref Int32 bookmarkOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetBookmarkOptionsTitle
      /// <summary>
      /// CharSet.Unicode sends the title as a UTF-16 LPWStr, so a title with characters outside the
      /// ANSI code page reaches native code intact.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsTitle", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerSetBookmarkOptionsTitle(
          [In] Int32 workspaceId,
          [In] Int32 bookmarkOptRef,
          [In] String title,
          [In, Out] WorkerErrorInfo errorInfo
          );
      #endregion

      #region WorkerSetBookmarkOptionsActionPageNumber
      /// <summary>
      /// Target page number as a plain Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsActionPageNumber")]
      internal static extern bool WorkerSetBookmarkOptionsActionPageNumber(
         [In] Int32 workspaceId,
         Int32 bookmarkOptRef,
         Int32 actionPageNumber,
         [In, Out] WorkerErrorInfo errorInfo
     );
      #endregion

      #region WorkerSetBookmarkOptionsColor
      /// <summary>
      /// The color is a packed Int32. Like the other stubs that end with an IntPtr after errorInfo,
      /// it needs an argument in that last slot.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsColor")]
      internal static extern bool WorkerSetBookmarkOptionsColor(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          Int32 color,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkOptionsStyle
      /// <summary>
      /// Style is a raw Int32, with the same trailing IntPtr slot.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsStyle")]
      internal static extern bool WorkerSetBookmarkOptionsStyle(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          Int32 style,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkOptionsDestinationZoomFactor
      /// <summary>
      /// Zoom factor as a double, with the trailing IntPtr slot.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsDestinationZoomFactor")]
      internal static extern bool WorkerSetBookmarkOptionsDestinationZoomFactor(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          Double zoomFactor,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkOptionsDestinationFit
      /// <summary>
      /// Destination fit mode as a raw Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsDestinationFit")]
      internal static extern bool WorkerSetBookmarkOptionsDestinationFit(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          Int32 destinationFit,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkOptionsDestinationLeft
      /// <summary>
      /// Left coordinate of the destination as a double. Each of the four coordinate stubs has a
      /// companion ...Set stub taking a BOOL, so a value and the flag for whether it counts are
      /// sent in separate calls.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsDestinationLeft")]
      internal static extern bool WorkerSetBookmarkOptionsDestinationLeft(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          Double destinationL,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkOptionsDestinationTop
      /// <summary>
      /// Top coordinate; its companion flag is set through
      /// WorkerSetBookmarkOptionsDestinationTopSet.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsDestinationTop")]
      internal static extern bool WorkerSetBookmarkOptionsDestinationTop(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          Double destinationT,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkOptionsDestinationRight
      /// <summary>
      /// Right coordinate; its companion flag is set through
      /// WorkerSetBookmarkOptionsDestinationRightSet.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsDestinationRight")]
      internal static extern bool WorkerSetBookmarkOptionsDestinationRight(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          Double destinationR,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkOptionsDestinationBottom
      /// <summary>
      /// Bottom coordinate; its companion flag is set through
      /// WorkerSetBookmarkOptionsDestinationBottomSet.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsDestinationBottom")]
      internal static extern bool WorkerSetBookmarkOptionsDestinationBottom(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          Double destinationB,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkOptionsDestinationLeftSet
      /// <summary>
      /// BOOL companion of WorkerSetBookmarkOptionsDestinationLeft, sent as 4 bytes.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsDestinationLeftSet")]
      internal static extern bool WorkerSetBookmarkOptionsDestinationLeftSet(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          bool destinationLSet,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkOptionsDestinationTopSet
      /// <summary>
      /// BOOL companion of WorkerSetBookmarkOptionsDestinationTop.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsDestinationTopSet")]
      internal static extern bool WorkerSetBookmarkOptionsDestinationTopSet(
         [In] Int32 workspaceId,
         Int32 bookmarkOptRef,
         bool destinationTSet,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
     );
      #endregion

      #region WorkerSetBookmarkOptionsDestinationRightSet
      /// <summary>
      /// BOOL companion of WorkerSetBookmarkOptionsDestinationRight.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsDestinationRightSet")]
      internal static extern bool WorkerSetBookmarkOptionsDestinationRightSet(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          bool destinationRSet,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkOptionsDestinationBottomSet
      /// <summary>
      /// BOOL companion of WorkerSetBookmarkOptionsDestinationBottom.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkOptionsDestinationBottomSet")]
      internal static extern bool WorkerSetBookmarkOptionsDestinationBottomSet(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          bool destinationBSet,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerReleaseBookmarkOptions
      /// <summary>
      /// Hands back the bookmark options handle from WorkerCreateBookmarkOptions.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseBookmarkOptions")]
      internal static extern bool WorkerReleaseBookmarkOptions(
          [In] Int32 workspaceId,
          Int32 bookmarkOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerAddBookmarkChild
      /// <summary>
      /// Adds a bookmark described by bookmarkOptRef under the bookmark held by bookmarkInfoRef.
      /// Both handles go in by value and no new handle is returned.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerAddBookmarkChild")]
      internal static extern bool WorkerAddBookmarkChild(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          Int32 bookmarkOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerAddBookmarkSibling
      /// <summary>
      /// Same signature as WorkerAddBookmarkChild, so only the entry point decides whether the new
      /// bookmark goes below bookmarkInfoRef or beside it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerAddBookmarkSibling")]
      internal static extern bool WorkerAddBookmarkSibling(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          Int32 bookmarkOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetBookmarkChild
      /// <summary>
      /// Writes the handle of a child of parentBookmarkInfoRef into bookmarkInfoRef. Each handle
      /// obtained this way is a separate bookmark info that WorkerReleaseBookmarkInfo hands back.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkChild")]
      internal static extern bool WorkerGetBookmarkChild(
          [In] Int32 workspaceId,
          Int32 parentBookmarkInfoRef,
          ref Int32 bookmarkInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetBookmarkSibling
      /// <summary>
      /// Same signature as WorkerGetBookmarkChild. Feeding each written handle back in as the input
      /// steps along one level of the tree.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkSibling")]
      internal static extern bool WorkerGetBookmarkSibling(
          [In] Int32 workspaceId,
          Int32 parentBookmarkInfoRef,
          ref Int32 bookmarkInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerCreateBookmarkContext
      /// <summary>
      /// Writes a bookmark info handle for the document, with the trailing IntPtr slot after
      /// errorInfo.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateBookmarkContext")]
      internal static extern bool WorkerCreateBookmarkContext(
          [In] Int32 workspaceId,
          Int32 docInfoRef,
          ref Int32 bookmarkInfoRef,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerGetBookmarkInfoTitle
      /// <summary>
      /// The title comes back as an IntPtr, which the marshaler leaves unconverted. CharSet.Unicode
      /// affects only String parameters and the entry point lookup, so the caller turns the pointer
      /// into a string itself with the Marshal routine that matches the native encoding.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoTitle", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerGetBookmarkInfoTitle(
          [In] Int32 workspaceId,
          [In] Int32 bookmarkInfoRef,
          out IntPtr title,
          [In, Out] WorkerErrorInfo errorInfo
          );
      #endregion

      #region WorkerGetBookmarkInfoActionPageNumber
      /// <summary>
      /// Target page number read back through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoActionPageNumber")]
      internal static extern bool WorkerGetBookmarkInfoActionPageNumber(
         [In] Int32 workspaceId,
         Int32 bookmarkInfoRef,
         ref Int32 actionPageNumber,
         [In, Out] WorkerErrorInfo errorInfo
     );
      #endregion

      #region WorkerGetBookmarkInfoColor
      /// <summary>
      /// Packed Int32 color read back through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoColor")]
      internal static extern bool WorkerGetBookmarkInfoColor(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          ref Int32 color,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerGetBookmarkInfoStyle
      /// <summary>
      /// Style read back as an Int32 through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoStyle")]
      internal static extern bool WorkerGetBookmarkInfoStyle(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          ref Int32 style,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerGetBookmarkInfoDestinationZoomFactor
      /// <summary>
      /// Zoom factor read back as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoDestinationZoomFactor")]
      internal static extern bool WorkerGetBookmarkInfoDestinationZoomFactor(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          ref Double zoomFactor,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerGetBookmarkInfoDestinationFit
      /// <summary>
      /// Fit mode read back as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoDestinationFit")]
      internal static extern bool WorkerGetBookmarkInfoDestinationFit(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          ref Int32 destinationFit,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerGetBookmarkInfoDestinationLeft
      /// <summary>
      /// Left destination coordinate read back as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoDestinationLeft")]
      internal static extern bool WorkerGetBookmarkInfoDestinationLeft(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          ref Double destinationL,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerGetBookmarkInfoDestinationTop
      /// <summary>
      /// Top destination coordinate read back as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoDestinationTop")]
      internal static extern bool WorkerGetBookmarkInfoDestinationTop(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          ref Double destinationT,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerGetBookmarkInfoDestinationRight
      /// <summary>
      /// Right destination coordinate read back as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoDestinationRight")]
      internal static extern bool WorkerGetBookmarkInfoDestinationRight(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          ref Double destinationR,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerGetBookmarkInfoDestinationBottom
      /// <summary>
      /// Bottom destination coordinate read back as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoDestinationBottom")]
      internal static extern bool WorkerGetBookmarkInfoDestinationBottom(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          ref Double destinationB,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerGetBookmarkInfoIndention
      /// <summary>
      /// Value read back as an Int32 through ref, with the trailing IntPtr slot.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoIndention")]
      internal static extern bool WorkerGetBookmarkInfoIndention(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          ref Int32 indention,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion


      #region WorkerReleaseBookmarkInfo
      /// <summary>
      /// Hands back a bookmark info handle from the root, child, sibling or context stubs.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseBookmarkInfo")]
      internal static extern bool WorkerReleaseBookmarkInfo(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetBookmarkInfoTitle
      /// <summary>
      /// Changes an existing bookmark directly through its info handle, with the title sent as
      /// UTF-16 like WorkerSetBookmarkOptionsTitle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkInfoTitle", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerSetBookmarkInfoTitle(
          [In] Int32 workspaceId,
          [In] Int32 bookmarkInfoRef,
          [In] String title,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetBookmarkInfoColor
      /// <summary>
      /// Changes the color on an existing bookmark rather than on an options handle. The Set...Info
      /// stubs mirror the Set...Options ones but act on bookmarkInfoRef.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkInfoColor")]
      internal static extern bool WorkerSetBookmarkInfoColor(
          [In] Int32 workspaceId,
          [In] Int32 bookmarkInfoRef,
          [In] Int32 color,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkInfoDestinationFit
      /// <summary>
      /// Fit mode set on an existing bookmark as a raw Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkInfoDestinationFit")]
      internal static extern bool WorkerSetBookmarkInfoDestinationFit(
          [In] Int32 workspaceId,
          [In] Int32 bookmarkInfoRef,
          [In] Int32 destinationFit,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkInfoDestinationLeft
      /// <summary>
      /// Left coordinate set on an existing bookmark. Unlike the options group, no ...Set flag stub
      /// accompanies it on the info handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkInfoDestinationLeft")]
      internal static extern bool WorkerSetBookmarkInfoDestinationLeft(
          [In] Int32 workspaceId,
          [In] Int32 bookmarkInfoRef,
          [In] Double destinationL,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkInfoDestinationTop
      /// <summary>
      /// Top coordinate set on an existing bookmark.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkInfoDestinationTop")]
      internal static extern bool WorkerSetBookmarkInfoDestinationTop(
          [In] Int32 workspaceId,
          [In] Int32 bookmarkInfoRef,
          [In] Double destinationT,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkInfoDestinationRight
      /// <summary>
      /// Right coordinate set on an existing bookmark.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkInfoDestinationRight")]
      internal static extern bool WorkerSetBookmarkInfoDestinationRight(
          [In] Int32 workspaceId,
          [In] Int32 bookmarkInfoRef,
          [In] Double destinationR,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkInfoDestinationBottom
      /// <summary>
      /// Bottom coordinate set on an existing bookmark.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkInfoDestinationBottom")]
      internal static extern bool WorkerSetBookmarkInfoDestinationBottom(
          [In] Int32 workspaceId,
          [In] Int32 bookmarkInfoRef,
          [In] Double destinationB,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkInfoDestinationZoomFactor
      /// <summary>
      /// Zoom factor set on an existing bookmark.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkInfoDestinationZoomFactor")]
      internal static extern bool WorkerSetBookmarkInfoDestinationZoomFactor(
          [In] Int32 workspaceId,
          [In] Int32 bookmarkInfoRef,
          [In] Double zoomFactor,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkInfoStyle
      /// <summary>
      /// Style set on an existing bookmark as a raw Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkInfoStyle")]
      internal static extern bool WorkerSetBookmarkInfoStyle(
          [In] Int32 workspaceId,
          [In] Int32 bookmarkInfoRef,
          [In] Int32 style,
          [In, Out] WorkerErrorInfo errorInfo,
          [In, Out] IntPtr unused
      );
      #endregion

      #region WorkerSetBookmarkInfoActionPageNumber
      /// <summary>
      /// Page number set directly on an existing bookmark. Unlike most of the info setters it has
      /// no trailing IntPtr slot.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetBookmarkInfoActionPageNumber")]
      internal static extern bool WorkerSetBookmarkInfoActionPageNumber(
         [In] Int32 workspaceId,
         Int32 bookmarkInfoRef,
         Int32 actionPageNumber,
         [In, Out] WorkerErrorInfo errorInfo
     );
      #endregion

      #region WorkerRemoveBookmark
      /// <summary>
      /// Removes the bookmark behind the handle. The number stays in the caller's variable because
      /// it is passed by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerRemoveBookmark")]
      internal static extern bool WorkerRemoveBookmark(
          [In] Int32 workspaceId,
          Int32 bookmarkInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetBookmarkInfoIsValid
      /// <summary>
      /// Validity comes back as an Int32 rather than a bool, so testing for zero is left to the
      /// caller.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetBookmarkInfoIsValid")]
      internal static extern bool WorkerGetBookmarkInfoIsValid(
         [In] Int32 workspaceId,
         Int32 bookmarkInfoRef,
         ref Int32 isValid,
         [In, Out] WorkerErrorInfo errorInfo
     );
      #endregion


      #region WorkerSetDocumentOptionsSaveCompress
      /// <summary>
      /// Compression flag on the document options handle, sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDocumentOptionsSaveCompress")]
      internal static extern bool WorkerSetDocumentOptionsSaveCompress(
          [In] Int32 workspaceId,
          Int32 docOptRef,
          bool compress,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateCompressOptions
      /// <summary>
      /// Writes a compress options handle into compressOptRef. WorkerSaveDocument and
      /// WorkerSaveDocumentEx take it as their fourth argument.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateCompressOptions")]
      internal static extern bool WorkerCreateCompressOptions(
          [In] Int32 workspaceId,
          [In, Out] ref Int32 compressOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseCompressOptions
      /// <summary>
      /// Hands back the compress options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseCompressOptions")]
      internal static extern bool WorkerReleaseCompressOptions(
          [In] Int32 workspaceId,
          Int32 compressOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetCompressOptionsFilenameOpened
      /// <summary>
      /// File name marshaled as LPStr through the ANSI code page.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetCompressOptionsFilenameOpened")]
      internal static extern bool WorkerSetCompressOptionsFilenameOpened(
          [In] Int32 workspaceId,
          Int32 compressOptRef,
          [In, MarshalAs(UnmanagedType.LPStr)] String filename,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetCompressOptionsJpegCompressionLevel
      /// <summary>
      /// Level as a raw Int32. The stub applies no range, so any value is passed through for the
      /// native side to judge.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetCompressOptionsJpegCompressionLevel")]
      internal static extern bool WorkerSetCompressOptionsJpegCompressionLevel(
          [In] Int32 workspaceId,
          Int32 compressOptRef,
          Int32 jpegCompressionLevel,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetCompressOptionsJbig2CompressionLevel
      /// <summary>
      /// Level as a raw Int32, with no range check on the managed side.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetCompressOptionsJbig2CompressionLevel")]
      internal static extern bool WorkerSetCompressOptionsJbig2CompressionLevel(
          [In] Int32 workspaceId,
          Int32 compressOptRef,
          Int32 jbig2CompressionLevel,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetCompressOptionsJPEG2000CompressionLevel
      /// <summary>
      /// Level as a raw Int32, with no range check on the managed side.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetCompressOptionsJPEG2000CompressionLevel")]
      internal static extern bool WorkerSetCompressOptionsJPEG2000CompressionLevel(
          [In] Int32 workspaceId,
          Int32 compressOptRef,
          Int32 jpeg2000CompressionLevel,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetCompressOptionsCompressWithJPEG2000
      /// <summary>
      /// Takes an Int32 rather than a bool, so the value is not marshaled as a BOOL and any integer
      /// passes through as-is.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetCompressOptionsCompressWithJPEG2000")]
      internal static extern bool WorkerSetCompressOptionsCompressWithJPEG2000(
          [In] Int32 workspaceId,
          Int32 compressOptRef,
          Int32 compressWithJPEG2000,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetCompressOptionsShouldDownSample
      /// <summary>
      /// Boolean is the same type as bool, so this also goes as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetCompressOptionsShouldDownSample")]
      internal static extern bool WorkerSetCompressOptionsShouldDownSample(
          [In] Int32 workspaceId,
          Int32 compressOptRef,
          Boolean shouldDownSample,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetCompressOptionsRemoveMetadata
      /// <summary>
      /// Flag on the compress options, sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetCompressOptionsRemoveMetadata")]
      internal static extern bool WorkerSetCompressOptionsRemoveMetadata(
          [In] Int32 workspaceId,
          Int32 compressOptRef,
          Boolean removeMetadata,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetCompressOptionsShouldUnembedStandardFonts
      /// <summary>
      /// Flag on the compress options; [In] on a by-value Boolean adds nothing to the default.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetCompressOptionsShouldUnembedStandardFonts")]
      internal static extern bool WorkerSetCompressOptionsShouldUnembedStandardFonts(
         [In] Int32 workspaceId,
         Int32 compressOptRef,
         [In] Boolean shouldUnembedStandardFonts,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetCompressOptionsRemoveThumbnails
      /// <summary>
      /// Flag on the compress options, sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetCompressOptionsRemoveThumbnails")]
      internal static extern bool WorkerSetCompressOptionsRemoveThumbnails(
          [In] Int32 workspaceId,
          Int32 compressOptRef,
          Boolean removeThumbnails,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateSecurityInfo
      /// <summary>
      /// Writes a security info handle. The WorkerDocument security stubs take it alongside the
      /// document handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateSecurityInfo")]
      internal static extern bool WorkerCreateSecurityInfo(
        [In] Int32 workspaceId,
        ref Int32 securityInfoRef,
        [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseSecurityInfo
      /// <summary>
      /// Hands back the security info handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseSecurityInfo")]
      internal static extern bool WorkerReleaseSecurityInfo(
        [In] Int32 workspaceId,
        Int32 securityInfoRef,
        [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerDocumentGetSecurityInfo
      /// <summary>
      /// The owner password goes as ANSI LPStr. The three out flags carry MarshalAs U1, so each is
      /// read back as a single byte, unlike the unannotated bools elsewhere, which are 4-byte
      /// BOOLs; the bool return value is still the 4-byte default. Changing one of these attributes
      /// on its own would make the flags be read with the wrong width.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDocumentGetSecurityInfo")]
      internal static extern bool WorkerDocumentGetSecurityInfo(
       [In] Int32 workspaceId,
       Int32 docInfoRef,
       Int32 securityInfoRef,
       [In, MarshalAs(UnmanagedType.LPStr)] String ownerPassword,
       [MarshalAs(UnmanagedType.U1)] out bool hasOwnerAccessRights,
       [MarshalAs(UnmanagedType.U1)] out bool hasSecurity,
       [MarshalAs(UnmanagedType.U1)] out bool hasUserPassword,
       [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerDocumentIsPermissionAllowed
      /// <summary>
      /// Asks about one Permission under a given EncryptMethod. The answer comes back through the
      /// out PermissionStatus, separately from the bool status of the call.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDocumentIsPermissionAllowed")]
      internal static extern bool WorkerDocumentIsPermissionAllowed(
      [In] Int32 workspaceId,
      Int32 docInfoRef,
      Int32 securityInfoRef,
      EncryptMethod encryptMethod,
      Permission permission,
      out PermissionStatus permissionStatus,
      [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerDocumentGetEncryptMethod
      /// <summary>
      /// The document's encryption method comes back through out, from the document and security
      /// info pair.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDocumentGetEncryptMethod")]
      internal static extern bool WorkerDocumentGetEncryptMethod(
      [In] Int32 workspaceId,
      Int32 docInfoRef,
      Int32 securityInfoRef,
      out EncryptMethod encryptMethod,
      [In, Out] WorkerErrorInfo errorInfo
       );
      #endregion

      #region WorkerDocumentSetPermissionAllowed
      /// <summary>
      /// The one input bool in this group carrying MarshalAs U1, so isAllowed is sent as a single
      /// byte rather than a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDocumentSetPermissionAllowed")]
      internal static extern bool WorkerDocumentSetPermissionAllowed(
      [In] Int32 workspaceId,
      Int32 docInfoRef,
      Int32 securityInfoRef,
      EncryptMethod encryptMethod,
      Permission permission,
      [MarshalAs(UnmanagedType.U1)] bool isAllowed,
      [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerDocumentSetUserPassword
      /// <summary>
      /// New user password marshaled as ANSI LPStr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDocumentSetUserPassword")]
      internal static extern bool WorkerDocumentSetUserPassword(
      [In] Int32 workspaceId,
      Int32 docInfoRef,
      Int32 securityInfoRef,
      [In, MarshalAs(UnmanagedType.LPStr)] String newUserPassword,
      [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerDocumentSetOwnerPassword
      /// <summary>
      /// New owner password marshaled as ANSI LPStr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDocumentSetOwnerPassword")]
      internal static extern bool WorkerDocumentSetOwnerPassword(
      [In] Int32 workspaceId,
      Int32 docInfoRef,
      Int32 securityInfoRef,
      [In, MarshalAs(UnmanagedType.LPStr)] String newOwnerPassword,
      [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerDocumentSetEncryptMethod
      /// <summary>
      /// Sets the encryption method on the document and security info pair, by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDocumentSetEncryptMethod")]
      internal static extern bool WorkerDocumentSetEncryptMethod(
      [In] Int32 workspaceId,
      Int32 docInfoRef,
      Int32 securityInfoRef,
      EncryptMethod encryptMethod,
      [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerDocumentRemoveSecurityInfo
      /// <summary>
      /// Same handles and identical signature as WorkerDocumentAddSecurityInfo, so only the entry
      /// point separates removing from adding.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDocumentRemoveSecurityInfo")]
      internal static extern bool WorkerDocumentRemoveSecurityInfo(
      [In] Int32 workspaceId,
      Int32 docInfoRef,
      Int32 securityInfoRef,
      [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerDocumentAddSecurityInfo
      /// <summary>
      /// Counterpart of WorkerDocumentRemoveSecurityInfo, taking the same document and security
      /// info pair.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDocumentAddSecurityInfo")]
      internal static extern bool WorkerDocumentAddSecurityInfo(
      [In] Int32 workspaceId,
      Int32 docInfoRef,
      Int32 securityInfoRef,
      [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region  WorkerSetSolutionName
      /// <summary>
      /// CharSet.Ansi and the LPStr MarshalAs agree, so the name goes as an ANSI string. With
      /// ExactSpelling false and Ansi, the runtime tries the plain entry point name first and an
      /// A-suffixed name after it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetSolutionName", CharSet = CharSet.Ansi)]
      internal static extern bool WorkerSetSolutionName(
          [In] Int32 workspaceId,
          [In, MarshalAsAttribute(UnmanagedType.LPStr)] String solutionName,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetSolutionKey
      /// <summary>
      /// The key is sent as four separate UInt32 values by value in PW0 to PW3 order; the stub does
      /// nothing else with them.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetSolutionKey")]
      internal static extern bool WorkerSetSolutionKey(
          [In] Int32 workspaceId,
          UInt32 PW0,
          UInt32 PW1,
          UInt32 PW2,
          UInt32 PW3,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetOEMLicenseKey
      /// <summary>
      /// Key string marshaled as ANSI LPStr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetOEMLicenseKey", CharSet = CharSet.Ansi)]
      internal static extern bool WorkerSetOEMLicenseKey(
          [In] Int32 workspaceId,
          [In, MarshalAs(UnmanagedType.LPStr)] String oemLicenseKey,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetEvalMode
      /// <summary>
      /// Current mode read back through ref EvaluationChoice.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetEvalMode")]
      internal static extern bool WorkerGetEvalMode(
          [In] Int32 workspaceId,
          ref EvaluationChoice evaluationChoice,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetEvalMode
      /// <summary>
      /// Mode sent by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetEvalMode")]
      internal static extern bool WorkerSetEvalMode(
          [In] Int32 workspaceId,
          EvaluationChoice evaluationChoice,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetDesignRun
      /// <summary>
      /// The callback delegate becomes a native function pointer and dwUser is an Int32 sent with
      /// it. As with each callback here, the delegate must stay referenced while native code may
      /// still call it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDesignRun")]
      internal static extern bool WorkerSetDesignRun(
          [In] Int32 workspaceId,
          WorkerDesignRunProc pfnDR,
          Int32 dwUser,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerErrorValidate
      /// <summary>
      /// Takes only the workspace id and error info.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerErrorValidate")]
      internal static extern bool WorkerErrorValidate(
          [In] Int32 workspaceId,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion



      #region WorkerGetDebug
      /// <summary>
      /// ref bool is marshaled as a 4-byte BOOL in both directions, so the native side writes a
      /// 32-bit value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetDebug")]
      internal static extern bool WorkerGetDebug(
          [In] Int32 workspaceId,
          ref bool isEnabled,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetDebug
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDebug")]
      internal static extern bool WorkerSetDebug(
          [In] Int32 workspaceId,
          Boolean isEnabled,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetDebugLogFile
      /// <summary>
      /// The file name comes back as an out IntPtr, which the marshaler does not convert; the [Out]
      /// attribute only repeats what out already means.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetDebugLogFile", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerGetDebugLogFile(
          [In] Int32 workspaceId,
          [Out] out IntPtr filename,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetDebugLogFile
      /// <summary>
      /// File name sent as UTF-16 because of CharSet.Unicode.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDebugLogFile", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerSetDebugLogFile(
          [In] Int32 workspaceId,
          [In] String filename,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetErrorLevel
      /// <summary>
      /// Current level read back through ref ErrorLevel.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetErrorLevel")]
      internal static extern bool WorkerGetErrorLevel(
          [In] Int32 workspaceId,
          ref ErrorLevel errorLevel,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetErrorLevel
      /// <summary>
      /// Level sent by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetErrorLevel")]
      internal static extern bool WorkerSetErrorLevel(
          [In] Int32 workspaceId,
          ErrorLevel errorLevel,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateTextFinderOptions
      /// <summary>
      /// Writes a text finder options handle. The three WorkerSetTextFinderOptions flag stubs fill
      /// it, and WorkerGenerateTextFinderInfo takes it as its last handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateTextFinderOptions")]
      internal static extern bool WorkerCreateTextFinderOptions(
          [In] Int32 workspaceId,
          ref Int32 textFinderOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerReleaseTextFinderOptions
      /// <summary>
      /// Hands back the text finder options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseTextFinderOptions")]
      internal static extern bool WorkerReleaseTextFinderOptions(
          [In] Int32 workspaceId,
          Int32 textFinderOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerSetTextFinderOptionsIgnoreTaggedPdfArtifacts
      /// <summary>
      /// Flag on the text finder options, sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextFinderOptionsIgnoreTaggedPdfArtifacts")]
      internal static extern bool WorkerSetTextFinderOptionsIgnoreTaggedPdfArtifacts(
          [In] Int32 workspaceId,
          Int32 textFinderOptRef,
          bool ignoreTaggedPdfArtifacts,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetTextFinderOptionsIgnoreCharacterGaps
      /// <summary>
      /// Flag on the text finder options, sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextFinderOptionsIgnoreCharacterGaps")]
      internal static extern bool WorkerSetTextFinderOptionsIgnoreCharacterGaps(
          [In] Int32 workspaceId,
          Int32 textFinderOptRef,
          bool ignoreCharacterGaps,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetTextFinderOptionsIgnoreTextAnnotations
      /// <summary>
      /// Flag on the text finder options, sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextFinderOptionsIgnoreTextAnnotations")]
      internal static extern bool WorkerSetTextFinderOptionsIgnoreTextAnnotations(
          [In] Int32 workspaceId,
          Int32 textFinderOptRef,
          bool ignoreTextAnnotations,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateTextFinderInfo
      /// <summary>
      /// Writes a text finder info handle, which WorkerGenerateTextFinderInfo later takes by value
      /// and fills for one page.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateTextFinderInfo")]
      internal static extern bool WorkerCreateTextFinderInfo(
          [In] Int32 workspaceId,
          ref Int32 textFinderInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseTextFinderInfo
      /// <summary>
      /// Hands back the text finder info handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseTextFinderInfo")]
      internal static extern bool WorkerReleaseTextFinderInfo(
          [In] Int32 workspaceId,
          Int32 textFinderInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGenerateTextFinderInfo
      /// <summary>
      /// Fills an existing info handle rather than producing one: textFinderInfoRef is by value, so
      /// it comes from WorkerCreateTextFinderInfo first. Arguments run document, page number, info
      /// handle, then options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGenerateTextFinderInfo")]
      internal static extern bool WorkerGenerateTextFinderInfo(
          [In] Int32 workspaceId,
          Int32 docInfoRef,
          Int32 pageNumber,
          Int32 textFinderInfoRef,
          Int32 textFinderOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetTextFinderInfoPageText
      /// <summary>
      /// The page text comes back as an IntPtr that the marshaler does not convert, so the caller
      /// reads it into a string with the Marshal routine that fits its encoding.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetTextFinderInfoPageText", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerGetTextFinderInfoPageText(
          [In] Int32 workspaceId,
          Int32 textFinderInfoRef,
          out IntPtr pageText,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateTextMatchOptions
      /// <summary>
      /// Writes a text match options handle for WorkerGenerateTextMatchInfo.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateTextMatchOptions")]
      internal static extern bool WorkerCreateTextMatchOptions(
          [In] Int32 workspaceId,
          ref Int32 textMatchOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseTextMatchOptions
      /// <summary>
      /// Hands back the text match options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseTextMatchOptions")]
      internal static extern bool WorkerReleaseTextMatchOptions(
          [In] Int32 workspaceId,
          Int32 textMatchOptRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetTextMatchOptionsBeginTextOffset
      /// <summary>
      /// Start offset as an Int32, paired with the end offset set by
      /// WorkerSetTextMatchOptionsEndTextOffset.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextMatchOptionsBeginTextOffset")]
      internal static extern bool WorkerSetTextMatchOptionsBeginTextOffset(
          [In] Int32 workspaceId,
          Int32 textMatchOptRef,
          Int32 beginTextOffset,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetTextMatchOptionsEndTextOffset
      /// <summary>
      /// End offset as an Int32, paired with the start offset stub above.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextMatchOptionsEndTextOffset")]
      internal static extern bool WorkerSetTextMatchOptionsEndTextOffset(
          [In] Int32 workspaceId,
          Int32 textMatchOptRef,
          Int32 endTextOffset,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetTextMatchOptionsWordsBeforeMatch
      /// <summary>
      /// Count of words as an Int32; the related text is read back with
      /// WorkerGetTextMatchInfoContextBefore.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextMatchOptionsWordsBeforeMatch")]
      internal static extern bool WorkerSetTextMatchOptionsWordsBeforeMatch(
          [In] Int32 workspaceId,
          Int32 textMatchOptRef,
          Int32 wordsBeforeMatch,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetTextMatchOptionsWordsAfterMatch
      /// <summary>
      /// Count of words as an Int32; the related text is read back with
      /// WorkerGetTextMatchInfoContextAfter.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextMatchOptionsWordsAfterMatch")]
      internal static extern bool WorkerSetTextMatchOptionsWordsAfterMatch(
          [In] Int32 workspaceId,
          Int32 textMatchOptRef,
          Int32 wordsAfterMatch,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetTextMatchOptionsReturnCompleteWords
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextMatchOptionsReturnCompleteWords")]
      internal static extern bool WorkerSetTextMatchOptionsReturnCompleteWords(
          [In] Int32 workspaceId,
          Int32 textMatchOptRef,
          bool returnWholeWords,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateTextMatchInfo
      /// <summary>
      /// Writes a text match info handle that WorkerGenerateTextMatchInfo fills.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateTextMatchInfo")]
      internal static extern bool WorkerCreateTextMatchInfo(
          [In] Int32 workspaceId,
          ref Int32 textMatchInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseTextMatchInfo
      /// <summary>
      /// Hands back the text match info handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseTextMatchInfo")]
      internal static extern bool WorkerReleaseTextMatchInfo(
          [In] Int32 workspaceId,
          Int32 textMatchInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGenerateTextMatchInfo
      /// <summary>
      /// All three handles go by value in options, match info, finder info order, so the finder
      /// info must already have been produced by WorkerGenerateTextFinderInfo and the match info by
      /// WorkerCreateTextMatchInfo.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGenerateTextMatchInfo")]
      internal static extern bool WorkerGenerateTextMatchInfo(
          [In] Int32 workspaceId,
          Int32 textMatchOptRef,
          Int32 textMatchInfoRef,
          Int32 textFinderInfoRef,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetTextMatchInfoMatchText
      /// <summary>
      /// Matched text returned as an unconverted IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetTextMatchInfoMatchText", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerGetTextMatchInfoMatchText(
          [In] Int32 workspaceId,
          Int32 textMatchInfoRef,
          out IntPtr matchText,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetTextMatchInfoNumQuads
      /// <summary>
      /// Number of quadrilaterals for the match, read through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetTextMatchInfoNumQuads")]
      internal static extern bool WorkerGetTextMatchInfoNumQuads(
          [In] Int32 workspaceId,
          Int32 textMatchInfoRef,
          ref Int32 numQuads,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetTextMatchInfoNthQuad
      /// <summary>
      /// Reads one quadrilateral by index into a caller-supplied InternalQuadrilateral marked [In,
      /// Out], so its fields are copied to native memory and back. The count from
      /// WorkerGetTextMatchInfoNumQuads tells how many indexes there are to ask for.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetTextMatchInfoNthQuad")]
      internal static extern bool WorkerGetTextMatchInfoNthQuad(
          [In] Int32 workspaceId,
          Int32 textMatchInfoRef,
          Int32 quadIndex,
          [In, Out] InternalQuadrilateral nthQuad,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetTextMatchInfoContextBefore
      /// <summary>
      /// Context text returned as an unconverted IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetTextMatchInfoContextBefore", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerGetTextMatchInfoContextBefore(
          [In] Int32 workspaceId,
          Int32 textMatchInfoRef,
          out IntPtr context,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetTextMatchInfoContextAfter
      /// <summary>
      /// Context text returned as an unconverted IntPtr, like WorkerGetTextMatchInfoContextBefore.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetTextMatchInfoContextAfter", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerGetTextMatchInfoContextAfter(
          [In] Int32 workspaceId,
          Int32 textMatchInfoRef,
          out IntPtr context,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerCreateInsertPagesOptions
      /// <summary>
      /// Writes an insert-pages options handle. The WorkerSetInsertPageOptions stubs fill it and
      /// WorkerInsertPages consumes it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateInsertPagesOptions")]
      internal static extern bool WorkerCreateInsertPagesOptions(
          [In] Int32 workspaceId,
          ref Int32 insertPagesOptRef,
          [In, Out] WorkerErrorInfo errorInfo
          );
      #endregion

      #region WorkerReleaseInsertPagesOptions
      /// <summary>
      /// Hands back the insert-pages options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseInsertPagesOptions")]
      internal static extern bool WorkerReleaseInsertPagesOptions(
         [In] Int32 workspaceId,
         Int32 insertPagesOptRef,
         [In, Out] WorkerErrorInfo errorInfo
     );
      #endregion

      #region WorkerSetInsertPageOptionsUserData
      /// <summary>
      /// User data as a raw IntPtr; the marshaler neither allocates nor pins anything for it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetInsertPageOptionsUserData")]
      internal static extern bool WorkerSetInsertPageOptionsUserData(
         [In] Int32 workspaceId,
         Int32 insertPagesOptRef,
         [In] IntPtr userDataPtr,
         [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetInsertPageOptionsCancelProc
      /// <summary>
      /// Registers a cancel callback. The CancelInsertPagesCallback delegate must stay referenced
      /// for as long as WorkerInsertPages may call it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetInsertPageOptionsCancelProc")]
      internal static extern bool WorkerSetInsertPageOptionsCancelProc(
          [In] Int32 workspaceId,
          Int32 insertPagesOptRef,
          CancelInsertPagesCallback cancelProc,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetInsertPageOptionsTargetDocument
      /// <summary>
      /// Target document is a document handle passed as a plain Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetInsertPageOptionsTargetDocument")]
      internal static extern bool WorkerSetInsertPageOptionsTargetDocument(
          [In] Int32 workspaceId,
          Int32 insertPagesOptRef,
          Int32 targetDocument,
          [In, Out] WorkerErrorInfo errorInfo
          );
      #endregion

      #region WorkerSetInsertPageOptionsAfterPageNumber
      /// <summary>
      /// Page number as an Int32 on the insert options.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetInsertPageOptionsAfterPageNumber")]
      internal static extern bool WorkerSetInsertPageOptionsAfterPageNumber(
          [In] Int32 workspaceId,
          Int32 insertPagesOptRef,
          Int32 insertAfterPageNumber,
          [In, Out] WorkerErrorInfo errorInfo
          );
      #endregion

      #region WorkerSetInsertPageOptionsSourceDocument
      /// <summary>
      /// Source document handle passed as a plain Int32, so the source and target are two
      /// separately opened documents.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetInsertPageOptionsSourceDocument")]
      internal static extern bool WorkerSetInsertPageOptionsSourceDocument(
          [In] Int32 workspaceId,
          Int32 insertPagesOptRef,
          Int32 sourceDocument,
          [In, Out] WorkerErrorInfo errorInfo
          );
      #endregion

      #region WorkerSetInsertPageOptionsSourceStartPage
      /// <summary>
      /// Start page in the source document as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetInsertPageOptionsSourceStartPage")]
      internal static extern bool WorkerSetInsertPageOptionsSourceStartPage(
          [In] Int32 workspaceId,
          Int32 insertPagesOptRef,
          Int32 sourceStartPage,
          [In, Out] WorkerErrorInfo errorInfo
          );
      #endregion

      #region WorkerSetInsertPageOptionsSourceNumberOfPages
      /// <summary>
      /// Number of source pages as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetInsertPageOptionsSourceNumberOfPages")]
      internal static extern bool WorkerSetInsertPageOptionsSourceNumberOfPages(
          [In] Int32 workspaceId,
          Int32 insertPagesOptRef,
          Int32 sourceNumberOfPages,
          [In, Out] WorkerErrorInfo errorInfo
          );
      #endregion

      #region WorkerSetInsertPageOptionsIncludeDocumentData
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetInsertPageOptionsIncludeDocumentData")]
      internal static extern bool WorkerSetInsertPageOptionsIncludeDocumentData(
          [In] Int32 workspaceId,
          Int32 insertPagesOptRef,
          bool includeDocumentData,
          [In, Out] WorkerErrorInfo errorInfo
          );
      #endregion

      #region WorkerSetInsertPageOptionsIncludeBookmarks
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetInsertPageOptionsIncludeBookmarks")]
      internal static extern bool WorkerSetInsertPageOptionsIncludeBookmarks(
          [In] Int32 workspaceId,
          Int32 insertPagesOptRef,
          bool includeBookmarks,
          [In, Out] WorkerErrorInfo errorInfo
          );
      #endregion

      #region WorkerSetInsertPageOptionsIncludeArticleThreads
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetInsertPageOptionsIncludeArticleThreads")]
      internal static extern bool WorkerSetInsertPageOptionsIncludeArticleThreads(
         [In] Int32 workspaceId,
         Int32 insertPagesOptRef,
         bool includeArticleThreads,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerInsertPages
      /// <summary>
      /// Runs the insert described by the options handle. canceled is a ref bool, sent and returned
      /// as a 4-byte BOOL, so it reports separately from the bool result.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerInsertPages")]
      internal static extern bool WorkerInsertPages(
         [In] Int32 workspaceId,
         Int32 insertPagesOptRef,
         ref bool canceled,
         [In, Out] WorkerErrorInfo errorInfo
     );
      #endregion


      #region WorkerCreateMovePagesOptions
      /// <summary>
      /// Writes a move-pages options handle for WorkerMovePage.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateMovePagesOptions")]
      internal static extern bool WorkerCreateMovePagesOptions(
         [In] Int32 workspaceId,
         ref Int32 movePagesOptRef,
         [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseMovePagesOptions
      /// <summary>
      /// Hands back the move-pages options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseMovePagesOptions")]
      internal static extern bool WorkerReleaseMovePagesOptions(
         [In] Int32 workspaceId,
         Int32 movePagesOptRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetMovePageOptionsSourceDocument
      /// <summary>
      /// Source document handle as a plain Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetMovePageOptionsSourceDocument")]
      internal static extern bool WorkerSetMovePageOptionsSourceDocument(
         [In] Int32 workspaceId,
         Int32 movePagesOptRef,
         Int32 sourceDocument,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetMovePageOptionsPageNumber
      /// <summary>
      /// Page number to move, as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetMovePageOptionsPageNumber")]
      internal static extern bool WorkerSetMovePageOptionsPageNumber(
         [In] Int32 workspaceId,
         Int32 movePagesOptRef,
         Int32 pageNumber,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetMovePageOptionsMoveToAfterPage
      /// <summary>
      /// Destination page number as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetMovePageOptionsMoveToAfterPage")]
      internal static extern bool WorkerSetMovePageOptionsMoveToAfterPage(
         [In] Int32 workspaceId,
         Int32 movePagesOptRef,
         Int32 moveToAfterPageNumber,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerMovePage
      /// <summary>
      /// Takes only the options handle, so document, page and destination all come from the three
      /// Set stubs above.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerMovePage")]
      internal static extern bool WorkerMovePage(
         [In] Int32 workspaceId,
         Int32 movePagesOptRef,
         [In, Out] WorkerErrorInfo errorInfo
     );
      #endregion


      #region WorkerCreateMetadataInfoContent
      /// <summary>
      /// Writes a metadata info handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateMetadataInfoContent")]
      internal static extern bool WorkerCreateMetadataInfoContent(
         [In] Int32 workspaceId,
         ref Int32 metadataInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerReleaseMetadataInfoContent
      /// <summary>
      /// Hands back the metadata info handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseMetadataInfoContent")]
      internal static extern bool WorkerReleaseMetadataInfoContent(
         [In] Int32 workspaceId,
         Int32 metadataInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetMetadataInfoDocument
      /// <summary>
      /// Associates a document handle with the metadata info handle; both go by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetMetadataInfoDocument")]
      internal static extern bool WorkerSetMetadataInfoDocument(
         [In] Int32 workspaceId,
         Int32 metadataInfoRef,
         Int32 docInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerInitializeMetadataInfoContent
      /// <summary>
      /// Takes only the metadata info handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerInitializeMetadataInfoContent")]
      internal static extern bool WorkerInitializeMetadataInfoContent(
         [In] Int32 workspaceId,
         Int32 metadataInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerGetMetadataInfoItemCount
      /// <summary>
      /// Item count read through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetMetadataInfoItemCount")]
      internal static extern bool WorkerGetMetadataInfoItemCount(
          [In] Int32 workspaceId,
          Int32 metadataInfoRef,
          ref Int32 itemCount,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerGetMetadataInfoItemName
      /// <summary>
      /// Item name by index, returned as an unconverted IntPtr. This stub has no CharSet, unlike
      /// WorkerGetMetadataInfoItemValue, but CharSet would only matter for String parameters and
      /// entry point lookup.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetMetadataInfoItemName")]
      internal static extern bool WorkerGetMetadataInfoItemName(
          [In] Int32 workspaceId,
          Int32 metadataInfoRef,
          Int32 index,
          out IntPtr itemName,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerGetMetadataInfoItemValue
      /// <summary>
      /// The key goes in as a UTF-16 string because of CharSet.Unicode while the value returns as
      /// an unconverted IntPtr; errorOnInvalidKey is a 4-byte BOOL. The String has no [In]
      /// attribute, but String parameters travel in only by default.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetMetadataInfoItemValue", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerGetMetadataInfoItemValue(
          [In] Int32 workspaceId,
          Int32 metadataInfoRef,
          String itemName,
          out IntPtr itemValue,
          Boolean errorOnInvalidKey,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion

      #region WorkerSetMetadataInfoItemValue
      /// <summary>
      /// Both name and value go as UTF-16 strings.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetMetadataInfoItemValue", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerSetMetadataInfoItemValue(
          [In] Int32 workspaceId,
          Int32 metadataInfoRef,
          String itemName,
          String itemValue,
          [In, Out] WorkerErrorInfo errorInfo
      );
      #endregion


      #region WorkerGetPageInfoAnnotionCount
      /// <summary>
      /// Annotation count for the page, read through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetPageInfoAnnotionCount")]
      internal static extern bool WorkerGetPageInfoAnnotionCount(
         [In] Int32 workspaceId,
         [In] Int32 pageInfoRef,
         ref Int32 annotCount,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerGetAnnotationByIndex
      /// <summary>
      /// Writes the handle of the annotation at annotIndex into annotInfoRef. The index comes
      /// before the output here, the reverse of the attachment and hyperlink by-index stubs.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAnnotationByIndex")]
      internal static extern bool WorkerGetAnnotationByIndex(
         [In] Int32 workspaceId,
         [In] Int32 pageInfoRef,
         Int32 annotIndex,
         ref Int32 annotInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerGetAnnotationInfoName
      /// <summary>
      /// Name returned as an unconverted IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAnnotationInfoName")]
      internal static extern bool WorkerGetAnnotationInfoName(
         [In] Int32 workspaceId,
         [In] Int32 annotationInfoRef,
         out IntPtr annotationName,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerGetAnnotationInfoType
      /// <summary>
      /// Type returned as an unconverted IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAnnotationInfoType")]
      internal static extern bool WorkerGetAnnotationInfoType(
         [In] Int32 workspaceId,
         [In] Int32 annotationInfoRef,
         out IntPtr annotationType,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerReleaseAnnotationInfo
      /// <summary>
      /// Hands back an annotation handle from WorkerGetAnnotationByIndex.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseAnnotationInfo")]
      internal static extern bool WorkerReleaseAnnotationInfo(
         [In] Int32 workspaceId,
         [In] Int32 annotationInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerDeleteAnnotation
      /// <summary>
      /// Deletes using both the page handle and the annotation handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDeleteAnnotation")]
      internal static extern bool WorkerDeleteAnnotation(
         [In] Int32 workspaceId,
         Int32 pageInfoRef,
         Int32 annotationInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion


      #region WorkerCreateXmlDataBindingOptions
      /// <summary>
      /// Writes an XML data binding options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateXmlDataBindingOptions")]
      internal static extern bool WorkerCreateXmlDataBindingOptions(
         [In] Int32 workspaceId,
         ref Int32 xmlDataBindingOptRef,
         [In, Out] WorkerErrorInfo errorInfo
     );
      #endregion

      #region WorkerReleaseXmlDataBindingOptions
      /// <summary>
      /// Hands back the XML data binding options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseXmlDataBindingOptions")]
      internal static extern bool WorkerReleaseXmlDataBindingOptions(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingOptRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetXmlDataBindingOptionsContinueProc
      /// <summary>
      /// A callback plus an IntPtr of user data. The delegate must outlive any native call to it,
      /// while the IntPtr is passed through untouched.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetXmlDataBindingOptionsContinueProc")]
      internal static extern bool WorkerSetXmlDataBindingOptionsContinueProc(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingOptRef,
         [In] WorkerXmlDataBindingContinueProc continueProc,
         [In] IntPtr userData,
         [In, Out] WorkerErrorInfo errorInfo
     );
      #endregion

      #region WorkerSetXmlDataBindingOptionsDidMarshalAnnotationProc
      /// <summary>
      /// Second callback on the same handle, under the same delegate lifetime rule.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetXmlDataBindingOptionsDidMarshalAnnotationProc")]
      internal static extern bool WorkerSetXmlDataBindingOptionsDidMarshalAnnotationProc(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingOptRef,
         [In] WorkerXmlDataBindingDidMarshalAnnotationProc userProc,
         [In] IntPtr userData,
         [In, Out] WorkerErrorInfo errorInfo
     );
      #endregion

      #region WorkerSetXmlDataBindingOptionsSourceDataRef
      /// <summary>
      /// Source data handle passed as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetXmlDataBindingOptionsSourceDataRef")]
      internal static extern bool WorkerSetXmlDataBindingOptionsSourceDataRef(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingOptRef,
         [In] Int32 sourceDataRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetXmlDataBindingOptionsXml
      /// <summary>
      /// The XML goes as a raw IntPtr with its byte size, so the caller prepares and keeps that
      /// memory. The encoding name is a String marshaled as ANSI because of CharSet.Ansi.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetXmlDataBindingOptionsXml", CharSet = CharSet.Ansi)]
      internal static extern bool WorkerSetXmlDataBindingOptionsXml(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingOptRef,
         [In] IntPtr xmlBuffer,
         [In] Int32 xmlBufferSize,
         [In] string xmlBufferEncoding,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetXmlDataBindingOptionsCanCreateAnnotations

      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetXmlDataBindingOptionsCanCreateAnnotations")]
      internal static extern bool WorkerSetXmlDataBindingOptionsCanCreateAnnotations(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingOptRef,
         [In] Boolean isEnabled,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetXmlDataBindingOptionsCanModifyAnnotations
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetXmlDataBindingOptionsCanModifyAnnotations")]
      internal static extern bool WorkerSetXmlDataBindingOptionsCanModifyAnnotations(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingOptRef,
         [In] Boolean isEnabled,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetXmlDataBindingOptionsCanDeleteAnnotations
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetXmlDataBindingOptionsCanDeleteAnnotations")]
      internal static extern bool WorkerSetXmlDataBindingOptionsCanDeleteAnnotations(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingOptRef,
         [In] Boolean isEnabled,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerUnmarshalXml
      /// <summary>
      /// Takes only the options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerUnmarshalXml")]
      internal static extern bool WorkerUnmarshalXml(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingOptRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerMarshalXml
      /// <summary>
      /// Writes a data binding info handle that WorkerGetXmlDataBindingInfoXml reads.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerMarshalXml")]
      internal static extern bool WorkerMarshalXml(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingOptRef,
         ref Int32 xmlDataBindingInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion


      #region WorkerGetXmlDataBindingInfoXml
      /// <summary>
      /// Returns the buffer pointer, its size and an encoding pointer as three outs, none converted
      /// by the marshaler. The caller copies size bytes from the buffer and reads the encoding as a
      /// native string.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetXmlDataBindingInfoXml", CharSet = CharSet.Ansi)]
      internal static extern bool WorkerGetXmlDataBindingInfoXml(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingInfoRef,
         out IntPtr xmlBuffer,
         out Int32 xmlBufferSize,
         out IntPtr xmlBufferEncoding,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerReleaseXmlDataBindingInfo
      /// <summary>
      /// Hands back the info handle from WorkerMarshalXml.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseXmlDataBindingInfo")]
      internal static extern bool WorkerReleaseXmlDataBindingInfo(
         [In] Int32 workspaceId,
         [In] Int32 xmlDataBindingInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion


      #region WorkerSetDocumentOptionsFileStorageMode
      /// <summary>
      /// Storage mode on the document options, given as a WorkerFileStorageMode value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDocumentOptionsFileStorageMode")]
      internal static extern bool WorkerSetDocumentOptionsFileStorageMode(
         [In] Int32 workspaceId,
         [In] Int32 docOptRef,
         [In] WorkerFileStorageMode storageMode,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetDocumentOptionsFileMemoryHandle
      /// <summary>
      /// Memory handle as an IntPtr, passed through untouched.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDocumentOptionsFileMemoryHandle")]
      internal static extern bool WorkerSetDocumentOptionsFileMemoryHandle(
         [In] Int32 workspaceId,
         [In] Int32 docOptRef,
         [In] IntPtr memoryHandle,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSetDocumentOptionsFileMemoryBuffer
      /// <summary>
      /// Buffer pointer and byte size. The memory must stay valid while native code reads it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetDocumentOptionsFileMemoryBuffer")]
      internal static extern bool WorkerSetDocumentOptionsFileMemoryBuffer(
         [In] Int32 workspaceId,
         [In] Int32 docOptRef,
         [In] IntPtr memoryBuffer,
         [In] Int32 memoryBufferSize,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerSaveDocumentEx

      /// <summary>
      /// Like WorkerSaveDocument, plus saveDocInfoRef passed [In, Out] by reference, into which a
      /// save-result handle is written for the WorkerGetSaveDocumentInfo stubs.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSaveDocumentEx")]
      internal static extern bool WorkerSaveDocumentEx(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         [In] Int32 docOptRef,
         [In] Int32 compressOptRef,
         [In, Out] ref Int32 saveDocInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerReleaseSaveDocumentInfo
      /// <summary>
      /// Hands back the save-result handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseSaveDocumentInfo")]
      internal static extern bool WorkerReleaseSaveDocumentInfo(
         [In] Int32 workspaceId,
         [In] Int32 saveDocInfoRef,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerGetSaveDocumentInfoOutputStorageMode
      /// <summary>
      /// Output storage mode read back through out.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetSaveDocumentInfoOutputStorageMode")]
      internal static extern bool WorkerGetSaveDocumentInfoOutputStorageMode(
         [In] Int32 workspaceId,
         [In] Int32 saveDocInfoRef,
         out WorkerFileStorageMode storageMode,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerGetSaveDocumentInfoOutputMemoryHandle
      /// <summary>
      /// Memory handle returned through out as a raw IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetSaveDocumentInfoOutputMemoryHandle")]
      internal static extern bool WorkerGetSaveDocumentInfoOutputMemoryHandle(
         [In] Int32 workspaceId,
         [In] Int32 saveDocInfoRef,
         out IntPtr memoryHandle,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion

      #region WorkerGetSaveDocumentInfoOutputMemoryBuffer
      /// <summary>
      /// Pointer and size of the saved output. For a size of 2048 the caller copies 2048 bytes
      /// starting at memoryBuffer, since the marshaler copies nothing itself.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetSaveDocumentInfoOutputMemoryBuffer")]
      internal static extern bool WorkerGetSaveDocumentInfoOutputMemoryBuffer(
         [In] Int32 workspaceId,
         [In] Int32 saveDocInfoRef,
         out IntPtr memoryBuffer,
         out Int32 memoryBufferSize,
         [In, Out] WorkerErrorInfo errorInfo
         );
      #endregion


      #region WorkerCreateRenderDcOptions
      /// <summary>
      /// Writes a device context render options handle. Each stub in this group ends with the extra
      /// IntPtr slot.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateRenderDcOptions")]
      internal static extern bool WorkerCreateRenderDcOptions(
         [In] Int32 workspaceId,
         ref Int32 renderDcOptRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerReleaseRenderDcOptions
      /// <summary>
      /// Hands back the device context render options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseRenderDcOptions")]
      internal static extern bool WorkerReleaseRenderDcOptions(
         [In] Int32 workspaceId,
         [In] Int32 renderDcOptRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerSetRenderDcOptionsDc
      /// <summary>
      /// The device context is an IntPtr the marshaler passes through untouched, so the caller
      /// keeps it valid through WorkerRenderToDeviceContext.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderDcOptionsDc")]
      internal static extern bool WorkerSetRenderDcOptionsDc(
         [In] Int32 workspaceId,
         [In] Int32 renderDcOptRef,
         [In] IntPtr Hdc,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetRenderDcOptionsDestination
      /// <summary>
      /// Destination rectangle as four Int32s, unlike the double location stub below.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderDcOptionsDestination")]
      internal static extern bool WorkerSetRenderDcOptionsDestination(
         [In] Int32 workspaceId,
         [In] Int32 renderDcOptRef,
         [In] Int32 x,
         [In] Int32 y,
         [In] Int32 width,
         [In] Int32 height,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetRenderDcOptionsResolution
      /// <summary>
      /// Resolution as two doubles.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderDcOptionsResolution")]
      internal static extern bool WorkerSetRenderDcOptionsResolution(
         [In] Int32 workspaceId,
         [In] Int32 renderDcOptRef,
         [In] Double resX,
         [In] Double resY,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetRenderDcOptionsLocation
      /// <summary>
      /// Location as two doubles.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderDcOptionsLocation")]
      internal static extern bool WorkerSetRenderDcOptionsLocation(
         [In] Int32 workspaceId,
         [In] Int32 renderDcOptRef,
         [In] Double x,
         [In] Double y,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetRenderDcOptionsRotate
      /// <summary>
      /// Rotation as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderDcOptionsRotate")]
      internal static extern bool WorkerSetRenderDcOptionsRotate(
         [In] Int32 workspaceId,
         [In] Int32 renderDcOptRef,
         [In] Double rotate,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetRenderDcOptionsFlip
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderDcOptionsFlip")]
      internal static extern bool WorkerSetRenderDcOptionsFlip(
         [In] Int32 workspaceId,
         [In] Int32 renderDcOptRef,
         [In] bool flip,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetRenderDcOptionsMirror
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderDcOptionsMirror")]
      internal static extern bool WorkerSetRenderDcOptionsMirror(
         [In] Int32 workspaceId,
         [In] Int32 renderDcOptRef,
         [In] bool mirror,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetRenderDcOptionsRenderAnnotations
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderDcOptionsRenderAnnotations")]
      internal static extern bool WorkerSetRenderDcOptionsRenderAnnotations(
         [In] Int32 workspaceId,
         [In] Int32 renderDcOptRef,
         [In] bool renderAnnotations,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetRenderDcOptionsTechnology
      /// <summary>
      /// Device technology value sent by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetRenderDcOptionsTechnology")]
      internal static extern bool WorkerSetRenderDcOptionsTechnology(
         [In] Int32 workspaceId,
         [In] Int32 renderDcOptRef,
         [In] DeviceTechnology forDeviceTechnology,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerRenderToDeviceContext
      /// <summary>
      /// Draws the page held by pageInfoRef with the options on renderDcOptRef.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerRenderToDeviceContext")]
      internal static extern bool WorkerRenderToDeviceContext(
         [In] Int32 workspaceId,
         [In] Int32 pageInfoRef,
         [In] Int32 renderDcOptRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerCreatePageArtifactOptions
      /// <summary>
      /// Writes a page artifact options handle. WorkerAddWatermark takes only this handle, so
      /// everything it uses is set through the stubs in this group.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreatePageArtifactOptions")]
      internal static extern bool WorkerCreatePageArtifactOptions(
         [In] Int32 workspaceId,
         ref Int32 pageArtifactOptRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerReleasePageArtifactOptions
      /// <summary>
      /// Hands back the page artifact options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleasePageArtifactOptions")]
      internal static extern bool WorkerReleasePageArtifactOptions(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerSetPageArtifactOptionsArtifactType
      /// <summary>
      /// Artifact type as a raw Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsArtifactType")]
      internal static extern bool WorkerSetPageArtifactOptionsArtifactType(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Int32 artifactType,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsSourcePdfDocument
      /// <summary>
      /// Source document handle as a plain Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsSourcePdfDocument")]
      internal static extern bool WorkerSetPageArtifactOptionsSourcePdfDocument(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Int32 sourceDocumentInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsSourceOpacity
      /// <summary>
      /// Opacity as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsSourceOpacity")]
      internal static extern bool WorkerSetPageArtifactOptionsSourceOpacity(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Double opacity,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsTargetPdfDocument
      /// <summary>
      /// Target document handle as a plain Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsTargetPdfDocument")]
      internal static extern bool WorkerSetPageArtifactOptionsTargetPdfDocument(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Int32 targetDocumentInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsSourcePageNumber
      /// <summary>
      /// Source page number as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsSourcePageNumber")]
      internal static extern bool WorkerSetPageArtifactOptionsSourcePageNumber(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Int32 sourcePageNumber,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsTargetStartPage
      /// <summary>
      /// Start page on the target as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsTargetStartPage")]
      internal static extern bool WorkerSetPageArtifactOptionsTargetStartPage(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Int32 startPageNumber,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsTargetNumberOfPages
      /// <summary>
      /// Page count on the target as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsTargetNumberOfPages")]
      internal static extern bool WorkerSetPageArtifactOptionsTargetNumberOfPages(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Int32 numberOfPages,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsPlacementHorizontalAlign
      /// <summary>
      /// Alignment as a raw Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsPlacementHorizontalAlign")]
      internal static extern bool WorkerSetPageArtifactOptionsPlacementHorizontalAlign(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Int32 horizontalAlign,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsPlacementVerticalAlign
      /// <summary>
      /// Alignment as a raw Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsPlacementVerticalAlign")]
      internal static extern bool WorkerSetPageArtifactOptionsPlacementVerticalAlign(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Int32 verticalAlign,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsPlacementHorizontalOffset
      /// <summary>
      /// Offset as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsPlacementHorizontalOffset")]
      internal static extern bool WorkerSetPageArtifactOptionsPlacementHorizontalOffset(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Double horizontalOffset,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsPlacementVerticalOffset
      /// <summary>
      /// Offset as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsPlacementVerticalOffset")]
      internal static extern bool WorkerSetPageArtifactOptionsPlacementVerticalOffset(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Double verticalOffset,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsPlacementScale
      /// <summary>
      /// Scale factor as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsPlacementScale")]
      internal static extern bool WorkerSetPageArtifactOptionsPlacementScale(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Double scaleFactor,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsPlacementRotate
      /// <summary>
      /// Rotation as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsPlacementRotate")]
      internal static extern bool WorkerSetPageArtifactOptionsPlacementRotate(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Double rotation,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsIsFixedPrint
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsIsFixedPrint")]
      internal static extern bool WorkerSetPageArtifactOptionsIsFixedPrint(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         bool fixedPrint,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsIsShownOnDraw
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsIsShownOnDraw")]
      internal static extern bool WorkerSetPageArtifactOptionsIsShownOnDraw(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         bool showOnDraw,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsIsShownOnPrint
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsIsShownOnPrint")]
      internal static extern bool WorkerSetPageArtifactOptionsIsShownOnPrint(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         bool showOnPrint,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsPlacementZOrder
      /// <summary>
      /// Z-order as a raw Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsPlacementZOrder")]
      internal static extern bool WorkerSetPageArtifactOptionsPlacementZOrder(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Int32 zorder,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsSourceText
      /// <summary>
      /// Text sent as UTF-16 because of CharSet.Unicode.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsSourceText", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerSetPageArtifactOptionsSourceText(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         String text,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsSourceTextHorizontalAlign
      /// <summary>
      /// Text alignment as a raw Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsSourceTextHorizontalAlign")]
      internal static extern bool WorkerSetPageArtifactOptionsSourceTextHorizontalAlign(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Int32 horizontalAlign,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsSourceTextColorRgb
      /// <summary>
      /// Color as a packed Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsSourceTextColorRgb")]
      internal static extern bool WorkerSetPageArtifactOptionsSourceTextColorRgb(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Int32 color,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetPageArtifactOptionsSourceTextFontSize
      /// <summary>
      /// Font size as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetPageArtifactOptionsSourceTextFontSize")]
      internal static extern bool WorkerSetPageArtifactOptionsSourceTextFontSize(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         Double fontSize,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerAddWatermark
      /// <summary>
      /// Acts on the page artifact options handle alone, so source, target, placement and text all
      /// come from the Set stubs above.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerAddWatermark")]
      internal static extern bool WorkerAddWatermark(
         [In] Int32 workspaceId,
         Int32 pageArtifactOptRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerDeleteWatermarks
      /// <summary>
      /// Takes a page handle rather than an options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDeleteWatermarks")]
      internal static extern bool WorkerDeleteWatermarks(
         [In] Int32 workspaceId,
         Int32 pageInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerCreateConvertOptions
      /// <summary>
      /// Writes a convert options handle through [In, Out] ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateConvertOptions")]
      internal static extern bool WorkerCreateConvertOptions(
         [In] Int32 workspaceId,
         [In, Out] ref Int32 convertOptRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerReleaseConvertOptions
      /// <summary>
      /// Unlike the other release stubs, this one takes the handle by ref, so the native side
      /// receives the address of the caller's variable and the argument must be a variable, not a
      /// literal or expression.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseConvertOptions")]
      internal static extern bool WorkerReleaseConvertOptions(
         [In] Int32 workspaceId,
         [In] ref Int32 convertOptRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerSetConvertOptionsPdfType
      /// <summary>
      /// The convert stubs pass convertOptRef by ref throughout, so each receives a pointer to the
      /// handle; whichType is a raw Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetConvertOptionsPdfType")]
      internal static extern bool WorkerSetConvertOptionsPdfType(
         [In] Int32 workspaceId,
         [In] ref Int32 convertOptRef,
         Int32 whichType,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerSetConvertOptionsIccProfileFilename

      /// <summary>
      /// File name sent as UTF-16, with convertOptRef again by ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetConvertOptionsIccProfileFilename", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerSetConvertOptionsIccProfileFilename(
         [In] Int32 workspaceId,
         [In] ref Int32 convertOptRef,
         [In] String iccFilename,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerSetConvertOptionsIccProfileData
      /// <summary>
      /// ICC data as an IntPtr and byte size. The memory must stay valid while native code reads
      /// it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetConvertOptionsIccProfileData")]
      internal static extern bool WorkerSetConvertOptionsIccProfileData(
         [In] Int32 workspaceId,
         [In] ref Int32 convertOptRef,
         [In] IntPtr iccData,
         [In] Int32 iccSize,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerConvertDocument
      /// <summary>
      /// Both docInfoRef and convertOptRef go by ref, so the native side receives their addresses.
      /// [In] does not stop it writing through them, since Int32 is blittable and pinned in place.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerConvertDocument")]
      internal static extern bool WorkerConvertDocument(
         [In] Int32 workspaceId,
         [In] ref Int32 docInfoRef,
         [In] ref Int32 convertOptRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerCreateTextBlock
      /// <summary>
      /// Writes a text block handle. [In] ref works here for the same blittable pinning reason as
      /// WorkerCreateRenderOptions.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateTextBlock")]
      internal static extern bool WorkerCreateTextBlock(
         [In] Int32 workspaceId,
         [In] ref Int32 textBlockRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerReleaseTextBlock
      /// <summary>
      /// Takes the handle by value, unlike the ref the create stub uses.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseTextBlock")]
      internal static extern bool WorkerReleaseTextBlock(
         [In] Int32 workspaceId,
         [In] Int32 textBlockRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetTextBlockFontFamily
      /// <summary>
      /// Font family value sent by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextBlockFontFamily")]
      internal static extern bool WorkerSetTextBlockFontFamily(
         [In] Int32 workspaceId,
         [In] Int32 textBlockRef,
         [In] FontFamily fontFamily,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerSetTextBlockFontSize
      /// <summary>
      /// Font size as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextBlockFontSize")]
      internal static extern bool WorkerSetTextBlockFontSize(
         [In] Int32 workspaceId,
         [In] Int32 textBlockRef,
         [In] Double fontSize,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerSetTextBlockFontWeight
      /// <summary>
      /// Font weight value sent by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextBlockFontWeight")]
      internal static extern bool WorkerSetTextBlockFontWeight(
         [In] Int32 workspaceId,
         [In] Int32 textBlockRef,
         [In] FontWeight fontWeight,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerSetTextBlockDecoration
      /// <summary>
      /// Decoration value sent by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextBlockDecoration")]
      internal static extern bool WorkerSetTextBlockDecoration(
         [In] Int32 workspaceId,
         [In] Int32 textBlockRef,
         [In] TextDecoration textDecoration,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerSetTextBlockRenderMode
      /// <summary>
      /// Render mode value sent by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextBlockRenderMode")]
      internal static extern bool WorkerSetTextBlockRenderMode(
         [In] Int32 workspaceId,
         [In] Int32 textBlockRef,
         [In] RenderMode renderMode,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetTextBlockWrapMode
      /// <summary>
      /// Wrap mode value sent by value.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextBlockWrapMode")]
      internal static extern bool WorkerSetTextBlockWrapMode(
         [In] Int32 workspaceId,
         [In] Int32 textBlockRef,
         [In] WrapMode wrapMode,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerSetTextBlockTextBox
      /// <summary>
      /// Text box as four doubles in x, y, width, height order. The first parameter is the
      /// workspace id, as in every other stub.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextBlockTextBox")]
      internal static extern bool WorkerSetTextBlockTextBox(
         [In] Int32 workworkspaceId,
         [In] Int32 textBlockRef,
         [In] Double textBlockX,
         [In] Double textBlockY,
         [In] Double textBlockWidth,
         [In] Double textBlockHeight,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetTextBlockText
      /// <summary>
      /// Text sent as LPWStr; the MarshalAs and CharSet.Unicode agree.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetTextBlockText", CharSet = CharSet.Unicode)]
      internal static extern bool WorkerSetTextBlockText(
         [In] Int32 workspaceId,
         [In] Int32 textBlockRef,
         [In, MarshalAs(UnmanagedType.LPWStr)] String text,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerAddTextBlockToDocument
      /// <summary>
      /// Adds the configured text block to one page, named by document handle and page number.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerAddTextBlockToDocument")]
      internal static extern bool WorkerAddTextBlockToDocument(
         [In] Int32 workspaceId,
         [In] Int32 textBlockRef,
         [In] Int32 docInfoRef,
         [In] Int32 pageNumber,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerIsStrictlyDeviceGray
      /// <summary>
      /// Result read through a 4-byte ref bool.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerIsStrictlyDeviceGray")]
      internal static extern bool WorkerIsStrictlyDeviceGray(
         [In] Int32 workspaceId,
         [In] Int32 pageInfoRef,
         ref bool isStrictlyDeviceGray,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerCreateExtractImageOptions
      /// <summary>
      /// Writes an extract image options handle; [In] on a blittable ref Int32 still lets the
      /// native write through.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateExtractImageOptions")]
      internal static extern bool WorkerCreateExtractImageOptions(
         [In] Int32 workspaceId,
         [In] ref Int32 pExtractImageOptRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
     );
      #endregion

      #region WorkerReleaseExtractImageOptions
      /// <summary>
      /// Hands back the extract image options handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseExtractImageOptions")]
      internal static extern bool WorkerReleaseExtractImageOptions(
         [In] Int32 workspaceId,
         [In] Int32 extractImageOptRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
     );
      #endregion

      #region WorkerSetExtractImageOptionsIncludeMasks
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetExtractImageOptionsIncludeMasks")]
      internal static extern bool WorkerSetExtractImageOptionsIncludeMasks(
         [In] Int32 workspaceId,
         [In] Int32 extractImageOptRef,
         bool includeMasks,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
     );
      #endregion

      #region WorkerSetExtractImageOptionsIncludeImagesFromForms
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetExtractImageOptionsIncludeImagesFromForms")]
      internal static extern bool WorkerSetExtractImageOptionsIncludeImagesFromForms(
         [In] Int32 workspaceId,
         [In] Int32 extractImageOptRef,
         bool includeImagesFromForms,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
     );
      #endregion

      #region WorkerExtractImages
      /// <summary>
      /// Writes both an images info handle and the number of images found, through two refs.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerExtractImages")]
      internal static extern bool WorkerExtractImages(
         [In] Int32 workspaceId,
         [In] Int32 pageInfoRef,
         [In] Int32 extractedImageOptRef,
         ref Int32 extractedImagesInfoRef,
         ref Int32 extractedImagesCount,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageByIndex
      /// <summary>
      /// Takes the page handle, an index and the count from WorkerExtractImages, the images info
      /// handle by ref, another image info handle by value, and an ANSI file name.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageByIndex")]
      internal static extern bool WorkerGetExtractedImageByIndex(
         [In] Int32 workspaceId,
         Int32 pageInfoRef,
         Int32 extractedImageIndex,
         Int32 extractedImageCount,
         ref Int32 extractedImagesInfoRef,
         Int32 extractedImageInfoRef,
         [In, MarshalAs(UnmanagedType.LPStr)] String filename,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageBitsPerComponent
      /// <summary>
      /// Value read back as an Int32 through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageBitsPerComponent")]
      internal static extern bool WorkerGetExtractedImageBitsPerComponent(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref Int32 bitsPerComponent,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageBitsPerPixel
      /// <summary>
      /// Value read back as an Int32 through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageBitsPerPixel")]
      internal static extern bool WorkerGetExtractedImageBitsPerPixel(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref Int32 bitsPerPixel,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageWidth
      /// <summary>
      /// Width read back as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageWidth")]
      internal static extern bool WorkerGetExtractedImageWidth(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref Int32 width,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageHeight
      /// <summary>
      /// Height read back as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageHeight")]
      internal static extern bool WorkerGetExtractedImageHeight(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref Int32 height,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageResolutionX
      /// <summary>
      /// Resolution read back as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageResolutionX")]
      internal static extern bool WorkerGetExtractedImageResolutionX(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref Double resolutionX,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageResolutionY
      /// <summary>
      /// Resolution read back as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageResolutionY")]
      internal static extern bool WorkerGetExtractedImageResolutionY(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref Double resolutionY,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageHorizontalMirror
      /// <summary>
      /// Flag read back as a 4-byte ref bool.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageHorizontalMirror")]
      internal static extern bool WorkerGetExtractedImageHorizontalMirror(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref bool mirrorHorizontal,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageVerticalMirror
      /// <summary>
      /// Flag read back as a 4-byte ref bool.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageVerticalMirror")]
      internal static extern bool WorkerGetExtractedImageVerticalMirror(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref bool mirrorVertical,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageColorSpace
      /// <summary>
      /// Color space returned as an unconverted IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageColorSpace")]
      internal static extern bool WorkerGetExtractedImageColorSpace(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref IntPtr colorSpace,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageRotation
      /// <summary>
      /// Rotation read back as a double.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageRotation")]
      internal static extern bool WorkerGetExtractedImageRotation(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref Double rotation,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageBitmapData
      /// <summary>
      /// Returns a data pointer with a length and an offset, each through its own ref. The
      /// marshaler copies none of the bytes.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageBitmapData")]
      internal static extern bool WorkerGetExtractedImageBitmapData(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref IntPtr bitmapData,
         ref Int32 bitmapDataLength,
         ref Int32 bitmapDataOffset,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetExtractedImageIsMask
      /// <summary>
      /// Flag read back as a 4-byte ref bool.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetExtractedImageIsMask")]
      internal static extern bool WorkerGetExtractedImageIsMask(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         ref bool isMask,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerExtractThumbnail
      /// <summary>
      /// hasThumbnail is a 4-byte ref bool, and the file name goes as ANSI LPStr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerExtractThumbnail")]
      internal static extern bool WorkerExtractThumbnail(
         [In] Int32 workspaceId,
         [In] Int32 pageInfoRef,
         ref Int32 extractedImageInfoRef,
         ref bool hasThumbnail,
         [In, MarshalAs(UnmanagedType.LPStr)] String filename,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerReleaseExtractedImageInfo
      /// <summary>
      /// Releases a single extracted image info handle. It shares its exact signature with
      /// WorkerReleaseExtractedImagesInfo, so passing a handle to the wrong one still compiles.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseExtractedImageInfo")]
      internal static extern bool WorkerReleaseExtractedImageInfo(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerReleaseExtractedImagesInfo
      /// <summary>
      /// Plural counterpart that hands back the images info handle from WorkerExtractImages.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseExtractedImagesInfo")]
      internal static extern bool WorkerReleaseExtractedImagesInfo(
         [In] Int32 workspaceId,
         [In] Int32 extractedImagesInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerCreateDocumentVersionInfo
      /// <summary>
      /// Writes a version info handle; [In] on a blittable ref Int32 still lets the native write
      /// through.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateDocumentVersionInfo")]
      internal static extern bool WorkerCreateDocumentVersionInfo(
         [In] Int32 workspaceId,
         [In] ref Int32 pDocVersionRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
     );
      #endregion

      #region WorkerReleaseDocumentVersionInfo
      /// <summary>
      /// Hands back the version info handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseDocumentVersionInfo")]
      internal static extern bool WorkerReleaseDocumentVersionInfo(
         [In] Int32 workspaceId,
         [In] Int32 versionInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
     );
      #endregion

      #region WorkerGetDocumentVersion

      /// <summary>
      /// Version returned as an unconverted IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetDocumentVersion")]
      internal static extern bool WorkerGetDocumentVersion(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         [In] Int32 docVersionInfoRef,
         ref IntPtr versionPtr,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerIsDocumentAPortfolio

      /// <summary>
      /// Result read through a 4-byte ref bool.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerIsDocumentAPortfolio")]
      internal static extern bool WorkerIsDocumentAPortfolio(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         ref bool isPortfolio,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerGetAttachmentCount
      /// <summary>
      /// Writes an attachments info handle and the count in one call.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAttachmentCount")]
      internal static extern bool WorkerGetAttachmentCount(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         ref Int32 attachmentsInfoRef,
         ref Int32 attachmentCount,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerReleaseAttachmentsInfo
      /// <summary>
      /// Hands back the attachments info handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseAttachmentsInfo")]
      internal static extern bool WorkerReleaseAttachmentsInfo(
         [In] Int32 workspaceId,
         Int32 attachmentsInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetAttachmentByIndex
      /// <summary>
      /// Writes the handle of the attachment at attachmentIndex. Here the output comes before the
      /// index, the reverse of WorkerGetAnnotationByIndex, and both are Int32, so a swap compiles.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAttachmentByIndex")]
      internal static extern bool WorkerGetAttachmentByIndex(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         [In] Int32 attachmentsInfoRef,
         ref Int32 attachmentInfoRef,
         Int32 attachmentIndex,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerReleaseAttachmentInfo
      /// <summary>
      /// Hands back a single attachment handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseAttachmentInfo")]
      internal static extern bool WorkerReleaseAttachmentInfo(
         [In] Int32 workspaceId,
         Int32 attachmentInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetAttachmentName
      /// <summary>
      /// Name returned as an IntPtr through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAttachmentName")]
      internal static extern bool WorkerGetAttachmentName(
         [In] Int32 workspaceId,
         Int32 attachmentInfoRef,
         ref IntPtr nameRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetAttachmentMIMEType
      /// <summary>
      /// MIME type returned as an IntPtr through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAttachmentMIMEType")]
      internal static extern bool WorkerGetAttachmentMIMEType(
         [In] Int32 workspaceId,
         Int32 attachmentInfoRef,
         ref IntPtr mimeTypeRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetAttachmentDescription
      /// <summary>
      /// Description returned as an IntPtr through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAttachmentDescription")]
      internal static extern bool WorkerGetAttachmentDescription(
         [In] Int32 workspaceId,
         Int32 attachmentInfoRef,
         ref IntPtr descriptionRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetAttachmentCompress
      /// <summary>
      /// Flag read back as a 4-byte ref bool.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAttachmentCompress")]
      internal static extern bool WorkerGetAttachmentCompress(
         [In] Int32 workspaceId,
         Int32 attachmentInfoRef,
         ref bool compress,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetAttachmentCompressedSize
      /// <summary>
      /// Size read back as an Int32.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAttachmentCompressedSize")]
      internal static extern bool WorkerGetAttachmentCompressedSize(
         [In] Int32 workspaceId,
         Int32 attachmentInfoRef,
         ref Int32 compressedSize,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetAttachmentCreationDate
      /// <summary>
      /// Date returned as an IntPtr through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAttachmentCreationDate")]
      internal static extern bool WorkerGetAttachmentCreationDate(
         [In] Int32 workspaceId,
         Int32 attachmentInfoRef,
         ref IntPtr creationDateRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetAttachmentModificationDate
      /// <summary>
      /// Date returned as an IntPtr through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAttachmentModificationDate")]
      internal static extern bool WorkerGetAttachmentModificationDate(
         [In] Int32 workspaceId,
         Int32 attachmentInfoRef,
         ref IntPtr modificationDateRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetAttachmentCheckSum
      /// <summary>
      /// Checksum returned as an IntPtr through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAttachmentCheckSum")]
      internal static extern bool WorkerGetAttachmentCheckSum(
         [In] Int32 workspaceId,
         Int32 attachmentInfoRef,
         ref IntPtr checkSumRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetAttachmentData
      /// <summary>
      /// Data pointer and byte length come back through two refs; the caller copies dataLength
      /// bytes itself.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetAttachmentData")]
      internal static extern bool WorkerGetAttachmentData(
         [In] Int32 workspaceId,
         Int32 attachmentInfoRef,
         ref IntPtr dataRef,
         ref Int32 dataLength,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerDeleteAttachment
      /// <summary>
      /// Needs the document handle, the attachment handle and the index together.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDeleteAttachment")]
      internal static extern bool WorkerDeleteAttachment(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         [In] Int32 attachmentInfoRef,
         [In] Int32 attachmentIndex,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerCreateAttachmentInfo
      /// <summary>
      /// Writes a new attachment info handle, filled by the WorkerSetNewAttachment stubs and added
      /// with WorkerAddAttachment.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateAttachmentInfo")]
      internal static extern bool WorkerCreateAttachmentInfo(
         [In] Int32 workspaceId,
         ref Int32 attachmentInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetAttachmentName
      /// <summary>
      /// Text for an existing attachment is passed as a caller-prepared IntPtr. The marshaler
      /// neither allocates nor frees native memory for it, so the caller converts the string and
      /// frees that memory once native code no longer needs it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetAttachmentName")]
      internal static extern bool WorkerSetAttachmentName(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentNameRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetAttachmentMIMEType
      /// <summary>
      /// Same caller-prepared IntPtr rule as WorkerSetAttachmentName.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetAttachmentMIMEType")]
      internal static extern bool WorkerSetAttachmentMIMEType(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentMIMETypeRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetAttachmentDescription
      /// <summary>
      /// Same caller-prepared IntPtr rule as WorkerSetAttachmentName.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetAttachmentDescription")]
      internal static extern bool WorkerSetAttachmentDescription(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentDescriptionRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetAttachmentCompress
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetAttachmentCompress")]
      internal static extern bool WorkerSetAttachmentCompress(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] bool attachmentCompress,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetAttachmentCreationDate
      /// <summary>
      /// Date passed as a caller-prepared IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetAttachmentCreationDate")]
      internal static extern bool WorkerSetAttachmentCreationDate(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentCreationDateRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetAttachmentModificationDate
      /// <summary>
      /// Date passed as a caller-prepared IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetAttachmentModificationDate")]
      internal static extern bool WorkerSetAttachmentModificationDate(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentModificationDateRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetAttachmentCheckSum
      /// <summary>
      /// Checksum passed as a caller-prepared IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetAttachmentCheckSum")]
      internal static extern bool WorkerSetAttachmentCheckSum(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentCheckSumRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetAttachmentData
      /// <summary>
      /// [In] ref IntPtr sends the address of the caller's pointer variable, one more level of
      /// indirection than the IntPtr text setters beside it.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetAttachmentData")]
      internal static extern bool WorkerSetAttachmentData(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] ref IntPtr attachmentDataRef,
         [In] Int32 attachmentDataLength,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewAttachmentName
      /// <summary>
      /// Sets text on a new attachment handle, with the same caller-owned IntPtr rule as the
      /// setters for existing attachments.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewAttachmentName")]
      internal static extern bool WorkerSetNewAttachmentName(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentNameRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewAttachmentMIMEType
      /// <summary>
      /// MIME type passed as a caller-prepared IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewAttachmentMIMEType")]
      internal static extern bool WorkerSetNewAttachmentMIMEType(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentMIMETypeRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewAttachmentDescription
      /// <summary>
      /// Description passed as a caller-prepared IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewAttachmentDescription")]
      internal static extern bool WorkerSetNewAttachmentDescription(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentDescriptionRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewAttachmentCompress
      /// <summary>
      /// Flag sent as a 4-byte BOOL.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewAttachmentCompress")]
      internal static extern bool WorkerSetNewAttachmentCompress(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] bool attachmentCompress,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewAttachmentCreationDate
      /// <summary>
      /// Date passed as a caller-prepared IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewAttachmentCreationDate")]
      internal static extern bool WorkerSetNewAttachmentCreationDate(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentCreationDateRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewAttachmentModificationDate
      /// <summary>
      /// Date passed as a caller-prepared IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewAttachmentModificationDate")]
      internal static extern bool WorkerSetNewAttachmentModificationDate(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentModificationDateRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewAttachmentCheckSum
      /// <summary>
      /// Checksum passed as a caller-prepared IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewAttachmentCheckSum")]
      internal static extern bool WorkerSetNewAttachmentCheckSum(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] IntPtr attachmentCheckSumRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewAttachmentData
      /// <summary>
      /// Same pointer-to-pointer shape as WorkerSetAttachmentData.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewAttachmentData")]
      internal static extern bool WorkerSetNewAttachmentData(
         [In] Int32 workspaceId,
         [In] Int32 attachmentInfoRef,
         [In] ref IntPtr attachmentDataRef,
         [In] Int32 attachmentDataLength,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerAddAttachment
      /// <summary>
      /// Adds the prepared attachment info to the document.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerAddAttachment")]
      internal static extern bool WorkerAddAttachment(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         [In] Int32 attachmentInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerGetHyperlinkCount
      /// <summary>
      /// Hyperlink count for the page, read through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetHyperlinkCount")]
      internal static extern bool WorkerGetHyperlinkCount(
         [In] Int32 workspaceId,
         [In] Int32 pageInfoRef,
         ref Int32 hyperlinkCount,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetHyperlinkByIndex
      /// <summary>
      /// The output handle comes before the index, as in WorkerGetAttachmentByIndex.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetHyperlinkByIndex")]
      internal static extern bool WorkerGetHyperlinkByIndex(
         [In] Int32 workspaceId,
         [In] Int32 pageInfoRef,
         ref Int32 hyperlinkInfoRef,
         Int32 hyperlinkIndex,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerReleaseHyperlinkInfo
      /// <summary>
      /// Hands back a hyperlink handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerReleaseHyperlinkInfo")]
      internal static extern bool WorkerReleaseHyperlinkInfo(
         [In] Int32 workspaceId,
         Int32 hyperlinkInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetHyperlinkURI
      /// <summary>
      /// URI returned as an IntPtr through ref.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetHyperlinkURI")]
      internal static extern bool WorkerGetHyperlinkURI(
         [In] Int32 workspaceId,
         Int32 hyperlinkInfoRef,
         ref IntPtr uriRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetHyperlinkBoundingBoxLeft
      /// <summary>
      /// Single, not double: the native side writes a 4-byte float, so the managed variable has to
      /// be float as declared.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetHyperlinkBoundingBoxLeft")]
      internal static extern bool WorkerGetHyperlinkBoundingBoxLeft(
         [In] Int32 workspaceId,
         [In] Int32 hyperlinkInfoRef,
         ref Single boundingBoxLeft,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetHyperlinkBoundingBoxTop
      /// <summary>
      /// Read back as a 4-byte Single.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetHyperlinkBoundingBoxTop")]
      internal static extern bool WorkerGetHyperlinkBoundingBoxTop(
         [In] Int32 workspaceId,
         [In] Int32 hyperlinkInfoRef,
         ref Single boundingBoxTop,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetHyperlinkBoundingBoxRight
      /// <summary>
      /// Read back as a 4-byte Single.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetHyperlinkBoundingBoxRight")]
      internal static extern bool WorkerGetHyperlinkBoundingBoxRight(
         [In] Int32 workspaceId,
         [In] Int32 hyperlinkInfoRef,
         ref Single boundingBoxRight,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerGetHyperlinkBoundingBoxBottom
      /// <summary>
      /// Read back as a 4-byte Single.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerGetHyperlinkBoundingBoxBottom")]
      internal static extern bool WorkerGetHyperlinkBoundingBoxBottom(
         [In] Int32 workspaceId,
         [In] Int32 hyperlinkInfoRef,
         ref Single boundingBoxBottom,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerDeleteHyperlink
      /// <summary>
      /// Deletes by index on the page handle rather than by hyperlink handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerDeleteHyperlink")]
      internal static extern bool WorkerDeleteHyperlink(
         [In] Int32 workspaceId,
         Int32 pageInfoRef,
         Int32 hyperlinkIndex,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerCreateHyperlinkInfo
      /// <summary>
      /// Writes a new hyperlink info handle for the SetNew stubs and WorkerAddHyperlink.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerCreateHyperlinkInfo")]
      internal static extern bool WorkerCreateHyperlinkInfo(
         [In] Int32 workspaceId,
         ref Int32 hyperlinkInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewHyperlinkURI
      /// <summary>
      /// URI passed as a caller-prepared IntPtr.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewHyperlinkURI")]
      internal static extern bool WorkerSetNewHyperlinkURI(
         [In] Int32 workspaceId,
         [In] Int32 hyperlinkInfoRef,
         [In] IntPtr URIRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewHyperlinkBoundingBoxLeft
      /// <summary>
      /// Single by value, sent as a 4-byte float.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewHyperlinkBoundingBoxLeft")]
      internal static extern bool WorkerSetNewHyperlinkBoundingBoxLeft(
         [In] Int32 workspaceId,
         [In] Int32 hyperlinkInfoRef,
         Single boundingBoxLeft,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewHyperlinkBoundingBoxTop
      /// <summary>
      /// Single by value, sent as a 4-byte float.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewHyperlinkBoundingBoxTop")]
      internal static extern bool WorkerSetNewHyperlinkBoundingBoxTop(
         [In] Int32 workspaceId,
         [In] Int32 hyperlinkInfoRef,
         Single boundingBoxTop,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewHyperlinkBoundingBoxRight
      /// <summary>
      /// Single by value, sent as a 4-byte float.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewHyperlinkBoundingBoxRight")]
      internal static extern bool WorkerSetNewHyperlinkBoundingBoxRight(
         [In] Int32 workspaceId,
         [In] Int32 hyperlinkInfoRef,
         Single boundingBoxRight,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetNewHyperlinkBoundingBoxBottom
      /// <summary>
      /// Single by value, sent as a 4-byte float.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetNewHyperlinkBoundingBoxBottom")]
      internal static extern bool WorkerSetNewHyperlinkBoundingBoxBottom(
         [In] Int32 workspaceId,
         [In] Int32 hyperlinkInfoRef,
         Single boundingBoxBottom,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetHyperlinkURI
      /// <summary>
      /// Changes an existing hyperlink and, unlike the SetNew stubs, also takes the document
      /// handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetHyperlinkURI")]
      internal static extern bool WorkerSetHyperlinkURI(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         [In] Int32 hyperlinkInfoRef,
         [In] IntPtr URIRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetHyperlinkBoundingBoxLeft
      /// <summary>
      /// Single by value on an existing hyperlink, with the document handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetHyperlinkBoundingBoxLeft")]
      internal static extern bool WorkerSetHyperlinkBoundingBoxLeft(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         [In] Int32 hyperlinkInfoRef,
         Single boundingBoxLeft,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetHyperlinkBoundingBoxTop
      /// <summary>
      /// Single by value on an existing hyperlink, with the document handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetHyperlinkBoundingBoxTop")]
      internal static extern bool WorkerSetHyperlinkBoundingBoxTop(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         [In] Int32 hyperlinkInfoRef,
         Single boundingBoxTop,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetHyperlinkBoundingBoxRight
      /// <summary>
      /// Single by value on an existing hyperlink, with the document handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetHyperlinkBoundingBoxRight")]
      internal static extern bool WorkerSetHyperlinkBoundingBoxRight(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         [In] Int32 hyperlinkInfoRef,
         Single boundingBoxRight,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerSetHyperlinkBoundingBoxBottom
      /// <summary>
      /// Single by value on an existing hyperlink, with the document handle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerSetHyperlinkBoundingBoxBottom")]
      internal static extern bool WorkerSetHyperlinkBoundingBoxBottom(
         [In] Int32 workspaceId,
         [In] Int32 docInfoRef,
         [In] Int32 hyperlinkInfoRef,
         Single boundingBoxBottom,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion

      #region WorkerAddHyperlink
      /// <summary>
      /// Adds the prepared hyperlink to the page.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerAddHyperlink")]
      internal static extern bool WorkerAddHyperlink(
         [In] Int32 workspaceId,
         [In] Int32 pageInfoRef,
         [In] Int32 hyperlinkInfoRef,
         [In, Out] WorkerErrorInfo errorInfo,
         [In, Out] IntPtr unused
         );
      #endregion


      #region WorkerRotatePage
      /// <summary>
      /// The angle is a raw Int32 here, while WorkerGetPageInfoRotated reads it back as
      /// RotateAngle.
      /// </summary>
      [DllImport(workerDLL, EntryPoint = "WorkerRotatePage")]
      internal static extern bool WorkerRotatePage(
       [In] Int32 workspaceId,
       [In] Int32 pageInfoRef,
       [In] Int32 rotateAngle,
       [In, Out] WorkerErrorInfo errorInfo,
       [In, Out] IntPtr unused
      );
      #endregion




      #endregion
   }
}
