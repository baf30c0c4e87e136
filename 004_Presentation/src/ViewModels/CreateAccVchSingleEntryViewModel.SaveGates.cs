/*
 * Runs the save-time gates in a fixed order and returns false as soon as one fails or the user
 * declines a popup, so later gates never run after an abort. The order is sync entitlement,
 * blank-number warning, external-voucher confirm, voucher notes, header check, grid check,
 * bill-by-bill, PAN check, GST/VAT nature checks, GST Info or GST form, RCM checks, negative
 * total, optional fields, ITC warning, TDS and cost centre. A single stopwatch is restarted
 * between the early gates, so each timing variable holds only its own segment. emitPvsSplitSingle
 * records those segments with a status label on the exits that call it.
 */
using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Enums;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Save-time validation flow for CreateAccVchSingleEntryViewModel:
    ///   sync entitlement, external-voucher warning, voucher notes, header entries, grid rows,
    ///   bill-by-bill, PAN check, GST/VAT nature checks, GST Info popup, RCM liability checks,
    ///   negative total check, optional fields, ITC status warning, TDS popup and cost centre popup.
    ///
    /// Returning false from processAtVchSaving() aborts save (the user dismissed a popup or a
    /// validation failed); true means proceed.
    /// </summary>
    public partial class CreateAccVchSingleEntryViewModel
    {
        private bool processAtVchSaving()
        {
            // Each variable holds the milliseconds of one segment; a segment not yet reached stays
            // 0 in the recorded split. popupMs accumulates time spent waiting on timed popups.
            long extWarnMs = 0, vchNotesMs = 0, checkHeaderMs = 0, validateGridMs = 0, billByBillMs = 0, panLoopMs = 0, mainLoopMs = 0, popupMs = 0;
            // Counts only the timed popups, which are the external-voucher confirm and the PAN
            // popups, despite its name.
            int extWarnPopupCount = 0;

            // Sync-action entitlement check: blocks the save when the user may not add or
            // modify vouchers of this series.
            if (CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO)
            {
                // Input mode 1 is treated as an addition; any other mode is checked as a
                // modification.
                var vsAction = (_inputMode == 1) ? SyncAction.Addition : SyncAction.Modification;
                // A new voucher has no code or earlier series yet, so 0 is passed for both.
                long vsVchCode = (_inputMode == 1) ? 0L : _vchCode;
                long vsOldSeries = (_inputMode == 1) ? 0L : _originalVchSeriesCode;

                // This check runs before the stopwatch starts, so a refusal here returns without
                // recording any split.
                if (!new VoucherSyncEntitlementService()
                        .UserHasAccessToVoucherSyncAction((int)_vchType, vsAction, _vchSeriesCode, vsVchCode, vsOldSeries, out string vsMessage))
                {
                    PopupService.Instance.ShowWarning("Can't Save!", vsMessage);
                    return false;
                }
            }

            // Non-blocking warning: vouchers with a blank number are not posted to branch offices.
            if (CompSettings.EnableDataSyncToBO && string.IsNullOrWhiteSpace(InvoiceNumber)
                && new VoucherSyncEntitlementService().IsVchSeriesTaggedWithAnyBranch(_inputMode == 2, (int)_vchType, _vchSeriesCode))
            {
                // Only a warning: the save continues after it is dismissed.
                PopupService.Instance.ShowWarning("Data Sync !", $"Vouchers having blank voucher no. in Series '{SeriesName}' will not be posted in Branch Office.");
            }

            // Timing starts here, so the sync checks above are not part of any segment.
            var mainStopwatch = System.Diagnostics.Stopwatch.StartNew();

            // External Voucher warning popup.
            if (_inputMode == 2 && _externalVoucher
                && _externalData != null && _externalData.CanEditKeyData && _externalData.WarningType == 2)
            {
                // The text from the external data is placed before the question.
                string msg = $"{_externalData.C2} Are you sure you want to modify this voucher ?";
                // Popup wait time is measured separately so it can be removed from the segment at
                // the extWarnMs assignment.
                var popupTimer = System.Diagnostics.Stopwatch.StartNew();
                bool modify = PopupService.Instance.AskYesNo(msg, "Modify Voucher !");
                popupMs += popupTimer.ElapsedMilliseconds; extWarnPopupCount++;
                if (!modify)
                {
                    emitPvsSplitSingle(extWarnMs, vchNotesMs, checkHeaderMs, validateGridMs, billByBillMs, panLoopMs, mainLoopMs, popupMs, extWarnPopupCount, "external-warn DECLINED");
                    return false;
                }
            }

            // User wait is subtracted so the segment reflects processing only. Example: 1200 ms
            // elapsed with a 1150 ms popup gives extWarnMs = 50.
            extWarnMs = mainStopwatch.ElapsedMilliseconds - popupMs;
            // Restarting here makes the next segment start from zero; the same pattern follows
            // every gate up to the PAN loop.
            mainStopwatch.Restart();

            // Voucher notes popup.
            if (CompSettings.EnableNotesInAccVch)
            {
                if (!showVchNotesPopup())
                {
                    // The segment is captured before recording, so the cancelled gate shows its
                    // own time and every later segment shows 0.
                    vchNotesMs = mainStopwatch.ElapsedMilliseconds;
                    emitPvsSplitSingle(extWarnMs, vchNotesMs, checkHeaderMs, validateGridMs, billByBillMs, panLoopMs, mainLoopMs, popupMs, extWarnPopupCount, "vchNotes CANCELLED");
                    return false;
                }
            }

            // Set whether or not the notes popup was shown; with notes disabled it is just the
            // time of the flag check.
            vchNotesMs = mainStopwatch.ElapsedMilliseconds;
            mainStopwatch.Restart();

            // Header account validation.
            if (!checkHeaderEntries()) { checkHeaderMs = mainStopwatch.ElapsedMilliseconds; emitPvsSplitSingle(extWarnMs, vchNotesMs, checkHeaderMs, validateGridMs, billByBillMs, panLoopMs, mainLoopMs, popupMs, extWarnPopupCount, "checkHeaderEntries FAIL"); return false; }

            // Reached only when checkHeaderEntries passed; on failure the segment is captured
            // inside the one-line branch above.
            checkHeaderMs = mainStopwatch.ElapsedMilliseconds;
            mainStopwatch.Restart();

            // Validate the account-entry grid.
            if (!validateGridRows(true)) { validateGridMs = mainStopwatch.ElapsedMilliseconds; emitPvsSplitSingle(extWarnMs, vchNotesMs, checkHeaderMs, validateGridMs, billByBillMs, panLoopMs, mainLoopMs, popupMs, extWarnPopupCount, "validateGridRows FAIL"); return false; }

            // validateGridRows is called with true; its failure branch records validateGridMs
            // under "validateGridRows FAIL".
            validateGridMs = mainStopwatch.ElapsedMilliseconds;
            mainStopwatch.Restart();

            // Bill-by-Bill.
            if (CompSettings.BillByBill)
            {
                // The payment-mode update runs before the bill-by-bill validation, and a failure
                // in either records billByBillMs under its own status label.
                if (!UpdateBBDetForPaymentMode()) { billByBillMs = mainStopwatch.ElapsedMilliseconds; emitPvsSplitSingle(extWarnMs, vchNotesMs, checkHeaderMs, validateGridMs, billByBillMs, panLoopMs, mainLoopMs, popupMs, extWarnPopupCount, "UpdateBBDetForPaymentMode FAIL"); return false; }
                if (!ProcessBillByBillValidation()) { billByBillMs = mainStopwatch.ElapsedMilliseconds; emitPvsSplitSingle(extWarnMs, vchNotesMs, checkHeaderMs, validateGridMs, billByBillMs, panLoopMs, mainLoopMs, popupMs, extWarnPopupCount, "BillByBill FAIL"); return false; }
            }

            // When bill-by-bill is off, this segment only covers the flag test.
            billByBillMs = mainStopwatch.ElapsedMilliseconds;
            mainStopwatch.Restart();

            // "Party without PAN" check.
            if (_warningAlarms != null && _warningAlarms.SaleReceiptPAN != 1)
            {
                // Codes of accounts already flagged, so one account raises at most one PAN popup.
                var accountsCheckedforPAN = new HashSet<long>();
                // The country code is looked up only when the company country setting is 1;
                // otherwise it stays 0 and the address-country filter below is not applied.
                long countryIndia = CompSettings.Country == 1 ? MasterHelper.masterName2CodeIfExist(CommonFnc.countryCode2Name(1), MasterConstants.COUNTRY_MAST) : 0;
                // Rows are scanned in grid order, so with several accounts missing PAN the first
                // qualifying row decides which popup appears first.
                for (int r = 0; r < Entries.Count; r++)
                {
                    var dr = Entries[r];
                    // Blank grid rows are ignored.
                    if (string.IsNullOrWhiteSpace(dr.AccountName)) continue;

                    // Rows whose account master cannot be found are skipped rather than failing
                    // the save.
                    var accMast = getCachedAccMast(dr);
                    if (accMast == null) continue;
                    // Each account is flagged only once: it is marked checked on its first row that
                    // reaches the limit without a PAN, so a smaller earlier row does not hide a later one.
                    if (accountsCheckedforPAN.Contains(accMast.tmpCode)) continue;
                    // Only accounts whose parent group makes PAN applicable are checked.
                    if (!MasterHelper.ifPANApplicable(accMast.tmpParentGrpCode)) continue;

                    int typeOfDealer = 0;
                    // A non-numeric dealer type parses as 0 and is still checked; only dealer type
                    // 5 is exempt.
                    int.TryParse(accMast.TypeOfDealerGST, out typeOfDealer);
                    if (typeOfDealer == 5) continue;

                    // An account with no address is not filtered out here; it is checked like a
                    // domestic one.
                    if (CompSettings.Country == 1 && accMast.Address != null)
                    {
                        if (accMast.Address.CountryCode != countryIndia) continue;
                    }

                    // The absolute amount is compared, so debit and credit rows meet the same
                    // limit. Example: -60000 against SRAmt 50000 gives 60000, which triggers when
                    // PAN is blank.
                    var amt = Math.Abs(dr.Amount);
                    if (CommonFnc.blankStr(accMast.Address?.ITPAN) && amt >= _warningAlarms.SRAmt)
                    {
                        // The account is marked only when it is flagged, so a smaller earlier row
                        // for it does not stop a later, larger row from being checked.
                        accountsCheckedforPAN.Add(accMast.tmpCode);
                        // The limit is formatted with the company's currency decimals for the
                        // message.
                        string srAmtStr = CommonFnc.formatNum(_warningAlarms.SRAmt, 15, CompSettings.CurDecimal, false, false);
                        // Setting 2 lets the user confirm; any other value except 1 (which skips
                        // this loop entirely) blocks the save.
                        if (_warningAlarms.SaleReceiptPAN == 2)
                        {
                            var popupTimer = System.Diagnostics.Stopwatch.StartNew();
                            bool proceed = PopupService.Instance.AskYesNo(
                                $"You should not transact with Account - {accMast.Name} for Amount >= {srAmtStr} , due to unavailability of PAN. Would you like to continue ?",
                                "Party without PAN !!");
                            popupMs += popupTimer.ElapsedMilliseconds; extWarnPopupCount++;
                            // Answering Yes continues the loop, so other accounts can still raise
                            // their own popups.
                            if (!proceed)
                            {
                                panLoopMs = mainStopwatch.ElapsedMilliseconds;
                                emitPvsSplitSingle(extWarnMs, vchNotesMs, checkHeaderMs, validateGridMs, billByBillMs, panLoopMs, mainLoopMs, popupMs, extWarnPopupCount, "PAN-loop USER NO");
                                return false;
                            }
                        }
                        else
                        {
                            // The error popup is timed and counted like the confirm, then the save
                            // stops unconditionally.
                            var popupTimer = System.Diagnostics.Stopwatch.StartNew();
                            PopupService.Instance.ShowError(
                                "Party without PAN !!",
                                $"You are not allowed to transact with Account - {accMast.Name} for Amount >= {srAmtStr} , due to unavailability of PAN.");
                            popupMs += popupTimer.ElapsedMilliseconds; extWarnPopupCount++;
                            panLoopMs = mainStopwatch.ElapsedMilliseconds;
                            emitPvsSplitSingle(extWarnMs, vchNotesMs, checkHeaderMs, validateGridMs, billByBillMs, panLoopMs, mainLoopMs, popupMs, extWarnPopupCount, "PAN-loop STOP");
                            return false;
                        }
                    }
                }
            }

            // From here on the stopwatch is not restarted, so mainLoopMs covers everything from
            // the GST loop to the end.
            panLoopMs = mainStopwatch.ElapsedMilliseconds;
            mainStopwatch.Restart();

            // GST / VAT / RCM classification loop.
            int gstrectype = GSTRecTypeStr2Num(GSTNature);
            bool isExpenseAccount = false;
            bool isFAAccount = false;
            bool isITCAccount = false;
            bool anyTaxAccount = false;
            // Running totals built from signed row amounts; signs are only removed when they are
            // passed to the GST Info form.
            double totalInputCGST = 0, totalInputSGST = 0, totalInputIGST = 0, totalInputIGSTImports = 0;
            double totalDutySGSTImportAmtITC = 0, totalCessAmt = 0;

            for (int r = 0; r < Entries.Count; r++)
            {
                var dr = Entries[r];
                if (string.IsNullOrWhiteSpace(dr.AccountName)) continue;
                var accMast = getCachedAccMast(dr);
                if (accMast == null) continue;
                // The signed row amount, so opposite-side rows of the same tax type offset each
                // other in the totals.
                double amtForGSTInfo = dr.Amount;

                // India GST.
                if (CompSettings.ApplicableGSTIndia)
                {
                    // For these natures an Expense or Fixed Asset account with GST type 1 sets
                    // isExpenseAccount; that flag is read only by the UAE VAT check after the
                    // loop.
                    if (gstrectype == 65 || gstrectype == 70 || gstrectype == 63 ||
                        gstrectype == 62 || gstrectype == 66)
                    {
                        if (ifExpenseCached(accMast.tmpParentGrpCode) || ifFixedAssetCached(accMast.tmpParentGrpCode))
                        {
                            if (accMast.GSTType == 1) isExpenseAccount = true;
                        }
                    }
                }

                // UAE VAT.
                if (CompSettings.ApplicableVATUAE)
                {
                    // UAE VAT uses a smaller set of natures than India GST for the same flag.
                    if (gstrectype == 65 || gstrectype == 63 || gstrectype == 62)
                    {
                        if (ifExpenseCached(accMast.tmpParentGrpCode) || ifFixedAssetCached(accMast.tmpParentGrpCode))
                        {
                            if (accMast.GSTType == 1) isExpenseAccount = true;
                        }
                    }
                }

                // Nature 71 needs an account of the Expense group.
                if (CompSettings.ApplicableGSTIndia && gstrectype == 71)
                {
                    // isFAAccount becomes true when any account's parent group is Expense; a Fixed
                    // Asset group alone does not set it.
                    if (ifExpenseCached(accMast.tmpParentGrpCode)) isFAAccount = true;
                }

                // ITC totals are gathered only for payment and receipt vouchers.
                if (CompSettings.ApplicableGSTIndia && (_vchType == VoucherConstants.PAYMENT || _vchType == VoucherConstants.RECEIPT))
                {
                    if (gstrectype == 51 || gstrectype == 52 || gstrectype == 53 ||
                        gstrectype == 54 || gstrectype == 63)
                    {
                        // The flag depends only on the nature, so it is set on the first usable
                        // row and stays set for the rest of the loop.
                        isITCAccount = true;
                    }

                    // Rows under group 109 count only while no tax account row has been seen yet,
                    // so row order matters. Example: rows of 100 (group 109), 9 (CGST), 50 (group
                    // 109) add only the 100 through this branch.
                    if ((ifChildCached(accMast.tmpParentGrpCode, 109L)
                        && gstrectype != 63)
                        && isITCAccount && !anyTaxAccount)
                    {
                        totalDutySGSTImportAmtITC += amtForGSTInfo;
                    }
                    else if ((ifFixedAssetCached(accMast.tmpParentGrpCode)
                        && gstrectype != 63) && isITCAccount)
                    {
                        totalDutySGSTImportAmtITC += amtForGSTInfo;
                    }
                    else if (ifFixedAssetCached(accMast.tmpParentGrpCode) || ifExpenseCached(accMast.tmpParentGrpCode))
                    {
                        // With nature 63 every Expense or Fixed Asset row is added, while the two
                        // branches above exclude that nature.
                        if (gstrectype == 63)
                        {
                            totalDutySGSTImportAmtITC += amtForGSTInfo;
                        }
                    }

                    // Each pair of tax types feeds the total named by its variable, and any tax
                    // account row sets anyTaxAccount for the rows that follow.
                    if (accMast.TaxType == 72 ||
                        accMast.TaxType == 82)
                    {
                        totalInputCGST += amtForGSTInfo;
                        anyTaxAccount = true;
                    }
                    else if (accMast.TaxType == 71 ||
                             accMast.TaxType == 81)
                    {
                        totalInputSGST += amtForGSTInfo;
                        anyTaxAccount = true;
                    }
                    else if (accMast.TaxType == 73 ||
                             accMast.TaxType == 83)
                    {
                        totalInputIGST += amtForGSTInfo;
                        anyTaxAccount = true;
                    }
                    else if (accMast.TaxType == 74 ||
                             accMast.TaxType == 84)
                    {
                        totalInputIGSTImports += amtForGSTInfo;
                        anyTaxAccount = true;
                    }
                    else if (accMast.TaxType == 75)
                    {
                        totalCessAmt += amtForGSTInfo;
                        anyTaxAccount = true;
                    }
                }
            }

            // UAE VAT account-vs-flag check.
            if (CompSettings.ApplicableVATUAE && (gstrectype == 65 || gstrectype == 63 || gstrectype == 62))
            {
                // UAE natures 65, 63 and 62 require at least one qualifying Expense or Fixed Asset
                // account with GST type 1; otherwise the save stops.
                if (!isExpenseAccount)
                {
                    var vat = gstRecTypeNum2Str((short)gstrectype, _vchType);
                    PopupService.Instance.ShowError("Invalid 'VAT Nature'!",
                        $"Since Account specified does not contain VAT Details, 'VAT Nature' cannot Set to {vat}.");
                    return false;
                }
            }

            // India GST: natures 65 / 70 / 66 without any Expense/Fixed Asset account → soft confirm.
            if (CompSettings.ApplicableGSTIndia && (gstrectype == 65 || gstrectype == 70 || gstrectype == 66))
            {
                bool expenseOrFAFound = false;
                // This scan uses the uncached group checks and ignores GST type, so any Expense or
                // Fixed Asset account satisfies it.
                foreach (var entry in Entries)
                {
                    if (string.IsNullOrWhiteSpace(entry.AccountName)) continue;
                    var entryAccMast = getCachedAccMast(entry);
                    if (entryAccMast == null) continue;
                    if (MasterHelper.ifExpense(entryAccMast.tmpParentGrpCode) || MasterHelper.ifFixedAsset(entryAccMast.tmpParentGrpCode))
                    {
                        expenseOrFAFound = true;
                        break;
                    }
                }

                if (!expenseOrFAFound)
                {
                    var nature = gstRecTypeNum2Str((short)gstrectype, _vchType);
                    // Answering Yes keeps the save going despite the missing account.
                    if (!PopupService.Instance.AskYesNo("Expense/Fixed Asset Account is not found. Would you like to continue ?",
                        $"Invalid {nature} Entry !!"))
                    {
                        return false;
                    }
                }
            }

            // India GST: nature 71 without an Expense group account → stop.
            if (CompSettings.ApplicableGSTIndia && gstrectype == 71 && !isFAAccount)
            {
                // Unlike the soft confirm above, nature 71 without an Expense group account always
                // stops the save.
                var nature = gstRecTypeNum2Str((short)gstrectype, _vchType);
                PopupService.Instance.ShowError("Invalid 'GST Nature' !",
                    $"Since Account specified does not belong to Expense group, 'GST Nature' cannot Set to {nature}.");
                return false;
            }

            // Input tax credit natures → GST Info popup.
            if (CompSettings.ApplicableGSTIndia && isITCAccount && (_vchType == VoucherConstants.PAYMENT || _vchType == VoucherConstants.RECEIPT))
            {
                // Both strings are filled by ShowGSTInfoForm through ref and read only when the
                // form returns false.
                string info = "", quantity = "";
                // All totals are passed as absolute values, so a credit-side total reaches the
                // form as a positive amount.
                bool show = ShowGSTInfoForm(Math.Abs(totalDutySGSTImportAmtITC), Math.Abs(totalInputCGST),
                    Math.Abs(totalInputSGST), Math.Abs(totalInputIGST),
                    Math.Abs(totalInputIGSTImports), Math.Abs(totalCessAmt),
                    gstrectype, ref quantity, ref info);
                // A warning is shown only when the form failed and returned a non-blank quantity;
                // info is used if present, else a generic text.
                if (!CommonFnc.BlankStr(quantity) && !show)
                {
                    string msg2 = !CommonFnc.BlankStr(info) ? info : "Validation Error";
                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, msg2, quantity, "OK", "", false);
                }
                // A failed form aborts the save whether or not a warning was shown.
                if (!show) return false;
            }
            // Sales nature on this voucher type → frmGSTInfo.
            else if (CompSettings.SalesTaxReports
                && CompSettings.ApplicableGSTIndia
                && _vchType == VoucherConstants.PAYMENT
                && GSTRecTypeStr2Num(GSTNature) == 1)
            {
                // This branch is reached only when the ITC branch above was not taken.
                int _recType = 1;
                // Set only by the SaveRequested handler below and read after the modal wait
                // returns.
                bool gstInfoSaved = false;
                Presentation.Views.FrmGSTInfo gstInfoPage = new Presentation.Views.FrmGSTInfo();
                var gstInfoVm = gstInfoPage.ViewModel;
                List<AccDetail> accEntriesForGst = buildAccEntriesWithMaster();
                // Modify mode loads the saved GST data; otherwise the form is seeded from the entries.
                if (_inputMode == 2 && _gstJVData != null && _gstJVData.RecType != 0)
                {
                    // Existing GST data is used only in modify mode and only when it carries a
                    // non-zero record type.
                    gstInfoPage.setData(_gstJVData, accEntriesForGst);
                }
                else
                {
                    gstInfoVm.SetDataFromAccEntries(accEntriesForGst, Date ?? DateTime.Today, _inputMode, _recType);
                }
                gstInfoPage.RefreshGSTPaymentTypeList();
                // Saving stores the form data and marks GST info complete before closing, so the
                // closed popup leaves gstInfoSaved true.
                gstInfoVm.SaveRequested += (s, data) =>
                {
                    gstInfoSaved = true;
                    // Keep the entered GST data for saving.
                    _gstJVData = gstInfoPage.getData();
                    _gstInfoCompleted = true;
                    ClosePopup();
                };
                gstInfoVm.CloseRequested += (s, args) => ClosePopup();
                // The wait ends on save or on any close; closing without saving leaves
                // gstInfoSaved false and aborts.
                OpenPopupModal<bool>(gstInfoPage, () => gstInfoSaved || !IsPopupOpen);
                if (!gstInfoSaved) return false;
            }

            // Nature 63: warn about composition or unregistered party.
            if (CompSettings.ApplicableGSTIndia && gstrectype == 63)
            {
                // The dealer type stays 0 when there is no summary account or no party code, which
                // leads to the unregistered-party confirm below.
                int partyTypeOfDealer = 0;
                if (_vchGstSumAcc != null && _vchGstSumAcc.GSTRepBasis == 1)
                    partyTypeOfDealer = _vchGstSumAcc.TypeOfDealer;
                else if (_vchGstSumAcc != null && _vchGstSumAcc.PartyCode > 0)
                    partyTypeOfDealer = _gstAdvanceService.getTypeOfDealerGSTforPartyCode(_vchGstSumAcc.PartyCode);

                if (partyTypeOfDealer == 2)
                {
                    if (!PopupService.Instance.AskYesNo("You are entering a non-composition transaction for a composition party. Do you want to continue?", "Invalid Data !!")) return false;
                }
                else if (partyTypeOfDealer == 0)
                {
                    if (!PopupService.Instance.AskYesNo("You are entering a taxable transaction for a Un-Registered party. Do you want to continue?", "Invalid Data !!")) return false;
                }
            }

            // Nature 62: warn when a consolidated RCM payable voucher exists on the date.
            if (CompSettings.ApplicableGSTIndia && gstrectype == 62)
            {
                string existingVchNo = "";
                int rcmSeriesAll = 0;

                // New vouchers always check for an existing consolidated RCM voucher; modified
                // ones check only when their nature was not already 62, so re-saving an unchanged
                // 62 voucher does not warn.
                if (_inputMode == 1)
                {
                    if (_invoiceService.checkIfRCMLiabilityVchExistOnGivenDate((Date ?? DateTime.Today), ref existingVchNo, ref rcmSeriesAll))
                    {
                        // The conflicting series code is turned into its series name for the
                        // message.
                        var conflictSeries = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(rcmSeriesAll));
                        if (!PopupService.Instance.AskYesNo($"'Consolidated RCM Payable' voucher already exist in Series : {conflictSeries} ; Vch No. : {existingVchNo}. Do you want to continue ? ", "RCM Liability !"))
                            return false;
                    }
                }
                else if (_oldGSTRectype != 62)
                {
                    if (_invoiceService.checkIfRCMLiabilityVchExistOnGivenDate((Date ?? DateTime.Today), ref existingVchNo, ref rcmSeriesAll))
                    {
                        var conflictSeries = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(rcmSeriesAll));
                        if (!PopupService.Instance.AskYesNo($"'Consolidated RCM Payable' voucher already exist in Series : {conflictSeries} ; Vch No. : {existingVchNo}. Do you want to continue ? ", "RCM Liability !"))
                            return false;
                    }
                }

            }

            // Nature changed away from 62 while a consolidated RCM payable voucher exists on the date.
            if (CompSettings.ApplicableGSTIndia && _inputMode == 2
                && _oldGSTRectype == 62 && gstrectype != 62)
            {
                // Covers modified vouchers whose nature moves away from 62, the case the nature 62
                // block does not reach.
                string existingVchNo = "";
                int rcmSeriesAll = 0;
                if (_invoiceService.checkIfRCMLiabilityVchExistOnGivenDate((Date ?? DateTime.Today), ref existingVchNo, ref rcmSeriesAll))
                {
                    var conflictSeries = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(rcmSeriesAll));
                    if (!PopupService.Instance.AskYesNo($"'GST Nature' should not be changed as 'Consolidated RCM Payable' voucher already exist in Series : {conflictSeries} ; Vch No. : {existingVchNo}. Do you want to continue ? ", "RCM Liability !"))
                        return false;
                }
            }

            // A small tolerance lets rounding noise such as -1e-12 pass, while any real negative
            // total stops the save.
            if (TotalAmount < -1e-9)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Total Bill Amount can not be less than zero.");
                return false;
            }

            // Optional fields are asked for only after all tax checks have passed.
            if (!ShowOptionalFields()) return false;

            // The ITC status warning applies only in modify mode.
            if (_inputMode == 2 && !askForITCStatusWarning()) return false;

            // The TDS hook resets and then refills the saved TDS details, so a cancel here leaves
            // none stored.
            if (!processSaveTimeTDSRefHook())
            {
                mainLoopMs = mainStopwatch.ElapsedMilliseconds;
                emitPvsSplitSingle(extWarnMs, vchNotesMs, checkHeaderMs, validateGridMs, billByBillMs, panLoopMs, mainLoopMs, popupMs, extWarnPopupCount, "TDS hook FAIL");
                return false;
            }

            // Cost centre allocation runs last, after TDS; its elapsed time is passed directly as
            // the mainLoop value.
            if (!ShowCostCentreAllocation())
            {
                emitPvsSplitSingle(extWarnMs, vchNotesMs, checkHeaderMs, validateGridMs, billByBillMs, panLoopMs, mainStopwatch.ElapsedMilliseconds, popupMs, extWarnPopupCount, "Cost Centre CANCELLED");
                return false;
            }

            // On success mainLoopMs spans everything from the GST loop through cost centre
            // allocation.
            mainLoopMs = mainStopwatch.ElapsedMilliseconds;
            emitPvsSplitSingle(extWarnMs, vchNotesMs, checkHeaderMs, validateGridMs, billByBillMs, panLoopMs, mainLoopMs, popupMs, extWarnPopupCount, "OK");
            return true;
        }

        /// <summary>
        /// Writes one performance mark for the summed processing segments and, when popups were
        /// counted, a second mark for user wait time.
        /// </summary>
        private void emitPvsSplitSingle(
            long ext, long vchNotes, long checkHeader, long validateGrid, long billByBill,
            long panLoop, long mainLoop, long userWaitMs, int popupCount, string status)
        {
            // User wait is kept out of this sum. Example: 5 + 0 + 12 + 30 + 0 + 8 + 40 gives
            // processMs = 95.
            var processMs = ext + vchNotes + checkHeader + validateGrid + billByBill + panLoop + mainLoop;
            SavePerfMarkExplicit(
                $"    ↳↳ pvs split [{status}]:  extWarn={ext}  vchNotes={vchNotes}  checkHeader={checkHeader}  validateGrid={validateGrid}  billByBill={billByBill}  panLoop={panLoop}  mainLoop={mainLoop}",
                processMs, false);
            // With no counted popups only the split mark is written.
            if (popupCount > 0)
                SavePerfMarkExplicit(
                    $"    ↳↳ pvs: user clicked through {popupCount} popups inside processAtVchSaving",
                    userWaitMs, true);
        }
    }

}
