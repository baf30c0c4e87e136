/*
 * Backs a regional-settings form: it loads the company settings into editable display values,
 * checks them, and writes them back as codes. The constructor builds the menu, lists and commands
 * and then loads the data. Setting Country re-runs the state rules, which decide whether State is
 * required and fill the state list. Saving runs the checks in executeSave, shows an overlay, and
 * then runs doSaveAndComplete through the dispatcher. That method stores the values in
 * CompSettings, calls CompanyService, and clears the overlay.
 */
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One object serves three interfaces: it raises change notifications for binding, gives the
    /// view validation text per property through the indexer, and takes the shared keyboard quick
    /// functions, most of which do nothing on this form.
    /// </summary>
    public class frmCompConfigGeneralViewModel:INotifyPropertyChanged, IDataErrorInfo, IKeyHandler
    {
        #region Overlay
        /// <summary>
        /// Set true just before the dispatcher hands off to doSaveAndComplete, and set back to
        /// false only in that method's finally block, so the overlay clears even when saving
        /// throws.
        /// </summary>
        private bool _isSaving;
        public bool IsSaving
        {
            get => _isSaving;
            set { _isSaving = value; onPropertyChanged(nameof(IsSaving)); }
        }
        /// <summary>
        /// Raised once per save with a ten-second span, and CompleteProgressRequested follows from
        /// doSaveAndComplete's finally block; a listener should expect them as a pair.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;
        #endregion
        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IDataErrorInfo Implementation

        public string Error => null;

        /// <summary>
        /// Reads the backing fields, not the properties, and returns null when the value is valid
        /// or when the column has no rule, so any property not listed is always valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case nameof(Country):
                        if (string.IsNullOrWhiteSpace(_country))
                            result = "Country is required";
                        break;
                    case nameof(State):
                        // State is required only while the selected country has states; for any
                        // other country a blank State passes.
                        if (_isStateEnabled && string.IsNullOrWhiteSpace(_state))
                            result = "State is required";
                        break;
                    case nameof(TimeFormat):
                        if (string.IsNullOrWhiteSpace(_timeFormat))
                            result = "Time Format is required";
                        break;
                    case nameof(NumberFormat):
                        if (string.IsNullOrWhiteSpace(_numberFormat))
                            result = "Number Format is required";
                        break;
                    case nameof(DateFormat):
                        if (string.IsNullOrWhiteSpace(_dateFormat))
                            result = "Date Format is required";
                        break;
                    case nameof(DateSeparator):
                        if (string.IsNullOrWhiteSpace(_dateSeparator))
                            result = "Date Separator is required";
                        break;
                    case nameof(CurrDecimalPlaces):
                        // A blank value passes, and only text that is there must parse to an
                        // integer from 0 to 6: "" gives null, "6" gives null, "7" or "abc" gives
                        // the range message.
                        if (!string.IsNullOrWhiteSpace(_currDecimalPlaces) &&
                            (!int.TryParse(_currDecimalPlaces, out int decVal) || decVal < 0 || decVal > 6))
                            result = "Decimal places must be between 0 and 6";
                        break;
                }

                return result;
            }
        }

        #endregion

        #region IKeyHandler Members

        public string FormTag => "FULLFORM";

        public int FormState => 0;

        public int InputMode => 2;

        public bool KeyPressed { get; set; }

        /// <summary>
        /// Copy, previous, next and print all report false, which matches the quick-function
        /// methods below that return without acting.
        /// </summary>
        public bool AllowCopyRec => false;
        public bool AllowPrevRec => false;
        public bool AllowNextRec => false;

        public bool AllowPrintRec => false;

        #region IPopupHost Implementation

        // Uses the shared VM.IsPopupOverlayOpen property
        public bool IsPopupOpen => IsPopupOverlayOpen;

        private bool _isPopupOverlayOpen;
        public bool IsPopupOverlayOpen
        {
            get => _isPopupOverlayOpen;
            set { _isPopupOverlayOpen = value; onPropertyChanged(nameof(IsPopupOverlayOpen)); }
        }

        private System.Windows.Controls.Page _currentPopupPage;
        public System.Windows.Controls.Page CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; onPropertyChanged(nameof(CurrentPopupPage)); }
        }

        #endregion

        #region Quick Function Methods

        // Save the record
        public void saveRec()
        {
            // The keyboard save goes through the same gate as the Save button, and canExecuteSave
            // checks only Country, DateFormat and DateSeparator; executeSave then applies its
            // fuller checks.
            if (canExecuteSave(null))
            {
                executeSave(null);
            }
        }

        // Delete current record
        public void deleteRec()
        {
            // No delete functionality for config settings
            return;
        }

        // Copy current record
        public void copyRec()
        {
            // No copy functionality for config settings
            return;
        }

        // Navigate to previous record
        public void prevRec()
        {
            // No record navigation for config settings
            return;
        }

        // Navigate to next record
        public void nextRec()
        {
            // No record navigation for config settings
            return;
        }

        // Print the record
        public void printRec()
        {
            // No print functionality for config settings
            return;
        }

        // Exit without saving
        public void quitRec()
        {
            // No quit action needed for config settings
            return;
        }

        #endregion

        #endregion

        #region Top Menu

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private void initializeTopMenu()
        {
            // The menu holds a single entry whose back arrow is wired to executeBackCommand.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Regional Settings",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        private void executeBackCommand(object obj)
        {
            // Leaves the page with no save and no prompt, so any unsaved edits on the form are
            // dropped.
            NavigationService.Instance.GoBack();
        }

        #endregion

        #region Properties

        private string _country;
        public string Country
        {
            get => _country;
            // Every assignment, including the first one in loadData, re-runs
            // applyCountryStateRules, so the state flags, label, hint and list always follow the
            // current country.
            set
            {
                _country = value;
                onPropertyChanged(nameof(Country));
                applyCountryStateRules();
            }
        }

        private string _state;
        public string State
        {
            get => _state;
            set { _state = value; onPropertyChanged(nameof(State)); }
        }

        // State/Emirate control Visibility
        private bool _isStateEnabled = true;
        public bool IsStateEnabled
        {
            get => _isStateEnabled;
            set { _isStateEnabled = value; onPropertyChanged(nameof(IsStateEnabled)); }
        }

        private string _stateHint = "Select";
        public string StateHint
        {
            get => _stateHint;
            set { _stateHint = value; onPropertyChanged(nameof(StateHint)); }
        }

        // Dynamic label: "State" or "Emirate"
        private string _stateLabel = "State";
        public string StateLabel
        {
            get => _stateLabel;
            set { _stateLabel = value; onPropertyChanged(nameof(StateLabel)); }
        }

        /// <summary>
        /// The country name is first turned into a code, and only codes 1 and 13 turn the State
        /// field on; any name that maps to neither gives "NA" as the hint and an empty list.
        /// </summary>
        private void applyCountryStateRules()
        {
            int code = CommonFnc.countryName2Code(_country);
            bool isUAE = (code == 13);
            bool hasState = code == 1 || isUAE;  // India (1) or UAE (13)

            IsStateEnabled = hasState;
            StateHint = hasState ? "Select" : "NA";
            StateLabel = isUAE ? "Emirate" : "State";

            // Populate state list
            if (StateList == null) StateList = new ObservableCollection<string>();
            // The list is cleared on every call, so changing country never leaves the earlier
            // country's states on offer.
            StateList.Clear();
            if (hasState)
            {
                foreach (var s in CommonFnc.getStatesList(code, false))
                    StateList.Add(s);
            }

            // State is blanked only when the new country has no states; moving between two
            // countries that both have states keeps the current State text.
            if (!hasState) State = "";
        }

        private string _timeFormat;
        public string TimeFormat
        {
            get => _timeFormat;
            set { _timeFormat = value; onPropertyChanged(nameof(TimeFormat)); }
        }

        private string _numberFormat;
        public string NumberFormat
        {
            get => _numberFormat;
            set { _numberFormat = value; onPropertyChanged(nameof(NumberFormat)); }
        }

        private string _dateFormat;
        public string DateFormat
        {
            get => _dateFormat;
            set { _dateFormat = value; onPropertyChanged(nameof(DateFormat)); }
        }

        private string _dateSeparator;
        public string DateSeparator
        {
            get => _dateSeparator;
            set { _dateSeparator = value; onPropertyChanged(nameof(DateSeparator)); }
        }

        private string _currSymbol;
        public string CurrSymbol
        {
            get => _currSymbol;
            set { _currSymbol = value; onPropertyChanged(nameof(CurrSymbol)); }
        }

        private string _currString;
        public string CurrString
        {
            get => _currString;
            set { _currString = value; onPropertyChanged(nameof(CurrString)); }
        }

        private string _currSubString;
        public string CurrSubString
        {
            get => _currSubString;
            set { _currSubString = value; onPropertyChanged(nameof(CurrSubString)); }
        }

        private string _currDecimalPlaces;
        public string CurrDecimalPlaces
        {
            get => _currDecimalPlaces;
            set { _currDecimalPlaces = value; onPropertyChanged(nameof(CurrDecimalPlaces)); }
        }
        /// <summary>
        /// The decimal-place count as loaded, set only in loadData; executeSave compares the edited
        /// value with it to decide whether to ask for confirmation.
        /// </summary>
        private int _originalCurDecimal;

        #endregion

        #region User Activity Log
        /// <summary>
        /// Starts at today's date; executeDeleteUserActivityLog puts it in the confirmation text
        /// and passes it to the log service.
        /// </summary>
        private DateTime _deleteLogTillDate = DateTime.Today;
        public DateTime DeleteLogTillDate
        {
            get => _deleteLogTillDate;
            set { _deleteLogTillDate = value; onPropertyChanged(nameof(DeleteLogTillDate)); }
        }
        #endregion
        #region Collections

        public ObservableCollection<string> CountryList { get; set; }
        public ObservableCollection<string> StateList { get; set; }
        public ObservableCollection<string> TimeFormatList { get; set; }
        public ObservableCollection<string> NumberFormatList { get; set; }
        public ObservableCollection<string> DateFormatList { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The order matters: loadData sets Country, whose setter fills StateList, so
        /// initializeCollections must run first, and SaveCommand must exist before the view asks
        /// whether it can run.
        /// </summary>
        public frmCompConfigGeneralViewModel()
        {
            initializeTopMenu();
            initializeCollections();
            initializeCommands();
            loadData();
        }

        #endregion

        #region Initialize Methods

        private void initializeCollections()
        {
            StateList = new ObservableCollection<string>();
            TimeFormatList = new ObservableCollection<string>
            {
                "12 Hours",
                "24 Hours"
            };

            NumberFormatList = new ObservableCollection<string>
            {
                "9,99,99,999.99",
                "999,999,999.99"
            };

            DateFormatList = new ObservableCollection<string>
            {
                "DD/MM/YYYY",
                "MM/DD/YYYY",
            };
        }

        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(executeSave, canExecuteSave);
            PreviousCommand = new RelayCommand(executePrevious);
            NextCommand = new RelayCommand(executeNext);
            DeleteUserActivityLogCommand = new RelayCommand(executeDeleteUserActivityLog);
        }

        /// <summary>
        /// Each stored code is turned into the display text that the bound lists hold; a null
        /// separator falls back to "/", and null currency texts fall back to empty strings.
        /// </summary>
        private void loadData()
        {
            // Convert codes to display names
            Country = CommonFnc.countryCode2Name(CompSettings.Country);
            // This check depends on Country having been set on the line above, since that setter
            // decides IsStateEnabled.
            if (IsStateEnabled)
            {
                // When GeneralPermissionPolicy gives a non-blank state name it is used as is;
                // otherwise the stored state code is converted to a name.
                State = !string.IsNullOrWhiteSpace(GeneralPermissionPolicy.stateName()())
                    ? GeneralPermissionPolicy.stateName()()
                    : CommonFnc.stateCode2Name(CompSettings.State);
            }
            DateFormat = CommonFnc.dateFormatCode2Name(CompSettings.DateFormat);
            DateSeparator = CompSettings.DateSeperator ?? "/";
            // The boolean picks between the two entries in NumberFormatList, and doSaveAndComplete
            // reverses this by comparing the text with the millions pattern.
            NumberFormat = (CompSettings.MillionsFormat) ? "999,999,999.99" : "9,99,99,999.99";
            CurrSymbol = CompSettings.CurSymbol ?? "";
            CurrString = CompSettings.CurString ?? "";
            CurrSubString = CompSettings.CurSubString ?? "";
            // The integer is shown as text so the indexer can check whatever the user types, for
            // example 2 becomes "2".
            CurrDecimalPlaces = CompSettings.CurDecimal.ToString();
            _originalCurDecimal = CompSettings.CurDecimal;
            TimeFormat = CommonFnc.timeFormatCode2Name(CompSettings.TimeFormat);
        }

        #endregion

        #region Commands

        public ICommand SaveCommand { get; set; }
        public ICommand PreviousCommand { get; set; }
        public ICommand NextCommand { get; set; }
        public ICommand DeleteUserActivityLogCommand { get; set; }

        /// <summary>
        /// A blank State or CurrSymbol still lets the command run; executeSave catches those and
        /// shows a message.
        /// </summary>
        private bool canExecuteSave(object obj)
        {
            return !string.IsNullOrWhiteSpace(Country) &&
                   !string.IsNullOrWhiteSpace(DateFormat) &&
                   !string.IsNullOrWhiteSpace(DateSeparator);
        }

        /// <summary>
        /// Each failed check shows one message and stops, so the user sees only the first problem
        /// in this order: country, state, date format, separator, currency symbol, decimal places.
        /// </summary>
        private void executeSave(object obj)
        {
            // Validate before saving
            if (string.IsNullOrWhiteSpace(Country))
            {
                PopupService.Instance.ShowWarning("Validation", "Please select a Country.");
                return;
            }

            if (IsStateEnabled && string.IsNullOrWhiteSpace(State))
            {
                // The message uses StateLabel, so a UAE selection asks for an Emirate.
                PopupService.Instance.ShowWarning("Validation", $"Please select a {StateLabel}.");
                return;
            }

            if (string.IsNullOrWhiteSpace(DateFormat))
            {
                PopupService.Instance.ShowWarning("Validation", "Please select a Date Format.");
                return;
            }

            if (string.IsNullOrWhiteSpace(DateSeparator))
            {
                PopupService.Instance.ShowWarning("Validation", "Please enter a Date Separator.");
                return;
            }
            if (string.IsNullOrWhiteSpace(CurrSymbol))
            {
                PopupService.Instance.FieldInvalidMsg("Blank Currency Symbol", "Invalid Data !");
                return;
            }
            // The indexer is reused so the save check and the field's error text apply the same 0
            // to 6 rule.
            if (this[nameof(CurrDecimalPlaces)] != null)
            {
                PopupService.Instance.ShowWarning("Validation", this[nameof(CurrDecimalPlaces)]);
                return;
            }
            // Only a change that parses as an int triggers the prompt; invalid text is rejected
            // above. For example, loading 2 and entering 3 asks for confirmation.
            if (int.TryParse(CurrDecimalPlaces, out int curDecimal) && curDecimal != _originalCurDecimal)
            {
                var result = PopupService.Instance.AskYesNo("Changing Currency Decimal Places may cause mismatches in reports. Do you still want to continue?", "Warning!!");
                if (result != true)
                    return;
            }

            // Show overlay and save synchronously.
            // Yield to dispatcher so overlay renders before the blocking call.
            IsSaving = true;
            // The ten-second span is only handed to the progress listener; the save is not stopped
            // when that time passes.
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(doSaveAndComplete));
        }

        /// <summary>
        /// Only shows an information popup and does not move to another page; executeNext behaves
        /// the same way.
        /// </summary>
        private void executePrevious(object obj)
        {
            // Info message - no other config pages exist yet
            PopupService.Instance.ShowInfo("Info", "Navigate to previous configuration page.");
        }

        private void executeNext(object obj)
        {
            // Info message - no other config pages exist yet
            PopupService.Instance.ShowInfo("Info", "Navigate to next configuration page.");
        }

        /// <summary>
        /// Nothing is deleted unless the user answers yes; an exception from the service is caught
        /// and shown as an error popup.
        /// </summary>
        private void executeDeleteUserActivityLog(object obj)
        {
            bool confirm = PopupService.Instance.AskYesNo($"Do you want to Delete User Activity Log till '{DeleteLogTillDate:dd/MM/yyyy}'?", "Confirm Delete");
            if (confirm)
            {
                try
                {
                    // Whatever message the service returns through its out parameter is shown in
                    // the success popup.
                    string result = deleteUserLogTillDate(DeleteLogTillDate);
                    PopupService.Instance.ShowSuccess("Success", result);
                }
                catch (System.Exception ex)
                {
                    PopupService.Instance.ShowError("Error", "Error deleting user activity log: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Returns the service's outcome message: the number of entries deleted, or the error
        /// that stopped the deletion. The caller shows it to the user.
        /// </summary>
        private string deleteUserLogTillDate(DateTime tillDate)
        {
            string errorMsg;
            // A new UserLogService is created for each call, so no service state is kept between
            // deletions.
            var svc = new UserLogService();
            svc.deleteUserLogTillDate(tillDate, out errorMsg);
            return errorMsg;
        }
        #endregion

        /// <summary>
        /// Runs later on the dispatcher at Background priority, after executeSave has returned.
        /// CompSettings is changed before saveCompSettings is called, so a failed save leaves the
        /// new values in CompSettings even though the error popup is shown.
        /// </summary>
        private void doSaveAndComplete()
        {
            try
            {
                // Convert display names to codes before saving
                CompSettings.Country = CommonFnc.countryName2Code(Country);
                CompSettings.State = CommonFnc.stateName2Code(State);
                CompSettings.DateFormat = CommonFnc.dateFormatName2Code(DateFormat);
                CompSettings.DateSeperator = DateSeparator;
                CompSettings.TimeFormat = CommonFnc.timeFormatName2Code(TimeFormat);
                // Any NumberFormat text other than the millions pattern, including a blank one,
                // stores false.
                CompSettings.MillionsFormat = (NumberFormat == "999,999,999.99");
                CompSettings.CurSymbol = CurrSymbol ?? "";
                CompSettings.CurString = CurrString ?? "";
                CompSettings.CurSubString = CurrSubString ?? "";
                // A blank or non-numeric entry leaves CurDecimal as it was, because the assignment
                // runs only when parsing succeeds.
                if (int.TryParse(CurrDecimalPlaces, out int decPlaces)) CompSettings.CurDecimal = decPlaces;

                var companyService = new CompanyService();
                string errorMsg = "";

                // On success the page goes back only after the user closes the success popup, and
                // only if there is a page to go back to; on failure the form stays open with the
                // user's edits.
                if (companyService.saveCompSettings(ref errorMsg))
                {
                    PopupService.Instance.ShowSuccess("Success", "Regional Settings saved successfully!", () =>
                    {
                        if (NavigationService.Instance.CanGoBack)
                            NavigationService.Instance.GoBack();
                    });
                }
                else
                {
                    PopupService.Instance.ShowError("Error", $"Error saving Regional Settings: {errorMsg}");
                }
            }
            finally
            {
                // Runs whether the save succeeds, fails or throws, so the overlay and progress
                // indicator are never left on.
                IsSaving = false;
                CompleteProgressRequested?.Invoke();
            }
        }
    }
}
