using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Globalization;
using TextResources;

namespace About
{
    internal class ErrorChecker
    {
        /// <summary>
        /// Private, so the class is used only through its static method.
        /// </summary>
        private ErrorChecker()
        {
        
        }
        /// <summary>
        /// Maps a native status code to an exception. 0 returns normally, and every code without
        /// its own case, such as 18002 or 18061, ends in the default FormDirectorException with the
        /// number in its message.
        /// </summary>
        internal static void ThrowForCode(int errorCode)
        {
            // The case for 0 sits after default, but switch order does not matter in C#, so 0
            // still reaches the break and never throws.
            switch( errorCode )
            {
                // OutOfMemoryException
                case 18000:
                    throw new Drarivan.FormDirectorSdk.OutOfMemoryException( errorCode, TextTable.GetString45());

                // InvalidParameterException
                case 18001:
                    throw new Drarivan.FormDirectorSdk.InvalidParameterException( errorCode, TextTable.GetString46());

                // InvalidBitmapException
                case 18005:
                    throw new Drarivan.FormDirectorSdk.InvalidBitmapException( errorCode, TextTable.GetString47());

                // InvalidLicenseException
                case 18006:
                    throw new Drarivan.FormDirectorSdk.InvalidLicenseException( errorCode, TextTable.GetString48());

                // InternalErrorException
                case 18008:                
                // 18008 and 18009 share one exception and one message; only the code passed in
                // tells them apart.
                case 18009:
                    throw new Drarivan.FormDirectorSdk.InternalErrorException( errorCode, TextTable.GetString49());

                // FormDirectorException
                case 18010:
                    throw new Drarivan.FormDirectorSdk.FormDirectorException( errorCode, TextTable.GetString50());

                // FormDefinitionReadException
                case 18011:
                    throw new Drarivan.FormDirectorSdk.FormDefinitionReadException( errorCode, TextTable.GetString51());

                // FormDefinitionReadException
                case 18012:
                    throw new Drarivan.FormDirectorSdk.FormDefinitionReadException( errorCode, TextTable.GetString52());

                // FormDefinitionReadException
                case 18013:
                    throw new Drarivan.FormDirectorSdk.FormDefinitionReadException( errorCode, TextTable.GetString53());

                // FormDefinitionReadException
                case 18014:
                    throw new Drarivan.FormDirectorSdk.FormDefinitionReadException( errorCode, TextTable.GetString54());

                // FormDefinitionReadException
                case 18015:
                    throw new Drarivan.FormDirectorSdk.FormDefinitionReadException( errorCode, TextTable.GetString55());

                // FormDefinitionReadException
                case 18016:
                    throw new Drarivan.FormDirectorSdk.FormDefinitionReadException( errorCode, TextTable.GetString56());

                // FormDefinitionReadException
                case 18017:
                    throw new Drarivan.FormDirectorSdk.FormDefinitionReadException( errorCode, TextTable.GetString57());

                // FormSetReadException
                case 18020:
                    throw new Drarivan.FormDirectorSdk.FormSetReadException( errorCode, TextTable.GetString58());

                // FormSetReadException
                case 18021:
                    // 18021 to 18023 reuse the messages of 18012 to 18014, and 18025 reuses that
                    // of 18017. Only the exception type and the code separate a formset read
                    // failure from a form definition one.
                    throw new Drarivan.FormDirectorSdk.FormSetReadException( errorCode, TextTable.GetString52());

                // FormSetReadException
                case 18022:
                    throw new Drarivan.FormDirectorSdk.FormSetReadException( errorCode, TextTable.GetString53());

                // FormSetReadException
                case 18023:
                    throw new Drarivan.FormDirectorSdk.FormSetReadException( errorCode, TextTable.GetString54());

                // FormSetReadException
                case 18024:
                    throw new Drarivan.FormDirectorSdk.FormSetReadException( errorCode, TextTable.GetString59());

                // FormSetReadException
                case 18025:
                    throw new Drarivan.FormDirectorSdk.FormSetReadException( errorCode, TextTable.GetString57());

                // GeneralReadException
                case 18030:
                    throw new Drarivan.FormDirectorSdk.GeneralReadException( errorCode, TextTable.GetString60());

                // GeneralReadException
                case 18031:
                    throw new Drarivan.FormDirectorSdk.GeneralReadException( errorCode, TextTable.GetString61());

                // GeneralReadException
                case 18032:
                    throw new Drarivan.FormDirectorSdk.GeneralReadException( errorCode, TextTable.GetString62());

                // GeneralReadException
                case 18033:
                    throw new Drarivan.FormDirectorSdk.GeneralReadException( errorCode, TextTable.GetString63());

                // GeneralReadException
                case 18034:
                    throw new Drarivan.FormDirectorSdk.GeneralReadException( errorCode, TextTable.GetString64());

                // FileNotFoundException
                case 18040:
                    // This exception carries no error code, so 18040 cannot be recovered from it.
                    throw new System.IO.FileNotFoundException( TextTable.GetString65());

                // PathNotFoundException
                case 18041:
                    throw new Drarivan.FormDirectorSdk.PathNotFoundException( errorCode, TextTable.GetString66());

                // FileAlreadyLockedException
                case 18042:
                    throw new Drarivan.FormDirectorSdk.FileAlreadyLockedException( errorCode, TextTable.GetString67());

                // IOException
                case 18043:
                    // The second argument of IOException is its HResult, so the native code is
                    // kept there for 18043 to 18046 and 18049.
                    throw new System.IO.IOException( TextTable.GetString68(), errorCode );

                // IOException
                case 18044:
                    throw new System.IO.IOException( TextTable.GetString69(), errorCode );

                // IOException
                case 18045:
                    throw new System.IO.IOException( TextTable.GetString70(), errorCode );

                // IOException
                case 18046:
                    throw new System.IO.IOException( TextTable.GetString71(), errorCode );

                // FileNotLockedException
                case 18047:
                    throw new Drarivan.FormDirectorSdk.FileNotLockedException( errorCode, TextTable.GetString72());

                // InvalidFilenameException 
                case 18048:
                    throw new Drarivan.FormDirectorSdk.InvalidFilenameException( errorCode, TextTable.GetString73());

                // IOException
                case 18049:
                    throw new System.IO.IOException( TextTable.GetString74(), errorCode );

                // InvalidFileFormatException
                case 18050:
                    throw new Drarivan.FormDirectorSdk.InvalidFileFormatException( errorCode, TextTable.GetString75());

                // PicToolsException
                case 18055:
                    // From 18055 to 18060 the exceptions are built from the message alone and do
                    // not hold the code.
                    throw new Drarivan.FormDirectorSdk.PicToolsException( TextTable.GetString76());

                // ImageNullException
                case 18056:
                    throw new Drarivan.FormDirectorSdk.ImageNullException( TextTable.GetString77());

                // InternalErrorException
                case 18057:
                    throw new Drarivan.FormDirectorSdk.InternalErrorException( TextTable.GetString78());

                // ZeroDataLengthException
                case 18058:
                    throw new Drarivan.FormDirectorSdk.ZeroDataLengthException( TextTable.GetString79());

                // PicToolsException
                case 18059:
                    throw new Drarivan.FormDirectorSdk.PicToolsException( TextTable.GetString80());

                // UnsupportedImageFormatException
                case 18060:
                    throw new Drarivan.FormDirectorSdk.UnsupportedImageFormatException( TextTable.GetString81());

                // InvalidTypeStringException
                case 18062:
                    throw new Drarivan.FormDirectorSdk.InvalidTypeStringException( errorCode, TextTable.GetString82());

                // InvalidTypeStringException
                case 18063:
                    throw new Drarivan.FormDirectorSdk.InvalidTypeStringException( errorCode, TextTable.GetString83() );

                // InvalidTypeStringException
                case 18064:
                    throw new Drarivan.FormDirectorSdk.InvalidTypeStringException( errorCode, TextTable.GetString84() );

                // InvalidTypeStringException
                case 18065:
                    throw new Drarivan.FormDirectorSdk.InvalidTypeStringException( errorCode, TextTable.GetString85() );

                // InvalidTypeStringException
                case 18066:
                    throw new Drarivan.FormDirectorSdk.InvalidTypeStringException( errorCode, TextTable.GetString86() );

                // InvalidTypeStringException
                case 18067:
                    throw new Drarivan.FormDirectorSdk.InvalidTypeStringException( errorCode, TextTable.GetString87() );

                // InvalidTypeStringException
                case 18068:
                    throw new Drarivan.FormDirectorSdk.InvalidTypeStringException( errorCode, TextTable.GetString88() );

                // InvalidTypeStringException
                case 18069:
                    throw new Drarivan.FormDirectorSdk.InvalidTypeStringException( errorCode, TextTable.GetString89() );

                // Default/unknown error.
                default:
                    string codeText;
                    // The code is formatted with the culture named by GetString11 rather than the
                    // current thread culture.
                    System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo( TextTable.GetString11() );
                    
                    codeText = errorCode.ToString( culture );
                    throw new Drarivan.FormDirectorSdk.FormDirectorException( errorCode, TextTable.GetString90() + codeText );

                // No error, don't throw.
                case 0:
                    break;
            }
        }
    }
}

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// The <c>FormSet</c> class is an abstract base class representing a set of forms. 
	/// This class provides the programmer with properties and methods for dealing
	/// with the formset generally. FormDirector supports a <c>FormSetFile</c> class
	/// that derives its information from a file on disk accessed through methods
	/// exposed by this class.
	/// </summary>
	/// <remarks>
	/// Programming Notes: Use the <c>Read</c> method to create a <c>FormSetFile</c>
	/// and to prepare it for viewing and editing. 
	/// Use the <c>CreateNewForm</c> method to add a new form to the formset, which you can 
	/// then access through the <c>FormDefinitions</c> property.
	/// </remarks>
	public abstract class FormSet : IDisposable
    {
        //
        // Private/internal members and methods.
        //

        //members
        private string name = TextTable.GetString11();
        private FormDefinitionCollection formDefinitions = new FormDefinitionCollection();
        private DataItem identification = new DataItem();
        private DataItemCollection operations = new DataItemCollection();
        private DataItemCollection otherDataItems = new DataItemCollection();
        private object userTag;
        
        // This flag is used to explicitly indicate a change.
        private bool changed;

        // methods
        /// <summary>
        /// Reads the forms, annotations, images, and other data from the 
        /// file system into the application.  
        /// </summary>
        /// <remarks>
        /// The <c>Read</c> method reads form definitions (its fields and images), 
        /// annotations, annotation images, and other specialized data into application memory. 
        /// </remarks>
        public abstract void Read();

        /// <summary>
        /// Saves the forms, annotations, images, and other data from the application 
        /// to the file system.  
        /// </summary>
        /// <remarks>
        /// The <c>Write</c> method saves the forms, annotations, images, and other 
        /// specialized data back to the originating file on disk. 
        /// </remarks>
        public abstract void Write();

        /// <summary>
        /// Constructs a new <c>FormDefinition</c> object associated with this <c>FormSet</c>.
        /// </summary>
        /// <returns>The new <c>FormDefinition</c> object.</returns>
        public abstract FormDefinition CreateNewForm();

        /// <summary>
        /// Returns a value indicating whether this <c>FormSet</c> has been locked.
        /// </summary>
        public abstract bool IsLocked {get;}

        /// <summary>
        /// Locks the <c>FormSet</c> object so that it cannot be saved back to the
		/// workspace file(s).
        /// </summary>
		public abstract void Lock();

		/// <summary>
        /// Unlocks the <c>FormSet</c> object so that it can be saved back to the
		/// workspace file(s).
		/// </summary>
		public abstract void Unlock();

		/// <summary>
		/// Called with true from Dispose and with false from the finalizer.
		/// </summary>
		protected abstract void Dispose(bool disposing);
	
		// constructors, destructors
		protected FormSet()
		{
		}

		/// <summary>
		/// Overrides the <c>Finalize</c> destructor; replacing it with a managed
		/// <c>Finalize</c> to call <c>Dispose</c>. This override ensures that 
		/// unused (freed) objects are marked for collection by the .NET runtime
        /// garbage collector.
		/// </summary>
		~FormSet()
		{
			// Forms are not disposed on this path; only the derived cleanup runs.
			Dispose( false );
		}
		
		//properties
		/// <summary>
		/// Provides support for setting the <c>HasChanged</c> flag.
		/// </summary>
        /// <remarks>
        /// Since the <c> HasChanged</c> 
        /// flag is correctly updated in all scenarios the use case is very small.  Most    
        /// API consumers will not need this.
        /// </remarks>
        public bool HasChanged 
		{
			// Reports true if the own flag is set or if any owned collection or the identification
			// item reports a change.
			get
			{
				if( true == changed ) return true;
				
				// Check the collections and other composite objects.
                if (true == formDefinitions.HasChanged ||
                    true == identification.HasChanged ||
					true == operations.HasChanged ||
					true == otherDataItems.HasChanged)
                {
                    return true;
                }
                else
                {
                    return false;
                }
			}
			// Setting true only raises the own flag. Setting false also clears every owned part,
			// which is how Read and Write mark the whole set clean.
			set
			{
				changed = value;
				if( false == changed )
				{
					formDefinitions.HasChanged = false;
					identification.HasChanged = false;
					operations.HasChanged = false;
					otherDataItems.HasChanged = false;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the name of the formset. 
		/// </summary>
		/// <remarks>
		/// A useful technique is to name the formset and its forms to reflect 
		/// their usage and content. You 
		/// would then have one formset for your insurance forms, another for 
		/// your tax forms, and so on.
		/// </remarks>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				// Assigning the same name leaves the set unchanged; only a different value marks
				// it dirty.
				if( value != name )
				{
					changed = true;
					name = value;
				}
			}
		}

        /// <summary>
        /// Gets or sets the user tag associated with this formset.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This string value is ignored by FormDirector. This member can 
        /// be used to store any user specific string information.
        /// </para>
        /// </remarks>
        [Obsolete( "Replaced by new UserTag property." )]
        public object Tag
        {
            // Tag and UserTag read and write the same field, so either name sees values set
            // through the other.
            get { return userTag; }
            set { userTag = value; }
        }

        /// <summary>
        /// Gets or sets the user tag associated with this formset.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This string value is ignored by FormDirector. This member can 
        /// be used to store any user specific string information.
        /// </para>
        /// </remarks>
        public object UserTag
        {
            get { return userTag; }
            set { userTag = value; }
        }

        /// <summary>
		/// Returns a collection of <c>FormDefinition</c> objects that represent the
		/// forms associated with the formset.
		/// </summary>
		/// <remarks>
		/// This property will probably be the one you use most often. After 
		/// reading a FormSet file off the disk, you can then use this 
		/// property to get the collection of forms and browse through it, 
		/// make modifications to it (the forms, that is), and re-save it 
		/// all back to the file when you're done.
		/// </remarks>
		public FormDefinitionCollection FormDefinitions
		{
			get
			{
				return formDefinitions;
			}
		}
		
		/// <summary>Returns a <c>DataItem</c> object corresponding to the
		/// identification data within the formset file.</summary>
		public DataItem Identification
		{
			get
			{
				return identification;
			}
		}
		
		/// <summary>
		/// Returns a collection of <c>DataItem</c> objects containing 
		/// the operation-specific data within the formset file.
		/// </summary>
		/// <remarks>
		/// This property allows you to browse through the 
		/// collection of operation-related data items and access that data. 
		/// After making any modifications, remember to write it back to 
		/// your file.
		/// </remarks>
		public DataItemCollection Operations
		{
			get
			{
				return operations;
			}
		}
		
		/// <summary>
		/// Returns a collection of <c>DataItem</c> objects containing  
		/// other miscellaneous data within the formset file.
		/// </summary>
		/// <remarks>
		/// This property allows you to browse through the 
		/// collection of miscellaneous data items and access that data. 
		/// After making any modifications, remember to write it back 
		/// to your file.
		/// </remarks>
		public DataItemCollection OtherDataItems
		{
			get
			{
				return otherDataItems;
			}
		}
		
		
		// methods
		/// <summary>
		/// Overrides the <c>IDisposable.Dispose</c> method. If an object has already been
        /// disposed of, trying to dispose of it a second time will not do anything, and no
        /// exception will be thrown. If an object is not disposed of before the garbage
        /// collector frees it, the garbage collecter will dispose of it anyway.
		/// </summary>
		public void Dispose()
		{	
            // Dispose of each form
            foreach (FormDefinition fd in this.FormDefinitions)
            {
                // Forms are disposed before the set's own cleanup. The finalizer calls
                // Dispose(false) directly and never reaches them.
                fd.Dispose();
            }

            Dispose(true);
			System.GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Overridden GetHashCode to provide hash code for this instance.
		/// </summary>
		/// <returns>Hash code for this instance.</returns>
		public override int GetHashCode()
		{
			int hashCode = GetPartialHashCode();

			if( name != null )
			{
				// The name contributes its CRC times 13, and otherDataItems is then added times
				// 29. Neither is part of GetPartialHashCode.
				hashCode += (int) new About.Crc32Hasher().UpdateString( name ) * 13;
			}

			hashCode += otherDataItems.GetHashCode() * 29;

			// Note: we do NOT included the HasChanged flag in the hashcode.
			// Since it's set whenver a sub object's content is changed,
			// it should NOT be a factor in the hash.

			return hashCode;
		}

		/// <summary>
		/// Returns partial hash code.
		/// </summary>
		/// <remarks>
		/// We do not include the HasChanged flag in the hash code since it's
		/// set whenever a sub-object's content is changed, therefore it shouldn't
		/// be a factor in the hash.
		/// </remarks>
		public int GetPartialHashCode()
		{
			// Starts at 11 and adds forms times 17, identification times 19 and operations times
			// 23. Name and other data items are left out.
			int hashCode = 11;

			if( formDefinitions != null )
			{
				hashCode += formDefinitions.GetPartialHashCode() * 17;
			}

			if( identification != null )
			{
				hashCode += identification.GetHashCode() * 19;
			}

			if( operations != null )
			{
				hashCode += operations.GetHashCode() * 23;
			}

			return hashCode;
		}

		/// <summary>
		/// Returns template hashcode.
		/// </summary>
		public int GetTemplateHashCode()
		{
			// With no form collection the template hash is 0. Otherwise it is 11 plus the
			// collection's template hash times 17, so only form templates count.
			if( formDefinitions == null )
			{
				return 0;
			}

			int hashCode = 11;

			if( formDefinitions != null )
			{
				hashCode += formDefinitions.GetTemplateHashCode() * 17;
			}

			return hashCode;
		}
	}

    /// <summary>
    /// A <c>FormSet</c> whose contents are read from and written to a formset file on disk.
    /// </summary>
    public class FormSetFile : FormSet
	{
		//
		// Private/internal members and methods.
		//

		//members
		private About.NativeDocument workspace;

		private string filename = TextTable.GetString11();
		private About.LockHandle fileLock = null;
		private string newFormFilenamePrefix = TextTable.GetString193();
		private string newFormFilenameSuffix = TextTable.GetString194();
		private double fileVersion;

		// order of delegate callback matters for subsequent logic
		internal About.WorkerNative.FormSetEventHandler headerCallback;
		/// <summary>
		/// The delegates are kept in fields so they stay reachable while native code may still call
		/// them. A delegate referenced only from the native side could be collected.
		/// </summary>
		internal About.WorkerNative.FormSetFormDefinitionHandler formDefinitionCallback;
		internal About.WorkerNative.FormSetOperationHandler operationCallback;
		internal About.WorkerNative.FormSetIdentificationHandler identificationCallback;
		internal About.WorkerNative.FormSetOtherDataItemHandler otherItemCallback;
		private IntPtr connectionID = IntPtr.Zero;

		// methods
		
        /// <summary>
        /// Constructs a new <c>FormSetFile</c> object.
        /// </summary>
		public FormSetFile( FormDirector workspace )
		{
			// The native handle gets an added reference for this object's lifetime. A null handle
			// throws before any callback is created.
			this.workspace = workspace.GetNativeHandle();

			if( null != this.workspace )
			{
				About.WorkerNative.AddReference( this.workspace );
			}
			else
			{
				throw new FormDirectorException( TextTable.GetString96() );
			}

			// Prepare for subsequent formset file read.
			headerCallback = new About.WorkerNative.FormSetEventHandler( OnHeader );
			formDefinitionCallback = new About.WorkerNative.FormSetFormDefinitionHandler( OnFormDefinition );
			operationCallback = new About.WorkerNative.FormSetOperationHandler( OnOperation );
			identificationCallback = new About.WorkerNative.FormSetIdentificationHandler( OnIdentification );
			otherItemCallback = new About.WorkerNative.FormSetOtherDataItemHandler( OnOtherDataItem );
		}

		/// <summary>
        /// Disposes of formset file information.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the explicit path disposes the lock here; on the finalizer path Unlock below
			// closes it.
			if( disposing )
			{
				if( fileLock != null )
				{
					fileLock.Dispose();
					fileLock = null;
				}
            }

            Unlock();

            // Hands the workspace handle to FormDirector.ReleaseHandle on both paths, after the
            // file lock is gone.
            FormDirector.ReleaseHandle(ref workspace);
        }

        #region [ Accessors ]

        /// <summary>
        /// Returns the native workspace handle associated with this <c>FormSetFile</c> instance.
        /// </summary>
        internal About.NativeDocument GetWorkspace()
        {
            return this.workspace;
        }

        #endregion

        // properties

		/// <summary>
		/// Locks a formset file.
		/// </summary>
        /// <remarks>The formset file lock, if set, prevents the formset file from being
        /// loaded or saved by any other process other than the one that holds the lock.
        /// Although it is not mandatory to Lock a formset before reading from it, it
        /// is good practice to Lock it first, then check IsLocked when Lock returns for
        /// success. If the formset was already locked, the FileAlreadyLockedException
        /// is thrown with information about who owns it.
		/// </remarks>
		public override void Lock()
		{
			// Calling Lock while already locked does nothing; the existing handle stays in use.
			if( fileLock != null )
			{
				return;
			}

			// This local shadows the connectionID field; the opened connection is held only by the
			// LockHandle.
			IntPtr connectionID;
			// A nonzero code throws before fileLock is assigned, so a failed open leaves the set
			// unlocked.
			About.ErrorChecker.ThrowForCode( About.WorkerNative.OpenFileForReadWrite( this.workspace, this.filename, out connectionID, 0, 0 ) );
			fileLock = new About.LockHandle( this.workspace, connectionID );
		}

		/// <summary>
		/// Unlocks a formset file.
		/// </summary>
        /// <remarks>This method releases the lock on the formset file, freeing it up for reads
        /// or writes from other processes.
		/// </remarks>
		public override void Unlock()
		{
			if( fileLock != null )
			{
				// Close releases through the SafeHandle, which closes the native file. Clearing
				// the field makes IsLocked false and lets Lock open again.
				fileLock.Close();
				fileLock = null;
			}
		}

		/// <summary>
		/// Determines whether the formset file is locked.
		/// </summary>
		public override bool IsLocked
		{
			get
			{
				return ( fileLock != null );
			}
		}
		
		/// <summary>
		/// Filename of formset file to be read.
		/// </summary>
		public string Filename
		{
			get
			{
				return filename;	
			}
			set
			{
				// The name can only change while unlocked, because the lock was opened on the file
				// named by the current value.
				if( fileLock == null )
				{
					filename = value;
				}
				else
				{
					throw new FileAlreadyLockedException( TextTable.GetString195() );
				}
			}
		}
		
		/// <summary>
		/// Formset File Version
		/// </summary>
		public double FileVersion
		{
			get
			{
				return this.fileVersion;
			}
		}
        
		/// <summary>
		/// If <c>CreateNewForm</c> is called for this formset,
		/// select this file name prefix to be used to create the form file name.
		/// </summary>
		public string NewFormFilenamePrefix
		{
			get
			{
                return newFormFilenamePrefix;	
			}
			set
			{
                newFormFilenamePrefix = value;
			}
		}
		
		/// <summary>
		/// If CreateNewForm is called for this formset,
		/// select this file name suffix to be used to
		/// create the form file name.
		/// </summary>
		public string NewFormFilenameSuffix
		{
			get
			{
                return newFormFilenameSuffix;
			}
			set
			{
                newFormFilenameSuffix = value;
			}
		}
		
		// methods

		/// <summary>
		/// This method pulls all the data into a provided FormSet-compatible object.
		/// </summary>
		public override void Read()
		{
			// Make sure the form set has no forms.
			foreach( FormDefinition v in this.FormDefinitions )
			{
				// Old forms are disposed and all parts emptied before parsing, so the callbacks
				// fill an empty set. This happens outside the lock.
				v.Dispose();
			}
			this.FormDefinitions.Clear();
			this.Identification.Type = TextTable.GetString11();
			this.Identification.Content = TextTable.GetString11();
			this.Operations.Clear();
			this.OtherDataItems.Clear();
			
			// We have to do this since we're passing FormDirectorFormSet features around.
			lock( this )
			{
				// Open the formset file.
				bool alreadyOpen = true;
				try{
					// Without a lock the file is opened read-only just for this call and closed in
					// finally. With a lock the existing handle is used and stays open.
					if( fileLock == null )
					{
						alreadyOpen = false;

						// NOTE: We're not going to go for read/write sharing. Why not?
						// Because it has proven to be unstable, provides little benefit most of
						// the time, and it could result in data pollution. It's the client's
						// responsibility to look out for this by locking the formset...
						IntPtr connID = IntPtr.Zero;
						About.ErrorChecker.ThrowForCode( About.WorkerNative.OpenFileForRead( this.workspace, this.filename, out connID, 0, 0 ) );
						fileLock = new About.LockHandle( this.workspace, connID );
					}

					// Push data into the managed-side helper
					// delegates for push to .NET FormSet object.
					Push();

					// Tell Workspace to passes its contents along.
					About.ErrorChecker.ThrowForCode( About.WorkerNative.ParseFormSetFile( this.workspace, this.fileLock.GetHandleValue() ) );

					// The callbacks set Name and add items, which marks the set dirty. The flag is
					// cleared only after a successful parse; on failure the set keeps whatever was
					// already added.
					this.HasChanged = false;
				}
				finally
				{
					// Release the file again if this call opened it.
					if( !alreadyOpen && fileLock != null )
					{
						// A lock taken by the caller through Lock is never closed here.
						fileLock.Close();
						fileLock = null;
					}
				}
			}
		}

		/// <summary>
		/// This method pulls all the data from a provided FormSet-compatible object.
		/// Note: Write() does NOT write/save TemplateImages anymore.
		/// </summary>
		public override void Write()
		{
			// We have to do this since we're passing FormDirectorFormSet features around.

			lock( this )
			{
				// Writing requires a lock taken with Lock; no temporary open is made as in Read.
				if( null == this.fileLock )
				{
					throw new FileNotLockedException( TextTable.GetString196() );
				}

				// Write to the FormDirector object model.
				About.ErrorChecker.ThrowForCode( About.WorkerNative.SetWriterFileHandle( this.workspace, this.fileLock.GetHandleValue() ) );
				// Sections follow a fixed sequence: header, forms, operations, identification,
				// other items, end. Each collection is framed by its Begin and End call.
				About.ErrorChecker.ThrowForCode( About.WorkerNative.BeginFormSetFile( this.workspace, this.Name ) );
				About.ErrorChecker.ThrowForCode( About.WorkerNative.BeginFormSetFormDefinitionCollection( this.workspace ) );

				// Every entry must be a FormDefinitionFile, because foreach casts each element and
				// throws InvalidCastException otherwise. Only each form's file name is written.
				foreach( FormDefinitionFile f in this.FormDefinitions )
				{
					About.ErrorChecker.ThrowForCode( About.WorkerNative.WriteFormSetFormDefinition( this.workspace, f.Filename ) );
				}

				About.ErrorChecker.ThrowForCode( About.WorkerNative.EndFormSetFormDefinitionCollection( this.workspace ) );

				// Operation
				About.ErrorChecker.ThrowForCode( About.WorkerNative.BeginFormSetOperationCollection( this.workspace ) );

				foreach( DataItem d1 in this.Operations )
				{
					About.ErrorChecker.ThrowForCode( About.WorkerNative.WriteFormSetOperation( this.workspace, d1.Type, d1.GetRawContent() ) );
				}

				About.ErrorChecker.ThrowForCode( About.WorkerNative.EndFormSetOperationCollection( this.workspace ) );

				// Identification
				About.ErrorChecker.ThrowForCode( About.WorkerNative.WriteFormSetIdentification( this.workspace, this.Identification.Type, this.Identification.GetRawContent() ) );

				// Other Data Items
				About.ErrorChecker.ThrowForCode( About.WorkerNative.BeginFormSetOtherDataItemCollection( this.workspace ) );

				foreach( DataItem d in this.OtherDataItems )
				{
					About.ErrorChecker.ThrowForCode( About.WorkerNative.WriteFormSetOtherDataItem( this.workspace, d.Type, d.GetRawContent() ) );
				}

				// Any failing step throws before HasChanged is cleared below, so a partly written
				// file leaves the set dirty.
				About.ErrorChecker.ThrowForCode( About.WorkerNative.EndFormSetOtherDataItemCollection( this.workspace ) );

				// Write
				About.ErrorChecker.ThrowForCode( About.WorkerNative.EndFormSetFile( this.workspace ) );
			
			}

			// Cleanly put the dirty flag down, no more pending editing.
			this.HasChanged = false;
		}

		/// <summary>
		/// This method creates a new form using the specified formset 
		/// file name, prefix and suffix and adds it to the specified 
		/// formset file so that you have a unique file name.
		/// </summary>
		/// <returns>The new form, or <c>null</c> if no file name was created.</returns>
		public override FormDefinition CreateNewForm()
		{
			string fileName = TextTable.GetString11();

			IntPtr rv = IntPtr.Zero;
			// Native code builds a file name from the formset file name, prefix and suffix, and
			// returns it as a Unicode string pointer.
			About.ErrorChecker.ThrowForCode( About.WorkerNative.CreateNewFormDefinitionFile( this.workspace, this.Filename, this.NewFormFilenamePrefix, this.NewFormFilenameSuffix, out rv ) );

			// A null pointer leaves the name empty, and an empty name returns null without adding
			// a form.
			if( rv != IntPtr.Zero )
			{
                fileName = System.Runtime.InteropServices.Marshal.PtrToStringUni(rv);
            }

			if( fileName.Length> 0 )
            {
                FormDefinitionFile fdf = new FormDefinitionFile(this);
 			    // The form is added to the collection before its file name is set.
 			    this.FormDefinitions.Add(fdf);

                // Since this FormDefinitionFile was associated with this FormSetFile
                // before it was added to this FormSet object's FormDefinitions property,
                // the following line is redundant but it doesn't hurt to be certain.
                fdf.Filename = fileName;

                return fdf;
            }

			return null;
		}

		// Pull data into .NET FormSet object via helper delegates.
		private void Push()
		{
			// The callbacks must be registered before ParseFormSetFile, which hands the file's
			// content over only through them.
			About.WorkerNative.SetFormSetEvent( this.workspace, this.headerCallback, this.connectionID );
			About.WorkerNative.SetFormSetFormDefinitionEvent( this.workspace, this.formDefinitionCallback, this.connectionID );
			About.WorkerNative.SetFormSetOperationEvent( this.workspace, this.operationCallback, this.connectionID );
			About.WorkerNative.SetFormSetIdentificationEvent( this.workspace, this.identificationCallback, this.connectionID );
			About.WorkerNative.SetFormSetOtherDataItemEvent( this.workspace, this.otherItemCallback, this.connectionID );
		}

		// We'll set the name of the formset along with the file version.
		private void OnHeader( IntPtr connectionID, string fileType, string name, string workspaceVersion )
		{
			// provide culture info for decimal places
			System.Globalization.CultureInfo culture =
				new System.Globalization.CultureInfo( TextTable.GetString11() );

			// The version comes from the version text, parsed with the culture named by
			// GetString11. Malformed text throws FormatException, and null gives 0.
			this.fileVersion = Convert.ToDouble( workspaceVersion, culture );
			
			// Setting Name marks the set dirty; Read clears the flag once parsing ends.
			this.Name = name;
		}

		// This will fill up our FormDefinitionCollection with FormDefinitionFiles...
		private void OnFormDefinition( IntPtr connectionID, string formFilename )
		{
			// Add to the form set.
		    FormDefinitionFile fdf = new FormDefinitionFile(this);
		    fdf.Filename = formFilename;
			this.FormDefinitions.Add( fdf );
		}
		
		// Fills up the Operations DataItemCollection...
		private void OnOperation( IntPtr connectionID, string type, string content )
		{
			// Items are tagged with fileVersion, so the header callback has to arrive before any
			// item callback. Otherwise the version from an earlier read, or 0, is used.
			this.Operations.AddItem( type, content, this.fileVersion);
		}
		
		// Sets up the Identification DataItem
		private void OnIdentification( IntPtr connectionID, string type, string content )
		{
			this.Identification.Initialize( type, content, this.fileVersion );
		}
		
		// Sets up the OtherDataItems DataItemCollection
		private void OnOtherDataItem( IntPtr connectionID, string type, string content )
		{
			this.OtherDataItems.AddItem( type, content, this.fileVersion );
		}
	}

	/// <summary>
	/// Singleton class for central storage of FormDirector license information.
	/// </summary>
    [Obsolete("This class is deprecated.")]
    public class Licensing
	{
		// members
		private FormDirector formDirector;

		// constructors, destructors
		internal Licensing(FormDirector formDirector)
		{
			this.formDirector = formDirector;
		}
		
		// properties
		/// <summary>
		/// Sets the FormDirector evaluation mode to <c>Advanced</c>,
		/// <c>Professional</c>, or <c>Unlicensed</c>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The <c>EvaluationMode</c> property overrides the license settings within FormDirector,
		/// allowing developers to enable different FormDirector behaviors based on settings within
		/// the application code. Setting this property has no effect if the developer has installed
		/// a licensed version of FormDirector. When installed without a valid license key, FormDirector
		/// defaults to the <c>EvaluationMode.Unlicensed</c> evaluation mode. This mode displays a modal
		/// message dialog on load.
		/// </para> 
		/// <para>
		/// The <c>EvaluationMode.Advanced</c> and <c>EvaluationMode.Professional</c> modes both
		/// provide instantiation dialogs that contain information on FormDirector. 
		/// The difference in behavior between the two modes lies in the message boxes used: the
		/// <c>EvaluationMode.Professional</c> mode uses more professional dialogs for instantiation. The
		/// <c>EvaluationMode.Advanced</c> mode uses dialogs identical to the <c>Intermediate</c> evaluation
		/// version, with a different title.
		/// </para>
		/// </remarks>
		[Obsolete("This property is deprecated.")]
		public EvaluationMode EvaluationMode
		{
			get
			{
				int rv = 0;
				int mode = 0;

				rv = About.WorkerNative.GetEvalMode( this.formDirector.GetNativeHandle(), out mode );

				if( 0 != rv )
				{
					About.ErrorChecker.ThrowForCode( rv );
				}

				// The native mode is cast without a range check, so a value outside the named
				// members can come back.
				return (EvaluationMode) mode;
			}
			set
			{
				// Only the underlying values 0 and 1 are accepted; anything else throws
				// ArgumentException before the native call.
				if( (int)value < 0 || (int)value > 1 )
				{
					throw new ArgumentException( TextTable.GetString0() );
				}

				int rv = 0;
				rv = About.WorkerNative.SetEvalMode( this.formDirector.GetNativeHandle(), value );

				if( 0 != rv )
				{
					About.ErrorChecker.ThrowForCode( rv );
				}
			}
		}

		/// <summary>
		/// Sets the OEM license key to be applied.
		/// </summary>
		/// <remarks>
		/// This method call must appear in the first 15 seconds of operation after the FormDirector
		/// OCX instantiates. 
		/// </remarks>
		[Obsolete("This method is deprecated.")]
		public void SetOEMLicenseKey( string OEMLicenseKey )
		{
			int rv = 0;

			rv = About.WorkerNative.SetOemLicenseKey( this.formDirector.GetNativeHandle(), OEMLicenseKey );

			if( 0 != rv )
			{
				About.ErrorChecker.ThrowForCode( rv );
			}
		}

		/// <summary>
		/// Sets the solution name to be applied.
		/// </summary>
		/// <remarks>
		/// This method call must appear in the first 15 seconds of operation after the FormDirector .NET instantiates.
		/// </remarks>
		[Obsolete("This method is deprecated.")]
		public void SetSolutionName( string solutionName )
		{
			int rv = 0;

			rv = About.WorkerNative.SetSolutionName( this.formDirector.GetNativeHandle(), solutionName );

			if( 0 != rv )
			{
				About.ErrorChecker.ThrowForCode( rv );
			}
		}

		/// <summary>
		/// Specify a particular solution key to be set.
		/// </summary>
		/// <remarks>
		/// The four parameters are key numbers obtained by the developer using the FormDirector OEM Solution Rights Wizard.
		/// This wizard is present on the SDK CD.  If the key numbers provided by the developer match those generated by
		/// Drarivan, FormDirector will work properly until the first 15 seconds expires (for an OCX) or until FormDirector
		/// shuts down (for a .NET).
		/// </remarks>
        [Obsolete("This method is deprecated.")]
		public void SetSolutionKey( long pw1, long pw2, long pw3, long pw4 )
		{
            // Each key part must fit either int or uint, so it has to lie between Int32.MinValue
            // and UInt32.MaxValue. The same check repeats for pw2, pw3 and pw4, each reporting its
            // own parameter name.
            if (pw1 < 0)
            {
                if (pw1 < Int32.MinValue)
                {
                    throw new ArgumentOutOfRangeException(TextTable.GetString91(), TextTable.GetString92());
                }
            }
            else if ((ulong) pw1 > UInt32.MaxValue)
            {
                throw new ArgumentOutOfRangeException(TextTable.GetString91(), TextTable.GetString92());
            }

            if (pw2 < 0)
            {
                if (pw2 < Int32.MinValue)
                {
                    throw new ArgumentOutOfRangeException(TextTable.GetString93(), TextTable.GetString92());
                }
            }
            else if ((ulong)pw2 > UInt32.MaxValue)
            {
                throw new ArgumentOutOfRangeException(TextTable.GetString93(), TextTable.GetString92());
            }

            if (pw3 < 0)
            {
                if (pw3 < Int32.MinValue)
                {
                    throw new ArgumentOutOfRangeException(TextTable.GetString94(), TextTable.GetString92());
                }
            }
            else if ((ulong)pw3 > UInt32.MaxValue)
            {
                throw new ArgumentOutOfRangeException(TextTable.GetString94(), TextTable.GetString92());
            }

            if (pw4 < 0)
            {
                if (pw4 < Int32.MinValue)
                {
                    throw new ArgumentOutOfRangeException(TextTable.GetString95(), TextTable.GetString92());
                }
            }
            else if ((ulong)pw4 > UInt32.MaxValue)
            {
                throw new ArgumentOutOfRangeException(TextTable.GetString95(), TextTable.GetString92());
            }

			int rv = 0;

            // In the default unchecked context a negative part keeps its 32-bit pattern. So -1 is
            // passed as 4294967295, and both values give the same key.
            rv = About.WorkerNative.SetSolutionKey(this.formDirector.GetNativeHandle(), (uint)pw1, (uint)pw2, (uint)pw3, (uint)pw4);

			if( 0 != rv )
			{
				About.ErrorChecker.ThrowForCode( rv );
			}
		}
	}
}

