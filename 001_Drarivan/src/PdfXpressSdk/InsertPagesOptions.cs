using System;
using System.Collections;

namespace Drarivan.PdfXpressSdk 
{

    /// <summary>
    /// Options for PdfXpress.Document.InsertPages method.
    /// </summary>
    public class InsertPagesOptions
    {
        private Document sourceDocument;
        private bool includeSourceArticleThreads;
        private bool includeSourceAllDocumentData;
        /// <summary>
        /// Defaults to -2, which is none of the positions listed on InsertAtPageNumber (0, page
        /// count, or -1); set the property to choose one.
        /// </summary>
        private int insertAtPageNumber = -2;
        /// <summary>
        /// Starts empty, which per PageList's summary means every source page is inserted.
        /// </summary>
        private PageList pageList = new PageList();
        /// <summary>
        /// Bookmarks default to included, while article threads and document data default to false.
        /// </summary>
        private bool includeSourceBookmarks = true;
        /// <summary>
        /// Initializes a new instance of the 
        /// PdfXpress.InsertPagesOptions class.
        /// <param>
        /// New InsertPagesOptions class.
        /// </param>
        /// </summary>
        public InsertPagesOptions()
        {
        }

        /// <summary>
        /// Specifies the page number after which pages are to be inserted.
        /// This number must be less than or equal to the page count of the 
        /// destination document to which this
        /// method is being applied. If this property is set to zero, pages are
        /// inserted at the start of the document. If the page number
        /// is equal to the page count of the destination document, the pages
        /// are inserted at the end of the document.  If this value is -1,
        /// the pages are appended at the end of the document.
        /// </summary>
        public int InsertAtPageNumber
        {
            get { return insertAtPageNumber; }
            // Stored unchecked; neither the page-count limit nor a lower bound is enforced here.
            set { insertAtPageNumber= value; }
        }

        /// <summary>
        /// Specifies the document that contains the pages to be inserted.
        /// </summary>
        public Document SourceDocument
        {
            get { return sourceDocument; }
            set { sourceDocument = value; }
        }
        
        /// <summary>
        /// Specifies which pages from the source document are to be 
        /// inserted into the destination document.  If none are specified, 
        /// all pages are inserted.
        /// </summary>
        public PageList PageList
        {
            get { return pageList;  }
            // Accepts null, and replacing the list discards any ranges added to the previous one.
            set { pageList = value; }
        }

        /// <summary>
        /// If set to false, no bookmarks are included from the source document
        /// in the Document.InsertPages operations
        /// </summary>
        public bool IncludeSourceBookmarks
        {
            get { return includeSourceBookmarks; }
            set { includeSourceBookmarks = value; }
        }
        
        /// <summary>
        /// If set to false, no article threads are included from the source document
        /// in the Document.InsertPages operations
        /// </summary>
        public bool IncludeArticleThreads
        {
            get { return includeSourceArticleThreads; }
            set { includeSourceArticleThreads= value; }
        }   

        /// <summary>
        /// If set to false, no DocumentData is included from the source document
        /// in the Document.InsertPages operations
        /// </summary>
        public bool IncludeAllDocumentData
        {
            get { return includeSourceAllDocumentData; }
            set { includeSourceAllDocumentData = value; }
        }   
    }




    /// <summary>
    /// List of pages used by methods that insert or summarize pages.
    /// </summary>
    public class PageList : System.Collections.CollectionBase
    {
        /// <summary>
        /// Gets or sets the PageRange at the given index.
        /// </summary>
        // Note that this is an indexer property. Property Item is the
        // default property of this type in C#.
        public PageRange this[Object index]
        {
            get 
            {
                // Unboxing cast: the key must be a boxed int exactly, so a boxed long, short or a
                // string throws InvalidCastException.
                int i = (int) index;
                return (PageRange) (List[i]);
            }
            set 
            {
                int i = (int) index;

                // Reference comparison: storing the instance already held at that slot skips the
                // write.
                if (List[i] != value) 
                {
                    List[i] = value;
                }
            }
        }
        /// <summary>
        /// Appends a PageRange to the list.
        /// </summary>
        /// <param name="value">
        /// The PageRange to append
        /// </param>
        /// <returns> 
        /// An int - The index of the appended PageRange
        /// </returns>
        public int Add(PageRange value) 
        {
            // CollectionBase rejects null through OnValidate with ArgumentNullException; duplicate
            // ranges are accepted.
            return(List.Add(value));
        }

        /// <summary>
        /// Get the index of a particular PageRange in the list
        /// </summary>
        /// <param name="value">
        /// The PageRange to retrieve the index for
        /// </param>
        /// <returns>
        /// An int - The index of the provided PageRange
        /// </returns>
        public int IndexOf(PageRange value) 
        {
            // Returns -1 when the range is not in the list.
            return(List.IndexOf(value));
        }

        /// <summary>
        /// Put a new PageRange into the list at an index.
        /// </summary>
        /// <param name="index">
        /// The index of the list at which to insert the PageRange
        /// </param>
        /// <param name="value"> 
        /// The PageRange to insert at the given index
        /// </param>
        /// <returns> None</returns>
        public void Insert(int index, PageRange value) 
        {
            // Index may equal Count to append; anything outside 0..Count throws
            // ArgumentOutOfRangeException, and null is rejected as in Add.
            List.Insert(index, value);
        }

        /// <summary>
        /// Remove a PageRange from the list
        /// </summary>
        /// <param name="value">
        /// The PageRange to remove from the list
        /// </param>
        /// <returns> None </returns>
        public void Remove(PageRange value) 
        {
            // Remove this value from the underlying lis
            List.Remove(value);
        }

        /// <summary>
        /// Check to see if a PageRange exists in the list.
        /// </summary>
        /// <param name="value"> 
        /// The PageRange to check for existance in the list
        /// </param>
        /// <returns> 
        /// A bool - True if the PageRange is in the list, False otherwise
        /// </returns>
        public bool Contains(PageRange value) 
        {
            return(List.Contains(value));
        }

        /// <summary>
        /// Copy the PageRanges from the list into an array
        /// </summary>
        /// <param name="array"> 
        /// The array of PageRanges to copy the list into
        /// </param>
        /// <param name="index"> 
        /// The index of the array to start copying the list into
        /// </param>
        /// <returns> None </returns>
        public void CopyTo(PageRange[] array, int index) 
        {
            // Copies until either the list or the array runs out, so a short array gets a
            // truncated copy rather than an exception. Example: 5 ranges, array length 4, index 1
            // copies ranges 0 to 2 into slots 1 to 3.
            for (int i=0; 
                 ((i < this.Count) && (index+i) < array.Length); 
                 i++) 
            {
                // The int i is boxed for the Object indexer and unboxed back inside it.
                array[i + index] = this[i];
            }
        }

    }
}
