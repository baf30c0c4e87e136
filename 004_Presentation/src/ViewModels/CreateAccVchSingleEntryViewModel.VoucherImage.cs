/*
 * Handles the voucher image, the Google Drive upload, the checks before saving and building the
 * save DTO for the single-entry accounting voucher screen. The image path is kept in
 * VoucherImagePath. loadVoucherImage fills it either from a temp file written by the image
 * repository or from the configured image folder. The extract, delete and enlarge commands then
 * work on that path. validate() runs in a fixed order and stops at the first failing check.
 * populateDTO() turns the grid into one payment-mode leg plus one AccDetail per filled row, then
 * swaps sub-ledger accounts for their GL accounts. SetField and OnPropertyChanged raise the
 * INotifyPropertyChanged notifications used by the bound properties.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Printing.Services;
using Controller.Registry;
using Controller.Services;
using Domain.Enums;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchSingleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>Opens a SaveFileDialog and saves the current voucher image to the chosen path.</summary>
        private void extractVoucherImage(object? a)
        {
            // Guard: the path must be set and must exist on disk. After a delete or a failed load
            // the path is empty, so nothing is extracted.
            if (string.IsNullOrEmpty(VoucherImagePath) || !File.Exists(VoucherImagePath))
            {
                PopupService.Instance.ShowError("No Image !", "There is no image to extract.");
                return;
            }

            // The filter offers several image extensions. Only the chosen file name is used later,
            // and the encoder below always writes BMP data whatever extension is picked.
            var saveDlg = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Extract Image",
                Filter = "JPEG (*.jpg)|*.jpg|JPEG (*.jpeg)|*.jpeg|Bitmap (*.bmp)|*.bmp|DIB (*.dib)|*.dib|EMF (*.emf)|*.emf|GIF (*.gif)|*.gif|WMF (*.wmf)|*.wmf"
            };
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog (false or null)
            // ends the method without writing anything.
            if (saveDlg.ShowDialog() != true) return;

            // Any I/O or decoding failure below is reported to the user as a popup instead of
            // being thrown.
            try
            {
                // If the source is a PDF, just copy it — ImageSource cannot render PDF pixels.
                if (VoucherImagePath.Length >= 3 &&
                    string.Equals(VoucherImagePath.Substring(VoucherImagePath.Length - 3), "Pdf", StringComparison.OrdinalIgnoreCase))
                {
                    // PDF sources are copied byte for byte, and overwrite is true so an existing
                    // target file is replaced. The test only compares the last three characters of
                    // the path, ignoring case.
                    File.Copy(VoucherImagePath, saveDlg.FileName, true);
                    return;
                }

                // Decodes the image from disk so it can be re-encoded into the chosen file.
                var src = new System.Windows.Media.Imaging.BitmapImage();
                src.BeginInit();
                // OnLoad reads the whole image into memory during EndInit, so the source file is
                // not left open after the decode.
                src.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                // IgnoreImageCache forces a fresh read from disk. This matters because the same
                // temp path can hold a different image after a reload.
                src.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                src.UriSource = new Uri(VoucherImagePath, UriKind.Absolute);
                src.EndInit();
                // Freezing makes the decoded bitmap read-only before it is handed to
                // BitmapFrame.Create.
                src.Freeze();
                var enc = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(src));
                // File.Create truncates an existing file. The using declaration disposes the
                // stream when the try block ends.
                using var fs = File.Create(saveDlg.FileName);
                enc.Save(fs);
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; the dialog choice is not retried.
                PopupService.Instance.ShowError("Could not Extract Image !", ex.Message);
            }
        }

        /// <summary>Prompts for confirmation and deletes the voucher image from the database, clears the path.</summary>
        private void deleteVoucherImage(object? a)
        {
            // The question defaults to No, so pressing Enter keeps the image.
            if (!PopupService.Instance.AskYesNoDefaultNo("Do you want to Delete voucher Image ? ", "Delete Images"))
                return;
            try
            {
                // The repository may resolve to null. The null-conditional call then skips the
                // delete but still clears the path below.
                var imgRepo = ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                // Uses the same voucher code and image kind code 2 that loadVoucherImage and
                // cascadeDeleteVoucherImage use. The long voucher code is cast to int.
                imgRepo?.deleteImageFromDatabase((int)_vchCode, (short)2);
                // Clearing the path empties the inline image control, and the existence guard in
                // extractVoucherImage then rejects extraction.
                VoucherImagePath = "";
                _isVoucherImageInDb = false;
                // The three commands are told to re-query CanExecute so the image buttons refresh
                // now that the path is empty.
                EnlargeVoucherImageCommand?.RaiseCanExecuteChanged();
                ExtractVoucherImageCommand?.RaiseCanExecuteChanged();
                DeleteVoucherImageCommand?.RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                // A failed delete leaves the path and flags as they were, because the exception is
                // raised before they are reset.
                PopupService.Instance.ShowError("Could not Delete Image !", ex.Message);
            }
        }

        /// <summary>Called from the Window after reading an image from the clipboard so the inline control updates.</summary>
        public void RefreshVoucherImage()
        {
            // Goes through the normal load, so the same visibility and storage-mode rules apply to
            // clipboard images.
            loadVoucherImage();
        }

        /// <summary>Loads the voucher image either from the database (temp file) or from the configured image folder.</summary>
        private void loadVoucherImage()
        {
            // Reset first so a hidden control, an unsaved voucher or a failed lookup all leave no
            // stale image from the previous voucher.
            VoucherImagePath = "";
            if (!IsVoucherImageControlVisible) return;

            // Database storage is used when GlobalVars.provider is not 1 and image saving is
            // enabled. This branch always returns, so the folder lookup is never tried as a
            // fallback.
            if (GlobalVars.provider != 1 && CompSettings.EnableAccVchImageSaving)
            {
                // An unsaved voucher has no code yet, so it can have no stored image.
                if (_vchCode <= 0) return;
                try
                {
                    var imgRepo = ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                    // The repository writes the stored image to a temp file and returns its path.
                    // A null repository or a null result becomes an empty string, which leaves the
                    // path empty.
                    string tempPath = imgRepo?.loadImageToTempFile((int)_vchCode, (short)2, InvoiceNumber) ?? "";
                    if (!string.IsNullOrEmpty(tempPath))
                        VoucherImagePath = tempPath;
                }
                catch
                {
                }
                // Exceptions from the repository are swallowed, and the result is the same as
                // having no image.
                return;
            }

            try
            {
                // Folder mode needs both a voucher number and a configured folder. If either is
                // blank the path stays empty.
                string vchNo = InvoiceNumber ?? "";
                string folder = _vchConfig?.VchImageFolderPath ?? "";
                if (!string.IsNullOrWhiteSpace(vchNo) && !string.IsNullOrWhiteSpace(folder))
                {
                    // ImageHelper works out the file for this voucher number inside the folder. An
                    // empty result means no image was found.
                    string imgPath = ImageHelper.getVoucherImagePath(folder, vchNo);
                    if (!string.IsNullOrEmpty(imgPath))
                        VoucherImagePath = imgPath;
                }
            }
            catch
            {
            }
        }

        /// <summary>Removes the stored voucher image from the database for the given voucher.</summary>
        private void cascadeDeleteVoucherImage(long vchCode)
        {
            // Mirrors the storage rule in loadVoucherImage: when provider is 1 no image was put in
            // the database, so there is nothing to remove.
            if (GlobalVars.provider == 1) return;
            // Unsaved vouchers (code 0 or less) have no stored image.
            if (vchCode <= 0) return;
            try
            {
                var imgRepo = ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                // Errors are swallowed so that a failed image delete never stops the surrounding
                // voucher delete.
                imgRepo?.deleteImageFromDatabase((int)vchCode, (short)2);
            }
            catch
            {
            }
        }

        /// <summary>Generates the voucher PDF and uploads it to Google Drive, storing the resulting link and file name.</summary>
        private void handleGoogleDriveUpload(long vchCode)
        {
            // Receives the error text from generatePdf by ref. The upload below still runs
            // whatever it holds.
            string? errorMsg = null;
            try
            {
                // Looks up the print report for this voucher type using the false variant first,
                // and falls back to the true variant when that yields 0.
                int reportId = CommonFnc.vchType2PRID(_vchType, false);
                if (reportId == 0)
                    reportId = CommonFnc.vchType2PRID(_vchType, true);

                string docName;
                // Journal and Contra get fixed display names. Every other type takes its name from
                // the report id, for example a report name such as Payment appears in the prompt
                // and in the popup titles.
                if (_vchType == VoucherConstants.JOURNAL)
                    docName = "Journal";
                else if (_vchType == VoucherConstants.CONTRA)
                    docName = "Contra";
                else
                    docName = CommonFnc.prid2Name(reportId);

                string prompt;
                // Without a voucher number the prompt warns that numbering keeps the uploaded
                // document unique, but the user can still go on.
                if (!string.IsNullOrWhiteSpace(InvoiceNumber))
                    prompt = "Do you want to upload " + docName + " on Google Drive ?";
                else
                    prompt = "Voucher Numbering is essential to maintain uniqueness of " + docName + ". Do you still want to upload " + docName + " on Google Drive ?";

                // Answering No ends the method before any PDF is generated.
                if (!PopupService.Instance.AskYesNo(prompt, "Upload " + docName + " !!"))
                    return;

                string fileTitle;
                // The file title is the full voucher type name, with "-" and the trimmed voucher
                // number added when a number exists. Special characters are then cleaned out so
                // the title can be used as a file name.
                if (CommonFnc.BlankStr(InvoiceNumber))
                    fileTitle = CommonFnc.vchType2FullName(_vchType, 0L, false);
                else
                    fileTitle = CommonFnc.vchType2FullName(_vchType, 0L, false) + "-" + InvoiceNumber.Trim();
                fileTitle = GSTFunc.CheckSpecialCharacters(fileTitle).Trim();

                string tempDir = CommonFnc.getTempPdfGenerationPath();
                string filePath;
                // When provider is 1 the temp file is named by the title alone. Otherwise the
                // company code is put in front, for example compCode 5 and title T gives "5_T".
                if (GlobalVars.provider == 1)
                    filePath = Path.Combine(tempDir, fileTitle);
                else
                    filePath = Path.Combine(tempDir, GlobalVars.compCode + "_" + fileTitle);

                var printingService = new PrintingService();
                bool printed = false;
                // The request identifies the saved voucher by code and series. The code is
                // narrowed from long to int.
                var vchRequest = new VchRequestDTO { vchCode = (int)vchCode, vchSeriesCode = _vchSeriesCode };
                // A blank configured format name falls back to "STANDARD".
                string formatName = CommonFnc.BlankStr(_vchConfig?.DocFormatName) ? "STANDARD" : _vchConfig!.DocFormatName;
                var printRequest = new PrintingRequestDTO
                {
                    repId = (short)reportId,
                    vchRequest = vchRequest,
                    formatName = formatName,
                    entity = EntityType.Voucher,
                    outputFilePath = filePath + ".pdf",
                    updateFileName = false,
                    printerConfig = printingService.getHardwareConfig()
                };
                // The request, the printed flag and the error message are all passed by ref and
                // may be updated by the printing service.
                printingService.generatePdf(ref printRequest, PrintOutputType.Pdf, ref printed, ref errorMsg);

                // The extension is added here so the upload reads the same path the PDF was
                // written to (outputFilePath above).
                filePath += ".pdf";
                // On Drive the file carries the title without the company-code prefix.
                string driveFileName = fileTitle + ".pdf";
                // The result tuple is used as success flag (Item1), error text (Item2) and
                // document link (Item3).
                var uploadResult = GoogleDriveService.Instance.uploadDocumentToDrive(filePath, driveFileName, null);
                if (uploadResult.Item1)
                {
                    var invRepo = ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>();
                    // The link and the Drive file name are saved against the voucher code only
                    // after a successful upload.
                    invRepo.updateGoogleDriveDocLink(vchCode, uploadResult.Item3);
                    invRepo.updateGoogleDriveDocName(vchCode, driveFileName);
                    PopupService.Instance.ShowSuccess(docName + " Uploaded !", docName + " uploaded successfully on Google Drive.");
                }
                else
                {
                    // A failed upload shows the service's own error text and saves nothing.
                    PopupService.Instance.ShowError("Google Drive Upload", uploadResult.Item2);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Google Drive Upload", "Error uploading to Google Drive: " + ex.Message);
            }
        }

        /// <summary>
        /// Subscribed to each grid row: an Amount change recalculates the voucher totals, and an
        /// AccountName change loads the image for the newly chosen account.
        /// </summary>
        private void Entry_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AccEntryViewModel.Amount))
            {
                calculateTotals();
            }
            else if (e.PropertyName == nameof(AccEntryViewModel.AccountName))
            {
                if (sender is AccEntryViewModel ent)
                    loadPartyImage(ent.AccountName);
            }
        }

        /// <summary>True if voucher account balance is frozen for the row's account — caller should block.</summary>
        private bool runAccEntryAccBalCheck(AccEntryViewModel entry)
        {
            // A null row is treated as not frozen, so the caller does not block.
            if (entry == null) return false;
            return runAccEntryAccBalCheckByName(entry.AccountName);
        }

        /// <summary>Public-facing overload — resolves account by name and runs the freeze check.</summary>
        public bool RunAccEntryAccBalCheckByName(string accountName)
        {
            // Public wrapper so callers outside the view model can run the same check and show the
            // same error popup.
            return runAccEntryAccBalCheckByName(accountName);
        }

        private bool runAccEntryAccBalCheckByName(string accountName)
        {
            // Each guard returns false (allow) when the check cannot apply: freezing is off, there
            // is no voucher date, the name is blank, or the name does not resolve to an account
            // code above 0.
            if (!CompSettings.DataFreezed4Account) return false;
            if (!Date.HasValue) return false;
            if (string.IsNullOrWhiteSpace(accountName)) return false;

            int accCode = _invoiceService.getAccountCode(accountName);
            if (accCode <= 0) return false;

            // When the account balance is frozen for this date, the service's message is shown and
            // true is returned so the caller blocks the entry.
            if (FreezingService.IsAccountBalanceFrozen(accCode, Date.Value, out string msg))
            {
                PopupService.Instance.ShowError("Invalid Data !", msg);
                return true;
            }
            return false;
        }





        /// <summary>
        /// Checks run in order and the first failure shows its popup and returns false, so later
        /// checks, including the database duplicate lookup and the balance query, only run once the
        /// cheaper ones have passed.
        /// </summary>
        private bool validate()
        {
            if (string.IsNullOrWhiteSpace(SeriesName))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Series is required");
                return false;
            }

            if (Date == null)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Date is required");
                return false;
            }

            // Date Range Check
            if (!CommonFunctions.ValidDateInCurFY(Date.Value, "Voucher Date", out string valDrMsg))
            {
                // Date must lie in the current financial year; the message text comes from the
                // range check itself.
                PopupService.Instance.FieldInvalidMsg(valDrMsg);
                return false;
            }

            // Payment Mode Check
            if (string.IsNullOrWhiteSpace(PaymentMode))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Invalid Payment Mode");
                // FocusRequested lets the view move the cursor to the payment mode field.
                FocusRequested?.Invoke(this, "PaymentMode");
                return false;
            }

            // The payment mode must name an existing account whose parent group counts as cash or
            // bank. An unknown name fails the same way as a blank one.
            var paymentModeAccount = _accountService.getAccountByName(PaymentMode);
            if (paymentModeAccount == null || !MasterHelper.ifCashBank(paymentModeAccount.tmpParentGrpCode))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Invalid Payment Mode");
                FocusRequested?.Invoke(this, "PaymentMode");
                return false;
            }

            if (CompSettings.EnablePDC)
            {
                // The PDC date is only required when PDC is enabled, the voucher is a Payment or
                // Receipt, and the Type text matches pdcType2Str(1) ignoring case. A date of
                // DateTime.MinValue counts as missing.
                if ((_vchType == VoucherConstants.PAYMENT || _vchType == VoucherConstants.RECEIPT) && string.Equals(pdcType2Str(1), Type, StringComparison.OrdinalIgnoreCase))
                {
                    if (PDCDate == null || PDCDate == DateTime.MinValue)
                    {
                        PopupService.Instance.ShowWarning("Validation Error", "PDC Date is required for PDC Vouchers!");
                        return false;
                    }
                }
            }

            // Duplicate check
            if (_invoiceService.checkDuplicateVoucher(SeriesName, InvoiceNumber, _vchType, _vchCode))
            {
                // The duplicate lookup uses series, number, type and the current voucher code.
                PopupService.Instance.ShowError("Validation Error", "Duplicate Voucher Number! Please use a different Series or Number.");
                return false;
            }

            // Extra date floor applied only when sales tax reports are on and the company country
            // setting is 1.
            if (CompSettings.SalesTaxReports && CompSettings.Country == 1)
            {
                if (Date != null && Date < new DateTime(2017, 7, 1))
                {
                    PopupService.Instance.ShowError("Validation Error", "Date cannot be before 01-07-2017 (GST Implementation)!");
                    return false;
                }
            }

            // Grid entries validation
            bool hasValidEntry = false;
            // A null or empty grid fails before the total and row checks.
            if (Entries == null || Entries.Count == 0)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Grid cannot be empty");
                return false;
            }

            // Only rows with an account name count towards the voucher total, so an amount on a
            // nameless row is left out here and is rejected by the row loop below.
            double totalAmt = Entries.Where(e => !string.IsNullOrWhiteSpace(e.AccountName)).Sum(e => e.Amount);

            // Row-level validation with blank-row-between-data guard
            bool hadDataRow = false;
            // Walks from the last row up. After the first non-empty row is seen, any fully empty
            // row above it is an error. For rows [filled, empty, filled], index 1 fails with "Row
            // No. - 2 is blank". Trailing empty rows such as [filled, empty] pass.
            for (int i = Entries.Count - 1; i >= 0; i--)
            {
                var entry = Entries[i];
                // A row is empty only when both its amount is near zero (within 1e-9) and its
                // account name is blank.
                bool isRowEmpty = Math.Abs(entry.Amount) <= 1e-9 && string.IsNullOrWhiteSpace(entry.AccountName);

                // Blank row sandwiched between filled rows — flag and stop validation.
                if (isRowEmpty && hadDataRow)
                {
                    PopupService.Instance.ShowWarning("Validation Error", $"Row No. - {i + 1} is blank.");
                    return false;
                }
                if (!isRowEmpty)
                    hadDataRow = true;

                // An amount with no account fails. The reverse, an account with a zero amount,
                // passes here and is skipped by populateDTO.
                if (Math.Abs(entry.Amount) > 1e-9 && string.IsNullOrWhiteSpace(entry.AccountName))
                {
                    PopupService.Instance.ShowWarning("Validation Error", $"Row {i + 1}: Account Name is required if Amount is entered.");
                    return false;
                }

                if (!string.IsNullOrWhiteSpace(entry.AccountName))
                {
                    // Contra specific validation
                    if (_vchType == VoucherConstants.CONTRA && !entry.tmpIfCashBank)
                    {
                        PopupService.Instance.ShowError("Validation Error", $"Row {i + 1}: Only Cash or Bank accounts are allowed in Contra Vouchers.");
                        return false;
                    }

                    hasValidEntry = true;
                }
            }

            if (!hasValidEntry)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please enter at least one transaction row.");
                return false;
            }

            // A zero total fails even when rows are filled, for example +100 and -100.
            if (totalAmt == 0)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Voucher Amount cannot be Zero.");
                return false;
            }





            // Enforce negative cash warning
            if (_warningAlarms != null && _warningAlarms.NegativeCash != 1 && _vchType == VoucherConstants.PAYMENT)
            {
                if (paymentModeAccount != null && paymentModeAccount.tmpCode != 0 && MasterHelper.ifCash(paymentModeAccount.tmpCode))
                {
                    // The balance is fetched for the payment mode as of the voucher date, with the
                    // current voucher code passed in.
                    double bal = _invoiceService.getAccountBalance(PaymentMode, Date.Value, _vchCode, false);
                    // The check fires when balance plus voucher total is above 0. For example, a
                    // balance of 500 and a total of 200 give 700, and that amount is shown
                    // formatted with the company currency symbol and decimals.
                    double cashTot = bal + totalAmt;
                    if (cashTot > 0)
                    {
                        string displayBal = CommonFnc.FormatNum(Math.Abs(cashTot), 15, CompSettings.CurDecimal);
                        if (_warningAlarms.NegativeCash == 3)
                        {
                            PopupService.Instance.ShowError("Can Not Save ( Negative Cash ) !", "Cash balance is going negative ( " + CompSettings.CurSymbol + " " + displayBal + " )");
                            return false;
                        }
                        else if (_warningAlarms.NegativeCash == 2)
                        {
                            if (!PopupService.Instance.AskYesNo("Cash balance is going negative ( " + CompSettings.CurSymbol + " " + displayBal + " ). Would you like to continue ?", "Negative Cash !"))
                                return false;
                        }
                    }
                }
            }

            // Final hook that runs last, after every built-in check has passed.
            if (!validateSaving())
            {
                return false;
            }

            return true;
        }

        private bool validateSaving()
        {
            return true;
        }

        private InvoiceDTO populateDTO()
        {
            // Split narration into Narration1 and Narration2
            string[] narLines = (Narration ?? "").Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            // Only the first two lines of the narration are kept. For "A\r\nB\nC", Narration1
            // becomes "A", Narration2 becomes "B", and "C" is dropped.
            VchOtherInfoDetails.Narration1 = narLines.Length > 0 ? narLines[0] : "";
            VchOtherInfoDetails.Narration2 = narLines.Length > 1 ? narLines[1] : "";

            // The date falls back to today when it is unset. This DTO object is also where the
            // narration lines set above end up.
            var dto = new InvoiceDTO
            {
                VchType = _vchType,
                VchSeriesName = SeriesName,
                VchNo = InvoiceNumber,
                Date = Date ?? DateTime.Today,
                AutoVchNo = (int)_autoVchNo,
                GSTRectype = (short)GSTRecTypeStr2Num(GSTNature),
                VchOtherInfoDetails = VchOtherInfoDetails,
                AccEntries = new List<AccDetail>(),
                SubAccEntries = new List<SubAccDetail>(),
                tmpVchConfig = _vchConfig,
                ModifyRemarks = ModifyRemarks ?? "",
                MasterName1 = PaymentMode, // Refer Only for Menu1 Entry Details
                MasterName2 = string.Empty, // Refer Only for Menu2 Entry Details
                Cancelled = _cancelledVoucher,
                OmitVchNumberTags = _inputMode != 2 && (_vchNumbering?.NumberingType == 1)
            };

            // --- Build shared Short Narration for AccEntries (first non-empty across grid rows) ---
            string sharedAccShortNar = string.Empty;
            if (_vchConfig != null && !_vchConfig.SkipShortNarration)
            {
                // Takes the short narration of the first grid row that has one, even a row without
                // an account, and uses it as the voucher-level short narration.
                sharedAccShortNar = Entries
                    .FirstOrDefault(e => !string.IsNullOrWhiteSpace(e.ShortNarration))
                    ?.ShortNarration ?? string.Empty;
            }
            dto.ShortNar = sharedAccShortNar;

            // --- Build shared Instrument Details for Account Entries (Bank / Cash) ---
            if (ShowInstrumentColumns)
            {
                // Instrument details at voucher level come from the first row with an instrument
                // number. Without one they are an empty number and type 0.
                var firstGridRow = Entries.FirstOrDefault(e => !string.IsNullOrWhiteSpace(e.InstNo));
                dto.InstrumentNo = firstGridRow?.InstNo ?? string.Empty;
                dto.InstrumentType = (short)(firstGridRow != null ? CommonFnc.instrumentStr2Type(firstGridRow.InstType) : 0);
            }

            // --- PDC Settings ---
            if (CompSettings.EnablePDC && string.Equals(pdcType2Str(1), Type, StringComparison.OrdinalIgnoreCase)
                && (_vchType == VoucherConstants.PAYMENT || _vchType == VoucherConstants.RECEIPT))
            {
                // Non-PDC vouchers always get TranType 0 and a MinValue PDC date, so a PDC date
                // entered earlier is discarded when the type changes.
                dto.TranType = 1; // 1 = PDC
                dto.PDCDate = PDCDate ?? DateTime.MinValue;
            }
            else
            {
                dto.TranType = 0;
                dto.PDCDate = DateTime.MinValue;
            }

            dto.VchGstSumAcc = _vchGstSumAcc;
            // GST info is attached only when the GST dialog was completed and produced a non-zero
            // record type.
            if (_gstInfoCompleted && _gstJVData != null && _gstJVData.RecType != 0)
            {
                dto.GSTInfo = _gstJVData;
            }

            // Bill Refs
            dto.MaintainAccWiseBillRef = true;

            // Total / Payment Mode Entry
            double totalAmt = Entries.Where(e => !string.IsNullOrWhiteSpace(e.AccountName)).Sum(e => e.Amount);
            int srNo = 1;

            // The payment-mode leg is built only when a payment mode exists and the named-row
            // total is non-zero. It takes SrNo 1, so grid rows start at 2.
            if (!string.IsNullOrWhiteSpace(PaymentMode) && Math.Abs(totalAmt) > 1e-9)
            {
                var paymentModeAccount = _accountService.getAccountByName(PaymentMode);
                // This leg balances the grid: its amount is the sum of all named rows, for example
                // rows of 300 and 200 give a leg of 500.
                var paymentAcDet = new AccDetail
                {
                    SrNo = srNo++,
                    AccountName = PaymentMode,
                    tmpAccCode = _invoiceService.getAccountCode(PaymentMode),
                    tmpAccMast = paymentModeAccount,
                    tmpIfCashBank = paymentModeAccount != null && MasterHelper.ifCashBank(paymentModeAccount.tmpParentGrpCode),
                    VchType = _vchType,
                    Date = dto.Date,
                    VchNo = dto.VchNo,
                    AmtMainCur = totalAmt,
                    AmtAltCur = 0,
                    AltCurCode = 0,
                    AltCurConRate = 0
                };
                if (_vchConfig != null && !_vchConfig.SkipShortNarration)
                {
                    paymentAcDet.ShortNar = sharedAccShortNar;
                }

                // Copy instrument details (Bank / Cash) to the payment-mode AccDetail leg
                if (ShowInstrumentColumns)
                {
                    // Repeats the first-row instrument lookup so the payment-mode leg carries the
                    // same instrument as the voucher header.
                    var firstGridRow = Entries.FirstOrDefault(e => !string.IsNullOrWhiteSpace(e.InstNo));
                    paymentAcDet.InstrumentNo = firstGridRow?.InstNo ?? string.Empty;
                    paymentAcDet.InstrumentType = firstGridRow != null
                        ? CommonFnc.instrumentStr2Type(firstGridRow.InstType)
                        : 0;
                }

                // The payment-mode leg's amount type depends only on the voucher type: 2 for
                // Payment, 1 for everything else.
                if (_vchType == VoucherConstants.PAYMENT)
                {
                    paymentAcDet.AmountType = 2;
                }
                else
                {
                    paymentAcDet.AmountType = 1;
                }

                // Payment Mode Bill Refs
                if (_paymentModeBillRefs != null && _paymentModeBillRefs.Count > 0)
                {
                    // Bill references are renumbered from 1 and stamped with this voucher's type
                    // and code. The same objects are changed in place and then attached to the
                    // leg.
                    int billSrNo = 1;
                    foreach (var br in _paymentModeBillRefs)
                    {
                        br.SrNo = billSrNo++;
                        br.VchType = _vchType;
                        br.tmpRecType = 1; // Party
                        br.tmpVchCode = _vchCode;
                        paymentAcDet.BillRefs.Add(br);
                    }
                }






                dto.AccEntries.Add(paymentAcDet);
            }

            // Only rows with both an account name and a non-zero amount become legs. Their SrNo
            // carries on from the payment-mode leg.
            foreach (var entry in Entries)
            {
                if (!string.IsNullOrWhiteSpace(entry.AccountName) && Math.Abs(entry.Amount) > 1e-9)
                {
                    var acDet = new AccDetail
                    {
                        SrNo = srNo++,
                        AccountName = entry.AccountName,
                        tmpAccCode = _invoiceService.getAccountCode(entry.AccountName),
                        tmpAccMast = entry.tmpAccMast,
                        tmpIfCashBank = entry.tmpIfCashBank,
                        VchType = _vchType,
                        Date = dto.Date,
                        VchNo = dto.VchNo,
                        AmtMainCur = entry.Amount,
                        AmtAltCur = 0,
                        AltCurCode = 0,
                        AltCurConRate = 0
                    };

                    if (_vchConfig != null && !_vchConfig.SkipShortNarration)
                    {
                        // The "---" short narration is stored as empty. When short narration is
                        // skipped every leg gets an empty string.
                        acDet.ShortNar = entry.ShortNarration == "---" ? "" : (entry.ShortNarration ?? string.Empty);
                    }
                    else
                    {
                        acDet.ShortNar = string.Empty;
                    }

                    // Row instrument details are copied only when the row has an instrument type.
                    // Otherwise the leg keeps its defaults.
                    if (ShowInstrumentColumns && !string.IsNullOrWhiteSpace(entry.InstType))
                    {
                        acDet.InstrumentNo = entry.InstNo ?? string.Empty;
                        acDet.InstrumentType = CommonFnc.instrumentStr2Type(entry.InstType);
                    }
                    // A row without an explicit amount type gets one derived from the voucher type
                    // and the sign of the amount.
                    acDet.AmountType = entry.AmountType != 0 ? entry.AmountType : getAmountType(_vchType, entry.Amount);
                    acDet.BrokerInvolved = entry.BrokerInvolved;
                    acDet.Broker = entry.Broker ?? "";
                    acDet.BrokerageMode = (short)CommonFnc.getBrokerageStr2Type(entry.BrokerageMode);
                    acDet.Brokerage = entry.Brokerage;
                    acDet.BrokerageAmt = entry.BrokerageAmt;

                    if (entry.SubLedgerCol != null && entry.SubLedgerCol.Count > 0)
                    {
                        // Sub-ledger items are tied to their parent leg through acDet.SrNo and
                        // inherit its amount type, date and number.
                        var subAccs = mapSubLedgerItemsToSubAccDetails(entry.SubLedgerCol, dto.Date, dto.VchNo, acDet.AmountType, acDet.SrNo);
                        dto.SubAccEntries.AddRange(subAccs);
                    }

                    // Bill refs
                    if (entry.BillRefs != null && entry.BillRefs.Count > 0)
                    {
                        // Row bill references get the same in-place renumbering as the
                        // payment-mode bill references, starting again at 1 for each row.
                        int billSrNo = 1;
                        foreach (var br in entry.BillRefs)
                        {
                            br.SrNo = billSrNo++;
                            br.VchType = _vchType;
                            br.tmpRecType = 1; // Party/Account
                            br.tmpVchCode = _vchCode; // if exists, or 0
                            acDet.BillRefs.Add(br);
                        }
                    }


                    dto.AccEntries.Add(acDet);
                }
            }

            // Swap SL entries with their GL
            replaceSLEntryWithGL(dto);

            // TDS
            dto.TDSApplicable = _tdsApplicableForSave;
            // When TDS does not apply, or no details were saved, an empty list is sent instead of
            // null.
            dto.TDSDets = (_tdsApplicableForSave ? _savedTDSDets : null)?.Cast<object>().ToList() ?? new List<object>();

            // Cost Centres
            if (CompSettings.CostCentres && CCEntries != null && CCEntries.Count > 0)
            {
                // Cost centre rows are copied into DTOs stamped with the voucher's type, number
                // and date. When cost centres are off or absent, CCEntries keeps whatever default
                // the DTO has.
                dto.CCEntries = CCEntries.Select(c => new CCDataDTO
                {
                    SrNo = c.SrNo,
                    CCName = c.CCName,
                    AccName = c.AccName,
                    AmtMainCur = c.AmtMainCur,
                    ShortNar = c.ShortNar,
                    tmpAccCode = c.tmpAccCode,
                    VchType = _vchType,
                    VchNo = dto.VchNo,
                    Date = dto.Date
                }).ToList();
            }

            return dto;
        }

        /// <summary>
        /// Swaps any Sub-Ledger Account rows to General Ledger.
        /// Each sub-ledger account row is copied to SubAccEntries
        /// and replaced by its GL account in AccEntries.
        /// </summary>
        private void replaceSLEntryWithGL(InvoiceDTO dto)
        {
            // Does nothing unless sub-ledger maintenance is on.
            if (!CompSettings.MaintainSubLedger) return;

            for (int i = 0; i < dto.AccEntries.Count; i++)
            {
                var ae = dto.AccEntries[i];
                // Legs whose account master has TypeOfLedger 1 are treated as sub-ledger accounts.
                // A copy of each is added to SubAccEntries with the next sequence number, and
                // GridSrNo links it back to the leg.
                if (ae.tmpAccMast != null && ae.tmpAccMast.TypeOfLedger == 1)
                {
                    var subAc = new SubAccDetail
                    {
                        SrNo = dto.SubAccEntries.Count + 1,
                        AccountName = ae.AccountName,
                        AmtMainCur = ae.AmtMainCur,
                        AmtAltCur = ae.AmtAltCur,
                        AmountType = ae.AmountType,
                        CashFlow = ae.CashFlow,
                        ShortNar = ae.ShortNar,
                        Date = ae.Date,
                        VchType = ae.VchType,
                        VchNo = ae.VchNo,
                        TranType = ae.TranType,
                        SettlementAcc = ae.SettlementAcc,
                        tmpAccMast = ae.tmpAccMast
                    };
                    subAc.GridSrNo = ae.SrNo;
                    dto.SubAccEntries.Add(subAc);

                    string glName = ae.tmpAccMast.GLName;
                    if (!string.IsNullOrEmpty(glName))
                    {
                        // The leg is rewritten to the GL account only when the GL name resolves to
                        // a code above 0 and an account DTO. If not, the leg keeps the sub-ledger
                        // account even though the sub-ledger copy was already added.
                        long glCode = MasterHelper.masterName2CodeIfExist(glName, MasterConstants.ACC_MAST);
                        if (glCode > 0)
                        {
                            var glAcc = MasterHelper.getAccountDTO(glCode);
                            if (glAcc != null)
                            {
                                ae.AccountName = glAcc.Name;
                                ae.tmpAccMast = glAcc;
                                ae.tmpAccCode = (int)glCode;
                                ae.tmpIfCashBank = MasterHelper.ifCashBank(glAcc.tmpParentGrpCode);
                                // Assigns the element back into the list. For a reference-type
                                // AccDetail this changes nothing; for a value type it would be
                                // needed.
                                dto.AccEntries[i] = ae;
                            }
                        }
                    }
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? name = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propName = null)
        {
            // Equal values return false and raise no notification. The field is only updated, and
            // the notification raised, when the value really changes.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propName);
            return true;
        }
    }
}
