using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using About;
using TextResources;

#pragma warning disable 1591

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// Typed data item whose content is stored in escaped form. Only Type and Content changes are
	/// tracked.
	/// </summary>
	public class DataItem
	{
		// Operation type must be a supported schema version.
		private string m_Type = TextTable.GetString11();
		private string m_Content = TextTable.GetString11();

		// Internal flag to track whether Value has changed.
		private bool m_HasChanged = false;

		/// Gets or sets the type of the object, which must be one of the value standard or
		///  Drarivan-defined schemas.
		///
		public string Type
		{
			get
			{
				return m_Type;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(TextTable.GetString0(), TextTable.GetString1());
				}
				if (!(DataTypeValidator.IsValid(value)))
				{
					throw new ArgumentOutOfRangeException(TextTable.GetString0(), value, TextTable.GetString2());
				}

				// String comparison is ordinal, and assigning the current value does not mark the
				// item changed.
				if (m_Type != value)
				{
					m_Type = value;
					m_HasChanged = true;
				}
			}
		}

		/// Gets the encoded value for this DataItem.
		///
		internal string GetRawContent()
		{
			return m_Content;
		}

		/// Sets the encoded value for this DataItem.
		///
		internal void SetRawContent(String value)
		{
			// String.Compare accepts null on either side. The flag is raised only when the stored
			// text actually differs.
			if (String.Compare(m_Content, value, StringComparison.Ordinal) != 0)
			{
				m_Content = value;
				HasChanged = true;
			}
		}
		
		/// Gets or sets the raw, unencoded value for this DataItem.
		///
		public string Content
		{
			get 
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < m_Content.Length; i++)
				{
					// Decodes "~#" digits ";" into the char with that decimal code, reading at
					// most five digits. For example, "a~#32;b" reads back as "a b".
					if (m_Content[i] == '~' && i + 3 < m_Content.Length && m_Content[i+1] == '#' && Char.IsDigit(m_Content, i+2))
					{
						int v = 0;
						int j;
						for (j = i+2; j < i+7 && j < m_Content.Length && Char.IsDigit(m_Content, j); j++)
						{
							v = v * 10 + (m_Content[j] - 48);
						}
						// Without a closing ';' the '~' is copied as plain text and scanning
						// resumes at the next char.
						if (j < m_Content.Length && m_Content[j] == ';')
						{
							sb.Append((char)v);
							i = j;
							continue;
						}
					}
					sb.Append(m_Content[i]);
				}
				return sb.ToString();
			}
			set 
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < value.Length; i++)
				{
					char c = value[i];
					// Only ASCII letters and digits pass through. Every other char, including
					// non-ASCII letters, is escaped.
					if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9'))
					{
						sb.Append(c);
					}
					else
					{
						sb.Append(TextTable.GetString3());
						// Invariant culture keeps the code in plain ASCII digits, which the getter
						// parses by subtracting '0'.
						sb.Append(((int)c).ToString(CultureInfo.InvariantCulture));
						sb.Append(';');
					}
				}
				// Goes through SetRawContent so that text identical to the stored text does not
				// mark the item changed.
				this.SetRawContent(sb.ToString());
			}
		}

		/// Gets or sets whether the DataItem has changed. This property is primarily for internal use. 
		/// You can set it to false to indicate that the object has been saved to the
		/// form definition file or you can set it to true to indicate that a property that is not 
		/// tracked has been changed.
		///
		public bool HasChanged
		{
			get
			{
				return m_HasChanged;
			}
			set
			{
				m_HasChanged = value;
			}
		}

		/// Initializes an instance of the DataItem class without associating it to a type or content.
		///
		public DataItem()
		{}

		/// Initializes the DataItem to the specified values.
		///
		internal void Initialize(string l, string m, double n)
		{
			if (l == null)
			{
				throw new ArgumentNullException(TextTable.GetString4(), TextTable.GetString5());
			}
			if (m == null)
			{
				throw new ArgumentNullException(TextTable.GetString6(), TextTable.GetString7());
			}
			if ((string.IsNullOrEmpty(l) && !(string.IsNullOrEmpty(m))))
			{
				throw new ArgumentOutOfRangeException(TextTable.GetString4(), l, TextTable.GetString8());
			}
			if (!(DataTypeValidator.IsValid(l)))
			{
				throw new ArgumentOutOfRangeException(TextTable.GetString4(), l, TextTable.GetString2());
			}
			// Content for versions 2.0 to 3.0 is already escaped and is stored as is. Content for
			// 1.0 up to 2.0 is escaped first. NaN fails every comparison and throws.
			if (2.0 <= n && 3.0 >= n)
			{
				SetRawContent(m);
			}
			else if (1.0 <= n && 2.0 > n)
			{
				Content = m;
			}
			else
			{
				throw new ArgumentOutOfRangeException(TextTable.GetString9(), n, TextTable.GetString10());
			}
			// Every check runs before anything is stored. Type bypasses its setter, and the flag
			// is cleared last because the content assignment above raises it.
			m_Type = l;
			m_HasChanged = false;
		}

        public override int GetHashCode()
        {
            // Type and Content feed one running checksum with no separator, so only their
            // concatenation matters.
            Crc32Hasher g = new Crc32Hasher();
            if (m_Type != null)
            {
                g.UpdateString(m_Type);
            }
            if (m_Content != null)
            {
                g.UpdateString(m_Content);
            }
            // In an unchecked context the cast turns checksums above int.MaxValue negative.
            return (int)g.GetChecksum() + 11;
        }
	}

	/// Wrapper class for a collection of DataItem objects.
	///
	public class DataItemCollection : System.Collections.CollectionBase
	{
		// Internal variable to track whether Value has changed.
		private bool m_HasChanged = false;

		/// Gets or sets whether a DataItemCollection has changed. This method is primarily for internal use. 
		/// You can set it to false to indicate that the object has been saved to the
		/// form definition file or you can set it to true to indicate that a property that is not 
		/// tracked has been changed.
		///
		public bool HasChanged
		{
			get
			{
				// Reports a change if either the collection itself or any item changed.
				if (m_HasChanged)
				{
					return true;
				}

				foreach (DataItem dataItem in this)
				{
					if (dataItem.HasChanged)
					{
						return true;
					}
				}

				return false;
			}
			set
			{
				m_HasChanged = value;

				// Clearing propagates to every item. Setting true raises only the collection's own
				// flag.
				if (!m_HasChanged)
				{
					foreach (DataItem dataItem in this)
					{
						dataItem.HasChanged = false;
					}
				}
			}
		}

        /// Gets or sets the element with the specified type in a collection of DataItem objects.
        ///
        /// type
        public DataItem this[string type]
		{
			get
			{
				int index = this.GetIndexOfType(type);
				if (index < 0)
				{
					throw new FormDirectorException(TextTable.GetString12());
				}

				return (DataItem)this.List[index];
			}
			set
			{
				int index = this.GetIndexOfType(type);
				if (index < 0)
				{
					throw new FormDirectorException(TextTable.GetString12());
				}

				// Reference comparison, so storing the same instance again is not a change.
				if (this.List[index] != value)
				{
					this.List[index] = value;
					m_HasChanged = true;
				}
			}
		}

        /// Gets or sets the element at the specified index in a collection of DataItem objects.
        ///
        /// index
        public DataItem this[int index]
		{
			get
			{
				return (DataItem)this.List[index];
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

		/// Adds an element to the end of a collection.
		///
		/// value
		public int Add(DataItem value)
		{
			// The flag is raised before the list call, so it stays set even when the call throws
			// or Remove finds nothing.
			m_HasChanged = true;
			return this.List.Add(value);
		}

		/// Searches for the specified object from a collection of DataItem objects.
		///
		/// value
		public int IndexOf(DataItem value)
		{
			return this.List.IndexOf(value);
		}

		/// Inserts an element into a collection at the specified index.
		///
		/// index
		/// value
		public void Insert(int index, DataItem value)
		{
			m_HasChanged = true;
			this.List.Insert(index, value);
		}

		/// Removes the first instance of the specified object from a collection.
		///
		/// value
		public void Remove(DataItem value)
		{
			m_HasChanged = true;
			this.List.Remove(value);
		}

		/// Determines whether a collection contains a specific element.

		/// value
		public bool Contains(DataItem value)
		{
			return this.List.Contains(value);
		}

		/// Initializes a DataItem instance and adds it to the end of a collection.
		///
		/// Schema version (must be in the range 1.0-3.0):
		internal void AddItem(string l, string m, double n)
		{
			DataItem construction = new DataItem();
			// If Initialize throws, nothing is added.
			construction.Initialize(l, m, n);
			this.Add(construction);
		}

        /// Searches for the specified type in a collection of DataItem objects.
        ///
        /// <returns>
        /// </returns>
        /// The zero-based index of the type in the collection, if found; otherwise, -1.
        /// 
        /// type
        public int GetIndexOfType(string type)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                if (((DataItem)List[i]).Type == type)
                {
                    return i;
                }
            }
            return -1;
        }

        public void CopyTo(DataItem[] array, int index)
        {
            // Copies only what fits and stops at the end of array instead of throwing.
            for (int i = 0; i < this.Count && index + i < array.Length; i++)
            {
                array[i + index] = this[i];
            }
        }

        public override int GetHashCode()
        {
            // Count plus each item hash weighted by its odd factor 2i+1, so order matters and null
            // entries add nothing. Hashes 5 and 7 give 2 + 1*5 + 3*7 = 28.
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
	}
}
