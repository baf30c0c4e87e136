using System.Diagnostics;

namespace Controller.Services
{
    public partial class SameSeriesService
    {
        /// <summary>The Windows service that relays same-series vouchers (005_BusyMagicRealProcessor).</summary>
        public const string SameSeriesServiceName = "BusyMagicRealProcessor";

        /// <summary>
        /// Whether the same-series relay service is running on this computer (its process is up); false with the
        /// text to show in msg otherwise. showMsg only says the caller shows msg; the check is the same.
        /// </summary>
        public static bool ServiceCheck(out string msg, bool showMsg)
        {
            msg = "";
            Process[] running = Process.GetProcessesByName(SameSeriesServiceName);
            bool up = running.Length > 0;
            foreach (var p in running) p.Dispose();
            if (!up)
                msg = "Same Series service '" + SameSeriesServiceName + "' is not running on this computer. Kindly start the service and try again.";
            return up;
        }
    }
}
