/*
 * Represents a file attached to a PDF document, holding its bytes and metadata either in plain
 * fields or in a native engine object addressed by an agent id and a handle. The constructor used
 * decides which: the internal one wraps the agent in a workspace client, while the public
 * parameterless one leaves the client null, so every property reads and writes the private fields.
 * In engine mode each getter or setter marshals its value across the interop boundary, calls the
 * matching native function and passes a false return, with the filled error info, to ErrorHandler.
 * Disposal releases the native handle at most once and is also reached from the finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace Drarivan.PdfXpressSdk {
	/// <summary>
	/// Every property branches the same way: a non-null workspace client means the engine holds the
	/// value, otherwise the matching field does, and the fields are read only in that second case.
	/// </summary>
	public class PdfDocumentAttachment : IDisposable {
		/// <summary>Contains the attachment file bytes.</summary>
		private byte[] fileData;
		/// <summary>Describes the file data format</summary>
		private string mimeType;
		/// <summary>Description of the attachment</summary>
		private string description;
		/// <summary>Stores the size of the attachment after compression.</summary>
		private int compressedSize;
		/// <summary>Takes the form D:YYYYMMDDHHmmSSOHH’mm’ - O is plus (+), minus (-) or Z (UTC)</summary>
		private string creationDate;
		/// <summary>Takes the same form as creationDate</summary>
		private string modificationDate;
		/// <summary>
		/// Contains the checksum of the contents of the file.
		/// </summary>
		private string checksum;
		/// <summary>Contains the flag to indicate whether the file data should be compressed or not.</summary>
		private bool compress;
		/// <summary>Name of the attachment, such as "facts_and_costs.rtf"</summary>
		private string name;

		/// <summary>
		/// Native handle for the attachment; zero means there is nothing to release, and it is
		/// reset to zero only after a successful release call.
		/// </summary>
		private int attachmentInfoRef;
		/// <summary>
		/// Null when built with the public constructor; its Agent.Id goes to every native call
		/// alongside attachmentInfoRef.
		/// </summary>
		private IWorkspaceClient _workspaceClient;
		/// <summary>
		/// Set by the first Dispose(bool) call whatever its outcome, so a failed release is never
		/// retried.
		/// </summary>
		private bool disposed;

		internal PdfDocumentAttachment(IWorkspaceAgent agent, int _attachmentInfoRef, byte[] _fileData, string _name, string _mimeType, string _description, int _compressedSize, string _creationDate, string _modificationDate, string _checksum, bool _compress) {
			_workspaceClient = new DefaultWorkspaceClient(agent);
			attachmentInfoRef = _attachmentInfoRef;
			fileData = _fileData;
			name = _name;
			mimeType = _mimeType;
			description = _description;
			compressedSize = _compressedSize;
			creationDate = _creationDate;
			modificationDate = _modificationDate;
			checksum = _checksum;
			compress = _compress;
		}

		/// <summary>
		/// Builds a detached attachment: the client stays null and the handle zero, so the
		/// properties behave as plain fields and disposal makes no native call.
		/// </summary>
		public PdfDocumentAttachment() {}

		/// <summary>
		/// Runs only if Dispose() was not called, and performs the same native release as explicit
		/// disposal.
		/// </summary>
		~PdfDocumentAttachment() {
			Dispose(false);
		}

		/// <summary>
		/// Free internal resources. 
		/// </summary>
		///
		/// <seealso cref="Dispose(bool)"/>
		public void Dispose() {
			// Use SupressFinalize in case a subclass
			// of this type implements a finalizer.

			if (!disposed) {
				Dispose(true);
				// Suppressing finalization after the release keeps the finalizer from reaching
				// Dispose(bool) a second time.
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// The disposing flag changes nothing here: explicit disposal and finalization release the
		/// handle the same way.
		/// </summary>
		private void Dispose(bool disposing) {
			// Release the native attachment if not already done
			if (!disposed) {

				// A zero handle, as from the public constructor, skips the release, so the null
				// client is never dereferenced.
				if (attachmentInfoRef != 0) {
					//free native resources
					try {
						// Any exception from the release is swallowed by the empty catch, so
						// neither Dispose() nor the finalizer throws from here.
						WorkerErrorInfo internalError = new WorkerErrorInfo();
						bool ret =
							NativeMethods.WorkerReleaseAttachmentInfo(_workspaceClient.Agent.Id, attachmentInfoRef, internalError, IntPtr.Zero);
						// On a false return the handle keeps its value, yet disposed is still set
						// below, so no later call retries it.
						if (ret) {
							attachmentInfoRef = 0;
						}
					} catch (Exception) {
					}
				}
			}

			disposed = true;
			// Keeps the object reachable until this point, so the finalizer cannot run while the
			// release call above is still using its fields.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The contents of the attached file.
		/// </summary>
		public byte[] FileData {
			// In engine mode the bytes are fetched on every read and copied into a new array, so
			// changing the returned array does not change the attachment.
			get {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();
					IntPtr pFileData = IntPtr.Zero;
					int fileSize = 0;

					bool ret = NativeMethods.WorkerGetAttachmentData(
						_workspaceClient.Agent.Id, attachmentInfoRef, ref pFileData, ref fileSize, internalError, IntPtr.Zero);
					ErrorHandler.HandleErrorInfo(!ret, internalError);

					// Copies exactly fileSize bytes from the engine buffer, e.g. a 512-byte
					// attachment yields a 512-element array; a size of 0 gives an empty array.
					byte[] managedFileData = new byte[fileSize];
					Marshal.Copy(pFileData, managedFileData, 0, fileSize);

					return managedFileData;
				}

				// Detached mode returns the stored array itself, not a copy, so the caller and
				// this object share it.
				return fileData;
			}
			// In engine mode value must not be null, because value.Length is read before any
			// native call; in detached mode null is simply stored.
			set {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();

					// The buffer is exactly value.Length bytes, e.g. 1024 for a 1 KB file, and the
					// finally block frees it even if the native call or error handling throws.
					IntPtr unmanagedFileData = Marshal.AllocHGlobal(value.Length);
					Marshal.Copy(value, 0, unmanagedFileData, value.Length);

					try {
						bool ret =
							NativeMethods.WorkerSetAttachmentData(
								_workspaceClient.Agent.Id, attachmentInfoRef, ref unmanagedFileData, value.Length, internalError, IntPtr.Zero);
						ErrorHandler.HandleErrorInfo(!ret, internalError);
					} finally {
						// The engine keeps its own copy of the data.
						Marshal.FreeHGlobal(unmanagedFileData);
					}

					return;
				}

				fileData = value;
			}
		}

		/// <summary>
		/// E.g., “facts_and_costs.rtf”.
		/// </summary>
		public string Name {
			// Name, MIMEType, Description, both dates and CheckSum all read the same way: the
			// engine returns a pointer to an ANSI string, which is converted to a managed string,
			// and a zero pointer yields null.
			get {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();
					IntPtr returnVal = IntPtr.Zero;

					bool ret = NativeMethods.WorkerGetAttachmentName(
						_workspaceClient.Agent.Id, attachmentInfoRef, ref returnVal, internalError, IntPtr.Zero);
					ErrorHandler.HandleErrorInfo(!ret, internalError);

					string retVal = null;

					retVal = Marshal.PtrToStringAnsi(returnVal);

					return retVal;
				}

				return name;
			}
			set {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();

					// StringToHGlobalAnsi converts through the system ANSI code page, so
					// characters it cannot represent may arrive altered; the buffer is freed in
					// finally after the native call.
					IntPtr unmanagedString = Marshal.StringToHGlobalAnsi(value);

					try {
						bool ret = NativeMethods.WorkerSetAttachmentName(
							_workspaceClient.Agent.Id, attachmentInfoRef, unmanagedString, internalError, IntPtr.Zero);
						ErrorHandler.HandleErrorInfo(!ret, internalError);
					} finally {
						Marshal.FreeHGlobal(unmanagedString);
					}

					return;
				}

				name = value;
			}
		}

		/// <summary>
		/// E.g., “application/rtf”.
		/// </summary>
		public string MIMEType {
			get {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();
					IntPtr returnVal = IntPtr.Zero;

					bool ret = NativeMethods.WorkerGetAttachmentMIMEType(
						_workspaceClient.Agent.Id, attachmentInfoRef, ref returnVal, internalError, IntPtr.Zero);
					ErrorHandler.HandleErrorInfo(!ret, internalError);

					string retVal = null;

					retVal = Marshal.PtrToStringAnsi(returnVal);

					return retVal;
				}

				return mimeType;
			}
			set {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();

					IntPtr unmanagedString = Marshal.StringToHGlobalAnsi(value);

					try {
						bool ret = NativeMethods.WorkerSetAttachmentMIMEType(
							_workspaceClient.Agent.Id, attachmentInfoRef, unmanagedString, internalError, IntPtr.Zero);
						ErrorHandler.HandleErrorInfo(!ret, internalError);
					} finally {
						Marshal.FreeHGlobal(unmanagedString);
					}

					return;
				}

				mimeType = value;
			}
		}

		/// <summary>
		/// E.g., “Facts and Costs”. 
		/// </summary>
		public string Description {
			get {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();
					IntPtr returnVal = IntPtr.Zero;

					bool ret = NativeMethods.WorkerGetAttachmentDescription(
						_workspaceClient.Agent.Id, attachmentInfoRef, ref returnVal, internalError, IntPtr.Zero);
					ErrorHandler.HandleErrorInfo(!ret, internalError);

					string retVal = null;

					retVal = Marshal.PtrToStringAnsi(returnVal);

					return retVal;
				}

				return description;
			}
			set {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();

					IntPtr unmanagedString = Marshal.StringToHGlobalAnsi(value);

					try {
						bool ret = NativeMethods.WorkerSetAttachmentDescription(
							_workspaceClient.Agent.Id, attachmentInfoRef, unmanagedString, internalError, IntPtr.Zero);
						ErrorHandler.HandleErrorInfo(!ret, internalError);
					} finally {
						Marshal.FreeHGlobal(unmanagedString);
					}

					return;
				}

				description = value;
			}
		}

		/// <summary>
		/// Has no setter; in detached mode it stays at the default 0, because only the internal
		/// constructor assigns it.
		/// </summary>
		public int CompressedSize {
			get {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();
					int compSize = 0;

					bool ret = NativeMethods.WorkerGetAttachmentCompressedSize(_workspaceClient.Agent.Id,
					                                                           attachmentInfoRef, ref compSize, internalError, IntPtr.Zero);
					ErrorHandler.HandleErrorInfo(!ret, internalError);

					return compSize;
				}

				return compressedSize;
			}
		}

		/// <summary>
		/// Takes the form D:YYYYMMDDHHmmSSOHH’mm’ where O is plus (+), minus (-) or Z (UTC).
		/// </summary>
		public string CreationDate {
			// The text is passed through as is: nothing here checks the D: format, so any string
			// reaches the engine or the field.
			get {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();
					IntPtr returnVal = IntPtr.Zero;

					bool ret = NativeMethods.WorkerGetAttachmentCreationDate(
						_workspaceClient.Agent.Id, attachmentInfoRef, ref returnVal, internalError, IntPtr.Zero);
					ErrorHandler.HandleErrorInfo(!ret, internalError);

					string retVal = null;

					retVal = Marshal.PtrToStringAnsi(returnVal);

					return retVal;
				}

				return creationDate;
			}
			set {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();

					IntPtr unmanagedString = Marshal.StringToHGlobalAnsi(value);

					try {
						bool ret = NativeMethods.WorkerSetAttachmentCreationDate(
							_workspaceClient.Agent.Id, attachmentInfoRef, unmanagedString, internalError, IntPtr.Zero);
						ErrorHandler.HandleErrorInfo(!ret, internalError);
					} finally {
						Marshal.FreeHGlobal(unmanagedString);
					}

					return;
				}

				creationDate = value;
			}
		}

		/// <summary>
		/// Takes the form D:YYYYMMDDHHmmSSOHH’mm’ where O is plus (+), minus (-) or Z (UTC).
		/// </summary>
		public string ModificationDate {
			get {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();
					IntPtr returnVal = IntPtr.Zero;

					bool ret = NativeMethods.WorkerGetAttachmentModificationDate(
						_workspaceClient.Agent.Id, attachmentInfoRef, ref returnVal, internalError, IntPtr.Zero);
					ErrorHandler.HandleErrorInfo(!ret, internalError);

					string retVal = null;

					retVal = Marshal.PtrToStringAnsi(returnVal);

					return retVal;
				}

				return modificationDate;
			}
			set {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();

					IntPtr unmanagedString = Marshal.StringToHGlobalAnsi(value);

					try {
						bool ret = NativeMethods.WorkerSetAttachmentModificationDate(
							_workspaceClient.Agent.Id, attachmentInfoRef, unmanagedString, internalError, IntPtr.Zero);
						ErrorHandler.HandleErrorInfo(!ret, internalError);
					} finally {
						Marshal.FreeHGlobal(unmanagedString);
					}

					return;
				}

				modificationDate = value;
			}
		}

		/// <summary>
		/// Treated as opaque text in both modes; nothing here computes the checksum or compares it
		/// with FileData.
		/// </summary>
		public string CheckSum {
			get {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();
					IntPtr returnVal = IntPtr.Zero;

					bool ret = NativeMethods.WorkerGetAttachmentCheckSum(
						_workspaceClient.Agent.Id, attachmentInfoRef, ref returnVal, internalError, IntPtr.Zero);
					ErrorHandler.HandleErrorInfo(!ret, internalError);

					string retVal = null;

					retVal = Marshal.PtrToStringAnsi(returnVal);

					return retVal;
				}

				return checksum;
			}
			set {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();

					IntPtr unmanagedString = Marshal.StringToHGlobalAnsi(value);

					try {
						bool ret =
							NativeMethods.WorkerSetAttachmentCheckSum(
								_workspaceClient.Agent.Id, attachmentInfoRef, unmanagedString, internalError, IntPtr.Zero);
						ErrorHandler.HandleErrorInfo(!ret, internalError);
					} finally {
						Marshal.FreeHGlobal(unmanagedString);
					}

					return;
				}

				checksum = value;
			}
		}

		/// <summary>
		/// Unlike the string properties, the flag crosses the boundary directly, by ref on read and
		/// by value on write, so no unmanaged buffer is allocated.
		/// </summary>
		public bool Compress {
			get {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();
					bool compressed = false;

					bool ret = NativeMethods.WorkerGetAttachmentCompress(
						_workspaceClient.Agent.Id, attachmentInfoRef, ref compressed, internalError, IntPtr.Zero);
					ErrorHandler.HandleErrorInfo(!ret, internalError);

					return compressed;
				}

				return compress;
			}
			set {
				if (_workspaceClient != null) {
					WorkerErrorInfo internalError = new WorkerErrorInfo();

					bool ret = NativeMethods.WorkerSetAttachmentCompress(
						_workspaceClient.Agent.Id, attachmentInfoRef, value, internalError, IntPtr.Zero);
					ErrorHandler.HandleErrorInfo(!ret, internalError);

					return;
				}

				// Detached mode only stores the flag; nothing in this class compresses the data or
				// updates CompressedSize.
				compress = value;
			}
		}
	}
}
