using System;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.InteropServices;

using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Drarivan.PdfXpressSdk
{
    /// <summary>
    /// This object encapsulates a PDF XPress document.
    /// </summary>
    [CLSCompliant(false)]
    public class Document : IDisposable
    {
        /// <summary>
        /// Native objects here are int references into the workspace agent, and 0 means none exists
        /// yet. Most methods create their references per call and release them in a finally.
        /// </summary>
        private int docInfoRef;
        /// <summary>
        /// This is replaced on every ExtractImages call and read by GetExtractedImage.
        /// </summary>
        private int extractedImagesInfoRef;
        private int extractedImagesCount;
        private bool disposed;
        private bool decoy;
        private IWorkspaceClient _workspaceClient;
        private DocumentMetadata _documentMetadata;
        private PdfXpress _pdfXpress;
        /// <summary>
        /// This is a snapshot taken by GetAttachmentCount; attachment indices refer to it.
        /// </summary>
        private int attachmentsInfoRef;
        private Security _security;
        private int securityInfoRef;
        /// <summary>
        /// This and the next field carry CopyPageTo's arguments over to ToHdib.
        /// </summary>
        private int pageNumberToBeCopied;
        private RenderOptions renderOptionsToUseInPageToBeCopied;
        /// <summary>
        /// This stays null for documents opened from memory or a handle, and for new empty
        /// documents.
        /// </summary>
        private string filenameOpened;
        private ResourceManager stringResources = new ResourceManager("Drarivan.PdfXpressSdk.Strings", Assembly.GetExecutingAssembly());
        /// <summary>
        /// This is set only after a successful open; GetSecurity clears it when no user password
        /// was applied.
        /// </summary>
        private string _openPassword = string.Empty;
        private string _ownerPassword = string.Empty;

        /// <summary>
        /// Releases the native resources held by this document.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is false when called from the finalizer, so the cached metadata, which may
        /// already be finalized, is left alone and only native references are released.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing && this._documentMetadata != null)
                    this._documentMetadata.Dispose();

                // A document whose open failed has docInfoRef 0, and nothing is released for it.
                if (this.docInfoRef != 0)
                {
                    WorkerErrorInfo err = new WorkerErrorInfo();
                    try
                    {
                        //Release the extracted images.
                        bool success = NativeMethods.WorkerReleaseExtractedImagesInfo(_workspaceClient.Agent.Id, this.extractedImagesInfoRef, err, IntPtr.Zero);
                        // Each reference is zeroed only when its release succeeded.
                        if (success)
                            this.extractedImagesInfoRef = 0;

                        //Release the attachments.
                        success = NativeMethods.WorkerReleaseAttachmentsInfo(_workspaceClient.Agent.Id, this.attachmentsInfoRef, err, IntPtr.Zero);
                        if (success)
                            this.attachmentsInfoRef = 0;

                        //Release the document itself.
                        success = NativeMethods.WorkerReleaseDocumentInfo(_workspaceClient.Agent.Id, this.docInfoRef, err);
                        if (success)
                            this.docInfoRef = 0;
                    }
                    catch (Exception)
                    {
                        //Cleanup must never throw.
                    }
                }
            }
            // The object counts as disposed even when a release failed, so a failed release is
            // never retried.
            this.disposed = true;
            // This keeps the object reachable until the native releases above have returned, so
            // the finalizer cannot run during them.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A null argument means the pin was never taken because an earlier step threw. IsAllocated
        /// prevents a second Free.
        /// </summary>
        private void TryFreeNullableGCHandle(GCHandle? handle)
        {
            if (handle.HasValue)
            {
                // Freeing through a copy of the GCHandle struct releases the same underlying
                // handle.
                GCHandle value = handle.Value;
                if (value.IsAllocated)
                    handle.Value.Free();
            }
        }

        /// <summary>
        /// Opens the PDF document with the given filename.
        /// </summary>
        /// <param name="pdfXpress">The owning PdfXpress instance.</param>
        /// <param name="filename">The file to open.</param>
        public Document(PdfXpress pdfXpress, string filename)
        {
            OpenOptions options = new OpenOptions();
            options.Filename = filename;
            baseConstructor(pdfXpress, options);
        }

        /// <summary>
        /// Opens the PDF document with the given filename and password.
        /// </summary>
        /// <param name="pdfXpress">The owning PdfXpress instance.</param>
        /// <param name="filename">The file to open.</param>
        /// <param name="password">The password of the document.</param>
        public Document(PdfXpress pdfXpress, string filename, string password)
        {
            OpenOptions options = new OpenOptions();
            options.Filename = filename;
            options.Password = password;
            baseConstructor(pdfXpress, options);
        }

        /// <summary>
        /// Opens the PDF document with the given filename, optionally repairing it.
        /// </summary>
        /// <param name="pdfXpress">The owning PdfXpress instance.</param>
        /// <param name="filename">The file to open.</param>
        /// <param name="doRepair">Whether to repair the document while opening.</param>
        public Document(PdfXpress pdfXpress, string filename, bool doRepair)
        {
            OpenOptions options = new OpenOptions();
            options.Filename = filename;
            options.Repair = doRepair;
            baseConstructor(pdfXpress, options);
        }

        /// <summary>
        /// Opens the PDF document with the given filename and password, optionally repairing it.
        /// </summary>
        /// <param name="pdfXpress">The owning PdfXpress instance.</param>
        /// <param name="filename">The file to open.</param>
        /// <param name="password">The password of the document.</param>
        /// <param name="doRepair">Whether to repair the document while opening.</param>
        public Document(PdfXpress pdfXpress, string filename, string password, bool doRepair)
        {
            OpenOptions options = new OpenOptions();
            options.Filename = filename;
            options.Password = password;
            options.Repair = doRepair;
            baseConstructor(pdfXpress, options);
        }

        /// <summary>
        /// Opens a PDF document using the given open options.
        /// </summary>
        /// <param name="pdfXpress">The owning PdfXpress instance.</param>
        /// <param name="options">The options to open the document with.</param>
        public Document(PdfXpress pdfXpress, OpenOptions options)
        {
            baseConstructor(pdfXpress, options);
        }

        /// <summary>
        /// Opens a PDF document from a buffer in memory.
        /// </summary>
        /// <param name="pdfXpress">The owning PdfXpress instance.</param>
        /// <param name="options">The options to open the document with.</param>
        /// <param name="buffer">The bytes of the PDF document.</param>
        public Document(PdfXpress pdfXpress, OpenOptions options, byte[] buffer)
        {
            // The arguments are checked before any native object exists, so an argument error
            // leaves nothing to release.
            if (pdfXpress == null)
                throw new ArgumentNullException("pdfXpress");
            if (options == null)
                throw new ArgumentNullException("options");
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            _pdfXpress = pdfXpress;
            _workspaceClient = new DefaultWorkspaceClient(pdfXpress.WorkspaceAgent);
            WorkerErrorInfo err = new WorkerErrorInfo();
            // A value of 0 tells the finally that the options were never created.
            int docOptionsRef = 0;
            GCHandle? bufferGCHandle = null;
            try
            {
                //Create document options.
                bool success = NativeMethods.WorkerCreateDocumentOptions(_workspaceClient.Agent.Id, ref docOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                success = NativeMethods.WorkerSetDocumentOptionsFilename(_workspaceClient.Agent.Id, docOptionsRef, options.Filename, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetDocumentOptionsPassword(_workspaceClient.Agent.Id, docOptionsRef, options.Password, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetDocumentOptionsOpenRepair(_workspaceClient.Agent.Id, docOptionsRef, options.Repair, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open from the memory buffer.
                success = NativeMethods.WorkerSetDocumentOptionsFileStorageMode(_workspaceClient.Agent.Id, docOptionsRef, NativeMethods.WorkerFileStorageMode.buffer, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                // The buffer stays pinned until the document is open.
                bufferGCHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                success = NativeMethods.WorkerSetDocumentOptionsFileMemoryBuffer(_workspaceClient.Agent.Id, docOptionsRef, bufferGCHandle.Value.AddrOfPinnedObject(), buffer.Length, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the document.
                success = NativeMethods.WorkerOpenDocument(_workspaceClient.Agent.Id, ref this.docInfoRef, docOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                // The password is kept only after the open succeeded; GetSecurity later hands it
                // to the Security object.
                this._openPassword = options.Password;
            }
            finally
            {
                if (docOptionsRef != 0)
                {
                    NativeMethods.WorkerReleaseDocumentOptions(_workspaceClient.Agent.Id, docOptionsRef, err);
                }
                TryFreeNullableGCHandle(bufferGCHandle);
            }
        }

        /// <summary>
        /// Opens a PDF document from a global memory handle.
        /// </summary>
        /// <param name="pdfXpress">The owning PdfXpress instance.</param>
        /// <param name="options">The options to open the document with.</param>
        /// <param name="globalHandle">A global handle holding the PDF document.</param>
        public Document(PdfXpress pdfXpress, OpenOptions options, IntPtr globalHandle)
        {
            if (pdfXpress == null)
                throw new ArgumentNullException("pdfXpress");
            if (options == null)
                throw new ArgumentNullException("options");
            // GlobalSize returns 0 for an invalid handle, so a bad or empty handle is rejected
            // before any native work.
            if (GlobalSize(globalHandle) == 0)
            {
                string message = this.stringResources.GetString("invalidGlobalHandleFormatString", CultureInfo.CurrentUICulture);
                throw new ArgumentException(message, "globalHandle");
            }

            _pdfXpress = pdfXpress;
            _workspaceClient = new DefaultWorkspaceClient(pdfXpress.WorkspaceAgent);
            WorkerErrorInfo err = new WorkerErrorInfo();
            int docOptionsRef = 0;
            try
            {
                //Create document options.
                bool success = NativeMethods.WorkerCreateDocumentOptions(_workspaceClient.Agent.Id, ref docOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                success = NativeMethods.WorkerSetDocumentOptionsFilename(_workspaceClient.Agent.Id, docOptionsRef, options.Filename, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetDocumentOptionsPassword(_workspaceClient.Agent.Id, docOptionsRef, options.Password, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetDocumentOptionsOpenRepair(_workspaceClient.Agent.Id, docOptionsRef, options.Repair, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open from the global handle.
                success = NativeMethods.WorkerSetDocumentOptionsFileStorageMode(_workspaceClient.Agent.Id, docOptionsRef, NativeMethods.WorkerFileStorageMode.handle, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetDocumentOptionsFileMemoryHandle(_workspaceClient.Agent.Id, docOptionsRef, globalHandle, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the document.
                success = NativeMethods.WorkerOpenDocument(_workspaceClient.Agent.Id, ref this.docInfoRef, docOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                this._openPassword = options.Password;
            }
            finally
            {
                if (docOptionsRef != 0)
                {
                    NativeMethods.WorkerReleaseDocumentOptions(_workspaceClient.Agent.Id, docOptionsRef, err);
                }
            }
        }

        /// <summary>
        /// Creates a new, empty PDF document.
        /// </summary>
        /// <param name="pdfxpress">The owning PdfXpress instance.</param>
        public Document(PdfXpress pdfxpress)
        {
            // A new document has no filename, so filenameOpened stays null.
            _pdfXpress = pdfxpress;
            _workspaceClient = new DefaultWorkspaceClient(pdfxpress.WorkspaceAgent);
            WorkerErrorInfo err = new WorkerErrorInfo();
            int docOptionsRef = 0;
            try
            {
                //Create document options.
                bool success = NativeMethods.WorkerCreateDocumentOptions(_workspaceClient.Agent.Id, ref docOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the document.
                success = NativeMethods.WorkerCreateDocument(_workspaceClient.Agent.Id, ref this.docInfoRef, docOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                // The release runs even when options creation failed and the reference is still 0.
                NativeMethods.WorkerReleaseDocumentOptions(_workspaceClient.Agent.Id, docOptionsRef, err);
            }
        }

        /// <summary>
        /// filenameOpened is set before the existence check. File.Exists returns false for a null,
        /// empty or inaccessible path, so those also end in FileNotFoundException.
        /// </summary>
        private void baseConstructor(PdfXpress pdfXpress, OpenOptions options)
        {
            this.filenameOpened = options.Filename;
            _pdfXpress = pdfXpress;
            _workspaceClient = new DefaultWorkspaceClient(pdfXpress.WorkspaceAgent);

            if (!File.Exists(options.Filename))
                throw new FileNotFoundException(this.stringResources.GetString("fileDoesNotExist", CultureInfo.CurrentUICulture));

            WorkerErrorInfo err = new WorkerErrorInfo();
            int docOptionsRef = 0;
            try
            {
                //Create document options.
                bool success = NativeMethods.WorkerCreateDocumentOptions(_workspaceClient.Agent.Id, ref docOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                success = NativeMethods.WorkerSetDocumentOptionsFilename(_workspaceClient.Agent.Id, docOptionsRef, options.Filename, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetDocumentOptionsPassword(_workspaceClient.Agent.Id, docOptionsRef, options.Password, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetDocumentOptionsOpenRepair(_workspaceClient.Agent.Id, docOptionsRef, options.Repair, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the document.
                success = NativeMethods.WorkerOpenDocument(_workspaceClient.Agent.Id, ref this.docInfoRef, docOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                this._openPassword = options.Password;
            }
            finally
            {
                NativeMethods.WorkerReleaseDocumentOptions(_workspaceClient.Agent.Id, docOptionsRef, err);
            }
        }

        /// <summary>
        /// This property exposes the document ID hosted by this class.
        /// </summary>
        internal int DocumentId
        {
            // Other documents read this when they use this one as a source for inserted pages or
            // watermarks.
            get
            {
                return this.docInfoRef;
            }
        }

        /// <summary>
        /// The teeny, tiny Destructor!!!
        /// </summary>
        ~Document()
        {
            // The finalizer releases only native references; see Dispose(bool).
            Dispose(false);
        }

        /// <summary>
        /// Returns the SDK version number in a friendly form.
        /// </summary>
        public string Version
        {
            get
            {
                WorkerErrorInfo err = new WorkerErrorInfo();
                string version = null;
                int verRef = 0;
                try
                {
                    IntPtr text = IntPtr.Zero;
                    //Create the version info.
                    bool success = NativeMethods.WorkerCreateDocumentVersionInfo(_workspaceClient.Agent.Id, ref verRef, err, IntPtr.Zero);
                    //Get the version text.
                    success = NativeMethods.WorkerGetDocumentVersion(_workspaceClient.Agent.Id, this.docInfoRef, verRef, ref text, err, IntPtr.Zero);
                    version = Marshal.PtrToStringAnsi(text);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                finally
                {
                    // The version info is released even when reading the text failed.
                    NativeMethods.WorkerReleaseDocumentVersionInfo(_workspaceClient.Agent.Id, verRef, err, IntPtr.Zero);
                }
                return version;
            }
        }

        /// <summary>
        /// This property returns whether or not this PDF file represents a PDF portfolio.
        /// </summary>
        public bool IsPortfolio
        {
            get
            {
                WorkerErrorInfo err = new WorkerErrorInfo();
                bool portfolio = false;
                //Get the portfolio status of this document.
                bool success = NativeMethods.WorkerIsDocumentAPortfolio(_workspaceClient.Agent.Id, this.docInfoRef, ref portfolio, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                return portfolio;
            }
        }

        #region Annotation and Hyperlink APIs
        /// <summary>
        /// This method returns the number of hyperlinks on a page in this document.
        /// </summary>
        /// <param name="pageNumber">The page number to retrieve the hyperlink count from (0 - GetPageCount()-1)</param>
        /// <returns>Returns the number of hyperlinks on a page in this document</returns>
        public int GetHyperlinkCount(int pageNumber)
        {
            // This create-options, open-page, query, release-in-finally sequence recurs in most
            // page methods. References start at 0, so the finally also runs when creation failed
            // early.
            WorkerErrorInfo err = new WorkerErrorInfo();
            int count = 0;
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            try
            {
                //Create page options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get the number of hyperlinks.
                success = NativeMethods.WorkerGetHyperlinkCount(_workspaceClient.Agent.Id, pageInfoRef, ref count, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
            }
            return count;
        }

        /// <summary>
        /// This method returns a copy of the hyperlink at the specified page and hyperlink number.
        /// </summary>
        /// <param name="pageNumber">The page number to retrieve the hyperlink from (0 - GetPageCount()-1)</param>
        /// <param name="hyperlinkIndex">The hyperlink number to retrieve from the page (0 - GetHyperlinkCount()-1)</param>
        /// <returns>Returns a copy of the hyperlink at the specified page and hyperlink number</returns>
        public Hyperlink GetHyperlink(int pageNumber, int hyperlinkIndex)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int hyperlinkRef = 0;
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            IntPtr uriString = IntPtr.Zero;
            float left = 0;
            float top = 0;
            float right = 0;
            float bottom = 0;
            Hyperlink link = null;
            try
            {
                //Create page options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Retrieves the hyperlink at a given index.
                success = NativeMethods.WorkerGetHyperlinkByIndex(_workspaceClient.Agent.Id, pageInfoRef, ref hyperlinkRef, hyperlinkIndex, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get the URI of the hyperlink.
                success = NativeMethods.WorkerGetHyperlinkURI(_workspaceClient.Agent.Id, hyperlinkRef, ref uriString, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Copy URI.
                string uri = null;
                uri = Marshal.PtrToStringAnsi(uriString);

                //Get Left of the hyperlink.
                success = NativeMethods.WorkerGetHyperlinkBoundingBoxLeft(_workspaceClient.Agent.Id, hyperlinkRef, ref left, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get Top of the hyperlink.
                success = NativeMethods.WorkerGetHyperlinkBoundingBoxTop(_workspaceClient.Agent.Id, hyperlinkRef, ref top, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get Right of the hyperlink.
                success = NativeMethods.WorkerGetHyperlinkBoundingBoxRight(_workspaceClient.Agent.Id, hyperlinkRef, ref right, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get Bottom of the hyperlink.
                success = NativeMethods.WorkerGetHyperlinkBoundingBoxBottom(_workspaceClient.Agent.Id, hyperlinkRef, ref bottom, err, IntPtr.Zero);
                // The RectangleF built below stores the PDF bottom edge as its Y, so its Top
                // property holds the PDF bottom and its Bottom property holds the PDF top. For
                // example, left 10, bottom 20, right 110 and top 70 give RectangleF(10, 20, 100,
                // 50), whose Top is 20 and Bottom is 70.
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create a hyperlink to return.
                link = new Hyperlink(_workspaceClient.Agent, hyperlinkRef, this.docInfoRef, uri, new RectangleF(left, bottom, right - left, top - bottom));
            }
            finally
            {
                // hyperlinkRef is not released here; it goes to the returned Hyperlink.
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
            }
            return link;
        }

        /// <summary>
        /// This method deletes the specified hyperlink, at a given page and hyperlink index.
        /// </summary>
        /// <param name="pageNumber">The page number to delete the hyperlink from (0 - GetPageCount()-1)</param>
        /// <param name="hyperlinkIndex">The hyperlink number to delete from the page (0 - GetHyperlinkCount()-1)</param>
        public void DeleteHyperlink(int pageNumber, int hyperlinkIndex)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            try
            {
                //Create page options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Deletes the hyperlink at a given index.
                success = NativeMethods.WorkerDeleteHyperlink(_workspaceClient.Agent.Id, pageInfoRef, hyperlinkIndex, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
            }
        }

        /// <summary>
        /// This methods adds a hyperlink to a page in the document.
        /// </summary>
        /// <param name="pageNumber">The page number to put the hyperlink on (0 - GetPageCount()-1).</param>
        /// <param name="hyperlink">The hyperlink to add to the page.</param>
        public void AddHyperlink(int pageNumber, Hyperlink hyperlink)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int hyperlinkRef = 0;
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            IntPtr uriString = IntPtr.Zero;
            try
            {
                //Create a hyperlink reference.
                bool success = NativeMethods.WorkerCreateHyperlinkInfo(_workspaceClient.Agent.Id, ref hyperlinkRef, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create page options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Copy the URI of the hyperlink.
                uriString = Marshal.StringToHGlobalAnsi(hyperlink.URI);

                //Set the new URI of the hyperlink.
                success = NativeMethods.WorkerSetNewHyperlinkURI(_workspaceClient.Agent.Id, hyperlinkRef, uriString, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the new Left bounding box of the hyperlink.
                success = NativeMethods.WorkerSetNewHyperlinkBoundingBoxLeft(_workspaceClient.Agent.Id, hyperlinkRef, hyperlink.BoundingBox.Left, err, IntPtr.Zero);
                // The Top setter below receives BoundingBox.Bottom and the Bottom setter receives
                // BoundingBox.Top. This mirrors the RectangleF that GetHyperlink builds, so a
                // rectangle read from one link and passed back here keeps the same PDF edges.
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the new Top bounding box of the hyperlink.
                success = NativeMethods.WorkerSetNewHyperlinkBoundingBoxTop(_workspaceClient.Agent.Id, hyperlinkRef, hyperlink.BoundingBox.Bottom, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the new Right bounding box of the hyperlink.
                success = NativeMethods.WorkerSetNewHyperlinkBoundingBoxRight(_workspaceClient.Agent.Id, hyperlinkRef, hyperlink.BoundingBox.Right, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the new Bottom bounding box of the hyperlink.
                success = NativeMethods.WorkerSetNewHyperlinkBoundingBoxBottom(_workspaceClient.Agent.Id, hyperlinkRef, hyperlink.BoundingBox.Top, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the hyperlink.
                success = NativeMethods.WorkerAddHyperlink(_workspaceClient.Agent.Id, pageInfoRef, hyperlinkRef, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                // Unlike GetHyperlink, the hyperlink info is released here once it has been added
                // to the page.
                NativeMethods.WorkerReleaseHyperlinkInfo(_workspaceClient.Agent.Id, hyperlinkRef, err, IntPtr.Zero);
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
            }
        }
        #endregion

        #region Attachment APIs
        /// <summary>
        /// This method returns the number of attachments that this document has.
        /// </summary>
        /// <returns>number of attachments in this document</returns>
        public int GetAttachmentCount()
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int count = 0;

            //Release old attachment info.
            bool success = NativeMethods.WorkerReleaseAttachmentsInfo(_workspaceClient.Agent.Id, this.attachmentsInfoRef, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);
            if (success)
                this.attachmentsInfoRef = 0;

            //Get the attachment count.
            success = NativeMethods.WorkerGetAttachmentCount(_workspaceClient.Agent.Id, this.docInfoRef, ref this.attachmentsInfoRef, ref count, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);
            return count;
        }

        /// <summary>
        /// Retrieves a copy of the specified attachment from this document.
        /// </summary>
        /// <param name="attachmentIndex">The index of the attachment to retrieve (0 - GetAttachmentCount()-1).</param>
        /// <returns>A copy of the specified attachment from this document.</returns>
        public PdfDocumentAttachment GetAttachment(int attachmentIndex)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int attachmentInfoRef = 0;
            IntPtr fileNameString = IntPtr.Zero;
            IntPtr mimeTypeString = IntPtr.Zero;
            IntPtr descriptionString = IntPtr.Zero;
            bool isCompressed = false;
            int decompressedFileSize = 0;
            IntPtr creationDateString = IntPtr.Zero;
            IntPtr modDateString = IntPtr.Zero;
            IntPtr checkSumString = IntPtr.Zero;
            IntPtr dataIntPtr = IntPtr.Zero;
            // Indices refer to the snapshot in attachmentsInfoRef. When none exists yet, the check
            // below takes one first.
            int dataSize = 0;

            //Check to see if we don't have the attachments info.
            if (this.attachmentsInfoRef == 0) GetAttachmentCount();

            //Retrieves a copy of an attachment at the given index.
            bool success = NativeMethods.WorkerGetAttachmentByIndex(_workspaceClient.Agent.Id, this.docInfoRef, this.attachmentsInfoRef, ref attachmentInfoRef, attachmentIndex, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Copy the file name of the attachment.
            success = NativeMethods.WorkerGetAttachmentName(_workspaceClient.Agent.Id, attachmentInfoRef, ref fileNameString, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);
            string fileName = null;
            fileName = Marshal.PtrToStringAnsi(fileNameString);

            //Copy the MIME type of the attachment.
            success = NativeMethods.WorkerGetAttachmentMIMEType(_workspaceClient.Agent.Id, attachmentInfoRef, ref mimeTypeString, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);
            string mimeType = null;
            mimeType = Marshal.PtrToStringAnsi(mimeTypeString);

            //Copy the description of the attachment.
            success = NativeMethods.WorkerGetAttachmentDescription(_workspaceClient.Agent.Id, attachmentInfoRef, ref descriptionString, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);
            string description = null;
            description = Marshal.PtrToStringAnsi(descriptionString);

            //Check if the attachment is compressed.
            success = NativeMethods.WorkerGetAttachmentCompress(_workspaceClient.Agent.Id, attachmentInfoRef, ref isCompressed, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Copy the uncompressed file size of the attachment.
            success = NativeMethods.WorkerGetAttachmentCompressedSize(_workspaceClient.Agent.Id, attachmentInfoRef, ref decompressedFileSize, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Copy the creation date of the attachment.
            success = NativeMethods.WorkerGetAttachmentCreationDate(_workspaceClient.Agent.Id, attachmentInfoRef, ref creationDateString, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);
            string creationDate = null;
            creationDate = Marshal.PtrToStringAnsi(creationDateString);

            //Copy the modification date of the attachment.
            success = NativeMethods.WorkerGetAttachmentModificationDate(_workspaceClient.Agent.Id, attachmentInfoRef, ref modDateString, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);
            string modDate = null;
            modDate = Marshal.PtrToStringAnsi(modDateString);

            //Copy the checksum of the attachment.
            success = NativeMethods.WorkerGetAttachmentCheckSum(_workspaceClient.Agent.Id, attachmentInfoRef, ref checkSumString, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);
            string checkSum = null;
            checkSum = Marshal.PtrToStringAnsi(checkSumString);

            //Retrieves a copy of the attachment's data.
            success = NativeMethods.WorkerGetAttachmentData(_workspaceClient.Agent.Id, attachmentInfoRef, ref dataIntPtr, ref dataSize, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            // A dataSize of 0 gives an empty array. The bytes are copied out because the pointer
            // belongs to the native attachment info.
            byte[] data = new byte[dataSize];
            Marshal.Copy(dataIntPtr, data, 0, dataSize);

            //Create a copy of the attachment to return.
            PdfDocumentAttachment attachment = new PdfDocumentAttachment(_workspaceClient.Agent, attachmentInfoRef, data, fileName, mimeType, description, decompressedFileSize, creationDate, modDate, checkSum, isCompressed);
            // attachmentInfoRef goes to the returned attachment and is not released here.
            return attachment;
        }

        /// <summary>
        /// This method deletes the attachment at the specified index.
        /// </summary>
        /// <param name="attachmentIndex">The index of the attachment to delete (0 - GetAttachmentCount()-1)</param>
        public void DeleteAttachment(int attachmentIndex)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();

            //Check to see if we already have attachments.
            if (this.attachmentsInfoRef == 0)
                this.GetAttachmentCount();

            // The snapshot is not refreshed after a delete; the next GetAttachmentCount call
            // replaces it.
            bool success = NativeMethods.WorkerDeleteAttachment(_workspaceClient.Agent.Id, this.docInfoRef, this.attachmentsInfoRef, attachmentIndex, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);
        }

        /// <summary>
        /// This methods adds a new attachment to the document.
        /// </summary>
        /// <param name="attachment">The attachment to add to the document.</param>
        public void AddAttachment(PdfDocumentAttachment attachment)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int attachmentInfoRef = 0;
            IntPtr fileName = IntPtr.Zero;
            IntPtr mimeType = IntPtr.Zero;
            IntPtr description = IntPtr.Zero;
            IntPtr creationDate = IntPtr.Zero;
            IntPtr modificationDate = IntPtr.Zero;
            IntPtr checkSum = IntPtr.Zero;
            IntPtr fileData = IntPtr.Zero;
            // FileData is checked before any native or unmanaged allocation, so on that error the
            // finally frees only zero pointers. FreeHGlobal(IntPtr.Zero) does nothing, and
            // StringToHGlobalAnsi returns IntPtr.Zero for a null string, so null names, dates and
            // the rest are passed as zero pointers.
            try
            {
                //Set the file data of the attachment.
                if (attachment.FileData == null)
                    throw new ArgumentException("The FileData property of the attachment parameter must not be null.");

                //Create attachment info reference.
                bool success = NativeMethods.WorkerCreateAttachmentInfo(_workspaceClient.Agent.Id, ref attachmentInfoRef, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the new file name of the attachment.
                fileName = Marshal.StringToHGlobalAnsi(attachment.Name);
                success = NativeMethods.WorkerSetNewAttachmentName(_workspaceClient.Agent.Id, attachmentInfoRef, fileName, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the new MIME type of the attachment.
                mimeType = Marshal.StringToHGlobalAnsi(attachment.MIMEType);
                success = NativeMethods.WorkerSetNewAttachmentMIMEType(_workspaceClient.Agent.Id, attachmentInfoRef, mimeType, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the new description of the attachment.
                description = Marshal.StringToHGlobalAnsi(attachment.Description);
                success = NativeMethods.WorkerSetNewAttachmentDescription(_workspaceClient.Agent.Id, attachmentInfoRef, description, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set whether or not the new attachment should be compressed.
                success = NativeMethods.WorkerSetNewAttachmentCompress(_workspaceClient.Agent.Id, attachmentInfoRef, attachment.Compress, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the new creation date of the attachment.
                creationDate = Marshal.StringToHGlobalAnsi(attachment.CreationDate);
                success = NativeMethods.WorkerSetNewAttachmentCreationDate(_workspaceClient.Agent.Id, attachmentInfoRef, creationDate, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the new modification date of the attachment.
                modificationDate = Marshal.StringToHGlobalAnsi(attachment.ModificationDate);
                success = NativeMethods.WorkerSetNewAttachmentModificationDate(_workspaceClient.Agent.Id, attachmentInfoRef, modificationDate, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the new check sum of the attachment.
                checkSum = Marshal.StringToHGlobalAnsi(attachment.CheckSum);
                success = NativeMethods.WorkerSetNewAttachmentCheckSum(_workspaceClient.Agent.Id, attachmentInfoRef, checkSum, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Sets a copy of new attachment data.
                fileData = Marshal.AllocHGlobal(attachment.FileData.Length);
                // The unmanaged block is exactly FileData.Length bytes, and that same length is
                // passed to the native call.
                Marshal.Copy(attachment.FileData, 0, fileData, attachment.FileData.Length);
                success = NativeMethods.WorkerSetNewAttachmentData(_workspaceClient.Agent.Id, attachmentInfoRef, ref fileData, attachment.FileData.Length, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Add the attachment.
                success = NativeMethods.WorkerAddAttachment(_workspaceClient.Agent.Id, this.docInfoRef, attachmentInfoRef, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                Marshal.FreeHGlobal(fileName);
                Marshal.FreeHGlobal(mimeType);
                Marshal.FreeHGlobal(description);
                Marshal.FreeHGlobal(creationDate);
                Marshal.FreeHGlobal(modificationDate);
                Marshal.FreeHGlobal(checkSum);
                Marshal.FreeHGlobal(fileData);
                NativeMethods.WorkerReleaseAttachmentInfo(_workspaceClient.Agent.Id, attachmentInfoRef, err, IntPtr.Zero);
            }
        }
        #endregion

        #region Image APIs
        /// <summary>
        /// Extracts the embedded images from a particular page.
        /// </summary>
        /// <param name="pageNumber">The page number to extract the images from (0 - GetPageCount()-1)</param>
        /// <param name="options">Optional settings that affect the extract process.</param>
        /// <returns>Returns the number of images extracted from a given page in this document</returns>
        public int ExtractImages(int pageNumber, ExtractImageOptions options)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int extractImageOptsRef = 0;
            int extractedImageCount = 0;
            try
            {
                //Check to see if we already have extracted images, if so release them.
                bool success = NativeMethods.WorkerReleaseExtractedImagesInfo(_workspaceClient.Agent.Id, this.extractedImagesInfoRef, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                // Each extraction produces a new info reference, so the previous one is released
                // before extracting again.
                if (success)
                    this.extractedImagesInfoRef = 0;

                //Creates a page options object.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Opens a page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Creates a options to use when extracting images.
                success = NativeMethods.WorkerCreateExtractImageOptions(_workspaceClient.Agent.Id, ref extractImageOptsRef, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set IncludeMasks
                success = NativeMethods.WorkerSetExtractImageOptionsIncludeMasks(_workspaceClient.Agent.Id, extractImageOptsRef, options.IncludeMasks, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set IncludeImagesFromForms
                success = NativeMethods.WorkerSetExtractImageOptionsIncludeImagesFromForms(_workspaceClient.Agent.Id, extractImageOptsRef, options.IncludeImagesFromForms, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Extracts the images and returns a reference.
                success = NativeMethods.WorkerExtractImages(_workspaceClient.Agent.Id, pageInfoRef, extractImageOptsRef, ref this.extractedImagesInfoRef, ref extractedImageCount, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseExtractImageOptions(_workspaceClient.Agent.Id, extractImageOptsRef, err, IntPtr.Zero);
            }

            // The count is recorded only when extraction returns normally. GetExtractedImage
            // passes it, together with extractedImagesInfoRef, to the native lookup.
            this.extractedImagesCount = extractedImageCount;
            return extractedImageCount;
        }

        /// <summary>
        /// Converts from a C DLL extract image info, to an SDK PdfImage.
        /// </summary>
        /// <param name="extractImageInfoRef">The Extracted Image info reference to convert from.</param>
        /// <returns>Extracted image converted to a PdfImage.</returns>
        private PdfImage GetExtractedImage(int extractImageInfoRef)
        {
            // Every pointer read here belongs to extractImageInfoRef, which the caller releases
            // afterwards. The colour space and pixel bytes are therefore copied into managed
            // memory before returning.
            WorkerErrorInfo err = new WorkerErrorInfo();
            int bitsPerComponent = 0;
            int bitsPerPixel = 0;
            double rotation = 0;
            int width = 0;
            int height = 0;
            double resolutionX = 0;
            double resolutionY = 0;
            bool horizontalMirror = false;
            bool verticalMirror = false;
            IntPtr colorSpaceText = IntPtr.Zero;
            bool isMask = false;
            IntPtr imageDataBuffer = IntPtr.Zero;
            int imageDataSize = 0;
            int dataSize = 0;
            PdfImage quasarImage = null;

            //Copies the bits per component of an image.
            bool success = NativeMethods.WorkerGetExtractedImageBitsPerComponent(_workspaceClient.Agent.Id, extractImageInfoRef, ref bitsPerComponent, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Copies the bits per pixel of the extracted image.
            success = NativeMethods.WorkerGetExtractedImageBitsPerPixel(_workspaceClient.Agent.Id, extractImageInfoRef, ref bitsPerPixel, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Copies the rotation (in degrees) of the extracted image.
            success = NativeMethods.WorkerGetExtractedImageRotation(_workspaceClient.Agent.Id, extractImageInfoRef, ref rotation, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Copies the width of the extracted image.
            success = NativeMethods.WorkerGetExtractedImageWidth(_workspaceClient.Agent.Id, extractImageInfoRef, ref width, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Copies the height of the extracted image.
            success = NativeMethods.WorkerGetExtractedImageHeight(_workspaceClient.Agent.Id, extractImageInfoRef, ref height, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Copies the X resolution of the extracted image.
            success = NativeMethods.WorkerGetExtractedImageResolutionX(_workspaceClient.Agent.Id, extractImageInfoRef, ref resolutionX, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Copies the Y resolution of the extracted image.
            success = NativeMethods.WorkerGetExtractedImageResolutionY(_workspaceClient.Agent.Id, extractImageInfoRef, ref resolutionY, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Gets whether the mirror horizontal flag is set of the extracted image.
            success = NativeMethods.WorkerGetExtractedImageHorizontalMirror(_workspaceClient.Agent.Id, extractImageInfoRef, ref horizontalMirror, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Gets whether the mirror vertical flag is set of the extracted image.
            success = NativeMethods.WorkerGetExtractedImageVerticalMirror(_workspaceClient.Agent.Id, extractImageInfoRef, ref verticalMirror, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Gets whether the extracted image is being used as a mask.
            success = NativeMethods.WorkerGetExtractedImageIsMask(_workspaceClient.Agent.Id, extractImageInfoRef, ref isMask, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Gets a buffer that contains the color space of the extracted image.
            success = NativeMethods.WorkerGetExtractedImageColorSpace(_workspaceClient.Agent.Id, extractImageInfoRef, ref colorSpaceText, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Gets a reference to the extracted image data.
            success = NativeMethods.WorkerGetExtractedImageBitmapData(_workspaceClient.Agent.Id, extractImageInfoRef, ref imageDataBuffer, ref imageDataSize, ref dataSize, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Copy the colorspace from the unmanaged memory to a managed buffer.
            string colorSpace = null;
            colorSpace = Marshal.PtrToStringAnsi(colorSpaceText);

            //Copy the extracted image data from the unmanaged memory to a managed buffer.
            byte[] imageData = new byte[imageDataSize];
            Marshal.Copy(imageDataBuffer, imageData, 0, imageDataSize);
            quasarImage = new PdfImage(horizontalMirror, verticalMirror, rotation, width, height, resolutionX, resolutionY, bitsPerComponent, bitsPerPixel, colorSpace, isMask, imageData);
            return quasarImage;
        }

        /// <summary>
        /// This method retrieves an image extracted from a page by index.
        /// </summary>
        /// <param name="pageNumber">The page number to retrieve from in this document (0 - GetPageCount()-1).</param>
        /// <param name="imageIndex">The index of the extracted image to retrieve (must be less then the value returns by ExtractImages()).</param>
        /// <returns>Returns an image extracted from a page by index.</returns>
        /// <example>
        /// 	<code>
        ///         using (PdfXpress pdfx = new PdfXpress())
        ///         {
        ///             //Open a document
        ///             pdfx.Documents.OpenDocument("pdf13.pdf");
        ///             
        ///             //Extract the images from the first page.
        ///             int extractedImageCount = pdfx.Documents[0].ExtractImages(0, new ExtractImageOptions());
        ///             
        ///             for (int count = 0; count < extractedImageCount; ++count)
        ///             {
        ///                 //Get the extracted images.
        ///                 PdfImage image = pdfx.Documents[0].GetExtractedImage(0, count);
        ///                 
        ///                 //Convert raw format extracted image to HDIB.
        ///                 Console.WriteLine("PdfImage # " + count + ":");
        ///                 Console.WriteLine("images size:" + image.Width +"x"+image.Height);
        ///             }   
        ///         }
        /// 	</code>
        /// </example>
        public PdfImage GetExtractedImage(int pageNumber, int imageIndex)
        {
            // This depends on the last ExtractImages call, whose info reference and count are
            // passed to the lookup, so ExtractImages runs first for the same page. filenameOpened
            // is null for documents not opened from a file.
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int extractImageInfoRef = 0;
            PdfImage image = null;

            try
            {
                //Creates a page options object.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Opens a page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Retrieves an extracted image from a given index.
                success = NativeMethods.WorkerGetExtractedImageByIndex(_workspaceClient.Agent.Id, pageInfoRef, imageIndex, extractedImagesCount, ref extractImageInfoRef, this.extractedImagesInfoRef, filenameOpened, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                image = GetExtractedImage(extractImageInfoRef);
            }
            finally
            {
                NativeMethods.WorkerReleaseExtractedImageInfo(_workspaceClient.Agent.Id, extractImageInfoRef, err, IntPtr.Zero);
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
            }
            return image;
        }

        /// <summary>
        ///  This method extracts the embedded thumbnail from a particular page.
        /// </summary>
        /// <param name="pageNumber">The page number to extract the thumbnail from (0 - GetPageCount()-1).</param>
        /// <returns>Returns the thumbnail image, if one exists.</returns>
        public PdfImage ExtractThumbnail(int pageNumber)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int extractThumbInfoRef = 0;
            bool thumbExists = false;
            PdfImage thumbnail = null;
            try
            {
                //Creates a page options object.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Opens a page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                success = NativeMethods.WorkerExtractThumbnail(_workspaceClient.Agent.Id, pageInfoRef, ref extractThumbInfoRef, ref thumbExists, this.filenameOpened, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                // Without an embedded thumbnail this returns null rather than throwing.
                if (thumbExists)
                    thumbnail = GetExtractedImage(extractThumbInfoRef);
            }
            finally
            {
                NativeMethods.WorkerReleaseExtractedImageInfo(_workspaceClient.Agent.Id, extractThumbInfoRef, err, IntPtr.Zero);
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
            }
            return thumbnail;
        }
        #endregion

        #region Save and SaveToBuffer APIs
        /// <summary>
        /// Saves the contents of the Document object.  Either to the same file it was opened with, or to a new filename.
        /// </summary>
        /// <param name="options">An object containing various settings that affect the saving of the document.</param>
        public void Save(SaveOptions options)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int docOptions = 0;
            int compressOptionsRef = 0;
            try
            {
                //Creates a document options object.
                bool success = NativeMethods.WorkerCreateDocumentOptions(_workspaceClient.Agent.Id, ref docOptions, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Sets the destination filename.
                success = NativeMethods.WorkerSetDocumentOptionsFilename(_workspaceClient.Agent.Id, docOptions, options.Filename, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set if the file should be linearized.
                success = NativeMethods.WorkerSetDocumentOptionsSaveLinearize(_workspaceClient.Agent.Id, docOptions, options.Linearized, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set whether or not to the destination file should be overwritten.
                success = NativeMethods.WorkerSetDocumentOptionsSaveOverwrite(_workspaceClient.Agent.Id, docOptions, options.Overwrite, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Creates a compress options object.
                success = NativeMethods.WorkerCreateCompressOptions(_workspaceClient.Agent.Id, ref compressOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                // Compression settings are written only when CompressOptions is set and Compress
                // is true. Otherwise the freshly created compress options, left at their defaults,
                // are still passed to the save. Compress set to true with null CompressOptions
                // does not set the compress flag on the document options.
                if (options.CompressOptions != null && options.Compress)
                {
                    //Set whether or not to compress the document.
                    success = NativeMethods.WorkerSetDocumentOptionsSaveCompress(_workspaceClient.Agent.Id, docOptions, options.Compress, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the filename of the original file.
                    success = NativeMethods.WorkerSetCompressOptionsFilenameOpened(_workspaceClient.Agent.Id, compressOptionsRef, this.filenameOpened, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JPEG compression level.
                    success = NativeMethods.WorkerSetCompressOptionsJpegCompressionLevel(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.JpegImageCompression, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JBIG2 compression level.
                    success = NativeMethods.WorkerSetCompressOptionsJbig2CompressionLevel(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.Jbig2ImageCompression, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JPEG2000 compression level.
                    success = NativeMethods.WorkerSetCompressOptionsJPEG2000CompressionLevel(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.Jpeg2000ImageCompression, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JPEG2000 compression mode.
                    success = NativeMethods.WorkerSetCompressOptionsCompressWithJPEG2000(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.ColorAndGrayCompressionMode, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not images should be downsampled.
                    success = NativeMethods.WorkerSetCompressOptionsShouldDownSample(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.DownSampleImages, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not to remove all metadata from the PDF.
                    success = NativeMethods.WorkerSetCompressOptionsRemoveMetadata(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.RemoveMetadata, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not to unembed standard fonts.
                    success = NativeMethods.WorkerSetCompressOptionsShouldUnembedStandardFonts(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.UnembedStandardFonts, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not to remove thumbnails.
                    success = NativeMethods.WorkerSetCompressOptionsRemoveThumbnails(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.RemoveThumbnails, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }

                //Saves the document.
                success = NativeMethods.WorkerSaveDocument(_workspaceClient.Agent.Id, this.docInfoRef, docOptions, compressOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                // The pending add or remove flags are cleared only after the save succeeded,
                // because that is when the change has reached the output.
                if (_security != null)
                {
                    _security.WasAdded = false;
                    _security.WasRemoved = false;
                }
            }
            finally
            {
                NativeMethods.WorkerReleaseDocumentOptions(_workspaceClient.Agent.Id, docOptions, err);
                NativeMethods.WorkerReleaseCompressOptions(_workspaceClient.Agent.Id, compressOptionsRef, err);
            }
        }

        /// <summary>
        /// Saves the contents to an array in memory.
        /// </summary>
        /// <param name="options">An object containing various settings that affect the saving of the document.</param>
        /// <returns>Returns the result of the save operation as an array of bytes.</returns>
        public byte[] SaveToBuffer(SaveOptions options)
        {
            if (options == null)
                throw new ArgumentNullException("options");

            WorkerErrorInfo err = new WorkerErrorInfo();
            int docOptionsRef = 0;
            int saveDocInfoRef = 0;
            int compressOptionsRef = 0;
            try
            {
                bool success = false;

                //Create document options reference.
                success = NativeMethods.WorkerCreateDocumentOptions(_workspaceClient.Agent.Id, ref docOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the filename of the destination document.
                success = NativeMethods.WorkerSetDocumentOptionsFilename(_workspaceClient.Agent.Id, docOptionsRef, options.Filename, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set if the linearize flag setting in the destination document.
                success = NativeMethods.WorkerSetDocumentOptionsSaveLinearize(_workspaceClient.Agent.Id, docOptionsRef, options.Linearized, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set whether to overwrite the destination file.
                success = NativeMethods.WorkerSetDocumentOptionsSaveOverwrite(_workspaceClient.Agent.Id, docOptionsRef, options.Overwrite, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set file storage mode.
                success = NativeMethods.WorkerSetDocumentOptionsFileStorageMode(_workspaceClient.Agent.Id, docOptionsRef, NativeMethods.WorkerFileStorageMode.buffer, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create compress options reference.
                success = NativeMethods.WorkerCreateCompressOptions(_workspaceClient.Agent.Id, ref compressOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                if (options.CompressOptions != null && options.Compress)
                {
                    //Will the document should be compressed.
                    success = NativeMethods.WorkerSetDocumentOptionsSaveCompress(_workspaceClient.Agent.Id, docOptionsRef, options.Compress, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the origional filename.
                    success = NativeMethods.WorkerSetCompressOptionsFilenameOpened(_workspaceClient.Agent.Id, compressOptionsRef, filenameOpened, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JPEG compression level.
                    success = NativeMethods.WorkerSetCompressOptionsJpegCompressionLevel(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.JpegImageCompression, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JBIG2 compression level.
                    success = NativeMethods.WorkerSetCompressOptionsJbig2CompressionLevel(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.Jbig2ImageCompression, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JPEG2000 compression level.
                    success = NativeMethods.WorkerSetCompressOptionsJPEG2000CompressionLevel(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.Jpeg2000ImageCompression, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JPEG2000 compression mode.
                    success = NativeMethods.WorkerSetCompressOptionsCompressWithJPEG2000(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.ColorAndGrayCompressionMode, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not to downsample images.
                    success = NativeMethods.WorkerSetCompressOptionsShouldDownSample(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.DownSampleImages, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not to remove all metadata from the file.
                    success = NativeMethods.WorkerSetCompressOptionsRemoveMetadata(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.RemoveMetadata, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not to unembed standard fonts.
                    success = NativeMethods.WorkerSetCompressOptionsShouldUnembedStandardFonts(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.UnembedStandardFonts, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not to remove thumbnails.
                    success = NativeMethods.WorkerSetCompressOptionsRemoveThumbnails(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.RemoveThumbnails, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }

                //Save document using options.
                success = NativeMethods.WorkerSaveDocumentEx(_workspaceClient.Agent.Id, this.docInfoRef, docOptionsRef, compressOptionsRef, ref saveDocInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the file in memory.
                IntPtr saveBuffer;
                int saveBufferSize;
                success = NativeMethods.WorkerGetSaveDocumentInfoOutputMemoryBuffer(_workspaceClient.Agent.Id, saveDocInfoRef, out saveBuffer, out saveBufferSize, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Copy the buffer over.
                byte[] saveImageBuffer = new byte[saveBufferSize];
                // When the native call reports a zero pointer, the method returns a zero-filled
                // array of the reported size.
                if ((saveImageBuffer != null) && (IntPtr.Zero != saveBuffer) && (saveImageBuffer.Length == saveBufferSize))
                {
                    Marshal.Copy(saveBuffer, saveImageBuffer, 0, saveBufferSize);
                }

                if (this._security != null)
                {
                    this._security.WasAdded = false;
                    this._security.WasRemoved = false;
                }

                return saveImageBuffer;
            }
            finally
            {
                // Each release is guarded by a nonzero reference, so a failure early in the try
                // releases only what was actually created.
                if (docOptionsRef != 0)
                {
                    NativeMethods.WorkerReleaseDocumentOptions(_workspaceClient.Agent.Id, docOptionsRef, err);
                }
                if (saveDocInfoRef != 0)
                {
                    //Release save document info.
                    NativeMethods.WorkerReleaseSaveDocumentInfo(_workspaceClient.Agent.Id, saveDocInfoRef, err);
                }
                if (compressOptionsRef != 0)
                {
                    //Release compress options.
                    NativeMethods.WorkerReleaseCompressOptions(_workspaceClient.Agent.Id, compressOptionsRef, err);
                }
            }
        }
        #endregion

        #region SaveToHandle APIs
        /// <summary>
        ///  Saves the contents to an a global handle in memory.
        /// </summary>
        /// <param name="options">An object containing various settings that affect the saving of the document.</param>
        /// <returns>Global handle to saved file, if successful</returns>
        public IntPtr SaveToHandle(SaveOptions options)
        {
            if (options == null)
                throw new ArgumentNullException("options");

            WorkerErrorInfo err = new WorkerErrorInfo();
            int docOptionsRef = 0;
            int saveDocInfoRef = 0;
            int compressOptionsRef = 0;
            try
            {
                bool success = false;

                //Create document options reference.
                success = NativeMethods.WorkerCreateDocumentOptions(_workspaceClient.Agent.Id, ref docOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the filename of the destination document.
                success = NativeMethods.WorkerSetDocumentOptionsFilename(_workspaceClient.Agent.Id, docOptionsRef, options.Filename, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set if the linearize flag setting in the destination document.
                success = NativeMethods.WorkerSetDocumentOptionsSaveLinearize(_workspaceClient.Agent.Id, docOptionsRef, options.Linearized, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set whether to overwrite the destination file.
                success = NativeMethods.WorkerSetDocumentOptionsSaveOverwrite(_workspaceClient.Agent.Id, docOptionsRef, options.Overwrite, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set file storage mode.
                success = NativeMethods.WorkerSetDocumentOptionsFileStorageMode(_workspaceClient.Agent.Id, docOptionsRef, NativeMethods.WorkerFileStorageMode.handle, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create compress options reference.
                success = NativeMethods.WorkerCreateCompressOptions(_workspaceClient.Agent.Id, ref compressOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                if (options.CompressOptions != null && options.Compress)
                {
                    //Will the document should be compressed.
                    success = NativeMethods.WorkerSetDocumentOptionsSaveCompress(_workspaceClient.Agent.Id, docOptionsRef, options.Compress, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the origional filename.
                    success = NativeMethods.WorkerSetCompressOptionsFilenameOpened(_workspaceClient.Agent.Id, compressOptionsRef, filenameOpened, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JPEG compression level.
                    success = NativeMethods.WorkerSetCompressOptionsJpegCompressionLevel(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.JpegImageCompression, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JBIG2 compression level.
                    success = NativeMethods.WorkerSetCompressOptionsJbig2CompressionLevel(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.Jbig2ImageCompression, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JPEG2000 compression level.
                    success = NativeMethods.WorkerSetCompressOptionsJPEG2000CompressionLevel(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.Jpeg2000ImageCompression, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets the JPEG2000 compression mode.
                    success = NativeMethods.WorkerSetCompressOptionsCompressWithJPEG2000(_workspaceClient.Agent.Id, compressOptionsRef, (int)options.CompressOptions.ColorAndGrayCompressionMode, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not to downsample images.
                    success = NativeMethods.WorkerSetCompressOptionsShouldDownSample(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.DownSampleImages, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not to remove all metadata from the file.
                    success = NativeMethods.WorkerSetCompressOptionsRemoveMetadata(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.RemoveMetadata, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not to unembed standard fonts.
                    success = NativeMethods.WorkerSetCompressOptionsShouldUnembedStandardFonts(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.UnembedStandardFonts, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Sets whether or not to remove thumbnails.
                    success = NativeMethods.WorkerSetCompressOptionsRemoveThumbnails(_workspaceClient.Agent.Id, compressOptionsRef, options.CompressOptions.RemoveThumbnails, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }

                //Save document using options.
                success = NativeMethods.WorkerSaveDocumentEx(_workspaceClient.Agent.Id, this.docInfoRef, docOptionsRef, compressOptionsRef, ref saveDocInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get the output memory handle
                IntPtr saveHandle = IntPtr.Zero;
                success = NativeMethods.WorkerGetSaveDocumentInfoOutputMemoryHandle(_workspaceClient.Agent.Id, saveDocInfoRef, out saveHandle, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                if (_security != null)
                {
                    _security.WasAdded = false;
                    _security.WasRemoved = false;
                }

                // The handle is handed to the caller as is; this method neither copies nor frees
                // it.
                return saveHandle;
            }
            finally
            {
                if (docOptionsRef != 0)
                {
                    NativeMethods.WorkerReleaseDocumentOptions(_workspaceClient.Agent.Id, docOptionsRef, err);
                }
                if (saveDocInfoRef != 0)
                {
                    //Release save document info.
                    NativeMethods.WorkerReleaseSaveDocumentInfo(_workspaceClient.Agent.Id, saveDocInfoRef, err);
                }
                if (compressOptionsRef != 0)
                {
                    //Release compress options.
                    NativeMethods.WorkerReleaseCompressOptions(_workspaceClient.Agent.Id, compressOptionsRef, err);
                }
            }
        }
        #endregion

        /// <summary>
        /// The number of pages contained in the document (zero-indexed in other methods)
        /// </summary>
        public int PageCount
        {
            get
            {
                WorkerErrorInfo err = new WorkerErrorInfo();
                int pageCount = 0;

                //Gets the number of pages.
                bool success = NativeMethods.WorkerGetDocumentInfoPageCount(_workspaceClient.Agent.Id, this.docInfoRef, ref pageCount, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                return pageCount;
            }
        }

        /// <summary>
        /// Checks to see if this document is linearized.
        /// </summary>
        public bool Linearized
        {
            get
            {
                WorkerErrorInfo err = new WorkerErrorInfo();
                int linearizedValue = 0;

                //Copies the "linearize" flag value.
                bool success = NativeMethods.WorkerGetDocumentInfoLinearized(_workspaceClient.Agent.Id, this.docInfoRef, ref linearizedValue, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                // Any nonzero native value counts as linearized.
                return Convert.ToBoolean(linearizedValue);
            }
        }

        #region Page APIs
        /// <summary>
        /// This method creates a new page at the specified pageNumber in this document.
        /// </summary>
        /// <param name="pageNumber">The position to insert the newly created page.</param>
        /// <param name="options">Options when creating the page.</param>
        public void CreatePage(int pageNumber, PageOptions options)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pageOptions = 0;
            int pageInfo = 0;
            try
            {
                //Create page options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptions, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set media rectangle for page.
                success = NativeMethods.WorkerSetPageOptionsMediaRect(_workspaceClient.Agent.Id, pageOptions, options.MediaX, options.MediaY, options.MediaWidth, options.MediaHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set clip rectangle for page.
                success = NativeMethods.WorkerSetPageOptionsClipRect(_workspaceClient.Agent.Id, pageOptions, options.ClipX, options.ClipY, options.ClipWidth, options.ClipHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create a new page.
                success = NativeMethods.WorkerCreatePage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptions, ref pageInfo, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptions, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfo, err);
            }
        }

        /// <summary>
        /// This deletes the page at the specified pageNumber.
        /// </summary>
        /// <param name="pageNumber">The page number to delete from this document (0 - GetPageCount()-1).</param>
        public void DeletePage(int pageNumber)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            bool success = NativeMethods.WorkerDeletePage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, err);
            ErrorHandler.HandleErrorInfo(!success, err);
        }

        /// <summary>
        /// Retrieves a collection of pieces of information about a page.
        /// </summary>
        /// <param name="pageNumber">The page number to retrieve info from (0 - GetPageCount()-1).</param>
        /// <returns>An object containing the information for the requested page.</returns>
        public PageInfo GetInfo(int pageNumber)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pageOptions = 0;
            int pageInfo = 0;
            try
            {
                //Create page options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptions, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptions, ref pageInfo, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get page media rect.
                double mediaX = 0;
                double mediaY = 0;
                double mediaWidth = 0;
                double mediaHeight = 0;
                success = NativeMethods.WorkerGetPageInfoMediaRect(_workspaceClient.Agent.Id, pageInfo, ref mediaX, ref mediaY, ref mediaWidth, ref mediaHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get page clip rect.
                double clipX = 0;
                double clipY = 0;
                double clipWidth = 0;
                double clipHeight = 0;
                success = NativeMethods.WorkerGetPageInfoClipRect(_workspaceClient.Agent.Id, pageInfo, ref clipX, ref clipY, ref clipWidth, ref clipHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get page rotated state.
                RotateAngle rotated = RotateAngle.RotateOther;
                success = NativeMethods.WorkerGetPageInfoRotated(_workspaceClient.Agent.Id, pageInfo, ref rotated, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get user space resolution.
                double userSpaceResolution = 72.0;
                success = NativeMethods.WorkerGetPageInfoUserSpaceResolution(_workspaceClient.Agent.Id, pageInfo, ref userSpaceResolution, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                // The return sits inside the try; the finally releases the page after the PageInfo
                // has been built from copied values.
                return new PageInfo(mediaX, mediaY, mediaWidth, mediaHeight,
                                    clipX, clipY, clipWidth, clipHeight,
                                    rotated, userSpaceResolution);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptions, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfo, err);
            }
        }

        /// <summary>
        /// Retrieves a collection of pieces of information about a page, specifying the coordinate system the values should use.
        /// </summary>
        /// <param name="pageNumber">The page number to retrieve info from (0 - GetPageCount()-1).</param>
        /// <param name="coordinateSystem">The coordinate system to express the values in (RawMediaBox or RotatedCroppedUserSpace).</param>
        /// <returns>An object containing the information for the requested page.</returns>
        public PageInfo GetInfo(int pageNumber, PdfCoordinateSystem coordinateSystem)
        {
            //Only two coordinate systems are supported here.
            if (coordinateSystem != PdfCoordinateSystem.RawMediaBox &&
                coordinateSystem != PdfCoordinateSystem.RotatedCroppedUserSpace)
            {
                // The coordinate system is checked before any native work.
                string message = this.stringResources.GetString("expectedDocumentGetInfoCoordinateSystemMessage", CultureInfo.CurrentUICulture);
                throw new ArgumentException(message, "coordinateSystem");
            }

            WorkerErrorInfo err = new WorkerErrorInfo();
            int pageInfo = 0;
            try
            {
                //Open page.
                bool success = NativeMethods.WorkerOpenPageEx(
                    _workspaceClient.Agent.Id,
                    this.docInfoRef,
                    pageNumber,
                    coordinateSystem,
                    ref pageInfo,
                    err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get page media rect.
                double mediaX = 0;
                double mediaY = 0;
                double mediaWidth = 0;
                double mediaHeight = 0;
                success = NativeMethods.WorkerGetPageInfoMediaRect(_workspaceClient.Agent.Id, pageInfo, ref mediaX, ref mediaY, ref mediaWidth, ref mediaHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get page clip rect.
                double clipX = 0;
                double clipY = 0;
                double clipWidth = 0;
                double clipHeight = 0;
                success = NativeMethods.WorkerGetPageInfoClipRect(_workspaceClient.Agent.Id, pageInfo, ref clipX, ref clipY, ref clipWidth, ref clipHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get page rotated state.
                RotateAngle rotated = RotateAngle.RotateOther;
                success = NativeMethods.WorkerGetPageInfoRotated(_workspaceClient.Agent.Id, pageInfo, ref rotated, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get user space resolution.
                double userSpaceResolution = 72.0;
                success = NativeMethods.WorkerGetPageInfoUserSpaceResolution(_workspaceClient.Agent.Id, pageInfo, ref userSpaceResolution, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                return new PageInfo(mediaX, mediaY, mediaWidth, mediaHeight,
                                    clipX, clipY, clipWidth, clipHeight,
                                    rotated, userSpaceResolution);
            }
            finally
            {
                // WorkerOpenPageEx takes no page options, so only the page info needs releasing.
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfo, err);
            }
        }
        #endregion

        #region AddImage APIs
        /// <summary>
        /// This methods adds an image onto a page in the document.
        /// </summary>
        /// <param name="pageNumber">The page number to add the image to (0 - GetPageCount()-1).</param>
        /// <param name="destinationX">The document units for the horizontal position for the lower-left corner of the object.</param>
        /// <param name="destinationY">The document units for the vertical position for the lower-left corner of the object.</param>
        /// <param name="destinationWidth">The width of the object in document units. Can be positive or negative.</param>
        /// <param name="destinationHeight">The height of the object in document units. Can be positive or negative.</param>
        /// <param name="destinationFit">The image fit settings of the image being added.</param>
        /// <param name="imageDataInfo">The image data info of the image being added.</param>
        public void AddImage(int pageNumber, double destinationX, double destinationY,
            double destinationWidth, double destinationHeight, ImageFitSettings destinationFit, ImageDataInfo imageDataInfo)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int imagePlacementRef = 0;
            int imageDataRef = 0;
            int imageManipRef = 0;
            int pageOptionsRef = 0;
            int pageInfoRef = 0;
            // These stay null until a pin is taken, so the finally frees only the pins that were
            // actually allocated.
            GCHandle? imageDataGCHandle = null;
            GCHandle? paletteGCHandle = null;
            GCHandle? globals = null;
            try
            {
                // create image placement options
                bool success = NativeMethods.WorkerCreateImagePlacementOptions(_workspaceClient.Agent.Id, ref imagePlacementRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the Image Placement Options.
                success = NativeMethods.WorkerSetImagePlacementOptionsLocation(_workspaceClient.Agent.Id, imagePlacementRef, destinationX, destinationY, destinationWidth, destinationHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetImagePlacementOptionsFit(_workspaceClient.Agent.Id, imagePlacementRef, (int)destinationFit, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Image Data Options.
                success = NativeMethods.WorkerCreateImageDataOptions(_workspaceClient.Agent.Id, ref imageDataRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the Image Data Options.
                success = NativeMethods.WorkerSetImageDataOptionsSource(_workspaceClient.Agent.Id, imageDataRef, (int)InternalWorkerImageDataSource.userData, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                // The pixel array stays pinned until WorkerAddImage has returned, because its
                // address is handed to native code.
                imageDataGCHandle = GCHandle.Alloc(imageDataInfo.ImageData, GCHandleType.Pinned);

                success = NativeMethods.WorkerSetImageDataOptionsData(_workspaceClient.Agent.Id, imageDataRef, imageDataGCHandle.Value.AddrOfPinnedObject(), imageDataInfo.ImageData.Length, false, false, (int)imageDataInfo.DataFormat, imageDataInfo.Width, imageDataInfo.Height, (int)imageDataInfo.ColorSpace, imageDataInfo.BitsPerComponent, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                // A decode matrix is applied only when it has exactly 8 entries, read as (min,
                // max) pairs for red, green, blue and alpha, for example {0, 1, 0, 1, 0, 1, 0, 1}.
                // Any other length is ignored without an error.
                if (imageDataInfo.DecodeMatrix != null && imageDataInfo.DecodeMatrix.Length == 2 * 4)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsDecodeMatrix(_workspaceClient.Agent.Id, imageDataRef, (int)ImageColorComponent.red, imageDataInfo.DecodeMatrix[0], imageDataInfo.DecodeMatrix[1], err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetImageDataOptionsDecodeMatrix(_workspaceClient.Agent.Id, imageDataRef, (int)ImageColorComponent.green, imageDataInfo.DecodeMatrix[2], imageDataInfo.DecodeMatrix[3], err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetImageDataOptionsDecodeMatrix(_workspaceClient.Agent.Id, imageDataRef, (int)ImageColorComponent.blue, imageDataInfo.DecodeMatrix[4], imageDataInfo.DecodeMatrix[5], err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetImageDataOptionsDecodeMatrix(_workspaceClient.Agent.Id, imageDataRef, (int)ImageColorComponent.alpha, imageDataInfo.DecodeMatrix[6], imageDataInfo.DecodeMatrix[7], err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                // The palette is pinned and passed only for the Palette colour space.
                // PaletteLength, not Palette.Length, is the size given to native code.
                if (imageDataInfo.ColorSpace == ImageColorSpace.Palette)
                {
                    paletteGCHandle = GCHandle.Alloc(imageDataInfo.Palette, GCHandleType.Pinned);
                    success = NativeMethods.WorkerSetImageDataOptionsPalette(_workspaceClient.Agent.Id, imageDataRef, paletteGCHandle.Value.AddrOfPinnedObject(), imageDataInfo.PaletteLength, true, (int)imageDataInfo.PaletteColorSpace, imageDataInfo.PaletteBitsPerComponent, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }

                // At most one format-specific setter runs. Jbig2 without globals, and any format
                // not listed, gets none.
                if (imageDataInfo.DataFormat == ImageDataFormat.Raw)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsUncompressed(_workspaceClient.Agent.Id, imageDataRef, imageDataInfo.RawStride, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                else if (imageDataInfo.DataFormat == ImageDataFormat.Ccitt)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsCCITT(_workspaceClient.Agent.Id, imageDataRef, imageDataInfo.CcittK, imageDataInfo.CcittEncodedByteAlign, imageDataInfo.CcittEndOfBlock, imageDataInfo.OneIsBlack, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                else if (imageDataInfo.DataFormat == ImageDataFormat.Jbig2 && imageDataInfo.Jbig2Globals != null)
                {
                    globals = GCHandle.Alloc(imageDataInfo.Jbig2Globals, GCHandleType.Pinned);
                    success = NativeMethods.WorkerSetImageDataOptionsJBIG2(_workspaceClient.Agent.Id, imageDataRef, globals.Value.AddrOfPinnedObject(), imageDataInfo.Jbig2Globals.Length, false, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                else if (imageDataInfo.DataFormat == ImageDataFormat.Lzw)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsLZW(_workspaceClient.Agent.Id, imageDataRef, imageDataInfo.LzwFlatePredictor, imageDataInfo.LzwColors, imageDataInfo.LzwPredictorBitsPerComponent, imageDataInfo.LzwPredictorSamplesPerRow, imageDataInfo.LzwTiff, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                else if (imageDataInfo.DataFormat == ImageDataFormat.Flate)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsFlate(_workspaceClient.Agent.Id, imageDataRef, imageDataInfo.LzwFlatePredictor, imageDataInfo.LzwColors, imageDataInfo.LzwPredictorBitsPerComponent, imageDataInfo.LzwPredictorSamplesPerRow, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                else if (imageDataInfo.DataFormat == ImageDataFormat.Jpeg)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsJPEG(_workspaceClient.Agent.Id, imageDataRef, imageDataInfo.JpegColorTransform, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }

                //Create the Image Manip Options.
                success = NativeMethods.WorkerCreateImageManipOptions(_workspaceClient.Agent.Id, ref imageManipRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the Image Manipulation Options.
                success = NativeMethods.WorkerSetImageManipOptionsResolution(_workspaceClient.Agent.Id, imageManipRef, imageDataInfo.XResolution, imageDataInfo.YResolution, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                success = NativeMethods.WorkerSetImageManipOptionsClip(_workspaceClient.Agent.Id, imageManipRef, imageDataInfo.ClipX, imageDataInfo.ClipY, imageDataInfo.ClipWidth, imageDataInfo.ClipHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                success = NativeMethods.WorkerSetImageManipOptionsOrient(_workspaceClient.Agent.Id, imageManipRef, imageDataInfo.MirrorVertical, imageDataInfo.MirrorHorizontal, imageDataInfo.RotateLeft, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Page Options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptionsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Place the image on the page.
                success = NativeMethods.WorkerAddImage(_workspaceClient.Agent.Id, pageInfoRef, imagePlacementRef, imageDataRef, imageManipRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                // The pins are freed after WorkerAddImage has returned or thrown, and before the
                // native option objects are released.
                TryFreeNullableGCHandle(imageDataGCHandle);
                TryFreeNullableGCHandle(paletteGCHandle);
                TryFreeNullableGCHandle(globals);

                //Release references.
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptionsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseImagePlacementOptions(_workspaceClient.Agent.Id, imagePlacementRef, err);
                NativeMethods.WorkerReleaseImageDataOptions(_workspaceClient.Agent.Id, imageDataRef, err);
                NativeMethods.WorkerReleaseImageManipOptions(_workspaceClient.Agent.Id, imageManipRef, err);
            }
        }

        /// <summary>
        /// This methods adds an image onto a page in the document.
        /// </summary>
        /// <param name="pageNumber">The page number to add the image to (0 - GetPageCount()-1).</param>
        /// <param name="destinationX">The document units for the horizontal position for the lower-left corner of the object.</param>
        /// <param name="destinationY">The document units for the vertical position for the lower-left corner of the object.</param>
        /// <param name="destinationWidth">The width of the object in document units. Can be positive or negative.</param>
        /// <param name="destinationHeight">The height of the object in document units. Can be positive or negative.</param>
        /// <param name="destinationFit">The image fit settings of the image being added.</param>
        /// <param name="sourceImageFilename">The source image filename.</param>
        /// <param name="sourceImagePageNumber">The source image page number.</param>
        public void AddImage(int pageNumber, double destinationX, double destinationY,
            double destinationWidth, double destinationHeight, ImageFitSettings destinationFit,
            string sourceImageFilename, int sourceImagePageNumber)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int imagePlacementRef = 0;
            int imageDataRef = 0;
            int imageManipRef = 0;
            int pageOptionsRef = 0;
            int pageInfoRef = 0;
            try
            {
                // create image placement options
                bool success = NativeMethods.WorkerCreateImagePlacementOptions(_workspaceClient.Agent.Id, ref imagePlacementRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the Image Placement Options.
                success = NativeMethods.WorkerSetImagePlacementOptionsLocation(_workspaceClient.Agent.Id, imagePlacementRef, destinationX, destinationY, destinationWidth, destinationHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetImagePlacementOptionsFit(_workspaceClient.Agent.Id, imagePlacementRef, (int)destinationFit, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Image Data Options.
                success = NativeMethods.WorkerCreateImageDataOptions(_workspaceClient.Agent.Id, ref imageDataRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the Image Data Options.
                success = NativeMethods.WorkerSetImageDataOptionsSource(_workspaceClient.Agent.Id, imageDataRef, (int)InternalWorkerImageDataSource.file, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetImageDataOptionsSourceFile(_workspaceClient.Agent.Id, imageDataRef, sourceImageFilename, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetImageDataOptionsSourcePageNumber(_workspaceClient.Agent.Id, imageDataRef, sourceImagePageNumber, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Image Manip Options.
                success = NativeMethods.WorkerCreateImageManipOptions(_workspaceClient.Agent.Id, ref imageManipRef, err);
                // This overload leaves the manipulation options at their defaults; resolution,
                // clip and orientation are set only in the ImageDataInfo overload.
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Page Options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptionsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Place the image on the page.
                success = NativeMethods.WorkerAddImage(_workspaceClient.Agent.Id, pageInfoRef, imagePlacementRef, imageDataRef, imageManipRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                //Release references.
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptionsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseImagePlacementOptions(_workspaceClient.Agent.Id, imagePlacementRef, err);
                NativeMethods.WorkerReleaseImageDataOptions(_workspaceClient.Agent.Id, imageDataRef, err);
                NativeMethods.WorkerReleaseImageManipOptions(_workspaceClient.Agent.Id, imageManipRef, err);
            }
        }

        /// <summary>
        /// This methods adds an image onto a page in the document.
        /// </summary>
        /// <param name="pageNumber">The page number to add the image to (0 - GetPageCount()-1).</param>
        /// <param name="destinationX">The document units for the horizontal position for the lower-left corner of the object.</param>
        /// <param name="destinationY">The document units for the vertical position for the lower-left corner of the object.</param>
        /// <param name="destinationWidth">The width of the object in document units. Can be positive or negative.</param>
        /// <param name="destinationHeight">The height of the object in document units. Can be positive or negative.</param>
        /// <param name="destinationFit">The image fit settings of the image being added.</param>
        /// <param name="sourceImageMemory">The source image in a byte buffer in memory.</param>
        /// <param name="sourceImagePageNumber">The source image page number.</param>
        public unsafe void AddImage(int pageNumber, double destinationX, double destinationY, double destinationWidth, double destinationHeight, ImageFitSettings destinationFit, byte[] sourceImageMemory, int sourceImagePageNumber)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int imagePlacementRef = 0;
            int imageDataRef = 0;
            int imageManipRef = 0;
            int pageOptionsRef = 0;
            int pageInfoRef = 0;

            // Pin the array in memory until we finish inserting the image.
            fixed (byte* imagePtr = sourceImageMemory)
            {
                // The fixed block encloses the finally as well, so the array stays pinned until
                // every native reference has been released.
                try
                {
                    // Create image placement options.
                    bool success = NativeMethods.WorkerCreateImagePlacementOptions(_workspaceClient.Agent.Id, ref imagePlacementRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Set the Image Placement Options.
                    success = NativeMethods.WorkerSetImagePlacementOptionsLocation(_workspaceClient.Agent.Id, imagePlacementRef, destinationX, destinationY, destinationWidth, destinationHeight, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetImagePlacementOptionsFit(_workspaceClient.Agent.Id, imagePlacementRef, (int)destinationFit, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Create the Image Data Options.
                    success = NativeMethods.WorkerCreateImageDataOptions(_workspaceClient.Agent.Id, ref imageDataRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Set the Image Data Options.
                    success = NativeMethods.WorkerSetImageDataOptionsSource(_workspaceClient.Agent.Id, imageDataRef, (int)InternalWorkerImageDataSource.memory, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetImageDataOptionsSourceMemory(_workspaceClient.Agent.Id, imageDataRef, imagePtr, sourceImageMemory.Length, false, false, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetImageDataOptionsSourcePageNumber(_workspaceClient.Agent.Id, imageDataRef, sourceImagePageNumber, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Create the Image Manip Options.
                    success = NativeMethods.WorkerCreateImageManipOptions(_workspaceClient.Agent.Id, ref imageManipRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Create the Page Options.
                    success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptionsRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Open the Page.
                    success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptionsRef, ref pageInfoRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Place the image on the page.
                    success = NativeMethods.WorkerAddImage(_workspaceClient.Agent.Id, pageInfoRef, imagePlacementRef, imageDataRef, imageManipRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                finally
                {
                    //Release references.
                    NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptionsRef, err);
                    NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                    NativeMethods.WorkerReleaseImagePlacementOptions(_workspaceClient.Agent.Id, imagePlacementRef, err);
                    NativeMethods.WorkerReleaseImageDataOptions(_workspaceClient.Agent.Id, imageDataRef, err);
                    NativeMethods.WorkerReleaseImageManipOptions(_workspaceClient.Agent.Id, imageManipRef, err);
                }
            }
        }

        /// <summary>
        /// This methods adds an image onto a page in the document.
        /// </summary>
        /// <param name="pageNumber">The page number to add the image to (0 - GetPageCount()-1).</param>
        /// <param name="destinationX">The document units for the horizontal position for the lower-left corner of the object.</param>
        /// <param name="destinationY">The document units for the vertical position for the lower-left corner of the object.</param>
        /// <param name="destinationWidth">The width of the object in document units. Can be positive or negative.</param>
        /// <param name="destinationHeight">The height of the object in document units. Can be positive or negative.</param>
        /// <param name="destinationFit">The image fit settings of the image being added.</param>
        /// <param name="sourceImageHandle">The source image in a global handle.</param>
        /// <param name="sourceImagePageNumber">The source image page number.</param>
        public void AddImage(int pageNumber, double destinationX, double destinationY,
            double destinationWidth, double destinationHeight, ImageFitSettings destinationFit,
            IntPtr sourceImageHandle, int sourceImagePageNumber)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int imagePlacementRef = 0;
            int imageDataRef = 0;
            int imageManipRef = 0;
            int pageOptionsRef = 0;
            int pageInfoRef = 0;
            try
            {
                // create image placement options
                bool success = NativeMethods.WorkerCreateImagePlacementOptions(_workspaceClient.Agent.Id, ref imagePlacementRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the Image Placement Options.
                success = NativeMethods.WorkerSetImagePlacementOptionsLocation(_workspaceClient.Agent.Id, imagePlacementRef, destinationX, destinationY, destinationWidth, destinationHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetImagePlacementOptionsFit(_workspaceClient.Agent.Id, imagePlacementRef, (int)destinationFit, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Image Data Options.
                success = NativeMethods.WorkerCreateImageDataOptions(_workspaceClient.Agent.Id, ref imageDataRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the Image Data Options.
                success = NativeMethods.WorkerSetImageDataOptionsSource(_workspaceClient.Agent.Id, imageDataRef, (int)InternalWorkerImageDataSource.handle, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetImageDataOptionsSourceHandle(_workspaceClient.Agent.Id, imageDataRef, sourceImageHandle, false, false, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetImageDataOptionsSourcePageNumber(_workspaceClient.Agent.Id, imageDataRef, sourceImagePageNumber, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Image Manip Options.
                success = NativeMethods.WorkerCreateImageManipOptions(_workspaceClient.Agent.Id, ref imageManipRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Page Options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptionsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Place the image on the page.
                success = NativeMethods.WorkerAddImage(_workspaceClient.Agent.Id, pageInfoRef, imagePlacementRef, imageDataRef, imageManipRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                //Release references.
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptionsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseImagePlacementOptions(_workspaceClient.Agent.Id, imagePlacementRef, err);
                NativeMethods.WorkerReleaseImageDataOptions(_workspaceClient.Agent.Id, imageDataRef, err);
                NativeMethods.WorkerReleaseImageManipOptions(_workspaceClient.Agent.Id, imageManipRef, err);
            }
        }
        #endregion

        /// <summary>
        /// This method adds text and settings onto the current document.
        /// </summary>
        /// <param name="addTextOptions">The settings of the grouped text operations.</param>
        /// <param name="pageNumber">The page number to add the text to (0 - GetPageCount()-1).</param>
        /// <param name="text">The content of the text to be rendered. Multiline strings will create new text blocks.</param>
        public void AddText(AddTextOptions addTextOptions, int pageNumber, string text)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int textBlockInfoRef = 0;
            try
            {
                // text block creation
                bool success = NativeMethods.WorkerCreateTextBlock(_workspaceClient.Agent.Id, ref textBlockInfoRef, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                // various options
                success = NativeMethods.WorkerSetTextBlockDecoration(_workspaceClient.Agent.Id, textBlockInfoRef, addTextOptions.TextDecoration, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetTextBlockFontFamily(_workspaceClient.Agent.Id, textBlockInfoRef, addTextOptions.FontFamily, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                success = NativeMethods.WorkerSetTextBlockFontSize(_workspaceClient.Agent.Id, textBlockInfoRef, addTextOptions.FontSize, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetTextBlockFontWeight(_workspaceClient.Agent.Id, textBlockInfoRef, addTextOptions.FontWeight, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetTextBlockRenderMode(_workspaceClient.Agent.Id, textBlockInfoRef, addTextOptions.RenderMode, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetTextBlockWrapMode(_workspaceClient.Agent.Id, textBlockInfoRef, addTextOptions.WrapMode, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetTextBlockTextBox(
                    _workspaceClient.Agent.Id, textBlockInfoRef,
                    addTextOptions.BoundingBox.X,
                    addTextOptions.BoundingBox.Y,
                    addTextOptions.BoundingBox.Width,
                    addTextOptions.BoundingBox.Height,
                    err, IntPtr.Zero);
                // Below, Environment.NewLine ("\r\n" on Windows) is turned into "\n", so "a\r\nb"
                // becomes "a\nb". A lone "\r" is left as it is.
                ErrorHandler.HandleErrorInfo(!success, err);

                // replace all end-of-line delimiters with a single '\n'
                text = text.Replace(Environment.NewLine, "\n");

                // set the text
                success = NativeMethods.WorkerSetTextBlockText(_workspaceClient.Agent.Id, textBlockInfoRef, text, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                // render the textblock
                success = NativeMethods.WorkerAddTextBlockToDocument(_workspaceClient.Agent.Id, textBlockInfoRef, this.docInfoRef, pageNumber, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleaseTextBlock(_workspaceClient.Agent.Id, textBlockInfoRef, err, IntPtr.Zero);
            }
        }

        #region Thumbnail APIs
        /// <summary>
        /// This methods creates a Thumbnail onto a page in the document.
        /// </summary>
        /// <param name="pageNumber">The page number to add the Thumbnail to (0 - GetPageCount()-1).</param>
        /// <param name="imageDataInfo">The image data info of the Thumbnail to add.</param>
        public void CreateThumbnail(int pageNumber, ImageDataInfo imageDataInfo)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int imageDataRef = 0;
            int pageOptionsRef = 0;
            int pageInfoRef = 0;
            GCHandle? imageDataGCHandle = null;
            GCHandle? paletteGCHandle = null;
            GCHandle? globals = null;
            try
            {
                //Create the Image Data Options.
                bool success = NativeMethods.WorkerCreateImageDataOptions(_workspaceClient.Agent.Id, ref imageDataRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the Image Data Options.
                success = NativeMethods.WorkerSetImageDataOptionsSource(_workspaceClient.Agent.Id, imageDataRef, (int)InternalWorkerImageDataSource.userData, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                // The pixel array is pinned for the native calls and freed in the finally, as in
                // AddImage.
                imageDataGCHandle = GCHandle.Alloc(imageDataInfo.ImageData, GCHandleType.Pinned);
                success = NativeMethods.WorkerSetImageDataOptionsData(_workspaceClient.Agent.Id, imageDataRef, imageDataGCHandle.Value.AddrOfPinnedObject(), imageDataInfo.ImageData.Length, false, false, (int)imageDataInfo.DataFormat, imageDataInfo.Width, imageDataInfo.Height, (int)imageDataInfo.ColorSpace, imageDataInfo.BitsPerComponent, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                if (imageDataInfo.DecodeMatrix != null && imageDataInfo.DecodeMatrix.Length == 2 * 4)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsDecodeMatrix(_workspaceClient.Agent.Id, imageDataRef, (int)ImageColorComponent.red, imageDataInfo.DecodeMatrix[0], imageDataInfo.DecodeMatrix[1], err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetImageDataOptionsDecodeMatrix(_workspaceClient.Agent.Id, imageDataRef, (int)ImageColorComponent.green, imageDataInfo.DecodeMatrix[2], imageDataInfo.DecodeMatrix[3], err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetImageDataOptionsDecodeMatrix(_workspaceClient.Agent.Id, imageDataRef, (int)ImageColorComponent.blue, imageDataInfo.DecodeMatrix[4], imageDataInfo.DecodeMatrix[5], err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetImageDataOptionsDecodeMatrix(_workspaceClient.Agent.Id, imageDataRef, (int)ImageColorComponent.alpha, imageDataInfo.DecodeMatrix[6], imageDataInfo.DecodeMatrix[7], err);
                }
                ErrorHandler.HandleErrorInfo(!success, err);
                if (imageDataInfo.ColorSpace == ImageColorSpace.Palette)
                {
                    paletteGCHandle = GCHandle.Alloc(imageDataInfo.Palette, GCHandleType.Pinned);
                    success = NativeMethods.WorkerSetImageDataOptionsPalette(_workspaceClient.Agent.Id, imageDataRef, paletteGCHandle.Value.AddrOfPinnedObject(), imageDataInfo.PaletteLength, true, (int)imageDataInfo.PaletteColorSpace, imageDataInfo.PaletteBitsPerComponent, err);
                }
                ErrorHandler.HandleErrorInfo(!success, err);
                if (imageDataInfo.DataFormat == ImageDataFormat.Raw)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsUncompressed(_workspaceClient.Agent.Id, imageDataRef, imageDataInfo.RawStride, err);
                }
                else if (imageDataInfo.DataFormat == ImageDataFormat.Ccitt)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsCCITT(_workspaceClient.Agent.Id, imageDataRef, imageDataInfo.CcittK, imageDataInfo.CcittEncodedByteAlign, imageDataInfo.CcittEndOfBlock, imageDataInfo.OneIsBlack, err);
                }
                else if (imageDataInfo.DataFormat == ImageDataFormat.Jbig2 && imageDataInfo.Jbig2Globals != null)
                {
                    globals = GCHandle.Alloc(imageDataInfo.Jbig2Globals, GCHandleType.Pinned);
                    success = NativeMethods.WorkerSetImageDataOptionsJBIG2(_workspaceClient.Agent.Id, imageDataRef, globals.Value.AddrOfPinnedObject(), imageDataInfo.Jbig2Globals.Length, false, err);
                }
                else if (imageDataInfo.DataFormat == ImageDataFormat.Lzw)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsLZW(_workspaceClient.Agent.Id, imageDataRef, imageDataInfo.LzwFlatePredictor, imageDataInfo.LzwColors, imageDataInfo.LzwPredictorBitsPerComponent, imageDataInfo.LzwPredictorSamplesPerRow, imageDataInfo.LzwTiff, err);
                }
                else if (imageDataInfo.DataFormat == ImageDataFormat.Flate)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsFlate(_workspaceClient.Agent.Id, imageDataRef, imageDataInfo.LzwFlatePredictor, imageDataInfo.LzwColors, imageDataInfo.LzwPredictorBitsPerComponent, imageDataInfo.LzwPredictorSamplesPerRow, err);
                }
                else if (imageDataInfo.DataFormat == ImageDataFormat.Jpeg)
                {
                    success = NativeMethods.WorkerSetImageDataOptionsJPEG(_workspaceClient.Agent.Id, imageDataRef, imageDataInfo.JpegColorTransform, err);
                }
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Page Options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptionsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Add the thumbnail.
                success = NativeMethods.WorkerCreateThumbnail(_workspaceClient.Agent.Id, pageInfoRef, imageDataRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                TryFreeNullableGCHandle(imageDataGCHandle);
                TryFreeNullableGCHandle(paletteGCHandle);
                TryFreeNullableGCHandle(globals);
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptionsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseImageDataOptions(_workspaceClient.Agent.Id, imageDataRef, err);
            }
        }

        /// <summary>
        /// This methods creates a Thumbnail onto a page in the document.
        /// </summary>
        /// <param name="pageNumber">The page number to add the Thumbnail to (0 - GetPageCount()-1).</param>
        /// <param name="sourceImageFilename">The source image filename.</param>
        /// <param name="sourceImagePageNumber">The source image page number.</param>
        public void CreateThumbnail(int pageNumber, string sourceImageFilename, int sourceImagePageNumber)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int imageDataRef = 0;
            int pageOptionsRef = 0;
            int pageInfoRef = 0;
            try
            {
                //Create the Image Data Options.
                bool success = NativeMethods.WorkerCreateImageDataOptions(_workspaceClient.Agent.Id, ref imageDataRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the Image Data Options.
                success = NativeMethods.WorkerSetImageDataOptionsSource(_workspaceClient.Agent.Id, imageDataRef, (int)InternalWorkerImageDataSource.file, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetImageDataOptionsSourceFile(_workspaceClient.Agent.Id, imageDataRef, sourceImageFilename, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetImageDataOptionsSourcePageNumber(_workspaceClient.Agent.Id, imageDataRef, sourceImagePageNumber, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Page Options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptionsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Add the thumbnail.
                success = NativeMethods.WorkerCreateThumbnail(_workspaceClient.Agent.Id, pageInfoRef, imageDataRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptionsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseImageDataOptions(_workspaceClient.Agent.Id, imageDataRef, err);
            }
        }

        /// <summary>
        /// This methods creates a Thumbnail onto a page in the document.
        /// </summary>
        /// <param name="pageNumber">The page number to add the Thumbnail to (0 - GetPageCount()-1).</param>
        /// <param name="sourceImageMemory">The source image in memory.</param>
        /// <param name="sourceImagePageNumber">The source image page number.</param>
        public unsafe void CreateThumbnail(int pageNumber, byte[] sourceImageMemory, int sourceImagePageNumber)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int imageDataRef = 0;
            int pageOptionsRef = 0;
            int pageInfoRef = 0;

            // Pin the array while creating the thumbnail.
            fixed (byte* imagePtr = sourceImageMemory)
            {
                // As in the memory AddImage overload, the fixed block spans the finally, keeping
                // the array pinned through the releases.
                try
                {
                    //Create the Image Data Options.
                    bool success = NativeMethods.WorkerCreateImageDataOptions(_workspaceClient.Agent.Id, ref imageDataRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Set the Image Data Options.
                    success = NativeMethods.WorkerSetImageDataOptionsSource(_workspaceClient.Agent.Id, imageDataRef, (int)InternalWorkerImageDataSource.memory, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetImageDataOptionsSourceMemory(_workspaceClient.Agent.Id, imageDataRef, imagePtr, sourceImageMemory.Length, false, false, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetImageDataOptionsSourcePageNumber(_workspaceClient.Agent.Id, imageDataRef, sourceImagePageNumber, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Create the Page Options.
                    success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptionsRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Open the Page.
                    success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptionsRef, ref pageInfoRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Add the thumbnail.
                    success = NativeMethods.WorkerCreateThumbnail(_workspaceClient.Agent.Id, pageInfoRef, imageDataRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                finally
                {
                    NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptionsRef, err);
                    NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                    NativeMethods.WorkerReleaseImageDataOptions(_workspaceClient.Agent.Id, imageDataRef, err);
                }
            }
        }

        /// <summary>
        /// This methods creates a Thumbnail onto a page in the document.
        /// </summary>
        /// <param name="pageNumber">The page number to add the Thumbnail to (0 - GetPageCount()-1).</param>
        /// <param name="sourceImageHandle">The source image in a global handle.</param>
        /// <param name="sourceImagePageNumber">The source image page number.</param>
        public void CreateThumbnail(int pageNumber, IntPtr sourceImageHandle, int sourceImagePageNumber)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int imageDataRef = 0;
            int pageOptionsRef = 0;
            int pageInfoRef = 0;
            try
            {
                //Create the Image Data Options.
                bool success = NativeMethods.WorkerCreateImageDataOptions(_workspaceClient.Agent.Id, ref imageDataRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the Image Data Options.
                success = NativeMethods.WorkerSetImageDataOptionsSource(_workspaceClient.Agent.Id, imageDataRef, (int)InternalWorkerImageDataSource.handle, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetImageDataOptionsSourceHandle(_workspaceClient.Agent.Id, imageDataRef, sourceImageHandle, false, false, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetImageDataOptionsSourcePageNumber(_workspaceClient.Agent.Id, imageDataRef, sourceImagePageNumber, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Page Options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptionsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Add the thumbnail.
                success = NativeMethods.WorkerCreateThumbnail(_workspaceClient.Agent.Id, pageInfoRef, imageDataRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptionsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseImageDataOptions(_workspaceClient.Agent.Id, imageDataRef, err);
            }
        }

        /// <summary>
        /// This method deletes the thumbnail from the page if one exists.
        /// </summary>
        /// <param name="pageNumber">The page number for which the thumbnail will be deleted (0 - GetPageCount()-1).</param>
        public void DeleteThumbnail(int pageNumber)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pageOptionsRef = 0;
            int pageInfoRef = 0;
            try
            {
                //Create the Page Options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptionsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                success = NativeMethods.WorkerDeleteThumbnail(_workspaceClient.Agent.Id, pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptionsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
            }
        }
        #endregion

        #region Render APIs
        /// <summary>
        /// This methods renders a page of the PDF to the Win32 GDIplus Bitmap in a format that is easily manipulated in the .NET framework.
        /// </summary>
        /// <param name="pageNumber">The page number to render (0 - GetPageCount()-1).</param>
        /// <returns>Returns the rendered GDI+ bitmap.</returns>
        public Bitmap RenderPageToBitmap(int pageNumber)
        {
            RenderOptions ro = new RenderOptions();
            return this.RenderPageToBitmap(pageNumber, ro);
        }

        /// <summary>
        /// This methods renders a page of the PDF to the Win32 GDIplus Bitmap in a format that is easily manipulated in the .NET framework.
        /// </summary>
        /// <param name="pageNumber">The page number to render (0 - GetPageCount()-1).</param>
        /// <param name="options">An object containing rendering options for the render operation.</param>
        /// <returns>Returns the rendered page as a GDI+ bitmap in memory.</returns>
        public Bitmap RenderPageToBitmap(int pageNumber, RenderOptions options)
        {
            bool oldProduceDibSection = options.ProduceDibSection;
            System.IntPtr bitmapPointer = System.IntPtr.Zero;
            Bitmap generatedBitmap = null;

            // ProduceDibSection is forced to true for the render and put back in the finally, so
            // the caller's options object ends up unchanged even when rendering throws.
            try
            {
                // Must produce a GDIPlus DIB section!
                options.ProduceDibSection = true;

                // Create a DIB section.
                bitmapPointer = this.RenderPageToUnmanagedMemory(pageNumber, options);

                // Created Bitmap from the handle.
                generatedBitmap = Bitmap.FromHbitmap(bitmapPointer);
                // Bitmap.FromHbitmap copies the pixels into a new GDI+ bitmap. SetResolution only
                // records the render DPI on that copy and does not resample it.
                if (generatedBitmap != null) // might be out of memory
                {
                    generatedBitmap.SetResolution((float)options.ResolutionX, (float)options.ResolutionY);
                }
            }
            finally
            {
                // Restore the ProduceDibSection property back to what it was.
                options.ProduceDibSection = oldProduceDibSection;

                // Clean up created object.
                if (IntPtr.Zero != bitmapPointer)
                {
                    // The native HBITMAP is deleted as soon as the copy exists, because the
                    // returned Bitmap no longer needs it. Deleting it before FromHbitmap would
                    // leave nothing to copy.
                    DeleteObject(bitmapPointer);
                }
            }
            return generatedBitmap;
        }

        private const string GDI32 = "GDI32.dll";
        /// <summary>
        /// This method is used to free memory allocates for GDI objects created in unmanaged memory
        /// by the C span of the SDK.
        /// </summary>
        /// <param name="hObject">The IntPtr of the GDI object to be disposed.</param>
        /// <returns></returns>
        [DllImport(GDI32)]
        private static extern int DeleteObject(IntPtr hObject);

        /// <summary>
        /// Returns the size of a global memory block, or zero for an invalid handle.
        /// </summary>
        /// <param name="globalHandle">The global memory handle.</param>
        [DllImport("kernel32.dll")]
        private static extern int GlobalSize(IntPtr globalHandle);

        /// <summary>
        /// This method renders a page of the PDF to a device independent bitmap (DIB).
        /// </summary>
        /// <param name="pageNumber">The page number to render (0 - GetPageCount()-1).</param>
        /// <returns>Returns a handle to a DIB created in unmanaged memory</returns>
        public int RenderPageToDib(int pageNumber)
        {
            RenderOptions ro = new RenderOptions();
            ro.ProduceDibSection = false;
            // forward call.
            IntPtr val = this.RenderPageToUnmanagedMemory(pageNumber, ro);
            // The caller owns the returned DIB handle; this method never frees it.
            return val.ToInt32();
        }

        private IntPtr ToHdib(Drarivan.HdibMethods.HdibMethods.ExpectedPrivateToHdibMethods method)
        {
            // This sets ProduceDibSection to false on the options object that was passed to
            // CopyPageTo, and it stays false after the call.
            renderOptionsToUseInPageToBeCopied.ProduceDibSection = false;
            int rawDibHandle = this.RenderPageToDib(this.pageNumberToBeCopied, renderOptionsToUseInPageToBeCopied);
            IntPtr retVal = new IntPtr(rawDibHandle);
            return retVal;
        }

        /// <summary>
        /// This method renders a page of the PDF and copies it to the given destination.
        /// </summary>
        /// <param name="Destination">The object to copy the rendered page to.</param>
        /// <param name="pageNumber">The page number to render (0 - GetPageCount()-1).</param>
        /// <param name="options">An object containing rendering options for the render operation.</param>
        public void CopyPageTo(object Destination, int pageNumber, RenderOptions options)
        {
            // ToHdib reads these two fields, so they have to be set before CopyTo runs. Two
            // overlapping CopyPageTo calls on one document would overwrite each other's page and
            // options.
            this.pageNumberToBeCopied = pageNumber;
            this.renderOptionsToUseInPageToBeCopied = options;
            Drarivan.HdibMethods.HdibMethods.CopyTo(this, Destination);
        }

        /// <summary>
        /// This method renders a page of the PDF to a device independent bitmap (DIB).
        /// </summary>
        /// <param name="pageNumber">The page number to render (0 - GetPageCount()-1).</param>
        /// <param name="options">An object containing rendering options for the render operation.</param>
        /// <returns>Returns a handle to a DIB created in unmanaged memory</returns>
        public int RenderPageToDib(int pageNumber, RenderOptions options)
        {
            // forward call.
            int retVal = (int)this.RenderPageToUnmanagedMemory(pageNumber, options);
            return retVal;
        }

        /// <summary>
        /// This method renders a page in the document to a DIB in unmanaged memory.
        /// </summary>
        /// <param name="pageNumber">The page number to render (0 - GetPageCount()-1).</param>
        /// <param name="options">An object containing rendering options for the render operation.</param>
        /// <returns>Returns a handle to a DIB created in unmanaged memory.</returns>
        private IntPtr RenderPageToUnmanagedMemory(int pageNumber, RenderOptions options)
        {
            // PageRendering goes out through PdfXpress.inst rather than the _pdfXpress that owns
            // this document. It is raised before any native work, so a render that fails raises
            // PageRendering without a matching PageRendered.
            PdfXpress.inst.RaisePageRendering(new PageRenderingEventArgs(this, pageNumber));

            WorkerErrorInfo err = new WorkerErrorInfo();
            int renderOptionsRef = 0;
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int renderInfoRef = 0;
            try
            {
                //Set render options.
                bool success = NativeMethods.WorkerCreateRenderOptions(_workspaceClient.Agent.Id, ref renderOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderOptionsSelection(_workspaceClient.Agent.Id, renderOptionsRef, options.SelectionX, options.SelectionY, options.SelectionWidth, options.SelectionHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderOptionsResolution(_workspaceClient.Agent.Id, renderOptionsRef, options.ResolutionX, options.ResolutionY, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderOptionsRenderAnnotations(_workspaceClient.Agent.Id, renderOptionsRef, options.RenderAnnotations, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderOptionsRenderBitonal(_workspaceClient.Agent.Id, renderOptionsRef, options.ReduceToBitonal, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderOptionsProduceDIBSection(_workspaceClient.Agent.Id, renderOptionsRef, options.ProduceDibSection, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                // External ownership is set here, and RenderPageToBitmap deletes the returned
                // handle itself with DeleteObject. The handle outlives the release of
                // renderInfoRef in the finally, and RenderPageToDib hands it straight to the
                // caller.
                success = NativeMethods.WorkerSetRenderOptionsExternalOwner(_workspaceClient.Agent.Id, renderOptionsRef, true, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Page Options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Renders the page into a DIB section.
                success = NativeMethods.WorkerRenderBitmap(_workspaceClient.Agent.Id, pageInfoRef, renderOptionsRef, ref renderInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                IntPtr bitmapPointer = System.IntPtr.Zero;
                success = NativeMethods.WorkerGetRenderInfoBitmap(_workspaceClient.Agent.Id, renderInfoRef, ref bitmapPointer, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                // PageRendered is reached only when every native step succeeded.
                PdfXpress.inst.RaisePageRendered(new PageRenderedEventArgs(this, pageNumber));

                return bitmapPointer;
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseRenderOptions(_workspaceClient.Agent.Id, renderOptionsRef, err);
                NativeMethods.WorkerReleaseRenderInfo(_workspaceClient.Agent.Id, renderInfoRef, err);
            }
        }

        /// <summary>
        /// This method renders a page in the document to raw image data.
        /// </summary>
        /// <param name="pageNumber">The page number to render (0 - GetPageCount()-1).</param>
        /// <param name="options">An object containing rendering options for the render operation.</param>
        /// <returns>Returns an image created by the PDF Xpress SDK DLL.</returns>
        public ImageDataInfo RenderPageToImageData(int pageNumber, RenderOptions options)
        {
            PdfXpress.inst.RaisePageRendering(new PageRenderingEventArgs(this, pageNumber));

            WorkerErrorInfo err = new WorkerErrorInfo();
            int renderOptionsRef = 0;
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int renderInfoRef = 0;
            try
            {
                //Create render options.
                bool success = NativeMethods.WorkerCreateRenderOptions(_workspaceClient.Agent.Id, ref renderOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderOptionsSelection(_workspaceClient.Agent.Id, renderOptionsRef, options.SelectionX, options.SelectionY, options.SelectionWidth, options.SelectionHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderOptionsResolution(_workspaceClient.Agent.Id, renderOptionsRef, options.ResolutionX, options.ResolutionY, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderOptionsRenderAnnotations(_workspaceClient.Agent.Id, renderOptionsRef, options.RenderAnnotations, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderOptionsRenderBitonal(_workspaceClient.Agent.Id, renderOptionsRef, options.ReduceToBitonal, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderOptionsProduceDIBSection(_workspaceClient.Agent.Id, renderOptionsRef, true, err);

                //Create the Page Options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Renders the page into raw image data.
                success = NativeMethods.WorkerRenderImageData(_workspaceClient.Agent.Id, pageInfoRef, renderOptionsRef, ref renderInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                // Rendered data is always described as raw and uncompressed.
                ImageDataInfo image = new ImageDataInfo();
                image.DataFormat = ImageDataFormat.Raw;
                image.DecodeMatrix = new double[2 * 4];
                image.DecodeMatrix[0] = image.DecodeMatrix[2] = image.DecodeMatrix[4] = 0.0;
                // Only the red, green and blue (0, 1) pairs are filled; the alpha pair keeps the
                // array default of 0.0, 0.0.
                image.DecodeMatrix[1] = image.DecodeMatrix[3] = image.DecodeMatrix[5] = 1.0;

                //Get the rendered image data from it reference in the native DLL.
                int imageWidth = 0;
                int imageHeight = 0;
                int stride = 0;
                int imageDataSize = 0;
                success = NativeMethods.WorkerGetRenderInfoDimensions(_workspaceClient.Agent.Id, renderInfoRef, ref imageWidth, ref imageHeight, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerGetRenderInfoStride(_workspaceClient.Agent.Id, renderInfoRef, ref stride, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerGetRenderInfoDataSize(_workspaceClient.Agent.Id, renderInfoRef, ref imageDataSize, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                IntPtr imageDataIntPtr = System.IntPtr.Zero;
                success = NativeMethods.WorkerGetRenderInfoData(_workspaceClient.Agent.Id, renderInfoRef, ref imageDataIntPtr, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                image.Width = imageWidth;
                image.Height = imageHeight;
                image.RawStride = stride;
                byte[] imageData = new byte[imageDataSize];
                // The pixels are copied before the finally releases renderInfoRef, which owns the
                // native buffer.
                Marshal.Copy(imageDataIntPtr, imageData, 0, imageDataSize);
                image.ImageData = imageData;
                // The resolution is rounded to the nearest whole DPI: 299.6 becomes 300 and 150.4
                // becomes 150.
                image.XResolution = (int)(options.ResolutionX + 0.5);
                image.YResolution = (int)(options.ResolutionY + 0.5);
                image.ClipWidth = image.Width;
                image.ClipHeight = image.Height;

                // Bitonal output is described as 1-bit gray and everything else as 8-bit RGB;
                // these values are not read back from the render info.
                if (options.ReduceToBitonal)
                {
                    image.ColorSpace = ImageColorSpace.Gray;
                    image.BitsPerComponent = 1;
                }
                else
                {
                    image.ColorSpace = ImageColorSpace.Rgb;
                    image.BitsPerComponent = 8;
                }

                PdfXpress.inst.RaisePageRendered(new PageRenderedEventArgs(this, pageNumber));

                return image;
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseRenderOptions(_workspaceClient.Agent.Id, renderOptionsRef, err);
                NativeMethods.WorkerReleaseRenderInfo(_workspaceClient.Agent.Id, renderInfoRef, err);
            }
        }

        /// <summary>
        /// This method renders a page of the PDF to a byte array formatted for use in EPS files.
        /// </summary>
        /// <param name="pageNumber">The page number to render (0 - GetPageCount()-1).</param>
        /// <param name="options">An object containing rendering options for the render operation.</param>
        /// <returns>Returns the rendered image as a byte array in EPS format.</returns>
        public byte[] RenderPageToEps(int pageNumber, RenderEpsOptions options)
        {
            PdfXpress.inst.RaisePageRendering(new PageRenderingEventArgs(this, pageNumber));

            WorkerErrorInfo err = new WorkerErrorInfo();
            int renderOptionsRef = 0;
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int renderInfoRef = 0;
            try
            {
                //Set render options.
                bool success = NativeMethods.WorkerCreateRenderOptions(_workspaceClient.Agent.Id, ref renderOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                // Only the annotation flag applies to EPS; resolution, selection and bitonal
                // settings are not passed.
                success = NativeMethods.WorkerSetRenderOptionsRenderAnnotations(_workspaceClient.Agent.Id, renderOptionsRef, options.RenderAnnotations, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create the Page Options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Renders the page into EPS data.
                success = NativeMethods.WorkerRenderEPSData(_workspaceClient.Agent.Id, pageInfoRef, renderOptionsRef, ref renderInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get the render info data from the native DLL.
                IntPtr epsBuffer = System.IntPtr.Zero;
                int epsBufferSize = 0;
                success = NativeMethods.WorkerGetRenderInfoDataSize(_workspaceClient.Agent.Id, renderInfoRef, ref epsBufferSize, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerGetRenderInfoData(_workspaceClient.Agent.Id, renderInfoRef, ref epsBuffer, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                byte[] buffer = new byte[epsBufferSize];
                Marshal.Copy(epsBuffer, buffer, 0, epsBufferSize);

                PdfXpress.inst.RaisePageRendered(new PageRenderedEventArgs(this, pageNumber));

                return buffer;
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseRenderOptions(_workspaceClient.Agent.Id, renderOptionsRef, err);
                NativeMethods.WorkerReleaseRenderInfo(_workspaceClient.Agent.Id, renderInfoRef, err);
            }
        }
        #endregion

        #region Bookmark APIs
        /// <summary>
        /// Gets a bookmark context to be the root bookmark of this document... This should never
        /// need to be deleted. For accessing top level bookmarks call GetBookmarkChild and then
        /// GetBookmarkSibling on it.
        /// </summary>
        /// <returns>A bookmark context to be the root bookmark of this document.</returns>
        public BookmarkContext GetBookmarkRoot()
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int bookmarkRootRef = 0;
            bool success = NativeMethods.WorkerGetBookmarkRoot(this._workspaceClient.Agent.Id, this.docInfoRef, ref bookmarkRootRef, err);
            ErrorHandler.HandleErrorInfo(!success, err);
            // The root is marked as not user-created, so it is accepted as a parent by the Add,
            // Get and Remove bookmark methods.
            return new BookmarkContext(this._workspaceClient.Agent, bookmarkRootRef, false);
        }

        /// <summary>
        /// Gets the child bookmark of the bookmark context. A bookmark deeper in the tree structure.
        /// Returns null if no child was found.
        /// </summary>
        /// <param name="parent">The bookmark to get the child of.</param>
        /// <returns>Returns the child bookmark context under the passed in bookmark.</returns>
        public BookmarkContext GetBookmarkChild(BookmarkContext parent)
        {
            if (!parent.IsUserCreated())
            {
                WorkerErrorInfo err = new WorkerErrorInfo();
                int bookmarkChildRef = 0;
                bool success = NativeMethods.WorkerGetBookmarkChild(this._workspaceClient.Agent.Id, parent.BookmarkRef, ref bookmarkChildRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                // A zero reference marks the end of the child chain and yields null.
                if (bookmarkChildRef == 0)
                    return null;

                this.decoy = !this.decoy;
                return new BookmarkContext(this._workspaceClient.Agent, bookmarkChildRef, false);
            }
            // Contexts from CreateBookmark are refused as parents here; only contexts read from
            // the document can be walked.
            throw new ArgumentException("The parameter parent was created using the CreateBookmark() method, please use a bookmark created from calling one of the GetBookmarkXXX() methods");
        }

        /// <summary>
        /// Gets the sibling bookmark context of the passed in bookmark context.
        /// </summary>
        /// <param name="parent">The bookmark to find the sibling of.</param>
        /// <returns>Returns the sibling of the parameter.</returns>
        public BookmarkContext GetBookmarkSibling(BookmarkContext parent)
        {
            if (!parent.IsUserCreated())
            {
                WorkerErrorInfo err = new WorkerErrorInfo();
                int bookmarkSiblingRef = 0;
                bool success = NativeMethods.WorkerGetBookmarkSibling(this._workspaceClient.Agent.Id, parent.BookmarkRef, ref bookmarkSiblingRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                // A zero reference means there is no further sibling, which ends the walk.
                if (bookmarkSiblingRef == 0)
                    return null;

                this.decoy = !this.decoy;
                return new BookmarkContext(this._workspaceClient.Agent, bookmarkSiblingRef, false);
            }
            throw new ArgumentException("The parameter parent was created using the CreateBookmark() method, please use a bookmark created from calling one of the GetBookmarkXXX() methods");
        }

        /// <summary>
        /// Creates a new bookmark to add to the PDF's bookmarks using AddBookmarkChild or AddBookmarkSibling, it does not exist
        /// in the PDF document until one of the Add operations is performed.
        /// This reference user created bookmark reference must be released by calling the RemoveBookmark method or it will leak.
        /// </summary>
        /// <returns>Returns a newly created bookmark context.</returns>
        public BookmarkContext CreateBookmark()
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int bookmarkInfoRef = 0;
            bool success = NativeMethods.WorkerCreateBookmarkContext(this._workspaceClient.Agent.Id, this.docInfoRef, ref bookmarkInfoRef, err, IntPtr.Zero);
            ErrorHandler.HandleErrorInfo(!success, err);
            return new BookmarkContext(this._workspaceClient.Agent, bookmarkInfoRef, true);
        }

        /// <summary>
        /// Adds a child bookmark to the parent. The created bookmark context must be released by calling the RemoveBookmark method when no longer needed (after saving).
        /// </summary>
        /// <param name="parent">The parent bookmark context in which to add the child bookmark to.</param>
        /// <param name="child">The child bookmark context of the parameter passed in.</param>
        public void AddBookmarkChild(BookmarkContext parent, BookmarkContext child)
        {
            if (!parent.IsUserCreated())
            {
                WorkerErrorInfo err = new WorkerErrorInfo();
                int options = 0;
                try
                {
                    bool success = NativeMethods.WorkerCreateBookmarkOptions(_workspaceClient.Agent.Id, ref options, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsTitle(_workspaceClient.Agent.Id, options, child.Title, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsActionPageNumber(_workspaceClient.Agent.Id, options, child.ActionPageNumber, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    // ColorTranslator.ToWin32 packs the colour as 0x00BBGGRR, so Color.Red becomes
                    // 255 and Color.Blue becomes 16711680.
                    success = NativeMethods.WorkerSetBookmarkOptionsColor(_workspaceClient.Agent.Id, options, ColorTranslator.ToWin32(child.Color), err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsStyle(_workspaceClient.Agent.Id, options, (int)child.Style, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationZoomFactor(_workspaceClient.Agent.Id, options, child.DestinationZoomFactor, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationFit(_workspaceClient.Agent.Id, options, (int)child.DestinationFit, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationLeftSet(_workspaceClient.Agent.Id, options, child.IsDestinationLeftSet(), err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationTopSet(_workspaceClient.Agent.Id, options, child.IsDestinationTopSet(), err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationRightSet(_workspaceClient.Agent.Id, options, child.IsDestinationRightSet(), err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationBottomSet(_workspaceClient.Agent.Id, options, child.IsDestinationBottomSet(), err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationLeft(_workspaceClient.Agent.Id, options, child.DestinationLeft, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationTop(_workspaceClient.Agent.Id, options, child.DestinationTop, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationRight(_workspaceClient.Agent.Id, options, child.DestinationRight, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationBottom(_workspaceClient.Agent.Id, options, child.DestinationBottom, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerAddBookmarkChild(_workspaceClient.Agent.Id, parent.BookmarkRef, options, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    decoy = !decoy;
                }
                finally
                {
                    // The options are released whether or not the add succeeded.
                    NativeMethods.WorkerReleaseBookmarkOptions(_workspaceClient.Agent.Id, options, err);
                }
            }
            else
            {
                throw new ArgumentException("The parameter parent was created using the CreateBookmark() method, please use a bookmark created from calling one of the GetBookmarkXXX() methods");
            }
        }

        /// <summary>
        /// Adds a child bookmark to the parent. The created bookmark context must be released by calling the RemoveBookmark method when no longer needed (after saving).
        /// </summary>
        /// <param name="parent">The parent bookmark context in which to add the child bookmark to.</param>
        /// <param name="title">The title of the bookmark.</param>
        /// <param name="targetPageNumber">The target page number of the bookmark.</param>
        [Obsolete("Please use AddBookmarkChild(BookmarkContext parent, BookmarkContext child) instead.")]
        public void AddBookmarkChild(BookmarkContext parent, string title, int targetPageNumber)
        {
            if (!parent.IsUserCreated())
            {
                WorkerErrorInfo err = new WorkerErrorInfo();
                int options = 0;
                try
                {
                    bool success = NativeMethods.WorkerCreateBookmarkOptions(_workspaceClient.Agent.Id, ref options, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsTitle(_workspaceClient.Agent.Id, options, title, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsActionPageNumber(_workspaceClient.Agent.Id, options, targetPageNumber, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerAddBookmarkChild(_workspaceClient.Agent.Id, parent.BookmarkRef, options, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    decoy = !decoy;
                }
                finally
                {
                    NativeMethods.WorkerReleaseBookmarkOptions(_workspaceClient.Agent.Id, options, err);
                }
            }
            else
            {
                throw new ArgumentException("The parameter parent was created using the CreateBookmark() method, please use a bookmark created from calling one of the GetBookmarkXXX() methods");
            }
        }

        /// <summary>
        /// Adds a sibling bookmark to the parent. The created bookmark context must be released by calling the RemoveBookmark method when no longer needed (after saving).
        /// </summary>
        /// <param name="parent">The parent bookmark context in which to add the sibling bookmark to.</param>
        /// <param name="sibling">The sibling bookmark context of the parameter passed in.</param>
        public void AddBookmarkSibling(BookmarkContext parent, BookmarkContext sibling)
        {
            if (!parent.IsUserCreated())
            {
                WorkerErrorInfo err = new WorkerErrorInfo();
                int options = 0;
                try
                {
                    bool success = NativeMethods.WorkerCreateBookmarkOptions(_workspaceClient.Agent.Id, ref options, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsTitle(_workspaceClient.Agent.Id, options, sibling.Title, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsActionPageNumber(_workspaceClient.Agent.Id, options, sibling.ActionPageNumber, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsColor(_workspaceClient.Agent.Id, options, ColorTranslator.ToWin32(sibling.Color), err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsStyle(_workspaceClient.Agent.Id, options, (int)sibling.Style, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationZoomFactor(_workspaceClient.Agent.Id, options, sibling.DestinationZoomFactor, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationLeftSet(_workspaceClient.Agent.Id, options, sibling.IsDestinationLeftSet(), err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationTopSet(_workspaceClient.Agent.Id, options, sibling.IsDestinationTopSet(), err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationRightSet(_workspaceClient.Agent.Id, options, sibling.IsDestinationRightSet(), err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationBottomSet(_workspaceClient.Agent.Id, options, sibling.IsDestinationBottomSet(), err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationFit(_workspaceClient.Agent.Id, options, (int)sibling.DestinationFit, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationLeft(_workspaceClient.Agent.Id, options, sibling.DestinationLeft, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationTop(_workspaceClient.Agent.Id, options, sibling.DestinationTop, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationRight(_workspaceClient.Agent.Id, options, sibling.DestinationRight, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsDestinationBottom(_workspaceClient.Agent.Id, options, sibling.DestinationBottom, err, IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerAddBookmarkSibling(_workspaceClient.Agent.Id, parent.BookmarkRef, options, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    decoy = !decoy;
                }
                finally
                {
                    NativeMethods.WorkerReleaseBookmarkOptions(_workspaceClient.Agent.Id, options, err);
                }
            }
            else
            {
                throw new ArgumentException("The parameter parent was created using the CreateBookmark() method, please use a bookmark created from calling one of the GetBookmarkXXX() methods");
            }
        }

        /// <summary>
        /// Adds a sibling bookmark to the parent. The created bookmark context must be released by calling the RemoveBookmark method when no longer needed (after saving).
        /// </summary>
        /// <param name="parent">The parent bookmark context in which to add the sibling bookmark to.</param>
        /// <param name="title">The title of the bookmark.</param>
        /// <param name="targetPageNumber">The target page number of the bookmark.</param>
        [Obsolete("Please use AddBookmarkSibling(BookmarkContext parent, BookmarkContext sibling) instead.")]
        public void AddBookmarkSibling(BookmarkContext parent, string title, int targetPageNumber)
        {
            if (!parent.IsUserCreated())
            {
                WorkerErrorInfo err = new WorkerErrorInfo();
                int options = 0;
                try
                {
                    bool success = NativeMethods.WorkerCreateBookmarkOptions(_workspaceClient.Agent.Id, ref options, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsTitle(_workspaceClient.Agent.Id, options, title, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerSetBookmarkOptionsActionPageNumber(_workspaceClient.Agent.Id, options, targetPageNumber, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerAddBookmarkSibling(_workspaceClient.Agent.Id, parent.BookmarkRef, options, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    decoy = !decoy;
                }
                finally
                {
                    NativeMethods.WorkerReleaseBookmarkOptions(_workspaceClient.Agent.Id, options, err);
                }
            }
            else
            {
                throw new ArgumentException("The parameter parent was created using the CreateBookmark() method, please use a bookmark created from calling one of the GetBookmarkXXX() methods");
            }
        }

        /// <summary>
        /// Removes a bookmark and all of it's children from the PDF's bookmarks.
        /// </summary>
        /// <param name="bookmark">The bookmark to remove.</param>
        public void RemoveBookmark(BookmarkContext bookmark)
        {
            // Only contexts read from the document can be removed this way.
            if (!bookmark.IsUserCreated())
            {
                WorkerErrorInfo err = new WorkerErrorInfo();
                bool success = NativeMethods.WorkerRemoveBookmark(_workspaceClient.Agent.Id, bookmark.BookmarkRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                this.decoy = !this.decoy;
            }
            else
            {
                throw new ArgumentException("The parameter bookmark was created using the CreateBookmark() method, please use a bookmark created from calling one of the GetBookmarkXXX() methods");
            }
        }
        #endregion

        #region Text search APIs
        /// <summary>
        /// This method returns the TextFinder object by which searches for text can be performed.
        /// </summary>
        /// <param name="pageNumber">The page number for which to search or extract text from (0 - GetPageCount()-1).</param>
        /// <param name="textFinderOptions">The options to use when finding/extracting text.</param>
        /// <returns>Returns the TextFinder object by which searches for text can be performed.</returns>
        public TextFinder GetTextFinder(int pageNumber, TextFinderOptions textFinderOptions)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int textFinderInfoRef = 0;
            int textFinderOptRef = 0;
            try
            {
                //Create the text finder info.
                bool success = NativeMethods.WorkerCreateTextFinderInfo(_workspaceClient.Agent.Id, ref textFinderInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Create a test finder options reference.
                success = NativeMethods.WorkerCreateTextFinderOptions(_workspaceClient.Agent.Id, ref textFinderOptRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the options to ignore Pdf tagged artifacts.
                success = NativeMethods.WorkerSetTextFinderOptionsIgnoreTaggedPdfArtifacts(_workspaceClient.Agent.Id, textFinderOptRef, textFinderOptions.IgnoreTaggedPdfArtifacts, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the options to ignore Pdf text annotations
                success = NativeMethods.WorkerSetTextFinderOptionsIgnoreTextAnnotations(_workspaceClient.Agent.Id, textFinderOptRef, textFinderOptions.IgnoreTextAnnotations, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the options to ignore "character gaps"--that is consider letter by letter PDF text to be "equal to" larger text units.
                success = NativeMethods.WorkerSetTextFinderOptionsIgnoreCharacterGaps(_workspaceClient.Agent.Id, textFinderOptRef, textFinderOptions.IgnoreCharacterGaps, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Generates the text finder information.
                success = NativeMethods.WorkerGenerateTextFinderInfo(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, textFinderInfoRef, textFinderOptRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                // textFinderInfoRef goes to the returned TextFinder; only the options are released
                // below.
                return new TextFinder(this._workspaceClient.Agent, textFinderInfoRef);
            }
            catch
            {
                // No TextFinder owns the info yet, so it is released here.
                NativeMethods.WorkerReleaseTextFinderInfo(_workspaceClient.Agent.Id, textFinderInfoRef, err);
                throw;
            }
            finally
            {
                NativeMethods.WorkerReleaseTextFinderOptions(_workspaceClient.Agent.Id, textFinderOptRef, err);
            }
        }
        #endregion

        /// <summary>
        /// Inserts one or more pages into this Document instance from a source document into the target document.
        /// The target document is the Document instance that this method is being called from.  The source document
        /// is passed in through the options.
        /// </summary>
        /// <param name="options">The options describing the source document, pages and insert position.</param>
        public void InsertPages(InsertPagesOptions options)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int insertPagesOpt = 0;
            bool success = false;
            bool canceled = false;

            // The InsertPages function in C span inserts at the destination after the passed in page number
            // So just make sure this works as expected to the api callers
            PageList insertPageList = options.PageList;
            // An empty list stands for all pages of the source, as PageList's summary says.
            if (insertPageList.Count == 0)
            {
                insertPageList = new PageList();
                insertPageList.Add(new PageRange());
            }
            // Every range is inserted after the same target page, so the list is walked from the
            // back to leave the ranges in list order. For example, with ranges A then B and
            // InsertAtPageNumber 3, B goes in after page 2 first, then A goes in after page 2
            // ahead of it, giving A, B.
            BackListEnumerable backList = new BackListEnumerable(insertPageList);
            foreach (PageRange pgRange in backList)
            {
                GCHandle gcCancelInsertPages = new GCHandle();
                try
                {
                    //Create the callback on the worker that will attempt to cancel inserting the pages.
                    NativeMethods.CancelInsertPagesCallback cb = this.CancelInsertPagesCallback;
                    // The GCHandle keeps the delegate reachable while native code may call it. It
                    // is freed in the finally once WorkerInsertPages has returned.
                    gcCancelInsertPages = GCHandle.Alloc(cb);
                    success = NativeMethods.WorkerCreateInsertPagesOptions(_workspaceClient.Agent.Id, ref insertPagesOpt, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetInsertPageOptionsCancelProc(_workspaceClient.Agent.Id, insertPagesOpt, cb, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Target document.
                    success = NativeMethods.WorkerSetInsertPageOptionsTargetDocument(_workspaceClient.Agent.Id, insertPagesOpt, this.docInfoRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    // Insert pages will insert after the page passed in, since we want them to be inserted at the begining of the document
                    // we will use page number -1.
                    int insertAtPageNumber = options.InsertAtPageNumber == -1 ? this.PageCount - 1 : options.InsertAtPageNumber - 1;
                    // The native call inserts after the given page, so 1 is subtracted.
                    // InsertAtPageNumber 0 becomes -1 and puts the pages at the front, and 3
                    // becomes 2 so the first inserted page ends up as page 3; -1 appends after the
                    // last page.
                    success = NativeMethods.WorkerSetInsertPageOptionsAfterPageNumber(_workspaceClient.Agent.Id, insertPagesOpt, insertAtPageNumber, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Source document.
                    success = NativeMethods.WorkerSetInsertPageOptionsSourceDocument(_workspaceClient.Agent.Id, insertPagesOpt, options.SourceDocument.DocumentId, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    // Page numbers.
                    if (pgRange.UseAllPages)
                    {
                        // For all pages, only the start page is set; no page count is passed.
                        success = NativeMethods.WorkerSetInsertPageOptionsSourceStartPage(_workspaceClient.Agent.Id, insertPagesOpt, 0, err);
                        ErrorHandler.HandleErrorInfo(!success, err);
                    }
                    else
                    {
                        success = NativeMethods.WorkerSetInsertPageOptionsSourceStartPage(_workspaceClient.Agent.Id, insertPagesOpt, pgRange.StartPageNumber, err);
                        ErrorHandler.HandleErrorInfo(!success, err);
                        success = NativeMethods.WorkerSetInsertPageOptionsSourceNumberOfPages(_workspaceClient.Agent.Id, insertPagesOpt, pgRange.PageCount, err);
                        ErrorHandler.HandleErrorInfo(!success, err);
                    }
                    success = NativeMethods.WorkerSetInsertPageOptionsIncludeBookmarks(_workspaceClient.Agent.Id, insertPagesOpt, options.IncludeSourceBookmarks, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetInsertPageOptionsIncludeArticleThreads(_workspaceClient.Agent.Id, insertPagesOpt, options.IncludeArticleThreads, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                    success = NativeMethods.WorkerSetInsertPageOptionsIncludeDocumentData(_workspaceClient.Agent.Id, insertPagesOpt, options.IncludeAllDocumentData, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    success = NativeMethods.WorkerInsertPages(_workspaceClient.Agent.Id, insertPagesOpt, ref canceled, err);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                finally
                {
                    NativeMethods.WorkerReleaseInsertPagesOptions(_workspaceClient.Agent.Id, insertPagesOpt, err);
                    if (gcCancelInsertPages.IsAllocated)
                        gcCancelInsertPages.Free();
                }
                // A cancel stops the remaining ranges. Ranges already inserted stay in the
                // document.
                if (canceled) break;
            }
        }

        /// <summary>
        /// Encapsulates a method that handles the CancelInsertPages event.
        /// </summary>
        public delegate void CancelInsertPagesEventHandler(object sender, CancelInsertPagesEventArgs e);
        /// <summary>
        /// Raised repeatedly during InsertPages to provide the opportunity to cancel the operation.
        /// </summary>
        /// <remarks>
        /// Depending on you hardware and the nature of the content, the InsertPages method may
        /// run for a few milliseconds.  Despite this, raising the CancelInsertPages may
        /// not be fruitful and certainly is not related to system responsiveness.
        /// To canceled an in-progress operation:
        /// <list type="number">
        /// <item>
        /// <description>Add an event handler for the CancelInsertPages event.</description>
        ///	</item>
        ///	<item>
        /// <description>Check or detect external conditions (e.g.; user-input).</description>
        ///	</item>
        ///	<item>
        /// <description>If so, fire the event and set the e.Cancel property to 'true'.</description>
        ///	</item>
        ///	</list>
        ///	</remarks>
        public event CancelInsertPagesEventHandler CancelInsertPages;
        // Called by the TRDLL in a worker thread
        private bool CancelInsertPagesCallback(IntPtr instance)
        {
            // This runs on the thread the native insert calls it from, so handlers do too.
            // Returning true asks the insert to stop.
            if (this.CancelInsertPages != null)
            {
                CancelInsertPagesEventArgs args = new CancelInsertPagesEventArgs();
                this.CancelInsertPages(this, args);
                if (args.Cancel)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The options reference, the callback handle and the canceled flag come back by ref so
        /// that the caller's finally can release and free them even when a step in here throws
        /// partway through. newDocumentPageCount is only read here; the caller advances it.
        /// </summary>
        private void ExtractPageRange(
            ref int insertPagesOptRef, Document newDocument, ref int newDocumentPageCount,
            PageRange pageRange, WorkerErrorInfo errorInfo,
            ref GCHandle cancelInsertPagesCallbackGCHandle, ref bool canceled)
        {
            bool success = false;

            NativeMethods.CancelInsertPagesCallback cb = this.CancelInsertPagesCallback;
            cancelInsertPagesCallbackGCHandle = GCHandle.Alloc(cb);
            success = NativeMethods.WorkerCreateInsertPagesOptions(_workspaceClient.Agent.Id, ref insertPagesOptRef, errorInfo);
            ErrorHandler.HandleErrorInfo(!success, errorInfo);
            success = NativeMethods.WorkerSetInsertPageOptionsCancelProc(_workspaceClient.Agent.Id, insertPagesOptRef, cb, errorInfo);
            ErrorHandler.HandleErrorInfo(!success, errorInfo);

            //Source document.
            success = NativeMethods.WorkerSetInsertPageOptionsSourceDocument(_workspaceClient.Agent.Id, insertPagesOptRef, this.docInfoRef, errorInfo);
            ErrorHandler.HandleErrorInfo(!success, errorInfo);

            //Target document.
            success = NativeMethods.WorkerSetInsertPageOptionsTargetDocument(_workspaceClient.Agent.Id, insertPagesOptRef, newDocument.DocumentId, errorInfo);
            ErrorHandler.HandleErrorInfo(!success, errorInfo);
            // Insert pages will insert after the page passed in, since we want them to be inserted at the end of the document
            // we will use n-1 where n is the page count (this will actually be the newDocumentPageCount - 1;
            success = NativeMethods.WorkerSetInsertPageOptionsAfterPageNumber(_workspaceClient.Agent.Id, insertPagesOptRef, (newDocumentPageCount - 1), errorInfo);
            // The pages are appended by inserting after the last existing page. For example, range
            // (0, 2) into an empty document goes after page -1 and becomes pages 0-1; with the
            // count then at 2, range (5, 3) goes after page 1 and becomes pages 2-4.
            ErrorHandler.HandleErrorInfo(!success, errorInfo);

            // Page numbers.
            if (pageRange.UseAllPages)
            {
                success = NativeMethods.WorkerSetInsertPageOptionsSourceStartPage(_workspaceClient.Agent.Id, insertPagesOptRef, 0, errorInfo);
                ErrorHandler.HandleErrorInfo(!success, errorInfo);
            }
            else
            {
                success = NativeMethods.WorkerSetInsertPageOptionsSourceStartPage(_workspaceClient.Agent.Id, insertPagesOptRef, pageRange.StartPageNumber, errorInfo);
                ErrorHandler.HandleErrorInfo(!success, errorInfo);
                success = NativeMethods.WorkerSetInsertPageOptionsSourceNumberOfPages(_workspaceClient.Agent.Id, insertPagesOptRef, pageRange.PageCount, errorInfo);
                ErrorHandler.HandleErrorInfo(!success, errorInfo);
            }

            // Make some decisions for the move.
            success = NativeMethods.WorkerSetInsertPageOptionsIncludeBookmarks(_workspaceClient.Agent.Id, insertPagesOptRef, true, errorInfo);
            ErrorHandler.HandleErrorInfo(!success, errorInfo);
            success = NativeMethods.WorkerSetInsertPageOptionsIncludeArticleThreads(_workspaceClient.Agent.Id, insertPagesOptRef, false, errorInfo);
            ErrorHandler.HandleErrorInfo(!success, errorInfo);
            success = NativeMethods.WorkerSetInsertPageOptionsIncludeDocumentData(_workspaceClient.Agent.Id, insertPagesOptRef, false, errorInfo);
            ErrorHandler.HandleErrorInfo(!success, errorInfo);

            success = NativeMethods.WorkerInsertPages(_workspaceClient.Agent.Id, insertPagesOptRef, ref canceled, errorInfo);
            ErrorHandler.HandleErrorInfo(!success, errorInfo);
        }

        /// <summary>
        /// This method copies the specified pages into new documents, according to the extract options passed in.
        /// </summary>
        /// <param name="extractOptions">Options to pass in to the ExtractPages method.</param>
        /// <returns>A List of Document objects containing the pages extracted.</returns>
        public List<Document> ExtractPages(ExtractPagesOptions extractOptions)
        {
            bool shouldClearDocumentsCreated = false;
            PdfXpress parentPdfXpressRef = _pdfXpress;

            WorkerErrorInfo err = new WorkerErrorInfo();
            int insertPagesOptRef = 0;
            bool canceled = false;

            List<Document> createdDocuments = new List<Document>();

            try
            {
                //Either create one document per extracted page, or a single document holding all of them.
                if (extractOptions.OnePagePerDocument)
                {
                    foreach (PageRange p in extractOptions.PageList)
                    {
                        int startPageNumer = p.StartPageNumber;
                        int pageCountToExtract = p.PageCount;
                        // This check runs before UseAllPages is looked at, so an all-pages range
                        // still needs a positive PageCount.
                        if (pageCountToExtract <= 0)
                        {
                            shouldClearDocumentsCreated = true;
                            throw new ArgumentException("PageRange.PageCount of the ExtractPagesOptions' PageList must be greater than 0.");
                        }

                        if (p.UseAllPages)
                        {
                            int docPageCount = 0;
                            bool success = NativeMethods.WorkerGetDocumentInfoPageCount(_workspaceClient.Agent.Id, this.docInfoRef, ref docPageCount, err);
                            ErrorHandler.HandleErrorInfo(!success, err);
                            startPageNumer = 0;
                            pageCountToExtract = docPageCount;
                        }

                        for (int extractPgNbr = startPageNumer; extractPgNbr < (startPageNumer + pageCountToExtract); extractPgNbr++)
                        {
                            Document newDoc = new Document(parentPdfXpressRef);
                            // Each new document is added to the list before anything is inserted
                            // into it, so the cleanup in the outer finally also disposes a
                            // document whose insert failed.
                            createdDocuments.Add(newDoc);

                            // Each new document starts out empty.
                            int currentNewDocumentPageCount = 0;
                            GCHandle gcCancelInsertPages = new GCHandle();
                            try
                            {
                                PageRange newRange = new PageRange(extractPgNbr, 1);
                                ExtractPageRange(ref insertPagesOptRef, newDoc, ref currentNewDocumentPageCount,
                                    newRange, err, ref gcCancelInsertPages, ref canceled);
                            }
                            catch
                            {
                                shouldClearDocumentsCreated = true;
                                throw;
                            }
                            finally
                            {
                                NativeMethods.WorkerReleaseInsertPagesOptions(_workspaceClient.Agent.Id, insertPagesOptRef, err);
                                if (gcCancelInsertPages.IsAllocated)
                                    gcCancelInsertPages.Free();
                            }
                            if (canceled)
                                break;
                        }
                        if (canceled)
                            break;
                    }
                }
                else // only one output document
                {
                    Document extractedDocument = new Document(parentPdfXpressRef);
                    createdDocuments.Add(extractedDocument);
                    int newDocumentPageCount = 0;
                    foreach (PageRange p in extractOptions.PageList)
                    {
                        if (p.PageCount <= 0)
                        {
                            shouldClearDocumentsCreated = true; // abort, nothing to be done
                            throw new ArgumentException("PageRange.PageCount of the ExtractPagesOptions' PageList must be greater than 0.");
                        }
                        GCHandle gcCancelInsertPages = new GCHandle();
                        try
                        {
                            ExtractPageRange(ref insertPagesOptRef, extractedDocument, ref newDocumentPageCount,
                                p, err, ref gcCancelInsertPages, ref canceled);
                            // The next range is appended after the last page the document has now.
                            newDocumentPageCount = extractedDocument.PageCount;
                        }
                        catch
                        {
                            shouldClearDocumentsCreated = true;
                            throw;
                        }
                        finally
                        {
                            NativeMethods.WorkerReleaseInsertPagesOptions(_workspaceClient.Agent.Id, insertPagesOptRef, err);
                            if (gcCancelInsertPages.IsAllocated)
                                gcCancelInsertPages.Free();
                        }
                        if (canceled)
                            break;
                    }
                }
            }
            finally
            {
                // The documents are disposed only when an insert threw. After a cancel, the
                // documents are returned holding the pages copied so far.
                if (shouldClearDocumentsCreated)
                {
                    foreach (Document createdDoc in createdDocuments)
                    {
                        createdDoc.Dispose();
                    }
                }
            }
            return createdDocuments;
        }
        /// <summary>
        /// Moves the page from its current location to a new location within the same file context.
        /// </summary>
        /// <param name="pageNumber">The page number to move from (0 - GetPageCount()-1).</param>
        /// <param name="toPageNumber">The page number to move the page to (0 - GetPageCount()-1).</param>
        public void MovePage(int pageNumber, int toPageNumber)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int movePagesOptRef = 0;
            bool success = false;

            try
            {
                //Create move page options
                success = NativeMethods.WorkerCreateMovePagesOptions(_workspaceClient.Agent.Id, ref movePagesOptRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set target document
                success = NativeMethods.WorkerSetMovePageOptionsSourceDocument(_workspaceClient.Agent.Id, movePagesOptRef, this.docInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set page number
                success = NativeMethods.WorkerSetMovePageOptionsPageNumber(_workspaceClient.Agent.Id, movePagesOptRef, pageNumber, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Move a page in terms of C lib is Zero-indexed relative to a zero-indexed page
                //so to simplify this we just subtract one from the page and let the C lib do its thing.
                int movePageAfter = toPageNumber - 1;
                // The native move places the page after the given index, so toPageNumber - 1 is
                // passed. A target of 0 becomes -1 (front of the document), and 3 becomes 2.
                success = NativeMethods.WorkerSetMovePageOptionsMoveToAfterPage(_workspaceClient.Agent.Id, movePagesOptRef, movePageAfter, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Perform the move.
                success = NativeMethods.WorkerMovePage(_workspaceClient.Agent.Id, movePagesOptRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleaseMovePagesOptions(_workspaceClient.Agent.Id, movePagesOptRef, err);
            }
        }

        /// <summary>
        /// Document level metadata.
        /// </summary>
        /// <remarks>
        /// Technically, the PDF Reference specification defines six properties in
        /// the document's information dictionary. These properties are made available
        /// by the DocumentMetadata object as both language-agnostic and .NET object types.
        /// </remarks>
        public DocumentMetadata DocumentMetadata
        {
            get
            {
                // The metadata object is created once, cached, and disposed by Dispose(true). It
                // owns docMetadataRef from then on.
                if (this._documentMetadata == null)
                {
                    WorkerErrorInfo err = new WorkerErrorInfo();
                    int docMetadataRef = 0;
                    //Create the metadata info.
                    bool success = NativeMethods.WorkerCreateMetadataInfoContent(_workspaceClient.Agent.Id, ref docMetadataRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Set the metadata info to use this document for setting and getting metadata.
                    success = NativeMethods.WorkerSetMetadataInfoDocument(_workspaceClient.Agent.Id, docMetadataRef, this.docInfoRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Initialize the metadata.
                    success = NativeMethods.WorkerInitializeMetadataInfoContent(_workspaceClient.Agent.Id, docMetadataRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    this._documentMetadata = new DocumentMetadata(_workspaceClient.Agent, docMetadataRef);
                }
                return this._documentMetadata;
            }
        }

        #region Security APIs
        /// <summary>
        /// This method returns the Security Object for this document.
        /// If this method returns null then this document does not have security on it.
        /// </summary>
        /// <param name="ownerPassword">
        /// Password to access the document for modfifying permissions.
        /// Can be emtpy to either get Security information with limited editing ability or to pre-fetch security for a document opened with an User password.
        /// </param>
        /// <returns>Returns the Security Object for this document.  If this method returns null then this document does not have security on it.</returns>
        public Security GetSecurity(String ownerPassword)
        {
            // A Security that was added or removed but not yet saved blocks any new query; Save,
            // SaveToBuffer and SaveToHandle clear both flags.
            if ((this._security != null) && this._security.WasRemoved)
                throw new PdfXpressException("Security has already been removed from this Document, it must be saved first.");
            if ((this._security != null) && this._security.WasAdded)
                throw new PdfXpressException("Security has been recently added to this Document, it must be saved first.");

            WorkerErrorInfo err = new WorkerErrorInfo();
            bool hasOwnerAccessRights = false;
            bool hasSecurity = false;
            bool appliedUserPassword = false;
            EncryptMethod encryptMethod;

            //Create the security info reference.
            bool success = NativeMethods.WorkerCreateSecurityInfo(_workspaceClient.Agent.Id, ref this.securityInfoRef, err);
            // Each call stores a newly created reference in securityInfoRef, replacing whatever an
            // earlier call left there.
            ErrorHandler.HandleErrorInfo(!success, err);

            //The Document has Security information.
            success = NativeMethods.WorkerDocumentGetSecurityInfo(this._workspaceClient.Agent.Id, this.docInfoRef, this.securityInfoRef, ownerPassword, out hasOwnerAccessRights, out hasSecurity, out appliedUserPassword, err);
            // When the document has no security, or the query failed, the new security info is
            // released at once. The method then returns null, or throws just below.
            if (!success || !hasSecurity)
            {
                //Release the security object.
                bool releaseSuccess = NativeMethods.WorkerReleaseSecurityInfo(this._workspaceClient.Agent.Id, this.securityInfoRef, err);
                if (releaseSuccess)
                    this.securityInfoRef = 0;
            }
            // The error is raised only after the security info has been released and zeroed, so a
            // throw here does not leave securityInfoRef pointing at a released object.
            ErrorHandler.HandleErrorInfo(!success, err);

            //Check to see if there is no security on the document, if so just bail.
            if (!hasSecurity)
                return null;

            //Check to see if the user accessed the document using the user password.  If so we need to empty the open password from the.
            //security object so the document doesn't get re-encrypted on saves.
            if (!appliedUserPassword)
                this._openPassword = string.Empty;

            //Check to see what encrypted method the Document uses.
            success = NativeMethods.WorkerDocumentGetEncryptMethod(this._workspaceClient.Agent.Id, this.docInfoRef, this.securityInfoRef, out encryptMethod, err);
            if (!success)
            {
                //Release the security object.
                bool releaseSuccess = NativeMethods.WorkerReleaseSecurityInfo(this._workspaceClient.Agent.Id, this.securityInfoRef, err);
                if (releaseSuccess)
                    this.securityInfoRef = 0;
            }
            ErrorHandler.HandleErrorInfo(!success, err);
            //Create the C# security object.
            this._security = new Security(this._workspaceClient.Agent, this.docInfoRef, this.securityInfoRef, this._openPassword, ownerPassword, encryptMethod);
            // The owner password is kept only once the Security object has been built, so a failed
            // query leaves the previous value in place.
            this._ownerPassword = ownerPassword;

            //Update the Security Object to in-sync permissions from the document.
            this._security.HasOwnerAccessRights = hasOwnerAccessRights;

            return this._security;
        }

        /// <summary>
        /// This method removes the Security from this document.  To completely remove.
        /// the Security on a Document you must call this method and then Save the Document.
        /// </summary>
        public void RemoveSecurity()
        {
            // The guards run in a fixed order: a pending add, then no Security acquired yet, then
            // missing owner rights, then a pending removal. GetSecurity with the owner password
            // has to succeed first.
            WorkerErrorInfo err = new WorkerErrorInfo();

            //Check to see if we can edit the Security object (this happens when we've just added security and not called save yet).
            if ((this._security != null) && this._security.WasAdded)
                throw new PdfXpressException("Security has been recently added to this Document, it must be saved first.");

            //Check to see if we have already acquired the security object.
            if (this._security == null)
                throw new PdfXpressException("Security has not been acquired yet.");

            //See if the we have have enough rights to edit the document's security.
            if ((this._security != null) && !this._security.HasOwnerAccessRights)
                throw new PdfXpressException("Editing Security is not permitted.");

            //Check to see if we have already removed the security object, just bail out.
            if ((this._security != null) && this._security.WasRemoved)
                throw new PdfXpressException("Security has already been removed from this Document, it must be saved first.");

            //Remove any Security the document has.
            bool success = NativeMethods.WorkerDocumentRemoveSecurityInfo(this._workspaceClient.Agent.Id, this.docInfoRef, this.securityInfoRef, err);
            // WasRemoved is set only after the native removal succeeded. It stays set until a save
            // clears it.
            ErrorHandler.HandleErrorInfo(!success, err);

            //Record that we removed the security.
            this._security.WasRemoved = true;
        }

        private void SetPermissionIfApplicable(Permission permission, PermissionStatus permissionStatus, EncryptMethod encryptMethod, WorkerErrorInfo errorInfo)
        {
            //See if the permission should be set to the document, or if it isn't applicable.
            if (permissionStatus != PermissionStatus.NotApplicable)
            {
                //Determine if the permission status is a boolean or not.
                bool permissionAllowed = false;
                // Only Allowed grants the permission; NotAllowed, and any other status that is not
                // NotApplicable, writes false.
                if (permissionStatus == PermissionStatus.Allowed)
                    permissionAllowed = true;
                else if (permissionStatus == PermissionStatus.NotAllowed)
                    permissionAllowed = false;

                bool success = NativeMethods.WorkerDocumentSetPermissionAllowed(this._workspaceClient.Agent.Id, this.docInfoRef, this.securityInfoRef, encryptMethod, (Permission)permission, permissionAllowed, errorInfo);
                ErrorHandler.HandleErrorInfo(!success, errorInfo);
            }
        }

        /// <summary>
        /// This method adds Security onto a document.  The Security object's object.
        /// Owner password must be non empty before calling this method.
        /// To add security you must call this method and then Save the Document.
        /// </summary>
        /// <param name="security">Security object to apply to the document, when saved.</param>
        public void AddSecurity(Security security)
        {
            if (security == null)
                throw new ArgumentNullException();

            if ((security.OwnerPassword == null) || (security.OwnerPassword == ""))
                throw new PdfXpressException("In order to add Security to the Document, an Owner Password must be specified.");

            if ((this._security != null) && this._security.WasRemoved)
                throw new PdfXpressException("Security has already been removed from this Document, it must be saved first.");

            //Check to see if the document already has security.
            Security docSecurity = this.GetSecurity(string.Empty);
            // GetSecurity with an empty owner password is used only as a probe. A non-null result
            // means the document is already secured, so the probe object is disposed before
            // throwing.
            if (docSecurity != null)
            {
                docSecurity.Dispose();
                docSecurity = null;
                throw new PdfXpressException("Document already has Security.");
            }

            //Perform error checking on the security passed in based on the Encrypt Method.
            if (security.EncryptMethod == EncryptMethod.RC4_40)
            {
                // Under RC4_40, these four permissions have to stay NotApplicable; any other value
                // is rejected before the document gets the security.
                if (security.DocumentAssembly != PermissionStatus.NotApplicable)
                    throw new PdfXpressException(String.Format("The permission DocumentAssembly is not applicable for the current EncryptMethod."));
                if (security.SigningAndFillingOfFormFields != PermissionStatus.NotApplicable)
                    throw new PdfXpressException(String.Format("The permission SigningAndFillingOfFormFields is not applicable for the current EncryptMethod."));
                if (security.ContentCopyingForAccessibility != PermissionStatus.NotApplicable)
                    throw new PdfXpressException(String.Format("The permission ContentCopyingForAccessibility is not applicable for the current EncryptMethod."));
                if (security.HighResolutionPrinting != PermissionStatus.NotApplicable)
                    throw new PdfXpressException(String.Format("The permission HighResolutionPrinting is not applicable for the current EncryptMethod."));
            }

            //Create the error variable.
            WorkerErrorInfo err = new WorkerErrorInfo();

            //Get the security reference.
            bool success = NativeMethods.WorkerCreateSecurityInfo(_workspaceClient.Agent.Id, ref this.securityInfoRef, err);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Add the Security object to the document.
            success = NativeMethods.WorkerDocumentAddSecurityInfo(this._workspaceClient.Agent.Id, this.docInfoRef, this.securityInfoRef, err);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Set the Owner password on the security object in the document.
            success = NativeMethods.WorkerDocumentSetOwnerPassword(this._workspaceClient.Agent.Id, this.docInfoRef, this.securityInfoRef, security.OwnerPassword, err);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Set the User password on the security object in the document.
            success = NativeMethods.WorkerDocumentSetUserPassword(this._workspaceClient.Agent.Id, this.docInfoRef, this.securityInfoRef, security.UserPassword, err);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Set the security object to use the correct encryption method.
            success = NativeMethods.WorkerDocumentSetEncryptMethod(this._workspaceClient.Agent.Id, this.docInfoRef, this.securityInfoRef, security.EncryptMethod, err);
            ErrorHandler.HandleErrorInfo(!success, err);

            //Set ChangingTheDocument
            this.SetPermissionIfApplicable(Permission.ChangingTheDocument, security.ChangingTheDocument, security.EncryptMethod, err);

            //Set Commenting
            this.SetPermissionIfApplicable(Permission.Commenting, security.Commenting, security.EncryptMethod, err);

            //Set ContentCopying
            this.SetPermissionIfApplicable(Permission.ContentCopying, security.ContentCopying, security.EncryptMethod, err);

            //Set ContentCopyingForAccessibility
            this.SetPermissionIfApplicable(Permission.ContentCopyingForAccessibility, security.ContentCopyingForAccessibility, security.EncryptMethod, err);

            //Set DocumentAssembly
            this.SetPermissionIfApplicable(Permission.DocumentAssembly, security.DocumentAssembly, security.EncryptMethod, err);

            //Set HighResolutionPrinting
            this.SetPermissionIfApplicable(Permission.HighResolutionPrinting, security.HighResolutionPrinting, security.EncryptMethod, err);

            //Set Print
            this.SetPermissionIfApplicable(Permission.Print, security.Print, security.EncryptMethod, err);

            //Set SigningAndFillingOfFormFields
            this.SetPermissionIfApplicable(Permission.SigningAndFillingOfFormFields, security.SigningAndFillingOfFormFields, security.EncryptMethod, err);

            // The caller's object becomes this document's security. WasAdded blocks GetSecurity
            // and RemoveSecurity until a save clears it.
            this._security = security;
            this._security.WasAdded = true;
            this._security.HasOwnerAccessRights = true;
        }
        #endregion

        /// <summary>
        /// This method sets the rotation of a page in this document.
        /// </summary>
        /// <param name="pageNumber">The page number to apply the rotation angle to (0 - GetPageCount()-1).</param>
        /// <param name="rotationAngle">The angle to rotate to.</param>
        public void SetRotationOfPage(int pageNumber, RotateAngle rotationAngle)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pageInfoRef = 0;
            int pageOptionsRef = 0;
            int cRotateAngle = 0;

            try
            {
                //Create page options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the page.
                success = NativeMethods.WorkerOpenPage(this._workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptionsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Rotate the page.
                switch (rotationAngle)
                {
                    // The angle is checked after the page has been opened, inside the try, so the
                    // finally still releases the page.
                    case RotateAngle.Rotate0:
                    case RotateAngle.Rotate90:
                    case RotateAngle.Rotate180:
                    case RotateAngle.Rotate270:
                        cRotateAngle = (int)rotationAngle;
                        break;
                    default:
                        throw new ArgumentException("Invalid value, please choose a valid angle.", "rotationAngle");
                }

                success = NativeMethods.WorkerRotatePage(_workspaceClient.Agent.Id, pageInfoRef, cRotateAngle, err, IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptionsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
            }
        }

        #region Annotation APIs
        /// <summary>
        /// This method returns the number of annotations on the specified page.
        /// </summary>
        /// <param name="whichPage">The page number to return the count of annotations from (0 - GetPageCount()-1).</param>
        /// <returns>The count of annotations on the specified page.</returns>
        public int GetAnnotationCount(int whichPage)
        {
            //Ensure that the user is passing in a page number that is in within the range of pages of this document.
            PdfxAssert.IsInRangeInclusive("whichPage", whichPage, 0, this.PageCount - 1);

            // With zero pages, the range check above becomes 0..-1 and rejects every index.
            WorkerErrorInfo err = new WorkerErrorInfo();
            int count = 0;
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            try
            {
                //Create page options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Opens a page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.DocumentId, whichPage, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Gets the number of annotations on the page.
                success = NativeMethods.WorkerGetPageInfoAnnotionCount(_workspaceClient.Agent.Id, pageInfoRef, ref count, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
            }

            return count;
        }

        /// <summary>
        /// This method returns the name of the specified annotation on the specified page.
        /// </summary>
        /// <param name="whichPage">The page number of the annotation to get the name for (0 - GetPageCount()-1).</param>
        /// <param name="whichAnnotation">The index of the annotation to return the name of.</param>
        /// <returns>The name of the annotation, or an empty string if it has none.</returns>
        public string GetAnnotationName(int whichPage, int whichAnnotation)
        {
            //Ensure that the user is passing in a page number that is in within the range of pages of this document.
            PdfxAssert.IsInRangeInclusive("whichPage", whichPage, 0, this.PageCount - 1);

            // A page with no annotations gets its own message instead of the range error below.
            if (this.GetAnnotationCount(whichPage) == 0)
            {
                string resourceName = this.stringResources.GetString("pageIndexDoesNotContainAnnotationsMessage", CultureInfo.CurrentUICulture);
                throw new PdfXpressException(resourceName, null);
            }

            // The annotation count is fetched again here, opening and releasing the page once
            // more.
            PdfxAssert.IsInRangeInclusive("whichAnnotation", whichAnnotation, 0, this.GetAnnotationCount(whichPage) - 1);

            WorkerErrorInfo err = new WorkerErrorInfo();
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int annotationInfoRef = 0;
            try
            {
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Opens a page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.DocumentId, whichPage, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Gets the annotation at the given index.
                success = NativeMethods.WorkerGetAnnotationByIndex(_workspaceClient.Agent.Id, pageInfoRef, whichAnnotation, ref annotationInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Copy out the name of this annotation
                IntPtr namePtr = System.IntPtr.Zero;
                success = NativeMethods.WorkerGetAnnotationInfoName(_workspaceClient.Agent.Id, annotationInfoRef, out namePtr, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                if (IntPtr.Zero == namePtr)
                {
                    return "";
                }
                else
                {
                    // Annotation names are read as UTF-16, unlike the ANSI strings used elsewhere
                    // in this class; a null pointer gives an empty string.
                    return Marshal.PtrToStringUni(namePtr);
                }
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseAnnotationInfo(_workspaceClient.Agent.Id, annotationInfoRef, err);
            }
        }

        // Called by the TRDLL in a worker thread
        private bool OnContinueImportEvent(IntPtr clientDataPtr)
        {
            // With no handler attached, the return value is whatever ContinueEventArgs starts
            // KeepGoing at.
            ContinueEventArgs args = new ContinueEventArgs();
            if (this._onContinueImport != null)
            {
                this._onContinueImport(this /*sender*/, args);
            }
            return args.KeepGoing;
        }

        private ContinueEventHandler _onContinueImport;
        /// <summary>
        /// This is a callback event that allows you to cancel the operation where
        /// we will check this event out to see if the user wants us to continue.
        /// </summary>
        public event ContinueEventHandler ContinueImport
        {
            add
            {
                this._onContinueImport += value;
            }
            remove
            {
                this._onContinueImport -= value;
            }
        }

        private ContinueEventHandler _onContinueExport;
        // Called by the TRDLL in a worker thread
        private bool OnContinueExportEvent(IntPtr clientDataPtr)
        {
            ContinueEventArgs args = new ContinueEventArgs();
            if (this._onContinueExport != null)
            {
                this._onContinueExport(this /*sender*/, args);
            }
            return args.KeepGoing;
        }

        /// <summary>
        /// This is a callback event that allows you to cancel the operation where
        /// we will check this event out to see if the user wants us to continue.
        /// </summary>
        public event ContinueEventHandler ContinueExport
        {
            add
            {
                this._onContinueExport += value;
            }
            remove
            {
                this._onContinueExport -= value;
            }
        }

        /// <summary>
        /// This method returns a byte array containing XFDF data.
        /// </summary>
        /// <param name="options">The options selecting the page, annotation and encoding to export.</param>
        /// <remarks>
        ///     <para>
        ///         Exporting an XFDF file (Version 3.0) allows for the sharing of specific annotations
        ///         on a limited number of PDF objects, referenced by the <b>page</b> and <b>annots</b>
        ///         node ids. For this reason, exporting is executed within a page context.
        ///     </para>
        ///     <para>
        ///         The ownership of the returned buffer lies completely with the client code.
        ///     </para>
        /// </remarks>
        public byte[] ExportXfdf(XfdfOptions options)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int annotationInfoRef = 0;
            int xmlDataBindingOptionsRef = 0;
            int xfdfInfoRef = 0;
            GCHandle? continueExportGcHandle = default(GCHandle?);
            GCHandle? didMarshalAnnotationGcHandle = default(GCHandle?);
            try
            {
                bool success = default(bool);
                int rarRef = 0;
                // The scope is chosen by index. WhichPage -1 means the whole document and requires
                // WhichAnnotation -1. A page with WhichAnnotation -1 means the whole page.
                // Otherwise a single annotation is used.
                if (-1 == options.WhichPage)
                {
                    PdfxAssert.AreEqual("options.WhichAnnotation", options.WhichAnnotation, -1);
                    rarRef = this.docInfoRef;
                }
                else
                {
                    PdfxAssert.IsInRangeInclusive("options.WhichPage", options.WhichPage, 0, this.PageCount - 1);

                    //Create page options.
                    success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Opens a page.
                    success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, options.WhichPage, pgOptsRef, ref pageInfoRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    if (-1 == options.WhichAnnotation)
                    {
                        rarRef = pageInfoRef;
                    }
                    else
                    {
                        PdfxAssert.IsInRangeInclusive("options.WhichAnnotation", options.WhichAnnotation, 0, this.GetAnnotationCount(options.WhichPage) - 1);

                        //Gets the annotation at the given index.
                        success = NativeMethods.WorkerGetAnnotationByIndex(_workspaceClient.Agent.Id, pageInfoRef, options.WhichAnnotation, ref annotationInfoRef, err);
                        ErrorHandler.HandleErrorInfo(!success, err);

                        rarRef = annotationInfoRef;
                    }
                }

                //Create the XML databinding query options.
                success = NativeMethods.WorkerCreateXmlDataBindingOptions(_workspaceClient.Agent.Id, ref xmlDataBindingOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the data binding activity reference.
                success = NativeMethods.WorkerSetXmlDataBindingOptionsSourceDataRef(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, rarRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                NativeMethods.WorkerXmlDataBindingContinueProc continueExportProc = new NativeMethods.WorkerXmlDataBindingContinueProc(this.OnContinueExportEvent);
                // Both delegates are held by GCHandles until the finally, because native code
                // calls them during WorkerMarshalXml.
                continueExportGcHandle = GCHandle.Alloc(continueExportProc);
                success = NativeMethods.WorkerSetXmlDataBindingOptionsContinueProc(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, continueExportProc, IntPtr.Zero, err);

                NativeMethods.WorkerXmlDataBindingDidMarshalAnnotationProc didExportAnnotationProc =
                    new NativeMethods.WorkerXmlDataBindingDidMarshalAnnotationProc(this.OnExportedAnnotationEvent);
                didMarshalAnnotationGcHandle = GCHandle.Alloc(didExportAnnotationProc);
                success = NativeMethods.WorkerSetXmlDataBindingOptionsDidMarshalAnnotationProc(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, didExportAnnotationProc, IntPtr.Zero, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                // A zero buffer and length are passed for export; only the encoding name matters
                // here.
                success = NativeMethods.WorkerSetXmlDataBindingOptionsXml(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, IntPtr.Zero, 0, options.WhichEncodingName, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Export the XFDF.
                success = NativeMethods.WorkerMarshalXml(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, ref xfdfInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Retrieves the exported XFDF buffer.
                IntPtr xfdfBuffer;
                int xfdfBufferLength;
                IntPtr xfdfFileName;
                success = NativeMethods.WorkerGetXmlDataBindingInfoXml(_workspaceClient.Agent.Id, xfdfInfoRef, out xfdfBuffer, out xfdfBufferLength, out xfdfFileName, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Copy the file name of the XFDF output. This isn't very interesting being a transient file.
                string fileName = System.String.Empty;
                if (IntPtr.Zero != xfdfFileName)
                {
                    fileName = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(xfdfFileName);
                }

                // A negative length falls through to return null, while a length of 0 returns an
                // empty array. The bytes are copied before xfdfInfoRef is released.
                if (0 <= xfdfBufferLength)
                {
                    byte[] buffer = new byte[xfdfBufferLength];
                    if (null != buffer)
                    {
                        Marshal.Copy(xfdfBuffer, buffer, 0, Math.Min(xfdfBufferLength, buffer.Length));
                        return buffer;
                    }
                }
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseAnnotationInfo(_workspaceClient.Agent.Id, annotationInfoRef, err);
                NativeMethods.WorkerReleaseXmlDataBindingOptions(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, err);
                NativeMethods.WorkerReleaseXmlDataBindingInfo(_workspaceClient.Agent.Id, xfdfInfoRef, err);

                // Each delegate handle is freed only if it was allocated, so a throw before either
                // GCHandle.Alloc is harmless.
                if (continueExportGcHandle.HasValue)
                {
                    if (continueExportGcHandle.Value.IsAllocated)
                    {
                        continueExportGcHandle.Value.Free();
                    }
                }
                if (didMarshalAnnotationGcHandle.HasValue)
                {
                    if (didMarshalAnnotationGcHandle.Value.IsAllocated)
                    {
                        didMarshalAnnotationGcHandle.Value.Free();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This method imports XFDF annotation data into a page (or the document itself if PageNumber==-1.
        /// </summary>
        /// <param name="options">The member property provides the means to qualify the style of the XFDF data being imported.</param>
        /// <param name="xfdf">A buffer of bytes constituting a valid XFDF data source</param>
        /// <remarks>
        ///     <para>
        ///         Because XFDF (version 3.0) is not an interchange format supporting the non-annotation
        ///         properties of PDF, the parsing of XFDF is specialized to accommodate the creation and
        ///         modification of PDF annotations with limited overlap of, for example, importing hypertexts
        ///         with annotations and the creation and modification of such links.
        ///     </para>
        ///     <para>
        ///         The method <see cref="XfdfOptions.CanCreateAnnotations"/> refers specifically to the
        ///         creation of annotations that did not exist before the import of XFDF.
        ///     </para>
        ///     <para>
        ///         Support of <see cref="XfdfOptions.CanModifyAnnotations"/> implies an XFDF buffer
        ///         contains values such as <i>Rect</i> and values of the annotation type dictionary that
        ///         have been mentioned ("altered") in the XFDF node specific for a particular annotation.
        ///     </para>
        /// </remarks>
        public void ImportXfdf(XfdfOptions options, byte[] xfdf)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int annotationInfoRef = 0;
            int xmlDataBindingOptionsRef = 0;
            GCHandle? continueImportGcHandle = default(GCHandle?);
            GCHandle? didMarshalAnnotationGcHandle = default(GCHandle?);
            GCHandle? xfdfGcHandle = null;
            try
            {
                //Target of the import.
                bool success = default(bool);
                int rarRef = 0;
                // The scope rules are the same as for ExportXfdf: -1 page means the document, and
                // a -1 annotation means the whole page.
                if (-1 == options.WhichPage)
                {
                    PdfxAssert.AreEqual("options.WhichAnnotation", options.WhichAnnotation, -1);
                    rarRef = this.docInfoRef;
                }
                else
                {
                    PdfxAssert.IsInRangeInclusive("options.WhichPage", options.WhichPage, 0, this.PageCount - 1);

                    //Create page options.
                    success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Opens a page.
                    success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, options.WhichPage, pgOptsRef, ref pageInfoRef, err);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    if (-1 == options.WhichAnnotation)
                    {
                        rarRef = pageInfoRef;
                    }
                    else
                    {
                        PdfxAssert.IsInRangeInclusive("options.WhichAnnotation", options.WhichAnnotation, 0, this.GetAnnotationCount(options.WhichPage) - 1);

                        //Gets the annotation at the given index.
                        success = NativeMethods.WorkerGetAnnotationByIndex(_workspaceClient.Agent.Id, pageInfoRef, options.WhichAnnotation, ref annotationInfoRef, err);
                        ErrorHandler.HandleErrorInfo(!success, err);

                        rarRef = annotationInfoRef;
                    }
                }

                //Create the XML databinding query options.
                success = NativeMethods.WorkerCreateXmlDataBindingOptions(_workspaceClient.Agent.Id, ref xmlDataBindingOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the data binding activity reference.
                success = NativeMethods.WorkerSetXmlDataBindingOptionsSourceDataRef(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, rarRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the options to be able to create annotations when importing an annotations from a buffer.
                success = NativeMethods.WorkerSetXmlDataBindingOptionsCanCreateAnnotations(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, options.CanCreateAnnotations, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the options to be able to modify annotations when importing an annotations from a buffer.
                success = NativeMethods.WorkerSetXmlDataBindingOptionsCanModifyAnnotations(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, options.CanModifyAnnotations, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the options to be able to delete annotations when importing an annotations from a buffer.
                success = NativeMethods.WorkerSetXmlDataBindingOptionsCanDeleteAnnotations(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, options.CanDeleteAnnotations, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Creates a callback on the worker that will after every import to determine whether to continue.
                NativeMethods.WorkerXmlDataBindingContinueProc continueImportProc = new NativeMethods.WorkerXmlDataBindingContinueProc(this.OnContinueImportEvent);
                continueImportGcHandle = GCHandle.Alloc(continueImportProc);
                success = NativeMethods.WorkerSetXmlDataBindingOptionsContinueProc(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, continueImportProc, IntPtr.Zero, err);

                //Creates a callback on the worker that is called for every processed annotation.
                NativeMethods.WorkerXmlDataBindingDidMarshalAnnotationProc didExportAnnotationProc = new NativeMethods.WorkerXmlDataBindingDidMarshalAnnotationProc(this.OnExportedAnnotationEvent);
                didMarshalAnnotationGcHandle = GCHandle.Alloc(didExportAnnotationProc);
                success = NativeMethods.WorkerSetXmlDataBindingOptionsDidMarshalAnnotationProc(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, didExportAnnotationProc, IntPtr.Zero, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                // The import passes an empty encoding name, so the encoding comes from the XFDF
                // bytes or the native default.
                // The XFDF stays pinned until the import has run.
                xfdfGcHandle = GCHandle.Alloc(xfdf, GCHandleType.Pinned);
                success = NativeMethods.WorkerSetXmlDataBindingOptionsXml(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, xfdfGcHandle.Value.AddrOfPinnedObject(), xfdf.Length, string.Empty, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Perform the import.
                success = NativeMethods.WorkerUnmarshalXml(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseAnnotationInfo(_workspaceClient.Agent.Id, annotationInfoRef, err);
                NativeMethods.WorkerReleaseXmlDataBindingOptions(_workspaceClient.Agent.Id, xmlDataBindingOptionsRef, err);

                // The same guarded frees as in ExportXfdf; there is no result info to release on
                // import.
                if (continueImportGcHandle.HasValue)
                {
                    if (continueImportGcHandle.Value.IsAllocated)
                    {
                        continueImportGcHandle.Value.Free();
                    }
                }
                if (didMarshalAnnotationGcHandle.HasValue)
                {
                    if (didMarshalAnnotationGcHandle.Value.IsAllocated)
                    {
                        didMarshalAnnotationGcHandle.Value.Free();
                    }
                }
                TryFreeNullableGCHandle(xfdfGcHandle);
            }
        }
        #endregion

        /// <summary>
        /// This method renders the document current page into the Device Context.
        /// </summary>
        /// <param name="pageNumber">The page number to render (0 - GetPageCount()-1).</param>
        /// <param name="deviceContext">The device context to render to.</param>
        /// <param name="options">An object containing rendering options for the render operation.</param>
        public void RenderPageToDeviceContext(int pageNumber, IDeviceContext deviceContext, RenderDcOptions options)
        {
            //PageIndex is interpreted as from 0 to pageCount -1 from users perspective. Error checking before we go into the span
            //or through TR-DLLs. This allows for sweet .NET type exceptions being thrown.
            PdfxAssert.IsInRangeInclusive("pageNumber", pageNumber, 0, this.PageCount - 1);
            //No Null checking for parameters.
            PdfxAssert.IsNotNull("deviceContext", deviceContext);
            PdfxAssert.IsNotNull("options", options);
            //Render resolution is bounded below by Zero and bounded above by the largest possible double value represented in .NET.
            PdfxAssert.IsInRangeInclusive("options.ResolutionX", options.ResolutionX, 0.0, double.MaxValue);
            PdfxAssert.IsInRangeInclusive("options.ResolutionY", options.ResolutionY, 0.0, double.MaxValue);
            //Check the destination to be a type in this library following the same member semantics as those of System.Drawing.Graphics.
            PdfxAssert.IsMemberOf(typeof(DeviceTechnology), "options.ForDeviceTechnology", options.ForDeviceTechnology);

            // All argument checks above run before PageRendering is raised, so invalid arguments
            // raise no events.
            WorkerErrorInfo err = new WorkerErrorInfo();
            bool success = false;
            int pageOptsRef = 0;
            int pageInfoRef = 0;
            int renderDeviceContextOptionsRef = 0;
            IntPtr deviceContextHandle = System.IntPtr.Zero;
            try
            {
                PdfXpress.inst.RaisePageRendering(new PageRenderingEventArgs(this, pageNumber));

                //Create page options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pageOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pageOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                // options
                success = NativeMethods.WorkerCreateRenderDcOptions(_workspaceClient.Agent.Id, ref renderDeviceContextOptionsRef, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                // GetHdc is called only after every native object exists. The matching ReleaseHdc
                // is in the finally and runs only when a handle was obtained.
                deviceContextHandle = deviceContext.GetHdc();
                success = NativeMethods.WorkerSetRenderDcOptionsDc(_workspaceClient.Agent.Id, renderDeviceContextOptionsRef, deviceContextHandle, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderDcOptionsDestination(_workspaceClient.Agent.Id, renderDeviceContextOptionsRef, options.Destination.Left, options.Destination.Top, options.Destination.Width, options.Destination.Height, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderDcOptionsLocation(_workspaceClient.Agent.Id, renderDeviceContextOptionsRef, options.Location.X, options.Location.Y, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderDcOptionsFlip(_workspaceClient.Agent.Id, renderDeviceContextOptionsRef, options.Flip, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderDcOptionsMirror(_workspaceClient.Agent.Id, renderDeviceContextOptionsRef, options.Mirror, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderDcOptionsRotate(_workspaceClient.Agent.Id, renderDeviceContextOptionsRef, options.Rotate, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderDcOptionsResolution(_workspaceClient.Agent.Id, renderDeviceContextOptionsRef, options.ResolutionX, options.ResolutionY, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderDcOptionsRenderAnnotations(_workspaceClient.Agent.Id, renderDeviceContextOptionsRef, options.ShowAnnotationFaces, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
                success = NativeMethods.WorkerSetRenderDcOptionsTechnology(_workspaceClient.Agent.Id, renderDeviceContextOptionsRef, options.ForDeviceTechnology, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                success = NativeMethods.WorkerRenderToDeviceContext(_workspaceClient.Agent.Id, pageInfoRef, renderDeviceContextOptionsRef, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);

                PdfXpress.inst.RaisePageRendered(new PageRenderedEventArgs(this, pageNumber));
            }
            finally
            {
                if (0 != pageOptsRef)
                {
                    NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pageOptsRef, err);
                }
                if (0 != pageInfoRef)
                {
                    NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                }
                if (0 != renderDeviceContextOptionsRef)
                {
                    NativeMethods.WorkerReleaseRenderDcOptions(_workspaceClient.Agent.Id, renderDeviceContextOptionsRef, err, System.IntPtr.Zero);
                }
                // The HDC is released last, after the native render options that refer to it.
                if (System.IntPtr.Zero != deviceContextHandle)
                {
                    deviceContext.ReleaseHdc();
                }
            }
        }

        #region Watermark APIs
        /// <summary>
        /// This method adds a watermark onto a page in the document.
        /// </summary>
        /// <param name="options">Optional settings that affect the watermarking process.</param>
        public void AddWatermark(PageArtifactOptions options)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pageArtifactTargetRef = 0;
            bool success = false;

            //Loop back through the page list and process the pages (so when we modify the existing document we can work with page indices
            //in multiple page ranges correctly).
            PageList watermarkPageList = options.PageList;
            // As in InsertPages, the page ranges are processed from the back of the list. Each
            // range gets its own artifact options, released in its own finally.
            BackListEnumerable bl = new BackListEnumerable(watermarkPageList);
            foreach (PageRange p in bl)
            {
                try
                {
                    //Create pageartifact target options.
                    success = NativeMethods.WorkerCreatePageArtifactOptions(_workspaceClient.Agent.Id, ref pageArtifactTargetRef, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Target document.
                    success = NativeMethods.WorkerSetPageArtifactOptionsTargetPdfDocument(_workspaceClient.Agent.Id, pageArtifactTargetRef, this.docInfoRef, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Source Artifact type. (Text-type or Page-type watermark).
                    success = NativeMethods.WorkerSetPageArtifactOptionsArtifactType(_workspaceClient.Agent.Id, pageArtifactTargetRef, (int)options.ArtifactType, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Document type watermark.
                    if (options.ArtifactType == TypeOfArtifact.SourceWatermark)
                    {
                        // A missing source document or text is reported as NullReferenceException
                        // before the native call that would use it.
                        if (options.SourceDocument == null)
                            throw new NullReferenceException("SourceDocument can't be null in PageArtifactOptions, when ArtifactType is SourceWatermark.");
                        //Source document.
                        success = NativeMethods.WorkerSetPageArtifactOptionsSourcePdfDocument(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.SourceDocument.DocumentId, err, System.IntPtr.Zero);
                        ErrorHandler.HandleErrorInfo(!success, err);
                        //Source page number.
                        success = NativeMethods.WorkerSetPageArtifactOptionsSourcePageNumber(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.SourcePageNumber, err, System.IntPtr.Zero);
                        ErrorHandler.HandleErrorInfo(!success, err);
                    }
                    //Text type watermark.
                    else if (options.ArtifactType == TypeOfArtifact.TextWatermark)
                    {
                        if (options.Text == null)
                            throw new NullReferenceException("Text can't be null in PageArtifactOptions, when ArtifactType is TextWatermark.");
                        //Text.
                        success = NativeMethods.WorkerSetPageArtifactOptionsSourceText(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.Text, err, System.IntPtr.Zero);
                        ErrorHandler.HandleErrorInfo(!success, err);
                        //Justification or Alignment.
                        success = NativeMethods.WorkerSetPageArtifactOptionsSourceTextHorizontalAlign(_workspaceClient.Agent.Id, pageArtifactTargetRef, (int)options.TextAlignment, err, System.IntPtr.Zero);
                        ErrorHandler.HandleErrorInfo(!success, err);
                        //Text size.
                        success = NativeMethods.WorkerSetPageArtifactOptionsSourceTextFontSize(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.TextSize, err, System.IntPtr.Zero);
                        // The text colour below goes through ColorTranslator.ToOle, not ToWin32 as
                        // bookmark colours do. Both give 0x00BBGGRR for ordinary colours, but
                        // ToOle turns a system colour such as SystemColors.Window into a
                        // system-colour index with the high bit set.
                        ErrorHandler.HandleErrorInfo(!success, err);
                        //Text color.
                        success = NativeMethods.WorkerSetPageArtifactOptionsSourceTextColorRgb(_workspaceClient.Agent.Id, pageArtifactTargetRef, ColorTranslator.ToOle(options.TextColor), err, System.IntPtr.Zero);
                        ErrorHandler.HandleErrorInfo(!success, err);
                    }
                    //Opacity.
                    success = NativeMethods.WorkerSetPageArtifactOptionsSourceOpacity(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.Opacity, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Horizontal alignment.
                    success = NativeMethods.WorkerSetPageArtifactOptionsPlacementHorizontalAlign(_workspaceClient.Agent.Id, pageArtifactTargetRef, (int)options.HorizontalAlignment, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Vertical alignment.
                    success = NativeMethods.WorkerSetPageArtifactOptionsPlacementVerticalAlign(_workspaceClient.Agent.Id, pageArtifactTargetRef, (int)options.VerticalAlignment, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Placement X.
                    success = NativeMethods.WorkerSetPageArtifactOptionsPlacementHorizontalOffset(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.HorizontalOffset, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Placement Y.
                    success = NativeMethods.WorkerSetPageArtifactOptionsPlacementVerticalOffset(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.VerticalOffset, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Placement scale.
                    success = NativeMethods.WorkerSetPageArtifactOptionsPlacementScale(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.ScaleFactor, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Placement Rotation.
                    success = NativeMethods.WorkerSetPageArtifactOptionsPlacementRotate(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.Rotation, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Fixed print.
                    success = NativeMethods.WorkerSetPageArtifactOptionsIsFixedPrint(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.FixedPrint, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //View.
                    success = NativeMethods.WorkerSetPageArtifactOptionsIsShownOnDraw(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.ShowOnView, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Print.
                    success = NativeMethods.WorkerSetPageArtifactOptionsIsShownOnPrint(_workspaceClient.Agent.Id, pageArtifactTargetRef, options.ShowOnPrint, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    //Z-order.
                    success = NativeMethods.WorkerSetPageArtifactOptionsPlacementZOrder(_workspaceClient.Agent.Id, pageArtifactTargetRef, (int)options.Zorder, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);

                    // Page numbers.
                    if (p.UseAllPages)
                    {
                        success = NativeMethods.WorkerSetPageArtifactOptionsTargetStartPage(_workspaceClient.Agent.Id, pageArtifactTargetRef, 0, err, System.IntPtr.Zero);
                        ErrorHandler.HandleErrorInfo(!success, err);
                    }
                    else
                    {
                        success = NativeMethods.WorkerSetPageArtifactOptionsTargetStartPage(_workspaceClient.Agent.Id, pageArtifactTargetRef, p.StartPageNumber, err, System.IntPtr.Zero);
                        ErrorHandler.HandleErrorInfo(!success, err);
                        success = NativeMethods.WorkerSetPageArtifactOptionsTargetNumberOfPages(_workspaceClient.Agent.Id, pageArtifactTargetRef, p.PageCount, err, System.IntPtr.Zero);
                        ErrorHandler.HandleErrorInfo(!success, err);
                    }

                    //Apply the page artifact.
                    success = NativeMethods.WorkerAddWatermark(_workspaceClient.Agent.Id, pageArtifactTargetRef, err, System.IntPtr.Zero);
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                finally
                {
                    NativeMethods.WorkerReleasePageArtifactOptions(_workspaceClient.Agent.Id, pageArtifactTargetRef, err, System.IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// This methods deletes the watermarks from a page in the document.
        /// </summary>
        /// <param name="pageIndex">The page number to delete the watermarks off of (0 - GetPageCount()-1).</param>
        public void DeleteWatermark(int pageIndex)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            try
            {
                //Create the Page Options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageIndex, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Delete the watermark.
                success = NativeMethods.WorkerDeleteWatermarks(_workspaceClient.Agent.Id, pageInfoRef, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
            }
        }
        #endregion

        /// <summary>
        /// Determines if a specific page is a grayscale image for optimizing downstream processing.
        /// </summary>
        /// <param name="pageNumber">The page number to verify (0 - GetPageCount()-1).</param>
        /// <returns><para>A boolean indicating if the page is grayscale.</para></returns>
        public bool IsStrictlyDeviceGray(int pageNumber)
        {
            bool isStrictlyDeviceGray = false;
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            try
            {
                //Create the Page Options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageNumber, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                success = NativeMethods.WorkerIsStrictlyDeviceGray(_workspaceClient.Agent.Id, pageInfoRef, ref isStrictlyDeviceGray, err, System.IntPtr.Zero);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
            }
            return isStrictlyDeviceGray;
        }

        #region Annotation APIs
        /// <summary>
        /// Valid indices are 0 to PageCount - 1 and 0 to the annotation count - 1. Callers run this
        /// inside their try, before any native object exists, so the finally only releases zero
        /// references.
        /// </summary>
        private void ValidatePageAndAnnotationIndexArguments(int pageIndex, int annotationIndex)
        {
            if (pageIndex >= this.PageCount || pageIndex < 0)
            {
                throw new ArgumentOutOfRangeException("The argument pageIndex must be greater than 0 and less than the page count.");
            }
            int annotationCount = this.GetAnnotationCount(pageIndex);
            if (annotationIndex >= annotationCount || annotationIndex < 0)
            {
                throw new ArgumentOutOfRangeException("The argument annotationIndex must be greater than 0 and less than the annotation count.");
            }
        }

        /// <summary>
        /// This method returns the subtype of the specified annotation on the specified page.
        /// </summary>
        /// <param name="pageIndex">The page number of the annotation (0 - GetPageCount()-1).</param>
        /// <param name="annotationIndex">The index of the annotation on the page.</param>
        /// <returns>The subtype of the annotation, or an empty string if none is reported.</returns>
        public string GetAnnotationSubtype(int pageIndex, int annotationIndex)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int annotationInfoRef = 0;
            string subtypeString = string.Empty;
            try
            {
                //Validate the arguments.
                ValidatePageAndAnnotationIndexArguments(pageIndex, annotationIndex);

                //Create the Page Options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageIndex, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                success = NativeMethods.WorkerGetAnnotationByIndex(_workspaceClient.Agent.Id, pageInfoRef, annotationIndex, ref annotationInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get the type of the annotation.
                IntPtr retStringPtr;
                success = NativeMethods.WorkerGetAnnotationInfoType(_workspaceClient.Agent.Id, annotationInfoRef, out retStringPtr, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                if (!retStringPtr.Equals(IntPtr.Zero))
                {
                    subtypeString = Marshal.PtrToStringUni(retStringPtr);
                }
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseAnnotationInfo(_workspaceClient.Agent.Id, annotationInfoRef, err);
            }
            return subtypeString;
        }

        /// <summary>
        /// This method will delete an annotation from a page.
        /// </summary>
        /// <param name="pageIndex">The page number to delete the annotation from (0 - GetPageCount()-1).</param>
        /// <param name="annotationIndex">The index of the annotation to delete.</param>
        public void DeleteAnnotation(int pageIndex, int annotationIndex)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int annotationInfoRef = 0;
            try
            {
                //Validate the arguments.
                ValidatePageAndAnnotationIndexArguments(pageIndex, annotationIndex);

                //Create the Page Options.
                bool success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Open the Page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, pageIndex, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Gets the annotation at the given index.
                success = NativeMethods.WorkerGetAnnotationByIndex(_workspaceClient.Agent.Id, pageInfoRef, annotationIndex, ref annotationInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Delete the annotation.
                success = NativeMethods.WorkerDeleteAnnotation(_workspaceClient.Agent.Id, pageInfoRef, annotationInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err);
                NativeMethods.WorkerReleaseAnnotationInfo(_workspaceClient.Agent.Id, annotationInfoRef, err);
            }
        }
        #endregion

        #region SaveToPdfA xapi
        /// <summary>
        /// Converts the document into a PDF/A compliant document.
        /// </summary>
        /// <param name="options">The PDF/A type and the ICC profile (by filename or data) to embed.</param>
        public void ConvertToPdfA(ConvertOptions options)
        {
            WorkerErrorInfo err = new WorkerErrorInfo();
            int convertOptions = 0;
            if (options == null)
                throw new ArgumentNullException("options");

            // If there is a name, make sure it exist!
            if (options.IccProfileFilename != null &&
                0 < options.IccProfileFilename.Length)
            {
                // The attributes are fetched only so that a missing or unreachable ICC file throws
                // FileNotFoundException or a related IO exception before any native work; the
                // value itself is not read.
                System.IO.FileAttributes fa =
                    System.IO.File.GetAttributes(options.IccProfileFilename);
            }

            GCHandle? iccGcHandle = null;
            try
            {
                bool success = false;
                IntPtr noMustHandle = IntPtr.Zero;

                //Create the Convert options.
                success = NativeMethods.WorkerCreateConvertOptions(_workspaceClient.Agent.Id, ref convertOptions, err, noMustHandle);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the PDF/A Type.
                success = NativeMethods.WorkerSetConvertOptionsPdfType(_workspaceClient.Agent.Id, ref convertOptions, (int)options.PdfType, err, noMustHandle);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Set the name of an ICC Profile to be embedded into the PDF.
                string iccFilename = "";
                // A null ICC file name is passed as an empty string.
                if (options.IccProfileFilename != null)
                {
                    iccFilename = options.IccProfileFilename;
                }
                success = NativeMethods.WorkerSetConvertOptionsIccProfileFilename(_workspaceClient.Agent.Id, ref convertOptions, (string)iccFilename, err, noMustHandle);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Sets the actual bytes of an ICC profile to embed into the PDF.
                IntPtr iccIntPtr = System.IntPtr.Zero;
                int iccIntPtrSize = 0;
                // Without ICC data, a zero pointer and a size of 0 are passed.
                if (options.IccProfileData != null)
                {
                    // The profile stays pinned until the conversion has run.
                    iccGcHandle = GCHandle.Alloc(options.IccProfileData, GCHandleType.Pinned);
                    iccIntPtr = iccGcHandle.Value.AddrOfPinnedObject();
                    iccIntPtrSize = options.IccProfileData.Length;
                }
                success = NativeMethods.WorkerSetConvertOptionsIccProfileData(_workspaceClient.Agent.Id, ref convertOptions, iccIntPtr, iccIntPtrSize, err, noMustHandle);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Convert the Document.
                success = NativeMethods.WorkerConvertDocument(_workspaceClient.Agent.Id, ref this.docInfoRef, ref convertOptions, err, noMustHandle);
                // The call above takes docInfoRef by ref, so the conversion can replace the
                // document reference this object holds.
                ErrorHandler.HandleErrorInfo(!success, err);
            }
            finally
            {
                NativeMethods.WorkerReleaseConvertOptions(_workspaceClient.Agent.Id, ref convertOptions, err, System.IntPtr.Zero);
                TryFreeNullableGCHandle(iccGcHandle);
            }
        }
        #endregion

        private void OnExportedAnnotationEvent(WorkerAnnotationEventArgs args, IntPtr clientDataPtr)
        {

            if (null == args)
            {
                return;
            }
            // With no subscriber, the callback returns at once and does no native work.
            if (null == this._onExportedAnnotation)
            {
                return;
            }

            AnnotationEventArgs annotationEventArgs = new AnnotationEventArgs();
            annotationEventArgs.AnnotationNumber = args.AnnotationIndex;
            annotationEventArgs.PageNumber = args.PageIndex;

            WorkerErrorInfo err = default(WorkerErrorInfo);
            int pgOptsRef = 0;
            int pageInfoRef = 0;
            int annotationInfoRef = 0;
            bool success = default(bool);
            try
            {
                err = new WorkerErrorInfo();

                //Create page options.
                success = NativeMethods.WorkerCreatePageOptions(_workspaceClient.Agent.Id, ref pgOptsRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Opens a page.
                success = NativeMethods.WorkerOpenPage(_workspaceClient.Agent.Id, this.docInfoRef, args.PageIndex, pgOptsRef, ref pageInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Gets the annotation at the given index.
                success = NativeMethods.WorkerGetAnnotationByIndex(_workspaceClient.Agent.Id, pageInfoRef, args.AnnotationIndex, ref annotationInfoRef, err);
                ErrorHandler.HandleErrorInfo(!success, err);

                //Get the type of the annotation.
                IntPtr retTypeStringPtr;
                success = NativeMethods.WorkerGetAnnotationInfoType(_workspaceClient.Agent.Id, annotationInfoRef, out retTypeStringPtr, err);
                ErrorHandler.HandleErrorInfo(!success, err);
                if (!retTypeStringPtr.Equals(IntPtr.Zero))
                {
                    annotationEventArgs.AnnotationType = Marshal.PtrToStringUni(retTypeStringPtr);
                }

                //Get the name of the annotation; an unnamed annotation is not an error.
                IntPtr retNameStringPtr;
                success = NativeMethods.WorkerGetAnnotationInfoName(_workspaceClient.Agent.Id, annotationInfoRef, out retNameStringPtr, err);
                // Any nonzero code other than this one reaches the error handler; with this code
                // the name is left unset when the pointer is zero.
                if (err.Code != 0 && err.Code != 1090453524)
                {
                    ErrorHandler.HandleErrorInfo(!success, err);
                }
                if (!retNameStringPtr.Equals(IntPtr.Zero))
                {
                    annotationEventArgs.AnnotationName = Marshal.PtrToStringUni(retNameStringPtr);
                }
            }
            finally
            {
                // A separate error object is used for the releases, so a release failure cannot
                // overwrite the error the try may be raising.
                WorkerErrorInfo err2 = new WorkerErrorInfo();
                NativeMethods.WorkerReleasePageOptions(_workspaceClient.Agent.Id, pgOptsRef, err2);
                NativeMethods.WorkerReleasePageInfo(_workspaceClient.Agent.Id, pageInfoRef, err2);
                NativeMethods.WorkerReleaseAnnotationInfo(_workspaceClient.Agent.Id, annotationInfoRef, err2);
            }

            // The handler runs after every native reference has been released, so an exception
            // from it leaves nothing open.
            this._onExportedAnnotation(this, annotationEventArgs);
        }

        private ExportedAnnotationEventHandler _onExportedAnnotation;
        /// <summary>
        /// Raised for every annotation processed during an XFDF export or import.
        /// </summary>
        public event ExportedAnnotationEventHandler ExportedAnnotation
        {
            // Handlers are called during both ExportXfdf and ImportXfdf, on whatever thread native
            // code invokes the callback from.
            add
            {
                this._onExportedAnnotation += value;
            }
            remove
            {
                this._onExportedAnnotation -= value;
            }
        }
    }
}
