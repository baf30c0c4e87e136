/*
 * Drives one WPF configuration dialog that shows one at a time any of the 21 sections named in
 * ConfigSettingsFormType. The constructors build the header, the dropdown lists and the commands.
 * SetFormType then picks the visible section, sets the title and copies stored values out of
 * CompSettings. Saving writes the CostCentres or BillReferenceGroup values back into CompSettings
 * and persists them through CompanyService; other sections either just raise SettingsSaved or
 * reach that save without writing anything first. The price-change section travels as a
 * setting-number-to-bool dictionary, read by populateTogglesFromDictionary and rebuilt by
 * convertTogglesToDictionary for RequestClose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;
using Controller.Services;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;
using Domain.Entities;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Holds the fields of every section at once. After SetFormType has run, only the Show flag
    /// matching FormType is true, so the view can bind each section's visibility to its flag while
    /// all other fields keep their values. Listeners learn the outcome through the RequestClose and
    /// SettingsSaved events, not through a return value.
    /// </summary>
    public class ConfigSettingsPopupViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Determines which type of config form to display
        /// </summary>
        public enum ConfigSettingsFormType
        {
            /// <summary>
            /// Every member has a case in UpdateTitleText and UpdateVisibility. A new member
            /// without those cases would get the generic title from the default branch and no
            /// visible section, because UpdateVisibility has no default. In SaveSettings it would
            /// fall through to the database save.
            /// </summary>
            CostCentres,
            MultipleAccountAliases,
            MultipleItemAliases,
            AlternateUnitOfItems,
            MultipleGodownInventory,
            QuotationProcessing,
            OrderProcessing,
            SalePurchaseChallan,
            MrpWiseDetails,
            FreeQuantityInVoucher,
            CalculateItemSalePrice,
            UpdateItemPriceFromVoucher,
            AccountingInPureInvVouchers,
            BillReferenceGroup,
            PriceChangeConfig,
            PrintingOfDocuments,
            ShowLastTransactions,
            CreditLimitOptions,
            PrintingOptionsForPartyDetails,
            PrintQuotationOrderChallanNo,
            PrintBillSundryDetails
        }

        /// <summary>
        /// Backing field for FormType. The four switches in UpdateTitleText, UpdateVisibility,
        /// SaveSettings and LoadData all read this field directly. Set it through FormType or
        /// SetFormType so that they stay in step.
        /// </summary>
        private ConfigSettingsFormType _formType;
        /// <summary>
        /// Header model built in the parameterless constructor. ConfigureForPopupMode and
        /// UpdateTitleText edit it in place, and SetCustomTitle can overwrite its title afterwards.
        /// </summary>
        private TopBarMenuMasterViewModel _topMenu;
        /// <summary>
        /// Set only through IsPopupMode. The constructor reads its own isPopupMode parameter, not
        /// this field, to decide whether to strip the header icons.
        /// </summary>
        private bool _isPopupMode;
        /// <summary>
        /// Becomes true when populateTogglesFromDictionary receives a non-empty dictionary. The
        /// constructor reads it together with _mode before it calls initializeDefaults.
        /// </summary>
        private bool _isPopupSet =false;

        /// <summary>
        /// Only the constructor reads this, to decide on initializeDefaults. Any value other than 1
        /// skips that call.
        /// </summary>
        private int _mode = 0; // 0 for Add, 1 for Edit


        /// <summary>
        /// Changing this after construction only raises PropertyChanged. The header icons are
        /// stripped once, in the constructor, and are not restored if this is later set to false.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set => SetProperty(ref _isPopupMode, value);
        }
        /// <summary>
        /// Builds everything that does not depend on the section: the header, the dropdown lists
        /// and the commands. It leaves _formType at its default and every Show flag false. A view
        /// model made only this way shows no section and holds no loaded values until SetFormType
        /// is called.
        /// </summary>
        public ConfigSettingsPopupViewModel()
        {
            // The icons are loaded here for every instance. ConfigureForPopupMode nulls them again
            // afterwards when the dialog runs as a popup.
            _topMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Configuration Settings",
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png")
            };
            // The header's back button and the BackCommand property below both end in
            // OnBackClicked, so either one closes the dialog with the same unsaved result.
            _topMenu.BackCommand = new RelayCommand(_ => OnBackClicked());

            // Must run before anything calls the name/code helpers. LoadData indexes
            // OrderPricePickOptions and OrderChallanPricePickOptions, and the other constructor
            // reaches LoadData only after this constructor has finished, so the lists exist by
            // then.
            InitializeDropdownOptions();

            // Every command gets a can-execute that returns true, so the view model never disables
            // the buttons bound to them. Each section's Ok button has its own command because the
            // sections hand back different results through RequestClose.
            OkCommand = new RelayCommand(_ => OnOkClicked(), _ => true);
            BackCommand = new RelayCommand(_ => OnBackClicked(), _ => true);
            SaveCommand = new RelayCommand(_ => OnSaveClicked(), _ => true);
            PriceChangeConfigOkCommand = new RelayCommand(_ => OnPriceChangeConfigOkClicked(), _ => true);
            PrintingOfDocumentsOkCommand = new RelayCommand(_ => OnPrintingOfDocumentsOkClicked(), _ => true);
            ShowLastTransactionsOkCommand = new RelayCommand(_ => OnShowLastTransactionsOkClicked(), _ => true);
            CreditLimitOptionsOkCommand = new RelayCommand(_ => OnCreditLimitOptionsOkClicked(), _ => true);
            PrintingOptionsForPartyDetailsOkCommand = new RelayCommand(_ => OnPrintingOptionsForPartyDetailsOkClicked(), _ => true);
            PrintQuotationOrderChallanNoOkCommand = new RelayCommand(_ => OnPrintQuotationOrderChallanNoOkClicked(), _ => true);
            PrintBillSundryDetailsOkCommand = new RelayCommand(_ => OnPrintBillSundryDetailsOkClicked(), _ => true);
        }


        /// <summary>
        /// Chains to the parameterless constructor first, so the header, lists and commands exist
        /// before the section-specific steps run. mode follows the 0 = Add, 1 = Edit convention of
        /// _mode, and isPopupMode strips the header icons.
        /// </summary>
        public ConfigSettingsPopupViewModel(ConfigSettingsFormType formType, bool isPopupMode = false, int mode = 0) : this()
        {
            _mode = mode; // 0 for Add, 1 for Edit
            IsPopupMode = isPopupMode;

            if (isPopupMode)
            {
                // Runs after the chained constructor has loaded the icons, which is what lets it
                // clear them.
                ConfigureForPopupMode();
            }

            // SetFormType loads the CompSettings values for the section first. The Edit-mode check
            // that follows can then call initializeDefaults, which resets only the price-change,
            // reprint and Ctrl+H toggles, so the loaded section values stay intact. Example: mode
            // 1 with no dictionary applied yet calls initializeDefaults, while mode 0 never does.
            SetFormType(formType);

            //if one case we should set default values
            //that case is when form is opened
            //1.  from edit voucher form
            //2. after that again when we open same form from Add voucher form
            //3. then we should set default values, but when we will paste the copied settings from one to other forms, then that setting will override the default values
            //4. but when we open from Edit voucher form at that time, we keep ths IsPopupSet=false 
            //5. that will make sure that we don't overwrite when it is add mode and we want to paste the copied settings from other form
            //6. and make sure of this that IsPopupSet is reset to false if the mode changes from Edit to Add
            //7. that will update the _isPopupSet after resetting the mode

            if (_mode == 1 && !_isPopupSet)
                initializeDefaults();
        }

        // Configure UI specifically for popup (hide header elements)
        private void ConfigureForPopupMode()
        {
            // Nulls the three image sources that the parameterless constructor set, so the popup
            // header carries none of them. BackCommand itself stays wired to OnBackClicked.
            _topMenu.BackCommandSource = null;
            _topMenu.StarSource = null;
            _topMenu.SettingSource = null;
        }

        /// <summary>
        /// Sets all 22 DisallowPriceChange flags to false, plus AllowReprintingOfDocuments and
        /// ShowTransactionsWithCtrlH. The ShowPriceChange flags are left as they are, so the
        /// visible rows do not change here.
        /// </summary>
        private void initializeDefaults()
        {
            DisallowPriceChangeSales = false;
            DisallowPriceChangePurchase = false;
            DisallowPriceChangeReceipt = false;
            DisallowPriceChangePayment = false;
            DisallowPriceChangeJournal = false;
            DisallowPriceChangeContra = false;
            DisallowPriceChangeDrNote = false;
            DisallowPriceChangeCrNote = false;
            DisallowPriceChangePurchaseReturn = false;
            DisallowPriceChangeStockTransfer = false;
            DisallowPriceChangeMatIssuedToParty = false;
            DisallowPriceChangeMatRcvdFromParty = false;
            DisallowPriceChangeStockJournal = false;
            DisallowPriceChangePhysicalStock = false;
            DisallowPriceChangeSaleReturn = false;
            DisallowPriceChangeProduction = false;
            DisallowPriceChangeSaleOrder = false;
            DisallowPriceChangePurchaseOrder = false;
            DisallowPriceChangeUnassemble = false;
            DisallowPriceChangeSaleQuotation = false;
            DisallowPriceChangePurchaseQuotation = false;
            DisallowPriceChangePurchaseIndent = false;
            AllowReprintingOfDocuments = false; // showChangePrintOption
            ShowTransactionsWithCtrlH = false;// showLastTransactions
        }

        // ========== APPBAR ==========
        public TopBarMenuMasterViewModel TopMenu
        {
            // Replacing TopMenu swaps the whole header object. UpdateTitleText and SetCustomTitle
            // write to whichever object is current at the time of the call.
            get => _topMenu;
            set => SetProperty(ref _topMenu, value);
        }

        public ConfigSettingsFormType FormType
        {
            get => _formType;
            set
            {
                // SetProperty returns false for an equal value, so re-assigning the current type
                // raises nothing and leaves the Show flags alone. Assigning FormType by itself
                // also leaves the title and the loaded values unchanged; SetFormType covers those.
                if (SetProperty(ref _formType, value))
                {
                    UpdateVisibility();
                }
            }
        }

        /// <summary>
        /// Public entry point for switching sections. It sets FormType, then the Show flags, then
        /// the title, then the section's stored values, in that order. LoadData switches on
        /// _formType, so FormType has to be assigned first. Calling it again for another section
        /// reloads from CompSettings and overwrites the title, including one set by SetCustomTitle.
        /// </summary>
        public void SetFormType(ConfigSettingsFormType formType)
        {
            FormType = formType;
            // CostCentres is the field's default, so the setter sees no change for it; the sections are set here too.
            UpdateVisibility();
            // Runs after the visibility update so the title matches the section now shown. It
            // replaces any earlier custom title.
            UpdateTitleText();
            // Load existing data from database
            LoadData();
        }

        /// <summary>
        /// Writes the header title directly. Call it after SetFormType, because the UpdateTitleText
        /// step inside SetFormType would otherwise replace it.
        /// </summary>
        public void SetCustomTitle(string title)
        {
            TopMenu.TitleText = title;
        }

        // ========== SALES QUOTATION PROPERTY ==========
        private bool _isSalesQuotation;
        public bool IsSalesQuotation
        {
            get => _isSalesQuotation;
            set => SetProperty(ref _isSalesQuotation, value);
        }

        // ========== TITLE UPDATE ==========
        private void UpdateTitleText()
        {
            // Maps each section to its header text. Example: PriceChangeConfig gives "Allowed
            // Price Change Configuration".
            switch (_formType)
            {
                case ConfigSettingsFormType.CostCentres:
                    TopMenu.TitleText = "Options for Cost Centre";
                    break;
                case ConfigSettingsFormType.MultipleAccountAliases:
                    TopMenu.TitleText = "Multiple Account Alias Configurations";
                    break;
                case ConfigSettingsFormType.MultipleItemAliases:
                    TopMenu.TitleText = "Multiple Item Alias Configurations";
                    break;
                case ConfigSettingsFormType.AlternateUnitOfItems:
                    TopMenu.TitleText = "Alternate Unit of Item Configuration";
                    break;
                case ConfigSettingsFormType.MultipleGodownInventory:
                    TopMenu.TitleText = "Multiple Godown Inventory Configuration";
                    break;
                case ConfigSettingsFormType.QuotationProcessing:
                    TopMenu.TitleText = "Quotation Processing Configuration";
                    break;
                case ConfigSettingsFormType.OrderProcessing:
                    TopMenu.TitleText = "Order Processing Configuration";
                    break;
                case ConfigSettingsFormType.SalePurchaseChallan:
                    TopMenu.TitleText = "Sale/Purchase Challan Configuration";
                    break;
                case ConfigSettingsFormType.MrpWiseDetails:
                    TopMenu.TitleText = "MRP wise Details Configuration";
                    break;
                case ConfigSettingsFormType.FreeQuantityInVoucher:
                    TopMenu.TitleText = "Free Quantity in Voucher Configuration";
                    break;
                case ConfigSettingsFormType.CalculateItemSalePrice:
                    TopMenu.TitleText = "Calculate Item Sale Price Configuration";
                    break;
                case ConfigSettingsFormType.UpdateItemPriceFromVoucher:
                    TopMenu.TitleText = "Update Item Price from Voucher Configuration";
                    break;
                case ConfigSettingsFormType.AccountingInPureInvVouchers:
                    TopMenu.TitleText = "Accounting in Pure Inventory Vouchers Configuration";
                    break;
                case ConfigSettingsFormType.BillReferenceGroup:
                    TopMenu.TitleText = "Bill Reference Group Configuration";
                    break;
                case ConfigSettingsFormType.PriceChangeConfig:
                    TopMenu.TitleText = "Allowed Price Change Configuration";
                    break;
                case ConfigSettingsFormType.PrintingOfDocuments:
                    TopMenu.TitleText = "Printing of Documents";
                    break;
                case ConfigSettingsFormType.ShowLastTransactions:
                    TopMenu.TitleText = "Option for Show Last Transactions";
                    break;
                case ConfigSettingsFormType.CreditLimitOptions:
                    TopMenu.TitleText = "Options for Credit Limit";
                    break;
                case ConfigSettingsFormType.PrintingOptionsForPartyDetails:
                    TopMenu.TitleText = "Printing Options for Party Details";
                    break;
                case ConfigSettingsFormType.PrintQuotationOrderChallanNo:
                    TopMenu.TitleText = "Print Quotation/Order/Challan No.";
                    break;
                case ConfigSettingsFormType.PrintBillSundryDetails:
                    TopMenu.TitleText = "Print Bill Sundry Details";
                    break;
                // Reached only by a value outside the declared members, such as a cast integer,
                // since every member has its own case.
                default:
                    TopMenu.TitleText = "Configuration Settings";
                    break;
            }
        }


        /// <summary>
        /// First clears all 21 Show flags, then raises the one for _formType, so moving from one
        /// section to another hides the old one. When the section stays the same, its flag goes
        /// false and then true again, which raises two PropertyChanged notifications. Example:
        /// switching from CostCentres to BillReferenceGroup ends with only ShowBillReferenceGroup
        /// true.
        /// </summary>
        private void UpdateVisibility()
        {
            ShowCostCentres = false;
            ShowMultipleAccountAliases = false;
            ShowMultipleItemAliases = false;
            ShowAlternateUnitOfItems = false;
            ShowMultipleGodownInventory = false;
            ShowQuotationProcessing = false;
            ShowOrderProcessing = false;
            ShowSalePurchaseChallan = false;
            ShowMrpWiseDetails = false;
            ShowFreeQuantityInVoucher = false;
            ShowCalculateItemSalePrice = false;
            ShowUpdateItemPriceFromVoucher = false;
            ShowAccountingInPureInvVouchers = false;
            ShowBillReferenceGroup = false;
            ShowPriceChangeConfig = false;
            ShowPrintingOfDocuments = false;
            ShowShowLastTransactions = false;
            ShowCreditLimitOptions = false;
            ShowPrintingOptionsForPartyDetails = false;
            ShowPrintQuotationOrderChallanNo = false;
            ShowPrintBillSundryDetails = false;

            // Every member has a case, so after this switch exactly one Show flag is true. A value
            // outside the enum leaves all 21 false.
            switch (_formType)
            {
                case ConfigSettingsFormType.CostCentres:
                    ShowCostCentres = true; break;
                case ConfigSettingsFormType.MultipleAccountAliases:
                    ShowMultipleAccountAliases = true; break;
                case ConfigSettingsFormType.MultipleItemAliases:
                    ShowMultipleItemAliases = true; break;
                case ConfigSettingsFormType.AlternateUnitOfItems:
                    ShowAlternateUnitOfItems = true; break;
                case ConfigSettingsFormType.MultipleGodownInventory:
                    ShowMultipleGodownInventory = true; break;
                case ConfigSettingsFormType.QuotationProcessing:
                    ShowQuotationProcessing = true; break;
                case ConfigSettingsFormType.OrderProcessing:
                    ShowOrderProcessing = true; break;
                case ConfigSettingsFormType.SalePurchaseChallan:
                    ShowSalePurchaseChallan = true; break;
                case ConfigSettingsFormType.MrpWiseDetails:
                    ShowMrpWiseDetails = true; break;
                case ConfigSettingsFormType.FreeQuantityInVoucher:
                    ShowFreeQuantityInVoucher = true; break;
                case ConfigSettingsFormType.CalculateItemSalePrice:
                    ShowCalculateItemSalePrice = true; break;
                case ConfigSettingsFormType.UpdateItemPriceFromVoucher:
                    ShowUpdateItemPriceFromVoucher = true; break;
                case ConfigSettingsFormType.AccountingInPureInvVouchers:
                    ShowAccountingInPureInvVouchers = true; break;
                case ConfigSettingsFormType.BillReferenceGroup:
                    ShowBillReferenceGroup = true; break;
                case ConfigSettingsFormType.PriceChangeConfig:
                    ShowPriceChangeConfig = true; break;
                case ConfigSettingsFormType.PrintingOfDocuments:
                    ShowPrintingOfDocuments = true; break;
                case ConfigSettingsFormType.ShowLastTransactions:
                    ShowShowLastTransactions = true; break;
                case ConfigSettingsFormType.CreditLimitOptions:
                    ShowCreditLimitOptions = true; break;
                case ConfigSettingsFormType.PrintingOptionsForPartyDetails:
                    ShowPrintingOptionsForPartyDetails = true; break;
                case ConfigSettingsFormType.PrintQuotationOrderChallanNo:
                    ShowPrintQuotationOrderChallanNo = true; break;
                case ConfigSettingsFormType.PrintBillSundryDetails:
                    ShowPrintBillSundryDetails = true; break;
            }
        }

        // ========== VISIBILITY PROPERTIES ==========
        private bool _showCostCentres;
        /// <summary>
        /// Only UpdateVisibility writes the Show flags, and the view binds section visibility to
        /// them. They stay publicly settable, but a flag set by hand is overwritten the next time
        /// FormType changes or SetFormType runs.
        /// </summary>
        public bool ShowCostCentres { get => _showCostCentres; set => SetProperty(ref _showCostCentres, value); }

        private bool _showMultipleAccountAliases;
        public bool ShowMultipleAccountAliases { get => _showMultipleAccountAliases; set => SetProperty(ref _showMultipleAccountAliases, value); }

        private bool _showMultipleItemAliases;
        public bool ShowMultipleItemAliases { get => _showMultipleItemAliases; set => SetProperty(ref _showMultipleItemAliases, value); }

        private bool _showAlternateUnitOfItems;
        public bool ShowAlternateUnitOfItems { get => _showAlternateUnitOfItems; set => SetProperty(ref _showAlternateUnitOfItems, value); }

        private bool _showMultipleGodownInventory;
        public bool ShowMultipleGodownInventory { get => _showMultipleGodownInventory; set => SetProperty(ref _showMultipleGodownInventory, value); }

        private bool _showQuotationProcessing;
        public bool ShowQuotationProcessing { get => _showQuotationProcessing; set => SetProperty(ref _showQuotationProcessing, value); }

        private bool _showOrderProcessing;
        public bool ShowOrderProcessing { get => _showOrderProcessing; set => SetProperty(ref _showOrderProcessing, value); }

        private bool _showSalePurchaseChallan;
        public bool ShowSalePurchaseChallan { get => _showSalePurchaseChallan; set => SetProperty(ref _showSalePurchaseChallan, value); }

        private bool _showMrpWiseDetails;
        public bool ShowMrpWiseDetails { get => _showMrpWiseDetails; set => SetProperty(ref _showMrpWiseDetails, value); }

        private bool _showFreeQuantityInVoucher;
        public bool ShowFreeQuantityInVoucher { get => _showFreeQuantityInVoucher; set => SetProperty(ref _showFreeQuantityInVoucher, value); }

        private bool _showCalculateItemSalePrice;
        public bool ShowCalculateItemSalePrice { get => _showCalculateItemSalePrice; set => SetProperty(ref _showCalculateItemSalePrice, value); }

        private bool _showUpdateItemPriceFromVoucher;
        public bool ShowUpdateItemPriceFromVoucher { get => _showUpdateItemPriceFromVoucher; set => SetProperty(ref _showUpdateItemPriceFromVoucher, value); }

        private bool _showAccountingInPureInvVouchers;
        public bool ShowAccountingInPureInvVouchers { get => _showAccountingInPureInvVouchers; set => SetProperty(ref _showAccountingInPureInvVouchers, value); }

        private bool _showBillReferenceGroup;
        public bool ShowBillReferenceGroup { get => _showBillReferenceGroup; set => SetProperty(ref _showBillReferenceGroup, value); }

        private bool _showPriceChangeConfig;
        public bool ShowPriceChangeConfig { get => _showPriceChangeConfig; set => SetProperty(ref _showPriceChangeConfig, value); }

        private bool _showPrintingOfDocuments;
        public bool ShowPrintingOfDocuments { get => _showPrintingOfDocuments; set => SetProperty(ref _showPrintingOfDocuments, value); }

        private bool _showShowLastTransactions;
        public bool ShowShowLastTransactions { get => _showShowLastTransactions; set => SetProperty(ref _showShowLastTransactions, value); }

        private bool _showCreditLimitOptions;
        public bool ShowCreditLimitOptions { get => _showCreditLimitOptions; set => SetProperty(ref _showCreditLimitOptions, value); }

        private bool _showPrintingOptionsForPartyDetails;
        public bool ShowPrintingOptionsForPartyDetails { get => _showPrintingOptionsForPartyDetails; set => SetProperty(ref _showPrintingOptionsForPartyDetails, value); }

        private bool _showPrintQuotationOrderChallanNo;
        public bool ShowPrintQuotationOrderChallanNo { get => _showPrintQuotationOrderChallanNo; set => SetProperty(ref _showPrintQuotationOrderChallanNo, value); }

        private bool _showPrintBillSundryDetails;
        public bool ShowPrintBillSundryDetails { get => _showPrintBillSundryDetails; set => SetProperty(ref _showPrintBillSundryDetails, value); }

        // ========== COST CENTRE PROPERTIES ==========
        private bool _carryClosingBalNonRevenue;
        /// <summary>
        /// Cost centres and bill reference groups are the two sections whose values LoadData reads
        /// from CompSettings and SaveSettings writes back. Each of these four flags maps one-to-one
        /// to a CompSettings member, for example CarryClosingBalNonRevenue to CarryCCBalNonRev.
        /// </summary>
        public bool CarryClosingBalNonRevenue { get => _carryClosingBalNonRevenue; set => SetProperty(ref _carryClosingBalNonRevenue, value); }

        private bool _affectCostCentresNonAccVch;
        public bool AffectCostCentresNonAccVch { get => _affectCostCentresNonAccVch; set => SetProperty(ref _affectCostCentresNonAccVch, value); }

        private bool _ensureCompleteAmtAdj;
        public bool EnsureCompleteAmtAdj { get => _ensureCompleteAmtAdj; set => SetProperty(ref _ensureCompleteAmtAdj, value); }

        private bool _maintainAccWiseOpBal;
        public bool MaintainAccWiseOpBal { get => _maintainAccWiseOpBal; set => SetProperty(ref _maintainAccWiseOpBal, value); }

        // ========== MULTIPLE ACCOUNT ALIAS PROPERTIES ==========
        private bool _specifyDiffAddressMultiAlias;
        /// <summary>
        /// Neither multiple-alias flag is read from or written to CompSettings here. Saving the
        /// MultipleAccountAliases section goes straight to saveCompSettings without copying
        /// anything first.
        /// </summary>
        public bool SpecifyDiffAddressMultiAlias { get => _specifyDiffAddressMultiAlias; set => SetProperty(ref _specifyDiffAddressMultiAlias, value); }

        private bool _specifyDiffMrpQtyMultiAlias;
        public bool SpecifyDiffMrpQtyMultiAlias { get => _specifyDiffMrpQtyMultiAlias; set => SetProperty(ref _specifyDiffMrpQtyMultiAlias, value); }

        // ========== ALTERNATE UNITS PROPERTIES ==========
        private bool _hideAltUnitDetailsVch;
        /// <summary>
        /// LoadData does not load the alternate-unit values; they start from these initializers,
        /// with AllowAltQtyChangeVch on. Saving this section only raises SettingsSaved, and nothing
        /// in this class copies these values anywhere else.
        /// </summary>
        public bool HideAltUnitDetailsVch { get => _hideAltUnitDetailsVch; set => SetProperty(ref _hideAltUnitDetailsVch, value); }

        private bool _allowAltQtyChangeVch = true;
        public bool AllowAltQtyChangeVch { get => _allowAltQtyChangeVch; set => SetProperty(ref _allowAltQtyChangeVch, value); }

        private bool _inputConFactorVch;
        public bool InputConFactorVch { get => _inputConFactorVch; set => SetProperty(ref _inputConFactorVch, value); }

        // ========== MULTIPLE GODOWN PROPERTIES ==========
        private bool _warehouseAtItemLevel;
        /// <summary>
        /// Turning this on outside loading queues a warning. Turning it off, or assigning the value
        /// it already holds, shows nothing.
        /// </summary>
        public bool WarehouseAtItemLevel
        {
            get => _warehouseAtItemLevel;
            set
            {
                // Three conditions must all hold: the value changed, the new value is true, and
                // IsLoading is false. Example: false to true with IsLoading false warns. True to
                // true, true to false, or any change while IsLoading is true does not warn.
                if (SetProperty(ref _warehouseAtItemLevel, value) && value && !IsLoading)
                {
                    // BeginInvoke at Background priority queues the popup instead of showing it
                    // inside the setter. The binding update that triggered the change therefore
                    // finishes before the message appears. This relies on Application.Current
                    // being non-null, as it is in a running WPF application.
                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        PopupService.Instance.ShowWarning("Please Note !",
"This option can not be changed if any transaction exists " +
"with Warehouse specified at Item Level.");
                    }), DispatcherPriority.Background);
                }
            }
        }
        /// <summary>
        /// Plain flag that raises no notification, and nothing in this class sets it. Code that
        /// fills WarehouseAtItemLevel from stored data can set it true for that step to keep the
        /// warning from appearing, then set it back to false.
        /// </summary>
        public bool IsLoading { get; set; }

        // ========== QUOTATION PROCESSING PROPERTIES ==========
        private bool _autoCreateAdjQuotationRef = true;
        /// <summary>
        /// The quotation options are neither loaded from nor written to CompSettings here.
        /// AutoCreateAdjQuotationRef starts on, and WhilePickingQuotationPrice starts at the first
        /// entry of PricePickOptions.
        /// </summary>
        public bool AutoCreateAdjQuotationRef { get => _autoCreateAdjQuotationRef; set => SetProperty(ref _autoCreateAdjQuotationRef, value); }

        private bool _showPendingQuotationTillVchDate;
        public bool ShowPendingQuotationTillVchDate { get => _showPendingQuotationTillVchDate; set => SetProperty(ref _showPendingQuotationTillVchDate, value); }

        /// <summary>
        /// Stored as display text, not as a code. The initial text has to stay identical to
        /// PricePickOptions[0] for the two to match.
        /// </summary>
        private string _whilePickingQuotationPrice = "Automatic(Default)";
        public string WhilePickingQuotationPrice { get => _whilePickingQuotationPrice; set => SetProperty(ref _whilePickingQuotationPrice, value); }

        // ========== ORDER PROCESSING PROPERTIES ==========
        private bool _consolidateItemsFromOrders;
        /// <summary>
        /// For OrderProcessing, LoadData fills most order flags from CompSettings. Saving that
        /// section only raises SettingsSaved, so this class writes none of these changes back to
        /// CompSettings.
        /// </summary>
        public bool ConsolidateItemsFromOrders { get => _consolidateItemsFromOrders; set => SetProperty(ref _consolidateItemsFromOrders, value); }

        private bool _restrictSalesWithoutOrder;
        public bool RestrictSalesWithoutOrder { get => _restrictSalesWithoutOrder; set => SetProperty(ref _restrictSalesWithoutOrder, value); }

        private bool _restrictPurchaseWithoutOrder;
        public bool RestrictPurchaseWithoutOrder { get => _restrictPurchaseWithoutOrder; set => SetProperty(ref _restrictPurchaseWithoutOrder, value); }

        private bool _restrictSalesOrderModAfterSales;
        public bool RestrictSalesOrderModAfterSales { get => _restrictSalesOrderModAfterSales; set => SetProperty(ref _restrictSalesOrderModAfterSales, value); }

        private bool _restrictPurchaseOrderModAfterPurchase;
        public bool RestrictPurchaseOrderModAfterPurchase { get => _restrictPurchaseOrderModAfterPurchase; set => SetProperty(ref _restrictPurchaseOrderModAfterPurchase, value); }

        private bool _autoCreateAdjOrderRef = true;
        public bool AutoCreateAdjOrderRef { get => _autoCreateAdjOrderRef; set => SetProperty(ref _autoCreateAdjOrderRef, value); }

        private bool _showPendingOrderTillVchDate;
        /// <summary>
        /// LoadData fills this from CompSettings.ShowOrderRefsTillVchDate. The separate
        /// ShowOrderRefsTillVchDate property below is not loaded and keeps its false initializer.
        /// </summary>
        public bool ShowPendingOrderTillVchDate { get => _showPendingOrderTillVchDate; set => SetProperty(ref _showPendingOrderTillVchDate, value); }

        private bool _showOrderRefsTillVchDate;
        public bool ShowOrderRefsTillVchDate { get => _showOrderRefsTillVchDate; set => SetProperty(ref _showOrderRefsTillVchDate, value); }

        /// <summary>
        /// Loaded from the integer CompSettings.OrderRefPricePickingMode through
        /// getOrderPricePickingModeName, so after a load it always holds one of the
        /// OrderPricePickOptions texts. LoadData does not touch OrderRefPricePickingMode below.
        /// </summary>
        private string _whilePickingOrderPrice = "Automatic(Default)";
        public string WhilePickingOrderPrice { get => _whilePickingOrderPrice; set => SetProperty(ref _whilePickingOrderPrice, value); }

        private string _orderRefPricePickingMode = "Automatic(Default)";
        public string OrderRefPricePickingMode { get => _orderRefPricePickingMode; set => SetProperty(ref _orderRefPricePickingMode, value); }

        // ========== SALE PURCHASE CHALLAN PROPERTIES ==========
        private bool _consolidateItemsFromChallans;
        /// <summary>
        /// The challan flags mirror the order ones. LoadData fills them for SalePurchaseChallan,
        /// and saving that section only raises SettingsSaved. ShowPendingChallanTillVchDate is
        /// loaded from CompSettings.ShowChallanRefsTillVchDate, while the
        /// ShowChallanRefsTillVchDate property itself is not loaded.
        /// </summary>
        public bool ConsolidateItemsFromChallans { get => _consolidateItemsFromChallans; set => SetProperty(ref _consolidateItemsFromChallans, value); }

        private bool _restrictSalesWithoutChallan;
        public bool RestrictSalesWithoutChallan { get => _restrictSalesWithoutChallan; set => SetProperty(ref _restrictSalesWithoutChallan, value); }

        private bool _restrictPurchaseWithoutChallan;
        public bool RestrictPurchaseWithoutChallan { get => _restrictPurchaseWithoutChallan; set => SetProperty(ref _restrictPurchaseWithoutChallan, value); }

        private bool _restrictSalesReturnWithoutChallan;
        public bool RestrictSalesReturnWithoutChallan { get => _restrictSalesReturnWithoutChallan; set => SetProperty(ref _restrictSalesReturnWithoutChallan, value); }

        private bool _restrictPurchaseReturnWithoutChallan;
        public bool RestrictPurchaseReturnWithoutChallan { get => _restrictPurchaseReturnWithoutChallan; set => SetProperty(ref _restrictPurchaseReturnWithoutChallan, value); }

        private bool _skipDefaultPriceSalesChallan;
        public bool SkipDefaultPriceSalesChallan { get => _skipDefaultPriceSalesChallan; set => SetProperty(ref _skipDefaultPriceSalesChallan, value); }

        private bool _skipDefaultPricePurchaseChallan;
        public bool SkipDefaultPricePurchaseChallan { get => _skipDefaultPricePurchaseChallan; set => SetProperty(ref _skipDefaultPricePurchaseChallan, value); }

        private bool _autoCreateAdjChallanRef = true;
        public bool AutoCreateAdjChallanRef { get => _autoCreateAdjChallanRef; set => SetProperty(ref _autoCreateAdjChallanRef, value); }

        private bool _showPendingChallanTillVchDate;
        public bool ShowPendingChallanTillVchDate { get => _showPendingChallanTillVchDate; set => SetProperty(ref _showPendingChallanTillVchDate, value); }

        private bool _showChallanRefsTillVchDate;
        public bool ShowChallanRefsTillVchDate { get => _showChallanRefsTillVchDate; set => SetProperty(ref _showChallanRefsTillVchDate, value); }

        /// <summary>
        /// Filled through getChallanPricePickingModeName, which indexes
        /// OrderChallanPricePickOptions; that list's first entry matches this initializer.
        /// ChallanRefPricePickingMode below is not loaded.
        /// </summary>
        private string _whilePickingChallanPrice = "Automatic(Default)";
        public string WhilePickingChallanPrice { get => _whilePickingChallanPrice; set => SetProperty(ref _whilePickingChallanPrice, value); }

        private string _challanRefPricePickingMode = "Automatic(Default)";
        public string ChallanRefPricePickingMode { get => _challanRefPricePickingMode; set => SetProperty(ref _challanRefPricePickingMode, value); }

        // ========== MRP WISE DETAILS PROPERTIES ==========
        private bool _maintainSalesPriceWithMrp;
        /// <summary>
        /// Switching this off also clears GroupMrpWiseStockOnSalesPrice, while switching it on
        /// leaves the grouping flag as it was. Example: going from true to false leaves both false.
        /// Going from false to false changes nothing, because SetProperty returns false.
        /// </summary>
        public bool MaintainSalesPriceWithMrp
        {get => _maintainSalesPriceWithMrp;
            set
            {
                if (SetProperty(ref _maintainSalesPriceWithMrp, value) && !value)
                {
                    GroupMrpWiseStockOnSalesPrice = false;
                }
            }
        }

        private bool _showMrpWiseStockZeroQty;
        public bool ShowMrpWiseStockZeroQty { get => _showMrpWiseStockZeroQty; set => SetProperty(ref _showMrpWiseStockZeroQty, value); }

        private bool _showZeroQtyMRPAlso;
        public bool ShowZeroQtyMRPAlso { get => _showZeroQtyMRPAlso; set => SetProperty(ref _showZeroQtyMRPAlso, value); }

        private bool _groupMrpWiseStockOnSalesPrice;
        public bool GroupMrpWiseStockOnSalesPrice { get => _groupMrpWiseStockOnSalesPrice; set => SetProperty(ref _groupMrpWiseStockOnSalesPrice, value); }



        // ========== FREE QUANTITY IN VOUCHER PROPERTIES ==========
        private string _adjustmentWoStock = "Allow";
        /// <summary>
        /// Holds display text matching AdjustmentWoStockOptions, whose first entry is "Allow". The
        /// free-quantity values are neither loaded nor written to CompSettings here.
        /// </summary>
        public string AdjustmentWoStock { get => _adjustmentWoStock; set => SetProperty(ref _adjustmentWoStock, value); }

        private bool _calculateGstOnFreeQty;
        public bool CalculateGstOnFreeQty { get => _calculateGstOnFreeQty; set => SetProperty(ref _calculateGstOnFreeQty, value); }

        // ========== CALCULATE ITEM SALE PRICE PROPERTIES ==========
        private bool _showSalesPriceAtVchSaving;
        /// <summary>
        /// The only value in the calculate-sale-price section. LoadData fills it from
        /// CompSettings.ShowSPFromPPAtVchSaving, and saving this section only raises SettingsSaved.
        /// </summary>
        public bool ShowSalesPriceAtVchSaving { get => _showSalesPriceAtVchSaving; set => SetProperty(ref _showSalesPriceAtVchSaving, value); }

        // ========== UPDATE ITEM PRICE FROM VOUCHER PROPERTIES ==========
        private bool _updateLastSalePrice;
        /// <summary>
        /// The update-price flags and the pure-inventory accounting flags are not loaded here.
        /// Saving either section goes to saveCompSettings without copying them into CompSettings
        /// first.
        /// </summary>
        public bool UpdateLastSalePrice { get => _updateLastSalePrice; set => SetProperty(ref _updateLastSalePrice, value); }

        private bool _updateLastPurchasePrice;
        public bool UpdateLastPurchasePrice { get => _updateLastPurchasePrice; set => SetProperty(ref _updateLastPurchasePrice, value); }

        // ========== ACCOUNTING IN PURE INV VOUCHERS PROPERTIES ==========
        private bool _enableAccountingMaterialIssue;
        public bool EnableAccountingMaterialIssue { get => _enableAccountingMaterialIssue; set => SetProperty(ref _enableAccountingMaterialIssue, value); }

        private bool _enableAccountingMaterialReceipt;
        public bool EnableAccountingMaterialReceipt { get => _enableAccountingMaterialReceipt; set => SetProperty(ref _enableAccountingMaterialReceipt, value); }

        private bool _enableAccountingStockTransfer;
        public bool EnableAccountingStockTransfer { get => _enableAccountingStockTransfer; set => SetProperty(ref _enableAccountingStockTransfer, value); }

        // ========== BILL REFERENCE GROUP PROPERTIES ==========
        private bool _enableGroupingOfReference;
        /// <summary>
        /// LoadData and SaveSettings map the bill reference group values to and from CompSettings
        /// one-to-one. When adding a field, keep the two lists of assignments in step.
        /// </summary>
        public bool EnableGroupingOfReference { get => _enableGroupingOfReference; set => SetProperty(ref _enableGroupingOfReference, value); }

        private bool _enforceFullAmtAllocationToRef;
        public bool EnforceFullAmtAllocationToRef { get => _enforceFullAmtAllocationToRef; set => SetProperty(ref _enforceFullAmtAllocationToRef, value); }

        private bool _showPendingRefTillVchDate;
        public bool ShowPendingRefTillVchDate { get => _showPendingRefTillVchDate; set => SetProperty(ref _showPendingRefTillVchDate, value); }

        private bool _enableBillRefNarration;
        public bool EnableBillRefNarration { get => _enableBillRefNarration; set => SetProperty(ref _enableBillRefNarration, value); }

        private bool _enableBillByBillForAllAccounts;
        public bool EnableBillByBillForAllAccounts { get => _enableBillByBillForAllAccounts; set => SetProperty(ref _enableBillByBillForAllAccounts, value); }

        private bool _autoCreatePartyRefInSales;
        public bool AutoCreatePartyRefInSales { get => _autoCreatePartyRefInSales; set => SetProperty(ref _autoCreatePartyRefInSales, value); }

        private bool _autoCreatePartyRefInPurchase;
        public bool AutoCreatePartyRefInPurchase { get => _autoCreatePartyRefInPurchase; set => SetProperty(ref _autoCreatePartyRefInPurchase, value); }

        /// <summary>
        /// Display name of the grouping tag. On save and load it is converted to and from a code
        /// with CommonFnc.billRefGroupName2Code and billRefGroupCode2Name.
        /// </summary>
        private string _tagBillRefGroupWith = "None";
        public string TagBillRefGroupWith { get => _tagBillRefGroupWith; set => SetProperty(ref _tagBillRefGroupWith, value); }

        // ========== PRICE CHANGE CONFIG PROPERTIES (Grouped) ==========

        private bool _disallowPriceChangeSales = false;
        /// <summary>
        /// Each voucher type has a pair of properties. DisallowPriceChangeX is the user's toggle,
        /// and ShowPriceChangeX says whether that type is part of the current dictionary. Disallow
        /// flags start false and Show flags start true, so before populateTogglesFromDictionary
        /// runs every row is visible and every type is allowed.
        /// </summary>
        public bool DisallowPriceChangeSales { get => _disallowPriceChangeSales; set => SetProperty(ref _disallowPriceChangeSales, value); }
        private bool _showPriceChangeSales = true;
        /// <summary>
        /// Private setter: only populateTogglesFromDictionary changes the Show flags, and it raises
        /// the row notifications afterwards.
        /// </summary>
        public bool ShowPriceChangeSales { get => _showPriceChangeSales; private set => SetProperty(ref _showPriceChangeSales, value); }

        private bool _disallowPriceChangePurchase = false;
        public bool DisallowPriceChangePurchase { get => _disallowPriceChangePurchase; set => SetProperty(ref _disallowPriceChangePurchase, value); }
        private bool _showPriceChangePurchase = true;
        public bool ShowPriceChangePurchase { get => _showPriceChangePurchase; private set => SetProperty(ref _showPriceChangePurchase, value); }

        private bool _disallowPriceChangeReceipt = false;
        public bool DisallowPriceChangeReceipt { get => _disallowPriceChangeReceipt; set => SetProperty(ref _disallowPriceChangeReceipt, value); }
        private bool _showPriceChangeReceipt = true;
        public bool ShowPriceChangeReceipt { get => _showPriceChangeReceipt; private set => SetProperty(ref _showPriceChangeReceipt, value); }

        private bool _disallowPriceChangePayment = false;
        public bool DisallowPriceChangePayment { get => _disallowPriceChangePayment; set => SetProperty(ref _disallowPriceChangePayment, value); }
        private bool _showPriceChangePayment = true;
        public bool ShowPriceChangePayment { get => _showPriceChangePayment; private set => SetProperty(ref _showPriceChangePayment, value); }

        private bool _disallowPriceChangeJournal = false;
        public bool DisallowPriceChangeJournal { get => _disallowPriceChangeJournal; set => SetProperty(ref _disallowPriceChangeJournal, value); }
        private bool _showPriceChangeJournal = true;
        public bool ShowPriceChangeJournal { get => _showPriceChangeJournal; private set => SetProperty(ref _showPriceChangeJournal, value); }

        private bool _disallowPriceChangeContra = false;
        public bool DisallowPriceChangeContra { get => _disallowPriceChangeContra; set => SetProperty(ref _disallowPriceChangeContra, value); }
        private bool _showPriceChangeContra = true;
        public bool ShowPriceChangeContra { get => _showPriceChangeContra; private set => SetProperty(ref _showPriceChangeContra, value); }

        private bool _disallowPriceChangeDrNote = false;
        public bool DisallowPriceChangeDrNote { get => _disallowPriceChangeDrNote; set => SetProperty(ref _disallowPriceChangeDrNote, value); }
        private bool _showPriceChangeDrNote = true;
        public bool ShowPriceChangeDrNote { get => _showPriceChangeDrNote; private set => SetProperty(ref _showPriceChangeDrNote, value); }

        private bool _disallowPriceChangeCrNote = false;
        public bool DisallowPriceChangeCrNote { get => _disallowPriceChangeCrNote; set => SetProperty(ref _disallowPriceChangeCrNote, value); }
        private bool _showPriceChangeCrNote = true;
        public bool ShowPriceChangeCrNote { get => _showPriceChangeCrNote; private set => SetProperty(ref _showPriceChangeCrNote, value); }

        private bool _disallowPriceChangePurchaseReturn = false;
        public bool DisallowPriceChangePurchaseReturn { get => _disallowPriceChangePurchaseReturn; set => SetProperty(ref _disallowPriceChangePurchaseReturn, value); }
        private bool _showPriceChangePurchaseReturn = true;
        public bool ShowPriceChangePurchaseReturn { get => _showPriceChangePurchaseReturn; private set => SetProperty(ref _showPriceChangePurchaseReturn, value); }

        private bool _disallowPriceChangeStockTransfer = false;
        public bool DisallowPriceChangeStockTransfer { get => _disallowPriceChangeStockTransfer; set => SetProperty(ref _disallowPriceChangeStockTransfer, value); }
        private bool _showPriceChangeStockTransfer = true;
        public bool ShowPriceChangeStockTransfer { get => _showPriceChangeStockTransfer; private set => SetProperty(ref _showPriceChangeStockTransfer, value); }

        private bool _disallowPriceChangeMatIssuedToParty = false;
        public bool DisallowPriceChangeMatIssuedToParty { get => _disallowPriceChangeMatIssuedToParty; set => SetProperty(ref _disallowPriceChangeMatIssuedToParty, value); }
        private bool _showPriceChangeMatIssuedToParty = true;
        public bool ShowPriceChangeMatIssuedToParty { get => _showPriceChangeMatIssuedToParty; private set => SetProperty(ref _showPriceChangeMatIssuedToParty, value); }

        private bool _disallowPriceChangeMatRcvdFromParty = false;
        public bool DisallowPriceChangeMatRcvdFromParty { get => _disallowPriceChangeMatRcvdFromParty; set => SetProperty(ref _disallowPriceChangeMatRcvdFromParty, value); }
        private bool _showPriceChangeMatRcvdFromParty = true;
        public bool ShowPriceChangeMatRcvdFromParty { get => _showPriceChangeMatRcvdFromParty; private set => SetProperty(ref _showPriceChangeMatRcvdFromParty, value); }

        private bool _disallowPriceChangeStockJournal = false;
        public bool DisallowPriceChangeStockJournal { get => _disallowPriceChangeStockJournal; set => SetProperty(ref _disallowPriceChangeStockJournal, value); }
        private bool _showPriceChangeStockJournal = true;
        public bool ShowPriceChangeStockJournal { get => _showPriceChangeStockJournal; private set => SetProperty(ref _showPriceChangeStockJournal, value); }

        private bool _disallowPriceChangePhysicalStock = false;
        public bool DisallowPriceChangePhysicalStock { get => _disallowPriceChangePhysicalStock; set => SetProperty(ref _disallowPriceChangePhysicalStock, value); }
        private bool _showPriceChangePhysicalStock = true;
        public bool ShowPriceChangePhysicalStock { get => _showPriceChangePhysicalStock; private set => SetProperty(ref _showPriceChangePhysicalStock, value); }

        private bool _disallowPriceChangeSaleReturn = false;
        public bool DisallowPriceChangeSaleReturn { get => _disallowPriceChangeSaleReturn; set => SetProperty(ref _disallowPriceChangeSaleReturn, value); }
        private bool _showPriceChangeSaleReturn = true;
        public bool ShowPriceChangeSaleReturn { get => _showPriceChangeSaleReturn; private set => SetProperty(ref _showPriceChangeSaleReturn, value); }

        private bool _disallowPriceChangeProduction = false;
        public bool DisallowPriceChangeProduction { get => _disallowPriceChangeProduction; set => SetProperty(ref _disallowPriceChangeProduction, value); }
        private bool _showPriceChangeProduction = true;
        public bool ShowPriceChangeProduction { get => _showPriceChangeProduction; private set => SetProperty(ref _showPriceChangeProduction, value); }

        private bool _disallowPriceChangeSaleOrder = false;
        public bool DisallowPriceChangeSaleOrder { get => _disallowPriceChangeSaleOrder; set => SetProperty(ref _disallowPriceChangeSaleOrder, value); }
        private bool _showPriceChangeSaleOrder = true;
        public bool ShowPriceChangeSaleOrder { get => _showPriceChangeSaleOrder; private set => SetProperty(ref _showPriceChangeSaleOrder, value); }

        private bool _disallowPriceChangePurchaseOrder = false;
        public bool DisallowPriceChangePurchaseOrder { get => _disallowPriceChangePurchaseOrder; set => SetProperty(ref _disallowPriceChangePurchaseOrder, value); }
        private bool _showPriceChangePurchaseOrder = true;
        public bool ShowPriceChangePurchaseOrder { get => _showPriceChangePurchaseOrder; private set => SetProperty(ref _showPriceChangePurchaseOrder, value); }

        private bool _disallowPriceChangeUnassemble = false;
        public bool DisallowPriceChangeUnassemble { get => _disallowPriceChangeUnassemble; set => SetProperty(ref _disallowPriceChangeUnassemble, value); }
        private bool _showPriceChangeUnassemble = true;
        public bool ShowPriceChangeUnassemble { get => _showPriceChangeUnassemble; private set => SetProperty(ref _showPriceChangeUnassemble, value); }

        private bool _disallowPriceChangeSaleQuotation = false;
        public bool DisallowPriceChangeSaleQuotation { get => _disallowPriceChangeSaleQuotation; set => SetProperty(ref _disallowPriceChangeSaleQuotation, value); }
        private bool _showPriceChangeSaleQuotation = true;
        public bool ShowPriceChangeSaleQuotation { get => _showPriceChangeSaleQuotation; private set => SetProperty(ref _showPriceChangeSaleQuotation, value); }

        private bool _disallowPriceChangePurchaseQuotation = false;
        public bool DisallowPriceChangePurchaseQuotation { get => _disallowPriceChangePurchaseQuotation; set => SetProperty(ref _disallowPriceChangePurchaseQuotation, value); }
        private bool _showPriceChangePurchaseQuotation = true;
        public bool ShowPriceChangePurchaseQuotation { get => _showPriceChangePurchaseQuotation; private set => SetProperty(ref _showPriceChangePurchaseQuotation, value); }

        private bool _disallowPriceChangePurchaseIndent = false;
        public bool DisallowPriceChangePurchaseIndent { get => _disallowPriceChangePurchaseIndent; set => SetProperty(ref _disallowPriceChangePurchaseIndent, value); }
        private bool _showPriceChangePurchaseIndent = true;
        public bool ShowPriceChangePurchaseIndent { get => _showPriceChangePurchaseIndent; private set => SetProperty(ref _showPriceChangePurchaseIndent, value); }

        // Row visibility helpers (for group controls)
        public bool ShowPriceChangeRow1 => ShowPriceChangeSales || ShowPriceChangePurchase;
        /// <summary>
        /// Each row pairs two voucher types and is computed on every read, so the rows raise no
        /// PropertyChanged of their own. populateTogglesFromDictionary raises all eleven by name
        /// after changing the Show flags. Example: with only keys 9 and 2 supplied, Row1 is true
        /// and Rows 2 to 11 are false.
        /// </summary>
        public bool ShowPriceChangeRow2 => ShowPriceChangeReceipt || ShowPriceChangePayment;
        public bool ShowPriceChangeRow3 => ShowPriceChangeJournal || ShowPriceChangeContra;
        public bool ShowPriceChangeRow4 => ShowPriceChangeDrNote || ShowPriceChangeCrNote;
        public bool ShowPriceChangeRow5 => ShowPriceChangePurchaseReturn || ShowPriceChangeStockTransfer;
        public bool ShowPriceChangeRow6 => ShowPriceChangeMatIssuedToParty || ShowPriceChangeMatRcvdFromParty;
        public bool ShowPriceChangeRow7 => ShowPriceChangeStockJournal || ShowPriceChangePhysicalStock;
        public bool ShowPriceChangeRow8 => ShowPriceChangeSaleReturn || ShowPriceChangeProduction;
        public bool ShowPriceChangeRow9 => ShowPriceChangeSaleOrder || ShowPriceChangePurchaseOrder;
        public bool ShowPriceChangeRow10 => ShowPriceChangeUnassemble || ShowPriceChangeSaleQuotation;
        public bool ShowPriceChangeRow11 => ShowPriceChangePurchaseQuotation || ShowPriceChangePurchaseIndent;

        // ========== PRINTING OF DOCUMENTS PROPERTIES ==========
        private bool _allowReprintingOfDocuments;
        /// <summary>
        /// OnPrintingOfDocumentsOkClicked passes this value as the third result argument, and
        /// initializeDefaults resets it to false in Edit mode. ShowTransactionsWithCtrlH works the
        /// same way for the fourth argument in OnShowLastTransactionsOkClicked.
        /// </summary>
        public bool AllowReprintingOfDocuments { get => _allowReprintingOfDocuments; set => SetProperty(ref _allowReprintingOfDocuments, value); }

        private bool _showTransactionsWithCtrlH;
        public bool ShowTransactionsWithCtrlH { get => _showTransactionsWithCtrlH; set => SetProperty(ref _showTransactionsWithCtrlH, value); }

        // ========== CREDIT LIMIT OPTIONS PROPERTIES ==========
        private bool _applyCreditLimitInOrdersAlso;
        /// <summary>
        /// LoadData reads this from CompSettings.ApplyCreditLimitInOrders. The credit-limit Ok
        /// command closes without calling SaveSettings, so this class does not write the value back
        /// to CompSettings.
        /// </summary>
        public bool ApplyCreditLimitInOrdersAlso { get => _applyCreditLimitInOrdersAlso; set => SetProperty(ref _applyCreditLimitInOrdersAlso, value); }

        // ========== PRINTING OPTIONS FOR PARTY DETAILS PROPERTIES ==========
        private bool _printPAN = true;
        /// <summary>
        /// The party-detail print options all start on and are neither loaded nor saved to
        /// CompSettings here. Their Ok command raises SettingsSaved and then closes with a null
        /// dictionary.
        /// </summary>
        public bool PrintPAN { get => _printPAN; set => SetProperty(ref _printPAN, value); }

        private bool _printEmailID = true;
        public bool PrintEmailID { get => _printEmailID; set => SetProperty(ref _printEmailID, value); }

        private bool _printMobileNo = true;
        public bool PrintMobileNo { get => _printMobileNo; set => SetProperty(ref _printMobileNo, value); }

        private bool _printAadhaarNo = true;
        public bool PrintAadhaarNo { get => _printAadhaarNo; set => SetProperty(ref _printAadhaarNo, value); }

        private bool _printStateSeparately = true;
        public bool PrintStateSeparately { get => _printStateSeparately; set => SetProperty(ref _printStateSeparately, value); }

        private bool _printPincode = true;
        public bool PrintPincode { get => _printPincode; set => SetProperty(ref _printPincode, value); }

        // ========== PRINT OP/QUOTATION/ORDER/CHALLAN NO. PROPERTIES ==========
        private bool _printQuotationNo = true;
        /// <summary>
        /// Same pattern as the party-detail options: the initial values are on, nothing is loaded,
        /// and the Ok command raises SettingsSaved before closing.
        /// </summary>
        public bool PrintQuotationNo { get => _printQuotationNo; set => SetProperty(ref _printQuotationNo, value); }

        private bool _printOrderNo = true;
        public bool PrintOrderNo { get => _printOrderNo; set => SetProperty(ref _printOrderNo, value); }

        private bool _printChallanNo = true;
        public bool PrintChallanNo { get => _printChallanNo; set => SetProperty(ref _printChallanNo, value); }

        // ========== PRINT BILL SUNDRY DETAILS PROPERTIES ==========
        private bool _printZeroAmountBillSundries = true;
        /// <summary>
        /// The bill sundry print options follow the same pattern, through
        /// PrintBillSundryDetailsOkCommand.
        /// </summary>
        public bool PrintZeroAmountBillSundries { get => _printZeroAmountBillSundries; set => SetProperty(ref _printZeroAmountBillSundries, value); }

        private bool _printNonImpactBillSundries = true;
        public bool PrintNonImpactBillSundries { get => _printNonImpactBillSundries; set => SetProperty(ref _printNonImpactBillSundries, value); }

        // OTHER OPTIONS
        private bool _skipBillSundrySubTotals;
        /// <summary>
        /// These three options belong to no section switch in this class. They are never loaded,
        /// saved or reset here, so they hold whatever the view or a caller sets.
        /// </summary>
        public bool SkipBillSundrySubTotals
        {
            get => _skipBillSundrySubTotals;
            set => SetProperty(ref _skipBillSundrySubTotals, value);
        }

        private bool _maintainMrpSalesPriceAlso;
        public bool MaintainMrpSalesPriceAlso
        {
            get => _maintainMrpSalesPriceAlso;
            set => SetProperty(ref _maintainMrpSalesPriceAlso, value);
        }

        private bool _calculateVatOnFreeQty;
        public bool CalculateVatOnFreeQty
        {
            get => _calculateVatOnFreeQty;
            set => SetProperty(ref _calculateVatOnFreeQty, value);
        }

        // ========== DROPDOWN OPTIONS ==========
        public ObservableCollection<string> PricePickOptions { get; private set; }
        public ObservableCollection<string> OrderChallanPricePickOptions { get; private set; }
        public ObservableCollection<string> OrderPricePickOptions { get; private set; }
        public ObservableCollection<string> AdjustmentWoStockOptions { get; private set; }
        public ObservableCollection<string> BillRefGroupTagOptions { get; private set; }

        /// <summary>
        /// Fills the five dropdown lists once per instance. Positions matter: the name/code helpers
        /// treat a list index as the stored integer code, so reordering the entries changes which
        /// code each text maps to. Example: code 1 in OrderPricePickOptions reads as "Always from
        /// Order".
        /// </summary>
        private void InitializeDropdownOptions()
        {
            // Used for quotation price picking and by getPricePickingModeName and
            // getPricePickingModeCode. Index 0 is the fallback text.
            PricePickOptions = new ObservableCollection<string>
            {
                "Automatic(Default)",
                "Always from Quotation",
                "Always from Pricing Mode"
            };

            // The challan helpers index this list, and entry 0 matches the challan string
            // initializers.
            OrderChallanPricePickOptions = new ObservableCollection<string>
            {
                "Automatic(Default)",
                "Always from Challan",
                "Always from Pricing Mode"
            };

            // The order helpers index this list, so code 2 maps to "Always from Pricing Mode".
            OrderPricePickOptions = new ObservableCollection<string>
            {
                "Automatic(Default)",
                "Always from Order",
                "Always from Pricing Mode"
            };

            // Plain text options for AdjustmentWoStock; this class has no code conversion for
            // them.
            AdjustmentWoStockOptions = new ObservableCollection<string>
            {
                "Allow",
                "Don't Allow",
                "Allow with Warning"
            };

            // The texts come from CommonFnc, so they match what billRefGroupCode2Name returns in
            // LoadData. Codes 0 to 2 fill the list in order.
            BillRefGroupTagOptions = new ObservableCollection<string>
            {
                CommonFnc.billRefGroupCode2Name(0), // Sr.Number
                CommonFnc.billRefGroupCode2Name(1), // Ledger
                CommonFnc.billRefGroupCode2Name(2)  // Group
            };
        }


        // AUxilary functions to convert between code and display name
        private string getPricePickingModeName(int code)
        {
            // The bounds check turns any code outside 0..Count-1 into the first option. Example:
            // code 2 gives "Always from Pricing Mode", while code 3 or -1 gives
            // "Automatic(Default)".
            if (code >= 0 && code < PricePickOptions.Count)
            {
                return PricePickOptions[code];
            }
            return PricePickOptions[0];
        }

        /// <summary>
        /// Returns the list index of the name, which IndexOf makes -1 for text not in
        /// PricePickOptions. The order and challan versions return 0 in that case instead.
        /// </summary>
        private int getPricePickingModeCode(string name)
        {
            var index = PricePickOptions.IndexOf(name);
            return index;
        }

        /// <summary>
        /// Applies the same bounds rule over OrderPricePickOptions; LoadData uses it for the stored
        /// order code.
        /// </summary>
        private string getOrderPricePickingModeName(int code)
        {
            if (code >= 0 && code < OrderPricePickOptions.Count)
            {
                return OrderPricePickOptions[code];
            }
            return OrderPricePickOptions[0];
        }

        /// <summary>
        /// Inverse of the name helper. An unknown or null text falls back to code 0, so the result
        /// is always 0, 1 or 2.
        /// </summary>
        private int getOrderPricePickingModeCode(string name)
        {
            var index = OrderPricePickOptions.IndexOf(name);
            if (index >= 0)
            {
                return index;
            }
            return 0;
        }

        /// <summary>
        /// Applies the same bounds rule over OrderChallanPricePickOptions; LoadData uses it for the
        /// stored challan code.
        /// </summary>
        private string getChallanPricePickingModeName(int code)
        {
            if (code >= 0 && code < OrderChallanPricePickOptions.Count)
            {
                return OrderChallanPricePickOptions[code];
            }
            return OrderChallanPricePickOptions[0];
        }

        /// <summary>
        /// Challan inverse with the same fallback to 0 for unknown text.
        /// </summary>
        private int getChallanPricePickingModeCode(string name)
        {
            var index = OrderChallanPricePickOptions.IndexOf(name);
            if (index >= 0)
            {
                return index;
            }
            return 0;
        }

        // ========== COMMANDS ==========
        public ICommand OkCommand { get; }
        /// <summary>
        /// BackCommand shares OnBackClicked with the header back button. SaveCommand saves without
        /// closing, and the section-specific Ok commands below each close with their own result.
        /// </summary>
        public ICommand BackCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand PriceChangeConfigOkCommand { get; }
        public ICommand PrintingOfDocumentsOkCommand { get; }
        public ICommand ShowLastTransactionsOkCommand { get; }
        public ICommand CreditLimitOptionsOkCommand { get; }
        public ICommand PrintingOptionsForPartyDetailsOkCommand { get; }
        public ICommand PrintQuotationOrderChallanNoOkCommand { get; }
        public ICommand PrintBillSundryDetailsOkCommand { get; }

        // ========== EVENTS ==========
        public event EventHandler<ConfigSettingsResultEventArgs> RequestClose;
        /// <summary>
        /// RequestClose carries the result to whatever hosts the dialog. SettingsSaved is raised
        /// after a successful database save, and also by sections that write nothing to
        /// CompSettings themselves. Both events are raised synchronously behind null checks, so
        /// with no subscriber nothing happens.
        /// </summary>
        public event EventHandler SettingsSaved;

        /// <summary>
        /// Saves first, then closes with the price-change dictionary and true in all three flag
        /// positions. RequestClose is raised even when SaveSettings reported an error, because
        /// SaveSettings shows its own message and returns nothing.
        /// </summary>
        private void OnOkClicked()
        {
            SaveSettings();
            Dictionary<int, bool> settings = convertTogglesToDictionary();

            RequestClose?.Invoke(this, new ConfigSettingsResultEventArgs(settings, true, true, true));
        }

        /// <summary>
        /// Closes without calling SaveSettings. The price-change toggles go back only as the
        /// dictionary from convertTogglesToDictionary and are not stored in CompSettings.
        /// </summary>
        private void OnPriceChangeConfigOkClicked()
        {
            Dictionary<int, bool> settings = convertTogglesToDictionary();

            RequestClose?.Invoke(this, new ConfigSettingsResultEventArgs(settings, true, true, true));
        }

        private void OnPrintingOfDocumentsOkClicked()
        {
            Dictionary<int, bool> settings = convertTogglesToDictionary();

            // The third argument carries AllowReprintingOfDocuments instead of the constant true
            // used elsewhere. The dictionary is built from the price-change Show and Disallow
            // flags as they stand, whichever section is visible.
            RequestClose?.Invoke(this, new ConfigSettingsResultEventArgs(settings, true, AllowReprintingOfDocuments, true));
        }
        private void OnShowLastTransactionsOkClicked()
        {
            Dictionary<int, bool> settings = convertTogglesToDictionary();

            // Same shape, with ShowTransactionsWithCtrlH in the fourth position.
            RequestClose?.Invoke(this, new ConfigSettingsResultEventArgs(settings, true, true, ShowTransactionsWithCtrlH));
        }

        /// <summary>
        /// Raises SettingsSaved before RequestClose, so listeners see the saved notice first. The
        /// null first argument means no price-change dictionary is returned.
        /// </summary>
        private void OnCreditLimitOptionsOkClicked()
        {
            SettingsSaved?.Invoke(this, EventArgs.Empty);
            RequestClose?.Invoke(this, new ConfigSettingsResultEventArgs(null,true, true, true));
        }
        /// <summary>
        /// Same sequence for the party-detail print options.
        /// </summary>
        private void OnPrintingOptionsForPartyDetailsOkClicked()
        {
            SettingsSaved?.Invoke(this, EventArgs.Empty);
            RequestClose?.Invoke(this, new ConfigSettingsResultEventArgs(null,true, true, true));
        }

        /// <summary>
        /// Same sequence for the quotation, order and challan number print options.
        /// </summary>
        private void OnPrintQuotationOrderChallanNoOkClicked()
        {
            SettingsSaved?.Invoke(this, EventArgs.Empty);
            RequestClose?.Invoke(this, new ConfigSettingsResultEventArgs(null,true, true, true));
        }

        /// <summary>
        /// Same sequence for the bill sundry print options.
        /// </summary>
        private void OnPrintBillSundryDetailsOkClicked()
        {
            SettingsSaved?.Invoke(this, EventArgs.Empty);
            RequestClose?.Invoke(this, new ConfigSettingsResultEventArgs(null,true, true, true));
        }

        /// <summary>
        /// Closes with a null dictionary and false in the second position; no other handler passes
        /// false there. Nothing is saved, and edited values remain only in this object.
        /// </summary>
        private void OnBackClicked()
        {
            // For popup mode, just close without saving
            RequestClose?.Invoke(this, new ConfigSettingsResultEventArgs(null, false, true, true));
        }

        /// <summary>
        /// Saves without closing. The result arrives through SettingsSaved or an error popup while
        /// the dialog stays open.
        /// </summary>
        private void OnSaveClicked()
        {
            SaveSettings();
        }

        /// <summary>
        /// Three outcomes, chosen by section. CostCentres and BillReferenceGroup copy their fields
        /// into CompSettings and then persist them through CompanyService.saveCompSettings. Nine
        /// sections raise SettingsSaved and return at once. The remaining ten skip the switch and
        /// run saveCompSettings on CompSettings as it stands. After a database save, SettingsSaved
        /// is raised only on success; failures and exceptions end in an error popup.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                switch (_formType)
                {
                    // Field-by-field copy into CompSettings; the break lets control fall through
                    // to the database save below.
                    case ConfigSettingsFormType.CostCentres:
                        CompSettings.CarryCCBalNonRev = this.CarryClosingBalNonRevenue;
                        CompSettings.CCInNonAccVch = AffectCostCentresNonAccVch;
                        CompSettings.CCCompAmtAdjustment = EnsureCompleteAmtAdj;
                        CompSettings.MaintainCCAccWiseOpBal = MaintainAccWiseOpBal;
                        break;

                    // This case and the other return cases raise SettingsSaved and skip
                    // saveCompSettings entirely, so CompSettings is neither written nor persisted
                    // for these sections.
                    case ConfigSettingsFormType.AlternateUnitOfItems:
                        SettingsSaved?.Invoke(this, EventArgs.Empty);
                        return;

                    case ConfigSettingsFormType.MultipleGodownInventory:
                        SettingsSaved?.Invoke(this, EventArgs.Empty);
                        return;

                    case ConfigSettingsFormType.OrderProcessing:
                        SettingsSaved?.Invoke(this, EventArgs.Empty);
                        return;

                    case ConfigSettingsFormType.SalePurchaseChallan:
                        SettingsSaved?.Invoke(this, EventArgs.Empty);
                        return;

                    case ConfigSettingsFormType.BillReferenceGroup:
                        CompSettings.BillByBillRefGroup = EnableGroupingOfReference;
                        // The combo holds a display name, and billRefGroupName2Code turns it back
                        // into the code CompSettings keeps. This is the inverse of the conversion
                        // in LoadData.
                        CompSettings.BillRefGroupWith = CommonFnc.billRefGroupName2Code(TagBillRefGroupWith);
                        CompSettings.EnableFullAdj = EnforceFullAmtAllocationToRef;
                        CompSettings.ShowPendRefsTillDate = ShowPendingRefTillVchDate;
                        CompSettings.BillByBillRefNarration = EnableBillRefNarration;
                        CompSettings.BillByBillForAllAcc = EnableBillByBillForAllAccounts;
                        CompSettings.AutoCreatePartyRefInSalesVch = AutoCreatePartyRefInSales;
                        CompSettings.AutoCreatePartyRefInPurcVch = AutoCreatePartyRefInPurchase;
                        break;

                    case ConfigSettingsFormType.QuotationProcessing:
                        SettingsSaved?.Invoke(this, EventArgs.Empty);
                        return;

                    case ConfigSettingsFormType.MrpWiseDetails:
                        SettingsSaved?.Invoke(this, EventArgs.Empty);
                        return;

                    case ConfigSettingsFormType.CalculateItemSalePrice:
                        SettingsSaved?.Invoke(this, EventArgs.Empty);
                        return;

                    case ConfigSettingsFormType.FreeQuantityInVoucher:
                        SettingsSaved?.Invoke(this, EventArgs.Empty);
                        return;
                    case ConfigSettingsFormType.MultipleItemAliases:
                        SettingsSaved?.Invoke(this, EventArgs.Empty);
                        return;
                }

                // Save to database
                CompanyService companyService = new CompanyService();
                // saveCompSettings reports failure through its bool result and fills this text by
                // ref. The text is shown only when the result is false.
                string errorMessage = "";

                // Show wait cursor for Cost Centre save
                bool showWaitCursor = _formType == ConfigSettingsFormType.CostCentres;
                // Only the CostCentres save shows the wait cursor; other sections that reach this
                // point save with the normal cursor.
                if (showWaitCursor)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                }

                bool result;
                // The inner try/finally restores the cursor even if saveCompSettings throws. The
                // exception then reaches the outer catch and its error popup, and SettingsSaved is
                // not raised.
                try
                {
                    result = companyService.saveCompSettings(ref errorMessage);
                }
                finally
                {
                    if (showWaitCursor)
                    {
                        Mouse.OverrideCursor = null;
                    }
                }

                // Example: a true result raises SettingsSaved. A false result shows "Error saving
                // configuration: " followed by errorMessage and raises nothing.
                if (result)
                {
                    SettingsSaved?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    PopupService.Instance.ShowError("Error", $"Error saving configuration: {errorMessage}");
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown while copying fields or saving, including from the
                // CompanyService constructor, and turns it into a popup so the exception does not
                // leave the command.
                PopupService.Instance.ShowError("Error", $"Error saving configuration: {ex.Message}");
            }
        }

        /// <summary>
        /// Copies stored values from CompSettings into the current section's fields. Six sections
        /// load: CostCentres, OrderProcessing, SalePurchaseChallan, BillReferenceGroup,
        /// CalculateItemSalePrice and CreditLimitOptions. Every other section keeps its field
        /// initializers or earlier values. An exception stops the copy at that point, keeps the
        /// fields already set and shows an error popup.
        /// </summary>
        private void LoadData()
        {
            try
            {
                switch (_formType)
                {
                    case ConfigSettingsFormType.CostCentres:
                        CarryClosingBalNonRevenue = CompSettings.CarryCCBalNonRev;
                        AffectCostCentresNonAccVch = CompSettings.CCInNonAccVch;
                        EnsureCompleteAmtAdj = CompSettings.CCCompAmtAdjustment;
                        MaintainAccWiseOpBal = CompSettings.MaintainCCAccWiseOpBal;
                        break;

                    case ConfigSettingsFormType.OrderProcessing:
                        ConsolidateItemsFromOrders = CompSettings.ConsolidateOrderItems;
                        RestrictSalesWithoutOrder = CompSettings.RestrictSalewithoutOrder;
                        RestrictPurchaseWithoutOrder = CompSettings.RestrictPurcwithoutOrder;
                        RestrictSalesOrderModAfterSales = CompSettings.RestrictSaleOrderModification;
                        RestrictPurchaseOrderModAfterPurchase = CompSettings.RestrictPurcOrderModification;
                        AutoCreateAdjOrderRef = CompSettings.AutoCreateOrderRefInAddMode;
                        ShowPendingOrderTillVchDate = CompSettings.ShowOrderRefsTillVchDate;
                        // Converts the integer code to display text; an out-of-range stored code
                        // shows as "Automatic(Default)".
                        WhilePickingOrderPrice = getOrderPricePickingModeName(CompSettings.OrderRefPricePickingMode);
                        break;

                    case ConfigSettingsFormType.SalePurchaseChallan:
                        ConsolidateItemsFromChallans = CompSettings.ConsolidateChallanItems;
                        RestrictSalesWithoutChallan = CompSettings.RestrictSalewithoutChallan;
                        RestrictPurchaseWithoutChallan = CompSettings.RestrictPurcwithoutChallan;
                        RestrictSalesReturnWithoutChallan = CompSettings.RestrictSRwithoutChallan;
                        RestrictPurchaseReturnWithoutChallan = CompSettings.RestrictPRwithoutChallan;
                        SkipDefaultPriceSalesChallan = CompSettings.SkipDefaultPriceInSaleChallan;
                        SkipDefaultPricePurchaseChallan = CompSettings.SkipDefaultPriceInPurcChallan;
                        AutoCreateAdjChallanRef = CompSettings.AutoCreateChallanRefInAddMode;
                        ShowPendingChallanTillVchDate = CompSettings.ShowChallanRefsTillVchDate;
                        WhilePickingChallanPrice = getChallanPricePickingModeName(CompSettings.ChallanRefPricePickingMode);
                        break;

                    case ConfigSettingsFormType.BillReferenceGroup:
                        EnableGroupingOfReference = CompSettings.BillByBillRefGroup;
                        // Converts the stored code to the display name that the
                        // BillRefGroupTagOptions entries also come from.
                        TagBillRefGroupWith = CommonFnc.billRefGroupCode2Name(CompSettings.BillRefGroupWith);
                        EnforceFullAmtAllocationToRef = CompSettings.EnableFullAdj;
                        ShowPendingRefTillVchDate = CompSettings.ShowPendRefsTillDate;
                        EnableBillRefNarration = CompSettings.BillByBillRefNarration;
                        EnableBillByBillForAllAccounts = CompSettings.BillByBillForAllAcc;
                        AutoCreatePartyRefInSales = CompSettings.AutoCreatePartyRefInSalesVch;
                        AutoCreatePartyRefInPurchase = CompSettings.AutoCreatePartyRefInPurcVch;
                        break;

                    case ConfigSettingsFormType.CalculateItemSalePrice:
                        ShowSalesPriceAtVchSaving = CompSettings.ShowSPFromPPAtVchSaving;
                        break;

                    case ConfigSettingsFormType.CreditLimitOptions:
                        ApplyCreditLimitInOrdersAlso = CompSettings.ApplyCreditLimitInOrders;
                        break;
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error loading configuration: {ex.Message}");
            }
        }

        // Builds the price change settings (Setting No => Value) from the visible toggles
        public Dictionary<int, bool> convertTogglesToDictionary()
        {
            // Walks all 22 voucher types and adds an entry only when the type's Show flag is true,
            // keyed by the setting number and valued with its Disallow flag. Example: after
            // populateTogglesFromDictionary({9: true, 2: false}), only Sales and Purchase are
            // shown, so the result is {9: true, 2: false}. Before any dictionary has been applied
            // every Show flag is true, so all 22 keys come back.
            Dictionary<int, bool> settings = new Dictionary<int, bool>();

            // Each key here must match the key populateTogglesFromDictionary reads for the same
            // property; otherwise a round trip would move a value to another voucher type.
            if (ShowPriceChangeSales)
            {
                settings[9] = DisallowPriceChangeSales;
            }
            if (ShowPriceChangePurchase)
            {
                settings[2] = DisallowPriceChangePurchase;
            }
            if (ShowPriceChangeReceipt)
            {
                settings[14] = DisallowPriceChangeReceipt;
            }
            if (ShowPriceChangePayment)
            {
                settings[19] = DisallowPriceChangePayment;
            }
            if (ShowPriceChangeJournal)
            {
                settings[16] = DisallowPriceChangeJournal;
            }
            if (ShowPriceChangeContra)
            {
                settings[15] = DisallowPriceChangeContra;
            }
            if (ShowPriceChangeDrNote)
            {
                settings[17] = DisallowPriceChangeDrNote;
            }
            if (ShowPriceChangeCrNote)
            {
                settings[18] = DisallowPriceChangeCrNote;
            }
            if (ShowPriceChangePurchaseReturn)
            {
                settings[10] = DisallowPriceChangePurchaseReturn;
            }
            if (ShowPriceChangeStockTransfer)
            {
                settings[5] = DisallowPriceChangeStockTransfer;
            }
            if (ShowPriceChangeMatIssuedToParty)
            {
                settings[11] = DisallowPriceChangeMatIssuedToParty;
            }
            if (ShowPriceChangeMatRcvdFromParty)
            {
                settings[4] = DisallowPriceChangeMatRcvdFromParty;
            }
            if (ShowPriceChangeStockJournal)
            {
                settings[8] = DisallowPriceChangeStockJournal;
            }
            if (ShowPriceChangePhysicalStock)
            {
                settings[61] = DisallowPriceChangePhysicalStock;
            }
            if (ShowPriceChangeSaleReturn)
            {
                settings[3] = DisallowPriceChangeSaleReturn;
            }
            if (ShowPriceChangeProduction)
            {
                settings[6] = DisallowPriceChangeProduction;
            }
            if (ShowPriceChangeSaleOrder)
            {
                settings[12] = DisallowPriceChangeSaleOrder;
            }
            if (ShowPriceChangePurchaseOrder)
            {
                settings[13] = DisallowPriceChangePurchaseOrder;
            }
            if (ShowPriceChangeUnassemble)
            {
                settings[7] = DisallowPriceChangeUnassemble;
            }
            if (ShowPriceChangeSaleQuotation)
            {
                settings[26] = DisallowPriceChangeSaleQuotation;
            }
            if (ShowPriceChangePurchaseQuotation)
            {
                settings[27] = DisallowPriceChangePurchaseQuotation;
            }
            if (ShowPriceChangePurchaseIndent)
            {
                settings[31] = DisallowPriceChangePurchaseIndent;
            }

            // A new dictionary is built on every call, so callers may keep or change it without
            // affecting this object.
            return settings;
        }

        /// <summary>
        /// Applies a setting-number-to-bool dictionary to the price-change section. Each known key
        /// shows its row and sets the toggle to the key's value; each missing key hides its row and
        /// clears the toggle. Keys outside the 22 known numbers are ignored. Called after
        /// construction, it overrides what initializeDefaults set.
        /// </summary>
        public void populateTogglesFromDictionary(Dictionary<int,bool> settings)
        {
            // Null or empty input returns before anything changes, so _isPopupSet stays as it was
            // and every row keeps its current visibility, which on a fresh instance means all
            // shown.
            if (settings == null||settings.Count==0)
            {
                return;
            }

            // Set before the toggles change, marking that the price-change values came from a
            // dictionary rather than from defaults.
            _isPopupSet = true;
            bool found, value;
            
            // found && value gives false for a missing key, so a row hidden here is left with its
            // Disallow flag false. Example: {9: true} leaves Sales shown and disallowed; without
            // key 9, Sales is hidden and false.
            found = settings.TryGetValue(9, out value);
            this.DisallowPriceChangeSales = found && value;
            this.ShowPriceChangeSales = found;

            found = settings.TryGetValue(2, out value);
            this.DisallowPriceChangePurchase = found && value;
            this.ShowPriceChangePurchase = found;

            found = settings.TryGetValue(14, out value);
            this.DisallowPriceChangeReceipt = found && value;
            this.ShowPriceChangeReceipt = found;

            found = settings.TryGetValue(19, out value);
            this.DisallowPriceChangePayment = found && value;
            this.ShowPriceChangePayment = found;

            found = settings.TryGetValue(16, out value);
            this.DisallowPriceChangeJournal = found && value;
            this.ShowPriceChangeJournal = found;

            found = settings.TryGetValue(15, out value);
            this.DisallowPriceChangeContra = found && value;
            this.ShowPriceChangeContra = found;

            found = settings.TryGetValue(17, out value);
            this.DisallowPriceChangeDrNote = found && value;
            this.ShowPriceChangeDrNote = found;

            found = settings.TryGetValue(18, out value);
            this.DisallowPriceChangeCrNote = found && value;
            this.ShowPriceChangeCrNote = found;

            found = settings.TryGetValue(3, out value);
            this.DisallowPriceChangeSaleReturn = found && value;
            this.ShowPriceChangeSaleReturn = found;

            found = settings.TryGetValue(10, out value);
            this.DisallowPriceChangePurchaseReturn = found && value;
            this.ShowPriceChangePurchaseReturn = found;

            found = settings.TryGetValue(12, out value);
            this.DisallowPriceChangeSaleOrder = found && value;
            this.ShowPriceChangeSaleOrder = found;

            found = settings.TryGetValue(13, out value);
            this.DisallowPriceChangePurchaseOrder = found && value;
            this.ShowPriceChangePurchaseOrder = found;

            found = settings.TryGetValue(26, out value);
            this.DisallowPriceChangeSaleQuotation = found && value;
            this.ShowPriceChangeSaleQuotation = found;

            found = settings.TryGetValue(27, out value);
            this.DisallowPriceChangePurchaseQuotation = found && value;
            this.ShowPriceChangePurchaseQuotation = found;

            found = settings.TryGetValue(11, out value);
            this.DisallowPriceChangeMatIssuedToParty = found && value;
            this.ShowPriceChangeMatIssuedToParty = found;

            found = settings.TryGetValue(4, out value);
            this.DisallowPriceChangeMatRcvdFromParty = found && value;
            this.ShowPriceChangeMatRcvdFromParty = found;

            found = settings.TryGetValue(31, out value);
            this.DisallowPriceChangePurchaseIndent = found && value;
            this.ShowPriceChangePurchaseIndent = found;

            found = settings.TryGetValue(8, out value);
            this.DisallowPriceChangeStockJournal = found && value;
            this.ShowPriceChangeStockJournal = found;

            found = settings.TryGetValue(5, out value);
            this.DisallowPriceChangeStockTransfer = found && value;
            this.ShowPriceChangeStockTransfer = found;

            found = settings.TryGetValue(61, out value);
            this.DisallowPriceChangePhysicalStock = found && value;
            this.ShowPriceChangePhysicalStock = found;

            found = settings.TryGetValue(7, out value);
            this.DisallowPriceChangeUnassemble = found && value;
            this.ShowPriceChangeUnassemble = found;

            found = settings.TryGetValue(6, out value);
            this.DisallowPriceChangeProduction = found && value;
            this.ShowPriceChangeProduction = found;

            // The row properties are computed, so their bindings refresh only through these
            // explicit notifications. These calls must follow all the Show assignments above.
            OnPropertyChanged(nameof(ShowPriceChangeRow1));
            OnPropertyChanged(nameof(ShowPriceChangeRow2));
            OnPropertyChanged(nameof(ShowPriceChangeRow3));
            OnPropertyChanged(nameof(ShowPriceChangeRow4));
            OnPropertyChanged(nameof(ShowPriceChangeRow5));
            OnPropertyChanged(nameof(ShowPriceChangeRow6));
            OnPropertyChanged(nameof(ShowPriceChangeRow7));
            OnPropertyChanged(nameof(ShowPriceChangeRow8));
            OnPropertyChanged(nameof(ShowPriceChangeRow9));
            OnPropertyChanged(nameof(ShowPriceChangeRow10));
            OnPropertyChanged(nameof(ShowPriceChangeRow11));
        }

        // ========== INotifyPropertyChanged ==========
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name, so property setters
        /// can call this without arguments. Explicit names are passed for the computed rows.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Writes storage and notifies only when the value differs by object.Equals, and returns
        /// whether it changed. FormType, WarehouseAtItemLevel and MaintainSalesPriceWithMrp use
        /// that result so their side effects run only on real changes. Example: assigning true to a
        /// flag that is already true returns false and raises nothing.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value)) return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
