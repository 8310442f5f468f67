/*
 * Wraps a native metadata handle, an integer reference paired with the agent id from a workspace
 * client, and reads or writes its string entries through NativeMethods calls. Every accessor
 * follows one pattern: a fresh WorkerErrorInfo, a native call taking the agent id and the
 * reference, ErrorHandler.HandleErrorInfo given the negated success flag, and then, for reads,
 * conversion of the returned pointer with Marshal.PtrToStringUni. Counting and listing entries
 * first call WorkerInitializeMetadataInfoContent, then query the count or names by index. Dispose
 * or the finalizer releases the handle through the native release call.
 */
using System;
using System.Runtime.InteropServices;

namespace Drarivan.PdfXpressSdk
{
    /// <summary>
    /// A Document Metadata object.
    /// </summary>
    public sealed class DocumentMetadata : IDisposable
    {
        #region Private Members
        /// <summary>
        /// Native handle for this metadata set, passed with the agent id to every native call; zero
        /// means there is nothing to release, and a successful release resets it to zero.
        /// </summary>
        private int metadataInfoRef;
        /// <summary>
        /// Created in the constructor from the agent; this class only reads its Agent.Id, cast to
        /// int, for each native call.
        /// </summary>
        private IWorkspaceClient _workspaceClient;
        /// <summary>
        /// Set once by Dispose(bool) and never cleared, so the release is attempted at most once
        /// per instance.
        /// </summary>
        private bool disposed = false;
        #endregion

        //never call the default constructor
        private DocumentMetadata()
        {
            // Throwing here means instances can only come from the internal constructor, which
            // supplies the agent and handle.
            throw new Exception("Function or method is not implemented.");
        }

        /// <summary>
        /// Stores the handle as given with no check; if it is zero, Dispose skips the native
        /// release entirely.
        /// </summary>
        internal DocumentMetadata(IWorkspaceAgent agent, int newMetadataInfoRef)
        {
            _workspaceClient = new DefaultWorkspaceClient(agent);
            metadataInfoRef = newMetadataInfoRef;
            
        }

        /// <summary>
        /// The finalizer takes the same release path as an explicit Dispose, so an undisposed
        /// instance still gets its handle released during collection.
        /// </summary>
        ~DocumentMetadata()
        {
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Repeat calls do nothing, and finalization is suppressed only after the first real
            // release attempt.
            if (!this.disposed)
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// The disposing argument is not consulted, so explicit disposal and finalization run
        /// identical code.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (metadataInfoRef != 0)
                {
                    try
                    {

                        // A new error info is created, but the release result goes to no error
                        // handler, so a failed release surfaces nowhere.
                        WorkerErrorInfo workerError = new WorkerErrorInfo();
                        bool success = NativeMethods.WorkerReleaseMetadataInfoContent((int)_workspaceClient.Agent.Id, metadataInfoRef, workerError);
                        if (success)
                        {
                            // The handle is zeroed only on success; after a failed release it
                            // stays nonzero while disposed still becomes true, so no later call
                            // retries it.
                            metadataInfoRef = 0;
                        }

                    }
                    catch (Exception)
                    {
                    }
                }

            }
            // Marked disposed whether or not the release succeeded or threw, because exceptions
            // from the native call are swallowed above.
            this.disposed = true;
            // Keeps this instance reachable until the release above has finished, so the finalizer
            // cannot run on it while Dispose is still executing.
            GC.KeepAlive(this);

        }

