using System;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.IO;
using System.Security;

namespace Drarivan.PdfXpressSdk
{
	/// <summary>
	/// Encapsulates a collection of documents
	/// </summary>
	public class DocumentCollection :
		System.Collections.CollectionBase, IDisposable
	{
		private bool disposed = false;
		private PdfXpress _pdfXpress;

		internal DocumentCollection(PdfXpress pdfXpress)
		{
			_pdfXpress = pdfXpress;
		}
		/// <summary>
		/// Destructor for the documentcollection class
		/// </summary>
		~DocumentCollection()
		{
			Dispose(false);
		}

		/// <summary>
		/// Access an item in the document collection
		/// </summary>
		public Document this[int index]
		{
			get
			{
				if (index > Count - 1 || index < 0) // check to see if the index we gave it is within range
				{
					String error = String.Format("Bad index: {0}", index);
					throw new ArgumentOutOfRangeException(error);
				}
				return (Document) List[index]; // return the document at the specified index
			}
			set 
			{
				if(index > Count - 1 || index < 0) // check the index for validity
				{
					String error = String.Format("Bad index: {0}", index);
					throw new ArgumentOutOfRangeException(error);
				}
				List[index] = value; // reset the document at the specified index to the new supplied value
			}
		}

		/// <summary>
		/// Explicitly adds a new document to the document collection, of the object fails this method will throw an exception
		/// </summary>
		public int Add(Document doc)
		{
			int retVal = List.Add(doc); // adds the new document to the list object contained within this class and returns the index of the new item
			return retVal; // return the index of the object added
		}

		/// <summary>
		/// Constructor for a new document to be added to the document collection
		/// </summary>
		public int Add(String filename, String password) // second parameter is for password protected documents
		{
			// File.Exists is also false for a null or empty path or an unreadable location. All of
			// these surface as FileNotFoundException.
			if (File.Exists(filename))
			{
				// Create a new Document object and only add to the document collection if the construction suceeded, otherwise a PdfXpress exception will be thrown
				Document doc = new Document(_pdfXpress, filename, password);
				// The Document is built before it is added, so a throwing constructor leaves the
				// collection unchanged.
				return Add(doc);
			}
			else
			{
				throw new FileNotFoundException(); // just tell us the file wasn't there
			}
		}

		/// <summary>
		/// Makes a call to the above Add method with an empty string in the password field
		/// </summary>
		public int Add(String filename)
		{
			return (Add(filename, "")); // convenience method, makes a call to the Add(filename, password) method and passes an empty string, useful if you do not have a password to the pdf document
		}

		/// <summary>
		/// Removes a document specified at the indicated index and disposes and removes the reference to the Document object.
		/// </summary>
		public new void RemoveAt(int index)
		{
			// This hides CollectionBase.RemoveAt. A call through a CollectionBase or IList
			// reference removes the item without disposing it.
			if(index > Count - 1 || index < 0)// check for a valid index
			{
				String error = String.Format("Bad index: {0}", index);
				throw new ArgumentOutOfRangeException(error);
			}
			// The document is disposed before removal because the indexer needs the item still in
			// the list.
			this[index].Dispose(); // dispose the document
			List.RemoveAt(index); // remove the object
		}

		/// <summary>
		/// clear the document collection of all Document objects
		/// </summary>
		public new void Clear()
		{
			// This hides CollectionBase.Clear, so only calls through this type dispose the
			// documents. Removal runs from the end so the remaining indices stay valid, and
			// base.Clear then runs on an already empty list.
			int numDocs = Count;
			int i;
			switch (numDocs)
			{
				case 1:
					RemoveAt(0);  // makes it so we don't loop it unless we have to
					break;
				case 0:
					break; // do nothing
				default:
					for (i = numDocs; i > 0; i--)
					{
						RemoveAt(i - 1);
					} 
					break;
			}
			base.Clear();
		}

		/// <summary>
		/// insert a document to the list
		/// </summary>
		public void Insert(int index, Document doc)
		{
			int numDocs = Count;
			// An index up to Count inserts, so an index equal to Count appends. An index above
			// Count is ignored without error.
			if (index <= numDocs)
			{
				List.Insert(index, doc);
			}
		} // does not do error checking on arguments

		/// <summary>
		/// Remove a specific document object from the collection
		/// </summary>
		public void Remove(Document doc)
		{
			int index;
			int count = Count;
			// The loop stops at the first match, so only the first occurrence is removed and
			// disposed.
			for(index = 0; index < count; index ++)
			{
				if(this[index] == doc)
				{
					break;
				}
			}
			if(index < count)
			{
				RemoveAt(index); // if we found it then call our remove at index method
			}
		} // silently fails if target document is not present in collection, no exceptions thrown

		public bool Contains(Document doc)
		{
			int index;
			int count = Count;
			for(index = 0; index < count; index ++)
			{
				if(this[index] == doc)
				{
					return true;
				}
			}
			return false;
		}

		public void CopyTo(Document[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Return the index of the specified Document object
		/// </summary>
		public int IndexOf(Document value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// make sure the value is a Document
		/// </summary>
		protected override void OnValidate(Object value)
		{
			ResourceManager resMan = new ResourceManager("en-US", Assembly.GetExecutingAssembly());
			// The type must be exactly Document, so subclasses are rejected. A null value makes
			// GetType throw NullReferenceException before the check.
			if(value.GetType() != typeof(Document))
			{
				throw new System.ArgumentException(resMan.GetString("BadDocValue", CultureInfo.CurrentUICulture), "value");
			}
		}



		#region IDisposable
		/// <summary>
		/// Overloaded dispose, allows for user programmed or programatic disposal of the obect
		/// </summary>
		public void Dispose()
		{
			// Repeated calls are harmless because Dispose(bool) acts only once, guarded by the
			// disposed flag.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose Documents in our list and garbage collect
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing)
		{
			if(!this.disposed)
			{
				// Documents are disposed only on explicit disposal. On the finalizer path they may
				// already have been finalized, so nothing is done with them.
				if(disposing)
				{
					if(Count > 0) // if we have any documents in the collection
					{
						for(int i = Count - 1; i > -1; i--) // dispose them from last to first
						{
							RemoveAt(i);
						}
					}
				}
			}
			disposed = true;
			GC.KeepAlive(this);
		}

		#endregion

	}
}
