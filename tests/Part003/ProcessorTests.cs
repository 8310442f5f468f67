/*
 * Runs the forms processor end to end on the synthetic pages from FormSets. The tests cover
 * identification, alignment, field reading, parallel runs, progress and cancellation, saving of
 * learned data, page enhancement, debug logging and a failing OCR field. Each test writes a form
 * set into its own temporary folder, builds a Processor over it, feeds it one or more bitmaps and
 * inspects the FormResult, with results and bitmaps disposed in using blocks. ResultOf looks up
 * field results by name, and Snapshot compares the folder's files to tell whether processing wrote
 * to disk.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Drarivan.FormDirectorSdk;
using Drarivan.FormFixSdk;
using Drarivan.Forms;
using Xunit;
using static Drarivan.Tests.Part003.FormSets;

namespace Drarivan.Tests.Part003
{
    public class ProcessorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder under the
        /// temp path. Dispose then removes that folder with everything written into it.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "forms-" + Guid.NewGuid().ToString("N"));

        public ProcessorTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        static FieldResult ResultOf(FormResult result, string name)
        {
            // Single throws unless exactly one result has the name, so a missing or doubled field
            // fails the test here.
            return result.FieldResults.Single(f => f.FieldName == name);
        }

        Dictionary<string, string> Snapshot()
        {
            // Maps each file's full path to its whole text. Two snapshots compare equal only if no
            // file was added, removed or changed.
            return Directory.GetFiles(folder).ToDictionary(f => f, File.ReadAllText);
        }

        /// <summary>
        /// Gives each of the three component licenses the same solution name and codes. Only the
        /// identification test uses this keychain; the other tests pass an empty LicenseKeychain.
        /// </summary>
        static LicenseKeychain Keychain()
        {
            var keychain = new LicenseKeychain();
            foreach (ComponentLicense license in new[] { keychain.FormFix, keychain.ScanFix, keychain.SmartZoneIcr })
            {
                license.SolutionName = "Office";
                license.Code1 = 1;
                license.Code4 = 4;
            }
            return keychain;
        }

        [Fact]
        public void IdentifiesTheFilledFormAmongTheSet()
        {
            string path = Write(folder);
            using (var processor = new Processor(path, Keychain()) { OutputAllFormComparisons = true })
            {
                using (Bitmap filled = FilledApplication())
                using (FormResult result = processor.ProcessImage(filled))
                {
                    Drarivan.Forms.IdentificationResult id = result.IdentificationResult;
                    Assert.Equal(Drarivan.Forms.IdentificationState.MatchFound, id.State);
                    Assert.Equal("Application", id.BestMatch.Form.Name);
                    // With all comparisons output, the invoice's unrotated comparison is looked up
                    // to check that the application scored higher. The count of 2 means one
                    // comparison per form in the set.
                    IdentificationComparisonInformation invoice = id.AllFormComparisons.Single(c => c.Form.Name == "Invoice" && c.Orientation == IdentificationOrientation.NoRotation);
                    Assert.True(id.BestMatch.MatchConfidence > invoice.MatchConfidence);
                    Assert.Equal(2, id.AllFormComparisons.Count);
                }
                // A blank page matches nothing, and no fields are read when no form is identified.
                using (Bitmap blank = Blank())
                using (FormResult result = processor.ProcessImage(blank))
                {
                    Assert.Equal(Drarivan.Forms.IdentificationState.NoMatchFound, result.IdentificationResult.State);
                    Assert.Empty(result.FieldResults);
                }
                // The grey, non-1-bit scan is refused when the set has no page enhancement; the
                // Binarize test below shows the contrasting case.
                using (Bitmap grey = FilledApplication(false))
                    Assert.Throws<InvalidOperationException>(() => processor.ProcessImage(grey));
            }
        }

        [Fact]
        public void AlignsTheShiftedFillOntoTheTemplate()
        {
            using (var processor = new Processor(Write(folder), new LicenseKeychain()) { OutputAlignedFormImage = true })
            using (Bitmap filled = FilledApplication())
            using (FormResult result = processor.ProcessImage(filled))
            {
                // The third argument is a precision of 0 decimal places. Offsets that round to -9
                // and -6, the inverse of FilledApplication's shift, therefore pass.
                Assert.Equal(-9, result.IdentificationResult.AffineTransformation.OffsetX, 0);
                Assert.Equal(-6, result.IdentificationResult.AffineTransformation.OffsetY, 0);
                var aligned = (Bitmap)result.AlignedImage;
                // The name box's left edge: at x 100 on the template, at 109 on the scan.
                Assert.Equal(Color.Black.ToArgb(), aligned.GetPixel(NameBox.Left, NameBox.Top + 40).ToArgb());
                // If the aligned image still had the 9-pixel shift, x 109 would be the black edge
                // and x 100 would be white.
                Assert.Equal(Color.White.ToArgb(), aligned.GetPixel(NameBox.Left + 9, NameBox.Top + 40).ToArgb());
            }
        }

        [Fact]
        public void ReadsEachFieldAndKeepsAFieldErrorToItsField()
        {
            using (var processor = new Processor(Write(folder), new LicenseKeychain()) { OutputIntermediateFieldImages = true })
            using (Bitmap filled = FilledApplication())
            using (FormResult result = processor.ProcessImage(filled))
            {
                // Each field kind yields its own result type: ICR gives a recognition result, OMR
                // an OmrFieldResult, classification an object array whose first item is a
                // FieldTypeResult, and a clip a Bitmap.
                var name = (Drarivan.SmartZoneICRSdk.RecognitionResult)ResultOf(result, "Name").Result;
                Assert.Equal("SMITH", name.Text);
                Assert.True(((OmrFieldResult)ResultOf(result, "Agree").Result).IsMarked);
                Assert.False(((OmrFieldResult)ResultOf(result, "Decline").Result).IsMarked);
                var kind = (object[])ResultOf(result, "Kind").Result;
                // Kind lies over the agree box, which holds a cross, so it classifies as a mark.
                Assert.Equal(Drarivan.Forms.FieldType.Mark, ((FieldTypeResult)kind[0]).FieldType);
                FieldResult signature = ResultOf(result, "Signature");
                var clip = (Bitmap)signature.Result;
                // The clip keeps the field box's size, 300 by 60.
                Assert.Equal(SignatureBox.Size, clip.Size);
                Assert.NotNull(signature.EnhancedImage);
                Assert.NotNull(signature.ClipImage);
                // The drop-out removed the template's box, so the empty field's clip is white.
                Assert.Equal(Color.White.ToArgb(), clip.GetPixel(0, SignatureBox.Height / 2).ToArgb());
                // Broken's failure is recorded on its own field, while Name still reads without an
                // exception.
                Assert.IsType<FormFixException>(ResultOf(result, "Broken").FieldException);
                Assert.Null(ResultOf(result, "Name").FieldException);
            }
        }

        [Fact]
        public void ClassifyingHandwritingLeavesTheFieldForTheNextImage()
        {
            // An application whose only field classifies the name box; the joined fill turns SMITH
            // into one connected stroke.
            string path = Write(folder, null, NewField("Kind", NameBox, "FTCP", "FormFix/FieldTypeClassificationProcessor", ""));
            using (var processor = new Processor(path, new LicenseKeychain()))
            using (Bitmap filled = FilledApplication(true, true))
                for (int i = 0; i < 2; i++)
                    using (FormResult result = processor.ProcessImage(filled))
                    {
                        FieldResult kind = ResultOf(result, "Kind");
                        Assert.Null(kind.FieldException);
                        Assert.Equal(Drarivan.Forms.FieldType.Text, ((FieldTypeResult)((object[])kind.Result)[0]).FieldType);
                    }
        }

        [Fact]
        public void ParallelProcessingGivesTheSameFieldResults()
        {
            using (var processor = new Processor(Write(folder), new LicenseKeychain()))
            using (Bitmap filled = FilledApplication())
            using (FormResult serial = processor.ProcessImage(filled))
            using (FormResult parallel = processor.ProcessImageParallel(filled))
            {
                // Reduces each field to its name and a comparable value, sorted by name so the
                // order in which parallel work finishes does not matter. Errors compare as "error"
                // and clips compare by size only.
                Func<FormResult, string[]> describe = r => r.FieldResults.OrderBy(f => f.FieldName).Select(f =>
                    f.FieldName + ":" + (f.FieldException != null ? "error" :
                        f.Result is OmrFieldResult ? ((OmrFieldResult)f.Result).IsMarked.ToString() :
                        f.Result is Drarivan.SmartZoneICRSdk.RecognitionResult ? ((Drarivan.SmartZoneICRSdk.RecognitionResult)f.Result).Text :
                        f.Result is object[] ? ((FieldTypeResult)((object[])f.Result)[0]).FieldType.ToString() :
                        f.Result is Image ? ((Image)f.Result).Size.ToString() : "none")).ToArray();
                // Six is the count of standard application fields, so every field must come back
                // from the parallel run.
                Assert.Equal(6, parallel.FieldResults.Count);
                Assert.Equal(describe(serial), describe(parallel));
            }
        }

        [Fact]
        public void ReportsProgressAndStopsFieldsWhenCanceled()
        {
            using (var processor = new Processor(Write(folder), new LicenseKeychain()))
            using (Bitmap filled = FilledApplication())
            {
                var seen = new List<int>();
                // The first run only records percentages. They must never go down, must start
                // below 100 and must end at 100.
                processor.ProcessImageProgressChanged += (sender, e) => seen.Add(e.ProgressPercentage);
                using (FormResult result = processor.ProcessImage(filled))
                    Assert.False(result.Canceled);
                Assert.Equal(seen.OrderBy(p => p), seen);
                Assert.True(seen.First() < 100);
                Assert.Equal(100, seen.Last());

                // The recording handler stays attached, and this one sets Cancel on the first
                // progress report. The second run therefore ends canceled with no field results.
                processor.ProcessImageProgressChanged += (sender, e) => e.Cancel = true;
                using (FormResult result = processor.ProcessImage(filled))
                {
                    Assert.True(result.Canceled);
                    Assert.Empty(result.FieldResults);
                }
            }
        }

        [Fact]
        public void SavesLearnedDataOnlyWhenAllowed()
        {
            string path = Write(folder);
            Dictionary<string, string> written = Snapshot();
            // The third argument is false: the processor reports the set as modified, yet the
            // snapshot taken afterwards shows every file unchanged.
            using (var processor = new Processor(path, new LicenseKeychain(), false))
            using (Bitmap filled = FilledApplication())
            using (processor.ProcessImage(filled))
                Assert.True(processor.FormSetModified);
            Assert.Equal(written, Snapshot());

            // A processor built from an already read FormSetFile, rather than a path, also
            // identifies the form and leaves the files as they were written.
            using (var director = new FormDirector())
            using (var set = new FormSetFile(director) { Filename = path })
            {
                set.Read();
                foreach (FormDefinition definition in set.FormDefinitions)
                    definition.Read();
                using (var processor = new Processor(set, new LicenseKeychain()))
                using (Bitmap filled = FilledApplication())
                using (FormResult result = processor.ProcessImage(filled))
                    Assert.Equal("Application", result.IdentificationResult.BestMatch.Form.Name);
            }
            Assert.Equal(written, Snapshot());

            // With true, processing writes learned data back. Reading the set again then finds
            // model features on the application form and a checksum on the set.
            using (var processor = new Processor(path, new LicenseKeychain(), true))
            using (Bitmap filled = FilledApplication())
                processor.ProcessImage(filled).Dispose();
            using (var director = new FormDirector())
            using (var set = new FormSetFile(director) { Filename = path })
            {
                set.Read();
                foreach (FormDefinition definition in set.FormDefinitions)
                    definition.Read();
                FormDefinition application = set.FormDefinitions.Cast<FormDefinition>().Single(d => d.Name == "Application");
                Assert.True(application.OtherDataItems.GetIndexOfType("FormFix/ModelFeatures") >= 0);
                Assert.True(set.OtherDataItems.GetIndexOfType("FormFix/SetChecksum") >= 0);
            }
        }

        [Fact]
        public void PageEnhancementLetsAGreyScanBeIdentified()
        {
            // The set's Binarize enhancement lets the processor accept the grey scan, and the
            // agree cross is still read as marked.
            using (var processor = new Processor(Write(folder, "Binarize"), new LicenseKeychain()))
            using (Bitmap grey = FilledApplication(false))
            using (FormResult result = processor.ProcessImage(grey))
            {
                Assert.Equal("Application", result.IdentificationResult.BestMatch.Form.Name);
                Assert.True(((OmrFieldResult)ResultOf(result, "Agree").Result).IsMarked);
            }
        }

        [Fact]
        public void DebugOptionsReachEveryEngine()
        {
            string log = Path.Combine(folder, "debug.log");
            using (var processor = new Processor(Write(folder), new LicenseKeychain()))
            using (Bitmap filled = FilledApplication())
            {
                // Debugging is enabled and pointed at the log before processing. The log must then
                // contain the name of each of the four engines.
                processor.DebugOptions.Enabled = true;
                processor.DebugOptions.LogFile = log;
                processor.ProcessImage(filled).Dispose();
            }
            string text = File.ReadAllText(log);
            foreach (string engine in new[] { "FormFix:", "ScanFix:", "SmartZoneICR:", "FormDirector" })
                Assert.Contains(engine, text);
        }

        [Fact]
        public void AnOcrFieldFailsEachImageWithoutUsingUpTheEngines()
        {
            // An application with a single OCR field; every call is expected to fail with the OCR
            // engine's InternalException.
            string path = Write(folder, null, NewField("Total", NameBox, "OCR", "SmartZoneOCR/Recognition", ""));
            using (var processor = new Processor(path, new LicenseKeychain()))
            using (Bitmap filled = FilledApplication())
                for (int i = 0; i <= Environment.ProcessorCount; i++)
                    Assert.Throws<Drarivan.SmartZoneOCRSdk.InternalException>(() => processor.ProcessImage(filled));
        }
    }
}
