/*
 * Manages bill-by-bill references for a single-entry account voucher. For a grid row,
 * UpdateBBDetAccWise resolves the row's account, switching to its general-ledger account when
 * sub-ledgers are kept. If the account qualifies, it opens a details popup with a RefInputDTO;
 * BBDetailsViewModel_CloseRequested later writes the chosen references back into that row through
 * the shared _currentBBRow and _bbDetailsPage fields. UpdateBBDetForPaymentMode does the same for
 * the payment-mode account through a modal popup, storing the result in _paymentModeBillRefs.
 * reconcileOcrBillRefs registers NEW_REF references that lack a ref code, and
 * ProcessBillByBillValidation checks each qualifying row in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchSingleEntryViewModel : System.ComponentModel.INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Returns true when no popup is needed: the row is out of range, the account is blank or
        /// unresolved, bill-by-bill does not apply, or the amount is zero and not forced. It
        /// returns false once the popup has been opened, and the result arrives later through the
        /// close handler. When bill-by-bill does not apply or the amount is zero, the row's
        /// existing references are flushed.
        /// </summary>
        public bool UpdateBBDetAccWise(int row, bool forcedToShowWindow = false)
        {
            if (row < 0 || row >= Entries.Count) return true;
            var currentEntry = Entries[row];
            if (string.IsNullOrWhiteSpace(currentEntry.AccountName)) return true;

            var accMast = getCachedAccMast(currentEntry);
            if (accMast == null) return true;

            var accMastHO = accMast;
            // With sub-ledgers maintained, a sub-group account takes its bill-by-bill settings
            // from the account named by GLName. If that name is empty or the lookup fails, the
            // original account is kept.
            if (Controller.Constants.CompSettings.MaintainSubLedger == true && accMast.TypeOfLedger == (int)Controller.Enums.LEDGER_TYPE.SUB_GROUP)
            {
                var glName = accMast.GLName;
                if (!string.IsNullOrEmpty(glName))
                {
                    var glMasterCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(glName, Controller.Enums.MASTER_TYPE.ACCOUNT);
                    if (glMasterCode > 0)
                    {
                        var glDTO = Controller.Helpers.MasterHelper.getAccountDTO(glMasterCode);
                        if (glDTO != null) accMastHO = glDTO;
                    }
                }
            }

            // Bill-by-bill applies if the parent group qualifies or the company setting forces it
            // for all accounts. Even then, the resolved account must also have BillByBillBalancing
            // set.
            bool ifBillByBillApplicable = Controller.Helpers.MasterHelper.ifBillByBillApplicable(accMastHO.tmpParentGrpCode);
            bool isBillByBillApplicable = ifBillByBillApplicable || Controller.Constants.CompSettings.BillByBillForAllAcc;

            if (!isBillByBillApplicable || accMastHO.BillByBillBalancing == false)
            {
                currentEntry.FlushBillRefs();
                return true;
            }

            double amt = currentEntry.Amount;
            var amtType = (int)Controller.Enums.DEBIT_CREDIT.CREDIT;

            // Math.Abs discards the row's stored sign. A row of 500 becomes -500 DEBIT on a
            // Payment voucher and 500 CREDIT on any other voucher type.
            if (_vchType == (short)Controller.Enums.VCH_TYPE.Payment)
            {
                amt = -Math.Abs(currentEntry.Amount);
                amtType = (int)Controller.Enums.DEBIT_CREDIT.DEBIT;
            }
            else
            {
                amt = Math.Abs(currentEntry.Amount);
                amtType = (int)Controller.Enums.DEBIT_CREDIT.CREDIT;
            }

            // forcedToShowWindow lets the popup open for a zero-amount row. The close handler then
            // rebuilds the row amount from the chosen references.
            if (Math.Abs(amt) <= 0.000000001 && !forcedToShowWindow)
            {
                currentEntry.FlushBillRefs();
                return true;
            }

            // Sync a single existing default ref with the row amount
            // instead of rebuilding it.
            if (currentEntry.BillRefs != null && currentEntry.BillRefs.Count == 1)
            {
                var singleRef = currentEntry.BillRefs[0];
                if (singleRef.Method == (int)Controller.Enums.BILL_REFERENCE_TYPE.DEFAULT_REF &&
                    Math.Abs(amt - singleRef.Value1) > 0.000000001)
                {
                    // This edits the reference object in place, and the same list is passed as
                    // References below, so the popup starts from the synced value.
                    singleRef.Value1 = amt;
                }
            }

            // A negative amount, which only Payment vouchers produce here, uses the sale credit
            // days. A positive amount uses the purchase credit days. A forced zero amount leaves
            // the credit days at 0.
            int creditDays = 0;
            if (amt < -0.000000001) creditDays = accMastHO.CreditDaysForSale;
            else if (amt > 0.000000001) creditDays = accMastHO.CreditDaysForPurc;

            // A positive tmpCode is preferred over Code as the master code sent to the popup.
            long masterCode = accMastHO.tmpCode > 0 ? accMastHO.tmpCode : accMastHO.Code;

            // ItemSrNo is the 1-based row number. tmpPrevRefArr carries the merged references
            // already set on earlier rows of the same account.
            var dto = new Controller.DTOs.RefInputDTO
            {
                MasterName1 = accMastHO.Name,
                MasterType1 = (int)Controller.Enums.MASTER_TYPE.ACCOUNT,
                Value1 = amt,
                VchDate = Date ?? DateTime.Today,
                VchNo = InvoiceNumber ?? "",
                CreditDays = creditDays,
                tmpVchCode = _vchCode,
                tmpMasterCode1 = masterCode,
                tmpVchtype = _vchType,
                InputMode = _inputMode,
                MainCurUnitName = Controller.Constants.CompSettings.CurSymbol,
                AmtType = amtType,
                RecType = (int)Controller.Enums.BILL_REF_RECTYPE.Ledger,
                ItemSrNo = row + 1,
                tmpBranchCode = Controller.Helpers.MasterHelper.getBranchCodeForCurUser(),
                References = currentEntry.BillRefs ?? new List<Controller.DTOs.ReferenceDTO>(),
                tmpPrevRefArr = GetPreviousAccBillRefs(row, currentEntry.AccountName)
            };

            // The row index and page are kept in fields because the popup is not modal.
            // BBDetailsViewModel_CloseRequested needs both fields after this method has returned.
            _currentBBRow = row;
            _bbDetailsPage = new Presentation.Views.FrmBBdetails();
            _bbDetailsPage.ViewModel.SetData(dto);
            _bbDetailsPage.ViewModel.CloseRequested += BBDetailsViewModel_CloseRequested;
            CurrentPopupPage = _bbDetailsPage;
            IsPopupOpen = true;

            return false;
        }

        /// <summary>
        /// Applies the popup result only if the page exists, the stored row is still in range, and
        /// EntryDone is set. On every path it resets _currentBBRow to -1 and closes the popup, so a
        /// cancel leaves the row's references unchanged.
        /// </summary>
        private void BBDetailsViewModel_CloseRequested(object sender, EventArgs e)
        {
            if (_bbDetailsPage != null && _currentBBRow >= 0 && _currentBBRow < Entries.Count)
            {
                var currentEntry = Entries[_currentBBRow];
                if (_bbDetailsPage.ViewModel.EntryDone)
                {
                    var dto = _bbDetailsPage.ViewModel.GetData();
                    // This is evaluated before the references are replaced. Only a row whose
                    // amount was zero, such as one opened with forcedToShowWindow, has its amount
                    // rebuilt from the references.
                    bool preserveAmountOnAdjust = Controller.Helpers.CommonFnc.ifZero(currentEntry.Amount);

                    // Copying the list keeps later changes to dto.References from adding or
                    // removing items in the row's list. The reference objects themselves are still
                    // shared.
                    currentEntry.BillRefs = new List<Controller.DTOs.ReferenceDTO>(dto.References);

                    // Renumbers the references from 1 and stamps the voucher type, record type and
                    // voucher code onto each one.
                    int srNo = 1;
                    foreach (var r in currentEntry.BillRefs)
                    {
                        r.SrNo = srNo++;
                        r.VchType = (int)_vchType;
                        r.tmpRecType = (int)Controller.Enums.BILL_REF_RECTYPE.Ledger;
                        r.tmpVchCode = _vchCode;
                    }

                    if (preserveAmountOnAdjust)
                    {
                        // The references are summed with their signs, and the absolute value is
                        // rounded. For example, references of -300 and -150 on a Payment voucher
                        // give an amount of 450.
                        double refAmount = currentEntry.BillRefs.Sum(r => r.Value1);
                        currentEntry.Amount = Math.Round(Math.Abs(refAmount), Controller.Constants.CompSettings.CurDecimal);
                        calculateTotals();
                        // The grid receives preformatted text. With CurDecimal 2, the format is
                        // F2, so 450 is shown as "450.00".
                        OnGridAmountUpdate?.Invoke(this, new GridAmountUpdateEventArgs
                        {
                            Row = _currentBBRow,
                            Col = (int)ColIndex.AmountCol,
                            FormattedAmount = currentEntry.Amount.ToString($"F{Controller.Constants.CompSettings.CurDecimal}")
                        });
                    }
                }
            }
            _currentBBRow = -1;
            ClosePopup();
        }

        /// <summary>
        /// Merges references from rows above currentRow whose account name matches after trimming,
        /// ignoring case. References are keyed by their trimmed number, also ignoring case, and
        /// references with a blank number are skipped. Amounts are summed into fresh ReferenceDTO
        /// copies, so the rows' own references are not changed. For example, "INV1" 100 on row 0
        /// and "inv1 " 50 on row 2 give one entry worth 150 that keeps row 0's No and Method.
        /// </summary>
        private List<Controller.DTOs.ReferenceDTO> GetPreviousAccBillRefs(int currentRow, string accountName)
        {
            var dict = new Dictionary<string, Controller.DTOs.ReferenceDTO>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrWhiteSpace(accountName)) return new List<Controller.DTOs.ReferenceDTO>();

            for (int i = 0; i < currentRow; i++)
            {
                // This guards against a currentRow larger than the number of entries.
                if (i >= Entries.Count) break;
                var entry = Entries[i];
                if (string.Equals(entry.AccountName?.Trim(), accountName.Trim(), StringComparison.OrdinalIgnoreCase) && entry.BillRefs != null)
                {
                    foreach (var r in entry.BillRefs)
                    {
                        string refNo = r.No?.Trim() ?? "";
                        if (refNo.Length == 0) continue;
                        if (dict.TryGetValue(refNo, out var existing))
                        {
                            existing.Value1 += r.Value1;
                            existing.Value2 += r.Value2;
                        }
                        else
                        {
                            dict[refNo] = new Controller.DTOs.ReferenceDTO
                            {
                                No = r.No,
                                Method = r.Method,
                                Value1 = r.Value1,
                                Value2 = r.Value2,
                                tmpRefCode = r.tmpRefCode,
                                tmpVchCode = r.tmpVchCode
                            };
                        }
                    }
                }
            }
            return dict.Values.ToList();
        }

        /// <summary>
        /// Finds rows that hold a NEW_REF with no ref code and resolves each row's account as the
        /// popup does. For each such stub, it obtains a ref code from BillReferenceService by
        /// reference name, then sets the due date and a signed amount. Other references pass
        /// through unchanged, while stubs with no name or no code are dropped. Any exception is
        /// logged and swallowed, and rows already processed keep their changes.
        /// </summary>
        private void reconcileOcrBillRefs()
        {
            try
            {
                var billRefService = new Controller.Services.BillReferenceService(
                    Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>()
                );
                int srNo = 1;

                foreach (var entry in Entries)
                {
                    if (entry.BillRefs == null || entry.BillRefs.Count == 0) continue;

                    var hasStubNew = entry.BillRefs.Any(r =>
                        r.Method == (int)Controller.Enums.BILL_REFERENCE_TYPE.NEW_REF &&
                        r.tmpRefCode == 0);
                    if (!hasStubNew) continue;

                    var accMast = getCachedAccMast(entry);
                    // An unresolved account clears all references on the row, not just the stubs.
                    if (accMast == null) { entry.FlushBillRefs(); continue; }

                    var accMastHO = accMast;
                    if (Controller.Constants.CompSettings.MaintainSubLedger == true
                        && accMast.TypeOfLedger == (int)Controller.Enums.LEDGER_TYPE.SUB_GROUP)
                    {
                        var glName = accMast.GLName;
                        if (!string.IsNullOrEmpty(glName))
                        {
                            var glMasterCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(
                                glName, Controller.Enums.MASTER_TYPE.ACCOUNT);
                            if (glMasterCode > 0)
                            {
                                var glDTO = Controller.Helpers.MasterHelper.getAccountDTO(glMasterCode);
                                if (glDTO != null) accMastHO = glDTO;
                            }
                        }
                    }

                    long masterCode = accMastHO.tmpCode > 0 ? accMastHO.tmpCode : accMastHO.Code;
                    // A master code of zero also clears the row's references.
                    if (masterCode == 0) { entry.FlushBillRefs(); continue; }

                    bool isPayment = (_vchType == (short)Controller.Enums.VCH_TYPE.Payment);
                    var updatedRefs = new List<Controller.DTOs.ReferenceDTO>();

                    foreach (var r in entry.BillRefs)
                    {
                        if (r.Method != (int)Controller.Enums.BILL_REFERENCE_TYPE.NEW_REF ||
                            r.tmpRefCode != 0) { updatedRefs.Add(r); continue; }

                        // The reference number is preferred, and RefNo is used when the number is
                        // blank.
                        string refName = !string.IsNullOrWhiteSpace(r.No) ? r.No : r.RefNo;
                        if (string.IsNullOrWhiteSpace(refName)) continue;

                        long newRefCode = 0;
                        // A lookup exception counts as code 0, so that stub is dropped without
                        // notice.
                        try { newRefCode = billRefService.GetNewRefCodeFromRefNo(srNo, masterCode, 0, refName); }
                        catch { newRefCode = 0; }

                        if (newRefCode <= 0) continue;

                        r.No         = refName;
                        r.tmpRefCode = newRefCode;
                        r.tmpMasterCode1 = masterCode;

                        try
                        {
                            var dueDate = billRefService.GetNewRefDueDate(newRefCode);
                            // A default DateTime means no due date was found, so any existing
                            // DueDate is kept.
                            if (dueDate != default(DateTime)) r.DueDate = dueDate;
                        }
                        catch { }

                        // Value1 is used when it is nonzero; otherwise NewRefAmount is used. The
                        // sign follows the voucher type: a Value1 of 0 and a NewRefAmount of 200
                        // give -200 on a Payment voucher and 200 on other types.
                        double amt = Math.Abs(r.Value1) > 0.000000001
                            ? Math.Abs(r.Value1)
                            : Math.Abs(r.NewRefAmount);
                        r.Value1 = isPayment ? -amt : amt;

                        updatedRefs.Add(r);
                    }

                    // The list is replaced, so dropped stubs disappear from the row.
                    entry.BillRefs = updatedRefs;
                }
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("reconcileOcrBillRefs",
                    "OCR bill-ref reconcile failed", ex, "", "", 0);
            }
        }

        /// <summary>
        /// Applies the same applicability rules to the payment-mode account. The amount is the sum
        /// of the absolute amounts of all rows, signed opposite to the row side. Rows of 100 and
        /// -40 give 140 CREDIT on a Payment voucher and -140 DEBIT otherwise. The method returns
        /// false only when OpenPopupModal reports false.
        /// </summary>
        private bool UpdateBBDetForPaymentMode()
        {
            if (string.IsNullOrWhiteSpace(PaymentMode)) return true;

            var accMast = _accountService.getAccountByName(PaymentMode);
            if (accMast == null) return true;

            var accMastHO = accMast;
            if (Controller.Constants.CompSettings.MaintainSubLedger == true && accMast.TypeOfLedger == (int)Controller.Enums.LEDGER_TYPE.SUB_GROUP)
            {
                var glName = accMast.GLName;
                if (!string.IsNullOrEmpty(glName))
                {
                    var glMasterCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(glName, Controller.Enums.MASTER_TYPE.ACCOUNT);
                    if (glMasterCode > 0)
                    {
                        var glDTO = Controller.Helpers.MasterHelper.getAccountDTO(glMasterCode);
                        if (glDTO != null) accMastHO = glDTO;
                    }
                }
            }

            bool ifBillByBillApplicable = Controller.Helpers.MasterHelper.ifBillByBillApplicable(accMastHO.tmpParentGrpCode);
            bool isBillByBillApplicable = ifBillByBillApplicable || Controller.Constants.CompSettings.BillByBillForAllAcc;

            if (!isBillByBillApplicable || accMastHO.BillByBillBalancing == false)
            {
                // Stored payment-mode references are cleared whenever bill-by-bill no longer
                // applies, so stale references are not kept.
                _paymentModeBillRefs.Clear();
                return true;
            }

            double totalAmount = Entries.Sum(e => Math.Abs(e.Amount));

            double amt;
            int amtType;
            if (_vchType == (short)Controller.Enums.VCH_TYPE.Payment)
            {
                amt = Math.Abs(totalAmount);
                amtType = (int)Controller.Enums.DEBIT_CREDIT.CREDIT;
            }
            else
            {
                amt = -Math.Abs(totalAmount);
                amtType = (int)Controller.Enums.DEBIT_CREDIT.DEBIT;
            }

            if (Math.Abs(amt) <= 0.000000001)
            {
                _paymentModeBillRefs.Clear();
                return true; // Nothing to adjust
            }

            // A positive amount, which comes from a Payment voucher here, uses the purchase credit
            // days. A negative amount uses the sale credit days.
            int creditDays = 0;
            if (amt < -0.000000001) creditDays = accMastHO.CreditDaysForSale;
            else if (amt > 0.000000001) creditDays = accMastHO.CreditDaysForPurc;

            long masterCode = accMastHO.tmpCode > 0 ? accMastHO.tmpCode : accMastHO.Code;

            // ItemSrNo is fixed at 1 because only one account is involved. Unlike the row DTO,
            // this one passes NextYearPDCDate and no earlier-row references.
            var dto = new Controller.DTOs.RefInputDTO
            {
                MasterName1 = accMastHO.Name,
                MasterType1 = (int)Controller.Enums.MASTER_TYPE.ACCOUNT,
                RecType = (int)Controller.Enums.BILL_REF_RECTYPE.Ledger,
                Value1 = amt,
                VchDate = Date ?? DateTime.Today,
                VchNo = InvoiceNumber ?? "",
                CreditDays = creditDays,
                tmpVchCode = _vchCode,
                tmpMasterCode1 = masterCode,
                tmpVchtype = _vchType,
                InputMode = _inputMode,
                MainCurUnitName = Controller.Constants.CompSettings.CurSymbol,
                AmtType = amtType,
                ItemSrNo = 1,
                tmpBranchCode = Controller.Helpers.MasterHelper.getBranchCodeForCurUser(),
                References = _paymentModeBillRefs ?? new List<Controller.DTOs.ReferenceDTO>(),
                NextYearPDCDate = NextYearPDCDate,
            };

            var bbDetailsPage = new Presentation.Views.FrmBBdetails();
            bbDetailsPage.ViewModel.SetData(dto);
            // This handler only closes the popup. The result is read after OpenPopupModal returns,
            // instead of in a field-based close handler.
            bbDetailsPage.ViewModel.CloseRequested += (s, e) => ClosePopup();

            bool opened = OpenPopupModal(bbDetailsPage, () => bbDetailsPage.ViewModel.EntryDone);

            if (!opened) return false; // user cancelled

            var refDTO = bbDetailsPage.ViewModel.GetData();
            // The references are copied and renumbered in the same way the row close handler does
            // it.
            _paymentModeBillRefs = new List<Controller.DTOs.ReferenceDTO>(refDTO.References);

            int srNo = 1;
            foreach (var r in _paymentModeBillRefs)
            {
                r.SrNo = srNo++;
                r.VchType = (int)_vchType;
                r.tmpRecType = (int)Controller.Enums.BILL_REF_RECTYPE.Ledger;
                r.tmpVchCode = _vchCode;
            }

            return true;
        }

        /// <summary>
        /// Scans the rows in order, skipping rows that are blank, unresolved, not bill-by-bill, or
        /// zero in amount. At the first row that fails validEnforceFullAdjustment, it shows a
        /// warning with the 1-based row number and returns false. If no row fails, it returns true.
        /// </summary>
        private bool ProcessBillByBillValidation()
        {
            for (int i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];
                if (string.IsNullOrWhiteSpace(entry.AccountName)) continue;

                var accMast = getCachedAccMast(entry);
                if (accMast == null) continue;

                var accMastHO = accMast;
                if (Controller.Constants.CompSettings.MaintainSubLedger == true && accMast.TypeOfLedger == (int)Controller.Enums.LEDGER_TYPE.SUB_GROUP)
                {
                    var glName = accMast.GLName;
                    if (!string.IsNullOrEmpty(glName))
                    {
                        var glMasterCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(glName, Controller.Enums.MASTER_TYPE.ACCOUNT);
                        if (glMasterCode > 0)
                        {
                            var glDTO = Controller.Helpers.MasterHelper.getAccountDTO(glMasterCode);
                            if (glDTO != null) accMastHO = glDTO;
                        }
                    }
                }

                bool ifBillByBillApplicable = Controller.Helpers.MasterHelper.ifBillByBillApplicable(accMastHO.tmpParentGrpCode);
                bool isBillByBillApplicable = ifBillByBillApplicable || Controller.Constants.CompSettings.BillByBillForAllAcc;

                if (!isBillByBillApplicable || !accMastHO.BillByBillBalancing) continue;

                double amt = entry.Amount;
                // The sign flip does not affect the zero check below, because that check compares
                // the absolute value.
                if (_vchType == (short)Controller.Enums.VCH_TYPE.Payment) amt = -entry.Amount;
                if (Math.Abs(amt) <= 0.000000001) continue;

                if (!validEnforceFullAdjustment(entry, out string validationError))
                {
                    PopupService.Instance.ShowWarning("Bill-by-Bill Validation", validationError + " ( Row No. - " + (i + 1) + " )");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only for the four listed record-type values, so any other value, including
        /// zero, gives false.
        /// </summary>
        private bool isGSTAdvanceNature(int recType)
        {
            return recType == 56 ||
                   recType == 57 ||
                   recType == 67 ||
                   recType == 68;
        }
    }
}
