/*
 * Holds debug-logging settings and applies them to each imaging component. A caller sets Enabled,
 * LogFile and a level per component, then an internal Configure method runs against a component
 * instance. Each Configure method sets that component's Debug flag. Only when Debug ends up on
 * does it copy the shared log path and translate the level into the component's own enum. All five
 * components write to the same LogFile.
 */
using System;
using System.IO;
using Drarivan.FormDirectorSdk;
using Drarivan.FormFixSdk;
using Drarivan.ScanFixXpressSdk;
using Drarivan.SmartZoneICRSdk;
using Drarivan.SmartZoneOCRSdk;

namespace Drarivan.Forms
{
    public class DebugOptions
    {
        /// <summary>
        /// By default logging is off, the log goes to a fixed file name in the temp folder, and
        /// every component is at Production. Setting Enabled alone is therefore enough to start
        /// Production-level logging everywhere.
        /// </summary>
        public DebugOptions()
        {
            Enabled = false;
            LogFile = Path.Combine(Path.GetTempPath(), "Drarivan.FormsAPI.Net.Debug.log");
            ScanFixErrorLevel = ErrorLevel.Production;
            SmartZoneIcrErrorLevel = ErrorLevel.Production;
            SmartZoneOcrErrorLevel = ErrorLevel.Production;
            FormFixErrorLevel = ErrorLevel.Production;
            FormDirectorErrorLevel = ErrorLevel.Production;
        }

        /// <summary>
        /// Master switch: when false, every Configure method turns the component's Debug off
        /// whatever the per-component levels say.
        /// </summary>
        public bool Enabled { get; set; }

        public string LogFile { get; set; }

        public ErrorLevel ScanFixErrorLevel { get; set; }

        public ErrorLevel SmartZoneOcrErrorLevel { get; set; }

        public ErrorLevel SmartZoneIcrErrorLevel { get; set; }

        public ErrorLevel FormFixErrorLevel { get; set; }

        public ErrorLevel FormDirectorErrorLevel { get; set; }

        /// <summary>
        /// Throws ArgumentNullException for a null component. Debug is on only when Enabled is set
        /// and the level is not None. The log path and level are assigned only in that case, so a
        /// component that ends up with Debug off keeps whatever path and level it already had.
        /// Production and Development map to the ScanFix levels of the same name, and any other
        /// value falls through to Verbose.
        /// </summary>
        internal void ConfigureScanFix(ScanFix scanFix)
        {
            if (scanFix == null)
            {
                throw new ArgumentNullException("scanFix");
            }

            scanFix.Debug = Enabled && ErrorLevel.None != ScanFixErrorLevel;
            if (scanFix.Debug)
            {
                scanFix.DebugLogFile = LogFile;
                scanFix.ErrorLevel = ScanFixErrorLevel == ErrorLevel.Production
                                         ? global::Drarivan.ScanFixXpressSdk.ErrorLevel.Production
                                         : ScanFixErrorLevel == ErrorLevel.Development
                                               ? global::Drarivan.ScanFixXpressSdk.ErrorLevel.Development
                                               : global::Drarivan.ScanFixXpressSdk.ErrorLevel.Verbose;
            }
        }

        /// <summary>
        /// Same pattern as ScanFix, but SmartZone OCR uses ErrorLevelInfo: Production becomes
        /// Error, Development becomes Warning, and any other non-None value becomes Information.
        /// For example, Enabled with Development gives Debug true and ErrorLevelInfo.Warning.
        /// </summary>
        internal void ConfigureSmartZoneOcr(SmartZoneOCR smartZoneOcr)
        {
            if (smartZoneOcr == null)
            {
                throw new ArgumentNullException("smartZoneOcr");
            }

            smartZoneOcr.Debug = Enabled && ErrorLevel.None != SmartZoneOcrErrorLevel;
            if (smartZoneOcr.Debug)
            {
                smartZoneOcr.DebugLogFile = LogFile;
                smartZoneOcr.ErrorLevel = SmartZoneOcrErrorLevel == ErrorLevel.Production
                                              ? global::Drarivan.SmartZoneOCRSdk.ErrorLevelInfo.Error
                                              : SmartZoneOcrErrorLevel == ErrorLevel.Development
                                                    ? global::Drarivan.SmartZoneOCRSdk.ErrorLevelInfo.Warning
                                                    : global::Drarivan.SmartZoneOCRSdk.ErrorLevelInfo.Information;
            }
        }

        /// <summary>
        /// Uses the same mapping as OCR for SmartZone ICR: Production to Error, Development to
        /// Warning, and anything else except None to Information.
        /// </summary>
        internal void ConfigureSmartZoneIcr(SmartZoneICR smartZoneIcr)
        {
            if (smartZoneIcr == null)
            {
                throw new ArgumentNullException("smartZoneIcr");
            }

            smartZoneIcr.Debug = Enabled && ErrorLevel.None != SmartZoneIcrErrorLevel;
            if (smartZoneIcr.Debug)
            {
                smartZoneIcr.DebugLogFile = LogFile;
                smartZoneIcr.ErrorLevel = SmartZoneIcrErrorLevel == ErrorLevel.Production
                                              ? global::Drarivan.SmartZoneICRSdk.ErrorLevelInfo.Error
                                              : SmartZoneIcrErrorLevel == ErrorLevel.Development
                                                    ? global::Drarivan.SmartZoneICRSdk.ErrorLevelInfo.Warning
                                                    : global::Drarivan.SmartZoneICRSdk.ErrorLevelInfo.Information;
            }
        }

        /// <summary>
        /// FormFix, and FormDirector below, use the ScanFix-style mapping: Production and
        /// Development carry over by name, and other non-None values become Verbose.
        /// </summary>
        internal void ConfigureFormFix(FormFix formFix)
        {
            if (formFix == null)
            {
                throw new ArgumentNullException("formFix");
            }

            formFix.Debug = Enabled && ErrorLevel.None != FormFixErrorLevel;
            if (formFix.Debug)
            {
                formFix.DebugLogFile = LogFile;
                formFix.ErrorLevel = FormFixErrorLevel == ErrorLevel.Production
                                         ? global::Drarivan.FormFixSdk.ErrorLevel.Production
                                         : FormFixErrorLevel == ErrorLevel.Development
                                               ? global::Drarivan.FormFixSdk.ErrorLevel.Development
                                               : global::Drarivan.FormFixSdk.ErrorLevel.Verbose;
            }
        }

        internal void ConfigureFormDirector(FormDirector formDirector)
        {
            if (formDirector == null)
            {
                throw new ArgumentNullException("formDirector");
            }

            formDirector.Debug = Enabled && ErrorLevel.None != FormDirectorErrorLevel;
            if (formDirector.Debug)
            {
                formDirector.DebugLogFile = LogFile;
                formDirector.ErrorLevel = FormDirectorErrorLevel == ErrorLevel.Production
                                              ? global::Drarivan.FormDirectorSdk.ErrorLevel.Production
                                              : FormDirectorErrorLevel == ErrorLevel.Development
                                                    ? global::Drarivan.FormDirectorSdk.ErrorLevel.Development
                                                    : global::Drarivan.FormDirectorSdk.ErrorLevel.Verbose;
            }
        }
    }
}
