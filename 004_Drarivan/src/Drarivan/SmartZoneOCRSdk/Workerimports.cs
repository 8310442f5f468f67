/*
 * Loads a native worker library at run time and binds its exports to static delegate fields,
 * through which the SDK calls the OCR engine. Each export is described by a nested stdcall
 * delegate type paired with a static field of that type. LoadWorkerLibrary creates a LibraryLoader
 * under a lock and loads the DLL. RemapWorkerFunctions then walks the class's non-public static
 * fields by reflection, looks up the symbol named after each selected field, and stores a delegate
 * for it. Most delegates take an IntPtr handle first, return an Int32 status and pass strings as
 * wide characters through a custom marshaler. UnloadWorkerDll drops the loader so that the next
 * load starts over.
 */
namespace Drarivan.SmartZoneOCRSdk
{
	using System;
	using System.Security.Permissions;
	using System.Security;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using CaseMappings;
	using App.EncodedStrings;

	/// <summary>
	/// Holds only static state, because every native entry point is shared process-wide. A field
	/// becomes callable only after LoadWorkerLibrary has run and the library exported a symbol with
	/// exactly that field's name. Until then the field is null, and invoking it throws
	/// NullReferenceException.
	/// </summary>
	internal class WorkerImports
	{
		/// <summary>
		/// Named status values for comparing against the Int32 results of the delegates below.
		/// Being public constants, they are not picked up by the reflection scan, which reads only
		/// non-public static fields.
		/// </summary>
		public const int WORKER_SUCCESSFUL = 0;
		public const int WORKER__NOT_SUCCESSFUL = 1;
		/// <summary>
		/// Serializes LoadWorkerLibrary and UnloadWorkerDll so that two threads cannot both see
		/// workerLoader as null and load the library twice.
		/// </summary>
		private static object syncLock = new object();
		/// <summary>
		/// Null means nothing is loaded; a non-null value marks the library as loaded, and
		/// LoadWorkerLibrary then skips all work. RemapWorkerFunctions reads this field directly,
		/// so it must be assigned and loaded before remapping.
		/// </summary>
		private static LibraryLoader workerLoader;

		// Initialization/Destroy Methods

		internal static _WorkerInitialize WorkerInitialize;

		/// <summary>
		/// The first argument receives the new workspace handle, which the workspace-level calls
		/// such as WorkerInitialize2 and WorkerDestroyWorkspace then take. pfnDR is a managed
		/// delegate turned into a native function pointer, so the caller must keep that delegate
		/// object referenced for as long as the native side may call it. Otherwise the garbage
		/// collector can reclaim it and the callback would jump into freed memory. DesignRunProc
		/// carries no UnmanagedFunctionPointer attribute, so it uses the platform default
		/// convention, which on Windows is stdcall like these imports.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerInitialize(out IntPtr workspace,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")]String componentDLLName, Int32 controlType, DesignRunProc pfnDR, IntPtr pUser);

		/// <summary>
		/// Takes the workspace handle by value rather than by out and returns a second handle
		/// through dwPegID.
		/// </summary>
		internal static _WorkerInitialize2 WorkerInitialize2;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerInitialize2(IntPtr workspace, out IntPtr dwPegID);

		internal static _WorkerInitializeSmartZone WorkerInitializeSmartZone;

		/// <summary>
		/// Produces a new handle through smartzoneID from an existing workspace, so
		/// WorkerInitialize has to succeed first to supply that workspace.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerInitializeSmartZone(IntPtr workspace, out IntPtr smartzoneID);

		internal static _WorkerInitializeSmartZoneAndPath WorkerInitializeSmartZoneAndPath;

		/// <summary>
		/// Like WorkerInitializeSmartZone, but it also passes a wide string and a Language value.
		/// The Language enum is marshaled as its underlying integer.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerInitializeSmartZoneAndPath(IntPtr workspace, out IntPtr smartzoneID,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")]String OCRData, Language language);

		internal static _WorkerCanDestroy WorkerCanDestroy;

