using Presentation.Services;

namespace Presentation.Helpers
{
    /// <summary>
    /// Opens the "AI Scan" page (FrmOcrBatchScan): with the files a voucher screen picked, or as the
    /// dashboard of earlier scans from the menu.
    /// </summary>
    public static class OcrBatchLauncher
    {
        /// <summary>Opens the page with the picked files logged for scanning as the voucher's type.</summary>
        public static void Open(string[] files, short vchType)
        {
            NavigationService.Instance.NavigateTo(new Views.FrmOcrBatchScan(files, vchType));
        }

        /// <summary>Opens the page with the scans already logged and no new files (type: the page's default).</summary>
        public static void OpenDashboard()
        {
            NavigationService.Instance.NavigateTo(new Views.FrmOcrBatchScan(null, 0));
        }
    }
}
