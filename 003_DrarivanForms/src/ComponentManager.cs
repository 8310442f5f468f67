using System;
using System.Collections.Concurrent;
using Drarivan.FormFixSdk;
using Drarivan.ScanFixXpressSdk;
using Drarivan.SmartZoneICRSdk;
using Drarivan.SmartZoneOCRSdk;

using Drarivan.Forms.SettingsClasses;
using System.Resources;

namespace Drarivan.Forms {
    /// <summary>
    /// Pools engines per kind so each one is created and licensed at most once and reused; all
    /// pooled engines and the shared FormFix are freed on dispose.
    /// </summary>
    internal class ComponentManager : IDisposable {
        #region Constructors and destructors
        internal ComponentManager(LicenseKeychain licenseKeychain, DebugOptions debugOptions) {
            windowlessMode = false;
            this.licenseKeychain = licenseKeychain;
            this.debugOptions = debugOptions;
            FormFix = new FormFix();
            // Licensing and debug setup of FormFix must run before any processor is built from it,
            // since every FormFix-based processor takes this instance.
            Initialize();
        }

        internal ComponentManager(LicenseKeychain licenseKeychain, DebugOptions debugOptions, bool windowless) {
            windowlessMode = windowless;
            this.licenseKeychain = licenseKeychain;
            this.debugOptions = debugOptions;
            FormFix = new FormFix();
            Initialize();
        }

        /// <summary>
        /// Finalizer path passes false so managed engines are not touched from the finalizer
        /// thread.
        /// </summary>
        ~ComponentManager() {
            Dispose(false);
        }
        #endregion

        #region Disposable methods and properties
        private bool _disposed;
        #endregion

        #region Private Fields
        private readonly ComponentStack<FieldTypeClassificationProcessor> fieldTypeProcessors = new ComponentStack<FieldTypeClassificationProcessor>();

        private readonly ComponentStack<SmartZoneICR> smartZoneIcrs = new ComponentStack<SmartZoneICR>();
        private readonly ComponentStack<SmartZoneOCR> smartZoneOcrs = new ComponentStack<SmartZoneOCR> ();
        private readonly ComponentStack<ScanFix> scanFixs = new ComponentStack<ScanFix>();
        private readonly ComponentStack<OmrProcessor> omrProcessors = new ComponentStack<OmrProcessor> ();
        private readonly ComponentStack<DropOutProcessor> dropOutProcessors = new ComponentStack<DropOutProcessor> ();

        private readonly LicenseKeychain licenseKeychain;
        private DebugOptions debugOptions;
        #endregion

        #region IDisposable Implementation
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        //Flag to denote how the components and the license are initialized.
        private bool windowlessMode;

        /// !default_stream_comment #SmartZoneICR
        internal static string SmartZoneIcrDefaultStream {
            get {return @"<SmartZoneICR Version=""3"" xmlns=""http://www.Drarivan.com/SmartZoneICR"">
                             <Process MinimumCharacterConfidence=""0"" RejectionCharacter=""~tilde;"" AreaLeft=""0"" AreaTop=""0"" AreaWidth=""0"" AreaHeight=""0"">
                                 <FieldType CurrentType=""GeneralText"">
                                     <RegularExpressionCaseInsensitivity Value=""false"" />
                                 </FieldType>
                             </Process>
                             <CharacterSet KnownSet=""255"" Language=""WesternEuropean""/>
                             <Segmentation SplitOverlappingChars=""true"" SplitMergedChars=""true"" DetectSpaces=""true"" MultipleTextLines=""true"" MaximumBlobSize=""0"" MinimumTextLineHeight=""8""/>
                         </SmartZoneICR>";
            }
        }

