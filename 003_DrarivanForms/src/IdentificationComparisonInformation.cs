/*
 * Describes how one form definition compared with the input: a confidence, the detected
 * orientation and the form. Defaults are zero, no rotation and null.
 */
using Drarivan.FormDirectorSdk;

namespace Drarivan.Forms
{
    public class IdentificationComparisonInformation
    {
        internal IdentificationComparisonInformation()
        {
            MatchConfidence = 0;
            Orientation = IdentificationOrientation.NoRotation;
            Form = null;
        }

        public int MatchConfidence { get; set; }

        public IdentificationOrientation Orientation { get; set; }

        public FormDefinition Form { get; set; }
    }
}
