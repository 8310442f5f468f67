/*
 * Holds three switches for the text finder, each true by default. The two-argument constructor
 * sets the first two and leaves character gaps ignored.
 */
namespace Drarivan.PdfXpressSdk
{
    /// <summary>
    /// Contains option for Text Finder.
    /// </summary>
	public class TextFinderOptions
    {
        /// <summary>
        /// These initial values apply wherever a constructor does not assign the field, including
        /// the parameterless constructor.
        /// </summary>
        private bool ignoreTaggedPdfArtifacts = true;
        private bool ignoreTextAnnotations = true;
        private bool ignoreCharacterGaps = true;

        /// <summary>
        /// Constructor of Text Finder Options.
        /// </summary>
        public TextFinderOptions() { }
        /// <summary>
        /// Constructor of Text Finder Options.
        /// </summary>
        public TextFinderOptions(bool ignoreTaggedPdfArtifacts, bool ignoreTextAnnotations)
        {
            // ignoreCharacterGaps is not touched here, so it stays true.
            this.ignoreTaggedPdfArtifacts = ignoreTaggedPdfArtifacts;
            this.ignoreTextAnnotations = ignoreTextAnnotations;
        }
        /// <summary>
        /// Constructor of Text Finder Options.
        /// </summary>
        public TextFinderOptions(bool ignoreTaggedPdfArtifacts, bool ignoreTextAnnotations, bool ignoreCharacterGaps)
        {
            this.ignoreTaggedPdfArtifacts = ignoreTaggedPdfArtifacts;
            this.ignoreTextAnnotations = ignoreTextAnnotations;
            this.ignoreCharacterGaps = ignoreCharacterGaps;
        }

        /// <summary>
        /// Each property reads and writes its field directly with no validation, so values can
        /// change after construction.
        /// </summary>
        public bool IgnoreTaggedPdfArtifacts
        {
            get { return ignoreTaggedPdfArtifacts; }
            set { ignoreTaggedPdfArtifacts = value; }
        }

        public bool IgnoreTextAnnotations
        {
            get { return ignoreTextAnnotations; }
            set { ignoreTextAnnotations = value; }
        }

        /// <summary>
        /// The only switch that the two-argument constructor cannot set.
        /// </summary>
        public bool IgnoreCharacterGaps
        {
            get { return ignoreCharacterGaps; }
            set { ignoreCharacterGaps = value; }
        }
    }
}