namespace About
{
    /// <summary>
    /// Wraps a native file connection of one workspace; ReleaseHandle closes it through that
    /// workspace.
    /// </summary>
    internal class LockHandle : System.Runtime.InteropServices.SafeHandle
    {
		// members
		NativeDocument document;
		
		// constructors, destructors
		public LockHandle( NativeDocument document, IntPtr handle ): base( handle, true )
		{ this.document = document; }

		private LockHandle() : base( IntPtr.Zero, true ){}
		
		// methods
		
		override protected bool ReleaseHandle()
		{
			// A zero handle counts as already released, and the close is skipped.
			if( this.IsInvalid )
			{
				return true;
			}

			try
			{
				// The handle is zeroed in finally, so a failed close is not retried. An exception
				// from ThrowForCode still leaves ReleaseHandle.
				ErrorChecker.ThrowForCode( WorkerNative.CloseFile( document, this.handle ) );
			}
			finally
			{
				this.handle = IntPtr.Zero;
			}

			return true;
		}

        /// <summary>
        /// The raw value is valid only while this handle is open. Read and Write use it only while
        /// fileLock still refers to it.
        /// </summary>
        public IntPtr GetHandleValue()
        {
            return this.handle;
        }

        // properties
        public override bool IsInvalid
        {
            get
            {
                return IntPtr.Zero == this.handle;
            }
        }
    }
}

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// An instance of a <c>FormDefinition</c>, <c>DataItem</c>
	/// (owned by the <c>Identification</c> property or a member of the collection of the
	/// <c>Operations</c> and <c>OtherDataItems</c> properties), and a <c>FormDirectorAnnotationSet</c>
	/// contains an image as represented by an instance of a <c>TemplateImage</c> class.
	/// </summary>
	/// <remarks>
	/// Programming Notes: When an in-memory COLOR bitmap is used to construct TemplateImage, the
	/// bitmap must be saved in 24 bits/pixel RGB truecolor format, or it must be palletized.
	/// The palette represents the actual colors in the image, and the bitmap
	/// itself has an index into the palette at each pixel.
	/// </remarks>
	public class TemplateImage : IDisposable
    {
		//
        // Private/internal members and methods.
		//
		
		// members
		private About.NativeDocument workspace;
		private bool isModified;
		private string type = TextTable.GetString11();
		
		private byte[] compressedData;
		
        internal int width;
        internal int height;
        internal float horizontalResolution;
        internal float verticalResolution;
		
		// methods
		[DllImport( @"kernel32.dll", SetLastError=true )]
        private static extern IntPtr GlobalFree( IntPtr p0 );

		// constructors, destructors
		public TemplateImage( FormDirector workspace )
		{
			// Takes a reference on the native workspace for the image's lifetime; a null handle
			// throws.
			this.workspace = workspace.GetNativeHandle();
			if( null != this.workspace )
			{
				About.WorkerNative.AddReference( this.workspace );
			}
			else
			{
				throw new FormDirectorException( TextTable.GetString96() );
			}
		}
		
		internal TemplateImage( About.NativeDocument workspace )
		{
			this.workspace = workspace;
			if( null != this.workspace )
			{
				About.WorkerNative.AddReference( this.workspace );
			}
			else
			{
				throw new FormDirectorException( TextTable.GetString96() );
			}
		}

		~TemplateImage()
		{
			this.Dispose( false );
		}
		
		public void Dispose()
		{
			this.Dispose( true );
			System.GC.SuppressFinalize( this );
		}

		private void Dispose( bool disposing )
		{
            // Both Dispose paths only hand the workspace back; the compressed bytes are managed
            // and need no release.
            FormDirector.ReleaseHandle(ref workspace);
        }

		// properties
		/// <summary>
		/// Provides support for setting the <c>HasChanged</c> flag.
		/// </summary>
		public bool HasChanged
		{
			get
			{
				return this.isModified;
			}
			set
			{
				this.isModified = value;
			}
		}

		internal void SaveToWorkspace( About.NativeDocument workspace )
		{
			// An image without data is skipped and writes nothing into the surrounding collection.
			if( null != this.CompressedData )
			{
				// Writes through the workspace passed in, not the one held by this image.
				About.ErrorChecker.ThrowForCode( About.WorkerNative.WriteFormTemplateImage( workspace, this.Type, this.CompressedData, this.CompressedData.Length, this.Width, this.Height, this.HorizontalResolution, this.VerticalResolution ) );
			}
		}

		/// <summary>
		/// Type and CompressedData go through their properties and mark the image modified; size
		/// and resolution are set directly.
		/// </summary>
		internal void Load( string type, byte[] compressedData, int length, int width, int height, float hr, float vr )
		{
			this.Type = type;
			this.CompressedData = compressedData;
			this.width = width;
			this.height = height;
			this.horizontalResolution = hr;
			this.verticalResolution = vr;
		}

		/// <summary>
		/// Gets or sets the image data in its raw compressed format.
		/// </summary>
		public byte[] CompressedData
		{
			get
			{
				return compressedData;
			}
			set
			{
				// Any assignment marks the image modified, even of the same array or of null.
				this.isModified = true;
				compressedData = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the image format with which the image is associated.
		/// </summary>
		public string Type
		{
			get
			{
				return this.type;
			}
			set
			{
				if( this.type != value )
				{
					this.type = value;
					this.isModified = true;
				}
			}
		}
		
		public int Width
		{
			get
			{
				return this.width;
			}
			set
			{
				if( this.width != value )
				{
					this.width = value;
					this.isModified = true;
				}
			}
		}
		
		public int Height
		{
			get
			{
				return this.height;
			}
			set
			{
				if( this.height != value )
				{
					this.height = value;
					this.isModified = true;
				}
			}
		}
		
		public float HorizontalResolution
		{
			get
			{
				return this.horizontalResolution;
			}
			set
			{
				if( this.horizontalResolution != value )
				{
					this.horizontalResolution = value;
					this.isModified = true;
				}
			}
		}
		
		public float VerticalResolution
		{
			get
			{
				return this.verticalResolution;
			}
			set
			{
				if( this.verticalResolution != value )
				{
					this.verticalResolution = value;
					this.isModified = true;
				}
			}
		}
		
		/// <summary>Gets or sets the stored image as a standard .NET <c>Bitmap</c> object.</summary>
		/// <remarks>
		/// <para>The type of TemplateImage that is added to the FormSet is defined by the
		/// Palette and the <c>bpp</c> member of the passed bitmap. Therefore it's important
		/// that normal form and USC images contain a Palette. Monochrome bitmaps (black and
		/// white images) can either be treated as a TIF_GRP4 type by not including a Palette,
		/// or as a TIF_PACKBITS type if the black and white colors are contained in the Palette.
		/// </para>
		/// <para>For user supplied Drarivan images, passing an Drarivan palette is not required.</para>
		/// </remarks>
		public System.Drawing.Bitmap Bitmap
		{
			get
			{
				// Without data there is nothing to export, and null is returned.
				if( this.compressedData == null )
				{
					return null;
				}

				int rv = 0;
				IntPtr hbitmap = IntPtr.Zero;
				System.Drawing.Bitmap bm = null;
				rv = About.WorkerNative.ExportToHbitmap( this.workspace, this.compressedData, this.compressedData.Length, ref hbitmap );
				if( 0 != rv )
				{
					About.ErrorChecker.ThrowForCode( rv );
				}

				if( hbitmap != IntPtr.Zero )
				{
					// FromHbitmap copies the pixels, so the GDI bitmap can be deleted right after.
					// Each get returns a new Bitmap that the caller must dispose.
					bm = System.Drawing.Image.FromHbitmap( hbitmap );
					// The stored resolution is set on the copy.
					bm.SetResolution( this.HorizontalResolution, this.VerticalResolution );
					FormDirector.DeleteObject( hbitmap );
				}

				return bm;
			}
			set
			{
				int rv = 0;

				int bytes = 0;
				IntPtr ab = IntPtr.Zero;

				// A null value is ignored and leaves the current data in place.
				if( null == value )
				{
					return;
				}

				System.Drawing.Bitmap bitmap = value;

				System.Drawing.Imaging.BitmapData bitmapData = null;
				// GetBitmapInfo may lock the bitmap bits into bitmapData. They must be unlocked
				// even when the import fails, so this happens before the error check.
				About.PageInfo bmi = FormDirector.GetBitmapInfo( bitmap, ref bitmapData );
				About.ColorRgba[] palette = FormDirector.ToPaletteEntries( bitmap.Palette );

				// Native code writes width, height and both resolutions straight into the fields,
				// bypassing their setters and change checks.
				rv = About.WorkerNative.ImportFromImage( this.workspace, ref ab, ref bytes,
					ref this.width, ref this.height, ref this.horizontalResolution, ref this.verticalResolution, ref bmi, palette );

				// Unlock the bits as early as possible.
				if( null != bitmapData )
				{
					bitmap.UnlockBits( bitmapData );
				}

				if ( 0 != rv )
				{
					About.ErrorChecker.ThrowForCode( rv );
				}

				// The native buffer is copied into a managed array and freed at once. With no
				// output the old data stays, but the image is still marked modified.
				if( bytes > 0 && ab != IntPtr.Zero )
				{
					this.compressedData = new byte[bytes];
					System.Runtime.InteropServices.Marshal.Copy( ab, this.compressedData, 0, this.compressedData.Length );

					About.WorkerNative.DeleteNativeMemory( this.workspace, ab );
				} //if( bytes > 0 && ab != IntPtr.Zero )

				this.isModified = true;
			}
		}

		/// <summary>Gets or sets the stored image as a standard .NET <c>Image</c> object.</summary>
		public System.Drawing.Image Image
		{
			get
			{
				return this.Bitmap;
			}
			set
			{
				// Any Image that is not a Bitmap throws InvalidCastException here; null passes the
				// cast and is ignored.
				this.Bitmap = (System.Drawing.Bitmap)value;
			}
		}
		
		/// <summary>Gets or sets an Image object from an HBITMAP.</summary>
		public IntPtr Hbitmap
		{
			get
			{
				IntPtr hBitmap = IntPtr.Zero;
				if( compressedData != null )
				{
					// Each get creates a new HBITMAP that this class does not delete. Zero is
					// returned when there is no data.
					About.ErrorChecker.ThrowForCode( About.WorkerNative.ExportToHbitmap( this.workspace, this.compressedData, this.compressedData.Length, ref hBitmap ) );
				} //if( compressedData != null)
				return hBitmap;
			}
			set
			{
				int rv = 0;
				int bytes = 0;
				IntPtr ab = IntPtr.Zero;
				
				// We don't want Type to be set/changed...force client call to do this.
				if( value == IntPtr.Zero )
				{
					// A zero handle is ignored; this setter does not delete the handle it was
					// given.
					return;
				}
		
				rv = About.WorkerNative.ImportFromHbitmap( this.workspace, ref ab, ref bytes,
					ref this.width, ref this.height, ref this.horizontalResolution, ref this.verticalResolution, value );
			
				// Check for PicTools error.
				if( 0 != rv )
				{
					About.ErrorChecker.ThrowForCode( rv );
				}
			
				// Cram the data into the managed object.
				if( bytes > 0 && ab != IntPtr.Zero )
				{
					this.compressedData = new byte[bytes];
					System.Runtime.InteropServices.Marshal.Copy( ab, this.compressedData , 0, this.compressedData.Length );
					About.WorkerNative.DeleteNativeMemory( this.workspace, ab );
				} //if( bytes > 0 && ab != System.IntPtr.Zero )
				
				this.isModified = true;
			}
		}

		/// <summary>Gets or sets an Image object from an HDIB.</summary>
		public IntPtr Hdib
		{
			get
			{
				IntPtr hdib = IntPtr.Zero;
				if( compressedData != null )
				{
					// Each get creates a new HDIB that this class does not free. Zero is returned
					// when there is no data.
					About.ErrorChecker.ThrowForCode( About.WorkerNative.ExportToHdib( this.workspace, this.compressedData, this.compressedData.Length, ref hdib ) );
				} //if( compressedData != null )
				return hdib;
			}
			set
			{
				int rv = 0;
				
				// We don't want Type to be set/changed...force client call to do this.
				int bytes = 0;
				IntPtr bits = IntPtr.Zero;

				if( value == IntPtr.Zero )
				{
					return;
				}
				
				rv = About.WorkerNative.ImportFromHdib( this.workspace, ref bits, ref bytes,
					ref this.width, ref this.height, ref this.horizontalResolution, ref this.verticalResolution, value );
					
				// Check for PicTools error.
				if( 0 != rv )
				{
					About.ErrorChecker.ThrowForCode( rv );
				}
					
				// Cram the data into the managed object.
				if( bytes > 0 && bits != IntPtr.Zero )
				{
					this.compressedData = new byte[bytes];
					System.Runtime.InteropServices.Marshal.Copy( bits, this.compressedData, 0, this.compressedData.Length );
					About.WorkerNative.DeleteNativeMemory( this.workspace, bits );
				} //if( bytes > 0 && bits != IntPtr.Zero )

				this.isModified = true;
			}
		}

		private void A( IntPtr handle, Drarivan.HdibMethods.HdibMethods.ExpectedPrivateFromHdibMethods kind )
		{
			// Only the TransferInternal kind is supported. The HDIB is imported and then freed with
			// GlobalFree, so this method takes ownership of the handle.
			if( kind == Drarivan.HdibMethods.HdibMethods.ExpectedPrivateFromHdibMethods.TransferInternal )
			{
				this.Hdib = handle;

				if( handle != System.IntPtr.Zero )
				{
					// Release the incoming IntPtr.
					GlobalFree( handle );
				}
			}
			else
			{
				throw new InvalidOperationException( TextTable.GetString97() );
			}
		}
		
		private IntPtr A( Drarivan.HdibMethods.HdibMethods.ExpectedPrivateToHdibMethods kind )
		{
			// The TransferInternal kind is rejected; any other kind returns a new HDIB from the
			// Hdib getter.
			if( kind == Drarivan.HdibMethods.HdibMethods.ExpectedPrivateToHdibMethods.TransferInternal )
			{
				throw new InvalidOperationException( TextTable.GetString98() );
			}

			return this.Hdib;
		}
		
		// methods
		public void CopyTo( object destination )
		{
			Drarivan.HdibMethods.HdibMethods.CopyTo( this, destination );
		}
		
		/// <summary>
		/// Overridden GetHashCode to provide hash code for this instance.
		/// </summary>
		/// <returns>Hash code for this instance.</returns>
		public override int GetHashCode()
		{
			int hashCode = 11;

			if( type != null )
			{
				// Type counts through its CRC times 13; width, height and resolution are not part
				// of the hash.
				hashCode += (int) new About.Crc32Hasher().UpdateString( type ) * 13;
			}

			if( compressedData != null )
			{
				hashCode += 5;
				// Each byte is weighted by its position plus one. For data {2, 3} this adds 5 +
				// 1*2 + 2*3 = 13. Every call walks the whole buffer.
				for( int i = 0; i < compressedData.Length; i++ )
				{
					hashCode += (i+1)*(int) compressedData[i];
				}
			}
			
			return hashCode;
		}
	}

	/// <summary>
	/// Represents a collection of <c>TemplateImage</c> objects.
	/// </summary>
	/// <remarks>
	/// The <c>Type</c> element inside of a <c>TemplateImage</c> object
	/// determines the type of data stored in the image.
	/// </remarks>
    public class TemplateImageCollection : System.Collections.CollectionBase
    {
        private bool isModified = false;

        /// <summary>
        /// Provides support for setting the <c>HasChanged</c> flag.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                // Reports a change in the list itself or in any contained image.
                if (true == isModified) return true;

                foreach (Object o in this)
                {
                    TemplateImage ti = (TemplateImage)o;
                    if (true == ti.HasChanged)
                    {
                        return true;
                    }
                }

                return false;
            }
            set
            {
                isModified = value;
                // Clearing also clears each image's flag; setting true leaves the images alone.
                if (false == value)
                {
                    foreach (Object o in this)
                    {
                        TemplateImage ti = (TemplateImage)o;
                        ti.HasChanged = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the <c>TemplateImage</c> in the collection indexed by <c>index</c>.
        /// </summary>
        public TemplateImage this[int index]
        {
            get
            {
                return (TemplateImage)List[index];
            }
            set
            {
                // Compares references, so assigning the same instance leaves the collection
                // unmodified.
                if (List[index] != value)
                {
                    List[index] = value;
                    isModified = true;
                }
            }
        }

        /// <summary>
        /// Sets or gets a TemplateImage from the collection indexed by type.
        /// </summary>
        /// <remarks>
        /// Use <c>this[int index]</c> instead of <c>this[string type]</c>
        /// to maintain a TemplateImages original position in its corresponding
        /// FormDefinition.
        /// </remarks>
        public TemplateImage this[string type]
        {
            get
            {
                // Uses the first image with that type. A missing type throws, so the setter cannot
                // add images.
                int index = GetIndexOfType(type);
                if (index < 0)
                {
                    throw new FormDirectorException(TextTable.GetString99());
                }
                return (TemplateImage)List[index];
            }
            set
            {
                int index = GetIndexOfType(type);
                if (index < 0)
                {
                    throw new FormDirectorException(TextTable.GetString99());
                }
                if (List[index] != value)
                {
                    List[index] = value;
                    isModified = true;
                }
            }
        }

        /// <summary>
        /// Adds a new template image to the collection.
        /// </summary>
        /// <remarks>
        /// The <c>Add</c> method adds a <c>TemplateImage</c>
        /// obect to the <c>TemplateImageCollection</c>.
        /// </remarks>
        public int Add(TemplateImage value)
        {
            isModified = true;
            return List.Add(value);
        }

        /// <summary>
        /// Returns the index of a specified TemplateImage.
        /// </summary>
        public int IndexOf(TemplateImage value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Inserts a <c>TemplateImage</c> at the specified index of the collection.
        /// </summary>
        public void Insert(int index, TemplateImage value)
        {
            isModified = true;
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes a <c>TemplateImage</c> from the collection.
        /// </summary>
        public void Remove(TemplateImage value)
        {
            // Marks the collection modified even when the value was not in it.
            isModified = true;
            List.Remove(value);
        }

        /// <summary>
        /// Returns True if TemplateImage value is in the collection.
        /// </summary>
        public bool Contains(TemplateImage value)
        {
            return List.Contains(value);
        }

        internal void SaveItems(About.NativeDocument workspace)
        {
            About.ErrorChecker.ThrowForCode(About.WorkerNative.BeginFormTemplateImageCollection(workspace));

            foreach (Object o in this)
            {
                TemplateImage ti = (TemplateImage)o;
                ti.SaveToWorkspace(workspace);
            }

            About.ErrorChecker.ThrowForCode(About.WorkerNative.EndFormTemplateImageCollection(workspace));
            this.isModified = false;
        }

        internal void AddFromData(About.NativeDocument workspace, string type, byte[] compressedData, int length, int width, int height, float hr, float vr)
        {
            TemplateImage ti = new TemplateImage(workspace);
            // Add marks the collection modified, so the flag is reset once the loaded image is in
            // place. Data loaded from the file counts as unchanged at collection level.
            this.Add(ti);
            ti.Load(type, compressedData, length, width, height, hr, vr);
            this.isModified = false;
        }

        /// <summary>
        /// Returns the index of the image with the matching type string.
        /// </summary>
        public int GetIndexOfType(string type)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                TemplateImage ti = (TemplateImage)this.List[i];
                // String equality is ordinal, so the match is case-sensitive. The first match
                // wins, and -1 means no image has that type.
                if (ti.Type == type)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Copies a <c>TemplateImageCollection</c> into an existing
        /// array starting at a particular <c>index</c>.
        /// </summary>
        public void CopyTo(TemplateImage[] array, Int32 index)
        {
            // Stops at the end of the array instead of throwing. With Count 5, array length 4 and
            // index 2, only items 0 and 1 are copied.
            for (int i = 0; (i < this.Count) && (index + i < array.Length); i++)
            {
                array[i + index] = this[i];
            }
        }

        /// <summary>
        /// Overridden GetHashCode to provide hash code for this instance.
        /// </summary>
        /// <returns>Hash code for this instance.</returns>
        public override int GetHashCode()
        {
            int hashCode = this.Count;

            // Item i is multiplied by 2i+1, so order matters. Two items with hashes h0 and h1 give
            // 2 + h0 + 3*h1.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i] != null)
                {
                    hashCode += ((i * 2) + 1) * this[i].GetHashCode();
                }
            }

            return hashCode;
        }

	} //public class TemplateImageCollection : System.Collections.CollectionBase
}

namespace About
{
    internal class NativeDocument : System.Runtime.InteropServices.SafeHandle
    {
        /// <summary>
        /// The only constructor is private, so instances come from interop marshalling, which needs
        /// a parameterless constructor.
        /// </summary>
        private NativeDocument() : base(IntPtr.Zero, true) { }

        /// <summary>
        /// ReleaseHandle runs in a constrained region and must not corrupt state even when it
        /// fails.
        /// </summary>
        [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.MayFail)]
        override protected bool ReleaseHandle()
        {
            // A nonzero result from Destroy reports failure to the SafeHandle and skips the unload
            // check.
            if( WorkerNative.Destroy( this.handle ) != 0 )
            {
                return false;
            }

            // If destroying last workspace, do our special processing and call FreeLibrary.
            if( WorkerNative.CanDestroy() )
            {
                WorkerNative.UnloadWorker();
            }
            return true;
        }

        public IntPtr GetHandleValue()
        {
            return this.handle;
        }

        // properties
        public override bool IsInvalid
        {
            get
            {
                return IntPtr.Zero == this.handle;
            }
        }
    }
}
