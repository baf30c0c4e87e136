/*
 * Looks up HSN/SAC codes through an online service and hands one back to the caller. HSNSearchItem
 * is one row of results. frmSearchHSNViewModel holds the search mode, portal and query text, runs
 * the search, fills HSNSearchResults, and on OK raises HSNSelected with the chosen code and then
 * RequestClose. It works either as a popup, where the top bar is hidden and back raises
 * RequestClose, or as a page, where back navigates the main window's frame. SetData can preload
 * the option, portal and text, which SearchHSNData carries.
 */
using Controller.API;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Each setter stores the value and raises a change notification without comparing it with the
    /// old value.
    /// </summary>
    public class HSNSearchItem : ViewModelBase
    {
        private int _sn;
        public int SN
        {
            get { return _sn; }
            set { _sn = value; OnPropertyChanged(nameof(SN)); }
        }

        private string _twoDigits;
        public string TwoDigits
        {
            get { return _twoDigits; }
            set { _twoDigits = value; OnPropertyChanged(nameof(TwoDigits)); }
        }

        private string _fourDigits;
        public string FourDigits
        {
            get { return _fourDigits; }
            set { _fourDigits = value; OnPropertyChanged(nameof(FourDigits)); }
        }

        private string _moreThanFourDigits;
        public string MoreThanFourDigits
        {
            get { return _moreThanFourDigits; }
            set { _moreThanFourDigits = value; OnPropertyChanged(nameof(MoreThanFourDigits)); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged(nameof(Description)); }
        }
    }

    public class frmSearchHSNViewModel : ViewModelBase
    {
        public event EventHandler RequestClose;
        /// <summary>
        /// Carries the single code string picked in okExecute; RequestClose is raised right after
        /// it.
        /// </summary>
        public event EventHandler<string> HSNSelected;

        private readonly GWSService _gwsService;
        private bool _isPopupMode;
        public bool IsPopupMode
        {
            get => _isPopupMode;
            // ShowTopBar is computed from this flag and has no setter, so its notification is
            // raised here.
            set { _isPopupMode = value; OnPropertyChanged(nameof(IsPopupMode)); OnPropertyChanged(nameof(ShowTopBar)); }
        }

        public bool ShowTopBar => !IsPopupMode;

        private TopBarMenuMasterViewModel _topMenu;
        public TopBarMenuMasterViewModel TopMenu
        {
            get => _topMenu;
            set { _topMenu = value; OnPropertyChanged(nameof(TopMenu)); }
        }

        public ObservableCollection<string> OptionList { get; set; }

        private string _selectedOption;
        public string SelectedOption
        {
            get => _selectedOption;
            set
            {
                _selectedOption = value;
                OnPropertyChanged(nameof(SelectedOption));
                // The label and hint are both derived from the selected option, so they are
                // refreshed with it.
                OnPropertyChanged(nameof(HSNSACLabel));
                OnPropertyChanged(nameof(HSNSACHint));
            }
        }

        /// <summary>
        /// Any value other than the exact code option text, including null, yields the description
        /// wording.
        /// </summary>
        public string HSNSACLabel => SelectedOption == "Search HSN/SAC Code" ? "Enter HSN/SAC Code" : "Enter HSN/SAC Description";

        public string HSNSACHint => SelectedOption == "Search HSN/SAC Code" ? "Specify HSN/SAC Code" : "Specify HSN/SAC Description";

        public ObservableCollection<string> PortalList { get; set; }

        private string _selectedPortal;
        public string SelectedPortal
        {
            get => _selectedPortal;
            set { _selectedPortal = value; OnPropertyChanged(nameof(SelectedPortal)); }
        }

        private string _hsnSACCode;
        public string HSNSACCode
        {
            get => _hsnSACCode;
            set { _hsnSACCode = value; OnPropertyChanged(nameof(HSNSACCode)); }
        }

        private bool _isSearching;
        public bool IsSearching
        {
            get => _isSearching;
            set { _isSearching = value; OnPropertyChanged(nameof(IsSearching)); }
        }

        public ObservableCollection<HSNSearchItem> HSNSearchResults { get; set; }

        private HSNSearchItem _selectedHSNItem;
        public HSNSearchItem SelectedHSNItem
        {
            get => _selectedHSNItem;
            set { _selectedHSNItem = value; OnPropertyChanged(nameof(SelectedHSNItem)); }
        }

        public ICommand SearchCommand { get; }
        public ICommand OkCommand { get; }

        /// <summary>
        /// The parameterless form builds the page variant, not the popup.
        /// </summary>
        public frmSearchHSNViewModel() : this(false) { }

        public frmSearchHSNViewModel(bool isPopup)
        {
            _gwsService = new GWSService();
            IsPopupMode = isPopup;
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Search HSN/SAC Code",
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(executeBack)
            };

            OptionList = new ObservableCollection<string>
            {
                "Search HSN/SAC Code",
                "Search HSN/SAC Description"
            };

            PortalList = new ObservableCollection<string>
            {
                "E-Way Bill Portal",
                "E-Invoice Portal",
                "GST Portal"
            };

            // Defaults to code search and the E-Way Bill portal, which searchExecuteAsync maps to
            // portal number 3.
            SelectedOption = OptionList[0];
            SelectedPortal = PortalList[0];
            HSNSearchResults = new ObservableCollection<HSNSearchItem>();

            SearchCommand = new AsyncRelayCommand(searchExecuteAsync);
            OkCommand = new RelayCommand(okExecute);
        }

        /// <summary>
        /// Null data keeps the constructor defaults. A null member falls back to the first option,
        /// the first portal or empty text. Values not in the lists are accepted as given and then
        /// treated as description mode or portal 3.
        /// </summary>
        public void SetData(SearchHSNData data)
        {
            if (data == null) return;
            SelectedOption = data.SelectedOption ?? OptionList[0];
            SelectedPortal = data.SelectedPortal ?? PortalList[0];
            HSNSACCode = data.HSNSACCode ?? "";
        }

        private void executeBack(object obj)
        {
            // Reads the field directly; in popup mode only RequestClose is raised and no
            // navigation happens.
            if (_isPopupMode)
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
                return;
            }

            // In page mode this does nothing when the main window is not a MainWindow or the frame
            // has no history.
            if (Application.Current.MainWindow is MainWindow mainWin)
            {
                if (mainWin.MainFrame.NavigationService.CanGoBack)
                    mainWin.MainFrame.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Steps run in a fixed order, and each can end the search: switch non-numeric code text to
        /// description mode, validate, require a GST number, check the internet connection, then
        /// call the service. IsSearching is only set once all the checks before the try block have
        /// passed.
        /// </summary>
        private async Task searchExecuteAsync()
        {
            // Switch to description search if a non-numeric value was entered as code
            if (SelectedOption == "Search HSN/SAC Code" && !CommonFnc.BlankStr(HSNSACCode))
            {
                // The parsed value is unused; TryParse only tests whether the text reads as a
                // number. "8471" stays a code search, "laptop" switches, and text like "1e3" also
                // counts as numeric.
                double dummy;
                if (!double.TryParse(HSNSACCode.Trim(), out dummy))
                {
                    // Entered text is not a code — switch to description search
                    string val = HSNSACCode.Trim();
                    SelectedOption = "Search HSN/SAC Description";
                    // The trimmed text is written back, so after the switch the field holds no
                    // surrounding spaces and validation sees the same text.
                    HSNSACCode = val;
                }
            }

            if (!validateInputs())
                return;
            // With no GST number the search stops whatever the answer; Yes only opens the
            // configuration page first.
            if (string.IsNullOrWhiteSpace(Controller.Constants.CompSettings.GSTNo))
            {
                bool goToSettings = PopupService.Instance.AskYesNo(
                    "'GST No.' is not specified in GST configuration. Do you want to configure now?",
                    "Invalid GST No. !!");
                if (goToSettings)
                    NavigationService.Instance.NavigateTo(new CreateVATGSTPage());
                return;
            }

            // Check internet availability
            BWSService bwsService = new BWSService();
            if (!await bwsService.isInternetAvailable())
            {
                PopupService.Instance.ShowError(
                    "Internet Connection Error !",
                    "Internet Connection is not available. Please connect your machine to the internet.");
                return;
            }
            try
            {
                // The finally block resets this on every exit from the try, including the early
                // return on failure and any exception.
                IsSearching = true;
                // Old rows are cleared before the call, so a failed or empty search leaves the
                // grid empty.
                HSNSearchResults.Clear();

                // Mapping as coded: code search sends 2 and description search sends 1. GST Portal
                // sends 1, E-Invoice sends 2, and E-Way Bill or any unrecognised name, including
                // null, sends 3.
                int searchType = SelectedOption == "Search HSN/SAC Code" ? 2 : 1; // 2 for HSN, 1 for Description
                int portalNum = 3; // E-Way Bill Portal default
                if (SelectedPortal == "E-Invoice Portal") portalNum = 2;
                else if (SelectedPortal == "GST Portal") portalNum = 1;

                var (isSuccess, data, apiMsg) = await _gwsService.searchHSNList(
                    HSNSACCode,
                    searchType,
                    portalNum
                );

                if (!isSuccess)
                {
                    // A failure that comes with no message returns silently with the grid empty.
                    if (!string.IsNullOrEmpty(apiMsg))
                    {
                        PopupService.Instance.ShowError("Search HSN Error", apiMsg);
                    }
                    return;
                }

                if (data != null && data.Count > 0)
                {
                    // Serial numbers start at 1 and follow the order the service returned.
                    int sn = 1;
                    foreach (var item in data)
                    {
                        // The long column prefers HSN6 over HSN8, and the description prefers
                        // Description over Desc; missing values become empty strings. Example:
                        // HSN6 null and HSN8 "12345678" give MoreThanFourDigits "12345678".
                        var hsnItem = new HSNSearchItem
                        {
                            SN = sn++,
                            TwoDigits = item.HSN2 ?? "",
                            FourDigits = item.HSN4 ?? "",
                            MoreThanFourDigits = item.HSN6 ?? item.HSN8 ?? "",
                            Description = item.Description ?? item.Desc ?? ""
                        };
                        HSNSearchResults.Add(hsnItem);
                    }
                }
                else
                {
                    PopupService.Instance.ShowInfo("Search HSN", "No results found for the given HSN/SAC code.");
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; any rows added before the exception stay in
                // the grid.
                PopupService.Instance.ShowError("Search HSN Error", $"Error searching HSN: {ex.Message}");
            }
            finally
            {
                IsSearching = false;
            }
        }

        /// <summary>
        /// With no row selected, only RequestClose is raised. Otherwise the long column is returned
        /// if it is non-empty, else the four-digit one: MoreThanFourDigits "" and FourDigits "8471"
        /// return "8471". RequestClose is raised in page mode as well.
        /// </summary>
        private void okExecute(object obj)
        {
            if (SelectedHSNItem != null)
            {
                // Return the longer code if present, otherwise the 4 digits code
                string result = !string.IsNullOrEmpty(SelectedHSNItem.MoreThanFourDigits) 
                    ? SelectedHSNItem.MoreThanFourDigits 
                    : SelectedHSNItem.FourDigits;

                HSNSelected?.Invoke(this, result);
            }

            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Checks stop at the first failure and each shows its own message: blank text in code
        /// mode, blank text in description mode, then fewer than 3 characters after trimming in
        /// description mode. For example, "ab " trims to 2 characters and is rejected.
        /// </summary>
        private bool validateInputs()
        {
            if (SelectedOption == "Search HSN/SAC Code" && CommonFnc.BlankStr(HSNSACCode))
            {
                PopupService.Instance.FieldInvalidMsg("HSN/SAC Code can not be blank", "Invalid Data");
                return false;
            }
            if (SelectedOption == "Search HSN/SAC Description" && CommonFnc.BlankStr(HSNSACCode))
            {
                PopupService.Instance.FieldInvalidMsg("Description can not be blank", "Invalid Data");
                return false;
            }
            if (SelectedOption == "Search HSN/SAC Description" && HSNSACCode.Trim().Length < 3)
            {
                PopupService.Instance.FieldInvalidMsg("Length of description should be minimum 3 characters", "Invalid Data");
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Holds the values SetData copies into the view model; any member may be null.
    /// </summary>
    public class SearchHSNData
    {
        public string SelectedOption { get; set; }
        public string SelectedPortal { get; set; }
        public string HSNSACCode { get; set; }
    }
}
