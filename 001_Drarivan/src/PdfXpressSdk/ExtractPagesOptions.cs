namespace Drarivan.PdfXpressSdk 
{
    /// <summary>
    /// Options for PdfXpress.Document.ExtractPages method.
    /// </summary>
    public class ExtractPagesOptions
    {
        private bool onePagePerDocument;
        private PageList pageList = new PageList();

        /// <summary>
        /// Put each extracted page into a document of its own.
        /// </summary>
        public bool OnePagePerDocument 
        {
            get { return onePagePerDocument; }
            set { onePagePerDocument = value; }
        }

        /// <summary>
        /// The pages to extract.
        /// </summary>
        public PageList PageList 
        {
            get { return pageList; }
            set { pageList = value; }
        }
    }
}
