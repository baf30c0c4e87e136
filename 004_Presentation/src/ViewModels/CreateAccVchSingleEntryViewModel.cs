/*
 * Drives the single-entry account voucher editor. Header fields such as series, date, type, GST
 * nature, payment mode and PDC date are bindable properties whose setters start dependent work.
 * Choosing a series reloads numbering and per-series config. Changing the date or series can
 * regenerate the automatic voucher number. Changing the payment mode refreshes cash status and
 * clears bill references. Validation methods gate voucher-number and date entry through popups,
 * all combobox pages share one floating popup slot with an optional one-shot close callback, and
 * the _isLoadingData and _isSaving flags stop these cascades during programmatic loads and saves.
 */
using Controller.Constants;
using Controller.Services;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Registry;
using Domain.Enums;
using Domain.Users;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for CreateAccVchSingleEntry page
    /// </summary>
    public partial class CreateAccVchSingleEntryViewModel : INotifyPropertyChanged, Presentation.Services.IKeyHandler
    {
        #region Private Fields
        private short _vchType;
        /// <summary>
        /// Compared against VchProcess.CreateVoucher and VchProcess.ModifyVoucher throughout to
        /// choose numbering, validation and entitlement behaviour. Being readonly, it stays fixed
        /// for the life of the view model.
        /// </summary>
        private readonly int _inputMode;
        /// <summary>
        /// A value of zero or less is treated as an unsaved voucher, for example by
        /// canPrintCurrentVoucher. In modify mode it is passed as the voucher to exclude when
        /// checking duplicates and the last voucher in a series.
        /// </summary>
        private long _vchCode;
        private int _loadedStamp = 0;
        private Controller.Services.InvoiceService _invoiceService;
        private AccountService _accountService;
        private VchConfigService _vchConfigService;
        private SubLedgerService _subLedgerService;
        /// <summary>
        /// NumberingType 1 is treated as automatic, 2 as editable, and any other value clears the
        /// number. When this is null, validateVchNo passes and applyVchNumberingLogic does nothing.
        /// </summary>
        private VoucherNumberingDTO _vchNumbering;
        private WarningAlarmDTO _warningAlarms;
        /// <summary>
        /// Set only while a vch-no popup is on screen, so a LostFocus-driven call to validateVchNo
        /// during that popup returns true at once.
        /// </summary>
        private bool _vchNoValidationInProgress;
        /// <summary>
        /// While true, updateAutoVchNoOnSeriesChange does nothing, so a series assignment during
        /// save does not renumber the voucher.
        /// </summary>
        private bool _isSaving;
        /// <summary>
        /// Holds the structured automatic number, while InvoiceNumber holds its formatted text.
        /// Both are regenerated together and restored together from _originalAutoVchNo and
        /// _originalVchNo.
        /// </summary>
        private long _autoVchNo;
        private int _vchSeriesCode;
        private bool _externalVoucher = false;
        private ExternalDataDTO _externalData;
        private bool _cancelledVoucher = false;
        /// <summary>
        /// Together with _originalAutoVchNo and _originalVchSeriesCode, this snapshot lets modify
        /// mode put back the loaded voucher number when the date or series returns to its loaded
        /// value.
        /// </summary>
        private DateTime _originalDate;
        private long _originalAutoVchNo;
        private long _originalVchSeriesCode;
        // Track if temp vch no is read-only
        private bool _isTempVchNoReadOnly;
        private short _itcClaimedStatus = 0;
        private short _oldGSTRectype = 0;
        private string _seriesName;
        private string _invoiceNumber;
        private string _gstNature;
        private string _narration;
        private DateTime? _pdcDate;
        private string _paymentMode;
        private bool _ocrNonCashMode;
        /// <summary>
        /// One-shot flag. It is raised after a frozen-balance error so the next check is swallowed,
        /// and it is cleared by that check or by any real PaymentMode change.
        /// </summary>
        private bool _suppressNextAccBalPopupForPaymentMode;
        /// <summary>
        /// Feeds ShowInstrumentColumns; a cash payment mode hides the instrument number and date
        /// columns.
        /// </summary>
        private bool _isPaymentModeCash;
        private string _modifyRemarks;
        private string _currentRowAccountBalance;
        private string _paymentModeCurBal;
        private double _totalAmount;
        private bool _isSeriesPopupOpen;
        private bool _isTypePopupOpen;
        private bool _isGSTNaturePopupOpen;
        private bool _isPDCDatePopupOpen;
        private bool _isPaymentModePopupOpen;
        private bool _isPopupOpen;
        private bool _isWidePopup;
        /// <summary>
        /// One-shot close callback for the shared popup. ClosePopup takes it and clears it, and
        /// each OpenPopup overload replaces it.
        /// </summary>
        private Action _onPopupClosed;
        private Page _currentPopupPage;
        private string _popupTitle;
        private bool _showType;
        private bool _showGSTNature;
        private bool _showPDCDate;
        private bool _gstInfoCompleted;
        private bool _gstAdjustmentTobeUpdated;
        /// <summary>
        /// When set, loadVchNumConfig returns at once, so series changes leave numbering, config
        /// and image untouched.
        /// </summary>
        private readonly bool _isPrevFyView;
        private readonly int _prevFyYear;
        private bool _isVoucherImageInDb;
        private Controller.Interfaces.ITDSRepository _tdsRepo;
        private List<TDSInfoDTO> _savedTDSDets;
        private bool _tdsApplicableForSave;
        private FrmBBdetails _bbDetailsPage;
        private Presentation.Views.Reports.frmRepOptionsPage _eInvOptionsPage;
        private double _pendingAmtToUpdate;
        private SubLedgerDet _subLedgerDetPage;
        private OptionalFields _optionalFieldsPage;
        private bool _keyPressed;
        private long _pendingVchCode;
        private bool _loadDataFromCSMobileApp;
        private bool _saveDisabled;
        private bool _isReconciled;
        private bool _isLoadingDataBacking;
        private long _savePerfLastMs;
        private const string ACC_LOG_DIR = "C:\\SyteRia\\BusyTimeLogs\\SyteRiaLogs";
        private const string ACC_LOG_PATH = "C:\\SyteRia\\BusyTimeLogs\\SyteRiaLogs\\AccVchSaveTiming.log";
        private ControlMastersInVchDTO _saveScopeControlMasters;
        private bool _saveScopeControlMastersFetched;
        private bool _isUserDetailsVisible;
        #endregion
        #region Properties

        /// <summary>
        /// Type of voucher
        /// </summary>
        public short VchType => _vchType;

        /// <summary>
        /// Voucher Series Code (Numeric DB Primary Key Link)
        /// </summary>
        public int VchSeriesCode
        {
            get => _vchSeriesCode;
            // Only stores and notifies. loadVchNumConfig sets this itself after resolving a series
            // name, so assigning it directly does not reload numbering.
            set => SetField(ref _vchSeriesCode, value);
        }

        /// <summary>
        /// Object History for the voucher currently in this single-entry editor.
        /// Reports its own type, series and the voucher's own date with an empty
        /// reference — the user picks a vch no in the dialog.
        /// </summary>
        public void showObjectHistory()
        {
            // The reference argument is empty so the dialog lets the user pick a voucher number. A
            // null Date falls back to the current time.
            Presentation.Services.ObjectHistoryLauncher.ShowForVoucher(
                _vchCode, _vchType, _vchSeriesCode, "",
                Date ?? DateTime.Now);
        }

        /// <summary>
        /// Central gate: may this voucher be printed / emailed / SMSed? Unapproved
        /// vouchers are blocked. An unsaved voucher or a missing service resolve
        /// to allowed.
        /// </summary>
        public bool canPrintCurrentVoucher(out string message)
        {
            message = null;
            try
            {
                // A new voucher has no approval state yet, so output is allowed before the first
                // save.
                if (_vchCode <= 0) return true; // unsaved new voucher

                // If no master-service repository is registered, the approval lookup cannot run
                // and the check allows output.
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                if (repo == null) return true;

                // The user name comes from the session profile once UserSession is initialized,
                // otherwise from GlobalVars.currUser. Either source falls back to an empty string.
                string userName = Domain.Users.Core.UserSession.isInitialized
                    ? (Domain.Users.Core.UserSession.userContext?.profile?.userName ?? "")
                    : (Controller.Constants.GlobalVars.currUser ?? "");

                // Only a definite non-approved state blocks print / email / SMS.
                var approvedV = repo.resolveVoucherApproval(_vchCode, _vchType, _vchSeriesCode, userName);
                // Item2 of the approval tuple decides the result: false blocks output and fills
                // message for the caller to show, true allows it.
                if (!approvedV.Item2)
                {
                    message = "This voucher is pending approval. Printing / Email / SMS is not allowed for unapproved vouchers.";
                    return false;
                }
                return true;
            }
            catch
            {
                // Any exception in resolving or querying the repository leaves message null and
                // returns true.
                return true; // fail-open: never block print because the lookup errored
            }
        }

        /// <summary>
        /// Whether the current voucher is cancelled.
        /// When true, grid fields are disabled and header fields show error color.
        /// </summary>
        public bool IsCancelledVoucher
        {
            get => _cancelledVoucher;
            private set
            {
                // Only IsCancelledVoucher is raised here. IsGridEnabled and ShowCancelledLabel
                // compute their values from it each time they are read.
                _cancelledVoucher = value;
                OnPropertyChanged(nameof(IsCancelledVoucher));
            }
        }

        /// <summary>
        /// Inverse of IsCancelledVoucher — used to toggle IsEnabled on grid TextBoxes.
        /// </summary>
        public bool IsGridEnabled => !IsCancelledVoucher;

        /// <summary>
        /// Whether to show the "CANCELLED" label.
        /// </summary>
        public bool ShowCancelledLabel => IsCancelledVoucher;

        /// <summary>
        /// Original voucher date at load time (used to detect date changes for auto vch no)
        /// </summary>
        public DateTime OriginalDate => _originalDate;

        /// <summary>
        /// Show the "▼ Select account" hint only when the voucher is in OCR
        /// non-cash mode and PaymentMode is blank.
        /// </summary>
        public bool ShowSelectAccountHint =>
            _ocrNonCashMode && string.IsNullOrWhiteSpace(PaymentMode);

        /// <summary>
        /// Selected Series value
        /// </summary>
        public string SeriesName
        {
            get => _seriesName;
            set
            {
                // SetField returns true only when the value actually changes, so assigning the
                // same series name again does not reload the numbering configuration.
                if (SetField(ref _seriesName, value))
                {
                    loadVchNumConfig(value);
                }
            }
        }

        /// <summary>
        /// Invoice Number
        /// </summary>
        public string InvoiceNumber
        {
            get => _invoiceNumber;
            set => SetField(ref _invoiceNumber, value);
        }

        /// <summary>
        /// Date
        /// </summary>
        public DateTime? Date
        {
            get => _date;
            set
            {
                // SelectedDate wraps Date, so it is re-notified for its bindings. After that, the
                // automatic number may be regenerated for the new period.
                if (SetField(ref _date, value))
                {
                    OnPropertyChanged(nameof(SelectedDate));
                    updateAutoVchNoOnDateChange();
                }
            }
        }

        /// <summary>
        /// Type
        /// </summary>
        public string Type
        {
            get => _type;
            set
            {
                // SelectedType is re-notified for the combobox binding, then updateVisibility
                // recomputes which header fields show for the new type.
                if (SetField(ref _type, value))
                {
                    OnPropertyChanged(nameof(SelectedType));
                    updateVisibility();
                }
            }
        }

        /// <summary>
        /// GST Nature
        /// </summary>
        public string GSTNature
        {
            get => _gstNature;
            set
            {
                if (SetField(ref _gstNature, value))
                {
                    OnPropertyChanged(nameof(SelectedGSTNature));
                }
            }
        }

        /// <summary>
        /// Narration
        /// </summary>
        public string Narration
        {
            get => _narration;
            set => SetField(ref _narration, value);
        }

        /// <summary>
        /// Payment Mode
        /// </summary>
        public string PaymentMode
        {
            get => _paymentMode;
            set
            {
                // Everything that depends on the payment account is reset here: cash status, the
                // select-account hint, bill references collected for the old account, and the
                // one-shot balance-popup suppression.
                if (SetField(ref _paymentMode, value))
                {
                    // Update cash status when payment mode changes
                    updatePaymentModeCashStatus();
                    // Re-evaluate the "▼ Select account" hint.
                    OnPropertyChanged(nameof(ShowSelectAccountHint));
                    _paymentModeBillRefs.Clear();
                    _suppressNextAccBalPopupForPaymentMode = false;
                }
            }
        }

        /// <summary>
        /// Public re-run hook for the payment-mode account balance check.
        /// Standard re-entry guards are applied inside.
        /// </summary>
        public bool RunPaymentModeAccBalCheck(string typed)
            => runPaymentModeAccBalCheck(typed);

        /// <summary>
        /// Returns true only when the typed account's balance is frozen for the voucher date and an
        /// error popup was shown. Every guard before that returns false: freezing disabled, no
        /// date, blank text, unchanged mode, suppressed call or unknown account.
        /// </summary>
        private bool runPaymentModeAccBalCheck(string typed)
        {
            if (!Controller.Constants.CompSettings.DataFreezed4Account) return false;
            if (!Date.HasValue) return false;
            if (string.IsNullOrWhiteSpace(typed)) return false;
            // Re-typing the payment mode already held in _oldPaymentMode, compared
            // case-insensitively, skips the check so the same account is not flagged again.
            if (string.Equals(typed, _oldPaymentMode, StringComparison.OrdinalIgnoreCase)) return false;
            // The call right after an error popup is consumed here. This stops the popup from
            // firing twice when focus returns to the field.
            if (_suppressNextAccBalPopupForPaymentMode) { _suppressNextAccBalPopupForPaymentMode = false; return false; }
            int code = _invoiceService.getAccountCode(typed);
            // getAccountCode yields zero or less when the text does not resolve to an account, and
            // then there is nothing to check.
            if (code <= 0) return false;
            if (Controller.Services.FreezingService.IsAccountBalanceFrozen(code, Date.Value, out string err))
            {
                PopupService.Instance.ShowError("Invalid Data !", err);
                // Arms the one-shot suppression for the next call; the PaymentMode setter clears
                // it when the mode really changes.
                _suppressNextAccBalPopupForPaymentMode = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Modify Remarks
        /// </summary>
        public string ModifyRemarks
        {
            get => _modifyRemarks;
            set => SetField(ref _modifyRemarks, value);
        }

        /// <summary>
        /// Current Row Account Balance
        /// </summary>
        public string CurrentRowAccountBalance
        {
            get => _currentRowAccountBalance;
            set => SetField(ref _currentRowAccountBalance, value);
        }

        /// <summary>
        /// Payment Mode Account Balance
        /// </summary>
        public string PaymentModeCurBal
        {
            get => _paymentModeCurBal;
            set => SetField(ref _paymentModeCurBal, value);
        }

        /// <summary>
        /// PDC Date (Yellow Color - Optional Based on Config)
        /// </summary>
        public DateTime? PDCDate
        {
            get => _pdcDate;
            set
            {
                if (SetField(ref _pdcDate, value))
                {
                    OnPropertyChanged(nameof(SelectedPDCDate));
                }
            }
        }

        /// <summary>
        /// Checkbox to settle against a Post-Dated Cheque in the next Financial Year
        /// </summary>
        public bool NextYearPDCDate { get; set; }

        /// <summary>
        /// Collection of Account Entries
        /// </summary>
        public ObservableCollection<AccEntryViewModel> Entries { get; set; }

        /// <summary>
        /// Options for Series combobox
        /// </summary>
        public ObservableCollection<string> SeriesOptions { get; private set; }

        /// <summary>
        /// Options for Type combobox
        /// </summary>
        public ObservableCollection<string> TypeOptions { get; private set; }

        /// <summary>
        /// Options for GST Nature combobox
        /// </summary>
        public ObservableCollection<string> GSTNatureOptions { get; private set; }

        /// <summary>
        /// Options for Payment Mode combobox
        /// </summary>
        public ObservableCollection<string> PaymentModeOptions { get; private set; }

        /// <summary>
        /// Total Amount
        /// </summary>
        public double TotalAmount
        {
            get => _totalAmount;
            set => SetField(ref _totalAmount, value);
        }
        #endregion

        #region Header Field States (Combobox Popup)
        /// <summary>
        /// Series Combobox Popup State
        /// </summary>
        public bool IsSeriesPopupOpen
        {
            get => _isSeriesPopupOpen;
            set => SetField(ref _isSeriesPopupOpen, value);
        }

        /// <summary>
        /// Type Combobox Popup State
        /// </summary>
        public bool IsTypePopupOpen
        {
            get => _isTypePopupOpen;
            set => SetField(ref _isTypePopupOpen, value);
        }

        /// <summary>
        /// GST Nature Combobox Popup State
        /// </summary>
        public bool IsGSTNaturePopupOpen
        {
            get => _isGSTNaturePopupOpen;
            set => SetField(ref _isGSTNaturePopupOpen, value);
        }

        /// <summary>
        /// PDC Date Combobox Popup State
        /// </summary>
        public bool IsPDCDatePopupOpen
        {
            get => _isPDCDatePopupOpen;
            set => SetField(ref _isPDCDatePopupOpen, value);
        }

        /// <summary>
        /// Payment Mode Combobox Popup State
        /// </summary>
        public bool IsPaymentModePopupOpen
        {
            get => _isPaymentModePopupOpen;
            set => SetField(ref _isPaymentModePopupOpen, value);
        }

        /// <summary>
        /// True if any popup is open
        /// </summary>
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => SetField(ref _isPopupOpen, value);
        }

        /// <summary>
        /// When true, the floating popup renders wide instead of its narrow default.
        /// </summary>
        public bool IsWidePopup
        {
            get => _isWidePopup;
            set => SetField(ref _isWidePopup, value);
        }

        /// <summary>
        /// The floating overlay page
        /// </summary>
        public Page CurrentPopupPage
        {
            get => _currentPopupPage;
            set
            {
                // SetField's result is ignored, so PopupTitle is resynced from the page's Title on
                // every assignment. A null page clears the title.
                SetField(ref _currentPopupPage, value);
                // Auto-sync popup title from page when navigating to a combobox page
                PopupTitle = value?.Title;
            }
        }

        /// <summary>
        /// Title of current active popup
        /// </summary>
        public string PopupTitle
        {
            get => _popupTitle;
            set => SetField(ref _popupTitle, value);
        }

        /// <summary>
        /// Opens the floating combobox popup with the given page
        /// </summary>
        public void OpenPopup(Page page)
        {
            // Any callback left from an earlier OpenPopup(page, onClose) is dropped, so closing
            // this popup runs nothing.
            _onPopupClosed = null;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Opens the floating combobox popup with a callback invoked once when
        /// the popup closes (selection or Escape). Callback is invoked exactly
        /// once per OpenPopup call, or is discarded if OpenPopup is called again
        /// before the first popup closes.
        /// </summary>
        public void OpenPopup(Page page, Action onClose)
        {
            _onPopupClosed = onClose;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Closes the floating combobox popup
        /// </summary>
        public void ClosePopup()
        {
            // Resetting IsWidePopup here means each popup opens narrow unless the caller widens it
            // again after opening.
            IsPopupOpen = false;
            IsWidePopup = false;
            CurrentPopupPage = null;
            // The callback is copied and the field cleared before invoking it. A callback that
            // opens another popup therefore keeps its new callback instead of having it wiped.
            var callback = _onPopupClosed;
            _onPopupClosed = null;
            callback?.Invoke();
        }

        /// <summary>
        /// Opens the popup and blocks (via a nested DispatcherFrame) until it closes.
        /// Returns the value captured by getResult() at close-time.
        /// </summary>
        public TResult OpenPopupModal<TResult>(Page page, Func<TResult> getResult)
        {
            // Runs on the UI thread. The close callback captures getResult() and ends the nested
            // frame, so PushFrame returns only after ClosePopup runs. If the callback is never
            // invoked, default(TResult) is returned.
            TResult result = default;
            var frame = new System.Windows.Threading.DispatcherFrame();
            _onPopupClosed = () =>
            {
                result = getResult();
                frame.Continue = false;
            };
            CurrentPopupPage = page;
            IsPopupOpen = true;
            // Ensure the popup content is rendered before the nested message
            // loop starts.
            System.Windows.Threading.Dispatcher.CurrentDispatcher
                .Invoke(System.Windows.Threading.DispatcherPriority.Render,
                        new Action(() => { }));
            // Pumps messages in a nested loop so the popup stays interactive while this call waits
            // for frame.Continue to become false.
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            return result;
        }
        #endregion

        #region Visibility Controls
        /// <summary>
        /// Type Field Visibility
        /// </summary>
        public bool ShowType
        {
            get => _showType;
            set => SetField(ref _showType, value);
        }

        /// <summary>
        /// GST Nature Field Visibility
        /// </summary>
        public bool ShowGSTNature
        {
            get => _showGSTNature;
            set => SetField(ref _showGSTNature, value);
        }

        /// <summary>
        /// PDC Date Field Visibility
        /// </summary>
        public bool ShowPDCDate
        {
            get => _showPDCDate;
            set => SetField(ref _showPDCDate, value);
        }

        /// <summary>
        /// InstNo column + InstDate column visible only when
        /// MaintainBankInstrumentDet=true AND current VchConfig.MaintainInstrumentDetails=true
        /// AND PaymentMode is not cash.
        /// </summary>
        public bool ShowInstrumentColumns =>
            Controller.Constants.CompSettings.MaintainBankInstrumentDet &&
            (_vchConfig?.MaintainInstrumentDetails ?? false) &&
            !_isPaymentModeCash;

        /// <summary>
        /// ShortNarr column hidden when SkipShortNarration is set in VchConfig.
        /// </summary>
        public bool ShowShortNarrationColumn =>
            !(_vchConfig?.SkipShortNarration ?? false);
        #endregion

        #region Helper Properties for XAML Bindings
        /// <summary>
        /// Selected Date property with default value for XAML binding (DATEPICKER)
        /// </summary>
        public DateTime? SelectedDate
        {
            get => Date;
            set => Date = value;
        }

        /// <summary>
        /// Selected PDC Date property with default value for XAML binding (DATEPICKER)
        /// </summary>
        public DateTime? SelectedPDCDate
        {
            get => PDCDate;
            set => PDCDate = value;
        }

        /// <summary>
        /// Selected Type property for XAML binding (COMBOBOX)
        /// </summary>
        public string SelectedType
        {
            get => Type;
            set => Type = value;
        }

        /// <summary>
        /// Selected GST Nature property for XAML binding (COMBOBOX)
        /// </summary>
        public string SelectedGSTNature
        {
            get => GSTNature;
            set => GSTNature = value;
        }

        /// <summary>
        /// Vch Number Enabled/Editable based on numbering type
        /// </summary>
        public bool IsVchNumberEnabled => _vchNumbering?.NumberingType == 2 && !_isTempVchNoReadOnly;

        /// <summary>
        /// Vch Number Visible
        /// </summary>
        public bool IsVchNumberVisible => true;
        #endregion

        #region Validation

        /// <summary>
        /// Validates Temporary Manual/Auto vch no
        /// </summary>
        public bool validateVchNo()
        {
            // Guard against re-entry from LostFocus triggered by a popup that steals focus
            // during its own display (e.g. the duplicate-vch-no warning popup).
            if (_vchNoValidationInProgress) return true;
            // Validate VchNo
            if (_vchNumbering == null || _vchNumbering.NumberingType == 3)
                return true;

            // The service reports IsValid for blank or duplicate numbers that must be rejected,
            // and ShowWarning for numbers the user may confirm. Both cases share ErrorMessage as
            // the popup text.
            var _dup = _invoiceService.checkForBlankDuplicateVchNo(
                _vchNumbering, _vchSeriesCode, _vchCode, InvoiceNumber, _inputMode, _vchType);
            if (!_dup.IsValid)
            {
                // The flag stays set only for the duration of the modal message, so focus changes
                // it causes cannot start a second validation.
                _vchNoValidationInProgress = true;
                PopupService.Instance.FieldInvalidMsg(_dup.ErrorMessage, "Invalid Data !!");
                _vchNoValidationInProgress = false;
                return false;
            }
            // A warning is not fatal. Answering Yes lets the number through, and No rejects it.
            if (_dup.ShowWarning)
            {
                _vchNoValidationInProgress = true;
                bool proceed = PopupService.Instance.AskYesNo(_dup.ErrorMessage, "Invalid Data !!");
                _vchNoValidationInProgress = false;
                if (!proceed) return false;
            }
            return true;
        }


        /// <summary>
        /// Checks whether a back date is allowed for the current voucher type and series.
        /// </summary>
        public bool isBackDateEntryAllowed(DateTime vchDate, DateTime lastVchDate)
        {
            // Super users skip the back-date policy entirely. Everyone else is checked against the
            // type, series, date, last voucher date and current FY, and Item1 of the policy result
            // decides.
            if(Domain.Users.Policies.UserPolicy.isSuperUser()()) return true;
            return Domain.Users.Policies.BackDatePolicy.canCreateBackDateVch(_vchType, _vchSeriesCode, vchDate, lastVchDate, GlobalVars.curFy)().Item1;
        }

        /// <summary>
        /// Validates Date
        /// </summary>
        public bool validateDateEntry(DateTime vchDate, DateTime lastVchDate)
        {
            // Checks run only when creating, or when modifying with a changed calendar date. For
            // example, modifying a voucher whose date stays on the same day returns true without
            // any popup.
            if(_inputMode != (int)VchProcess.CreateVoucher
            && !(_inputMode == (int)VchProcess.ModifyVoucher && _originalDate.Date != vchDate.Date)) 
                return true;

            // First the date must fall inside the current financial year; the helper supplies the
            // message that is shown.
            if (!CommonFunctions.ValidDateInCurFY(vchDate, "Voucher Date", out var errorMessage))
            {
                PopupService.Instance.FieldInvalidMsg(errorMessage, "Invalid Data !!");
                return false;
            }
            // Back-date permission is checked after the FY range, so an out-of-year date reports
            // only the FY error.
            if (!isBackDateEntryAllowed(vchDate, lastVchDate))
            {
                PopupService.Instance.ShowError("Back Date Entry!", "You are not allowed to make backdate entries of this voucher");
                return false;
            }
            // The extra numbering warning applies only to automatic numbering with ReNumFrequency
            // 3.
            if(_vchNumbering != null && _vchNumbering.NumberingType == 1 && _vchNumbering.ReNumFrequency == 3)
            {
                try
                {
                    var warningAlarmService = new WarningAlarmService();
                    var warningAlarm = warningAlarmService.loadWarningAlarmConfiguration(Controller.Constants.CompSettings.Country);
                    // Only a BackDateEntry setting of 2 asks for confirmation. On create it asks
                    // when the date is earlier than lastVchDate, and on modify it asks when the
                    // day changed.
                    if (warningAlarm != null && warningAlarm.BackDateEntry == 2)
                    {
                        if (_inputMode == (int)VchProcess.CreateVoucher && vchDate < lastVchDate)
                        {
                            if (!PopupService.Instance.AskYesNo($"Since it is a back date entry, it may disturb your automatic voucher numbering. Do you want to continue?", "Back Date Entry Warning !"))
                                return false;
                        }
                        else if (_inputMode == (int)VchProcess.ModifyVoucher && _originalDate.Date != vchDate.Date)
                        {
                            if (!PopupService.Instance.AskYesNo($"Changing date may disturb your automatic voucher numbering. Do you want to continue?", "Date Change Warning !"))
                                return false;
                        }
                    }
                }
                catch
                {
                    // If warning config fails, skip the warning silently
                }
            }
            return true;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Loads the vch number configuration (VchNumbering) when the Series value changes.
        /// </summary>
        private void loadVchNumConfig(string seriesName)
        {
            try
            {
                // A blank name or a previous-FY view leaves the current numbering, config and
                // image as they are.
                if (string.IsNullOrEmpty(seriesName)) return;
                if (_isPrevFyView) return;

                // If the series name does not resolve to a series master, the code is 0. The
                // voucher then falls back to editable numbering (NumberingType 2) and skips series
                // config, entitlement and image loading.
                var masterName = MasterHelper.series2MasterName((int)_vchType, seriesName);
                long vchSeriesCode = MasterHelper.masterName2CodeIfExist(masterName, MasterConstants.SERIES_MAST); // 21 = vchSeries
                if (vchSeriesCode == 0)
                {
                    _vchNumbering = new VoucherNumberingDTO { NumberingType = 2 };
                    applyVchNumberingLogic();
                    return;
                }

                int newVchSeriesCode = (int)vchSeriesCode;
                // The change is detected before VchSeriesCode is overwritten. The result controls
                // both the entitlement check and automatic renumbering further down.
                bool isSeriesChanged = newVchSeriesCode != this.VchSeriesCode;
                this.VchSeriesCode = newVchSeriesCode;

                // Only run the entitlement check when the user actually
                // changes series, not on programmatic loads.
                if (!_isLoadingData && isSeriesChanged)
                {
                    if (Controller.Constants.CompSettings.EnableDataSyncToHO || Controller.Constants.CompSettings.EnableDataSyncToBO)
                    {
                        var act = _inputMode == (int)VchProcess.CreateVoucher
                            ? SyncAction.WRITE
                            : SyncAction.UPDATE;
                        // Create passes zero for both the target voucher and the original series,
                        // while modify passes the loaded voucher and its original series.
                        long targetOnSave = _inputMode == (int)VchProcess.CreateVoucher ? 0 : _vchCode;
                        long originalSeries = _inputMode == (int)VchProcess.CreateVoucher ? 0 : _originalVchSeriesCode;
                        if (!(new VoucherSyncEntitlementService())
                            .UserHasAccessToVoucherSyncAction(
                                _vchType, act, vchSeriesCode, targetOnSave, originalSeries,
                                out string entitlementMessage))
                        {
                            // On denial the warning is shown and the method returns from the whole
                            // method. Numbering, config, image reload and the cloud-sync gate
                            // below are all skipped.
                            PopupService.Instance.ShowWarning("Can't Create !", entitlementMessage);
                            return;
                        }
                    }
                }

                try
                {
                    // If loading the numbering fails, NumberingType 3 is used, which makes
                    // applyVchNumberingLogic clear the voucher number.
                    _vchNumbering = new Controller.Services.VoucherNumberingService().load(newVchSeriesCode);
                }
                catch (Exception)
                {
                    _vchNumbering = new VoucherNumberingDTO { NumberingType = 3 };
                }

                // Also load VchConfig for the selected series so per-series toggles
                // reflect the currently-selected series.
                try
                {
                    // Per-series toggles are re-notified only when a config is returned. A null or
                    // failed load keeps the previous _vchConfig and its column visibility.
                    var cfg = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IVchSeriesConfigRepository>().loadConfig(newVchSeriesCode);
                    if (cfg != null)
                    {
                        _vchConfig = cfg;
                        OnPropertyChanged(nameof(ShowInstrumentColumns));
                        OnPropertyChanged(nameof(ShowShortNarrationColumn));
                        OnPropertyChanged(nameof(IsVoucherImageControlVisible));
                    }
                }
                catch (Exception) { /* keep current _vchConfig on failure */ }

                // Numbering is applied only after _vchConfig is updated. RefreshVoucherImage
                // inside it then sees the new series state.
                applyVchNumberingLogic();

                // Re-trigger automatic voucher number recalculation based on the new series
                if (isSeriesChanged)
                {
                    // Renumbering runs only on a real series change; the method itself further
                    // limits this to modify mode with automatic numbering.
                    updateAutoVchNoOnSeriesChange();
                }
                loadVoucherImage();
            }
            catch (Exception)
            {
                // If resolving the series fails, NumberingType 3 is used as the fallback and the
                // image is still reloaded, so the editor stays usable.
                _vchNumbering = new VoucherNumberingDTO { NumberingType = 3 };
                applyVchNumberingLogic();
                loadVoucherImage();
            }

            // Cloud-sync review gate for vouchers in same-series mode.
            bool vchAffected = _vchType == VoucherConstants.SALE || _vchType == VoucherConstants.PURCHASE
                || _vchType == VoucherConstants.SALE_RETURN || _vchType == VoucherConstants.PURCHASE_RETURN
                || _vchType == VoucherConstants.SALE_ORDER || _vchType == VoucherConstants.SALE_QUOTATION
                || _vchType == VoucherConstants.RECEIPT || _vchType == VoucherConstants.PAYMENT;
            // The gate applies only with cloud sync enabled, SeriesType 1 and one of the listed
            // voucher types. It runs after both the success path and the fallback path above.
            if (Controller.Constants.CompSettings.EnableCloudSync && Controller.Constants.CompSettings.SeriesType == 1 && vchAffected)
            {
                // While a review flag is set, the editor shows an error and raises RequestClose
                // instead of continuing.
                if (Controller.Services.OtherServicesExt.LoadVchReconcileFlag())
                {
                    PopupService.Instance.ShowError("Voucher Review!!", "Voucher Review In progress...");
                    RequestClose?.Invoke(this, EventArgs.Empty);
                    return;
                }
                var csReconSvc = new Controller.Services.SameSeriesReconcileService();
                if (csReconSvc.CheckCSUserTagging4SameSeries(VchSeriesCode))
                {
                    // The form mode is 3 for modify. For other modes it is 4 when numbering is
                    // type 3 and 1 otherwise; for example, a new voucher on an automatic series
                    // opens the form in mode 1.
                    int modeForForm = _inputMode == (int)VchProcess.ModifyVoucher ? 3
                                    : _vchNumbering?.NumberingType == 3 ? 4 : 1;
                    Presentation.Helpers.CloudSyncUIHelper.ShowSameSeriesReconcileForm(
                        modeForForm,
                        () =>
                        {
                            // If the review was skipped, numbering is left as is, and new vouchers
                            // are told a temporary number will be assigned. Otherwise numbering is
                            // applied again after the review.
                            if (new Controller.Services.OtherServicesExt().IsVchReviewSkipped())
                            {
                                if (_inputMode != (int)VchProcess.ModifyVoucher)
                                {
                                    PopupService.Instance.ShowInfo("Vouchers Review Pending !", "A temporary voucher number will be assigned.");
                                }
                            }
                            else
                            {
                                applyVchNumberingLogic();
                            }
                        });
                }
            }

        }

        /// <summary>
        /// Applies the logic for Auto/Manual/WithoutVchNo explicitly according to the user spec  
        /// </summary>
        public void applyVchNumberingLogic()
        {
            if (_vchNumbering == null) return;

            // The read-only state is cleared on every call. Only the modify-mode temp-number
            // branch below sets it again.
            _isTempVchNoReadOnly = false;

            OnPropertyChanged(nameof(IsVchNumberEnabled));
            OnPropertyChanged(nameof(IsVchNumberVisible));

            if (_vchNumbering.NumberingType == 1)
            {
                // _autoVchNo is the structured number; InvoiceNumber gets the formatted
                // text. In modify mode the loaded vch no is kept.
                if (_inputMode != (int)VchProcess.ModifyVoucher)
                {
                    string vchNoText = "";
                    // GenerateAutoVchNumber returns the structured number and fills vchNoText
                    // through ref, using Date or today. Focus then moves past the number field
                    // because the user does not type it.
                    _autoVchNo = VchHelper.GenerateAutoVchNumber(_vchNumbering, ref vchNoText, Date ?? DateTime.Today);
                    InvoiceNumber = vchNoText;
                    FocusRequested?.Invoke(this, "NextAfterDate");
                }

                // The voucher image uses the formatted vch-no text, so refresh after numbering.
                RefreshVoucherImage();
            }
            else if (_vchNumbering.NumberingType == 2)
            {
                // For editable numbering, focus goes to the voucher number field so the user can
                // type it.
                FocusRequested?.Invoke(this, "VchNo");

                // In modify mode with SameSeriesTempVchFlag set, the number field is made
                // read-only. IsVchNumberEnabled is re-notified because it was raised above before
                // this flag changed.
                if (_inputMode == (int)VchProcess.ModifyVoucher && VchOtherInfoDetails.SameSeriesTempVchFlag)
                {
                    _isTempVchNoReadOnly = true;
                    OnPropertyChanged(nameof(IsVchNumberEnabled));
                }
            }
            else
            {
                // For any other numbering type the voucher number is cleared.
                InvoiceNumber = "";
            }
        }

        /// <summary>
        /// Called when _date property changes at runtime.
        /// If NumberingType == Automatic and RenumerationFrequency in (Daily, Monthly),
        /// regenerate _autoVchNo and InvoiceNumber to match the new date's numbering period.
        /// </summary>
        private void updateAutoVchNoOnDateChange()
        {
            // Example with monthly numbering in modify mode: original 15 March, new date 2 April
            // regenerates the number, while new date 28 March restores the loaded one. In create
            // mode every date change regenerates.
            if (_isLoadingData) return;
            if (_vchNumbering == null || _vchNumbering.NumberingType != 1) return; // Automatic only
            if (_vchNumbering.ReNumFrequency != 1 && _vchNumbering.ReNumFrequency != 2) return; // Daily / Monthly only

            DateTime forDate = Date ?? DateTime.Today;

            if (_inputMode != (int)VchProcess.ModifyVoucher)
            {
                regenerateAutoVchNoForDate(forDate);
            }
            else
            {
                // Edit mode — only act if the date crosses into a different numbering period
                if (_originalDate.Date == forDate.Date)
                {
                    // Same date — restore original vch no if it was changed
                    restoreOriginalVchNoIfChanged();
                    return;
                }

                if (_vchNumbering.ReNumFrequency == 2) // Monthly
                {
                    // Only the Month component of the two dates is compared here.
                    bool sameMonth = _originalDate.Month == forDate.Month;
                    if (!sameMonth)
                    {
                        regenerateAutoVchNoForDate(forDate);
                    }
                    else
                    {
                        restoreOriginalVchNoIfChanged();
                    }
                }
                else // Daily - any date change means different period
                {
                    regenerateAutoVchNoForDate(forDate);
                }
            }
        }

        /// <summary>
        /// Updates _autoVchNo and InvoiceNumber together so the structured and formatted numbers
        /// stay in step for the given date.
        /// </summary>
        private void regenerateAutoVchNoForDate(DateTime forDate)
        {
            string vchNoText = "";
            _autoVchNo = VchHelper.GenerateAutoVchNumber(_vchNumbering, ref vchNoText, forDate);
            InvoiceNumber = vchNoText;
        }

        private void restoreOriginalVchNoIfChanged()
        {
            // The structured number is always restored. The formatted text is assigned only when
            // it differs, with a null original or current value treated as an empty string.
            _autoVchNo = _originalAutoVchNo;
            if (!string.Equals(_originalVchNo ?? "", InvoiceNumber ?? "", StringComparison.Ordinal))
                InvoiceNumber = _originalVchNo ?? "";
        }

        // Series-change warning (returns false to abort save).
        private bool checkSeriesModifyWarning()
        {
            // Returning true lets the save continue. The warning applies only in modify mode, with
            // automatic numbering, when the series differs from the one loaded.
            if (_inputMode != (int)VchProcess.ModifyVoucher) return true;
            if (_vchNumbering == null || _vchNumbering.NumberingType != 1) return true; // only for auto-numbered
            if (_vchSeriesCode == _originalVchSeriesCode) return true; // series not changed

            // Series changed — check if it's the last voucher in the new series
            if (_invoiceService.getLastVchInSeries4AutomaticNum(_vchSeriesCode, _vchNumbering.ReNumFrequency, Date ?? DateTime.Today, out long lastVchInNewSeries)
                && lastVchInNewSeries != _vchCode)
            {
                var _wa = new WarningAlarmService();
                var config = _wa.loadWarningAlarmConfiguration(Controller.Constants.CompSettings.Country);
                // An AutoVchNumVchs value of 3 blocks the save with a warning, 2 asks for
                // confirmation, and any other value lets it through.
                int configValue = config.AutoVchNumVchs;

                if (configValue == 3)
                {
                    PopupService.Instance.ShowWarning("Save Voucher !", "In case of automatic voucher numbering, modifying series will disturb the voucher numbering sequence, hence only the last voucher feeded in that series can be modified.");
                    return false;
                }
                else if (configValue == 2)
                {
                    if (!PopupService.Instance.AskYesNo("Modifying series will disturb the voucher numbering sequence, hence only the last voucher feeded in that series should be modified. Are you sure you want to modify the series ?", "Save Voucher !"))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Called when the voucher series changes at runtime.
        /// In modify mode with automatic numbering, regenerate _autoVchNo and InvoiceNumber
        /// for the new series, or restore the original when back on the original series.
        /// </summary>
        private void updateAutoVchNoOnSeriesChange()
        {
            // Programmatic loads and in-progress saves are ignored, and only modify mode with
            // automatic numbering is handled.
            if (_isLoadingData || _isSaving) return;
            if (_inputMode != (int)VchProcess.ModifyVoucher) return;
            if (_vchNumbering == null || _vchNumbering.NumberingType != 1) return; // Automatic only

            // Revert to original only when series is back to original
            if (_vchSeriesCode == _originalVchSeriesCode)
            {
                // Returning to the loaded series puts the loaded number back instead of generating
                // a fresh one.
                restoreOriginalVchNoIfChanged();
                return;
            }
            // Different series — regenerate vch no from current series config
            regenerateAutoVchNoForDate(Date ?? DateTime.Today);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Command for Save button
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Command for Close button
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Command to toggle voucher star status
        /// </summary>
        public ICommand ToggleStarCommand { get; }

        /// <summary>
        /// Event raised when the back button is used to return to Account Voucher Module
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Event raised when the ViewModel requires focus to be set to a specific child control
        /// </summary>
        public event EventHandler<string> FocusRequested;

        /// <summary>
        /// Event raised when an entry changes
        /// </summary>
        public event EventHandler<int> OnEntryChanged;

        /// <summary>
        /// Event raised when data has been successfully loaded (for recalculating image controls after SEARCH VCH)
        /// </summary>
        public event EventHandler OnDataLoaded;

        /// <summary>
        /// Event raised to request a complete reset of the UI state and all view models (like clearing cached images)
        /// </summary>
        public event EventHandler RequestReset;

        /// <summary>
        /// Event raised when a grid amount is updated (e.g. image price update)
        /// </summary>
        public event EventHandler<GridAmountUpdateEventArgs> OnGridAmountUpdate;

        /// <summary>
        /// Back command button source icon path
        /// </summary>
        public string BackCommandSource
        {
            get => _backCommandSource;
            set => SetField(ref _backCommandSource, value);
        }

        /// <summary>
        ///  Voucher type
        /// </summary>
        public short VoucherType => _vchType;
        /// <summary>
        /// Input mode of the voucher
        /// </summary>
        public int InputMode => _inputMode;

        /// <summary>
        /// Star Visibility Conditions
        /// </summary>
        public bool ShowStar => _inputMode != (int)VchProcess.ModifyVoucher;

        /// <summary>
        /// Star ICON source for Change String ICON by using Star voucher or not.
        /// </summary>
        public string StarSource
        {
            get => _starSource;
            set => SetField(ref _starSource, value);
        }

        /// <summary>
        /// Edit ICON source for Change TOP-LEFT ICON by using INPUTMODE.
        /// </summary>
        public string EditSource
        {
            get => _editSource;
            set => SetField(ref _editSource, value);
        }

        /// <summary>
        ///  Setting ICON source for Change ICON color by enable and disable SETTING PANEL 
        /// </summary>
        public string SettingSource
        {
            get => _settingSource;
            set => SetField(ref _settingSource, value);
        }

        /// <summary>
        /// Specified Star Status
        /// </summary>
        private bool _isStarred;

        /// <summary>
        /// Checks for entered whether it is star voucher.
        /// <para> It is enabled checked means icon filled else empty.</para>
        /// </summary>
        public bool IsStarred
        {
            get => _isStarred;
            set {
                // The icon path changes only when the starred state really changes, so StarSource
                // always matches IsStarred after a change.
                if (SetField(ref _isStarred, value))
                {
                    StarSource = _isStarred ? "/Assets/Icons/Black_Color_Icons/star-filled.png" : "/Assets/Icons/Black_Color_Icons/star-empty.png";
                }
            }
                
        }

        /// <summary>
        /// Whether the voucher settings panel is open.
        /// </summary>
        private bool _isSettingsOpen;

        /// <summary>
        /// Whether the voucher settings panel is open.
        /// </summary>
        public bool IsSettingsOpen
        {
            get => _isSettingsOpen;
            set => SetField(ref _isSettingsOpen, value);            
        }

        /// <summary>
        /// Command to toggle the voucher settings panel
        /// </summary>
        public ICommand ToggleSettingsCommand { get; }

        /// <summary>
        /// Scan OCR button is shown only for these voucher types in create mode,
        /// when the user may create vouchers with AI and this is not a demo copy.
        /// </summary>
        public bool ShowScanOcrButton =>
            (_vchType == VoucherConstants.RECEIPT || _vchType == VoucherConstants.PAYMENT)
            && _inputMode == (int)VchProcess.CreateVoucher
            && Domain.Users.Policies.GeneralPermissionPolicy.allowCreateVchWithAI()()
            && !Controller.Constants.GlobalVars.DEMO_COPY;

        /// <summary>
        /// Command for Scan OCR button
        /// </summary>
        public ICommand ScanOcrCommand { get; }

        /// <summary>
        /// Max allowed pages for PDF OCR uploads. Images remain page 1.
        /// </summary>
        private const int OCR_PDF_MAX_PAGES = 10;

        /// <summary>
        /// Max attachment size for OCR uploads: 2 MB
        /// </summary>
        private const long OCR_MAX_FILE_BYTES = 2L * 1024 * 1024;

        /// <summary>
        /// Pending OCR result captured for the apply step.
        /// </summary>
        private Controller.DTOs.InvoiceDTO _pendingOcrDto;
        private Controller.OCR.OcrUnmappedDataDTO _pendingOcrUnmapped;
        private Controller.OCR.OcrValidationDTO _pendingOcrValidation;
        private int _batchOcrLogId = 0;
        private bool _isScanning;
        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                // Notifies only on a real change, the same behaviour SetField gives other
                // properties.
                if (_isScanning != value)
                {
                    _isScanning = value;
                    OnPropertyChanged(nameof(IsScanning));
                }
            }
        }
        public string ScanCaption
        {
            get => _scanCaption;
            set { if (_scanCaption != value) { _scanCaption = value; OnPropertyChanged(nameof(ScanCaption)); } }
        }

        // Completes once the network has been unavailable for four consecutive
        // checks, or when cancelled.
        private async Task waitForNetworkDrop(CancellationToken token)
        {
            // Network availability is polled every 3000 ms. Any available reading resets the
            // count, so four unavailable readings in a row, about 12 seconds, complete the task.
            // Cancellation is caught, so the task also completes normally when cancelled.
            int down = 0;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    await Task.Delay(3000, token);
                    if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()) down = 0;
                    else if (++down >= 4) return;
                }
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// ScanCaption rotates through _scanCaptions every 1900 ms, with the modulo wrapping back
        /// to the first caption. The loop ends quietly on cancellation.
        /// </summary>
        private async Task cycleScanCaptions(CancellationToken token)
        {
            try
            {
                int i = 0;
                while (!token.IsCancellationRequested)
                {
                    ScanCaption = _scanCaptions[i++ % _scanCaptions.Length];
                    await Task.Delay(1900, token);
                }
            }
            catch (OperationCanceledException) { }
        }
        #endregion
    }
}
