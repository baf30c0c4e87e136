/*
 * Runs the checks a double-entry accounting voucher must pass before it is saved, and returns true
 * only when every check passes and every required prompt is accepted. In order, it checks sync
 * entitlement, then runs notes, header, grid, save-level and bill-by-bill validation, then a PAN
 * threshold scan. A single pass over the grid rows then collects party, TDS and tax totals. Those
 * totals drive the GST/VAT nature checks, the tax summary and adjustment dialogs, and the TDS
 * reference hook. The hook also sees the TDS flags through the _tdsHook fields. One Stopwatch is
 * restarted between phases, and emitPvsSplit reports the timings on most exit paths.
 */
using Controller;
using Controller.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using Domain;
using Domain.Enums;
using Controller.Constants;
using Controller.Services;
using Controller.Helpers;
using System.Diagnostics;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel : System.ComponentModel.INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Returns false as soon as a gate fails or the user declines a prompt. Several tax
        /// branches also return false after opening a follow-up dialog (adjustment, GST info, RCM
        /// reference), so a false result does not always mean invalid data. An _inputMode of 1 is
        /// handled as adding a voucher and 2 as modifying one.
        /// </summary>
        private bool processAtVchSaving()
        {
            // Entitlement is checked only when either data-sync setting is on. A new voucher
            // passes 0 for the voucher code and the original series code; a modified one passes
            // its stored codes.
            if (CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO)
            {
                SyncAction syncAction = _inputMode == 1 ? SyncAction.Add : SyncAction.Modify;
                long syncVchCode = _inputMode == 1 ? 0L : _vchCode;
                long syncOrgSeriesCode = _inputMode == 1 ? 0L : _originalVchSeriesCode;
                string syncDeniedMsg;
                if (!new VoucherSyncEntitlementService().UserHasAccessToVoucherSyncAction((int)_vchType, syncAction, (long)_vchSeriesCode, syncVchCode, syncOrgSeriesCode, out syncDeniedMsg))
                {
                    // The denial text is the one the service returned through its out parameter.
                    PopupService.Instance.ShowWarning("Can't Save!", syncDeniedMsg, null);
                    return false;
                }
            }

            // This branch only warns: saving continues when the invoice number is blank and the
            // series is tagged with a branch. The first argument tells the service whether the
            // voucher is being modified.
            if (CompSettings.EnableDataSyncToBO && string.IsNullOrWhiteSpace(InvoiceNumber) &&
                new VoucherSyncEntitlementService().IsVchSeriesTaggedWithAnyBranch(_inputMode == 2, (int)_vchType, (long)_vchSeriesCode))
            {
                PopupService.Instance.ShowWarning("Data Sync !", "Vouchers having blank voucher no. in Series '" + SeriesName + "' will not be posted in Branch Office.", null);
            }

            // Each phase is timed separately; time spent waiting on user popups is
            // accumulated in _pvs_popupWait.
            var _phases = Stopwatch.StartNew();
            // Elapsed milliseconds for each phase: prefix (external warning), notes, header, grid,
            // save validation, bill-by-bill, PAN and tail. All start at 0, so a phase that is
            // never reached reports 0.
            long _pvs_pf = 0, _pvs_vn = 0, _pvs_ph = 0, _pvs_v1 = 0, _pvs_v2 = 0, _pvs_bb = 0, _pvs_pan = 0, _pvs_tail = 0, _pvs_popupWait = 0;
            int _pvs_popupCount = 0;

            // Applies only when modifying an external voucher whose data allows key edits and
            // whose WarningType is 2. The prompt text is prefixed with the external data's C2
            // string.
            if (_inputMode == 2 && _externalVoucher && _externalData != null && _externalData.CanEditKeyData && _externalData.WarningType == 2)
            {
                string extWarnMsg = _externalData.C2 + " Are you sure you want to modify this voucher ?";
                var _extWarnSw = Stopwatch.StartNew();
                bool extWarnOk = PopupService.Instance.AskYesNo(extWarnMsg, "Modify Voucher !");
                // Popup time is measured on its own stopwatch so it can be taken out of the prefix
                // phase below.
                _pvs_popupWait += _extWarnSw.ElapsedMilliseconds;
                _pvs_popupCount++;
                if (!extWarnOk)
                {
                    emitPvsSplit(_phases, _pvs_pf, _pvs_vn, _pvs_ph, _pvs_v1, _pvs_v2, _pvs_bb, _pvs_pan, _pvs_tail, _pvs_popupWait, _pvs_popupCount, "external-warn DECLINED");
                    return false;
                }
            }
            // The prefix time leaves out the time the user spent on the popup. For example, 900 ms
            // elapsed with 850 ms spent in the popup records 50 ms.
            _pvs_pf = _phases.ElapsedMilliseconds - _pvs_popupWait;
            // Restart sets the phase clock back to zero, so each later phase reads only its own
            // duration.
            _phases.Restart();

            // The notes popup opens only when notes are enabled for account vouchers. Unlike the
            // prefix, time spent in this popup stays inside _pvs_vn.
            if (CompSettings.EnableNotesInAccVch && !showVchNotesPopup())
            {
                _pvs_vn = _phases.ElapsedMilliseconds;
                emitPvsSplit(_phases, _pvs_pf, _pvs_vn, _pvs_ph, _pvs_v1, _pvs_v2, _pvs_bb, _pvs_pan, _pvs_tail, _pvs_popupWait, _pvs_popupCount, "vchNotes CANCELLED");
                return false;
            }
            _pvs_vn = _phases.ElapsedMilliseconds;
            _phases.Restart();

            // Header checks run before the grid checks. Each failure records its phase time so far
            // and emits the split before returning.
            if (!checkHeaderEntries())
            {
                _pvs_ph = _phases.ElapsedMilliseconds;
                emitPvsSplit(_phases, _pvs_pf, _pvs_vn, _pvs_ph, _pvs_v1, _pvs_v2, _pvs_bb, _pvs_pan, _pvs_tail, _pvs_popupWait, _pvs_popupCount, "checkHeaderEntries FAIL");
                return false;
            }
            _pvs_ph = _phases.ElapsedMilliseconds;
            _phases.Restart();

            // Row-level validation comes before the save-level validation below, so a bad row is
            // reported first.
            if (!validateGridRows(true))
            {
                _pvs_v1 = _phases.ElapsedMilliseconds;
                emitPvsSplit(_phases, _pvs_pf, _pvs_vn, _pvs_ph, _pvs_v1, _pvs_v2, _pvs_bb, _pvs_pan, _pvs_tail, _pvs_popupWait, _pvs_popupCount, "validateGridRows FAIL");
                return false;
            }
            _pvs_v1 = _phases.ElapsedMilliseconds;
            _phases.Restart();

            if (!validateSaving())
            {
                _pvs_v2 = _phases.ElapsedMilliseconds;
                emitPvsSplit(_phases, _pvs_pf, _pvs_vn, _pvs_ph, _pvs_v1, _pvs_v2, _pvs_bb, _pvs_pan, _pvs_tail, _pvs_popupWait, _pvs_popupCount, "validateSaving FAIL");
                return false;
            }
            _pvs_v2 = _phases.ElapsedMilliseconds;
            _phases.Restart();

            // Bill-by-bill validation runs only when that setting is on. When it is off, this
            // phase records about zero.
            if (CompSettings.BillByBill && !ProcessBillByBillValidation())
            {
                _pvs_bb = _phases.ElapsedMilliseconds;
                emitPvsSplit(_phases, _pvs_pf, _pvs_vn, _pvs_ph, _pvs_v1, _pvs_v2, _pvs_bb, _pvs_pan, _pvs_tail, _pvs_popupWait, _pvs_popupCount, "BillByBill FAIL");
                return false;
            }
            _pvs_bb = _phases.ElapsedMilliseconds;
            _phases.Restart();

            // A SaleReceiptPAN of 1 turns the PAN check off. A value of 2 asks the user to
            // confirm; any other value blocks the save at the first qualifying account.
            if (_warningAlarms != null && _warningAlarms.SaleReceiptPAN != 1)
            {
                // Each account is flagged at most once, so a party that appears on several rows
                // gets only one prompt: it is marked checked on its first row that reaches the
                // threshold without a PAN, so a smaller earlier row does not hide a later one.
                var _checkedPANAccIds = new HashSet<long>();
                // The country code is resolved once, before the loop. When Country is not 1 it
                // stays 0, and the address-country filter below is not applied.
                long _vchNaIndiaCodePAN = CompSettings.Country == 1 ? MasterHelper.masterName2CodeIfExist(CommonFnc.countryCode2Name(1), MasterConstants.COUNTRY_MAST) : 0;
                for (int _panI = 0; _panI < Entries.Count; _panI++)
                {
                    var _panEntry = Entries[_panI];
                    if (String.IsNullOrWhiteSpace(_panEntry.AccountName)) continue;
                    var _panAccMast = getCachedAccMast(_panEntry);
                    // Rows with no cached account, or whose account has already been flagged, are
                    // skipped.
                    if (_panAccMast == null || _checkedPANAccIds.Contains(_panAccMast.tmpCode)) continue;
                    if (!MasterHelper.ifPANApplicable(_panAccMast.tmpParentGrpCode)) continue;
                    int _panDealerType = 0;
                    // A TypeOfDealerGST value that does not parse leaves the dealer type at 0, so
                    // only an exact 5 skips the row.
                    int.TryParse(_panAccMast.TypeOfDealerGST, out _panDealerType);
                    if (_panDealerType == 5) continue;
                    // With Country 1, an account whose address country differs from the resolved
                    // code is skipped. An account with no address object is not skipped here.
                    if (CompSettings.Country == 1 && _panAccMast.Address != null && _panAccMast.Address.CountryCode != _vchNaIndiaCodePAN) continue;
                    // The amount is the debit when it is positive, otherwise the credit, taken as
                    // an absolute value. For example, debit 0 and credit 25000 against an SRAmt of
                    // 20000 reaches the threshold.
                    double _panTransAmt = Math.Abs(_panEntry.Debit > 0 ? _panEntry.Debit : _panEntry.Credit);
                    if (CommonFnc.blankStr(_panAccMast.Address?.ITPAN) && _panTransAmt >= _warningAlarms.SRAmt)
                    {
                        // The account is marked before prompting, so after the user answers yes
                        // the same account on a later row is not asked about again.
                        _checkedPANAccIds.Add(_panAccMast.tmpCode);
                        var _panAmtStr = CommonFnc.formatNum(_warningAlarms.SRAmt, 15, CompSettings.CurDecimal, false, false);
                        if (_warningAlarms.SaleReceiptPAN == 2)
                        {
                            var _panAskSw = Stopwatch.StartNew();
                            bool _panAskUser = PopupService.Instance.AskYesNo("You should not transact with Account - " + _panAccMast.Name + " for Amount >= " + _panAmtStr + " , due to unavailability of PAN. Would you like to continue ?", "Party without PAN !!");
                            _pvs_popupWait += _panAskSw.ElapsedMilliseconds;
                            _pvs_popupCount++;
                            if (!_panAskUser)
                            {
                                // Declining ends the save, and the PAN phase time is recorded at
                                // this point.
                                _pvs_pan = _phases.ElapsedMilliseconds - _pvs_popupWait;
                                emitPvsSplit(_phases, _pvs_pf, _pvs_vn, _pvs_ph, _pvs_v1, _pvs_v2, _pvs_bb, _pvs_pan, _pvs_tail, _pvs_popupWait, _pvs_popupCount, "PAN-loop USER NO");
                                return false;
                            }
                        }
                        else
                        {
                            var _panStopSw = Stopwatch.StartNew();
                            // In blocking mode the error is shown and the save stops. Later
                            // accounts are not examined.
                            PopupService.Instance.ShowError("Party without PAN !!", "You are not allowed to transact with Account - " + _panAccMast.Name + " for Amount >= " + _panAmtStr + " , due to unavailability of PAN.", null);
                            _pvs_popupWait += _panStopSw.ElapsedMilliseconds;
                            _pvs_popupCount++;
                            _pvs_pan = _phases.ElapsedMilliseconds;
                            emitPvsSplit(_phases, _pvs_pf, _pvs_vn, _pvs_ph, _pvs_v1, _pvs_v2, _pvs_bb, _pvs_pan, _pvs_tail, _pvs_popupWait, _pvs_popupCount, "PAN-loop STOP");
                            return false;
                        }
                    }
                }
            }
            // Reached when the PAN scan finishes, or is disabled, without stopping the save.
            _pvs_pan = _phases.ElapsedMilliseconds;
            _phases.Restart();

            // These flags and totals are filled in one pass over the rows. The TDS values go to
            // the _tdsHook fields and the TDS hook, and the tax totals feed the GST/VAT dialogs
            // further down.
            bool _partyLoanFound = false;
            bool _tdsPartyFound = false;
            bool _tdsExpenseAccFound = false;
            bool _tdsAccFound = false;
            bool _isVchTaxable = false;
            bool _isVchRCM = false;
            bool _isVchTaxInfoRequired = false;
            bool _gstInfoFound = false;
            bool _gstExpenseFound = false;
            int _noofPartyInVch = 0;
            int _partyEntryNo = 0;
            int _tdsAccNo = 0;
            string _tdsPartyName = "";
            long _tdsPartyAccCode = 0;
            long _partyAccCode = 0;
            double _taxableAmt = 0;
            double _cgstAmt = 0;
            double _sgstAmt = 0;
            double _igstAmt = 0;
            double _inelgIgstAmt = 0;
            double _cessAmt = 0;
            // The transaction currency symbol comes from the sub-ledger details. It falls back to
            // an empty string, which is then passed to alternateCurrency.
            string _vchCurrSymbolLocal = _subLedgerDetailsData?.TranCurSymbol ?? "";
            // The voucher's GST nature string is converted once to a numeric record type. Every
            // nature check below compares this single value, not any per-row data.
            int _accTaxTypeLocal = GSTRecTypeStr2Num(GSTNature);
            // Lookup time and loop-body time are summed separately and reported once after the
            // loop.
            long _accMastLookupMs = 0, _loopBodyMs = 0;
            int _mainLoopRows = 0, _accMastLookups = 0;

            for (int i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];
                if (string.IsNullOrEmpty(entry.AccountName)) continue;

                var _accLookupSw = Stopwatch.StartNew();
                var tmpAccMast = getCachedAccMast(entry);
                _accMastLookupMs += _accLookupSw.ElapsedMilliseconds;
                _accMastLookups++;
                // A row whose account is not found counts as a lookup but not as a processed row.
                if (tmpAccMast == null) continue;

                _mainLoopRows++;
                var _bodySw = Stopwatch.StartNew();
                // A row counts as a debit only when Debit is above 0. Anything else is treated as
                // a credit, including a row where both amounts are zero.
                double taxAmt = entry.Debit > 0 ? entry.Debit : entry.Credit;
                int dbCrFlag = (entry.Debit > 0 ? 1 : 2);

                // A party-loan row outside child group 128 counts as a party, and _tdsPartyName
                // keeps the name from the last such row. The TDS party code and entry number are
                // set only when the account is TDS-applicable.
                if (!ifChildCached(tmpAccMast.tmpParentGrpCode, 128) && ifPartyLoanCached(tmpAccMast.tmpParentGrpCode))
                {
                    _partyLoanFound = true;
                    _noofPartyInVch++;
                    _tdsPartyName = entry.AccountName;
                    if (tmpAccMast.TDSApplicable)
                    {
                        _tdsPartyFound = true;
                        _partyEntryNo = i + 1;
                        _tdsPartyAccCode = tmpAccMast.tmpCode;
                    }
                }

                // Party rows overwrite _partyAccCode and _partyEntryNo, so the last party row
                // wins. This also replaces an entry number set earlier by a TDS party row.
                if (ifPartyCached(tmpAccMast.tmpParentGrpCode))
                {
                    _partyAccCode = tmpAccMast.tmpCode;
                    _partyEntryNo = i + 1;
                }

                if (ifExpenseCached(tmpAccMast.tmpParentGrpCode) && tmpAccMast.TDSApplicable && dbCrFlag == 1)
                    _tdsExpenseAccFound = true;

                // These results depend on row order. TaxType 1 takes the TDS party code from
                // earlier rows only, and TaxType 6 takes the party code found so far, so a party
                // on a later row is not picked up.
                if (tmpAccMast.TaxType == 1)
                { _tdsAccFound = true; _tdsAccNo = i + 1; _tcsTdsApplicableSavingMastCode = _tdsPartyAccCode; }
                if (tmpAccMast.TaxType == 6)
                    _tcsTdsApplicableSavingMastCode = _partyAccCode;
                if (tmpAccMast.TaxType == 3)
                    _tdsAccNo = i + 1;

                // Sign handling. Debit rows go through forceNegative, and in an alternate currency
                // are also multiplied by _conFactorBasePerAlt and rounded to CurDecimal. Credit
                // rows become absolute values in the base currency and stay as entered in an
                // alternate currency.
                if (dbCrFlag == 1)
                {
                    if (Controller.Helpers.CommonFnc.alternateCurrency(_vchCurrSymbolLocal))
                    {
                        taxAmt = Math.Round(CommonFnc.forceNegative(taxAmt) * _conFactorBasePerAlt, CompSettings.CurDecimal);
                    }
                    else
                    {
                        taxAmt = CommonFnc.forceNegative(taxAmt);
                    }
                }
                else if (!Controller.Helpers.CommonFnc.alternateCurrency(_vchCurrSymbolLocal))
                {
                    taxAmt = Math.Abs(taxAmt);
                }

                // _vatInfo is set only for a cash or bank account with a positive adjusted amount,
                // when not modifying and when GST India is off. It is never cleared in this
                // method.
                if (taxAmt > 1e-9 && ifCashBankCached(tmpAccMast.tmpCode) && _inputMode != 2 &&
                    !CompSettings.ApplicableGSTIndia)
                    _vatInfo = true;

                if (CompSettings.ApplicableGSTIndia)
                {
                    // GST accumulation covers debit notes, credit notes, journals and payments
                    // only.
                    if ((_vchType == VoucherConstants.DR_NOTE || _vchType == VoucherConstants.CR_NOTE || _vchType == VoucherConstants.JOURNAL || _vchType == VoucherConstants.PAYMENT))
                    {
                        // _isVchTaxable depends only on the voucher nature. It therefore becomes
                        // true on the first processed row when the nature is one of these five
                        // values.
                        if (_accTaxTypeLocal == 51 || _accTaxTypeLocal == 52 ||
                            _accTaxTypeLocal == 53 || _accTaxTypeLocal == 54 ||
                            _accTaxTypeLocal == 63)
                            _isVchTaxable = true;

                        // Row order matters here. Once a tax row sets _isVchTaxInfoRequired, later
                        // rows under child group 109 stop adding through this first branch. For
                        // example, rows of 1000, then a CGST row, then 500 add only the 1000.
                        if (ifChildCached(tmpAccMast.tmpParentGrpCode, 109) &&
                            _accTaxTypeLocal != 63 && _isVchTaxable && !_isVchTaxInfoRequired)
                            _taxableAmt += taxAmt;
                        else if (ifFixedAssetCached(tmpAccMast.tmpParentGrpCode) && _accTaxTypeLocal != 63 &&
                                 _isVchTaxable)
                            _taxableAmt += taxAmt;
                        else if (ifFixedAssetCached(tmpAccMast.tmpParentGrpCode) ||
                                 ifExpenseCached(tmpAccMast.tmpParentGrpCode))
                        {
                            if (_accTaxTypeLocal == 63)
                                _taxableAmt += taxAmt;
                        }

                        // Tax ledger rows add to the CGST, IGST, SGST, cess or ineligible IGST
                        // total according to their TaxType pair, and mark tax info as required.
                        // This happens whether or not the voucher is taxable.
                        if (tmpAccMast.TaxType == 72 || tmpAccMast.TaxType == 82)       // Central
                        { _cgstAmt += taxAmt; _isVchTaxInfoRequired = true; }
                        else if (tmpAccMast.TaxType == 71 || tmpAccMast.TaxType == 81)  // Integrated
                        { _igstAmt += taxAmt; _isVchTaxInfoRequired = true; }
                        else if (tmpAccMast.TaxType == 73 || tmpAccMast.TaxType == 83)  // State
                        { _sgstAmt += taxAmt; _isVchTaxInfoRequired = true; }
                        else if (tmpAccMast.TaxType == 74 || tmpAccMast.TaxType == 84)  // Cess
                        { _cessAmt += taxAmt; _isVchTaxInfoRequired = true; }
                        else if (tmpAccMast.TaxType == 75)
                        { _inelgIgstAmt += taxAmt; _isVchTaxInfoRequired = true; }
                    }
                }

                if (CompSettings.ApplicableVATUAE)
                {
                    // For UAE VAT, only journals and payments are considered. TaxType 2 and 11
                    // reuse the state-tax and cess totals.
                    if (_vchType == VoucherConstants.JOURNAL || _vchType == VoucherConstants.PAYMENT)
                    {
                        if (_accTaxTypeLocal == 63)
                            _isVchTaxable = true;

                        if (ifFixedAssetCached(tmpAccMast.tmpParentGrpCode) ||
                            ifExpenseCached(tmpAccMast.tmpParentGrpCode))
                        {
                            if (_accTaxTypeLocal == 63)
                                _taxableAmt += taxAmt;
                        }

                        if (tmpAccMast.TaxType == 2)
                            _sgstAmt += taxAmt;
                        else if (tmpAccMast.TaxType == 11)
                            _cessAmt += taxAmt;
                    }
                }

                if ((CompSettings.ApplicableGSTIndia || CompSettings.ApplicableVATUAE) &&
                    (_vchType == VoucherConstants.RECEIPT || _vchType == VoucherConstants.PAYMENT))
                {
                    // These natures mark a receipt or payment as RCM, which later opens the
                    // advance form. Amounts use the same TaxType pairs as above, without the
                    // ineligible case.
                    if (_accTaxTypeLocal == 56 || _accTaxTypeLocal == 57 ||
                        _accTaxTypeLocal == 67 || _accTaxTypeLocal == 68)
                    {
                        _isVchRCM = true;

                        if (tmpAccMast.TaxType == 72 || tmpAccMast.TaxType == 82)
                            _cgstAmt += taxAmt;
                        else if (tmpAccMast.TaxType == 71 || tmpAccMast.TaxType == 81)
                            _igstAmt += taxAmt;
                        else if (tmpAccMast.TaxType == 73 || tmpAccMast.TaxType == 83)
                            _sgstAmt += taxAmt;
                        else if (tmpAccMast.TaxType == 74 || tmpAccMast.TaxType == 84)
                            _cessAmt += taxAmt;
                    }
                }

                if (CompSettings.ApplicableGSTIndia)
                {
                    // For these natures, an expense or fixed-asset row with GSTType 1 sets
                    // _gstInfoFound.
                    if (_accTaxTypeLocal == 65 || _accTaxTypeLocal == 70 || _accTaxTypeLocal == 63 || _accTaxTypeLocal == 62 || _accTaxTypeLocal == 66)
                        if (ifExpenseCached(tmpAccMast.tmpParentGrpCode) || ifFixedAssetCached(tmpAccMast.tmpParentGrpCode))
                            if (tmpAccMast.GSTType == 1)
                                _gstInfoFound = true;
                }

                if (CompSettings.ApplicableVATUAE)
                {
                    if (_accTaxTypeLocal == 65 || _accTaxTypeLocal == 63 || _accTaxTypeLocal == 62)
                        if (ifExpenseCached(tmpAccMast.tmpParentGrpCode) || ifFixedAssetCached(tmpAccMast.tmpParentGrpCode))
                            if (tmpAccMast.GSTType == 1)
                                _gstInfoFound = true;
                }

                // Nature 71 needs at least one expense row. The check that enforces this comes
                // after the loop.
                if (CompSettings.ApplicableGSTIndia && _accTaxTypeLocal == 71 && ifExpenseCached(tmpAccMast.tmpParentGrpCode))
                    _gstExpenseFound = true;

                _loopBodyMs += _bodySw.ElapsedMilliseconds;
            }
            // Reports the loop's row count and its lookup and body times as one combined mark.
            SavePerfMarkExplicit($"      ↳↳↳ mainLoop split rows={_mainLoopRows}: cachedAccMast={_accMastLookupMs}ms({_accMastLookups})  MasterHelper.*+body={_loopBodyMs}ms", _accMastLookupMs + _loopBodyMs, false);

            // Stores the loop results in fields so they can be used after this method returns. The
            // same values are also passed to processSaveTimeTDSRefHook below.
            _tdsHookTDSAccFound = _tdsAccFound;
            _tdsHookTDSPartyFound = _tdsPartyFound;
            _tdsHookTDSExpenseAccFound = _tdsExpenseAccFound;
            _tdsHookPartyLoanFound = _partyLoanFound;
            _tdsHookNoofPartyInVch = _noofPartyInVch;
            _tdsHookPartyEntryNo = _partyEntryNo;
            _tdsHookTDSAccNo = _tdsAccNo;
            _tdsHookTDSPartyName = _tdsPartyName;

            // For UAE VAT with nature 65, 63 or 62, at least one expense or fixed-asset row with
            // GSTType 1 must exist, or the save stops with an error.
            if (CompSettings.ApplicableVATUAE)
            {
                if (_accTaxTypeLocal == 65 || _accTaxTypeLocal == 63 || _accTaxTypeLocal == 62)
                    if (!_gstInfoFound)
                    {
                        string _gstRecType = gstRecTypeNum2Str((short)_accTaxTypeLocal, (int)_vchType);
                        PopupService.Instance.ShowError("Invalid 'VAT Nature'!", "Since Account specified does not contain VAT Details, 'VAT Nature' cannot Set to " + _gstRecType + ".", null);
                        return false;
                    }
            }

            if (CompSettings.ApplicableGSTIndia && _accTaxTypeLocal == 71 && !_gstExpenseFound)
            { string gstRecType = gstRecTypeNum2Str((short)_accTaxTypeLocal, (int)_vchType); PopupService.Instance.ShowError("Invalid 'GST Nature' !", "Since Account specified does not belong to Expense group, 'GST Nature' cannot Set to " + gstRecType + ".", null); return false; }

            // For nature 62, when adding a voucher, or when modifying one whose old nature was not
            // 62, the code looks for a consolidated RCM payable voucher on the voucher date (today
            // when no date is set) and asks the user to continue.
            if (CompSettings.ApplicableGSTIndia && _accTaxTypeLocal == 62)
            {
                string gstRefNo = "";
                int gstVchTypeFound = 0;
                if (_inputMode == 1)
                {
                    if (_invoiceService.checkIfRCMLiabilityVchExistOnGivenDate(Date ?? DateTime.Today, ref gstRefNo, ref gstVchTypeFound))
                    {
                        // The series name is resolved from the voucher type code returned through
                        // the ref argument.
                        string seriesName = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(gstVchTypeFound));
                        if (!PopupService.Instance.AskYesNo("'Consolidated RCM Payable' voucher already exist in Series : " + seriesName + " ; Vch No. : " + gstRefNo + ". Do you want to continue ? ", "RCM Liability !"))
                            return false;
                    }
                }
                else if (_oldGSTRectype != 62)
                {
                    if (_invoiceService.checkIfRCMLiabilityVchExistOnGivenDate(Date ?? DateTime.Today, ref gstRefNo, ref gstVchTypeFound))
                    {
                        string seriesName = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(gstVchTypeFound));
                        if (!PopupService.Instance.AskYesNo("'Consolidated RCM Payable' voucher already exist in Series : " + seriesName + " ; Vch No. : " + gstRefNo + ". Do you want to continue ? ", "RCM Liability !"))
                            return false;
                    }
                }
            }

            // Changing a modified voucher away from nature 62 needs confirmation when such a
            // voucher already exists on that date.
            if (CompSettings.ApplicableGSTIndia && _inputMode == 2 && _oldGSTRectype == 62 && _accTaxTypeLocal != 62)
            {
                string gstRefNo = "";
                int gstVchTypeFound = 0;
                if (_invoiceService.checkIfRCMLiabilityVchExistOnGivenDate(Date ?? DateTime.Today, ref gstRefNo, ref gstVchTypeFound))
                {
                    string seriesName = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(gstVchTypeFound));
                    if (!PopupService.Instance.AskYesNo("'GST Nature' should not be changed as 'Consolidated RCM Payable' voucher already exist in Series : " + seriesName + " ; Vch No. : " + gstRefNo + ". Do you want to continue ? ", "RCM Liability !"))
                        return false;
                }
            }

            // For nature 62, the code looks for an expense or fixed-asset row whose reverse-charge
            // type converts to a non-zero value. _gstEFAccName keeps the last expense or
            // fixed-asset account seen and is named in the prompt when none qualifies. If there is
            // no such account at all, the user must confirm.
            if (CompSettings.ApplicableGSTIndia && _accTaxTypeLocal == 62)
            {
                bool _gstExpFixedFound = false;
                string _gstEFAccName = "";

                foreach (var _gstEFEntry in Entries)
                {
                    if (String.IsNullOrWhiteSpace(_gstEFEntry.AccountName)) continue;
                    var _gstEFAccMast = getCachedAccMast(_gstEFEntry);
                    if (_gstEFAccMast == null) continue;

                    if (MasterHelper.ifExpense(_gstEFAccMast.tmpParentGrpCode) || MasterHelper.ifFixedAsset(_gstEFAccMast.tmpParentGrpCode))
                    {
                        _gstEFAccName = _gstEFEntry.AccountName;
                        if (CommonFnc.reverseChargeString2Type(_gstEFAccMast.ReverseChargeType) != 0)
                        {
                            _gstExpFixedFound = true;
                            break;
                        }
                    }
                }

                if (!_gstExpFixedFound)
                {
                    if (!CommonFnc.blankStr(_gstEFAccName))
                    {
                        PopupService.Instance.AskYesNo("'RCM Nature' not specified in Account - " + _gstEFAccName + ". Would you like to specify now ?", "Invalid 'RCM Nature' !!");
                    }
                    else
                    {
                        if (!PopupService.Instance.AskYesNo("No Expense/Fixed Asset Account found. Would you like to continue ?", "Invalid RCM Entry !!"))
                            return false;
                    }
                }
            }

            if (CompSettings.ApplicableGSTIndia)
            {
                // Natures 65, 70 and 66 need at least one expense or fixed-asset row. Otherwise
                // the user must confirm, in a prompt whose title names the nature.
                if (_accTaxTypeLocal == 65 || _accTaxTypeLocal == 70 || _accTaxTypeLocal == 66)
                {
                    bool _gstEFGstExpFixedFound = false;
                    foreach (var _gstEFEntry in Entries)
                    {
                        if (String.IsNullOrWhiteSpace(_gstEFEntry.AccountName)) continue;
                        var _gstEFAccMast = getCachedAccMast(_gstEFEntry);
                        if (_gstEFAccMast == null) continue;
                        if (MasterHelper.ifExpense(_gstEFAccMast.tmpParentGrpCode) || MasterHelper.ifFixedAsset(_gstEFAccMast.tmpParentGrpCode))
                        { _gstEFGstExpFixedFound = true; break; }
                    }

                    if (!_gstEFGstExpFixedFound)
                    {
                        string gstRecType = gstRecTypeNum2Str((short)_accTaxTypeLocal, (int)_vchType);
                        if (!PopupService.Instance.AskYesNo("Expense/Fixed Asset Account is not found. Would you like to continue ?", "Invalid " + gstRecType + " Entry !!"))
                            return false;
                    }
                }
            }

            // For natures 51 to 54 and 63, the code builds the tax summary and opens the
            // adjustment dialog, and this path always stops the save. Other natures go to the GST
            // info form instead.
            if (CompSettings.ApplicableGSTIndia && _isVchTaxable && (_vchType == VoucherConstants.DR_NOTE || _vchType == VoucherConstants.CR_NOTE || _vchType == VoucherConstants.JOURNAL || _vchType == VoucherConstants.PAYMENT))
            {
                if (_accTaxTypeLocal == 51 || _accTaxTypeLocal == 52 || _accTaxTypeLocal == 53 || _accTaxTypeLocal == 54 || _accTaxTypeLocal == 63)
                {
                    // An existing summary object is reused, so any ItemGstDet it already holds is
                    // kept.
                    if (_vchGSTSumAcc == null)
                        _vchGSTSumAcc = new VchGstSumDTO();

                    _vchGSTSumAcc.RecType = (short)_accTaxTypeLocal;

                    int _gstPartyRowIdx = 0;
                    double _partyAmtLocal = 0;
                    // The party search runs for natures other than 63, and for 63 only when there
                    // are no item-wise details.
                    if (_accTaxTypeLocal != 63 || (_accTaxTypeLocal == 63 && (_vchGSTSumAcc.ItemGstDet == null || _vchGSTSumAcc.ItemGstDet.Count == 0)))
                    {
                        // The first party, cash or bank row becomes the party, with its amount as
                        // an absolute value. Its index is stored one-based, so 0 means none was
                        // found. The scan stops at the first blank account name.
                        for (int i = 0; i < Entries.Count; i++)
                        {
                            var entry = Entries[i];
                            if (CommonFnc.blankStr(entry.AccountName)) break;
                            var tmpAccMast = getCachedAccMast(entry);
                            if (tmpAccMast == null) continue;
                            if (MasterHelper.ifPartyCashBank(tmpAccMast.tmpParentGrpCode))
                            {
                                _gstPartyRowIdx = i + 1;
                                _vchGSTSumAcc.PartyCode = tmpAccMast.tmpCode;
                                _vchGSTSumAcc.PartyName = tmpAccMast.Name;
                                _partyAmtLocal = Math.Abs(entry.Debit > 0 ? entry.Debit : entry.Credit);
                                break;
                            }
                        }
                    }

                    if (_gstPartyRowIdx > 0)
                    {
                        var _gstPartyEntry = Entries[_gstPartyRowIdx - 1];
                        // If that row has sub-ledger entries, the first entry whose account is a
                        // party replaces the party code, name and amount.
                        if (_gstPartyEntry.SubLedgerCol != null && _gstPartyEntry.SubLedgerCol.Count > 0)
                        {
                            foreach (var tmpSubLedger in _gstPartyEntry.SubLedgerCol)
                            {
                                int tmpPartyAccCode = MasterHelper.MasterName2CodeIfExist(tmpSubLedger.Account, MasterConstants.ACC_MAST);
                                if (MasterHelper.ifParty(tmpPartyAccCode))
                                {
                                    _vchGSTSumAcc.PartyCode = tmpPartyAccCode;
                                    _vchGSTSumAcc.PartyName = tmpSubLedger.Account;
                                    _partyAmtLocal = Math.Abs((double)tmpSubLedger.Amount);
                                    break;
                                }
                            }
                        }
                    }

                    _partyAmtForDrCrNote = _partyAmtLocal;

                    // This prompt appears only for TypeOfDealer 0 when the state, central and
                    // integrated totals are all zero; cess is not counted. Declining stops the
                    // save.
                    if (CompSettings.TypeOfDealer == 0 && CommonFnc.ifZero(_sgstAmt) && CommonFnc.ifZero(_cgstAmt) && CommonFnc.ifZero(_igstAmt) &&
                        !PopupService.Instance.AskYesNo("No Tax account found. Do you want to Continue?", "No Tax Applied !"))
                        return false;

                    if (_gstPartyRowIdx > 0)
                    {
                        long _gstPartyStateCode = 0;
                        // The state TIN digit and state code are looked up from the party. The
                        // same values fill both the party and BD fields, and the location type is
                        // derived from that state code.
                        _vchGSTSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(_vchGSTSumAcc.PartyCode, ref _gstPartyStateCode);
                        _vchGSTSumAcc.PartyStateCode = _gstPartyStateCode;
                        _vchGSTSumAcc.BDStateCode = _gstPartyStateCode;
                        _vchGSTSumAcc.BDStateTinDigit = _vchGSTSumAcc.PartyStateTinDigit;
                        _gstInfoLoctype = MasterHelper.GetStateLocType(_gstPartyStateCode);
                        _vchGSTSumAcc.LocType = (short)_gstInfoLoctype;
                    }
                    else if (_accTaxTypeLocal != 63)
                    {
                        string tmpGSTRecTypemsg = "Since no Party is selected, your GST Nature will be set as '" + gstRecTypeNum2Str((short)0, (int)_vchType) + "'.";
                        GSTNature = gstRecTypeNum2Str((short)0, (int)_vchType);

                        initVchGSTSumItemWiseUDT(_vchGSTSumAcc);
                        PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "No Party Selected !", tmpGSTRecTypemsg, "OK", "", false);
                        return false;
                    }

                    // A Reason of -1 marks a summary that has no item-wise details.
                    if (_vchGSTSumAcc.ItemGstDet == null || _vchGSTSumAcc.ItemGstDet.Count == 0)
                        _vchGSTSumAcc.Reason = -1;

                    // For nature 63, the party amount becomes the total debit of expense or
                    // fixed-asset rows that are either the first row or have GSTType 1. For
                    // example, row 0 debit 1000 (GSTType 0), row 2 debit 500 (GSTType 1) and row 3
                    // debit 300 (GSTType 0) give 1500.
                    if (_accTaxTypeLocal == 63)
                    {
                        double drExp = 0;
                        for (int i = 0; i < Entries.Count; i++)
                        {
                            var entry = Entries[i];
                            if (CommonFnc.blankStr(entry.AccountName)) continue;
                            var tmpAccMast = getCachedAccMast(entry);
                            if (tmpAccMast == null) continue;
                            if (MasterHelper.ifExpense(tmpAccMast.tmpParentGrpCode) || MasterHelper.ifFixedAsset(tmpAccMast.tmpParentGrpCode))
                            {
                                int drCrFlag = entry.Debit > 0 ? 1 : 2;
                                int acGSTType = tmpAccMast.GSTType;
                                if ((drCrFlag == 1 && i == 0) || (drCrFlag == 1 && acGSTType == 1))
                                    drExp += Math.Abs(entry.Debit);
                            }
                        }

                        _partyAmtLocal = drExp;
                        _partyAmtForDrCrNote = _partyAmtLocal;

                        // The location type is recomputed from the summary's state code, but only
                        // when that debit total is positive.
                        if (CompSettings.ApplicableGSTIndia && _partyAmtLocal > 0)
                        {
                            _gstInfoLoctype = MasterHelper.GetStateLocType(_vchGSTSumAcc.PartyStateCode);
                            _vchGSTSumAcc.LocType = (short)_gstInfoLoctype;
                        }
                    }

                    _currentGstRecType = _accTaxTypeLocal;

                    // Packs the data for the adjustment dialog. Tax totals are passed as absolute
                    // values, and the eligible amount is the party amount for nature 63, otherwise
                    // the absolute taxable amount.
                    GeneralDTO gm = new GeneralDTO();
                    gm.D1 = _accTaxTypeLocal == 63 ? _partyAmtLocal : Math.Abs(_taxableAmt);  // Eligible Amount
                    gm.D2 = Math.Abs(_sgstAmt);     // State Tax
                    gm.D3 = Math.Abs(_cgstAmt);     // Central Tax
                    gm.D4 = Math.Abs(_igstAmt);     // Integrated Tax
                    gm.D5 = Math.Abs(_cessAmt);     // Cess Amt
                    gm.D6 = _partyAmtLocal;         // PartyAmount
                    gm.D12 = Math.Abs(_inelgIgstAmt);
                    gm.Date1 = Date ?? DateTime.Today;
                    gm.S1 = MasterHelper.masterCode2NameIfExist(_vchGSTSumAcc.PartyCode);  // PartyName
                    gm.S2 = _vchGSTSumAcc.PartyStateTinDigit ?? "";  // PartyState
                    gm.L1 = (int)_vchGSTSumAcc.PartyStateCode;
                    gm.L2 = (int)_vchGSTSumAcc.PartyCode;

                    double _adjTaxCatPct = 0;
                    double _adjIntraStatePct = 0;
                    double _adjInterStatePct = 0;
                    double _adjCessOnAmtPct = 0;
                    double _adjCessOnQtyPct = 0;
                    int _adjInputType = 0;
                    string _adjTaxLedName = "";
                    bool _adjExpFixedFound = false;
                    int _accAdjNCount = 0;

                    // For nature 63, each qualifying row adds a detail entry holding its
                    // tax-category percentages on the voucher date and its HSN code. Rows qualify
                    // by the same rule as the debit total, but this scan stops at the first blank
                    // account name.
                    if (_accTaxTypeLocal == 63)
                    {
                        gm.Col1 = new List<object>();
                        TaxCategoryService tmpTaxCatService = new TaxCategoryService();
                        MastListingService tmpMasterListingService = new MastListingService();

                        for (int i = 0; i < Entries.Count; i++)
                        {
                            var entry = Entries[i];
                            if (CommonFnc.blankStr(entry.AccountName)) break;
                            var tmpAccMast = getCachedAccMast(entry);
                            if (tmpAccMast == null) continue;
                            if (MasterHelper.ifExpense(tmpAccMast.tmpParentGrpCode) || MasterHelper.ifFixedAsset(tmpAccMast.tmpParentGrpCode))
                            {
                                _adjExpFixedFound = true;
                                int drCrFlag = entry.Debit > 0 ? 1 : 2;
                                int acGSTType = tmpAccMast.GSTType;

                                if ((drCrFlag == 1 && i == 0) || (drCrFlag == 1 && acGSTType == 1))
                                {
                                    string tmpTaxCatName = "";
                                    double tmpIntraStatePercentage = 0;
                                    double tmpForInterStatePercentage = 0;
                                    double tmpCessOnAmtPecentage = 0;
                                    double tmpCessOnQtyPercentage = 0;
                                    double _gstTaxCatPct = tmpTaxCatService.GetTaxCatPercentageOnSpecificDate(Date ?? DateTime.Today, tmpAccMast.tmpTaxCategoryCode, ref tmpIntraStatePercentage, ref tmpForInterStatePercentage, ref tmpCessOnAmtPecentage, ref tmpCessOnQtyPercentage, ref tmpTaxCatName);
                                    _accAdjNCount++;
                                    // The first qualifying row supplies the voucher-level
                                    // percentages, input type and ledger name. Any further row
                                    // clears only the ledger name, so gm.S3 is blank when several
                                    // rows qualify, while the percentages still come from the
                                    // first.
                                    if (_accAdjNCount == 1)
                                    {
                                        _adjTaxCatPct = _gstTaxCatPct;
                                        _adjIntraStatePct = tmpIntraStatePercentage;
                                        _adjInterStatePct = tmpForInterStatePercentage;
                                        _adjCessOnAmtPct = tmpCessOnAmtPecentage;
                                        _adjCessOnQtyPct = tmpCessOnQtyPercentage;
                                        _adjInputType = tmpAccMast.InputType;
                                        _adjTaxLedName = entry.AccountName;
                                    }
                                    else
                                    {
                                        _adjTaxLedName = "";
                                    }

                                    GeneralDTO dm = new GeneralDTO();
                                    dm.D1 = _gstTaxCatPct;                                             // Tax Category Percentage
                                    dm.D2 = entry.Debit;
                                    dm.D3 = tmpIntraStatePercentage + tmpForInterStatePercentage;      // Sum of Intra state & inter state
                                    dm.D4 = 0;
                                    dm.D5 = 0;
                                    dm.D6 = 0;
                                    dm.I1 = (short)tmpAccMast.InputType;
                                    dm.S1 = entry.AccountName;
                                    // Item2 of the lookup result is used as the HSN code, or an
                                    // empty string when it is null.
                                    var _gstHsnLkRes = tmpMasterListingService.GetAccTaxCatCodeAndHSNCode(tmpAccMast.tmpCode, Date ?? DateTime.Today, CompSettings.CurFY);
                                    dm.S3 = _gstHsnLkRes.Item2 ?? "";

                                    gm.Col1.Add(dm);
                                }
                            }
                        }
                    }

                    gm.D7 = _adjTaxCatPct;
                    gm.D8 = 0;
                    // D9 is the sum of the first qualifying row's intra-state and inter-state
                    // percentages. Both stay 0 when no row qualifies.
                    gm.D9 = _adjIntraStatePct + _adjInterStatePct;
                    gm.D10 = _adjCessOnAmtPct;
                    gm.D11 = _adjCessOnQtyPct;
                    gm.I2 = (short)_adjInputType;
                    gm.S3 = _adjTaxLedName;
                    gm.B1 = _adjExpFixedFound;

                    ShowAdjustment4DrCrNote(_accTaxTypeLocal, gm);

                    // The adjustment dialog has been opened, and this branch always returns false,
                    // so the save does not finish within this call.
                    return false;
                }
                else
                {
                    string gstMsg = "";
                    string hsnCode = "";
                    // Passes absolute totals. The argument order here is CGST, IGST, SGST, which
                    // differs from the order in gm.
                    bool dialogResult = ShowGSTInfoForm(Math.Abs(_taxableAmt),
                        Math.Abs(_cgstAmt), Math.Abs(_igstAmt), Math.Abs(_sgstAmt), Math.Abs(_cessAmt),
                        Math.Abs(_inelgIgstAmt), _accTaxTypeLocal, ref gstMsg, ref hsnCode);

                    // If the form is declined with a message, a warning is shown titled with
                    // hsnCode when it is set, otherwise "Invalid Entry". If it is declined without
                    // a message, the save stops silently.
                    if (!CommonFnc.blankStr(gstMsg) && !dialogResult)
                    {
                        string msg = !CommonFnc.blankStr(hsnCode) ? hsnCode : "Invalid Entry";
                        PopupService.Instance.ShowWarning(msg, gstMsg, null);
                        return false;
                    }
                    if (!dialogResult)
                        return false;
                }
            }

            // An RCM voucher with GST on advance receipts enabled opens the advance form, using
            // the nature re-read from GSTNature.
            if ((CompSettings.ApplicableGSTIndia || CompSettings.ApplicableVATUAE) && _isVchRCM && CompSettings.GSTOnAdvanceReceipt)
            {
                int gstIntRecType = GSTRecTypeStr2Num(GSTNature);

                if (!showGstAdvanceForm(gstIntRecType))
                    return false;
            }

            // Applies to India with sales-tax reports, for vouchers that are not notes, not RCM
            // and not taxable. Journals and payments with record type 1 or 2 open the GST info
            // popup, and type 61 on a journal opens the RCM reference popup. In both cases the
            // waiting flag is set and the completion flag cleared before the popup opens, and the
            // save returns false.
            if (CompSettings.SalesTaxReports && _vchType != VoucherConstants.DR_NOTE && _vchType != VoucherConstants.CR_NOTE &&
                !_isVchRCM && !_isVchTaxable && CompSettings.Country == 1)
            {
                if (_vchType == VoucherConstants.JOURNAL || _vchType == VoucherConstants.PAYMENT)
                {
                    int intRecType = GSTRecTypeStr2Num(GSTNature);
                    if (intRecType == 1 || intRecType == 2)
                    {
                        _waitingForGstInfoPopup = true;
                        _gstInfoCompleted = false;
                        OpenGstInfoPopup(intRecType);
                        return false;
                    }
                    else if (intRecType == 61 && _vchType == VoucherConstants.JOURNAL)
                    {
                        _waitingForRcmRefPopup = true;
                        _rcmRefCompleted = false;
                        OpenRCMRefPopup(intRecType);
                        return false;
                    }
                }
            }

            // The zero-amount rule applies only to vouchers that are not cancelled, when it is
            // configured, and only when both total debit and total credit are zero.
            if (!_cancelledVoucher && _vchConfig != null && _vchConfig.DisAllowZeroQtyAmt &&
                _vchConfig.DisAllowZeroQtyAmtConfig != null &&
                _vchConfig.DisAllowZeroQtyAmtConfig.ZeroVoucherAmount &&
                CommonFnc.ifZero(TotalDebit) && CommonFnc.ifZero(TotalCredit))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Voucher Amount Should Not Be Zero.", null);
                return false;
            }

            // When the purchase bill number is blank, it defaults to the invoice number (empty
            // when that is null), and the bill date to the voucher date or today in dd-MM-yyyy
            // format.
            if (CompSettings.ApplicableGSTIndia && CommonFnc.blankStr(VchOtherInfoDetails.PurchaseBillNo))
            {
                VchOtherInfoDetails.PurchaseBillNo = InvoiceNumber ?? "";
                VchOtherInfoDetails.PurchaseBillDate = (Date ?? DateTime.Today).ToString("dd-MM-yyyy");
            }

            // The ITC status warning is shown only when modifying a voucher.
            if (_inputMode == 2 && !askForITCStatusWarning())
                return false;

            if (!ShowOptionalFields())
                return false;

            // The TDS hook receives the values gathered in the main loop. On failure, the tail
            // time is recorded before the split is emitted.
            if (!processSaveTimeTDSRefHook(
                    _tdsAccFound, _tdsPartyFound, _tdsExpenseAccFound,
                    _partyLoanFound, _noofPartyInVch, _partyEntryNo,
                    _tdsAccNo, _tdsPartyName))
            {
                _pvs_tail = _phases.ElapsedMilliseconds;
                emitPvsSplit(_phases, _pvs_pf, _pvs_vn, _pvs_ph, _pvs_v1, _pvs_v2, _pvs_bb, _pvs_pan, _pvs_tail, _pvs_popupWait, _pvs_popupCount, "TDS ref hook FAIL");
                return false;
            }

            if (!ShowCostCentreAllocation())
            {
                // When cost-centre allocation is cancelled, the current elapsed time is passed
                // directly as the tail phase.
                emitPvsSplit(_phases, _pvs_pf, _pvs_vn, _pvs_ph, _pvs_v1, _pvs_v2, _pvs_bb, _pvs_pan, _phases.ElapsedMilliseconds, _pvs_popupWait, _pvs_popupCount, "Cost Centre CANCELLED");
                return false;
            }

            // Every gate has passed, so the tail time is recorded and the split is reported as OK.
            _pvs_tail = _phases.ElapsedMilliseconds;
            emitPvsSplit(_phases, _pvs_pf, _pvs_vn, _pvs_ph, _pvs_v1, _pvs_v2, _pvs_bb, _pvs_pan, _pvs_tail, _pvs_popupWait, _pvs_popupCount, "OK");
            return true;
        }
    }
}
