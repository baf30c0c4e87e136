/*
 * Backs a WPF form that creates (Mode 1) or edits (Mode 2) a group master whose kind is chosen by
 * GrpType. The constructor wires the commands and loads the Schedule III lists, then either sets
 * create defaults or reads the named record into the bound properties through loadFieldsFromDTO.
 * Saving runs permission checks, the validate* chain and an optional Master Series Group dialog,
 * then populateDTO and CreateGroup or ModifyGroup, followed by chained popups before it goes back
 * or clears the form. Shared flags such as _isShowingMessage, _suppressValidation and the HSN and
 * tax re-entry guards link setters, validators and popup callbacks.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Domain.Users.Core;
using Domain.Users.Policies;
using Presentation.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Interfaces;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements IKeyHandler through FormTag, FormState, InputMode, KeyPressed and the Allow*
    /// flags near the end of the class. Record actions such as saveRec, copyRec, prevRec and
    /// nextRec are public methods.
    /// </summary>
    public class GroupMastViewModel : ViewModelBase, Presentation.Services.IKeyHandler
    {
        private readonly IMasterValidatorService _validatorService;
        /// <summary>
        /// Set while a warning or error popup raised here is open, and cleared in that popup's
        /// close callback. Validators and guards test it first, so repeated lost-focus or save
        /// attempts don't stack a second popup over the first; the failing result is still
        /// returned.
        /// </summary>
        private bool _isShowingMessage = false;
        /// <summary>
        /// Once true, every validate* method returns true at once. It is set only after a
        /// successful modify, just before the form navigates back, so focus changes while the form
        /// is leaving raise no validation popups.
        /// </summary>
        private bool _suppressValidation = false;
        private bool _isSaving = false;
        /// <summary>
        /// Re-entry guard shared by SpecifyTaxCategory and SelectedTaxCategory. While either setter
        /// runs, a nested assignment to either of them returns immediately, so the two cannot call
        /// each other in a loop.
        /// </summary>
        private bool _isUpdatingTax=false;
        /// <summary>
        /// Re-entry guard shared by SpecifyHSNCode and SelectedHSNCode, used the same way as
        /// _isUpdatingTax.
        /// </summary>
        private bool _isUpdatingHSN=false;
        /// <summary>
        /// Code of the loaded record, resolved by name in loadFieldsFromDTO. It stays 0 until a
        /// record is loaded, and in edit mode a value from 1 to 999 marks a pre-defined group.
        /// </summary>
        private long _groupCode;
        /// <summary>
        /// The record as loaded, kept only in edit mode. populateDTO copies its CreditDaysForPurc
        /// and CreditDaysForSale into the saved DTO, because no field on this form edits them.
        /// </summary>
        private GroupMastDTO _originalDto;
        private bool _defineCreditLimit;
        private double _maxCrdtLmt;
        private readonly GroupService _service;
        private readonly MasterService _masterService;
        private string _titleText;
        private string _groupName;
        private string _alias;
        private string _isPrimaryGroup;
        private string _parentGroup;
        private string _taggingBalanceSheet;
        private string _taggingProfitLoss;
        private string _selectedStockAccount;
        private string _selectedSalesAccount;
        private string _selectedPurchaseAccount;
        private string _parameterized;
        private string _noOfParameter;
        private string _billRefGroupYN;
        private string _billRefGroupName;
        private string _creditDaysSale;
        private string _creditDaysPurc;
        private string _specifyHSNCode;
        private string _selectedHSNCode;
        private string _specifyTaxCategory;
        private string _selectedTaxCategory;
        /// <summary>
        /// Block and deactivate flags are not editable on this form. They are read on load, shown
        /// through the status label, and written back unchanged by populateDTO.
        /// </summary>
        private bool _masterBlocked;
        private bool _masterDeactive;
        /// <summary>
        /// Captured once when the view model is built. After a successful create,
        /// InvokeMasterCreatedCallback may take the new name and report true, and the form then
        /// goes back instead of clearing for another entry.
        /// </summary>
        private readonly Action<string> _masterReturn = MasterFormHelper.CaptureReturnCallback();
        /// <summary>
        /// Per-group stock parameter rows. They are edited in the Config_StockParam overlay and
        /// held in memory until save, then stored separately after the group itself.
        /// validateNoOfParameter requires their count to equal NoOfParameter.
        /// </summary>
        private System.Collections.Generic.List<Controller.Constants.StockParamDetail> _groupStockParamCol = new System.Collections.Generic.List<Controller.Constants.StockParamDetail>();
        private bool _isTaxCategoryEnabled = true;

        // Types
        public short GrpType { get; }
        /// <summary>
        /// Mode 1 builds a create form with defaults, and any other value loads the named record.
        /// Mode 2 in particular enables delete, copy, prev/next, the modify permission checks and
        /// the pre-defined-group guards.
        /// </summary>
        public int Mode { get; }

        // Pre-defined groups have codes below 1000
        private bool isPredefinedGroup()
        {
            // Example: editing a record whose name resolves to code 25 gives true. The same record
            // opened in create mode gives false, and so does code 1000 in edit mode.
            return Mode == 2 && _groupCode > 0 && _groupCode < 1000;
        }

        // Properties
        public string TitleText
        {
            get => _titleText;
            set
            {
                _titleText = value;
                OnPropertyChanged(nameof(TitleText));
                // TopMenu is built in the constructor before the first TitleText assignment, so
                // the title also reaches the top bar. An assignment made while TopMenu is null or
                // empty updates only this property.
                if (TopMenu != null && TopMenu.Count > 0)
                {
                    TopMenu[0].TitleText = value;
                }
            }
        } 
        
        public string GroupName 
        { 
            get => _groupName; 
            set => SetProperty(ref _groupName, value); 
        }
        
        public string Alias 
        { 
            get => _alias; 
            set => SetProperty(ref _alias, value); 
        }

        public string IsPrimaryGroup 
        { 
            get => _isPrimaryGroup; 
            set 
            {
                // For a pre-defined group in edit mode, a user's change is refused. The field
                // keeps its old value, and the change notification makes the bound control read
                // that value back. loadFieldsFromDTO gets past this guard by raising
                // _isLoadingData.
                if (!_isLoadingData && isPredefinedGroup() && value != _isPrimaryGroup)
                {
                    OnPropertyChanged(nameof(IsPrimaryGroup));
                    if (!_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation", "Parent Group of pre-defined groups can not be changed.", new Action(() =>
                        {
                            _isShowingMessage = false;
                        }));
                    }
                    return;
                }

                // The follow-up runs only when SetProperty reports a real change, so assigning the
                // same value again leaves the parent group untouched.
                if (SetProperty(ref _isPrimaryGroup, value))
                {
                    // If primary group becomes Y, parent group should be disabled/cleared
                    if (_isPrimaryGroup?.ToUpper() == "Y")
                    {
                        // Choosing Y (any case) disables the parent picker and blanks
                        // SelectedParentGroup through its setter. Any other value, including N or
                        // null, only re-enables the picker and keeps an existing parent.
                        IsParentGroupEnabled = false;
                        SelectedParentGroup = "";
                    }
                    else
                    {
                        IsParentGroupEnabled = true;
                    }
                    OnPropertyChanged(nameof(IsUnderGroupVisible));

                }
            } 
        }

        /// <summary>
        /// Inverse of the primary flag: null or N shows the Under Group row, while y or Y hides it.
        /// The IsPrimaryGroup setter raises its change notification.
        /// </summary>
        public bool IsUnderGroupVisible => _isPrimaryGroup?.ToUpper() != "Y";
        /// <summary>
        /// These flags read company settings on every get, and nothing in this class raises change
        /// notifications for them, so bindings see the settings as they were when first read.
        /// </summary>
        public bool IsGSTEnabled => CompSettings.SalesTaxType == 1;
        public bool IsBillByBillEnabled => CompSettings.BillByBillRefGroup && CompSettings.BillRefGroupWith == 1;
        public bool IsParameterizedEnabled => CompSettings.EnableMultiParamStock;
        public bool IsSalePurcAccVisible => CompSettings.SalePurcAccWith == 3;
        public bool IsStockAccVisible => CompSettings.StockAccWith == 1;
        /// <summary>
        /// Shown only when all three settings line up: parameterized BCN generation on, mode 0, and
        /// the basis text equal to 'Item Parameter Values' under case-sensitive comparison.
        /// </summary>
        public bool IsBCNStructureVisible =>
            CompSettings.EnableParamBCNGeneration &&
            CompSettings.BCNGenerationMode == 0 && // 0=Using Parameterized Opts
            CompSettings.BCNGenerationBasis == "Item Parameter Values";
            
        private bool _isHSNCodeEnabled = true;
        public bool IsHSNCodeEnabled 
        { 
            get => _isHSNCodeEnabled; 
            set => SetProperty(ref _isHSNCodeEnabled, value);
        }

        // Under Group properties
        public string SelectedParentGroup 
        { 
            get => _parentGroup; 
            set 
            {
                // Same pre-defined guard as IsPrimaryGroup: in edit mode a changed parent is
                // refused and the control is told to re-read the old value. Only one warning shows
                // at a time.
                if (!_isLoadingData && isPredefinedGroup() && value != _parentGroup)
                {
                    OnPropertyChanged(nameof(SelectedParentGroup));
                    if (!_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation", "Parent Group of pre-defined groups can not be changed.", new Action(() =>
                        {
                            _isShowingMessage = false;
                        }));
                    }
                    return;
                }

                if (SetProperty(ref _parentGroup, value))
                {
                    // Runs only when the parent actually changes, including the blanking done by
                    // the IsPrimaryGroup setter.
                    onParentGroupChanged();
                }
            } 
        }

        // GroupType-based visibility
        public bool IsItemMode => GrpType == 5;
        public bool IsAccountMode => GrpType == 1;
        /// <summary>
        /// Schedule III tagging rows appear only for account groups (type 1), and only when the
        /// company country setting is 1 and Schedule III accounts are enabled.
        /// </summary>
        public bool IsScheduleIIIVisible => IsAccountMode 
            && CompSettings.Country == 1 
            && CompSettings.ScheduleIIIAccounts;
        public bool IsWarehouseMode => GrpType == 10;
        /// <summary>
        /// The alias row is hidden only for type 52, which getAddTitle labels as a Reference Group.
        /// </summary>
        public bool IsAliasVisible => GrpType != 52;

        public string TaggingBalanceSheet
        {
            get => _taggingBalanceSheet;
            set => SetProperty(ref _taggingBalanceSheet, value);
        }

        public string TaggingProfitLoss
        {
            get => _taggingProfitLoss;
            set => SetProperty(ref _taggingProfitLoss, value);
        }

        // Options for combos
        public ObservableCollection<string> ScheduleIIIList { get; set; }
        public ObservableCollection<string> PLScheduleIIIList { get; set; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> ParentGroups { get; set; }
       
        public ObservableCollection<string> StockAccounts { get; set; }
        public ObservableCollection<string> SalesAccounts { get; set; }
        public ObservableCollection<string> PurchaseAccounts { get; set; }

        public string SelectedStockAccount 
        { 
            get => _selectedStockAccount; 
            set => SetProperty(ref _selectedStockAccount, value); 
        }

        public string SelectedSalesAccount 
        { 
            get => _selectedSalesAccount; 
            set => SetProperty(ref _selectedSalesAccount, value); 
        }

        public string SelectedPurchaseAccount 
        { 
            get => _selectedPurchaseAccount; 
            set => SetProperty(ref _selectedPurchaseAccount, value); 
        }

        public string Parameterized
        {
            get => _parameterized;
            set 
            {
                if (SetProperty(ref _parameterized, value))
                {
                    // Example: with CompSettings.NoOfStockParam = 4, choosing 'Use Separate
                    // Config' fills NoOfParameter with '4', and switching back to 'Use Default
                    // Config' blanks it. loadFieldsFromDTO sets NoOfParameter after Parameterized,
                    // so the stored count replaces this default.
                    OnPropertyChanged(nameof(IsUseSeparateConfig));
                    // When switching away from Separate Config, clear count
                    if (!IsUseSeparateConfig)
                        NoOfParameter = "";
                    else
                        NoOfParameter = CompSettings.NoOfStockParam.ToString();
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the display text. StockParamConfModeToString and
        /// StringToStockParamConfMode use the same literal, so all three must be kept in step.
        /// </summary>
        public bool IsUseSeparateConfig => _parameterized == "Use Separate Config";

        public string NoOfParameter
        {
            get => _noOfParameter;
            set => SetProperty(ref _noOfParameter, value);
        }

        public string BillRefGroupYN 
        { 
            get => _billRefGroupYN; 
            set 
            {
                if (SetProperty(ref _billRefGroupYN, value))
                {
                    // Y in any case enables and shows the Bill Ref Group name. Any other value
                    // disables and hides it and blanks the name, so a disabled name never stays
                    // behind.
                    IsBillRefGroupEnabled = _billRefGroupYN?.ToUpper() == "Y";
                    if (!IsBillRefGroupEnabled) BillRefGroupName = "";
                    OnPropertyChanged(nameof(IsBillRefGroupNameVisible));
                }
            }
        }
        
        public string BillRefGroupName 
        { 
            get => _billRefGroupName; 
            set => SetProperty(ref _billRefGroupName, value); 
        }

        private bool _isBillRefGroupEnabled = true;
        public bool IsBillRefGroupEnabled 
        { 
            get => _isBillRefGroupEnabled; 
            set => SetProperty(ref _isBillRefGroupEnabled, value); 
        }

        public bool IsBillRefGroupNameVisible => _billRefGroupYN?.ToUpper() == "Y";

        public string CreditDaysSale
        {
            get => _creditDaysSale;
            set => SetProperty(ref _creditDaysSale, value);
        }

        public string CreditDaysPurc
        {
            get => _creditDaysPurc;
            set => SetProperty(ref _creditDaysPurc, value);
        }
        
        // HSN & Tax properties
        public ObservableCollection<string> HSNCodes { get; set; }
        public ObservableCollection<string> TaxCategories { get; set; }
        
        public string SpecifyHSNCode 
        { 
            get => _specifyHSNCode; 
            set
            {
                // While either HSN setter runs, _isUpdatingHSN makes a nested assignment to either
                // of them return at once, so they cannot re-enter each other.
                if (_isUpdatingHSN) return;
                _isUpdatingHSN = true;
                
                _specifyHSNCode = value; // Bypass SetProperty
                OnPropertyChanged(nameof(SpecifyHSNCode));
                OnPropertyChanged(nameof(IsHSNCodeVisible)); // Trigger visibility update
                
                // Y in any case enables the HSN entry. validateHSNCode rejects a blank code on
                // save only while this flag is true.
                IsHSNCodeEnabled = _specifyHSNCode?.ToUpper() == "Y";
                if (!IsHSNCodeEnabled)
                {
                    SelectedHSNCode = "";
                }
                
                _isUpdatingHSN = false;
            } 
        }
        
        public bool IsHSNCodeVisible => _specifyHSNCode?.ToUpper() == "Y";
        
        public string SelectedHSNCode
        {
            get => _selectedHSNCode;
            set
            {
                if (_isUpdatingHSN) return;
                _isUpdatingHSN = true;

                _selectedHSNCode = value; // Bypass SetProperty
                OnPropertyChanged(nameof(SelectedHSNCode));
                
                // Sync SpecifyHSNCode logic
                SpecifyHSNCode = string.IsNullOrWhiteSpace(value) ? "N" : "Y";

                _isUpdatingHSN = false;
            }
        }

        public bool IsTaxCategoryEnabled 
        { 
            get => _isTaxCategoryEnabled; 
            set => SetProperty(ref _isTaxCategoryEnabled, value); 
        }

        public string SpecifyTaxCategory 
        { 
            get => _specifyTaxCategory; 
            set
            {
                // Same re-entry pattern as the HSN pair, using _isUpdatingTax.
                if (_isUpdatingTax) return;
                _isUpdatingTax = true;
                
                _specifyTaxCategory = value; // Bypass SetProperty
                OnPropertyChanged(nameof(SpecifyTaxCategory));
                OnPropertyChanged(nameof(IsTaxCategoryVisible)); // Trigger visibility update
                
                // IsTaxCategoryEnabled follows the Y/N value, and validateTaxCategory skips its
                // check whenever this flag is false.
                IsTaxCategoryEnabled = _specifyTaxCategory?.ToUpper() == "Y";
                if (!IsTaxCategoryEnabled)
                {
                    // SelectedTaxCategory checks the same _isUpdatingTax guard, so the backing
                    // field is cleared directly.
                    _selectedTaxCategory = "";
                    OnPropertyChanged(nameof(SelectedTaxCategory));
                }

                _isUpdatingTax = false;
            } 
        }
        
        public bool IsTaxCategoryVisible => _specifyTaxCategory?.ToUpper() == "Y";
        
        public string SelectedTaxCategory
        {
            get => _selectedTaxCategory;
            set
            {
                if (_isUpdatingTax) return;
                _isUpdatingTax = true;

                // Assigning a category does not change SpecifyTaxCategory. The Y/N flag is set
                // separately, as loadFieldsFromDTO does right after it assigns the category.
                _selectedTaxCategory = value; // Bypass SetProperty
                OnPropertyChanged(nameof(SelectedTaxCategory));

                _isUpdatingTax = false;
            }
        }

        private bool _isParentGroupEnabled;
        public bool IsParentGroupEnabled
        {
            get => _isParentGroupEnabled;
            set => SetProperty(ref _isParentGroupEnabled, value);
        }

        /// <summary>
        /// DefineCreditLimit and MaxCrdtLmt are copied from the loaded DTO and written back by
        /// populateDTO. No other method in this class reads them.
        /// </summary>
        public bool DefineCreditLimit
        {
            get => _defineCreditLimit;
            set => SetProperty(ref _defineCreditLimit, value);
        }

        public double MaxCrdtLmt
        {
            get => _maxCrdtLmt;
            set => SetProperty(ref _maxCrdtLmt, value);
        }

        // Commands
        public ICommand SaveCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand ConfigCommand { get; set; }
        public ICommand ConfigStructureCommand { get; set; }

        // State trackers for validation
        private string _oldGroupName = "";
        /// <summary>
        /// Parent and alias as they were loaded, empty in create mode. Together with _oldGroupName
        /// they serve as the 'previous' values for the uniqueness checks, the rename and re-parent
        /// prompts, and the lookups by loaded name.
        /// </summary>
        private string _oldParentGroup = "";
        private string _oldAlias = "";

        // Constructor
        public GroupMastViewModel(short masterType, int operationMode, string editName = "")
        {
            GrpType = masterType;
            Mode = operationMode;
            _service = new GroupService();
            _masterService = new MasterService();
            _validatorService = new MasterValidatorService();
            
            // Commands
            SaveCommand = new RelayCommand(save);
            // Only Delete has a can-execute predicate, which enables it in edit mode alone. The
            // other commands always execute, and each of them checks its own conditions.
            DeleteCommand = new RelayCommand(deleteRec, _ => Mode == 2);
            ConfigCommand = new RelayCommand(openConfig);
            ConfigStructureCommand = new RelayCommand(openConfigStructure);

            // Runs before the top bar and title are set, so the Schedule III lists exist before
            // any default tag is assigned.
            loadInitialLists();

            // Init Topbar
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    // Placeholder only; the TitleText assignment below overwrites the top bar's
                    // title.
                    TitleText = "",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExectute)
                }
            };

            // Title
            if (Mode == 1)
            {
                // Create defaults: primary N with the parent picker enabled, HSN and tax not
                // specified, and both Schedule III tags at '<-None->'. These assignments pass the
                // pre-defined guards because isPredefinedGroup is false outside Mode 2.
                TitleText = getAddTitle();
                // Set defaults
                IsPrimaryGroup = "N";
                SpecifyHSNCode = "N";
                SpecifyTaxCategory = "N";
                // Tagging combos default to <-None->
                TaggingBalanceSheet = "<-None->";
                TaggingProfitLoss = "<-None->";
            }
            else
            {
                TitleText = getEditTitle();
                // Edit path: fetches the group by type and name and fills the form. If no record
                // is found, the form stays blank apart from its title.
                loadFieldsFromDTO(editName);
            }
        }

        private string getAddTitle()
        {
            // Maps the group types to create titles, and getEditTitle mirrors this mapping. An
            // unlisted type gets the generic title.
            switch (GrpType)
            {
                case 1: return "Create Account Group";
                case 5: return "Create Item Group";
                case 10: return "Create Warehouse Group";
                case 3: return "Create Cost Centre Group";
                case 52: return "Create Reference Group";
                default: return "Create Group";
            }
        }

        private string getEditTitle()
        {
             switch (GrpType)
            {
                case 1: return "Modify Account Group";
                case 5: return "Modify Item Group";
                case 10: return "Modify Warehouse Group";
                case 3: return "Modify CC Group";
                case 52: return "Modify Reference Group";
                default: return "Modify Group";
            }
        }

        public void loadFieldsFromDTO(GroupMastDTO dto)
        {
            // Runs before the null check, so the approval label is refreshed even when dto is
            // null. In create mode the label is always emptied.
            updateUserDetailsLabel(dto);
            if (dto == null) return;

            if (Mode == 2)
                _originalDto = dto;

            // _groupCode comes from a name lookup rather than from dto.Code. It drives
            // isPredefinedGroup and the stock parameter load below.
            _groupCode = _masterService.getMasterCodeByNameOrAlias(dto.Name, GrpType);

            DefineCreditLimit = dto.DefineCreditLimit;
            MaxCrdtLmt = dto.MaxCrdtLmt;

            // While true, the IsPrimaryGroup and SelectedParentGroup guards let stored values
            // through. It is cleared at the end of this method, so later user edits meet the
            // guards again.
            _isLoadingData = true;
            GroupName = dto.Name;
            _oldGroupName = GroupName;
            
            // Stored as '' when the record has no parent, so save's comparison starts from an
            // empty parent instead of null.
            _oldParentGroup = dto.ParentGroupName ?? "";
            GroupName = dto.Name;
            Alias = dto.Alias;
            _oldAlias = Alias;
            // A null series group becomes '', which is the value populateDTO writes back and the
            // Master Series dialog receives.
            MasterSeriesGroupCol = dto.MasterSeriesGroup ?? "";

            SelectedParentGroup = dto.ParentGroupName;

            // Primary Group Y/N - use Y/N strings (not bool) because IsPrimaryGroup is string type.
            // Must come AFTER SelectedParentGroup, because setting IsPrimaryGroup=Y
            // clears SelectedParentGroup.
            if (!string.IsNullOrWhiteSpace(SelectedParentGroup))
                IsPrimaryGroup = "N";
            else
                IsPrimaryGroup = "Y";

            if (IsItemMode)
            {
                SelectedStockAccount = dto.StockAccName;
                SelectedSalesAccount = dto.SalesAccName;
                SelectedPurchaseAccount = dto.PurcAccName;

                // The Specify flags are derived from whether the stored code or category is blank,
                // so a loaded HSN code or tax category shows its field with Y.
                SelectedHSNCode = dto.ItemHSNCode;
                SpecifyHSNCode = string.IsNullOrWhiteSpace(dto.ItemHSNCode) ? "N" : "Y";

                SelectedTaxCategory = dto.TaxCatName;
                SpecifyTaxCategory = string.IsNullOrWhiteSpace(dto.TaxCatName) ? "N" : "Y";

                Parameterized = StockParamConfModeToString(dto.StockParamConfMode);
                NoOfParameter = dto.NoOfStockParam > 0 ? dto.NoOfStockParam.ToString() : "";
                // Grid rows are read from storage only for separate config with a known group code
                // and a positive count. Otherwise rows held from a previously shown record are
                // dropped, since prevRec and nextRec reuse this view model.
                if (dto.StockParamConfMode == 1 && _groupCode > 0 && dto.NoOfStockParam > 0)
                    _groupStockParamCol = _masterService.loadStockParamConfig((int)_groupCode, dto.NoOfStockParam);
                else
                    _groupStockParamCol = new System.Collections.Generic.List<Controller.Constants.StockParamDetail>();

                BillRefGroupName = dto.BillRefGrpName ?? "";
                CreditDaysSale = dto.CreditDaysSale ?? "";
                CreditDaysPurc = dto.CreditDaysPurc ?? "";

                // Derive YN from the data so the section reflects the actual database values
                double daysSale, daysPurc;
                // Example: a blank name, CreditDaysSale '30' and CreditDaysPurc '' give daysSale
                // 30, so the flag is Y. If everything is blank or '0' the flag is N. Unparseable
                // text parses to 0 and counts as no data.
                double.TryParse(CreditDaysSale, out daysSale);
                double.TryParse(CreditDaysPurc, out daysPurc);
                bool hasData = !string.IsNullOrWhiteSpace(BillRefGroupName) || daysSale > 0 || daysPurc > 0;
                BillRefGroupYN = hasData ? "Y" : "N";
            }

            if (GrpType == 1)
            {
                // A blank tag name shows as '<-None->', the same placeholder used by the create
                // defaults and clearFields.
                TaggingBalanceSheet =
                    string.IsNullOrWhiteSpace(dto.BSScheduleIIITaggedName) ? "<-None->" : dto.BSScheduleIIITaggedName;
                TaggingProfitLoss =
                    string.IsNullOrWhiteSpace(dto.PLScheduleIIITaggedName) ? "<-None->" : dto.PLScheduleIIITaggedName;
            }

            // Held only for the status label and for populateDTO to write back.
            _masterBlocked = dto.MasterBlocked;
            _masterDeactive = dto.MasterDeactive;

            if (Mode == 2)
            {
                UpdateBlockedStatusLabel(_masterBlocked, _masterDeactive);
            }
            UpdateBlockedStatusLabel(_masterBlocked, _masterDeactive);

            // Closes the loading window opened above; from here on the pre-defined guards apply
            // again.
            _isLoadingData = false;
        }

        private void loadFieldsFromDTO(string name)
        {
            // Shared by the constructor, prevRec and nextRec. A missing record leaves the current
            // fields as they were.
            var dto = _service.GetGroupByName(GrpType, name);
            if (dto != null) loadFieldsFromDTO(dto);
        }

        private void loadInitialLists()
        {
            // Tagging lists
             loadScheduleIIIList();
             loadPLScheduleIIIList();
        }

        private void loadScheduleIIIList()
        {
            // Schedule III balance sheet names feed the TaggingBalanceSheet combo, and
            // loadPLScheduleIIIList does the same for profit and loss.
            var list = OtherServices.getAllScheduleIIIAc();
            ScheduleIIIList = new ObservableCollection<string>(list);
        }

        private void loadPLScheduleIIIList()
        {
             var list = OtherServices.getAllPLScheduleIIIAc();
             PLScheduleIIIList = new ObservableCollection<string>(list);
        }

        // --- Helpers for New Window ---
        public void clearFields()
        {
            // Clear Basic Info
            GroupName = "";
            Alias = "";
            // Runs after a successful create to ready the next entry. IsPrimaryGroup, the credit
            // limit fields and MasterSeriesGroupCol are not reset, so they carry over to the next
            // record.
            SelectedParentGroup = "";

            // Clear Item-specific fields
            SelectedStockAccount = "";
            SelectedSalesAccount = "";
            SelectedPurchaseAccount = "";
            SelectedHSNCode = "";
            SelectedTaxCategory = "";
            SpecifyHSNCode = "N";
            SpecifyTaxCategory = "N";

            // Clear tagging — reset to <-None->
            TaggingBalanceSheet = "<-None->";
            TaggingProfitLoss = "<-None->";

            // Clear Item Group settings
            if (GrpType == 5)
            {
                // Item settings are reset only for type 5. Setting Parameterized to default
                // already blanks NoOfParameter, and the grid rows are dropped so the next group
                // starts unconfigured.
                Parameterized = "Use Default Config";
                NoOfParameter = "";
                _groupStockParamCol = new System.Collections.Generic.List<Controller.Constants.StockParamDetail>();
                BillRefGroupYN = "N";
                BillRefGroupName = "";
                CreditDaysSale = "";
                CreditDaysPurc = "";
            }
        }

        public void saveRec()
        {
            // Keyboard entry point for saving; it runs the same path as SaveCommand with a null
            // parameter.
            save(null);
        }

        public void deleteRec()
        {
            // MasterPolicy.canDelete returns a check that is invoked at once.
            // HoBoMasterRights.canDelete then decides for this name and returns without a message
            // here when it refuses.
            if (!MasterPolicy.canDelete((int)GrpType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }
            if (!HoBoMasterRights.canDelete(GrpType, _oldGroupName)) return;

            // Deletion needs edit mode. The rights checks above run before this mode test.
            if (Mode != 2) return;

            if (isPredefinedGroup())
            {
                PopupService.Instance.ShowError("Cannot Delete", "It is a pre-defined master and cannot be deleted.");
                return;
            }

            // Fetches the record again by its loaded name, so the delete uses the stored code; a
            // missing record or a non-positive code ends silently.
            var dto = _service.GetGroupByName(GrpType, _oldGroupName);
            if (dto == null || dto.Code <= 0) return;

            string mess = "";
            // A master with transactions cannot be deleted. The service's message is shown when it
            // supplies one, and a generic message otherwise.
            if (_masterService.isTranExistForMaster(dto.Code, GrpType, ref mess))
            {
                PopupService.Instance.ShowError(
                    "Cannot Delete",
                    string.IsNullOrEmpty(mess) ? "Transactions exist for this master." : mess);
                return;
            }

            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention,
                "Delete ?",
                "Delete this master ?",
                "Yes", "No",
                result =>
                {
                    // Result 1 counts as confirmation. The form closes through RequestClose only
                    // after the success popup is dismissed, and a failed delete shows the
                    // service's error.
                    if (result == 1)
                    {
                        string delError = "";
                        if (_masterService.deleteMasterByCode(dto.Code, ref delError))
                        {
                            PopupService.Instance.ShowSuccess("Deleted", "Group deleted successfully.", () =>
                            {
                                RequestClose?.Invoke(this, EventArgs.Empty);
                            });
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Delete Failed", delError);
                        }
                    }
                });
        }

        public void quitRec()
        {
        }

        public void copyRec()
        {
            // Copy does nothing in create mode, since there is no loaded record to copy.
            if (Mode == 2)
            {
                if (isPredefinedGroup())
                {
                    PopupService.Instance.ShowError("Cannot Copy", "Pre-defined masters can not be copied.");
                    return;
                }

                if (string.IsNullOrEmpty(_oldGroupName)) return;

                // Resolves the code from the loaded name again and refuses codes 1 to 999, the
                // same pre-defined range that isPredefinedGroup checks.
                long groupCode = MasterHelper.masterName2CodeIfExist(_oldGroupName, GrpType);
                if (groupCode > 0 && groupCode < 1000)
                {
                    PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                    return;
                }

                var dto = _service.GetGroupByName(GrpType, _oldGroupName);
                if (dto == null) return;

                // The copy opens as a new create-mode page whose view model is filled from the
                // source record, so saving it creates a separate group.
                var newPage = new Presentation.Views.GroupMast(GrpType, 1);
                ((GroupMastViewModel)newPage.DataContext).loadFieldsFromDTO(dto);
                NavigationService.Instance.NavigateTo(newPage);
            }
        }

        public void prevRec()
        {
            if (Mode != 2 || string.IsNullOrEmpty(_oldGroupName)) return;

            // A code of 0 means there is no earlier record. Otherwise the code is turned into a
            // name and that record is loaded into this view model, which also moves _oldGroupName,
            // so the next call steps on from the record now shown.
            long prevCode = _masterService.getPrevMaster(_oldGroupName, GrpType);
            if (prevCode != 0)
            {
                string prevName = CommonFnc.masterCode2Name((int)prevCode);
                if (!string.IsNullOrEmpty(prevName))
                    loadFieldsFromDTO(prevName);
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }

        public void nextRec()
        {
            if (Mode != 2 || string.IsNullOrEmpty(_oldGroupName)) return;

            // Mirror of prevRec: a code of 0 shows the end-of-list warning, and a blank resolved
            // name does nothing.
            long nextCode = _masterService.getNextMaster(_oldGroupName, GrpType);
            if (nextCode != 0)
            {
                string nextName = CommonFnc.masterCode2Name((int)nextCode);
                if (!string.IsNullOrEmpty(nextName))
                    loadFieldsFromDTO(nextName);
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more next records.");
            }
        }

        public event EventHandler RequestClose;
        /// <summary>
        /// FocusRequested carries a field key such as 'GroupName'. RequestFocusField is a settable
        /// callback that receives a control name such as 'TxtAlias'.
        /// </summary>
        public event EventHandler<string> FocusRequested;
        public Action<string> RequestFocusField { get; set; }

        public void printRec()
        {
            // Printing not supported for master.
        }

        // --- Save Logic ---
        private void save(object _) // parameter injected by CommandBinding
        {
            // Permission checks depend on the mode: create or modify rights first, then the
            // HoBoMasterRights check for edits, all before any validation runs.
            if (Mode == 1 && !MasterPolicy.canCreate((int)GrpType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                return;
            }
            if (Mode == 2 && !MasterPolicy.canModify((int)GrpType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                return;
            }
            if (Mode == 2 && !HoBoMasterRights.canSaveModify(GrpType, _oldGroupName)) return;

            // Each check stops the save at its first failure after showing its own message.
            // validateAgainstDataSource follows the inputs.
            if (!validateInputs()) return;
            if (!validateAgainstDataSource()) return;

            // Pre-defined name-change guard (only when in Edit mode)
            if (Mode == 2 && _isPrimaryGroup?.ToUpper() == "Y")
            {
                if (!string.Equals(_oldGroupName?.Trim(), GroupName?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    if (!PopupService.Instance.AskYesNo("Since it is a pre-defined Master, changing its name may create confusion in future. Do you want to continue?", "Name Change !"))
                        return;
                }
            }

            // May open the Master Series Group overlay and wait for it. Closing the dialog without
            // saving returns false, and nothing is saved.
            if (!showMasterSeriesGroup()) return;

            // The DTO is built after the dialog, so it carries any Master Series Group picked
            // there.
            var dto = populateDTO();

            // Name-change-in-other-FY prompt — Edit mode only, same-FY path
            if (Mode == 2)
            {
                // Example: renaming 'Debtors' to 'debtors ' compares equal after Trim with case
                // ignored, so there is no prompt. Renaming it to 'Debtors North' asks, but only
                // when other financial years exist.
                if (!string.Equals(_oldGroupName?.Trim(), GroupName?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    var compSvc = new CompanyService();
                    if (compSvc.checkIfOtherFinYearsExist())
                    {
                        dto.ChangeNameInOtherFY = PopupService.Instance.ToChangeName(
                            "Name of this master has been changed. Do you want this change to be reflected in other financial years also?",
                            "Reflect Name Change?");
                    }
                    else
                    {
                        dto.ChangeNameInOtherFY = false;
                    }
                }
                else
                {
                    dto.ChangeNameInOtherFY = false;
                }
                // Group-name-change-in-other-FY prompt — GroupMast is hierarchical: a master
                // may be re-parented to a different group. Mirrors the name prompt one-for-one.
                if (!string.Equals(_oldParentGroup?.Trim(), SelectedParentGroup?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    var compSvc2 = new CompanyService();
                    if (compSvc2.checkIfOtherFinYearsExist())
                    {
                        dto.ChangeGrpNameInOtherFY = PopupService.Instance.ToChangeName(
                            "Group name of this master has been changed. Do you want this change to be reflected in other financial years also?",
                            "Reflect Group Name Change?");
                    }
                    else
                    {
                        dto.ChangeGrpNameInOtherFY = false;
                    }
                }
                else
                {
                    dto.ChangeGrpNameInOtherFY = false;
                }
            }
            else
            {
                dto.ChangeNameInOtherFY = false;
                dto.ChangeGrpNameInOtherFY = false;
            }

            string errMsg = "";
            bool ok;

            if (Mode == 2)
            {
                // Modify identifies the record by the name it was loaded with, so a renamed group
                // is still found.
                ok = _service.ModifyGroup(GrpType, _oldGroupName, dto, ref errMsg);
            }
            else
            {
                ok = _service.CreateGroup(GrpType, dto, ref errMsg);
            }

            if (!ok)
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowError("Error", "Error: " + errMsg, () => { _isShowingMessage = false; });
                }
                return;
            }

            // Stock parameter rows are saved only after the group exists, keyed by the code found
            // from the trimmed new name. If that lookup returns 0, the rows are not saved and no
            // message is shown.
            if (IsItemMode && dto.StockParamConfMode == 1)
            {
                // Save stock param config after group is saved
                int newGroupCode = _masterService.getMasterCodeByNameOrAlias(GroupName?.Trim(), GrpType);
                if (newGroupCode > 0)
                    _masterService.saveStockParamConfig(newGroupCode, _groupStockParamCol);
            }

            // If another popup is already showing, no success message appears and neither the
            // post-save cascades nor the navigation run.
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                if (Mode == 2)
                {
                    string msgTitle = GrpType == 1 ? "Account Group" :
                                      GrpType == 5 ? "Item Group" :
                                      GrpType == 10 ? "WH Group" :
                                      GrpType == 3 ? "CC Group" : "Group";
                    // Stays true because the form is about to leave. Lost-focus validation fired
                    // during navigation then returns true without popups.
                    _suppressValidation = true;
                    PopupService.Instance.ShowSuccess("Success", $"{msgTitle} modified successfully!", () =>
                    {
                        _isShowingMessage = false;
                        // After the success popup closes, the cascades run, and the form navigates
                        // back only when the last one finishes.
                        runPostSaveCascades(dto, () =>
                        {
                            backCmdExectute(_);
                        });
                    });
                }
                else
                {
                    _isShowingMessage = false;    // reset SYNCHRONOUSLY — next text change can fire vldt
                    // When the form was opened to return a new name to another form, the name is
                    // handed back and this form navigates back. The success popup and post-save
                    // cascades are skipped on that path.
                    if (MasterFormHelper.InvokeMasterCreatedCallback(_masterReturn, GroupName))
                    {
                        // The new name has been handed back to the form that opened this one.
                        backCmdExectute(_);
                        return;
                    }
                    string msgTitle = GrpType == 1 ? "Account Group" :
                                      GrpType == 5 ? "Item Group" :
                                      GrpType == 10 ? "WH Group" :
                                      GrpType == 3 ? "CC Group" : "Group";
                    // Otherwise the success popup is followed by the cascades, after which the
                    // form is cleared and focus returns to the name field for the next entry.
                    PopupService.Instance.ShowSuccess("Success", $"{msgTitle} '{GroupName}' created successfully!", () =>
                    {
                        runPostSaveCascades(dto, () =>
                        {
                            clearFields();
                            FocusRequested?.Invoke(this, "GroupName");
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Post-save cascades, chained in order: the Schedule-III tag updation
        /// happens before Master Series Group handling.
        /// </summary>
        private void runPostSaveCascades(GroupMastDTO dto, System.Action onDone)
        {
            // Account Group tagging — Super User, Account Groups only.
            if (GrpType == 1
                && UserSession.userContext.profile.isSuperUser
                && (dto.tmpBSScheduleIIIAcCode > 0 || dto.tmpPLScheduleIIIAcCode > 0))
            {
                // The tagging cascade runs only for account groups, for a super user, and when at
                // least one Schedule III code set by populateDTO is positive. The Master Series
                // Group cascade follows in either case, through the callback.
                promptForSchedule3TaggingUpdate(dto, () => runMasterSeriesGroupCascade(dto, onDone));
            }
            else
            {
                runMasterSeriesGroupCascade(dto, onDone);
            }
        }

        /// <summary>
        /// Asks whether the Schedule-III tagging should be applied to the child accounts/groups
        /// (direct and indirect, or only direct) and reports the result.
        /// </summary>
        private void promptForSchedule3TaggingUpdate(GroupMastDTO dto, System.Action onComplete)
        {
            PopupService.Instance.ShowMessage3WithResult(
                MessageBoxType.Information,
                "Updation Of Tagging !!",
                "Do you want to apply tagging for all Accounts/Groups?",
                "Direct/Indirect",
                "Only Direct",
                "Quit",
                choice =>
                {
                    // Any choice other than 3 is passed to the service as the cascade mode.
                    // onComplete runs whether the update succeeded, failed or threw, so the chain
                    // always continues.
                    if (choice != 3)
                    {
                        try
                        {
                            bool updated = new MasterService().updateSchedule3TaggingToAllChilds(
                                choice, dto.Code, dto.tmpBSScheduleIIIAcCode, dto.tmpPLScheduleIIIAcCode);
                            if (updated)
                                PopupService.Instance.ShowSuccess("Tag Updation !!", "Tags updated successfully");
                            else
                                PopupService.Instance.ShowWarning("Tag Updation !!",
                                    "Tags in all child Accounts/Account Groups has not been updated successfully");
                        }
                        catch (Exception ex)
                        {
                            PopupService.Instance.ShowError("Tag Updation !!", "Error updating tags: " + ex.Message);
                        }
                    }
                    onComplete?.Invoke();
                });
        }

        /// <summary>
        /// When Master Series Group is enabled for this group type, prompt to push this group's
        /// MasterSeriesGroup string down to child masters (Retain existing / Overwrite / Do not apply).
        /// </summary>
        private void runMasterSeriesGroupCascade(GroupMastDTO dto, System.Action onDone)
        {
            // Only types 1, 5, 34 and 28 have a child type below. Any other type returns early
            // even when the company setting is on.
            bool isTypeSupported = GrpType == 1 || GrpType == 5 || GrpType == 34 || GrpType == 28;

            bool enable = false;
            // An exception from the tagging lookup counts as disabled.
            try { enable = isTypeSupported && BusyObj.os.IfMasterSeriesTaggingEnableInMasterType(GrpType); }
            catch { enable = false; }

            // Needs a super user or the no-user state, plus the company Master Series Group
            // setting and tagging for this type. Otherwise onDone runs at once and the chain ends
            // here.
            if (!(UserSession.userContext.profile.isSuperUser || UserSession.userContext.profile.noUserExists)
                || !CompSettings.EnableMasterSeriesGroup || !enable)
            {
                onDone?.Invoke();
                return;
            }

            // Child master type and label for the prompt
            short childType;
            string label;
            // Each supported group type is paired with the child master type passed to the update;
            // type 5 takes the final branch.
            if (GrpType == 1)
            {
                childType = 2;
                label = "Account/Account Group(s)";
            }
            else if (GrpType == 34)
            {
                childType = 36;
                label = "Contact/Contact Group(s)";
            }
            else if (GrpType == 28)
            {
                childType = 27;
                label = "Employee/Employee Group(s)";
            }
            else
            {
                childType = 6;
                label = "Item/Item Group(s)";
            }

            PopupService.Instance.ShowMessage3WithResult(
                MessageBoxType.Information,
                "Master Series Group updation !!",
                $"Apply Master Series Group to it's child {label} ? (This may take some time....)",
                "Apply (Retain existing)",
                "Apply (Overwrite)",
                "Do not apply",
                choice =>
                {
                    // Only choices 1 and 2 run the update, with the choice passed through as the
                    // apply mode. Any other choice skips straight to onDone.
                    if (choice == 1 || choice == 2)
                    {
                        try
                        {
                            // The wait cursor is cleared on both the success path and the catch
                            // path, so an error does not leave it stuck.
                            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                            // The code is looked up from the saved, trimmed name. This finds the
                            // group after a create as well as after a modify.
                            int masterCode = _masterService.getMasterCodeByNameOrAlias(GroupName?.Trim(), GrpType);
                            // Parse the group's category list at call time.
                            object newCatCol = BusyObj.os1.GetMasterSeriesGroupColFromNameStr(MasterSeriesGroupCol ?? "");
                            bool updated = (bool)BusyObj.os1.UpdateMastSerGrpFromItemGrpAccGrpToAllChilds(
                                choice, (long)masterCode, (int)childType, newCatCol);
                            System.Windows.Input.Mouse.OverrideCursor = null;

                            if (updated)
                                PopupService.Instance.ShowSuccess("Master series group updation !!",
                                    $"Master series group has been updated successfully to it's child {label}.");
                            else
                                PopupService.Instance.ShowWarning("Master series group updation !!",
                                    $"Master series group has not been updated to it's child {label}.");
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Input.Mouse.OverrideCursor = null;
                            PopupService.Instance.ShowError("Master series group updation !!",
                                "Error updating Master Series Group: " + ex.Message);
                        }
                    }
                    onDone?.Invoke();
                });
        }

        // Backing field for MasterSeriesGroupCol
        private string _masterSeriesGroupCol = "";

        private GroupMastDTO populateDTO()
        {
            // Builds the DTO from the bound properties and trims names. Type-specific sections are
            // filled only for their own group type, so fields for other types keep their defaults.
            var dto = new GroupMastDTO
            {
                MasterType = GrpType,
                Name = GroupName?.Trim(),
                Alias = Alias?.Trim(),
                ParentGroupName = SelectedParentGroup?.Trim(),
            };

            if (GrpType == 1)
            {
                dto.BSScheduleIIITaggedName = TaggingBalanceSheet;
                dto.PLScheduleIIITaggedName = TaggingProfitLoss;
                int schOut;
                // The tag display names are converted into codes kept in the tmp fields.
                // runPostSaveCascades checks these codes to decide whether to offer the tagging
                // cascade.
                int schCode = OtherServices.convertBSScheduleIIIAcStrToInt(TaggingBalanceSheet ?? "", out schOut);
                dto.tmpBSScheduleIIIAcCode = schCode;
                schCode = OtherServices.convertPLScheduleIIIAcStrToInt(TaggingProfitLoss ?? "", ref schOut);
                dto.tmpPLScheduleIIIAcCode = schCode;
            }

            if (IsItemMode)
            {
                dto.StockAccName = SelectedStockAccount?.Trim();
                dto.SalesAccName = SelectedSalesAccount?.Trim();
                dto.PurcAccName = SelectedPurchaseAccount?.Trim();

                // HSN / Tax
                bool hsnSpecified = string.Equals(SpecifyHSNCode, "Y", StringComparison.OrdinalIgnoreCase);
                // The HSN code is sent only when Specify HSN is Y in any case. Otherwise an empty
                // code goes out with SpecifyItemHSNCode false.
                dto.SpecifyItemHSNCode = hsnSpecified;
                dto.ItemHSNCode = hsnSpecified ? (SelectedHSNCode?.Trim() ?? "") : "";
                dto.TaxCatName = SelectedTaxCategory?.Trim();

                // Parameterized
                dto.StockParamConfMode = StringToStockParamConfMode(Parameterized);
                // A blank or unparseable count becomes 0. For example, '3' gives 3, while '' or
                // 'x' gives 0.
                dto.NoOfStockParam = short.TryParse(NoOfParameter, out short np) ? np : (short)0;

                // Stock parameter config grid
                if (dto.StockParamConfMode == 1 && _groupStockParamCol != null)
                    dto.StockParamCol = _groupStockParamCol;

                // Bill Ref Group
                dto.BillRefGrpName = BillRefGroupYN?.ToUpper() == "Y" ? BillRefGroupName?.Trim() : "";
                dto.CreditDaysSale = CreditDaysSale;
                dto.CreditDaysPurc = CreditDaysPurc;
            }
            
            dto.DefineCreditLimit = DefineCreditLimit;
            dto.MaxCrdtLmt = MaxCrdtLmt;

            // Preserve credit days from the loaded record
            if (Mode == 2 && _originalDto != null)
            {
                dto.CreditDaysForPurc = _originalDto.CreditDaysForPurc;
                dto.CreditDaysForSale = _originalDto.CreditDaysForSale;
            }

            // These flags are written back exactly as loaded; this form never changes them.
            dto.MasterBlocked = _masterBlocked;
            dto.MasterDeactive = _masterDeactive;

            // May have been replaced by showMasterSeriesGroup just before this DTO was built.
            dto.MasterSeriesGroup = MasterSeriesGroupCol;
            return dto;
        }

        // --- Validation Methods ---

        private bool validateInputs()
        {
            // The name is checked first because it is also normalized there, and the alias and
            // primary-group checks skip when the name is blank. Only the name, alias and HSN
            // checks receive fromSave.
            if (!validateGrpName(true)) return false;
            if (!validateAliasName(true)) return false;
            if (!validatePrimaryGroup()) return false;
            if (!validateNoOfParameter()) return false;
            if (!validateHSNCode(true)) return false;
            if (!validateTaxCategory()) return false;
            if (!validateBillRefGroup()) return false;
            
            return true;
        }

        private bool validateTaxCategory()
        {
            if (_suppressValidation) return true;
            // Tax category is checked only for item groups under GST, and only while the tax
            // category is specified.
            if (!IsItemMode || !IsGSTEnabled) return true;
            if (!IsTaxCategoryEnabled) return true;

            if (string.IsNullOrWhiteSpace(SelectedTaxCategory))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Invalid Tax Category.", () =>
                    {
                        _isShowingMessage = false;
                    });
                }
                return false;
            }
            return true;
        }

        private bool validateBillRefGroup()
        {
            if (_suppressValidation) return true;
            // Bill Ref Group name is required only for item groups with bill-by-bill enabled and
            // the flag set to Y.
            if (!IsItemMode || !IsBillByBillEnabled) return true;
            if (BillRefGroupYN?.ToUpper() != "Y") return true;

            if (string.IsNullOrWhiteSpace(BillRefGroupName))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Bill Ref Group Name cannot be blank.", () =>
                    {
                        _isShowingMessage = false;
                    });
                }
                return false;
            }
            return true;
        }

        private bool validateNoOfParameter()
        {
            if (_suppressValidation) return true;
            // Only validate when the field is actually visible
            if (!IsParameterizedEnabled || !IsUseSeparateConfig) return true;

            short count;
            // Example: with NoOfStockParam 5, values '0', '6', '' and 'abc' fail here, while '3'
            // goes on to the grid check.
            if (string.IsNullOrWhiteSpace(NoOfParameter) || !short.TryParse(NoOfParameter, out count) ||
                count <= 0 || count > CompSettings.NoOfStockParam)
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error",
                        $"No. of Stock Parameters must be between 1 and {CompSettings.NoOfStockParam}.", () =>
                        {
                            _isShowingMessage = false;
                        });
                }
                return false;
            }

            // Cross-check against the configured grid entries: the typed count must match
            // the number of configured stock parameters.
            int configuredCount = _groupStockParamCol?.Count ?? 0;
            // Example: NoOfParameter '3' with two configured rows fails, and the user must open
            // the configuration. This popup does not check _isShowingMessage.
            if (count != configuredCount)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Stock Parameters are not configured. Please configure Stock Parameters.",
                    "Can't Save !");
                return false;
            }
            return true;
        }

        public bool validateHSNCode(bool fromSave = false)
        {
            if (_suppressValidation) return true;
            if (!IsItemMode || !IsGSTEnabled) return true;

            // An empty code is only rejected on save when HSN is required.
            if (string.IsNullOrWhiteSpace(SelectedHSNCode))
            {
                // On lost focus a blank code passes. On save a blank code fails only while HSN is
                // enabled.
                if (fromSave && IsHSNCodeEnabled)
                {
                    PopupService.Instance.FieldInvalidMsg("Invalid Item HSN Code.", "Validation Error");
                    return false;
                }
                return true;
            }

            string hsn = SelectedHSNCode.Trim();

            // Check numeric only
            if (!Regex.IsMatch(hsn, @"^\d+$"))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Can't proceed !!", "The specified HSN/SAC code must consist of numeric values only.", () =>
                    {
                        _isShowingMessage = false;
                    });
                }
                return false;
            }

            // Check length ranges between 2 and 8
            if (hsn.Length < 2 || hsn.Length > 8)
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Can't proceed !!", "The specified HSN/SAC code must contain a minimum of 2 digits and a maximum of 8 digits.", () =>
                    {
                        _isShowingMessage = false;
                    });
                }
                return false;
            }

            // Check initial settings rule length
            if (hsn.Length < CompSettings.MinHSNCodeDigits && !hsn.StartsWith("99"))
            {
                // A code shorter than the company minimum asks whether to continue, unless it
                // starts with 99. With a minimum of 6, '1234' asks and '9954' passes silently;
                // answering No stops the save.
                string warnMsg = $"The specified HSN/SAC code must have {CompSettings.MinHSNCodeDigits} digits, as per the 'Minimum Digits for HSN' setting defined in the GST configuration. Would you like to Continue?";
                if (!PopupService.Instance.AskYesNo(warnMsg, "Warning !"))
                {
                    return false;
                }
            }

            return true;
        }

        private bool validateAgainstDataSource()
        {
            return true;
        }

        // Characters allowed in master names: control characters pass; surrogates,
        // other symbols, private-use and unassigned characters are blocked.
        internal static bool isAllowedNameChar(char c)
        {
            // Examples: a tab passes as a control character, each half of an emoji's surrogate
            // pair is dropped, and '©' is dropped as OtherSymbol.
            if (char.IsControl(c)) return true;
            if (char.IsSurrogate(c)) return false;
            var cat = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c);
            return cat != System.Globalization.UnicodeCategory.OtherSymbol
                && cat != System.Globalization.UnicodeCategory.PrivateUse
                && cat != System.Globalization.UnicodeCategory.OtherNotAssigned;
        }

        internal static string stripBlockedChars(string value)
        {
            // Null becomes '' and an empty string stays empty. Otherwise every character failing
            // isAllowedNameChar is removed, leaving any surrounding spaces behind.
            if (string.IsNullOrEmpty(value)) return value ?? "";
            return new string(value.Where(isAllowedNameChar).ToArray());
        }

        public bool validateGrpName(bool fromSave = false)
        {
            // Skip validation if showing popup from closing
            if (_suppressValidation) return true;
            
            // ── Step 1: Collapse internal multi-space to single ───
            // Multi-spaces confuse dedup/uniqueness checks; collapsing protects
            // against a typing accident creating two visually-identical records.
            GroupName = System.String.Join(" ", (GroupName ?? "").Split(new[] { ' ' },
                                    System.StringSplitOptions.RemoveEmptyEntries));

            // ── Step 2: Strip blocked chars ───────────────────────
            // Only when the name differs from the loaded one.
            if (!string.Equals((_oldGroupName ?? "").Trim(), GroupName.Trim(), System.StringComparison.Ordinal))
            {
                // After stripping, the spaces are collapsed again. For example, 'Sales © Group'
                // becomes 'Sales  Group' and then 'Sales Group'.
                string stripped = stripBlockedChars(GroupName);
                if (stripped != GroupName)
                {
                    GroupName = System.String.Join(" ", stripped.Split(new[] { ' ' },
                        System.StringSplitOptions.RemoveEmptyEntries));
                }
            }

            // A name made only of spaces is empty after collapsing, so it fails here.
            if (string.IsNullOrWhiteSpace(GroupName))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Master name is blank.", () =>
                    {
                        _isShowingMessage = false;
                        FocusRequested?.Invoke(this, "GroupName");
                    });
                }
                return false;
            }

            // A name over 40 characters also fails on lost focus, but the warning is shown only on
            // save.
            if (GroupName.Length > 40)
            {
                if (fromSave && !_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", $"Group Name can't be of more than {40} characters.", () => { _isShowingMessage = false; });
                }
                return false;
            }

            // Uniqueness is checked against the loaded name as the previous value, together with
            // the type and mode.
            if (!_validatorService.validateMasterName((int)GrpType, GroupName, _oldGroupName, Mode, 0, out _, "Name"))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Master already exists.", () =>
                    {
                        _isShowingMessage = false;
                        FocusRequested?.Invoke(this, "GroupName");
                    });
                }
                return false;
            }
            
            return true;
        }

        public bool validateAliasName(bool fromSave = false)
        {
            // Skip validation if showing popup from closing
            if (_suppressValidation) return true;
            
            if (string.IsNullOrWhiteSpace(GroupName)) return true; // Name validation handles this

            if (!string.IsNullOrWhiteSpace(Alias))
            {
                // Over-length aliases fail on both lost focus and save, and the warning is shown
                // in both cases.
                if (Alias.Length > 40)
                {
                    if (!_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation Error", $"Alias can't be of more than {40} characters.", () => { _isShowingMessage = false; });
                    }
                    return false;
                }
                
                // Name must not equal Alias
                if (string.Equals(GroupName, Alias, StringComparison.OrdinalIgnoreCase))
                {
                    if (!fromSave && !_isShowingMessage)
                    {
                        // From LostFocus - show warning, no return
                        _isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation Error", "Name and Alias cannot be the same.", () => 
                        { 
                            _isShowingMessage = false;
                            RequestFocusField?.Invoke("TxtAlias");
                        });
                    }
                    return true; // Return true so From Save continues
                }
                
                // The alias uses the same validator, with the loaded alias as the previous value
                // and the same 'Name' argument that the name check passes.
                if (!_validatorService.validateMasterName((int)GrpType, Alias, _oldAlias, Mode, 0, out _, "Name"))
                {
                    if (!_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation Error", "Alias already exists.", () => { _isShowingMessage = false; });
                    }
                    return false;
                }
                
                // Normalize Alias to Title Case
                Alias = Presentation.Helpers.CommonFunctions.ToTitleCase(Alias);
            }
            return true;
        }

        public bool validatePrimaryGroup()
        {
             // Skip validation if showing popup from closing
            if (_suppressValidation) return true;
            
            if (string.IsNullOrWhiteSpace(GroupName)) return true;

            // Normalizes through the setters: 'y' becomes 'Y', which also clears the parent group.
            IsPrimaryGroup = (IsPrimaryGroup ?? "").Trim().ToUpper();
            SelectedParentGroup = (SelectedParentGroup ?? "").Trim();

            // Example: primary 'N' with a parent of '  ' trims to '' and fails.
            if (IsPrimaryGroup == "N" && string.IsNullOrWhiteSpace(SelectedParentGroup))
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Parent Group cannot be blank when Primary Group = 'N'.", () => { _isShowingMessage = false; });
                }
                return false;
            }
            
            return true;
        }

        // --- Event Handlers ---
        
        private void onParentGroupChanged()
        {
            if (GrpType != 1 || string.IsNullOrWhiteSpace(SelectedParentGroup)) return;

            try 
            {
                _masterService.getMasterCodeByNameOrAlias(SelectedParentGroup, GrpType);
            }
            catch { }
        }

        public event Action RequestOpenCreditLimit;

        public void checkAndOpenCreditLimit()
        {
            if (GrpType != 1 || string.IsNullOrWhiteSpace(SelectedParentGroup)) return;
            if (!CompSettings.CreditLimits) return;

            try 
            {
                int parentGCode = _masterService.getMasterCodeByNameOrAlias(SelectedParentGroup, GrpType);
                // Raised only for account groups with a parent and with company credit limits on.
                // A pre-defined group in edit mode is tested by its own code, any other group by
                // its parent's code, and the event fires when MasterHelper.ifParty agrees. Lookup
                // errors are ignored.
                long groupCode = (Mode == 2 && _groupCode > 0 && _groupCode < 1000) ? _groupCode : parentGCode;

                if (groupCode > 0 && MasterHelper.ifParty(groupCode))
                {
                    RequestOpenCreditLimit?.Invoke();
                }
            }
            catch { }
        }

        // --- Config Popups ---
        private void backCmdExectute(object obj)
        {
            // Queued at Background priority, so it runs after the current popup callback and
            // pending higher-priority work. It does nothing when there is no page to go back to.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (NavigationService.Instance.CanGoBack)
                {
                    NavigationService.Instance.GoBack();
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Command version of delete. It confirms with a blocking yes/no, finds the code by the
        /// loaded name, and raises RequestClose right after showing the success popup.
        /// </summary>
        private void deleteRec(object obj)
        {
            if (!MasterPolicy.canDelete((int)GrpType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }
            if (!HoBoMasterRights.canDelete(GrpType, _oldGroupName)) return;

            if (Mode != 2) return;

            if (isPredefinedGroup())
            {
                PopupService.Instance.ShowError("Cannot Delete", "It is a pre-defined master and cannot be deleted.");
                return;
            }

            // Confirmation
            if (!PopupService.Instance.AskYesNo("Delete this master?", "Confirm Delete"))
                return;

            int masterCode = _masterService.getMasterCodeByNameOrAlias(_oldGroupName, GrpType);
            // A code of 0 means the loaded name no longer resolves, so nothing is deleted.
            if (masterCode == 0)
            {
                PopupService.Instance.ShowError("Error", "Could not find master record to delete.");
                return;
            }

            string delErr = "";
            if (_masterService.deleteMasterByCode(masterCode, ref delErr))
            {
                PopupService.Instance.ShowSuccess("Success", $"'{_oldGroupName}' deleted successfully!");
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                PopupService.Instance.ShowError("Cannot Delete", delErr);
            }
        }

        private void openConfig(object obj)
        {
            int maxParams = CompSettings.NoOfStockParam;
            int rowCount;
            // Example: with NoOfStockParam 4, '3' opens a three-row page, while '0', '5' or a
            // blank value shows the warning.
            if (int.TryParse(NoOfParameter, out rowCount) && rowCount > 0 && rowCount <= maxParams)
            {
                var page = new Config_StockParam(rowCount, true);

                // Pre-populate the page with existing grid data, so reopening the dialog
                // on an edit that already has configured params doesn't show empty rows.
                var pageVm = page.DataContext as Config_StockParamViewModel;
                if (pageVm != null)
                {
                    pageVm.loadFromStockParamCol(_groupStockParamCol);
                    pageVm.RequestClose += (s, e) =>
                    {
                        // Only a saved close replaces the held rows. A cancelled close keeps the
                        // previous rows, and the overlay closes either way.
                        if (e.Saved && e.StockParamCol != null)
                            _groupStockParamCol = e.StockParamCol;
                        ClosePopup();
                    };
                }

                OpenPopup(page);
            }
            else
            {
                PopupService.Instance.ShowWarning("Validation Error", $"No of Stock Parameters must be between 1 and {maxParams}.");
            }
        }

        /// <summary>
        /// Stock param config mode helpers.
        /// </summary>
        private static string StockParamConfModeToString(int mode)
        {
            // 0 = "Use Default Config" (use global CompSettings.NoOfStockParam)
            // 1 = "Use Separate Config" (item-specific count & param names)
            switch (mode)
            {
                // An unknown mode gives '', which leaves IsUseSeparateConfig false.
                case STOCK_PARAM_CONF_MODE_DEFAULT: return "Use Default Config";
                case STOCK_PARAM_CONF_MODE_SEPARATE: return "Use Separate Config";
                default: return "";
            }
        }

        private static int StringToStockParamConfMode(string displayText)
        {
            switch (displayText)
            {
                case "Use Separate Config": return STOCK_PARAM_CONF_MODE_SEPARATE;
                case "Use Default Config":  return STOCK_PARAM_CONF_MODE_DEFAULT;
                // Blank or unknown text maps to default mode 0.
                default: return STOCK_PARAM_CONF_MODE_DEFAULT;
            }
        }

        private const short STOCK_PARAM_CONF_MODE_DEFAULT = 0;
        private const short STOCK_PARAM_CONF_MODE_SEPARATE = 1;

        /// <summary>
        /// Raised only inside loadFieldsFromDTO to open the pre-defined-group guards while stored
        /// values load.
        /// </summary>
        private bool _isLoadingData = false;

        private void openConfigStructure(object obj)
        {
            int paramCount = 0;
            // paramCount stays 0 when NoOfParameter is blank or unparseable.
            if (!string.IsNullOrWhiteSpace(NoOfParameter))
                int.TryParse(NoOfParameter, out paramCount);

            var page = new Config_ParamStruct(true, "", paramCount);

            // "Structure Setting" opens as a modal dialog: a plain Window
            // hosting the Page in a Frame (Frame is required for Page content in a Window).
            var frame = new System.Windows.Controls.Frame
            {
                Content = page,
                NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden
            };
            var dialogWindow = new System.Windows.Window
            {
                Title = "BCN Structure Configuration",
                Content = frame,
                Width = 700,
                Height = 450,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                WindowStyle = System.Windows.WindowStyle.ToolWindow
            };

            // Close the dialog when the page's RequestClose fires
            if (page.DataContext is Config_ParamStructViewModel pageVm)
                pageVm.RequestClose += (s, e) => dialogWindow.Close();

            // ShowDialog blocks until the window closes, either through the page's RequestClose or
            // the window's own close button.
            dialogWindow.ShowDialog();
        }

        // Popup/Overlay implementation


        public string FormTag => "MASTER";

        public int FormState => 0;

        /// <summary>
        /// Reports 2 in edit mode and 1 for every other mode.
        /// </summary>
        int Presentation.Services.IKeyHandler.InputMode => Mode == 2 ? 2 : 1;
        private bool _keyPressed = false;
        public bool KeyPressed
        {
            get { return _keyPressed; }
            set { _keyPressed = value; }
        }

        /// <summary>
        /// Copy, previous and next are offered only in edit mode; printing is never offered.
        /// </summary>
        public bool AllowCopyRec => Mode == 2;
        public bool AllowPrevRec => Mode == 2;
        public bool AllowNextRec => Mode == 2;
        public bool AllowPrintRec => false;

        // Popup
        private object _currentPopupPage;
        public object CurrentPopupPage 
        { 
            get => _currentPopupPage; 
            set => SetProperty(ref _currentPopupPage, value); 
        }
        
        private bool _isPopupOpen;
        public bool IsPopupOpen 
        { 
            get => _isPopupOpen; 
            set => SetProperty(ref _isPopupOpen, value); 
        }
        
        public void OpenPopup(object page)
        {
            // OpenPopup and ClosePopup drive the in-form overlay through these two properties.
            // showMasterSeriesGroup sets them directly and waits for the IsPopupOpen change
            // notification.
            CurrentPopupPage = page; 
            IsPopupOpen = true; 
        }
        
        public void ClosePopup()
        {
            // IsPopupOpen is cleared first, and its change notification is what ends the nested
            // frame in showMasterSeriesGroup.
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        public string MasterSeriesGroupCol
        {
            get => _masterSeriesGroupCol;
            set => SetProperty(ref _masterSeriesGroupCol, value);
        }

        private bool showMasterSeriesGroup()
        {
            if (!CompSettings.EnableMasterSeriesGroup) return true; // Not available, proceed to save

            // Only for master types with Master Series tagging enabled
            bool taggingEnabled;
            try { taggingEnabled = BusyObj.os.IfMasterSeriesTaggingEnableInMasterType(GrpType); }
            catch { taggingEnabled = false; }
            if (!taggingEnabled) return true;

            // Skip the prompt if the current user already has a Master Series Group
            long existingCode = 0;
            try { existingCode = BusyObj.ms.GetMasterSeriesGrpCodeForCurUser(); }
            catch { existingCode = 0; }
            if (existingCode != 0)
            {
                // If AddMode, auto-populate with existing group from code
                if (Mode == 1)
                {
                    // In create mode, the current user's series group code is turned into a name
                    // and stored. In edit mode the loaded value is kept.
                    string existingName = MasterHelper.masterCode2NameIfExist(existingCode);
                    if (!string.IsNullOrWhiteSpace(existingName))
                    {
                        MasterSeriesGroupCol = existingName;
                    }
                }
                return true;
            }

            // Open dialog
            bool isConfirmed = false;

            FrmTagMasterSeries dialog;
            try { dialog = new FrmTagMasterSeries(3); }
            catch { return true; } // current user has tagging off — skip silently

            var pageVm = dialog.DataContext as FrmTagMasterSeriesViewModel;
            if (pageVm == null) return true;

            // Push the CURRENT value into the pageVm BEFORE opening
            pageVm.populateFromAccCatCol(MasterSeriesGroupCol);
            // Grid must be bound AFTER re-populating so the new values actually render
            dialog.reloadGridFromViewModel();

            // Dispatcher.PushFrame runs a nested message loop, so the UI keeps working while this
            // method waits for the overlay to close. Save then continues with the dialog's result.
            var waitFrame = new System.Windows.Threading.DispatcherFrame();
            PropertyChangedEventHandler popupClosedHandler = (s, ev) =>
            {
                // Stops the nested loop when IsPopupOpen changes to false, which ClosePopup does
                // for both saved and cancelled closes.
                if (ev.PropertyName == "IsPopupOpen" && !IsPopupOpen)
                    waitFrame.Continue = false;
            };
            PropertyChanged += popupClosedHandler;
            // A saved close copies the picked names into MasterSeriesGroupCol and marks the save
            // as confirmed.
            pageVm.RequestClose += (s, e) =>
            {
                if (e.IsSaved)
                {
                    // Push picked names back into our column
                    MasterSeriesGroupCol = pageVm.getAccCatCol();
                    isConfirmed = true;
                }
                ClosePopup();
            };

            CurrentPopupPage = dialog;
            IsPopupOpen = true;
            try
            {
                System.Windows.Threading.Dispatcher.PushFrame(waitFrame);
            }
            finally
            {
                // The handler is removed in finally, so a later popup close cannot touch this
                // finished frame.
                PropertyChanged -= popupClosedHandler;
            }

            // False when the dialog closed without saving, which makes save stop before writing.
            return isConfirmed;
        }

        // --- Blocked Status Label (for edit mode) ---
        private string _blockedStatusText = "";
        public string BlockedStatusText
        {
            get => _blockedStatusText;
            // Raises the change notification on every assignment, even when the value is
            // unchanged.
            set { _blockedStatusText = value; OnPropertyChanged(nameof(BlockedStatusText)); }
        }

        private bool _isBlockedStatusVisible = false;
        public bool IsBlockedStatusVisible
        {
            get => _isBlockedStatusVisible;
            set { _isBlockedStatusVisible = value; OnPropertyChanged(nameof(IsBlockedStatusVisible)); }
        }

        private void UpdateBlockedStatusLabel(bool masterBlocked, bool masterDeactive)
        {
            // Four cases: both flags, blocked only, deactivated only, or neither. The label is
            // hidden and emptied only when neither flag is set.
            if (masterBlocked && masterDeactive)
            {
                BlockedStatusText = "[This master has been BLOCKED and DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterBlocked)
            {
                BlockedStatusText = "[This master has been BLOCKED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterDeactive)
            {
                BlockedStatusText = "[This master has been DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else
            {
                BlockedStatusText = "";
                IsBlockedStatusVisible = false;
            }
        }

        // --- User Detail Label (for edit mode) ---
        private string _userDetailsText = "";
        public string UserDetailsText
        {
            get => _userDetailsText;
            set { _userDetailsText = value; OnPropertyChanged(nameof(UserDetailsText)); }
        }

        private bool _isUserDetailsVisible = false;
        public bool IsUserDetailsVisible
        {
            get => _isUserDetailsVisible;
            set { _isUserDetailsVisible = value; OnPropertyChanged(nameof(IsUserDetailsVisible)); }
        }

        private void updateUserDetailsLabel(GroupMastDTO dto)
        {
            // Approval details are shown only in edit mode, and the label stays hidden whenever
            // the caption comes back empty.
            string details = Mode == 2
                ? StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, false)
                : "";
            UserDetailsText = details;
            IsUserDetailsVisible = !string.IsNullOrEmpty(details);
        }
    }
}