		/// <summary>
		/// Takes no handle and returns a Boolean, which default marshaling treats as a 4-byte Win32
		/// BOOL. This is one of the few delegates here whose result is not an Int32 status.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Boolean _WorkerCanDestroy();

		internal static _WorkerDestroyWorkspace WorkerDestroyWorkspace;

		/// <summary>
		/// Pairs with WorkerInitialize: it releases the workspace handle that call produced, so the
		/// handle must not be used afterwards.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerDestroyWorkspace(IntPtr workspace);

		internal static _WorkerDestroySmartZone WorkerDestroySmartZone;

		/// <summary>
		/// Releases a handle of the kind returned by the SmartZone initializers.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerDestroySmartZone(IntPtr worker);

		// Property Methods

		internal static _WorkerGetEngineFilesPath WorkerGetEngineFilesPath;

		/// <summary>
		/// Getters whose out string uses the cookie cleanup=none. The MarshalCookie text is handed
		/// to the custom marshaler's GetInstance, so getters in this file that use a different
		/// cookie are marshaled by a differently configured instance.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetEngineFilesPath(IntPtr worker,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler", MarshalCookie = "cleanup=none")]out String pVal);

		internal static _WorkerSetEngineFilesPath WorkerSetEngineFilesPath;

		/// <summary>
		/// Setters pass a managed string in through the same custom marshaler. The marshaled form
		/// exists only for the duration of the call.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetEngineFilesPath(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String path);

		internal static _WorkerGetDebug WorkerGetDebug;

		/// <summary>
		/// Get/Set pairs follow one pattern: the getter writes through an out parameter, and the
		/// setter takes the new value by value. Both return the status code.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetDebug(IntPtr worker, out Int32 pVal);

		internal static _WorkerSetDebug WorkerSetDebug;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetDebug(IntPtr worker, Int32 newVal);

