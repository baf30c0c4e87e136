/*
 * Holds process-wide state and native bindings. These include a drive-space result type, a lock
 * object, static group-name lists, option texts and numeric codes, and P/Invoke declarations. The
 * declarations cover GetDiskSerial.dll, user and computer names, system metrics and Remote Desktop
 * session queries. DiskInfo is the fixed layout that GetDriveInfo fills.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO.Compression;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using NPOI.SS.Formula.Functions;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Ok, Warning and Critical are 0, 1 and 2, so severities compare by rank. A new
        /// DriveSpaceStatus starts at Ok with a null Message.
        /// </summary>
        public enum DriveSpaceSeverity
        {
            Ok,
            Warning,
            Critical
        }

        public class DriveSpaceStatus
        {
            private DriveSpaceSeverity localDriveSeverity;

            private string localDriveWarningMessage;

            public DriveSpaceSeverity Severity { get { return localDriveSeverity; } set { localDriveSeverity = value; } }

            public string Message { get { return localDriveWarningMessage; } set { localDriveWarningMessage = value; } }
        }

        /// <summary>
        /// One readonly lock object serves the whole static class, so every lock on Gate excludes
        /// every other.
        /// </summary>
        private static readonly object Gate = new object();

        private const long LICENSE_12_MONTHS = 5242880;

        private const int KEYLOG_LEN = 10;

        private static string licenseKey;

        private const long BLOCK_CHECK = 524288000;

        private const long BLOCK_DISABLE = 209715200;

        /// <summary>
        /// These group lists are public, static and mutable: every caller shares them, and they are
        /// null until assigned.
        /// </summary>
        public static List<string> g_Agrps;

        public static List<string> g_Igrps;

        public static List<string> g_CCGrps;

        public static List<string> g_MCgrps;

        public static List<string> g_EmpGrps;

        public static List<string> g_ContGrps;

        private const int INVALID_VALUE = 1;

        private const int INACTIVE_PRD = 2;

        private const int PRD_AFTER_BIN_LIC = 3;

        /// <summary>
        /// Public const texts are compiled into each assembly that uses them, so a changed value
        /// reaches those assemblies only when they are rebuilt.
        /// </summary>
        public const string BCN_NEG_STOCK_ALLOW = "Allow";

        public const string BCN_NEG_STOCK_DONT_ALLOW = "Don't Allow";

        public const string BCN_NEG_STOCK_ALLOW_WITH_WARNING = "Allow with Warning";

        public const string BCN_GENERATION_MODE_AUTOMATIC_TEXT = "Automatic";

        public const string BCN_GENERATION_MODE_MANUAL_TEXT = "Manual";

        /// <summary>
        /// The two spellings are separate constants, so a string equal to one does not equal the
        /// other.
        /// </summary>
        public const string BCN_GENERATION_BASIS_CONTINOUS_TEXT = "Continous";

        public const string BCN_GENERATION_BASIS_CONTINUOUS_TEXT = "Continuous";

        public const string BCN_GENERATION_BASIS_ITEM_PARAM_TEXT = "Item Parameter Values";

        public const string BCN_FORMAT_ALPHANUMERIC_TEXT = "Alpha-numeric";

        public const string BCN_FORMAT_NUMERIC_TEXT = "Numeric";

        public const string PRICE_CATEGORY_TYPE_USER_LEVEL_TEXT = "User Level";

        public const string PRICE_CATEGORY_TYPE_PARTY_LEVEL_TEXT = "Party Level";

        private const int NAME_BUFFER_SIZE = 31;

        /// <summary>
        /// GetSystemMetrics with this index returns nonzero when the process runs in a Remote
        /// Desktop session.
        /// </summary>
        private const int SM_REMOTESESSION = 4096;

        private static IntPtr HWND_MSG_BRD;

        /// <summary>
        /// The discount codes are 0, 1 and 3; no constant here uses 2.
        /// </summary>
        public const int DISCOUNT_SIMPLE = 0;

        public const int DISCOUNT_COMPOUND = 1;

        public const int DISCOUNT_NOT_REQUIRED = 3;

        public const int DD_MM_YYYY = 0;

        public const int MM_DD_YYYY = 1;

        /// <summary>
        /// Month numbers as DateTime.Month returns them, from January as 1 to December as 12; only
        /// the months named here are defined.
        /// </summary>
        private const int MONTH_JAN = 1;

        private const int MONTH_MAR = 3;

        private const int MONTH_APR = 4;

        private const int MONTH_JUN = 6;

        private const int MONTH_JUL = 7;

        private const int MONTH_AUG = 8;

        private const int MONTH_OCT = 10;

        private const int MONTH_DEC = 12;

        public const int FIRST_QTR = 1;

        public const int SECOND_QTR = 2;

        public const int THIRD_QTR = 3;

        public const int FOURTH_QTR = 4;

        /// <summary>
        /// A missing GetDiskSerial.dll surfaces as DllNotFoundException on the first call into it,
        /// not when this class loads.
        /// </summary>
        [DllImport("GetDiskSerial.dll", CharSet = CharSet.Ansi)]
        private static extern void SetLicenseKey(string lic);

        /// <summary>
        /// ref lets the DLL fill the DiskInfo in place; its fixed strings are copied back into
        /// managed strings on return.
        /// </summary>
        [DllImport("GetDiskSerial.dll", CharSet = CharSet.Ansi)]
        private static extern int GetDriveInfo(byte Letter, ref DiskInfo di);

        /// <summary>
        /// With no CharSet given the default is Ansi, so this binds GetUserNameA, while
        /// CharSet.Auto below binds GetComputerNameW.
        /// </summary>
        [DllImport("Advapi32.dll", SetLastError = true)]
        private static extern bool GetUserName(StringBuilder lpBuffer, ref int nSize);

        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool GetComputerName(StringBuilder lpBuffer, ref int nSize);

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentProcessId();

        [DllImport("kernel32.dll")]
        private static extern bool ProcessIdToSessionId(int dwProcessId, out int pSessionId);

        /// <summary>
        /// The buffer returned in ppBuffer is allocated by the system and must be freed with
        /// WTSFreeMemory after reading.
        /// </summary>
        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, SessionInfoClass wtsInfoClass,
            out IntPtr ppBuffer, out int pBytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        /// <summary>
        /// SessionInfoKind has the value 14, the same as ApiFnc.WTS_CLIENT_NAME.
        /// </summary>
        private enum SessionInfoClass
        {
            SessionInfoKind = 14
        }

        /// <summary>
        /// BufferBytes must be allocated with exactly 20 elements to match SizeConst.
        /// </summary>
        /// <summary>
        /// Drive details filled by GetDiskSerial.dll's GetDriveInfo: the model, serial and firmware
        /// texts as fixed ANSI buffers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct DiskInfo
        {
            /// <summary>
            /// Each ByValTStr buffer counts its terminating null, so the texts hold at most 40, 20
            /// and 8 characters. The struct spans 41 + 21 + 9 = 71 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
            public string ModelNumber;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string SerialNumber;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string RevisionNumber;
        }

        /// <summary>
        /// Marshals as a 4-byte length followed by 20 inline bytes, 24 bytes in all.
        /// </summary>
        private struct DriveBuffer
        {
            public int BufferLength;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] BufferBytes;
        }
    }
}
