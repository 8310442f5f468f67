/*
 * Applies the ScanFix enhancements described by an XML string to an image, borrowing a pooled
 * ScanFix from the shared ComponentManager and handing it back afterwards; the reported time
 * covers only the enhancement step.
 */
using System;
using System.Diagnostics;
using System.Drawing;

namespace Drarivan.Forms {
    internal class EnhancementProcessor {
        private readonly ComponentManager componentManager;

        #region Constructors and destructors
        internal EnhancementProcessor(ComponentManager componentManager) {
            this.componentManager = componentManager;
        }
        #endregion

        #region Internal Methods
        internal Image EnhanceImage(Image formImage, string enhancementXml, out TimeSpan enhancementTime) {
            Image newImage = null;
            var scanFix = componentManager.GetScanFix();
            try {
                var xml = new ScanFixXpressSdk.Enhancements();
                xml.ReadFromStream(enhancementXml, scanFix);
                scanFix.FromImage(formImage);
                // Started after the XML is read and the image loaded, so parsing and conversion
                // are not counted in enhancementTime.
                Stopwatch watch = Stopwatch.StartNew();
                scanFix.ExecuteEnhancements(xml);
                watch.Stop();
                enhancementTime = watch.Elapsed;
                newImage = scanFix.ToImage();
            } finally {
                // Releasing in finally returns the ScanFix to the pool even when reading,
                // enhancing or exporting throws.
                if (scanFix != null) {
                    componentManager.ReleaseScanFix(scanFix);
                }
            }
            return newImage;
        }
        #endregion
    }
}
