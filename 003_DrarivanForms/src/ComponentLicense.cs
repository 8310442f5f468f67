using System;

namespace Drarivan.Forms {
    /// <summary>
    /// Holds one component's licence values; the manager applies them only when both the solution
    /// name and a non-zero solution key are present.
    /// </summary>
    public class ComponentLicense {
        /// <summary>
        /// Default constructor.
        /// </summary>
        internal ComponentLicense() {
            Code1 = 0;
            Code2 = 0;
            Code3 = 0;
            Code4 = 0;
            OEMLicenseKey = string.Empty;
            SolutionName = string.Empty;
        }

        #region Properties
        public long Code1 { get; set; }
        public long Code2 { get; set; }
        public long Code3 { get; set; }
        public long Code4 { get; set; }
        public string OEMLicenseKey { get; set; }
        public string SolutionName { get; set; }
        /// <summary>
        /// An OEM key is applied only on top of a solution name and key; alone it is ignored.
        /// </summary>
        internal bool OemLicenseKeySet { get { return !String.IsNullOrEmpty(OEMLicenseKey); } }
        /// <summary>
        /// Any non-zero code counts as set, so a key whose four codes are all zero is treated as
        /// absent and no licence is applied.
        /// </summary>
        internal bool SolutionKeySet { get { return (Code1 | Code2 | Code3 | Code4) != 0; } }
        internal bool SolutionNameSet { get { return !String.IsNullOrEmpty(SolutionName); } }
        #endregion
    
        /// <summary>
        /// Sets the solution key for the component that represents this  class
        /// </summary>
        /// <param name="code1">Code1 value of the solution key</param>
        /// <param name="code2">Code2 value of the solution key</param>
        /// <param name="code3">Code3 value of the solution key</param>
        /// <param name="code4">Code4 value of the solution key</param>
        public void SetSolutionKey(long code1, long code2, long code3, long code4) {
            Code1 = code1;
            Code2 = code2;
            Code3 = code3;
            Code4 = code4;
        }

        /// <summary>
        /// Sets the name of the project, used in conjunction with the solution key and
        /// OEM license key properties.
        /// </summary>
        /// <param name="solutionName">Name of the solution</param>
        public void SetSolutionName(string solutionName) {
            SolutionName = solutionName;
        }

        public void SetOEMLicenseKey(string licenseKey) {
            OEMLicenseKey = licenseKey;
        }
    }
}
