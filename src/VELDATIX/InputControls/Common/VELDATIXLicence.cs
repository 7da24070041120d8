using System.ComponentModel;

namespace VELDATIX.InputControls.Common {
    /// <summary>
    /// The licence that VELDATIXLicenseProvider grants once LicenseValidator has passed.
    /// </summary>
    public class VELDATIXLicence : License {
        public override string LicenseKey {
            get { return LicenseValidator.LicenceKey; }
        }

        public override void Dispose() {
        }
    }
}
