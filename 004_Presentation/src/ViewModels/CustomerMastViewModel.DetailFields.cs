/*
 * Drives the detail section of the account master form: UpdateControlsVisibility reads the
 * selected group, company settings, selected country, MSME type, bill-by-bill choice and mode,
 * then sets the Is...Visible flags and seeds defaults for new records. The setters of
 * SelectedMSMEType, SelectedBillByBill and SelectedLedgerType call it again, and it can assign
 * some of those properties itself, so a pass may re-enter the method. The one-shot flags
 * _countryDefaultSet, _stateChangeSet and _dealerTypeSet stop a default from being applied twice.
 * The other members are bindable fields, checkbox adapters over "Y"/"N" strings, and events that
 * ask the view to open dialogs.
 */
using Controller.Constants;
using Controller.Helpers;
using Domain.Models;
using Microsoft.VisualBasic;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using Controller;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Presentation.ViewModels
{
    internal partial class CustomerMastViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Recomputes every detail-field flag from scratch on each call, so it can be run after any
        /// input change. Defaults are written only in NEW mode and only into blank fields, so
        /// values the user typed survive repeated passes.
        /// </summary>
        void UpdateControlsVisibility()
        {
            // A blank group gives code 0. With code 0 the group tests below see no group, so
            // party-only fields stay hidden while the country and state fields stay shown.
            long grpCode = string.IsNullOrEmpty(SelectedGroup) ? 0 : CommonFnc.masterName2Code(SelectedGroup);
            // Keeps the resolved code in the _grpCode field as well as the local variable.
            _grpCode = grpCode;
            bool ifPart = MasterHelper.ifParty(grpCode);

            // Reads each setting and group test once up front, so every branch below works from
            // the same snapshot.
            bool ifPartIndia = CompSettings.ApplicableGSTIndia;
            bool taxRep = CompSettings.SalesTaxReports;
            bool ifPartyCashBank = MasterHelper.ifPartyCashBank(grpCode);
            bool ifBank = MasterHelper.ifBank(grpCode);
            // indiaCountry is the company-level country check, while countryIsIndia compares the
            // name picked on this form. The MSME block needs both to hold.
            bool indiaCountry = CompSettings.Country == 1;
            bool countryIsIndia = string.Equals(SelectedCountry, "India", StringComparison.OrdinalIgnoreCase);
            // When user manually switches group away from party, let F4 default re-apply later
            if (_mode == 1 && !ifPartyCashBank && _updateAccDetsOnF4)
                _updateAccDetsOnF4 = false;

            // The IE code field is shown only for party groups.
            IsIECodeVisible = ifPart;

            // Bank groups show the account number, e-payment per its setting, and cheque printing
            // and format only when the edition is at least 39 and cheque printing is on. The
            // beneficiary bank fields (bank name, IFSC, SWIFT) are hidden.
            if (ifBank)
            {
                IsAccNoVisible = true;
                IsEPaymentVisible = CompSettings.EnableEPayment;
                if (GlobalVars.Edition >= 39 && CompSettings.EnableChequePrinting)
                {
                    IsChequePrintingVisible = true;
                    IsChequeFormatVisible = true;
                    IsChequePrintNameVisible = false;
                }
                else
                {
                    IsChequePrintingVisible = false;
                    IsChequeFormatVisible = false;
                    IsChequePrintNameVisible = false;
                }
                IsBankNameVisible = false;
                IsIFSCVisible = false;
                IsSwiftCodeVisible = false;
            }
            else
            {
                IsAccNoVisible = true;
                IsBankNameVisible = true;
                IsIFSCVisible = true;
                IsSwiftCodeVisible = true;
                IsChequePrintNameVisible = true;
                ChequePrintNameLabel = "Beneficiary/Chq. Print Name";
                // Prefills the print name only when it is blank, so text the user entered is kept.
                // For example, PrintName " Acme " gives "Acme"; if PrintName is blank, the trimmed
                // AccName is used; if both are null, the result is "".
                if (IsChequePrintNameVisible && string.IsNullOrWhiteSpace(ChequePrintName))
                    ChequePrintName = !string.IsNullOrWhiteSpace(PrintName)
                        ? PrintName.Trim()
                        : (AccName?.Trim() ?? "");
                IsChequePrintingVisible = false;
                IsChequeFormatVisible = false;
                IsEPaymentVisible = false;
                if (GlobalVars.Edition >= 39 && CompSettings.EnableChequePrinting)
                    IsChequePrintNameVisible = true;
            }

            // The drug licence and FSSAI fields need a party group and their own company setting.
            IsDLNoVisible = ifPart && CompSettings.EnableDrugLicence;
            IsFSSAIVisible = ifPart && CompSettings.EnableFSSAINo;

            // Trigger if group is under Sundry Creditors (116) or Sundry Debtors (117) — direct or indirect
            bool _isDebtCred = MasterHelper.ifChild(grpCode, 116) || MasterHelper.ifChild(grpCode, 117);
            // Inside this block the MSME type picker is always shown, and the Udyam number field
            // appears only after a recognised type is chosen.
            if (CompSettings.EnableUdyamNo && _isDebtCred && countryIsIndia && indiaCountry)
            {
                int mftCode = 0;
                // Matching ignores case. A blank value or any text other than Micro, Small or
                // Medium leaves mftCode at 0, which hides the Udyam field.
                if (!string.IsNullOrEmpty(SelectedMSMEType))
                {
                    if (string.Equals(SelectedMSMEType, "Micro", StringComparison.OrdinalIgnoreCase)) mftCode = 1;
                    else if (string.Equals(SelectedMSMEType, "Small", StringComparison.OrdinalIgnoreCase)) mftCode = 2;
                    else if (string.Equals(SelectedMSMEType, "Medium", StringComparison.OrdinalIgnoreCase)) mftCode = 3;
                }

                if (mftCode == 0)
                {
                    IsMSMEVisible = true;
                    IsUdyamVisible = false;
                }
                else
                {
                    IsMSMEVisible = true;
                    IsUdyamVisible = true;
                }
            }
            else
            {
                IsMSMEVisible = false;
                IsUdyamVisible = false;
            }

            // The branches are tried in order, and the first one that matches decides dealer-type
            // visibility. Without sales-tax reports, every branch fails and the field stays
            // hidden.
            if (taxRep && (ifPartIndia || CompSettings.Country == 13 || CompSettings.Country == 16 || CompSettings.Country == 33 || CompSettings.Country == 14))
            {
                if (ifPartyCashBank)
                {
                    IsTypeOfDealerVisible = true;
                    // The commercial dealer type is set once per form in NEW mode. It is skipped
                    // while an F4 detail fill is in progress, and _dealerTypeSet stops later
                    // passes from overwriting the user's choice.
                    if (ifPartIndia && !_updateAccDetsOnF4 && !_dealerTypeSet && _mode == (int)EnumHelper.CreateUpdateFormValue.NEW)
                    {
                        SelectedDealerType = ifPart
                            ? CommonFnc.getDealerStr((int)EnumHelper.CategoryEntityParty.Commercial)
                            : CommonFnc.getDealerStr((int)EnumHelper.CategoryEntityParty.Commercial);
                        _dealerTypeSet = true;
                    }
                }
                else IsTypeOfDealerVisible = false;
            }
            else if (taxRep && (CompSettings.State == 2 || CompSettings.State == 36))
            {
                // For these company states, dealer type shows for party, cash or bank groups only
                // when the GST-India setting is off.
                IsTypeOfDealerVisible = ifPartyCashBank && !ifPartIndia;
            }
            else if (taxRep && (CompSettings.State == 34 || CompSettings.State == 21))
            {
                // This pair of states also needs entry tax enabled and a party group.
                IsTypeOfDealerVisible = CompSettings.EnableEntryTax && ifPart && !ifPartIndia;
            }
            else
            {
                IsTypeOfDealerVisible = false;
            }

            if (indiaCountry)
            {
                // A chosen group that is neither a party nor a party, cash or bank group hides
                // country, state and state code. Group 0 falls to the else branch and shows them.
                if (grpCode > 0 && !ifPart && !ifPartyCashBank)
                {
                    IsCountryVisible = false;
                    IsStateVisible = false;
                    IsStateCodeVisible = false;
                }
                else
                {
                    IsCountryVisible = true;
                    IsStateVisible = true;
                    IsStateCodeVisible = true;
                    // New records get country and state defaults. The early return below leaves
                    // the rest of the work to the nested pass started by the SelectedCountry
                    // assignment.
                    if (_mode == (int)EnumHelper.CreateUpdateFormValue.NEW)
                    {
                        if (!_countryDefaultSet && string.IsNullOrWhiteSpace(SelectedCountry))
                        {
                            SelectedCountry = "India";
                            _countryDefaultSet = true;
                            // The SelectedCountry setter has just re-run this method with India, so
                            // this pass stops here; its flags were read with the blank country.
                            return;
                        }

                        // The company's own state is written once, and not while an F4 detail fill
                        // is in progress. A blank state name from the lookup writes nothing and
                        // leaves the flag unset, so a later pass tries again.
                        if (!_updateAccDetsOnF4 && !_stateChangeSet)
                        {
                            string compSt = MasterHelper.getStateName(CompSettings.State);
                            if (!string.IsNullOrWhiteSpace(compSt))
                            {
                                SelectedState = compSt;
                                _stateChangeSet = true;
                            }
                        }
                        // Refreshes the "( Code : .. )" label after a state may have been set.
                        UpdateStateCode();
                    }

                    // State fields are hidden only for a non-India country that exists in the
                    // country master. Free text that is not in the master leaves them shown.
                    if (!countryIsIndia && !string.IsNullOrWhiteSpace(SelectedCountry)
                        && MasterHelper.masterName2CodeIfExist(SelectedCountry, (int)EnumHelper.StockMaster.Country) > 0)
                    {
                        IsStateVisible = false;
                        IsStateCodeVisible = false;
                    }
                }

                // Region applies only for this company state, and only to party groups. New
                // records with a blank region default to "Others".
                if (CompSettings.State == 28)
                {
                    if (!ifPart)
                    {
                        IsRegionVisible = false;
                    }
                    else
                    {
                        IsRegionVisible = true;
                        if (_mode == (int)EnumHelper.CreateUpdateFormValue.NEW && string.IsNullOrWhiteSpace(Region))
                            Region = "Others";
                    }
                }
                else
                {
                    IsRegionVisible = false;
                }
            }
            else
            {
                IsCountryVisible = true;
                IsStateVisible = true;
                IsStateCodeVisible = false;
                IsRegionVisible = false;
            }

            // CST and LST numbers follow the sales-tax report setting alone.
            if (taxRep)
            {
                IsCSTVisible = true;
                IsLSTVisible = true;
            }
            else
            {
                IsCSTVisible = false;
                IsLSTVisible = false;
            }

            // Default sale and purchase types need tax reports and a party, cash or bank group.
            if (taxRep && ifPartyCashBank)
            {
                IsDefaultSaleTypeVisible = true;
                IsDefaultPurcTypeVisible = true;
            }
            else
            {
                IsDefaultSaleTypeVisible = false;
                IsDefaultPurcTypeVisible = false;
            }

            // Bill-by-bill needs the company setting, a general-ledger save and a chosen group.
            // The group must also qualify on its own, or the all-accounts setting must be on.
            if (CompSettings.BillByBill && SavingAsGeneralLedger() && grpCode != 0 &&
                (MasterHelper.ifBillByBillApplicable(grpCode) || CompSettings.BillByBillForAllAcc))
            {
                IsBillByBillVisible = true;
            }
            else
            {
                IsBillByBillVisible = false;
            }

            // Assigning SelectedBillByBill goes through its setter, which runs this method again
            // as a nested pass. The field is no longer empty then, so the nested pass does not
            // repeat the default. It also clears _bbDetailsConfirmed.
            if (IsBillByBillVisible && _mode == (int)EnumHelper.CreateUpdateFormValue.NEW
                && string.IsNullOrEmpty(SelectedBillByBill))
            {
                SelectedBillByBill = "Y";
            }

            // Credit days show only while bill-by-bill is visible and the value is exactly "Y".
            IsCreditDaysVisible = IsBillByBillVisible && SelectedBillByBill == "Y";

            // The branch-wise balance option needs multi-branch details and a current user whose
            // branch code is 0.
            IsBranchwiseBalReqVisible = CompSettings.MaintainMultiBranchDet && MasterHelper.getBranchCodeForCurUser() == 0;
            IsInterestRateVisible     = CompSettings.AccountWiseInterestRate;

            // A price level is offered only when multiple price lists are on and the matching
            // category type is 0. The combined price category field shows if either the sales or
            // the purchase level is offered.
            IsPriceLevelVisible = CompSettings.MultiplePriceList && CompSettings.CategoryTypeSales == 0;
            IsPricePurcLevelVisible = CompSettings.MultiplePriceListForPurc && CompSettings.CategoryTypePurc == 0;
            IsPriceCategoryVisible = IsPriceLevelVisible || IsPricePurcLevelVisible;

            IsCategoryVisible = CompSettings.MaintainAccCategory;

            var SettingAccCategory = CompSettings.AccCategoryCaption;
            if (string.IsNullOrWhiteSpace(SettingAccCategory)) SettingAccCategory = "Account Category";
            // A blank caption becomes "Account Category", which maps to the short label
            // "Category". Any other caption, for example "Customer Class", is used as the label;
            // the trim is used only for the comparison.
            CategoryLabel = SettingAccCategory.Trim() == "Account Category" ? "Category" : SettingAccCategory;

            // Accounts under bank, cash-in-hand or fixed-deposit groups get address info disabled.
            bool hideAddressInfo = MasterHelper.ifChild(grpCode, (int)EnumHelper.StockMaster.BankAccounts) ||
                                    MasterHelper.ifChild(grpCode, (int)EnumHelper.StockMaster.CashInHand) ||
                                    MasterHelper.ifChild(grpCode, EnumHelper.StockMaster.FixedDepositAccounts);
            IsAddressInfoEnabled = !hideAddressInfo;

            // Default Dr/Cr based on account group — only for new records with no existing balance
            if (_mode == (int)EnumHelper.CreateUpdateFormValue.NEW && grpCode > 0)
            {
                // A balance counts as empty when it is blank or parses to zero. For example,
                // "0.00" qualifies, while "abc" fails to parse and is not blank, so no default is
                // applied. An existing DrCr is never replaced.
                if ((string.IsNullOrWhiteSpace(OpBal) || (double.TryParse(OpBal, out double opBalValue) && opBalValue == 0)) &&
                    string.IsNullOrWhiteSpace(DrCr))
                {
                    // Asset-like groups default to D and liability-like groups to C. The choice is
                    // also kept in _defaultDCType. A group that is neither leaves DrCr blank.
                    if (MasterHelper.ifSeemsToBeAsset(grpCode))
                    { DrCr = "D"; _defaultDCType = "D"; }
                    else if (MasterHelper.ifSeemsToBeLiability(grpCode))
                    { DrCr = "C"; _defaultDCType = "C"; }
                }
            }
        }
        /// <summary>
        /// Builds the state-code label from SelectedState. The state name maps to a master code,
        /// and that code maps to its TIN digits, giving for example "( Code : 27 )". A blank state
        /// or a name missing from the state master clears the label.
        /// </summary>
        void UpdateStateCode()
        {
            if (!string.IsNullOrWhiteSpace(SelectedState))
            {
                long stCode = MasterHelper.masterName2CodeIfExist(SelectedState, (int)EnumHelper.StockMaster.State);
                if (stCode > 0)
                {
                    string tinDigit = MasterHelper.stateCode2TinDigit(stCode);
                    StateCode = "( Code : " + tinDigit + " )";
                }
                else StateCode = "";
            }
            else StateCode = "";
        }

        /// <summary>
        /// Text fields start as "" rather than null, so bindings and string checks elsewhere never
        /// see null.
        /// </summary>
        string station = "";
        public string Station { get => station; set => SetProperty(ref station, value); }
        string transport = "";
        public string Transport { get => transport; set => SetProperty(ref transport, value); }
        string pinCode = "";
        public string PinCode { get => pinCode; set => SetProperty(ref pinCode, value); }
        string distance = "";
        public string Distance { get => distance; set => SetProperty(ref distance, value); }
        string accountNo = "";
        public string AccountNo { get => accountNo; set => SetProperty(ref accountNo, value); }
        string bankName = "";
        public string BankName { get => bankName; set => SetProperty(ref bankName, value); }
        string iFSCCode = "";
        public string IFSCCode { get => iFSCCode; set => SetProperty(ref iFSCCode, value); }
        string swiftCode = "";
        public string SwiftCode { get => swiftCode; set => SetProperty(ref swiftCode, value); }
        string fssaiNo = "";
        public string FSSAILicNo { get => fssaiNo; set => SetProperty(ref fssaiNo, value); }
        string udyamNo = "";
        public string UdyamNo { get => udyamNo; set => SetProperty(ref udyamNo, value); }
        string ward = "";
        public string Ward { get => ward; set => SetProperty(ref ward, value); }
        string cstNo = "";
        public string CSTNo { get => cstNo; set => SetProperty(ref cstNo, value); }
        string _lstNo = "";
        /// <summary>
        /// Unlike the SetProperty-based properties, these setters assign and raise change
        /// notification on every write, even when the value is the same.
        /// </summary>
        public string LSTNo { get => _lstNo; set { _lstNo = value; OnPropertyChanged(); } }
        string _tinNo = "";
        public string TIN { get => _tinNo; set { _tinNo = value; OnPropertyChanged(); } }
        string _telNo = "";
        public string TelNo { get => _telNo; set { _telNo = value; OnPropertyChanged(); } }
        string _fax = "";
        public string Fax { get => _fax; set { _fax = value; OnPropertyChanged(); } }
        string ieCode = "";
        public string IECode { get => ieCode; set => SetProperty(ref ieCode, value); }
        string dlNo1 = "";
        public string DLNo1 { get => dlNo1; set => SetProperty(ref dlNo1, value); }
        string dlNo2 = "";
        public string DLNo2 { get => dlNo2; set => SetProperty(ref dlNo2, value); }
        string bdepId = "";
        public string BdepId
        {
            get => bdepId;
            set => SetProperty(ref bdepId, value);
        }
        string drInterestRate = "";
        /// <summary>
        /// InterestReceivable is stored in drInterestRate, and InterestPayable in crInterestRate.
        /// </summary>
        public string InterestReceivable { get => drInterestRate; set => SetProperty(ref drInterestRate, value); }
        string crInterestRate = "";
        public string InterestPayable { get => crInterestRate; set => SetProperty(ref crInterestRate, value); }
        string priceLevelSale = "";
        public string PriceCategorySale { get => priceLevelSale; set => SetProperty(ref priceLevelSale, value); }
        string priceLevelPurc = "";
        public string PriceCategoryPurc { get => priceLevelPurc; set => SetProperty(ref priceLevelPurc, value); }

        // MSME Properties
        string selectedMsmeType = "";
        /// <summary>
        /// Reruns the visibility pass only when the value actually changes, so picking Micro, Small
        /// or Medium reveals the Udyam field straight away.
        /// </summary>
        public string SelectedMSMEType 
        { 
            get => selectedMsmeType; 
            set
            {
                if (SetProperty(ref selectedMsmeType, value))
                {
                    UpdateControlsVisibility();
                }
            }
        }

        string defaultSaleType = "";
        public string DefaultSaleTypeName { get => defaultSaleType; set => SetProperty(ref defaultSaleType, value); }
        bool defaultSaleTypeEnabled = false;
        /// <summary>
        /// Turning the default sale type off clears the chosen name and unfreezes it. Turning it on
        /// leaves both as they are.
        /// </summary>
        public bool DefaultSaleTypeEnabled
        {
            get => defaultSaleTypeEnabled;
            set
            {
                if (SetProperty(ref defaultSaleTypeEnabled, value))
                {
                    if (!value)
                    {
                        DefaultSaleTypeName = "";
                        FreezeSaleType = false;
                    }
                }
            }
        }
        bool freezeSaleType = false;
        public bool FreezeSaleType { get => freezeSaleType; set => SetProperty(ref freezeSaleType, value); }
        bool isDefaultSaleTypeVisible = false;
        public bool IsDefaultSaleTypeVisible { get => isDefaultSaleTypeVisible; set => SetProperty(ref isDefaultSaleTypeVisible, value); }

        string defaultPurcType = "";
        public string DefaultPurcTypeName { get => defaultPurcType; set => SetProperty(ref defaultPurcType, value); }
        bool defaultPurcTypeEnabled = false;
        /// <summary>
        /// Mirrors DefaultSaleTypeEnabled for purchases: disabling it clears the name and the
        /// freeze flag.
        /// </summary>
        public bool DefaultPurcTypeEnabled
        {
            get => defaultPurcTypeEnabled;
            set
            {
                if (SetProperty(ref defaultPurcTypeEnabled, value))
                {
                    if (!value)
                    {
                        DefaultPurcTypeName = "";
                        FreezePurcType = false;
                    }
                }
            }
        }
        bool freezePurcType = false;
        public bool FreezePurcType { get => freezePurcType; set => SetProperty(ref freezePurcType, value); }
        bool isDefaultPurcTypeVisible = false;
        public bool IsDefaultPurcTypeVisible { get => isDefaultPurcTypeVisible; set => SetProperty(ref isDefaultPurcTypeVisible, value); }

        string whatsapp = "";
        public string Whatsapp { get => whatsapp; set => SetProperty(ref whatsapp, value); }

        /// <summary>
        /// Fills Whatsapp from Mobile only when Mobile has text and Whatsapp is empty. Only the
        /// country branch shown below does anything; other countries leave Whatsapp untouched.
        /// </summary>
        public void autoFillWhatsAppFromMobile()
        {
            if (!string.IsNullOrWhiteSpace(Mobile) && string.IsNullOrWhiteSpace(Whatsapp))
            {
                long countryCode = CommonFnc.countryName2Code(SelectedCountry);
                if (countryCode == 1) // India
                {
                    // Example: "+91 98765 43210, 080-1234" becomes "919876543210,080-1234". The
                    // comma is the first separator present, so the first part, "919876543210", is
                    // taken because it has at least 10 characters.
                    string m = Mobile.Replace("+", "").Replace(" ", "");
                    // If there are separators like comma or semicolon, pick the first part
                    string[] separators = new[] { ",", ";", "-", "/" };
                    // Only the first separator found in this order is used. If none of its parts
                    // reach 10 characters, m stays the whole joined string.
                    foreach (var sep in separators)
                    {
                        if (m.Contains(sep))
                        {
                            var parts = m.Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var p in parts)
                            {
                                if (p.Length >= 10)
                                {
                                    m = p;
                                    break;
                                }
                            }
                            break;
                        }
                    }

                    // Strip international code or leading zero if present before taking the last 10 digits
                    if (m.Length > 10)
                    {
                        // Only one prefix is removed. The 12-character "919876543210" becomes
                        // "9876543210", and "09876543210" loses its leading zero.
                        if (m.StartsWith("91")) m = m.Substring(2);
                        else if (m.StartsWith("0")) m = m.Substring(1);
                    }

                    if (m.Length >= 10)
                    {
                        // Shorter results leave Whatsapp blank. The stored form is always "91"
                        // followed by the last ten digits, for example "919876543210".
                        string last10 = m.Substring(m.Length - 10);
                        // Check if last 10 are numeric
                        if (long.TryParse(last10, out _))
                        {
                            Whatsapp = "91" + last10;
                        }
                    }
                }
            }
        }

        string selectedDealerType = "";
        /// <summary>
        /// The filling-frequency field is recomputed on every assignment, because the SetProperty
        /// result is not checked. "Registered" and "Composition" show it regardless of case.
        /// </summary>
        public string SelectedDealerType
        {
            get => selectedDealerType;
            set
            {
                SetProperty(ref selectedDealerType, value);
                IsFillingFreqVisible = string.Equals(value, "Registered", StringComparison.OrdinalIgnoreCase) ||
                                       string.Equals(value, "Composition", StringComparison.OrdinalIgnoreCase);
            }
        }
        string selectedFillingFreq = "";
        public string SelectedFillingFreq { get => selectedFillingFreq; set => SetProperty(ref selectedFillingFreq, value); }

        bool isDLNoVisible = false;
        public bool IsDLNoVisible { get => isDLNoVisible; set => SetProperty(ref isDLNoVisible, value); }
        bool isMSMEVisible = false;
        public bool IsMSMEVisible { get => isMSMEVisible; set => SetProperty(ref isMSMEVisible, value); }
        bool isUdyamVisible = false;
        public bool IsUdyamVisible { get => isUdyamVisible; set => SetProperty(ref isUdyamVisible, value); }
        bool isCSTVisible = false;
        public bool IsCSTVisible { get => isCSTVisible; set => SetProperty(ref isCSTVisible, value); }
        bool isLSTVisible = false;
        public bool IsLSTVisible { get => isLSTVisible; set => SetProperty(ref isLSTVisible, value); }
        bool isIECodeVisible = false;
        public bool IsIECodeVisible { get => isIECodeVisible; set => SetProperty(ref isIECodeVisible, value); }

        bool isFSSAIVisible = false;
        public bool IsFSSAIVisible { get => isFSSAIVisible; set => SetProperty(ref isFSSAIVisible, value); }
        /// <summary>
        /// The bank detail flags start as true; the first visibility pass corrects them for the
        /// chosen group.
        /// </summary>
        bool _isAccNoVisible = true;
        public bool IsAccNoVisible { get => _isAccNoVisible; set => SetProperty(ref _isAccNoVisible, value); }
        bool _isBankNameVisible = true;
        public bool IsBankNameVisible { get => _isBankNameVisible; set => SetProperty(ref _isBankNameVisible, value); }
        bool _isIFSCVisible = true;
        public bool IsIFSCVisible { get => _isIFSCVisible; set => SetProperty(ref _isIFSCVisible, value); }
        bool _isSwiftCodeVisible = true;
        public bool IsSwiftCodeVisible { get => _isSwiftCodeVisible; set => SetProperty(ref _isSwiftCodeVisible, value); }

        // Cheque Printing
        bool _isChequePrintingVisible = false;
        public bool IsChequePrintingVisible { get => _isChequePrintingVisible; set => SetProperty(ref _isChequePrintingVisible, value); }
        bool _isChequeFormatVisible = false;
        public bool IsChequeFormatVisible { get => _isChequeFormatVisible; set => SetProperty(ref _isChequeFormatVisible, value); }
        bool _isChequePrintNameVisible = false;
        public bool IsChequePrintNameVisible { get => _isChequePrintNameVisible; set => SetProperty(ref _isChequePrintNameVisible, value); }

        /// <summary>
        /// The label and print name are filled in by the non-bank branch of
        /// UpdateControlsVisibility.
        /// </summary>
        string _chequePrintNameLabel = "Beneficiary/Chq. Print Name";
        public string ChequePrintNameLabel { get => _chequePrintNameLabel; set => SetProperty(ref _chequePrintNameLabel, value); }

        string _chequePrintName = "";
        public string ChequePrintName { get => _chequePrintName; set => SetProperty(ref _chequePrintName, value); }

        // E-Payment
        bool _isEPaymentVisible = false;
        public bool IsEPaymentVisible { get => _isEPaymentVisible; set => SetProperty(ref _isEPaymentVisible, value); }
        bool _enableEPayment = false;
        /// <summary>
        /// EnableEPayment holds the account's own choice, while IsEPaymentVisible only controls
        /// whether the option is offered.
        /// </summary>
        public bool EnableEPayment { get => _enableEPayment; set => SetProperty(ref _enableEPayment, value); }

        bool _isRegionVisible = false;
        public bool IsRegionVisible { get => _isRegionVisible; set => SetProperty(ref _isRegionVisible, value); }
        string _region = "";
        public string Region { get => _region; set => SetProperty(ref _region, value); }

        bool _isCountryVisible = true;
        public bool IsCountryVisible { get => _isCountryVisible; set => SetProperty(ref _isCountryVisible, value); }
        bool _isStateVisible = true;
        public bool IsStateVisible { get => _isStateVisible; set => SetProperty(ref _isStateVisible, value); }
        bool _isStateCodeVisible = true;
        public bool IsStateCodeVisible { get => _isStateCodeVisible; set => SetProperty(ref _isStateCodeVisible, value); }
        string _stateCode = "";
        public string StateCode { get => _stateCode; set => SetProperty(ref _stateCode, value); }

        string selectedBillByBill = "";
        /// <summary>
        /// Any change to the value clears _bbDetailsConfirmed, reruns the visibility pass so credit
        /// days follow it, and notifies the derived IsBillByBillChecked.
        /// </summary>
        public string SelectedBillByBill 
        { 
            get => selectedBillByBill; 
            set
            {
                if (SetProperty(ref selectedBillByBill, value))
                {
                    _bbDetailsConfirmed = false; // invalidate confirmation on any change
                    UpdateControlsVisibility();
                    OnPropertyChanged(nameof(IsBillByBillChecked));
                }
            }
        }

        bool isBillByBillVisible = false;
        public bool IsBillByBillVisible 
        { 
            get => isBillByBillVisible; 
            set => SetProperty(ref isBillByBillVisible, value);
        }
        bool isCreditDaysVisible = false;
        public bool IsCreditDaysVisible { get => isCreditDaysVisible; set => SetProperty(ref isCreditDaysVisible, value); }

        /// <summary>
        /// Checkbox adapter over the "Y"/"N" string. Reading treats "y" as checked; writing always
        /// stores upper-case "Y" or "N" through the setter above.
        /// </summary>
        public bool IsBillByBillChecked
        {
            get => string.Equals(SelectedBillByBill, "Y", StringComparison.OrdinalIgnoreCase);
            set => SelectedBillByBill = value ? "Y" : "N";
        }

        string branchwiseBalReq = "N";
        /// <summary>
        /// Starts as "N". Each real change also notifies IsBranchwiseBalReqChecked.
        /// </summary>
        public string BranchwiseBalReq
        {
            get => branchwiseBalReq;
            set { if (SetProperty(ref branchwiseBalReq, value)) OnPropertyChanged(nameof(IsBranchwiseBalReqChecked)); }
        }
        public bool IsBranchwiseBalReqChecked
        {
            get => string.Equals(BranchwiseBalReq, "Y", StringComparison.OrdinalIgnoreCase);
            // validateBranchwiseBalReq runs only when the checkbox really changes the value, and
            // only after the new value has been stored.
            set { var v = value ? "Y" : "N"; if (BranchwiseBalReq != v) { BranchwiseBalReq = v; validateBranchwiseBalReq(); } }
        }
        bool isBranchwiseBalReqVisible = false;
        public bool IsBranchwiseBalReqVisible { get => isBranchwiseBalReqVisible; set => SetProperty(ref isBranchwiseBalReqVisible, value); }
        string creditDaysSale = "";
        public string CreditDaysSale { get => creditDaysSale; set => SetProperty(ref creditDaysSale, value); }
        string creditDaysPurc = "";
        public string CreditDaysPurc { get => creditDaysPurc; set => SetProperty(ref creditDaysPurc, value); }

        bool isInterestRateVisible = false;
        public bool IsInterestRateVisible { get => isInterestRateVisible; set => SetProperty(ref isInterestRateVisible, value); }

        bool isPriceCategoryVisible = false;
        public bool IsPriceCategoryVisible
        {
            get => isPriceCategoryVisible;
            set => SetProperty(ref isPriceCategoryVisible, value);
        }
        bool isPriceLevelVisible = false;
        public bool IsPriceLevelVisible
        {
            get => isPriceLevelVisible;
            set => SetProperty(ref isPriceLevelVisible, value);
        }
        bool isPricePurcLevelVisible = false;
        public bool IsPricePurcLevelVisible
        {
            get => isPricePurcLevelVisible;
            set => SetProperty(ref isPricePurcLevelVisible, value);
        }
        bool isDefaultSaleTypePopupOpen;
        public bool IsDefaultSaleTypePopupOpen
        {
            get => isDefaultSaleTypePopupOpen;
            set => SetProperty(ref isDefaultSaleTypePopupOpen, value);
        }
        bool isDefaultPurcTypePopupOpen;
        public bool IsDefaultPurcTypePopupOpen
        {
            get => isDefaultPurcTypePopupOpen;
            set => SetProperty(ref isDefaultPurcTypePopupOpen, value);
        }

        string _categoryLabel = "Category";
        public string CategoryLabel { get => _categoryLabel; set => SetProperty(ref _categoryLabel, value); }

        /// <summary>
        /// Reads the setting once when the view model is created; each UpdateControlsVisibility
        /// pass reads it again.
        /// </summary>
        bool _isCategoryVisible = CompSettings.MaintainAccCategory;
        public bool IsCategoryVisible { get => _isCategoryVisible; set => SetProperty(ref _isCategoryVisible, value); }

        bool _isAddressInfoEnabled = true;
        public bool IsAddressInfoEnabled
        {
            get => _isAddressInfoEnabled;
            set => SetProperty(ref _isAddressInfoEnabled, value);
        }

        bool _isLedgerTypeVisible = false;
        public bool IsLedgerTypeVisible
        {
            get => _isLedgerTypeVisible;
            // Both this setter and IsSubLedger refresh the ledger name, so it is visible only
            // while both are true.
            set { if (SetProperty(ref _isLedgerTypeVisible, value)) UpdateLedgerNameVisibility(); }
        }

        bool _isLedgerTypeEnabled = true;
        public bool IsLedgerTypeEnabled
        {
            get => _isLedgerTypeEnabled;
            // Notifies on every write, even when the value is unchanged.
            set { _isLedgerTypeEnabled = value; OnPropertyChanged(); }
        }

        string selectedLedgerType = "";
        public string SelectedLedgerType
        {
            get => selectedLedgerType;
            // IsSubLedger is true only when the chosen text matches the sub-ledger head's type
            // string. Every real change then reruns the visibility pass.
            set { if (SetProperty(ref selectedLedgerType, value)) { IsSubLedger = (value == MasterHelper.getLedgerTypeStr((int)EnumHelper.AccountHeadIds.SubLedgerAcHeadId)); UpdateControlsVisibility(); } }
        }

        bool isSubLedger = false;
        public bool IsSubLedger
        {
            get => isSubLedger;
            set { if (SetProperty(ref isSubLedger, value)) UpdateLedgerNameVisibility(); }
        }

        bool _isLedgerNameVisible = false;
        public bool IsLedgerNameVisible
        {
            get => _isLedgerNameVisible;
            set => SetProperty(ref _isLedgerNameVisible, value);
        }

        bool _isTypeOfDealerVisible = false;
        public bool IsTypeOfDealerVisible
        {
            get => _isTypeOfDealerVisible;
            set => SetProperty(ref _isTypeOfDealerVisible, value);
        }
        bool _isFillingFreqVisible = false;
        public bool IsFillingFreqVisible
        {
            get => _isFillingFreqVisible;
            set => SetProperty(ref _isFillingFreqVisible, value);
        }

        /// <summary>
        /// Read-only view of _mode, the NEW/update state tested throughout the visibility pass.
        /// </summary>
        public int Mode { get => _mode; }

        void UpdateLedgerNameVisibility()
        {
            IsLedgerNameVisible = IsLedgerTypeVisible && IsSubLedger;
        }

        string selectedLedgerName = "";
        public string SelectedLedgerName
        {
            get => selectedLedgerName;
            set => SetProperty(ref selectedLedgerName, value);
        }

        /// <summary>
        /// Opening balance stays text. The Dr/Cr default treats a blank or zero value here as no
        /// balance.
        /// </summary>
        string opBal = "";
        public string OpBal
        {
            get => opBal;
            set => SetProperty(ref opBal, value);
        }

        /// <summary>
        /// Holds "D" or "C" when defaulted. The visibility pass fills it only while it is blank.
        /// </summary>
        string drCr = "";
        public string DrCr
        {
            get => drCr;
            set => SetProperty(ref drCr, value);
        }

        string brokerName = "";
        public string BrokerName 
        { 
            get => brokerName; 
            set => SetProperty(ref brokerName, value);
        }

        bool brokerSpecifyDefault;
        public bool BrokerSpecifyDefault
        {
            get => brokerSpecifyDefault;
            set => SetProperty(ref brokerSpecifyDefault, value);
        }

        bool brokerFreeze;
        public bool BrokerFreeze
        {
            get => brokerFreeze;
            set => SetProperty(ref brokerFreeze, value);
        }

        bool brokerSpecifyComm;
        public bool BrokerSpecifyComm 
        { 
            get => brokerSpecifyComm; 
            set => SetProperty(ref brokerSpecifyComm, value);
        }

        string brokerMode = "";
        public string BrokerMode 
        { 
            get => brokerMode; 
            set => SetProperty(ref brokerMode, value);
        }
        
        string brokerComm = "";
        public string BrokerComm 
        { 
            get => brokerComm; 
            set => SetProperty(ref brokerComm, value);
        }

        bool brokerFreezeComm;
        public bool BrokerFreezeComm 
        { 
            get => brokerFreezeComm; 
            set => SetProperty(ref brokerFreezeComm, value);
        }

        bool _costCenterApplicable = false;
        public bool CostCenterApplicable
        {
            get => _costCenterApplicable;
            set => SetProperty(ref _costCenterApplicable, value);
        }

        /// <summary>
        /// Events the view can subscribe to for opening dialogs. Cost-centre info carries two
        /// lists, and GSTIN validation carries two integers and a Microsoft.VisualBasic Collection.
        /// </summary>
        public event Action<List<string>, List<object>> RequestShowCostCentreInfo;
        public event Action RequestShowBrokerDetails;
        public event Action RequestShowNotes;
        public event Action RequestShowScheduleIIITagging;
        public event Action RequestShowBBDetails;
        public event Action<int, int, Collection> RequestOpenGSTINValidation;
    }
}
