using System;
using Domain.DTOs;
using Controller.Printing.Barcode_Printing.Services;
using Presentation.Views;

namespace Presentation.Services
{
    /// <summary>
    /// Single entry point for putting a generated barcode label PDF on paper.
    /// Asks the <see cref="PrinterClassifier"/> which engine to use:
    /// <list type="bullet">
    /// <item>a thermal/label printer → <see cref="BarcodeLabelPrinter.PrintLabelPdf(string, string, int, bool)"/>
    ///   with one copy;</item>
    /// <item>everything else (a normal office/PDF printer) → the existing
    ///   silent-print path of <see cref="PrintPreviewPage"/>.</item>
    /// </list>
    /// </summary>
    public static class BarcodePrintDispatcher
    {
        /// <summary>
        /// Dispatch barcode-print engine selection for an already-rendered label
        /// PDF at <paramref name="pdfFilePath"/>, sent to the printer described by
        /// <paramref name="printerConfig"/>.
        /// </summary>
        public static void dispatchPrint(string pdfFilePath, PrinterConfigDTO printerConfig)
        {
            // A null config and a config with no driver name are treated alike: nothing prints and
            // no error is raised.
            if (string.IsNullOrEmpty(printerConfig?.winDrvName)) return;  // no configured printer — nothing to dispatch to

            // Classify with the exact Windows driver name we dispatch to.
            if (PrinterClassifier.isThermalLabelPrinter(printerConfig.winDrvName))
            {
                // Thermal printers always get exactly one copy here and the final flag is passed
                // as false; a label PDF that should print several times has to hold several pages.
                BarcodeLabelPrinter.PrintLabelPdf(pdfFilePath, printerConfig.winDrvName, 1, false);
                // Return so a label printer never also goes through the office silent-print path
                // below.
                return;
            }

            // Normal-printer dispatch → existing silent-print flow.
            PrintPreviewPage.openSilentPrintWithPdf(pdfFilePath, printerConfig, false);
        }
    }
}
