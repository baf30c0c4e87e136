using System; using System.Collections.Generic; using System.ComponentModel; using System.Linq; using System.Runtime.CompilerServices; using System.Windows; using System.Windows.Input; using Presentation.Commands; using Presentation.Helpers; namespace Presentation.ViewModels { public class Mast_BlockViewModel : INotifyPropertyChanged { 
        private string _TitleText;
        private bool _isToggleOn;
        private int _currentMasterType = 0;
        private long _currentMasterCode = 0;
        public event PropertyChangedEventHandler PropertyChanged;
         /// <summary>
         /// Returns false without raising PropertyChanged when the value is equal. Setters use this
         /// result to skip their follow-up handlers.
         /// </summary>
         protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Top Menu
        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private void initializeTopMenu()
        {
            TopMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // This copies the title at the time it is called, so it must run after the
                    // constructor sets TitleText. Later title changes do not reach the menu.
                    TitleText = _TitleText,
                    UsedForListing = false,
                    StarSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new Presentation.Commands.RelayCommand(BackCommandExecute)
                }
            };
        }

        private void BackCommandExecute(object parameter)
        {
            // Only a DependencyObject can find its navigation host or window. Any other parameter
            // does nothing.
            if (parameter is DependencyObject dependencyObject)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObject);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    // With no back history, the containing window is closed instead.
                    var window = Window.GetWindow(dependencyObject);
                    window?.Close();
                }
            }
        }

        // ── 1 = BlockMaster (default), 2 = DeactivateMaster (set via constructor) ──
        public int FormMode { get; private set; }

        // ── True only when opened as De-Activate ──
        public bool IsDeactivateMode => FormMode == 2;

        // ================= Title =================

        public string TitleText
        {
            get => _TitleText;
            set
            {
                _TitleText = value;
                OnPropertyChanged(nameof(TitleText));
            }
        }

        // ── Block master: plain string ("Party" / "Account" / "Item")
        // ── Deactivate: SelectedType is a LABEL string like "Account", "Account Group"
        //    Each label maps to the correct Heimdall int in DeactivateMasterTypeMap below.
        public string SelectedType
        {
            get => _selectedType;
            set
            {
                if (Set(ref _selectedType, value))
                    OnTypeChanged();
            }
        }

        public string SelectedRange
        {
            get => _selectedRange;
            set
            {
                if (Set(ref _selectedRange, value))
                    OnRangeChanged();
            }
        }

        public string SelectedName
        {
            get => _selectedName;
            set
            {
                if (Set(ref _selectedName, value))
                    OnNameChanged();
            }
        }

        public bool IsToggleOn
        {
            get => _isToggleOn;
            set => Set(ref _isToggleOn, value);
        }

        public string BlockFlag
        {
            get => _blockFlag;
            set => Set(ref _blockFlag, value);
        }

        public string VoucherFilter
        {
            get => _voucherFilter;
            set
            {
                if (Set(ref _voucherFilter, value))
                    OnPropertyChanged(nameof(IsVoucherListVisible));
            }
        }

        // Block Master only: show voucher list unless Voucher = "All"
        public bool IsVoucherListVisible =>
            IsVouchersVisible &&
            !string.Equals(VoucherFilter, "All", StringComparison.OrdinalIgnoreCase);

        // Camel-case alias for XAML
        public bool isVoucherListVisible => IsVoucherListVisible;

        public string ReasonForBlocking
        {
            get => _reasonForBlocking;
            set => Set(ref _reasonForBlocking, value);
        }

        // ════════════════════════════════════════════════════════════════════
        // Controls visibility - Block Master shows all; Deactivate shows only Type+Name+Toggle
        // ════════════════════════════════════════════════════════════════════

        public bool IsVouchersVisible
        {
            get => _isVouchersVisible;
            // IsVoucherListVisible depends on this value, so it is notified as well.
            set { if (Set(ref _isVouchersVisible, value)) OnPropertyChanged(nameof(IsVoucherListVisible)); }
        }

        public bool IsReasonVisible
        {
            get => _isReasonVisible;
            set => Set(ref _isReasonVisible, value);
        }

        // Deactivate never has a blocked-masters button
        public bool IsBlockedMastersBtnVisible
        {
            get => _isBlockedMastersBtnVisible;
            set => Set(ref _isBlockedMastersBtnVisible, value);
        }

        // Range is visible only for types that have a select-group counterpart
        public bool IsRangeVisible
        {
            get => _isRangeVisible;
            set => Set(ref _isRangeVisible, value);
        }

        // ================= Labels =================

        public string BlockMasterTitle { get; set; } = "Block Master";
        public string TypeLabel { get; set; } = "Master Type";
        public string RangeLabel { get; set; } = "Range";
        public string NameLabel { get; set; } = "Master Name";

        // "Block" for BlockMaster, "De-Activate" for DeactivateMaster
        private string _blockLabel = "Block";
        public string BlockLabel
        {
            get => _blockLabel;
            set => Set(ref _blockLabel, value);
        }

        public string VouchersLabel { get; set; } = "Vouchers";
        public string ReasonLabel { get; set; } = "Reason for Blocking";

        // ================= Status text =================

        // "(Currently : Blocked)" for BlockMaster, "(Currently : De-Activated)" / "(Currently : Active)" for Deactivate
        private string _currentStatusText = "";
        public string CurrentStatusText
        {
            get => _currentStatusText;
            set => Set(ref _currentStatusText, value);
        }

        // ================= Voucher list =================

        public System.Collections.ObjectModel.ObservableCollection<VoucherItem> VoucherList { get; set; }

        // ================= Hints =================

        public string TypeHint { get; set; } = "Party / Account / Item";
        public string RangeHint { get; set; } = "One / Group";
        public string NameHint { get; set; } = "Select name";
        public string VoucherFilterHint { get; set; } = "All / Selected";
        public string ReasonHint { get; set; } = "Enter detailed reason for blocking";

        // ================= Buttons =================

        public string SaveBtn { get; set; } = "Save";
        public string BlockedMastersBtn { get; set; } = "List of Blocked Masters";

        public System.Windows.Input.ICommand SaveBlockCommand { get; }
        public System.Windows.Input.ICommand OpenBlockedMastersCommand { get; }

        // ================= Backing fields =================

        private string _selectedType = "";
        private string _selectedRange = "";
        private string _selectedName = "";
        private string _blockFlag = "Y";
        private string _voucherFilter = "";
        private string _reasonForBlocking = "";
        private bool _isVouchersVisible = true;
        private bool _isReasonVisible = true;
        private bool _isBlockedMastersBtnVisible = true;
        private bool _isRangeVisible = true;

        // ── Types and ranges for it

        public System.Collections.ObjectModel.ObservableCollection<string> Type { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<string> Name { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<string> Voucher { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<string> Range { get; set; }

        /// <summary>
        /// This is built from the company settings each time it is read, so the label in the type
        /// list and the map key match only while the TDS caption stays the same.
        /// </summary>
        private static string TdsCatLabel => Controller.Constants.CompSettings.TDSCaption + " Category";

        // Fires when type or range changes so the master browse popup refreshes its name list.
        // Parameters: (typeMasterType, h1Type) — h1Type 0 means no group browse type found
        public int CurrentMasterType => _currentMasterType;
        public event Action<int, int> NameBrowseChanged;

        // Label to Heimdall master type int for the De-Activate type list.
        private static Dictionary<string, int> DeactivateMasterTypeMap =>
            new Dictionary<string, int>
            {
        { "Account",                  2  },   // Leaf
        { "Account Group",            1  },   // Group
        { "Item",                     6  },   // Leaf
        { "Item Group",               5  },   // Group
        { "Salesman",                 19 },   // Leaf
        { "Warehouse",                11 },   // Leaf
        { "Warehouse Group",          10 },   // Group
        { "Bill Sundry",              9  },   // Leaf
        { "Sale Type",                13 },   // Leaf  (GST/VAT context)
        { "Purchase Type",            14 },   // Leaf  (GST/VAT context)
        { TdsCatLabel,                22 },   // Leaf
            };

        // Master types that support the "Group" range.
        private static readonly HashSet<int> GroupSupportedTypes = new HashSet<int>
        {
            2,  // Account
            1,  // Account Group
            6,  // Item
            5   // Item Group
        };

        // Maps a master type to its H1 browse type.
        public static readonly Dictionary<int, int> MasterTypeToH1 = new Dictionary<int, int>
        {
            {  2, 1  },  // Account
            {  1, 2  },  // Account Group
            {  6, 3  },  // Item
            {  5, 4  },  // Item Group
            { 19, 15 },  // Salesman
            { 11, 10 },  // Warehouse
            { 10, 14 },  // Warehouse Group
            {  9, 9  },  // Bill Sundry
            { 13, 12 },  // Sale Type
            { 14, 13 },  // Purchase Type
            { 22, 19 }   // Account Category (TDS) → TDS Category

        };

        // ================= Constructor =================

        public Mast_BlockViewModel(int formMode = 1)
        {
            FormMode = formMode;

            if (IsDeactivateMode)
            {
                // ── Deactivate ──
                TitleText = "De-Activate Masters";
                BlockLabel = "De-Activate";
                CurrentStatusText = "";
                TypeHint = "Select master type";

                IsVouchersVisible = false;
                IsReasonVisible = false;
                IsBlockedMastersBtnVisible = false;
                IsRangeVisible = false; // Hide Range initially

                var types = new List<string>
        {
            "Account", "Account Group",
            "Item",    "Item Group"
        };

                // The type list depends on company settings. Each label added here must also be a
                // key in DeactivateMasterTypeMap, or choosing it does nothing.
                if (Controller.Constants.CompSettings.Brokers)
                {
                    types.Add("Salesman");
                }

                if (Controller.Constants.CompSettings.MultiGodown)
                {
                    types.Add("Warehouse");
                    types.Add("Warehouse Group");
                }

                types.Add("Bill Sundry");

                if (Controller.Constants.CompSettings.ApplicableGSTIndia || Controller.Constants.CompSettings.ApplicableVATUAE)
                {
                    types.Add("Sale Type");
                    types.Add("Purchase Type");
                }

                if (Controller.Constants.CompSettings.TDSReports)
                {
                    types.Add(TdsCatLabel);
                }

                Type = new System.Collections.ObjectModel.ObservableCollection<string>(types);
            }
            else
            {
                // ── Block Master ──
                TitleText = "Block Masters";
                BlockLabel = "Block";
                CurrentStatusText = "(Currently : Blocked)";

                Type = new System.Collections.ObjectModel.ObservableCollection<string>
        {
            "Party", "Account", "Item"
        };
            }

            initializeTopMenu();

            Name = new System.Collections.ObjectModel.ObservableCollection<string>();
            Voucher = new System.Collections.ObjectModel.ObservableCollection<string>
    {
        "All", "Selected"
    };
            Range = new System.Collections.ObjectModel.ObservableCollection<string>
    {
        "One", "Group"
    };

            VoucherList = new System.Collections.ObjectModel.ObservableCollection<VoucherItem>
    {
        new VoucherItem("Sales Order"),
        new VoucherItem("Purchase Order"),
        new VoucherItem("Sales"),
        new VoucherItem("Purchase"),
        new VoucherItem("Payment"),
        new VoucherItem("Receipt"),
        new VoucherItem("Journal"),
        new VoucherItem("Contra"),
        new VoucherItem("Sales Quotation"),
        new VoucherItem("Purchase Quotation")
    };

            SaveBlockCommand = new RelayCommand(onSaveBlock);
            OpenBlockedMastersCommand = new RelayCommand(onOpenBlockedMasters);
        }

        // ── When Type changes: update _currentMasterType and refresh Range visibility ──
        private void OnTypeChanged()
        {
            if (!IsDeactivateMode || string.IsNullOrEmpty(SelectedType)) return;

            // A label missing from the map leaves _currentMasterType, the range and the name
            // unchanged. This includes every Block-mode label, since Block mode returns earlier.
            if (!DeactivateMasterTypeMap.TryGetValue(SelectedType, out int type))
                return; // Not in map

            _currentMasterType = type;
            // Only Account, Account Group, Item and Item Group can use the "Group" range. For
            // other types the range is forced to "One" so a previous "Group" cannot carry over.
            IsRangeVisible = GroupSupportedTypes.Contains(_currentMasterType);
            if (!IsRangeVisible)
            {
                // The field is written directly so that OnRangeChanged does not run and fire a
                // second reset and browse refresh. Only the UI is notified.
                _selectedRange = "One";
                OnPropertyChanged(nameof(SelectedRange));
            }

            ResetNameSelection();
            FireNameBrowseChanged();
        }

        // ── When Range changes (Deactivate): refresh the name list ──
        private void OnRangeChanged()
        {
            if (!IsDeactivateMode || string.IsNullOrEmpty(SelectedRange)) return;
            // The value is ignored unless it is "One" or "Group", so any other text leaves the
            // name list as it is.
            if (!Range.Contains(SelectedRange)) return; // Guard against odd OneWay bindings

            ResetNameSelection();
            FireNameBrowseChanged();
        }

        // Shared logic — fires NameBrowseChanged with the correct type and H1 for both
        // leaf and group ranges. For Account + Group: passes AccountGroup type and H1=2.
        // For Account + One: passes Account type and H1=1.
        private void FireNameBrowseChanged()
        {
            int nameType = GetEffectiveMasterTypeForNameList();
            int h1Type = 0;
            // A type of zero, or one with no H1 entry, leaves h1Type at 0. Listeners read 0 as "no
            // group browse type found".
            if (nameType != 0)
                MasterTypeToH1.TryGetValue(nameType, out h1Type);
            NameBrowseChanged?.Invoke(nameType, h1Type);
        }

        // ── After name selected: load current status ──
        private void OnNameChanged()
        {
            if (IsDeactivateMode && !string.IsNullOrEmpty(SelectedName))
                LoadCurrentDeactivateStatus();
        }

        // Clears name + resets status text and toggle — called on both Type and Range changes
        private void ResetNameSelection()
        {
            // The field is set directly so OnNameChanged does not reload the status for an empty
            // name.
            _selectedName = "";
            OnPropertyChanged(nameof(SelectedName));
            // Clearing the code forces a fresh name-to-code lookup at save time, using the type
            // and range chosen now.
            _currentMasterCode = 0;
            CurrentStatusText = "";
            IsToggleOn = false;
        }

        // Resolves which type to use when looking up a name's code and deactive status.
        // When Range = "Group" and master type is a leaf type with a group counterpart,
        // switches to the group type so the code lookup hits the right table.
        // e.g. Account + Group → lookup AccountGroup codes, not Account codes
        private int GetEffectiveMasterTypeForNameList()
        {
            // With Range "Group", a leaf type is swapped for its group type so a group name
            // resolves against group codes. For example, Account 2 becomes 1 and Item 6 becomes 5.
            // Group types pass through unchanged.
            if (string.Equals(SelectedRange, "Group", StringComparison.OrdinalIgnoreCase))
            {
                // Map leaf type → its group type for code lookup
                if (_currentMasterType == Controller.Constants.MasterConstants.ACC_MAST) return Controller.Constants.MasterConstants.AGRP_MAST; // Account        → AccountGroup
                if (_currentMasterType == Controller.Constants.MasterConstants.ITEM_MAST) return Controller.Constants.MasterConstants.IGRP_MAST; // Item         → ItemGroup
            }
            // Range = "One" → use the leaf type directly
            return _currentMasterType;
        }

        /// <summary>
        /// Every listed case returns its input, so this always gives back _currentMasterType.
        /// </summary>
        private int GetChildMasterTypeForGroup()
        {
            switch (_currentMasterType)
            {
                case 2: return 2;
                case 6: return 6;
                case 1: return 1;
                case 5: return 5;
                default: return _currentMasterType;
            }
        }
        private static int LeafTypeToGroupType(int childType)
        {
            // Master types: Account=2, AccountGroup=1, Item=6, ItemGroup=5
            switch (childType)
            {
                case 2: return 1; // Account      → AccountGroup
                case 6: return 5; // Item     → ItemGroup
                default: return -1; // Already a group type or no group counterpart
            }
        }

        // Fetches current deactivate status for the selected name and pre-sets toggle
        private void LoadCurrentDeactivateStatus()
        {
            try
            {
                int effectiveType = GetEffectiveMasterTypeForNameList();
                int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(SelectedName, effectiveType);
                // A zero code means the name is not a master of the effective type. In that case
                // the status and toggle are cleared rather than kept from the previous name.
                if (code != 0)
                {
                    _currentMasterCode = code;
                    bool isDeactivated = Controller.Helpers.OtherServices.getMasterDeactiveStatus(code);
                    IsToggleOn = isDeactivated;
                    CurrentStatusText = isDeactivated ? "(Currently : De-Activated)" : "(Currently : Active)";
                }
                else
                {
                    _currentMasterCode = 0;
                    IsToggleOn = false;
                    CurrentStatusText = "";
                }
            }
            catch (Exception)
            {
                _currentMasterCode = 0;
                IsToggleOn = false;
                CurrentStatusText = "";
            }
        }

        private void onSaveBlock(object obj)
        {
            // Block mode only shows the entered values in a message box. Nothing is stored.
            if (IsDeactivateMode) { SaveDeactivateMaster(); return; }
            System.Windows.MessageBox.Show($"Saving Block Master:\nType: {SelectedType}\nRange: {SelectedRange}\nName: {SelectedName}\nBlock: {BlockFlag}\nVoucher Filter: {VoucherFilter}\nReason: {ReasonForBlocking}", "Save Block Master");
        }

        private void SaveDeactivateMaster()
        {
            if (string.IsNullOrEmpty(SelectedType)) { Presentation.Services.PopupService.Instance.ShowWarning("Validation", "Please select a master type.", null); return; }
            if (string.IsNullOrEmpty(SelectedName)) { Presentation.Services.PopupService.Instance.ShowWarning("Validation", "Please select a master name.", null); return; }

            // Resolve master code if not already resolved via browse popup
            if (_currentMasterCode == 0)
            {
                int effectiveType = GetEffectiveMasterTypeForNameList();
                int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(SelectedName, effectiveType);
                if (code == 0) { Presentation.Services.PopupService.Instance.ShowError("Error", "Could not find the selected master.", null); return; }
                _currentMasterCode = code;
            }

            // The toggle is read once so that every child in a group gets the same value, even if
            // the UI changes during the loop.
            bool desireStatus = IsToggleOn;

            try
            {
                // The group branch runs only when Range is "Group" and the type is Account,
                // Account Group, Item or Item Group, so any other type with a stale "Group" value
                // still saves a single master.
                bool isGroupRange = string.Equals(SelectedRange, "Group", StringComparison.OrdinalIgnoreCase)
                                    && GroupSupportedTypes.Contains(_currentMasterType);
                bool saveDone = false;

                if (isGroupRange)
                {
                    //   Account(2)      → getAllChildsFromDataBase(code, TRUE, type=1)
                    //   Account Group(1)→ getAllChildsFromDataBase(code, TRUE, type=1)
                    //   Item(6)         → getAllChildsFromDataBase(code, TRUE, type=5)
                    //   Item Group(5)   → getAllChildsFromDataBase(code, TRUE, type=5)

                    int childMasterType = GetChildMasterTypeForGroup();
                    // For a leaf type (Account 2, Item 6) this gives its group type (1, 5), so the
                    // lookup goes two levels: groups first, then the leaves under each. For a
                    // group type (1, 5) it is -1 and the else branch asks for children directly.
                    int leafTypeToGroupType = LeafTypeToGroupType(childMasterType);

                    List<long> groupChildren;

                    if (leafTypeToGroupType > 0)
                    {
                        // Level 1: fetch groups using the parent group type
                        var level1Groups = Controller.Helpers.OtherServices.getAllChildsFromDataBase(_currentMasterCode, true, leafTypeToGroupType);

                        var allItems = new List<long>();
                        foreach (var grpCode in level1Groups)
                        {
                            // Level 2: fetch the child masters of each group
                            allItems.AddRange(Controller.Helpers.OtherServices.getAllChildsFromDataBase(grpCode, false, childMasterType));
                        }
                        // A leaf reached through more than one group would otherwise be set twice,
                        // so duplicates are removed before the loop.
                        groupChildren = allItems.Distinct().ToList();
                    }
                    else
                    {
                        // Already passing a parent type natively (e.g. Account Group)
                        groupChildren = Controller.Helpers.OtherServices.getAllChildsFromDataBase(_currentMasterCode, true, childMasterType);
                    }

                    // An empty or null child list saves nothing and logs nothing, but the form is
                    // still reset below.
                    if (groupChildren != null && groupChildren.Count > 0)
                    {
                        // Each child is written on its own with no rollback. If one write throws,
                        // the ones before it stay changed and the outer catch shows the error.
                        foreach (long childCode in groupChildren)
                            Controller.Helpers.OtherServices.setDeactiveMaster(childCode, desireStatus);

                        string msg = desireStatus ? "De-Activated" : "Activated";
                        Presentation.Services.PopupService.Instance.ShowSuccess("Masters " + msg, "Masters have been " + msg + ".", null);
                        saveDone = true;
                    }
                    else
                    {
                        Presentation.Services.PopupService.Instance.ShowInfo("Information", "No child masters found under the selected group.", null);
                    }
                }
                else
                {
                    Controller.Helpers.OtherServices.setDeactiveMaster(_currentMasterCode, desireStatus);
                    string msg = desireStatus ? "De-Activated" : "Activated";
                    Presentation.Services.PopupService.Instance.ShowSuccess("Master " + msg, "Master has been " + msg + ".", null);
                    saveDone = true;
                }

                // Log the save to the utilities user log: ID=M10-14-05, HasButton=1(Add)
                if (saveDone)
                {
                    try
                    {
                        // Logging is wrapped on its own so a failure here still leaves the success
                        // popup shown and the selection reset.
                        Controller.BusyObjects.BusyObj.os.SaveUtilitesUserLog("M10-14-05", "", "", "", 1);
                    }
                    catch (Exception) { /* Never block the save on logging failure */ }
                }

                // Reset for next use
                ResetNameSelection();
            }
            catch (Exception ex)
            {
                Presentation.Services.PopupService.Instance.ShowError("Error", "Error saving: " + ex.Message, null);
            }
        }

        private void onOpenBlockedMasters(object obj)
        {
            System.Windows.MessageBox.Show("List of Blocked Masters clicked");
        }
    }

    // ================= Voucher Item for checkbox list =================
    public class VoucherItem : INotifyPropertyChanged
    {
        private string _name;
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }

        public VoucherItem(string name)
        {
            _name = name;
        }
    }
}
