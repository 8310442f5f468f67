namespace Drarivan.PdfXpressSdk 
{
    /// <summary>
    /// A run of pages: the first page number and the number of pages, or all pages.
    /// </summary>
    public class PageRange
    {
        private int startPageNumber;
        private int pageCount;
        private bool useAllPages;

        /// <summary>
        /// A range of all pages.
        /// </summary>
        public PageRange()
        {
            useAllPages = true;
        }

        /// <summary>
        /// A range of pageCount pages from startPageNumber on.
        /// </summary>
        public PageRange(int startPageNumber, int pageCount)
        {
            this.startPageNumber = startPageNumber;
            this.pageCount = pageCount;
        }

        public int StartPageNumber 
        {
            get { return startPageNumber; }
            set { startPageNumber = value; }
        }

        public int PageCount 
        {
            get { return pageCount; }
            set { pageCount = value; }
        }

        public bool UseAllPages 
        {
            get { return useAllPages; }
            set { useAllPages = value; }
        }
    }
}
