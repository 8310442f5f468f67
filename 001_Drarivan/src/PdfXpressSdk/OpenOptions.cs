namespace Drarivan.PdfXpressSdk 
{
    /// <summary>
    /// Options for opening a PdfXpress.Document.
    /// </summary>
	public class OpenOptions
	{
        private string filename;
        private string password;
        private bool repair;

        /// <summary>
        /// The name of the file to open.
        /// </summary>
        public string Filename 
        {
            get { return filename; }
            set { filename = value; }
        }

        /// <summary>
        /// The password that opens an encrypted document.
        /// </summary>
        public string Password 
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Repair a damaged document while it is opened.
        /// </summary>
        public bool Repair 
        {
            get { return repair; }
            set { repair = value; }
        }
	}
}
