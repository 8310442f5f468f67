/*
 * Holds one field's outcome: optional intermediate images, the analysis result or exception, and
 * timing. Disposing it disposes ClipImage, EnhancedImage, and Result when Result is disposable. A
 * second Dispose does nothing, and the finalizer only marks the object disposed without touching
 * the images.
 */
using System;
using System.Drawing;

namespace Drarivan.Forms
{
    public class FieldResult : IDisposable
    {
        private bool _disposed;

        internal FieldResult(string fieldName)
        {
            this.FieldName = fieldName;
            Timing = new FieldTimingResult();
        }

        ~FieldResult()
        {
            Dispose(false);
        }

        public string FieldName { get; set; }

        public Image EnhancedImage { get; set; }

        public Image ClipImage { get; set; }

        /// <summary>
        /// The type depends on the analysis: an OMR result, a bitmap for Clip fields, a recognizer
        /// result, or a two-element array for classified fields.
        /// </summary>
        public object Result { get; set; }

        public Exception FieldException { get; set; }

        public FieldTimingResult Timing { get; set; }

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
                // Dispose of all field result images.

                if (ClipImage != null)
                    ClipImage.Dispose();

                if (EnhancedImage != null)
                    EnhancedImage.Dispose();

                if (Result is IDisposable)
                    (Result as IDisposable).Dispose();
            }
            _disposed = true;
        }
    }
}
