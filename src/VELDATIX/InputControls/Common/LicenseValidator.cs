using System;
using System.ComponentModel;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Windows.Threading;
using System.Xml.Serialization;
using Licensing;

namespace VELDATIX.InputControls.Common {
    #region License Validator

    public static class LicenseValidator {
        #region Private Variabls

        /// <summary>
        /// This is true until the first CheckLicense call finishes, so the stored state is read at
        /// most once per process.
        /// </summary>
        static bool Initialize = true;
        static DateTime EndTime;
        static DateTime ProdInstallTime;
        static DispatcherTimer LicenseTimer;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the licence key.
        /// </summary>
        /// <value>The licence key.</value>
        static string _LicenceKey;
        public static string LicenceKey {
            get { return _LicenceKey; }
            set { _LicenceKey = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="LicenseValidator"/> is licenced.
        /// </summary>
        /// <value><c>true</c> if licenced; otherwise, <c>false</c>.</value>
        static bool _IsLicenced;
        public static bool IsLicenced {
            get { return _IsLicenced; }
            private set { _IsLicenced = value; }
        }
        #endregion

        #region CTor
        static LicenseValidator() {

            LicenseTimer = new DispatcherTimer();
            LicenseTimer.Interval = TimeSpan.FromMinutes(0.5);
            LicenseTimer.Tick += Timer_Tick;
        }
        #endregion

        #region Methods
        /// <summary>
        /// This runs once per process. It looks for a licence key, set in code or cached under
        /// AGLIC_LICENCE_CACHEKEY; without a valid one it loads the trial times, prompts or throws,
        /// and starts the half-minute timer.
        /// </summary>
        internal static void CheckLicense(LicenseUsageMode mode) {
            if (Initialize) {

                if (!IsLicenced) {
                    // Try getting the stored licence key
                    string key = LicenseValidator.LicenceKey == null ?
                        (string)LicenseValidator2.LoadRegistryValue("AGLIC_LICENCE_CACHEKEY") :
                        LicenseValidator.LicenceKey;


                    // Validate
                    IsLicenced = LicenseValidator2.VerifyLicenseKey(key);

                    if (!IsLicenced) {
                        // Read the stored timestamps
                        ProdInstallTime = LicenseValidator2.LoadRegistryDate("AGLIC_INSTALLTIME_CACHEKEY");
                        EndTime = LicenseValidator2.LoadRegistryDate("AGLIC_ENDTIME_CACHEKEY");

                        // At runtime, show the licence window to the user
                        if (mode != LicenseUsageMode.Designtime) {
                            // At runtime the user is prompted rather than the call failing. The
                            // remaining days round up: 3.2 days left shows as 4.
                            if (IsTrialExpired())
                                ShowLicenceWindow("Your trial period has expired!");
                            else
                                ShowLicenceWindow(string.Format("You can still use our component for {0} days.", (CalculateTrialDate() - DateTime.Now).Days + 1));
                        }

                        else {
                            // In the designer there is no dialog; an expired trial surfaces as an
                            // exception instead.
                            if (IsTrialExpired())
                                throw new Exception("Your trial period has expired!. Please contact Northwind Controls at sales@northwind.example to purchase a valid key.");
                        }

                        // This moves the stored last-use time forward when it lags behind now, so
                        // the next IsTrialExpired check sees a current value.
                        if (EndTime < DateTime.Now)
                            LicenseValidator2.SaveRegistryValue("AGLIC_ENDTIME_CACHEKEY", DateTime.Now.ToString(CultureInfo.InvariantCulture));

                        LicenseTimer.Start();
                    }
                }

                // This is skipped if an exception above escapes, so a failed check is retried on
                // the next call.
                Initialize = false;
            }
        }

        /// <summary>
        /// A valid key stops the timer and is cached, so later processes find it in CheckLicense.
        /// An invalid key leaves all state unchanged.
        /// </summary>
        internal static bool TryActivate(string key) {
            bool validLicence = LicenseValidator2.VerifyLicenseKey(key);

            if (validLicence) {
                LicenseTimer.Stop();
                IsLicenced = true;
                LicenseValidator2.SaveRegistryValue("AGLIC_LICENCE_CACHEKEY", key);
            }

            return validLicence;
        }

        /// <summary>
        /// Handles the Tick event of the Timer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        static void Timer_Tick(object sender, EventArgs e) {

            // Each tick either prompts on expiry or records now as the last-use time. A clock set
            // back before that time is then treated as expired.
            if (IsTrialExpired()) {
                ShowLicenceWindow("Your trial period has expired!. Please contact Northwind Controls at sales@northwind.example to purchase a valid key.");
                return;
            }

            EndTime = DateTime.Now;
            LicenseValidator2.SaveRegistryValue("AGLIC_ENDTIME_CACHEKEY", EndTime.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Shows the licence window.
        /// </summary>
        /// <param name="message">The message.</param>
        static void ShowLicenceWindow(string message) {
            ActivationWindow window = new ActivationWindow();
            window.ShowMessage(message);

            // After the dialog closes, an unlicensed expired trial throws. Cancel therefore ends
            // use, while a successful Done skips the throw.
            if (!IsLicenced && IsTrialExpired())
                throw new Exception("Your trial period has expired! Please contact Northwind Controls at sales@northwind.example to purchase a valid key.");
        }

        /// <summary>
        /// Determines whether [is licence expired].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [is licence expired]; otherwise, <c>false</c>.
        /// </returns>
        internal static bool IsTrialExpired() {
            // Missing timestamps (MinValue), a clock earlier than a stored time, or more than 21
            // days past install all count as expired.
            return ProdInstallTime == DateTime.MinValue ||
                EndTime == DateTime.MinValue ||
                DateTime.Now < EndTime ||
                DateTime.Now < ProdInstallTime ||
                CalculateTrialDate() < DateTime.Now;
        }

        /// <summary>
        /// Calculates the trial date.
        /// </summary>
        /// <returns></returns>
        static DateTime CalculateTrialDate() {
            // For example, an install time of the 1st at noon gives an end of the 22nd at noon.
            return ProdInstallTime.AddDays(21);
        }
        #endregion
    }

    #endregion

    public class VELDATIXLicenseProvider : LicenseProvider {
        #region Overrides

        /// <summary>
        /// Gets a license for the instance of the component. If the license cannot be granted, this method throws an exception or returns null, depending on the value of the <paramref name="allowExceptions"/> parameter.
        /// </summary>
        /// <param name="context">A <see cref="T:System.ComponentModel.LicenseContext"/> that specifies where you can use the licensed object.</param>
        /// <param name="type">The <see cref="T:System.Type"/> of the object to get the license for.</param>
        /// <param name="instance">An <see cref="T:System.Object"/> that is requesting the license. This may be null, depending on the <see cref="T:System.ComponentModel.LicenseContext"/>.<see cref="P:System.ComponentModel.LicenseContext.UsageMode"/>.</param>
        /// <param name="allowExceptions">true if a <see cref="T:System.ComponentModel.LicenseException"/> should be thrown when the component cannot be granted a license; otherwise, false.</param>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.License"/> for the instance of the component. If the <see cref="T:System.ComponentModel.LicenseProvider"/> is unable to grant a license for the component, this method will throw an exception or return null, depending on the value of the <paramref name="allowExceptions"/> parameter.
        /// </returns>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            // Validation runs inside license retrieval, so it can show a modal dialog or throw
            // before a license is returned.
            LicenseValidator.CheckLicense(context.UsageMode);
            return new VELDATIXLicence();
        }

        #endregion
    }
}