        /// !default_stream_comment #SmartZoneOCR
        internal static string SmartZoneOcrDefaultStream {
            get { return @"<SmartZoneOCR Version=""3"" xmlns=""http://www.Drarivan.com/SmartZoneOCR"">
                             <Process MinimumCharacterConfidence=""0"" RejectionCharacter=""~tilde;"" AreaLeft=""0"" AreaTop=""0"" AreaWidth=""0"" AreaHeight=""0"">
                                 <FieldType CurrentType=""GeneralText"">
                                     <RegularExpressionCaseInsensitivity Value=""false"" />
                                 </FieldType>
                             </Process>
                             <CharacterSet KnownSet=""255"" Language=""WesternEuropean""/>
                         <Segmentation SplitOverlappingChars=""true"" SplitMergedChars=""true"" DetectSpaces=""true"" MultipleTextLines=""true"" MaximumBlobSize=""0"" MinimumTextLineHeight=""8""/>
                         </SmartZoneOCR>";
            }
        }

        #region Internal Fields

        /// <summary>
        /// The FormFix instance for this component
        /// </summary>
        internal FormFix FormFix { get; private set; }

        /// <summary>
        /// Gets a DropOutProcessor from the appropriate ConcurrentBag.
        /// </summary>
        /// !border_start gradient:mustard,orange
        /// <listheader>
        /// <term>Details</term>
        /// <description>Our current implementation is to never allocation additional components if our ComponentStack is empty.
        /// The reason for this is that FormFix Already dynamically allocates thread resources.</description>
        /// </listheader>
        /// !border_end
        /// <returns></returns>
        internal DropOutProcessor GetDropOutProcessor() {
            // Pop returns null both when the pool is empty and when it yields one of the null
            // placeholders seeded at start, so either way a fresh processor is built here.
            DropOutProcessor processor = dropOutProcessors.Pop ();
            if (processor == null) {
                processor = new DropOutProcessor (FormFix);
            }

            return processor;
        }

        /// <summary>
        /// Releases a DropOutProcessor to the appropriate ConcurrentBag.
        /// </summary>
        /// <param name="dropOutProcessor">DropOutProcessor to release.</param>
        /// !border_start gradient:mustard,orange
        /// <listheader>
        /// <term>Details</term>
        /// <description>Releasing a DropOutProcessor back to the queue should be done as soon as the code is done with the component.
        /// Ideally, the ReleaseDropOutProcessor() call should be added to every code path. Additionally, it should be called after 
        /// any exceptions have been thrown or any return statements. This extra precaution will ensure that no deadlocks occur.
        /// For example:
        /// 
        ///Drarivan.FormFixSdk.DropOutProcessor processor = GetDropOutProcessor();
        ///try {
        ///    processor.Train(trainingFile);
        ///}
        ///catch (FormFixException fex) {
        ///} finally {
        ///    //Don't forget to release!
        ///    manager.ReleaseDropOutProcessor(processor);
        ///}
        /// </description>
        /// </listheader>
        /// !border_end
        internal void ReleaseDropOutProcessor(DropOutProcessor dropOutProcessor) {
            // The caller must hand back the same instance in a finally block, or the pool loses
            // it.
            dropOutProcessors.Push(dropOutProcessor);
        }

        /// <summary>
        /// Gets a OmrProcessor from the appropriate ConcurrentBag.
        /// </summary>
        /// !border_start gradient:mustard,orange
        /// <listheader>
        /// <term>Details</term>
        /// <description>Our current implementation is to never allocation additional components if our ComponentStack is empty.
        /// The reason for this is that FormFix Already dynamically allocates thread resources.</description>
        /// </listheader>
        /// !border_end
        /// <returns></returns>
        internal OmrProcessor GetOmrProcessor() {
            OmrProcessor processor = omrProcessors.Pop ();
            if (processor == null) {
                processor = new OmrProcessor (FormFix);
            }

            return processor;
        }

        /// <summary>
        /// Releases a OmrProcessor to the appropriate ConcurrentBag.
        /// </summary>
        /// <param name="omrProcessor">OmrProcessor to release.</param>
        /// !border_start gradient:mustard,orange
        /// <listheader>
        /// <term>Details</term>
        /// <description>Releasing a OmrProcessor back to the queue should be done as soon as the code is done with the component.
        /// Ideally, the ReleaseOmrProcessor() call should be added to every code path. Additionally, it should be called after 
        /// any exceptions have been thrown or any return statements. This extra precaution will ensure that no deadlocks occur.</description>
        /// </listheader>
        /// !border_end
        internal void ReleaseOmrProcessor(OmrProcessor omrProcessor) {
            omrProcessors.Push(omrProcessor);
        }

