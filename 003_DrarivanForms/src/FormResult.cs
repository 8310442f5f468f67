/*
 * Collects everything produced for one form image: the identification result, the input and
 * aligned images, the per-field results, and timing. Dispose runs once and cascades to every
 * FieldResult and to the images and identification result held here. The finalizer path releases
 * nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Drarivan.Forms
{
    public class FormResult : IDisposable
    {
        private bool _disposed;

        internal FormResult()
        {
            FieldResults = new Collection<FieldResult>();
            IdentificationResult = null;
            IdentificationInputImage = null;
            AlignedImage = null;
            Canceled = false;
            Timing = new FormTimingResult();
        }

        ~FormResult()
        {
            Dispose(false);
        }

        /// <summary>
        /// The setter is private but the collection is mutable, so field results are added to it
        /// rather than the collection being replaced.
        /// </summary>
        public Collection<FieldResult> FieldResults { get; private set; }

        public IdentificationResult IdentificationResult { get; set; }

        public Image IdentificationInputImage { get; set; }

        public Image AlignedImage { get; set; }

        /// <summary>
        /// The field processor checks this between stages. Once it is true, each field returns its
        /// partial result.
        /// </summary>
        public bool Canceled { get; set; }

        public FormTimingResult Timing { get; set; }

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
            {
                foreach (var field in FieldResults)
                {
                    field.Dispose();
                }

                if (AlignedImage != null)
                    AlignedImage.Dispose();

                if (IdentificationInputImage != null)
                    IdentificationInputImage.Dispose();
                
                if (IdentificationResult != null)
                    IdentificationResult.Dispose();
            }

            _disposed = true;
        }
    }
}
