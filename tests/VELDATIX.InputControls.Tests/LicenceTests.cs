using System;
using System.ComponentModel;
using Microsoft.Win32;
using VELDATIX.InputControls.Common;
using Xunit;

namespace VELDATIX.InputControls.Tests
{
    /// <summary>
    /// The licence check keeps its state in statics and the registry, so its tests share one class.
    /// </summary>
    public class LicenceTests : IDisposable
    {
        const string InstallTime = "AGLIC_INSTALLTIME_CACHEKEY";
        const string EndTime = "AGLIC_ENDTIME_CACHEKEY";
        const string TestValue = "VELDATIX_TEST_VALUE";

        // The provider does not read the type, and the controls' own types need WPF, which Mono lacks.
        static readonly Type Licensed = typeof(Key);

        class DesignTimeContext : LicenseContext
        {
            public override LicenseUsageMode UsageMode
            {
                get { return LicenseUsageMode.Designtime; }
            }
        }

        public LicenceTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\VELDATIX", true))
            {
                if (key == null)
                    return;
                foreach (string name in new[] { InstallTime, EndTime, TestValue })
                    key.DeleteValue(name, false);
            }
        }

        static void SaveDate(string name, DateTime date)
        {
            Save(name, date.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        static void Save(string name, string value)
        {
            Internals.Call(Internals.LicenseValidator2, "SaveRegistryValue", name, value);
        }

        static DateTime LoadDate(string name)
        {
            return (DateTime)Internals.Call(Internals.LicenseValidator2, "LoadRegistryDate", name);
        }

        static bool TryActivate(string key)
        {
            return (bool)Internals.Call(typeof(LicenseValidator), "TryActivate", key);
        }

        [Fact]
        public void DesignTimeLicenceFollowsTheTrialTimes()
        {
            var provider = new VELDATIXLicenseProvider();
            var context = new DesignTimeContext();

            // No trial recorded.
            Exception noTrial = Assert.Throws<Exception>(() => provider.GetLicense(context, Licensed, null, true));
            Assert.Contains("trial period has expired", noTrial.Message);

            // The clock was set back behind the last use.
            SaveDate(InstallTime, DateTime.Now.AddDays(-1));
            SaveDate(EndTime, DateTime.Now.AddHours(1));
            Assert.Throws<Exception>(() => provider.GetLicense(context, Licensed, null, true));

            // A trial in its second day.
            DateTime lastUse = DateTime.Now.AddHours(-1);
            SaveDate(EndTime, lastUse);
            Assert.IsType<VELDATIXLicence>(provider.GetLicense(context, Licensed, null, true));
            Assert.False(LicenseValidator.IsLicenced);
            Assert.True(LoadDate(EndTime) > lastUse.AddMinutes(30));
        }

        [Fact]
        public void TryActivateRefusesKeysThatAreNotSigned()
        {
            Assert.False(TryActivate("not a key"));
            Assert.False(TryActivate(Convert.ToBase64String(new byte[52])));
            Assert.False(LicenseValidator.IsLicenced);
        }

        [Fact]
        public void RegistryValuesRoundTripAndBadDatesGiveMinValue()
        {
            Save(TestValue, "value");
            Assert.Equal("value", Internals.Call(Internals.LicenseValidator2, "LoadRegistryValue", TestValue));

            DateTime date = new DateTime(2026, 3, 4, 5, 6, 7);
            SaveDate(TestValue, date);
            Assert.Equal(date, LoadDate(TestValue));

            Save(TestValue, "not a date");
            Assert.Equal(DateTime.MinValue, LoadDate(TestValue));
            Assert.Equal(DateTime.MinValue, LoadDate(InstallTime));
        }
    }
}
