/*
 * Turns one form field into a result by chaining image components borrowed from a shared
 * ComponentManager. ProcessField first cuts the field out of the form image with a FormFix
 * drop-out, then optionally cleans it with ScanFix. It then hands the working bitmap to at most
 * one analysis step, chosen by the first matching operation type: OMR, field-type classification,
 * ICR, OCR or generic SmartZone. Each helper records its timing and any non-licensing exception on
 * the FieldResult, and returns any borrowed component in a finally block. Licensing failures are
 * rethrown. Per-field analysis time is added to the FormResult's shared totals under a lock.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Drarivan.FormDirectorSdk;
using Drarivan.FormFixSdk;
using Drarivan.ScanFixXpressSdk;
using Drarivan.SmartZoneICRSdk;
using Drarivan.SmartZoneOCRSdk;

namespace Drarivan.Forms
{
    internal class FieldProcessor
    {
        #region  Privates

        /// <summary>
        /// Lends and takes back the drop-out, OMR, field-type, ICR and OCR components; every Get
        /// call in this class is paired with a Release in a finally block.
        /// </summary>
        private readonly ComponentManager componentManager;

        #endregion

        #region Constructor

        internal FieldProcessor(ComponentManager componentManager)
        {
            this.componentManager = componentManager;
        }

        #endregion

        /// <summary>
        /// Cancellation on formResult is checked before the drop-out, before enhancement and before
        /// analysis; each check returns the partial result built so far. A failed stage sets
        /// FieldException and skips the stages after it. A field without a Pegasus/Type data item
        /// or a FormFix/DropOut construction makes this throw FormatException to the caller rather
        /// than storing it.
        /// </summary>
        internal FieldResult ProcessField(Field field, FormImage formImage, FormFixSdk.IdentificationResult identificationResult, FormResult formResult, bool outputIntermediateFieldImages)
        {
            int operationIndex;
            int fieldTypeIndex = -1;
            FormTimingResult formTimingResult = formResult.Timing;
            Bitmap workingFieldImage = null;

            var fieldResult = new FieldResult(field.Name);
            if (formResult.Canceled)
                return fieldResult;

            //////////////////////////////////////////////////////////////////
            // Get the data item corresponding to the Pegasus Field type.

            fieldTypeIndex = field.OtherDataItems.GetIndexOfType("Pegasus/Type");
            // A negative index means the type is absent, which is treated as a malformed field
            // definition.
            if (fieldTypeIndex < 0)
                throw new FormatException("A DataItem with Type equal to \"Pegasus/Type\" was not found in the Field's OtherDataItems.");

            //////////////////////////////////////////////////////////////////
            // Create the field image using FormFix DropOut.

            string fieldType = field.OtherDataItems[fieldTypeIndex].Content;
            // The field type string decides two things later: whether a Clip field's image itself
            // becomes the result, and which recognizer the generic SmartZone step uses.
            if (field.Construction == null ||
                field.Construction.Type != "FormFix/DropOut")
            {
                throw new FormatException("Support is not implemented for processing a field without a FormFix/DropOut type construction operation.");
            }

            // A false return means the drop-out failed and FieldException is already set. The
            // method returns before entering the try/finally below, so that disposal step does not
            // run.
            if (!TryCreateFieldImage(field.Construction, formImage, ref workingFieldImage, ref fieldResult, field.Location, fieldType, outputIntermediateFieldImages, identificationResult))
            {
                return fieldResult;
            }

            try
            {
                if (formResult.Canceled)
                   return fieldResult;

                //////////////////////////////////////////////////////////////////
                // Enhance the field image using ScanFix.

                operationIndex = field.Operations.GetIndexOfType("ScanFix/Enhancement");
                // Enhancement is optional. When present it replaces workingFieldImage with the
                // enhanced bitmap, which is why the image is passed by ref.
                if (operationIndex >= 0 &&
                    !TryEnhanceFieldImage(field.Operations[operationIndex], ref workingFieldImage, ref fieldResult, fieldType, outputIntermediateFieldImages))
                {
                    return fieldResult;
                }

                if (formResult.Canceled)
                    return fieldResult;

                //////////////////////////////////////////////////////////////////
                // Process the field image with FormFix OMR/FTCP/SmartZone
                operationIndex = field.Operations.GetIndexOfType("FormFix/OMR");
                // The analysis branches are tried in a fixed order and the first operation type
                // found wins. For example, a field carrying both FormFix/OMR and
                // SmartZoneICR/Recognition operations is processed as OMR only.
                if (operationIndex >= 0)
                {
                    ProcessOmrField(field.Operations[operationIndex], workingFieldImage, ref fieldResult, field.Location, identificationResult);

                    // The helper has already set fieldResult.Timing.AnalysisTime. The lock
                    // serializes additions from all fields that share this FormResult's timing
                    // object.
                    lock (formTimingResult)
                        formTimingResult.TotalOmrTime += fieldResult.Timing.AnalysisTime;
                    return fieldResult;
                }
            
                operationIndex = field.Operations.GetIndexOfType("FormFix/FieldTypeClassificationProcessor");
                if (operationIndex >= 0)
                {
                    // Only the classification time reaches the FTCP total here. Any ICR or OCR run
                    // triggered by the classification is added to the ICR or OCR total inside
                    // ProcessFTCPField.
                    ProcessFTCPField(field,
                                     ref formTimingResult,
                                     field.Operations[operationIndex],
                                     workingFieldImage,
                                     ref fieldResult,
                                     field.Location,
                                     identificationResult);

                    lock (formTimingResult)
                        formTimingResult.TotalFTCPTime += fieldResult.Timing.AnalysisTime;

                    return fieldResult;
                }

                // Dedicated ICR and OCR operations are run directly, without consulting the
                // Pegasus/Type content.
                operationIndex = field.Operations.GetIndexOfType("SmartZoneICR/Recognition");
                if (operationIndex >= 0)
                {
                    ProcessIcrField(field.Operations[operationIndex], workingFieldImage, ref fieldResult);
                    lock (formTimingResult)
                        formTimingResult.TotalIcrTime += fieldResult.Timing.AnalysisTime;
                    return fieldResult;
                }

                operationIndex = field.Operations.GetIndexOfType("SmartZoneOCR/Recognition");
                if (operationIndex >= 0)
                {
                    ProcessOcrField(field.Operations[operationIndex], workingFieldImage, ref fieldResult);

                    lock (formTimingResult)
                        formTimingResult.TotalOcrTime += fieldResult.Timing.AnalysisTime;
                    return fieldResult;
                }

                operationIndex = field.Operations.GetIndexOfType("SmartZone/Recognition");
                if (operationIndex >= 0)
                {
                    // A generic SmartZone operation needs the Pegasus/Type content to pick the
                    // engine: ICR runs SmartZone ICR and OCR runs SmartZone OCR. Any other
                    // content, such as Clip, throws FormatException.
                    if (field.OtherDataItems[fieldTypeIndex].Content == "ICR")
                    {
                        ProcessIcrField(field.Operations[operationIndex], workingFieldImage, ref fieldResult);
                        lock (formTimingResult)
                            formTimingResult.TotalIcrTime += fieldResult.Timing.AnalysisTime;
                    }
                    else if (field.OtherDataItems[fieldTypeIndex].Content == "OCR")
                    {
                        ProcessOcrField(field.Operations[operationIndex], workingFieldImage, ref fieldResult);
                        lock (formTimingResult)
                            formTimingResult.TotalOcrTime += fieldResult.Timing.AnalysisTime;
                    }
                    else
                    {
                        throw new FormatException("A DataItem with Type equal to \"Pegasus/Type\" had an unexpected content value.");
                    }

                    return fieldResult;
                }

                // No analysis operation matched, so the result holds only the drop-out and
                // enhancement output. For a Clip field, that output is the image in Result.
                return fieldResult;
            }
            finally
            {
                // Kept images belong to the result; otherwise nothing holds the working image once
                // the field is done.
                if (!outputIntermediateFieldImages && !fieldType.Equals("Clip") && workingFieldImage != null)
                    workingFieldImage.Dispose();
            }
        }

        /// <summary>
        /// Loads the drop-out settings stored in the construction data item, limits the processor
        /// to the field rectangle, and renders the field against the identification's registration
        /// result. The measured time starts DropoutAndEnhancementTime, which enhancement adds to
        /// later. Returns true on success. A licensing FormFixException is rethrown; any other
        /// exception is stored in FieldException and yields false. The processor is released on
        /// every path.
        /// </summary>
        private bool TryCreateFieldImage(DataItem dataItem, FormImage formImage, ref Bitmap workingFieldImage, ref FieldResult fieldResult, Rectangle fieldLocation, string fieldType, bool outputIntermediateFieldImages, FormFixSdk.IdentificationResult identificationResult)
        {
            var dropOutProcessor = componentManager.GetDropOutProcessor();
            try
            {
                dropOutProcessor.ReadFromStream(dataItem.Content);
                dropOutProcessor.Area = fieldLocation;

                var sw = Stopwatch.StartNew();
                DropOutResult dropOutResult = dropOutProcessor.CreateImageOfField(formImage, identificationResult.RegistrationResult);
                sw.Stop();
                fieldResult.Timing.DropoutAndEnhancementTime = sw.Elapsed;

                // A drop-out with confidence of zero or below is refused. Its
                // NotSupportedException is caught by the general handler below, so the caller sees
                // false with that exception in FieldException.
                if (dropOutResult.Confidence > 0)
                {
                    workingFieldImage = dropOutResult.Image.ToBitmap(true);
                }
                else
                {
                    throw new NotSupportedException("Support is not implemented for processing a DropOutResult with confidence of 0.");
                }

                // One bitmap can be referenced at once by ClipImage, Result and workingFieldImage.
                // The caller's finally skips disposing it whenever either flag applies, which
                // leaves ownership with the result.
                if (outputIntermediateFieldImages)
                    fieldResult.ClipImage = workingFieldImage;

                if (fieldType.Equals("Clip"))
                    fieldResult.Result = workingFieldImage;
            }
            catch (FormFixException ex)
            {
                if (FormFixExceptionErrorNumber.Licensing == ex.ErrorNumber)
                {
                    throw;
                }

                fieldResult.FieldException = ex;
                return false;
            }
            catch (Exception ex)
            {
                fieldResult.FieldException = ex;
                return false;
            }
            finally
            {
                componentManager.ReleaseDropOutProcessor(dropOutProcessor);
            }
            return true;
        }

        /// <summary>
        /// Runs a new EnhancementProcessor over the working bitmap, using the ScanFix settings in
        /// the data item, and adds the reported time to DropoutAndEnhancementTime. On success
        /// workingFieldImage is replaced by the enhanced bitmap. A licensing ScanFixException is
        /// rethrown. Any other failure during enhancement is stored in FieldException and returns
        /// false, leaving workingFieldImage as it was.
        /// </summary>
        private bool TryEnhanceFieldImage(DataItem dataItem, ref Bitmap workingFieldImage, ref FieldResult fieldResult, string fieldType, bool outputIntermediateFieldImages)
        {
            try
            {
                var enhancementProcessor = new EnhancementProcessor(componentManager);
                TimeSpan enhanceTime;
                Bitmap enhanceWorkingFieldImage = (Bitmap)enhancementProcessor.EnhanceImage(workingFieldImage, dataItem.Content, out enhanceTime);

                fieldResult.Timing.DropoutAndEnhancementTime += enhanceTime;

                if (outputIntermediateFieldImages)
                    fieldResult.EnhancedImage = enhanceWorkingFieldImage;

                if (fieldType.Equals("Clip"))
                    fieldResult.Result = enhanceWorkingFieldImage;

                // If we're not using the image, we need to free its memory; a clip's Result now
                // holds the enhanced image instead.
                if (!outputIntermediateFieldImages && workingFieldImage != null)
                {
                    workingFieldImage.Dispose();
                    workingFieldImage = null;
                }
                workingFieldImage = enhanceWorkingFieldImage;
            }
            catch (ScanFixException ex)
            {
                // ScanFixException exposes its code as an int Number, so the enum value is cast
                // for the comparison.
                if ((int)ScanFixExceptionErrorNumber.Licensing == ex.Number)
                {
                    throw;
                }

                fieldResult.FieldException = ex;
                return false;
            }
            catch (Exception ex)
            {
                fieldResult.FieldException = ex;
                return false;

            }
            return true;
        }

        /// <summary>
        /// Loads the OMR settings, wraps the field bitmap as a FormFix image, and times
        /// AnalyzeField, storing the OmrFieldResult in Result. The comparison method read from the
        /// stream decides the setup. DynamicAndStatic is switched to StaticFieldLocation. Both
        /// static cases also receive the field rectangle as ClipArea and the identified form model.
        /// Dynamic and unknown methods use the bitmap alone.
        /// </summary>
        private void ProcessOmrField(DataItem dataItem, Bitmap fieldImage, ref FieldResult fieldResult, Rectangle fieldLocation, FormFixSdk.IdentificationResult identificationResult)
        {
            var omrProcessor = componentManager.GetOmrProcessor();
            FormImage formImage = null;
            try
            {
                omrProcessor.ReadFromStream(dataItem.Content);
                switch (omrProcessor.AnalysisComparisonMethod)
                {
                    case OmrAnalysisComparisonMethod.DynamicAndStatic:
                        omrProcessor.AnalysisComparisonMethod = (OmrAnalysisComparisonMethod.StaticFieldLocation);
                        omrProcessor.ClipArea = fieldLocation;
                        omrProcessor.FormModel = identificationResult.FormModel;
                        formImage = FormImage.FromBitmap(fieldImage, componentManager.FormFix);
                        break;
                    case OmrAnalysisComparisonMethod.StaticFieldLocation:
                        omrProcessor.ClipArea = fieldLocation;
                        omrProcessor.FormModel = identificationResult.FormModel;
                        formImage = FormImage.FromBitmap(fieldImage, componentManager.FormFix);
                        break;
                    case OmrAnalysisComparisonMethod.DynamicFieldLocation:
                    default:
                        formImage = FormImage.FromBitmap(fieldImage, componentManager.FormFix);
                        break;
                }

                var sw = Stopwatch.StartNew();
                OmrFieldResult omrFieldResult = omrProcessor.AnalyzeField(formImage);
                sw.Stop();
                fieldResult.Timing.AnalysisTime = sw.Elapsed;

                fieldResult.Result = omrFieldResult;
                return;
            }
            catch (FormFixException ex)
            {
                if (FormFixExceptionErrorNumber.Licensing == ex.ErrorNumber)
                {
                    throw;
                }

                fieldResult.FieldException = ex;
                return;
            }
            catch (Exception ex)
            {
                fieldResult.FieldException = ex;
                return;
            }
            finally
            {
                // formImage is disposed however the analysis ends.
                if (formImage != null)
                    formImage.Dispose();
                componentManager.ReleaseOmrProcessor(omrProcessor);
            }
        }

        /// <summary>
        /// Classifies the field image as Text, Print or Mark. Text then runs ICR and Print runs
        /// OCR, each into a scratch FieldResult so its timing and images stay apart from the
        /// classification. Settings come from the field's own SmartZoneICR or SmartZoneOCR
        /// operation when one exists, otherwise from the manager's default stream. The final Result
        /// is a two-element array: the FieldTypeResult and the recognition result, which is null
        /// for Mark. An unrecognized type throws NotSupportedException, which the general handler
        /// stores in FieldException.
        /// </summary>
        private void ProcessFTCPField(Field field, ref FormTimingResult formTimingResult, DataItem dataItem, Bitmap fieldImage, ref FieldResult fieldResult, Rectangle fieldLocation, FormFixSdk.IdentificationResult identificationResult)
        {
            var fieldTypeProcessor = componentManager.GetFieldTypeProcessor();

            try
            {
                // With no field-type component available, the method returns at once and
                // fieldResult gets neither a Result nor an exception.
                if (fieldTypeProcessor == null) return; // return without doing anything if the FTCP component is not available

                fieldTypeProcessor.ReadFromStream(dataItem.Content);
                // Classification covers the whole bitmap, because the image is already cut to the
                // field.
                fieldTypeProcessor.Area = new Rectangle(0, 0, fieldImage.Width, fieldImage.Height);

                using (var formImage = FormImage.FromBitmap(fieldImage, componentManager.FormFix))
                {
                    // Use a new FieldResult object for ICR/OCR to prevent a conflict with FTCP results over the timing and field image
                    var newFieldResult = new FieldResult(field.Name);
                    var sw = Stopwatch.StartNew();

                    FieldTypeResult fieldTypeResult = fieldTypeProcessor.Identify(formImage);
                    // The stopwatch is stopped before recognition, so sw measures classification
                    // alone.
                    sw.Stop();

                    switch (fieldTypeResult.FieldType)
                    {
                        case FieldType.Text:
                            {
                                // Use the original operations for ICR/OCR if available, else use default streams
                                int fieldOperationIndex = field.Operations.GetIndexOfType("SmartZoneICR/Recognition");
                                if (fieldOperationIndex >= 0)
                                    ProcessIcrField(field.Operations[fieldOperationIndex],
                                                    fieldImage,
                                                    ref newFieldResult);
                                else
                                {
                                    // The default stream goes in a data item of its own, so the
                                    // FTCP operation is left as it is.
                                    var defaultOperation = new DataItem();
                                    defaultOperation.Content = ComponentManager.SmartZoneIcrDefaultStream;
                                    ProcessIcrField(defaultOperation,
                                                    fieldImage,
                                                    ref newFieldResult);
                                }

                                lock (formTimingResult)
                                    formTimingResult.TotalIcrTime += newFieldResult.Timing.AnalysisTime;
                            }
                            break;
                        case FieldType.Print:
                            {
                                // Use the original operations for ICR/OCR if available, else use default streams
                                int fieldOperationIndex = field.Operations.GetIndexOfType("SmartZoneOCR/Recognition");
                                if (fieldOperationIndex >= 0)
                                    ProcessOcrField(field.Operations[fieldOperationIndex],
                                                    fieldImage,
                                                    ref newFieldResult);
                                else
                                {
                                    var defaultOperation = new DataItem();
                                    defaultOperation.Content = ComponentManager.SmartZoneOcrDefaultStream;
                                    ProcessOcrField(defaultOperation,
                                                    fieldImage,
                                                    ref newFieldResult);
                                }

                                lock (formTimingResult)
                                    formTimingResult.TotalOcrTime += newFieldResult.Timing.AnalysisTime;
                            }
                            break;
                        case FieldType.Mark:
                            fieldResult.Result = fieldTypeResult;
                            break;
                        default:
                            // The scratch result is disposed here because the disposal after the
                            // switch is not reached once this throws.
                            newFieldResult.Dispose();
                            throw new NotSupportedException(string.Format("Support is not implemented for processing {0} field.", fieldTypeResult.FieldType.ToString()));
                    }

                    // Put new result into field result and add time to the original result
                    object newResult = null;
                    if (fieldTypeResult.FieldType != FieldType.Mark)
                    {
                        newResult = newFieldResult.Result;

                        // Set the ICR/OCR object to null so it won't be disposed in newFieldResult.Dispose()
                        newFieldResult.Result = null;
                    }
                    fieldResult.Result = new object[] { fieldTypeResult, newResult };
                    fieldResult.Timing.AnalysisTime += sw.Elapsed;

                    newFieldResult.Dispose();
                }
                return;
            }
            catch (FormFixException ex)
            {
                if (FormFixExceptionErrorNumber.Licensing == ex.ErrorNumber)
                {
                    throw;
                }

                fieldResult.FieldException = ex;
                return;
            }
            catch (Exception ex)
            {
                fieldResult.FieldException = ex;
                return;
            }
            finally
            {
                componentManager.ReleaseFieldTypeProcessor(fieldTypeProcessor);
            }
        }

        /// <summary>
        /// Requires a Bitmap and otherwise throws ArgumentException before borrowing a component.
        /// That exception is not recorded on the FieldResult: ProcessField lets it propagate, while
        /// ProcessFTCPField's general handler stores it on the outer result. On success, Result is
        /// the reader's AnalyzeField output and AnalysisTime is its duration.
        /// InvalidLicenseException propagates, and any other failure lands in FieldException.
        /// </summary>
        private void ProcessIcrField(DataItem dataItem, Image fieldImage, ref FieldResult fieldResult)
        {
            Bitmap bitmap = fieldImage as Bitmap;
            if (bitmap == null)
            {
                throw new ArgumentException("fieldImage is not a Bitmap.", "fieldImage");
            }

            var timer = new Stopwatch();

            var smartZoneIcr = componentManager.GetSmartZoneIcr();
            try
            {
                smartZoneIcr.ReadFromStream(dataItem.Content);

                timer.Reset();
                timer.Start();
                fieldResult.Result = smartZoneIcr.Reader.AnalyzeField(bitmap);
                timer.Stop();
                fieldResult.Timing.AnalysisTime = timer.Elapsed;
                return;
            }
            catch (SmartZoneICRSdk.InvalidLicenseException)
            {
                //  Allow license exception to propagate up at this time.
                throw;
            }
            catch (Exception ex)
            {
                fieldResult.FieldException = ex;
                return;
            }
            finally
            {
                componentManager.ReleaseSmartZoneIcr(smartZoneIcr);
            }
        }

        /// <summary>
        /// Follows the same flow as ProcessIcrField but uses the SmartZone OCR component and lets
        /// through the OCR license exception type.
        /// </summary>
        private void ProcessOcrField(DataItem dataItem, Image fieldImage, ref FieldResult fieldResult)
        {
            Bitmap bitmap = fieldImage as Bitmap;
            if (bitmap == null)
            {
                throw new ArgumentException("fieldImage is not a Bitmap.", "fieldImage");
            }

            var timer = new Stopwatch();

            var smartZoneOcr = componentManager.GetSmartZoneOcr();
            try
            {
                smartZoneOcr.ReadFromStream(dataItem.Content);

                timer.Reset();
                timer.Start();
                fieldResult.Result = smartZoneOcr.Reader.AnalyzeField(bitmap);
                timer.Stop();
                fieldResult.Timing.AnalysisTime = timer.Elapsed;
                return;
            }
            catch (SmartZoneOCRSdk.InvalidLicenseException)
            {
                //  Allow license exception to propagate up at this time.
                throw;
            }
            catch (Exception ex)
            {
                fieldResult.FieldException = ex;
                return;
            }
            finally
            {
                componentManager.ReleaseSmartZoneOcr(smartZoneOcr);
            }
        }
    }
}
