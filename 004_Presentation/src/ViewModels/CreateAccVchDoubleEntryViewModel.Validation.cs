/*
 * Checks a double-entry accounting voucher before it is saved, using fields already held by the
 * ViewModel such as Date, Entries, _vchType and _warningAlarms. checkHeaderEntries tests the
 * header fields in a fixed order and stops at the first hard failure, after showing a single
 * popup. validateGridRows then checks the entry rows, the totals and the cash rules. Its
 * checkWarnings flag can suppress most popups, so the caller can test validity quietly.
 * emitVgrSplit turns the per-step timings gathered in validateGridRows into one performance line.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Controller.DTOs;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Header-level basic validation before saving.
        /// Only uses the fields already captured in this ViewModel.
        /// </summary>
        private bool checkHeaderEntries()
        {
            // Series is required
            if (string.IsNullOrWhiteSpace(SeriesName))
            {
                // Each hard check shows one popup and returns false, so any later check can rely
                // on every earlier one having passed.
                PopupService.Instance.ShowWarning("Validation Error", "Series is required!");
                return false;
            }

            // Date is required
            if (Date == null)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Date is required!");
                return false;
            }

            // Voucher date must be within current FY
            if (!CommonFunctions.ValidDateInCurFY(Date.Value, "Voucher Date", out var fyMsg))
            {
                // Date.Value is safe to read from here on, because a null Date has already
                // returned false above.
                PopupService.Instance.FieldInvalidMsg(fyMsg, "Invalid Data !!");
                return false;
            }

            // Demo version voucher date restrictions
            if (!CommonFunctions.ValidDemoVchDate(Date.Value, out string demoVchDateMsg))
            {
                PopupService.Instance.ShowWarning("Cannot Save", demoVchDateMsg);
                return false;
            }

            // Freeze check: voucher date must not be in a frozen period
            FreezingService.ReloadFreezeConfig();
            // The freeze configuration is reloaded just before this test, so a period frozen after
            // the form was opened is still caught.
            if (FreezingService.IsDateFrozen(_vchType, _vchSeriesCode, Date.Value, out string freezeMsg))
            {
                PopupService.Instance.ShowWarning("Cannot Save", freezeMsg);
                return false;
            }

            // Soft warning: dates before 01-04-2000
            if (Date != null && Date.Value < new DateTime(2000, 4, 1))
            {
                // This is only a warning and does not return, so saving goes on: a date of
                // 31-03-2000 shows the popup but still passes.
                PopupService.Instance.ShowWarning("Warning", "Date is too far in the past!");
            }

            // GST validation: date >= 2017-07-01 for sales tax / India
            if (CompSettings.SalesTaxReports && CompSettings.Country == (int)CountryType.India)
            {
                // This applies only when sales tax reports are on and the country is India. The
                // comparison is strict, so 30-06-2017 is rejected and 01-07-2017 is accepted.
                if (Date != null && Date.Value < new DateTime(2017, 7, 1))
                {
                    PopupService.Instance.ShowError("Validation Error", "Date cannot be before 01-07-2017 (GST Implementation)!");
                    return false;
                }
            }

            // Invoice number duplicate and required check
            if (_vchNumbering != null && _vchNumbering.NumberingType != 3)
            {
                // Skipped when there is no numbering setup or NumberingType is 3. The result
                // separates a hard error (IsValid false) from a doubtful number (ShowWarning),
                // which the user may accept.
                var bills = _invoiceService.checkForBlankDuplicateVchNo(_vchNumbering, _vchSeriesCode, _vchCode, this.InvoiceNumber, this._inputMode, (int)this._vchType, 0, 0);
                if (!bills.IsValid)
                {
                    PopupService.Instance.ShowError("Validation Error", bills.ErrorMessage);
                    // Asks the view to move focus to the voucher number field; if nothing is
                    // subscribed to FocusRequested, the ?. makes this a no-op.
                    FocusRequested?.Invoke(this, "VchNo");
                    return false;
                }
                else if (bills.ShowWarning)
                {
                    // Answering No keeps the user on the voucher number; answering Yes lets the
                    // remaining header checks run.
                    if (!PopupService.Instance.AskYesNo(bills.ErrorMessage, "Invalid Data !!"))
                    {
                        FocusRequested?.Invoke(this, "VchNo");
                        return false;
                    }
                }
            }

            // PDC date check for Payment (19) / Receipt (14)
            if (CompSettings.EnablePDC)
            {
                // Runs only when PDC is enabled and the voucher is a Payment or Receipt. The
                // voucher counts as PDC when Type equals pdcType2Str(1), compared without regard
                // to case.
                if (_vchType == (short)CommonFunctions.TranType.PAYMENT || _vchType == (short)CommonFunctions.TranType.RECEIPT)
                {
                    // If voucher type is PDC
                    if (string.Equals(pdcType2Str(1), Type, StringComparison.OrdinalIgnoreCase)) // 1 = PDC
                    {
                        // A null PDCDate and DateTime.MinValue are both treated as "not entered".
                        if (PDCDate == null || PDCDate == DateTime.MinValue)
                        {
                            PopupService.Instance.ShowWarning("Validation Error", "PDC Date is required for PDC Vouchers!");
                            return false;
                        }
                    }
                }
            }

            // Reached only when every hard check passed; the pre-2000 warning may have been shown
            // on the way.
            return true;
        }

        /// <summary>
        /// Row-by-row validation to be run when Save/Print is clicked.
        /// - Voucher must not be empty
        /// - Debit/Credit totals must match
        /// - No completely blank rows in between
        /// - Each non-empty row must have Account Name, D/C and an amount
        /// - Account validity checks
        /// - Negative cash, Cash/Bank presence and daily cash limit warnings
        /// </summary>
        private bool validateGridRows(bool checkWarnings)
        {
            // Timing breakdown, reported through emitVgrSplit on each exit that records it.
            var sw            = System.Diagnostics.Stopwatch.StartNew();
            // Millisecond totals and call counts for each costly helper, passed unchanged to
            // emitVgrSplit. Exits that return before a step ran report zero for it.
            long swValidateAcc    = 0;   // time spent inside ValidateAccountForEntry
            long swGetAccBal      = 0;   // time spent in getAccountBalance (cash-balance check)
            long swGetDrCrAmt     = 0;   // time spent in getDrCrAmtIn1DayWithCash (daily limit check)
            long swCachedAccMast  = 0;   // time spent in getCachedAccMast loops
            long swCashLimitLoop  = 0;   // total wall time of the checks after the row loop
            int  rowsScanned      = 0;
            int  validateAccCalls = 0;
            int  getAccBalCalls   = 0;
            int  getDrCrAmtCalls  = 0;
            int  cachedAccMastCalls = 0;

            // Cash Contra vouchers skip the empty check here and rely instead on the debit and
            // credit Cash/Bank checks after the row loop.
            if (_vchType != (short)CommonFunctions.TranType.CASH_CONTRA)
            {
                // The voucher counts as empty when Entries is null, has no rows, or has no row
                // with a positive Debit or Credit.
                if (Entries == null || Entries.Count == 0 ||
                    !Entries.Any(e => e.Debit > 0 || e.Credit > 0))
                {
                    // When checkWarnings is false the method still returns false, but without a
                    // popup.
                    if (checkWarnings)
                    {
                        PopupService.Instance.ShowWarning("Validation Error", "Voucher cannot be empty!");
                    }
                    emitVgrSplit(sw, swValidateAcc, swGetAccBal, swGetDrCrAmt, swCachedAccMast,
                        swCashLimitLoop, rowsScanned, validateAccCalls, getAccBalCalls,
                        getDrCrAmtCalls, cachedAccMastCalls, "EMPTY");
                    return false;
                }
            }

            double sumDebit = 0;
            double sumCredit = 0;

            // First, calculate totals from all rows (simple local calculation)
            calculateTotals();
            // Uses the TotalDebit and TotalCredit values refreshed by calculateTotals just above.
            // Differences up to 0.01 are allowed, so 100.00 against 100.005 passes and 100.00
            // against 100.02 fails.
            if (Math.Abs(TotalDebit - TotalCredit) > 0.01)
            {
                if (checkWarnings) { PopupService.Instance.ShowError("Validation Error", $"Debit ({TotalDebit}) and Credit ({TotalCredit}) totals do not match!"); }
                return false;
            }

            // Then validate no blank rows in between
            int blankRowIdx;
            // For this test a row is blank when it has no account name and both amounts are zero;
            // its D/C value is ignored here.
            if (!CommonFnc.ValidateNoBlankRowsInBetween(Entries, row =>
                    string.IsNullOrWhiteSpace(row.AccountName) &&
                    row.Debit == 0 && row.Credit == 0, out blankRowIdx))
            {
                // blankRowIdx is zero-based, so index 2 is reported as "Row No. - 3".
                if (checkWarnings) { PopupService.Instance.ShowWarning("Validation Error", $"Row No. - {blankRowIdx + 1} is blank."); }
                return false;
            }

            // Bulk pre-validate all account names in one DB call instead of N EXISTS queries
            if (!MasterHelper.ValidateAccVchAccountsExist(Entries.Select(e => e.AccountName), out var bulkValidateError))
            {
                // All names are checked in one bulk step before the per-row loop, so an unknown
                // name is rejected before ValidateAccountForEntry runs on any row.
                if (checkWarnings) { PopupService.Instance.ShowError("Invalid Data !", bulkValidateError); }
                return false;
            }

            // rowCounter advances only for rows that are not fully empty, so messages number the
            // rows that were actually checked.
            int rowCounter = 1;
            // These flags gather Cash/Bank presence across all rows; the Cash Contra and
            // Payment/Receipt checks after the loop read them.
            bool anyCashBankAccount = false;
            bool hasDbCashBankAccount = false;
            bool hasCrCashBankAccount = false;

            // Rows are checked top to bottom and the first failing row ends validation, so only
            // one row error is ever reported.
            for (int i = 0; i < Entries.Count; i++)
            {
                var row = Entries[i];

                // Skip fully empty rows
                if (!(string.IsNullOrWhiteSpace(row.AccountName) &&
                      row.Debit == 0 &&
                      row.Credit == 0 &&
                      string.IsNullOrWhiteSpace(row.DC)))
                {
                    // Basic validations
                    if (string.IsNullOrWhiteSpace(row.AccountName))
                    {
                        // A row with no account name but a positive amount is rejected. A row with
                        // no name, no amount and no D/C was already skipped above.
                        if (row.Debit > 0 || row.Credit > 0)
                        {
                            if (checkWarnings) { PopupService.Instance.ShowWarning("Validation Error", $"Row {rowCounter}: Account Name is required for entered amount."); }
                            return false;
                        }
                    }

                    // This catches a row that has a D/C value but no account name, even when both
                    // amounts are zero.
                    if (string.IsNullOrWhiteSpace(row.AccountName) && !string.IsNullOrWhiteSpace(row.DC))
                    {
                        if (checkWarnings) { PopupService.Instance.FieldInvalidMsg($"Invalid Account Name (S.No. - {rowCounter})", "Invalid Data !!"); }
                        return false;
                    }
                    else if (!string.IsNullOrWhiteSpace(row.AccountName) && string.IsNullOrWhiteSpace(row.DC))
                    {
                        if (checkWarnings) { PopupService.Instance.ShowWarning("Validation Error", $"Row {rowCounter}: Please specify D/C."); }
                        return false;
                    }

                    // Cancelled vouchers may keep rows with zero amounts; for any other voucher, a
                    // named row with D/C set must carry some amount.
                    if (!IsCancelledVoucher && CommonFnc.ifZero(row.Debit) && CommonFnc.ifZero(row.Credit))
                    {
                        if (checkWarnings) { PopupService.Instance.FieldInvalidMsg($"Invalid Amount ( S.No. - {rowCounter} )", "Invalid Data !!"); }
                        return false;
                    }

                    // Validate account exists
                    var _swV = System.Diagnostics.Stopwatch.StartNew();
                    string validateError;
                    // The grid index i is passed here, not rowCounter, so the helper addresses the
                    // row by its position in Entries.
                    bool validateOk = ValidateAccountForEntry(i, out validateError);
                    swValidateAcc += _swV.ElapsedMilliseconds;
                    validateAccCalls++;
                    if (!validateOk)
                    {
                        if (checkWarnings) { PopupService.Instance.ShowError("Invalid Data !", validateError); }
                        emitVgrSplit(sw, swValidateAcc, swGetAccBal, swGetDrCrAmt, swCachedAccMast,
                            swCashLimitLoop, rowsScanned, validateAccCalls, getAccBalCalls,
                            getDrCrAmtCalls, cachedAccMastCalls, "VALIDATE-ACC FAIL");
                        return false;
                    }

                    // This comes after account validation, so a row with a bad account and both
                    // amounts filled reports the account error.
                    if (row.Debit > 0 && row.Credit > 0)
                    {
                        if (checkWarnings) { PopupService.Instance.ShowWarning("Validation Error", $"Row {rowCounter}: Cannot have both Debit and Credit amounts."); }
                        return false;
                    }

                    sumDebit += row.Debit;
                    sumCredit += row.Credit;

                    // The negative-cash alarm runs only when warnings are on and enabled, for a
                    // credited row flagged as Cash/Bank whose account master resolves to a cash
                    // account.
                    if (checkWarnings && _warningAlarms != null && _warningAlarms.NegativeCash != (int)WarningAlarmType.NoWarn && row.tmpIfCashBank && row.Credit > 0)
                    {
                        // A row with no cached account master gives code 0, which skips the
                        // balance lookup.
                        long cashAcCode = row.tmpAccMast != null ? row.tmpAccMast.tmpCode : 0;
                        if (cashAcCode != 0 && MasterHelper.ifCash(cashAcCode))
                        {
                            var _swB = System.Diagnostics.Stopwatch.StartNew();
                            double cashBal = _invoiceService.getAccountBalance(cashAcCode, Date.Value, _vchCode, false);
                            swGetAccBal += _swB.ElapsedMilliseconds;
                            getAccBalCalls++;
                            // The credited amount is added to the balance returned for the voucher
                            // date. For example, a balance of -500 with a credit of 800 gives 300,
                            // which is above 1e-9 and raises the alarm showing 300.
                            double newBal = cashBal + row.Credit;
                            if (newBal > 1e-9)
                            {
                                string fBal = CommonFnc.FormatNum(Math.Abs(newBal), 15, CompSettings.CurDecimal);
                                // AskToContinue lets the user go on and CannotSave blocks. Any
                                // other alarm value that is not NoWarn passes without a popup.
                                if (_warningAlarms.NegativeCash == (int)WarningAlarmType.AskToContinue)
                                {
                                    if (!PopupService.Instance.AskYesNo($"Cash balance is going negative ( {CompSettings.CurSymbol} {fBal} ). Would you like to continue ?", "Negative Cash !"))
                                    {
                                        return false;
                                    }
                                }
                                else if (_warningAlarms.NegativeCash == (int)WarningAlarmType.CannotSave)
                                {
                                    PopupService.Instance.ShowError("Can Not Save ( Negative Cash ) !", $"Cash balance is going negative ( {CompSettings.CurSymbol} {fBal} )");
                                    return false;
                                }
                            }
                        }
                    }

                    // Check Cash/Bank account presence
                    if (row.tmpIfCashBank)
                    {
                        // Presence is tracked whatever the amount sign, while the debit and credit
                        // flags need a positive amount on that side.
                        anyCashBankAccount = true;
                        if (row.Debit > 0) hasDbCashBankAccount = true;
                        if (row.Credit > 0) hasCrCashBankAccount = true;
                    }

                    rowCounter++;
                    rowsScanned++;
                }
            }

            // End of the per-row loop; the checks below are timed separately.
            _ = sw.ElapsedMilliseconds;
            // Times everything after the row loop, including the daily-limit passes, for the
            // cashLimitLoop figure.
            var swCashLimit = System.Diagnostics.Stopwatch.StartNew();
            // A Cash Contra voucher that is not cancelled must have at least one debited and one
            // credited Cash/Bank row.
            if (checkWarnings && _vchType == (short)CommonFunctions.TranType.CASH_CONTRA && !_cancelledVoucher)
            {
                if (!hasDbCashBankAccount)
                {
                    PopupService.Instance.FieldInvalidMsg("No Debit Cash/Bank Account has been specified.", "Invalid Data !!");
                    return false;
                }
                if (!hasCrCashBankAccount)
                {
                    PopupService.Instance.FieldInvalidMsg("No Credit Cash/Bank Account has been specified.", "Invalid Data !!");
                    return false;
                }
            }

            // For Payment/Receipt when no cash/bank account: ask for confirmation
            if (checkWarnings)
            {
                // A Payment or Receipt without any Cash/Bank row is allowed only if the user
                // confirms.
                if (_vchType == (short)CommonFunctions.TranType.PAYMENT || _vchType == (short)CommonFunctions.TranType.RECEIPT)
                {
                    if (!anyCashBankAccount && !_cancelledVoucher)
                    {
                        if (!PopupService.Instance.AskYesNo("No Cash/Bank Account has been specified. Want to continue.", "No Account specified"))
                        {
                            return false;
                        }
                    }
                }
            }

            // Daily cash transaction limit check
            if (checkWarnings && _warningAlarms != null && _warningAlarms.CashTranGreaterThanSpecifiedAmt != (int)WarningAlarmType.NoWarn)
            {
                // Daily cash-limit check in two passes. The first pass adds the absolute amount of
                // every row whose parent group is cash; for each row it takes Debit when positive,
                // otherwise Credit.
                double cashTranAmt = 0;
                bool cashFound = false;

                for (int i = 0; i < Entries.Count; i++)
                {
                    var row = Entries[i];
                    if (string.IsNullOrWhiteSpace(row.AccountName)) continue;

                    var _swA = System.Diagnostics.Stopwatch.StartNew();
                    var acc = getCachedAccMast(row);
                    swCachedAccMast += _swA.ElapsedMilliseconds;
                    cachedAccMastCalls++;

                    if (acc != null && MasterHelper.ifCash(acc.tmpParentGrpCode))
                    {
                        cashTranAmt += Math.Abs(row.Debit > 0 ? row.Debit : row.Credit);
                        cashFound = true;
                    }
                }

                if (cashFound)
                {
                    // The second pass runs only when the voucher has a cash row. It checks every
                    // named row that is neither cash nor bank as the counterparty of that cash.
                    for (int i = 0; i < Entries.Count; i++)
                    {
                        var row = Entries[i];
                        if (string.IsNullOrWhiteSpace(row.AccountName)) continue;

                        var _swA = System.Diagnostics.Stopwatch.StartNew();
                        var acc = getCachedAccMast(row);
                        swCachedAccMast += _swA.ElapsedMilliseconds;
                        cachedAccMastCalls++;
                        if (acc != null && !MasterHelper.ifCashBank(acc.tmpParentGrpCode))
                        {
                            // Check other accounts except Cash/Bank
                            double amtIn1DayAll = 0;
                            double amtIn1DayCash = 0;
                            bool byPassCashAmt = false;

                            // Sale/income and purchase/expense accounts are judged only on this
                            // voucher's cash total. Other accounts add the day's existing turnover
                            // fetched for that account.
                            if (MasterHelper.ifSaleIncome(acc.tmpParentGrpCode) || MasterHelper.ifPurchaseExpense(acc.tmpParentGrpCode))
                            {
                                amtIn1DayAll = cashTranAmt;
                                byPassCashAmt = true;
                            }
                            else
                            {
                                // 1 asks the service for the debit side and 2 for the credit side.
                                // amtIn1DayCash is filled through ref, and amtIn1DayAll adds the
                                // absolute day total to this voucher's cash.
                                short drcr = (row.Debit > 0) ? (short)1 : (short)2;
                                var _swG = System.Diagnostics.Stopwatch.StartNew();
                                amtIn1DayAll = cashTranAmt + Math.Abs(_invoiceService.getDrCrAmtIn1DayWithCash(acc.tmpCode, Date.Value, drcr, _vchCode, ref amtIn1DayCash));
                                swGetDrCrAmt += _swG.ElapsedMilliseconds;
                                getDrCrAmtCalls++;
                            }

                            if (amtIn1DayAll >= _warningAlarms.CashAmt)
                            {
                                // min is the part of this row's amount that the voucher's cash can
                                // cover. With a limit of 10000, voucher cash of 15000, a party
                                // debit of 8000 and earlier cash of 3000, min is 8000, and 8000 +
                                // 3000 = 11000 raises the alarm.
                                double min = Math.Min(Math.Abs(row.Debit > 0 ? row.Debit : row.Credit), cashTranAmt);
                                // For sale/income or purchase/expense rows amtIn1DayCash stays 0,
                                // so min alone must reach the limit: an expense row of 12000
                                // against voucher cash of 15000 triggers it.
                                if (min + Math.Abs(amtIn1DayCash) >= _warningAlarms.CashAmt || (byPassCashAmt && min >= _warningAlarms.CashAmt))
                                {
                                    string type = (row.Debit > 0) ? "paid" : "received";
                                    string type1 = (row.Debit > 0) ? "to" : "from";

                                    string formattedCashLimit = CommonFnc.formatNum(_warningAlarms.CashAmt, 15, CompSettings.CurDecimal);
                                    string formattedPreviousCash = CommonFnc.formatNum(Math.Abs(amtIn1DayCash), 15, CompSettings.CurDecimal);
                                    string formattedCurrentCash = CommonFnc.formatNum(min, 15, CompSettings.CurDecimal);
                                    string str;
                                    // The message for party accounts includes the day's earlier
                                    // cash; the message for sale/purchase accounts states only the
                                    // limit.
                                    if (!byPassCashAmt)
                                    {
                                        str = "You have already " + type +
                                              " Cash " + CompSettings.CurSymbol + " " + formattedPreviousCash +
                                              "; Cur. Amt.- " + CompSettings.CurSymbol + " " + formattedCurrentCash +
                                              " " + type1 + " Party -  '" + row.AccountName +
                                              "', thereby exceeding limit of " + CompSettings.CurSymbol + " " + formattedCashLimit + ".";
                                    }
                                    else
                                    {
                                        str = "Your daily Cash transaction limit of " + CompSettings.CurSymbol + " " + formattedCashLimit +
                                              " has been exceeded from Account -  '" + row.AccountName + "'.";
                                    }

                                    // AskToContinue lets the user proceed. Any other enabled alarm
                                    // value blocks the save here.
                                    if (_warningAlarms.CashTranGreaterThanSpecifiedAmt == (int)WarningAlarmType.AskToContinue)
                                    {
                                        if (!PopupService.Instance.AskYesNo($"{str} Would you like to continue ?", "Warning !!"))
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        PopupService.Instance.ShowError("Can't Proceed !!", str);
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // End of the checks after the row loop.
            swCashLimitLoop = swCashLimit.ElapsedMilliseconds;

            // The "OK" line is recorded only on this fully successful path.
            emitVgrSplit(sw, swValidateAcc, swGetAccBal, swGetDrCrAmt, swCachedAccMast,
                swCashLimitLoop, rowsScanned, validateAccCalls, getAccBalCalls,
                getDrCrAmtCalls, cachedAccMastCalls, "OK");
            return true;
        }

        /// <summary>
        /// Records a timing breakdown line for validateGridRows, with the
        /// given status (OK / EMPTY / VALIDATE-ACC FAIL); totalWall is
        /// measured from the start of the validation.
        /// </summary>
        private void emitVgrSplit(System.Diagnostics.Stopwatch totalSw,
                                  long validateAcc, long getAccBal, long getDrCrAmt,
                                  long cachedAccMast, long cashLimitLoop,
                                  int rowsScanned,
                                  int validateAccCalls, int getAccBalCalls,
                                  int getDrCrAmtCalls, int cachedAccMastCalls,
                                  string status)
        {
            // The total is read from the stopwatch started at the top of validateGridRows, so it
            // covers all work done up to this call.
            long total = totalSw.ElapsedMilliseconds;
            // Passes a single line listing each helper's time and call count, plus the total,
            // which is also given separately as a number.
            SavePerfMarkExplicit(
                $"      ↳↳↳ vgr split [{status}] rows={rowsScanned}: " +
                $"validateAcc={validateAcc}ms({validateAccCalls})  " +
                $"getAccBal={getAccBal}ms({getAccBalCalls})  " +
                $"cashLimitLoop={cashLimitLoop}ms (cachedAccMast={cachedAccMast}ms({cachedAccMastCalls}) " +
                $"getDrCrAmt={getDrCrAmt}ms({getDrCrAmtCalls}))  " +
                $"totalWall={total}ms",
                total);
        }

    }
}
