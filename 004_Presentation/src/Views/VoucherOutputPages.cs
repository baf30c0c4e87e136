// What a saved voucher's after-save steps open, shared by the invoice, the accounting voucher and
// the stock journal pages: the print options page (FrmRepoption) for a document format, the accounts voucher,
// the e-mail (62) or the SMS (63); any other page (the voucher's item barcodes, a new barcode format) the
// same way; and the upload of the voucher's document to Google Drive, as the accounting vouchers'
// handleGoogleDriveUpload does it.
using System;
using System.IO;
using System.Windows.Controls;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Printing.Services;
using Controller.Registry;
using Controller.Services;
using Domain.Enums;
using Presentation.Services;
using Presentation.ViewModels;
using Step = Presentation.ViewModels.CreateAccVchDoubleEntryViewModel.AfterSaveActionType;

namespace Presentation.Views
{
    internal static class VoucherOutputPages
    {
        /// <summary>
        /// The print options page for the saved voucher (it follows the series' format, copies and print options):
        /// the document in its format slot, or the accounts voucher (faVch), handed to e-mail or SMS by the custom
        /// action; next runs once the user is back on the page that was showing.
        /// </summary>
        public static void openPrintOptions(int vchType, long vchCode, int customActionType, bool faVch, int slot, int prevFyYear, Action next)
        {
            var cfg = Vch_ListingConfig.getConfig(vchType);
            open(faVch ? new FrmRepoption(RepoptionSection.Accounting, 0, vchCode, customActionType, true, false, slot, prevFyYear)
                : new FrmRepoption(cfg.RepSection, cfg.RepId, vchCode, customActionType, false, false, slot, prevFyYear), next);
        }

        /// <summary>
        /// An accounting voucher's or the invoice's step: the document, the accounts voucher, the e-mail or the SMS.
        /// The single-entry screen's AfterSaveActionType has the same four steps in the same order.
        /// </summary>
        public static void openStep(int vchType, long vchCode, Step step, int slot, int prevFyYear, Action next)
            => openPrintOptions(vchType, vchCode, step == Step.Email ? CustomActionTypesEnum.WhatsAppPDF : step == Step.SMS ? CustomActionTypesEnum.SMS : 0,
                step == Step.PrintAccVch, slot, prevFyYear, next);

        /// <summary>The page, then next once the user is back (plain navigation without one).</summary>
        public static void open(Page page, Action next)
        {
            if (next == null) NavigationService.Instance.NavigateTo(page);
            else NavigationService.Instance.NavigateToAndOnReturn(page, next);
        }

        /// <summary>
        /// The saved voucher's document (its series' format, else STANDARD) written as a PDF and uploaded to Google
        /// Drive under the voucher type and number; its link and file name are kept on the voucher and the result
        /// shown. The caller has asked the user first.
        /// </summary>
        public static void uploadToGoogleDrive(int vchType, long vchCode, int seriesCode, string vchNo, string formatName)
        {
            try
            {
                string docName = CommonFnc.vchType2FullName(vchType, 0, false);
                string title = GSTFunc.CheckSpecialCharacters(docName + (CommonFnc.BlankStr(vchNo) ? "" : "-" + vchNo.Trim())).Trim();
                string path = Path.Combine(CommonFnc.getTempPdfGenerationPath(), (GlobalVars.provider == 1 ? "" : GlobalVars.compCode + "_") + title + ".pdf");
                var printing = new PrintingService();
                var request = new PrintingRequestDTO
                {
                    repId = (short)CommonFnc.vchType2PRID(vchType, false),
                    vchRequest = new VchRequestDTO { vchCode = (int)vchCode, vchSeriesCode = seriesCode },
                    formatName = CommonFnc.BlankStr(formatName) ? "STANDARD" : formatName,
                    entity = EntityType.Voucher,
                    outputFilePath = path,
                    updateFileName = false,
                    printerConfig = printing.getHardwareConfig()
                };
                bool formatNotFound = false;
                string err = null;
                printing.generatePdf(ref request, PrintOutputType.Pdf, ref formatNotFound, ref err);
                var upload = GoogleDriveService.Instance.uploadDocumentToDrive(path, title + ".pdf", null);
                if (!upload.Item1) { PopupService.Instance.ShowError("Google Drive Upload", upload.Item2); return; }
                var invoices = ServiceRegistry.Resolve<IInvoiceRepository>();
                invoices.updateGoogleDriveDocLink(vchCode, upload.Item3);
                invoices.updateGoogleDriveDocName(vchCode, title + ".pdf");
                PopupService.Instance.ShowSuccess(docName + " Uploaded !", docName + " uploaded successfully on Google Drive.");
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Google Drive Upload", "Error uploading to Google Drive: " + ex.Message);
            }
        }
    }
}
