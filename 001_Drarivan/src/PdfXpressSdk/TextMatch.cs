namespace Drarivan.PdfXpressSdk
{
    /// <summary>
    /// Data structure containing information about a Text Finder match.
    /// </summary>
    public class TextMatch
    {
        private string wordsBefore = "";
        private string wordsAfter = "";
        private string matchedText = "";
        /// <summary>
        /// A default match has empty strings and an empty collection rather than nulls. The
        /// internal constructor stores whatever it is given, which may include null.
        /// </summary>
        private QuadrilateralCollection boundingQuadrilaterals = new QuadrilateralCollection();

        /// <summary>
        /// Constructor for TextMatch.
        /// </summary>
        public TextMatch()
        {
        }

        /// <summary>
        /// The collection is stored by reference, and BoundingQuadrilaterals returns that same
        /// object.
        /// </summary>
        internal TextMatch(string wordsBefore, string wordsAfter, string matchedText, QuadrilateralCollection matchQuads)
        {
            this.wordsBefore = wordsBefore;
            this.wordsAfter = wordsAfter;
            this.matchedText = matchedText;
            this.boundingQuadrilaterals = matchQuads;
        }

        /// <summary>
        /// The characters before a TextMatch.  By pairing this with the matchedText and wordsAfter, the enclosing words of the TextMatch can be identified.
        /// </summary>
        public string WordsBefore
        {
            get { return wordsBefore; }
        }

        /// <summary>
        /// The characters after a TextMatch.  By pairing this with the matchedText and wordsBefore, the enclosing words of the TextMatch can be identified.
        /// </summary>
        public string WordsAfter
        {
            get { return wordsAfter; }
        }

        /// <summary>
        /// The characters that precisely match the search criteria.
        /// </summary>
        public string MatchedText
        {
            get { return matchedText; }
        }

        /// <summary>
        /// A QuadrilateralCollection with each shape representing a bounding box around each character that matches the search criteria.
        /// </summary>
        public QuadrilateralCollection BoundingQuadrilaterals
        {
            get { return boundingQuadrilaterals; }
        }
    }
}
