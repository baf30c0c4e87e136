/*
 * Gathers GST details for a single-entry accounting voucher and runs the e-invoice steps that
 * follow a save. ShowGSTInfoForm reads the Entries rows to find the party row or, for record type
 * 63, the expense and fixed-asset rows. It fills the shared _vchGstSumAcc with party and state
 * data, packs amounts and rates into a GeneralDTO, opens the GST details popup modally and copies
 * the saved result back. buildAccEntriesWithMaster turns the filled rows into AccDetail objects.
 * ShowTransportDet4EInvoice works only once _vchGstSumAcc holds item rows: it sets the e-invoice
 * flag on VchOtherInfoDetails and opens the transport popup. genEInvoiceAfterSave generates the
 * e-invoice after a save and offers printing through confirmPrintEInvoice.
 */
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchSingleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Returns true only when the user saves the GST popup. On a false return, p_ErrStr and
        /// p_TitleStr hold the reason when no party or expense account qualified, and stay empty
        /// when the user cancels or declines the no-tax question.
        /// </summary>
        private bool ShowGSTInfoForm(double p_SalePurc
                                           , double p_CGSTTaxAmt
                                           , double p_SGSTTaxAmt
                                           , double p_IGSTTaxAmt
                                           , double p_CessTaxAmt
                                           , double p_AddCessAmt
                                           , int p_RecType
                                           , ref string p_ErrStr
                                           , ref string p_TitleStr)
        {
            // Both outputs are cleared first, so the caller sees empty strings unless one of the
            // no-party or no-expense branches below fills them.
            p_ErrStr = "";
            p_TitleStr = "";
            bool ifGSTApplicable = true, _ifSalePurLedgFound = false;
            int LedgPos = 0, _EntryType = 0, _LocType = 0;
            double _SalePurc = 0.0;
            long StateCode = 0, PartyCode = 0;
            string StateTinDigit = "";
            int _gstType = 0;
            int _inptTaxType = 0, _smallDlrType = 0;

            // get the 1st party
            if (p_RecType != 63 || (p_RecType == 63 && (_vchGstSumAcc?.ItemGstDet == null || _vchGstSumAcc.ItemGstDet.Count == 0)))
            {
                // The scan runs unless record type 63 already has item rows. It stops at the first
                // row with a blank account name, so rows after a blank row are never looked at.
                for (int i = 0; i < Entries.Count; i++)
                {
                    var entry = Entries[i];
                    if (string.IsNullOrWhiteSpace(entry.AccountName))
                        break;

                    var acc = _accountService.getAccountByName(entry.AccountName);
                    // The first party, cash or bank row wins. LedgPos is 1-based, so a party on
                    // the third row gives 3, and 0 later means no party was found.
                    if (acc != null && MasterHelper.ifPartyCashBank(acc.tmpParentGrpCode))
                    {
                        LedgPos = i + 1;
                        PartyCode = acc.tmpCode;
                        // The absolute value is taken, so a row amount of -500 gives a taxable
                        // base of 500.
                        _SalePurc = Math.Abs(entry.Amount);

                        // The DTO is created lazily here because the later steps and the popup
                        // read and write this same shared object.
                        if (_vchGstSumAcc == null)
                            _vchGstSumAcc = new VchGstSumDTO();
                        _vchGstSumAcc.PartyCode = PartyCode;
                        _vchGstSumAcc.PartyName = acc.Name;

                        // check for sub ledgers if applicable, update PartyCode, PartyName and _SalePurc
                        if (entry.SubLedgerCol != null && entry.SubLedgerCol.Count > 0)
                        {
                            // The first sub-ledger item whose code is a party replaces the party
                            // code, name and amount taken from the main row. If no item is a
                            // party, the main row's values stay.
                            foreach (SubLedgerItem item in entry.SubLedgerCol)
                            {
                                int _code = MasterHelper.MasterName2CodeIfExist(item.Account, (int)Controller.Constants.MasterType.Account);
                                if (MasterHelper.ifParty(_code))
                                {
                                    _vchGstSumAcc.PartyCode = _code;
                                    _vchGstSumAcc.PartyName = item.Account;
                                    PartyCode = _code;
                                    _SalePurc = Math.Abs((double)item.Amount);

                                    break; // only one party or sub ledger party can be there
                                }
                            }
                        }
                        break; // only one party account can be there
                    }
                }
            }

            // for each row in the entry table get the primary account group
            // if it is expense / fixed asset account then from that row get the amt and GST details
            StateTinDigit = "";
            // _col1 stays null outside record type 63. It is attached to the popup input only when
            // it holds rows.
            List<object> _col1 = null;
            // These rate variables are overwritten by each qualifying row. The single-value fields
            // of the popup input therefore carry the rates of the last qualifying row only.
            double _scrap = 0.0, _cGSTRt = 0.0, _iGSTRt = 0.0, _sGSTRt = 0.0, _cessAdval = 0.0, _cessSpecific = 0.0;
            int _smallDlrReg = 0;
            string _0FirstEntryAccountName = "";

            // For record type 63 the taxable base is rebuilt from the expense and fixed-asset
            // rows, which discards the party amount found above.
            if (p_RecType == 63)
            {
                _SalePurc = 0;
                _col1 = new List<object>();
                TaxCategoryService _privGstTaxCatgServ = new TaxCategoryService();
                var _masterListingService = new MastListingService();
                int _counter = 0;
                for (int i = 0; i < Entries.Count; i++)
                {
                    var entry = Entries[i];
                    if (string.IsNullOrWhiteSpace(entry.AccountName))
                        break;

                    var acc = _accountService.getAccountByName(entry.AccountName);
                    if (acc != null && (MasterHelper.ifExpense(acc.tmpParentGrpCode) || MasterHelper.ifFixedAsset(acc.tmpParentGrpCode)))
                    {
                        _gstType = acc.GSTType;
                        _inptTaxType = acc.InputType;
                        _EntryType = entry.AmountType;
                        // A row is summed only when its AmountType is 1 and it is either the first
                        // row or its account's GSTType is 1. Example: rows 0 and 1 both have
                        // AmountType 1 and GSTType 0, so only row 0 counts. The signed amount is
                        // added here, not its absolute value.
                        if (_EntryType == 1 && (i == 0 || _gstType == 1))
                        {
                            _SalePurc = _SalePurc + entry.Amount;
                            // Fills the scrap value, the CGST, SGST and IGST rates, both cess
                            // values and the small-dealer flags from the account's tax category.
                            _privGstTaxCatgServ.GetTaxRateFromTaxCategoryCode(
                                acc.tmpTaxCategoryCode,
                                ref _scrap,
                                ref _cGSTRt,
                                ref _sGSTRt,
                                ref _iGSTRt,
                                ref _cessAdval,
                                ref _cessSpecific,
                                ref _smallDlrReg,
                                ref _smallDlrType);
                            // D3 holds the combined CGST+SGST rate. IGST and ad-valorem cess are
                            // zeroed when _smallDlrReg is nonzero, and specific cess is zeroed
                            // when _smallDlrType is nonzero. S3 is the second item of the tuple,
                            // blank when it is null.
                            var _tmpItemGstDet = new GeneralDTO()
                            {
                                D1 = _scrap,
                                D2 = entry.Amount,
                                D3 = _cGSTRt + _sGSTRt,
                                D4 = _smallDlrReg == 0 ? _iGSTRt : 0,
                                D5 = _smallDlrReg == 0 ? _cessAdval : 0,
                                D6 = _smallDlrType == 0 ? _cessSpecific : 0,
                                I1 = (short)_inptTaxType,
                                S1 = entry.AccountName,
                                S3 = _masterListingService.GetAccTaxCatCodeAndHSNCode(acc.tmpCode, this.Date ?? DateTime.Today, CompSettings.CurFY).Item2 ?? "",
                            };
                            _col1.Add(_tmpItemGstDet);

                            // to get HSN Code we just need one item account
                            _counter++;
                            // The account name is kept only when exactly one row qualifies. A
                            // second qualifying row clears it, and later rows keep it blank, so S3
                            // of the popup input is blank for multi-row vouchers.
                            if (_counter == 1)
                                _0FirstEntryAccountName = entry.AccountName;
                            else
                                _0FirstEntryAccountName = "";
                        }
                        // Set for every expense or fixed-asset row, even ones not summed. This
                        // lets the message choice below tell "not found" apart from "credited" or
                        // "no GST details".
                        _ifSalePurLedgFound = true;
                    }   // end of if for "Expenses" / "Fixed Assets"
                } // end of for loop
            } // end of if for p_RecType = 63

            // get the state code and tin number from the party account entry
            // located once in the entry table
            // bypass this if GST details are already filled
            if (p_RecType != 63 || (p_RecType == 63 && (_vchGstSumAcc?.ItemGstDet == null || _vchGstSumAcc.ItemGstDet.Count == 0)))
            {
                // When a party row was found, its state code and TIN digit fill both the party and
                // the bill-delivery state fields. The location type comes from that state.
                if (LedgPos > 0)
                {
                    StateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(PartyCode, ref StateCode);

                    // save into tmp variable
                    if (_vchGstSumAcc == null)
                        _vchGstSumAcc = new VchGstSumDTO();
                    _vchGstSumAcc.PartyStateTinDigit = StateTinDigit;
                    _vchGstSumAcc.PartyStateCode = StateCode;
                    // party GST state code same as Bill delivery state code
                    _vchGstSumAcc.BDStateCode = StateCode;
                    _vchGstSumAcc.BDStateTinDigit = StateTinDigit;
                    _LocType = MasterHelper.GetStateLocType(StateCode); // get the Party's Region
                }
                else if (p_RecType != 63)
                {
                    // Without a party, any record type other than 63 stops here: the GST nature is
                    // set to the text for code 0 and the DTO is still created for later readers.
                    // Record type 63 falls through, because its checks depend on the expense rows
                    // instead.
                    ifGSTApplicable = false;
                    p_ErrStr = "Since no Party is selected, your GST Nature will be set as '" +
                        gstRecTypeNum2Str(0, _vchType) + "'.";
                    p_TitleStr = "No Party Selected !";
                    GSTNature = gstRecTypeNum2Str(0, _vchType);

                    // set dto if null
                    if (_vchGstSumAcc == null)
                    {
                        _vchGstSumAcc = new VchGstSumDTO();
                    }
                    return false;
                }

                // check if no tax rows are found then reason = -1
                if (_vchGstSumAcc != null)
                {
                    // A reason of -1 marks a DTO that has no item rows yet.
                    if (_vchGstSumAcc.ItemGstDet == null || _vchGstSumAcc.ItemGstDet.Count == 0)
                    {
                        _vchGstSumAcc.Reason = -1;
                    }
                }
            }

            // Record type 63 needs at least one expense or fixed-asset row and a nonzero summed
            // amount. Example: an expense row whose AmountType is not 1 leaves the sum at 0 and
            // takes the else branch with the "credited" or "invalid" message. That choice depends
            // on the GSTType of the last expense row scanned.
            if (p_RecType == 63)
            {
                // if "Expense" / "Fixed Asset" account is not found or amount is zero
                // then GST is not applicable
                if (_ifSalePurLedgFound && Math.Abs(_SalePurc) > 0)
                {
                    // get the location type from the party state code
                    _LocType = MasterHelper.GetStateLocType(_vchGstSumAcc?.PartyStateCode ?? 0);
                }
                else
                {

                    ifGSTApplicable = false;
                    if (_ifSalePurLedgFound == false)
                    {
                        p_ErrStr = "Since no Expense/Fixed Asset Account is selected, your GST Nature will be set as '" +
                            gstRecTypeNum2Str(0, _vchType) + "'.";
                        p_TitleStr = "No Expense Account Selected !";
                    }
                    else if (_gstType == 1)
                    {
                        p_ErrStr = "Since Expense/Fixed Asset Account selected is credited, your GST Nature will be set as '" +
                            gstRecTypeNum2Str(0, _vchType) + "'.";
                        p_TitleStr = "Expense Account Credited !";
                    }
                    else
                    {
                        p_ErrStr = "Since Expense/Fixed Asset Account selected does not contain GST Details, your GST Nature will be set as '" +
                            gstRecTypeNum2Str(0, _vchType) + "'.";
                        p_TitleStr = "Invalid Expense Account !";
                    }
                    GSTNature = gstRecTypeNum2Str(0, _vchType);
                    // set dto if null
                    if (_vchGstSumAcc == null)
                        _vchGstSumAcc = new VchGstSumDTO();

                    return false;
                }
            }

            // if cgst/sgst/igst are zero then alert that tax account amt will be 0, excluding rcm tax
            if (CompSettings.TypeOfDealer == 0
                    && CommonFnc.ifZero(p_IGSTTaxAmt) &&
                    CommonFnc.ifZero(p_CGSTTaxAmt)
                    && CommonFnc.ifZero(p_SGSTTaxAmt)
                    && PopupService.Instance.AskYesNo("No Tax account found. Do you want to Continue?", "No Tax Applied !") == false)
            {
                // The question is asked only for dealer type 0 when the IGST, CGST and SGST
                // amounts are all zero; cess amounts are not checked. Answering No aborts with
                // empty error strings.
                return false;
            }

            if (ifGSTApplicable)
            {
                // for debit or credit note, we need to update party details in the GST Details screen
                if (p_RecType == 63)
                {
                    // if no GST details found then fill it up 
                    if ((_vchGstSumAcc.ItemGstDet == null) || (_vchGstSumAcc.ItemGstDet.Count == 0))
                    {
                        // For record type 63 with no item rows, the party is looked up by the
                        // PaymentMode name, replacing any party found in the scan, and its state
                        // is read again.
                        _vchGstSumAcc.PartyCode = MasterHelper.MasterName2CodeIfExist(PaymentMode, (int)Controller.Constants.MasterType.Account);
                        long stcode = 0;
                        _vchGstSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(
                            _vchGstSumAcc.PartyCode, ref stcode);
                        _vchGstSumAcc.PartyStateCode = stcode;
                        // party GST state code same as Bill delivery state code
                        _vchGstSumAcc.BDStateCode = stcode;
                        _vchGstSumAcc.BDStateTinDigit = _vchGstSumAcc.PartyStateTinDigit;
                    }
                } // end of if for 63 screen

                // D1 and D6 both carry the absolute taxable base. D2 to D5 carry the IGST, CGST,
                // SGST and cess amounts passed in. The rate fields hold the last qualifying row's
                // values, and the party and state codes are narrowed to int.
                GeneralDTO _udtInput = new GeneralDTO()
                {
                    D1 = Math.Abs(_SalePurc),
                    D2 = p_IGSTTaxAmt,
                    D3 = p_CGSTTaxAmt,
                    D4 = p_SGSTTaxAmt,
                    D5 = p_CessTaxAmt,
                    D6 = Math.Abs(_SalePurc),
                    S1 = MasterHelper.masterCode2NameIfExist(_vchGstSumAcc.PartyCode),
                    S2 = _vchGstSumAcc.PartyStateTinDigit ?? "",
                    L1 = (int)_vchGstSumAcc.PartyStateCode,
                    L2 = (int)_vchGstSumAcc.PartyCode,
                    I2 = (short)_inptTaxType,
                    D7 = _scrap,
                    D8 = _cessAdval,
                    D9 = _cGSTRt + _sGSTRt,
                    D10 = _iGSTRt,
                    Date1 = this.Date ?? DateTime.Today,
                    S3 = _0FirstEntryAccountName ?? "",
                    D11 = _cessSpecific,
                    D12 = p_AddCessAmt
                };
                // The per-row list is attached only when it has rows, so for other record types
                // Col1 keeps its default.
                if (_col1 != null && _col1.Count > 0)
                    _udtInput.Col1 = _col1;

                // if no gstsum object found then create default
                if (_vchGstSumAcc == null)
                    _vchGstSumAcc = new VchGstSumDTO();

                // Stamps the record type, location, voucher type, date and series on the shared
                // DTO before the popup reads it.
                _vchGstSumAcc.RecType = (short)p_RecType;
                _vchGstSumAcc.LocType = (short)_LocType;
                _vchGstSumAcc.VchType = _vchType;
                _vchGstSumAcc.VchDate = this.Date ?? DateTime.Today;
                _vchGstSumAcc.SeriesName = SeriesName ?? "";

                // adjust the Region depending upon the tax amounts
                if (_LocType == (int)LocType.Local && p_IGSTTaxAmt != 0)
                    _LocType = (int)LocType.Central;
                else if (_LocType == (int)LocType.Central)
                {
                    if (p_CGSTTaxAmt != 0 || p_SGSTTaxAmt != 0)
                    {
                        _LocType = (int)LocType.Local;
                    }
                }
                // Written again because the adjustment above can change the location. Example: a
                // party whose state gives Local but whose voucher carries IGST of 180 is stored as
                // Central.
                _vchGstSumAcc.LocType = (short)_LocType;

                // The view model is filled and its input set before setData and the grid refresh,
                // which depend on that input.
                var page = new Views.frmGSTInDrCrNote();
                var vm = page.ViewModel;

                // Populate VM with party and voucher data
                string gstin = _vchGstSumAcc.PartyCode > 0
                    ? _gstAdvanceService.getPartyGSTINfromPartyCode(_vchGstSumAcc.PartyCode)
                    : "";
                string partyNameDisplay = _vchGstSumAcc.PartyName ?? "";
                // A nonblank GSTIN is appended in brackets after the party name, as "Name
                // (GSTIN)".
                if (!CommonFnc.BlankStr(gstin))
                    partyNameDisplay += " (" + gstin + ")";

                // Any location type other than Local is shown as "Central".
                string regionDisplay = _vchGstSumAcc.LocType == (short)LocType.Local ? "Local" : "Central";
                string placeOfSupplyDisplay = MasterHelper.getStateName((int)_vchGstSumAcc.PartyStateCode);

                vm.PartyNameDisplay = partyNameDisplay;
                vm.RegionDisplay = regionDisplay;
                vm.PlaceOfSupplyDisplay = placeOfSupplyDisplay;
                // Shows the absolute taxable base at width 16 with the company's decimal places.
                vm.PartyAmountDisplay = CommonFnc.FormatNum(Math.Abs(_SalePurc), 16, CompSettings.CurDecimal);
                vm.SetVoucherAmounts(Math.Abs(_SalePurc), p_IGSTTaxAmt, p_CGSTTaxAmt, p_SGSTTaxAmt);

                // fall back to the station and PIN code of the other info details when missing
                if (string.IsNullOrEmpty(_vchGstSumAcc.Place))
                {
                    if (!string.IsNullOrEmpty(VchOtherInfoDetails?.Station))
                        _vchGstSumAcc.Place = VchOtherInfoDetails.Station;
                }

                if (string.IsNullOrEmpty(_vchGstSumAcc.PinCode))
                {
                    if (!string.IsNullOrEmpty(VchOtherInfoDetails?.PINCode))
                        _vchGstSumAcc.PinCode = VchOtherInfoDetails.PINCode;
                }

                // Tells the popup whether GST adjustment values are to be updated, using the flag
                // held on this view model.
                vm.UpdateValues = _gstAdjustmentTobeUpdated;
                vm.SetUdtInput(_udtInput);

                // pass the row type object
                page.setData(_vchGstSumAcc, _inputMode, p_RecType);

                // Auto-populate fresh rows from Voucher Amounts when no GST details exist yet
                if (_vchGstSumAcc.ItemGstDet == null || _vchGstSumAcc.ItemGstDet.Count == 0)
                {
                    // Auto-fill runs only when the DTO has no item rows yet, after setData has
                    // attached the DTO. The grid is then refreshed so the filled rows appear.
                    vm.AutoFillFromVoucherAmounts(_udtInput);
                    page.RefreshGrid();
                }

                // These locals are captured by the handlers below and read after the modal call
                // returns.
                bool gstInfoSaved = false;
                VchGstSumDTO savedDto = null;

                // Saving records the DTO from the popup and closes it. The close handler closes
                // without recording anything, so gstInfoSaved stays false.
                vm.SaveRequested += (s, dto) =>
                {
                    gstInfoSaved = true;
                    savedDto = dto;
                    ClosePopup();
                };

                vm.CloseRequested += (s, e) => ClosePopup();

                // The condition passed here becomes true once the user saves or the popup is no
                // longer open.
                OpenPopupModal(
                    page,
                    () => gstInfoSaved || !IsPopupOpen);

                // Only the listed fields are copied from the popup's DTO. Party and state fields
                // built here stay unless the import or debit-note branches below change them.
                if (gstInfoSaved && savedDto != null)
                {
                    _vchGstSumAcc.RecType = savedDto.RecType;
                    _vchGstSumAcc.ItemGstDet = savedDto.ItemGstDet;
                    _vchGstSumAcc.LocType = (short)_LocType; // re-attach in case it was reset in between
                    _vchGstSumAcc.GSTRepBasis = savedDto.GSTRepBasis;
                    _vchGstSumAcc.Reason = savedDto.Reason;
                    _vchGstSumAcc.TypeOfDealer = savedDto.TypeOfDealer;
                    _vchGstSumAcc.GSTIN = savedDto.GSTIN;

                    // handle a case if GST Rep basis - only for import
                    if (savedDto.GSTRepBasis == 1)
                    {
                        // For this reporting basis the address fields come from the popup and are
                        // also written back to VchOtherInfoDetails as station and PIN code.
                        _vchGstSumAcc.PartyName = savedDto.PartyName;
                        _vchGstSumAcc.State = savedDto.State;
                        _vchGstSumAcc.Address = savedDto.Address;
                        _vchGstSumAcc.Place = savedDto.Place;
                        _vchGstSumAcc.PinCode = savedDto.PinCode;

                        // update State Code and State Tin Digit based on new State Info
                        if (!CommonFnc.BlankStr(savedDto.State))
                        {
                            // The bill-delivery state code and TIN digit are looked up from the
                            // chosen state name. A blank state leaves the earlier values in place.
                            long stateCode = MasterHelper.masterName2CodeIfExist(savedDto.State, (int)Controller.Constants.MasterConstants.STATE_MAST);
                            _vchGstSumAcc.BDStateCode = stateCode;
                            _vchGstSumAcc.BDStateTinDigit = CommonFnc.stateName2TinDigit(savedDto.State);
                        }

                        // also update other info tmp object
                        VchOtherInfoDetails.Station = savedDto.Place ?? "";
                        VchOtherInfoDetails.PINCode = savedDto.PinCode ?? "";
                    }

                    // for debit note the party needs to be taken from Payment Mode
                    if (p_RecType == 63 && _vchType == (int)VchCode.DebitNote)
                    {
                        // The party is taken again from the PaymentMode account name, replacing
                        // the party chosen in the scan.
                        PartyCode = 0;
                        PartyCode = MasterHelper.MasterName2CodeIfExist(PaymentMode, (int)Controller.Constants.MasterType.Account);

                        // For import basis with GST applicable, the bill-delivery state chosen in
                        // the popup is kept and only its TIN digit is refreshed. Otherwise the
                        // bill-delivery state is reset to the party's state.
                        if (CompSettings.ApplicableGSTIndia && savedDto.GSTRepBasis == (int)VchGstSumDTO.VchGstPartyRepBasis.Import) // if bill delivery state basis ie for import and GST Applicable
                        {

                            _vchGstSumAcc.PartyName = MasterHelper.masterCode2NameIfExist(PartyCode);
                            _vchGstSumAcc.PartyCode = PartyCode;
                            long stcode = 0;
                            _vchGstSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(
                                _vchGstSumAcc.PartyCode, ref stcode);
                            _vchGstSumAcc.PartyStateCode = stcode;

                            _vchGstSumAcc.BDStateTinDigit = MasterHelper.stateCode2TinDigit(_vchGstSumAcc.BDStateCode);
                        }
                        else
                        {
                            _vchGstSumAcc.PartyName = MasterHelper.masterCode2NameIfExist(PartyCode);
                            _vchGstSumAcc.PartyCode = PartyCode;
                            long stcode = 0;
                            _vchGstSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(
                                _vchGstSumAcc.PartyCode, ref stcode);
                            _vchGstSumAcc.PartyStateCode = stcode;

                            // taking bill delivery state code same as Party State Code
                            _vchGstSumAcc.BDStateCode = stcode;
                            _vchGstSumAcc.BDStateTinDigit = _vchGstSumAcc.PartyStateTinDigit;
                        }
                    }
                }

                // True only when the popup was saved; closing it without saving returns false with
                // empty message strings.
                return gstInfoSaved;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rows with a blank account name or a zero amount are skipped, but unlike the GST scan the
        /// loop goes on past them. Amounts are stored as absolute values.
        /// </summary>
        private List<AccDetail> buildAccEntriesWithMaster()
        {
            var accEntries = new List<AccDetail>();
            foreach (var a in Entries)
            {
                if (!string.IsNullOrWhiteSpace(a.AccountName) && a.Amount != 0)
                {
                    var accDetail = new AccDetail
                    {
                        AccountName = a.AccountName,
                        Date = this.Date ?? DateTime.Today,
                        VchType = _vchType,
                        ShortNar = a.ShortNarration,
                        AmtMainCur = Math.Abs(a.Amount)
                    };

                    try
                    {
                        // Any exception from the master lookup is swallowed, so the row is still
                        // added with tmpAccMast left unset.
                        var masAcc = getCachedAccMast(a);
                        if (masAcc != null)
                        {
                            accDetail.tmpAccMast = masAcc;
                        }
                    }
                    catch
                    {
                    }
                    accEntries.Add(accDetail);
                }
            }
            return accEntries;
        }

        private void ShowTransportDet4EInvoice(int p_RecType)
        {
            // Nothing happens unless the e-invoice setting is on, the record type is SalesGST or
            // PurchaseGST, and the GST DTO has item rows.
            if (!CompSettings.EInvoiceReq)
                return;

            if (p_RecType != (int)Controller.DTOs.VoucherTypeGSTInvoice.SalesGST
                && p_RecType != (int)Controller.DTOs.VoucherTypeGSTInvoice.PurchaseGST)
                return;

            if (_vchGstSumAcc == null || _vchGstSumAcc.ItemGstDet == null || _vchGstSumAcc.ItemGstDet.Count == 0)
                return;

            double _taxableAmt = 0.0, _totTaxAmt = 0.0;
            // The section is taken from the first item row only; the other rows add just their
            // amounts.
            short _sectionOfAct = _vchGstSumAcc.ItemGstDet[0].DCNoteSection;
            foreach (var x in _vchGstSumAcc.ItemGstDet)
            {
                _taxableAmt += x.TaxableAmt;
                // Total tax per row is TaxAmt, TaxAmt1, SchgAmt and AddSchgAmt added together.
                _totTaxAmt += x.TaxAmt + x.TaxAmt1 + x.SchgAmt + x.AddSchgAmt;
            }

            // In Add mode, with the flag not yet set, every section except exempt and nil-rated
            // sets the flag to true, and those two set it to false. In any other case the flag is
            // only cleared for exempt or nil-rated and never set to true here.
            if (_inputMode == (int)IMode.Add && !VchOtherInfoDetails.EInvoiceReq)
            {
                if (_sectionOfAct == (int)Controller.DTOs.ManualDrCrSection.deemedexport
                        || _sectionOfAct == (int)Controller.DTOs.ManualDrCrSection.supply
                            || _sectionOfAct == (int)Controller.DTOs.ManualDrCrSection.subjToIgst
                                || _sectionOfAct == (int)Controller.DTOs.ManualDrCrSection.subjNoIgst)
                {
                    VchOtherInfoDetails.EInvoiceReq = true;
                }
                else if (_sectionOfAct != (int)Controller.DTOs.ManualDrCrSection.exempt &&
                        _sectionOfAct != (int)Controller.DTOs.ManualDrCrSection.nilRated)
                {
                    VchOtherInfoDetails.EInvoiceReq = true;
                }
                else
                {
                    VchOtherInfoDetails.EInvoiceReq = false;
                }
            }
            else
            {
                // check if exempt from e-invoicing
                if (_sectionOfAct == (int)Controller.DTOs.ManualDrCrSection.exempt ||
                                _sectionOfAct == (int)Controller.DTOs.ManualDrCrSection.nilRated)
                {
                    VchOtherInfoDetails.EInvoiceReq = false;
                }
            }

            // also store Voucher Date in the dto
            VchOtherInfoDetails.tmpVchDate = this.Date ?? DateTime.Today;

            // The first amount passed to the transport form is a formatted zero; the taxable and
            // total tax amounts are formatted at width 20 as absolute values.
            var _taxAmt = CommonFnc.FormatNum(0, 20, CompSettings.CurDecimal);
            var _taxableAmtStr = CommonFnc.FormatNum(Math.Abs(_taxableAmt), 20, CompSettings.CurDecimal);
            var _totTaxAmtStr = CommonFnc.FormatNum(Math.Abs(_totTaxAmt), 20, CompSettings.CurDecimal);
            var frmInstance = new Presentation.Views.FrmTransport((int)_vchType, _taxAmt, _taxableAmtStr, _totTaxAmtStr, null);
            // If the form's DataContext is not a FrmTransportViewModel, no popup is shown and the
            // other info details stay as they were.
            var transportVM = frmInstance.DataContext as FrmTransportViewModel;
            if (transportVM != null)
            {
                transportVM.setData(VchOtherInfoDetails, null, null);
                transportVM.RequestClose += (s, e) => ClosePopup();
                // The details are replaced with the form's saved data only when OpenPopupModal
                // returns true.
                bool show = OpenPopupModal(frmInstance, () => transportVM.IsSaved);
                if (show)
                {
                    VchOtherInfoDetails = transportVM.saveData();
                }
            }
        }

        private bool confirmPrintEInvoice()
        {
            // Returns false without asking when there is no voucher config or its print setting is
            // off.
            if (_vchConfig == null || !_vchConfig.PrintEInv)
                return false;
            return PopupService.Instance.AskYesNo("Do you want to Print E-Invoice?", "Print E-Invoice !!");
        }

        /// <summary>
        /// Returns true only when the e-invoice step showed its error report, which ends the save
        /// flow there. Otherwise (no e-invoice needed, or its answer shown and printed) the caller
        /// goes on with the rest of the save: its message and closing.
        /// </summary>
        private async Task<bool> genEInvoiceAfterSave(long vchCode, InvoiceDTO dto)
        {
            // Only GST India companies with e-invoicing, and only the four listed voucher types,
            // go on to the generation call.
            if (!CompSettings.ApplicableGSTIndia || !CompSettings.EInvoiceReq)
                return false;

            if (_vchType != (int)VchCode.SaleGST
                && _vchType != (int)VchCode.SaleInvoice
                && _vchType != (int)VchCode.SaleChallan
                && _vchType != (int)VchCode.DebitNote)
                return false;

            // if e-invoicing is not true then no need to proceed
            bool GenEInvoice = _vchConfig?.GenerateEInv ?? false;
            bool EInvReq = VchOtherInfoDetails?.EInvoiceReq ?? false;
            // The acknowledgement number from the saved invoice DTO is passed as an empty string
            // when it is null.
            string AckNo = dto.EInvAckNo ?? "";

            // Reset before the call, so that the value read afterwards reflects only this run.
            _eInvErrorGridShown = false;
            // The call returns eleven values and is given delegates for yes/no questions,
            // report-option routing, option lists and error messages.
            var (eInvMsg, jsonSaved, dtSave, eInvTitle, ifPrint, pdfFilePath, ackDate, arGDone, arGMsg, arGMsgBoxMsg, arGMsgBoxTitle) = await GSTFunc.GenEInvoiceJSON4API(
                vchCode,
                InvoiceNumber?.Trim() ?? "",
                SeriesName ?? "",
                this.Date ?? DateTime.Today,
                EInvReq,
                AckNo,
                GenEInvoice,
                new STPTMastDTO(),
                _vchType,
                0,
                false,
                false,
                _inputMode,
                new Func<string, string, bool>((title, msg) => PopupService.Instance.AskYesNo(msg, title)),
                HandleEInvRepOptionsRouting,
                onRepOptionsPageReady: null,
                showOptionsForEInvMsg: (repId, msg, options, title) => PopupService.Instance.showOptionsGST(repId, msg, options, title),
                showErrorGSTMsg: (title, msg) => PopupService.Instance.ShowError(title, msg)
            );

            // Clear the e-invoice options page reference
            bool pageOpened = _eInvOptionsPage != null;
            // Whether the options page was open is captured before the reference is cleared,
            // because the navigation step below depends on it.
            if (_eInvOptionsPage != null)
            {
                _eInvOptionsPage.StatusMessage = null;
                _eInvOptionsPage = null;
            }

            // if error is present then break the flow here as the grid is shown to the user
            if (_eInvErrorGridShown)
                return true;

            // save is done, so come back to the transaction window here
            if (pageOpened && (!string.IsNullOrEmpty(arGMsg) || !string.IsNullOrEmpty(eInvMsg)))
            {
                // The portal step opened its page, so the screen goes back to the entry window
                // before messages are shown.
                if (NavigationService.Instance.CanGoBack)
                    NavigationService.Instance.GoBack();
            }

            // "Success", "Error" and "Warning" map to the success, attention and warning box
            // types. Any other non-empty value shows nothing.
            if (!string.IsNullOrEmpty(arGMsg))
            {
                if (arGMsg == "Success")
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Success,
                        arGMsgBoxTitle,
                        arGMsgBoxMsg,
                        "OK",
                        "",
                        false);
                else if (arGMsg == "Error")
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Attention,
                        arGMsgBoxTitle,
                        arGMsgBoxMsg,
                        "OK",
                        "",
                        false);
                else if (arGMsg == "Warning")
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Warning,
                        arGMsgBoxTitle,
                        arGMsgBoxMsg,
                        "OK",
                        "",
                        false);
            }


            // print the E-Invoice if the user confirms
            if (ifPrint && confirmPrintEInvoice())
            {
                // Printing is called with the voucher code, series and trimmed invoice number.
                var frm = new GSTFunc();
                var lsPar = new List<object>() { vchCode, SeriesName ?? "", InvoiceNumber?.Trim() ?? "" };
                (bool isSuccess, string msgPrintResult, string titlePrintResult, bool printNotDoneAsEInvPanelClosed) =
                    await frm.PrintEInvoice4API(
                        lsPar
                        , 0
                        , false
                    );

                // A failed print is reported unless the result says it was not done because the
                // e-invoice panel was closed.
                if (isSuccess)
                {
                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "E-Invoice Print", "E-Invoice Printed Successfully.", "OK", "", false);
                }
                else if (!printNotDoneAsEInvPanelClosed)
                {
                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention, "E-Invoice Print", "E-Invoice could not be Printed.\r\nReason - " + msgPrintResult + "\r\n\r\n" + titlePrintResult, "OK", "", false);
                }
            }

            // False lets the caller finish its own save message and closing.
            return false;
        }
    }
}
