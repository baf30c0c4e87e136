/*
 * Holds the item master form's bindable state (prices, discounts, markups, tax, stock, broker and
 * visibility flags), its commands and events, and the checks run when a field is left and when the
 * item is saved. ValidateRequiredFields runs a fixed chain: name, alias, unit, group, tax
 * category, HSN/SAC, then packing unit. It raises FocusRequested with a field key at most
 * failures. Shared flags steer every check: _suppressValidation bypasses them, and
 * _isShowingMessage is held while a message is up so nested checks stay silent. Group validation
 * captures the optional field values, reloads the master config, may open the optional fields
 * popup, then queues the category popup and a finalizing step that releases _isValidatingGroup.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Enums;
using Heimdall;
using Newtonsoft.Json;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.ViewModels
{
    public partial class ItemMastViewModel : ViewModelBase, IKeyHandler
    {
        public bool IsCriticalLevel
        {
            get => _isCriticalLevel;
            set
            {
                _isCriticalLevel = value;
                OnPropertyChanged(nameof(IsCriticalLevel));
                // IsCriticalLevelButtonVisible has no field of its own and reads IsCriticalLevel,
                // so it must be announced here too or its binding would keep showing the old
                // visibility.
                OnPropertyChanged(nameof(IsCriticalLevelButtonVisible));
            }
        }

        public bool IsCriticalLevelButtonVisible => IsCriticalLevel;

        /// <summary>
        /// Like most properties below, this setter stores the value and raises change notification
        /// every time, even when the value has not changed; DoNotMaintainStkBal is the one that
        /// returns early on an equal value.
        /// </summary>
        public bool PackingUnitReq
        {
            get => _packingUnitReq;
            set { _packingUnitReq = value; OnPropertyChanged(nameof(PackingUnitReq)); }
        }

        public string PackingUnitName
        {
            get => _packingUnitName;
            set { _packingUnitName = value; OnPropertyChanged(nameof(PackingUnitName)); }
        }

        public string ConFactorPU
        {
            get => _conFactorPU;
            set { _conFactorPU = value; OnPropertyChanged(nameof(ConFactorPU)); }
        }

        public string SalePricePU
        {
            get => _salePricePU;
            set { _salePricePU = value; OnPropertyChanged(nameof(SalePricePU)); }
        }

        public string PurcPricePU
        {
            get => _purcPricePU;
            set { _purcPricePU = value; OnPropertyChanged(nameof(PurcPricePU)); }
        }

        public string StockValMethod
        {
            get => _stockValMethod;
            set { _stockValMethod = value; OnPropertyChanged(nameof(StockValMethod)); }
        }
        public string PurchaseAccount
        {
            get => _purchaseAccount;
            set { _purchaseAccount = value; OnPropertyChanged(nameof(PurchaseAccount)); }
        }
        public string SalesAccount
        {
            get => _salesAccount;
            set { _salesAccount = value; OnPropertyChanged(nameof(SalesAccount)); }
        }

        public bool IsBatchAndExpiryVisible
        {
            get => _isBatchAndExpiryVisible;
            set
            {
                _isBatchAndExpiryVisible = value;
                OnPropertyChanged(nameof(IsBatchAndExpiryVisible));
            }
        }
        public bool IsParamVisible
        {
            get => _isParamVisible;
            set
            {
                _isParamVisible = value;
                OnPropertyChanged(nameof(IsParamVisible));
            }
        }
        public bool IsBCNVisible
        {
            get => _isBCNVisible;
            set
            {
                _isBCNVisible = value;
                OnPropertyChanged(nameof(IsBCNVisible));
            }
        }
        public bool IsSerialNoVisible
        {
            get => _isSerialNoVisible;
            set
            {
                _isSerialNoVisible = value;
                OnPropertyChanged(nameof(IsSerialNoVisible));
            }
        }
        public bool IsMRPVisible
        {
            get => _isMRPVisible;
            set
            {
                _isMRPVisible = value;
                OnPropertyChanged(nameof(IsMRPVisible));
            }
        }
        public bool BatchByBatchDetails
        {
            get => _batchByBatchDetails;
            set
            {
                _batchByBatchDetails = value;
                OnPropertyChanged(nameof(BatchByBatchDetails));
            }
        }
        public bool MaintainSerialNoTracking
        {
            get => _maintainSerialNoTracking;
            set
            {
                // Check if trying to enable Serial No when MRP-wise Stock is enabled
                if (value && IsMRPDetEnabled && !_suppressValidation)
                {
                    // A rejected change returns before the field is written or any notification is
                    // raised, so _maintainSerialNoTracking keeps its earlier value. Turning the
                    // flag off never hits this check, and it is skipped entirely while
                    // _suppressValidation is set.
                    PopupService.Instance.FieldInvalidMsg(
                        "MRP-wise Stock can not be maintained if Batch-wise/Parameterized/Serial No.-wise is enabled.", "Can't Proceed!");
                    return;
                }

                _maintainSerialNoTracking = value;

                OnPropertyChanged(nameof(MaintainSerialNoTracking));
            }
        }

        public short DefaultPricesAppliedOnSales
        {
            get => _defaultPricesAppliedOnSales;
            set { _defaultPricesAppliedOnSales = value; OnPropertyChanged(nameof(DefaultPricesAppliedOnSales)); }
        }

        public short DefaultPricesAppliedOnPurc
        {
            get => _defaultPricesAppliedOnPurc;
            set { _defaultPricesAppliedOnPurc = value; OnPropertyChanged(nameof(DefaultPricesAppliedOnPurc)); }
        }
        public string SalePriceDU
        {
            get => _salePriceDU;
            set { _salePriceDU = value; OnPropertyChanged(nameof(SalePriceDU)); }
        }

        public string PurchasePriceDU
        {
            get => _purchasePriceDU;
            set { _purchasePriceDU = value; OnPropertyChanged(nameof(PurchasePriceDU)); }
        }

        public string MinSalePriceDU
        {
            get => _minSalePriceDU;
            set { _minSalePriceDU = value; OnPropertyChanged(nameof(MinSalePriceDU)); }
        }
        public string SalesDiscount
        {
            get => _salesDiscount;
            set { _salesDiscount = value; OnPropertyChanged(nameof(SalesDiscount)); }
        }

        public string PurcDiscount
        {
            get => _purcDiscount;
            set { _purcDiscount = value; OnPropertyChanged(nameof(PurcDiscount)); }
        }
        public string CompoundSalesDisc
        {
            get => _compoundSalesDisc;
            set { _compoundSalesDisc = value; OnPropertyChanged(nameof(CompoundSalesDisc)); }
        }
        public string CompoundPurcDisc
        {
            get => _compoundPurcDisc;
            set { _compoundPurcDisc = value; OnPropertyChanged(nameof(CompoundPurcDisc)); }
        }

        /// <summary>
        /// Both compound flags are recomputed on each read from the company settings, comparing the
        /// stored int against the same CompoundDiscConOneLine member of ItemWiseMarkupDiscountType.
        /// </summary>
        public bool IsCompoundDiscVisible =>
            CompSettings.ItemWiseDiscountType == (int)ItemWiseMarkupDiscountType.CompoundDiscConOneLine;

        public bool IsCompoundMarkupVisible =>
            CompSettings.ItemWiseMarkupType == (int)ItemWiseMarkupDiscountType.CompoundDiscConOneLine;

        public bool SpecifyDiscStructureTaggingForSale
        {
            get => _specifyDiscStructureTaggingForSale;
            set
            {
                _specifyDiscStructureTaggingForSale = value;
                OnPropertyChanged(nameof(SpecifyDiscStructureTaggingForSale));
            }
        }

        public List<SaleDiscStructTaggingInfo> SaleDiscStructTagging
        {
            get => _saleDiscStructTagging;
            set
            {
                _saleDiscStructTagging = value;
                OnPropertyChanged(nameof(SaleDiscStructTagging));
            }
        }

        public bool SpecifyDiscStructureTaggingForPurc
        {
            get => _specifyDiscStructureTaggingForPurc;
            set
            {
                _specifyDiscStructureTaggingForPurc = value;
                OnPropertyChanged(nameof(SpecifyDiscStructureTaggingForPurc));
            }
        }

        public List<PurcDiscStructTaggingInfo> PurcDiscStructTagging
        {
            get => _purcDiscStructTagging;
            set
            {
                _purcDiscStructTagging = value;
                OnPropertyChanged(nameof(PurcDiscStructTagging));
            }
        }

        public string SaleMarkup
        {
            get => _saleMarkup;
            set { _saleMarkup = value; OnPropertyChanged(nameof(SaleMarkup)); }
        }

        public string PurcMarkup
        {
            get => _purcMarkup;
            set { _purcMarkup = value; OnPropertyChanged(nameof(PurcMarkup)); }
        }
        public string CompoundSalesMarkup
        {
            get => _compoundSalesMarkup;
            set { _compoundSalesMarkup = value; OnPropertyChanged(nameof(CompoundSalesMarkup)); }
        }

        public string CompoundPurcMarkup
        {
            get => _compoundPurcMarkup;
            set { _compoundPurcMarkup = value; OnPropertyChanged(nameof(CompoundPurcMarkup)); }
        }

        public bool SpecifyMarkupStructureTaggingForSale
        {
            get => _specifyMarkupStructureTaggingForSale;
            set
            {
                _specifyMarkupStructureTaggingForSale = value;
                OnPropertyChanged(nameof(SpecifyMarkupStructureTaggingForSale));
            }
        }

        public List<SaleMarkupStructTaggingInfo> SaleMarkupStructTagging
        {
            get => _saleMarkupStructTagging;
            set
            {
                _saleMarkupStructTagging = value;
                OnPropertyChanged(nameof(SaleMarkupStructTagging));
            }
        }

        public bool SpecifyMarkupStructureTaggingForPurc
        {
            get => _specifyMarkupStructureTaggingForPurc;
            set
            {
                _specifyMarkupStructureTaggingForPurc = value;
                OnPropertyChanged(nameof(SpecifyMarkupStructureTaggingForPurc));
            }
        }

        public List<PurcMarkupStructTaggingInfo> PurcMarkupStructTagging
        {
            get => _purcMarkupStructTagging;
            set
            {
                _purcMarkupStructTagging = value;
                OnPropertyChanged(nameof(PurcMarkupStructTagging));
            }
        }

        public bool MultiplePriceListForSale
        {
            get => _multiplePriceListForSale;
            set { _multiplePriceListForSale = value; OnPropertyChanged(nameof(MultiplePriceListForSale)); }
        }

        public bool TaxInclSalePrice
        {
            get => _taxInclSalePrice;
            set { _taxInclSalePrice = value; OnPropertyChanged(nameof(TaxInclSalePrice)); }
        }

        public bool TaxInclPurcPrice
        {
            get => _taxInclPurcPrice;
            set { _taxInclPurcPrice = value; OnPropertyChanged(nameof(TaxInclPurcPrice)); }
        }
        public string TaxRateLocal
        {
            get => _taxRateLocal;
            set { _taxRateLocal = value; OnPropertyChanged(nameof(TaxRateLocal)); }
        }

        public string TaxRateLocal1
        {
            get => _taxRateLocal1;
            set { _taxRateLocal1 = value; OnPropertyChanged(nameof(TaxRateLocal1)); }
        }

        public string TaxRateCentral
        {
            get => _taxRateCentral;
            set { _taxRateCentral = value; OnPropertyChanged(nameof(TaxRateCentral)); }
        }

        public bool AssignDefaultMC
        {
            get => _assignDefaultMC;
            set
            {
                _assignDefaultMC = value;

                OnPropertyChanged(nameof(AssignDefaultMC));
                // IsWarehouseFieldsVisible is announced with this flag so its bindings re-read it
                // whenever AssignDefaultMC changes.
                OnPropertyChanged(nameof(IsWarehouseFieldsVisible));
            }
        }

        public string DefaultMCName
        {
            get => _defaultMCName;
            set { _defaultMCName = value; OnPropertyChanged(nameof(DefaultMCName)); }
        }

        public bool FreezeDefaultMC
        {
            get => _freezeDefaultMC;
            set { _freezeDefaultMC = value; OnPropertyChanged(nameof(FreezeDefaultMC)); }
        }
        public bool SkipInGST
        {
            get => _skipInGST;
            set { _skipInGST = value; OnPropertyChanged(nameof(SkipInGST)); }
        }

        public bool DoNotMaintainStkBal
        {
            get => _doNotMaintainStkBal;
            set
            {
                // An unchanged value ends here with no prompt and no notification, so re-notifying
                // the kept value after a declined prompt does not ask the user again.
                if (_doNotMaintainStkBal == value)
                    return;

                // Ask user only when turning ON (maintaining stock again)
                if (!_suppressValidation && value == false)
                {
                    bool confirmed = PopupService.Instance.AskYesNo(
                                        "Are you sure you want to maintain stock balance for this item?", "Confirm");
                    if (!confirmed)
                    {
                        // The kept value is re-notified so a box bound to it shows it again.
                        OnPropertyChanged(nameof(DoNotMaintainStkBal));
                        return; // important – user clicked No or Cancel
                    }
                }

                // Reached when the flag is being set to true, when validation is suppressed, or
                // after the user confirms; only then is the new value stored.
                _doNotMaintainStkBal = value;

                OnPropertyChanged(nameof(DoNotMaintainStkBal));
            }
        }
        public bool EnableItemSizingInfo
        {
            get => _enableItemSizingInfo;
            set
            {
                _enableItemSizingInfo = value;
                OnPropertyChanged(nameof(EnableItemSizingInfo));
                // IsItemSizingApplicableVisible is re-announced with this flag so its bindings
                // re-read it whenever EnableItemSizingInfo changes.
                OnPropertyChanged(nameof(IsItemSizingApplicableVisible));
            }
        }

        public short SizingInfoAppliedOn
        {
            get => _sizingInfoAppliedOn;
            set
            {
                _sizingInfoAppliedOn = value;
                OnPropertyChanged(nameof(SizingInfoAppliedOn));
            }
        }
        public bool PopupForceClosed { get; set; }
        public bool IsPopupOverlayOpen
        {
            get => _isPopupOverlayOpen;
            set
            {
                _isPopupOverlayOpen = value;
                OnPropertyChanged(nameof(IsPopupOverlayOpen));
            }
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set
            {
                _currentPopupPage = value;
                OnPropertyChanged(nameof(CurrentPopupPage));
            }
        }

        // -------------------------------------------------------------------
        //  Commands
        // -------------------------------------------------------------------
        public RelayCommand SaveCommand { get; }
        public RelayCommand CloseCommand { get; }
        public RelayCommand ConfigureFieldsCommand { get; }
        public RelayCommand ValidateCommand { get; }
        public RelayCommand SearchCommand { get; }
        public RelayCommand CriticalLevelCommand { get; }
        public RelayCommand HSNBrowseCommand { get; }

        // -------------------------------------------------------------------
        //  Events
        // -------------------------------------------------------------------
        public event EventHandler RequestClose;
        public event EventHandler<string> FocusRequested;
        public event Action<int, int, int> OnCloudSyncMasterSaved;
        public event EventHandler SaveCompleted;

        // -------------------------------------------------------------------
        public bool BrokerSpecifyDefault
        {
            // The Broker* properties are backed by differently named fields: BrokerSpecifyDefault
            // by _brokerAssigned, BrokerFreeze by _freezeBroker, BrokerSpecifyComm by
            // _defaultBrokerage and BrokerFreezeComm by _freezeBrokerage.
            get => _brokerAssigned;
            set { _brokerAssigned = value; OnPropertyChanged(nameof(BrokerSpecifyDefault)); }
        }

        public string BrokerName
        {
            get => _brokerName;
            set { _brokerName = value; OnPropertyChanged(nameof(BrokerName)); }
        }

        public bool BrokerFreeze
        {
            get => _freezeBroker;
            set { _freezeBroker = value; OnPropertyChanged(nameof(BrokerFreeze)); }
        }

        public bool BrokerSpecifyComm
        {
            get => _defaultBrokerage;
            set { _defaultBrokerage = value; OnPropertyChanged(nameof(BrokerSpecifyComm)); }
        }

        /// <summary>
        /// The mode is held as the converted brokerage type rather than as text, and the getter
        /// rebuilds the display string from that type on every read.
        /// </summary>
        public string BrokerMode
        {
            get => CommonFnc.getBrokerageType2Str(_brokerageMode);
            set { _brokerageMode = CommonFnc.getBrokerageStr2Type(value); OnPropertyChanged(nameof(BrokerMode)); }
        }

        /// <summary>
        /// Text that does not parse as a double is stored as 0, and the getter always formats with
        /// two decimals: "12.5" is shown as "12.50", and "abc" becomes 0 and shows "0.00". Parsing
        /// uses the current culture.
        /// </summary>
        public string BrokerComm
        {
            get => _brokerage.ToString("F2");
            set
            {
                _brokerage = double.TryParse(value, out double v) ? v : 0;
                OnPropertyChanged(nameof(BrokerComm));
            }
        }

        public bool BrokerFreezeComm
        {
            get => _freezeBrokerage;
            set { _freezeBrokerage = value; OnPropertyChanged(nameof(BrokerFreezeComm)); }
        }


        /// <summary>
        /// Silent version of the name check, showing no message. It returns false for a blank name,
        /// for a validator rejection, or when nameOrAliasExists reports a match for the item type
        /// with _code passed in. ValidateAlias uses it to hold alias checks back until the name
        /// itself is acceptable.
        /// </summary>
        public bool IsNameValid()
        {
            if (string.IsNullOrWhiteSpace(Name))
                return false;
            string sMsg;
            short nMastType = (short)MasterType.Item;
            if (!_validatorService.validateMasterName(nMastType, Name, _oldAccName, _mode, 0, out sMsg, "Name"))
                return false;
            if (_masterService.nameOrAliasExists(Name, (int)MasterType.Item, _code))
                return false;

            return true;
        }

        /// <summary>
        /// Returns true without checking while validation is suppressed or another message is
        /// already up, so it cannot stack a second popup.
        /// </summary>
        public bool ValidateAccName()
        {
            if (_suppressValidation || _isShowingMessage) return true;

            // Trimming goes through the Name property, so the trimmed text is written back and
            // announced before it is checked.
            Name = Name?.Trim();
            ClearErrors(nameof(Name));

            if (string.IsNullOrWhiteSpace(Name))
            {
                ShowValidationMessage("Master name is blank.", "Invalid Data !!");
                return false;
            }

            string sMsg;
            short nMastType = (short)MasterType.Item;

            // A validator rejection and an existing name or alias both end in the same "Master
            // already exists." message, so the text does not tell which test failed.
            if (!_validatorService.validateMasterName(nMastType, Name, _oldAccName, _mode, 0, out sMsg, "Name")
                || _masterService.nameOrAliasExists(Name, (int)MasterType.Item, _code))
            {
                ShowValidationMessage("Master already exists.", "Invalid Data !!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// fromSave chooses the behaviour when the alias equals the name: a blocking message and
        /// false on save, or a warning and true when the field is left. Uniqueness is checked only
        /// through validateMasterName against _oldAlias; nameOrAliasExists is not called for the
        /// alias.
        /// </summary>
        public bool ValidateAlias(bool fromSave = false)
        {
            if (_suppressValidation) return true;

            Alias = Alias?.Trim();
            ClearErrors(nameof(Alias));

            // If the Item Name is invalid, skip Alias validation to avoid focus conflicts
            if (!IsNameValid())
                return true;

            // A blank alias skips both checks and passes.
            if (!string.IsNullOrWhiteSpace(Alias))
            {
                // 1. Check if Alias is same as Main Name
                if (string.Equals(Alias, Name, StringComparison.OrdinalIgnoreCase))
                {
                    // The comparison ignores case, so Name "Sugar" with Alias "SUGAR" is treated
                    // as the same.
                    if (fromSave)
                    {
                        if (!_isShowingMessage)
                        {
                            _isShowingMessage = true;
                            PopupService.Instance.FieldInvalidMsg("Item Name and Alias cannot be the same.", "Invalid Data !!");
                            _isShowingMessage = false;
                        }
                        return false; // Stop Save
                    }
                    else
                    {
                        // On LostFocus: Warn and Revert Focus
                        if (!_isShowingMessage)
                        {
                            _isShowingMessage = true;
                            // _isShowingMessage stays true until this callback runs, so
                            // ValidateAccName and the other guarded checks pass silently while the
                            // warning is open. The callback then releases the flag and asks for
                            // focus on the TxtAlias field.
                            PopupService.Instance.ShowWarning("Validation Error", "Item Name and Alias cannot be the same.", () =>
                            {
                                _isShowingMessage = false;
                                RequestFocusField?.Invoke("TxtAlias");
                            });
                        }
                        return true; // Continue with default value
                    }
                }

                // 2. Standard uniqueness validation via Validator Service
                string smsg;
                short nMastType = (short)MasterType.Item;
                // _isShowingMessage is set only around the message call, so any check that runs
                // while the message is up sees the flag and stays silent; the same pattern is used
                // throughout the checks below.
                if (!_validatorService.validateMasterName(nMastType, Alias, _oldAlias, _mode, 0, out smsg, "Name"))
                {
                    if (!_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.FieldInvalidMsg("Alias already exists.", "Invalid Data !!");
                        _isShowingMessage = false;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A blank main unit fails. Otherwise missing alternate and packaging units are filled in
        /// from the main unit, so the method changes state as well as checking it.
        /// </summary>
        public bool ValidateUnit()
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(SelectedUnit))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.FieldInvalidMsg("Please select a Unit.", "Invalid Data !!");
                    _isShowingMessage = false;
                }
                return false;
            }

            // The test reads the _selectedAltUnit field but writes through SelectedAltUnit so
            // bindings update. For example, Unit "Kg" with a blank alternate unit becomes
            // alternate "Kg" with ConFactor "1".
            if (string.IsNullOrWhiteSpace(_selectedAltUnit) || _selectedAltUnit?.Trim() == "")
            {
                SelectedAltUnit = SelectedUnit;
                ConFactor = "1";
            }
            // The packaging unit is defaulted only when the company uses packaging units, again to
            // the main unit with a factor of "1".
            if (CompSettings.PackagingUnit)
            {
                if (string.IsNullOrWhiteSpace(_packagingUnit) || _packagingUnit?.Trim() == "")
                {
                    PackagingUnit = SelectedUnit;
                    PkgConFactor = "1";
                }
            }
            return true;
        }

        public bool ValidateTaxCategory()
        {
            var returnVal = true;
            if (_suppressValidation)
                return true;

            // Tax category is required only while IsTaxDetailsVisible is true; when the tax
            // section is hidden, a blank category passes.
            if (IsTaxDetailsVisible && string.IsNullOrWhiteSpace(SelectedTaxCategory))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.FieldInvalidMsg("Please select a Tax Category.", "Invalid Data !!");
                    _isShowingMessage = false;
                }
                returnVal = false;
            }
            return returnVal;
        }

        /// <summary>
        /// Optional fields popup is shown only when a valid group is chosen
        /// </summary>
        /// <param name="showOptionalFieldsPopup"></param>
        /// <returns></returns>
        public bool ValidateGroupAndShowOptionalFields(bool showOptionalFieldsPopup = true)
        {
            if (_suppressValidation) return true;

            // Reentrancy guard
            if (_isShowingMessage) return true;
            // _isValidatingGroup stays set from the start of the work until FinalizeAfterPopups,
            // the catch block or a failed group name clears it, so calls made while the popups are
            // open return true without doing anything.
            if (_isValidatingGroup) return true;

            if (string.IsNullOrWhiteSpace(_selectedGroup))
            {
                ShowValidationMessage("Please select a Group.", "Invalid Data !!");
                return false;
            }

            // From this point each exit path has to clear _isValidatingGroup, either directly or
            // through FinalizeAfterPopups, or later calls would keep returning true.
            _isValidatingGroup = true;
            try
            {
                // 1. Capture current optional field values
                CaptureOldOFValues();

                // 2. Validate the item group name
                if (!ValidItemGroup(_selectedGroup))
                {
                    ShowValidationMessage("Invalid item group name.", "Invalid Data !!");
                    _isValidatingGroup = false;
                    return false;
                }

                // The master config is reloaded on every call and stored in _mastConfig, which
                // FinalizeAfterPopups later reads to decide whether to rebuild the print
                // description.
                var mastConfigService = new Controller.Services.MastConfigService();
                _mastConfig = mastConfigService.Load((short)MasterType.Item);

                // 3. Show OptionalFieldPopup if there are optional fields
                if (showOptionalFieldsPopup && _mastConfig != null && _mastConfig.NoOfFld > 0)
                {
                    // _focusNextAfterOptionalFieldsClose makes FinalizeAfterPopups move focus to
                    // the tax category once the popups are done; it is set only on the popup path.
                    _focusNextAfterOptionalFieldsClose = true;
                    OpenOptionalFields(() => AfterOptionalFieldsClosed());
                }
                else
                {
                    // When called from save with showOptionalFieldsPopup false, this path still
                    // runs the category entry queue and finalization; only the optional fields
                    // popup is skipped.
                    AfterOptionalFieldsClosed();
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception from capturing values, loading the config or opening the popups is
                // swallowed and reported as a failed group, with the guard flag released.
                _isValidatingGroup = false;
                return false;
            }
        }

        /// <summary>
        /// Validates if the item group name exists in the system
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        private bool ValidItemGroup(string groupName)
        {
            // A blank name fails without a lookup; otherwise a new MasterService is created on
            // each call to test that the name exists as an item group.
            if (string.IsNullOrWhiteSpace(groupName)) return false;
            return new Controller.Services.MasterService().masterNameExists(groupName, (int)MasterType.ItemGroup);
        }

        // -----------------------------------------------------------------------
        //
        // -----------------------------------------------------------------------
        public bool txtAltUnit_ValidateEntry()
        {
            MasterHelper.MasterNameExist(SelectedAltUnit, (short)MasterType.Unit, false);

            // Both units are turned into master codes so they can be compared with the
            // not-applicable unit code. The rules below reject a real main unit paired with a
            // not-applicable alternate, and the reverse.
            int nMainMastCode = MasterHelper.MasterName2CodeIfExist(SelectedUnit, (short)MasterType.Unit);
            int nAltMastCode = MasterHelper.MasterName2CodeIfExist(SelectedAltUnit, (short)MasterType.Unit);

            if (nMainMastCode != (int)Master_NotApplicable_Codes.NotApplicable_Unit
                && nAltMastCode == (int)Master_NotApplicable_Codes.NotApplicable_Unit)
            {
                PopupService.Instance.FieldInvalidMsg(
                    $"Alternate Unit cannot be set to '{SelectedAltUnit?.Trim()}'.", "Invalid Data !!");
                return false;
            }

            if (nMainMastCode == (int)Master_NotApplicable_Codes.NotApplicable_Unit
                && nAltMastCode != (int)Master_NotApplicable_Codes.NotApplicable_Unit)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Alternate Unit cannot be set when Main Unit is 'N.A.'.", "Invalid Data !!");
                return false;
            }

            // Equal units make the alternate unit meaningless: the conversion factor is disabled,
            // price visibility is refreshed, and the date-wise price entry forms may open.
            if (CommonFunctions.CompareStr(SelectedAltUnit, SelectedUnit, false) == 0)
            {
                // Alternate Unit code is EQUAL to main unit code
                DisableConversionFactor();
                DisableAltUnitPrices();
                LoadPriceListForms();
            }
            else
            {
                // Alternate Unit code is NOT EQUAL to main unit code
                EnableConversionFactor();
                EnableAltUnitPrices();
                // The conversion factor label is rebuilt from the current unit names while keeping
                // its direction. With Unit "Box" and Alt "Pcs", a type in UnitToAltUnit mode
                // becomes "Box/Pcs"; any other mode, or an empty type, gives "Pcs/Box".
                if (!string.IsNullOrEmpty(SelectedConFactType))
                {
                    if (GetCFMode(SelectedConFactType) == (short)UOMWiseConFactorTypes.UnitToAltUnit)
                        SelectedConFactType = SelectedUnit + "/" + SelectedAltUnit;
                    else
                        SelectedConFactType = SelectedAltUnit + "/" + SelectedUnit;
                }
                else
                {
                    SelectedConFactType = SelectedAltUnit + "/" + SelectedUnit;
                }
            }

            return true;
        }

        /// <summary>
        /// No state changes here; only the visibility properties for main, alternate and date-wise
        /// price fields are announced so the view re-reads their computed values.
        /// </summary>
        private void DisableAltUnitPrices()
        {
            OnPropertyChanged(nameof(IsMainSalePriceVisible));
            OnPropertyChanged(nameof(IsMainMinSalePriceVisible));
            OnPropertyChanged(nameof(IsMainPurcPriceVisible));
            OnPropertyChanged(nameof(IsAltSalePriceVisible));
            OnPropertyChanged(nameof(IsAltPurcPriceVisible));
            OnPropertyChanged(nameof(IsAltMinSalePriceVisible));
            OnPropertyChanged(nameof(IsAltUnitPricingHeaderVisible));
            OnPropertyChanged(nameof(IsDateWiseSalePriceLabelVisible));
            OnPropertyChanged(nameof(IsDateWiseMinSalePriceLabelVisible));
            OnPropertyChanged(nameof(IsDateWisePurcPriceLabelVisible));
        }

        /// <summary>
        /// Announces only the alternate unit price flags; the main and date-wise label flags are
        /// left as they are.
        /// </summary>
        private void EnableAltUnitPrices()
        {
            OnPropertyChanged(nameof(IsAltSalePriceVisible));
            OnPropertyChanged(nameof(IsAltPurcPriceVisible));
            OnPropertyChanged(nameof(IsAltMinSalePriceVisible));
            OnPropertyChanged(nameof(IsAltUnitPricingHeaderVisible));
        }

        private void LoadPriceListForms()
        {
            // Runs only with date-wise pricing on, and only when the alternate unit feature is off
            // or the alternate unit equals the main unit.
            if ((CompSettings.EnableDatewisePricing)
                &&
                ((CompSettings.AlternateUnit &&
                    CommonFunctions.CompareStr(SelectedAltUnit, SelectedUnit, false) == 0) ||
                 !CompSettings.AlternateUnit))
            {
                var itemName = Name;
                var itemDTO = new ItemDTO
                {
                    Name = itemName,
                    DefaultPricesAppliedOnSales =
                                        (short)CommonFunctions.PricingStr2Type(SalePriceAppliedOn),
                    DefaultPricesAppliedOnPurc =
                                        (short)CommonFunctions.PricingStr2Type(PurcPriceAppliedOn),
                    MainUnitName = SelectedUnit,
                    AltUnitName = SelectedAltUnit,
                    PackingUnitName = PackagingUnit
                };
                if (CompSettings.MultiplePriceList)  // ? sale price entry form : Item-wise Purchase price entry form
                {
                    // The purchase form is opened from the sale form's completion callback so the
                    // two entries appear one after the other; without multiple sale price lists,
                    // the purchase form opens directly.
                    ShowItemPricesPopupIfNeeded(itemDTO, (int)PopUpPage.ItemwisePricesEntryForSale, () =>
                    {
                        if (CompSettings.MultiplePriceListForPurc)
                        {
                            ShowItemPricesPopupIfNeeded(itemDTO, (int)PopUpPage.ItemwisePricesEntryForPurc);
                        }
                    });
                }
                else
                {
                    if (CompSettings.MultiplePriceListForPurc)
                    {
                        ShowItemPricesPopupIfNeeded(itemDTO, (int)PopUpPage.ItemwisePricesEntryForPurc);
                    }
                }
            }
        }

        /// <summary>
        /// Copies ten optional field slots into _oldOFValues, turning null into "". With no address
        /// DTO or no OF object, all ten slots are set to "", so the array must hold at least ten
        /// entries.
        /// </summary>
        private void CaptureOldOFValues()
        {
            if (_addressDTO?.OF != null)
            {
                _oldOFValues[0] = _addressDTO.OF.OF0 ?? "";
                _oldOFValues[1] = _addressDTO.OF.OF1 ?? "";
                _oldOFValues[2] = _addressDTO.OF.OF2 ?? "";
                _oldOFValues[3] = _addressDTO.OF.OF3 ?? "";
                _oldOFValues[4] = _addressDTO.OF.OF4 ?? "";
                _oldOFValues[5] = _addressDTO.OF.OF5 ?? "";
                _oldOFValues[6] = _addressDTO.OF.OF6 ?? "";
                _oldOFValues[7] = _addressDTO.OF.OF7 ?? "";
                _oldOFValues[8] = _addressDTO.OF.OF8 ?? "";
                _oldOFValues[9] = _addressDTO.OF.OF9 ?? "";
            }
            else
            {
                for (int i = 0; i < 10; i++) _oldOFValues[i] = "";
            }
        }

        private void AfterOptionalFieldsClosed()
        {
            // Handle pending popups before validation (ItemCat)
            _validationPopupQueue.Clear();

            // The item category step is queued only when the company keeps item categories and
            // that entry is not yet done.
            if (CompSettings.MaintainItemCategory && !ItemCatEntryDone)
            {
                _validationPopupQueue.Enqueue(() =>
                {
                    GetTagMasterSeriesDet();
                });
            }

            // Finalization is always queued last, so the group flags are released and focus moves
            // only after any category popup has been handled.
            _validationPopupQueue.Enqueue(() =>
            {
                FinalizeAfterPopups();
            });

            // The queue was cleared at the start, so entries left from an earlier run cannot fire
            // here.
            ProcessNextValidationPopup();
        }

        private void FinalizeAfterPopups()
        {
            // Update AddressDTO with the item's description lines
            if (_mastConfig != null && _mastConfig.AutoGeneratePrintName)
            {
                UpdateItemDescInUDT();
            }

            if (CompSettings.SalesTaxReports)
            {
                ApplyTaxHSNFromGroup();
            }

            OnPropertyChanged(nameof(SelectedGroup));
            // Both flags are cleared here, which ends the reentrancy window opened in
            // ValidateGroupAndShowOptionalFields.
            _isProcessingValidationPopups = false;
            _isValidatingGroup = false;
            if (_focusNextAfterOptionalFieldsClose)
            {
                _focusNextAfterOptionalFieldsClose = false;
                FocusRequested?.Invoke(this, "TaxCategory");
            }
        }

        private void UpdateItemDescInUDT()
        {
            if (_addressDTO == null) _addressDTO = new AddressDTO();
            
            var desc = CommonFnc.BlankStr(Description) ? "" : Description;
            // Splits on any line ending and copies the first four lines into Address1 to Address4.
            // "Red\r\n\r\nLarge" gives Address1 "Red", Address2 "", Address3 "Large" and Address4
            // ""; blank or missing lines become "", and lines after the fourth are dropped.
            string[] descLines = desc.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

            _addressDTO.Address1 = descLines.Length > 0 && !CommonFnc.BlankStr(descLines[0]) ? descLines[0] : "";
            _addressDTO.Address2 = descLines.Length > 1 && !CommonFnc.BlankStr(descLines[1]) ? descLines[1] : "";
            _addressDTO.Address3 = descLines.Length > 2 && !CommonFnc.BlankStr(descLines[2]) ? descLines[2] : "";
            _addressDTO.Address4 = descLines.Length > 3 && !CommonFnc.BlankStr(descLines[3]) ? descLines[3] : "";
        }

        /// <summary>
        /// Companion sub-procedure to set Item's Tax Category in the View-Model
        /// </summary>
        private void ApplyTaxHSNFromGroup()
        {
            try
            {
                var _svcs = new Controller.Services.MasterService();
                var _heimdall = ServiceRegistry.Resolve<IMasterServiceRepository>();
                int nGroupCode = _svcs.getMasterCode(_selectedGroup, (int)MasterType.ItemGroup);
                // A group that resolves to code 0 leaves tax category and HSN untouched.
                if (nGroupCode == 0) return;

                (long taxCatCode, string hsn) = _heimdall.GetItemTaxDetails(nGroupCode);

                string taxCatName = "";
                if (taxCatCode > 0)
                    taxCatName = _heimdall.getMasterName((int)taxCatCode);

                // In any mode other than edit the group's values are applied. In edit mode they
                // are applied only when the group differs, ignoring case, from _oldGroupName, so
                // re-validating an unchanged group keeps the item's own tax category and HSN.
                bool shouldOverwrite = false;
                if (_mode != (int)FrmMastPopup.eEditMode)
                    shouldOverwrite = true;
                else if (!string.Equals(_oldGroupName, _selectedGroup, StringComparison.OrdinalIgnoreCase))
                    shouldOverwrite = true;

                if (shouldOverwrite)
                {
                    // Blank values from the group never clear what is already set; only non-blank
                    // values replace them.
                    if (!string.IsNullOrWhiteSpace(taxCatName))
                        SelectedTaxCategory = taxCatName;

                    if (!string.IsNullOrWhiteSpace(hsn))
                        ItemHSN = hsn;
                }
            }
            catch (Exception)
            {
                // Heimdall helper not available
            }
        }

        /// <summary>
        /// Validates all the mandatory form fields and returns whether all of them are filled & valid
        /// </summary>
        /// <returns></returns>
        private bool ValidateRequiredFields()
        {
            // Checks run in a fixed order and stop at the first failure. Most failures raise
            // FocusRequested with the field key, but a failed name or alias check and the packing
            // unit checks return without one.
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(Name))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.FieldInvalidMsg("Name is required.", "Invalid Data !!");
                    _isShowingMessage = false;
                }
                FocusRequested?.Invoke(this, "Name");
                return false;
            }

            if (!ValidateAccName())
                return false;

            if (!ValidateAlias(true))
                return false;

            if (!ValidateUnit())
            {
                FocusRequested?.Invoke(this, "Unit");
                return false;
            }

            // Passing false skips the optional fields popup during save, but the item category
            // step and finalization still run.
            if (!ValidateGroupAndShowOptionalFields(false))
            {
                FocusRequested?.Invoke(this, "Group");
                return false;
            }
                 

            if (!ValidateTaxCategory())
            {
                FocusRequested?.Invoke(this, "TaxCategory");
                return false;
            }

            if (IsTaxDetailsVisible && string.IsNullOrWhiteSpace(SelectedTaxCategory))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.FieldInvalidMsg("Please select a Tax Category.", "Invalid Data !!");
                    _isShowingMessage = false;
                }
                FocusRequested?.Invoke(this, "TaxCategory");
                return false;
            }

            // HSN/SAC Editable Validation
            if (!string.IsNullOrWhiteSpace(ItemHSN))
            {
                // Only digits are accepted, and the length must be 2 to 8: "0910" passes, "12A4"
                // fails this test, and "9" fails the length test. A blank HSN is not checked.
                if (!System.Text.RegularExpressions.Regex.IsMatch(ItemHSN, @"^\d+$"))
                {
                    ShowValidationMessage("The specified HSN/SAC code must consist of numeric values only.", "Can't proceed !!");
                    FocusRequested?.Invoke(this, "ItemHSN");
                    return false;
                }
                if (ItemHSN.Length < 2 || ItemHSN.Length > 8)
                {
                    ShowValidationMessage("The specified HSN/SAC code must contain a minimum of 2 digits and a maximum of 8 digits.", "Can't proceed !!");
                    FocusRequested?.Invoke(this, "ItemHSN");
                    return false;
                }
            }

            // Packing Unit Validation
            if (Controller.Constants.CompSettings.PackagingUnit)
            {
                // Default units are matched against the literal "Pckg. Unit" text for both sale
                // and purchase.
                bool defUnitIsPackingUnit = DefaultUnitForSale == "Pckg. Unit" || DefaultUnitForPurc == "Pckg. Unit";

                // A packaging unit counts only when it is set and differs from the main unit, so a
                // packaging unit equal to the main unit is treated as missing.
                bool packingUnitExists = !string.IsNullOrWhiteSpace(PackagingUnit) && Helpers.CommonFunctions.CompareStr(PackagingUnit, SelectedUnit, false) != 0;

                if (defUnitIsPackingUnit && !packingUnitExists)
                {
                    if (!_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.FieldInvalidMsg("Invalid Packaging Unit of Item. Please define Packaging Unit before selecting it as default.", "Invalid Data !!");
                        _isShowingMessage = false;
                    }
                    return false;
                }
                else if (packingUnitExists)
                {
                    // The factor comes from PkgConFactor, or from ConFactorPU when PkgConFactor is
                    // blank, and text that does not parse becomes 0. With PkgConFactor "" and
                    // ConFactorPU "12" the factor is 12 and passes; with both blank it is 0 and
                    // fails.
                    double.TryParse(!string.IsNullOrWhiteSpace(PkgConFactor) ? PkgConFactor : ConFactorPU, out double pkgFactor);
                    if (CommonFnc.IfZero(pkgFactor))
                    {
                        if (!_isShowingMessage)
                        {
                            _isShowingMessage = true;
                            PopupService.Instance.FieldInvalidMsg("Invalid conversion factor for Packaging Unit.", "Invalid Data !!");
                            _isShowingMessage = false;
                        }
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
