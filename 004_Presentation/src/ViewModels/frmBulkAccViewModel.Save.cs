/*
 * Writes grid edits back to the Item Master after a Yes/No confirmation. Each row of AccountList
 * is visited in order. Its trimmed cell text is compared with the Original* snapshot taken at load
 * time, and only changed rows are touched. A changed row's HSN is validated, its ItemDTO is
 * reloaded, the changed fields are applied (as a dated HSN entry or as plain fields), and it is
 * written through modifyItem. Failures are collected in memory and in a log file that is opened
 * only when needed. The finally block always hides the busy overlay, closes the log and records
 * the run in the user log. A completion popup then offers the errors or closes the form.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Registry;
using Controller.BusyObjects;
using Presentation.Services;
using Presentation.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Controller.Interfaces;
using Controller.Services;

namespace Presentation.ViewModels
{
    public partial class frmBulkAccViewModel
    {
        #region ===== Save =====

        // Writes edited HSN Code / Tax Category values back to the Item Master,
        // collecting per-row errors into an error file and recording the run in
        // the utilities user log.

        private void save(object parameter)
        {
            if (!validateAll()) return;

            // Commit any in-flight cell editor so reads see post-edit values.
            CommitGridEdits?.Invoke();

            bool dateWise = _updateDateWiseHSN == "Y";

            // ----- Confirmation -----
            // With DateWise HSN, state the effective date in the confirmation.
            DateTime parsedAsOfDate = DateTime.MinValue;
            // tryParseEffectiveDate accepts only a non-blank dd-MM-yyyy string. When DateWise HSN
            // is off, parsedAsOfDate stays MinValue and is never read.
            if (dateWise && !tryParseEffectiveDate(out parsedAsOfDate))
            {
                PopupService.Instance.ShowWarning("Invalid Date",
                    "Enter a valid date (DD-MM-YYYY) before saving DateWise HSN.", null);
                return;
            }

            string saveConfirm;
            if (dateWise)
            {
                // "DateWise Item Price" wording applies when ApplicableGSTIndia is false.
                string asOfDateStr = parsedAsOfDate.ToString("dd-MM-yyyy");
                // The tail quotes the parsed date back in dd-MM-yyyy form, so the user confirms
                // exactly the date that will key the DateWise HSN entries.
                string tail = Controller.Constants.CompSettings.ApplicableGSTIndia
                    ? "(HSN Codes will be updated as on " + asOfDateStr + ")"
                    : "(DateWise Item Price will be updated as on " + asOfDateStr + ")";
                saveConfirm = "Start Data Saving ?" + "\n\n" + tail;
            }
            else
            {
                saveConfirm = "Start Data Saving ?";
            }
            if (!PopupService.Instance.AskYesNo(saveConfirm, "Save Data !"))
                return;

            // ----- Process -----
            var errors = new StringBuilder();
            int updated = 0;
            int skipped = 0;
            bool aborted = false;

            // The error log is created lazily on the first error; the writer is
            // closed after the per-row loop.
            string logFilePath = null;
            StreamWriter logWriter = null;
            // Every error always lands in the in-memory builder. While logWriter is still null,
            // each call tries again to create the file. If the export path is blank or creation
            // throws, later errors keep retrying and logFilePath may stay null.
            Action<string> WriteError = (line) =>
            {
                errors.AppendLine(line);
                if (logWriter == null)
                {
                    try
                    {
                        string filePath = GSTFunc.GetAppPathForExport(out _);
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);
                            string compCode = GSTFunc.GetCompCodeForFileName();
                            int y1 = CompSettings.CurFY.Year;
                            int y2 = CompSettings.CurFY.AddYears(1).Year;
                            // The file name is built from the export path, the company code and
                            // the two calendar years of the current financial year. If CurFY falls
                            // in year Y, the name ends in "(Y-Y+1).txt".
                            logFilePath = Path.Combine(filePath, "GridError " + compCode + "(" + y1 + "-" + y2 + ").txt");
                            // The append flag is true, so runs within one financial year add to
                            // the same file, each under its own header line.
                            logWriter = new StreamWriter(logFilePath, true);
                            logWriter.WriteLine(" List Of Errors Encountered During Data Saving " + DateTime.Now);
                        }
                    }
                    catch { /* leave logWriter null - errors stay in memory only */ }
                }
                if (logWriter != null)
                {
                    try { logWriter.WriteLine(line); } catch { /* swallow */ }
                }
            };

            // _abortRequested is reset before the loop, so an abort request left over from an
            // earlier save cannot stop this one.
            IsSaveInProgress = true;
            _abortRequested = false;
            PopupService.Instance.ShowBusyOverlay("Saving items...",
                AccountList.Count > 0 ? $"Saving 1 of {AccountList.Count}..." : "Saving...");

            try
            {
                // AccountList holds only the rows that pass any active display filter, so rows
                // hidden by the filter are not saved. Index i is also passed to GetGridText, so
                // grid row order must match AccountList order.
                for (int i = 0; i < AccountList.Count; i++)
                {
                    // Pump the dispatcher between rows so the busy overlay keeps
                    // repainting during the synchronous writes.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));

                    // RequestAbort can only take effect here because the empty Background-priority
                    // invoke above lets queued UI input, such as an abort click, run between rows.
                    if (_abortRequested) { aborted = true; break; }

                    var row = AccountList[i];
                    PopupService.Instance.UpdateBusyOverlayStatus(
                        $"Saving {i + 1} of {AccountList.Count} — {row.Name}");

                    // Trim both cells. GetGridText(i,2) = HSN, (i,3) = Tax Category.
                    string editedHSN = GetGridText != null ? (GetGridText(i, 2) ?? "").Trim() : (row.HSNCode ?? "").Trim();
                    // Column 2 is read for HSN and column 3 for Tax Category. If the host has not
                    // wired GetGridText, the bound row values are used instead.
                    string editedTaxCat = GetGridText != null ? (GetGridText(i, 3) ?? "").Trim() : (row.TaxCategory ?? "").Trim();

                    // The ordinal comparison is done after trimming. An original "1234" against an
                    // edited " 1234 " counts as unchanged, while "abc" against "ABC" counts as
                    // changed.
                    bool hsnChanged = !string.Equals(editedHSN, row.OriginalHSN ?? "", StringComparison.Ordinal);
                    bool taxCatChanged = !string.Equals(editedTaxCat, row.OriginalTaxCategory ?? "", StringComparison.Ordinal);

                    // Only unchanged rows are counted as skipped. Rows that fail later add an
                    // error but count as neither updated nor skipped.
                    if (!hsnChanged && !taxCatChanged) { skipped++; continue; }

                    // Per-row validation
                    if (hsnChanged && !string.IsNullOrEmpty(editedHSN))
                    {
                        // A blank edited HSN skips both checks, so clearing an HSN is allowed. A
                        // non-blank value must be all digits, 2 to 8 of them: "12" passes, while
                        // "123456789" and "12A" fail.
                        if (!Regex.IsMatch(editedHSN, @"^\d+$"))
                        {
                            WriteError($"Item '{row.Name}': HSN/SAC must be numeric only.");
                            continue;
                        }
                        if (editedHSN.Length < 2 || editedHSN.Length > 8)
                        {
                            WriteError($"Item '{row.Name}': HSN/SAC must be 2–8 digits.");
                            continue;
                        }
                    }
                    // Tax Category value is not validated per row.

                    // Load current ItemDTO from DB so we preserve every other field.
                    ItemDTO dto;
                    // The full record is reloaded so that modifyItem receives every other field as
                    // currently stored, not just the two grid columns.
                    try { dto = _itemService.getItemByName(row.Name); }
                    catch (Exception ex) { WriteError($"Item '{row.Name}': load failed – {ex.Message}"); continue; }
                    if (dto == null) { WriteError($"Item '{row.Name}': not found."); continue; }

                    if (hsnChanged)
                    {
                        if (dateWise)
                        {
                            // Update the entry for the effective date, or add one.
                            if (dto.DateWiseHSNInfo == null)
                                dto.DateWiseHSNInfo = new List<DateWiseHSN>();

                            // The match is exact DateTime equality with the parsed date, which
                            // TryParseExact sets to midnight. With two existing entries and no
                            // match, the new entry gets SrNo "3".
                            int existingIdx = dto.DateWiseHSNInfo.FindIndex(h => h.wef == parsedAsOfDate);
                            if (existingIdx >= 0)
                                dto.DateWiseHSNInfo[existingIdx].HSN = editedHSN;
                            else
                                dto.DateWiseHSNInfo.Add(new DateWiseHSN { HSN = editedHSN, wef = parsedAsOfDate, SrNo = (dto.DateWiseHSNInfo.Count + 1).ToString() });
                        }
                        else
                        {
                            // Without DateWise, both HSN fields on the DTO receive the same value.
                            dto.HSNCode = editedHSN;
                            dto.HSNCodeGST = editedHSN;
                        }
                    }
                    if (taxCatChanged)
                    {
                        dto.TaxCategory = editedTaxCat;
                        // A blank category stores code 0. Otherwise the code comes from a Tax
                        // Category master name lookup.
                        dto.tmpTaxCategoryCode = string.IsNullOrEmpty(editedTaxCat)
                            ? 0
                            : MasterHelper.masterName2CodeIfExist(editedTaxCat, MasterConstants.TAX_CATEGORY_MAST);
                    }

                    string err = "";
                    bool autoSaved;
                    // A false return means the write failed, and err holds the reason text that is
                    // logged below.
                    try { autoSaved = _itemService.modifyItem(row.Name, dto, ref err); }
                    catch (Exception ex) { WriteError($"Item '{row.Name}': modifyItem threw – {ex.Message}"); continue; }

                    if (!autoSaved)
                    {
                        WriteError($"Item '{row.Name}': {err}");
                        continue;
                    }

                    // Update original snapshot so subsequent saves don't re-write.
                    row.OriginalHSN = editedHSN;
                    row.OriginalTaxCategory = editedTaxCat;
                    // The bound values are also set to the trimmed text, so the refreshed grid
                    // shows exactly what was stored.
                    row.HSNCode = editedHSN;
                    row.TaxCategory = editedTaxCat;
                    updated++;
                }
            }
            finally
            {
                // The busy overlay is hidden even if something in the loop throws outside the
                // per-row catches.
                IsSaveInProgress = false;
                PopupService.Instance.HideBusyOverlay();
                // Close the error log with the completion banner.
                if (logWriter != null)
                {
                    try { logWriter.WriteLine(" Data Saving Completed " + DateTime.Now); } catch { /* swallow */ }
                    try { logWriter.Dispose(); } catch { /* swallow */ }
                }

                // Audit trail: record the save run in the utilities user log.
                try
                {
                    // When errors exist, the reference text holds both the error-list and
                    // completion phrases, separated by the character with code 2.
                    string refStr = errors.Length > 0
                        ? $"List Of Errors Encountered During Data Saving {DateTime.Now}{((char)2)} Data Saving Completed {DateTime.Now}"
                        : $" Data Saving Completed {DateTime.Now}";
                    BusyObj.os.SaveUtilitesUserLog("M02-08-23",
                        "", "", 3,
                        "Item - " + refStr, true);
                }
                catch
                {
                    // Swallow - a logging failure mustn't mask the actual save outcome.
                }
            }
            // The grid is refreshed after the overlay is gone, so saved rows show their trimmed
            // values.
            RefreshGrid?.Invoke();

            string doneTitle = aborted ? "Save Data !!" : "Data Saved!!";
            // The aborted message omits the count, even though rows saved before the abort stay
            // written.
            string doneMessage = aborted ? "Process Aborted by User." : $"{updated} Item Master(s) Modified Successfully";
            PopupService.Instance.ShowSuccess(doneTitle, doneMessage, () =>
            {
                // This runs only after the user dismisses the completion popup. Any error keeps
                // the form open.
                if (errors.Length > 0)
                {
                    // With a log file, the user is offered the file. Without one, the in-memory
                    // text is shown together with the updated and unchanged counts.
                    if (!string.IsNullOrEmpty(logFilePath))
                    {
                        if (PopupService.Instance.AskYesNo("Some Errors Have Been Encountered During Saving Process. Would You Like to View the Error File ?", "Show Errors !"))
                            tryOpenLogFile(logFilePath);
                    }
                    else
                    {
                        PopupService.Instance.ShowError("Save Completed With Errors",
                            $"{updated} item(s) updated, {skipped} unchanged.\n\nErrors:\n{errors}", null);
                    }
                    return;
                }
                // The form closes only after a run with no errors that was not aborted.
                if (!aborted)
                    RequestClose?.Invoke(this, EventArgs.Empty);
            });
        }

        private static void tryOpenLogFile(string path)
        {
            try
            {
                // Shell execution opens the text file in whatever program the system associates
                // with it. If that fails, the warning gives the path so the file can be found by
                // hand.
                Process.Start(new ProcessStartInfo { FileName = path, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowWarning("Couldn't open error file",
                    $"The error file was saved at:\n{path}\n\n({ex.Message})", null);
            }
        }
        #endregion
    }
}
