// Marks this Windows user as registered for the demo (written for the build from its callers:
// frmValidateOtpForActivationViewModel writes it once the demo OTP is confirmed, frmActivateViewModel
// hides the demo link once it is there, MainWindow starts in demo mode when it is there). It lives under
// the same registry root the program keeps its other settings in.
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Presentation.Services
{
    public static class DemoRegistryMarker
    {
        private const string RegistryPath = "Software\\VB and VBA Program Settings\\SyteRia\\Demo";

        public static void Write(string mobileNumber, string pincode)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                if (key == null) throw new InvalidOperationException("Unable to create or open registry key.");
                key.SetValue("Mobile", mobileNumber ?? "", RegistryValueKind.String);
                key.SetValue("Pincode", pincode ?? "", RegistryValueKind.String);
                key.SetValue("RegisteredOn", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), RegistryValueKind.String);
            }
        }

        public static bool IsRegistered()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath))
            {
                return key != null && !string.IsNullOrEmpty(key.GetValue("RegisteredOn") as string);
            }
        }
    }
}
