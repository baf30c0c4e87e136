/*
 * Runs the GST-related popups that a double-entry voucher save passes through, plus a few helper
 * popups for notes, optional fields, cancellation narration and repeat data. The GST Dr/Cr note
 * popup and the RCM reference popup are opened without blocking. Their Save handlers then resume
 * the save through continueSaveAfterGstDrCrNote or continueSaveAfterRcmRef, guarded by a waiting
 * flag and a completed flag. The transport, purchase-details, notes and optional-field popups go
 * through OpenPopupModal with a completion check and write results back into VchOtherInfoDetails.
 * All of them share the voucher state held in _vchGSTSumAcc and VchOtherInfoDetails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Shows the GST Dr/Cr note popup (frmGSTInDrCrNote) and fills its display fields
        /// from the voucher before opening it.
        /// </summary>
        private void ShowAdjustment4DrCrNote(int recType, GeneralDTO udtInput = null)
        {
            // Marks that a save is paused on this popup so the Save handler resumes it. Completed
            // starts false so a Save without data or a Close does not let the save continue.
            _waitingForGstDrCrNotePopup = true;
            _gstDrCrNoteCompleted = false;

            _gstDrCrNotePage = new frmGSTInDrCrNote();
            var viewModel = _gstDrCrNotePage.ViewModel;

            // Initialize _vchGSTSumAcc if null
            if (_vchGSTSumAcc == null)
            {
                // Creates the summary DTO on first use; later opens reuse it, so values from an
                // earlier pass, such as LocType and PartyCode, carry over.
                _vchGSTSumAcc = new Controller.DTOs.VchGstSumDTO();
            }

            _vchGSTSumAcc.RecType = (short)recType;
            _vchGSTSumAcc.VchType = _vchType;
            // A blank voucher date falls back to today and a null series name to an empty string.
            _vchGSTSumAcc.VchDate = Date ?? DateTime.Today;
            _vchGSTSumAcc.SeriesName = SeriesName ?? "";

            // Determine LocType from D2/D3/D4
            double udtD2 = udtInput?.D2 ?? 0;  // local amount
            double udtD3 = udtInput?.D3 ?? 0;  // central amount
            double udtD4 = udtInput?.D4 ?? 0;

            int locToSet = _vchGSTSumAcc.LocType;
            // Flips LocType from the input amounts: 0 with a nonzero D2 becomes 1, and 1 with a
            // nonzero D3 or D4 becomes 0. For example, LocType 0 with D2 = 100 gives 1, while
            // LocType 1 with D3 = D4 = 0 stays 1.
            if (locToSet == 0 && udtD2 != 0) locToSet = 1;
            else if (locToSet == 1 && (udtD3 != 0 || udtD4 != 0)) locToSet = 0;
            _vchGSTSumAcc.LocType = (short)locToSet;

            // Keeps the chosen LocType aside; continueSaveAfterGstDrCrNote writes it back onto
            // _vchGSTSumAcc after the popup returns.
            _gstInfoLoctype = locToSet;

            // ── Party cash/bank balance ──────────────────────────────────────
            double partyBalance = 0;
            string partyGSTIN = "";
            // Scans the grid rows in order and stops at the first blank account name. The first
            // party/cash/bank account supplies the balance: its debit if positive, otherwise its
            // credit, as an absolute value. For example, Debit 0 and Credit -500 gives 500.
            for (int i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];
                if (CommonFnc.blankStr(entry.AccountName)) break;
                var acc = getCachedAccMast(entry);
                if (acc != null && MasterHelper.ifPartyCashBank(acc.tmpParentGrpCode))
                {
                    partyBalance = Math.Abs(entry.Debit > 0 ? entry.Debit : entry.Credit);
                    break;
                }
            }

            // Look up GSTIN from the DB using the party code.
            if (_vchGSTSumAcc.PartyCode > 0)
                partyGSTIN = _gstAdvanceService.getPartyGSTINfromPartyCode(_vchGSTSumAcc.PartyCode);

            string partyDisplay = _vchGSTSumAcc.PartyName ?? "";
            // The GSTIN is appended in brackets only when the lookup returned one, so a PartyCode
            // of 0 shows the bare name.
            if (!CommonFnc.BlankStr(partyGSTIN))
                partyDisplay += " (" + partyGSTIN + ")";

            viewModel.PartyNameDisplay  = partyDisplay;
            string regionDisplay = _vchGSTSumAcc.LocType == 0 ? "Local" : "Central";
            string posDisplay = MasterHelper.getStateName((int)_vchGSTSumAcc.PartyStateCode);
            viewModel.RegionDisplay     = regionDisplay;
            viewModel.PlaceOfSupplyDisplay = posDisplay;
            // When an input record is supplied, its D6 is shown instead of the balance found in
            // the grid.
            double partyAmount = udtInput != null ? udtInput.D6 : partyBalance;
            viewModel.PartyAmountDisplay = CommonFnc.FormatNum(partyAmount, 16, CompSettings.CurDecimal);

            viewModel.SetVoucherAmounts(_partyAmtForDrCrNote, udtD2, udtD3, udtD4);

            // Fill place and PIN code from the voucher's other info when blank.
            if (string.IsNullOrEmpty(_vchGSTSumAcc.Place))
                if (!string.IsNullOrEmpty(VchOtherInfoDetails?.Station))
                    _vchGSTSumAcc.Place = VchOtherInfoDetails.Station;
            if (string.IsNullOrEmpty(_vchGSTSumAcc.PinCode))
                if (!string.IsNullOrEmpty(VchOtherInfoDetails?.PINCode))
                    _vchGSTSumAcc.PinCode = VchOtherInfoDetails.PINCode;

            // Pass the previous adjustment so the grid shows existing values
            viewModel.UpdateValues = _gstAdjustmentTobeUpdated;

            // The input record is handed to the popup before setData and the auto-fill below,
            // which can then read it.
            viewModel.SetUdtInput(udtInput);

            // Push the voucher DTO fields into the frmGSTInDrCrNote display labels
            _gstDrCrNotePage.setData(_vchGSTSumAcc, _inputMode, recType);

            // ── Auto-populate grid from voucher amounts when it has no data yet ──
            if (_vchGSTSumAcc.ItemGstDet == null || _vchGSTSumAcc.ItemGstDet.Count == 0)
            {
                // Only an empty item list is filled from the voucher amounts. RefreshGrid redraws
                // the page so the filled rows appear; existing items are left as they are.
                viewModel.AutoFillFromVoucherAmounts(udtInput);
                _gstDrCrNotePage.RefreshGrid();
            }

            // Both handlers remove these subscriptions again, so each open is matched by exactly
            // one removal.
            viewModel.SaveRequested  += GSTDrCrNoteViewModel_SaveRequested;
            viewModel.CloseRequested += GSTDrCrNoteViewModel_CloseRequested;

            // The popup is shown without blocking and the method returns; the save continues only
            // from GSTDrCrNoteViewModel_SaveRequested.
            CurrentPopupPage = _gstDrCrNotePage;
            IsPopupOpen = true;
        }

        private void GSTDrCrNoteViewModel_SaveRequested(object sender, Controller.DTOs.VchGstSumDTO dto)
        {
            // A null DTO copies nothing and leaves _gstDrCrNoteCompleted false, so the resumed
            // save returns at once.
            if (dto != null)
            {
                if (_vchGSTSumAcc == null) _vchGSTSumAcc = new Controller.DTOs.VchGstSumDTO();
                _vchGSTSumAcc.RecType       = dto.RecType;
                _vchGSTSumAcc.GSTRepBasis   = dto.GSTRepBasis;
                _vchGSTSumAcc.Reason        = dto.Reason;
                _vchGSTSumAcc.ItemGstDet    = dto.ItemGstDet;
                _vchGSTSumAcc.TypeOfDealer  = dto.TypeOfDealer;
                _vchGSTSumAcc.GSTIN         = dto.GSTIN;
                // Party details: only update when billing details were shown (GSTRepBasis=1)
                if (dto.GSTRepBasis == 1)
                {
                    _vchGSTSumAcc.PartyName   = dto.PartyName;
                    _vchGSTSumAcc.State       = dto.State;
                    _vchGSTSumAcc.Address     = dto.Address;
                    _vchGSTSumAcc.Place       = dto.Place;
                    _vchGSTSumAcc.PinCode     = dto.PinCode;
                    if (!CommonFnc.BlankStr(dto.State))
                    {
                        // The state name is turned into its STATE_MAST code and its TIN digit for
                        // the billing-detail fields.
                        long stateCode         = MasterHelper.masterName2CodeIfExist(dto.State, (int)Controller.Constants.MasterConstants.STATE_MAST);
                        _vchGSTSumAcc.BDStateCode     = stateCode;
                        _vchGSTSumAcc.BDStateTinDigit = CommonFnc.stateName2TinDigit(dto.State);
                    }
                    // The billing place and PIN are mirrored into the voucher's other info. Null
                    // values become empty strings.
                    VchOtherInfoDetails.Station = dto.Place    ?? "";
                    VchOtherInfoDetails.PINCode = dto.PinCode ?? "";
                }
                _gstDrCrNoteCompleted = true;
            }

            ClosePopup();

            // The handlers are removed from the page's view model after the popup closes, so a
            // later open starts with fresh subscriptions.
            if (_gstDrCrNotePage != null)
            {
                var viewModel = _gstDrCrNotePage.ViewModel;
                viewModel.SaveRequested  -= GSTDrCrNoteViewModel_SaveRequested;
                viewModel.CloseRequested -= GSTDrCrNoteViewModel_CloseRequested;
            }

            // The waiting flag is cleared before resuming, so a second Save event cannot run the
            // save again.
            if (_waitingForGstDrCrNotePopup)
            {
                _waitingForGstDrCrNotePopup = false;
                continueSaveAfterGstDrCrNote();
            }
        }

        private void GSTDrCrNoteViewModel_CloseRequested(object sender, EventArgs e)
        {
            // Closing without saving clears both flags, so the paused save is abandoned, not
            // resumed.
            _gstDrCrNoteCompleted       = false;
            _waitingForGstDrCrNotePopup = false;
            ClosePopup();
            if (_gstDrCrNotePage != null)
            {
                var viewModel = _gstDrCrNotePage.ViewModel;
                viewModel.SaveRequested  -= GSTDrCrNoteViewModel_SaveRequested;
                viewModel.CloseRequested -= GSTDrCrNoteViewModel_CloseRequested;
            }
        }

        /// <summary>
        /// Resumes the save in a fixed order: reapply LocType, default RecType, rebuild party
        /// fields, validate, purchase details, ITC warning, transport details, TDS hook, then
        /// completeSaveOperation. Any step that returns false stops the save before the final
        /// write.
        /// </summary>
        private void continueSaveAfterGstDrCrNote()
        {
            if (!_gstDrCrNoteCompleted) return;

            // ── Apply LocType back before further processing ──
            if (_vchGSTSumAcc != null)
                _vchGSTSumAcc.LocType = (short)_gstInfoLoctype;

            // ── Default RecType 50 to 51 ──
            if (_vchGSTSumAcc != null && _vchGSTSumAcc.RecType == 50)
                _vchGSTSumAcc.RecType = 51;

            // ── Party name/state rebuild ──
            if (_vchGSTSumAcc != null)
            {
                int q3RecType = _vchGSTSumAcc.RecType;
                // RecType 63 always takes this branch; other types take it only when
                // AskGSTRepBasisInForm returns true.
                if (q3RecType == 63 || AskGSTRepBasisInForm(q3RecType))
                {
                    // With billing-detail basis (GSTRepBasis 1), the party is the first
                    // party/cash/bank row in the grid. If none is found, defParty stays 0 and the
                    // lookups below run with code 0.
                    if (CompSettings.ApplicableGSTIndia && _vchGSTSumAcc.GSTRepBasis == 1)
                    {
                        // Default party = first Party or Cash/Bank entry
                        long defParty = 0;
                        for (int i = 0; i < Entries.Count; i++)
                        {
                            var entry = Entries[i];
                            if (CommonFnc.blankStr(entry.AccountName)) break;
                            var acc = getCachedAccMast(entry);
                            if (acc != null && MasterHelper.ifPartyCashBank(acc.tmpParentGrpCode))
                            { defParty = acc.tmpCode; break; }
                        }
                        // Look up state from the party's master record
                        _vchGSTSumAcc.PartyName      = MasterHelper.masterCode2NameIfExist(defParty);
                        _vchGSTSumAcc.PartyCode      = defParty;
                        long partyStateCode = 0;
                        _vchGSTSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(defParty, ref partyStateCode);
                        _vchGSTSumAcc.PartyStateCode = partyStateCode;
                        _vchGSTSumAcc.TypeOfDealer   = (short)_gstAdvanceService.getTypeOfDealerGSTforPartyCode(defParty);
                    }
                    else if (_gstInfoPartyCode > 0)
                    {
                        // Use the original purchase party
                        _vchGSTSumAcc.PartyName      = MasterHelper.masterCode2NameIfExist(_gstInfoPartyCode);
                        _vchGSTSumAcc.PartyCode      = _gstInfoPartyCode;
                        long origPartyState = 0;
                        _vchGSTSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(_gstInfoPartyCode, ref origPartyState);
                        _vchGSTSumAcc.PartyStateCode = origPartyState;
                        _vchGSTSumAcc.BDStateTinDigit = _vchGSTSumAcc.PartyStateTinDigit;
                    }
                }
            }

            // ── Dr/Cr note section vs party dealer validation ──
            if (!ValidateDCNoteSectionVsPartyDealer()) return;

            if (CompSettings.ApplicableGSTIndia)
            {
                // ── PurchaseBillNo from invoice number ──
                if (CommonFnc.blankStr(VchOtherInfoDetails.PurchaseBillNo))
                {
                    VchOtherInfoDetails.PurchaseBillNo  = this.InvoiceNumber ?? "";
                    VchOtherInfoDetails.PurchaseBillDate = (Date ?? DateTime.Today).ToString("dd-MM-yyyy");
                }

                // ── Purchase details for RecType 53/54 ──
                if (_currentGstRecType == 53 || _currentGstRecType == 54)
                {
                    if (!getPurchaseBillDetails()) return;
                }
            }

            // ── ITC availability warning in edit mode ──
            if (_inputMode == 2 && !askForITCStatusWarning()) return;

            // ── Transport details for EInvoice (RecType 51/52) ────────────────
            ShowTransportDet4EInvoice(_currentGstRecType);

            // ── Time Hooks ──────────
            if (!runResumeTimeTDSHook()) return;

            completeSaveOperation();
        }

        // ── ShowTransportDet4EInvoice ──────────────────────────────────────────
        // Called after GST DrCr note completes for RecType 51 or 52.
        private void ShowTransportDet4EInvoice(int p_RecType)
        {
            // Returns without doing anything unless e-invoicing is on, the type is 51 or 52, and
            // there is at least one GST item.
            if (!CompSettings.EInvoiceReq) return;
            if (p_RecType != 51 && p_RecType != 52) return;
            if (_vchGSTSumAcc == null || _vchGSTSumAcc.ItemGstDet == null || _vchGSTSumAcc.ItemGstDet.Count == 0) return;

            // Sum taxable amount and total GST across all items
            double taxableTot = 0, totGST = 0;
            // Sums across all items; for example, TaxableAmt 1000 with TaxAmt 90 and TaxAmt1 90
            // gives taxableTot 1000 and totGST 180.
            foreach (var item in _vchGSTSumAcc.ItemGstDet)
            {
                taxableTot += item.TaxableAmt;
                totGST     += item.TaxAmt + item.TaxAmt1 + item.SchgAmt + item.AddSchgAmt;
            }

            // The Dr/Cr note section is read from the first item only and governs the whole
            // voucher.
            short dCNoteSection = _vchGSTSumAcc.ItemGstDet[0].DCNoteSection;

            // EInvoiceReq decision:
            // New mode without EInvoiceReq: sections 2,3 → false, all others → true.
            // Otherwise: sections 2,3 → false, all others unchanged.
            if (_inputMode == 1 && !VchOtherInfoDetails.EInvoiceReq)
            {
                // In new mode with EInvoiceReq off, sections 4, 5, 12 and 13 and every section
                // other than 2 and 3 set the flag on. In all other cases, for example edit mode
                // with the flag already on, section 3 turns it off and section 7 leaves it
                // unchanged.
                if (dCNoteSection == 4 || dCNoteSection == 5 || dCNoteSection == 12 || dCNoteSection == 13)
                    VchOtherInfoDetails.EInvoiceReq = true;
                else if (dCNoteSection != 2 && dCNoteSection != 3)
                    VchOtherInfoDetails.EInvoiceReq = true;
                else
                    VchOtherInfoDetails.EInvoiceReq = false;
            }
            else if (dCNoteSection != 4 && dCNoteSection != 5 && dCNoteSection != 12 && dCNoteSection != 13)
            {
                if (dCNoteSection == 2 || dCNoteSection == 3) VchOtherInfoDetails.EInvoiceReq = false;
            }

            VchOtherInfoDetails.tmpVchDate = Date ?? DateTime.Today;

            // Tax amount is always passed as 0.
            string taxAmountStr = CommonFnc.FormatNum(0, 20, CompSettings.CurDecimal);
            // Absolute values are used so a negative total is shown as a positive figure,
            // formatted to width 20 with the company's currency decimals.
            string subTotalStr  = CommonFnc.FormatNum(Math.Abs(taxableTot), 20, CompSettings.CurDecimal);
            string gstTotalStr  = CommonFnc.FormatNum(Math.Abs(totGST),      20, CompSettings.CurDecimal);

            // Open the transport-details popup page.
            var transportPage = new Views.FrmTransport(
                (int)_vchType,
                taxAmountStr,
                subTotalStr,
                gstTotalStr,
                null   // no F9-hook narration filter
            );
            // If the page's DataContext is not a FrmTransportViewModel, no transport popup is
            // shown and the save continues.
            var transportVM = transportPage.DataContext as FrmTransportViewModel;
            if (transportVM != null)
            {
                transportVM.setData(VchOtherInfoDetails, null, null);
                transportVM.RequestClose += (s, e) => ClosePopup();

                bool ok = OpenPopupModal(transportPage, () => transportVM.IsSaved);
                
                // Other info is replaced by the popup's data only when OpenPopupModal reports
                // success against the IsSaved check.
                if (ok) VchOtherInfoDetails = transportVM.saveData();
            }
        }

        // Resumes the "Save Time - TDS Ref. Time Hook" after the GST Dr/Cr popup returns.
        // Returns false if the hook should abort the save.
        private bool runResumeTimeTDSHook()
        {
            // Passes the stored _tdsHook* fields to the TDS reference hook, whose result decides
            // whether continueSaveAfterGstDrCrNote goes on to completeSaveOperation.
            return processSaveTimeTDSRefHook(
                _tdsHookTDSAccFound,
                _tdsHookTDSPartyFound,
                _tdsHookTDSExpenseAccFound,
                _tdsHookPartyLoanFound,
                _tdsHookNoofPartyInVch,
                _tdsHookPartyEntryNo,
                _tdsHookTDSAccNo,
                _tdsHookTDSPartyName);
        }

        // ── Confirm post-save prompts ──────────────────────────────────────────

        private bool confirmPrintEInvoice()
        {
            // Returns false without asking when there is no voucher config or its PrintEInv option
            // is off.
            if (_vchConfig == null || !_vchConfig.PrintEInv) return false;
            return Presentation.Services.PopupService.Instance.AskYesNo(
                "Do you want to Print E-Invoice?", "Print E-Invoice !!");
        }

        private bool getPurchaseBillDetails()
        {
            var viewModel = new FrmPurchaseDetailsViewModel();
            var otherInfo = VchOtherInfoDetails;
            var stptMast  = new Controller.DTOs.STPTMastDTO();
            var dto       = new Controller.DTOs.InvoiceDTO();
            // Fresh empty STPT master and invoice DTOs are passed, with the remaining arguments
            // fixed at 0, false, false and an empty string.
            viewModel.ShowForm(otherInfo, stptMast, _vchType, Date ?? DateTime.Today, dto, _inputMode,
                               0, false, false, "");

            var page = new Presentation.Views.FrmPurchaseDetails();
            page.DataContext = viewModel;
            viewModel.RequestClose += (s, e) => ClosePopup();

            bool ok = OpenPopupModal(page, () => viewModel.IsDone);
            // The other info is replaced only on success, and ok is returned so the save path can
            // abort when the popup is not completed.
            if (ok) VchOtherInfoDetails = viewModel.GetData();
            return ok;
        }

        // Shows the "Attach Notes" popup for the voucher.
        private bool showVchNotesPopup()
        {
            var notesPage  = new FrmNotes();
            var notesVM    = notesPage.DataContext as Presentation.ViewModels.FrmNotesViewModel;
            string notes   = VchOtherInfoDetails.VchNotes ?? "";

            // In new mode, blank notes are taken from the repeat data
            if (_inputMode != 2 && string.IsNullOrWhiteSpace(notes))
                notes = _repeatData?.VchOtherInfoDetails?.VchNotes ?? "";
            // When no notes exist in either place, the popup starts with an empty string.
            notesVM.SetData(notes);
            bool saved     = false;

            // Only this handler sets saved, so closing the popup makes the method return false and
            // keeps the old notes.
            notesVM.SaveRequested += (sender, data) =>
            {
                VchOtherInfoDetails.VchNotes = data.Notes;
                saved = true;
                ClosePopup();
            };
            notesVM.CloseRequested += (sender, e) => ClosePopup();

            // Waits until the popup is no longer open; either handler ends the wait through
            // ClosePopup.
            OpenPopupModal(notesPage, () => !IsPopupOpen);
            return saved;
        }

        /// <summary>
        /// Called after an account is selected in the grid account cell.
        /// Shows frmNotes for account master notes when both flags are enabled.
        /// </summary>
        public void showAccountNotesIfEnabled(string accountName)
        {
            // Both company settings must be on; if either is off, nothing is looked up.
            if (!CompSettings.EnableAccMastNotes || !CompSettings.EnableAccNotesInDataEntry)
                return;
            if (string.IsNullOrWhiteSpace(accountName))
                return;

            var accMaster = _accountService.getAccountByName(accountName);
            // An unknown account, or one with blank master notes, shows no popup.
            if (accMaster == null || string.IsNullOrWhiteSpace(accMaster.MasterNotes))
                return;   // no notes saved for this account — skip

            var notesPage = new FrmNotes(_inputMode, accountName);
            var notesVM   = notesPage.DataContext as Presentation.ViewModels.FrmNotesViewModel;
            notesVM.SetData(accMaster.MasterNotes);

            notesVM.SaveRequested += (sender, data) => ClosePopup();
            notesVM.CloseRequested += (sender, e) => ClosePopup();

            PopupTitle = "Account Notes - " + accountName;
            // Opened with OpenPopup, not OpenPopupModal, so this method returns straight away;
            // Save and Close both just close it.
            OpenPopup(notesPage);
        }

        // ── Optional Fields Popup ─────────────────────────────────────────────

        /// <summary>
        /// Shows the Optional Fields popup when NoOfFld &gt; 0 for the selected series.
        /// </summary>
        public bool ShowOptionalFields()
        {
            // Returning true lets the caller proceed, which happens when no series is chosen or
            // the series config has no optional fields. False comes only when the popup is closed
            // without saving.
            if (_vchSeriesCode <= 0) return true; // no series selected yet

            var vchConfigService = new Controller.Services.VchConfigService();
            var vchConfig        = vchConfigService.Load(_vchSeriesCode);

            if (vchConfig == null || vchConfig.NoOfFld <= 0) return true;

            var optPage = new OptionalFields(true);
            OptionalFieldsViewModel ofVM = optPage.ViewModel;
            ofVM.setupFieldsFromVchConfig(vchConfig, VchOtherInfoDetails, _vchType, _vchSeriesCode);

            bool saved = false;
            ofVM.SaveRequested  += (sender, saveData) =>
            {
                // The entered values are written into VchOtherInfoDetails before the popup closes,
                // and only on Save.
                ofVM.saveValuesToVchOtherInfo(VchOtherInfoDetails);
                saved = true;
                ClosePopup();
            };
            ofVM.CloseRequested += (sender, e) => ClosePopup();

            OpenPopupModal(optPage, () => saved);

            return saved;
        }

        // ── RCM Reference popup ──────────────────────────────────────────────
        public RCMRefData RCMRefData
        {
            get => _rcmRefData;
            // Setting the property goes through SetField, while the popup code below also changes
            // _rcmRefData's members directly.
            set => SetField(ref _rcmRefData, value);
        }

        /// <summary>
        /// The parameterless overload opens the popup with record type 0.
        /// </summary>
        public void OpenRCMRefPopup() => OpenRCMRefPopup(0);

        public void OpenRCMRefPopup(int recType)
        {
            _currentRcmRecType = recType;
            _rcmRefData.VchDate = new DateTime?(Date ?? DateTime.Today);
            _rcmRefData.VchCode = this._vchCode;
            // An empty or missing grid starts as a new list with IGST turned off; existing rows
            // and their IGST setting are kept.
            if (_rcmRefData.GridItems == null || _rcmRefData.GridItems.Count <= 0)
            {
                _rcmRefData.GridItems = new List<ItemGstDetDTO>();
                _rcmRefData.ApplyIGST = false;
            }

            // The page is built from the shared _rcmRefData, and its handlers resume the save once
            // it is saved.
            _rcmRefPage = new FrmRCMRef(_rcmRefData, viaAddEdit: true);
            var viewModel = _rcmRefPage.ViewModel;
            viewModel.SaveRequested += RCMRefViewModel_SaveRequested;
            viewModel.CloseRequested += RCMRefViewModel_CloseRequested;
            CurrentPopupPage = _rcmRefPage;
            IsPopupOpen = true;
        }

        private void RCMRefViewModel_SaveRequested(object sender, RCMRefData e)
        {

            // A null payload does nothing, so the popup stays open and the save stays paused.
            if (e != null)
            {
                if (this._rcmRefPage != null)
                {
                    // The page's grid is pushed into its view model first, and the data is re-read
                    // from there instead of using the event payload.
                    this._rcmRefPage.SaveGridToViewModel();
                    e = this._rcmRefPage.ViewModel.GetData();
                }
                RCMRefData = e;
                _rcmRefCompleted = true;
                ClosePopup();
                // The save resumes only when the save flow was paused on this popup; the flag is
                // cleared first so it resumes once.
                if (this._waitingForRcmRefPopup)
                {
                    this._waitingForRcmRefPopup = false;
                    continueSaveAfterRcmRef();
                }
            }
        }

        private void RCMRefViewModel_CloseRequested(object sender, EventArgs e)
        {
            this._rcmRefCompleted = false;
            this._waitingForRcmRefPopup = false;
            ClosePopup();
        }

        /// <summary>
        /// Builds the voucher DTO, blocks saving into frozen accounts and concurrently changed
        /// vouchers, then creates or updates the voucher. Any exception is shown as an error, not
        /// rethrown.
        /// </summary>
        private void continueSaveAfterRcmRef()
        {
            if (!_rcmRefCompleted)
                return;
            try
            {
                var dto = populateDTO();
                if (CompSettings.DataFreezed4Account)
                {
                    if (Date.HasValue && dto.AccEntries != null)
                    {
                        // Only entries with a positive account code are checked; the check runs
                        // only when a date is set and entries exist.
                        List<int> accCodes = new List<int>(dto.AccEntries.Count);
                        string errorMessage;
                        foreach (AccDetail accEntry in dto.AccEntries)
                        {
                            if (accEntry != null && accEntry.tmpAccCode > 0)
                            {
                                accCodes.Add(accEntry.tmpAccCode);
                            }
                        }
                        if (Controller.Services.FreezingService.CheckVoucherAccountsFrozen(Date.Value, accCodes, out errorMessage))
                        {
                            Services.PopupService.Instance.ShowError("Cannot Save", errorMessage);
                            return;
                        }
                    }
                }
                // Resets the wait cursor before leaving when the concurrency check blocks the
                // save.
                if (blockIfConcurrentlyChanged()) { System.Windows.Input.Mouse.OverrideCursor = null; return; }
                string msg = "";
                bool isEdit = this._inputMode == 2;
                long vchCode = _vchCode;
                // Edit mode passes true with 5 and new mode passes false with 0. vchCode is passed
                // by reference and comes back as the saved voucher's code.
                if (this._invoiceService.createInvoice(dto, ref msg, isEdit, isEdit ? 5 : 0, ref vchCode))
                {
                    if (!string.IsNullOrEmpty(this.SeriesName))
                    {
                        // Remembers the series per voucher type, skipping a blank series name.
                        _lastUsedSeries[this._vchType] = this.SeriesName;
                    }
                    string vchAction = this._inputMode == 2 ? "updated" : "created";
                    string vchTypeName = GetVchTypeName();
                    Services.PopupService.Instance.ShowSuccess(vchTypeName, vchTypeName + " " + vchAction + " Successfully");

                    // After a successful save: quit stores the saved code and navigates back; new
                    // mode clears the form for the next entry; edit mode raises RequestClose.
                    if (QuitAfterSaving)
                    {
                        Controller.Services.InvoiceService.LastSavedVchCode = vchCode;
                        Presentation.Services.NavigationService.Instance.GoBack();
                    }
                    else if (this._inputMode != 2)
                    {
                        clearFields();
                    }
                    else
                    {
                        this.RequestClose?.Invoke(this, EventArgs.Empty);
                    }

                }
                else
                {
                    Services.PopupService.Instance.ShowError("Save Error", "Error saving voucher: " + msg);
                }
            }
            catch (Exception ex)
            {
                Services.PopupService.Instance.ShowError("Error", ex.Message);
            }
        }

        // ── Cancellation Narration popup ─────────────────────────────────────
        public CancellationNarrationData CancellationNarrationData
        {
            get => _cancellationNarrationData;
            set => SetField(ref _cancellationNarrationData, value);
        }

        public void OpenCancelNarrationPopup()
        {
            _cancellationNarrationPage = new frmGetText(GetTextFormType.CancellationNarration, true);
            var viewModel = _cancellationNarrationPage.ViewModel;

            // The popup is preloaded with the current narration data so earlier text can be
            // edited.
            viewModel.SetData(_cancellationNarrationData);
            viewModel.SaveRequested += CancellationNarrationViewModel_SaveRequested;
            viewModel.CloseRequested += CancellationNarrationViewModel_CloseRequested;
            CurrentPopupPage = _cancellationNarrationPage;
            IsPopupOpen = true;
        }

        private void CancellationNarrationViewModel_SaveRequested(object sender, CancellationNarrationData e)
        {

            // A null payload leaves the popup open and the stored data unchanged.
            if (e != null)
            {
                CancellationNarrationData = e;
                ClosePopup();
            }
        }

        private void CancellationNarrationViewModel_CloseRequested(object sender, EventArgs e)
        {
            ClosePopup();
        }

        // ── RepeatData (F9 key handler) ───────────────────────────────────────────

        /// <summary>
        /// Called from grid RepeatRequested event.
        /// Fills the focused field from the repeat data when it is blank:
        ///   TxtSeriesName, TxtVchNo, TxtType, TxtGSTNature, txtNarration
        /// </summary>
        public void repeatData(string focusedControlName)
        {
            // Each field is filled from the repeat data only when it is blank; unknown control
            // names do nothing.
            if (string.IsNullOrEmpty(focusedControlName)) return;

            switch (focusedControlName)
            {
                case "TxtSeriesName":
                    if (!string.IsNullOrWhiteSpace(SeriesName)) return;
                    SeriesName = _repeatData.VchSeriesName;
                    break;

                case "TxtVchNo":
                    // The voucher number is repeated only when numbering config exists and its
                    // type is not 1.
                    if (_vchNumbering != null && _vchNumbering.NumberingType != 1
                        && string.IsNullOrWhiteSpace(InvoiceNumber))
                        InvoiceNumber = _repeatData.VchNo;
                    break;

                case "TxtType":
                    if (!string.IsNullOrWhiteSpace(Type)) return;
                    Type = _repeatData.STPTName;
                    break;

                // The GST nature field takes nothing from the repeat data.
                case "TxtGSTNature":
                    break;

                case "txtNarration":
                    if (string.IsNullOrWhiteSpace(Narration))
                    {
                        string n1 = _repeatData.VchOtherInfoDetails?.Narration1 ?? "";
                        string n2 = _repeatData.VchOtherInfoDetails?.Narration2 ?? "";
                        // The two narration lines are joined with a newline. For example, n1 "A"
                        // and n2 "B" give "A\nB", while an empty n2 gives just "A".
                        Narration = n2 == "" ? n1 : n1 + "\n" + n2;
                    }
                    break;

                default:
                    break;
            }
        }
    }
}
