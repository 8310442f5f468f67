/*
 * Binds a native library through P/Invoke and controls when it is loaded. The delegate types are
 * callbacks that native code can call with names, values, field boxes and image bytes. The externs
 * create a document handle, register those callbacks on it, open, parse and close files, write
 * nested Begin/Write/End sections, and move image data between native memory and managed arrays.
 * Initialize yields the NativeDocument that every other entry point except Destroy and CanDestroy
 * takes. LoadWorker and UnloadWorker share one lock and two static fields, so loading happens at
 * most once until an unload clears the flag.
 */
namespace About {
    internal class WorkerNative {
        private const string WorkerId = "{879E91CC-CC71-465c-8FA8-CBD2BE0574D2}";

        /// <summary>
        /// Lock shared by LoadWorker and UnloadWorker. Both take it before they read or change
        /// IsLoaded and Library, so a load and an unload on different threads cannot interleave.
        /// </summary>
        private static object SyncRoot = new object();
        /// <summary>
        /// Set only after LoadFromFile returns without throwing. A failed load leaves it false, so
        /// the next LoadWorker call tries again with a fresh loader. UnloadWorker clears it.
        /// </summary>
        private static bool IsLoaded = false;

        /// <summary>
        /// Holds the loader from the latest load attempt. It is assigned before LoadFromFile runs,
        /// so the WorkerException handler in LoadWorker can still ask it for its cached path when
        /// loading fails. UnloadWorker keeps the reference after it clears IsLoaded.
        /// </summary>
        private static CaseMappings.LibraryLoader Library;
        /// <summary>
        /// These are callback shapes for native code. Each receives the userData pointer given when
        /// it was registered. Each LPWStr argument arrives as a UTF-16 pointer that the marshaler
        /// turns into a new managed string for the call. None of them has an
        /// UnmanagedFunctionPointer attribute, so they use the platform default calling convention,
        /// which is also the DllImport default.
        /// </summary>
        internal delegate void FormSetEventHandler(System.IntPtr userData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string version, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string description);
        /// <summary>
        /// Receives a single file name per call. WriteFormSetFormDefinition, the write-side entry
        /// point, likewise takes one file name.
        /// </summary>
        internal delegate void FormSetFormDefinitionHandler(System.IntPtr userData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string fileName);
        /// <summary>
        /// The operation, identification and other-data handlers share one name/value signature but
        /// are separate delegate types. As a result, each Set...Event entry point accepts only its
        /// own kind, and the compiler rejects a handler passed to the wrong registration.
        /// </summary>
        internal delegate void FormSetOperationHandler(System.IntPtr userData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        internal delegate void FormSetIdentificationHandler(System.IntPtr userData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        internal delegate void FormSetOtherDataItemHandler(System.IntPtr userData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        /// <summary>
        /// Has the same name, version and description shape as FormSetEventHandler, but it is a
        /// distinct type so it cannot be registered in that one's place.
        /// </summary>
        internal delegate void FormDefinitionHandler(System.IntPtr userData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string version, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string description);
        /// <summary>
        /// Gives a field's name and box as left, top, width and height, the same four values
        /// BeginFormField writes. The handler must assign fieldId before it returns, as C# requires
        /// of out parameters. The three field-level handlers below each carry an int fieldId.
        /// </summary>
        internal delegate void FormDefFieldHandler(System.IntPtr userData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, int left, int top, int width, int height, out int fieldId);
        /// <summary>
        /// The construction, operation and other-data handlers for fields differ from the
        /// form-level ones only by the leading fieldId.
        /// </summary>
        internal delegate void FormDefFieldConstructionHandler(System.IntPtr userData, int fieldId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        internal delegate void FormDefFieldOperationHandler(System.IntPtr userData, int fieldId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        internal delegate void FormDefFieldOtherDataItemHandler(System.IntPtr userData, int fieldId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        /// <summary>
        /// SizeParamIndex counts parameters from zero, so 3 names length (userData 0, name 1, data
        /// 2, length 3). The marshaler builds a managed byte array of length elements from the
        /// native buffer. A handler that keeps data therefore holds a managed array, not native
        /// memory. Both resolutions arrive as float.
        /// </summary>
        internal delegate void FormDefTemplateImageHandler(System.IntPtr userData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 3)] byte[] data, int length, int width, int height, float xResolution, float yResolution);
        /// <summary>
        /// These are the form-level operation and other-data handlers, with no fieldId, unlike
        /// their field-level counterparts above.
        /// </summary>
        internal delegate void FormDefOperationHandler(System.IntPtr userData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        internal delegate void FormDefOtherDataItemHandler(System.IntPtr userData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        /// <summary>
        /// Passed to Initialize rather than registered through a Set...Event call. Its bool return
        /// is marshaled by default as a 4-byte Win32 BOOL.
        /// </summary>
        internal delegate bool AbortCheckCallback(System.IntPtr userData);

        /// <summary>
        /// Registers handler on the document and returns void, so registration reports no result
        /// code. The marshaler gives native code a function pointer but does not keep the delegate
        /// alive. The caller must therefore hold a reference to each delegate passed to any
        /// Set...Event call for as long as native code may call it. Otherwise the garbage collector
        /// can reclaim the delegate while the pointer is still in use.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormSetEvent")]
        internal static extern void SetFormSetEvent(NativeDocument document, WorkerNative.FormSetEventHandler handler, System.IntPtr userData);
        /// <summary>
        /// Same registration pattern as SetFormSetEvent: document, typed handler and userData, with
        /// no result code.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormSetFormDefinitionEvent")]
        internal static extern void SetFormSetFormDefinitionEvent(NativeDocument document, WorkerNative.FormSetFormDefinitionHandler handler, System.IntPtr userData);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormSetOperationEvent")]
        internal static extern void SetFormSetOperationEvent(NativeDocument document, WorkerNative.FormSetOperationHandler handler, System.IntPtr userData);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormSetIdentificationEvent")]
        internal static extern void SetFormSetIdentificationEvent(NativeDocument document, WorkerNative.FormSetIdentificationHandler handler, System.IntPtr userData);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormSetOtherDataItemEvent")]
        internal static extern void SetFormSetOtherDataItemEvent(NativeDocument document, WorkerNative.FormSetOtherDataItemHandler handler, System.IntPtr userData);
        /// <summary>
        /// The form definition registrations from here follow the same document, handler and
        /// userData pattern and the same rule that the delegate must stay referenced.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormDefEvent")]
        internal static extern void SetFormDefEvent(NativeDocument document, WorkerNative.FormDefinitionHandler handler, System.IntPtr userData);
        /// <summary>
        /// The delegate registered here assigns fieldId through its out parameter. The three
        /// field-level registrations that follow take delegates whose calls carry a fieldId.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormDefFieldEvent")]
        internal static extern void SetFormDefFieldEvent(NativeDocument document, WorkerNative.FormDefFieldHandler handler, System.IntPtr userData);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormDefFieldConstructionEvent")]
        internal static extern void SetFormDefFieldConstructionEvent(NativeDocument document, WorkerNative.FormDefFieldConstructionHandler handler, System.IntPtr userData);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormDefFieldOperationEvent")]
        internal static extern void SetFormDefFieldOperationEvent(NativeDocument document, WorkerNative.FormDefFieldOperationHandler handler, System.IntPtr userData);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormDefFieldOtherDataItemEvent")]
        internal static extern void SetFormDefFieldOtherDataItemEvent(NativeDocument document, WorkerNative.FormDefFieldOtherDataItemHandler handler, System.IntPtr userData);
        /// <summary>
        /// The template image delegate receives a byte array sized by its length argument, as
        /// described at its declaration.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormDefTemplateImageEvent")]
        internal static extern void SetFormDefTemplateImageEvent(NativeDocument document, WorkerNative.FormDefTemplateImageHandler handler, System.IntPtr userData);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormDefOperationEvent")]
        internal static extern void SetFormDefOperationEvent(NativeDocument document, WorkerNative.FormDefOperationHandler handler, System.IntPtr userData);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetFormDefOtherDataItemEvent")]
        internal static extern void SetFormDefOtherDataItemEvent(NativeDocument document, WorkerNative.FormDefOtherDataItemHandler handler, System.IntPtr userData);
        /// <summary>
        /// Creates the document handle through the out parameter. The name and value go in as
        /// UTF-16 pointers. abortCheck is a delegate like the event handlers, so it too must stay
        /// referenced for as long as native code may call it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerInitialize")]
        internal static extern int Initialize(out NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value, WorkerNative.AbortCheckCallback abortCheck, System.IntPtr userData);
        /// <summary>
        /// Takes a raw IntPtr, not a NativeDocument as every other document call does.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerDestroy")]
        internal static extern int Destroy(System.IntPtr document);
        /// <summary>
        /// Takes no document. Its bool result is marshaled as a 4-byte BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerCanDestroy")]
        internal static extern bool CanDestroy();
        /// <summary>
        /// AddReference and DeleteReference take the same document and return an int result that
        /// reaches the caller unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerAddReference")]
        internal static extern int AddReference(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerDeleteReference")]
        internal static extern int DeleteReference(NativeDocument document);
        /// <summary>
        /// GetEvalMode reports the mode as a plain int through out, while SetEvalMode takes
        /// EvaluationMode. An enum marshals as its underlying integer, and the int can be cast
        /// explicitly to EvaluationMode.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerGetEvalMode")]
        internal static extern int GetEvalMode(NativeDocument document, out int mode);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetEvalMode")]
        internal static extern int SetEvalMode(NativeDocument document, Drarivan.FormDirectorSdk.EvaluationMode mode);
        /// <summary>
        /// With CharSet.Unicode, this string marshals as a UTF-16 pointer without a MarshalAs
        /// attribute. The other string parameters here reach the same result through explicit
        /// LPWStr, because the DllImport default character set is ANSI.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetOEMLicenseKey", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        internal static extern int SetOemLicenseKey(NativeDocument document, string licenseKey);
        /// <summary>
        /// Uses the same CharSet.Unicode marshaling as SetOemLicenseKey.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetSolutionName", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        internal static extern int SetSolutionName(NativeDocument document, string solutionName);
        /// <summary>
        /// The key goes as four separate 32-bit unsigned values passed by value, 128 bits in all.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetSolutionKey")]
        internal static extern int SetSolutionKey(NativeDocument document, uint key1, uint key2, uint key3, uint key4);
        /// <summary>
        /// GetDebug and SetDebug move a plain int, read through out and written by value.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerGetDebug")]
        internal static extern int GetDebug(NativeDocument document, out int debug);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetDebug")]
        internal static extern int SetDebug(NativeDocument document, int debug);
        /// <summary>
        /// The native side hands back a BSTR. The marshaler converts it to a managed string and
        /// then frees the BSTR, so the caller has nothing to release.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerGetDebugLogFile")]
        internal static extern int GetDebugLogFile(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string fileName);
        /// <summary>
        /// The marshaler allocates a temporary BSTR for the call and frees it afterwards. Native
        /// code that keeps the name must therefore copy it during the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetDebugLogFile")]
        internal static extern int SetDebugLogFile(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName);
        /// <summary>
        /// GetErrorLevel and SetErrorLevel follow the same out-int and by-value int pattern as the
        /// debug calls.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerGetErrorLevel")]
        internal static extern int GetErrorLevel(NativeDocument document, out int level);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetErrorLevel")]
        internal static extern int SetErrorLevel(NativeDocument document, int level);
        /// <summary>
        /// Returns a file pointer through out alongside the int result, with flags and mode passed
        /// through as plain ints. ParseFormSetFile, ParseFormDefinitionFile, SetWriterFileHandle
        /// and CloseFile all take a file pointer of this IntPtr type.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerOpenFileForRead")]
        internal static extern int OpenFileForRead(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string fileName, out System.IntPtr file, int flags, int mode);
        /// <summary>
        /// Same shape as OpenFileForRead. Only the entry point differs.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerOpenFileForReadWrite")]
        internal static extern int OpenFileForReadWrite(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string fileName, out System.IntPtr file, int flags, int mode);
        /// <summary>
        /// Takes the document together with the file pointer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerCloseFile")]
        internal static extern int CloseFile(NativeDocument document, System.IntPtr file);
        /// <summary>
        /// Unlike the Open calls, this takes a name/value pair after the file name and returns the
        /// file pointer as its last parameter.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerCreateNewFormDefinitionFile")]
        internal static extern int CreateNewFormDefinitionFile(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string fileName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value, out System.IntPtr file);
        /// <summary>
        /// ParseFormSetFile and ParseFormDefinitionFile return only an int and have no out
        /// parameters. They take the document on which the Set...Event delegates were registered.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerParseFormSetFile")]
        internal static extern int ParseFormSetFile(NativeDocument document, System.IntPtr file);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerParseFormDefinitionFile")]
        internal static extern int ParseFormDefinitionFile(NativeDocument document, System.IntPtr file);
        /// <summary>
        /// Takes a file pointer of the same IntPtr type that the Open and Create calls return
        /// through out.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerSetWriterFileHandle")]
        internal static extern int SetWriterFileHandle(NativeDocument document, System.IntPtr file);
        /// <summary>
        /// The write entry points from here come as Begin and End calls paired by name, with Write
        /// calls between them. Each takes only the document plus the values to write, not a file
        /// pointer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormSetFile")]
        internal static extern int BeginFormSetFile(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormSetFile")]
        internal static extern int EndFormSetFile(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormSetFormDefinitionCollection")]
        internal static extern int BeginFormSetFormDefinitionCollection(NativeDocument document);
        /// <summary>
        /// Takes a single file name, mirroring FormSetFormDefinitionHandler on the read side.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerWriteFormSetFormDefinition")]
        internal static extern int WriteFormSetFormDefinition(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string fileName);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormSetFormDefinitionCollection")]
        internal static extern int EndFormSetFormDefinitionCollection(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormSetOperationCollection")]
        internal static extern int BeginFormSetOperationCollection(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerWriteFormSetOperation")]
        internal static extern int WriteFormSetOperation(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormSetOperationCollection")]
        internal static extern int EndFormSetOperationCollection(NativeDocument document);
        /// <summary>
        /// Unlike the operation and other-data writes, identification has no Begin/End collection
        /// calls of its own.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerWriteFormSetIdentification")]
        internal static extern int WriteFormSetIdentification(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormSetOtherDataItemCollection")]
        internal static extern int BeginFormSetOtherDataItemCollection(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerWriteFormSetOtherDataItem")]
        internal static extern int WriteFormSetOtherDataItem(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormSetOtherDataItemCollection")]
        internal static extern int EndFormSetOtherDataItemCollection(NativeDocument document);
        /// <summary>
        /// The form file calls nest further: a field collection, then fields, each with its own
        /// operation and other-data collections, then template image, operation and other-data
        /// collections for the whole form.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormFile")]
        internal static extern int BeginFormFile(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormFile")]
        internal static extern int EndFormFile(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormFieldCollection")]
        internal static extern int BeginFormFieldCollection(NativeDocument document);
        /// <summary>
        /// Takes a box as left, top, width and height, the same values FormDefFieldHandler
        /// receives. The Write calls that follow for this field take no field id, unlike the
        /// read-side field handlers.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormField")]
        internal static extern int BeginFormField(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, int left, int top, int width, int height);
        /// <summary>
        /// Writes a construction name/value pair. The field it applies to is given by position
        /// between BeginFormField and EndFormField.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerWriteFormFieldConstruction")]
        internal static extern int WriteFormFieldConstruction(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormFieldOperationCollection")]
        internal static extern int BeginFormFieldOperationCollection(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerWriteFormFieldOperation")]
        internal static extern int WriteFormFieldOperation(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormFieldOperationCollection")]
        internal static extern int EndFormFieldOperationCollection(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormFieldOtherDataItemCollection")]
        internal static extern int BeginFormFieldOtherDataItemCollection(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerWriteFormFieldOtherDataItem")]
        internal static extern int WriteFormFieldOtherDataItem(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormFieldOtherDataItemCollection")]
        internal static extern int EndFormFieldOtherDataItemCollection(NativeDocument document);
        /// <summary>
        /// EndFormField closes one field, and EndFormFieldCollection closes the collection that
        /// holds the fields, so the two are distinct calls.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormField")]
        internal static extern int EndFormField(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormFieldCollection")]
        internal static extern int EndFormFieldCollection(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormTemplateImageCollection")]
        internal static extern int BeginFormTemplateImageCollection(NativeDocument document);
        /// <summary>
        /// In this direction, parameter 3 is again length (document 0, name 1, data 2, length 3). A
        /// byte array is blittable, so the whole array is pinned and passed. length travels as its
        /// own argument and nothing here checks it against data.Length.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerWriteFormTemplateImage")]
        internal static extern int WriteFormTemplateImage(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 3)] byte[] data, int length, int width, int height, float xResolution, float yResolution);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormTemplateImageCollection")]
        internal static extern int EndFormTemplateImageCollection(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormOperationCollection")]
        internal static extern int BeginFormOperationCollection(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerWriteFormOperation")]
        internal static extern int WriteFormOperation(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormOperationCollection")]
        internal static extern int EndFormOperationCollection(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerBeginFormOtherDataItemCollection")]
        internal static extern int BeginFormOtherDataItemCollection(NativeDocument document);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerWriteFormOtherDataItem")]
        internal static extern int WriteFormOtherDataItem(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string value);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerEndFormOtherDataItemCollection")]
        internal static extern int EndFormOtherDataItemCollection(NativeDocument document);
        /// <summary>
        /// Each ref parameter sends the caller's current value in and takes back what native code
        /// writes, so each must hold a value before the call, as C# requires. data comes back as a
        /// native pointer, not a managed array.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerImportFromHdib")]
        internal static extern int ImportFromHdib(NativeDocument document, ref System.IntPtr data, ref int length, ref int width, ref int height, ref float xResolution, ref float yResolution, System.IntPtr hdib);
        /// <summary>
        /// Same outputs as ImportFromHdib, taken from a bitmap handle instead.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerImportFromHbitmap")]
        internal static extern int ImportFromHbitmap(NativeDocument document, ref System.IntPtr data, ref int length, ref int width, ref int height, ref float xResolution, ref float yResolution, System.IntPtr hbitmap);
        /// <summary>
        /// pageInfo goes by reference. palette is marked In and Out, so its contents go to native
        /// code and changes come back. The caller fixes its length by allocating it before the
        /// call, because native code cannot resize a managed array.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerImportFromImage")]
        internal static extern int ImportFromImage(NativeDocument document, ref System.IntPtr data, ref int length, ref int width, ref int height, ref float xResolution, ref float yResolution, ref PageInfo pageInfo, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.Out] ColorRgba[] palette);
        /// <summary>
        /// SizeParamIndex 2 names length here (document 0, data 1, length 2). The resulting handle
        /// comes back through the ref parameter.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerExportToHdib")]
        internal static extern int ExportToHdib(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] data, int length, ref System.IntPtr hdib);
        /// <summary>
        /// Same shape as ExportToHdib, returning a bitmap handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerExportToHbitmap")]
        internal static extern int ExportToHbitmap(NativeDocument document, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] data, int length, ref System.IntPtr hbitmap);
        /// <summary>
        /// Takes edge coordinates, left, top, right and bottom, not a width and height as
        /// BeginFormField does. The rectangle comes back as a native pointer through ref.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerGetCropRectangleFromHdib")]
        internal static extern int GetCropRectangleFromHdib(NativeDocument document, System.IntPtr hdib, ref System.IntPtr rectangle, int left, int top, int right, int bottom);
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerGetCropRectangleFromHbitmap")]
        internal static extern int GetCropRectangleFromHbitmap(NativeDocument document, System.IntPtr hbitmap, ref System.IntPtr rectangle, int left, int top, int right, int bottom);
        /// <summary>
        /// The palette rule from ImportFromImage applies here too: the caller allocates it at its
        /// final length.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerGetCropRectangleFromImage")]
        internal static extern int GetCropRectangleFromImage(NativeDocument document, ref PageInfo pageInfo, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.Out] ColorRgba[] palette, ref System.IntPtr rectangle, int left, int top, int right, int bottom);
        /// <summary>
        /// Takes a document and a raw pointer, the shape of the native pointers that the import and
        /// crop calls return through ref.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Drarivan.FormDirector.Common.6.0.0.467.ssm", EntryPoint = "WorkerDeleteNativeMemory")]
        internal static extern void DeleteNativeMemory(NativeDocument document, System.IntPtr memory);
        /// <summary>
        /// Private, so no instance can be created. Every member of the class is static.
        /// </summary>
        private WorkerNative() {
        }
        /// <summary>
        /// The file name for the loader comes from the text table, not from the DllImport strings.
        /// </summary>
        private static string GetLibraryName() {
            return TextResources.TextTable.GetString100();
        }
        /// <summary>
        /// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one. So a 64-bit process gets
        /// GetString101 and any other process gets GetString102.
        /// </summary>
        private static string GetPlatformName() {
            if (System.IntPtr.Size == 8) {
                return TextResources.TextTable.GetString101();
            }
            return TextResources.TextTable.GetString102();
        }
        /// <summary>
        /// Loads the native worker once per process state. Repeated calls while it is loaded do
        /// nothing.
        /// </summary>
        internal static void LoadWorker() {
            object syncRoot = SyncRoot;
            // Exit in the finally block releases the lock on every path, including the early
            // return and each rethrow.
            System.Threading.Monitor.Enter(syncRoot);
            try {
                try {
                    // Checked under the lock, so two threads calling at once cannot both create a
                    // loader.
                    if (!IsLoaded) {
                        // The loader that loads the worker is kept for UnloadWorker.
                        Library = new CaseMappings.LibraryLoader();
                        // LoadFromFile receives the library name, a second text-table string and
                        // the platform name chosen by pointer size. If it throws, IsLoaded stays
                        // false.
                        Library.LoadFromFile(GetLibraryName(), TextResources.TextTable.GetString103(), GetPlatformName());
                        IsLoaded = true;
                    }
                    // Returning from inside try still runs the finally block, which releases the
                    // lock.
                    return;
                } catch (WorkerException) {
                    // A WorkerException becomes InternalErrorException with a fixed text-table
                    // message only when the loader's cached path exists as a file. Otherwise
                    // throw; rethrows the WorkerException with its stack trace intact.
                    if (System.IO.File.Exists(Library.GetCachedPath())) {
                        throw new Drarivan.FormDirectorSdk.InternalErrorException(TextResources.TextTable.GetString104());
                    }
                    throw;
                } catch (System.Exception) {
                    // Every other exception is rethrown unchanged. Only WorkerException is
                    // translated.
                    throw;
                }
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        internal static void UnloadWorker() {
            object syncRoot = SyncRoot;
            // Takes the same lock as LoadWorker, so an unload cannot run between the IsLoaded
            // check and the assignment in a concurrent load.
            System.Threading.Monitor.Enter(syncRoot);
            try {
                if (IsLoaded) {
                    // Called only while IsLoaded is true, so a second UnloadWorker, or one made
                    // before any successful load, does nothing.
                    Library.UsesManagedFallback();
                    // Clearing the flag makes the next LoadWorker create a new loader and replace
                    // Library.
                    IsLoaded = false;
                }
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
    }
}