		internal static _WorkerGetDebugLogFile WorkerGetDebugLogFile;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetDebugLogFile(IntPtr worker,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler", MarshalCookie = "cleanup=none")]out String pVal);

		internal static _WorkerSetDebugLogFile WorkerSetDebugLogFile;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetDebugLogFile(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")]String newVal);

		internal static _WorkerGetErrorLevel WorkerGetErrorLevel;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetErrorLevel(IntPtr worker, out Int32 pVal);

		internal static _WorkerSetErrorLevel WorkerSetErrorLevel;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetErrorLevel(IntPtr worker, Int32 newVal);

		internal static _WorkerLogMessage WorkerLogMessage;

		/// <summary>
		/// Sends a message string together with an integer through the worker handle.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerLogMessage(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String msg, Int32 val);

		internal static _WorkerGetLastError WorkerGetLastError;

		/// <summary>
		/// Returns the error text as a raw IntPtr rather than through the custom marshaler, so the
		/// caller must convert the pointer to a string itself. The CharSet setting has no string
		/// parameter here to act on.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		internal delegate Int32 _WorkerGetLastError(IntPtr worker, out IntPtr pVal);

		// Stream Methods

		internal static _WorkerReadFromStream WorkerReadFromStream;

		/// <summary>
		/// Hands the native side a string to read state from. Its counterpart, WorkerWriteToStream,
		/// returns the state as a string marshaled with cleanup=none.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerReadFromStream(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String stream);

		internal static _WorkerWriteToStream WorkerWriteToStream;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerWriteToStream(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler", MarshalCookie = "cleanup=none")]out String stream);

		// Runtime Methods

		internal static _WorkerSetRunTime WorkerSetRunTime;

		/// <summary>
		/// dwMode is passed as a plain Int32. Values are not validated on the managed side, so any
		/// range check happens natively.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetRunTime(IntPtr worker, Int32 dwMode);

		internal static _WorkerGetEvalMode WorkerGetEvalMode;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetEvalMode(IntPtr worker, out Int32 pVal);

		internal static _WorkerSetEvalMode WorkerSetEvalMode;

		/// <summary>
		/// EvaluationMode crosses as its underlying integer value, so the enum's numbering must
		/// match what the native function expects.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetEvalMode(IntPtr worker, EvaluationMode mode);

		internal static _WorkerGetLicenseEdition WorkerGetLicenseEdition;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetLicenseEdition(IntPtr worker, out Int32 pVal);

		internal static _WorkerSetOEMLicenseKey WorkerSetOEMLicenseKey;

		/// <summary>
		/// Licensing setters take either a wide string or, for WorkerSetSolutionKey, four UInt32
		/// values passed by value in that order.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetOEMLicenseKey(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String unlockString);

		internal static _WorkerSetSolutionName WorkerSetSolutionName;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetSolutionName(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String solutionName);

		internal static _WorkerSetSolutionKey WorkerSetSolutionKey;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetSolutionKey(IntPtr worker, UInt32 dw1, UInt32 dw2, UInt32 dw3, UInt32 dw4);

		// Analyze/Train/Cluster Methods

		internal static _WorkerAnalyzeBitmap WorkerAnalyzeBitmap;

		/// <summary>
		/// pixels points to caller-owned image memory that must stay valid and unmoved for the
		/// whole call. stride is the byte distance between rows and may exceed width times bytes
		/// per pixel because of padding. For example, 101 pixels at 24 bits fill 303 bytes, but a
		/// 4-byte-aligned row takes 304. colors is marshaled as a C array pointer, and nColors
		/// gives its length. orientation is written back whether or not autoOrient is set.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerAnalyzeBitmap(IntPtr worker, IntPtr pixels,
			Int32 width, Int32 height, Int32 stride, UInt16 bitsPerPixel,
			Int32 dpmX, Int32 dpmY,
			[MarshalAs(UnmanagedType.LPArray)]Int32[] colors,
			Int32 nColors, Boolean autoOrient, out Int32 orientation);

		internal static _WorkerAnalyzeGDIHandle WorkerAnalyzeGDIHandle;

		/// <summary>
		/// Takes an already existing GDI handle instead of raw pixels; ownership of that handle
		/// stays with the caller.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerAnalyzeGDIHandle(IntPtr worker, IntPtr handle, Boolean autoOrient, out Int32 orientation);

		internal static _WorkerAnalyzeCharacter WorkerAnalyzeCharacter;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerAnalyzeCharacter(IntPtr worker, IntPtr hDIB);

		internal static _WorkerAnalyzeCharacterBitmap1bpp WorkerAnalyzeCharacterBitmap1bpp;

		/// <summary>
		/// Argument order here is height before Width, unlike WorkerAnalyzeBitmap, where width
		/// comes first. Swapping them silently analyzes a transposed buffer.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerAnalyzeCharacterBitmap1bpp(IntPtr worker, Int32 height, Int32 Width, Int32 stride, Int32 color, IntPtr pPixels);

		internal static _WorkerTrainCharacter WorkerTrainCharacter;

		/// <summary>
		/// Training calls share one shape: a DIB handle, the character as an Int32 code and a
		/// training type. They differ only in the native export they reach.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerTrainCharacter(IntPtr worker, IntPtr hDIB, Int32 trainChar, Int32 trainType);

		internal static _WorkerTrainAccent WorkerTrainAccent;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerTrainAccent(IntPtr worker, IntPtr hDIB, Int32 trainChar, Int32 trainType);

		internal static _WorkerTrainCluster WorkerTrainCluster;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerTrainCluster(IntPtr worker, IntPtr hDIB, Int32 trainChar, Int32 trainType);

		internal static _WorkerClusterCharacter WorkerClusterCharacter;

		/// <summary>
		/// Returns through pCluster the cluster number that the native side assigns to the
		/// character image.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerClusterCharacter(IntPtr worker, IntPtr hDIB, out Int32 pCluster);

		// OCR Options Methods

		internal static _WorkerGetArea WorkerGetArea;

		/// <summary>
		/// The area is reported as origin plus size. WorkerSetArea takes the same four values in
		/// the same order.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetArea(IntPtr worker, out Int32 pX, out Int32 pY, out Int32 pWidth, out Int32 pHeight);

		internal static _WorkerSetArea WorkerSetArea;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetArea(IntPtr worker, Int32 newX, Int32 newY, Int32 newWidth, Int32 newHeight);

		internal static _WorkerGetMinimumCharacterConfidence WorkerGetMinimumCharacterConfidence;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetMinimumCharacterConfidence(IntPtr worker, out Int32 confidence);

		internal static _WorkerSetMinimumCharacterConfidence WorkerSetMinimumCharacterConfidence;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetMinimumCharacterConfidence(IntPtr worker, Int32 confidence);

		internal static _WorkerGetRejectCharacter WorkerGetRejectCharacter;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetRejectCharacter(IntPtr worker, out Int32 rejectChar);

		internal static _WorkerSetRejectCharacter WorkerSetRejectCharacter;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetRejectCharacter(IntPtr worker, Int32 rejectChar);

		internal static _WorkerGetDefaultResolutionX WorkerGetDefaultResolutionX;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetDefaultResolutionX(IntPtr worker, out Int32 dpm);

		internal static _WorkerSetDefaultResolutionX WorkerSetDefaultResolutionX;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetDefaultResolutionX(IntPtr worker, Int32 dpm);

		internal static _WorkerGetDefaultResolutionY WorkerGetDefaultResolutionY;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetDefaultResolutionY(IntPtr worker, out Int32 dpm);

		internal static _WorkerSetDefaultResolutionY WorkerSetDefaultResolutionY;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetDefaultResolutionY(IntPtr worker, Int32 dpm);

		internal static _WorkerCharacterSetIsKnown WorkerCharacterSetIsKnown;

		/// <summary>
		/// Answers through an out Boolean, which is marshaled as a 4-byte BOOL like the other
		/// Boolean parameters in this file.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerCharacterSetIsKnown(IntPtr worker, out Boolean isKnown);

		internal static _WorkerGetCharacterSetType WorkerGetCharacterSetType;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterSetType(IntPtr worker, out Int32 charSet);

		internal static _WorkerCharacterSetIsContained WorkerCharacterSetIsContained;

		/// <summary>
		/// Tests a wide-string character set against the worker's current set and reports the
		/// answer through isContained.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerCharacterSetIsContained(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String charSet, out Boolean isContained);

		internal static _WorkerSetCharacterSetString WorkerSetCharacterSetString;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetCharacterSetString(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String charSet);

		internal static _WorkerSetCharacterSetLong WorkerSetCharacterSetLong;

		/// <summary>
		/// The character set can be set either from a string or from an Int32, through
		/// WorkerSetCharacterSetString or WorkerSetCharacterSetLong.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetCharacterSetLong(IntPtr worker, Int32 charSet);

		internal static _WorkerGetCharacterSetLanguage WorkerGetCharacterSetLanguage;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterSetLanguage(IntPtr worker, out Int32 language);

		internal static _WorkerGetCharacterSetLanguageCount WorkerGetCharacterSetLanguageCount;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterSetLanguageCount(IntPtr worker, out Int32 languageCount);

		internal static _WorkerGetCharacterSetLanguages WorkerGetCharacterSetLanguages;

		/// <summary>
		/// The caller allocates the array and the native side fills it. langaugeCount tells the
		/// native side how many elements it may write, so it must not exceed languages.Length.
		/// WorkerGetCharacterSetLanguageCount supplies a count to size the array with.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterSetLanguages(IntPtr worker,
			[In, Out] Int32[] languages, Int32 langaugeCount);

		internal static _WorkerSetCharacterSetLanguage WorkerSetCharacterSetLanguage;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetCharacterSetLanguage(IntPtr worker, Int32 language);

		internal static _WorkerSetCharacterSetLanguages WorkerSetCharacterSetLanguages;

		/// <summary>
		/// The array is passed in only, with languageCount giving the number of entries to read.
		/// For example, a three-element array is passed with a count of 3.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetCharacterSetLanguages(IntPtr worker, Int32[] languages, Int32 languageCount);

		internal static _WorkerGetCharacterSetString WorkerGetCharacterSetString;

		/// <summary>
		/// Returns the current character set as a string marshaled with cleanup=none.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterSetString(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler", MarshalCookie = "cleanup=none")] out String pVal);

		// Segmentation Options Methods

		internal static _WorkerGetSegmentationSplitOverlappingChars WorkerGetSegmentationSplitOverlappingChars;

		/// <summary>
		/// Segmentation options are plain Boolean or Int32 Get/Set pairs on the worker handle, with
		/// no managed-side checking of ranges.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetSegmentationSplitOverlappingChars(IntPtr worker, out Boolean split);

		internal static _WorkerSetSegmentationSplitOverlappingChars WorkerSetSegmentationSplitOverlappingChars;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetSegmentationSplitOverlappingChars(IntPtr worker, Boolean split);

		internal static _WorkerGetSegmentationSplitMergedChars WorkerGetSegmentationSplitMergedChars;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetSegmentationSplitMergedChars(IntPtr worker, out Boolean split);

		internal static _WorkerSetSegmentationSplitMergedChars WorkerSetSegmentationSplitMergedChars;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetSegmentationSplitMergedChars(IntPtr worker, Boolean split);

		internal static _WorkerGetSegmentationDetectSpaces WorkerGetSegmentationDetectSpaces;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetSegmentationDetectSpaces(IntPtr worker, out Boolean detect);

		internal static _WorkerSetSegmentationDetectSpaces WorkerSetSegmentationDetectSpaces;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetSegmentationDetectSpaces(IntPtr worker, Boolean detect);

		internal static _WorkerGetSegmentationMultipleTextLines WorkerGetSegmentationMultipleTextLines;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetSegmentationMultipleTextLines(IntPtr worker, out Boolean multiple);

		internal static _WorkerSetSegmentationMultipleTextLines WorkerSetSegmentationMultipleTextLines;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetSegmentationMultipleTextLines(IntPtr worker, Boolean multiple);

		internal static _WorkerGetSegmentationMaximumBlobSize WorkerGetSegmentationMaximumBlobSize;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetSegmentationMaximumBlobSize(IntPtr worker, out Int32 size);

		internal static _WorkerSetSegmentationMaximumBlobSize WorkerSetSegmentationMaximumBlobSize;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetSegmentationMaximumBlobSize(IntPtr worker, Int32 size);

		internal static _WorkerGetSegmentationMinimumTextLineHeight WorkerGetSegmentationMinimumTextLineHeight;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetSegmentationMinimumTextLineHeight(IntPtr worker, out Int32 height);

		internal static _WorkerSetSegmentationMinimumTextLineHeight WorkerSetSegmentationMinimumTextLineHeight;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetSegmentationMinimumTextLineHeight(IntPtr worker, Int32 height);

		internal static _WorkerGetSegmentationCharacterBaseline WorkerGetSegmentationCharacterBaseline;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetSegmentationCharacterBaseline(IntPtr worker, out Int32 pBaseline);

		internal static _WorkerSetSegmentationCharacterBaseline WorkerSetSegmentationCharacterBaseline;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetSegmentationCharacterBaseline(IntPtr worker, Int32 baseline);

		internal static _WorkerGetSegmentationCharacterAscenderHeight WorkerGetSegmentationCharacterAscenderHeight;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetSegmentationCharacterAscenderHeight(IntPtr worker, out Int32 pHeight);

		internal static _WorkerSetSegmentationCharacterAscenderHeight WorkerSetSegmentationCharacterAscenderHeight;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetSegmentationCharacterAscenderHeight(IntPtr worker, Int32 height);

		// Result Obejct Methods

		internal static _WorkerGetTextBlockArea WorkerGetTextBlockArea;

		/// <summary>
		/// Reports the area of the whole text block found by the last analysis.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetTextBlockArea(IntPtr worker, out Int32 areaX, out Int32 areaY, out Int32 areaWidth, out Int32 areaHeight);

		internal static _WorkerGetTextBlockNumberTextLines WorkerGetTextBlockNumberTextLines;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetTextBlockNumberTextLines(IntPtr worker, out Int32 numTextLines);

		internal static _WorkerSelectTextLine WorkerSelectTextLine;

		/// <summary>
		/// The text-line getters below take no index, so the line they describe is fixed by the
		/// worker's own state. This delegate is the only one here that sets that state by index. An
		/// index at or beyond the count from WorkerGetTextBlockNumberTextLines is left for the
		/// native side to reject.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSelectTextLine(IntPtr worker, Int32 index);

		internal static _WorkerGetTextLineArea WorkerGetTextLineArea;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetTextLineArea(IntPtr worker, out Int32 areaX, out Int32 areaY, out Int32 areaWidth, out Int32 areaHeight);

		internal static _WorkerGetTextLineNumberCharacters WorkerGetTextLineNumberCharacters;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetTextLineNumberCharacters(IntPtr worker, out Int32 numCharacters);

		internal static _WorkerSelectCharacter WorkerSelectCharacter;

		/// <summary>
		/// Chooses a character within the selected text line. The character-level getters that
		/// follow then read from it, bounded by WorkerGetTextLineNumberCharacters.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSelectCharacter(IntPtr worker, Int32 index);

		internal static _WorkerGetCharacterArea WorkerGetCharacterArea;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterArea(IntPtr worker, out Int32 areaX, out Int32 areaY, out Int32 areaWidth, out Int32 areaHeight);

		internal static _WorkerGetCharacterNumberResults WorkerGetCharacterNumberResults;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterNumberResults(IntPtr worker, out Int32 numResults);

		internal static _WorkerGetCharacterText WorkerGetCharacterText;

		/// <summary>
		/// resultIndex chooses among the alternative results of the selected character; it ranges
		/// from 0 to the count from WorkerGetCharacterNumberResults minus one. The returned text
		/// uses cleanup=none.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterText(IntPtr worker, Int32 resultIndex,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler", MarshalCookie = "cleanup=none")] out String text);

		internal static _WorkerGetCharacterConfidence WorkerGetCharacterConfidence;

		/// <summary>
		/// Takes the same resultIndex as WorkerGetCharacterText, so a confidence value and its text
		/// are read with the same index.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterConfidence(IntPtr worker, Int32 resultIndex, out Int32 resultConfidence);

		internal static _WorkerGetCharacterFontSize WorkerGetCharacterFontSize;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterFontSize(IntPtr worker, out Int32 resultFontSize);

		internal static _WorkerGetCharacterFontAttributes WorkerGetCharacterFontAttributes;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterFontAttributes(IntPtr worker, out Int32 resultFontAttributes);

		internal static _WorkerGetCharacterCapitalHeight WorkerGetCharacterCapitalHeight;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterCapitalHeight(IntPtr worker, out Int32 resultCapitalHeight);

		internal static _WorkerGetCharacterBaseline WorkerGetCharacterBaseline;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetCharacterBaseline(IntPtr worker, out Int32 resultBaseline);

		// Smart Zone Methods

		internal static _WorkerSetFieldType WorkerSetFieldType;

		/// <summary>
		/// Field types cross as plain Int32 values, in both the setter and the getter.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetFieldType(IntPtr worker, Int32 newFieldType);

		internal static _WorkerGetFieldType WorkerGetFieldType;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetFieldType(IntPtr worker, out Int32 fieldType);

		internal static _WorkerSetUseOCRAFont WorkerSetUseOCRAFont;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetUseOCRAFont(IntPtr worker, Boolean enable);

		internal static _WorkerGetUseOCRAFont WorkerGetUseOCRAFont;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetUseOCRAFont(IntPtr worker, out Boolean enabled);

		internal static _WorkerSetRegularExpression WorkerSetRegularExpression;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetRegularExpression(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String newRegex);

		internal static _WorkerGetRegularExpression WorkerGetRegularExpression;

		/// <summary>
		/// Unlike most string getters here, this one uses the cookie cleanup=GlobalFree, as do
		/// WorkerDataValidationListGetAt and WorkerGetFieldRegularExpression. A new getter must
		/// copy the cookie of the group it belongs to.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetRegularExpression(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler", MarshalCookie = "cleanup=GlobalFree")] out String regex);

		internal static _WorkerDataValidationListAddEntry WorkerDataValidationListAddEntry;

		/// <summary>
		/// Validation-list entries are added, removed and searched by string value. Count and GetAt
		/// provide indexed access from 0 to count minus one.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerDataValidationListAddEntry(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String newEntry);

		internal static _WorkerDataValidationListRemoveEntry WorkerDataValidationListRemoveEntry;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerDataValidationListRemoveEntry(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String entry);

		internal static _WorkerDataValidationListClear WorkerDataValidationListClear;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerDataValidationListClear(IntPtr worker);

		internal static _WorkerDataValidationListCount WorkerDataValidationListCount;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerDataValidationListCount(IntPtr worker, out Int32 count);

		internal static _WorkerDataValidationListGetAt WorkerDataValidationListGetAt;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerDataValidationListGetAt(IntPtr worker, Int32 index,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler", MarshalCookie = "cleanup=GlobalFree")] out String entry);

		internal static _WorkerDataValidationListFindEntry WorkerDataValidationListFindEntry;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerDataValidationListFindEntry(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String entry, out Boolean found);

		internal static _WorkerGetTextBlockFieldType WorkerGetTextBlockFieldType;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetTextBlockFieldType(IntPtr worker, out Int32 textBlockFieldType);

		internal static _WorkerSetFieldRegularExpression WorkerSetFieldRegularExpression;

		/// <summary>
		/// Regular expressions can also be stored per field type; the Int32 key chooses which
		/// field's expression is set, read or cleared.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetFieldRegularExpression(IntPtr worker, Int32 fieldType, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String regex);

		internal static _WorkerGetFieldRegularExpression WorkerGetFieldRegularExpression;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetFieldRegularExpression(IntPtr worker, Int32 fieldType, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler", MarshalCookie = "cleanup=GlobalFree")] out String regex);

		internal static _WorkerClearFieldRegularExpression WorkerClearFieldRegularExpression;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerClearFieldRegularExpression(IntPtr worker, Int32 fieldType);

		internal static _WorkerSetRegularExpressionCaseInSensitivity WorkerSetRegularExpressionCaseInSensitivity;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetRegularExpressionCaseInSensitivity(IntPtr worker, Boolean caseInsensitive);

		internal static _WorkerGetRegularExpressionCaseInSensitivity WorkerGetRegularExpressionCaseInSensitivity;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetRegularExpressionCaseInSensitivity(IntPtr worker, out Boolean caseInsensitive);

		// Dictionary Method Support

		internal static _WorkerSetDictionaryPath WorkerSetDictionaryPath;

		/// <summary>
		/// Dictionary settings are a path, an items string and a code page, each with its own
		/// export.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetDictionaryPath(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String path);

		internal static _WorkerSetDictionaryItems WorkerSetDictionaryItems;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetDictionaryItems(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler")] String items);

		internal static _WorkerGetDictionaryItems WorkerGetDictionaryItems;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetDictionaryItems(IntPtr worker, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "WcharStringMarshaler", MarshalCookie = "cleanup=none")] out String pVal);

		internal static _WorkerSetDictionaryCodePage WorkerSetDictionaryCodePage;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerSetDictionaryCodePage(IntPtr worker, Int32 codePage);

		internal static _WorkerGetDictionaryCodePage WorkerGetDictionaryCodePage;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGetDictionaryCodePage(IntPtr worker, out Int32 pVal);

		// Memory Support

		internal static _WorkerGlobalFree WorkerGlobalFree;

		/// <summary>
		/// Exposes native release functions by name. Each takes a pointer or handle to free and
		/// returns an Int32.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerGlobalFree(IntPtr hMem);

		internal static _WorkerCoTaskMemFree WorkerCoTaskMemFree;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerCoTaskMemFree(IntPtr pv);

		internal static _WorkerFree WorkerFree;

		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate Int32 _WorkerFree(IntPtr ptr);

		// Design Mode Support

		internal delegate Boolean DesignRunProc(IntPtr worker);

		/// <summary>
		/// Private so that the class cannot be instantiated; all access goes through static
		/// members.
		/// </summary>
		private WorkerImports()
		{
		}

		private static string GetWorkerDllName()
		{
			// The file name passed to LibraryLoader.LoadFromPath comes from WorkerDLLHelper rather
			// than being fixed here.
			return WorkerDLLHelper.WorkerDLLName;
		}

		private static string GetWorkerDllResourceName()
		{
			// Builds a name by prefixing the worker DLL name with a string-table entry.
			return StringTable.StringEntry171() + WorkerDLLHelper.WorkerDLLName;
		}

		/// <summary>
		/// Must run after workerLoader has loaded the library, because symbols are resolved through
		/// that loader and not through manualHandle.
		/// </summary>
		private static void RemapWorkerFunctions(IntPtr manualHandle)
		{
			Type workerImports = typeof(WorkerImports);

			// Internal and private statics both count as NonPublic to reflection. The name-prefix
			// test below is what separates delegate fields from syncLock and workerLoader.
			FieldInfo[] fields = workerImports.GetFields(
				BindingFlags.Static | BindingFlags.NonPublic);
			// Each field is visited once. For each matching field, the symbol is looked up by the
			// field's own name, so renaming a field changes which export it binds to.
			foreach (FieldInfo fi in fields)
			{
				// Just use the fields that represent some Worker DLL func pointer
				if (fi.Name.StartsWith(StringTable.StringEntry173(), StringComparison.Ordinal))
				{
					// Builds the name of the nested delegate type from the class's full name, a
					// table string and the field name. Type.GetType resolves such a name in the
					// calling assembly. If it yields null, GetDelegateForFunctionPointer throws
					// ArgumentNullException, which is not a LoaderException and so is not caught
					// by LoadWorkerLibrary.
					Type fnType = Type.GetType(workerImports.FullName + StringTable.StringEntry174() + fi.Name);

                    IntPtr fnPtr = IntPtr.Zero;
					fnPtr = workerLoader.GetSymbol(fi.Name);

					// A missing export gives IntPtr.Zero, and the field is then left untouched:
					// null on a first load, or its earlier delegate after a reload. Loading
					// therefore still succeeds when some exports are absent.
					if (fnPtr != IntPtr.Zero)
						fi.SetValue(null, Marshal.GetDelegateForFunctionPointer(fnPtr, fnType));
				}
			}
		}

		/// <summary>
		/// Loads from the default location by passing a null path to the overload below.
		/// </summary>
		internal static void LoadWorkerLibrary()
		{
			LoadWorkerLibrary(null);
		}

		internal static void LoadWorkerLibrary(string pathToLibrary)
		{
			// Everything inside the lock runs at most once per load: the null check makes every
			// later call a no-op until UnloadWorkerDll clears the loader.
			lock (syncLock)
			{
				// When the library is already loaded, pathToLibrary is ignored, so the first
				// caller's path wins.
				if (workerLoader == null)
				{
					try
					{
						String workerDllName;

						// Assigned before loading because RemapWorkerFunctions reads workerLoader
						// rather than taking it as an argument.
						workerLoader = new LibraryLoader();

						workerDllName = GetWorkerDllName();
						workerLoader.LoadFromPath(workerDllName, pathToLibrary);

						// The argument is not used for lookup; symbols come from the loader
						// assigned above.
						RemapWorkerFunctions(IntPtr.Zero);
					}
					catch (LoaderException e)
					{
						// Resetting to null lets a later call try again, perhaps with another
						// path, instead of treating the failed load as done.
						workerLoader = null;

						// Wraps the loader failure with a message from the string table and keeps
						// the original exception as the inner exception.
						throw new InternalException(StringTable.StringEntry172(), e);
					}
				}
			}
		}

		internal static void UnloadWorkerDll()
		{
			// Takes the same lock as loading, so an unload cannot interleave with a load in
			// progress.
			lock (syncLock)
			{
				if (workerLoader != null)
				{
					workerLoader.UsesManagedFallback();
					// Clearing the loader makes the next LoadWorkerLibrary call create a new
					// LibraryLoader and rebind the delegates. Until then the delegate fields keep
					// their current values.
					workerLoader = null;
				}
			}
		}
	}
}
