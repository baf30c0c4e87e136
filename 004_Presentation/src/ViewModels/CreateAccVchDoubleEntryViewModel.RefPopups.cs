/*
 * Hosts the voucher's reference popups: cost/profit centre allocation, GST advance adjustment,
 * bill-by-bill references and the TDS help, new-reference, payment and reversal windows. There are
 * two hosting patterns. Modal windows go through OpenPopupModal with a "done" predicate and return
 * the user's choice at once. The bill-by-bill and TDS help windows are instead put into
 * CurrentPopupPage with IsPopupOpen set, and their CloseRequested handlers apply the result later.
 * State carried between calls includes the _currentBB* fields (from opening a bill-by-bill window
 * to its close), _vchGstSumAcc (from the GST form to its save callback) and _savedTDSDets,
 * _prevTDSVchsCol and _showDefaultRefs (read by the TDS DTO builders). A timing helper also
 * reports how long each save phase took.
 */
using Controller;
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Controller.DTOs;
using Heimdall;
using LiveChartsCore.SkiaSharpView;
using Microsoft.Web.WebView2.Core;
using Presentation.Interfaces;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel : INotifyPropertyChanged, Services.IKeyHandler
    {
        // ================================================================
        //  Cost Centre / Profit Centre Allocation
        // ================================================================

        /// <summary>
        /// Prepare and launch CC/PC allocation popup for the current voucher.
        /// Returns true if user entered valid allocation (or popup not needed), false if cancelled.
        /// </summary>
        private bool ShowCostCentreAllocation()
        {
            // Only these six voucher types, and only with cost centres enabled in company
            // settings, get allocation. Every other case clears CCEntries and reports success, so
            // the save goes on without allocations.
            if (!(_vchType == (int)EnumConstants.VchType.Payment ||
                  _vchType == (int)EnumConstants.VchType.Journal ||
                  _vchType == (int)EnumConstants.VchType.Contra ||
                  _vchType == (int)EnumConstants.VchType.Receipt ||
                  _vchType == (int)EnumConstants.VchType.DebitNote ||
                  _vchType == (int)EnumConstants.VchType.CreditNote)
                || !Controller.Constants.CompSettings.CostCentres)
            {
                // Clearing drops allocations left over from an earlier state of the voucher, so
                // none are saved for a voucher that no longer takes them.
                CCEntries.Clear();
                return true;
            }

            // A voucher flagged NextYearPDCDate is handled the same way: no popup, allocations
            // discarded, and success returned.
            if (NextYearPDCDate)
            {
                CCEntries.Clear();
                return true;
            }

            // Convert voucher amounts to signed format
            var dto = populateDTO();
            var signedAccEntries = Controller.Services.CostCentreService.ToSignedAmounts(dto?.AccEntries);

            // Show CC/PC popup if needed
            if (! Controller.Services.CostCentreService.GetCCDetInVch(
                signedAccEntries, CCEntries, _vchType, showCCPopup))
            {
                return false;
            }

            // Pruning uses the same signed list that drove the popups, so it is judged against
            // exactly the rows just allocated.
            Controller.Services.CostCentreService.RemoveOrphanCCEntries(CCEntries, signedAccEntries);
            return true;
        }

        /// <summary>
        /// CC popup launcher for the service layer's delegate contract.
        /// Returns tuple: (entryDone, data).
        /// </summary>
        private (bool, List<CCDataDTO>) showCCPopup(
            string accountName, double amount,
            List<CCDataDTO> existingRows, int vchType, bool invVch)
        {
            // The parameters match the service's delegate signature, and the window gets both the
            // existing rows and the cached control masters.
            var page = new Presentation.Views.FrmCCDetails();

            page.SetData(accountName, amount, existingRows, vchType, invVch, 0d, _vchSeriesCode, getControlMastersInVchCached());
            // RequestClose only closes the host popup. The user's outcome is read afterwards
            // through page.EntryDone once OpenPopupModal returns.
            page.ViewModel.RequestClose += (s, e) => ClosePopup();
            bool entryDone = OpenPopupModal(page, () => page.EntryDone);
            // Rows are read only when the entry was completed. On cancel the data half is null, so
            // callers must check the flag first.
            return (entryDone, entryDone ? page.GetData() : null);
        }


        /// <summary>
        /// Writes one log line with the time of each save-validation phase, and a second line for
        /// user wait time. The solver total sums the eight phase values but leaves out userWaitMs,
        /// so time spent clicking through popups does not inflate it. For example, ext=2,
        /// vchNotes=1, checkHeader=3, validateGrid=10, validateSaving=5, billByBill=4, panLoop=0
        /// and mainLoop=20 give solverMs=45.
        /// </summary>
        private void emitPvsSplit(Stopwatch sw,long ext,long vchNotes,long checkHeader,long validateGrid,long validateSaving,long billByBill,long panLoop,long mainLoop,long userWaitMs, int popupCount, string status) 
        {
            var solverMs = ext + vchNotes + checkHeader + validateGrid + validateSaving + billByBill + panLoop + mainLoop; 
            SavePerfMarkExplicit($"    ↳↳ pvs split [{status}]:  extWarn={ext}  vchNotes={vchNotes}  checkHeader={checkHeader}  validateGrid={validateGrid}  validateSaving={validateSaving}  billByBill={billByBill}  panLoop={panLoop}  mainLoop={mainLoop}", solverMs, false); 

            // User-wait looked at separately: user time spent inside the
            // popup chain during this save.
            if(popupCount > 0) 
                SavePerfMarkExplicit($"    ↳↳ pvs: user clicked through {popupCount} popups inside processAtVchSaving", userWaitMs, true); 
        }



        #region Render GST Advance Ref Adjust window
        // ──────────────────────────── GST Advance Adjust ────────────────────────────

        private bool showGstAdvanceForm(int recType)
        {
            // partyRowIdx is 1-based, so 0 means no qualifying party row was found. locType is
            // only assigned in the branch that needs it.
            int                 locType, partyRowIdx = 0;
            double              partyAmt = 0;
            long                partyCode = 0;
            string              partyName = "";
            AccountDTO? partyAccMast = null;

            // Rows are scanned top-down and the scan stops at the first blank account name, so
            // rows after a gap are never looked at. The first party row on the matching side wins.
            for (int i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];
                if (string.IsNullOrWhiteSpace(entry.AccountName)) break;
                var accMast = getCachedAccMast(entry);
                // Only accounts whose parent group is a party group can qualify. A row whose
                // master cannot be resolved is skipped.
                if (accMast == null || !MasterHelper.ifParty(accMast.tmpParentGrpCode)) continue;

                bool isMatch = false;
                // AdvanceAdjust, ReceiptSale and JournalSale need a credited party, while
                // AdvSaleRet, PaymentPur and JournalPur need a debited one. For example, in
                // ReceiptSale a party credited 1000 at list index 2 gives partyRowIdx 3 and
                // partyAmt 1000.
                if (recType == (int)GstRecType.AdvanceAdjust  && entry.Credit > 0) isMatch = true;
                else if (recType == (int)GstRecType.AdvSaleRet && entry.Debit  > 0) isMatch = true;
                else if ((recType == (int)GstRecType.PaymentPur || recType == (int)GstRecType.JournalPur) && entry.Debit > 0) isMatch = true;
                else if ((recType == (int)GstRecType.ReceiptSale || recType == (int)GstRecType.JournalSale) && entry.Credit > 0) isMatch = true;

                if (isMatch)
                {
                    partyRowIdx = i + 1;
                    // partyAmt takes the credit when it is positive and the debit otherwise,
                    // whichever side made the row match.
                    partyAmt    = entry.Credit > 0 ? entry.Credit : entry.Debit;
                    partyCode   = accMast.tmpCode;
                    partyName   = accMast.Name;
                    partyAccMast = accMast;
                    break;
                }
            }

            // Because && binds tighter than ||, this reads as "no party found, or (PDC enabled and
            // Type is PDC)". Both cases fall back to the against-document nature.
            if (partyRowIdx == 0 || Controller.Constants.CompSettings.EnablePDC && Type == "PDC")
            {
                // The information message is shown only when no party was found on a non-PDC
                // voucher. PDC vouchers fall back without a message.
                if (!((Controller.Constants.CompSettings.EnablePDC && Type == "PDC"))
                    && partyRowIdx == 0)
                {
                    // The wording says VAT when UAE VAT applies and GST otherwise.
                    var taxName = Controller.Constants.CompSettings.ApplicableVATUAE ? "VAT" : "GST";
                    Services.PopupService.Instance.ShowInfo(
                        "No Party Selected!",
                            $"Since no Party is selected, your {taxName} Nature will be set as '{gstRecTypeNum2Str((int)GstRecType.AgainstDocument, _vchType)}'.");
                }
                // The fallback sets the nature, replaces the GST summary with a fresh one from
                // initVchGSTSum, and returns true, because this is not a cancellation.
                GSTNature = gstRecTypeNum2Str((int)GstRecType.AgainstDocument, _vchType);
                _vchGstSumAcc = _gstAdvanceService.initVchGSTSum();
                return true;
            }


            if (recType == (int)GstRecType.PaymentPur || recType == (int)GstRecType.JournalPur)
            {
                // For purchase-side natures only an Unregistered dealer is allowed. A missing
                // master or missing dealer type counts as 0 and is compared against Unregistered.
                if((partyAccMast?.TypeOfDealer ?? 0) != (int)GstDealerType.Unregistered)
                {
                    Services.PopupService.Instance.ShowInfo(
                        "Party Not Unreg.!",
                            $"Since Party selected is not Unreg., your GST Nature will be set as '{gstRecTypeNum2Str((int)GstRecType.AgainstDocument, _vchType)}'.");
                    GSTNature = gstRecTypeNum2Str((int)GstRecType.AgainstDocument, _vchType);
                    _vchGstSumAcc = _gstAdvanceService.initVchGSTSum();
                    return true;
                }
            }


            // Reset existing ref data when region changes
            if (_vchGstSumAcc.ItemGstDet != null && _vchGstSumAcc.ItemGstDet.Count > 0)
            {
                long chkState = 0;
                // The call fills chkState through ref; its return value is ignored here and
                // fetched again below when the header is reset.
                _gstAdvanceService.getStateTinDigitFromPartyCode(partyCode, ref chkState);
                int chkLocType;
                // Under UAE VAT the location type comes from the party's country code; otherwise
                // it comes from the state code.
                if (Controller.Constants.CompSettings.ApplicableVATUAE)
                {
                    long countryCode = _gstAdvanceService.getCountryCodeFromPartyCode(partyCode);
                    chkLocType = _gstAdvanceService.getStateLocTypeForOutsideIndia(countryCode);
                }
                else
                {
                    chkLocType = _gstAdvanceService.getStateLocType(chkState);
                }
                if (_vchGstSumAcc.LocType != chkLocType
                    || partyCode != _vchGstSumAcc.PartyCode)
                {
                    // Answering No returns false and leaves the existing references and summary
                    // untouched. Answering Yes rewrites the party header and clears the items.
                    if (!Services.PopupService.Instance.AskYesNo(
                        "Since Region has been changed, existing Advance References will be deleted. Do you want to continue?",
                        "Region Changed!"))
                        return false;
                    _vchGstSumAcc.PartyCode         = partyCode;
                    _vchGstSumAcc.PartyName         = partyName;
                    _vchGstSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(partyCode, ref chkState);
                    _vchGstSumAcc.PartyStateCode    = chkState;
                    _vchGstSumAcc.BDStateCode       = chkState;
                    _vchGstSumAcc.BDStateTinDigit   = _vchGstSumAcc.PartyStateTinDigit;
                    _vchGstSumAcc.LocType           = (short)chkLocType;
                    _vchGstSumAcc.ItemGstDet?.Clear();
                }
            }

            if(partyRowIdx > 0)
            {
                // Derive locType from party state
                if (_vchGstSumAcc.ItemGstDet == null || _vchGstSumAcc.ItemGstDet.Count == 0)
                {
                    _vchGstSumAcc.PartyCode         = partyCode;
                    _vchGstSumAcc.PartyName         = partyName;
                    long partyStateC = 0;
                    _vchGstSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(partyCode, ref partyStateC);
                    _vchGstSumAcc.PartyStateCode    = partyStateC;
                    _vchGstSumAcc.BDStateCode       = partyStateC;
                    _vchGstSumAcc.BDStateTinDigit   = _vchGstSumAcc.PartyStateTinDigit;
                    if (Controller.Constants.CompSettings.ApplicableVATUAE)
                    {
                        long countryC = _gstAdvanceService.getCountryCodeFromPartyCode(partyCode);
                        locType = _gstAdvanceService.getStateLocTypeForOutsideIndia(countryC);
                    }
                    else
                    {
                        locType = _gstAdvanceService.getStateLocType(_vchGstSumAcc.PartyStateCode);
                    }
                }
                else
                {
                    if (Controller.Constants.CompSettings.ApplicableVATUAE)
                    {
                        long countryC = _gstAdvanceService.getCountryCodeFromPartyCode(partyCode);
                        locType = _gstAdvanceService.getStateLocTypeForOutsideIndia(countryC);
                    }
                    else
                    {
                        // This uses the stored PartyStateCode, which the region check above has
                        // already brought into line with the current party whenever a change was
                        // accepted.
                        locType = _gstAdvanceService.getStateLocType(_vchGstSumAcc.PartyStateCode);
                    }
                }

                // This is the popup's input. SummaryTaxRate is "CGST+SGST" when locType is 0 and
                // "IGST" otherwise, the date defaults to today, and the voucher number is trimmed.
                _gstAdvanceRefAdjustData = new GSTAdvanceRefAdjustData
                {
                    PartyCode                = partyCode,
                    VchCode                  = _vchCode,
                    VchDate                  = Date ?? DateTime.Today,
                    RecType                  = recType,
                    LocType                  = locType,
                    PartyAmount              = partyAmt,
                    PartyName                = partyName,
                    PartyStateTinDigit       = _vchGstSumAcc.PartyStateTinDigit,
                    PartyStateCode           = _vchGstSumAcc.PartyStateCode,
                    SummaryAmountToBeAdjusted = (decimal)partyAmt,
                    SummaryTaxRate           = locType == 0 ? "CGST+SGST" : "IGST",
                    VchNo                    = (InvoiceNumber ?? "").Trim()
                };

                // Existing summary items are copied into the grid, numbered from 1. The GST rate
                // is the sum of the two tax percents, for example 9 + 9 = 18. Amounts are shown as
                // absolute values whatever sign they were stored with.
                if (_vchGstSumAcc.ItemGstDet != null && _vchGstSumAcc.ItemGstDet.Count > 0)
                {
                    _gstAdvanceRefAdjustData.AdvanceRefItems = new ObservableCollection<GSTAdvanceRefAdjustViewModel.AdvanceRefItem>();
                    int sn = 1;
                    foreach (var g in _vchGstSumAcc.ItemGstDet)
                    {
                        decimal totalRate = (decimal)(g.TaxPercent + g.TaxPercent1);
                        _gstAdvanceRefAdjustData.AdvanceRefItems.Add(new GSTAdvanceRefAdjustViewModel.AdvanceRefItem
                        {
                            SN              = sn++,
                            AdvRefNo        = g.OrgVchNo,
                            AdvanceAmount   = Math.Abs((decimal)g.AdvanceAmt),
                            GSTRate         = totalRate,
                            CessRate        = (decimal)g.SchgPercent,
                            AddCessRate     = (decimal)g.AddSchgPercent,
                            TaxableAmount   = Math.Abs((decimal)g.TaxableAmt),
                            TaxAmt          = Math.Abs((decimal)g.TaxAmt),
                            TaxAmt1         = Math.Abs((decimal)g.TaxAmt1),
                            CessAmt         = Math.Abs((decimal)g.SchgAmt),
                            AddCessAmt      = Math.Abs((decimal)g.AddSchgAmt),
                            RefDate         = g.OrgVchDate
                        });
                    }
                }

                // The return value is the popup's EntryDone. onSave runs each time the window
                // raises SaveRequested, which writes the adjustments back into _vchGstSumAcc.
                return openGSTAdvanceRefAdjustPopup(_gstAdvanceRefAdjustData,
                    onSave: (savedData) =>
                {
                    // Apply result back: update _vchGstSumAcc.ItemGstDet from saved items
                    if (savedData?.ValidatedItems != null)
                        _vchGstSumAcc.ItemGstDet = savedData.ValidatedItems;
                    _vchGstSumAcc.VchType          = _vchType;
                    _vchGstSumAcc.RecType          = (short)recType;
                    _vchGstSumAcc.LocType          = (short)locType;
                    _vchGstSumAcc.VchDate          = Date ?? DateTime.Today;
                    _vchGstSumAcc.VchNo            = InvoiceNumber;
                    _vchGstSumAcc.PartyCode        = partyCode;
                    _vchGstSumAcc.PartyName        = partyName;
                    long savedPState = 0;
                    // The state is looked up again from the party code. The billing-detail and
                    // place-of-supply state fields are all set equal to the party's state.
                    _vchGstSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(partyCode, ref savedPState);
                    _vchGstSumAcc.PartyStateCode   = savedPState;
                    _vchGstSumAcc.BDStateCode      = savedPState;
                    _vchGstSumAcc.BDStateTinDigit  = _vchGstSumAcc.PartyStateTinDigit;
                    _vchGstSumAcc.POSStateTinDigit = _vchGstSumAcc.PartyStateTinDigit;
                    _vchGstSumAcc.POSStateCode     = savedPState;
                    // Dealer type and GSTIN are refreshed from the party master, so the summary
                    // matches the party as it is at save time.
                    _vchGstSumAcc.TypeOfDealer     = (short)_gstAdvanceService.getTypeOfDealerGSTforPartyCode(partyCode);
                    _vchGstSumAcc.GSTIN            = _gstAdvanceService.getPartyGSTINfromPartyCode(partyCode);
                });


            }

            return true;
        }

        private bool openGSTAdvanceRefAdjustPopup(GSTAdvanceRefAdjustData data, Action<GSTAdvanceRefAdjustData>? onSave = null)
        {
            // The GST advance service is handed to the view so it can do its own lookups against
            // the same instance.
            var page = new Presentation.Views.GSTAdvanceRefAdjust(data, _gstAdvanceService);

            // Wire save result back to Account GST Nature &  Ref
            page.ViewModel.SaveRequested += (s, savedData) =>
            {
                onSave?.Invoke(savedData);
            };

            page.ViewModel.CloseRequested += (s, e) => ClosePopup();
            // OpenPopupModal returns the page's EntryDone, read after the window has closed.
            return OpenPopupModal(page, () => page.EntryDone);
        }

        #endregion

        #region Render Bill by Bill Reference window

        // ──────────────────────────────────────────────────────────────
        //  Bill by Bill — properties
        // ──────────────────────────────────────────────────────────────
        public BBDetailsConfigData BBDetailsConfigData
        {
            get => _bbDetailsData;
            // SetField stores the value and raises the property-change notification under this
            // property's name.
            set => SetField(ref _bbDetailsData, value, nameof(BBDetailsConfigData));
        }

        // ──────────────────────────────────────────────────────────────
        //  UpdateBBDetAccWise — open Bill by Bill window from grid row
        // ──────────────────────────────────────────────────────────────
        /// <param name="forcedToShowWindow">
        /// If true, always shows the BB window even when amount is zero.
        /// </param>
        public bool UpdateBBDetAccWise(int row, bool forcedToShowWindow = false)
        {
            // A true return means nothing is pending. Out-of-range rows, blank accounts and
            // unknown masters return true without touching the row. False means a window has
            // opened and its result will be applied later by BBDetailsViewModel_CloseRequested.
            if (row < 0 || row >= Entries.Count)
                return true;

            var entry = Entries[row];
            if (string.IsNullOrWhiteSpace(entry.AccountName))
                return true;

            // Cached account lookup.
            var accMast = getCachedAccMast(entry);
            if (accMast == null)
                return true;

            // Resolve sub-ledger account if applicable
            var resolvedAccMast = accMast;
            // With sub-ledgers on, a Standard ledger whose GLName resolves to an existing account
            // is replaced by that GL account for every bill-by-bill check and input. A blank name,
            // a code of 0 or less, or a null DTO keeps the row's own account.
            if (Controller.Constants.CompSettings.MaintainSubLedger
                && accMast.TypeOfLedger == (int)LedgerType.Standard)
            {
                var glAccName = accMast.GLName;
                if (!string.IsNullOrEmpty(glAccName))
                {
                    long glAccCode = MasterHelper.masterName2CodeIfExist(glAccName, (int)AccMaster.Account);
                    if (glAccCode > 0)
                    {
                        var glAcc = MasterHelper.getAccountDTO(glAccCode);
                        if (glAcc != null) resolvedAccMast = glAcc;
                    }
                }
            }

            // Bill-by-bill needs both permission (from the group, or the "all accounts" setting)
            // and the account's own BillByBillBalancing flag. If either is missing, the row's
            // references are flushed.
            bool masterAllowsBB = MasterHelper.ifBillByBillApplicable(resolvedAccMast.tmpParentGrpCode)
                || Controller.Constants.CompSettings.BillByBillForAllAcc;
            if (!masterAllowsBB || !resolvedAccMast.BillByBillBalancing)
            {
                // Drop any stale refs flushed to the master entry.
                entry.FlushBillRefs();
                return true;
            }

            // ───────────────────────────────────────────────
            // Build input DTO
            // ───────────────────────────────────────────────
            double amtMainCur = 0;
            int amountType;

            // Debit is tested first, so a row with Debit above 0 is treated as Dr even if DC says
            // C. DC only decides when the amounts are zero. For example, Debit 500 gives -500 with
            // type 1, and Credit 300 gives +300 with type 2.
            if (entry.Debit > 0 || string.Equals(entry.DC, "D", StringComparison.OrdinalIgnoreCase))
            {
                // Negative = Dr for BB
                amtMainCur = -Math.Abs(entry.Debit);
                amountType = 1; // Dr  (ReferenceInputAmtType.Dr)
            }
            else if (entry.Credit > 0 || string.Equals(entry.DC, "C", StringComparison.OrdinalIgnoreCase))
            {
                // Positive = Cr for BB
                amtMainCur = Math.Abs(entry.Credit);
                amountType = 2; // Cr
            }
            else
            {
                amountType = 0; // Blank
            }

            // Amounts within 1e-9 of zero count as zero. If the call is forced, the window still
            // opens with a zero amount, and the close handler later fills the amount from the
            // references.
            if (Math.Abs(amtMainCur) <= 1e-9 && !forcedToShowWindow)
            {
                // Zero amount, not forced — clear cached refs and skip
                entry.FlushBillRefs();
                return true;
            }

            // Sync account entry amount with BB
            if (entry.BillRefs != null && entry.BillRefs.Count == 1)
            {
                var br = entry.BillRefs[0];
                if (br.Method == 1 && Math.Abs(amtMainCur - br.Value1) > 1e-9)
                    br.Value1 = amtMainCur;
            }

            // Credit days from the account master
            int creditDaysVal = 0;
            // Dr amounts (negative) take CreditDaysForSale, Cr amounts (positive) take
            // CreditDaysForPurc, and a zero amount gets 0.
            if (amtMainCur < -1e-9) creditDaysVal = resolvedAccMast.CreditDaysForSale;
            else if (amtMainCur > 1e-9) creditDaysVal = resolvedAccMast.CreditDaysForPurc;

            // The master code prefers tmpCode when it is positive and falls back to Code. ItemSrNo
            // is the 1-based row number. When the row already has BillRefs, that same list is
            // passed in as References.
            var inputDTO2 = new RefInputDTO
            {
                MasterName1 = resolvedAccMast.Name,
                MasterType1 = (int)MasterType.Account,
                RecType = (int)ReferenceType.Bill,
                Value1 = amtMainCur,
                VchDate = Date ?? DateTime.Today,
                VchNo = InvoiceNumber ?? "",
                CreditDays = creditDaysVal,
                tmpVchCode = _vchCode,
                tmpMasterCode1 = resolvedAccMast.tmpCode > 0 ? resolvedAccMast.tmpCode : resolvedAccMast.Code,
                tmpVchtype = (int)_vchType,
                InputMode = _inputMode,
                MainCurUnitName = Controller.Constants.CompSettings.CurSymbol,
                AmtType = amountType,
                ItemSrNo = row + 1,
                tmpBranchCode = MasterHelper.getBranchCodeForCurUser(),
                // Seed with current BB refs and previous refs from other rows
                References = entry.BillRefs ?? new List<ReferenceDTO>(),
                tmpPrevRefArr = GetPreviousAccBillRefs(row, entry.AccountName),
                NextYearPDCDate = NextYearPDCDate,
            };

            // open frmBBDetail window
            {
                // These fields carry the row, side and amount to the close handler. Opening
                // another bill-by-bill window before this one closes would overwrite them.
                _currentBBRow       = row;
                _currentBBAmountType = amountType;
                _currentBBAmtMainCur = amtMainCur;
                _bbDetailsPage      = new Presentation.Views.FrmBBdetails();
                _bbDetailsPage.ViewModel.SetData(inputDTO2);
                _bbDetailsPage.ViewModel.CloseRequested += BBDetailsViewModel_CloseRequested;
                CurrentPopupPage = _bbDetailsPage;
                IsPopupOpen      = true;
                // The window is not modal, so false tells the caller the result is not ready yet.
                return false; // result is applied when the window closes
            }
        }

        private List<ReferenceDTO> GetPreviousAccBillRefs(int currentRow, string accountName)
        {
            // Keys are trimmed reference numbers compared case-insensitively, so "INV1" and "inv1
            // " merge into one entry.
            var acc = new Dictionary<string, ReferenceDTO>(StringComparer.OrdinalIgnoreCase);
            // A blank account name yields an empty list, so the window sees no earlier references.
            if (string.IsNullOrWhiteSpace(accountName))
                return new List<ReferenceDTO>();

            // Only rows above currentRow are scanned, and only those whose trimmed account name
            // matches case-insensitively.
            for (int i = 0; i < currentRow && i < Entries.Count; i++)
            {
                var prevEntry = Entries[i];
                if (!string.Equals(prevEntry.AccountName?.Trim(), accountName.Trim(), StringComparison.OrdinalIgnoreCase))
                    continue;

                if (prevEntry.BillRefs == null)
                    continue;

                foreach (var r in prevEntry.BillRefs)
                {
                    string key = r.No?.Trim() ?? "";
                    // References with a blank number are skipped because they cannot be matched by
                    // key.
                    if (key.Length == 0)
                        continue;

                    // Repeats add their Value1 and Value2 into the first copy, which keeps the
                    // first occurrence's No, Method and codes. For example, row 0 "INV1" at -200
                    // and row 1 "inv1" at -100 give one "INV1" entry at -300.
                    if (acc.TryGetValue(key, out var existing))
                    {
                        existing.Value1 += r.Value1;
                        existing.Value2 += r.Value2;
                    }
                    else
                    {
                        // A new ReferenceDTO is created so the summing above changes only the
                        // copy, never the references stored on earlier rows.
                        acc[key] = new ReferenceDTO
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

            return acc.Values.ToList();
        }

        private void BBDetailsViewModel_CloseRequested(object? sender, EventArgs e)
        {
            // If the grid shrank while the window was open, the result is dropped, but the shared
            // BB state below is still reset.
            if (_bbDetailsPage != null && _currentBBRow >= 0 && _currentBBRow < Entries.Count)
            {
                var entry = Entries[_currentBBRow];
                // On cancel the row keeps its previous BillRefs unchanged.
                if (_bbDetailsPage.ViewModel.EntryDone)
                {
                    var bbResult = _bbDetailsPage.ViewModel.GetData();
                    // The amount captured when the window opened decides whether the row amount is
                    // filled in from the references.
                    bool amtIsZero = Controller.Helpers.CommonFnc.ifZero(_currentBBAmtMainCur);

                    // The row gets a new list built from the result. Each reference is renumbered
                    // from 1 and stamped with this voucher's type, Bill as the record type and the
                    // voucher code.
                    entry.BillRefs = new List<ReferenceDTO>(bbResult.References);
                    int refSeq = 1;
                    foreach (var r in entry.BillRefs)
                    {
                        r.SrNo = refSeq++;
                        r.VchType   = _vchType;
                        r.tmpRecType = (int)ReferenceType.Bill;
                        r.tmpVchCode = _vchCode;
                    }

                    // This applies only when the window was opened with no amount (the forced
                    // case). The row amount becomes the absolute net of Value1, rounded to the
                    // currency decimals. For example, -150.456 and -49.5 with 2 decimals give
                    // 199.96.
                    if (amtIsZero)
                    {
                        double netVal = Math.Round(
                            Math.Abs(entry.BillRefs.Sum(r => r.Value1)),
                            Controller.Constants.CompSettings.CurDecimal);

                        // Grid columns 3 and 4 are the Debit and Credit cells. A blank amount type
                        // (0) writes no amount and raises no grid event.
                        int amtCol = 0;
                        if (_currentBBAmountType == 1)
                        {
                            entry.Debit = netVal;
                            amtCol = 3;
                        }
                        else if (_currentBBAmountType == 2)
                        {
                            entry.Credit = netVal;
                            amtCol = 4;
                        }

                        if (amtCol > 0)
                        {
                            OnGridAmountUpdate?.Invoke(this, new GridAmountUpdateEventArgs
                            {
                                Row             = _currentBBRow,
                                Col             = amtCol,
                                FormattedAmount = netVal.ToString($"F{Controller.Constants.CompSettings.CurDecimal}")
                            });
                        }
                        MatchDCAmts(entry, _currentBBRow);
                    }
                }
            }

            // The state is reset on every close, whether completed, cancelled or out of range, so
            // a later call starts clean.
            _currentBBRow        = -1;
            _currentBBAmountType = 0;
            _currentBBAmtMainCur = 0;
            ClosePopup();

            // Deferred TDS hook — the BB window has just closed. Firing now
            // (rather than inline during the grid event chain) lets the TDS popup
            // open cleanly after the BB window is gone.
            if (_pendingTDSHookRowAfterBB >= 0)
            {
                // The pending row is copied and reset to -1 before queuing, so a second close
                // cannot queue the same hook twice.
                int tdsRow = _pendingTDSHookRowAfterBB;
                _pendingTDSHookRowAfterBB = -1;
                // Background priority lets the dispatcher finish the popup close before the TDS
                // hook runs. The row is checked again because the grid can shrink before the
                // callback runs.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    (System.Action)(() =>
                    {
                        if (tdsRow < Entries.Count)
                            tryFireTDSHookOnAmountCommit(tdsRow);
                    }));
            }
        }

        #endregion

        #region Render TDS Details window

        // ──────────────────────────────────────────────────────────────
        //  TDS Help — result storage and events
        // ──────────────────────────────────────────────────────────────

        /// <summary>
        /// Last TDS Help result — null if helper not triggered.
        /// </summary>
        public TDSHelpResult LastTDSHelpResult { get; private set; }

        /// <summary>
        /// Raised when TDS Help popup closes.
        /// </summary>
        public event EventHandler<TDSHelpResult> TDSHelpClosed;

        // ----------------------------------------------------------------
        //  Host the TDS Help popup.
        // ----------------------------------------------------------------
        public bool LaunchTDSHelpPopup(TDSHelpInputDTO input)
        {
            // It returns false without opening anything when input is null or TDS reports are off
            // in company settings.
            if (input == null) return false;
            if (!Controller.Constants.CompSettings.TDSReports) return false;

            // Purchase vouchers use the multiple sundry Dr/Cr advance mode. Otherwise an advance
            // uses AdvancePayment, and anything else gets the enum's default value.
            var mode = input.VchType == (int)EnumConstants.VchType.Purchase ? TDSHelpMode.MultipleSundryDrCrAdvance
                     : input.IsAdvance                        ? TDSHelpMode.AdvancePayment
                     : default(TDSHelpMode);
            _tdsHelpPage = new Presentation.Views.frmTDSHelp(mode);
            // Tell the VM it's hosted as an embedded panel so Post/Close route via
            // callback instead of window.Close().
            _tdsHelpPage.IsHostedAsPopup = true;
            _tdsHelpPage.vm.IsPopupMode  = true;

            // SetData runs after popup mode is set, so the view model is already in embedded mode
            // when it loads the input.
            _tdsHelpPage.vm.SetData(input);

            _tdsHelpPage.vm.CloseRequested += TDSHelpViewModel_CloseRequested;

            CurrentPopupPage = _tdsHelpPage;
            PopupTitle       = _tdsHelpPage.vm.Title;
            IsPopupOpen      = true;
            // True means only that the popup opened. What the user did arrives through
            // TDSHelpViewModel_CloseRequested and the TDSHelpClosed event.
            return true;
        }

        private void TDSHelpViewModel_CloseRequested(object? sender, EventArgs e)
        {
            if (_tdsHelpPage != null)
            {
                var vm = _tdsHelpPage.vm;
                // The result is recorded whether or not the user posted. TDSAmt and NettAmt both
                // take vm.NettAmt.
                LastTDSHelpResult = new TDSHelpResult
                {
                    Posted                   = vm.Posted,
                    TDSAccountName           = vm.TDSAcc,
                    TDSAmt                   = vm.NettAmt, // Set TDS Amt to suited cell
                    PartyAmt                 = vm.PartyAmt,
                    NettAmt                  = vm.NettAmt,
                    TDSRate                  = vm.TDSRate,
                    Narration                = vm.NarrStr,
                    CalculateTDS             = vm.CalculateTDS,
                    IncludePreviousVouchers  = vm.IncludePreviousVouchers
                };

                // Cache the user's session-sticky include-previous toggle.
                _sessionIncludePrev = vm.IncludePreviousVouchers;

                // Store raw selected rows for aggregation into TDS Details.
                if (vm.Posted)
                {
                    // The selected previous vouchers replace the stored set only on Post. After a
                    // cancel, the earlier _prevTDSVchsCol remains for the new-reference builder.
                    _prevTDSVchsCol = vm.PreviousVouchersForRef;
                }

                // Unsubscribe
                vm.CloseRequested -= TDSHelpViewModel_CloseRequested;
            }

            // The result is applied to the voucher before the event fires, so subscribers see the
            // voucher already updated. If _tdsHelpPage was null, the earlier LastTDSHelpResult is
            // what gets applied and raised.
            applyTDSHelpResultToVoucher();

            // Raise event so the host applies result to grid
            TDSHelpClosed?.Invoke(this, LastTDSHelpResult);

            ClosePopup();
            // The page is cleared last, so the handler above can read the view model until the
            // very end.
            _tdsHelpPage = null;
        }

        /// <summary>
        /// These are read-only views of TDS state the class sets elsewhere. SavedTDSDets returns
        /// the stored list itself.
        /// </summary>
        public bool ShowDefaultRefs => _showDefaultRefs;
        public List<Controller.DTOs.TDSInfoDTO> SavedTDSDets => _savedTDSDets;
        public bool TDSApplicableForSave => _tdsApplicableForSave;

        private bool launchTDSNewRefPopup(TDSNewRefInputDTO input, short inputMode)
        {
            // A null input returns false, the same value as a window the user did not complete.
            if (input == null) return false;

            var page = new Presentation.Views.frmTDSNewRef();
            page.IsHostedAsPopup = true;
            page.vm.IsPopupMode  = true;
            page.vm.SetData(input, inputMode);
            page.vm.CloseRequested += (s, e) => ClosePopup();
            page.Title           = page.vm.Title;

            // This is modal: the return value is the view model's Done flag, read after the window
            // closes.
            return OpenPopupModal(page, () => page.vm.Done);
        }

        private bool launchTDSPaymentPopup(TDSPaymentInputDTO input, short inputMode)
        {
            if (input == null) return false;

            var page = new Presentation.Views.frmTDSPayment();
            page.IsHostedAsPopup = true;
            page.vm.IsPopupMode  = true;
            page.vm.SetData(input, inputMode);
            page.vm.CloseRequested += (s, e) => ClosePopup();

            // This follows the same modal pattern as the new-reference window but sets no title.
            return OpenPopupModal(page, () => page.vm.Done);
        }

        private bool launchTDSReversalPopup(TDSReversalInputDTO input, short inputMode)
        {
            if (input == null) return false;

            var page = new Presentation.Views.frmTDSReversal();
            page.IsHostedAsPopup = true;
            page.vm.IsPopupMode  = true;
            page.vm.SetData(input, inputMode);
            page.vm.CloseRequested += (s, e) => ClosePopup();
            // The window title comes from the view model's reversal label rather than from Title.
            page.Title = page.vm.LblReversalText;

            return OpenPopupModal(page, () => page.vm.Done);
        }

        // ─────────────── DTO builders (TDSApplicable=true) ───────────────

        private TDSReversalInputDTO buildTDSReversalInputDTO()
        {
            // Saved details are used as a copy when there are any. Otherwise, in KeyModify with a
            // repository available, the voucher's stored details are loaded. In every other case
            // the list is empty.
            var dto = new TDSReversalInputDTO
            {
                VchType       = _vchType,
                VchNo         = InvoiceNumber ?? string.Empty,
                TmpVchCode    = _vchCode,
                TDSApplicable = true,
                AccEntries    = new List<TDSNewRefAccEntry>(),
                TDSDets       = _savedTDSDets != null && _savedTDSDets.Count > 0
                                  ? new List<TDSInfoDTO>(_savedTDSDets)
                                  : (_inputMode == (short)VEInputMode.KeyModify && _tdsRepo != null
                                        ? _tdsRepo.loadTDSDetForVoucher(_vchCode)
                                        : new List<TDSInfoDTO>())
            };

            // Rows with a blank account or an unresolved master are left out. The cached
            // tmpAccMast is preferred over a lookup by name.
            foreach (var entry in Entries)
            {
                if (Controller.Helpers.CommonFnc.BlankStr(entry.AccountName)) continue;
                var accMast = entry.tmpAccMast ?? _accountService.getAccountByName(entry.AccountName);
                if (accMast == null) continue;
                // Debit wins when it is above 0. Otherwise the row is sent as Cr (type 2) with its
                // credit, so a row with both amounts zero goes as Cr 0.
                double amt = entry.Debit > 0 ? entry.Debit : entry.Credit;
                short  amtType = entry.Debit > 0 ? (short)1 : (short)2;
                dto.AccEntries.Add(new TDSNewRefAccEntry
                {
                    AccountName  = entry.AccountName,
                    AmtMainCur   = amt,
                    AmountType   = amtType,
                    TmpAccMast   = accMast
                });
            }

            return dto;
        }

        private TDSPaymentInputDTO buildTDSPaymentInputDTO()
        {
            // Saved TDSDets — existing + unposted merged. If nothing saved yet, load
            // any already-posted adjustments (KeyModify, edit case).
            var savedDets = _savedTDSDets != null && _savedTDSDets.Count > 0
                              ? new List<TDSInfoDTO>(_savedTDSDets)
                              : (_inputMode == (short)VEInputMode.KeyModify && _tdsRepo != null
                                    ? _tdsRepo.loadTDSAdjustmentsForVoucher(_vchCode)
                                    : new List<TDSInfoDTO>());

            // Unlike the reversal input, this carries the voucher date and no voucher number. Its
            // fallback loads the voucher's adjustments instead of its details.
            var dto = new TDSPaymentInputDTO
            {
                VchType       = _vchType,
                TmpVchCode    = _vchCode,
                VchDate       = Date ?? DateTime.Today,
                TDSApplicable = true,
                AccEntries    = new List<TDSNewRefAccEntry>(),
                TDSDets       = savedDets
            };

            foreach (var entry in Entries)
            {
                if (Controller.Helpers.CommonFnc.BlankStr(entry.AccountName)) continue;
                // Account rows are collected the same way as for reversal: blank or unresolved
                // accounts are skipped, and debit is preferred over credit.
                var accMast = entry.tmpAccMast ?? _accountService.getAccountByName(entry.AccountName);
                if (accMast == null) continue;
                double amt = entry.Debit > 0 ? entry.Debit : entry.Credit;
                short  amtType = entry.Debit > 0 ? (short)1 : (short)2;
                dto.AccEntries.Add(new TDSNewRefAccEntry
                {
                    AccountName  = entry.AccountName,
                    AmtMainCur   = amt,
                    AmountType   = amtType,
                    TmpAccMast   = accMast
                });
            }

            return dto;
        }

        private TDSNewRefInputDTO buildTDSNewRefInputDTO(bool zeroAmtRefs)
        {
            // TDSDets copies _savedTDSDets even when it is empty and falls back to a new list only
            // when it is null, with no repository load. Previous vouchers and the default-refs
            // flag come from the TDS help step. AdvanceTDS is always false here.
            var dto = new TDSNewRefInputDTO
            {
                VchType         = _vchType,
                VchNo           = InvoiceNumber ?? string.Empty,
                TmpVchCode      = _vchCode,
                VchDate         = Date ?? DateTime.Today,
                TDSApplicable   = true,
                AccEntries      = new List<TDSNewRefAccEntry>(),
                TDSDets         = _savedTDSDets != null
                                    ? new List<TDSInfoDTO>(_savedTDSDets)
                                    : new List<TDSInfoDTO>(),
                PrevTDSVchsCol  = _prevTDSVchsCol,
                ShowDefault     = _showDefaultRefs,
                ZeroAmtRefs     = zeroAmtRefs,
                AdvanceTDS      = false
            };

            foreach (var entry in Entries)
            {
                // The same account-row rules apply as in the other two builders: blank or
                // unresolved accounts are skipped, and a row with no debit is sent as Cr.
                if (Controller.Helpers.CommonFnc.BlankStr(entry.AccountName)) continue;
                var accMast = entry.tmpAccMast ?? _accountService.getAccountByName(entry.AccountName);
                if (accMast == null) continue;
                double amt = entry.Debit > 0 ? entry.Debit : entry.Credit;
                short  amtType = entry.Debit > 0 ? (short)1 : (short)2;
                dto.AccEntries.Add(new TDSNewRefAccEntry
                {
                    AccountName  = entry.AccountName,
                    AmtMainCur   = amt,
                    AmountType   = amtType,
                    TmpAccMast   = accMast
                });
            }

            return dto;
        }

        #endregion
    }
}
