/*
 * Builds a snapshot of machine details, one string per field, each defaulting to "N.A." whenever
 * its source throws or returns blank. Load calls every getter through Safe, so one failing source
 * leaves the other fields untouched, and no getter depends on another or on shared state. Values
 * come from WMI queries, Environment and CultureInfo, the registry, Win32 display calls through
 * P/Invoke, and a MachineIdentifierService instance for the disk serial, machine ID and IP fields.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Heimdall.Licensing;

namespace Presentation.Services
{
    public class SystemInfoService
    {
        [StructLayout(LayoutKind.Sequential)]
        struct DEVMODE
        {
#pragma warning disable 0169
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
#pragma warning restore 0169
        }

        /// <summary>
        /// Passing -1 as the mode number asks for the current display mode instead of an indexed
        /// entry from the mode list.
        /// </summary>
        const int ENUM_CURRENT_SETTINGS = -1;
        /// <summary>
        /// GetDeviceCaps index that returns logical pixels per inch along the screen's width.
        /// </summary>
        const int LOGPIXELSX = 88;

        /// <summary>
        /// ANSI marshalling makes each 32-character ByValTStr field 32 bytes, which matches the
        /// native ANSI structure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        // Result structure
        public class SystemInfoResult
        {
            /// <summary>
            /// Defaults keep "N.A." in any field Load does not assign.
            /// </summary>
            public string ComputerName { get; set; } = "N.A.";
            public string OperatingSystem { get; set; } = "N.A.";
            public string Firewall { get; set; } = "N.A.";
            public string HardDrive { get; set; } = "N.A.";
            public string Memory { get; set; } = "N.A.";
            public string Processor { get; set; } = "N.A.";
            public string NetworkAdapter { get; set; } = "N.A.";
            public string LoggedInUser { get; set; } = "N.A.";
            public string HardDiskNo { get; set; } = "N.A.";
            public string MachineId { get; set; } = "N.A.";
            public string IPAddress { get; set; } = "N.A.";
            public string DateFormat { get; set; } = "N.A.";
            public string TimeFormat { get; set; } = "N.A.";
            public string SystemLanguage { get; set; } = "N.A.";
            public string Resolution { get; set; } = "N.A.";
            public string Scale { get; set; } = "N.A.";
            public string Region { get; set; } = "N.A.";
            public string DotNetVersion { get; set; } = "N.A.";
        }

        public SystemInfoResult Load()
        {
            var info = new SystemInfoResult();

            info.ComputerName    = Safe(GetComputerName);
            info.OperatingSystem = Safe(GetOSName);
            info.Firewall        = Safe(GetFirewallStatus);
            info.HardDrive       = Safe(GetDiskInfo);
            info.Memory          = Safe(GetMemoryInfo);
            info.Processor       = Safe(GetProcessorInfo);
            info.NetworkAdapter  = Safe(GetNetworkAdapters);
            info.LoggedInUser    = Safe(GetLoggedInUser);
            info.DateFormat      = Safe(() => DateTime.Now.ToShortDateString());
            info.TimeFormat      = Safe(() => DateTime.Now.ToLongTimeString());
            info.SystemLanguage  = Safe(GetSystemLanguage);
            info.Resolution      = Safe(GetScreenResolution);
            info.Scale           = Safe(GetScreenScale);
            info.Region          = Safe(GetRegion);
            info.DotNetVersion   = Safe(GetDotNetVersion);

            // Its methods go through Safe as delegates like the local getters, so their failures
            // also become "N.A.".
            var machineSvc = new MachineIdentifierService();
            info.HardDiskNo = Safe(machineSvc.GetHDSerialNoNew);
            info.MachineId  = Safe(machineSvc.GetMachineIDNew);
            info.IPAddress  = Safe(machineSvc.GetIPInfoForSoftlock);

            return info;
        }

        /// <summary>
        /// Null or whitespace results become "N.A."; other results are trimmed; any exception is
        /// caught and also becomes "N.A.".
        /// </summary>
        private static string Safe(Func<string> getter)
        {
            try
            {
                string result = getter();
                return string.IsNullOrWhiteSpace(result) ? "N.A." : result.Trim();
            }
            catch { return "N.A."; }
        }
        private static string GetComputerName()
        {
            return Environment.MachineName;
        }

        private static string GetOSName()
        {
            return QueryWmi(@"\\.\root\CIMV2",
                            "SELECT Caption FROM Win32_OperatingSystem",
                            "Caption");
        }

        private static string GetFirewallStatus()
        {
            // Returns only the first product's display name; if this namespace cannot be
            // connected, the exception reaches Safe and the field becomes "N.A.".
            return QueryWmi(@"\\.\root\SecurityCenter2",
                            "SELECT displayName FROM FirewallProduct",
                            "displayName");
        }

        private static string GetProcessorInfo()
        {
            return QueryWmi(@"\\.\root\CIMV2",
                            "SELECT Name FROM Win32_Processor",
                            "Name");
        }

        private static string GetDiskInfo()
        {
            string val = QueryWmi(@"\\.\root\CIMV2",
                                  "SELECT Size FROM Win32_LogicalDisk WHERE DeviceID='C:'",
                                  "Size");

            if (string.IsNullOrEmpty(val)) return null;

            // Bytes to GiB: 256060514304 / 1073741824 is about 238.475, shown as "Disk: 238.47
            // GB". Both conversions use the current culture, so the decimal separator can vary.
            double size = Convert.ToDouble(val) / (1024 * 1024 * 1024);
            return "Disk: " + Math.Round(size, 2).ToString() + " GB";
        }

        private static string GetMemoryInfo()
        {
            string val = QueryWmi(@"\\.\root\CIMV2",
                                  "SELECT TotalPhysicalMemory FROM Win32_ComputerSystem",
                                  "TotalPhysicalMemory");

            if (string.IsNullOrEmpty(val)) return null;

            // For example, 17179869184 bytes is exactly 16, and Math.Round(16.0, 2).ToString()
            // gives "RAM: 16 GB".
            double gb = Convert.ToDouble(val) / (1024 * 1024 * 1024);
            return "RAM: " + Math.Round(gb, 2).ToString() + " GB";
        }

        private static string GetNetworkAdapters()
        {
            var sb = new System.Text.StringBuilder();

            // Uses the default local scope instead of QueryWmi because it joins every enabled
            // adapter rather than taking the first row.
            using (var searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_NetworkAdapter WHERE NetEnabled=True"))
            {
                foreach (ManagementObject mo in searcher.Get())
                {
                    if (sb.Length > 0) sb.Append(", ");
                    sb.Append(mo["Name"]);
                }
            }

            string result = sb.ToString();
            // The cut can fall in the middle of an adapter name.
            if (result.Length > 50) result = result.Substring(0, 50);
            return result;
        }

        // Generic WMI query — returns first property value or null
        private static string QueryWmi(string scopePath, string query, string property)
        {
            var scope = new ManagementScope(scopePath);
            // Throws if the namespace is unavailable; the caller's Safe wrapper turns that into
            // "N.A.".
            scope.Connect();
            using (var searcher = new ManagementObjectSearcher(scope, new ObjectQuery(query)))
            {
                // Returns the first row whose property is non-null and ignores the rest; no rows
                // or all-null values give null.
                foreach (ManagementObject mo in searcher.Get())
                {
                    object val = mo[property];
                    if (val != null)
                        return val.ToString();
                }
            }
            return null;
        }

        private static string GetLoggedInUser()
        {
            string username = Environment.UserName;
            try
            {
                using (var identity = System.Security.Principal.WindowsIdentity.GetCurrent())
                {
                    var principal = new System.Security.Principal.WindowsPrincipal(identity);
                    // This checks the current process token, so the suffix appears only when that
                    // token is in the Administrators role; on failure the plain user name is kept.
                    bool isAdmin = principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
                    if (isAdmin) username += " (Admin)";
                }
            }
            catch { /* silently skip if permission denied */ }

            return username;
        }
        private static string GetSystemLanguage()
        {
            // InstalledUICulture is the language the OS was installed with, not the current user's
            // UI language.
            return System.Globalization.CultureInfo.InstalledUICulture.DisplayName;
        }

        private static string GetRegion()
        {
            try
            {
                // Throws for a neutral or invariant culture name, which has no region; the catch
                // falls back to CurrentRegion.
                var region = new System.Globalization.RegionInfo(
                    System.Globalization.CultureInfo.CurrentCulture.Name);
                return region.EnglishName;
            }
            catch
            {
                return System.Globalization.RegionInfo.CurrentRegion.EnglishName;
            }
        }

        private static string GetDotNetVersion()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(
                @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                // Reads the installed .NET Framework 4.x version; a missing key or value yields
                // null, which Safe turns into "N.A.".
                return key?.GetValue("Version")?.ToString();
            }
        }

        private static string GetScreenResolution()
        {
            var dm = new DEVMODE();
            // The native call reads dmSize to know which structure version it was given, so it
            // must be set before the call.
            dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            // A null device name selects the display device this thread runs on.
            if (EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref dm))
                return dm.dmPelsWidth.ToString() + "x" + dm.dmPelsHeight.ToString();
            return null;
        }

        private static string GetScreenScale()
        {
            // A zero window handle gets a device context for the whole screen, and the finally
            // block releases it.
            IntPtr hdc = GetDC(IntPtr.Zero);
            if (hdc == IntPtr.Zero) return null;
            try
            {
                int dpi = GetDeviceCaps(hdc, LOGPIXELSX);
                if (dpi <= 0) return null;
                // DPI relative to the 96 DPI baseline: 120 gives 125% and 144 gives 150%.
                return Math.Round(dpi / 96.0 * 100).ToString() + "%";
            }
            finally { ReleaseDC(IntPtr.Zero, hdc); }
        }
    }
}
