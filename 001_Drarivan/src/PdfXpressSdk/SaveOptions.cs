namespace Drarivan.PdfXpressSdk 
{
    /// <summary>
    /// <para>
    /// Options for PdfXpress.Document.Save method.
    /// </para>
    /// <para>
    ///  
    /// if some or all of the document pages are in memory.
    ///</para>
    /// </summary>
	public class SaveOptions
	{
        /// <summary>
        /// Starts null, and Linearized starts false.
        /// </summary>
        private string filename;
		private bool linearized;
        /// <summary>
        /// Defaults to true, so an existing destination file is replaced unless this is set to
        /// false.
        /// </summary>
        private bool overwrite = true;
        private bool compress = false;

        /// <summary>
        /// Created up front so CompressOptions is non-null by default; the setter still accepts
        /// null.
        /// </summary>
        private CompressOptions compressOptions = new CompressOptions();

		/// <summary>
		/// The name of the file to save the pdf document to 
		/// </summary>
		/// NOTE: The same file cannot be used to Load and Save.
		///
		/// Setting the Filename property to empty will release it's
		/// associated resources and the document file will be writeable
		/// by other applications.
        public string Filename 
        {
            get { return filename; }
            // Stored as given; no path or emptiness check is made here.
            set { filename = value; }
        }

		/// <summary>
		/// Linearize the pdf document optimizes the files for streaming
		/// over a network and the Internet by arranging data so that 
		/// a single page can be delivered independently.  Only linearized
		/// PDFs allow Acrobat to render page data as the document downloads
		/// from a server.  This helps speed delivery and improves Web 
		/// performance for large, multi-page PDFs
		/// </summary>
        public bool Linearized 
        {
            get { return linearized; }
            set { linearized = value; }
        }

        /// <summary>
        /// Value that determines if the destination file specified by the 
        /// Options.Filename property overwrites or appends if the file already
        /// exists.
        /// </summary>
        public bool Overwrite 
        {
            get { return overwrite; }
            set { overwrite = value; }
        }

        /// <summary>
        ///   Value that determines if the destination file specified by the
        ///   Options.Filename property will be compressed
        /// </summary>
		/// If this value is false, none of the options in
		/// the CompressOptions class are used.
        public bool Compress 
        {
            get { return compress; }
            set { compress = value; }
        }

        /// <summary>
        /// Use this to set the CompressOptions that are to be 
        /// used with the Options class passed to a PdfXpress document 
        /// save.
        /// </summary>
        public CompressOptions CompressOptions 
        {
            get { return compressOptions; }
            set { compressOptions = value; }
        }
    }

}