        /// <summary>
        /// Gets a FieldTypeClassificationProcessor from the appropriate list.
        /// </summary>
        internal FieldTypeClassificationProcessor GetFieldTypeProcessor()
        {
            // Callers must check for null: on a 32-bit process an empty slot is returned as null
            // rather than a new processor.
            FieldTypeClassificationProcessor processor = fieldTypeProcessors.Pop();

            // a new processor requires 64 bit; on 32 bit null is returned
            if (processor == null && IntPtr.Size == 8)
            {
                processor = new FieldTypeClassificationProcessor(FormFix);
            }

            return processor;
        }

        /// <summary>
        /// Releases a FieldTypeClassificationProcessor to the appropriate list.
        /// </summary>
        /// <param name="fieldTypeClassificationProcessor">FieldTypeClassificationProcessor to release.</param> 
        internal void ReleaseFieldTypeProcessor(FieldTypeClassificationProcessor fieldTypeClassificationProcessor) {
            fieldTypeProcessors.Push(fieldTypeClassificationProcessor);
        }

        /// <summary>
        /// Gets a ScanFix component.
        /// </summary>
        /// <returns></returns>
        /// !border_start gradient:mustard,orange
        /// <listheader>
        /// <term>Details</term>
        /// <description></description>
        /// </listheader>
        /// !border_end
        internal ScanFix GetScanFix() {
            // A pooled ScanFix is already licensed; only a newly created one goes through the
            // licensing steps below.
            ScanFix scanFix = scanFixs.Pop();
            if (scanFix == null) {
                ScanFix newScanFix = null;
                try {
                    newScanFix = new ScanFix();
                    // The name and key are applied together or not at all; the OEM key goes in
                    // last and only after both.
                    if (licenseKeychain.ScanFix.SolutionNameSet && licenseKeychain.ScanFix.SolutionKeySet) {
                        newScanFix.Licensing.SetSolutionName(licenseKeychain.ScanFix.SolutionName);
                        newScanFix.Licensing.SetSolutionKey(licenseKeychain.ScanFix.Code1, licenseKeychain.ScanFix.Code2,
                            licenseKeychain.ScanFix.Code3, licenseKeychain.ScanFix.Code4);
                        if (licenseKeychain.ScanFix.OemLicenseKeySet) {
                            newScanFix.Licensing.SetOEMLicenseKey(licenseKeychain.ScanFix.OEMLicenseKey);
                        }
                    }

                    if (windowlessMode) {
                        newScanFix.Licensing.EvaluationMode = ScanFixXpressSdk.EvaluationChoice.Full;
                    }

                    // Ownership moves to the caller; clearing the local stops the finally block
                    // from disposing the returned engine.
                    scanFix = newScanFix;
                    newScanFix = null;
                } catch {
                    // The slot goes back empty, so that a failed start does not leave the pool short.
                    scanFixs.Push(null);
                    throw;
                } finally {
                    // Reached with a non-null value only if licensing threw, so a half-set-up
                    // engine is disposed instead of leaking.
                    if (newScanFix != null) {
                        newScanFix.Dispose();
                    }
                }
            }

            // Runs on every hand-out, pooled or new, so debug settings apply even to reused
            // engines.
            debugOptions.ConfigureScanFix(scanFix);

            return scanFix;
        }

        /// <summary>
        /// Releases a ScanFix component.
        /// </summary>
        /// <param name="scanFix">ScanFix component to release. </param>
        internal void ReleaseScanFix(ScanFix scanFix) {
            scanFixs.Push(scanFix);
        }

