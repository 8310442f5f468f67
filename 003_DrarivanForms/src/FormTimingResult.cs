/*
 * Aggregate timings for one form. The per-engine totals are sums over fields, added under a lock
 * on this object as each field finishes. ElapsedTime is not set in the constructor and so starts
 * at its default of zero.
 */
using System;

namespace Drarivan.Forms
{
    public class FormTimingResult
    {
        internal FormTimingResult()
        {
            IdentificationTime = TimeSpan.Zero;
            EnhancementTime = TimeSpan.Zero;
            TotalOmrTime = TimeSpan.Zero;
            TotalFTCPTime = TimeSpan.Zero;
            TotalOcrTime = TimeSpan.Zero;
            TotalIcrTime = TimeSpan.Zero;
            TotalFieldsTime = TimeSpan.Zero;
            AlignmentTime = TimeSpan.Zero;
        }

        public TimeSpan IdentificationTime { get; set; }

        public TimeSpan AlignmentTime { get; set; }

        public TimeSpan EnhancementTime { get; set; }

        public TimeSpan TotalOmrTime { get; set; }

        public TimeSpan TotalFTCPTime { get; set; }

        public TimeSpan TotalOcrTime { get; set; }

        public TimeSpan TotalIcrTime { get; set; }

        public TimeSpan TotalFieldsTime { get; set; }

        public TimeSpan ElapsedTime { get; set; }
    }
}
