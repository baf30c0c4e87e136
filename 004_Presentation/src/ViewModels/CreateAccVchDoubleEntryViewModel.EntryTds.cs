/*
 * Drives cell-commit and TDS logic for a double-entry voucher grid held in Entries.
 * HandleColEntryDone runs after each committed cell. Account commits fill the balancing amount,
 * open sub-ledger details or fire the account TDS hook; amount commits update balances, rebalance
 * the other side, run bill-by-bill updates and fire the amount TDS hook. Each hook stores row
 * indexes and a context in the _pendingTDS fields before launching a help popup, and
 * applyTDSHelpResultToVoucher consumes them and clears them. ProcessBillByBillValidation and
 * processSaveTimeTDSRefHook are save-time checks, and the broker popup's save event stores
 * BrokerDetailsData.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Presentation.Services;
using Presentation.Views;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel : INotifyPropertyChanged, Presentation.Services.IKeyHandler
    {
        // [Broker Details Methods] 
        public BrokerDetailsData BrokerDetailsData
        {
            get => _brokerDetailsData;
            set => SetField(ref _brokerDetailsData, value);
        }

        public void OpenBrokerDetails()
        {
            // A fresh page and view model are built on each call, so the handlers below are
            // attached to that new view model each time the popup opens.
            _brokerDetailsPage = new Presentation.Views.FrmBrokerDetails();

            var vm = _brokerDetailsPage.ViewModel;
            // The current broker data is handed to the popup first, so it opens with whatever an
            // earlier save stored.
            vm.SetData(_brokerDetailsData);

            vm.SaveRequested += BrokerDetailsViewModel_SaveRequested;
            vm.CloseRequested += BrokerDetailsViewModel_CloseRequested;

            CurrentPopupPage = _brokerDetailsPage;
            IsPopupOpen = true;
        }

        private void BrokerDetailsViewModel_SaveRequested(object sender, BrokerDetailsData e)
        {
            // A null payload is ignored and the popup stays open; only a non-null result replaces
            // BrokerDetailsData and closes it.
            if (e != null)
            {
                this.BrokerDetailsData = e;
                this.ClosePopup();
            }
        }

        private void BrokerDetailsViewModel_CloseRequested(object sender, EventArgs e)
        {
            this.ClosePopup();
        }

        public void HandleColEntryDone(int row, int col, string value)
        {

            // col: 0=DC, 1=AccCode, 2=AccSearch, 3=AccName, 4=Dr, 5=Cr, 6=ShortNarr, 7=CheqNo, 8=CheqDt, 9=Remark
            if (row < 0 || row >= Entries.Count) return;
            // The row guard above means every case below can index Entries[row] without a range
            // check.
            var entry = Entries[row];

            double amtToUpdate = 0;
            // Without instrument columns, short narration at column 6 is the last editable column;
            // with them, column 8 is.
            int lastCol = ShowInstrumentColumns ? 8 : 6;
            // Only the debit column (4) fires the amount TDS hook; a credit commit in column 5
            // updates balances and bill-by-bill data but never reaches that hook.
            int vchAmtColNo = 4;


            switch (col)
            {
                case 3: // AccountName commit
                    if (!string.IsNullOrEmpty(value))
                    {
                        // The balance is refreshed with a zero amount because only the account
                        // changed; the amount is applied later on the amount commit.
                        UpdateAccCurBal(value, Date ?? DateTime.Today, 0);
                    }

                    amtToUpdate = 0;
                    // The fill amount is the shortfall on the row's own side. Example: a debit row
                    // with TotalCredit 5000 and TotalDebit 3000 gives 2000, which
                    // updateEntryAmount writes only if that row is still empty.
                    if (entry.Debit > 0 || string.Equals(entry.DC, "D", StringComparison.OrdinalIgnoreCase))
                        amtToUpdate = TotalCredit - TotalDebit;
                    else if (entry.Credit > 0 || string.Equals(entry.DC, "C", StringComparison.OrdinalIgnoreCase))
                        amtToUpdate = TotalDebit - TotalCredit;

                    if (CompSettings.MaintainSubLedger)
                    {
                        // When the general-ledger account has sub-ledgers, the fill amount is
                        // parked in _pendingAmtToUpdate and the method returns early.
                        // updateEntryAmount and the account TDS hook then do not run on this path.
                        int accCode = _invoiceService.getAccountCode(value);
                        if (accCode > 0 && _subLedgerService.IsSLExistUnderGL(accCode))
                        {
                            _pendingAmtToUpdate = amtToUpdate;
                            ShowSubLedgerDetails(row, entry, 0, Date ?? DateTime.Today, "", 1);
                            return;
                        }
                        else
                        {
                            // The account has no sub-ledgers, so sub-ledger data left from an
                            // earlier account on this row is cleared.
                            entry.FlushSubLedgerCol();
                        }
                    }

                    updateEntryAmount(entry, amtToUpdate, false, row);
                    // The balancing amount is written first, so the TDS hook sees the row's final
                    // amount when it collects the other rows' amounts.
                    tryFireTDSHookOnAccountCommit(row);
                    break;

                case 4:
                case 5:
                    double vchAmt;
                    // A debit row passes its amount through CommonFnc.forceNegative, and a credit
                    // row passes its amount unchanged. The balance update gets debit and credit
                    // with opposite handling, as ProcessBillByBillValidation does with -Debit.
                    if (entry.Debit > 0 || string.Equals(entry.DC, "D", StringComparison.OrdinalIgnoreCase))
                        vchAmt = CommonFnc.forceNegative(entry.Debit);
                    else
                        vchAmt = entry.Credit;

                    UpdateAccCurBal(entry.AccountName, Date ?? DateTime.Today, vchAmt);
                    // The opposite side is rebalanced before bill-by-bill and TDS work, so those
                    // steps see updated totals.
                    MatchDCAmts(entry, row);
                    updatePartyWiseBrokerage(entry);

                    if (CompSettings.ApplicableGSTIndia && _inputMode == 2 && entry.tmpAccMast != null)
                    {
                        check4UpdationRegardingDRCRAdjustment(entry.tmpAccMast.TaxType, entry.tmpAccMast.tmpParentGrpCode);
                    }

                    bool ifEdit = false;
                    if (CompSettings.BillByBill)
                    {
                        // ifEdit is true when UpdateBBDetAccWise returns false. The debit-column
                        // TDS hook is then held in _pendingTDSHookRowAfterBB instead of firing
                        // now.
                        ifEdit = !UpdateBBDetAccWise(row, true);
                    }
                    if (col == vchAmtColNo)
                    {
                        if (ifEdit)
                        {
                            _pendingTDSHookRowAfterBB = row;
                        }
                        else
                        {
                            tryFireTDSHookOnAmountCommit(row);
                        }
                    }
                    break;

                case 6: // ShortNarr
                    if (!ShowInstrumentColumns)
                    {
                        handleShortNarrationEntryDone(row, entry);
                    }
                    else
                    {
                        // With instrument columns on, short narration only moves on when the
                        // voucher config skips it and the row has an instrument type.
                        if (_vchConfig != null && _vchConfig.SkipShortNarration && entry.InstType != null)
                        {
                            handleSkipToNextIfBalanced(row);
                        }
                    }
                    break;

                case 7: // CheqNo
                    handleSkipToNextIfBalanced(row);
                    break;

                case 8: // CheqDate or Lst Col
                    handleShortNarrationEntryDone(row, entry); 
                    break;
            }

            // When instrument columns are off, lastCol is 6, so this condition cannot hold
            // together with col != 6; column 6 is handled in its own case above.
            if (col == lastCol && !ShowInstrumentColumns && col != 6)
            {
                handleShortNarrationEntryDone(row, entry);
            }
        }


        private void MatchDCAmts(AccEntryViewModel entry, int row)
        {
            // Both totals count only the rows above the first row that has both a zero amount and
            // a blank account. That row is taken as the end of the voucher.
            double dbTot = 0, crTot = 0;
            bool isD = false, isC = false;
            // dcPos records the side of the edited row: 1 for debit, 2 for anything else. The
            // search below only changes a row on the opposite side.
            int dcPos = string.Equals(entry.DC, "D", StringComparison.OrdinalIgnoreCase) ? 1 : 2;

            for (int i = 0; i < Entries.Count; i++)
            {
                var e = Entries[i];
                double amt = Math.Abs(string.Equals(e.DC, "D", StringComparison.OrdinalIgnoreCase) ? e.Debit : e.Credit);

                if (CommonFnc.ifZero(amt) && string.IsNullOrEmpty(e.AccountName)) break;

                if (string.Equals(e.DC, "D", StringComparison.OrdinalIgnoreCase)) { dbTot += amt; isD = true; }
                else { crTot += amt; isC = true; }
            }

            // Rebalancing happens only when both sides have rows and the totals differ. A
            // one-sided voucher is left alone.
            if (!CommonFnc.equalNums(dbTot, crTot, -1) && isD && isC)
            {
                // Only rows below the edited row are searched, and the loop stops at the first
                // opposite-side row whether or not it gets changed. Example: the edited row is a
                // debit, dbTot is 1200 and crTot is 1000; the next credit row of 1000 becomes
                // 1200.
                for (int i = row + 1; i < Entries.Count; i++)
                {
                    var e = Entries[i];
                    double amt = Math.Abs(string.Equals(e.DC, "D", StringComparison.OrdinalIgnoreCase) ? e.Debit : e.Credit);

                    if (CommonFnc.ifZero(amt) && string.IsNullOrEmpty(e.AccountName)) break;

                    if (string.Equals(e.DC, "D", StringComparison.OrdinalIgnoreCase) && dcPos == 2)
                    {
                        double amtDiff = crTot - dbTot;
                        // A result of zero or less is not written, so the amount on that row never
                        // turns zero or negative here.
                        if (amt + amtDiff > 0)
                        {
                            e.Debit = Math.Round(amt + amtDiff, CompSettings.CurDecimal);
                            OnEntryChanged?.Invoke(this, i);
                        }
                        break;
                    }
                    if (string.Equals(e.DC, "C", StringComparison.OrdinalIgnoreCase) && dcPos == 1)
                    {
                        double amtDiff = dbTot - crTot;
                        if (amt + amtDiff > 0)
                        {
                            e.Credit = Math.Round(amt + amtDiff, CompSettings.CurDecimal);
                            OnEntryChanged?.Invoke(this, i);
                        }
                        break;
                    }
                }
            }
            // Totals are recalculated even when no row changed, so the displayed totals follow the
            // edit that triggered this call.
            calculateTotals();
        }

        private void updateEntryAmount(AccEntryViewModel entry, double amtToUpdate, bool forceUpdate, int row)
        {
            // A row counts as debit or credit from either a non-zero amount or its DC flag, so a
            // blank amount still picks the side from DC.
            bool isD = entry.Debit > 0 || string.Equals(entry.DC, "D", StringComparison.OrdinalIgnoreCase);
            bool isC = entry.Credit > 0 || string.Equals(entry.DC, "C", StringComparison.OrdinalIgnoreCase);
            bool updated = false;

            if (CommonFnc.alternateCurrency(_subLedgerDetailsData?.TranCurSymbol ?? ""))
            {
                // Without forceUpdate, the amount is written only when the row's own side is not
                // ahead and its amount is still zero. An amount the user already typed is kept.
                if (isD && ((TotalCredit >= TotalDebit && CommonFnc.ifZero(entry.Debit)) || forceUpdate))
                {
                    entry.Debit = Math.Round(amtToUpdate, CompSettings.CurDecimal); 
                    updated = true;
                }
                else if (isC && ((TotalDebit >= TotalCredit && CommonFnc.ifZero(entry.Credit)) || forceUpdate))
                {
                    entry.Credit = Math.Round(amtToUpdate, CompSettings.CurDecimal); 
                    updated = true;
                }
            }
            else
            {
                if (isD && ((TotalCredit >= TotalDebit && CommonFnc.ifZero(entry.Debit)) || forceUpdate))
                {
                    entry.Debit = Math.Round(amtToUpdate, CompSettings.CurDecimal);
                    updated = true;
                }
                else if (isC && ((TotalDebit >= TotalCredit && CommonFnc.ifZero(entry.Credit)) || forceUpdate))
                {
                    entry.Credit = Math.Round(amtToUpdate, CompSettings.CurDecimal);
                    updated = true;
                }
            }

            // OnEntryChanged fires only when a value was written, but totals are recalculated in
            // every case.
            if (updated) OnEntryChanged?.Invoke(this, row);
            calculateTotals();
        }

        private bool ProcessBillByBillValidation()
        {
            for (int i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];
                if (string.IsNullOrWhiteSpace(entry.AccountName)) continue;

                var accM = getCachedAccMast(entry);
                if (accM == null) continue;

                // bbAccM is the account whose bill-by-bill settings are checked. For a sub-ledger
                // (TypeOfLedger 1) it becomes the parent general-ledger account when that name
                // resolves to a master.
                AccountDTO bbAccM = accM;
                if (CompSettings.MaintainSubLedger && accM.TypeOfLedger == 1)
                {
                    string glName = accM.GLName;
                    if (!string.IsNullOrEmpty(glName))
                    {
                        long code = MasterHelper.masterName2CodeIfExist(glName, MasterConstants.ACC_MAST);
                        if (code > 0)
                        {
                            var mast = MasterHelper.getAccountDTO(code);
                            if (mast != null) bbAccM = mast;
                        }
                    }
                }

                // A row is skipped unless bill-by-bill applies to its group or to all accounts,
                // and the account also has BillByBillBalancing set.
                if ((!MasterHelper.ifBillByBillApplicable(bbAccM.tmpParentGrpCode) && !CompSettings.BillByBillForAllAcc) || !bbAccM.BillByBillBalancing) continue;

                double vchAmt = 0;
                // A debit is treated as negative and a credit as positive; a row with no amount on
                // either side is skipped just below.
                if (entry.Debit > 0) vchAmt = -entry.Debit;
                else if (entry.Credit > 0) vchAmt = entry.Credit;

                if (Math.Abs(vchAmt) <= 0.000000001) continue;

                // Validation stops at the first failing row. The warning gives a 1-based row
                // number, so index 0 is reported as Row No. - 1.
                if (!validEnforceFullAdjustment(entry, out string errMsg))
                {
                    PopupService.Instance.ShowWarning("Bill-by-Bill Validation", errMsg + " ( Row No. - " + (i + 1).ToString() + " )");
                    return false;
                }
            }
            return true;
        }

        private bool processSaveTimeTDSRefHook(bool TDSAccFound, bool TDSPartyFound, bool TDSExpenseAccFound, bool PartyLoanFound, int NoofPartyInVch, int PartyEntryNo, int TDSAccNo, string TDSPartyName)
        {
            // Saved TDS details and the applicability flag are reset on every call. An early
            // return leaves the save with no TDS data from an earlier attempt.
            _savedTDSDets = null;
            _tdsApplicableForSave = false;

            if (!CompSettings.TDSReports) return true;
            if (!isTDSInScopeForVchType()) return true;

            bool createZeroRef = false;

            if (TDSExpenseAccFound)
            {
                // Once an expense account with TDS is present, a voucher with more than one party
                // is refused.
                if ((TDSPartyFound || TDSExpenseAccFound) && NoofPartyInVch > 1)
                {
                    string tdsCap = CompSettings.TDSCaption;
                    PopupService.Instance.ShowError(tdsCap + " Voucher Entry !", "More than one Deductee A/c is not allowed.");
                    return false;
                }

                if (PartyLoanFound && !TDSPartyFound)
                {
                    string tdsCap = CompSettings.TDSCaption;
                    if (!PopupService.Instance.AskYesNo(tdsCap + " is not applicable on '" + TDSPartyName + "'. Do you want to continue ?", tdsCap + " Voucher Entry !"))
                    {
                        return false;
                    }
                }

                if (TDSPartyFound && !TDSAccFound && PartyEntryNo != 0)
                {
                    // PartyEntryNo and TDSAccNo are 1-based, so they are turned into Entries
                    // indexes by subtracting one.
                    var partyEntry = Entries[PartyEntryNo - 1];
                    var partyAccM = partyEntry?.tmpAccMast ?? _accountService.getAccountByName(partyEntry?.AccountName);
                    bool maintainZeroAmtTDS = partyAccM != null && partyAccM.MaintainZeroAmtTDSRef;

                    // The user is asked before a zero-amount reference is created only when no TDS
                    // details are stored, refs are not skipped, and the party account keeps
                    // zero-amount references. Otherwise that party setting decides the choice
                    // directly.
                    if ((_savedTDSDets?.Count ?? 0) == 0 && !CompSettings.SkipTDSRefs && maintainZeroAmtTDS)
                    {
                        string tdsCap = CompSettings.TDSCaption;
                        createZeroRef = PopupService.Instance.AskYesNo(
                            tdsCap + " is applicable on Party Account and Expense Account. Do you want to create 'Zero' Amount " + tdsCap + " reference for this Voucher ?",
                            tdsCap + " Voucher Entry !");
                    }
                    else
                    {
                        createZeroRef = maintainZeroAmtTDS;
                    }
                }
            }


            // A voucher with no TDS account needs a zero-amount reference to go on.
            if (!TDSAccFound && !createZeroRef) return true;

            if (CompSettings.SkipTDSRefs) return true;

            if (TDSAccFound)
            {
                var tdsEntry = Entries[TDSAccNo - 1];

                // The side of the TDS account row picks the popup. A credit with a party opens a
                // new reference; a debit without a party opens a payment; a debit with a party
                // opens a reversal. Cancelling any popup returns false and stops the save.
                if (tdsEntry.Credit > 0)
                {
                    if (TDSPartyFound)
                    {
                        if (_inputMode != 2) _tdsApplicableForSave = true;

                        var tdsDTO = buildTDSNewRefInputDTO(false);
                        if (!launchTDSNewRefPopup(tdsDTO, (short)_inputMode)) return false;
                        _savedTDSDets = tdsDTO.TDSDets;
                        _tdsApplicableForSave = tdsDTO.TDSApplicable;
                    }
                    else
                    {
                        _tdsApplicableForSave = false;
                    }
                }
                else if (tdsEntry.Debit > 0)
                {
                    if (!TDSPartyFound)
                    {
                        var tdsDTO = buildTDSPaymentInputDTO();
                        if (!launchTDSPaymentPopup(tdsDTO, (short)_inputMode)) return false;
                        _savedTDSDets = tdsDTO.TDSDets;
                        _tdsApplicableForSave = tdsDTO.TDSApplicable;
                    }
                    else
                    {
                        var tdsDTO = buildTDSReversalInputDTO();
                        if (!launchTDSReversalPopup(tdsDTO, (short)_inputMode)) return false;
                        _savedTDSDets = tdsDTO.TDSDets;
                        _tdsApplicableForSave = tdsDTO.TDSApplicable;
                    }
                }
            }
            else if (createZeroRef)
            {
                // A zero-amount reference is built with no earlier TDS vouchers and without
                // default selections.
                var tdsDTO = buildTDSNewRefInputDTO(true);
                tdsDTO.PrevTDSVchsCol = null;
                tdsDTO.ShowDefault = false;

                if (!launchTDSNewRefPopup(tdsDTO, (short)_inputMode)) return false;
                _savedTDSDets = tdsDTO.TDSDets;
                _tdsApplicableForSave = tdsDTO.TDSApplicable;
            }

            return true;
        }




        private bool isTDSAccFoundInGrid()
        {
            for (int i = 0; i < Entries.Count; i++)
            {
                var accM = (Entries[i])?.tmpAccMast;
                // The scan stops at the first row whose account is missing or has code 0. A TDS
                // account (TaxType 1) placed below such a row is not found.
                if (accM == null || accM.tmpCode == 0) return false;
                if (accM.TaxType == 1) return true;
            }
            return false;
        }

        private bool isModifyAllowsTDSPopup()
        {
            // _inputMode 1 always allows the popup. Any other mode allows it only while no TDS
            // record is stored for this voucher code, or when there is no repository to ask.
            if (_inputMode == 1) return true;
            if (_tdsRepo == null) return true;
            return _tdsRepo.getTDSCountForVoucher(_vchCode) < 1;
        }

        private Controller.DTOs.AccountDTO resolveAccountFull(string accountName)
        {
            // Blank names, a missing service and any exception from the lookup all give null, so
            // callers only need a null check.
            if (string.IsNullOrWhiteSpace(accountName)) return null;
            try { return _accountService?.getAccountByName(accountName); }
            catch { return null; }
        }

        private TDSHelpInputDTO buildTDSInputDTO(int expRow, int partyRow, double otherAmt, bool isAdvance)
        {
            // In the advance case expRow and partyRow are the same row, so the party's own amount
            // becomes ExpAmt.
            var expEntry = Entries[expRow];
            var partyEntry = Entries[partyRow];

            var expAcc = expEntry.tmpAccMast ?? resolveAccountFull(expEntry.AccountName);
            var partyAcc = partyEntry.tmpAccMast ?? resolveAccountFull(partyEntry.AccountName);
            if (expAcc == null || partyAcc == null) return null;

            string itPAN = _tdsRepo?.getITPANForMastercode(partyAcc.tmpCode) ?? string.Empty;
            // ExpAmt is the absolute debit if there is one, else the absolute credit, so it never
            // depends on the sign convention.
            double expAmt = Math.Abs(expEntry.Debit > 0 ? expEntry.Debit : expEntry.Credit);

            return new TDSHelpInputDTO
            {
                ExpAccountName = expAcc.Name,
                ExpAccountCode = expAcc.tmpCode,
                ExpTDSCatCode = expAcc.tmpTDSCatCode,
                ExpAmt = expAmt,
                ExpVchCode = _vchCode,
                PayeeName = partyAcc.Name,
                PayeeCode = partyAcc.tmpCode,
                PayeeITPAN = itPAN,
                PayeeITReturnNotFiled = partyAcc.ITReturnNotFiled,
                PayeeDeducteeCatCode = (short)partyAcc.TDSDeducteeCatCode,
                VchDate = Date ?? DateTime.Today,
                OtherAmt = otherAmt,
                VchType = _vchType,
                VchNo = InvoiceNumber ?? string.Empty,
                VchCode = _vchCode,
                IsAdvance = isAdvance,
                TDSAccountPreset = string.Empty,
                IncludePreviousInitial = _sessionIncludePrev
            };
        }

        private bool tryFireTDSPopupMain(int expRow, int partyRow)
        {
            if (!CompSettings.TDSReports) return false;
            if (!isModifyAllowsTDSPopup()) return false;

            var expEntry = Entries[expRow];
            var partyEntry = Entries[partyRow];

            var expAcc = expEntry?.tmpAccMast ?? resolveAccountFull(expEntry?.AccountName);
            var partyAcc = partyEntry?.tmpAccMast ?? resolveAccountFull(partyEntry?.AccountName);
            if (expAcc == null || partyAcc == null) return false;

            // The expense row must be a debit in an expense group, and the party must be in a
            // party/loan or capital group. Both accounts must have TDSApplicable set.
            bool isExpAcc = MasterHelper.ifExpense(expAcc.tmpParentGrpCode) && expEntry.Debit > 0 && expAcc.TDSApplicable;
            bool isPartyAcc = (MasterHelper.ifPartyLoan(partyAcc.tmpParentGrpCode) || MasterHelper.ifCapital(partyAcc.tmpParentGrpCode)) && partyAcc.TDSApplicable;

            if (!isExpAcc || !isPartyAcc) return false;

            var dto = buildTDSInputDTO(expRow, partyRow, otherAmt: 0, isAdvance: false);
            if (dto == null) return false;

            // The context, both rows and the party's credit before TDS are stored before the popup
            // opens. applyContextualPartyAmountUpdate later subtracts the TDS amount from that
            // stored credit.
            _pendingTDSContext = TDSPendingContext.Case3_ExpenseAfterParty;
            _pendingTDSExpRow = expRow;
            _pendingTDSPartyRow = partyRow;
            _pendingTDSPartyOrigCredit = Entries[partyRow]?.Credit ?? 0;

            return LaunchTDSHelpPopup(dto);
        }

        private bool tryFireTDSPopupAdvance(int partyRow)
        {
            if (!CompSettings.TDSReports) return false;
            // No advance TDS popup is offered once a TDS account (TaxType 1) is already found in
            // the grid.
            if (isTDSAccFoundInGrid()) return false;

            var partyEntry = Entries[partyRow];
            var partyAcc = partyEntry?.tmpAccMast ?? resolveAccountFull(partyEntry?.AccountName);
            if (partyAcc == null || !partyAcc.TDSApplicable) return false;

            // An empty configured caption falls back to "TDS" in both the question and its title.
            string tdsCaption = string.IsNullOrEmpty(CompSettings.TDSCaption) ? "TDS" : CompSettings.TDSCaption;
            if (!PopupService.Instance.AskYesNo(
                    "This seems to be an advance entry. Would you like to calculate " + tdsCaption + "?",
                    tdsCaption + " on Advance entry !"))
            {
                return false;
            }

            var dto = buildTDSInputDTO(partyRow, partyRow, otherAmt: 0, isAdvance: true);
            if (dto == null) return false;

            _pendingTDSContext = TDSPendingContext.Case3_Advance;
            _pendingTDSExpRow = partyRow;
            _pendingTDSPartyRow = partyRow;
            return LaunchTDSHelpPopup(dto);
        }

        private void applyTDSHelpResultToVoucher()
        {
            var r = LastTDSHelpResult;
            // A missing or unposted result only clears the pending state; the grid is left as it
            // was.
            if (r == null || !r.Posted)
            {
                clearTDSPendingState();
                return;
            }

            // The popup's narration is used only when the party amount is non-zero and the voucher
            // has no narration yet.
            if (Math.Abs(r.PartyAmt) > 1e-9 && string.IsNullOrWhiteSpace(Narration) && !string.IsNullOrEmpty(r.Narration))
            {
                Narration = r.Narration;
            }

            applyContextualPartyAmountUpdate(r);

            if (_pendingTDSPartyRow >= 0)
            {
                RequestRowFullRefresh?.Invoke(this, _pendingTDSPartyRow);
            }

            // A TDS row is added only when the result names a TDS account. For an advance the
            // party amount must be non-zero; for other contexts the TDS amount must be non-zero.
            bool addNewTdsRow = !string.IsNullOrWhiteSpace(r.TDSAccountName)
                && (_pendingTDSContext == TDSPendingContext.Case3_Advance
                    ? Math.Abs(r.PartyAmt) > 1e-9
                    : Math.Abs(r.TDSAmt) > 1e-9);

            int newTdsRow = -1;

            if (addNewTdsRow)
            {
                _showDefaultRefs = true;
                // The TDS row goes right under the expense row when the expense was entered after
                // the party, and right under the party row otherwise.
                int refRow = (_pendingTDSContext == TDSPendingContext.Case3_ExpenseAfterParty) ? _pendingTDSExpRow : _pendingTDSPartyRow;

                if (refRow >= 0)
                {
                    int insertAt = refRow + 1;
                    var newNm = r.TDSAccountName.Trim();
                    var newAccDto = resolveAccountFull(newNm);

                    // If a blank row already exists at that position, it is reused for the TDS
                    // credit. A filled row is shifted down instead.
                    if (insertAt < Entries.Count && string.IsNullOrWhiteSpace(Entries[insertAt].AccountName))
                    {
                        var existing = Entries[insertAt];
                        existing.DC = "C";
                        existing.AccountName = newNm;
                        existing.Credit = r.TDSAmt;
                        existing.tmpAccMast = newAccDto;
                        newTdsRow = insertAt;
                    }
                    else
                    {
                        var newEntry = new AccEntryViewModel { DC = "C", AccountName = newNm, Credit = r.TDSAmt, tmpAccMast = newAccDto };
                        // A newly inserted row is wired to Entry_PropertyChanged so later edits to
                        // it reach this view model like any other row.
                        newEntry.PropertyChanged += Entry_PropertyChanged;
                        Entries.Insert(insertAt, newEntry);
                        newTdsRow = insertAt;
                    }

                    calculateTotals();
                    RequestRowFullRefresh?.Invoke(this, newTdsRow);
                }
            }

            // The party index is still valid here because the TDS row is always inserted below it.
            // For the expense-after-party case the party row comes before the expense row.
            bool partyIsBB = false;
            if (_pendingTDSPartyRow >= 0 && _pendingTDSPartyRow < Entries.Count)
            {
                var pAcc = Entries[_pendingTDSPartyRow]?.tmpAccMast;
                partyIsBB = pAcc != null && pAcc.BillByBillBalancing;
            }

            switch (_pendingTDSContext)
            {
                default:
                    break;

                case TDSPendingContext.Case2_AccountCommit:
                    // After an account-commit popup, focus jumps to Save only when the party is
                    // not bill-by-bill.
                    if (!partyIsBB) RequestFocusToSave?.Invoke(this, EventArgs.Empty);
                    break;

                case TDSPendingContext.Case3_Advance:
                    if (_pendingTDSPartyRow >= 0)
                        RequestFocusToGridCell?.Invoke(this, (_pendingTDSPartyRow + 2, 2));
                    break;

                case TDSPendingContext.Case3_ExpenseAfterParty:
                    // Focus goes to Save only when the voucher is balanced and non-zero; otherwise
                    // editing continues below the expense row.
                    if (!CommonFnc.ifZero(TotalDebit) && CommonFnc.equalNums(TotalDebit, TotalCredit, -1))
                    {
                        RequestFocusToSave?.Invoke(this, EventArgs.Empty);
                    }
                    else if (_pendingTDSExpRow >= 0)
                    {
                        RequestFocusToGridCell?.Invoke(this, (_pendingTDSExpRow + 2, 2));
                    }
                    break;
            }

            // Pending state is cleared on every path, so a later popup result cannot act on these
            // row indexes.
            clearTDSPendingState();
        }



        private void applyContextualPartyAmountUpdate(TDSHelpResult r)
        {
            if (_pendingTDSPartyRow < 0 || _pendingTDSPartyRow >= Entries.Count) return;
            var partyEntry = Entries[_pendingTDSPartyRow];
            if (partyEntry == null) return;

            switch (_pendingTDSContext)
            {
                case TDSPendingContext.Case2_AccountCommit:
                    if (Math.Abs(r.PartyAmt) > 1e-9)
                    {
                        // The party amount is the popup's amount plus the other rows' total
                        // gathered by the account hook. Example: PartyAmt 900 and
                        // _pendingTDSRemAmt 500 give 1400, kept on the party's current side.
                        double newBaseAmt = r.PartyAmt + _pendingTDSRemAmt;
                        bool isD = partyEntry.Debit > 0 || string.Equals(partyEntry.DC, "D", StringComparison.OrdinalIgnoreCase);
                        if (isD) partyEntry.Debit = newBaseAmt;
                        else { partyEntry.DC = "C"; partyEntry.Credit = newBaseAmt; }
                        calculateTotals();
                    }
                    break;

                case TDSPendingContext.Case3_Advance:
                    if (Math.Abs(r.PartyAmt) > 1e-9)
                    {
                        // For an advance the popup's party amount is always written as a debit.
                        partyEntry.Debit = r.PartyAmt;   
                        calculateTotals();
                    }
                    break;

                case TDSPendingContext.Case3_ExpenseAfterParty:
                    if (Math.Abs(r.TDSAmt) > 1e-9)
                    {
                        // The party credit is cut by the TDS amount from the credit stored before
                        // the popup. Example: 10000 stored and TDSAmt 1000 give 9000, and the
                        // inserted TDS row carries the 1000.
                        partyEntry.Credit = _pendingTDSPartyOrigCredit - r.TDSAmt;   
                        calculateTotals();
                    }
                    break;
            }
        }

        private void clearTDSPendingState()
        {
            // Row indexes reset to -1, which the apply methods read as no pending row.
            _pendingTDSContext = TDSPendingContext.None;
            _pendingTDSPartyRow = -1;
            _pendingTDSExpRow = -1;
            _pendingTDSRemAmt = 0;
            _pendingTDSPartyOrigCredit = 0;
        }

        private void resetTDSHookState()
        {
            clearTDSPendingState();
            // Unlike clearTDSPendingState, this also drops session data: the include-previous
            // choice, earlier TDS vouchers and the default-refs flag.
            _sessionIncludePrev = null;
            _prevTDSVchsCol = null;
            _showDefaultRefs = false;
        }

        private bool isTDSInScopeForVchType()
        {
            // TDS hooks run for every voucher type except debit notes and credit notes.
            return _vchType != VoucherConstants.DR_NOTE && _vchType != VoucherConstants.CR_NOTE;
        }

        private void tryFireTDSHookOnAccountCommit(int row)
        {
            if (!CompSettings.TDSReports) return;
            if (!isTDSInScopeForVchType()) return;
            // Row 0 is skipped because the hook needs an expense row above the party row.
            if (row <= 0) return;

            var entry = Entries[row];
            var accM = entry?.tmpAccMast ?? resolveAccountFull(entry?.AccountName);
            if (accM == null) return;
            if (!MasterHelper.ifPartyLoan(accM.tmpParentGrpCode) && !MasterHelper.ifCapital(accM.tmpParentGrpCode)) return;

            int expRow = -1;
            double remAmt = 0;

            // The first earlier debit row in a TDS-applicable expense group becomes expRow. Every
            // other resolved row above is added to remAmt, including rows before expRow. Example:
            // expense Dr 1000 at row 0 and bank Dr 500 at row 1, then the party at row 2, give
            // expRow 0 and remAmt 500.
            for (int j = 0; j < row; j++)
            {
                var prev = Entries[j];
                var pAcc = prev?.tmpAccMast ?? resolveAccountFull(prev?.AccountName);
                if (pAcc == null || pAcc.tmpCode == 0) continue;

                if (MasterHelper.ifExpense(pAcc.tmpParentGrpCode) && prev.Debit > 0
                    && pAcc.TDSApplicable && expRow < 0)
                {
                    expRow = j;
                }

                if (j != expRow)
                {
                    remAmt += Math.Abs(prev.Debit > 0 ? prev.Debit : prev.Credit);
                }
            }

            if (expRow < 0) return;

            double otherAmt = remAmt;  

            var dto = buildTDSInputDTO(expRow, row, otherAmt, isAdvance: false);
            if (dto == null) return;

            var expAcc = Entries[expRow]?.tmpAccMast ?? resolveAccountFull(Entries[expRow]?.AccountName);
            bool expTdsApplicable = expAcc != null && expAcc.TDSApplicable;
            bool partyTdsApplicable = accM.TDSApplicable;
            if (!expTdsApplicable || !partyTdsApplicable) return;

            // The modify check comes after the DTO is built, so a blocked popup leaves the pending
            // fields untouched.
            if (!isModifyAllowsTDSPopup()) return;

            _pendingTDSContext = TDSPendingContext.Case2_AccountCommit;
            _pendingTDSExpRow = expRow;
            _pendingTDSPartyRow = row;
            _pendingTDSRemAmt = remAmt;

            LaunchTDSHelpPopup(dto);
        }

        private void tryFireTDSHookOnAmountCommit(int row)
        {
            if (!CompSettings.TDSReports) return;
            if (!isTDSInScopeForVchType()) return;

            var entry = Entries[row];
            var accM = entry?.tmpAccMast ?? resolveAccountFull(entry?.AccountName);
            if (accM == null || accM.tmpCode == 0) return;

            if (MasterHelper.ifPartyLoan(accM.tmpParentGrpCode))
            {
                if (!accM.TDSApplicable) return;

                double diffAmt = 0;
                long accCode = accM.tmpCode;
                // The account's closing balance is read for the voucher date, passing the voucher
                // code.
                double closingBal = MasterHelper.getAccClosingBals(accCode,
                    Date ?? DateTime.Today, ref diffAmt, _vchCode, false);

                double amt = Math.Abs(entry.Credit > 0 ? entry.Credit : entry.Debit);
                bool ifAdvance = CompSettings.Country == 2;

                // An amount larger than the closing balance is treated as an advance. Example:
                // closing 3000 and amount 5000 give -2000, which offers the advance popup. Country
                // 2 offers it in every case.
                if ((closingBal - amt < 0) || ifAdvance)
                {
                    tryFireTDSPopupAdvance(row);
                }
            }
            else if (MasterHelper.ifExpense(accM.tmpParentGrpCode) && accM.TDSApplicable)
            {
                int partyRow = -1;
                // The party row is the first earlier row with a credit amount whose
                // party/loan-group account has TDS applicable. Later qualifying rows are ignored.
                for (int j = 0; j < row; j++)
                {
                    var prev = Entries[j];
                    var accP = prev?.tmpAccMast ?? resolveAccountFull(prev?.AccountName);
                    if (accP == null || accP.tmpCode == 0) continue;

                    if (MasterHelper.ifPartyLoan(accP.tmpParentGrpCode)
                        && prev.Credit > 0 && accP.TDSApplicable)
                    {
                        partyRow = j;
                        break;
                    }
                }
                if (partyRow < 0) return;

                if (tryFireTDSPopupMain(row, partyRow))
                {
                    return;
                }
            }
        }

    }
}
