using System.Diagnostics;

namespace Controller.Services
{
    public partial class GSTINValidationService
    {
        /// <summary>The GST portal's public taxpayer search page.</summary>
        private const string GstinSearchUrl = "https://services.gst.gov.in/services/searchtp";

        /// <summary>The busy text the GSTIN details screen shows while a GSTIN is being validated.</summary>
        public string GetGSTINValidationServiceMessage()
        {
            return "Validating GSTIN from GST portal. Please wait...";
        }

        /// <summary>
        /// Copies the GSTIN (when given) to the clipboard and opens the GST portal's taxpayer search
        /// in the browser, where the user pastes it.
        /// </summary>
        public void SearchGSTINOnPortal(string gstin)
        {
            if (!string.IsNullOrWhiteSpace(gstin))
                System.Windows.Forms.Clipboard.SetText(gstin.Trim());
            Process.Start(new ProcessStartInfo(GstinSearchUrl) { UseShellExecute = true });
        }
    }
}
