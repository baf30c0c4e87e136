/*
 * Backs a WPF general configuration form. It loads company-level flags from the shared
 * CompSettings into "Y"/"N" string properties, lets toggles and popup pages edit them, and writes
 * them back on save. Configuration sub-pages open inside an overlay through CurrentPopupPage and
 * IsPopupOverlayOpen, and each one closes it by raising its view model's RequestClose, sometimes
 * handing back values that are kept in private fields until save. The audit-trail setters and the
 * Google Drive authorisation consult services and popups before they accept a change, and Email
 * tracks whether it differs from the last authorised ID. saveSettings validates, starts a progress
 * bar, then queues the write to CompSettings and the company service on the dispatcher, with
 * _processing preventing overlapping saves.
 */
using System;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Windows.Navigation;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Http;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Threading;
using Presentation.Commands;
using Presentation.Models;
using Presentation.Services;
using Controller.Services;
using Presentation.Helpers;
using Presentation.Views;
using Domain.Entities;
using Microsoft.Win32;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for the general configuration form. It provides change notification, per-field
    /// validation for Email and WebServerPort, and the IKeyHandler members that route record-level
    /// key actions.
    /// </summary>
    public class GeneralSettingsViewModel : INotifyPropertyChanged, IDataErrorInfo, IKeyHandler
    {
        // ============================================================================
        // IKeyHandler Interface Implementation
        // ============================================================================
        
        /// <summary>
        /// Gets the form tag for authorization
        /// </summary>
        public string FormTag => "FULLFORM";
        
        /// <summary>
        /// Gets the form state
        /// </summary>
        public int FormState => 0;
        
        /// <summary>
        /// Gets the input mode
        /// </summary>
        public int InputMode => 2;
        
        /// <summary>
        /// Tracks if any key has been pressed in this form
        /// </summary>
        public bool KeyPressed { get; set; }

        /// <summary>
        /// Copy, previous, next and print are all reported as unavailable, matching the empty
        /// handlers below; only save has behaviour on this form.
        /// </summary>
        public bool AllowCopyRec => false;
        public bool AllowPrevRec => false;
        public bool AllowNextRec => false;
        public bool AllowPrintRec => false;
        /// <summary>
        /// Reads IsPopupOverlayOpen each time. No change notification is raised under this name, so
        /// listeners that need updates must watch IsPopupOverlayOpen.
        /// </summary>
        public bool IsPopupOpen => IsPopupOverlayOpen;

        /// <summary>
        /// A key-driven save goes through SaveCommand, so it shares the button's path and the
        /// _processing reentrancy guard. It does nothing when the command reports it cannot run.
        /// </summary>
        public void saveRec()
        {
            if (SaveCommand != null && SaveCommand.CanExecute(null))
            {
                SaveCommand.Execute(null);
            }
        }

        /// <summary>
        /// Delete, copy, navigation, print and quit keys are accepted but do nothing here.
        /// </summary>
        public void deleteRec() { }
        public void copyRec() { }
        public void prevRec() { }
        public void nextRec() { }
        public void printRec() { }
        public void quitRec() { }
        
        // Overlay management properties
        public bool IsPopupOverlayOpen
        {
            get => _isPopupOverlayOpen;
            set { _isPopupOverlayOpen = value; OnChanged(nameof(IsPopupOverlayOpen)); }
        }
        
        /// <summary>
        /// Page shown inside the overlay. Every configure method sets it before setting
        /// IsPopupOverlayOpen to true, and closePopupOverlay clears it after the overlay is marked
        /// closed.
        /// </summary>
        public Page? CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnChanged(nameof(CurrentPopupPage)); }
        }

        private bool _isSaving = false;
        /// <summary>
        /// True while a save is queued or running. saveSettings sets it just before queueing the
        /// dispatcher work and clears it in that work's finally block.
        /// </summary>
        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                _isSaving = value;
                OnChanged(nameof(IsSaving));
            }
        }

        // Event for progress bar in shell window
        public event Action<TimeSpan>? StartProgressRequested;
        /// <summary>
        /// Paired with StartProgressRequested. saveSettings raises the start with a 10-second
        /// duration once validation passes, and raises this one from the finally block of the
        /// queued save, so each started progress run is completed even if the save throws.
        /// </summary>
        public event Action? CompleteProgressRequested;

        // Top menu
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        
        private bool _isPopupOverlayOpen = false;
        private Page? _currentPopupPage;
        
        // Event to request close
        public event Action? RequestClose;

        // Audit & Records Settings
        private string _auditTrail = "N";
        /// <summary>
        /// Each toggle in this class is a "Y"/"N" string, and save treats only "Y" as on. Turning
        /// this off is refused when the stored company setting already maintains the detailed audit
        /// trail and the company service reports that detailed entries exist; the warning is shown
        /// and the field stays "Y" without any change notification.
        /// </summary>
        public string AuditTrail
        {
            get => _auditTrail;
            set
            {
                // Prevent disabling Audit Trail if mandatory
                if (_auditTrail == "Y" && value == "N" && CompSettings.MaintainDetailedCheckList)
                {
                    var companyService = new Controller.Services.CompanyService();
                    if (companyService.ifAuditTrailDetailedEntryExists())
                    {
                        PopupService.Instance.ShowWarning("Can't Change !", "You cannot disable Audit Trail Feature as it is mandatory in Company.");
                        return;
                    }
                }
                // ShowDetailedAuditTrail and ShowUserDetailsInMastVch are both computed from
                // _auditTrail, so both are re-announced whenever it changes.
                _auditTrail = value;
                OnChanged(nameof(AuditTrail));
                OnChanged(nameof(ShowDetailedAuditTrail));
                OnChanged(nameof(ShowUserDetailsInMastVch));
            }
        }

        /// <summary>
        /// Read from FeatureGate on every access and never re-announced, so it shows the gate's
        /// state at the moment a binding reads it.
        /// </summary>
        public bool ShowAuditTrail => FeatureGate.IsEnabled("BMG_AUDIT_TRAIL");

        /// <summary>
        /// Example: with the gate on and AuditTrail "Y" this is true; setting AuditTrail to "N"
        /// makes it false, and the AuditTrail setter raises the notification.
        /// </summary>
        public bool ShowDetailedAuditTrail => ShowAuditTrail && _auditTrail == "Y";

        /// <summary>
        /// True only while LoadData runs, so stored values do not trigger the DetailedAuditTrail
        /// confirmation popup.
        /// </summary>
        private bool _isLoadingData = false;
        private string _detailedAuditTrail = "N";
        /// <summary>
        /// Switching this on asks for confirmation unless data is loading. Switching it off is
        /// refused once the company service reports detailed entries. The off check does not look
        /// at _isLoadingData, so it also runs if LoadData is called again and the stored value is
        /// now off.
        /// </summary>
        public string DetailedAuditTrail
        {
            get => _detailedAuditTrail;
            set
            {
                // Show warning only when toggling ON (N->Y) and not while loading data
                if (!_isLoadingData && _detailedAuditTrail == "N" && value == "Y")
                {
                    // Show warning confirmation only when setting to Y
                    var result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Enable Detailed Audit Trail?",
                        "Once Detailed Audit Trail is enabled and any entry is recorded, this feature cannot be disabled. Would you like to continue?", "Yes", "No");
                    
                    if (result != 1) // Yes button returns 1
                        return; // User didn't confirm, don't change the value
                }
                
                // Check if we're trying to disable it
                if (_detailedAuditTrail == "Y" && value == "N")
                {
                    // Check if audit trail detailed entries exist
                    var companyService = new Controller.Services.CompanyService();
                    if (companyService.ifAuditTrailDetailedEntryExists())
                    {
                        PopupService.Instance.ShowWarning("Can't Change !", "Maintaining of Detailed Audit Trail feature can not be disabled.");
                        return; // Don't change the value
                    }
                }
                
                // This point is reached only when neither guard returned, so the field and its
                // notification always change together.
                _detailedAuditTrail = value;
                OnChanged(nameof(DetailedAuditTrail));
            }
        }

        private string _userDetailsInMastVch = "N";
        public string UserDetailsInMastVch
        {
            get => _userDetailsInMastVch;
            set
            {
                _userDetailsInMastVch = value;
                OnChanged(nameof(UserDetailsInMastVch));
            }
        }

        /// <summary>
        /// Same condition as ShowDetailedAuditTrail. saveSettings also stores ShowCheckListDet as
        /// true only when AuditTrail is "Y".
        /// </summary>
        public bool ShowUserDetailsInMastVch => ShowAuditTrail && _auditTrail == "Y";

        // Alteration Audit
        private string _vchAudit = "N";
        public string VchAudit
        {
            get => _vchAudit;
            set
            {
                _vchAudit = value;
                OnChanged(nameof(VchAudit));
            }
        }

        // Digital Signature
        private string _digitalSignature = "N";
        /// <summary>
        /// Loaded from and saved to CompSettings.DigitalSignature. The certificate details are held
        /// separately in the _dsc fields and edited through ConfigureDigitalSignatureCommand.
        /// </summary>
        public string DigitalSignature
        {
            get => _digitalSignature;
            set
            {
                _digitalSignature = value;
                OnChanged(nameof(DigitalSignature));
            }
        }

        // Digital Signature feature visibility
        public bool ShowDigitalSignature => FeatureGate.IsEnabled("BMG_DIGITAL_SIGNATURE_INVOICES");

        // Maintain User & Signature Image
        private string _maintainImageSignature = "N";
        /// <summary>
        /// When this is saved as off, saveSettings also clears the four user and signature image
        /// flags in CompSettings.
        /// </summary>
        public string MaintainImageSignature
        {
            get => _maintainImageSignature;
            set
            {
                _maintainImageSignature = value;
                OnChanged(nameof(MaintainImageSignature));
            }
        }

        // Bind Data with Hard Disk feature visibility
        public bool ShowBindDataWithHDD => FeatureGate.IsEnabled("BMG_BIND_DATA_USERS_COMPUTERS");

        // Link Google Drive
        private string _linkGoogleDrive = "N";
        /// <summary>
        /// Turning this on makes Email mandatory, both in validateEmail and in the checks at the
        /// start of saveSettings.
        /// </summary>
        public string LinkGoogleDrive
        {
            get => _linkGoogleDrive;
            set
            {
                _linkGoogleDrive = value;
                OnChanged(nameof(LinkGoogleDrive));
            }
        }

        /// <summary>
        /// Gates only the visibility of the Google Drive toggle. saveSettings still validates Email
        /// and authorisation whenever LinkGoogleDrive is "Y", whatever this returns.
        /// </summary>
        public bool ShowLinkGoogleDrive => FeatureGate.IsEnabled("BMG_EXPORT_REPORTS_GOOGLE_SHEETS");

        // Generate Dynamic Payment QR Code
        private string _enablePaymentQRCode = "N";
        public string EnablePaymentQRCode
        {
            get => _enablePaymentQRCode;
            set
            {
                _enablePaymentQRCode = value;
                OnChanged(nameof(EnablePaymentQRCode));
            }
        }

        public bool ShowPaymentQRCode => FeatureGate.IsEnabled("BMG_DYNAMIC_PAYMENT_QR_CODE");

        // User Activity
        private string _userActivity = "N";
        /// <summary>
        /// Loaded from and saved to CompSettings.EnableUserLog. The recorded history is handled
        /// separately through DeleteUserActivityHistoryCommand.
        /// </summary>
        public string UserActivityLog
        {
            get => _userActivity;
            set
            {
                _userActivity = value;
                OnChanged(nameof(UserActivityLog));
            }
        }

        // Link BDEP System
        private string _enableBDEP = "N";
        public string EnableBDEP
        {
            get => _enableBDEP;
            set
            {
                _enableBDEP = value;
                OnChanged(nameof(EnableBDEP));
            }
        }

        // Email ID - with IDataErrorInfo validation
        private string _email = "";
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnChanged(nameof(Email));
                OnChanged(nameof(Error));
                
                // Track if email changed (for authorization requirement)
                if (!string.IsNullOrEmpty(m_OldGDEMailID) && !string.Equals(_email, m_OldGDEMailID, StringComparison.OrdinalIgnoreCase))
                {
                    m_EmailIDChanged = true;
                }
                else
                {
                    m_EmailIDChanged = false;
                }
            }
        }

        // Tracking Number
        private string _trackingNumber = "N";
        public string TrackingNumber
        {
            get => _trackingNumber;
            set
            {
                _trackingNumber = value;
                OnChanged(nameof(TrackingNumber));
            }
        }

        // Configure Change Vch Caption
        private string _changeVchCaption = "N";
        public string ChangeVchCaption
        {
            get => _changeVchCaption;
            set
            {
                _changeVchCaption = value;
                OnChanged(nameof(ChangeVchCaption));
            }
        }

        // Show Duplicate Copy Watermark as Original
        private string _duplicateCopyOnReprint = "N";
        public string DuplicateCopyOnReprint
        {
            get => _duplicateCopyOnReprint;
            set
            {
                _duplicateCopyOnReprint = value;
                OnChanged(nameof(DuplicateCopyOnReprint));
            }
        }

        // Use Busy as Web Server
        private string _busyAsWebServer = "N";
        public string BusyAsWebServer
        {
            get => _busyAsWebServer;
            set
            {
                _busyAsWebServer = value;
                OnChanged(nameof(BusyAsWebServer));
            }
        }

        // Web Server Port - with IDataErrorInfo validation
        private string _webServerPort = "";
        /// <summary>
        /// Held as text so that invalid entries can be displayed with an error.
        /// validateWebServerPort parses it when the view queries the indexer.
        /// </summary>
        public string WebServerPort
        {
            get => _webServerPort;
            set
            {
                _webServerPort = value;
                OnChanged(nameof(WebServerPort));
                OnChanged(nameof(Error)); // Trigger IDataErrorInfo validation
            }
        }

        // Bind Data with Hard Disk
        private string _bindDataWithHDD = "N";
        /// <summary>
        /// Turning this on requires a serial number, supplied at load or by the HDD popup, before
        /// saveSettings will continue.
        /// </summary>
        public string BindDataWithHDD
        {
            get => _bindDataWithHDD;
            set
            {
                _bindDataWithHDD = value;
                OnChanged(nameof(BindDataWithHDD));
            }
        }

        // Show End of List
        private string _showEndOfList = "N";
        public string ShowEndOfList
        {
            get => _showEndOfList;
            set
            {
                _showEndOfList = value;
                OnChanged(nameof(ShowEndOfList));
            }
        }

        // Delete Exported Files
        private string _deleteExportedFiles = "N";
        public string DeleteExportedFiles
        {
            get => _deleteExportedFiles;
            set
            {
                _deleteExportedFiles = value;
                OnChanged(nameof(DeleteExportedFiles));
            }
        }

        // Event Notification
        private string _eventNotification = "N";
        public string EventNotification
        {
            get => _eventNotification;
            set
            {
                _eventNotification = value;
                OnChanged(nameof(EventNotification));
            }
        }

        // Digital Signature variables
        private string _dscName = "";
        /// <summary>
        /// The digital signature details are copied from CompSettings in LoadData and replaced by
        /// the Config_DSC popup when it reports a save. They are written back to CompSettings and
        /// OtherServices only in saveSettings.
        /// </summary>
        private string _dscPwd = "";
        private string _dscSearchText = "";
        private string _dscSrNo = "";

        // Hard Disk Binding variables
        private string _hardDiskSerialNo = "";
        /// <summary>
        /// The same default text is the fallback in LoadData, after the HDD popup and in
        /// saveSettings whenever the stored or returned message is null.
        /// </summary>
        private string _hddErrorMessage = "Can't Login with current Hard Disk";
        private bool _displayCompanyInList = true;

        // Google Drive authorization state
        private string m_OldGDEMailID = "";
        /// <summary>
        /// Refresh token from the last successful authorisation. A non-empty value marks the ID as
        /// authorised when the data is loaded.
        /// </summary>
        private string m_RefreshAccessToken = "";
        private bool m_Authorised = false;
        /// <summary>
        /// True when an old ID exists and Email differs from it, ignoring case. It is recomputed in
        /// the Email setter and reset after load and after a successful authorisation.
        /// </summary>
        private bool m_EmailIDChanged = false;

        // Commands
        public ICommand DeleteAuditHistoryCommand { get; }
        public ICommand ConfigureVchAuditCommand { get; }
        public ICommand ConfigureDigitalSignatureCommand { get; }
        public ICommand ConfigureImageSignatureCommand { get; }
        public ICommand DeleteUserActivityHistoryCommand { get; }
        public ICommand ConfigureBDEPCommand { get; }
        public ICommand AuthoriseEmailCommand { get; }
        public ICommand ConfigureTrackingCommand { get; }
        public ICommand ConfigureVchCaptionCommand { get; }
        public ICommand ConfigureBindHDDCommand { get; }
        public ICommand ConfigureEventNotificationCommand { get; }
        public ICommand ConfigurePaymentQRCommand { get; }
        /// <summary>
        /// Bound to the save button and also invoked by saveRec for the save key.
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Reentrancy flag for saveSettings. It is set on entry and cleared on each validation
        /// failure and in the finally block of the queued save, so a second save request while one
        /// is pending returns at once.
        /// </summary>
        private bool _processing = false;

        #region Constructor

        /// <summary>
        /// Builds the top bar and the commands, then calls LoadData last so the form opens
        /// populated. The setters that LoadData runs raise PropertyChanged before any view has
        /// subscribed.
        /// </summary>
        public GeneralSettingsViewModel()
        {
            // Initialize top menu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "General Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // Initialize commands
            DeleteAuditHistoryCommand = new RelayCommand(o => deleteAuditHistory());
            ConfigureVchAuditCommand = new RelayCommand(o => configureVchAudit());
            ConfigureDigitalSignatureCommand = new RelayCommand(o => configureDigitalSignature());
            ConfigureImageSignatureCommand = new RelayCommand(o => configureImageSignature());
            DeleteUserActivityHistoryCommand = new RelayCommand(o => deleteUserActivityHistory());
            ConfigureBDEPCommand = new RelayCommand(o => configureBDEP());
            AuthoriseEmailCommand = new RelayCommand(o => authorise());
            ConfigureTrackingCommand = new RelayCommand(o => configureTracking());
            ConfigureVchCaptionCommand = new RelayCommand(o => configureVchCaption());
            ConfigureBindHDDCommand = new RelayCommand(o => configureBindHDD());
            ConfigureEventNotificationCommand = new RelayCommand(o => configureEventNotification());
            ConfigurePaymentQRCommand = new RelayCommand(o => configurePaymentQR());
            // Save runs through saveSettings, which queues its main work on the dispatcher instead
            // of running it inline.
            SaveCommand = new RelayCommand(o => saveSettings());

            // Load settings
            LoadData();
        }

        #endregion

        #region Load Data

        /// <summary>
        /// Copies the stored company settings into the form. Each bool becomes "Y" or "N" through
        /// the property setters so dependent flags are re-announced, while the side fields are
        /// assigned directly. _isLoadingData suppresses the DetailedAuditTrail confirmation and is
        /// cleared in finally even if a read throws.
        /// </summary>
        public void LoadData()
        {
            _isLoadingData = true;
            try
            {
                // Load from CompSettings
                AuditTrail = CompSettings.MaintainCheckList ? "Y" : "N";
                // On the first load both fields start at "N", so neither guard against turning off
                // can trigger here.
                DetailedAuditTrail = CompSettings.MaintainDetailedCheckList ? "Y" : "N";
                UserDetailsInMastVch = CompSettings.ShowCheckListDet ? "Y" : "N";
                LinkGoogleDrive = CompSettings.EnableDocsInGoogleDrive ? "Y" : "N";
                EnablePaymentQRCode = CompSettings.EnablePaymentQRCode ? "Y" : "N";
                UserActivityLog = CompSettings.EnableUserLog ? "Y" : "N";
                // Email is assigned before m_OldGDEMailID is refreshed, so the setter compares
                // against the previous old ID. The reset of m_EmailIDChanged at the end of this
                // method undoes that.
                Email = CompSettings.GmailIDForSavingInGoogleDrive ?? "";
                DuplicateCopyOnReprint = CompSettings.ShowOriginalAsDuplicateCopy ? "Y" : "N";
                BindDataWithHDD = CompSettings.EnableHardDiskBinding ? "Y" : "N";
                ShowEndOfList = CompSettings.EnableEndOfList ? "Y" : "N";

                // Load Digital Signature settings
                DigitalSignature = CompSettings.DigitalSignature ? "Y" : "N";

                // Load Image Signature settings
                MaintainImageSignature = CompSettings.MaintainUserAndSignImage ? "Y" : "N";

                // Load Hard Disk Binding settings
                _hardDiskSerialNo = CompSettings.HardDiskSrNo ?? "";
                _hddErrorMessage = CompSettings.InvalidHDDCompErrStr ?? "Can't Login with current Hard Disk";
                _displayCompanyInList = CompSettings.ShowInvalidHDDComp;

                // Load Digital Signature config
                _dscName = CompSettings.DSCName ?? "";
                _dscPwd = CompSettings.DSCPwd ?? "";
                _dscSearchText = CompSettings.DSCSearchText ?? "";
                _dscSrNo = CompSettings.DSCSrNo ?? "";

                // Load Google Drive authorization state
                m_OldGDEMailID = CompSettings.GmailIDForSavingInGoogleDrive ?? "";
                m_RefreshAccessToken = CompSettings.RefreshAccessTokenForGoogleDrive ?? "";
                // Authorisation is inferred only from a non-empty stored refresh token.
                m_Authorised = !string.IsNullOrEmpty(m_RefreshAccessToken);
                // Needed because the Email assignment above may have set the flag against an
                // outdated old ID.
                m_EmailIDChanged = false;
            }
            finally
            {
                _isLoadingData = false;
            }
        }

        #endregion

        #region Command Execution Methods

        /// <summary>
        /// Handles the top bar back button. The command parameter must be a DependencyObject inside
        /// the page; otherwise nothing happens. Going back in navigation is tried first, and if
        /// there is no history the hosting window is closed.
        /// </summary>
        private void backCommandExecute(object? obj)
        {
            if (obj is DependencyObject dep)
            {
                // try to go back in navigation first
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                    return;
                }

                // if cannot go back, try to find a Window and close it
                var parent = Window.GetWindow(dep);
                parent?.Close();
            }
        }

        /// <summary>
        /// Asks for confirmation, then purges the audit trail through the company service. A false
        /// return and an exception are each reported as a warning, and nothing is reloaded
        /// afterwards.
        /// </summary>
        private void deleteAuditHistory()
        {
            var result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, 
                "Delete Audit Trail History?",
                "You are going to delete the history of 'Audit Trail'. Once deleted you won't be able to retrieve it back. Would you like to continue?",
                "Yes", "No");

            if (result == 1) // Yes
            {
                try
                {
                    var companyService = new Controller.Services.CompanyService();
                    if (companyService.purgeCheckList())
                    {
                        PopupService.Instance.ShowSuccess("Audit Trail History Deleted!", "Audit Trail history deleted successfully.");
                    }
                    else
                    {
                        PopupService.Instance.ShowWarning("Error", "Failed to delete Audit Trail history.");
                    }
                }
                catch (Exception ex)
                {
                    PopupService.Instance.ShowWarning("Error", $"Error deleting Audit Trail history: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Every configure method follows this pattern: create the page in popup mode, hook its
        /// view model's RequestClose to closePopupOverlay, then set the page and open the overlay.
        /// If DataContext is not the expected type, the overlay still opens, and only ClosePopup
        /// can close it.
        /// </summary>
        private void configureVchAudit()
        {
            var page = new VoucherAuditConfiguration(isPopupMode: true);
            // Subscribe to VM's RequestClose event (MVVM proper approach)
            if (page.DataContext is VoucherAuditConfigurationViewModel vm)
            {
                vm.RequestClose += (s, e) => closePopupOverlay();
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void configureDigitalSignature()
        {
            // Seeds the DSC popup from the held fields, using "Authori" as the search text when
            // none is stored. Returned values replace the fields only when the result reports a
            // save, and cancelling keeps them. Nothing is persisted until saveSettings.
            var page = new Config_DSC(isPopupMode: true);
            // Set initial values for the DSC config view model
            if (page.DataContext is Config_DSCViewModel dscVm)
            {
                dscVm.SelectedDSCName = _dscName;
                dscVm.Password = _dscPwd;
                dscVm.SearchString = string.IsNullOrEmpty(_dscSearchText) ? "Authori" : _dscSearchText;
                // Subscribe to VM's RequestClose event (MVVM proper approach)
                dscVm.RequestClose += (s, result) =>
                {
                    if (result.IsSaved)
                    {
                        _dscName = result.DSCName ?? "";
                        _dscPwd = result.DSCPwd ?? "";
                        _dscSearchText = result.DSCSearchText ?? "";
                        _dscSrNo = result.DSCSrNo ?? "";
                    }
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void configureImageSignature()
        {
            var page = new frmUploadUserImage(isPopupMode: true);
            // Subscribe to VM's RequestClose event (MVVM proper approach)
            if (page.DataContext is frmUploadUserImageViewModel vm)
            {
                // Same pattern as the other configure methods; no values pass in or out of this
                // popup.
                vm.RequestClose += (s, e) => closePopupOverlay();
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void deleteUserActivityHistory()
        {
            // Opens frmGetText in UserActivityLog mode. The popup's result is ignored here; this
            // method only closes the overlay when the popup finishes.
            var page = new frmGetText(GetTextFormType.UserActivityLog, isPopupMode: true);
            // Subscribe to VM's RequestClose event (MVVM proper approach)
            if (page.DataContext is frmGetTextViewModel vm)
            {
                vm.RequestClose += (s, result) => closePopupOverlay();
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void configureBDEP()
        {
            var page = new Config_BdepPage(isPopupMode: true);
            // Subscribe to VM's RequestClose event (MVVM proper approach)
            if (page.DataContext is BdepConfigViewModel vm)
            {
                // The BDEP popup is opened without seeding, and EnableBDEP is not passed to it.
                vm.RequestClose += (s, e) => closePopupOverlay();
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Requires a non-blank Email, then hands the ID, the change flag, the old ID and the
        /// stored token to GoogleDriveService, which can ask the user yes/no questions through
        /// PopupService. On success the new token and ID become the baseline for later change
        /// checks. On refusal an error is shown only if the service supplied one.
        /// </summary>
        private void authorise()
        {
            // Validate email
            if (CommonFunctions.BlankStr(Email))
            {
                PopupService.Instance.ShowError("Invalid Gmail ID !", "Specify a Valid Gmail ID.");
                return;
            }

            try
            {
                var emailSvc = GoogleDriveService.Instance;
                var result = emailSvc.authoriseGmailIDForGoogleDrive(
                    Email,
                    m_EmailIDChanged,
                    m_OldGDEMailID,
                    m_RefreshAccessToken,
                    promptUser: (msg, title) => PopupService.Instance.AskYesNo(msg, title));

                if (result.isAccessGranted)
                {
                    m_Authorised = true;
                    m_RefreshAccessToken = result.accessToken;
                    // Assigning Email runs its setter against the old ID first. The next two lines
                    // then make the returned ID the baseline and clear the change flag, so this
                    // order matters.
                    Email = result.emailID;
                    m_OldGDEMailID = Email;
                    m_EmailIDChanged = false;

                    // Persist the updated refresh token
                    CompSettings.RefreshAccessTokenForGoogleDrive = m_RefreshAccessToken;

                    // The token was written to CompSettings just above, before the rest of the
                    // form is saved. Only a non-empty message produces a success popup.
                    if (!string.IsNullOrEmpty(result.msg))
                    {
                        // success path - show a simple message
                        PopupService.Instance.ShowSuccess("Success !", result.msg!);
                    }
                }
                else if (!string.IsNullOrEmpty(result.error))
                {
                    // A default title is used when the service gives none. A refusal with no error
                    // text shows nothing.
                    PopupService.Instance.ShowError(result.title ?? "Authorization !", result.error);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service is reported, and all authorisation fields keep
                // their previous values.
                PopupService.Instance.ShowError("Error", $"Authorization failed: {ex.Message}");
            }
        }

        private void configureTracking()
        {
            var page = new DocId_Config(isPopupMode: true);
            // Subscribe to VM's RequestClose event (MVVM proper approach)
            if (page.DataContext is DocIdConfigViewModel vm)
            {
                vm.RequestClose += (s, e) => closePopupOverlay();
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void configureVchCaption()
        {
            var page = new Config_VchMastCaptions(isPopupMode: true);
            // Subscribe to VM's RequestClose event (MVVM proper approach)
            if (page.DataContext is Config_VchMastCaptionsViewModel vm)
            {
                vm.RequestClose += (s, e) => closePopupOverlay();
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Seeds the HDD binding popup, at non-company level, with the held serial number, message
        /// and list flag. A saved result replaces them, with the default message substituted for
        /// null, and saveSettings persists them later.
        /// </summary>
        private void configureBindHDD()
        {
            var page = new FrmConfigHDDBinding(compLevel: false, isPopupMode: true);
            // Set initial values for the HDD binding view model
            if (page.DataContext is FrmConfigHDDBindingViewModel hddVm)
            {
                hddVm.HardDiskSerialNo = _hardDiskSerialNo;
                hddVm.ErrorMessage = _hddErrorMessage;
                hddVm.DisplayCompanyInList = _displayCompanyInList;
                // Subscribe to VM's RequestClose event (MVVM proper approach)
                hddVm.RequestClose += (s, result) =>
                {
                    if (result.IsSaved)
                    {
                        _hardDiskSerialNo = result.HardDiskSerialNo ?? "";
                        _hddErrorMessage = result.ErrorMessage ?? "Can't Login with current Hard Disk";
                        _displayCompanyInList = result.DisplayCompanyInList;
                    }
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void configurePaymentQR()
        {
            // Here the view model is built first and passed to the page, so the subscription does
            // not depend on the page's DataContext.
            var vm = new frmGetTextViewModel(true);
            var page = new frmGetText(vm);
            // Subscribe to VM's RequestClose event (MVVM proper approach)
            vm.RequestClose += (s, result) => closePopupOverlay();
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void configureEventNotification()
        {
            var page = new Config_EventNoti(isPopupMode: true);
            // Subscribe to VM's RequestClose event (MVVM proper approach)
            if (page.DataContext is Config_EventNotiViewModel vm)
            {
                vm.RequestClose += (s, e) => closePopupOverlay();
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// The overlay is marked closed first, then the page reference is dropped. Every popup's
        /// close handler ends here.
        /// </summary>
        private void closePopupOverlay()
        {
            IsPopupOverlayOpen = false;
            CurrentPopupPage = null;
        }
        
        /// <summary>
        /// Public method to close the popup overlay (called from View code-behind for keyboard events)
        /// </summary>
        public void ClosePopup()
        {
            closePopupOverlay();
        }

        /// <summary>
        /// Validates, marks the form busy, starts a 10-second progress run, then queues the write
        /// on the dispatcher at Background priority. Because Background is below render priority in
        /// WPF, the busy state and the progress bar can draw before the blocking save runs on the
        /// UI thread.
        /// </summary>
        private void saveSettings()
        {
            if (_processing) return;
            _processing = true;
            
            
            // Each failed check shows an error, clears _processing and returns before IsSaving or
            // the progress bar are touched.
            if (LinkGoogleDrive == "Y" && CommonFunctions.BlankStr(Email))
            {
                PopupService.Instance.ShowError("Invalid Gmail ID !", "Specify a Valid Gmail ID.");
                _processing = false;
                return;
            }

            // Blocks only when the ID differs from a previously stored one and no token is held.
            // Example: a token loaded at start sets m_Authorised, so editing the ID afterwards is
            // not blocked here.
            if (LinkGoogleDrive == "Y" && !m_Authorised && m_EmailIDChanged)
            {
                PopupService.Instance.ShowError("Authorization !", "Please Authorise the Gmail ID to upload Images/Documents to Google Drive.");
                _processing = false;
                return;
            }

            // The serial number lives in a private field filled only by LoadData or the HDD popup,
            // so an enabled toggle with no configured serial stops the save.
            if (BindDataWithHDD == "Y" && CommonFunctions.BlankStr(_hardDiskSerialNo))
            {
                PopupService.Instance.ShowError("Hard Disk Binding !", "Bind Data with HDD is enabled but no Hard Disk Serial No. is specified. Please configure the Hard Disk Serial No. or turn off the toggle.");
                _processing = false;
                return;
            }

            IsSaving = true;
            
            // Start progress bar with explicit duration
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));

                // The lambda is queued, so saveSettings returns immediately. _processing stays
                // true until the lambda's finally block runs.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => 
                    {      
            try
            {
                // Update CompSettings with current values
                CompSettings.MaintainCheckList = AuditTrail == "Y";
                CompSettings.MaintainDetailedCheckList = DetailedAuditTrail == "Y";
                // Example: AuditTrail "N" with UserDetailsInMastVch "Y" stores false, so user
                // details are never saved as on without the audit trail.
                CompSettings.ShowCheckListDet = AuditTrail == "Y" && UserDetailsInMastVch == "Y";
                CompSettings.EnableDocsInGoogleDrive = LinkGoogleDrive == "Y";
                CompSettings.EnablePaymentQRCode = EnablePaymentQRCode == "Y";
                CompSettings.EnableUserLog = UserActivityLog == "Y";
                CompSettings.GmailIDForSavingInGoogleDrive = Email ?? "";
                // Written alongside the ID, so the stored token is either the loaded one or the
                // one returned by the last authorisation in this form.
                CompSettings.RefreshAccessTokenForGoogleDrive = m_RefreshAccessToken ?? "";
                CompSettings.ShowOriginalAsDuplicateCopy = DuplicateCopyOnReprint == "Y";
                CompSettings.EnableHardDiskBinding = BindDataWithHDD == "Y";
                CompSettings.EnableEndOfList = ShowEndOfList == "Y";
                CompSettings.DigitalSignature = DigitalSignature == "Y";
                CompSettings.MaintainUserAndSignImage = MaintainImageSignature == "Y";
                
                // If not maintaining user & signature images, disable all image properties
                if (MaintainImageSignature != "Y")
                {
                    // Turning off user and signature images also turns off each dependent image
                    // flag. Turning it on leaves those flags as they were.
                    CompSettings.EnableUserImage = false;
                    CompSettings.EnableUserImageSaving = false;
                    CompSettings.EnableSignImage = false;
                    CompSettings.EnableSignImageSaving = false;
                }

                // Save Digital Signature config
                CompSettings.DSCName = _dscName ?? "";
                CompSettings.DSCPwd = _dscPwd ?? "";
                CompSettings.DSCSearchText = _dscSearchText ?? "";
                CompSettings.DSCSrNo = _dscSrNo ?? "";
                // A new OtherServices is created for each save and receives the same DSC values
                // with Providers.None.
                var otherSvc = new Controller.Helpers.OtherServices();
                
                otherSvc.SaveDigitalSignConfig(Providers.None, _dscName ?? "", _dscSrNo ?? "", _dscPwd ?? "", _dscSearchText ?? "");

                // Save Hard Disk Binding config
                CompSettings.HardDiskSrNo = _hardDiskSerialNo ?? "";
                CompSettings.InvalidHDDCompErrStr = _hddErrorMessage ?? "Can't Login with current Hard Disk";
                CompSettings.ShowInvalidHDDComp = _displayCompanyInList;

                // Save to database
                string msg = "";

                var companyService = new Controller.Services.CompanyService();
                // saveCompSettings fills msg on failure, and the warning shows it. On success,
                // RequestClose is raised only from the success popup's callback.
                if (companyService.saveCompSettings(ref msg))
                {
                    PopupService.Instance.ShowSuccess("Success", "Settings Saved Successfully", () =>
                    {
                        RequestClose?.Invoke();
                    });
                }
                else
                {
                    PopupService.Instance.ShowWarning("Error", $"Failed to save settings: {msg}");
                }
            }
            finally
            {
                // Runs after success, failure or an exception, so the form becomes usable again
                // and the progress run completes. An exception is not caught here and propagates
                // out of the dispatcher callback.
                _processing = false;
                IsSaving = false;
                CompleteProgressRequested?.Invoke();
            }

                    }));
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Callers pass property names explicitly, including computed ones such as
        /// ShowDetailedAuditTrail, so one setter can announce several properties.
        /// </summary>
        private void OnChanged([CallerMemberName] string? prop = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        #endregion

        #region IDataErrorInfo Implementation

        // Overall error
        public string? Error => null;

        // Indexer for field-specific validation
        public string? this[string columnName]
        {
            // Only Email and WebServerPort are validated. Any other column name yields null, which
            // means no error.
            get
            {
                string? result = null;
                switch (columnName)
                {
                    case nameof(Email):
                        result = validateEmail();
                        break;
                    case nameof(WebServerPort):
                        result = validateWebServerPort();
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Reads the backing fields, so validation sees the current Google Drive toggle. Example:
        /// with LinkGoogleDrive "Y", an empty ID gives the required message; "user@gmail" has no
        /// dot and fails; "a.b@" contains both characters and passes, since only their presence is
        /// checked.
        /// </summary>
        private string? validateEmail()
        {
            // If link to Google Drive is enabled, Gmail ID is required
            if (_linkGoogleDrive == "Y" && string.IsNullOrWhiteSpace(_email))
            {
                return "Specify a Valid Gmail ID";
            }
            
            // If email is provided, validate format
            if (string.IsNullOrWhiteSpace(_email))
                return null; // Email is optional
            
            if (!_email.Contains("@") || !_email.Contains("."))
            {
                return "Please enter a valid email address";
            }
            
            return null;
        }

        /// <summary>
        /// Empty or whitespace means no port is set. int.TryParse rejects text such as "80a"; "0"
        /// and "70000" parse but fail the range check; "8080" passes.
        /// </summary>
        private string? validateWebServerPort()
        {
            // Port is optional
            if (string.IsNullOrWhiteSpace(_webServerPort))
                return null;
            
            // Must be numeric
            if (!int.TryParse(_webServerPort, out int port))
            {
                return "Port must be a numeric value";
            }
            
            // Must be between 1 and 65535 (standard port range)
            if (port < 1 || port > 65535)
            {
                return "Port must be between 1 and 65535";
            }
            
            return null;
        }

        #endregion
    }
}
