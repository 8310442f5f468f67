/*
 * Checks that constructing the OCR engine fails with an InternalException wrapping a
 * LoaderException on each of two attempts, so the failure repeats unchanged.
 */
using Drarivan.SmartZoneOCRSdk;
using Xunit;

namespace Drarivan.Tests.Part004
{
    public class SmartZoneOCRTests
    {
        [Fact]
        public void ConstructionEndsInTheLoadersExceptionEachTime()
        {
            for (int attempt = 0; attempt < 2; attempt++)
            {
                var e = Assert.Throws<InternalException>(() => new SmartZoneOCR());
                Assert.Equal("LoaderException", e.InnerException.GetType().Name);
            }
        }
    }
}
