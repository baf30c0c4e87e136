/*
 * Holds the display state of a GSTIN validation screen and turns its commands into input checks
 * and requests to a host. Most commands check input and then raise RequestValidation,
 * RequestReValidation, RequestFilingStatus, RequestClose or RequestBack, leaving the real
 * validation, navigation or closing to whoever handles those events. UpdateUIFromGSTINDetails maps
 * a GSTINDetDTO onto the string properties, using "NA" or empty text for missing data, and every
 * Status change recomputes StatusColor. An embedded popup is shown by setting CurrentPopupPage and
 * IsPopupOpen together. The service created in the constructor supplies financial years, the busy
 * message, the active-status check and the database updates.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public class frmGSTINDetViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created first in the constructor because initializeDefaults and initializeFinancialYears
        /// both call it during construction.
        /// </summary>
        private readonly GSTINValidationService _validationService;
        private GSTINDetDTO _gstinDetails;
        /// <summary>
        /// _curFY and _prevFY come from the service once, at construction. They feed the
        /// filing-table captions and are the argument passed with RequestFilingStatus.
        /// </summary>
        private string _curFY = "";
        private string _prevFY = "";
        private bool _usedForUtility;
        private bool _usedFromAccMaster;
        private bool _updateDetInAcc;
        private bool _updateFromDb;
        private bool _updatedInBWS;
        /// <summary>
        /// FilingMode and DealerType1 receive the values loaded from a GSTINDetDTO. FilingMode1 and
        /// DealerType are the copies set by updateAndBack.
        /// </summary>
        private int _filingMode;
        private int _filingMode1;
        private int _dealerType;
        private int _dealerType1;
        private bool _isPopupMode;
        private string _specifyGSTIN;
        private string _status;
        /// <summary>
        /// This starting value does not survive construction: initializeDefaults sets Status to
        /// empty, and UpdateStatusColor turns that into Red.
        /// </summary>
        private string _statusColor = "Black";
        private string _tradeName;
        private string _legalName;
        private string _state;
        private string _constitutionOfBusiness;
        private string _filingFreq;
        private string _taxpayerType;
        private string _stateJurisdiction;
        private string _addressPrincipalPlace;
        private string _addressLine2;
        private string _naturePrincipalPlace;
        private string _natureBusinessActivity;
        private string _registrationDt;
        private string _cancellationDt;
        private string _lastValidatedOn;
        private string _eInvoiceStatus;
        private string _stateJurisdictionCode;
        private string _centreJurisdictionCode;
        private string _centreJurisdiction;
        private string _validationMessage;
        private string _busyInfoMessage;
        private string _fillingStatus1Caption;
        private string _fillingStatus2Caption;
        private bool _isReValidateEnabled;
        private bool _isFilingStatusEnabled;
        private bool _isLoading;
        private bool _isPopupOpen;
        private object _currentPopupPage;

        // =====================================================================
        // Events
        // =====================================================================
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler OpenAdditionalDetailsRequested;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this with no
        /// argument. Derived properties such as ShowTopBar must be named explicitly.
        /// </summary>
        private void onPropertyChanged([CallerMemberName]string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public bool UsedForUtility
        {
            get { return _usedForUtility; }
            set { _usedForUtility = value; onPropertyChanged(); }
        }

        public bool IsPopupMode
        {
            get { return _isPopupMode; }
            // ShowTopBar is computed from IsPopupMode and has no setter, so its change is raised
            // here; otherwise bindings to it would keep the old value.
            set { _isPopupMode = value; onPropertyChanged(); onPropertyChanged(nameof(ShowTopBar)); }
        }

        public bool ShowTopBar
        {
            get { return !IsPopupMode; }
        }

        public bool UsedFromAccMaster
        {
            get { return _usedFromAccMaster; }
            set { _usedFromAccMaster = value; onPropertyChanged(); }
        }

        public bool UpdateDetInAcc
        {
            get { return _updateDetInAcc; }
            set { _updateDetInAcc = value; onPropertyChanged(); }
        }

        public GSTINDetDTO GSTINDetails
        {
            get { return _gstinDetails; }
            set { _gstinDetails = value; onPropertyChanged(); }
        }

        public int FilingMode
        {
            get { return _filingMode; }
            set { _filingMode = value; onPropertyChanged(); }
        }

        public int FilingMode1
        {
            get { return _filingMode1; }
            set { _filingMode1 = value; onPropertyChanged(); }
        }

        public int DealerType
        {
            get { return _dealerType; }
            set { _dealerType = value; onPropertyChanged(); }
        }

        public int DealerType1
        {
            get { return _dealerType1; }
            set { _dealerType1 = value; onPropertyChanged(); }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string SpecifyGSTIN
        {
            get { return _specifyGSTIN; }
            // Input is stored in upper case, so "abc" is kept as "ABC" for later checks and
            // events. Null stays null.
            set { _specifyGSTIN = value?.ToUpper(); onPropertyChanged(); }
        }

        public string Status
        {
            get { return _status; }
            // Every Status assignment recomputes StatusColor, so a StatusColor set directly only
            // lasts until the next Status change.
            set { _status = value; onPropertyChanged(); UpdateStatusColor(); }
        }

        public string StatusColor
        {
            get { return _statusColor; }
            set { _statusColor = value; onPropertyChanged(); }
        }

        public string TradeName
        {
            get { return _tradeName; }
            set { _tradeName = value; onPropertyChanged(); }
        }

        public string LegalName
        {
            get { return _legalName; }
            set { _legalName = value; onPropertyChanged(); }
        }

        public string State
        {
            get { return _state; }
            set { _state = value; onPropertyChanged(); }
        }

        public string ConstitutionOfBusiness
        {
            get { return _constitutionOfBusiness; }
            set { _constitutionOfBusiness = value; onPropertyChanged(); }
        }

        public string FilingFreq
        {
            get { return _filingFreq; }
            set { _filingFreq = value; onPropertyChanged(); }
        }

        public string TaxpayerType
        {
            get { return _taxpayerType; }
            set { _taxpayerType = value; onPropertyChanged(); }
        }

        public string StateJurisdiction
        {
            get { return _stateJurisdiction; }
            set { _stateJurisdiction = value; onPropertyChanged(); }
        }

        public string AddressPrincipalPlace
        {
            get { return _addressPrincipalPlace; }
            set { _addressPrincipalPlace = value; onPropertyChanged(); }
        }

        public string AddressLine2
        {
            get { return _addressLine2; }
            set { _addressLine2 = value; onPropertyChanged(); }
        }

        public string NaturePrincipalPlace
        {
            get { return _naturePrincipalPlace; }
            set { _naturePrincipalPlace = value; onPropertyChanged(); }
        }

        public string NatureBusinessActivity
        {
            get { return _natureBusinessActivity; }
            set { _natureBusinessActivity = value; onPropertyChanged(); }
        }

        public string RegistrationDt
        {
            get { return _registrationDt; }
            set { _registrationDt = value; onPropertyChanged(); }
        }

        public string CancellationDt
        {
            get { return _cancellationDt; }
            set { _cancellationDt = value; onPropertyChanged(); }
        }

        public string LastValidatedOn
        {
            get { return _lastValidatedOn; }
            set { _lastValidatedOn = value; onPropertyChanged(); }
        }

        public string EInvoiceStatus
        {
            get { return _eInvoiceStatus; }
            set { _eInvoiceStatus = value; onPropertyChanged(); }
        }

        public string StateJurisdictionCode
        {
            get { return _stateJurisdictionCode; }
            set { _stateJurisdictionCode = value; onPropertyChanged(); }
        }

        public string CentreJurisdictionCode
        {
            get { return _centreJurisdictionCode; }
            set { _centreJurisdictionCode = value; onPropertyChanged(); }
        }

        public string CentreJurisdiction
        {
            get { return _centreJurisdiction; }
            set { _centreJurisdiction = value; onPropertyChanged(); }
        }

        public string ValidationMessage
        {
            get { return _validationMessage; }
            set { _validationMessage = value; onPropertyChanged(); }
        }

        public string BusyInfoMessage
        {
            get { return _busyInfoMessage; }
            set { _busyInfoMessage = value; onPropertyChanged(); }
        }

        public string FillingStatus1Caption
        {
            get { return _fillingStatus1Caption; }
            set { _fillingStatus1Caption = value; onPropertyChanged(); }
        }

        public string FillingStatus2Caption
        {
            get { return _fillingStatus2Caption; }
            set { _fillingStatus2Caption = value; onPropertyChanged(); }
        }

        public bool IsReValidateEnabled
        {
            get { return _isReValidateEnabled; }
            set { _isReValidateEnabled = value; onPropertyChanged(); }
        }

        public bool IsFilingStatusEnabled
        {
            get { return _isFilingStatusEnabled; }
            set { _isFilingStatusEnabled = value; onPropertyChanged(); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value; onPropertyChanged(); }
        }

        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            set { _isPopupOpen = value; onPropertyChanged(); }
        }

        public object CurrentPopupPage
        {
            get { return _currentPopupPage; }
            set { _currentPopupPage = value; onPropertyChanged(); }
        }

        /// <summary>
        /// The page is assigned before IsPopupOpen turns true, so anything reacting to the open
        /// flag already sees the new page.
        /// </summary>
        public void OpenPopup(object page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        public void ClosePopup()
        {
            // Reverse of OpenPopup: the popup is closed before its page is cleared.
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        public System.Windows.Input.ICommand ValidateCommand { get; set; }
        public bool ShowValidateButton
        {
            // Evaluated on each read. validate checks the same gate again, so the command does
            // nothing while the feature is off even if it is invoked some other way.
            get { return FeatureGate.IsEnabled("BMG_GSTIN_VALIDATION_SEARCH"); }
        }
        public System.Windows.Input.ICommand ViewAdditionalDetailsCommand { get; set; }
        public System.Windows.Input.ICommand FillingStatus1Command { get; set; }
        public System.Windows.Input.ICommand FillingStatus2Command { get; set; }
        public System.Windows.Input.ICommand GSTINOnPortalCommand { get; set; }
        public System.Windows.Input.ICommand ReValidateGSTINCommand { get; set; }
        public System.Windows.Input.ICommand UpdateAndBackCommand { get; set; }

        /// <summary>
        /// Apart from RequestFilingStatus, which passes a financial year, these events carry no
        /// data. Anything a handler needs has to come from this object's properties.
        /// </summary>
        public event Action RequestValidation;
        public event Action RequestReValidation;
        public event Action<string> RequestFilingStatus;
        public event EventHandler RequestClose;
        public event Action RequestBack;
        public event Action RequestCloseWithoutData;

        /// <summary>
        /// Raises the same RequestClose as updateAndBack, but without the active-GSTIN check or the
        /// copying of filing mode and dealer type.
        /// </summary>
        public void RaiseRequestClose()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseRequestCloseWithoutData()
        {
            RequestCloseWithoutData?.Invoke();
        }

        public bool HasCloseWithoutDataSubscribers()
        {
            // True only while at least one handler is attached to RequestCloseWithoutData.
            return RequestCloseWithoutData != null;
        }

        /// <summary>
        /// Order matters here. The service must exist before initializeDefaults reads its busy
        /// message, and the commands are created only after every property holds its default.
        /// </summary>
        public frmGSTINDetViewModel()
        {
            _validationService = new GSTINValidationService();
            // Single top-bar entry. Its back button runs backCmdExecute, which may write filing
            // mode and dealer type to the database before raising RequestBack.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "GSTIN Validation",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            initializeDefaults();
            initializeFinancialYears();

            ValidateCommand = new RelayCommand(validate);
            ViewAdditionalDetailsCommand = new RelayCommand(viewAdditionalDetails);
            FillingStatus1Command = new RelayCommand(fillingStatus1);
            FillingStatus2Command = new RelayCommand(fillingStatus2);
            GSTINOnPortalCommand = new RelayCommand(gstinOnPortal);
            ReValidateGSTINCommand = new RelayCommand(reValidateGSTIN);
            UpdateAndBackCommand = new RelayCommand(updateAndBack);
        }

        private void initializeDefaults()
        {
            SpecifyGSTIN = "";
            Status = "";
            TradeName = "";
            LegalName = "";
            State = "";
            ConstitutionOfBusiness = "";
            FilingFreq = "";
            TaxpayerType = "";
            StateJurisdiction = "";
            AddressPrincipalPlace = "";
            AddressLine2 = "";
            NaturePrincipalPlace = "";
            NatureBusinessActivity = "";
            RegistrationDt = "";
            CancellationDt = "";
            LastValidatedOn = "";
            EInvoiceStatus = "";
            StateJurisdictionCode = "";
            CentreJurisdictionCode = "";
            CentreJurisdiction = "";
            ValidationMessage = "";
            // The only default not taken from a literal: the busy message comes from the service.
            BusyInfoMessage = _validationService.GetGSTINValidationServiceMessage();
            IsReValidateEnabled = false;
            IsFilingStatusEnabled = false;
        }

        private void initializeFinancialYears()
        {
            var (currentFY, previousFY) = _validationService.GetFinancialYears();
            _curFY = currentFY;
            _prevFY = previousFY;
            // With a current year of X the caption reads "Show Filing Table ( X )". The spaces
            // inside the parentheses are part of the text.
            FillingStatus1Caption = "Show Filing Table ( " + _curFY + " )";
            FillingStatus2Caption = "Show Filing Table ( " + _prevFY + " )";
        }

        private void validate(object obj)
        {
            if (!FeatureGate.IsEnabled("BMG_GSTIN_VALIDATION_SEARCH")) return;
            // Whitespace counts as blank, so "  " is rejected with a popup and no event is raised.
            if (string.IsNullOrWhiteSpace(SpecifyGSTIN))
            {
                PopupService.Instance.FieldInvalidMsg("GSTIN can not be blank.", "Data Invalid!!");
                return;
            }
            RequestValidation?.Invoke();
        }

        private void reValidateGSTIN(object obj)
        {
            // Same blank check as validate but without the feature gate, so re-validation stays
            // available when search is switched off.
            if (string.IsNullOrWhiteSpace(SpecifyGSTIN))
            {
                PopupService.Instance.FieldInvalidMsg("GSTIN can not be blank.", "Data Invalid!!");
                return;
            }
            RequestReValidation?.Invoke();
        }

        private void viewAdditionalDetails(object obj)
        {
            try
            {
                // Prefers the GSTIN of the loaded details, then the typed one. The ?? operator
                // falls through only on null, so a details object whose GSTIN is an empty string
                // produces the "validate first" message even when SpecifyGSTIN is filled.
                string gstin = _gstinDetails?.GSTIN ?? SpecifyGSTIN ?? "";
                if (string.IsNullOrWhiteSpace(gstin))
                {
                    PopupService.Instance.ShowInfo("Additional Details", "Please validate a GSTIN first.");
                    return;
                }

                // The additional-details page is hosted in this screen's own popup. Its
                // CloseRequested is wired to ClosePopup, which hides that popup rather than
                // closing a window.
                var popup = new frmGSTINAddDet();
                popup.GSTIN = gstin;
                popup.CloseRequested += () => { ClosePopup(); };
                OpenPopup(popup);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error: " + ex.Message);
            }
        }

        private void fillingStatus1(object obj)
        {
            RequestFilingStatus?.Invoke(_curFY);
        }

        private void fillingStatus2(object obj)
        {
            RequestFilingStatus?.Invoke(_prevFY);
        }

       private void gstinOnPortal(object obj)
        {
            try
            {
                string gstin = _gstinDetails?.GSTIN ?? SpecifyGSTIN ?? "";
                string msg = "";
                if (!string.IsNullOrWhiteSpace(gstin))
                    msg = "GSTIN has been copied to clipboard. You will now be routed to GSTIN portal. Please make sure that the machine is connected to Internet.";
                else
                    msg = "You will now be routed to GSTIN portal. Please make sure that the machine is connected to Internet.";

                // Only a result of 1 starts the portal search; any other result returns without
                // action. An empty GSTIN is still passed on, and its message leaves out the
                // clipboard sentence.
                int result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Information, "Search on GSTIN portal !!", msg, "OK", "Cancel");
                if (result == 1)
                {
                    _validationService.SearchGSTINOnPortal(gstin);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error: " + ex.Message);
            }
        }

        private void updateAndBack(object obj)
        {
            try
            {
                // Without loaded details, nothing is checked or copied and the screen closes
                // straight away.
                if (_gstinDetails != null)
                {
                    string Info;
                    // The check is made against today's date. When it fails, Info is placed after
                    // "GSTIN of party has been " in the warning, and answering No returns without
                    // copying values or closing.
                    if (!_validationService.Check4ActiveGSTIN(_gstinDetails.GSTIN, true, DateTime.Today, out Info))
                    {
                        if (!PopupService.Instance.AskYesNo("GSTIN of party has been " + Info + ". Do you want to continue?",
                            "GSTIN Status Warning"))
                        {
                            return;
                        }
                    }
                    // The copies run in opposite directions: FilingMode1 takes FilingMode, while
                    // DealerType takes DealerType1. Both sources are the values written by
                    // UpdateUIFromGSTINDetails.
                    FilingMode1 = FilingMode;
                    DealerType = DealerType1;
                }
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error: " + ex.Message);
            }
        }

        private void backCmdExecute(object obj)
        {
            try
            {
                // Database writes happen only in utility mode with loaded details. Otherwise this
                // only raises RequestBack.
                if (UsedForUtility && _gstinDetails != null)
                {
                    // Dealer type 2 forces filing mode 2 before saving, and the forced value also
                    // stays in FilingMode. Example: DealerType1 = 2 and FilingMode = 1 saves 2.
                    if (DealerType1 == 2) FilingMode = 2;
                    _validationService.UpdateFilingFreqInDbOfGSTIN(_gstinDetails.GSTIN, FilingMode, false);
                    _validationService.UpdateTypeOfDealerInAccMast(_gstinDetails.GSTIN, DealerType1);
                }
                // If either update throws, the error popup is shown and RequestBack is not raised,
                // so the host is never asked to go back.
                RequestBack?.Invoke();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error: " + ex.Message);
            }
        }

        private void UpdateUIFromGSTINDetails(GSTINDetDTO details, string infoMessage)
        {
            // A null DTO leaves every property unchanged.
            if (details == null) return;

            if (details.IsValid)
            {
                Status = details.Status;
                TradeName = details.TradeName;
                LegalName = details.LegalName;
                State = details.StateName;
                ConstitutionOfBusiness = details.ConstitutionOfBusiness;
                TaxpayerType = details.TaxpayerType;
                StateJurisdiction = details.StateJurisdiction;
                StateJurisdictionCode = details.StateJurisdictionCode;
                CentreJurisdiction = details.CentreJurisdiction;
                CentreJurisdictionCode = details.CentreJurisdictionCode;
                EInvoiceStatus = details.EInvoiceStatus;
                NaturePrincipalPlace = details.NatureOfBusiness;
                NatureBusinessActivity = details.NatureOfBusinessActivity;
                AddressPrincipalPlace = details.Address1;
                AddressLine2 = details.Address2;
                // DateTime.MinValue marks a missing date. A missing registration or last-validated
                // date shows "NA", while a missing cancellation date shows empty text.
                RegistrationDt = details.RegistrationDate != DateTime.MinValue ? CommonFnc.formatDate(details.RegistrationDate, true) : "NA";
                CancellationDt = details.CxDt != DateTime.MinValue ? CommonFnc.formatDate(details.CxDt, true) : "";
                LastValidatedOn = details.LastValidatedOn != DateTime.MinValue ? CommonFnc.formatDate(details.LastValidatedOn, true) : "NA";
                FilingMode = details.FilingMode;
                DealerType1 = details.DealerType;
                // FilingMode 1 shows Monthly, 2 shows Quarterly and any other value shows Not
                // Known. The raw number stays in FilingMode.
                if (details.FilingMode == 1)
                    FilingFreq = "Monthly";
                else if (details.FilingMode == 2)
                    FilingFreq = "Quarterly";
                else
                    FilingFreq = "Not Known";

                // Message priority: a non-blank infoMessage wins, then a case-insensitive
                // "Inactive" status gets the portal hint, and otherwise the message is cleared.
                if (!string.IsNullOrWhiteSpace(infoMessage))
                {
                    ValidationMessage = infoMessage;
                }
                else if (string.Equals(details.Status, "Inactive", StringComparison.OrdinalIgnoreCase))
                {
                    ValidationMessage = "GSTIN details could not be validated. Kindly check on Govt. GSTIN Portal.";
                }
                else
                {
                    ValidationMessage = "";
                }
            }
            else
            {
                // Status becomes "Invalid", which UpdateStatusColor turns red. Properties not set
                // in this branch, such as addresses, jurisdictions, e-invoice status, FilingMode
                // and DealerType1, keep their previous values.
                Status = "Invalid";
                TradeName = "NA";
                LegalName = "NA";
                State = "NA";
                ConstitutionOfBusiness = "NA";
                TaxpayerType = "NA";
                RegistrationDt = "NA";
                CancellationDt = "NA";
                // The last-validated date is still shown when present, even for an invalid GSTIN.
                LastValidatedOn = details.LastValidatedOn != DateTime.MinValue ? CommonFnc.formatDate(details.LastValidatedOn, true) : "NA";
                FilingFreq = "NA";
                ValidationMessage = "GSTIN details could not be validated. Kindly check on Govt. GSTIN Portal.";
            }
        }

        private void UpdateStatusColor()
        {
            // Only "Active", in any letter case, gets the colour #2F4F2F. Empty, "Invalid",
            // "Inactive" and any other status become Red.
            if (string.Equals(Status, "Active", StringComparison.OrdinalIgnoreCase))
                StatusColor = "#2F4F2F"; 
            else
                StatusColor = "Red";
        }
    }
}
