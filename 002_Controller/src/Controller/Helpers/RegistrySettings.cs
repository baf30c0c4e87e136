/*
 * Reads and writes string settings in one subkey per section of the application's key under
 * HKEY_CURRENT_USER\Software.
 */
using Microsoft.Win32;

namespace Controller.Helpers
{
    public static class RegistrySettings
    {
        private const string appRegistryPath = "BusyMagic";

        /// <summary>
        /// The value saved under HKCU\Software\BusyMagic\section, or "" when there is none.
        /// </summary>
        public static string GetSetting(string section, string key)
        {
            // Any failure while opening or reading the key gives an empty string instead of an
            // exception.
            try
            {
                using (RegistryKey k = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\" + appRegistryPath + "\\" + section))
                {
                    // A missing section key or value gives "", as does a value that is not a
                    // string, such as a DWORD.
                    return k?.GetValue(key) as string ?? string.Empty;
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Creates the section key when absent and stores null as ""; unlike GetSetting, exceptions
        /// reach the caller.
        /// </summary>
        public static void SaveSetting(string section, string key, string value)
        {
            using (RegistryKey k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\" + appRegistryPath + "\\" + section))
            {
                k.SetValue(key, value ?? string.Empty);
            }
        }
    }
}
