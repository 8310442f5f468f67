/*
 * Per-field timings, both starting at zero: drop-out plus ScanFix cleanup time, and the analysis
 * step's time.
 */
using System;

namespace Drarivan.Forms
{
    public class FieldTimingResult
    {
        internal FieldTimingResult()
        {
            DropoutAndEnhancementTime = TimeSpan.Zero;
            AnalysisTime = TimeSpan.Zero;
        }

        public TimeSpan DropoutAndEnhancementTime { get; set; }

        public TimeSpan AnalysisTime { get; set; }
    }
}
