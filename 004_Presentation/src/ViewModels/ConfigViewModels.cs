/*
 * This view model backs an editing form for the sale and purchase item pricing-mode settings. It
 * first reads the current company values from CompSettings into backing fields, turning stored
 * codes into display strings through CommonFnc. The user then edits them through bound properties,
 * and on OK the display strings are turned back into codes and handed to RequestClose listeners
 * inside a PricingModeConfigResultEventArgs. Setting a pricing mode, a select mode or an
 * update-back flag reruns UpdateFieldVisibility, which decides which dependent options are shown
 * and clears any option that becomes hidden. Nothing is written to CompSettings here; a Saved
 * value of false marks a close without saving. ConfigSettingsResultEventArgs is a separate result
 * carrier for voucher-type settings.
 */
using Controller.Constants;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Result payload raised through RequestClose. When Saved is false, only that flag is set and
    /// every setting keeps its default of 0 or false, so a listener should check Saved before
    /// reading any of them.
    /// </summary>
    public class PricingModeConfigResultEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor. It is true only when ExecuteOk builds the args after
        /// ValidateForm passes.
        /// </summary>
        public bool Saved { get; }

        // Sale pricing settings
        public int PricingMode { get; set; }
        /// <summary>
        /// Copied straight from TreatMRPAsSalePrice, which has no visibility rule, so this value is
        /// never cleared by UpdateFieldVisibility.
        /// </summary>
        public bool MakeMRPAsSalePrice { get; set; }
        /// <summary>
        /// Holds the code that CommonFnc.pricingModeApplicableToName2Code returns for the selected
        /// display text, not the text itself.
        /// </summary>
        public int PricingModeApplicableTo { get; set; }
        /// <summary>
        /// Holds the code from CommonFnc.pirFullName2Mode. When the select-mode field was hidden,
        /// the name passed in is "", so this holds whatever that helper returns for an empty name.
        /// </summary>
        public int PIRPriceMode { get; set; }
        public bool UpdatePIRPriceDiscFromSaleVch { get; set; }
        public bool AutoUpdateSelectedPIR { get; set; }
        public bool CheckTransactionUnitWise { get; set; }
        public bool PriceListAfterParty { get; set; }
        public bool PriceListAfterItem { get; set; }
        /// <summary>
        /// A bool here, although the stored setting is numeric and is loaded as CategoryTypeSales
        /// == 1. Converting it back to the stored form is left to the listener.
        /// </summary>
        public bool PriceCategoryAtUserLevel { get; set; }

        // Purchase pricing settings
        public int PricingModeForPurc { get; set; }
        public int PricingModeApplicableToForPurc { get; set; }
        public int PIRPriceModeForPurc { get; set; }
        public bool UpdatePIRPriceDiscFromPurcVch { get; set; }
        public bool AutoUpdateSelectedPIRForPurc { get; set; }
        public bool CheckTransactionUnitWiseForPurc { get; set; }
        public bool PriceListAfterPartyForPurc { get; set; }
        public bool PriceListAfterItemForPurc { get; set; }
        /// <summary>
        /// Purchase counterparts of the sale values above, filled from the purchase-side properties
        /// in ExecuteOk.
        /// </summary>
        public bool PriceCategoryAtUserLevelForPurc { get; set; }

        public PricingModeConfigResultEventArgs(bool saved) { Saved = saved; }
    }

    /// <summary>
    /// The state falls into three groups: editable sale and purchase values, derived Is...Visible
    /// flags, and the fixed option lists that the combo boxes show. The visibility flags are only
    /// meaningful right after an UpdateFieldVisibility pass.
    /// </summary>
    public class ConfigGenericViewModel : INotifyPropertyChanged
    {
        // Sale Pricing Properties
        private string pricingModeForSale;
        /// <summary>
        /// Holds an entry from SelectModeForSaleItems, or "" once UpdateFieldVisibility clears it
        /// because the party-item pricing mode is not selected.
        /// </summary>
        private string selectModeForSale;
        private bool updateBackPriceFromVoucherSale;
        private bool updateBackWithoutAskingSale;
        private string abovePricingModeApplicableToSale;
        private bool checkTransactionUnitWise;
        private bool priceListAfterParty;
        private bool priceListAfterItem;
        private bool priceCategoryAtUserLevel;
        private bool treatMRPAsSalePrice;

        // Purchase Pricing Properties
        private string pricingModeForPurchase;
        /// <summary>
        /// Purchase counterpart of selectModeForSale, cleared to "" under the same rule.
        /// </summary>
        private string selectModeForPurchase;
        private bool updateBackPriceFromVoucherPurchase;
        private bool updateBackWithoutAskingPurchase;
        private bool checkTransactionUnitWiseForPurc;
        private bool priceListAfterPartyForPurc;
        private bool priceListAfterItemForPurc;
        private bool priceCategoryAtUserLevelForPurc;
        private string abovePricingModeApplicableToPurchase;

        // Visibility Control Properties
        private bool isMultiplePriceListOptionsVisible;
        private bool isCheckTransactionUnitWiseVisible;
        private bool isSelectModeForSaleVisible;
        private bool isUpdateBackPriceFromVoucherSaleVisible;
        private bool isUpdateBackWithoutAskingSaleVisible;
        private bool isCheckTransactionUnitWisePurchaseVisible;
        private bool isMultiplePriceListOptionsPurchaseVisible;
        private bool isSelectModeForPurchaseVisible;
        private bool isUpdateBackPriceFromVoucherPurchaseVisible;
        private bool isUpdateBackWithoutAskingPurchaseVisible;

        /// <summary>
        /// Re-entrancy guard for UpdateFieldVisibility. If a PropertyChanged listener sets a
        /// property whose setter calls UpdateFieldVisibility during a pass, the nested call returns
        /// at once instead of recursing mid-computation.
        /// </summary>
        private bool isUpdatingVisibility;

        /// <summary>
        /// Fixed at construction. It decides whether ConfigureForPopupMode rewires the top bar.
        /// </summary>
        private bool _isPopupMode;

        // Sale Public Properties
        public string PricingModeForSale
        {
            get => pricingModeForSale;
            // The setter raises PropertyChanged before recomputing visibility, so listeners see
            // the new value first; UpdateFieldVisibility may then clear dependent fields and raise
            // more notifications. There is no equality check, so assigning the same value still
            // notifies and reruns the pass.
            set { pricingModeForSale = value; OnPropertyChanged(nameof(PricingModeForSale)); UpdateFieldVisibility(); }
        }

        public string SelectModeForSale
        {
            get => selectModeForSale;
            // Selecting "Mixed Mode" hides the update-back option, and the pass triggered here
            // then clears both update-back flags.
            set { selectModeForSale = value; OnPropertyChanged(nameof(SelectModeForSale)); UpdateFieldVisibility(); }
        }

        public bool UpdateBackPriceFromVoucherSale
        {
            get => updateBackPriceFromVoucherSale;
            // This flag drives the visibility of UpdateBackWithoutAskingSale, so turning it off
            // also clears that dependent flag in the same pass.
            set { updateBackPriceFromVoucherSale = value; OnPropertyChanged(nameof(UpdateBackPriceFromVoucherSale)); UpdateFieldVisibility(); }
        }

        public bool UpdateBackWithoutAskingSale
        {
            get => updateBackWithoutAskingSale;
            // No visibility pass runs here, because no other field depends on this value.
            set { updateBackWithoutAskingSale = value; OnPropertyChanged(nameof(UpdateBackWithoutAskingSale)); }
        }

        public string AbovePricingModeApplicableToSale
        {
            get => abovePricingModeApplicableToSale;
            // No visibility rule uses this value. It is only checked by ValidateForm against
            // "Discount/Markup".
            set { abovePricingModeApplicableToSale = value; OnPropertyChanged(nameof(AbovePricingModeApplicableToSale)); }
        }

        public bool CheckTransactionUnitWise
        {
            get => checkTransactionUnitWise;
            set { checkTransactionUnitWise = value; OnPropertyChanged(nameof(CheckTransactionUnitWise)); }
        }

        public bool PriceListAfterParty
        {
            get => priceListAfterParty;
            set { priceListAfterParty = value; OnPropertyChanged(nameof(PriceListAfterParty)); }
        }

        public bool PriceListAfterItem
        {
            get => priceListAfterItem;
            set { priceListAfterItem = value; OnPropertyChanged(nameof(PriceListAfterItem)); }
        }

        public bool PriceCategoryAtUserLevel
        {
            get => priceCategoryAtUserLevel;
            set { priceCategoryAtUserLevel = value; OnPropertyChanged(nameof(PriceCategoryAtUserLevel)); }
        }

        public bool TreatMRPAsSalePrice
        {
            get => treatMRPAsSalePrice;
            set { treatMRPAsSalePrice = value; OnPropertyChanged(nameof(TreatMRPAsSalePrice)); }
        }

        // Purchase Public Properties
        public string PricingModeForPurchase
        {
            get => pricingModeForPurchase;
            // Mirrors PricingModeForSale for the purchase side and reruns the same combined pass,
            // which recomputes sale visibility as well.
            set { pricingModeForPurchase = value; OnPropertyChanged(nameof(PricingModeForPurchase)); UpdateFieldVisibility(); }
        }

        public string SelectModeForPurchase
        {
            get => selectModeForPurchase;
            // Choosing "Mixed Mode" hides and clears both purchase update-back flags.
            set { selectModeForPurchase = value; OnPropertyChanged(nameof(SelectModeForPurchase)); UpdateFieldVisibility(); }
        }

        public bool UpdateBackPriceFromVoucherPurchase
        {
            get => updateBackPriceFromVoucherPurchase;
            // Turning this off clears UpdateBackWithoutAskingPurchase in the pass that follows.
            set { updateBackPriceFromVoucherPurchase = value; OnPropertyChanged(nameof(UpdateBackPriceFromVoucherPurchase)); UpdateFieldVisibility(); }
        }

        public bool UpdateBackWithoutAskingPurchase
        {
            get => updateBackWithoutAskingPurchase;
            set { updateBackWithoutAskingPurchase = value; OnPropertyChanged(nameof(UpdateBackWithoutAskingPurchase)); }
        }

        public bool CheckTransactionUnitWiseForPurc
        {
            get => checkTransactionUnitWiseForPurc;
            set { checkTransactionUnitWiseForPurc = value; OnPropertyChanged(nameof(CheckTransactionUnitWiseForPurc)); }
        }

        public bool PriceListAfterPartyForPurc
        {
            get => priceListAfterPartyForPurc;
            set { priceListAfterPartyForPurc = value; OnPropertyChanged(nameof(PriceListAfterPartyForPurc)); }
        }

        public bool PriceListAfterItemForPurc
        {
            get => priceListAfterItemForPurc;
            set { priceListAfterItemForPurc = value; OnPropertyChanged(nameof(PriceListAfterItemForPurc)); }
        }

        public bool PriceCategoryAtUserLevelForPurc
        {
            get => priceCategoryAtUserLevelForPurc;
            set { priceCategoryAtUserLevelForPurc = value; OnPropertyChanged(nameof(PriceCategoryAtUserLevelForPurc)); }
        }

        public string AbovePricingModeApplicableToPurchase
        {
            get => abovePricingModeApplicableToPurchase;
            set { abovePricingModeApplicableToPurchase = value; OnPropertyChanged(nameof(AbovePricingModeApplicableToPurchase)); }
        }

        // Visibility Properties
        public bool IsMultiplePriceListOptionsVisible
        {
            // Although this setter is public, UpdateFieldVisibility overwrites every visibility
            // flag on each pass, so a value set from outside lasts only until the next pass.
            get => isMultiplePriceListOptionsVisible;
            set { isMultiplePriceListOptionsVisible = value; OnPropertyChanged(nameof(IsMultiplePriceListOptionsVisible)); }
        }

        public bool IsCheckTransactionUnitWiseVisible
        {
            get => isCheckTransactionUnitWiseVisible;
            set { isCheckTransactionUnitWiseVisible = value; OnPropertyChanged(nameof(IsCheckTransactionUnitWiseVisible)); }
        }

        public bool IsSelectModeForSaleVisible
        {
            get => isSelectModeForSaleVisible;
            set { isSelectModeForSaleVisible = value; OnPropertyChanged(nameof(IsSelectModeForSaleVisible)); }
        }

        public bool IsUpdateBackPriceFromVoucherSaleVisible
        {
            get => isUpdateBackPriceFromVoucherSaleVisible;
            set { isUpdateBackPriceFromVoucherSaleVisible = value; OnPropertyChanged(nameof(IsUpdateBackPriceFromVoucherSaleVisible)); }
        }

        public bool IsUpdateBackWithoutAskingSaleVisible
        {
            get => isUpdateBackWithoutAskingSaleVisible;
            set { isUpdateBackWithoutAskingSaleVisible = value; OnPropertyChanged(nameof(IsUpdateBackWithoutAskingSaleVisible)); }
        }

        public bool IsCheckTransactionUnitWisePurchaseVisible
        {
            get => isCheckTransactionUnitWisePurchaseVisible;
            set { isCheckTransactionUnitWisePurchaseVisible = value; OnPropertyChanged(nameof(IsCheckTransactionUnitWisePurchaseVisible)); }
        }

        public bool IsMultiplePriceListOptionsPurchaseVisible
        {
            get => isMultiplePriceListOptionsPurchaseVisible;
            set { isMultiplePriceListOptionsPurchaseVisible = value; OnPropertyChanged(nameof(IsMultiplePriceListOptionsPurchaseVisible)); }
        }

        public bool IsSelectModeForPurchaseVisible
        {
            get => isSelectModeForPurchaseVisible;
            set { isSelectModeForPurchaseVisible = value; OnPropertyChanged(nameof(IsSelectModeForPurchaseVisible)); }
        }

        public bool IsUpdateBackPriceFromVoucherPurchaseVisible
        {
            get => isUpdateBackPriceFromVoucherPurchaseVisible;
            set { isUpdateBackPriceFromVoucherPurchaseVisible = value; OnPropertyChanged(nameof(IsUpdateBackPriceFromVoucherPurchaseVisible)); }
        }

        public bool IsUpdateBackWithoutAskingPurchaseVisible
        {
            get => isUpdateBackWithoutAskingPurchaseVisible;
            set { isUpdateBackWithoutAskingPurchaseVisible = value; OnPropertyChanged(nameof(IsUpdateBackWithoutAskingPurchaseVisible)); }
        }

        /// <summary>
        /// Holds a single entry built in InitializeTopMenu. ConfigureForPopupMode reaches it by
        /// index 0.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Bound to ExecuteOk, which validates and then raises RequestClose with Saved set to true.
        /// </summary>
        public ICommand OkCommand { get; }

        public bool IsPopupMode
        {
            get => _isPopupMode;
            set { _isPopupMode = value; OnPropertyChanged(nameof(IsPopupMode)); }
        }

        /// <summary>
        /// These texts double as match keys: UpdateFieldVisibility compares PricingModeForSale
        /// against exact literals such as "Multiple Price List for Items". Renaming an entry here
        /// without changing the matching literal there would leave its dependent options hidden.
        /// </summary>
        public ObservableCollection<string> PricingModeForSaleItems { get; } = new ObservableCollection<string> {
            "Show Party's Last Prices in Sales Vouchers",
            "Party-Item-wise Price/Discount Structure",
            "Item Quantity-wise Price/Discount Structure",
            "Multiple Price List for Items",
            "Last Item Price",
            "Default (Pick from Item Master)"
        };

        /// <summary>
        /// The last entry, "Mixed Mode", is the one value that hides the update-back options even
        /// when select mode is visible.
        /// </summary>
        public ObservableCollection<string> SelectModeForSaleItems { get; } = new ObservableCollection<string> {
            "Party-Item-wise",
            "Party-Item Group-wise",
            "Party Group-Item-wise",
            "Party Group-Item Group-wise",
            "Mixed Mode"
        };

        /// <summary>
        /// ValidateForm refers to the "Discount/Markup" text by value. "Price/MRP" and "Both"
        /// always pass validation.
        /// </summary>
        public ObservableCollection<string> AbovePricingModeApplicableToSaleItems { get; } = new ObservableCollection<string>
        {
            "Price/MRP",
            "Discount/Markup",
            "Both"
        };

        /// <summary>
        /// Differs from the sale list in its first and third texts. The first text is matched
        /// literally in the purchase branch of UpdateFieldVisibility.
        /// </summary>
        public ObservableCollection<string> PricingModeForPurchaseItems { get; } = new ObservableCollection<string>
        {
            "Show Party's Last Prices in Purchase Vouchers",
            "Party-Item-wise Price/Discount Structure",
            "Item Quantity-wise Price, Discount Structure",
            "Multiple Price List for Items",
            "Last Item Price",
            "Default (Pick from Item Master)"
        };

        public ObservableCollection<string> SelectModeForPurchaseItems { get; } = new ObservableCollection<string>
        {
            "Party-Item-wise",
            "Party-Item Group-wise",
            "Party Group-Item-wise",
            "Party Group-Item Group-wise",
            "Mixed Mode"
        };

        public ObservableCollection<string> AbovePricingModeApplicableToPurchaseItems { get; } = new ObservableCollection<string>
        {
            "Price/MRP",
            "Discount/Markup",
            "Both"
        };

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised with Saved set to true and filled values from ExecuteOk, and with only Saved set
        /// to false from the back or close commands.
        /// </summary>
        public event EventHandler<PricingModeConfigResultEventArgs> RequestClose;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only ExecuteOk goes through this method. RaiseCloseWithoutSaving invokes the event
        /// directly, so an override here sees only saved closes.
        /// </summary>
        protected virtual void OnRequestClose(PricingModeConfigResultEventArgs args)
        {
            RequestClose?.Invoke(this, args);
        }

        /// <summary>
        /// Both flags start as true and are overwritten in LoadFromCompSettings. ValidateForm acts
        /// on them only when both are false.
        /// </summary>
        private bool isDiscountEnabled = true;
        private bool isMarkupEnabled = true;

        /// <summary>
        /// The order matters here. ConfigureForPopupMode edits TopMenu[0], so it must follow
        /// InitializeTopMenu. LoadFromCompSettings writes backing fields directly, so no
        /// notifications or visibility passes run during loading, and one final pass then derives
        /// everything.
        /// </summary>
        public ConfigGenericViewModel(bool isPopupMode = false)
        {
            _isPopupMode = isPopupMode;
            OkCommand = new RelayCommand(ExecuteOk);
            InitializeTopMenu();
            if (isPopupMode)
            {
                ConfigureForPopupMode();
            }
            LoadFromCompSettings();
            // This pass can change loaded values. For example, if the stored sale mode maps to
            // "Last Item Price" while priceListAfterParty was loaded as true, that flag is reset
            // to false, and pressing OK would send false.
            UpdateFieldVisibility();
        }

        /// <summary>
        /// String fields come from CommonFnc code-to-name lookups so that they match the combo box
        /// texts. Each category flag is true only when its stored type is exactly 1.
        /// </summary>
        private void LoadFromCompSettings()
        {
            // Sale Pricing Settings
            this.pricingModeForSale = CommonFnc.pricingModeCode2Name(CompSettings.PricingMode);
            this.treatMRPAsSalePrice = CompSettings.MakeMRPAsSalePrice;
            this.selectModeForSale = CommonFnc.pirMode2FullName(CompSettings.PIRPriceMode);
            this.updateBackPriceFromVoucherSale = CompSettings.UpdatePIRPriceDiscFromSaleVch;
            this.updateBackWithoutAskingSale = CompSettings.AutoUpdateSelectedPIR;
            this.abovePricingModeApplicableToSale = CommonFnc.pricingModeApplicableToCode2Name(CompSettings.PricingModeApplicableTo);
            this.checkTransactionUnitWise = CompSettings.CheckTransactionUnitWise;
            this.priceListAfterParty = CompSettings.InputPCWithParty;
            this.priceListAfterItem = CompSettings.InputPCWithItem;
            // For example, a CategoryTypeSales of 1 gives true, while 0 or 2 gives false.
            this.priceCategoryAtUserLevel = CompSettings.CategoryTypeSales == 1;

            // Purchase Pricing Settings
            this.pricingModeForPurchase = CommonFnc.pricingModeCode2NameForPurchase(CompSettings.PricingModeForPurc);
            this.selectModeForPurchase = CommonFnc.pirMode2FullName(CompSettings.PIRPriceModeForPurc);
            this.updateBackPriceFromVoucherPurchase = CompSettings.UpdatePIRPriceDiscFromPurcVch;
            this.updateBackWithoutAskingPurchase = CompSettings.AutoUpdateSelectedPIRForPurc;
            this.abovePricingModeApplicableToPurchase = CommonFnc.pricingModeApplicableToCode2Name(CompSettings.PricingModeApplicableToForPurc);
            this.checkTransactionUnitWiseForPurc = CompSettings.CheckTransactionUnitWiseForPurc;
            this.priceListAfterPartyForPurc = CompSettings.InputPCWithPartyForPurc;
            this.priceListAfterItemForPurc = CompSettings.InputPCWithItemForPurc;
            this.priceCategoryAtUserLevelForPurc = CompSettings.CategoryTypePurc == 1;

            // Only a type of exactly 3 counts as disabled; any other value, including 0, leaves
            // the option enabled.
            isDiscountEnabled = CompSettings.ItemWiseDiscountType != 3;
            isMarkupEnabled = CompSettings.ItemWiseMarkupType != 3;
        }

        /// <summary>
        /// Overrides the two flags loaded from CompSettings. Only ValidateForm reads them, so a
        /// call made before OK changes what validation accepts. Passing 3 for both makes
        /// "Discount/Markup" rejected on either side.
        /// </summary>
        public void SetItemWiseDiscMarkupTypes(int itemWiseDiscType, int itemWiseMarkupType)
        {
            isDiscountEnabled = itemWiseDiscType != 3;
            isMarkupEnabled = itemWiseMarkupType != 3;
        }

        /// <summary>
        /// Builds the single top-bar entry. Its back command closes the form without saving.
        /// </summary>
        private void InitializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Item Pricing Mode in Voucher",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(BackCommandExecute)
                }
            };
        }

        private void BackCommandExecute(object parameter)
        {
            RaiseCloseWithoutSaving();
        }

        /// <summary>
        /// Raises RequestClose with only Saved set to false and bypasses OnRequestClose. Any values
        /// edited in the form are not included.
        /// </summary>
        public void RaiseCloseWithoutSaving()
        {
            RequestClose?.Invoke(this, new PricingModeConfigResultEventArgs(false));
        }

        /// <summary>
        /// In popup mode, the back and star icons are removed, and the settings icon becomes a
        /// close icon whose command also closes without saving. This assumes TopMenu already holds
        /// its entry.
        /// </summary>
        private void ConfigureForPopupMode()
        {
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            TopMenu[0].ToggleSettingsCommand = new RelayCommand(_ =>
            {
                RaiseCloseWithoutSaving();
            });
        }

        /// <summary>
        /// Works in two phases. First it computes every visibility flag from the current
        /// selections; then it clears the backing field of each hidden option, raising
        /// PropertyChanged only for fields that actually change. Within the first phase, each
        /// update-back-without-asking flag reads the update-back visibility computed just before
        /// it.
        /// </summary>
        private void UpdateFieldVisibility()
        {
            if (isUpdatingVisibility)
                return;

            isUpdatingVisibility = true;

            try
            {
                // Sale visibility logic
                IsCheckTransactionUnitWiseVisible = PricingModeForSale == "Show Party's Last Prices in Sales Vouchers" ||
                                                      PricingModeForSale == "Last Item Price";
                IsMultiplePriceListOptionsVisible = PricingModeForSale == "Multiple Price List for Items";
                IsSelectModeForSaleVisible = PricingModeForSale == "Party-Item-wise Price/Discount Structure";
                // Worked example: with the pricing mode "Party-Item-wise Price/Discount Structure"
                // and select mode "Party-Item-wise", this is true; with select mode "Mixed Mode",
                // "" or null, it is false.
                IsUpdateBackPriceFromVoucherSaleVisible = PricingModeForSale == "Party-Item-wise Price/Discount Structure" &&
                                                            !string.IsNullOrEmpty(SelectModeForSale) &&
                                                            SelectModeForSale != "Mixed Mode";
                // Reads the flag before this pass resets anything. If the parent option has just
                // been hidden, the first operand is already false, so the result is false either
                // way.
                IsUpdateBackWithoutAskingSaleVisible = IsUpdateBackPriceFromVoucherSaleVisible && UpdateBackPriceFromVoucherSale;

                // Purchase visibility logic
                IsCheckTransactionUnitWisePurchaseVisible = PricingModeForPurchase == "Show Party's Last Prices in Purchase Vouchers" ||
                                                             PricingModeForPurchase == "Last Item Price";
                IsMultiplePriceListOptionsPurchaseVisible = PricingModeForPurchase == "Multiple Price List for Items";
                IsSelectModeForPurchaseVisible = PricingModeForPurchase == "Party-Item-wise Price/Discount Structure";
                IsUpdateBackPriceFromVoucherPurchaseVisible = PricingModeForPurchase == "Party-Item-wise Price/Discount Structure" &&
                                                               !string.IsNullOrEmpty(SelectModeForPurchase) &&
                                                               SelectModeForPurchase != "Mixed Mode";
                IsUpdateBackWithoutAskingPurchaseVisible = IsUpdateBackPriceFromVoucherPurchaseVisible && UpdateBackPriceFromVoucherPurchase;

                // Reset hidden sale properties
                if (!IsCheckTransactionUnitWiseVisible && checkTransactionUnitWise)
                {
                    checkTransactionUnitWise = false;
                    OnPropertyChanged(nameof(CheckTransactionUnitWise));
                }

                // All three price-list flags depend on the single "Multiple Price List for Items"
                // choice, so leaving that mode clears all of them together.
                if (!IsMultiplePriceListOptionsVisible)
                {
                    if (priceListAfterParty)
                    {
                        priceListAfterParty = false;
                        OnPropertyChanged(nameof(PriceListAfterParty));
                    }
                    if (priceListAfterItem)
                    {
                        priceListAfterItem = false;
                        OnPropertyChanged(nameof(PriceListAfterItem));
                    }
                    if (priceCategoryAtUserLevel)
                    {
                        priceCategoryAtUserLevel = false;
                        OnPropertyChanged(nameof(PriceCategoryAtUserLevel));
                    }
                }

                // A hidden select mode is normalised to "". A null value also differs from "", so
                // it is replaced too, and a notification is raised.
                if (!IsSelectModeForSaleVisible && selectModeForSale != "")
                {
                    selectModeForSale = "";
                    OnPropertyChanged(nameof(SelectModeForSale));
                }

                // The visibility used here was computed in the first phase. Clearing the select
                // mode just above therefore needs no second pass to hide this flag.
                if (!IsUpdateBackPriceFromVoucherSaleVisible && updateBackPriceFromVoucherSale)
                {
                    updateBackPriceFromVoucherSale = false;
                    OnPropertyChanged(nameof(UpdateBackPriceFromVoucherSale));
                }

                if (!IsUpdateBackWithoutAskingSaleVisible && updateBackWithoutAskingSale)
                {
                    updateBackWithoutAskingSale = false;
                    OnPropertyChanged(nameof(UpdateBackWithoutAskingSale));
                }

                // Reset hidden purchase properties
                if (!IsCheckTransactionUnitWisePurchaseVisible && checkTransactionUnitWiseForPurc)
                {
                    checkTransactionUnitWiseForPurc = false;
                    OnPropertyChanged(nameof(CheckTransactionUnitWiseForPurc));
                }

                if (!IsMultiplePriceListOptionsPurchaseVisible)
                {
                    if (priceListAfterPartyForPurc)
                    {
                        priceListAfterPartyForPurc = false;
                        OnPropertyChanged(nameof(PriceListAfterPartyForPurc));
                    }
                    if (priceListAfterItemForPurc)
                    {
                        priceListAfterItemForPurc = false;
                        OnPropertyChanged(nameof(PriceListAfterItemForPurc));
                    }
                    if (priceCategoryAtUserLevelForPurc)
                    {
                        priceCategoryAtUserLevelForPurc = false;
                        OnPropertyChanged(nameof(PriceCategoryAtUserLevelForPurc));
                    }
                }

                // Purchase counterpart: a hidden purchase select mode is set to "".
                if (!IsSelectModeForPurchaseVisible && selectModeForPurchase != "")
                {
                    selectModeForPurchase = "";
                    OnPropertyChanged(nameof(SelectModeForPurchase));
                }

                if (!IsUpdateBackPriceFromVoucherPurchaseVisible && updateBackPriceFromVoucherPurchase)
                {
                    updateBackPriceFromVoucherPurchase = false;
                    OnPropertyChanged(nameof(UpdateBackPriceFromVoucherPurchase));
                }

                if (!IsUpdateBackWithoutAskingPurchaseVisible && updateBackWithoutAskingPurchase)
                {
                    updateBackWithoutAskingPurchase = false;
                    OnPropertyChanged(nameof(UpdateBackWithoutAskingPurchase));
                }
            }
            finally
            {
                // The guard is released even if a PropertyChanged handler throws, so later edits
                // still recompute visibility.
                isUpdatingVisibility = false;
            }
        }

        /// <summary>
        /// Blocks only when both discount and markup are disabled and a side is set to
        /// "Discount/Markup". Sale is checked before purchase, so at most one error is shown per
        /// attempt.
        /// </summary>
        private bool ValidateForm()
        {
            if (!isDiscountEnabled && !isMarkupEnabled)
            {
                if (AbovePricingModeApplicableToSale == "Discount/Markup")
                {
                    PopupService.Instance.ShowError("Validation Error", "Both discount and markup are disabled in the company, hence pricing mode cannot be applied to 'Discount/Markup'.", null);
                    return false;
                }
                if (AbovePricingModeApplicableToPurchase == "Discount/Markup")
                {
                    PopupService.Instance.ShowError("Validation Error", "Both discount and markup are disabled in the company, hence pricing mode cannot be applied to 'Discount/Markup'.", null);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// If validation fails, no event fires and the form stays open. Otherwise, display strings
        /// are converted back to codes through CommonFnc.
        /// </summary>
        private void ExecuteOk(object parameter)
        {
            if (!ValidateForm()) return;
            
            // Hidden options were already cleared by UpdateFieldVisibility, so the values sent are
            // the visible ones plus their reset defaults.
            PricingModeConfigResultEventArgs args = new PricingModeConfigResultEventArgs(true)
            {
                // Sale settings
                PricingMode = CommonFnc.pricingModeName2Code(this.PricingModeForSale),
                MakeMRPAsSalePrice = this.TreatMRPAsSalePrice,
                PricingModeApplicableTo = CommonFnc.pricingModeApplicableToName2Code(this.AbovePricingModeApplicableToSale),
                PIRPriceMode = CommonFnc.pirFullName2Mode(this.SelectModeForSale),
                UpdatePIRPriceDiscFromSaleVch = this.UpdateBackPriceFromVoucherSale,
                AutoUpdateSelectedPIR = this.UpdateBackWithoutAskingSale,
                CheckTransactionUnitWise = this.CheckTransactionUnitWise,
                PriceListAfterParty = this.PriceListAfterParty,
                PriceListAfterItem = this.PriceListAfterItem,
                PriceCategoryAtUserLevel = this.PriceCategoryAtUserLevel,

                // Purchase settings
                PricingModeForPurc = CommonFnc.pricingModeName2Code(this.PricingModeForPurchase),
                PricingModeApplicableToForPurc = CommonFnc.pricingModeApplicableToName2Code(this.AbovePricingModeApplicableToPurchase),
                PIRPriceModeForPurc = CommonFnc.pirFullName2Mode(this.SelectModeForPurchase),
                UpdatePIRPriceDiscFromPurcVch = this.UpdateBackPriceFromVoucherPurchase,
                AutoUpdateSelectedPIRForPurc = this.UpdateBackWithoutAskingPurchase,
                CheckTransactionUnitWiseForPurc = this.CheckTransactionUnitWiseForPurc,
                PriceListAfterPartyForPurc = this.PriceListAfterPartyForPurc,
                PriceListAfterItemForPurc = this.PriceListAfterItemForPurc,
                PriceCategoryAtUserLevelForPurc = this.PriceCategoryAtUserLevelForPurc
            };
            // Goes through OnRequestClose, so a subclass override can intercept saved results.
            OnRequestClose(args);
        }
    }

    /// <summary>
    /// Result carrier for a voucher-type settings form. The dictionary maps int keys to bool flags
    /// and is stored exactly as passed in.
    /// </summary>
    public class ConfigSettingsResultEventArgs : EventArgs
    {
        public Dictionary<int, bool> VoucherTypeSettings { get; }
        public bool IsSaved { get; }
        public bool AllowReprintingOfDocuments { get; }
        public bool ShowTransactionsWithCtrlH { get; }

        /// <summary>
        /// The two trailing flags default to true when a caller omits them, so a close that passes
        /// only the dictionary and IsSaved reports both as enabled.
        /// </summary>
        public ConfigSettingsResultEventArgs(
            Dictionary<int, bool> voucherTypeSettings,
            bool isSaved,
            bool allowReprintingOfDocuments = true,
            bool showTransactionsWithCtrlH = true)
        {
            VoucherTypeSettings = voucherTypeSettings;
            IsSaved = isSaved;
            AllowReprintingOfDocuments = allowReprintingOfDocuments;
            ShowTransactionsWithCtrlH = showTransactionsWithCtrlH;
        }
    }
}
