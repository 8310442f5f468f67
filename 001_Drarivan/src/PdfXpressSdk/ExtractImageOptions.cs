namespace Drarivan.PdfXpressSdk
{
    /// <summary>
    /// Data structure to provide control over image extraction.
    /// </summary>
	public class ExtractImageOptions
    {
        /// <summary>
        /// Defaults to false, while includeImagesFromForms below defaults to true.
        /// </summary>
        private bool includeMasks;
        /// <summary>
        /// optional parameter, implemented for C# only, to include masks as part of the image extraction process
        /// </summary>
        public bool IncludeMasks
        {
            get
            {
                return includeMasks;
            }
            set
            {
                includeMasks = value;
            }
        }

        /// <summary>
        /// Optional parameter to include images from nested forms as part of the image extraction process.
        /// </summary>
        public bool IncludeImagesFromForms {
            get { return includeImagesFromForms; }
            set { includeImagesFromForms = value; }
        }

        private bool includeImagesFromForms = true;
    }
}