        /// <summary>
        /// Throws ObjectDisposedException naming the full type name once Dispose has run.
        /// </summary>
        private void VerifyNotDisposed()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }
        }
        #endregion

        #region Internal Members
        /// <summary>
        /// Exposes the raw handle to other code in the assembly; it reads zero after a successful
        /// release.
        /// </summary>
        internal int MetadataInfoRef
        {
            get
            {
                return this.metadataInfoRef;
            }
        }

        #endregion

        /// <summary>
        /// Title portion of metadata
        /// </summary>
        public string Title
        {
            get
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                IntPtr rBuf = IntPtr.Zero;
                // The pointer comes back through rBuf; named properties pass false for the flag
                // argument, while GetItemProperty passes true.
                bool success = NativeMethods.WorkerGetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Title", out rBuf, false, workerError);
                // Receives the failure flag and the error details, so the string conversion below
                // runs only after the native outcome has been handed to the error handler.
                ErrorHandler.HandleErrorInfo(!success, workerError);

                // Reads a null-terminated UTF-16 string from the pointer; a zero pointer yields
                // null rather than an empty string.
                string value = Marshal.PtrToStringUni(rBuf);
                return value;

            }
            set
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                // The caller's string is passed straight to the native setter under the fixed key
                // "Title".
                bool success = NativeMethods.WorkerSetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Title", value, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);

            }
        }

        /// <summary>
        /// Subject portion of metadata
        /// </summary>
        public string Subject
        {
            get
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                IntPtr rBuf = IntPtr.Zero;
                // Same read pattern as Title, with the key "Subject".
                bool success = NativeMethods.WorkerGetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Subject", out rBuf, false, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);

                string value = Marshal.PtrToStringUni(rBuf);
                return value;

            }
            set
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                bool success = NativeMethods.WorkerSetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Subject", value, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);


            }
        }

         /// <summary>
        /// Author portion of metadata
        /// </summary>
        public string Author
        {
            get
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                IntPtr rBuf = IntPtr.Zero;
                // Same read pattern as Title, with the key "Author".
                bool success = NativeMethods.WorkerGetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Author", out rBuf, false, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);

                string value = Marshal.PtrToStringUni(rBuf);
                return value;

            }
            set
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                bool success = NativeMethods.WorkerSetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Author", value, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);


            }
        }

         /// <summary>
        /// Keywords portion of metadata
        /// </summary>
        public string Keywords
        {
            get
            {
                WorkerErrorInfo workerError = new WorkerErrorInfo();

                IntPtr rBuf = IntPtr.Zero;
                // Same read pattern as Title, with the key "Keywords".
                bool success = NativeMethods.WorkerGetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Keywords", out rBuf, false, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);

                string value = Marshal.PtrToStringUni(rBuf);
                return value;

            }
            set
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                bool success = NativeMethods.WorkerSetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Keywords", value, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);


            }
        }

         /// <summary>
        /// Creator portion of metadata
        /// </summary>
        public string Creator
        {
            get
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                IntPtr rBuf = IntPtr.Zero;
                // Same read pattern as Title, with the key "Creator".
                bool success = NativeMethods.WorkerGetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Creator", out rBuf, false, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);

                string value = Marshal.PtrToStringUni(rBuf);
                return value;

            }
            set
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                bool success = NativeMethods.WorkerSetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Creator", value, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);


            }
        }
        
        /// <summary>
        /// Producer portion of metadata
        /// </summary>
        public string Producer
        {
            get
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                IntPtr rBuf = IntPtr.Zero;
                // Same read pattern as Title, with the key "Producer".
                bool success = NativeMethods.WorkerGetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Producer", out rBuf, false, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);

                string value = Marshal.PtrToStringUni(rBuf);
                return value;

            }
            set
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                bool success = NativeMethods.WorkerSetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "Producer", value, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);


            }
        }

        /// <summary>
        /// CreationDate portion of metadata
        /// </summary>
        public string CreationDate
        {
            get
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                IntPtr rBuf = IntPtr.Zero;
                // Read-only here; to write this entry, use SetItemProperty with the key
                // "CreationDate".
                bool success = NativeMethods.WorkerGetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "CreationDate", out rBuf, false, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);

                string value = Marshal.PtrToStringUni(rBuf);
                return value;

            }
        }
        
        /// <summary>
        /// ModificationDate portion of metadata
        /// </summary>
        public string ModificationDate
        {
            get
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                IntPtr rBuf = IntPtr.Zero;
                // The key passed is "ModDate", not the property's name, so SetItemProperty needs
                // "ModDate" to change this entry.
                bool success = NativeMethods.WorkerGetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, "ModDate", out rBuf, false, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);

                string value = Marshal.PtrToStringUni(rBuf);
                return value;

            }
        }
        
        /// <summary>
        /// Number of Metadata properties (read-only).
        /// </summary>
        public int ItemCount
        {
            get
            {
                WorkerErrorInfo workerError = new WorkerErrorInfo();

                int itemCount = 0;

                // Content is initialised before counting, and success is then overwritten, so only
                // the count call's result reaches the error handler.
                bool success = NativeMethods.WorkerInitializeMetadataInfoContent((int)_workspaceClient.Agent.Id, metadataInfoRef, workerError);
                success = NativeMethods.WorkerGetMetadataInfoItemCount((int)_workspaceClient.Agent.Id, metadataInfoRef, ref itemCount, workerError);
                ErrorHandler.HandleErrorInfo(!success, workerError);

                return itemCount;
            }
        }
        
        /// <summary>
        /// Retuns the complete list of keys found in the DocumentMetaData structure.
        /// To get the value of a specific key, use DocumentMetadata.GetItemProperty("Key Name").
        /// To set the value of a specific key, use DocumentMetadata.SetItemProperty("Key Name","Value").
        /// </summary>
        public string[] Keys
        {
            get
            {

                WorkerErrorInfo workerError = new WorkerErrorInfo();

                IntPtr rBuf = IntPtr.Zero;
                int itemCount = 0;
                string[] itemKeyArray = null;
                // Same initialise-then-count sequence as ItemCount, but neither result here goes
                // to the error handler; only the per-name lookups below do.
                bool success = NativeMethods.WorkerInitializeMetadataInfoContent((int)_workspaceClient.Agent.Id, metadataInfoRef, workerError);
                success = NativeMethods.WorkerGetMetadataInfoItemCount((int)_workspaceClient.Agent.Id, metadataInfoRef, ref itemCount, workerError);

                // A count of zero or less returns null instead of an empty array, so callers must
                // check for null before iterating.
                if (itemCount > 0)
                {
                    string[] keyArray = new string[itemCount];
                    // Names are fetched by position; with a count of 3, indices 0, 1 and 2 fill
                    // keyArray in that order.
                    for (int i = 0; i < itemCount; i++)
                    {
                        // Each lookup is checked on its own, so a failure at one index reaches the
                        // error handler before that slot is filled.
                        success = NativeMethods.WorkerGetMetadataInfoItemName((int)_workspaceClient.Agent.Id, metadataInfoRef, i, out rBuf, workerError);
                        ErrorHandler.HandleErrorInfo(!success, workerError);
                        keyArray[i] = Marshal.PtrToStringUni(rBuf);
                    }
                    itemKeyArray = keyArray;
                }
                return itemKeyArray;

            }
        }
        
        /// <summary>
        /// If you know the index of the item you want (for instance, you can look through all the keys using DocumentMetadata.Keys)
        /// this function will return the key you are looking for.
        /// </summary>
        public string GetItemKeyByIndex(int index)
        {
            WorkerErrorInfo workerError = new WorkerErrorInfo();

            IntPtr rBuf = IntPtr.Zero;
            // Content is initialised on every call; the index is not range-checked here and goes
            // straight to the native lookup.
            bool success = NativeMethods.WorkerInitializeMetadataInfoContent((int)_workspaceClient.Agent.Id, metadataInfoRef, workerError);
            success = NativeMethods.WorkerGetMetadataInfoItemName((int)_workspaceClient.Agent.Id, metadataInfoRef, index, out rBuf, workerError);
            ErrorHandler.HandleErrorInfo(!success, workerError);
            string itemKey = Marshal.PtrToStringUni(rBuf);

            return itemKey;
        }
        
        /// <summary>
        /// Returns the value contained in an item in the DocumentMetadata structure by key.
        /// To get a complete list of keys, use DocumentMetadata.Keys;
        /// </summary>
        public string GetItemProperty(string key)
        {
            WorkerErrorInfo workerError = new WorkerErrorInfo();

            IntPtr rValue = IntPtr.Zero;
            // Takes any key string, including ones with no dedicated property, and passes true
            // where the named getters pass false.
            bool success = NativeMethods.WorkerGetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, key, out rValue, true, workerError);
            ErrorHandler.HandleErrorInfo(!success, workerError);
            string metaValue = Marshal.PtrToStringUni(rValue);
            return metaValue;
        }
        
        /// <summary>
        /// Sets the value contained in an item in the DocumentMetadata structure.
        /// </summary>
        public void SetItemProperty(string key, string value)
        {
            WorkerErrorInfo workerError = new WorkerErrorInfo();

            // Covers keys without a dedicated setter, such as "CreationDate" or "ModDate", writing
            // the value unchanged under the given key.
            bool success = NativeMethods.WorkerSetMetadataInfoItemValue((int)_workspaceClient.Agent.Id, metadataInfoRef, key, value, workerError);
            ErrorHandler.HandleErrorInfo(!success, workerError);
        }
    }

}
