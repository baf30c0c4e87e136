/*
 * Edits the serial-number settings and returns them to the caller through an event instead of
 * writing them anywhere itself. The constructor first fills the three option lists, then applies
 * defaults that pick the first option of each list. Outside popup mode it then overwrites those
 * defaults from CompSettings, mapping stored codes to display strings. In popup mode the top bar's
 * right icon becomes an X that cancels. Item description titles and widths are edited in a nested
 * Config_ItemDesc page shown through CurrentItemDescPage and IsItemDescPopupOpen, and they are
 * kept in 1-based arrays using slots 1 to 10. OK raises RequestClose with Saved true and all
 * current values; Back or X raises it with Saved false.
 */
using Controller;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Views;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.ViewModels
{
    // EventArgs for passing result back from popup
    public class SerialNumberConfigResultEventArgs : EventArgs
    {
        /// <summary>
        /// Fixed by the constructor. On cancel it is false and the other members keep their default
        /// values.
        /// </summary>
        public bool Saved { get; }
        public bool MaintainSalesPrice { get; set; }
        public bool MaintainMRP { get; set; }
        public bool MaintainWarranty { get; set; }
        public bool MaintainInstallation { get; set; }
        public bool PickFromAllWarehouse { get; set; }
        public bool MaintainAltUnit { get; set; }
        public bool MaintainDescription { get; set; }
        public bool EnforceFullQtyAllocation { get; set; }
        public bool CarryNegativeToNextYear { get; set; }
        /// <summary>
        /// Action, mode and basis travel as the display strings shown in the dropdowns, not as
        /// numeric codes.
        /// </summary>
        public string SelectedAction { get; set; }
        public string SelectedMode { get; set; }
        public bool MaintainImage { get; set; }
        public string SelectedBasis { get; set; }
        public string ImagePath { get; set; }
        public int ItemSNDescLines { get; set; }
        public string[] ItemSNDesc { get; set; }
        public float[] ItemSNDescWidth { get; set; }

        public SerialNumberConfigResultEventArgs(bool saved)
        {
            Saved = saved;
            // Eleven slots are allocated so that indices 1 to 10 can be used; slot 0 is never
            // filled by this class.
            ItemSNDesc = new string[11];
            ItemSNDescWidth = new float[11];
        }
    }

    public class SerialNumberConfigViewModel : INotifyPropertyChanged
    {
        private string _titleText;
        private bool _maintainSalesPrice;
        private bool _maintainMRP;
        private bool _maintainWarranty;
        private bool _maintainInstallation;
        private bool _pickFromAllWarehouse;
        private bool _maintainAltUnit;
        private bool _maintainDescription;
        private bool _enforceFullQtyAllocation;
        private bool _carryNegativeToNextYear;
        private string _selectedAction;
        private string _selectedMode;
        private bool _maintainImage;
        private string _selectedBasis;
        private string _imagePath;
        private bool _isMultiGodownEnabled;
        private bool _isAlternateUnitEnabled;
        /// <summary>
        /// 1-based like CompSettings: slots 1 to 10 hold titles and widths, and slot 0 stays
        /// unused.
        /// </summary>
        private string[] _itemSNDesc = new string[11];
        private float[] _itemSNDescWidth = new float[11];
        /// <summary>
        /// The line count as received. It is not clamped to 10, although at most 10 slots are
        /// copied.
        /// </summary>
        private int _itemSNDescLines;
        private int _mode;
        private bool _isPopupMode;

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public bool MaintainSalesPrice
        {
            get => _maintainSalesPrice;
            set => SetProperty(ref _maintainSalesPrice, value);
        }

        public bool MaintainMRP
        {
            get => _maintainMRP;
            set => SetProperty(ref _maintainMRP, value);
        }

        public bool MaintainWarranty
        {
            get => _maintainWarranty;
            set => SetProperty(ref _maintainWarranty, value);
        }

        public bool MaintainInstallation
        {
            get => _maintainInstallation;
            set => SetProperty(ref _maintainInstallation, value);
        }

        public bool PickFromAllWarehouse
        {
            get => _pickFromAllWarehouse;
            set => SetProperty(ref _pickFromAllWarehouse, value);
        }

        public bool MaintainAltUnit
        {
            get => _maintainAltUnit;
            set => SetProperty(ref _maintainAltUnit, value);
        }

        public bool MaintainDescription
        {
            get => _maintainDescription;
            set => SetProperty(ref _maintainDescription, value);
        }

        public bool EnforceFullQtyAllocation
        {
            get => _enforceFullQtyAllocation;
            set => SetProperty(ref _enforceFullQtyAllocation, value);
        }

        public bool CarryNegativeToNextYear
        {
            get => _carryNegativeToNextYear;
            set => SetProperty(ref _carryNegativeToNextYear, value);
        }

        public string SelectedAction
        {
            get => _selectedAction;
            set => SetProperty(ref _selectedAction, value);
        }

        public string SelectedMode
        {
            get => _selectedMode;
            set => SetProperty(ref _selectedMode, value);
        }

        public bool MaintainImage
        {
            get => _maintainImage;
            set => SetProperty(ref _maintainImage, value);
        }

        public string SelectedBasis
        {
            get => _selectedBasis;
            set => SetProperty(ref _selectedBasis, value);
        }

        public string ImagePath
        {
            get => _imagePath;
            set => SetProperty(ref _imagePath, value);
        }

        /// <summary>
        /// Set only in LoadData, so it stays false in popup mode.
        /// </summary>
        public bool IsMultiGodownEnabled
        {
            get => _isMultiGodownEnabled;
            set => SetProperty(ref _isMultiGodownEnabled, value);
        }

        public bool IsAlternateUnitEnabled
        {
            get => _isAlternateUnitEnabled;
            set => SetProperty(ref _isAlternateUnitEnabled, value);
        }

        // Dropdown collections
        public ObservableCollection<string> ActionOptions { get; private set; }
        /// <summary>
        /// GetModeName uses the position in this list as the stored code: 0 is "Continuous" and 1
        /// is "Discrete".
        /// </summary>
        public ObservableCollection<string> ModeOptions { get; private set; }
        public ObservableCollection<string> BasisOptions { get; private set; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; }

        public bool IsPopupMode
        {
            get => _isPopupMode;
            set => SetProperty(ref _isPopupMode, value);
        }

        private bool _isItemDescPopupOpen;
        public bool IsItemDescPopupOpen
        {
            get => _isItemDescPopupOpen;
            set => SetProperty(ref _isItemDescPopupOpen, value);
        }

        /// <summary>
        /// Holds the nested item description page while it is open, and null otherwise.
        /// </summary>
        private Page _currentItemDescPage;
        public Page CurrentItemDescPage
        {
            get => _currentItemDescPage;
            set => SetProperty(ref _currentItemDescPage, value);
        }

        // Commands
        public RelayCommand ConfigCommand { get; }
        public RelayCommand BrowsePathCommand { get; }
        public RelayCommand OkCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Carries Saved true from OK and Saved false from Back or X.
        /// </summary>
        public event EventHandler<SerialNumberConfigResultEventArgs> RequestClose;

        public SerialNumberConfigViewModel(bool isPopupMode = false)
        {
            // Assigned to the field so that no change notification is raised during construction.
            _isPopupMode = isPopupMode;
            // Must run before InitializeDefaults and LoadData, because both read the option lists
            // and GetModeName indexes ModeOptions.
            LoadDropdownData();
            InitializeDefaults();
            // Settings are loaded here only when not shown as a popup
            if (!isPopupMode)
            {
                LoadData();
            }

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Serial Number Config.",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => OnBackClicked())
                }
            };

            // Adjust for popup mode - show close X button
            if (isPopupMode)
            {
                // Must come after TopMenu is built, because it changes TopMenu[0].
                ConfigureForPopupMode();
            }

            // Config can run only while MaintainDescription is checked.
            ConfigCommand = new RelayCommand(_ => OpenConfig(), _ => CanOpenConfig());
            BrowsePathCommand = new RelayCommand(_ => BrowsePath());
            OkCommand = new RelayCommand(_ => Save(), _ => CanSave());
        }

        private void ConfigureForPopupMode()
        {
            // Hide back button and star, show X (close) button on right
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            // Reuse SettingSource property to show X icon on the right
            TopMenu[0].SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            // Handle the right button click as close command
            TopMenu[0].ToggleSettingsCommand = new RelayCommand(_ => OnBackClicked());
        }

        /// <summary>
        /// Called when Back or X button is clicked - closes without saving
        /// </summary>
        private void OnBackClicked()
        {
            // A fresh argument with Saved false, so the subscriber gets default values only.
            RequestClose?.Invoke(this, new SerialNumberConfigResultEventArgs(false));
        }

        private void LoadDropdownData()
        {
            ActionOptions = new ObservableCollection<string>
            {
                "Allow",
                "Don't Allow",
                "Allow with Warning"
            };

            ModeOptions = new ObservableCollection<string>
            {
                "Continuous",
                "Discrete"
            };

            BasisOptions = new ObservableCollection<string>
            {
                "Only Serial No.",
                "Item Name + Serial No.",
                "Item Alias + Serial No."
            };
        }

        private void InitializeDefaults()
        {
            // Default values when CompSettings is not available
            MaintainSalesPrice = true;
            MaintainMRP = true;
            MaintainWarranty = true;
            MaintainInstallation = true;
            PickFromAllWarehouse = true;
            MaintainAltUnit = true;
            MaintainDescription = true;
            EnforceFullQtyAllocation = true;
            CarryNegativeToNextYear = true;
            MaintainImage = true;
            // Gives "Allow", "Continuous" and "Only Serial No."; an empty string is used only if a
            // list is empty.
            SelectedAction = ActionOptions.Count > 0 ? ActionOptions[0] : string.Empty;
            SelectedMode = ModeOptions.Count > 0 ? ModeOptions[0] : string.Empty;
            SelectedBasis = BasisOptions.Count > 0 ? BasisOptions[0] : string.Empty;
            ImagePath = string.Empty;
        }

        private bool CanOpenConfig()
        {
            // Enable Config button only when "Maintain Item Serial No. Description also" is checked
            return MaintainDescription;
        }

        private void OpenConfig()
        {
            // Open the Config_ItemDesc popup
            OpenItemDescConfig();
        }

        private void OpenItemDescConfig()
        {
            // Create and show Config_ItemDesc popup (Serial No. Item Description)
            var configView = new Config_ItemDesc(1, isPopupMode: true);
            // A handler is attached only when the page's DataContext is a
            // Config_ItemDescViewModel; otherwise OnItemDescPopupClosed is never called for this
            // page.
            var viewModel = configView.DataContext as Config_ItemDescViewModel;
            
            if (viewModel != null)
            {
                viewModel.RequestClose += OnItemDescPopupClosed;
            }
            
            // The page is assigned before the open flag, so the host has content when it opens.
            CurrentItemDescPage = configView;
            IsItemDescPopupOpen = true;
        }

        private void OnItemDescPopupClosed(object sender, ItemDescConfigResultEventArgs e)
        {
            if (e.Saved)
            {
                // For example, NoOfLines 3 copies Titles[1..3] and Widths[1..3] and leaves slots 4
                // to 10 with their earlier values. e.Titles and e.Widths need at least
                // min(NoOfLines, 10) + 1 elements.
                _itemSNDescLines = e.NoOfLines;
                // Map Titles and Widths from 1-based array to store
                for (int i = 1; i <= e.NoOfLines && i <= 10; i++)
                {
                    _itemSNDesc[i] = e.Titles[i];
                    _itemSNDescWidth[i] = e.Widths[i];
                }
            }
            // The popup closes whether it was saved or cancelled.
            CloseItemDescPopup();
        }

        private void CloseItemDescPopup()
        {
            IsItemDescPopupOpen = false;
            CurrentItemDescPage = null;
        }

        private void BrowsePath()
        {
            // Open folder browser dialog
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "Select Image Path";
                dialog.ShowNewFolderButton = true;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ImagePath = dialog.SelectedPath;
                }
            }
        }

        private bool CanSave()
        {
            return true; // Always enabled
        }

        private void LoadData()
        {
            // Each assignment goes through a setter and raises PropertyChanged if the value
            // changed. If an exception occurs, values assigned before it stay, the rest keep their
            // defaults, and a message box reports the error.
            try
            {
                // Load values from CompSettings (Controller.Constants.CompSettings)
                
                MaintainSalesPrice = Controller.Constants.CompSettings.MaintainSalesPricewithSrNo;
                MaintainMRP = Controller.Constants.CompSettings.MaintainMRPwithSrNo;
                MaintainWarranty = Controller.Constants.CompSettings.MaintainItemSNWarrantyAlso;
                MaintainInstallation = Controller.Constants.CompSettings.MaintainItemSNInstallationDet;
                PickFromAllWarehouse = Controller.Constants.CompSettings.PickSrNoFromAllMC;
                MaintainAltUnit = Controller.Constants.CompSettings.MaintainItemSNAltUnitAlso;
                MaintainDescription = Controller.Constants.CompSettings.MaintainItemSerialNoDescAlso;
                EnforceFullQtyAllocation = Controller.Constants.CompSettings.EnforceFullQtyAllocationSrNo;
                CarryNegativeToNextYear = Controller.Constants.CompSettings.CarryNegSerialNos;
                
                // Map enum values to dropdown selections
                SelectedAction = GetActionName(Controller.Constants.CompSettings.SrNoAdjWithoutSrNoStock);
                // The mode code is a 0-based index into ModeOptions.
                SelectedMode = GetModeName(Controller.Constants.CompSettings.SrNoAdjustmentMode);
                MaintainImage = Controller.Constants.CompSettings.MaintainSerialNoImage;
                ImagePath = Controller.Constants.CompSettings.SerialNoImagePath;
                // The basis code is 1-based: 1 to 3, and any other value becomes "Only Serial
                // No.".
                SelectedBasis = GetBasisName(Controller.Constants.CompSettings.SerialNoImageNameType);
                
                IsMultiGodownEnabled = Controller.Constants.CompSettings.MultiGodown;
                IsAlternateUnitEnabled = Controller.Constants.CompSettings.AlternateUnit;

                // Load item description configuration
                _itemSNDescLines = Controller.Constants.CompSettings.ItemSNDescLines;
                if (Controller.Constants.CompSettings.ItemSNDesc != null)
                {
                    // Copies source slots 1 to 10 but stops at the source array's length. For
                    // example, a source of length 6 fills slots 1 to 5, and source slot 0 is
                    // skipped.
                    for (int i = 1; i <= 10 && i < Controller.Constants.CompSettings.ItemSNDesc.Length; i++)
                    {
                        _itemSNDesc[i] = Controller.Constants.CompSettings.ItemSNDesc[i];
                    }
                }
                if (Controller.Constants.CompSettings.ItemSNDescWidth != null)
                {
                    for (int i = 1; i <= 10 && i < Controller.Constants.CompSettings.ItemSNDescWidth.Length; i++)
                    {
                        _itemSNDescWidth[i] = Controller.Constants.CompSettings.ItemSNDescWidth[i];
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error loading configuration: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Save()
        {
            // Build the result and close popup
            var args = new SerialNumberConfigResultEventArgs(true)
            {
                MaintainSalesPrice = MaintainSalesPrice,
                MaintainMRP = MaintainMRP,
                MaintainWarranty = MaintainWarranty,
                MaintainInstallation = MaintainInstallation,
                PickFromAllWarehouse = PickFromAllWarehouse,
                MaintainAltUnit = MaintainAltUnit,
                MaintainDescription = MaintainDescription,
                EnforceFullQtyAllocation = EnforceFullQtyAllocation,
                CarryNegativeToNextYear = CarryNegativeToNextYear,
                SelectedAction = SelectedAction,
                SelectedMode = SelectedMode,
                MaintainImage = MaintainImage,
                SelectedBasis = SelectedBasis,
                ImagePath = ImagePath,
                ItemSNDescLines = _itemSNDescLines
            };

            // Copy item description arrays
            for (int i = 1; i <= 10; i++)
            {
                args.ItemSNDesc[i] = _itemSNDesc[i];
                args.ItemSNDescWidth[i] = _itemSNDescWidth[i];
            }

            RequestClose?.Invoke(this, args);
        }

        // Helper methods to map between enum values and display names
        private string GetActionName(int code)
        {
            // Codes do not follow list order here: code 1 ("Allow") is at position 0 in
            // ActionOptions, and code 0 is at position 1.
            switch (code)
            {
                case 0: return "Don't Allow";
                case 1: return "Allow";
                case 2: return "Allow with Warning";
                default: return "Allow";
            }
        }

        /// <summary>
        /// Accepts both capitalisations of "with Warning". Null or any unknown name gives 1.
        /// </summary>
        private int GetActionCode(string name)
        {
            switch (name)
            {
                case "Don't Allow": return 0;
                case "Allow": return 1;
                case "Allow with Warning":
                case "Allow With Warning": return 2;
                default: return 1;
            }
        }

        /// <summary>
        /// For example, code 1 gives "Discrete", code 5 gives "Continuous", and an empty list gives
        /// "".
        /// </summary>
        private string GetModeName(int code)
        {
            // Return the mode name based on the index (0-based)
            return code >= 0 && code < ModeOptions.Count ? ModeOptions[code] : (ModeOptions.Count > 0 ? ModeOptions[0] : "");
        }

        /// <summary>
        /// Returns -1 for a name that is not in the list, including null.
        /// </summary>
        private int GetModeCode(string name)
        {
            // Return the index of the mode (0-based)
            return ModeOptions.IndexOf(name);
        }

        /// <summary>
        /// Unlike mode, these codes start at 1, so code 0 also falls to the default.
        /// </summary>
        private string GetBasisName(int code)
        {
            switch (code)
            {
                case 1: return "Only Serial No.";
                case 2: return "Item Name + Serial No.";
                case 3: return "Item Alias + Serial No.";
                default: return "Only Serial No.";
            }
        }

        /// <summary>
        /// Null or any unknown name gives 1.
        /// </summary>
        private int GetBasisCode(string name)
        {
            switch (name)
            {
                case "Only Serial No.": return 1;
                case "Item Name + Serial No.": return 2;
                case "Item Alias + Serial No.": return 3;
                default: return 1;
            }
        }

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so setting an equal value, for example the same string content,
            // raises nothing and returns false.
            if (Equals(storage, value)) return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