        /// <summary>
        /// Gets a SmartZone ICR component.
        /// </summary>
        /// <returns></returns>
        /// !border_start gradient:mustard,orange
        /// <listheader>
        /// <term>Details</term>
        /// <description></description>
        /// </listheader>
        /// !border_end
        internal SmartZoneICR GetSmartZoneIcr()
        {
            // Same create-license-handoff pattern as GetScanFix; a failure while licensing
            // disposes the new engine and rethrows.
            SmartZoneICR smartZoneIcr = smartZoneIcrs.Pop();
            if (smartZoneIcr == null) {
                SmartZoneICR newSmartZoneIcr = null;
                try {
                    newSmartZoneIcr = new SmartZoneICR();
                    if (licenseKeychain.SmartZoneIcr.SolutionNameSet && licenseKeychain.SmartZoneIcr.SolutionKeySet) {
                        newSmartZoneIcr.Licensing.SetSolutionName(licenseKeychain.SmartZoneIcr.SolutionName);
                        newSmartZoneIcr.Licensing.SetSolutionKey(licenseKeychain.SmartZoneIcr.Code1, licenseKeychain.SmartZoneIcr.Code2,
                            licenseKeychain.SmartZoneIcr.Code3, licenseKeychain.SmartZoneIcr.Code4);
                        if (licenseKeychain.SmartZoneIcr.OemLicenseKeySet) {
                            newSmartZoneIcr.Licensing.SetOEMLicenseKey(licenseKeychain.SmartZoneIcr.OEMLicenseKey);
                        }
                    }

                    if (windowlessMode) {
                        newSmartZoneIcr.Licensing.EvaluationMode = SmartZoneICRSdk.EvaluationMode.Full;
                    }

                    smartZoneIcr = newSmartZoneIcr;
                    newSmartZoneIcr = null;
                } catch {
                    // The slot goes back empty, so that a failed start does not leave the pool short.
                    smartZoneIcrs.Push(null);
                    throw;
                } finally {
                    if (newSmartZoneIcr != null) {
                        newSmartZoneIcr.Dispose();
                    }
                }
            }

            // Applied on each hand-out, so settings a previous user changed are set again.
            debugOptions.ConfigureSmartZoneIcr(smartZoneIcr);

            return smartZoneIcr;
        }

        /// !default_stream_sample #SmartZoneICR


        /// <summary>
        /// Releases a SmartZone ICR component.
        /// </summary>
        /// <param name="smartZoneIcr">SmartZone ICR component to release.</param>
        internal void ReleaseSmartZoneIcr(SmartZoneICR smartZoneIcr) {
            smartZoneIcrs.Push(smartZoneIcr);
        }

        /// <summary>
        /// Gets a SmartZone OCR component.
        /// </summary>
        /// <returns></returns>
        /// !border_start gradient:mustard,orange
        /// <listheader>
        /// <term>Details</term>
        /// <description></description>
        /// </listheader>
        /// !border_end
        internal SmartZoneOCR GetSmartZoneOcr() {
            // Same create-license-handoff pattern as GetScanFix.
            SmartZoneOCR smartZoneOcr = smartZoneOcrs.Pop();
            if (smartZoneOcr == null) {
                SmartZoneOCR newSmartZoneOcr = null;
                try {
                    newSmartZoneOcr = new SmartZoneOCR();
                    if (licenseKeychain.SmartZoneOcr.SolutionNameSet && licenseKeychain.SmartZoneOcr.SolutionKeySet) {
                        newSmartZoneOcr.Licensing.SetSolutionName(licenseKeychain.SmartZoneOcr.SolutionName);
                        newSmartZoneOcr.Licensing.SetSolutionKey(licenseKeychain.SmartZoneOcr.Code1, licenseKeychain.SmartZoneOcr.Code2,
                            licenseKeychain.SmartZoneOcr.Code3, licenseKeychain.SmartZoneOcr.Code4);
                        if (licenseKeychain.SmartZoneOcr.OemLicenseKeySet) {
                            newSmartZoneOcr.Licensing.SetOEMLicenseKey(licenseKeychain.SmartZoneOcr.OEMLicenseKey);
                        }
                    }

                    if (windowlessMode) {
                        newSmartZoneOcr.Licensing.EvaluationMode = SmartZoneOCRSdk.EvaluationMode.Full;
                    }

                    smartZoneOcr = newSmartZoneOcr;
                    newSmartZoneOcr = null;
                } catch {
                    // The slot goes back empty, so that a failed start does not leave the pool short.
                    smartZoneOcrs.Push(null);
                    throw;
                } finally {
                    if (newSmartZoneOcr != null) {
                        newSmartZoneOcr.Dispose();
                    }
                }
            }

            debugOptions.ConfigureSmartZoneOcr(smartZoneOcr);

            return smartZoneOcr;
        }

