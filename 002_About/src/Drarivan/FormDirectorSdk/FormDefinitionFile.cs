using System;
using System.Globalization;
using System.IO;
using About;
using TextResources;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// Contains properties and methods for working with form definition files (.FDF files).
	/// </summary>
	public class FormDefinitionFile : FormDefinition
	{
		// Fields
	    private IntPtr formDefinitionFilePropertiesPointer = IntPtr.Zero;
	    /// <summary>
	    /// Used only to resolve a relative Filename against the directory of the owning form set
	    /// file.
	    /// </summary>
	    private FormSetFile parent;
	    /// <summary>
	    /// Holds one reference on the native session, added in the constructor and dropped in
	    /// Dispose, so the session outlives this object while it is in use.
	    /// </summary>
	    private NativeDocument parentDllHandle;
	    /// <summary>
	    /// Non-null means the file is open; Lock, Unlock, Read, Write, IsLocked and the Filename
	    /// setter all key off this one field.
	    /// </summary>
	    private LockHandle filePointer;
	    private string filename = TextTable.GetString11();
	    /// <summary>
	    /// Set from the file header during Read and handed to every data item parsed after it, so
	    /// it must be known before any field or item callback arrives.
	    /// </summary>
	    private double fileVersion;
	    
		/// <summary>
		/// The delegates are kept in fields so the garbage collector cannot reclaim them while
		/// native code still holds pointers to them from setup.
		/// </summary>
		internal
		    WorkerNative.FormDefinitionHandler fieldsCallback;
		internal
		    WorkerNative.FormDefFieldHandler fieldNamesCallback;
		internal
		    WorkerNative.FormDefFieldConstructionHandler fieldIndexCallback;
		internal
		    WorkerNative.FormDefFieldOperationHandler constructionCallback;
		internal
		    WorkerNative.FormDefFieldOtherDataItemHandler operationCallback;
		internal
		    WorkerNative.FormDefTemplateImageHandler templateImageCallback;
		internal
		    WorkerNative.FormDefOperationHandler otherDataCallback;
		internal
		    WorkerNative.FormDefOtherDataItemHandler otherDataItemCallback;

		/// <summary>
		/// Creates a new instance of this form definition object.
		/// </summary>
		public FormDefinitionFile(FormSetFile parent)
		{
			// Checked before anything else, because the native handle is taken from the parent on
			// the next lines.
			if (parent == null)
			{
				throw new ArgumentNullException(TextTable.GetString188(), TextTable.GetString189());
			}

			this.parent = parent;
			this.parentDllHandle = parent.GetWorkspace();

			// A parent without a native session cannot serve this file, so construction fails
			// instead of leaving an object whose calls would all hit a null handle.
			if (parentDllHandle != null)
			{
				WorkerNative.AddReference(parentDllHandle);
			}
			else
			{
				throw new FormDirectorException(TextTable.GetString96());
			}

			// Initialize callback delegates

			// Read callbacks.
			fieldsCallback = _getFileInfoCallback;
			fieldNamesCallback = _getFieldCallback;
			fieldIndexCallback = _getFieldValueCallback;
			constructionCallback = _getFieldOperationsCallback;
			operationCallback = _getFieldOtherValueCallback;
			templateImageCallback = _getTemplateImageCallback;
			otherDataCallback = _getOperationCallback;
			otherDataItemCallback = _getOtherValueCallback;
		}

		/// <summary>
		/// Releases unmanaged and managed resources owned by this FormDefinitionFile.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources; false to 
		/// release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// The lock handle is a managed object, so it is touched only when disposing; on the
			// finalizer path it is left to its own cleanup.
			if (disposing)
			{
				if (filePointer != null)
				{
					filePointer.Dispose();
					filePointer = null;
				}
			}

			// When disposing, filePointer is already null here and this is a no-op.
			Unlock();

			// Release the native handle reference
			FormDirector.ReleaseHandle(ref parentDllHandle);

		}

		/// <summary>
		/// Locks the form set file for access.
		/// </summary>
		public override void Lock()
		{
			// Don't lock again if already locked.
			if (filePointer != null)
			{
				// A second Lock is ignored rather than opening the file again and leaking the
				// first native file handle.
				return;
			}

			// Lock the file.
			IntPtr tempFilePointer = IntPtr.Zero;
			// The file handle is wrapped only after the open succeeds; on failure ErrorChecker
			// throws and filePointer stays null, so IsLocked stays false.
			ErrorChecker.ThrowForCode(WorkerNative.OpenFileForReadWrite(parentDllHandle, FullPath, out tempFilePointer, 0, 1));

			// Create file pointer.
			filePointer = new LockHandle(parentDllHandle, tempFilePointer);
		}

		/// <summary>
		/// Unlocks the form set file.
		/// </summary>
		public override void Unlock()
		{
			if (filePointer != null)
			{
				filePointer.Close();
				filePointer = null;
			}
		}

		/// <summary>
		/// [Read-only] Returns the lock status of the form set file.
		/// </summary>
		public override bool IsLocked
		{
			get
			{
				return filePointer != null;
			}
		}

		/// <summary>
		/// Gets or sets the name of the form set file.
		/// </summary>
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/FileAlreadyLocked/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/EmptyString/*' />
		public string Filename
		{
			get
			{
				return filename;
			}

			set
			{
				// The name cannot change while the file is open, because the open native handle
				// belongs to the old path.
				if (filePointer == null)
				{
					filename = value;
				}
				else
				{
					throw new FileAlreadyLockedException(TextTable.GetString190());
				}
			}
		}

		/// <summary>
		/// Gets the version of the open form definition file.
		/// </summary>
		public double FileVersion
		{
			get
			{
				return fileVersion;
			}
		}


		/// <summary>
		/// [Read-only] Gets the full path of the file.
		/// </summary>
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/EmptyString/*' />
		public string FullPath
		{
			get
			{
				// Null is rejected here; an empty name passes through unchanged and is left for
				// the native open to report.
				if (filename == null)
				{
					throw new InvalidOperationException(TextTable.GetString191());
				}

				// If the file path is relative, try to find the path of the parent.
				if (filename.Length >= 1 && !Path.IsPathRooted(filename) && parent != null && !string.IsNullOrEmpty(parent.Filename))
				{
					string parentPath = Path.GetDirectoryName(parent.Filename);

					if (!string.IsNullOrEmpty(parentPath))
					{
						return Path.Combine(parentPath, filename);
					}
				}

				return filename;
			}
		}


		/// <summary>
		/// Reads the file into the FormDirector object from this form set file.
		/// </summary>
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/PathNotFound/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/InvalidFilename/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/InvalidFileFormat/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/FileAlreadyLocked/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/OutOfMemory/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/UnsupportedImageFormat/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/NotLicensed/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/EvaluationLimited/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/EvaluationExpired/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/Internal/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/EmptyString/*' />
		public override void Read()
		{
			// Reset all fields and such.
			Fields.Clear();

			// Template images hold resources, so each is disposed before the list is cleared;
			// clearing alone would drop them undisposed.
			foreach (TemplateImage image in TemplateImages)
			{
				image.Dispose();
			}

			TemplateImages.Clear();

			Operations.Clear();
			OtherDataItems.Clear();

			// True means the caller had already locked the file. Read then leaves it open;
			// otherwise the handle opened here is closed in finally, whether parsing succeeds or
			// throws.
			bool fileHandleState = true;

			try
			{
				IntPtr fileHandle;

				// Open the file if it has not already been locked.
				if (filePointer == null)
				{
					fileHandleState = false;
					ErrorChecker.ThrowForCode(WorkerNative.OpenFileForRead(parentDllHandle, FullPath, out fileHandle, 0, 1));
					filePointer = new LockHandle(parentDllHandle, fileHandle);
				}

				// The callbacks are registered just before parsing and under the same lock, so two
				// Reads on this object cannot interleave their callback sequences.
				lock (this)
				{
					setup();

					// Parsing runs the registered callbacks synchronously, and they fill Fields,
					// TemplateImages, Operations and OtherDataItems.
					ErrorChecker.ThrowForCode(WorkerNative.ParseFormDefinitionFile(parentDllHandle, filePointer.GetHandleValue()));
				}

				// Reached only if parsing succeeded; after an exception HasChanged keeps its
				// value, even though the collections were already cleared.
				HasChanged = false;
			}
			finally
			{
				if (!fileHandleState && filePointer != null)
				{
					filePointer.Close();
					filePointer = null;
				}
			}
		}


		/// <summary>
		/// Writes the information stored in the FormDirector instance into this form set file.
		/// </summary>
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/FileNotLocked/*' />
		/// <include file='CommonModifiers.xml' path='CommonModifiers/ExceptionHandling/Internal/*' />
		public override void Write()
		{
			lock (this)
			{
				// Write needs a file opened by Lock; Read's temporary handle is already closed by
				// the time Read returns.
				if (filePointer == null)
				{
					throw new FileNotLockedException(TextTable.GetString192());
				}

				// Write the file.
				ErrorChecker.ThrowForCode(WorkerNative.SetWriterFileHandle(parentDllHandle, filePointer.GetHandleValue()));
				// The native writer expects this exact nesting: begin file, fields, template
				// images, operation collection, other data item collection, end file. Reordering
				// or skipping a begin or end call breaks the file.
				ErrorChecker.ThrowForCode(WorkerNative.BeginFormFile(parentDllHandle, Name));

				Fields.WriteTo(parentDllHandle);

				TemplateImages.SaveItems(parentDllHandle);

				ErrorChecker.ThrowForCode(WorkerNative.BeginFormOperationCollection(parentDllHandle));

				// Write out operation ODIs
				foreach (DataItem dItem in Operations)
				{
					ErrorChecker.ThrowForCode(WorkerNative.WriteFormOperation(parentDllHandle, dItem.Type, dItem.GetRawContent()));
				}

				ErrorChecker.ThrowForCode(WorkerNative.EndFormOperationCollection(parentDllHandle));

				ErrorChecker.ThrowForCode(WorkerNative.BeginFormOtherDataItemCollection(parentDllHandle));

				// Write out other ODIs.
				foreach (DataItem dItem in OtherDataItems)
				{
					ErrorChecker.ThrowForCode(WorkerNative.WriteFormOtherDataItem(parentDllHandle, dItem.Type, dItem.GetRawContent()));
				}

				ErrorChecker.ThrowForCode(WorkerNative.EndFormOtherDataItemCollection(parentDllHandle));

				// Finalize and complete the file write operation
				ErrorChecker.ThrowForCode(WorkerNative.EndFormFile(parentDllHandle));
			}

			// Cleared only after EndFormFile returns without throwing.
			HasChanged = false;
		}

		/// <summary>
		/// Sends the same context pointer with every handler; no handler here reads it, so the
		/// value carries no meaning on the managed side.
		/// </summary>
		private void setup()
		{
			// Field callbacks.
			WorkerNative.SetFormDefEvent(parentDllHandle, fieldsCallback, formDefinitionFilePropertiesPointer);
			WorkerNative.SetFormDefFieldEvent(parentDllHandle, fieldNamesCallback, formDefinitionFilePropertiesPointer);
			WorkerNative.SetFormDefFieldConstructionEvent(parentDllHandle, fieldIndexCallback, formDefinitionFilePropertiesPointer);
			WorkerNative.SetFormDefFieldOperationEvent(parentDllHandle, constructionCallback, formDefinitionFilePropertiesPointer);

			// Field information callbacks
			WorkerNative.SetFormDefFieldOtherDataItemEvent(parentDllHandle, operationCallback, formDefinitionFilePropertiesPointer);
			WorkerNative.SetFormDefTemplateImageEvent(parentDllHandle, templateImageCallback, formDefinitionFilePropertiesPointer);
			WorkerNative.SetFormDefOperationEvent(parentDllHandle, otherDataCallback, formDefinitionFilePropertiesPointer);
			WorkerNative.SetFormDefOtherDataItemEvent(parentDllHandle, otherDataItemCallback, formDefinitionFilePropertiesPointer);
		}

		private void _getFileInfoCallback(IntPtr parameter, string version, string title, string comments)
		{
			// Parses the header version with a fixed culture so that reading does not depend on
			// the user's regional decimal separator.
			CultureInfo culture = new CultureInfo(TextTable.GetString11());
			fileVersion = Convert.ToDouble(version, culture);
			Name = title;
		}

		private void _getFieldCallback(IntPtr parameter
		                      , string name
		                      , int type
		                      , int flags
		                      , int page
		                      , int fieldNumber
		                      , out int index)
		{
			// The returned index is passed back to native code, and later field callbacks use it
			// to find this field in Fields.
			index = Fields.AddField(parentDllHandle, name, type, flags, page, fieldNumber);
		}

		private void _getFieldValueCallback(IntPtr parameter, int fieldIndex, string type, string value)
		{
			// fieldIndex must be an index returned earlier from the field callback during this
			// parse; any other value throws out of the collection indexer.
			Fields[fieldIndex].Construction.Initialize(type, value, fileVersion);
		}

		private void _getFieldOperationsCallback(IntPtr parameter, int fieldIndex, string type, string value)
		{
			Fields[fieldIndex].Operations.AddItem(type, value, fileVersion);
		}

		private void _getFieldOtherValueCallback(IntPtr parameter, int fieldIndex, string type, string value)
		{
			Fields[fieldIndex].OtherDataItems.AddItem(type, value, fileVersion);
		}

		private void _getTemplateImageCallback(IntPtr parameter
		                              , string name
		                              , byte[] data
		                              , int imageType
		                              , int length
		                              , int dpi
		                              , float width
		                              , float height)
		{
			TemplateImages.AddFromData(parentDllHandle, name, data, imageType, length, dpi, width, height);
		}

		private void _getOperationCallback(IntPtr parameter, string name, string note)
		{
			Operations.AddItem(name, note, fileVersion);
		}

		private void _getOtherValueCallback(IntPtr data, string name, string value)
		{
			OtherDataItems.AddItem(name, value, fileVersion);
		}
	}
}
