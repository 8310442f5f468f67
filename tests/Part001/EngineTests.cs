/*
 * Checks the PdfXpress engine on its own. Documents are refused until Initialize, and the debug
 * log records initialization only while Debug is on. The tests also cover the licensing calls with
 * the evaluation mode setter, and the about box text captured through DialogWatcher. Each test
 * builds and disposes its own engine.
 */
using System;
using System.IO;
using System.Linq;
using Drarivan.PdfXpressSdk;
using Xunit;

namespace Drarivan.Tests.Part001
{
    public class EngineTests
    {
        [Fact]
        public void EngineStartsAndStopsAndRefusesDocumentsBeforeInitialize()
        {
            using (var pdfx = new PdfXpress())
            {
                Assert.Throws<PdfXpressNotIntializedException>(() => new Document(pdfx));
                pdfx.Initialize();
                Assert.Equal("7.3.0.102", pdfx.Version);
                Assert.Equal("Drarivan.PdfXpress7.Worker.7.3.0.102.dll", pdfx.Worker);
            }
            using (var pdfx = new PdfXpress())
            {
                // The two-argument overload accepts nulls.
                pdfx.Initialize(null, null);
            }
        }

        [Fact]
        public void TheDebugLogGetsLinesWhileDebugIsOn()
        {
            string log = Path.GetTempFileName();
            using (var pdfx = new PdfXpress())
            {
                pdfx.DebugLogFile = log;
                pdfx.DebugErrorLevel = ErrorLevel.Development;
                pdfx.Debug = true;
                pdfx.Initialize();
                // Debug is switched off before Dispose, so the log must hold the initialize line
                // but no terminate line.
                pdfx.Debug = false;
            }
            string[] lines = File.ReadAllLines(log);
            Assert.Contains(lines, l => l.Contains("WorkerInitialize"));
            Assert.DoesNotContain(lines, l => l.Contains("WorkerTerminate"));
            File.Delete(log);
        }

        [Fact]
        public void LicensingTakesKeysAndReportsTheEvaluationModeSet()
        {
            using (var pdfx = new PdfXpress())
            {
                pdfx.Licensing.SetSolutionName("Solution");
                pdfx.Licensing.SetSolutionKey(1, -2, 3, 4);
                pdfx.Licensing.SetOEMLicenseKey("key");
                // The evaluation mode is TrialDialog until assigned, even after the keys have been
                // set.
                Assert.Equal(EvaluationChoice.TrialDialog, pdfx.Licensing.EvaluationMode);
                pdfx.Licensing.EvaluationMode = EvaluationChoice.Timeout;
                Assert.Equal(EvaluationChoice.Timeout, pdfx.Licensing.EvaluationMode);
            }
        }

        [Fact]
        public void AboutBoxShowsNameVersionBitnessAndCopyright()
        {
            using (var pdfx = new PdfXpress())
            {
                var texts = DialogWatcher.TextsOfDialogShownBy(pdfx.AboutBox);
                Assert.Contains("About Drarivan.PdfXpress7.Net", texts);
                // The bitness follows IntPtr.Size, 8 bytes in a 64-bit process, so the expected
                // line matches the process that runs the test.
                Assert.Contains("Build 7.3.0.102 " + (IntPtr.Size == 8 ? "64" : "32") + "-bit", texts);
                Assert.Contains(texts, t => t.StartsWith("Copyright ©"));
            }
        }
    }
}
