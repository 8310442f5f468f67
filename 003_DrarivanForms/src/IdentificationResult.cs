/*
 * Outcome of matching an image against form definitions: a state that starts as NoMatchFound, the
 * best match, the alternates, every comparison made, and the affine transform. The transform
 * Matrix is the only member that Dispose frees, and repeated calls are ignored.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing.Drawing2D;

namespace Drarivan.Forms
{
    public class IdentificationResult : IDisposable
    {
        private bool _disposed;

        internal IdentificationResult()
        {
            AlternateMatches = new Collection<IdentificationComparisonInformation>();
            AllFormComparisons = new Collection<IdentificationComparisonInformation>();
            State = IdentificationState.NoMatchFound;
            BestMatch = null;
            AffineTransformation = null;
        }

        ~IdentificationResult()
        {
            Dispose(false);
        }

        public Collection<IdentificationComparisonInformation> AlternateMatches { get; private set; }

        public Collection<IdentificationComparisonInformation> AllFormComparisons { get; private set; }

        public IdentificationState State { get; set; }

        public IdentificationComparisonInformation BestMatch { get; set; }

        /// <summary>
        /// Null until assigned; Dispose checks for null before releasing it.
        /// </summary>
        public Matrix AffineTransformation { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            
            if (disposing)
                if (AffineTransformation != null)
                    AffineTransformation.Dispose();

            _disposed = true;
        }
    }
}
