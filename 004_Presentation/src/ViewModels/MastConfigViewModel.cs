/*
 * Backs the master configuration screen: the user picks a master type, the matching configuration
 * is loaded from MastConfigService into bindable properties and two grid collections, and Save
 * copies them back into the same DTO, validates it and saves it. Selecting a type runs
 * onMasterTypeChanged, which refreshes the Additional Info option list and calls
 * loadConfigForMasterType. populateUIFromDTO then fills the grids and keeps private copies of the
 * loaded rows, so that lowering a count and raising it again brings the loaded values back.
 * _currentConfig and _currentMasterType are shared by load and save, and the save path raises
 * RequestSyncFromGrid before it reads the grids. When the Additional Info settings change, a
 * per-type flag makes a later successful save ask whether to regenerate master help files.
 */
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    /// <summary>
    /// A bindable pair of strings, PickedField and Col; each setter always raises PropertyChanged,
    /// even when the value is unchanged.
    /// </summary>
    public class PickedFieldItem : INotifyPropertyChanged
    {
        private string _pickedField;
        private string _col;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public string PickedField
        {
            get => _pickedField;
            set
            {
                _pickedField = value;
                OnPropertyChanged();
            }
        }

        public string Col
        {
            get => _col;
            set
            {
                _col = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Holds the state of one configuration session; _currentConfig is loaded, edited in place by
    /// populateDTOFromUI and dropped by initVars after a successful save.
    /// </summary>
    public class MastConfigViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _isSaving;

        /// <summary>
        /// Set true just before the deferred save work is queued and reset in its finally block, so
        /// it is false again on every path out of the save, including the early return after
        /// navigation.
        /// </summary>
        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                _isSaving = value;
                notify();
            }
        }

        /// <summary>
        /// Raised with a 10-second span when saving starts; CompleteProgressRequested is raised
        /// from the same finally block that clears IsSaving.
        /// </summary>
        public event System.Action<TimeSpan> StartProgressRequested;
        public event System.Action CompleteProgressRequested;

        private readonly MastConfigService _service;
        /// <summary>
        /// The DTO being edited; it is null until a type is loaded and again after initVars, in
        /// which case save creates a default one with InitConfig.
        /// </summary>
        private MastConfigDTO _currentConfig;
        /// <summary>
        /// Master type code of the loaded config, 0 after initVars; it picks the regenerate flag
        /// and is written into the DTO on save.
        /// </summary>
        private int _currentMasterType;

        // Regenerate flags
        private bool _showMsgForAccMast = false;
        /// <summary>
        /// One flag per master type, set by populateDTOFromUI when Additional Info settings change
        /// and cleared only when the user agrees to regenerate; initVars leaves them alone, so
        /// declining keeps the prompt coming on later saves of that type.
        /// </summary>
        private bool _showMsgForItemMast = false;
        private bool _showMsgForEmpMast = false;
        private bool _showMsgForContactMast = false;
        private bool _showMsgForMCMast = false;

        // ========== PROPERTIES ==========
        public event PropertyChangedEventHandler PropertyChanged;

        // ✅ EVENTS FOR NAVIGATION AND GRID SYNC
        public event EventHandler RequestClose;
        /// <summary>
        /// Raised synchronously at the start of save, before populateDTOFromUI reads OptionalFields
        /// and DropdownFields, so a handler can commit pending grid edits into the row objects
        /// first.
        /// </summary>
        public event EventHandler RequestSyncFromGrid;
        /// <summary>
        /// Raised each time AddnInfoOptions has been refilled for a newly selected master type.
        /// </summary>
        public event EventHandler AddnInfoOptionsChanged;
        /// <summary>
        /// Raised only when a save completes without the user choosing to regenerate; by then the
        /// view model has been reset and SelectedType is empty.
        /// </summary>
        public event EventHandler SaveSuccessful;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Dropdown sources
        public ObservableCollection<string> TypeList { get;  } = new ObservableCollection<string>();
        /// <summary>
        /// Names offered in the grid's type column; populateDTOFromUI turns them into codes with
        /// MasterHelper.Name2DataType.
        /// </summary>
        public ObservableCollection<string> FieldTypeList { get;  } = new ObservableCollection<string> { "Text", "Numeric", "Date", "Y/N" };
        /// <summary>
        /// Converted to and from NAType codes with MasterHelper; populateUIFromDTO falls back to
        /// the first entry when a code has no name.
        /// </summary>
        public ObservableCollection<string> ElementsShownInListOptions { get;  } = new ObservableCollection<string> { "Name & Alias", "Name Only", "Alias Only" };

        // Additional Info dropdown - dynamically loaded based on master type
        public ObservableCollection<string> AddnInfoOptions { get;  } = new ObservableCollection<string>();

        // Storage for loaded field values - used when grid refreshes after count change
        private List<OptionalFieldRow> _loadedOptionalFields = new List<OptionalFieldRow>();
        /// <summary>
        /// Detached copies of the rows read by populateUIFromDTO; the grid update methods reuse
        /// them by position when a count grows, so rows removed by lowering a count come back with
        /// their loaded values, not with the user's edits.
        /// </summary>
        private List<DropdownFieldRow> _loadedDropdownFields = new List<DropdownFieldRow>();

        /// <summary>
        /// Starts as "Party", but the constructor overwrites the field with an empty string, so the
        /// screen opens with no type chosen.
        /// </summary>
        private string _selectedType = "Party";
        public string SelectedType
        {
            get => _selectedType;
            set
            {
                // An unchanged value does nothing, so re-selecting the current type neither
                // reloads it nor discards edits.
                if (_selectedType != value)
                {
                    _selectedType = value;
                    notify();
                    // Runs after the notification and may load a whole config, resetting every
                    // other property and both grids.
                    onMasterTypeChanged();
                }
            }
        }

        private int _optionalFieldCount;
        public int OptionalFieldCount
        {
            get => _optionalFieldCount;
            set
            {
                // populateUIFromDTO and initVars write _optionalFieldCount directly, so only
                // changes made through this setter reach updateOptionalFieldsGrid, and a load does
                // not rebuild the grid it fills itself.
                if (_optionalFieldCount != value)
                {
                    _optionalFieldCount = value;
                    notify();
                    updateOptionalFieldsGrid();
                }
            }
        }

        private string _elementsShownInList = "Name & Alias";
        public string ElementsShownInList
        {
            get => _elementsShownInList;
            set
            {
                _elementsShownInList = value;
                notify();
            }
        }

        public ObservableCollection<OptionalFieldRow> OptionalFields { get; set; } = new ObservableCollection<OptionalFieldRow>();

        private int _additionalDropdownCount;
        public int AdditionalDropdownCount
        {
            get => _additionalDropdownCount;
            set
            {
                // Also bypassed by populateUIFromDTO and initVars; a value above 3 is kept here,
                // but the grid is capped at three rows and populateDTOFromUI reads at most three.
                if (_additionalDropdownCount != value)
                {
                    _additionalDropdownCount = value;
                    notify();
                    updateDropdownFieldsGrid();
                }
            }
        }

        public ObservableCollection<DropdownFieldRow> DropdownFields { get; set; } = new ObservableCollection<DropdownFieldRow>();

        /// <summary>
        /// Holds "Y" or "N"; it is mapped to and from the DTO's AddnInfoBtReq boolean.
        /// </summary>
        private string _additionalInfoBottom = "N";
        public string AdditionalInfoBottom
        {
            get => _additionalInfoBottom;
            set
            {
                _additionalInfoBottom = value;
                notify();
            }
        }

        /// <summary>
        /// True only for the four master types tested in onMasterTypeChanged; initVars resets it to
        /// false.
        /// </summary>
        private bool _isAddnInfoVisible = false;
        public bool IsAddnInfoVisible
        {
            get => _isAddnInfoVisible;
            set
            {
                _isAddnInfoVisible = value;
                notify();
            }
        }

        private string _widthLimitMessage = "";
        public string WidthLimitMessage
        {
            get => _widthLimitMessage;
            set
            {
                _widthLimitMessage = value;
                notify();
            }
        }

        private bool _canSave;
        /// <summary>
        /// Set by onMasterTypeChanged from whether the selected name maps to a positive type code;
        /// save itself does not check it.
        /// </summary>
        public bool CanSave
        {
            get => _canSave;
            set
            {
                _canSave = value;
                notify();
            }
        }

        // Commands
        public ICommand SaveCommand { get; }
        public ICommand ConfigureBottomInfoCommand { get; }
        public ICommand LoadCommand { get; }

        // ========== CONSTRUCTOR ==========
        public MastConfigViewModel()
        {
            // Each view model gets its own service instance, used for name lookup, load, init,
            // validation and save.
            _service = new MastConfigService();
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Master Configuration",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new Commands.RelayCommand(backCommandExecute)
                }
            };
            SaveCommand = new RelayCommand(save);
            ConfigureBottomInfoCommand = new RelayCommand(openBottomConfig);
            LoadCommand = new RelayCommand(loadConfig);

            // TypeList reflects CompSettings as read at construction; later changes to those
            // settings do not reach this instance.
            initializeTypeList();
            // Assigned to the field, not the property, so no notification is raised and
            // onMasterTypeChanged does not run; nothing is loaded until the user picks a type.
            _selectedType = "";
        }


        private void backCommandExecute(object obj)
        {
            // The view decides how to close; the view model only raises the event.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // ========== NOTIFY HELPER ==========
        private void notify([System.Runtime.CompilerServices.CallerMemberName] string p = null)
            => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(p));

        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // ========== METHODS ==========
        private void initializeTypeList()
        {
            // Item and Account are always offered and the rest depend on company settings; a name
            // that MasterName2Type does not map to a positive code would only turn CanSave off.
            TypeList.Clear();
            TypeList.Add("Item");
            TypeList.Add("Account");

            // Conditionally add Warehouse
            if (CompSettings.MultiGodown)
            {
                TypeList.Add("Warehouse");
            }

            // Conditionally add Employee
            if (CompSettings.EnablePayroll)
            {
                TypeList.Add("Employee");
            }

            // Conditionally add Contact
            if (CompSettings.EnableCRMEnquiryMgmt || CompSettings.EnableCRMSupportMgmt)
            {
                TypeList.Add("Contact");
            }
            if (CompSettings.CostCentres)
            {
                TypeList.Add("Cost Centre");
            }
        }

        private void onMasterTypeChanged()
        {
            // A code of 0 or less, as for the empty selection after a save, only turns off
            // CanSave; the other properties and the grids keep their values.
            int masterType = _service.MasterName2Type(_selectedType);

            if (masterType > 0)
            {
                CanSave = true;
                IsAddnInfoVisible = (masterType == MasterConstants.ACC_MAST || masterType == MasterConstants.ITEM_MAST || masterType == MasterConstants.EMPLOYEE_MAST || masterType == MasterConstants.CONTACT_MAST);

                // Account and Employee masters get the 60-character limit text and every other
                // valid type gets 55; the text is only displayed, and nothing in this class
                // enforces it.
                if (masterType == MasterConstants.ACC_MAST || masterType == MasterConstants.EMPLOYEE_MAST)
                {
                    WidthLimitMessage = "(Total width of fields can not be greater than 60 characters)";
                }
                else
                {
                    WidthLimitMessage = "(Total width of fields can not be greater than 55 characters)";
                }
                // Options are refilled before the load, so AddnInfoOptionsChanged handlers see the
                // list for the new type before the dropdown rows are filled with names taken from
                // it.
                updateAddnInfoOptions(masterType);
                loadConfigForMasterType(masterType);
            }
            else
            {
                CanSave = false;
            }
        }

        private void updateAddnInfoOptions(int masterType)
        {
            // The collection has no setter, so it is cleared and refilled in place and bindings
            // keep working with the same instance.
            AddnInfoOptions.Clear();

            // ✅ USE: Centralized helper method
            var options = MasterHelper.GetAddnInfoOptions(masterType);
            foreach (var option in options)
            {
                AddnInfoOptions.Add(option);
            }

            AddnInfoOptionsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void loadConfig(object obj)
        {
            // Reloads the selected type from the service, replacing any unsaved edits on screen.
            int masterType = _service.MasterName2Type(_selectedType);
            if (masterType > 0)
            {
                loadConfigForMasterType(masterType);
            }
        }

        private void loadConfigForMasterType(int masterType)
        {
            _currentMasterType = masterType;
            // A null result means there is no stored config for this type; InitConfig supplies a
            // default, so populateUIFromDTO always has a DTO.
            _currentConfig = _service.Load(masterType);

            if (_currentConfig == null)
            {
                _currentConfig = _service.InitConfig(masterType);
            }

            populateUIFromDTO();
        }

        private void populateUIFromDTO()
        {
            // Backing fields are written directly and notified by name, so the count setters do
            // not trigger grid updates while this method builds the grids itself.
            _optionalFieldCount = _currentConfig.NoOfFld;
            notify("OptionalFieldCount");

            _elementsShownInList = MasterHelper.NATypeCode2Name(_currentConfig.NAType);
            
            // An NAType code that NATypeCode2Name cannot name falls back to "Name & Alias".
            if (string.IsNullOrEmpty(_elementsShownInList))
            {
                _elementsShownInList = "Name & Alias";
            }
            notify("ElementsShownInList");

            _additionalInfoBottom = _currentConfig.AddnInfoBtReq ? "Y" : "N";
            notify("AdditionalInfoBottom");

            // Counts the used slots among the three AddnInfo entries, where 0 marks a slot as
            // unused; for AddnInfo {4, 0, 7} the count is 2.
            int dropdownCount = 0;
            for (int i = 0; i < 3; i++)
            {
                if (_currentConfig.AddnInfo[i] > 0) dropdownCount++;
            }
            _additionalDropdownCount = dropdownCount;
            notify("AdditionalDropdownCount");

            // Both caches are rebuilt on every load, so they always reflect the most recently
            // loaded DTO.
            _loadedOptionalFields.Clear();
            _loadedDropdownFields.Clear();

            OptionalFields.Clear();
            // Reads OF, OFType and MastSubDetails for the first NoOfFld slots; MastSubDetails
            // holds the decimal places when OFType is 5, and when OFType is 1 the value 2 sets
            // MaintainDB to "Y".
            for (int i = 0; i < _currentConfig.NoOfFld; i++)
            {
                var row = new OptionalFieldRow
                {
                    SerialNo = i + 1,
                    FieldName = _currentConfig.OF[i],
                    FieldType = MasterHelper.DataType2Name(_currentConfig.OFType[i]),
                    DecimalPlaces = _currentConfig.OFType[i] == 5
                        ? (int)_currentConfig.MastSubDetails[i]
                        : 0,
                    MaintainDB = (_currentConfig.OFType[i] == 1 &&
                               _currentConfig.MastSubDetails[i] == 2)
                            ? "Y"
                            : "N"
                };
                OptionalFields.Add(row);
                // A separate object, so later edits in the grid leave the cached copy unchanged.
                _loadedOptionalFields.Add(new OptionalFieldRow
                {
                    SerialNo = row.SerialNo,
                    FieldName = row.FieldName,
                    FieldType = row.FieldType,
                    DecimalPlaces = row.DecimalPlaces,
                    MaintainDB = row.MaintainDB
                });
            }

            DropdownFields.Clear();
            // Rows keep their slot number as SerialNo, so AddnInfo {4, 0, 7} gives rows 1 and 3,
            // while the cache holds those two rows at positions 0 and 1.
            for (int i = 0; i < 3; i++)
            {
                if (_currentConfig.AddnInfo[i] > 0)
                {
                    var row = new DropdownFieldRow
                    {
                        SerialNo = i + 1,
                        FieldName = MasterHelper.AddnInfoNum2Str(_currentMasterType, _currentConfig.AddnInfo[i]),
                        Width = _currentConfig.AddnInfoLen[i]
                    };
                    DropdownFields.Add(row);
                    _loadedDropdownFields.Add(new DropdownFieldRow
                    {
                        SerialNo = row.SerialNo,
                        FieldName = row.FieldName,
                        Width = row.Width
                    });
                }
            }
        }

        /// <summary>
        /// Grows or shrinks OptionalFields to the count without touching existing rows. For
        /// example, with 4 fields loaded, setting the count to 2 removes rows 3 and 4; setting it
        /// to 5 then restores rows 3 and 4 from the cache and adds row 5 blank, as Text with
        /// MaintainDB "N".
        /// </summary>
        private void updateOptionalFieldsGrid()
        {
            int currentCount = OptionalFields.Count;
            int targetCount = _optionalFieldCount;

            if (targetCount > currentCount)
            {
                for (int i = currentCount; i < targetCount; i++)
                {
                    // Position i in the cache matches slot i, because the optional field cache is
                    // filled without gaps.
                    if (i < _loadedOptionalFields.Count)
                    {
                        var loadedRow = _loadedOptionalFields[i];
                        OptionalFields.Add(new OptionalFieldRow
                        {
                            SerialNo = i + 1,
                            FieldName = loadedRow.FieldName,
                            FieldType = loadedRow.FieldType,
                            DecimalPlaces = loadedRow.DecimalPlaces,
                            MaintainDB = loadedRow.MaintainDB
                        });
                    }
                    else
                    {
                        OptionalFields.Add(new OptionalFieldRow { SerialNo = i + 1, FieldName = "", FieldType = "Text", DecimalPlaces = 0, MaintainDB = "N" });
                    }
                }
            }
            else if (targetCount < currentCount)
            {
                // Rows are removed from the end, so the remaining rows keep their edits and serial
                // numbers.
                while (OptionalFields.Count > targetCount)
                {
                    OptionalFields.RemoveAt(OptionalFields.Count - 1);
                }
            }
        }

        private void updateDropdownFieldsGrid()
        {
            int currentCount = DropdownFields.Count;
            // At most three dropdown rows are ever shown, matching the three AddnInfo slots.
            int targetCount = Math.Min(_additionalDropdownCount, 3);

            if (targetCount > currentCount)
            {
                for (int i = currentCount; i < targetCount; i++)
                {
                    // The cache is indexed by position, not by SerialNo; rows beyond it get an
                    // empty name and width 10.
                    if (i < _loadedDropdownFields.Count)
                    {
                        var loadedRow = _loadedDropdownFields[i];
                        DropdownFields.Add(new DropdownFieldRow
                        {
                            SerialNo = i + 1,
                            FieldName = loadedRow.FieldName,
                            Width = loadedRow.Width
                        });
                    }
                    else
                    {
                        DropdownFields.Add(new DropdownFieldRow { SerialNo = i + 1, FieldName = "", Width = 10 });
                    }
                }
            }
            else if (targetCount < currentCount)
            {
                while (DropdownFields.Count > targetCount)
                {
                    DropdownFields.RemoveAt(DropdownFields.Count - 1);
                }
            }
        }

        private void save(object obj)
        {
            // Checked first, so nothing is synced or changed when no type is selected.
            if (string.IsNullOrEmpty(SelectedType))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please select a Master Type before saving.");
                return;
            }

            // Creates a default DTO when none is loaded, so populateDTOFromUI always has arrays to
            // write into.
            if (_currentConfig == null)
            {
                _currentConfig = _service.InitConfig(_currentMasterType);
            }

            // Order matters: handlers run synchronously and must finish committing grid edits
            // before populateDTOFromUI copies the rows; any regenerate flag it sets stays set even
            // if validation then fails.
            RequestSyncFromGrid?.Invoke(this, EventArgs.Empty);
            populateDTOFromUI();

            string error = "";
            // CanBeSaved reports its message through the ref string; on failure the DTO keeps the
            // screen's values, and the user can correct them and retry.
            if (!_service.CanBeSaved(_currentConfig, ref error))
            {
                PopupService.Instance.ShowWarning("Validation", error);
                return;
            }

            IsSaving = true;
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));

            // The save runs on the UI thread, queued at Background priority so the busy state and
            // the progress display can render before the blocking Save call.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    bool result = _service.Save(_currentConfig, ref error);

                    if (result)
                    {
                        // Asks only when this type's flag is set; the plain success message
                        // appears only when no prompt is needed.
                        if(showRegenerateMsg())
                        {
                            bool resp = PopupService.Instance.AskYesNo("It is necessary to run 'Regenerate Master Help Files' after changing 'Additional Information During Master Selection'. Do you want to Regenerate Master Help Files now?", "Regenerate Help File");
                            if (resp)
                            {
                                // Clears the flag and navigates; the return skips initVars and
                                // SaveSuccessful, but the finally block still clears IsSaving and
                                // completes progress.
                                setRegenerateMsg(false);
                                Helpers.CommonFunctions.NavigateToUpdateMasterBalances(8, _currentMasterType);
                                return;
                            }
                            else
                            {
                                // When the user declines, SaveActionData(8, true) is called and
                                // the flag stays set, so the next save of this type asks again.
                                _service.SaveActionData(8, true);
                            }
                        }
                        else
                        {
                            PopupService.Instance.ShowSuccess("Success", "Configuration saved successfully!");
                        }

                        // Clears the edit state, then empties SelectedType through its field so
                        // the setter does not run onMasterTypeChanged for the empty name.
                        initVars();
                        _selectedType = "";
                        notify("SelectedType");
                        SaveSuccessful?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        PopupService.Instance.ShowError("BUSY", $"Failed to save: {error}");
                    }
                }
                finally
                {
                    IsSaving = false;
                    CompleteProgressRequested?.Invoke();
                }
            }));
        }

        private bool showRegenerateMsg()
        {
            // Maps _currentMasterType to its flag; types without a flag, including 0, always give
            // false.
            if (_currentMasterType == MasterConstants.ACC_MAST)
                return _showMsgForAccMast;
            else if (_currentMasterType == MasterConstants.ITEM_MAST)
                return _showMsgForItemMast;
            else if (_currentMasterType == MasterConstants.EMPLOYEE_MAST)
                return _showMsgForEmpMast;
            else if (_currentMasterType == MasterConstants.CONTACT_MAST)
                return _showMsgForContactMast;
            else if (_currentMasterType == MasterConstants.MC_MAST)
                return _showMsgForMCMast;
            else
                return false;
        }

        private void setRegenerateMsg(bool toShow)
        {
            // Types without a flag are ignored, so no prompt is ever recorded for them.
            if (_currentMasterType == MasterConstants.ACC_MAST)
                _showMsgForAccMast = toShow;
            else if (_currentMasterType == MasterConstants.ITEM_MAST)
                _showMsgForItemMast = toShow;
            else if (_currentMasterType == MasterConstants.EMPLOYEE_MAST)
                _showMsgForEmpMast = toShow;
            else if (_currentMasterType == MasterConstants.CONTACT_MAST)
                _showMsgForContactMast = toShow;
            else if (_currentMasterType == MasterConstants.MC_MAST)
                _showMsgForMCMast = toShow;
        }

        private void initVars()
        {
            // Writes backing fields and then notifies each name, so the count setters never run
            // their grid updates and the collections are cleared directly instead; the regenerate
            // flags and SelectedType are left to the caller.
            _currentConfig = null;
            _currentMasterType = 0;
            _optionalFieldCount = 0;
            _additionalDropdownCount = 0;
            _elementsShownInList = "Name & Alias";
            _additionalInfoBottom = "N";
            _isAddnInfoVisible = false;
            _widthLimitMessage = "";
            _canSave = false;
            OptionalFields.Clear();
            DropdownFields.Clear();
            _loadedOptionalFields.Clear();
            _loadedDropdownFields.Clear();

            notify("OptionalFieldCount");
            notify("AdditionalDropdownCount");
            notify("ElementsShownInList");
            notify("AdditionalInfoBottom");
            notify("IsAddnInfoVisible");
            notify("WidthLimitMessage");
            notify("CanSave");
        }

        private void populateDTOFromUI()
        {
            // ✅ Store original values to check if they changed
            int[] originalAddnInfo = (int[])_currentConfig.AddnInfo.Clone();
            // The Additional Info arrays are cloned before the DTO is overwritten in place, so
            // addnInfoChanged and addnInfoBtChanged can compare the old values with the new ones.
            int[] originalAddnInfoLen = (int[])_currentConfig.AddnInfoLen.Clone();
            bool originalAddnInfoBtReq = _currentConfig.AddnInfoBtReq;
            string[] originalAddnInfoBtLines = (string[])_currentConfig.AddnInfoBtLines.Clone();

            // Header
            _currentConfig.MasterType = _currentMasterType;
            _currentConfig.NoOfFld = _optionalFieldCount;

            // Optional Fields (Section-2)
            for (int i = 0; i < 10; i++)
            {
                // All ten slots are written; slots past the grid rows are cleared to an empty
                // name, type 0 and detail 0, so no stale field survives a lower count.
                if (i < OptionalFields.Count)
                {
                    var row = OptionalFields[i];
                    _currentConfig.OF[i] = (row.FieldName ?? "").Trim().ToString();
                    _currentConfig.OFType[i] = MasterHelper.Name2DataType(row.FieldType);
                    // The inverse of the mapping in populateUIFromDTO: type 1 stores 2 for
                    // MaintainDB "Y" and 1 otherwise, type 5 stores the decimal places, and other
                    // types store 0.
                    if (_currentConfig.OFType[i] == 1)
                    {
                        if (row.MaintainDB == "Y" && _currentConfig.OFType[i] == 1)
                        {
                            _currentConfig.MastSubDetails[i] = 2;
                        }
                        else
                        {
                            _currentConfig.MastSubDetails[i] = 1;
                        }
                    }
                    else if (_currentConfig.OFType[i] == 5)
                    {
                        _currentConfig.MastSubDetails[i] = row.DecimalPlaces;
                    }
                    else
                    {
                        _currentConfig.MastSubDetails[i] = 0;
                    }
                }
                else
                {
                    _currentConfig.OF[i] = "";
                    _currentConfig.OFType[i] = 0;
                    _currentConfig.MastSubDetails[i] = 0;
                }
            }

            // Name & Alias Element (Section-3)
            _currentConfig.NAType = Controller.Helpers.MasterHelper.NATypeName2Code(ElementsShownInList);

            // Additional Info Fields (Section-4)
            _currentConfig.AddnInfoBtReq = AdditionalInfoBottom == "Y";

            for (int i = 0; i < 3; i++)
            {
                // All three slots are zeroed first, so slots beyond the dropdown count, and rows
                // with a blank name, end up unused.
                _currentConfig.AddnInfo[i] = 0;
                _currentConfig.AddnInfoLen[i] = 0;
            }

            // Rows are written to slots by position, not by SerialNo, so the row loaded with
            // SerialNo 3 after an empty slot 2 is saved into the second slot.
            for (int i = 0; i < _additionalDropdownCount && i < 3; i++)
            {
                if (i < DropdownFields.Count)
                {
                    var row = DropdownFields[i];
                    if (!string.IsNullOrWhiteSpace(row.FieldName))
                    {
                        _currentConfig.AddnInfo[i] = MasterHelper.AddnInfoStr2Num(_currentMasterType, row.FieldName);
                        _currentConfig.AddnInfoLen[i] = row.Width;
                    }
                }
            }

            // With no first dropdown entry the bottom info flag is forced off, whatever
            // AdditionalInfoBottom says.
            if (_currentConfig.AddnInfo[0] == 0)
            {
                _currentConfig.AddnInfoBtReq = false;
            }

            // Any change to the three entries, their widths, the bottom flag or the bottom lines
            // marks this type for the regenerate prompt; nothing here clears the mark when the
            // values return to the old ones.
            if (addnInfoChanged(originalAddnInfo,originalAddnInfoLen) || addnInfoBtChanged(originalAddnInfoBtReq, originalAddnInfoBtLines)) 
            {
                setRegenerateMsg(true);
            }
        }

        private bool addnInfoChanged(int[] originalAddnInfo, int[] originalAddnInfoLen)
        {
            // Compares slot by slot over all three entries, so a change in order alone counts as a
            // change.
            for (int i = 0; i < 3; i++)
            {
                if (_currentConfig.AddnInfo[i] != originalAddnInfo[i] ||
                    _currentConfig.AddnInfoLen[i] != originalAddnInfoLen[i])
                    return true;
            }
            return false;
        }

        private bool addnInfoBtChanged(bool originalAddnInfoBtReq, string[] originalAddnInfoBtLines)
        {
            if (_currentConfig.AddnInfoBtReq != originalAddnInfoBtReq)
                return true;

            // Compares the four bottom lines, treating null and empty as equal.
            for (int i = 0; i < 4; i++)
            {
                if ((_currentConfig.AddnInfoBtLines[i] ?? "") != (originalAddnInfoBtLines[i] ?? ""))
                    return true;
            }
            return false;
        }

        private void openBottomConfig(object obj)
        {
            System.Windows.MessageBox.Show("Open Additional Info Bottom Configuration Window");
        }

        // ========== INNER CLASSES ==========
        public class OptionalFieldRow : INotifyPropertyChanged
        {
            /// <summary>
            /// One editable row of the optional fields grid; SerialNo is set when the row is
            /// created and raises no notification, while the other setters always notify.
            /// </summary>
            public int SerialNo { get; set; }

            private string _fieldName = "";
            public string FieldName
            {
                get => _fieldName;
                set
                {
                    _fieldName = value;
                    raise(nameof(FieldName));
                }
            }

            private string _fieldType = "Text";
            public string FieldType
            {
                get => _fieldType;
                set
                {
                    _fieldType = value;
                    raise(nameof(FieldType));
                }
            }

            private int _decimalPlaces = 0;
            public int DecimalPlaces
            {
                get => _decimalPlaces;
                set
                {
                    _decimalPlaces = value;
                    raise(nameof(DecimalPlaces));
                }
            }

            private string _maintainDB = "N";
            public string MaintainDB
            {
                get => _maintainDB;
                set
                {
                    _maintainDB = value;
                    raise(nameof(MaintainDB));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            private void raise(string n) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(n));
        }

        public class DropdownFieldRow : INotifyPropertyChanged
        {
            /// <summary>
            /// One Additional Info row; FieldName holds the text that AddnInfoStr2Num turns back
            /// into a code on save, and Width defaults to 10.
            /// </summary>
            public int SerialNo { get; set; }

            private string _fieldName = "";
            public string FieldName
            {
                get => _fieldName;
                set
                {
                    _fieldName = value;
                    raise(nameof(FieldName));
                }
            }

            private int _width = 10;
            public int Width
            {
                get => _width;
                set
                {
                    _width = value;
                    raise(nameof(Width));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            private void raise(string n) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(n));
        }
    }
}
