using System;
using System.Drawing.Printing;
using System.Linq;
using Controller.Constants;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class RepoptionViewModel
    {
        /// <summary>The custom actions the options screen opens for (CustomActionType): sending by e-mail (62) or SMS (63).</summary>
        private enum RecordSection
        {
            EmailSetting = 62,
            SmsSetting = 63,
        }

        /// <summary>Database providers (GlobalVars.provider): data kept in files under the program's data path (MS Access).</summary>
        private enum ProviderSelected
        {
            BusyPath = Provider.access,
        }

        /// <summary>
        /// Whether a print can go to the printer: a printer is named and Windows has it installed and usable.
        /// On failure the reason is shown when asked.
        /// </summary>
        private static class PrinterAvailability
        {
            internal static bool ensurePrinterReady(string printerName, bool showPopupOnFailure)
            {
                string reason = null;
                if (string.IsNullOrWhiteSpace(printerName))
                    reason = "No printer is selected. Please select a printer.";
                else
                {
                    try
                    {
                        bool installed = PrinterSettings.InstalledPrinters.Cast<string>()
                            .Any(p => string.Equals(p, printerName.Trim(), StringComparison.OrdinalIgnoreCase));
                        if (!installed || !new PrinterSettings { PrinterName = printerName.Trim() }.IsValid)
                            reason = "Printer '" + printerName.Trim() + "' is not available. Please check that it is installed and connected.";
                    }
                    catch (Exception ex)
                    {
                        reason = "Printers could not be read: " + ex.Message;
                    }
                }
                if (reason == null) return true;
                if (showPopupOnFailure) PopupService.Instance.ShowError("Printer Not Available", reason);
                return false;
            }
        }
    }
}
