using System;
using System.Drawing;
using System.Drawing.Imaging;
using About;
using TextResources;

#pragma warning disable 1591

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// A named zone on a form, made up of a location rectangle, a construction item, ordered
	/// operations and other data items.
	/// </summary>
	public class Field
	{
		private object m_UserTag = null;

		private string m_Name = TextTable.GetString11();

		// Internal flag to track whether this Field has changed.
		private bool m_HasChanged = false;

		private Rectangle m_Location = new Rectangle(0, 0, 0, 0);

		// _originalLocation is used to determine when the field has been moved.
		private Rectangle m_OriginalLocation = new Rectangle(0, 0, 0, 0);

		// The construction operation for this zone.
		private DataItem m_Construction = new DataItem();

		// The ordered operations for this zone.
		private DataItemCollection m_Operations = new DataItemCollection();

		// The general data items for this zone.
		private DataItemCollection m_OtherDataItems = new DataItemCollection();

		public Field()
		{}

		/// Indicates whether the Field has changed. This property is primarily for 
		/// internal use. You can set it to false to indicate that the object has been saved to the
		/// form definition file or you can set it to true to indicate that a property
		/// that is not tracked has been changed. 
		///
		public bool HasChanged
		{
			get
			{
				if (m_HasChanged)
				{
					return true;
				}
				if (m_Construction.HasChanged)
				{
					return true;
				}
				if (m_Operations.HasChanged)
				{
					return true;
				}
				if (m_OtherDataItems.HasChanged)
				{
					return true;
				}
				// A move is detected by comparing with the snapshot, so moving a field and then
				// moving it back counts as unchanged.
				if (!(m_Location.Equals(m_OriginalLocation)))
				{
					return true;
				}
				return false;
			}
			set 
			{
				m_HasChanged = value;
				if (!value)
				{
					// Takes a new location snapshot and clears the child items. Setting true
					// raises only this field's own flag.
					m_OriginalLocation = m_Location;
					m_Construction.HasChanged = false;
					m_Operations.HasChanged = false;
					m_OtherDataItems.HasChanged = false;
				}
			}
		}

		/// Gets or sets the name that identifies each field to the user.
		///
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				if (m_Name != value)
				{
					m_HasChanged = true;
					m_Name = value;
				}
			}
		}

		/// Can be set to any object value. Not serialized into form definition files.
		///
		[Obsolete("Replaced by new UserTag property.")]
        public object Tag
		{

			// Tag and UserTag share m_UserTag, and neither is part of any hash code.
			get
			{
				return m_UserTag;
			}
			set
			{
				m_UserTag = value;
			}
		}

		/// Can be set to any object value.
		///
		public object UserTag
		{

			get
			{
				return m_UserTag;
			}
			set
			{
				m_UserTag = value;
			}
		}

        /// Gets or sets the rectangle defining this zone.
        ///
        public System.Drawing.Rectangle Location
		{
			get
			{
				return m_Location;
			}
			// Does not raise m_HasChanged itself, because a move shows up through the snapshot
			// comparison. Zero width or height passes here but is rejected by the Clip methods.
			set
			{
				if (value.X < 0)
				{
					throw new ArgumentOutOfRangeException(TextTable.GetString27());
				}
				if (value.Y < 0)
				{
					throw new ArgumentOutOfRangeException(TextTable.GetString28());
				}
				if (value.Width < 0)
				{
					throw new ArgumentOutOfRangeException(TextTable.GetString29());
				}
				if (value.Height < 0)
				{
					throw new ArgumentOutOfRangeException(TextTable.GetString30());
				}

				m_Location = value;
			}
		}

		/// Gets the construction operation for this zone. Set the Type field to be a 
		/// recognized construction operation schema type
		///
		public DataItem Construction
		{
			// Get-only, so callers edit the returned instance in place. Its changes count toward
			// HasChanged, and the same holds for Operations and OtherDataItems.
			get
			{
				return m_Construction;
			}
		}

		/// Gets the ordered operations for this zone.
		///
		public DataItemCollection Operations
		{
			get
			{
				return m_Operations;
			}
		}
		
		/// Gets the an object that contains all other data items in this zone.
		///
		public DataItemCollection OtherDataItems
		{
			get
			{
				return m_OtherDataItems;
			}
		}

		/// Serializes this Field into the specified document.
		///
		internal void WriteTo(NativeDocument l)
		{
			// Calls must keep this nesting: field, construction, operations, other data items, end
			// of field. A failing return code throws with the field left open in the document.
			ErrorChecker.ThrowForCode(WorkerNative.BeginFormField(l, m_Name, m_Location.X, m_Location.Y, m_Location.Width, m_Location.Height));
			// Content is written in its escaped form.
			ErrorChecker.ThrowForCode(WorkerNative.WriteFormFieldConstruction(l, Construction.Type, Construction.GetRawContent()));
			ErrorChecker.ThrowForCode(WorkerNative.BeginFormFieldOperationCollection(l));
			foreach (DataItem operation in Operations)
			{
				ErrorChecker.ThrowForCode(WorkerNative.WriteFormFieldOperation(l, operation.Type, operation.GetRawContent()));
			}
			ErrorChecker.ThrowForCode(WorkerNative.EndFormFieldOperationCollection(l));
			ErrorChecker.ThrowForCode(WorkerNative.BeginFormFieldOtherDataItemCollection(l));
			foreach (DataItem dataItem in OtherDataItems)
			{
				ErrorChecker.ThrowForCode(WorkerNative.WriteFormFieldOtherDataItem(l, dataItem.Type, dataItem.GetRawContent()));
			}
			ErrorChecker.ThrowForCode(WorkerNative.EndFormFieldOtherDataItemCollection(l));
			ErrorChecker.ThrowForCode(WorkerNative.EndFormField(l));

			// Cleared only after every write has succeeded, so after a failure the field still
			// reports changes.
			HasChanged = false;
		}

		/// Initializes a Field instance to the specified values.
		///
		internal void Initialize(string l, int m, int n, int o, int p)
		{
			Name = l;
			// Rectangle is a struct, so its members are set on the backing field. Through the
			// Location property these assignments would not compile. They also skip the property's
			// range checks.
			m_Location.X = m;
			m_Location.Y = n;
			m_Location.Width = o;
			m_Location.Height = p;
			m_OriginalLocation = m_Location;

			// Clears the flag raised by the Name assignment above.
			HasChanged = false;
		}

		public System.Drawing.Image ClipImage(FormDirector workspace, System.Drawing.Image fullImage)
		{
			// Throws InvalidCastException for an Image that is not a Bitmap.
			return ClipBitmap(workspace, (System.Drawing.Bitmap)fullImage);
		}

		public System.Drawing.Bitmap ClipBitmap(FormDirector workspace, System.Drawing.Bitmap fullImage)
		{
			int rc = 0;
			System.Drawing.Bitmap clippedImage = null;


			if (workspace == null)
			{
				throw new ArgumentNullException(TextTable.GetString31(), TextTable.GetString32());
			}
			// The crop requires a rectangle with positive width and height.
			if (Location.X < 0 || Location.Y < 0 || Location.Width <= 0 || Location.Height <= 0)
			{
				throw new FormDirectorException(TextTable.GetString33());
			}

			PageInfo imageWrapper;
			BitmapData bitmapData = null;
			imageWrapper = FormDirector.GetBitmapInfo(fullImage, ref bitmapData);
			ColorRgba[] aPalette = FormDirector.ToPaletteEntries(fullImage.Palette);

			IntPtr clippedImageHbitmap = IntPtr.Zero;
			rc = WorkerNative.GetCropRectangleFromImage(workspace.GetNativeHandle(), ref imageWrapper, aPalette, ref clippedImageHbitmap, Location.X, Location.Y, Location.Width, Location.Height);

			// Unlocked before the return code is checked, so a failed crop still releases the
			// bits.
			if (bitmapData != null)
			{
				fullImage.UnlockBits(bitmapData);
			}
			if (rc != 0)
			{
				ErrorChecker.ThrowForCode(rc);
			}

			if (clippedImageHbitmap != IntPtr.Zero)
			{
				// FromHbitmap makes a managed copy, so the native handle can be deleted right
				// after. The copy does not take the source resolution, hence SetResolution.
				clippedImage = System.Drawing.Image.FromHbitmap(clippedImageHbitmap);
				clippedImage.SetResolution(fullImage.HorizontalResolution, fullImage.VerticalResolution);
				FormDirector.DeleteObject(clippedImageHbitmap);
			}

			// Null when the native call reported success but returned no handle.
			return clippedImage;
		}

		public IntPtr ClipHbitmap(FormDirector workspace, IntPtr fullImageHbitmap)
		{
			int rc = 0;
			IntPtr clippedImageHbitmap = IntPtr.Zero;

			if (workspace == null)
			{
				throw new ArgumentNullException(TextTable.GetString31(), TextTable.GetString32());
			}
			if (Location.X < 0 || Location.Y < 0 || Location.Width <= 0 || Location.Height <= 0)
			{
				throw new FormDirectorException(TextTable.GetString33());
			}

			rc = WorkerNative.GetCropRectangleFromHbitmap(workspace.GetNativeHandle(), fullImageHbitmap, ref clippedImageHbitmap, Location.X, Location.Y, Location.Width, Location.Height);
			if (rc != 0)
			{
				ErrorChecker.ThrowForCode(rc);
			}

			// The returned handle is not freed here, so the caller owns it.
			return clippedImageHbitmap;
		}

		public IntPtr ClipHdib(FormDirector workspace, IntPtr fullImageHdib)
		{
			int rc = 0;
			IntPtr clippedHdib = IntPtr.Zero;

			if (workspace == null)
			{
				throw new ArgumentNullException(TextTable.GetString31(), TextTable.GetString32());
			}
			if (Location.X < 0 || Location.Y < 0 || Location.Width <= 0 || Location.Height <= 0)
			{
				throw new FormDirectorException(TextTable.GetString33());
			}

			rc = WorkerNative.GetCropRectangleFromHdib(workspace.GetNativeHandle(), fullImageHdib, ref clippedHdib, Location.X, Location.Y, Location.Width, Location.Height);
			if (rc != 0)
			{
				ErrorChecker.ThrowForCode(rc);
			}

			// The returned handle is not freed here, so the caller owns it.
			return clippedHdib;
		}

		/// <summary>
		/// The full hash adds the name (weight 13) and other data items (weight 29) to the partial
		/// hash.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = GetPartialHashCode();
			if (m_Name != null)
			{
				hash += (int)(new Crc32Hasher().UpdateString(m_Name)) * 13;
			}
			hash += m_OtherDataItems.GetHashCode() * 29;
			return hash;
		}

		/// <summary>
		/// Covers only location, construction and operations, so renaming a field or editing its
		/// other data items leaves this value unchanged.
		/// </summary>
		public int GetPartialHashCode()
		{
			int hash = 11;
			hash += m_Location.GetHashCode() * 17;
			if (m_Construction != null)
			{
				hash += m_Construction.GetHashCode() * 19;
			}
			if (m_Operations != null)
			{
				hash += m_Operations.GetHashCode() * 23;
			}
			return hash;
		}
	}

	/// Wrapper class for a collection of Field objects.
	///
	public class FieldCollection : System.Collections.CollectionBase
	{
		// Internal variable to track whether the collection has changed.
		private bool m_HasChanged = false;

		/// Indicates whether the FieldCollection has changed. This property is primarily 
		/// for internal use. You can set it to false to indicate that the object has been saved to the
		/// form definition file or you can set it to true to indicate that a property
		/// that is not tracked has been changed.  
		///
		public bool HasChanged
		{
			get
			{
				if (m_HasChanged)
				{
					return true;
				}

				foreach (Field field in this)
				{
					if (field.HasChanged)
					{
						return true;
					}
				}

				return false;
			}
			set
			{
				m_HasChanged = value;

				// Clearing propagates to every field. Setting true raises only the collection's
				// own flag.
				if (!value)
				{
					foreach (Field field in this)
					{
						field.HasChanged = false;
					}
				}
			}
		}

		/// Gets or sets the element at the specified index in a collection of Field objects.
		///
		/// index
		public Field this[int index]
		{
			get
			{
				return (Field)this.List[index];
			}
			set
			{
				// Reference comparison, so storing the same instance again is not a change.
				if (this.List[index] != value)
				{
					this.List[index] = value;
					m_HasChanged = true;
				}
			}
		}

		/// Gets or sets the element with the specified name in a collection of Field objects.
		///
		/// name
		public Field this[string name]
		{
			get
			{
				// Uses an ordinal name match and returns the first field with that name. A missing
				// name throws rather than adding a field.
				int index = this.GetIndexOfName(name);
				if (index < 0)
				{
					throw new FormDirectorException(TextTable.GetString34());
				}

				return (Field)this.List[index];
			}
			set
			{
				int index = this.GetIndexOfName(name);
				if (index < 0)
				{
					throw new FormDirectorException(TextTable.GetString34());
				}

				if (this.List[index] != value)
				{
					this.List[index] = value;
					m_HasChanged = true;
				}
			}
		}

		/// Adds a Field instance to the end of a FieldCollection.
		///
		/// value
		public int Add(Field value)
		{
			// The flag is raised before the list call, so it stays set even when Insert throws or
			// Remove finds nothing.
			m_HasChanged = true;
			return List.Add(value);
		}

		/// Searches for the specified object from a collection of Field objects.
		///
        ///
		/// value
		public int IndexOf(Field value)
		{
			return List.IndexOf(value);
		}

		/// Inserts an object into a collection of Field objects at the specified index.
		///
		/// index
		/// value
		public void Insert(int index, Field value)
		{
			m_HasChanged = true;
			List.Insert(index, value);
		}

		/// Removes the first instance of a specified object from a collection of Field objects.
		///
		/// value
		public void Remove(Field value)
		{
			m_HasChanged = true;
			List.Remove(value);
		}

		/// Determines whether a collection of Field objects contains a specific object.
		///
		/// value
		public bool Contains(Field value)
		{
			return List.Contains(value);
		}

		/// Serializes all fields into the specified document.
		///
		internal void WriteTo(NativeDocument k)
		{
			// Each field clears its own flag as it is written. The collection's own flag is not
			// cleared here.
			ErrorChecker.ThrowForCode(WorkerNative.BeginFormFieldCollection(k));
			foreach (Field field in this)
			{
				field.WriteTo(k);
			}
			ErrorChecker.ThrowForCode(WorkerNative.EndFormFieldCollection(k));
		}

		/// Adds a new Field and initializes all its properties to the specified values.
		///
		internal int AddField(NativeDocument l, string m, int n, int o, int p, int q)
		{
			Field field = new Field();
			// Initialize leaves the new field unchanged, while Add marks the collection changed.
			field.Initialize(m, n, o, p, q);
			return Add(field);
		}

        public int GetIndexOfName(string name)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                if (((Field)List[i]).Name == name)
                {
                    return i;
                }
            }
            return -1;
        }

        public void CopyTo(Field[] array, int index)
        {
            for (int i = 0; i < this.Count && index + i < array.Length; i++)
            {
                array[i + index] = this[i];
            }
        }

        public override int GetHashCode()
        {
            // Same weighting as DataItemCollection: Count plus (2i+1) times each field hash, and
            // null entries are skipped.
            int hash = this.Count;
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i] != null)
                {
                    hash += (i * 2 + 1) * this[i].GetHashCode();
                }
            }
            return hash;
        }

        public int GetPartialHashCode()
        {
            int hash = this.Count;
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i] != null)
                {
                    hash += (i * 2 + 1) * this[i].GetPartialHashCode();
                }
            }
            return hash;
        }
	}

    /// <summary>
    /// Base for form definitions. Reading, writing, locking and releasing resources are left to
    /// subclasses.
    /// </summary>
    public abstract class FormDefinition : IDisposable
    {
		private string m_Name = TextTable.GetString11();
        private object m_UserTag = null;
		private FieldCollection m_FieldCollection = new FieldCollection();
		private TemplateImageCollection m_TemplateImageCollection = new TemplateImageCollection();
		private DataItemCollection m_TemplateDataCollection = new DataItemCollection();
		private DataItemCollection m_OperationCollection = new DataItemCollection();

		// Internal variable to track whether the form definition has changed.
		private bool m_HasChanged = false;

		protected FormDefinition()
		{}

		/// Gets or sets whether the FormDefinition has changed. This property is primarily for 
		/// internal use. You can set it to false to indicate that the object has been saved to the
		/// form definition file or you can set it to true to indicate that a property that is not 
		/// tracked has been changed.  
		///
		public bool HasChanged
		{
			get
			{
				if (m_HasChanged)
				{
					return true;
				}

				if (m_FieldCollection.HasChanged)
				{
					return true;
				}

				if (m_TemplateImageCollection.HasChanged)
				{
					return true;
				}

				if (m_TemplateDataCollection.HasChanged)
				{
					return true;
				}

				if (m_OperationCollection.HasChanged)
				{
					return true;
				}

				return false;
			}
			set
			{
				m_HasChanged = value;

				// Clearing propagates to all four child collections. Setting true raises only the
				// definition's own flag.
				if (!m_HasChanged)
				{
					m_FieldCollection.HasChanged = false;
					m_TemplateImageCollection.HasChanged = false;
					m_TemplateDataCollection.HasChanged = false;
					m_OperationCollection.HasChanged = false;
				}
			}
		}

		/// Gets or sets the name of this FormDefinition.
		///
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				if (m_Name != value)
				{
					m_HasChanged = true;
					m_Name = value;
				}
			}
		}

		/// Can be set to any object value. Not serialized into form definition files.
		///
		[Obsolete("Replaced by new UserTag property.")]
		public object Tag
		{

			get
			{
				return m_UserTag;
			}
			set
			{
				m_UserTag = value;
			}
		}

		/// Can be set to any object value.
		///
		public object UserTag
		{

			get
			{
				return m_UserTag;
			}
			set
			{
				m_UserTag = value;
			}
		}
		
		/// <summary>
		/// The finalizer path passes false and does not touch the template images.
		/// </summary>
		~FormDefinition()
        {
            this.Dispose(false);
        }

        /// Releases unmanaged resources and performs other cleanup operations before 
		/// a FormDefinition object is destroyed.
        ///
        public void Dispose()
        {
            // Template images are disposed only on an explicit Dispose, and before the subclass
            // releases its own resources.
            foreach (var tImage in TemplateImages)
            {
                ((TemplateImage)tImage).Dispose();
            }

			this.Dispose(true);
			// Once disposed explicitly, the finalizer does not run.
			GC.SuppressFinalize(this);
		}

		protected abstract void Dispose(bool disposing);

		/// Gets the collection of Field objects for this FormDefinition.
		///
		public FieldCollection Fields
		{
            get
            {
                return m_FieldCollection;
            }
        }

		/// Gets the collection of template images for this FormDefinition.
		///
		public TemplateImageCollection TemplateImages
		{
			get
			{
				return m_TemplateImageCollection;
			}
		}

		/// Gets the collection of template operations in this FormDefinition.
		///
        public DataItemCollection Operations
        {
            get
            {
                return m_OperationCollection;
            }
        }

		/// Gets an object that contains other Template data items in the FormDefinition.
		///
        public DataItemCollection OtherDataItems
        {
            get
            {
                return m_TemplateDataCollection;
            }
        }

        public abstract void Read();
        public abstract void Write();
        
		/// Indicates whether this form definition is locked.
		///
        public abstract bool IsLocked
        {
            get;
        }

        /// Locks the form definition from further modification.
        ///
        public abstract void Lock();

        /// Unlocks the form definition for editing/modification.
        ///
        public abstract void Unlock();

        /// <summary>
        /// Weights are name 13, fields 17, template images 19, operations 23 and other data items
        /// 29.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 11;
            if (m_Name != null)
            {
                hash += (int)(new Crc32Hasher().UpdateString(m_Name)) * 13;
            }
            if (m_FieldCollection != null)
            {
                hash += m_FieldCollection.GetHashCode() * 17;
            }
            if (m_TemplateImageCollection != null)
            {
                hash += m_TemplateImageCollection.GetHashCode() * 19;
            }
            if (m_OperationCollection != null)
            {
                hash += m_OperationCollection.GetHashCode() * 23;
            }
            hash += m_TemplateDataCollection.GetHashCode() * 29;
            return hash;
        }

		/// <summary>
		/// Leaves out the name and other data items and uses the fields' partial hashes, so
		/// renaming leaves this value unchanged.
		/// </summary>
		public int GetPartialHashCode()
        {
            int hash = 11;
            if (m_FieldCollection != null)
            {
                hash += m_FieldCollection.GetPartialHashCode() * 17;
            }
            if (m_TemplateImageCollection != null)
            {
                hash += m_TemplateImageCollection.GetHashCode() * 19;
            }
            if (m_OperationCollection != null)
            {
                hash += m_OperationCollection.GetHashCode() * 23;
            }
            return hash;
        }

		/// <summary>
		/// Depends only on the template images, with weight 19 on top of 11.
		/// </summary>
		public int GetTemplateHashCode()
        {
            if (m_TemplateImageCollection == null)
            {
                return 0;
            }
            int hash = 11;
            if (m_TemplateImageCollection != null)
            {
                hash += m_TemplateImageCollection.GetHashCode() * 19;
            }
            return hash;
        }
    }

	/// Wrapper class for a collection of FormDefinition objects.
	///
    public class FormDefinitionCollection : System.Collections.CollectionBase
    {
        // Internal variable to track whether the collection has changed.
        private bool m_HasChanged = false;

		/// Gets or sets whether the FormDefinitionCollection has changed. This property is 
		/// primarily for internal use. You can set it to false to indicate that the object has 
		/// been saved to the form definition file or you can set it to true to indicate that
		/// a property that is not tracked has been changed.  
		///
        public bool HasChanged
        {
            get
            {
                if (m_HasChanged)
                {
                    return true;
                }

                foreach (FormDefinition formDefinition in this)
                {
                    if (formDefinition.HasChanged)
                    {
                        return true;
                    }
                }

                return false;
            }
            set 
            {
                m_HasChanged = value;

                // Here value is always false, so every definition is cleared.
                if (!m_HasChanged)
                {
                    foreach (FormDefinition formDefinition in this)
                    {
                        formDefinition.HasChanged = value;
                    }
                }
            }
        }

		/// Gets or sets the element with the specified name in a collection of FormDefinition objects.
		///
		/// name
        public FormDefinition this[string name]
        {
            get
            {
                int index = this.GetIndexOfName(name);
                if (index < 0)
                {
                    throw new FormDirectorException(TextTable.GetString35());
                }

                return (FormDefinition)this.List[index];
            }
            set 
            {
                int index = this.GetIndexOfName(name);
                if (index < 0)
                {
                    throw new FormDirectorException(TextTable.GetString35());
                }

                if (this.List[index] != value)
                {
                    this.List[index] = value;
                    m_HasChanged = true;
                }
            }
        }

		/// Gets or sets the element at the specified index in a collection of FormDefinition objects.
		///
		/// index
        public FormDefinition this[int index]
        {
            get
            {
                return (FormDefinition)this.List[index];
            }
            set
            {
                if (this.List[index] != value)
                {
                    this.List[index] = value;
                    m_HasChanged = true;
                }
            }
        }

		/// Adds an element to the end of a FormDefinitionCollection.
		///
		/// value
        public int Add(FormDefinition value)
        {
            m_HasChanged = true;
            return this.List.Add(value);
        }

		/// Searches for the specified object from a collection of FormDefinition objects.
		///
		/// value
        public int IndexOf(FormDefinition value)
        {
            return this.List.IndexOf(value);
        }

		/// Inserts an object into a collection of FormDefinition objects at the specified index.
		///
		/// index
		/// value
        public void Insert(int index, FormDefinition value)
        {
            m_HasChanged = true;
            this.List.Insert(index, value);
        }

		/// Removes the first instance of a specified object from a collection of FormDefinition objects.
		///
		/// value
        public void Remove(FormDefinition value)
        {
            m_HasChanged = true;
            this.List.Remove(value);
        }

		/// Determines whether a collection of FormDefinition objects contains a specific object.
		///
		/// value
        public bool Contains(FormDefinition value)
        {
            return this.List.Contains(value);
        }

        public int GetIndexOfName(string name)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                if (((FormDefinition)List[i]).Name == name)
                {
                    return i;
                }
            }
            return -1;
        }

        public void CopyTo(FormDefinition[] array, int index)
        {
            for (int i = 0; i < this.Count && index + i < array.Length; i++)
            {
                array[i + index] = this[i];
            }
        }
        
        public override int GetHashCode()
        {
            int hash = this.Count;
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i] != null)
                {
                    hash += (i * 2 + 1) * this[i].GetHashCode();
                }
            }
            return hash;
        }

        public int GetPartialHashCode()
        {
            int hash = this.Count;
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i] != null)
                {
                    hash += (i * 2 + 1) * this[i].GetPartialHashCode();
                }
            }
            return hash;
        }

        public int GetTemplateHashCode()
        {
            // An empty collection gives 0. Otherwise the result is Count plus weighted template
            // hashes, so one definition with template hash h gives 1 + h.
            if (this.Count == 0)
            {
                return 0;
            }
            int hash = this.Count;
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i] != null)
                {
                    hash += (i * 2 + 1) * this[i].GetTemplateHashCode();
                }
            }
            return hash;
        }
    }
}
