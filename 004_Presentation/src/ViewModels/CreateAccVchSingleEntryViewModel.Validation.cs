/*
 * Validates an account voucher before saving, in two stages that each stop at the first rule that
 * fails. checkHeaderEntries checks the header: series, date validity and freeze status, the tax
 * start date, voucher-number duplicates and the post-dated cheque date. On the first problem it
 * shows a popup and returns false. validateGridRows checks the entry rows: not empty, a non-zero
 * total, no blank rows in between, known accounts and per-row account rules. Only when warnings
 * are requested does it also apply the Contra-account rule and a daily cash-transaction limit.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Helpers;
using Presentation.Services;
using Domain.Entities;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchSingleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Returns true only when every header rule passes. Each failing rule shows its own popup
        /// and returns false at once, so later rules are not reached.
        /// </summary>
        private bool checkHeaderEntries() 
        {
            if (string.IsNullOrWhiteSpace(SeriesName))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Series is required!");
                return false;
            }

            if(!Date.HasValue)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Date is required!");
                return false;
            }
            if (Date != null)
            { 
                // CommonFunctions.ValidDemoVchDate supplies both the verdict and the message that
                // is shown; a failure blocks saving.
                bool isvalid = CommonFunctions.ValidDemoVchDate(Date.Value,out var errmsg);
                if(!isvalid)
                {                 PopupService.Instance.ShowWarning("Cannot Save", errmsg);
                    return false;
                }
            }

            ////// Validate Date Freeze
            FreezingService.ReloadFreezeConfig();
            // The freeze configuration is reloaded right before this query on every call.
            // Date.Value is safe here because a missing date has already returned false above.
            var isFrozenCheck = FreezingService.IsDateFrozen(
                    _vchType,
                    _vchSeriesCode,
                    Date.Value,
                    out string freezeMessage
                    );

            if (isFrozenCheck)
            {
                PopupService.Instance.ShowWarning("Cannot Save", freezeMessage);
                return false;
            }

            if (Date != null)
            {
                // This is only a warning: a date older than this cutoff shows a popup, but
                // validation goes on and the method can still return true.
                if (Date.Value < new DateTime(2000, 4, 1))
                {
                    PopupService.Instance.ShowWarning("Warning", "Date is too far in the past!");
                }
            }

            // This hard stop applies only when sales tax reports are on and the company's Country
            // setting is 1. The message names the cutoff to the user.
            if (CompSettings.SalesTaxReports && CompSettings.Country == 1)
            {
                if (Date != null)
                {
                    if (Date.Value < new DateTime(2017, 7, 1))
                    {
                        PopupService.Instance.ShowError("Validation Error",
                          "Date cannot be before 01-07-2017 (GST Implementation)!");
                        return false;
                    }
                }
            }

            //// Validate Against VchNo
            if (_vchNumbering != null)
            {
                // Voucher-number checks are skipped entirely when no numbering configuration is
                // loaded or its NumberingType is 3.
                if (_vchNumbering.NumberingType != 3)
                {
                    var result = _invoiceService.checkForBlankDuplicateVchNo(
                                        _vchNumbering,
                                        _vchSeriesCode,
                                        _vchCode,
                                        InvoiceNumber,
                                        _inputMode,
                                        _vchType,
                                        0,
                                        0
                                        );
                    // A hard error blocks saving and raises FocusRequested with "VchNo" so the
                    // view can move focus to the number field.
                    if (!result.IsValid)
                    {
                        PopupService.Instance.ShowError("Validation Error", result.ErrorMessage);
                        FocusRequested?.Invoke(this, "VchNo");
                        return false;
                    }
                    // A soft warning lets the user continue with Yes; No takes the same path as a
                    // hard error.
                    if (result.ShowWarning)
                    {
                        if (!PopupService.Instance.AskYesNo(result.ErrorMessage, "Invalid Data !!"))
                        {
                            FocusRequested?.Invoke(this, "VchNo");
                            return false;
                        }
                    }
                }
            }

            if (CompSettings.EnablePDC)
            {
                if (_vchType == EnumHelper.AccountVoucherType.Receipt || _vchType == EnumHelper.AccountVoucherType.Payment)
                {
                    // The PDC date is required only for Receipt or Payment vouchers whose Type
                    // text matches pdcType2Str(1), compared ignoring case. A null date and
                    // DateTime.MinValue both count as missing.
                    if(string.Equals(pdcType2Str(1), Type, StringComparison.OrdinalIgnoreCase)==true)
                    {
                        if (PDCDate == null || PDCDate.Value == DateTime.MinValue)
                        {
                            PopupService.Instance.ShowWarning("Validation Error", "PDC Date is required for PDC Vouchers!");
                            return false;
                        }
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// checkWarnings controls the popups. When it is false, every failing check returns false
        /// without telling the user, and the Contra and cash-limit checks are skipped, so a silent
        /// call can return true where a warned call would return false.
        /// </summary>
        private bool validateGridRows(bool checkWarnings)
        {


            // A voucher counts as empty when it has no rows or every amount is within 1e-9 of
            // zero, so a grid full of zero amounts is rejected here.
            if (Entries == null || Entries.Count == 0 || !Entries.Any(e => Math.Abs(e.Amount) > 0.000000001))
            {
                if (checkWarnings)
                {
                    PopupService.Instance.ShowWarning("Validation Error", "Voucher cannot be empty!");
                }
                return false;
            }

            var totalVchAmt = Entries.Sum(e => e.Amount);

            calculateTotals();

            // The total is signed, so rows that cancel out pass the emptiness check but fail here:
            // entries of 500 and -500 sum to 0 and are rejected. The sum is taken before
            // calculateTotals runs and is compared for exact equality.
            if (totalVchAmt == 0)
            {
                if (checkWarnings)
                {
                    PopupService.Instance.ShowError("Validation Error", "Voucher Amount cannot be Zero!");
                }
                    return false;
            }
            
            // A row is blank when it has no account name and an exact zero amount. The helper
            // reports a zero-based index, which is shown as index plus one, so index 2 appears as
            // Row No. - 3.
            if (!CommonFnc.ValidateNoBlankRowsInBetween(
                    Entries,
                    row => string.IsNullOrWhiteSpace(row.AccountName) && row.Amount == 0,
                    out int blankRowIndex))
            {
                if (checkWarnings)
                {
                    PopupService.Instance.ShowWarning(
                        "Validation Error",
                        $"Row No. - {blankRowIndex + 1} is blank.");
                }
                return false;
            }

            // Every row's account name, blank ones included, goes to the existence check in one
            // call.
            if (!MasterHelper.ValidateAccVchAccountsExist(
                        Entries.Select(e => e.AccountName),
                        out string validationError))
            {
                if (checkWarnings)
                {
                    PopupService.Instance.ShowError("Invalid Data !", validationError);
                }
                return false;
            }

            // policy is the row number used in messages. It starts at 1 and advances only after a
            // non-blank row passes its checks.
            int policy = 1;

            for (int i = 0; i < Entries.Count; i++)
            {
                // Rows with no account and an exact zero amount are skipped. A row with no account
                // but a non-zero amount fails in the next check.
                var entry = Entries[i];

                // Skip completely blank rows
                if (string.IsNullOrWhiteSpace(entry.AccountName) && entry.Amount == 0)
                    continue;
                {
                    // Check blank account with amount
                    if (string.IsNullOrWhiteSpace(entry.AccountName) && Math.Abs(entry.Amount) > 0.000000001)
                    {
                        if (checkWarnings)
                        {
                            PopupService.Instance.ShowWarning(
                                "Validation Error",
                                $"Row {policy}: Account Name is required for entered amount."
                            );
                        }
                        return false;
                    }
                    // Validate account and group
                    if (!ValidateAccountForEntry(i, out string groupCheckvalidationError))
                    {
                        // ValidateAccountForEntry checks the row at index i and supplies the
                        // message; the popup appears only when warnings are requested.
                        if (checkWarnings)
                        {
                            PopupService.Instance.ShowError("Invalid Data !", groupCheckvalidationError);
                        }
                        return false;
                    }

                    // This rule applies only in warned validation: any row with a non-zero amount
                    // must have tmpIfCashBank set.
                    if (_vchType == (int)VchCode.Contra && checkWarnings)
                    {
                        if (Math.Abs(entry.Amount) > 0.000000001 && entry.tmpIfCashBank == false)
                        {
                            PopupService.Instance.ShowError("Validation Error",
                                $"Row {policy}: Only Cash/Bank Accounts are allowed in Contra Vouchers.");
                            return false;
                        }
                    }
                    policy++;
                }
            }

            if (checkWarnings)
            {
                // The cash-limit check runs when alarm settings are loaded and
                // CashTranGreaterThanSpecifiedAmt is not 1. The value 2 asks the user to confirm,
                // while any other value blocks saving.
                if (_warningAlarms != null && _warningAlarms.CashTranGreaterThanSpecifiedAmt != 1)
                {
                    double amt = 0;

                    bool ifCashTran = false;

                    // amt gathers the cash in this voucher. For Receipt and Payment vouchers, a
                    // cash PaymentMode account adds the absolute voucher total, and each row on a
                    // cash account adds its absolute amount.
                    if (_vchType == EnumHelper.AccountVoucherType.Receipt || _vchType == EnumHelper.AccountVoucherType.Payment)
                    {
                        if (!string.IsNullOrWhiteSpace(PaymentMode))
                        {
                            var acc = _accountService.getAccountByName(PaymentMode);
                            if (acc != null && MasterHelper.ifCash(acc.tmpParentGrpCode))
                            {
                                amt += Math.Abs(totalVchAmt);
                                ifCashTran = true;
                            }
                        }
                    }


                    for (int i = 0; i < Entries.Count; i++)
                    {
                        var row = Entries[i];
                        if (!string.IsNullOrWhiteSpace(row.AccountName))
                        {
                            var acc = _accountService.getAccountByName(row.AccountName);
                            if (acc != null && MasterHelper.ifCash(acc.tmpParentGrpCode))
                            {
                                amt += Math.Abs(row.Amount);
                                ifCashTran = true;
                            }
                        }
                    }
                    // Only when cash is involved is each row on a non-cash, non-bank account
                    // tested against CashAmt. The account is looked up by name again for every row
                    // in each loop.
                    if (ifCashTran)
                    {
                        var ifPayment = _vchType == EnumHelper.AccountVoucherType.Payment;

                        for (int i = 0; i < Entries.Count; i++)
                        {
                            var row = Entries[i];
                            if (!string.IsNullOrWhiteSpace(row.AccountName))
                            {
                                var acc = _accountService.getAccountByName(row.AccountName);
                                if (acc != null && !MasterHelper.ifCashBank(acc.tmpParentGrpCode))
                                {
                                    double amount = 0, otherBankAmt = 0, rowAmt;
                                    bool sp = false;

                                    // SPECIAL EXCEPTION:
                                    // If Payment / Paid To B/s from Inc / Paid From B/s from Exp (i.e., Sale / Purch. A/c) 
                                    // Skip the daily sum Previous Day DrCr Amt (Sales/Purch). dsiplay just  cur.amt
                                    if (MasterHelper.ifSaleIncome(acc.tmpParentGrpCode) || MasterHelper.ifPurchaseExpense(acc.tmpParentGrpCode))
                                    {
                                        // Sale/income and purchase/expense accounts ignore earlier
                                        // activity in the day: amount is just this voucher's cash,
                                        // and sp selects the shorter message.
                                        amount = amt;
                                        sp = true; // SPECIAL EXCEPTION: 
                                    }
                                    else
                                    {
                                        // Other accounts add the absolute amount already recorded
                                        // for this account on this date, querying side 1 for
                                        // Payment and 2 otherwise. The call also fills
                                        // otherBankAmt by ref, and the Date cast needs Date to
                                        // hold a value.
                                        var entryType = ifPayment ? 1 : 2;
                                        var existingAmt = _invoiceService.getDrCrAmtIn1DayWithCash(
                                                           acc.tmpCode, (DateTime)Date, entryType, _vchCode, ref otherBankAmt
                                                        );
                                        amount = amt + Math.Abs(existingAmt);

                                    }

                                    if (amount >= _warningAlarms.CashAmt)
                                    {
                                        // rowAmt caps this row at the voucher's cash. Example with
                                        // CashAmt 200000: amt is 150000, the row is 150000, and
                                        // the query returns 60000 with otherBankAmt set to 60000.
                                        // That gives amount 210000 and rowAmt 150000, and 150000 +
                                        // 60000 reaches the limit, so the message is built.
                                        rowAmt = Math.Min(Math.Abs(row.Amount), amt);

                                        if ((rowAmt + Math.Abs(otherBankAmt) >= _warningAlarms.CashAmt) || (sp && rowAmt >= _warningAlarms.CashAmt))
                                        {
                                            var payType = ifPayment ? "paid" : "received";
                                            var fromTo = ifPayment ? "to" : "from";
                                            // Amounts are formatted with width 15 and the
                                            // company's currency decimals before they go into the
                                            // message.
                                            var limit = CommonFnc.formatNum(_warningAlarms.CashAmt, 15, CompSettings.CurDecimal, true);
                                            var otherAmt = CommonFnc.formatNum(Math.Abs(otherBankAmt), 15, CompSettings.CurDecimal, true);
                                            var curAmt = CommonFnc.formatNum((rowAmt), 15, CompSettings.CurDecimal, true);
                                            string msg;
                                            // CUSTOM MESSAGE
                                            if (sp == true)
                                            {
                                                msg = $"Your daily Cash transaction limit of {CompSettings.CurSymbol} {limit} has been exceeded from Account -  '{row.AccountName}'.";
                                            }
                                            else
                                            {
                                                msg = $"You have already {payType} Cash {CompSettings.CurSymbol} {otherAmt}; " +
                                                              $"Cur. Amt.- {CompSettings.CurSymbol} {curAmt} {fromTo} Party -  '{row.AccountName}', " +
                                                              $"thereby exceeding limit of {CompSettings.CurSymbol} {limit}.";
                                            }

                                            // With setting 2, a Yes lets the loop go on to test
                                            // the remaining rows, so several prompts can appear.
                                            // With any other setting, the first breach blocks
                                            // saving.
                                            if (_warningAlarms.CashTranGreaterThanSpecifiedAmt == 2)
                                            {
                                                if (!PopupService.Instance.AskYesNo(msg + " Would you like to continue ?", "Warning !!"))
                                                {
                                                    return false;
                                                }
                                            }
                                            else
                                            {
                                                PopupService.Instance.ShowError("Can't Proceed !!", msg);
                                                return false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached only when every check passed or each cash-limit prompt was accepted.
            return true;
        }
    }
}
