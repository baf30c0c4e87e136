// Marks this Windows user as registered for the demo (its callers:
// frmValidateOtpForActivationViewModel writes it once the demo OTP is confirmed, frmActivateViewModel
// hides the demo link once it is there, MainWindow starts in demo mode while its day runs). It lives under
// the same registry root the program keeps its other settings in.
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Presentation.Services
{
    public static class DemoRegistryMarker
    {
        private const string RegistryPath = "Software\\VB and VBA Program Settings\\SyteRia\\Demo";

        /// <summary>The demo runs for one day from its registration.</summary>
        public static readonly TimeSpan DemoPeriod = TimeSpan.FromDays(1);

        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Registers the demo; a machine gets one demo, so a registration already there is not renewed.
        /// </summary>
        public static void Write(string mobileNumber, string pincode)
        {
            if (IsRegistered()) throw new InvalidOperationException("A demo has already been registered on this machine.");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                if (key == null) throw new InvalidOperationException("Unable to create or open registry key.");
                key.SetValue("Mobile", mobileNumber ?? "", RegistryValueKind.String);
                key.SetValue("Pincode", pincode ?? "", RegistryValueKind.String);
                key.SetValue("RegisteredOn", DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture), RegistryValueKind.String);
            }
        }

        /// <summary>A demo was registered on this machine (running or over).</summary>
        public static bool IsRegistered()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath))
            {
                return key != null && !string.IsNullOrEmpty(key.GetValue("RegisteredOn") as string);
            }
        }

        /// <summary>
        /// The registered demo's day is still running: RegisteredOn is a registration time this
        /// marker writes, not later than now and less than DemoPeriod ago. Any other value ends it.
        /// </summary>
        public static bool IsDemoRunning()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath))
            {
                DateTime now = DateTime.Now;
                return key != null
                    && DateTime.TryParseExact(key.GetValue("RegisteredOn") as string, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime registeredOn)
                    && registeredOn <= now && now < registeredOn + DemoPeriod;
            }
        }
    }
}
