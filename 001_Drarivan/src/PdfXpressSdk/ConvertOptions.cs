using System;

namespace Drarivan.PdfXpressSdk 
{
	/// <summary>
	/// Options for PdfXpress.Document.Convert method.
	/// </summary>
    public class ConvertOptions
    {
        /// <summary>
        /// Initializes a new instance of the PdfXpress.ConvertOptions class.
        /// </summary>
        public ConvertOptions() {}

        /// <summary>
        /// Specifies a PDF compliance level.
        /// </summary>
        public PdfType PdfType
        {
            // Unless set, this is the PdfType member whose value is zero.
            get { return _pdfType; }
            set { _pdfType = value; }
        }

        /// <summary>
        /// Specifies the ICC profile (intent) for use.
        /// </summary>
        public string IccProfileFilename
        {
            get { return _iccProfileFilename; }
            set { _iccProfileFilename = value; }
        }

        /// <summary>
        /// Specifies the byte-array for the ICC profile (intent).
        /// </summary>
        public byte[] IccProfileData
        {
            get { return _iccProfileData; }
            set { _iccProfileData = value; }
        }

        // member variables
        private PdfType _pdfType;
        /// <summary>
        /// Empty string and zero-length array instead of null, so the getters return non-null
        /// values until a caller assigns null.
        /// </summary>
        private string  _iccProfileFilename = "";
        private byte[]  _iccProfileData     = new byte[0];
    }
}
