namespace Drarivan.PdfXpressSdk 
{
    /// <summary>
    /// Options for TextFinder.GetTextMatch: the span of the page text to return, and how much
    /// context around it.
    /// </summary>
    public class TextMatchOptions
    {
        private int beginTextOffset;
        private int endTextOffset;
        private bool returnCompleteWords;
        private int numberOfWordsBeforeMatchToReport;
        private int numberOfWordsAfterMatchToReport;

        /// <summary>
        /// The offset in the page text of the first character of the match.
        /// </summary>
        public int BeginTextOffset 
        {
            get { return beginTextOffset; }
            set { beginTextOffset = value; }
        }

        /// <summary>
        /// The offset in the page text of the last character of the match.
        /// </summary>
        public int EndTextOffset 
        {
            get { return endTextOffset; }
            set { endTextOffset = value; }
        }

        /// <summary>
        /// Widen the match to whole words.
        /// </summary>
        public bool ReturnCompleteWords 
        {
            get { return returnCompleteWords; }
            set { returnCompleteWords = value; }
        }

        public int NumberOfWordsBeforeMatchToReport 
        {
            get { return numberOfWordsBeforeMatchToReport; }
            set { numberOfWordsBeforeMatchToReport = value; }
        }

        public int NumberOfWordsAfterMatchToReport 
        {
            get { return numberOfWordsAfterMatchToReport; }
            set { numberOfWordsAfterMatchToReport = value; }
        }
    }
}
