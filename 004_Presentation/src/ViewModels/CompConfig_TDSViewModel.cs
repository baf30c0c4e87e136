/*
 * Backs the TDS / TCS configuration screen. It holds every form field as a string or bool property
 * that raises PropertyChanged on each set, and fills three fixed option lists for the drop-downs.
 * It also wires a top bar and three commands. The constructor must run in a set order: it builds
 * the top menu, then the lists together with the default panel state, then the commands. Saving
 * and importing only check that required fields are non-blank and report through PopupService
 * popups; the back button hands control to the shared NavigationService.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Bound directly by the view; all user input lands in the private fields below and is read
    /// back from them only by the command handlers.
    /// </summary>
    public class CompConfig_TDSViewModel : INotifyPropertyChanged
    {
        private string _tan;
        private string _selectedDataEntryMode;
        private string _tracesUsername;
        private string _tracesPassword;
        private string _tdsCircle;
        private string _selectedDeductorCategory;
        private bool _isCompanyAddressExpanded;
        private string _flatNo;
        private string _premiseBuilding;
        private string _roadStreetLane;
        private string _areaLocation;
        private string _townCityDistrict;
        private string _selectedState;
        private string _pincode;
        private string _stdCode;
        private string _telNo;
        private string _email;
        private bool _isAlternateContactSame;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName makes the compiler pass the calling property's name, so each setter
        /// calls this with no argument. The event fires on every assignment, even when the new
        /// value equals the old one.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        // Top Menu
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        /// <summary>
        /// Builds a fresh TopBarMenuMasterViewModel each time it runs; only the back button gets a
        /// command, while the star, settings and three export images are set without commands here.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.TitleText = "TDS / TCS Configuration";
            TopMenu.BackCommand = new RelayCommand(executeBackCommand);
            TopMenu.BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png");
            TopMenu.Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export2Source = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/printer.png");
            TopMenu.Export3Source = ImageLoader.LoadImage("Assets/Icons/Green_Color_Icons/download.png");
        }

        /// <summary>
        /// The command parameter is ignored; navigation always returns to whatever
        /// NavigationService holds as the previous page.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Required by saveExecute; only blank or whitespace is rejected, and no format is checked.
        /// </summary>
        public string tan
        {
            get { return _tan; }
            set { _tan = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Expected to hold one of the dataEntryModeList strings; required on save.
        /// </summary>
        public string selectedDataEntryMode
        {
            get { return _selectedDataEntryMode; }
            set { _selectedDataEntryMode = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Together with tracesPassword, this is needed only by importFromTracesExecute, not by
        /// save.
        /// </summary>
        public string tracesUsername
        {
            get { return _tracesUsername; }
            set { _tracesUsername = value; OnPropertyChanged(); }
        }

        public string tracesPassword
        {
            get { return _tracesPassword; }
            set { _tracesPassword = value; OnPropertyChanged(); }
        }

        public string tdsCircle
        {
            get { return _tdsCircle; }
            set { _tdsCircle = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Not checked by saveExecute, so a save can succeed with no category chosen.
        /// </summary>
        public string selectedDeductorCategory
        {
            get { return _selectedDeductorCategory; }
            set { _selectedDeductorCategory = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Starts true from loadSampleData, so the address section opens expanded.
        /// </summary>
        public bool isCompanyAddressExpanded
        {
            get { return _isCompanyAddressExpanded; }
            set { _isCompanyAddressExpanded = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The address line fields flatNo, premiseBuilding, roadStreetLane and areaLocation are
        /// optional; of the address, save requires only townCityDistrict, selectedState and
        /// pincode.
        /// </summary>
        public string flatNo
        {
            get { return _flatNo; }
            set { _flatNo = value; OnPropertyChanged(); }
        }

        public string premiseBuilding
        {
            get { return _premiseBuilding; }
            set { _premiseBuilding = value; OnPropertyChanged(); }
        }

        public string roadStreetLane
        {
            get { return _roadStreetLane; }
            set { _roadStreetLane = value; OnPropertyChanged(); }
        }

        public string areaLocation
        {
            get { return _areaLocation; }
            set { _areaLocation = value; OnPropertyChanged(); }
        }

        public string townCityDistrict
        {
            get { return _townCityDistrict; }
            set { _townCityDistrict = value; OnPropertyChanged(); }
        }

        public string selectedState
        {
            get { return _selectedState; }
            set { _selectedState = value; OnPropertyChanged(); }
        }

        public string pincode
        {
            get { return _pincode; }
            set { _pincode = value; OnPropertyChanged(); }
        }

        public string stdCode
        {
            get { return _stdCode; }
            set { _stdCode = value; OnPropertyChanged(); }
        }

        public string telNo
        {
            get { return _telNo; }
            set { _telNo = value; OnPropertyChanged(); }
        }

        public string email
        {
            get { return _email; }
            set { _email = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Starts false from loadSampleData.
        /// </summary>
        public bool isAlternateContactSame
        {
            get { return _isAlternateContactSame; }
            set { _isAlternateContactSame = value; OnPropertyChanged(); }
        }

        // Collections
        public ObservableCollection<string> dataEntryModeList { get; set; }
        /// <summary>
        /// The lists are assigned once in initializeCollections. Their setters raise no
        /// PropertyChanged, so swapping a whole list after the view has bound would not refresh it;
        /// change their contents instead.
        /// </summary>
        public ObservableCollection<string> deductorCategoryList { get; set; }
        public ObservableCollection<string> stateList { get; set; }

        // Commands
        public ICommand saveCommand { get; set; }
        /// <summary>
        /// Like saveCommand, these are assigned in the constructor before any binding reads them,
        /// so their plain setters need no notification.
        /// </summary>
        public ICommand importFromTracesCommand { get; set; }
        public ICommand responsiblePersonCommand { get; set; }

        /// <summary>
        /// initializeCollections also sets the default panel state through loadSampleData, so the
        /// expanded and alternate-contact flags are in place before the view first reads them.
        /// </summary>
        public CompConfig_TDSViewModel()
        {
            initializeTopMenu();
            initializeCollections();
            initializeCommands();
        }

        private void initializeCollections()
        {
            // These exact strings are what selectedDataEntryMode receives when bound to a
            // selection.
            dataEntryModeList = new ObservableCollection<string>
            {
                "TDS Only",
                "TCS Only",
                "Both TDS and TCS"
            };

            deductorCategoryList = new ObservableCollection<string>
            {
                "Central Government",
                "State Government",
                "Statutory Body",
                "Autonomous Body",
                "Local Authority",
                "Company",
                "Branch/Division of Company",
                "Individual/HUF",
                "AOP/BOI",
                "AOP (Trust)",
                "Firm",
                "Others"
            };

            // The order here is the display order in the state drop-down; selectedState stores the
            // chosen string.
            stateList = new ObservableCollection<string>
            {
                "Andhra Pradesh",
                "Arunachal Pradesh",
                "Assam",
                "Bihar",
                "Chhattisgarh",
                "Goa",
                "Gujarat",
                "Haryana",
                "Himachal Pradesh",
                "Jharkhand",
                "Karnataka",
                "Kerala",
                "Madhya Pradesh",
                "Maharashtra",
                "Manipur",
                "Meghalaya",
                "Mizoram",
                "Nagaland",
                "Odisha",
                "Punjab",
                "Rajasthan",
                "Sikkim",
                "Tamil Nadu",
                "Telangana",
                "Tripura",
                "Uttar Pradesh",
                "Uttarakhand",
                "West Bengal",
                "Delhi",
                "Jammu and Kashmir",
                "Ladakh"
            };

            // Runs at the end of collection setup, so the default view flags are set during
            // construction.
            loadSampleData();
        }

        private void initializeCommands()
        {
            saveCommand = new RelayCommand(saveExecute);
            importFromTracesCommand = new RelayCommand(importFromTracesExecute);
            responsiblePersonCommand = new RelayCommand(responsiblePersonExecute);
        }

        /// <summary>
        /// Assigns through the properties, so PropertyChanged is raised for both flags.
        /// </summary>
        private void loadSampleData()
        {
            // Default view state
            isCompanyAddressExpanded = true;
            isAlternateContactSame = false;
        }

        /// <summary>
        /// Checks run in a fixed order: TAN, data entry mode, town/city/district, state, pincode,
        /// email. The first null, empty or whitespace value shows one warning and stops, so the
        /// user sees a single message per click. For example, with TAN filled and mode blank, only
        /// the mode warning appears, even if email is also blank.
        /// </summary>
        private void saveExecute(object obj)
        {
            if (string.IsNullOrWhiteSpace(tan))
            {
                PopupService.Instance.ShowWarning("Validation", "Please enter TAN.");
                return;
            }

            if (string.IsNullOrWhiteSpace(selectedDataEntryMode))
            {
                PopupService.Instance.ShowWarning("Validation", "Please select Data Entry Mode.");
                return;
            }

            if (string.IsNullOrWhiteSpace(townCityDistrict))
            {
                PopupService.Instance.ShowWarning("Validation", "Please enter Town/City/District.");
                return;
            }

            if (string.IsNullOrWhiteSpace(selectedState))
            {
                PopupService.Instance.ShowWarning("Validation", "Please select State.");
                return;
            }

            if (string.IsNullOrWhiteSpace(pincode))
            {
                PopupService.Instance.ShowWarning("Validation", "Please enter Pincode.");
                return;
            }

            if (string.IsNullOrWhiteSpace(email))
            {
                PopupService.Instance.ShowWarning("Validation", "Please enter Email.");
                return;
            }

            // Reached only when all six required fields pass.
            PopupService.Instance.ShowSuccess("Success", "TDS/TCS Configuration saved successfully!");
        }

        private void importFromTracesExecute(object obj)
        {
            // Either credential being blank gives one combined warning.
            if (string.IsNullOrWhiteSpace(tracesUsername) || string.IsNullOrWhiteSpace(tracesPassword))
            {
                PopupService.Instance.ShowWarning("Validation", "Please enter Traces Username and Password.");
                return;
            }

            PopupService.Instance.ShowInfo("Info", "Import from Traces functionality to be implemented.");
        }

        /// <summary>
        /// Shows the same info popup every time, whatever the form holds.
        /// </summary>
        private void responsiblePersonExecute(object obj)
        {
            PopupService.Instance.ShowInfo("Info", "Responsible Person configuration to be implemented.");
        }
    }
}
