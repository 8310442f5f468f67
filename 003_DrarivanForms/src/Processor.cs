/*
 * Runs filled form images through optional enhancement, required template identification, optional
 * alignment and per-field processing, and returns a FormResult with timings, identification
 * details and field results. Constructors either take a caller's form set or open one from a file.
 * Initialize then links an identification processor to that set. It creates one form model per
 * form definition and hooks handlers that read and write checksums, data items and template images
 * on the form set. ProcessImage drives the pipeline and reports progress through a cancelable
 * event. At the end it writes changed definitions and the form set back, but only when saving was
 * allowed and a write handler marked the set modified.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Threading;
namespace Drarivan.Forms
{
    public enum ErrorLevel
    {
        None,
        Production,
        Development,
        Detailed
    }
    /// <summary>
    /// Orientations for which identification confidences are reported. AllFormComparisons always
    /// lists NoRotation; it lists the other orientations only when the identification result says
    /// that rotation was compared.
    /// </summary>
    public enum IdentificationOrientation
    {
        NoRotation,
        Rotate90,
        Rotate180,
        Rotate270
    }
    /// <summary>
    /// Public identification outcome. ConvertIdentificationResult maps the engine's Success to
    /// MatchFound, Ambiguous to MultipleMatchesFound, and every other engine state to NoMatchFound.
    /// Only MatchFound leads ProcessImage on to field processing.
    /// </summary>
    public enum IdentificationState
    {
        MatchFound,
        NoMatchFound,
        MultipleMatchesFound
    }
    public class Processor : IDisposable
    {
        #region private fields
        private bool _disposed = false;
        /// <summary>
        /// Milliseconds between progress reports. The parallel path polls at this period. The
        /// serial path reports after a field only when more than this has passed since the last
        /// report, or when the last field is done.
        /// </summary>
        private const int ProcessImageProgressChangedMinimumPeriod = 500;
        /// <summary>
        /// Created only by the file-name constructors and null otherwise, so ProcessImage
        /// configures debug options on it, and Dispose releases it, only in that case.
        /// </summary>
        private readonly Drarivan.FormDirectorSdk.FormDirector formDirector;
        private readonly Drarivan.FormDirectorSdk.FormSet formSet;
        /// <summary>
        /// True when this instance created the form set from a file. Dispose releases the form set
        /// only then, leaving a caller-supplied set to its owner.
        /// </summary>
        private readonly bool ownFormSet;
        /// <summary>
        /// The form-set constructors leave this false, so TrySaveFormSet never writes a
        /// caller-supplied set. The two-argument file constructor passes true.
        /// </summary>
        private readonly bool allowSavingFormSet;
        /// <summary>
        /// After Initialize this holds one form model per form definition, and its events call back
        /// into the handlers below.
        /// </summary>
        private readonly Drarivan.FormFixSdk.IdentificationProcessor identificationProcessor;
        /// <summary>
        /// Built from the license keychain and DebugOptions. It supplies the engine instance used
        /// by identification, form models, enhancement and field processing.
        /// </summary>
        private readonly ComponentManager componentManager;
        #endregion

        #region constructor and destructor
        /// <summary>
        /// Wraps a form set the caller has already loaded and keeps owning. Saving stays disabled
        /// because allowSavingFormSet keeps its default of false. Null arguments throw before any
        /// component is created.
        /// </summary>
        public Processor(Drarivan.FormDirectorSdk.FormSet formSet, LicenseKeychain licenseKeychain)
        {
            if (formSet == null)
            {
                throw new ArgumentNullException("formSet");
            }
            if (licenseKeychain == null)
            {
                throw new ArgumentNullException("licenseKeychain");
            }

            this.formSet = formSet;
            this.ownFormSet = false;
            // DebugOptions must exist before the component manager, which receives the same
            // instance. Initialize must run last because it needs both the identification
            // processor and the engine.
            DebugOptions = new DebugOptions();
            componentManager = new ComponentManager(licenseKeychain, DebugOptions);
            this.identificationProcessor = new Drarivan.FormFixSdk.IdentificationProcessor(componentManager.FormFix);
            Initialize();
        }       

        /// <summary>
        /// Same as the two-argument form-set constructor, except that windowless is forwarded to
        /// the component manager.
        /// </summary>
        public Processor(Drarivan.FormDirectorSdk.FormSet formSet, LicenseKeychain licenseKeychain, bool windowless)
        {
            if (formSet == null)
            {
                throw new ArgumentNullException("formSet");
            }
            if (licenseKeychain == null)
            {
                throw new ArgumentNullException("licenseKeychain");
            }
            
            this.formSet = formSet;
            this.ownFormSet = false;
            DebugOptions = new DebugOptions();
            componentManager = new ComponentManager(licenseKeychain, DebugOptions, windowless);
            this.identificationProcessor = new Drarivan.FormFixSdk.IdentificationProcessor(componentManager.FormFix);
            Initialize();
        }

        /// <summary>
        /// Opens the form set file with saving allowed, so data items the identification engine
        /// writes during processing can be persisted back.
        /// </summary>
        public Processor(string formSetFileName, LicenseKeychain licenseKeychain)
            : this(formSetFileName, licenseKeychain, true)
        {
        }

        /// <summary>
        /// Creates its own director and file-backed form set, reads the set, then reads every form
        /// definition it lists before building components. This lets Initialize and the form-model
        /// handlers reach each definition's data items and template images.
        /// </summary>
        public Processor(string formSetFileName, LicenseKeychain licenseKeychain, bool allowSavingFormSet)
        {
            if (formSetFileName == null)
            {
                throw new ArgumentNullException("formSetFileName");
            }
            if (licenseKeychain == null)
            {
                throw new ArgumentNullException("licenseKeychain");
            }

            this.formDirector = new Drarivan.FormDirectorSdk.FormDirector();
            this.formSet = new Drarivan.FormDirectorSdk.FormSetFile(this.formDirector);
            ((Drarivan.FormDirectorSdk.FormSetFile)this.formSet).Filename = formSetFileName;
            this.ownFormSet = true;
            this.allowSavingFormSet = allowSavingFormSet;
            this.formSet.Read();
            try
            {
                // Load the form definitions for future use
                foreach (Drarivan.FormDirectorSdk.FormDefinition formDefinition in this.formSet.FormDefinitions)
                {
                    formDefinition.Read();
                }
            }
            catch (FileNotFoundException)
            {
                throw;
            }
            DebugOptions = new DebugOptions();
            componentManager = new ComponentManager(licenseKeychain, DebugOptions);
            this.identificationProcessor = new Drarivan.FormFixSdk.IdentificationProcessor(componentManager.FormFix);
            Initialize();
        }

        /// <summary>
        /// Same as the three-argument file constructor, with windowless forwarded to the component
        /// manager.
        /// </summary>
        public Processor(string formSetFileName, LicenseKeychain licenseKeychain, bool allowSavingFormSet, bool windowless)
        {
            if (formSetFileName == null)
            {
                throw new ArgumentNullException("formSetFileName");
            }
            if (licenseKeychain == null)
            {
                throw new ArgumentNullException("licenseKeychain");
            }

            this.formDirector = new Drarivan.FormDirectorSdk.FormDirector();
            this.formSet = new Drarivan.FormDirectorSdk.FormSetFile(this.formDirector);
            ((Drarivan.FormDirectorSdk.FormSetFile)this.formSet).Filename = formSetFileName;
            this.ownFormSet = true;
            this.allowSavingFormSet = allowSavingFormSet;
            this.formSet.Read();
            try
            {
                // Load the form definitions for future use
                foreach (Drarivan.FormDirectorSdk.FormDefinition formDefinition in this.formSet.FormDefinitions)
                {
                    formDefinition.Read();
                }
            }
            catch (FileNotFoundException)
            {
                throw;
            }
            DebugOptions = new DebugOptions();
            componentManager = new ComponentManager(licenseKeychain, DebugOptions, windowless);
            this.identificationProcessor = new Drarivan.FormFixSdk.IdentificationProcessor(componentManager.FormFix);
            Initialize();
        }

        /// <summary>
        /// Runs only when Dispose was not called. With disposing false it releases nothing and only
        /// marks the instance disposed.
        /// </summary>
        ~Processor()
        {
            Dispose(false);
        }
        #endregion


        #region public properties and events
        /// <summary>
        /// Raised only on the thread that called ProcessImage, even during parallel field
        /// processing, where that thread polls for progress. A handler sets Cancel on the event
        /// args to stop processing.
        /// </summary>
        public event EventHandler<ProcessImageProgressChangedEventArgs> ProcessImageProgressChanged;

        /// <summary>
        /// When true and identification succeeds, ProcessImage aligns the form image, stores a
        /// bitmap of it in the result's AlignedImage and records the alignment time.
        /// </summary>
        public bool OutputAlignedFormImage { get; set; }
        /// <summary>
        /// Set by the write-data-item handlers whenever the identification engine stores data, and
        /// cleared at the end of Initialize. TrySaveFormSet writes only while it is true.
        /// </summary>
        public bool FormSetModified { get; private set; }

        /// <summary>
        /// Created once per constructor and shared with the component manager. ProcessImage applies
        /// it to the engine, and to the director when one exists, at the start of every call, so
        /// changes take effect on the next image.
        /// </summary>
        public DebugOptions DebugOptions
        {
            get;
            private set;
        }

        /// <summary>
        /// When true, the image used for identification is handed to the result instead of being
        /// disposed; that is the enhanced image if enhancement ran. Disposing it is then left to
        /// the caller.
        /// </summary>
        public bool OutputIdentificationInputImage { get; set; }
        /// <summary>
        /// Forwarded to the field processor for every field.
        /// </summary>
        public bool OutputIntermediateFieldImages { get; set; }

        /// <summary>
        /// When true, the result also lists a confidence for every form model in every compared
        /// orientation.
        /// </summary>
        public bool OutputAllFormComparisons
        {
            get;
            set;
        }

        #endregion

        #region methods
        /// <summary>
        /// Processes fields one after another on the calling thread.
        /// </summary>
        public virtual FormResult ProcessImage(System.Drawing.Image filledFormImage)
        {
            return this.ProcessImage(filledFormImage, false);
        }

        /// <summary>
        /// Processes fields concurrently on pool threads while the calling thread keeps raising
        /// progress. Field results then arrive in the order fields finished, not in definition
        /// order.
        /// </summary>
        public virtual FormResult ProcessImageParallel(System.Drawing.Image filledFormImage)
        {
            return this.ProcessImage(filledFormImage, true);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Order matters here. Enhancement can replace the image before identification, and
        /// identification must produce a match before field processing. The engine images are
        /// disposed only after alignment and field processing have used them.
        /// </summary>
        protected virtual FormResult ProcessImage(System.Drawing.Image filledFormImage, bool useParallel)
        {
            if (filledFormImage == null)
            {
                throw new ArgumentNullException("filledFormImage");
            }
            if (formSet == null)
            {
                throw new InvalidOperationException("The Processor object is in an invalid state, it does not have a FormSet.");
            }

            // Debug settings are applied on every call, so edits to DebugOptions between images
            // are picked up.
            DebugOptions.ConfigureFormFix(componentManager.FormFix);
            if (formDirector != null)
            {
                DebugOptions.ConfigureFormDirector(this.formDirector);
            }

            var processImageStopwatch = Stopwatch.StartNew();
            var formResult = new FormResult();

            var image = filledFormImage;

            // Enhancement runs only when the form set holds an operation of this type, and that
            // operation's content drives the enhancer. The returned image can be a different
            // object from the input and is what identification uses.
            var enhancementIndex = formSet.Operations.GetIndexOfType("ScanFix/Enhancement");
            if (enhancementIndex >= 0)
            {
                TimeSpan enhancementTime;
                var enhancementProcessor = new EnhancementProcessor(componentManager);
                image = enhancementProcessor.EnhanceImage(filledFormImage, this.formSet.Operations[enhancementIndex].Content, out enhancementTime);
                formResult.Timing.EnhancementTime = enhancementTime;
            }

            Drarivan.FormFixSdk.FormImage formFixFormImage;
            Drarivan.FormFixSdk.FormImage formFixAlignedFormImage = null;
            Drarivan.FormFixSdk.IdentificationResult formFixIdResult;
            // Empty identification content leaves nothing to identify with, so that case throws
            // NotSupportedException below.
            if (formSet.Identification.Content.Length > 0)
            {
                TimeSpan identificationTime;
                try
                {
                    IdentifyForm(image, out formFixFormImage, out identificationTime, out formFixIdResult);
                }
                catch (FormatException ex)
                {
                    // IdentifyForm throws FormatException for any image that is not one bit per
                    // pixel. The rethrow keeps that message and adds advice about binarizing
                    // through enhancements.
                    throw new InvalidOperationException(ex.Message + " If an image that is not bitonal is to be processed, either the image should be binarized through enhancements or a different means of image identification should be used.", ex);
                }
                formResult.Timing.IdentificationTime = identificationTime;

                formResult.IdentificationResult = ConvertIdentificationResult(formFixIdResult, this.OutputAllFormComparisons);

                // Alignment uses the registration result of a successful identification. Ambiguous
                // or failed identification produces no aligned image.
                if (OutputAlignedFormImage && formFixIdResult.State == Drarivan.FormFixSdk.IdentificationState.Success)
                {
                    TimeSpan alignmentTime;
                    AlignImage(formFixIdResult, formFixFormImage, out formFixAlignedFormImage, out alignmentTime);
                    // The result keeps this bitmap, while the engine's aligned image is disposed
                    // before returning.
                    formResult.AlignedImage = formFixAlignedFormImage.ToBitmap(false);
                    formResult.Timing.AlignmentTime = alignmentTime;
                }
            }
            else
            {
                // support for processing a FormSet without an Identification operation is not implemented
                throw new NotSupportedException("Support for processing a FormSet without an Identification operation is not implemented.");
            }

            // Decides who owns the identification image. It is kept for the caller when requested;
            // otherwise an enhanced image is disposed here, but the caller's own input image is
            // never disposed.
            if (OutputIdentificationInputImage)
            {
                formResult.IdentificationInputImage = image;
            }
            else if (!ReferenceEquals(image, filledFormImage))
            {
                image.Dispose();
            }

            // Process each field of the form
            if (formResult.IdentificationResult.State == IdentificationState.MatchFound && !formResult.Canceled)
            {
                // The matched form definition is the one Initialize stored as the form model's
                // UserTag, recovered by ConvertIdentificationResult.
                Drarivan.FormDirectorSdk.FormDefinition formDefinition = formResult.IdentificationResult.BestMatch.Form;
                var fieldProcessor = new FieldProcessor(componentManager);

                // Progress is counted in units: three per field plus three for the work before
                // fields, and those three count as already done. With 4 fields there are 15 units
                // and 3 are done, so the first report is 100*3/15 = 20%, and each field adds 20%.
                // With no fields it is 3 of 3, reported as 100%.
                int numberOfOperations = (formDefinition.Fields.Count + 1) * 3;
                int operationsCompleted = 3;
                int percentageComplete = 100 * operationsCompleted / numberOfOperations;
                // A handler can cancel here before any field runs, in which case FieldResults
                // stays empty.
                bool cancel = OnProcessImageProgressChanged(percentageComplete);

                if (cancel)
                {
                    formResult.Canceled = true;
                }
                else if (useParallel)
                {
                    ProcessFieldsParallel(fieldProcessor, formDefinition, formFixFormImage, formFixIdResult, formResult, numberOfOperations, operationsCompleted);
                }
                else
                {
                    ProcessFieldsSerially(fieldProcessor, formDefinition, formFixFormImage, formFixIdResult, formResult, numberOfOperations, operationsCompleted);
                }
            }
            else
            {
                // Without a clear match there is no field work, so progress jumps straight to
                // 100%. A cancel at this point only sets the flag.
                var cancel = OnProcessImageProgressChanged(100);
                if (cancel)
                {
                    formResult.Canceled = true;
                }
            }

            // ElapsedTime covers enhancement through field processing, but not the save and
            // disposal that follow.
            processImageStopwatch.Stop();
            formResult.Timing.ElapsedTime = processImageStopwatch.Elapsed;

            // Saving runs whether or not processing was canceled or matched, because it depends
            // only on whether a write handler ran.
            this.TrySaveFormSet();

            // The engine images are released only now, after alignment and field processing have
            // finished with them.
            if (formFixFormImage != null)
            {
                formFixFormImage.Dispose();
            }

            if (formFixAlignedFormImage != null)
            {
                formFixAlignedFormImage.Dispose();
            }

            return formResult;
        }

        /// <summary>
        /// Releases, in order, the identification processor holding the form models, the component
        /// manager, the director, and the form set only when owned. The _disposed flag makes
        /// repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Dispose of all resources that may have been allocated.
                    if (this.identificationProcessor != null)
                    {
                        this.identificationProcessor.Dispose();
                    }
                    if (componentManager != null)
                    {
                        componentManager.Dispose();
                    }
                    if (this.formDirector != null)
                    {
                        formDirector.Dispose();
                    }
                    if (this.ownFormSet && this.formSet != null)
                    {
                        this.formSet.Dispose();
                    }
                }
                this._disposed = true;
            }
        }

        #endregion

        #region private methods
        /// <summary>
        /// All handlers share one event-args object, so the returned Cancel is whatever value it
        /// holds after the last handler has run. With no subscribers, processing is never canceled.
        /// </summary>
        protected bool OnProcessImageProgressChanged(int progressPercentage)
        {
            if (ProcessImageProgressChanged != null)
            {
                var eventArgs = new ProcessImageProgressChangedEventArgs(progressPercentage);
                ProcessImageProgressChanged(this, eventArgs);
                return eventArgs.Cancel;
            }

            return false;
        }

        /// <summary>
        /// Form models and handlers are set up only for a form set whose identification type
        /// matches this identifier; for any other type nothing is loaded here.
        /// </summary>
        private void Initialize()
        {
            if (formSet.Identification.Type == "FormFix/Identification")
            {
                // Handlers are attached before the stream is read, so any checksum or data-item
                // request raised while reading reaches the form set.
                identificationProcessor.ReadChecksum += new Drarivan.FormFixSdk.ReadChecksumEventHandler(this.FormIdReadChecksum);
                identificationProcessor.ReadDataItem += new Drarivan.FormFixSdk.DataItemEventHandler(this.FormIdReadDataItem);
                identificationProcessor.WriteDataItem += new Drarivan.FormFixSdk.DataItemEventHandler(this.FormIdWriteDataItem);
                try
                {
                    // Read the identification file
                    identificationProcessor.ReadFromStream(formSet.Identification.Content);
                }
                catch (Drarivan.FormFixSdk.FormFixException ex)
                {
                    // Wraps the engine's exception, so construction fails with FormatException
                    // when the stored content cannot be read as an identification stream.
                    throw new FormatException("The FormSet's Identification property indicated that it represented a FormFix IdentificationProcessor stream, but it's Content value could not be read by a FormFix IdentificationProcessor.", ex);
                }

                // limit the maximum number of identification best matches that will be maintained
                identificationProcessor.MaximumIdentificationBestMatches = 10;

                // Populate/refresh form models
                for (var iCurrentForm = 0; iCurrentForm < formSet.FormDefinitions.Count; iCurrentForm++)
                {
                    // Each model carries its form definition in UserTag. The form-model handlers
                    // and ConvertIdentificationResult recover the definition from there.
                    var formModel = new Drarivan.FormFixSdk.FormModel(componentManager.FormFix);
                    formModel.UserTag = formSet.FormDefinitions[iCurrentForm];
                    formModel.Name = formSet.FormDefinitions[iCurrentForm].Name;
                    formModel.ReadDataItem += new Drarivan.FormFixSdk.DataItemEventHandler(this.FormModelReadDataItem);
                    formModel.ReadFormImage += new Drarivan.FormFixSdk.ReadFormImageEventHandler(this.FormModelReadFormImage);
                    formModel.ReadChecksum += new Drarivan.FormFixSdk.ReadChecksumEventHandler(this.FormModelReadChecksum);
                    formModel.WriteDataItem += new Drarivan.FormFixSdk.DataItemEventHandler(this.FormModelWriteDataItem);
                    identificationProcessor.FormModels.Add(formModel);
                }
            }

            // Clears any modification flagged by write handlers during setup, so only writes made
            // while processing images lead TrySaveFormSet to save.
            this.FormSetModified = false;
        }

        /// <summary>
        /// Requires a one-bit-per-pixel image, which is cast to Bitmap and converted into an engine
        /// image. The out image goes back to ProcessImage, which disposes it after field
        /// processing. Only the Identify call is timed.
        /// </summary>
        private void IdentifyForm(System.Drawing.Image unknownImage, out Drarivan.FormFixSdk.FormImage formImage, out TimeSpan identificationTime, out Drarivan.FormFixSdk.IdentificationResult formFixIdResult)
        {
            if (unknownImage.PixelFormat != System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
            {
                throw new FormatException("Identification with FormFix requires bitonal image.");
            }

            formImage = Drarivan.FormFixSdk.FormImage.FromBitmap((System.Drawing.Bitmap)unknownImage, componentManager.FormFix);

            var identificationStopwatch = new Stopwatch();
            identificationStopwatch.Start();
            formFixIdResult = identificationProcessor.Identify(formImage);
            identificationStopwatch.Stop();

            identificationTime = identificationStopwatch.Elapsed;
        }

        private void ProcessFieldsParallel(FieldProcessor fieldProcessor, Drarivan.FormDirectorSdk.FormDefinition formDefinition, Drarivan.FormFixSdk.FormImage formFixFormImage, Drarivan.FormFixSdk.IdentificationResult formFixIdResult, FormResult formResult, int numberOfOperations, int operationsCompleted)
        {
            // totalFieldTime and operationsCompleted are shared with the worker delegates and
            // updated with Interlocked. previousOperationsCompleted belongs to the calling thread
            // and limits reports to moments when progress has advanced.
            long totalFieldTime = 0;
            var previousOperationsCompleted = operationsCompleted;
            var fieldResults = new BlockingCollection<FieldResult>();
            // Parallel.For runs inside a separate task so the calling thread stays free to poll
            // and raise progress events; those events therefore never fire on worker threads.
            var fieldTask = Task.Factory.StartNew(() =>
                {
                    Parallel.For(0, formDefinition.Fields.Count, fieldIndex =>
                    {
                        var field = formDefinition.Fields[fieldIndex];

                        var fieldStopWatch = Stopwatch.StartNew();
                        var fieldResult = fieldProcessor.ProcessField(field, formFixFormImage, formFixIdResult, formResult, OutputIntermediateFieldImages);
                        fieldStopWatch.Stop();
                        // Per-field milliseconds are summed across threads, so TotalFieldsTime can
                        // exceed the wall-clock time of the parallel run.
                        Interlocked.Add(ref totalFieldTime, fieldStopWatch.ElapsedMilliseconds);

                        // BlockingCollection accepts concurrent adds from the workers and keeps
                        // items in the order the fields finished.
                        fieldResults.Add(fieldResult);

                        Interlocked.Add(ref operationsCompleted, 3);
                    });
                });

            // Wait with a timeout returns false while work remains, giving one progress check
            // every 500 ms. The loop ends when the task completes or a cancel is set.
            while (!fieldTask.Wait(ProcessImageProgressChangedMinimumPeriod) && !formResult.Canceled)
            {
                if (operationsCompleted > previousOperationsCompleted)
                {
                    previousOperationsCompleted = operationsCompleted;
                    var percentageComplete = 100 * previousOperationsCompleted / numberOfOperations;
                    var cancel = OnProcessImageProgressChanged(percentageComplete);
                    if (cancel)
                    {
                        formResult.Canceled = true;
                        // Cancelling does not stop the workers: every field still runs, and its
                        // result is still collected below.
                        break;
                    }
                }
            }

            // Waits for every field to finish, including after a cancel. Any field failure
            // surfaces here wrapped in an AggregateException.
            fieldTask.Wait();
            // All adds are finished once the task completes, so this enumeration sees every field
            // result without blocking.
            foreach (var fieldResult in fieldResults)
            {
                formResult.FieldResults.Add(fieldResult);
            }

            if (!formResult.Canceled)
            {
                // After all fields, operationsCompleted equals numberOfOperations, so this final
                // report is 100%.
                var percentageComplete = 100 * operationsCompleted / numberOfOperations;
                OnProcessImageProgressChanged(percentageComplete);
            }

            formResult.Timing.TotalFieldsTime = TimeSpan.FromMilliseconds(totalFieldTime);
        }

        /// <summary>
        /// Processes fields in definition order on the calling thread. After a field, it raises
        /// progress when that was the last field or when more than 500 ms have passed since the
        /// previous report. A cancel stops before the next field, so FieldResults holds only the
        /// fields done so far.
        /// </summary>
        private void ProcessFieldsSerially(FieldProcessor fieldProcessor, Drarivan.FormDirectorSdk.FormDefinition formDefinition, Drarivan.FormFixSdk.FormImage formFixFormImage, Drarivan.FormFixSdk.IdentificationResult formFixIdResult, FormResult formResult, int numberOfOperations, int operationsCompleted)
        {
            // One stopwatch is started and stopped around each field, so its elapsed time sums
            // field processing alone, excluding progress handlers.
            var fieldStopWatch = new Stopwatch();
            fieldStopWatch.Reset();
            var previousStopwatchTimestamp = Stopwatch.GetTimestamp();

            foreach (Drarivan.FormDirectorSdk.Field field in formDefinition.Fields)
            {
                fieldStopWatch.Start();
                var fieldResult = fieldProcessor.ProcessField(field, formFixFormImage, formFixIdResult, formResult, OutputIntermediateFieldImages);
                fieldStopWatch.Stop();

                formResult.FieldResults.Add(fieldResult);
                operationsCompleted += 3;

                var currentStopwatchTimestamp = Stopwatch.GetTimestamp();
                // Converts raw timestamp ticks to milliseconds. For example, with a frequency of
                // 10,000,000 per second, a difference of 6,000,000 ticks gives 600 ms, which
                // exceeds the 500 ms period.
                var millisecondsSincePreviousProgressChanged = 1000 * (currentStopwatchTimestamp - previousStopwatchTimestamp) / Stopwatch.Frequency;

                // The equality check forces a report after the last field, so the final report is
                // 100% even when fields finish quickly.
                if (operationsCompleted == numberOfOperations || millisecondsSincePreviousProgressChanged > ProcessImageProgressChangedMinimumPeriod)
                {
                    var percentageCompelte = 100 * operationsCompleted / numberOfOperations;
                    var cancel = OnProcessImageProgressChanged(percentageCompelte);
                    if (cancel)
                    {
                        formResult.Canceled = true;
                        break;
                    }

                    // The timestamp moves only when a report is made, so the interval is measured
                    // from the last report rather than from the last field.
                    previousStopwatchTimestamp = currentStopwatchTimestamp;
                }
            }

            // TotalFieldsTime covers only the fields processed before any cancel.
            formResult.Timing.TotalFieldsTime = fieldStopWatch.Elapsed;
        }

        /// <summary>
        /// Answers the identification engine's checksum request with the form set's template hash.
        /// </summary>
        private void FormIdReadChecksum(object sender, Drarivan.FormFixSdk.ReadChecksumEventArgs readChecksumEventArgs)
        {
            readChecksumEventArgs.Checksum = formSet.GetTemplateHashCode();
        }

        /// <summary>
        /// Looks up the form set's data item of the requested type. When none exists, Content is
        /// left as the engine passed it in.
        /// </summary>
        private void FormIdReadDataItem(object sender, Drarivan.FormFixSdk.DataItemEventArgs dataItemEventArgs)
        {
            var index = formSet.OtherDataItems.GetIndexOfType(dataItemEventArgs.Type);
            if (index >= 0)
            {
                dataItemEventArgs.Content = formSet.OtherDataItems[index].Content;
            }
        }

        /// <summary>
        /// Updates the data item of the same type or appends a new one, then flags the form set as
        /// modified, so TrySaveFormSet writes it after the current image.
        /// </summary>
        private void FormIdWriteDataItem(object sender, Drarivan.FormFixSdk.DataItemEventArgs dataItemEventArgs)
        {
            var index = formSet.OtherDataItems.GetIndexOfType(dataItemEventArgs.Type);
            if (index >= 0)
            {
                formSet.OtherDataItems[index].Content = dataItemEventArgs.Content;
            }
            else
            {
                var newDataItem = new Drarivan.FormDirectorSdk.DataItem()
                {
                    Type = dataItemEventArgs.Type,
                    Content = dataItemEventArgs.Content
                };
                formSet.OtherDataItems.Add(newDataItem);
            }
            this.FormSetModified = true;
        }

        /// <summary>
        /// Like the other form-model handlers, this recovers the form definition from the sender's
        /// UserTag set in Initialize. A sender that is not a form model throws ArgumentException,
        /// and a tag without a definition throws FormatException.
        /// </summary>
        private void FormModelReadChecksum(object sender, Drarivan.FormFixSdk.ReadChecksumEventArgs readChecksumEventArgs)
        {
            var formModel = sender as Drarivan.FormFixSdk.FormModel;
            if (!(sender is Drarivan.FormFixSdk.FormModel))
            {
                throw new ArgumentException("Expected type of the sender object is FormModel.", "sender");
            }
            var formDefinition = formModel.UserTag as Drarivan.FormDirectorSdk.FormDefinition;
            if (formDefinition == null)
            {
                throw new FormatException("The UserTag of the FormDefinition (sender) does not contain a FormDefinition object.");
            }
            // The per-form counterpart of FormIdReadChecksum, answering with the definition's
            // template hash.
            readChecksumEventArgs.Checksum = formDefinition.GetTemplateHashCode();
        }

        /// <summary>
        /// Reads the definition's data item of the requested type. A missing item leaves Content
        /// untouched.
        /// </summary>
        private void FormModelReadDataItem(object sender, Drarivan.FormFixSdk.DataItemEventArgs dataItemEventArgs)
        {
            var formModel = sender as Drarivan.FormFixSdk.FormModel;
            if (!(sender is Drarivan.FormFixSdk.FormModel))
            {
                throw new ArgumentException("Expected type of the sender object is FormModel.", "sender");
            }
            var formDefinition = formModel.UserTag as Drarivan.FormDirectorSdk.FormDefinition;
            if (formDefinition == null)
            {
                throw new FormatException("The UserTag of the FormDefinition (sender) does not contain a FormDefinition object.");
            }
            var index = formDefinition.OtherDataItems.GetIndexOfType(dataItemEventArgs.Type);
            if (index >= 0) //return null if doesn't exist
            {
                dataItemEventArgs.Content = formDefinition.OtherDataItems[index].Content;
            }
        }

        private void FormModelReadFormImage(object sender, Drarivan.FormFixSdk.ReadFormImageEventArgs readFormImageEventArgs)
        {
            var formModel = sender as Drarivan.FormFixSdk.FormModel;
            if (!(sender is Drarivan.FormFixSdk.FormModel))
            {
                throw new ArgumentException("Expected type of the sender object is FormModel.", "sender");
            }
            var formDefinition = formModel.UserTag as Drarivan.FormDirectorSdk.FormDefinition;
            if (formDefinition == null)
            {
                throw new FormatException("The UserTag of the FormDefinition (sender) does not contain a FormDefinition object.");
            }
            // Gives the engine the definition's first template image, built from its Hdib handle
            // with the shared engine instance.
            readFormImageEventArgs.FormImage = Drarivan.FormFixSdk.FormImage.FromHdib(formDefinition.TemplateImages[0].Hdib, true, componentManager.FormFix);
        }

        /// <summary>
        /// Applies the same update-or-append rule as FormIdWriteDataItem to the definition's own
        /// data items and flags the form set modified. TrySaveFormSet later writes only those
        /// definitions whose HasChanged is set.
        /// </summary>
        private void FormModelWriteDataItem(object sender, Drarivan.FormFixSdk.DataItemEventArgs dataItemEventArgs)
        {
            var formModel = sender as Drarivan.FormFixSdk.FormModel;
            if (!(sender is Drarivan.FormFixSdk.FormModel))
            {
                throw new ArgumentException("Expected type of the sender object is FormModel.", "sender");
            }
            var formDefinition = formModel.UserTag as Drarivan.FormDirectorSdk.FormDefinition;
            if (formDefinition == null)
            {
                throw new FormatException("The UserTag of the FormDefinition (sender) does not contain a FormDefinition object.");
            }
            var index = formDefinition.OtherDataItems.GetIndexOfType(dataItemEventArgs.Type);
            if (index >= 0)
            {
                formDefinition.OtherDataItems[index].Content = dataItemEventArgs.Content;
            }
            else
            {
                var newDataItem = new Drarivan.FormDirectorSdk.DataItem()
                {
                    Type = dataItemEventArgs.Type,
                    Content = dataItemEventArgs.Content
                };
                formDefinition.OtherDataItems.Add(newDataItem);
            }
            this.FormSetModified = true;
        }

        /// <summary>
        /// Returns a null image and zero time unless identification succeeded. Only the alignment
        /// call itself is timed.
        /// </summary>
        private static void AlignImage(Drarivan.FormFixSdk.IdentificationResult formFixIdResult, Drarivan.FormFixSdk.FormImage unalignedFormImage, out Drarivan.FormFixSdk.FormImage alignedFormImage, out TimeSpan alignmentTime)
        {
            alignmentTime = TimeSpan.Zero;
            alignedFormImage = null;

            if (formFixIdResult.State == Drarivan.FormFixSdk.IdentificationState.Success)
            {
                var alignmentStopwatch = new Stopwatch();
                alignmentStopwatch.Start();
                alignedFormImage = formFixIdResult.RegistrationResult.AlignImage(unalignedFormImage);
                alignmentStopwatch.Stop();

                alignmentTime = alignmentStopwatch.Elapsed;
            }
        }

        /// <summary>
        /// Copies the engine result into the public result. A null input yields a result with none
        /// of these values filled in.
        /// </summary>
        private static IdentificationResult ConvertIdentificationResult(Drarivan.FormFixSdk.IdentificationResult formFixIdResult, bool outputAllFormComparisons)
        {
            var idResult = new IdentificationResult();

            try
            {
                if (formFixIdResult != null)
                {
                    idResult.AffineTransformation = formFixIdResult.RegistrationResult.GetAffineTransformation();

                    // BestMatch is filled whenever the engine names a form model, whatever the
                    // state, so BestMatch alone does not mean MatchFound.
                    if (formFixIdResult.FormModel != null)
                    {
                        idResult.BestMatch = new IdentificationComparisonInformation();
                        idResult.BestMatch.Form = formFixIdResult.FormModel.UserTag as Drarivan.FormDirectorSdk.FormDefinition;
                        idResult.BestMatch.MatchConfidence = formFixIdResult.GetConfidence(formFixIdResult.FormModelIndex, formFixIdResult.DetectedOrientation);
                        idResult.BestMatch.Orientation = formFixIdResult.DetectedOrientation;
                    }

                    if (formFixIdResult.State == Drarivan.FormFixSdk.IdentificationState.Success)
                    {
                        idResult.State = IdentificationState.MatchFound;
                    }
                    else if (formFixIdResult.State == Drarivan.FormFixSdk.IdentificationState.Ambiguous)
                    {
                        idResult.State = IdentificationState.MultipleMatchesFound;
                    }
                    else
                    {
                        idResult.State = IdentificationState.NoMatchFound;
                    }

                    // AlternateMatches mirrors the engine's best-match list in the same order,
                    // with each entry's form taken from its model's UserTag.
                    foreach (Drarivan.FormFixSdk.IdentificationMatch formFixMatch in formFixIdResult.BestMatches)
                    {
                        var idComparisonInfo = new IdentificationComparisonInformation();
                        idResult.AlternateMatches.Add(idComparisonInfo);

                        idComparisonInfo.MatchConfidence = formFixIdResult.GetConfidence(formFixMatch.FormModelIndex, formFixMatch.Orientation);
                        idComparisonInfo.Orientation = formFixMatch.Orientation;
                        idComparisonInfo.Form = formFixIdResult.IdentificationProcessor.FormModels[formFixMatch.FormModelIndex].UserTag as Drarivan.FormDirectorSdk.FormDefinition;
                    }

                    // Builds a grid of every form model crossed with every compared orientation,
                    // NoRotation always included. For example, 3 forms with only the 90-degree
                    // rotation also compared gives 2 orientations and 6 entries, listed form by
                    // form.
                    if (outputAllFormComparisons)
                    {
                        var orientations = new List<IdentificationOrientation>() { IdentificationOrientation.NoRotation };
                        if (formFixIdResult.ComparedRotated90) orientations.Add(IdentificationOrientation.Rotate90);
                        if (formFixIdResult.ComparedRotated180) orientations.Add(IdentificationOrientation.Rotate180);
                        if (formFixIdResult.ComparedRotated270) orientations.Add(IdentificationOrientation.Rotate270);

                        for (var formIndex = 0; formIndex < formFixIdResult.CountOfFormModels; formIndex++)
                        {
                            foreach (var orientation in orientations)
                            {
                                var idComparisonInfo = new IdentificationComparisonInformation();
                                idResult.AllFormComparisons.Add(idComparisonInfo);

                                idComparisonInfo.MatchConfidence = formFixIdResult.GetConfidence(formIndex, orientation);
                                idComparisonInfo.Orientation = orientation;
                                idComparisonInfo.Form = formFixIdResult.IdentificationProcessor.FormModels[formIndex].UserTag as Drarivan.FormDirectorSdk.FormDefinition;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // On any failure the partly built result is disposed before the exception is
                // rethrown, so no half-filled result is returned.
                if (idResult != null)
                {
                    idResult.Dispose();
                }
                throw;
            }

            return idResult;
        }

        /// <summary>
        /// Writes back only when saving was allowed and a write handler ran. It writes each changed
        /// definition first, then the form set, each under its own lock, which is released in
        /// finally even if Write throws.
        /// </summary>
        private void TrySaveFormSet()
        {
            if (this.allowSavingFormSet && this.FormSetModified)
            {
                foreach (Drarivan.FormDirectorSdk.FormDefinition formDefinition in formSet.FormDefinitions)
                {
                    if (formDefinition.HasChanged)
                    {
                        try
                        {
                            // A lock failure is rethrown with the definition's name. Definitions
                            // written before it stay written, and the form set itself is not
                            // written.
                            formDefinition.Lock();
                        }
                        catch (IOException ex)
                        {
                            throw new IOException(
                                String.Format(System.Globalization.CultureInfo.CurrentCulture, "Could not lock the form definition \"{0}\" for writing.", formDefinition.Name),
                                ex);
                        }

                        try
                        {
                            formDefinition.Write();
                        }
                        finally
                        {
                            formDefinition.Unlock();
                        }
                    }
                }

                try
                {
                    this.formSet.Lock();
                }
                catch (IOException ex)
                {
                    // The form set's own lock failure is rethrown the same way, naming the form
                    // set, and nothing further is written.
                    throw new IOException(
                        String.Format(System.Globalization.CultureInfo.CurrentCulture, "Could not lock the form set \"{0}\" for writing.", this.formSet.Name),
                        ex);
                }

                try
                {
                    this.formSet.Write();
                }
                finally
                {
                    this.formSet.Unlock();
                }
            }
        }
        #endregion
    }
}
