/*
 * Groups one ComponentLicense per imaging component, each created by the constructor. The setters
 * are internal, so outside code can reach each license object but cannot replace it.
 */
using System;

namespace Drarivan.Forms
{
    public class LicenseKeychain
    {
        public LicenseKeychain()
        {
            ScanFix = new ComponentLicense();
            SmartZoneIcr = new ComponentLicense();
            SmartZoneOcr = new ComponentLicense();
            FormDirector = new ComponentLicense();
            FormFix = new ComponentLicense();
        }

        public ComponentLicense ScanFix { get; internal set; }

        public ComponentLicense SmartZoneIcr { get; internal set; }

        public ComponentLicense SmartZoneOcr { get; internal set; }

        /// <summary>
        /// Marked obsolete, so any use of it draws a compiler warning.
        /// </summary>
        [Obsolete("This property is deprecated.")]
        public ComponentLicense FormDirector { get; internal set; }

        public ComponentLicense FormFix { get; internal set; }
    }
}
