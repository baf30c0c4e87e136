/*
 * A view-model for the TDS configuration form that copies the shared CompSettings values into
 * bindable state, lets the user edit them, and writes them back on save. The constructor builds
 * the top bar, the drop-down lists and the commands, then calls LoadData. Most values become
 * public properties. The round-off and responsible-person values stay in private fields, which
 * only the popup child view-models edit. Each popup is built fresh from those fields and copies
 * its values back only when it reports a save. save() converts display names back to codes, writes
 * every field into CompSettings and calls CompanyService.saveCompSettings. It runs that work as a
 * queued dispatcher action, bracketed by the progress-overlay events.
 */
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// The IKeyHandler members fix this form as FULLFORM with state 0 and input mode 2, and turn
    /// off copy, previous, next and print; of the record actions only saveRec does any work.
    /// </summary>
    public class frmCompConfigTDSViewModel : System.ComponentModel.INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>Backing field for IsSaving.</summary>
        private bool _isSaving = false;
        /// <summary>True while values are being loaded from the company settings.</summary>
        private bool _isLoading = false;

        // ── Amount round-off (stored separately; not exposed as top-level VM props) ──
        private bool   _roundOffAmts;
        /// <summary>
        /// Holds the round-off basis as a display name, not a code; the popup offers "Upper Limit",
        /// "Lower Limit" and "Automatic", and save() converts it back with
        /// tdsRoundOffTypeName2Code.
        /// </summary>
        private string _roundOffType;
        /// <summary>
        /// These four flags seed the round-off popup and come back from it; the main form never
        /// binds to them directly.
        /// </summary>
        private bool   _roundOffTDSAmt;
        private bool   _roundOffSurAmt;
        private bool   _roundOffCessAmt;
        private bool   _roundOffSHECessAmt;

        // ── Responsible-person details (stored separately) ──
        private string _personName;
        /// <summary>
        /// The person fields pass to frmTDSPersonDetailsViewModel under other names: the five
        /// address fields map to FlatNo through TownCityDistrict in order, and the guardian name
        /// maps to SonOfDaughterOfWifeOf.
        /// </summary>
        private string _personDesignation;
        private string _personAddress1;
        private string _personAddress2;
        private string _personAddress3;
        private string _personAddress4;
        private string _personAddress5;
        /// <summary>
        /// Holds a state name from StateList, not a code; LoadData and save() convert it with
        /// tdsStateCode2Name and tdsStateName2Code.
        /// </summary>
        private string _personState;
        private string _personPinCode;
        private string _personStdCode;
        private string _personPhoneNo;
        private string _personMobileNo;
        private string _personEmail;
        private string _personGuardianName;
        private string _personAltEmail;
        private string _personAltPhoneNo;
        private string _personAltStdCode;
        private string _personPANNo;

        /// <summary>
        /// Backs TDSEnabled, which is the CanExecute predicate for the three TDS buttons, so these
        /// buttons work only while TDS is switched on.
        /// </summary>
        private bool   _tdsEnabled;
        private string _tdsCaption;
        private string _tanNo;
        private string _circle;
        /// <summary>
        /// Holds a payer category display name; it must match an entry of PayerCategoryList so that
        /// tdsPayerCategoryName2Code can map it back when saving.
        /// </summary>
        private string _payerCategory;
        private string _flatNo;
        private string _premisesBuilding;
        private string _roadStreetLane;
        private string _areaLocation;
        private string _townCityDistrict;
        private string _state;
        private string _pinCode;
        private string _stdCode;
        private string _telNo;
        private string _alternateSTDCode;
        private string _alternateTelNo;
        private string _email;
        private string _alternateEmail;
        private bool   _eduSHECess;
        private bool   _skipTDSReferences;
        /// <summary>
        /// The popup state is shared by both popups, so only one child page can be shown at a time,
        /// and opening one replaces the other.
        /// </summary>
        private bool   _isPopupOpen;
        private object _currentPopupPage;

        /// <summary>True while the "Please Wait" overlay should be visible.</summary>
        public bool IsSaving { get => _isSaving; set { _isSaving = value; onPropertyChanged(nameof(IsSaving)); } }
        /// <summary>Requests the progress overlay to start, auto-hiding after the given time span.</summary>
        public event Action<TimeSpan> StartProgressRequested;
        /// <summary>Requests the progress overlay to be dismissed after a save attempt.</summary>
        public event Action CompleteProgressRequested;
        public string FormTag => "FULLFORM";
        public int FormState => 0;
        public int InputMode => 2;
        /// <summary>
        /// Exposed for the key-handling host to set; nothing in this class reads it.
        /// </summary>
        public bool KeyPressed { get; set; }
        public bool AllowCopyRec => false;
        public bool AllowPrevRec => false;
        public bool AllowNextRec => false;
        public bool AllowPrintRec => false;

        /// <summary>
        /// Triggers the Save command.
        /// </summary>
        public void saveRec() { if (SaveCommand != null) { if (SaveCommand.CanExecute(null)) SaveCommand.Execute(null); } }
        /// <summary>
        /// These record actions do nothing here; closing is done by QuitCommand and the back
        /// button, both of which raise RequestClose.
        /// </summary>
        public void deleteRec() { } // No-op
        public void copyRec() { } // No-op
        public void prevRec() { } // No-op
        public void nextRec() { } // No-op
        public void printRec() { } // No-op
        public void quitRec() { } // No-op

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the window is requested to close.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Collection of top menu items.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Collection of payer categories for the dropdown.
        /// </summary>
        public ObservableCollection<string> PayerCategoryList { get; set; }

        /// <summary>
        /// Collection of states for the dropdown.
        /// </summary>
        public ObservableCollection<string> StateList { get; set; }

        /// <summary>
        /// Command to save the TDS configuration.
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Command to quit the form.
        /// </summary>
        public ICommand QuitCommand { get; }

        /// <summary>
        /// Command to create default TDS categories.
        /// </summary>
        public ICommand CreateTDSCategoriesCommand { get; }

        /// <summary>
        /// Command to configure amount round-off rules.
        /// </summary>
        public ICommand AmountRoundOffCommand { get; }

        /// <summary>
        /// Command to open the Responsible Person Details popup.
        /// </summary>
        public ICommand ResponsiblePersonDetailsCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="frmCompConfigTDSViewModel"/> class.
        /// </summary>
        public frmCompConfigTDSViewModel()
        {
            // The top bar has a single item whose title is copied from CompSettings.TDSCaption at
            // construction, so later edits to TDSCaption in this form do not change it.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = CompSettings.TDSCaption,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => RequestClose?.Invoke(this, EventArgs.Empty))
                }
            };

            // Both lists are loaded once per form instance; the strings they hold are the names
            // that the code-to-name and name-to-code helpers must agree on.
            TDSService aTDSService = new TDSService();
            PayerCategoryList = new ObservableCollection<string>(aTDSService.getTDSDeducteeCategoryList());
            StateList = new ObservableCollection<string>(aTDSService.getTDSStateList());

            // Save and Quit are given no predicate, so they stay enabled no matter the TDS switch.
            SaveCommand              = new RelayCommand(_ => save(),                       null);
            QuitCommand              = new RelayCommand(_ => quit(),                       null);
            // Buttons disabled when TDS is off – greyed out by WPF automatically.
            CreateTDSCategoriesCommand    = new RelayCommand(_ => createTDSCategories(),
                _ => TDSEnabled);
            // This predicate is evaluated again whenever the TDSEnabled setter calls
            // CommandManager.InvalidateRequerySuggested.
            AmountRoundOffCommand         = new RelayCommand(_ => amountRoundOff(),
                _ => TDSEnabled);
            ResponsiblePersonDetailsCommand = new RelayCommand(_ => responsiblePersonDetails(),
                _ => TDSEnabled);

            // A default caption shown until LoadData runs; LoadData then sets
            // CompSettings.TDSCaption, or "TDS" again if that is null.
            TDSCaption = "TDS";
            LoadData();
        }

        /// <summary>
        /// Copies all values out of CompSettings. Stored codes for payer category, states and
        /// round-off type are turned into display names here, so the combo boxes can select them.
        /// Public properties are set through their setters and raise change events, while
        /// popup-owned values go straight into fields.
        /// </summary>
        private void LoadData()
        {
            _isLoading = true;

            // Setting TDSEnabled through its setter also makes WPF requery the three TDS commands,
            // so their buttons start in the right enabled state.
            TDSEnabled = CompSettings.TDSReports;
            TDSCaption = CompSettings.TDSCaption ?? "TDS";

            TANNo        = CompSettings.TANNo;
            Circle       = CompSettings.TDSCircle;
            PayerCategory = CommonFnc.tdsPayerCategoryCode2Name(CompSettings.TDSPayerCategoryCode);

            FlatNo             = CompSettings.TDSAdd1;
            PremisesBuilding   = CompSettings.TDSAdd2;
            RoadStreetLane     = CompSettings.TDSAdd3;
            AreaLocation       = CompSettings.TDSAdd4;
            TownCityDistrict   = CompSettings.TDSAdd5;
            State              = CommonFnc.tdsStateCode2Name(CompSettings.TDSStateCode);
            PinCode            = CompSettings.TDSPinCode;
            STDCode            = CompSettings.TDSStdCode;
            TelNo              = CompSettings.TDSPhoneNo;
            AlternateSTDCode   = CompSettings.TDSAltStdCode;
            AlternateTelNo     = CompSettings.TDSAltPhoneNo;
            Email              = CompSettings.TDSEmail;
            AlternateEmail     = CompSettings.TDSAltEmail;

            EduSHECess         = CompSettings.TDSEnableSHECess;
            SkipTDSReferences  = CompSettings.SkipTDSRefs;

            // Round-off: stored in separate fields; the popup view-model is built fresh each
            // time the popup is opened.
            _roundOffAmts      = CompSettings.TDSRoundOffAmts;
            _roundOffType      = CommonFnc.tdsRoundOffTypeCode2Name(CompSettings.TDSRoundOffType);   // "Automatic" when none is saved
            _roundOffTDSAmt    = CompSettings.TDSRoundOffTDSAmt;
            _roundOffSurAmt    = CompSettings.TDSRoundOffSurAmt;
            _roundOffCessAmt   = CompSettings.TDSRoundOffCessAmt;
            _roundOffSHECessAmt = CompSettings.TDSRoundOffSHECessAmt;

            // Person details
            _personName          = CompSettings.PersonName;
            _personDesignation   = CompSettings.Designation;
            _personAddress1      = CompSettings.PersonAddress1;
            _personAddress2      = CompSettings.PersonAddress2;
            _personAddress3      = CompSettings.PersonAddress3;
            _personAddress4      = CompSettings.PersonAddress4;
            _personAddress5      = CompSettings.PersonAddress5;
            // The person state uses the same code-to-name helper as the company state, so both
            // pick from the same StateList names.
            _personState         = CommonFnc.tdsStateCode2Name(CompSettings.PersonStateCode);
            _personPinCode       = CompSettings.PersonPinCode;
            _personStdCode       = CompSettings.PersonStdCode;
            _personPhoneNo       = CompSettings.PersonPhoneNo;
            _personMobileNo      = CompSettings.PersonMobileNo;
            _personEmail         = CompSettings.PersonEmail;
            _personGuardianName  = CompSettings.GuardianName;
            _personAltEmail      = CompSettings.PersonAltEmail;
            _personAltPhoneNo    = CompSettings.PersonAltPhoneNo;
            _personAltStdCode    = CompSettings.PersonAltStdCode;
            _personPANNo         = CompSettings.PersonPANNo;

            _isLoading = false;
        }

        public bool TDSEnabled
        {
            get => _tdsEnabled;
            // Raising PropertyChanged alone would not refresh the command buttons;
            // InvalidateRequerySuggested makes WPF call each CanExecute again, so the buttons grey
            // out or enable at once.
            set { _tdsEnabled = value; onPropertyChanged(nameof(TDSEnabled)); CommandManager.InvalidateRequerySuggested(); }
        }

        public string TDSCaption
        {
            get => _tdsCaption;
            // Saved to CompSettings only by save(); createTDSCategories reads the stored caption,
            // not this property, so unsaved caption edits do not appear in its prompts.
            set { _tdsCaption = value; onPropertyChanged(nameof(TDSCaption)); }
        }

        public string TANNo
        {
            get => _tanNo;
            set { _tanNo = value; onPropertyChanged(nameof(TANNo)); }
        }

        public string Circle
        {
            get => _circle;
            set { _circle = value; onPropertyChanged(nameof(Circle)); }
        }

        public string PayerCategory
        {
            get => _payerCategory;
            set { _payerCategory = value; onPropertyChanged(nameof(PayerCategory)); }
        }

        public string FlatNo
        {
            get => _flatNo;
            set { _flatNo = value; onPropertyChanged(nameof(FlatNo)); }
        }

        public string PremisesBuilding
        {
            get => _premisesBuilding;
            set { _premisesBuilding = value; onPropertyChanged(nameof(PremisesBuilding)); }
        }

        public string RoadStreetLane
        {
            get => _roadStreetLane;
            set { _roadStreetLane = value; onPropertyChanged(nameof(RoadStreetLane)); }
        }

        public string AreaLocation
        {
            get => _areaLocation;
            set { _areaLocation = value; onPropertyChanged(nameof(AreaLocation)); }
        }

        public string TownCityDistrict
        {
            get => _townCityDistrict;
            set { _townCityDistrict = value; onPropertyChanged(nameof(TownCityDistrict)); }
        }

        public string State
        {
            get => _state;
            set { _state = value; onPropertyChanged(nameof(State)); }
        }

        public string PinCode
        {
            get => _pinCode;
            set { _pinCode = value; onPropertyChanged(nameof(PinCode)); }
        }

        public string STDCode
        {
            get => _stdCode;
            set { _stdCode = value; onPropertyChanged(nameof(STDCode)); }
        }

        public string TelNo
        {
            get => _telNo;
            set { _telNo = value; onPropertyChanged(nameof(TelNo)); }
        }

        public string AlternateSTDCode
        {
            get => _alternateSTDCode;
            set { _alternateSTDCode = value; onPropertyChanged(nameof(AlternateSTDCode)); }
        }

        public string AlternateTelNo
        {
            get => _alternateTelNo;
            set { _alternateTelNo = value; onPropertyChanged(nameof(AlternateTelNo)); }
        }

        public string Email
        {
            get => _email;
            set { _email = value; onPropertyChanged(nameof(Email)); }
        }

        public string AlternateEmail
        {
            get => _alternateEmail;
            set { _alternateEmail = value; onPropertyChanged(nameof(AlternateEmail)); }
        }

        public bool EduSHECess
        {
            get => _eduSHECess;
            set { _eduSHECess = value; onPropertyChanged(nameof(EduSHECess)); }
        }

        public bool SkipTDSReferences
        {
            get => _skipTDSReferences;
            set { _skipTDSReferences = value; onPropertyChanged(nameof(SkipTDSReferences)); }
        }

        /// <summary>
        /// Gets or sets whether the popup is open.
        /// </summary>
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; onPropertyChanged(nameof(IsPopupOpen)); }
        }

        /// <summary>
        /// Gets or sets the current page displayed in the popup.
        /// </summary>
        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; onPropertyChanged(nameof(CurrentPopupPage)); }
        }

        /// <summary>
        /// Closes the popup.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        /// <summary>
        /// Shows the overlay first and then queues the real work at Background priority. WPF
        /// handles that priority after rendering, so the "Please Wait" overlay can appear before
        /// the synchronous save blocks the UI thread. The 10-second span is passed to the overlay's
        /// listener.
        /// </summary>
        private void save()
        {
            IsSaving = true;
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));

            App.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    // Passed by ref to saveCompSettings, which can fill it with the reason for a
                    // failure; it is appended to the error message.
                    string err = "";
                    // Pass bound fields into CompSettings
                    CompSettings.TDSReports   = TDSEnabled;
                    CompSettings.TDSCaption   = TDSCaption;    // Persist label edits
                    CompSettings.TANNo        = TANNo;
                    CompSettings.TDSCircle    = Circle;
                    // Display names become codes here, the reverse of LoadData; a name that is not
                    // in the list gives whatever code the helper returns for unknown input.
                    CompSettings.TDSPayerCategoryCode = CommonFnc.tdsPayerCategoryName2Code(PayerCategory);

                    CompSettings.TDSAdd1      = FlatNo;
                    CompSettings.TDSAdd2      = PremisesBuilding;
                    CompSettings.TDSAdd3      = RoadStreetLane;
                    CompSettings.TDSAdd4      = AreaLocation;
                    CompSettings.TDSAdd5      = TownCityDistrict;
                    CompSettings.TDSStateCode = CommonFnc.tdsStateName2Code(State);
                    CompSettings.TDSPinCode   = PinCode;
                    CompSettings.TDSStdCode   = STDCode;
                    CompSettings.TDSPhoneNo   = TelNo;
                    CompSettings.TDSAltStdCode = AlternateSTDCode;
                    CompSettings.TDSAltPhoneNo = AlternateTelNo;
                    CompSettings.TDSEmail     = Email;
                    CompSettings.TDSAltEmail  = AlternateEmail;
                    CompSettings.TDSEnableSHECess = EduSHECess;
                    CompSettings.SkipTDSRefs  = SkipTDSReferences;

                    // Persist the popup-owned amount round-off fields
                    CompSettings.TDSRoundOffAmts      = _roundOffAmts;
                    CompSettings.TDSRoundOffType      = CommonFnc.tdsRoundOffTypeName2Code(_roundOffType);
                    CompSettings.TDSRoundOffTDSAmt    = _roundOffTDSAmt;
                    CompSettings.TDSRoundOffSurAmt    = _roundOffSurAmt;
                    CompSettings.TDSRoundOffCessAmt   = _roundOffCessAmt;
                    CompSettings.TDSRoundOffSHECessAmt = _roundOffSHECessAmt;

                    // Persist the popup-owned person detail fields
                    CompSettings.PersonName         = _personName;
                    CompSettings.Designation         = _personDesignation;
                    CompSettings.PersonAddress1      = _personAddress1;
                    CompSettings.PersonAddress2      = _personAddress2;
                    CompSettings.PersonAddress3      = _personAddress3;
                    CompSettings.PersonAddress4      = _personAddress4;
                    CompSettings.PersonAddress5      = _personAddress5;
                    CompSettings.PersonStateCode     = CommonFnc.tdsStateName2Code(_personState);
                    CompSettings.PersonPinCode       = _personPinCode;
                    CompSettings.PersonStdCode       = _personStdCode;
                    CompSettings.PersonPhoneNo       = _personPhoneNo;
                    CompSettings.PersonMobileNo      = _personMobileNo;
                    CompSettings.PersonEmail         = _personEmail;
                    CompSettings.GuardianName        = _personGuardianName;
                    CompSettings.PersonAltEmail      = _personAltEmail;
                    CompSettings.PersonAltPhoneNo    = _personAltPhoneNo;
                    CompSettings.PersonAltStdCode    = _personAltStdCode;
                    CompSettings.PersonPANNo         = _personPANNo;

                    // All CompSettings assignments above happen before this call, so the in-memory
                    // settings hold the new values even when saving them fails.
                    if (new CompanyService().saveCompSettings(ref err))
                    {
                        // The success popup gets a callback that raises RequestClose, so the form
                        // closes only after the success message.
                        Presentation.Services.PopupService.Instance.ShowSuccess(
                            "Success", "TDS Configuration saved successfully.",
                            () => RequestClose?.Invoke(this, EventArgs.Empty));
                    }
                    else
                    {
                        // On failure the form stays open with the user's edits intact, so they can
                        // retry.
                        Presentation.Services.PopupService.Instance.ShowError(
                            "Error", "Failed to save settings: " + err);
                    }
                }
                finally
                {
                    IsSaving = false;
                    CompleteProgressRequested?.Invoke();
                }
            }));
        }

        /// <summary>
        /// Closes without touching CompSettings, so accepted popup edits held in the private fields
        /// are dropped with this view-model.
        /// </summary>
        private void quit()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Works independently of save(): after a Yes it calls CompanyService.createTDSCategories
        /// directly, without saving any pending form edits first.
        /// </summary>
        private void createTDSCategories()
        {
            // The stored caption is read, so a caption typed but not yet saved is not used in
            // these messages.
            string tdsCaption = CompSettings.TDSCaption;
            if (!PopupService.Instance.AskYesNo("Create Default " + tdsCaption + " Categories?",
                    "Create " + tdsCaption + " Categories!"))
                return;

            // The success texts use the caption, while the error text always says "TDS".
            if (new CompanyService().createTDSCategories())
                PopupService.Instance.ShowSuccess("Default " + tdsCaption + " Categories!",
                                                  $"{tdsCaption} Categories Created Successfully.");
            else
                PopupService.Instance.ShowError("Error", "Could not create TDS categories.");
        }

        /// <summary>
        /// Builds a new child view-model each time, seeded from the private fields, so a cancelled
        /// popup leaves nothing behind. SHECessEnabled takes the current, possibly unsaved,
        /// EduSHECess checkbox. Example: with EduSHECess false, CessRowVisible is false and the SHE
        /// cess row is hidden, but _roundOffSHECessAmt still travels through unchanged.
        /// </summary>
        private void amountRoundOff()
        {
            var childVm = new frmTDSRoundOffConfigViewModel { IsPopupMode = true };
            childVm.RoundOff        = _roundOffAmts;
            childVm.Basis           = _roundOffType;
            childVm.TDSTCSAmt       = _roundOffTDSAmt;
            childVm.SurchargeAmt    = _roundOffSurAmt;
            childVm.CessAmt         = _roundOffCessAmt;
            childVm.SHECessAmt      = _roundOffSHECessAmt;
            childVm.SHECessEnabled  = EduSHECess;

            // The window itself becomes the popup page; it is shown through the view's binding to
            // CurrentPopupPage and IsPopupOpen, not opened on its own.
            var window = new frmTDSRoundOffConfig(childVm);
            window.Title = childVm.TitleText;
            // The child raises CloseRequested with true from Save and false from Quit. Values are
            // copied back only on true, and the popup closes either way.
            childVm.CloseRequested += (s, saved) =>
            {
                if (saved)
                {
                    _roundOffAmts       = childVm.RoundOff;
                    _roundOffType       = childVm.Basis;
                    _roundOffTDSAmt     = childVm.TDSTCSAmt;
                    _roundOffSurAmt     = childVm.SurchargeAmt;
                    _roundOffCessAmt    = childVm.CessAmt;
                    _roundOffSHECessAmt = childVm.SHECessAmt;
                }
                ClosePopup();
            };
            // The page is assigned before the popup opens, so the popup has its content when
            // IsPopupOpen turns true.
            CurrentPopupPage = window;
            IsPopupOpen      = true;
        }

        /// <summary>
        /// Works like amountRoundOff for the responsible-person fields. The child receives the
        /// stored state name as it is, and the address fields map in order to FlatNo through
        /// TownCityDistrict.
        /// </summary>
        private void responsiblePersonDetails()
        {
            var childVm = new frmTDSPersonDetailsViewModel { IsPopupMode = true };
            childVm.Name               = _personName;
            childVm.Designation        = _personDesignation;
            childVm.FlatNo             = _personAddress1;
            childVm.PremisesBuilding   = _personAddress2;
            childVm.RoadStreetLane     = _personAddress3;
            childVm.AreaLocation       = _personAddress4;
            childVm.TownCityDistrict   = _personAddress5;
            childVm.State              = _personState;
            childVm.PinCode            = _personPinCode;
            childVm.STDCode            = _personStdCode;
            childVm.TelNo              = _personPhoneNo;
            childVm.MobileNo           = _personMobileNo;
            childVm.Email              = _personEmail;
            childVm.SonOfDaughterOfWifeOf = _personGuardianName;
            childVm.AlternateEmail     = _personAltEmail;
            childVm.AlternateTelNo     = _personAltPhoneNo;
            childVm.AlternateSTDCode   = _personAltStdCode;
            childVm.PAN                = _personPANNo;

            var window = new frmTDSPersonDetails(childVm);
            window.Title = childVm.TitleText;
            // Same save-or-discard rule as the round-off popup: fields change only when the child
            // reports a save, and ClosePopup runs in both cases.
            childVm.CloseRequested += (s, saved) =>
            {
                if (saved)
                {
                    _personName            = childVm.Name;
                    _personDesignation     = childVm.Designation;
                    _personAddress1        = childVm.FlatNo;
                    _personAddress2        = childVm.PremisesBuilding;
                    _personAddress3        = childVm.RoadStreetLane;
                    _personAddress4        = childVm.AreaLocation;
                    _personAddress5        = childVm.TownCityDistrict;
                    _personState           = childVm.State;
                    _personPinCode         = childVm.PinCode;
                    _personStdCode         = childVm.STDCode;
                    _personPhoneNo         = childVm.TelNo;
                    _personMobileNo        = childVm.MobileNo;
                    _personEmail           = childVm.Email;
                    _personGuardianName    = childVm.SonOfDaughterOfWifeOf;
                    _personAltEmail        = childVm.AlternateEmail;
                    _personAltPhoneNo      = childVm.AlternateTelNo;
                    _personAltStdCode      = childVm.AlternateSTDCode;
                    _personPANNo           = childVm.PAN;
                }
                ClosePopup();
            };
            // This replaces any page already in the shared popup slot.
            CurrentPopupPage = window;
            IsPopupOpen      = true;
        }

        /// <summary>
        /// Updates the property and notifies the UI.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