        /// !default_stream_sample #SmartZoneOCR


        /// <summary>
        /// Releases a SmartZone OCR component.
        /// </summary>
        /// <param name="smartZoneOcr">SmartZone OCR component to release.</param>
        internal void ReleaseSmartZoneOcr(SmartZoneOCR smartZoneOcr) {
            smartZoneOcrs.Push(smartZoneOcr);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs once; the flag is set first so a second call or the finalizer after Dispose does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (_disposed) {
                return;
            }

            _disposed = true;

            if (disposing) {
                if (fieldTypeProcessors != null) {
                    // Only engines currently in the pools are disposed; ones still held by callers
                    // are not reached here.
                    foreach (FieldTypeClassificationProcessor processor in fieldTypeProcessors) {
                        if (processor != null) {
                            if (processor != null) {
                                processor.Dispose();
                            }
                        }
                    }
                }
                if (omrProcessors != null) {
                    foreach (OmrProcessor processor in omrProcessors) {
                        if(processor != null) {
                            processor.Dispose ();
                        }
                    }
                }

                if (dropOutProcessors != null) {
                    foreach (DropOutProcessor processor in dropOutProcessors) {
                        if(processor != null) {
                            processor.Dispose ();
                        }
                    }
                }

                if (smartZoneIcrs != null) {
                    foreach (SmartZoneICR icr in smartZoneIcrs) {
                        if(icr != null) {
                            icr.Dispose ();
                        }
                    }
                }

                if (smartZoneOcrs != null) {
                    foreach (SmartZoneOCR ocr in smartZoneOcrs) {
                        if(ocr != null) {
                            ocr.Dispose ();
                        }
                    }
                }

                if (scanFixs != null) {
                    foreach (ScanFix scanFix in scanFixs) {
                        if(scanFix != null) {
                            scanFix.Dispose ();
                        }
                    }
                }

                if (FormFix != null) {
                    // FormFix is freed after the processors built on it.
                    FormFix.Dispose();
                }
            }
        }

        /// <summary>
        /// Initializes back-end components.
        /// </summary>
        private void Initialize() {
            debugOptions.ConfigureFormFix(FormFix);

            if (licenseKeychain.FormFix.SolutionKeySet && licenseKeychain.FormFix.SolutionNameSet) {
                FormFix.Licensing.SetSolutionName(licenseKeychain.FormFix.SolutionName);
                FormFix.Licensing.SetSolutionKey(licenseKeychain.FormFix.Code1, licenseKeychain.FormFix.Code2,
                    licenseKeychain.FormFix.Code3, licenseKeychain.FormFix.Code4);

                if (licenseKeychain.FormFix.OemLicenseKeySet) {
                    FormFix.Licensing.SetOEMLicenseKey(licenseKeychain.FormFix.OEMLicenseKey);
                }
            }

            if (windowlessMode) {
                FormFix.Licensing.EvaluationMode = FormFixSdk.EvaluationMode.Full;
            }

            #region Prefill resource bags
            // Seeds each pool with one null per processor; a null taken out means create on
            // demand, so no engine is built until first needed. With 8 processors each pool starts
            // with 8 nulls.
            var processorCount = Environment.ProcessorCount;
            for (int q = 0; q < processorCount; q++) {
                fieldTypeProcessors.Push(null);
                scanFixs.Push(null);
                smartZoneOcrs.Push(null);
                smartZoneIcrs.Push(null);
                dropOutProcessors.Push(null);
                omrProcessors.Push(null);
            }
            #endregion
        }
        #endregion
    }
}
