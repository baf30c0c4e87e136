/*
 * Backs the create and modify screen for an account master: mode 1 creates a new account, and mode
 * 2 loads an existing account by name and modifies it. Form fields are bindable properties whose
 * setters recompute visibility and clear the confirmation flags of dependent popups. Choosing a
 * group queues follow-up popups, and ClosePopup opens them one after another. Saving runs
 * validateInputs, then ProcessAtSaving, which waits on modal popups through nested dispatcher
 * loops, then validateMultiAliasDuplication, and finally turns the fields into an AccountDTO for
 * AccountService. Popups are shown by setting CurrentPopupPage and IsPopupOpen, and end through
 * ClosePopup or ForceClosePopup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller;
using Controller.BusyObjects;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Controller.Constants;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Controller.Interfaces;
using Controller.Registry;

namespace Presentation.ViewModels
{
    public class FrmAccountOtherViewModel : ViewModelBase, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Captured once at construction. In create mode, save passes this callback and the trimmed
        /// new name to MasterFormHelper.InvokeMasterCreatedCallback. A true result closes the form
        /// at once instead of showing the success message and clearing the fields for another
        /// entry.
        /// </summary>
        private readonly Action<string> _masterReturn = MasterFormHelper.CaptureReturnCallback();
        /// <summary>
        /// Guard shared by showValidationError, validateAlias, the GSTIN and WhatsApp prompts and
        /// the save success messages. While it is true, those paths skip showing another message,
        /// and the WhatsApp and GSTIN checks return false. The save success callbacks set it back
        /// to false when their message is dismissed.
        /// </summary>
        private bool isShowingMessage = false;
        /// <summary>
        /// Parent group as loaded in modify mode. validateGroup, ProcessAtSaving and
        /// CheckGroupAccBalOnSpot compare it with Group to detect a group change. validateGroup
        /// also writes it back into Group when a change is refused. It stays empty in create mode.
        /// </summary>
        private string _oldGroupName = "";
        private string _accCatCol = "";
        private string _masterSeriesGroupCol = "";
        /// <summary>
        /// Follow-up popups built by ValidateGroup. ProcessNextValidationPopup dequeues and runs
        /// one action. ClosePopup calls it again while _isProcessingValidationPopups is set, so
        /// each popup opens only after the previous one closes.
        /// </summary>
        private Queue<Action> _validationPopupQueue = new Queue<Action>();
        /// <summary>
        /// TDS category chosen in the ShowTDSInfoForTaxAcc popup. populateDTO sends it as
        /// TDSCatName when it is non-empty and otherwise falls back to the category held in
        /// _tdsExpenseData. Saving the expense popup clears it so that the fallback applies.
        /// </summary>
        private string _tdsCatName = "";
        /// <summary>
        /// In populateDTO, _tdsExpenseData feeds TDSApplicable for expense groups and _tdsInfoData
        /// feeds it for all other groups. Both are rebuilt from the DTO in loadFieldsFromDTO and
        /// replaced as a whole when their popups save.
        /// </summary>
        private TDSInfoExpenseAccData _tdsExpenseData = new TDSInfoExpenseAccData();
        private TDSInfoData _tdsInfoData = new TDSInfoData();
        private NotesData _accountNotes = new NotesData();
        private string _modifyRemarks = "";
        private DepreciationData _depreciationData = new DepreciationData();
        private List<AddressDTO> multiAliasCol = new List<AddressDTO>();
        private string _brokerName = "";
        /// <summary>
        /// Broker settings are kept as text. populateDTO maps BrokerMode "Amount" to 1 and any
        /// other text to 0. It parses BrokerComm and uses 0 when the text is not a number.
        /// </summary>
        private string _brokerMode = "Percentage";
        private string _brokerComm = "0.00";
        private List<DateWiseHSN> dateWiseHSNData = new List<DateWiseHSN>();
        private List<OpDetailDTO> chequesDeposited = new List<OpDetailDTO>();
        private List<OpDetailDTO> chequesIssued = new List<OpDetailDTO>();
        private bool _isLedgerTypeVisible = true;
        private bool _isLedgerTypeEnabled = true;
        private string categoryLabel = "Category Name as Label";
        private bool isStateVisible = true;
        /// <summary>
        /// Both flags hold "Y" or "N". ProcessAtSaving and populateDTO compare them with "Y"
        /// exactly, so any other value counts as off.
        /// </summary>
        private string billByBill = "N";
        private string branchwiseBalReq = "N";
        /// <summary>
        /// Per-branch opening balances. Their BaseCurOpBal values are summed and compared with the
        /// signed opening balance, and tmpBranchCode links them to the bill references in
        /// _bbDetailsData. populateDTO sends the list only while BranchwiseBalReq is "Y".
        /// </summary>
        private List<AccOpBalMultiCurrDTO> _opBalsBranchwise = new List<AccOpBalMultiCurrDTO>();
        private string creditDaysSale = "0";
        private string creditDaysPurchase = "0";
        private string interestRateRec = "0.00";
        private string interestRatePay = "0.00";
        /// <summary>
        /// Opening balance kept as unsigned text, with its side in drCr. The code signs it
        /// debit-negative and credit-positive: "500.00" with "D" becomes -500 in populateDTO, and a
        /// loaded -500 comes back as "500.00" and "D". initializeDefaults sets drCr to "D" during
        /// construction.
        /// </summary>
        private string opBal = "0.00";
        private string drCr = "Dr";
        /// <summary>
        /// Bill-by-bill references of the opening balance. Each row's tmpBranchCode ties it to a
        /// branch, and 0 means it is tied to none. populateDTO turns the codes into BranchName, and
        /// loadFieldsFromDTO turns the names back into codes.
        /// </summary>
        private List<BillByBillDetDto> _bbDetailsData = new List<BillByBillDetDto>();
        private bool costCenterApplicable = true;

        /// <summary>
        /// 1 for create and 2 for modify. The title text, the save path, loading and several checks
        /// branch on it.
        /// </summary>
        private int _mode;
        private string _oldName;
        private string _oldAlias;
        /// <summary>
        /// Signed opening balance as loaded in modify mode. ProcessAtSaving passes it, with the new
        /// balance, to FreezingService.CanSaveAccountMaster.
        /// </summary>
        private double _oldOpBal;
        private string _title;
        /// <summary>
        /// Code of the loaded account, set only by loadFieldsFromDTO in modify mode, so it is 0
        /// while creating. Image lookups, transaction checks, delete, navigation and copyRec rely
        /// on it. validateMultiAliasDuplication treats an alias owned by this code as the account's
        /// own.
        /// </summary>
        private int _accountCode;
        private readonly AccountService accountService;
        /// <summary>
        /// Confirmation flags. ProcessAtSaving skips a popup whose flag is already set. Setters
        /// such as Group, Alias, BillByBill and OpBal clear the related flags, so the popup is
        /// shown again on the next save.
        /// </summary>
        private bool _notesConfirmed;
        private bool _creditLimitsConfirmed;
        private bool _multiAliasConfirmed;
        private bool _depreciationConfirmed;
        private bool _bbDetailsConfirmed;
        private bool _brokerDetailsConfirmed;
        private bool _optionalFieldsConfirmed;
        private bool _scheduleIIITaggingConfirmed;
        private bool _costCenterConfirmed;
        private bool _brsConfirmed;
        /// <summary>
        /// Set after the first cost centre prompt. In create mode, choosing a group under group
        /// code 109 therefore switches CostCenterApplicable on just once. clearFields resets it for
        /// the next entry.
        /// </summary>
        private bool _ccApplicableDefaultVal;
        /// <summary>
        /// Address object loaded from the DTO or edited in OpenOptionalFields. populateDTO writes
        /// the form's address fields onto this same object, so values set only through optional
        /// fields are kept. A successful create clears it.
        /// </summary>
        private AddressDTO _addressDTO;
        /// <summary>
        /// Public flag that is true while queued validation popups are being shown. ClosePopup
        /// reads it to decide whether to open the next one.
        /// </summary>
        public bool _isProcessingValidationPopups;
        /// <summary>
        /// Sum of the branch balances before the branchwise popup opens. validateBranchwiseBalReq
        /// uses it to tell whether the user changed them.
        /// </summary>
        private double m_LastBal;
        /// <summary>
        /// Loaded from the DTO in modify mode and shown through UpdateBlockedStatusLabel.
        /// populateDTO writes both flags back unchanged.
        /// </summary>
        private bool _masterBlocked;
        private bool _masterDeactive;

        /// <summary>
        /// Services are created before initializeLists, which reads group names from masterService.
        /// initializeDefaults runs InitVisibility while _accountCode is still 0. In modify mode,
        /// loadFieldsFromDTO runs it again once the code is known.
        /// </summary>
        public FrmAccountOtherViewModel(string title, int mode, string accountName = "")
        {
            accountService = new AccountService();
            masterService = new MasterService();
            _validatorService = new MasterValidatorService();
            _title = title;
            _mode = mode;
            _oldName = accountName;

            // canSave enables Save when either Name or Group is non-blank. The full checks run
            // inside save.
            SaveCommand = new RelayCommand(save, canSave);
            ValidateGSTINCommand = new RelayCommand(validateGSTIN, null);
            HSNBrowseCommand = new RelayCommand(hsnBrowse, null);
            HSNValidateCommand = new RelayCommand(hsnValidate, null);
            HSNSearchCommand = new RelayCommand(hsnSearch, null);
            OpenCategoryPopupCommand = new RelayCommand(() => ShowTagMasterSeries(), null);

            SaveImageCommand = new RelayCommand(saveImage, null);
            // These three commands are enabled only while _isImageInDb is true.
            // refreshImageInDbCache and deleteImage maintain that flag and then raise
            // CanExecuteChanged.
            EnlargeImageCommand = new RelayCommand(enlargeImage, _ => _isImageInDb);
            ExtractImageCommand = new RelayCommand(extractImage, _ => _isImageInDb);
            DeleteImageCommand = new RelayCommand(deleteImage, _ => _isImageInDb);

            initializeTopMenu();
            initializeLists();
            initializeDefaults();

            // Only modify mode with a name loads a record. Create mode keeps the defaults set
            // above.
            if (_mode == 2 && !string.IsNullOrEmpty(accountName))
            {
                loadAccountData(accountName);
            }
        }

        private string _cautionMsg;
        public string CautionMsg
        {
            get => _cautionMsg;
            set => SetProperty(ref _cautionMsg, value);
        }

        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => SetProperty(ref _isPopupOpen, value);
        }

        private System.Windows.Controls.Page _currentPopupPage;
        public System.Windows.Controls.Page CurrentPopupPage
        {
            get => _currentPopupPage;
            set => SetProperty(ref _currentPopupPage, value);
        }

        /// <summary>
        /// The spin loops in showScheduleIIITagging, showBRSOpeningDetails and the save narration
        /// prompt poll this flag to stop waiting, and openUploadImagesPopupSync checks it before
        /// showing. ProcessAtSaving clears it at the start of each save, and the BRS and narration
        /// prompts clear it before each popup.
        /// </summary>
        public bool PopupForceClosed { get; set; }

        public event EventHandler<string> FocusRequested;

        /// <summary>
        /// The view handles these events and shows the matching popup; the view model only raises
        /// them. RequestShowCostCentreInfo carries the field captions and their current values as
        /// parallel lists.
        /// </summary>
        public event Action<List<string>, List<object>> RequestShowCostCentreInfo;
        public event Action RequestShowBrokerDetails;
        public event Action RequestShowNotes;
        public event Action RequestShowCreditLimits;
        public event Action RequestShowDepreciation;
        public event Action RequestShowBBDetails;
        public event Action RequestShowScheduleIIITagging;
        public event Action RequestShowBRSOpeningDetails;
        public event Action RequestShowTagMasterSeries;
        /// <summary>
        /// Set by the view. validateAlias calls it with "TxtAlias" after the name-equals-alias
        /// warning is dismissed.
        /// </summary>
        public Action<string> RequestFocusField { get; set; }

        public string AccCatCol
        {
            get => _accCatCol;
            set => SetProperty(ref _accCatCol, value);
        }

        /// <summary>
        /// Raises RequestShowTagMasterSeries only when account categories are maintained; otherwise
        /// it does nothing.
        /// </summary>
        public void ShowTagMasterSeries()
        {
            if (CompSettings.MaintainAccCategory)
            {
                RequestShowTagMasterSeries?.Invoke();
            }
        }

        private bool _tagSeriesConfirmed = false;

        public void ConfirmTagMasterSeries()
        {
            _tagSeriesConfirmed = true;
        }

        public string MasterSeriesGroupCol
        {
            get => _masterSeriesGroupCol;
            set => SetProperty(ref _masterSeriesGroupCol, value);
        }

        /// <summary>
        /// Decides the master series group before saving. It returns false only when the user
        /// closes the tagging popup without saving. It returns true without a popup when the
        /// feature is off, when the user has no tagging rights, when the page cannot be built, or
        /// when a group code is already set for the current user. A failed rights lookup counts as
        /// no rights, and a failed code lookup counts as code 0.
        /// </summary>
        private bool showMasterSeriesGroup()
        {
            if (!CompSettings.EnableMasterSeriesGroup) return true;

            bool doesUserHaveRightsOnGroups;
            try
            {
                doesUserHaveRightsOnGroups = Controller.BusyObjects.BusyObj.os.IfMasterSeriesTaggingEnableInMasterType((short)2);
            }
            catch
            {
                doesUserHaveRightsOnGroups = false;
            }

            if (!doesUserHaveRightsOnGroups) return true;

            long existingCode;
            try
            {
                existingCode = Controller.BusyObjects.BusyObj.ms.GetMasterSeriesGrpCodeForCurUser();
            }
            catch
            {
                existingCode = 0;
            }

            // An existing group code for the user means no popup is shown. In create mode its name
            // is copied into MasterSeriesGroupCol, so the new account is saved with it.
            if (existingCode != 0)
            {
                if (_mode == 1)
                {
                    string existingName = MasterHelper.masterCode2NameIfExist(existingCode);
                    if (!string.IsNullOrWhiteSpace(existingName))
                        MasterSeriesGroupCol = existingName;
                }
                return true;
            }

            bool isConfirmed = false;
            System.Windows.Threading.DispatcherFrame waitFrame;
            Presentation.Views.FrmTagMasterSeries tagSeriesPage;
            FrmTagMasterSeriesViewModel pageVm;

            try
            {
                tagSeriesPage = new Presentation.Views.FrmTagMasterSeries(3);
            }
            catch (Exception)
            {
                return true;
            }

            pageVm = tagSeriesPage.DataContext as FrmTagMasterSeriesViewModel;
            if (pageVm == null) return true;

            // The page starts from the current MasterSeriesGroupCol, so reopening it shows the
            // previous choice.
            pageVm.populateFromAccCatCol(MasterSeriesGroupCol);
            tagSeriesPage.reloadGridFromViewModel();

            waitFrame = new System.Windows.Threading.DispatcherFrame();

            // Ends the nested frame once the popup closes. ClosePopup sets IsPopupOpen to false,
            // and that raises PropertyChanged.
            PropertyChangedEventHandler handler = (s, ev) =>
            {
                if (ev.PropertyName == nameof(IsPopupOpen) && !IsPopupOpen)
                {
                    waitFrame.Continue = false;
                }
                else if (ev.PropertyName == nameof(PopupForceClosed) && PopupForceClosed)
                {
                    waitFrame.Continue = false;
                }
            };
            PropertyChanged += handler;

            // Copies the chosen group back only when the page reports a save. In either case
            // ClosePopup ends the wait.
            EventHandler<TagMasterSeriesResultEventArgs> closeHandler = (s, e) =>
            {
                if (e.IsSaved)
                {
                    MasterSeriesGroupCol = pageVm.getAccCatCol();
                    isConfirmed = true;
                }
                ClosePopup();
            };

            pageVm.RequestClose += closeHandler;

            CurrentPopupPage = tagSeriesPage;
            IsPopupOpen = true;

            try
            {
                // PushFrame runs a nested message loop, so the UI keeps working while this method
                // waits. It returns once the handler sets Continue to false. The handler is
                // removed in finally, so a later popup closing cannot touch this finished frame.
                System.Windows.Threading.Dispatcher.PushFrame(waitFrame);
            }
            finally
            {
                PropertyChanged -= handler;
            }

            return isConfirmed;
        }

        public void OpenPopup(System.Windows.Controls.Page page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Clearing IsPopupOpen is what ends the nested frames in the show methods. While
        /// validation popups are being processed, closing one opens the next queued popup.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;

            if (_isProcessingValidationPopups)
            {
                ProcessNextValidationPopup();
            }
        }

        /// <summary>
        /// Sets the flag before closing. That way the spin loops, which poll PopupForceClosed, stop
        /// as well as the frame waits that react to IsPopupOpen.
        /// </summary>
        public void ForceClosePopup()
        {
            PopupForceClosed = true;
            ClosePopup();
        }

        /// <summary>
        /// Keeps only the category name chosen in the popup. The account name and the current
        /// _tdsCatName seed the popup.
        /// </summary>
        public void ShowTDSInfoForTaxAcc(string accountName)
        {
            var popup = new FrmTDSInfoTaxAcc(true, accountName, _tdsCatName);
            var popupVM = popup.ViewModel;

            popupVM.SaveRequested += (s, catName) =>
            {
                _tdsCatName = catName;
                ClosePopup();
            };

            popupVM.CloseRequested += (s, e) => ClosePopup();

            OpenPopup(popup);
        }

        /// <summary>
        /// Shows the expense TDS popup, seeded from _tdsExpenseData. Saving replaces that data and
        /// clears _tdsCatName, so populateDTO then takes TDSCatName from the expense data.
        /// </summary>
        public void ShowTDSInfoForExpenseAcc()
        {
            // When opening for the first time, set TDSOnExpense to 'Y' by default.
            if (_mode == 1 && string.IsNullOrEmpty(_tdsExpenseData.TDSOnExpense))
            {
                _tdsExpenseData.TDSOnExpense = "Y";
            }

            var popup = new FrmTDSInfoExpenseAcc(true, Name);
            var popupVM = popup.ViewModel;

            popupVM.SetData(_tdsExpenseData);

            popupVM.SaveRequested += (s, data) =>
            {
                _tdsExpenseData = data;
                _tdsCatName = "";
                ClosePopup();
            };

            popupVM.CloseRequested += (s, e) => ClosePopup();

            OpenPopup(popup);
        }

        /// <summary>
        /// Shows the party or loan TDS popup for the current Name. Saving stores the result and
        /// empties the expense TDS category. With _tdsCatName also empty, the saved TDSCatName is
        /// then blank.
        /// </summary>
        public void ShowTDSInfoForPartyLoan()
        {
            var popup = new FrmTDSInfo(true);
            var popupVM = popup.ViewModel;
            popupVM.SetAccountName(Name);
            popupVM.SetData(_tdsInfoData);

            popupVM.SaveRequested += (s, data) =>
            {
                _tdsInfoData = data;
                // Reset expense copy
                _tdsExpenseData.TDSCategory = "";
                ClosePopup();
            };

            popupVM.CloseRequested += (s, e) => ClosePopup();

            OpenPopup(popup);
        }

        /// <summary>
        /// Drop-down sources, filled once by initializeLists. GroupList can be reloaded by
        /// RefreshGroupList.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> GroupList { get; set; }
        public ObservableCollection<string> LedgerTypeList { get; set; }
        public ObservableCollection<string> LedgerNameList { get; set; }
        public ObservableCollection<string> TaxTypeList { get; set; }
        public ObservableCollection<string> CountryList { get; set; }
        public ObservableCollection<string> StateList { get; set; }
        public ObservableCollection<string> ITCEligibilityList { get; set; }
        public ObservableCollection<string> RCMNatureList { get; set; }
        public ObservableCollection<string> GSTTypeList { get; set; }
        public ObservableCollection<string> TaxCategoryList { get; set; }
        public ObservableCollection<string> DrCrList { get; set; }
        public ICommand SaveCommand { get; }
        public ICommand ValidateGSTINCommand { get; }
        public ICommand HSNBrowseCommand { get; }
        public ICommand HSNValidateCommand { get; }
        public ICommand HSNSearchCommand { get; }
        public ICommand OpenDateWiseHSNCommand { get; }
        public ICommand OpenCategoryPopupCommand { get; }
        public event EventHandler RequestClose;
        public event Action<int, int, int> OnCloudSyncMasterSaved;
        public event EventHandler RequestShowDateWiseHSN;
        /// <summary>
        /// Raised by validateGSTIN with a ledger code, the dealer type number and a collection of
        /// party details built in a fixed order.
        /// </summary>
        public event Action<int, int, Microsoft.VisualBasic.Collection> RequestOpenGSTINValidation;

        public NotesData AccountNotes
        {
            get => _accountNotes;
            set => SetProperty(ref _accountNotes, value);
        }

        public DepreciationData DepreciationData
        {
            get => _depreciationData;
            set => SetProperty(ref _depreciationData, value);
        }

        public List<AddressDTO> MultiAliasCol
        {
            get => multiAliasCol;
            set => SetProperty(ref multiAliasCol, value);
        }
        private bool _brokerSpecifyDefault = false;
        public bool BrokerSpecifyDefault
        {
            get => _brokerSpecifyDefault;
            set => SetProperty(ref _brokerSpecifyDefault, value);
        }

        public string BrokerName
        {
            get => _brokerName;
            set => SetProperty(ref _brokerName, value);
        }

        private bool _brokerFreeze = false;
        public bool BrokerFreeze
        {
            get => _brokerFreeze;
            set => SetProperty(ref _brokerFreeze, value);
        }

        private bool _brokerSpecifyComm = false;
        public bool BrokerSpecifyComm
        {
            get => _brokerSpecifyComm;
            set => SetProperty(ref _brokerSpecifyComm, value);
        }

        public string BrokerMode
        {
            get => _brokerMode;
            set => SetProperty(ref _brokerMode, value);
        }

        public string BrokerComm
        {
            get => _brokerComm;
            set => SetProperty(ref _brokerComm, value);
        }

        private bool _brokerFreezeComm = false;
        public bool BrokerFreezeComm
        {
            get => _brokerFreezeComm;
            set => SetProperty(ref _brokerFreezeComm, value);
        }
        /// <summary>
        /// Checks the multiple aliases before saving in four passes and stops at the first conflict
        /// with an error popup. Blank entries are skipped, and each alias is trimmed. Pass one
        /// rejects an alias equal, ignoring case, to the account's own Alias or Name. The other
        /// passes look the alias up as an account alias, as an account name and among accounts'
        /// multiple aliases. A hit owned by _accountCode is allowed; in create mode the code is 0,
        /// so any non-zero owner is a conflict.
        /// </summary>
        private bool validateMultiAliasDuplication()
        {
            if (!CompSettings.MaintainAccMultipleAlias) return true;
            if (MultiAliasCol == null || MultiAliasCol.Count == 0) return true;

            long accountCode = _accountCode;

            foreach (var addr in MultiAliasCol)
            {
                string alias = addr?.AliasName?.Trim();
                if (string.IsNullOrWhiteSpace(alias)) continue;

                if (string.Equals(Alias ?? "", alias, StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.ShowError(
                        "Can Not Save !",
                        " Account Alias Already exist.");
                    return false;
                }

                if (string.Equals(Name ?? "", alias, StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.ShowError(
                        "Can Not Save !",
                        "Account Alias and MasterName cannot be same.");
                    return false;
                }
            }

            foreach (var addr in MultiAliasCol)
            {
                string alias = addr?.AliasName?.Trim();
                if (string.IsNullOrWhiteSpace(alias)) continue;

                // Example: in modify mode with _accountCode 1200, an alias owned by code 1200
                // passes. An alias owned by code 1350 fails, and the message names that account.
                long ownerCode = MasterHelper.masterAlias2Code(alias, (short)MasterType.Account);
                if (ownerCode != 0 && accountCode != ownerCode)
                {
                    string ownerName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(ownerCode) ?? "";
                    PopupService.Instance.ShowError(
                        "Can Not Save !",
                        $"Account Alias ({alias}) already exist in Account ({ownerName}).");
                    return false;
                }
            }

            foreach (var addr in MultiAliasCol)
            {
                string alias = addr?.AliasName?.Trim();
                if (string.IsNullOrWhiteSpace(alias)) continue;

                bool isNew = false;
                long ownerCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(alias,
                                     (short)MasterType.Account, ref isNew);
                if (ownerCode != 0 && accountCode != ownerCode)
                {
                    string ownerName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(ownerCode) ?? "";
                    PopupService.Instance.ShowError(
                        "Can Not Save !",
                        $"Account Multiple Alias ({alias}) already exist in '{ownerName}'.");
                    return false;
                }
            }

            foreach (var addr in MultiAliasCol)
            {
                string alias = addr?.AliasName?.Trim();
                if (string.IsNullOrWhiteSpace(alias)) continue;

                string aliasOwnerType;
                long ownerCode = Controller.Helpers.MasterHelper.masterMultipleAlias2CodeIfExist(
                                     alias, (short)MasterType.Account, out aliasOwnerType);

                if (ownerCode != 0 && accountCode != ownerCode)
                {
                    string ownerName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(ownerCode) ?? "";
                    PopupService.Instance.ShowError(
                        "Can Not Save !",
                        $"Account Alias ({alias}) already exist in Account ({ownerName}).");
                    return false;
                }
            }

            return true;
        }
        public List<DateWiseHSN> DateWiseHSNData
        {
            get => dateWiseHSNData;
            set => SetProperty(ref dateWiseHSNData, value);
        }
        private double _maxCrdtLmt = 0;
        public double MaxCrdtLmt
        {
            get => _maxCrdtLmt;
            set => SetProperty(ref _maxCrdtLmt, value);
        }

        private bool _defineCreditLimit = false;
        public bool DefineCreditLimit
        {
            get => _defineCreditLimit;
            set => SetProperty(ref _defineCreditLimit, value);
        }
        public List<OpDetailDTO> ChequesDepositedDetails
        {
            get => chequesDeposited;
            set => SetProperty(ref chequesDeposited, value);
        }

        public List<OpDetailDTO> ChequesIssuedDetails
        {
            get => chequesIssued;
            set => SetProperty(ref chequesIssued, value);
        }

        private bool isGSTINVisible;
        public bool IsGSTINVisible
        {
            get => isGSTINVisible;
            set => SetProperty(ref isGSTINVisible, value);
        }

        private bool isPartyCashBank;
        public bool IsPartyCashBank
        {
            get => isPartyCashBank;
            set => SetProperty(ref isPartyCashBank, value);
        }

        private bool isBankAccount;
        public bool IsBankAccount
        {
            get => isBankAccount;
            set => SetProperty(ref isBankAccount, value);
        }

        private bool isLoanAccount;
        public bool IsLoanAccount
        {
            get => isLoanAccount;
            set => SetProperty(ref isLoanAccount, value);
        }

        private bool isBillByBillVisible;
        public bool IsBillByBillVisible
        {
            get => isBillByBillVisible;
            set => SetProperty(ref isBillByBillVisible, value);
        }

        private bool isTaxAccount;
        public bool IsTaxAccount
        {
            get => isTaxAccount;
            set => SetProperty(ref isTaxAccount, value);
        }

        private bool isFixedAsset;
        public bool IsFixedAsset
        {
            get => isFixedAsset;
            set => SetProperty(ref isFixedAsset, value);
        }

        private bool isCapitalAccount;
        public bool IsCapitalAccount
        {
            get => isCapitalAccount;
            set => SetProperty(ref isCapitalAccount, value);
        }

        private bool _isGstDetailsEnabled;
        public bool IsGstDetailsEnabled
        {
            get => _isGstDetailsEnabled;
            set => SetProperty(ref _isGstDetailsEnabled, value);
        }

        private bool _isITCVisible;
        public bool IsITCVisible
        {
            get => _isITCVisible;
            set => SetProperty(ref _isITCVisible, value);
        }

        private bool _isRCMVisible;
        public bool IsRCMVisible
        {
            get => _isRCMVisible;
            set => SetProperty(ref _isRCMVisible, value);
        }

        /// <summary>
        /// Changing the name carries it into PrintName while the print name is empty or still the
        /// name, so a custom print name is kept.
        /// </summary>
        private string name;
        public string Name
        {
            get => name;
            set
            {
                string oldName = name;
                // SetProperty returns false when the value is unchanged, so PrintName is only
                // touched on a real change. Example: with Name "ABC" and PrintName "ABC", typing
                // "ABCD" makes PrintName "ABCD". With PrintName "ABC Traders", the print name
                // stays as it is.
                if (SetProperty(ref name, value) && (string.IsNullOrEmpty(PrintName) || PrintName == oldName))
                {
                    PrintName = value;
                }
            }
        }

        /// <summary>
        /// A new group recomputes every account-type flag, which also resets GSTType. It also
        /// clears the confirmations whose popups depend on the group, so they are shown again.
        /// </summary>
        private string group;
        public string Group
        {
            get => group;
            set
            {
                if (SetProperty(ref group, value))
                {
                    updateAccountTypeVisibility();

                    _creditLimitsConfirmed = false;
                    _depreciationConfirmed = false;
                    _brokerDetailsConfirmed = false;
                    _scheduleIIITaggingConfirmed = false;
                    _costCenterConfirmed = false;
                }
            }
        }

        private string ledgerType;
        public string LedgerType
        {
            get => ledgerType;
            set
            {
                if (SetProperty(ref ledgerType, value))
                {
                    // IsSubLedger is true only when the text equals the ledger type string for 1.
                    // populateDTO checks the same code before sending GLName.
                    IsSubLedger = value == MasterHelper.getLedgerTypeStr(1);
                    updateAccountTypeVisibility();
                }
            }
        }


        private bool isSubLedger;
        public bool IsSubLedger
        {
            get => isSubLedger;
            set => SetProperty(ref isSubLedger, value);
        }

        public bool IsLedgerTypeVisible
        {
            get => _isLedgerTypeVisible;
            set => SetProperty(ref _isLedgerTypeVisible, value);
        }

        public bool IsLedgerTypeEnabled
        {
            get => _isLedgerTypeEnabled;
            set => SetProperty(ref _isLedgerTypeEnabled, value);
        }

        private string ledgerName;
        public string LedgerName
        {
            get => ledgerName;
            set => SetProperty(ref ledgerName, value);
        }

        public string CategoryLabel
        {
            get => categoryLabel;
            set => SetProperty(ref categoryLabel, value);
        }

        private bool _isCategoryVisible;
        public bool IsCategoryVisible
        {
            get => _isCategoryVisible;
            set => SetProperty(ref _isCategoryVisible, value);
        }

        private string alias;
        public string Alias
        {
            get => alias;
            set
            {
                if (SetProperty(ref alias, value))
                {
                    _multiAliasConfirmed = false;
                }
            }
        }

        private string _imagePath;
        public string ImagePath
        {
            get => _imagePath;
            set => SetProperty(ref _imagePath, value);
        }

        /// <summary>
        /// Read from settings on each access. No change notification is raised for it.
        /// </summary>
        public bool IsImageControlVisible => CompSettings.EnableAccMastImage;


        /// <summary>
        /// With database image saving on, the path comes from loadFieldsFromDTO and is left as it
        /// is here. Otherwise the path is looked up from Name and Alias, and any failure leaves it
        /// empty.
        /// </summary>
        public void refreshImagePath()
        {
            if (!CompSettings.EnableAccMastImage)
            {
                ImagePath = "";
                return;
            }

            if (CompSettings.EnableAccMastImageSaving)
                return;

            try
            {

                ImagePath = Controller.Helpers.ImageHelper.getMasterImagePath(
                    inputCode: 2,
                    txt1: Name ?? "",
                    txt2: Alias ?? "");
            }

            catch { ImagePath = ""; }
        }

        private bool _isImageInDb;

        /// <summary>
        /// True only when provider is not 1, database image saving is on and an existing account is
        /// being modified.
        /// </summary>
        public bool IsImageMenuAvailable
        {
            get
            {
                return GlobalVars.provider != 1 &&
                       CompSettings.EnableAccMastImageSaving &&
                       _mode == 2;
            }
        }

        public RelayCommand SaveImageCommand { get; private set; }
        public RelayCommand EnlargeImageCommand { get; private set; }
        public RelayCommand ExtractImageCommand { get; private set; }
        public RelayCommand DeleteImageCommand { get; private set; }

        public event EventHandler<string> RequestEnlargeImage;
        public event EventHandler<string> ImageUpdated;

        /// <summary>
        /// Asks the registered IImageRepository whether an image is stored for _accountCode. A
        /// missing repository or an exception counts as no image. Raising CanExecuteChanged lets
        /// the bound buttons pick up the new state.
        /// </summary>
        public void refreshImageInDbCache()
        {
            try
            {
                var repo = ServiceRegistry.Resolve<IImageRepository>();
                _isImageInDb = repo?.imageExistsInDB(_accountCode, (short)1) ?? false;
            }
            catch { _isImageInDb = false; }

            SaveImageCommand?.RaiseCanExecuteChanged();
            EnlargeImageCommand?.RaiseCanExecuteChanged();
            ExtractImageCommand?.RaiseCanExecuteChanged();
            DeleteImageCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Chooses upload mode 1 for a new image, or mode 2 for an overwrite after the user
        /// confirms. It waits for the upload popup and then closes the form. If the existence check
        /// throws, nothing happens. Declining the overwrite returns without closing the form.
        /// </summary>
        private void saveImage(object a)
        {
            bool exists;
            try
            {
                var repo = ServiceRegistry.Resolve<IImageRepository>();
                exists = repo?.imageExistsInDB(_accountCode, (short)1) ?? false;
            }
            catch { return; }

            if (exists)
            {
                if (!PopupService.Instance.AskYesNo("Image Exist in Master. " +
                                       "Do you want to Overwrite Master Image in Database? ", "Save Images"))
                    return;

                openUploadImagesPopupSync(_accountCode, inputMode: 2);
            }
            else
            {
                openUploadImagesPopupSync(_accountCode, inputMode: 1);
            }

            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void enlargeImage(object a)
        {
            if (!string.IsNullOrEmpty(ImagePath))
                RequestEnlargeImage?.Invoke(this, ImagePath);
        }

        private void extractImage(object a)
        {
            // Both an empty path and a path to a missing file report that there is no image.
            if (string.IsNullOrEmpty(ImagePath))
            {
                PopupService.Instance.ShowError("No Image !",
                    "There is no image to extract.");
                return;
            }

            if (!System.IO.File.Exists(ImagePath))
            {
                PopupService.Instance.ShowError("No Image !",
                    "There is no image to extract.");
                return;
            }

            var sfd = new Microsoft.Win32.SaveFileDialog()
            {
                Title = "Extract Image",
                Filter = "JPEG (*.jpg)|*.jpg|JPEG (*.jpeg)|*.jpeg|Bitmap (*.bmp)|*.bmp|DIB (*.dib)|*.dib|EMF (*.emf)|*.emf|GIF (*.gif)|*.gif|WMF (*.wmf)|*.wmf"
            };

            if (sfd.ShowDialog() != true)
                return;

            try
            {
                // A path ending in "pdf" in any case, such as "scan.PDF", is copied byte for byte.
                // Any other file is decoded and written with BmpBitmapEncoder, whatever filter the
                // user picked.
                if (ImagePath.Length >= 3 &&
                    string.Equals(ImagePath.Substring(ImagePath.Length - 3), "Pdf",
                                  StringComparison.OrdinalIgnoreCase))
                {
                    System.IO.File.Copy(ImagePath, sfd.FileName, true);
                }
                else
                {
                    var srcBmp = new System.Windows.Media.Imaging.BitmapImage();
                    srcBmp.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the source file is not kept
                    // open. IgnoreImageCache forces a fresh decode of a file that may have
                    // changed, and Freeze makes the bitmap read-only.
                    srcBmp.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    srcBmp.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                    srcBmp.UriSource = new Uri(ImagePath, UriKind.Absolute);
                    srcBmp.EndInit();
                    srcBmp.Freeze();

                    var encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                    encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(srcBmp));
                    // Create truncates an existing target file, so only the encoded data remains.
                    using (var stream = System.IO.File.Create(sfd.FileName))
                        encoder.Save(stream);
                }
            }
            catch (Exception e)
            {
                PopupService.Instance.ShowError("Could not Extract Image !", e.Message);
            }
        }

        /// <summary>
        /// After confirmation, deletes the stored image for _accountCode, clears the path and the
        /// cache flag, refreshes the command states and raises ImageUpdated with an empty path. An
        /// error is shown and leaves this state as it was.
        /// </summary>
        private void deleteImage(object a)
        {
            if (!PopupService.Instance.AskYesNo("Do you want to Delete Master Image ? ",
                                   "Delete Images"))
                return;

            try
            {
                var repo = ServiceRegistry.Resolve<IImageRepository>();
                repo?.deleteImageFromDatabase(_accountCode, (short)1);

                ImagePath = "";
                _isImageInDb = false;
                EnlargeImageCommand?.RaiseCanExecuteChanged();
                ExtractImageCommand?.RaiseCanExecuteChanged();
                DeleteImageCommand?.RaiseCanExecuteChanged();
                ImageUpdated?.Invoke(this, "");
            }
            catch (Exception e)
            {
                PopupService.Instance.ShowError("Could not Delete Image !", e.Message);
            }
        }

        /// <summary>
        /// Shows the upload popup through PopupService rather than CurrentPopupPage. It then blocks
        /// in a nested DispatcherFrame until PopupService raises PopupCloseRequested. stopFrame
        /// posts the stop at Background priority, so work queued by the closing popup runs before
        /// this method returns. Handlers are attached before the early return on PopupForceClosed
        /// and removed in finally in every case.
        /// </summary>
        private void openUploadImagesPopupSync(int p_code, int inputMode)
        {
            var popup = new frmUploadImages(true);
            // inputMode is 1 when the caller found no stored image and 2 when the user confirmed
            // an overwrite.
            popup.ViewModel.SetData(p_code, 1, inputMode, (short)MasterType.Account);

            var frame = new System.Windows.Threading.DispatcherFrame();

            Action stopFrame = () =>
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    new Action(() => frame.Continue = false),
                    System.Windows.Threading.DispatcherPriority.Background);
            };

            EventHandler closeRequestedHandler = (s, e) => stopFrame();

            PropertyChangedEventHandler viewModelPropertyChangedHandler = (s, e) =>
            {
                if (e.PropertyName == nameof(PopupForceClosed) && this.PopupForceClosed)
                    stopFrame();
            };

            PopupService.Instance.PopupCloseRequested += closeRequestedHandler;
            this.PropertyChanged += viewModelPropertyChangedHandler;

            try
            {
                if (this.PopupForceClosed) return;

                PopupService.Instance.Show(popup);
                System.Windows.Threading.Dispatcher.PushFrame(frame);
            }
            finally
            {
                // Unsubscribe always, even if an exception occurs
                PopupService.Instance.PopupCloseRequested -= closeRequestedHandler;
                this.PropertyChanged -= viewModelPropertyChangedHandler;
            }
        }


        /// <summary>
        /// Runs after a successful save outside Cloud Sync review. It returns silently when images
        /// or database saving are off, when provider is 1, or when no saved code can be found. In
        /// create mode the code is looked up by the new name, because _accountCode is still 0. With
        /// no image file or nothing stored yet, it asks to save with mode 1; otherwise it asks to
        /// overwrite with mode 2. For example, a set ImagePath plus an existing stored image leads
        /// to mode 2.
        /// </summary>
        private void runSaveTimeImageDbPromptSync()
        {
            if (!CompSettings.EnableAccMastImage) return;
            if (!CompSettings.EnableAccMastImageSaving) return;
            if (GlobalVars.provider == 1) return;

            int savedCode = _accountCode;
            if (_mode == 1)
            {
                try { savedCode = masterService?.getMasterCode(Name ?? "", (short)MasterType.Account) ?? 0; }
                catch { savedCode = 0; }
            }
            if (savedCode <= 0) return;

            bool noFile, existsInDb;
            try
            {
                var repo = ServiceRegistry.Resolve<IImageRepository>();
                noFile = string.IsNullOrEmpty(ImagePath);
                existsInDb = repo?.imageExistsInDB(savedCode, (short)1) ?? false;
            }
            catch { return; }

            bool defaultSave = noFile || !existsInDb;
            int inputMode = defaultSave ? 1 : 2;
            string promptText = defaultSave
                ? "Do you want to Save Master Image in Database? "
                : "Image Exist in Master. Do you want to Overwrite Master Image in Database? ";

            if (!PopupService.Instance.AskYesNo(promptText, "Save Images"))
                return;

            openUploadImagesPopupSync(savedCode, inputMode);
        }

        private string printName;
        public string PrintName
        {
            get => printName;
            set => SetProperty(ref printName, value);
        }

        private string address;
        public string Address
        {
            get => address;
            set => SetProperty(ref address, value);
        }

        private string country;
        public string Country
        {
            get => country;
            set
            {
                // Re-evaluates state visibility, which may clear State.
                if (SetProperty(ref country, value))
                {
                    recomputeStateVisibility();
                }
            }
        }

        public bool IsStateVisible
        {
            get => isStateVisible;
            set => SetProperty(ref isStateVisible, value);
        }

        private string state;
        public string State
        {
            get => state;
            set => SetProperty(ref state, value);
        }

        private string gstin;
        public string GSTIN
        {
            get => gstin;
            // A new GSTIN drops any earlier "continue anyway" answer, so validateGSTINField checks
            // it again.
            set { if (SetProperty(ref gstin, value)) _gstinContinueAck = false; }
        }

        private string itPan;
        public string ITPAN
        {
            get => itPan;
            set => SetProperty(ref itPan, value);
        }

        private string email;
        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        private string mobile;
        public string Mobile
        {
            get => mobile;
            set => SetProperty(ref mobile, value);
        }

        private string whatsApp;
        public string WhatsApp
        {
            get => whatsApp;
            // A new WhatsApp number drops any earlier "continue anyway" answer, so
            // validateWhatsApp warns again.
            set { if (SetProperty(ref whatsApp, value)) _whatsAppContinueAck = false; }
        }

        private string pin;
        public string PIN
        {
            get => pin;
            set => SetProperty(ref pin, value);
        }

        private string station;
        public string Station
        {
            get => station;
            set => SetProperty(ref station, value);
        }

        private string transport;
        public string Transport
        {
            get => transport;
            set => SetProperty(ref transport, value);
        }

        private string accountNo;
        public string AccountNo
        {
            get => accountNo;
            set => SetProperty(ref accountNo, value);
        }

        private string ifscCode;
        public string IFSCCode
        {
            get => ifscCode;
            set => SetProperty(ref ifscCode, value);
        }

        private string swiftCode;
        public string SwiftCode
        {
            get => swiftCode;
            set => SetProperty(ref swiftCode, value);
        }

        public string BillByBill
        {
            get => billByBill;
            set
            {
                if (SetProperty(ref billByBill, value))
                {
                    // Changing the bill-by-bill flag, like changing the opening balance below,
                    // means the stored bill details must be confirmed again at save.
                    _bbDetailsConfirmed = false;
                }
            }
        }

        public string BranchwiseBalReq
        {
            get => branchwiseBalReq;
            set
            {
                if (SetProperty(ref branchwiseBalReq, value))
                {
                    // The checkbox property is derived from this string, so its change is raised
                    // here too.
                    OnPropertyChanged(nameof(IsBranchwiseBalReqChecked));
                }
            }
        }

        /// <summary>
        /// Maps the checkbox to "Y" or "N" and reads it case-insensitively. A real change also runs
        /// validateBranchwiseBalReq, which opens the branchwise popup only when the new value is
        /// "Y".
        /// </summary>
        public bool IsBranchwiseBalReqChecked
        {
            get => string.Equals(BranchwiseBalReq, "Y", StringComparison.OrdinalIgnoreCase);
            set
            {
                string newVal = value ? "Y" : "N";
                if (BranchwiseBalReq != newVal)
                {
                    BranchwiseBalReq = newVal;
                    validateBranchwiseBalReq();
                }
            }
        }

        private bool isBranchwiseBalReqVisible;
        public bool IsBranchwiseBalReqVisible
        {
            get => isBranchwiseBalReqVisible;
            set => SetProperty(ref isBranchwiseBalReqVisible, value);
        }

        public string CreditDaysSale
        {
            get => creditDaysSale;
            set => SetProperty(ref creditDaysSale, value);
        }

        public string CreditDaysPurchase
        {
            get => creditDaysPurchase;
            set => SetProperty(ref creditDaysPurchase, value);
        }

        public string InterestRateRec
        {
            get => interestRateRec;
            set => SetProperty(ref interestRateRec, value);
        }

        public string InterestRatePay
        {
            get => interestRatePay;
            set => SetProperty(ref interestRatePay, value);
        }

        private string taxType;
        public string TaxType
        {
            get => taxType;
            set => SetProperty(ref taxType, value);
        }

        private string gstType;
        public string GSTType
        {
            get => gstType;
            set
            {
                // Re-evaluates which GST detail fields apply for the new dealer type.
                if (SetProperty(ref gstType, value))
                {
                    updateGstDetailsVisibility();
                }
            }
        }

        private string taxCategory;
        public string TaxCategory
        {
            get => taxCategory;
            set => SetProperty(ref taxCategory, value);
        }

        private string hsnCode;
        public string HSNCode
        {
            get => hsnCode;
            set => SetProperty(ref hsnCode, value);
        }

        private string itcEligibility;
        public string ITCEligibility
        {
            get => itcEligibility;
            set => SetProperty(ref itcEligibility, value);
        }

        private string rcmNature;
        public string RCMNature
        {
            get => rcmNature;
            set => SetProperty(ref rcmNature, value);
        }

        public string OpBal
        {
            get => opBal;
            set
            {
                if (SetProperty(ref opBal, value))
                {
                    _bbDetailsConfirmed = false;
                }
            }
        }

        public string DrCr
        {
            get => drCr;
            set => SetProperty(ref drCr, value);
        }

        /// <summary>
        /// Builds the follow-up popups for the chosen group and opens the first one. The queue is
        /// cleared first, so choosing another group does not stack popups. Order: credit limits for
        /// ifParty or ifBankOD groups, depreciation for fixed assets, party or capital TDS, expense
        /// TDS, notes, cost centres when sub-ledgers are not kept, then optional fields. Settings
        /// gate each entry. An empty Group does nothing.
        /// </summary>
        public void ValidateGroup()
        {
            if (string.IsNullOrEmpty(Group)) return;

            long groupCode = MasterHelper.masterName2CodeIfExist(Group, (short)MasterType.Group);
            _validationPopupQueue.Clear();

            if (CompSettings.CreditLimits)
            {
                if (MasterHelper.ifParty(groupCode) || MasterHelper.ifBankOD(groupCode))
                {
                    _validationPopupQueue.Enqueue(() => RequestShowCreditLimits?.Invoke());
                }
            }

            if (MasterHelper.ifFixedAsset(groupCode))
            {
                _validationPopupQueue.Enqueue(() => RequestShowDepreciation?.Invoke());
            }

            if (CompSettings.TDSReports || CompSettings.TCSReports)
            {
                bool isParty = MasterHelper.ifParty(groupCode);
                bool isCapital = MasterHelper.ifCapital(groupCode);
                if (isParty || isCapital)
                {
                    _validationPopupQueue.Enqueue(() => ShowTDSInfoForPartyLoan());
                }
            }

            if (MasterHelper.ifExpense(groupCode) && CompSettings.TDSReports)
            {
                _validationPopupQueue.Enqueue(() => ShowTDSInfoForExpenseAcc());
            }

            if (CompSettings.EnableAccMastNotes)
            {
                _validationPopupQueue.Enqueue(() => RequestShowNotes?.Invoke());
            }

            if (!CompSettings.MaintainSubLedger && CompSettings.CostCentres)
            {
                // In create mode, the first time a group under group code 109 is chosen,
                // CostCenterApplicable is switched on. After that, _ccApplicableDefaultVal stops
                // this default from overriding the user's later choice.
                if (_mode == 1 && MasterHelper.ifChild(groupCode, 109L) && !_ccApplicableDefaultVal)
                {
                    CostCenterApplicable = true;
                }
                _validationPopupQueue.Enqueue(() => ShowCostCentreInfo());
                _ccApplicableDefaultVal = true;
            }

            if (new MastConfigService().HasOptionalFields(2))
            {
                _validationPopupQueue.Enqueue(() => OpenOptionalFields());
            }

            ProcessNextValidationPopup();
        }

        /// <summary>
        /// Cost centre prompt for the sub-ledger setup. It is shown only when cost centres are on
        /// and the ledger type saves as a general ledger, and it applies the same one-time default
        /// as ValidateGroup.
        /// </summary>
        public void ValidateLedgerType()
        {
            if (!CompSettings.MaintainSubLedger) return;
            if (!CompSettings.CostCentres || !SavingAsGeneralLedger()) return;

            if (_mode == 1 && MasterHelper.ifChild(MasterHelper.masterName2CodeIfExist(Group, (short)MasterType.Group), 109L) && !_ccApplicableDefaultVal)
            {
                CostCenterApplicable = true;
            }
            _ccApplicableDefaultVal = true;
            ShowCostCentreInfo();
        }

        /// <summary>
        /// Runs the next queued popup and keeps the processing flag set. Once the queue is empty
        /// the flag is cleared, so ordinary ClosePopup calls stop advancing the queue.
        /// </summary>
        public void ProcessNextValidationPopup()
        {
            if (_validationPopupQueue.Count > 0)
            {
                _isProcessingValidationPopups = true;
                _validationPopupQueue.Dequeue()?.Invoke();
                return;
            }
            _isProcessingValidationPopups = false;
        }

        /// <summary>
        /// Opens the multiple alias form only when that feature is on and no other popup is
        /// showing.
        /// </summary>
        public void ValidateAlias()
        {
            if (IsPopupOpen) return;

            if (CompSettings.MaintainAccMultipleAlias)
            {
                OpenMultiAliasForm();
            }
        }

        public void ConfirmBrokerDetails()
        {
            _brokerDetailsConfirmed = true;
        }

        public void ConfirmScheduleIIITagging()
        {
            _scheduleIIITaggingConfirmed = true;
        }

        public void ConfirmCostCenter()
        {
            _costCenterConfirmed = true;
        }

        public void ConfirmBRS()
        {
            _brsConfirmed = true;
        }

        /// <summary>
        /// Save-time checks and popups that run after validateInputs. Each step runs only while the
        /// earlier ones passed: data freezing, dealer type against GSTIN, Schedule III tagging,
        /// bill-by-bill details, branch balance totals, bank reconciliation cheques, then the
        /// master series group. The popups here block until closed, and closing one without saving
        /// usually makes the method return false. PopupForceClosed is cleared first, so a force
        /// close from an earlier attempt does not end these waits at once.
        /// </summary>
        public bool ProcessAtSaving()
        {
            string freezeMsg = null;
            bool isValid = true;
            PopupForceClosed = false;
            isValid = validateInputs();

            if (isValid && CompSettings.DataFreezed4Account)
            {
                double newOpBal;
                // The balance is signed debit-negative for the freeze check: "250.00" with "D"
                // becomes -250. Text that does not parse counts as 0.
                double.TryParse(OpBal ?? "0", out newOpBal);
                if (string.Equals(DrCr, "D", StringComparison.OrdinalIgnoreCase)) newOpBal = -newOpBal;

                bool ifNew = false;
                int groupCode = MasterHelper.masterName2CodeIfExist(Group ?? "", (short)MasterType.Group, ref ifNew);
                // In create mode there is no old group, so 0 is passed.
                int oldGroupCode = _mode == 2 ? MasterHelper.masterName2CodeIfExist(_oldGroupName ?? "", (short)MasterType.Group, ref ifNew) : 0;

                if (!FreezingService.CanSaveAccountMaster(_mode == 2, _accountCode, groupCode, oldGroupCode, newOpBal, _oldOpBal, _oldGroupName, Group, ref freezeMsg))
                {
                    PopupService.Instance.ShowError("Can't Save", freezeMsg);
                    isValid = false;
                }
            }

            // Runs when CompSettings.Country is 1 and the group is party, cash or bank. A dealer
            // type of 0 with a GSTIN is refused. Types 1, 2, 3 and 5 without a GSTIN ask whether
            // to switch to the type 0 dealer string, and refusing stops the save.
            if (isValid && CompSettings.Country == 1 && IsPartyCashBank)
            {
                var dealerService = new AccountService();
                int dealerType = dealerService.getTypeOfDealer(GSTType);
                if (dealerType == 0 && !string.IsNullOrWhiteSpace(GSTIN))
                {
                    PopupService.Instance.ShowError("Can't proceed !",
                        "You have specified GSTIN/UIN, but 'Type of Dealer' is " + MasterHelper.getDealerStr4GST(0) + ".");
                    isValid = false;
                }
                else if (dealerType == 1 || dealerType == 2 || dealerType == 3 || dealerType == 5)
                {
                    if (string.IsNullOrWhiteSpace(GSTIN))
                    {
                        if (PopupService.Instance.AskYesNo("You have selected 'Type of Dealer' as " + GSTType +
                                " but GSTIN/UIN is not specified. Do you want to set Type of Dealer as 'Un-Registered'?", "Warning !"))
                        {
                            GSTType = MasterHelper.getDealerStr4GST(0);
                        }
                        else
                        {
                            isValid = false;
                        }
                    }
                }
            }

            // Looked up here and reused by the bank reconciliation step below.
            long groupCodeForChecks = MasterHelper.masterName2CodeIfExist(Group, (short)MasterType.Group);
            bool asGeneralLedger = SavingAsGeneralLedger();

            // With Schedule III accounts on and CompSettings.Country 1, the tagging popup appears
            // until it is confirmed. A group change asks again.
            if (isValid && CompSettings.Country == 1 && CompSettings.ScheduleIIIAccounts && !_scheduleIIITaggingConfirmed)
            {
                isValid = showScheduleIIITagging();
                if (isValid)
                    _scheduleIIITaggingConfirmed = true;
            }

            if (isValid)
            {
                bool branchwiseEnabled;
                // In create mode, a user tied to a branch gets this setting from the accounts
                // configuration, and a lookup failure counts as off. Otherwise the form's
                // BranchwiseBalReq decides.
                if (_mode == 1 && MasterHelper.getBranchCodeForCurUser() != 0)
                {
                    try
                    {
                        branchwiseEnabled = Controller.BusyObjects.BusyObj.os1.CheckIfBranchWiseIsEnabledInAccEntries();
                    }
                    catch
                    {
                        branchwiseEnabled = false;
                    }
                }
                else
                {
                    branchwiseEnabled = BranchwiseBalReq == "Y";
                }

                // With branchwise balances and bill-by-bill on a general ledger, references are
                // edited per branch. Otherwise, with bill-by-bill on and a non-zero balance, one
                // popup covers the whole balance. Before that popup, every row gets branch code 0,
                // so the single page holds them all.
                if (branchwiseEnabled && CompSettings.BillByBill && BillByBill == "Y" && asGeneralLedger)
                {
                    isValid = showBBDetailsBranchwise();
                }
                else if (IsBillByBillEnabled() && !_bbDetailsConfirmed)
                {
                    if (_bbDetailsData != null)
                    {
                        foreach (var bb in _bbDetailsData)
                        {
                            bb.tmpBranchCode = 0;
                        }
                    }
                    isValid = showBBDetails();
                    if (isValid)
                        _bbDetailsConfirmed = true;
                }
            }

            // A user with branch code 0 who uses branchwise balances is warned when the branches
            // do not add up. Example: an opening balance of 1000.00 C against branch balances of
            // 600 and 300 gives 1000 versus 900, and the user may still choose to continue.
            if (isValid && MasterHelper.getBranchCodeForCurUser() == 0 && BranchwiseBalReq == "Y")
            {
                double branchTotal = 0;
                foreach (var obw in _opBalsBranchwise)
                {
                    branchTotal += obw.BaseCurOpBal;
                }

                double opb;
                double signedOpBal = (DrCr == "D" ? -1 : 1) * (double.TryParse(OpBal, out opb) ? opb : 0);
                if (!CommonFnc.EqualNums(signedOpBal, branchTotal) &&
                    !PopupService.Instance.AskYesNo("Branch-Wise balances and opening balance are not equal. Would you like to continue ?", "Balances Mismatch"))
                {
                    isValid = false;
                }
            }

            if (isValid)
            {
                // Bank groups saved as general ledgers, with bank reconciliation on, ask for
                // opening cheques until confirmed. For any other account the cheque lists are
                // emptied and the confirmation is cleared, so no cheques are saved with it.
                if (CompSettings.EnableBankReco && asGeneralLedger && MasterHelper.ifBank(groupCodeForChecks) && !_brsConfirmed)
                {
                    isValid = showBRSOpeningDetails();
                    if (isValid)
                        _brsConfirmed = true;
                }
                else if (!CompSettings.EnableBankReco || !asGeneralLedger || !MasterHelper.ifBank(groupCodeForChecks))
                {
                    ChequesDepositedDetails = new List<OpDetailDTO>();
                    ChequesIssuedDetails = new List<OpDetailDTO>();
                    _brsConfirmed = false;
                }
            }

            if (isValid)
            {
                // Runs last, so the master series popup appears only after every other check has
                // passed.
                isValid = showMasterSeriesGroup();
            }

            return isValid;
        }

        /// <summary>
        /// True when bill-by-bill is on both in settings and for this account, and the opening
        /// balance parses to a non-zero value. Unparsable text counts as 0, so the result is then
        /// false.
        /// </summary>
        public bool IsBillByBillEnabled()
        {
            double opBalValue;
            double.TryParse(OpBal, out opBalValue);
            return CompSettings.BillByBill && BillByBill == "Y" && opBalValue != 0;
        }

        public void ShowScheduleIIITagging()
        {
            RequestShowScheduleIIITagging?.Invoke();
        }

        public void ShowBBDetails()
        {
            RequestShowBBDetails?.Invoke();
        }

        public void ConfirmBBDetails()
        {
            _bbDetailsConfirmed = true;
        }

        public void SetBBDetailsData(List<BillByBillDetDto> data)
        {
            _bbDetailsData = data;
        }

        public List<BillByBillDetDto> GetBBDetailsData()
        {
            return _bbDetailsData;
        }

        /// <summary>
        /// Name of the bill reference group from settings, or empty if the lookup throws. It is
        /// passed to each bill-by-bill details page.
        /// </summary>
        public string GetConfigI30Name()
        {
            try
            {
                return CommonFnc.bbRefGroupCode2Name(CompSettings.BillRefGroupWith);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Shows the Schedule III page, seeded with any existing tags, and waits until it closes.
        /// Closing copies both tag strings back and counts as confirmed. The result is therefore
        /// false only when the wait ends through PopupForceClosed.
        /// </summary>
        private bool showScheduleIIITagging()
        {
            bool isComplete = false;
            bool isConfirmed = false;

            var taggingPage = new FrmTaggingScheduleIIIAccounts(0);
            var pageVm = taggingPage.DataContext as FrmTaggingScheduleIIIAccountsViewModel;
            if (pageVm != null)
            {
                if (!string.IsNullOrEmpty(SchIIIBalanceSheet) || !string.IsNullOrEmpty(SchIIIProfitLoss))
                {
                    pageVm.SetInitialValues(SchIIIBalanceSheet, SchIIIProfitLoss);
                }

                pageVm.CloseRequested += (s, e) =>
                {
                    string bsTagging = pageVm.GetBalanceSheetTaggingInt();
                    string plTagging = pageVm.GetProfitLossTaggingInt();
                    SchIIIBalanceSheet = bsTagging;
                    SchIIIProfitLoss = plTagging;
                    isConfirmed = true;
                    ClosePopup();
                    isComplete = true;
                };
            }

            CurrentPopupPage = taggingPage;
            IsPopupOpen = true;

            // Each Invoke at Background priority lets the dispatcher first run pending
            // higher-priority work, such as input and rendering. The popup stays usable while this
            // loop polls the two flags.
            while (!isComplete && !PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            return isConfirmed;
        }

        /// <summary>
        /// Shows the single bill-by-bill page for the whole opening balance. Credit days come from
        /// CreditDaysSale for a debit balance and from CreditDaysPurchase for a credit one. Rows
        /// are stored only when the page reports a save, but any close through RequestClose returns
        /// true. It returns false when the page cannot be built or lacks the expected view model.
        /// </summary>
        private bool showBBDetails()
        {
            bool isConfirmed = false;
            List<BillByBillDetDto> existingDetails = GetBBDetailsData();
            string refGroupName = GetConfigI30Name();
            int creditDays = 0;
            if (DrCr == "D")
                int.TryParse(CreditDaysSale, out creditDays);
            else
                int.TryParse(CreditDaysPurchase, out creditDays);

            FrmBBDetOfOpBal bbPage;
            try
            {
                if (existingDetails != null && existingDetails.Count > 0)
                    bbPage = new FrmBBDetOfOpBal(existingDetails, refGroupName, creditDays);
                else
                    bbPage = new FrmBBDetOfOpBal((List<BillByBillDetDto>)null, refGroupName, creditDays);
            }
            catch (Exception)
            {
                return false;
            }

            var waitFrame = new System.Windows.Threading.DispatcherFrame();

            PropertyChangedEventHandler handler = (s, ev) =>
            {
                if (ev.PropertyName == nameof(IsPopupOpen) && !IsPopupOpen)
                {
                    waitFrame.Continue = false;
                }
                else if (ev.PropertyName == nameof(PopupForceClosed) && PopupForceClosed)
                {
                    waitFrame.Continue = false;
                }
            };
            PropertyChanged += handler;

            var pageVm = bbPage.DataContext as FrmBBDetOfOpBalViewModel;
            if (pageVm == null)
            {
                // The handler was attached before the view model check, so it is removed here as
                // well.
                PropertyChanged -= handler;
                return false;
            }

            pageVm.OriginalTotalAmount = OpBal ?? "0.00";
            pageVm.OriginalTotalDC = DrCr == "D" ? "D" : "C";
            double opb;
            // The header gets the signed balance, such as -500 for "500.00" with "D", together
            // with whether branchwise balances are on and branch code 0.
            pageVm.setHeaderInfo(Name, (DrCr == "D" ? -1 : 1) * (double.TryParse(OpBal, out opb) ? opb : 0), BranchwiseBalReq == "Y", 0L);

            pageVm.RequestClose += (s, e) =>
            {
                if (e.IsSaved && e.BBDetails != null)
                {
                    SetBBDetailsData(e.BBDetails);
                }
                isConfirmed = true;
                ClosePopup();
            };

            CurrentPopupPage = bbPage;
            IsPopupOpen = true;

            try
            {
                System.Windows.Threading.Dispatcher.PushFrame(waitFrame);
            }
            finally
            {
                PropertyChanged -= handler;
            }

            return isConfirmed;
        }

        /// <summary>
        /// Works only when branchwise balances are turned on. It records the current branch total
        /// and opens the branchwise popup. If entry completes while the opening balance is zero, or
        /// the branch total changed, it copies the new total into the opening balance, provided
        /// CommonFnc.CanChangeOpBal allows that. Example: branches adding up to -750 set OpBal to
        /// "750.00" and DrCr to "D"; +750 gives "C".
        /// </summary>
        public void validateBranchwiseBalReq()
        {
            if (BranchwiseBalReq != "Y") return;

            m_LastBal = 0;
            foreach (var obw in _opBalsBranchwise)
            {
                m_LastBal += obw.BaseCurOpBal;
            }

            double branchOpBal;
            if (getBranchwiseOpBal(out branchOpBal))
            {
                double opb;
                if (CommonFnc.IfZero(double.TryParse(OpBal, out opb) ? opb : 0) || !CommonFnc.EqualNums(m_LastBal, branchOpBal))
                {
                    string reason;
                    if (CommonFnc.CanChangeOpBal(MasterConstants.ACC_MAST, out reason))
                    {
                        OpBal = Math.Abs(branchOpBal).ToString("F2");
                        DrCr = branchOpBal > 0 ? "C" : "D";
                    }
                }
            }
        }

        /// <summary>
        /// Shows the branchwise opening balance page with the current name, side, signed balance,
        /// branch list and group. When the page reports EntryDone, its rows replace
        /// _opBalsBranchwise and their total comes back through p_OpBal. Otherwise p_OpBal stays 0
        /// and the method returns false.
        /// </summary>
        private bool getBranchwiseOpBal(out double p_OpBal)
        {
            p_OpBal = 0;

            frmBranchwiseOpBal branchPage;
            try
            {
                branchPage = new frmBranchwiseOpBal(true);
            }
            catch (Exception)
            {
                return false;
            }

            var pageVm = branchPage.DataContext as frmBranchwiseOpBalViewModel;
            if (pageVm == null) return false;

            double opb;
            pageVm.SetData(Name, DrCr, (DrCr == "D" ? -1 : 1) * (double.TryParse(OpBal, out opb) ? opb : 0), _opBalsBranchwise, Group);

            var waitFrame = new System.Windows.Threading.DispatcherFrame();

            PropertyChangedEventHandler handler = (s, ev) =>
            {
                if (ev.PropertyName == nameof(IsPopupOpen) && !IsPopupOpen)
                {
                    waitFrame.Continue = false;
                }
                else if (ev.PropertyName == nameof(PopupForceClosed) && PopupForceClosed)
                {
                    waitFrame.Continue = false;
                }
            };
            PropertyChanged += handler;

            bool entryDone = false;
            double opBalFromPopup = 0;

            pageVm.CloseRequested += (s, e) =>
            {
                if (pageVm.EntryDone)
                {
                    entryDone = true;
                    _opBalsBranchwise = pageVm.GetData(out opBalFromPopup);
                }
                ClosePopup();
            };

            CurrentPopupPage = branchPage;
            IsPopupOpen = true;

            try
            {
                System.Windows.Threading.Dispatcher.PushFrame(waitFrame);
            }
            finally
            {
                PropertyChanged -= handler;
            }

            p_OpBal = opBalFromPopup;
            return entryDone;
        }

        /// <summary>
        /// Drops bill references tied to a branch that no longer has a branchwise balance. Rows
        /// with branch code 0 are kept.
        /// </summary>
        private void deleteBranchIfBranchDoesNotExist()
        {
            if (_bbDetailsData == null) return;

            _bbDetailsData.RemoveAll(udtRef =>
                udtRef.tmpBranchCode != 0 &&
                !_opBalsBranchwise.Exists(udtOpBal => udtOpBal.tmpBranchCode == udtRef.tmpBranchCode));
        }

        /// <summary>
        /// Edits the references of one branch inside p_Col; branch 0 stands for references not tied
        /// to any branch. refValue is the signed amount they should cover, so -250 shows as
        /// "250.00" and "D". CrossBranchRefValidator lets the page check its rows against the other
        /// branches in p_Col. On a save the branch's rows are replaced in p_Col itself and the
        /// method returns true. Closing without saving leaves p_Col unchanged and returns false.
        /// </summary>
        private bool getUpdatedBillReferences(List<BillByBillDetDto> p_Col, double refValue, long p_BranchCode)
        {
            // Credit days here come from CreditDaysPurchase for a debit balance and from
            // CreditDaysSale otherwise.
            int creditDays = 0;
            if (DrCr == "D")
                int.TryParse(CreditDaysPurchase, out creditDays);
            else
                int.TryParse(CreditDaysSale, out creditDays);

            // Only this branch's rows are passed. With none, the page receives null and opens
            // empty.
            List<BillByBillDetDto> branchRows = p_Col?.FindAll(r => r.tmpBranchCode == p_BranchCode) ?? new List<BillByBillDetDto>();
            bool hasRows = branchRows.Count > 0;

            FrmBBDetOfOpBal bbPage;
            try
            {
                bbPage = new FrmBBDetOfOpBal(hasRows ? branchRows : null, GetConfigI30Name(), creditDays);
            }
            catch (Exception)
            {
                return false;
            }

            var pageVm = bbPage.DataContext as FrmBBDetOfOpBalViewModel;
            if (pageVm == null) return false;

            pageVm.OriginalTotalAmount = Math.Abs(refValue).ToString("F2");
            pageVm.OriginalTotalDC = refValue < 0 ? "D" : "C";
            pageVm.OPBalBranchWise = BranchwiseBalReq == "Y";
            pageVm.InputBranchCode = (int)p_BranchCode;
            pageVm.setHeaderInfo(Name, refValue, BranchwiseBalReq == "Y", p_BranchCode);
            pageVm.CrossBranchRefValidator = rows => FrmBBDetOfOpBalViewModel.FindCrossBranchDuplicateRef(rows, p_Col, p_BranchCode);

            var waitFrame = new System.Windows.Threading.DispatcherFrame();

            PropertyChangedEventHandler handler = (s, ev) =>
            {
                if (ev.PropertyName == nameof(IsPopupOpen) && !IsPopupOpen)
                {
                    waitFrame.Continue = false;
                }
                else if (ev.PropertyName == nameof(PopupForceClosed) && PopupForceClosed)
                {
                    waitFrame.Continue = false;
                }
            };
            PropertyChanged += handler;

            bool entryDone = false;

            pageVm.RequestClose += (s, e) =>
            {
                if (e.IsSaved && e.BBDetails != null)
                {
                    // The branch's old rows are removed before the saved ones are added, so p_Col
                    // never holds both sets.
                    p_Col.RemoveAll(r => r.tmpBranchCode == p_BranchCode);
                    p_Col.AddRange(e.BBDetails);
                    entryDone = true;
                }
                ClosePopup();
            };

            CurrentPopupPage = bbPage;
            IsPopupOpen = true;

            try
            {
                System.Windows.Threading.Dispatcher.PushFrame(waitFrame);
            }
            finally
            {
                PropertyChanged -= handler;
            }

            return entryDone;
        }

        /// <summary>
        /// Walks through the bill-by-bill pages needed for branchwise balances. It returns false if
        /// any of them closes without saving, but still shows the rest. A user with branch code 0
        /// and branch balances gets one page per branch, then one for the remainder. With no branch
        /// balances, a non-zero balance gets a single page over all rows, and a zero balance shows
        /// one only if rows exist. A user tied to a branch edits that branch's rows, or loses them
        /// when the balance is zero.
        /// </summary>
        private bool showBBDetailsBranchwise()
        {
            bool result = true;
            double opb;
            double balance = (DrCr == "D" ? -1 : 1) * (double.TryParse(OpBal, out opb) ? opb : 0);
            long userBranch = MasterHelper.getBranchCodeForCurUser();

            if (_bbDetailsData == null)
            {
                _bbDetailsData = new List<BillByBillDetDto>();
            }

            if (userBranch == 0)
            {
                if (_opBalsBranchwise.Count != 0)
                {
                    deleteBranchIfBranchDoesNotExist();

                    double branchTotal = 0;
                    foreach (var obw in _opBalsBranchwise)
                    {
                        branchTotal += obw.BaseCurOpBal;
                        if (!getUpdatedBillReferences(_bbDetailsData, obw.BaseCurOpBal, obw.tmpBranchCode))
                            result = false;
                    }

                    // Remainder not covered by branches. Example: an opening balance of -1000 with
                    // branches at -600 and -300 leaves -100, so a last page opens for -100. It
                    // also opens at zero when unbranched rows remain.
                    balance -= branchTotal;
                    bool hasUnbranchedRefs = _bbDetailsData.Exists(r => r.tmpBranchCode == 0);
                    if ((balance != 0 || hasUnbranchedRefs) && !getUpdatedBillReferences(_bbDetailsData, balance, 0L))
                        result = false;
                }
                else if (!CommonFnc.IfZero(Math.Abs(balance)))
                {
                    foreach (var bb in _bbDetailsData)
                    {
                        bb.tmpBranchCode = 0;
                    }
                    if (!getUpdatedBillReferences(_bbDetailsData, balance, 0L))
                        result = false;
                }
                else if (_bbDetailsData.Count > 0 && !getUpdatedBillReferences(_bbDetailsData, balance, 0L))
                {
                    result = false;
                }
            }
            else if (!CommonFnc.IfZero(Math.Abs(balance)))
            {
                if (!getUpdatedBillReferences(_bbDetailsData, balance, userBranch))
                    result = false;
            }
            else
            {
                // A zero balance for the user's branch leaves no references for that branch.
                _bbDetailsData.RemoveAll(r => r.tmpBranchCode == userBranch);
            }

            return result;
        }

        /// <summary>
        /// Notes page limited to the configured number of characters per line. Saving replaces
        /// AccountNotes with the page's data.
        /// </summary>
        public void OpenNotes()
        {
            var popup = new FrmNotes();
            var popupVM = popup.ViewModel;
            popupVM.MaxCharPerLine = CompSettings.MaxCharForAccMastNotes;
            popupVM.SetData(AccountNotes.Notes);

            popupVM.SaveRequested += (s, data) =>
            {
                AccountNotes = data;
                ClosePopup();
            };

            popupVM.CloseRequested += (s, e) => ClosePopup();

            OpenPopup(popup);
        }

        public void OpenDepreciation()
        {
            var popup = new FrmDepreciation();
            var popupVM = popup.ViewModel;
            popupVM.SetData(this.DepreciationData);

            popupVM.SaveRequested += (s, data) =>
            {
                this.DepreciationData = data;
                ClosePopup();
            };

            popupVM.CloseRequested += (s, e) => ClosePopup();

            OpenPopup(popup);
        }

        /// <summary>
        /// Opens the multiple alias page with the current list and a default entry built from the
        /// main fields. Both saving and closing close the popup and raise MultiAliasPopupClosed.
        /// </summary>
        public void OpenMultiAliasForm()
        {
            var popup = new FrmAccMultipleAddress();
            if (popup.DataContext is FrmAccMultipleAddressViewModel popupVM)
            {
                popupVM.setData(MultiAliasCol, getMultiAliasDefaultData());
                popupVM.AccName = Name;
                popupVM.Alias = Alias;
                popupVM.SaveAddressesRequested += multiAliasViewModel_SaveAddressesRequested;
                popupVM.CloseRequested += (s, e) =>
                {
                    ClosePopup();
                    MultiAliasPopupClosed?.Invoke(this, EventArgs.Empty);
                };
            }

            OpenPopup(popup);
        }

        public event EventHandler MultiAliasPopupClosed;

        private void multiAliasViewModel_SaveAddressesRequested(object sender, List<AddressDTO> e)
        {
            // A null list from the page leaves the current aliases in place.
            if (e != null)
            {
                MultiAliasCol = e;
            }
            ClosePopup();
            MultiAliasPopupClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds one alias entry from the main form: the alias, the address split by
        /// CommonFnc.splitAddress with 40 and 4, and the contact, bank and GSTIN fields. Address
        /// lines that the split does not return become empty strings.
        /// </summary>
        private List<AddressDTO> getMultiAliasDefaultData()
        {
            var defaultAddress = new AddressDTO();
            defaultAddress.AliasName = Alias;

            if (!string.IsNullOrEmpty(Address))
            {
                string[] addressLines = CommonFnc.splitAddress(Address, 40, 4);
                defaultAddress.Address1 = addressLines.Length > 0 ? addressLines[0] : "";
                defaultAddress.Address2 = addressLines.Length > 1 ? addressLines[1] : "";
                defaultAddress.Address3 = addressLines.Length > 2 ? addressLines[2] : "";
                defaultAddress.Address4 = addressLines.Length > 3 ? addressLines[3] : "";
            }

            defaultAddress.Mobile = Mobile;
            defaultAddress.WhatsAppNo = WhatsApp;
            defaultAddress.Email = Email;
            defaultAddress.PINCode = PIN;
            defaultAddress.Station = Station;
            defaultAddress.Transport = Transport;
            defaultAddress.AccNo = AccountNo;
            defaultAddress.C5 = IFSCCode;
            defaultAddress.C8 = SwiftCode;
            defaultAddress.GSTNo = GSTIN;

            return new List<AddressDTO> { defaultAddress };
        }

        /// <summary>
        /// Collects opening cheque details in two popups: cheques deposited (type 2) first, then
        /// cheques issued (type 1). The issued popup appears only if the deposited one was saved.
        /// The result is true only when both are saved; closing either one, or a force close,
        /// returns false.
        /// </summary>
        private bool showBRSOpeningDetails()
        {
            bool depositedComplete = false;
            bool depositedConfirmed = false;

            var depositedPage = new FrmBRSOpRef();
            var depositedVM = depositedPage.ViewModel;
            depositedVM.ChequesType = 2;
            depositedVM.MasterName1 = Name;
            depositedVM.SetData(ChequesDepositedDetails);

            depositedVM.SaveRequested += (s, data) =>
            {
                ChequesDepositedDetails = data;
                depositedConfirmed = true;
                ClosePopup();
                depositedComplete = true;
            };

            depositedVM.CloseRequested += (s, e) =>
            {
                ClosePopup();
                depositedComplete = true;
            };

            // Cleared before each wait, so a force close from an earlier popup does not end this
            // one at once.
            PopupForceClosed = false;
            CurrentPopupPage = depositedPage;
            IsPopupOpen = true;

            while (!depositedComplete && !PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            if (PopupForceClosed || !depositedConfirmed)
                return false;

            bool issuedComplete = false;
            bool issuedConfirmed = false;

            var issuedPage = new FrmBRSOpRef();
            var issuedVM = issuedPage.ViewModel;
            issuedVM.ChequesType = 1;
            issuedVM.MasterName1 = Name;
            issuedVM.SetData(ChequesIssuedDetails);

            issuedVM.SaveRequested += (s, data) =>
            {
                ChequesIssuedDetails = data;
                issuedConfirmed = true;
                ClosePopup();
                issuedComplete = true;
            };

            issuedVM.CloseRequested += (s, e) =>
            {
                ClosePopup();
                issuedComplete = true;
            };

            PopupForceClosed = false;
            CurrentPopupPage = issuedPage;
            IsPopupOpen = true;

            while (!issuedComplete && !PopupForceClosed)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            if (PopupForceClosed)
                return false;

            return issuedConfirmed;
        }

        /// <summary>
        /// Loads the account master optional field setup and opens its page. Nothing opens when
        /// there is no setup or it has no fields. The page edits _addressDTO, which is created
        /// first if missing. Its callback stores the updated address and marks the fields as
        /// confirmed. Errors are shown in a plain MessageBox.
        /// </summary>
        private void OpenOptionalFields()
        {
            try
            {
                MastConfigDTO config = new MastConfigService().Load(MasterConstants.ACC_MAST);
                if (config == null || config.NoOfFld == 0)
                    return;

                if (_addressDTO == null)
                {
                    _addressDTO = new AddressDTO();
                }

                Presentation.Views.OptionalFields optionalPage = OptionalFieldsViewModel.getMastOFInfo(2, config, _addressDTO, Name, updatedAddress =>
                {
                    _addressDTO = updatedAddress;
                    _optionalFieldsConfirmed = true;
                });

                if (optionalPage != null)
                {
                    if (optionalPage.DataContext is OptionalFieldsViewModel optionalVM)
                    {
                        optionalVM.CloseRequested += (s, e) => ClosePopup();
                    }
                    OpenPopup(optionalPage);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening Optional Fields: " + ex.Message);
            }
        }


        private string schIIIBalanceSheet;
        public string SchIIIBalanceSheet
        {
            get => schIIIBalanceSheet;
            set => SetProperty(ref schIIIBalanceSheet, value);
        }

        private string schIIIProfitLoss;
        public string SchIIIProfitLoss
        {
            get => schIIIProfitLoss;
            set => SetProperty(ref schIIIProfitLoss, value);
        }

        public bool CostCenterApplicable
        {
            get => costCenterApplicable;
            set => SetProperty(ref costCenterApplicable, value);
        }

        /// <summary>
        /// Single top bar entry whose title reads Create or Modify according to _mode.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = _mode == 1 ? "Create " + _title : "Modify " + _title,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute, null)
                }
            };
        }

        private void backCommandExecute(object obj)
        {
            NavigationService.Instance.GoBack();
        }
        /// <summary>
        /// Reloads the group names and adds the current Group back if it is not among them, so the
        /// selection is not lost.
        /// </summary>
        public void RefreshGroupList()
        {
            if (GroupList == null) return;

            GroupList.Clear();
            foreach (var group in masterService.getNonPartyGroupNames())
            {
                GroupList.Add(group);
            }
            if (!string.IsNullOrWhiteSpace(Group) && !GroupList.Contains(Group))
            {
                GroupList.Add(Group);
            }
        }

        private readonly MasterService masterService;

        /// <summary>
        /// Fills the drop-down sources. CommonFnc turns fixed codes into display text for tax
        /// types, dealer types and reverse-charge natures, in the order listed. DrCrList holds "D"
        /// and "C", the values the rest of the code compares DrCr against.
        /// </summary>
        private void initializeLists()
        {
            GroupList = new ObservableCollection<string>(masterService.getNonPartyGroupNames());

            LedgerTypeList = new ObservableCollection<string>
            {
                MasterHelper.getLedgerTypeStr(0),
                MasterHelper.getLedgerTypeStr(1)
            };
            LedgerNameList = new ObservableCollection<string>();

            TaxTypeList = new ObservableCollection<string>
            {
                CommonFnc.taxTypeNo2Str(2),
                CommonFnc.taxTypeNo2Str(4),
                CommonFnc.taxTypeNo2Str(11),
                CommonFnc.taxTypeNo2Str(73),
                CommonFnc.taxTypeNo2Str(72),
                CommonFnc.taxTypeNo2Str(71),
                CommonFnc.taxTypeNo2Str(74),
                CommonFnc.taxTypeNo2Str(75),
                CommonFnc.taxTypeNo2Str(83),
                CommonFnc.taxTypeNo2Str(82),
                CommonFnc.taxTypeNo2Str(81),
                CommonFnc.taxTypeNo2Str(84),
                CommonFnc.taxTypeNo2Str(1),
                CommonFnc.taxTypeNo2Str(3),
                CommonFnc.taxTypeNo2Str(41),
                CommonFnc.taxTypeNo2Str(42),
                CommonFnc.taxTypeNo2Str(43),
                CommonFnc.taxTypeNo2Str(62),
                CommonFnc.taxTypeNo2Str(63),
                CommonFnc.taxTypeNo2Str(64),
                CommonFnc.taxTypeNo2Str(6),
                CommonFnc.taxTypeNo2Str(44),
                CommonFnc.taxTypeNo2Str(85),
                CommonFnc.taxTypeNo2Str(86),
                CommonFnc.taxTypeNo2Str(87),
                CommonFnc.taxTypeNo2Str(88),
                CommonFnc.taxTypeNo2Str(89),
                CommonFnc.taxTypeNo2Str(90),
                CommonFnc.taxTypeNo2Str(91),
                CommonFnc.taxTypeNo2Str(92),
                CommonFnc.taxTypeNo2Str(93),
                CommonFnc.taxTypeNo2Str(101),
                CommonFnc.taxTypeNo2Str(0)
            };

            CountryList = new ObservableCollection<string>();
            StateList = new ObservableCollection<string>();

            GSTTypeList = new ObservableCollection<string>
            {
                CommonFnc.gstTypeNum2Str(1),
                CommonFnc.gstTypeNum2Str(0),
                CommonFnc.gstTypeNum2Str(2)
            };

            TaxCategoryList = new ObservableCollection<string>();

            ITCEligibilityList = new ObservableCollection<string>
            {
                "Input Goods/Services",
                "Input Services",
                "Capital Goods/Services",
                "Section 17(5)-ITC None",
                "Section 16(4)-ITC None",
                "ITC Restricted Due To Pos Rules"
            };

            RCMNatureList = new ObservableCollection<string>
            {
                CommonFnc.reverseChargeType2String(101, true),
                CommonFnc.reverseChargeType2String(102, true),
                CommonFnc.reverseChargeType2String(103, true),
                CommonFnc.reverseChargeType2String(0, true)
            };

            DrCrList = new ObservableCollection<string>
            {
                "D",
                "C"
            };
        }

        /// <summary>
        /// Resets the account-type flags and sets the opening balance to "0.00" debit. In create
        /// mode the state defaults to the company's state when that state has a name.
        /// </summary>
        private void initializeDefaults()
        {
            IsBankAccount = false;
            IsLoanAccount = false;
            IsBillByBillVisible = false;
            IsTaxAccount = false;
            IsCapitalAccount = false;
            DrCr = "D";
            OpBal = "0.00";

            if (_mode == 1)
            {
                string stateName = MasterHelper.getStateName(CompSettings.State);
                if (!string.IsNullOrWhiteSpace(stateName))
                {
                    State = stateName;
                }
            }

            InitVisibility();
        }

        /// <summary>
        /// Ledger type is shown only when sub-ledgers are maintained. In modify mode it is locked,
        /// with the service's caution text, when ifTranExistForSL reports transactions. The
        /// category caption from settings is shown as it is, except that a blank caption or the
        /// default "Account Category" becomes "Category".
        /// </summary>
        private void InitVisibility()
        {
            //Ledger Type With Master Option Visibility
            if (CompSettings.MaintainSubLedger)
            {
                IsLedgerTypeVisible = true;
                if (_mode == 2)
                {
                    string cautionMsg = "";
                    if (masterService.ifTranExistForSL(_accountCode, ref cautionMsg))
                    {
                        IsLedgerTypeEnabled = false;
                        if (!string.IsNullOrEmpty(cautionMsg))
                            CautionMsg = cautionMsg;
                    }
                    else
                    {
                        IsLedgerTypeEnabled = true;
                    }
                }
                else
                {
                    IsLedgerTypeEnabled = true;
                }
            }
            else
            {
                IsLedgerTypeVisible = false;
                IsLedgerTypeEnabled = false;
            }

            IsCategoryVisible = CompSettings.MaintainAccCategory;

            var cat = CompSettings.AccCategoryCaption;
            if (string.IsNullOrWhiteSpace(cat))
                cat = "Account Category";

            if (cat.Trim() == "Account Category")
                CategoryLabel = "Category";
            else
                CategoryLabel = cat;
        }

        // Universal method to update account type visibility based on group selection
        private void updateAccountTypeVisibility()
        {
            // Group code lookup; the MasterHelper checks below classify the account from it.
            long groupCode = MasterHelper.masterName2CodeIfExist(Group, (short)MasterType.Group);

            // Update account type flags based on group selection
            IsPartyCashBank = MasterHelper.ifPartyCashBank(groupCode);
            IsBankAccount = MasterHelper.ifBank(groupCode);
            IsLoanAccount = MasterHelper.ifLoan(groupCode);
            IsBillByBillVisible = CompSettings.BillByBill && SavingAsGeneralLedger() && (MasterHelper.ifBillByBillApplicable(groupCode) || CompSettings.BillByBillForAllAcc);
            IsBranchwiseBalReqVisible = CompSettings.MaintainMultiBranchDet &&
                                        MasterHelper.getBranchCodeForCurUser() == 0;

            IsTaxAccount = MasterHelper.ifDutiesTaxes(groupCode);
            IsCapitalAccount = MasterHelper.ifCapital(groupCode);
            // Example: an expense group with GST India on gives IsFixedAsset true. That hides
            // GSTIN and, further down, sets the type 1 dealer string.
            IsFixedAsset = (MasterHelper.ifFixedAsset(groupCode) || MasterHelper.ifExpense(groupCode)) && (CompSettings.ApplicableGSTIndia || CompSettings.ApplicableVATUAE);
            IsGSTINVisible = !IsFixedAsset && CompSettings.SalesTaxType == 1;

            // A new account with no country defaults to "India".
            if (_mode == 1)
            {
                if (string.IsNullOrWhiteSpace(Country))
                {
                    Country = "India";
                }
            }

            // GSTType is overwritten on every group change: the type 1 string for an expense group
            // flagged as IsFixedAsset, and the type 0 string otherwise. loadFieldsFromDTO sets
            // Group before GSTType, so the loaded value wins.
            if (IsFixedAsset && MasterHelper.ifExpense(groupCode))
            {
                GSTType = CommonFnc.gstTypeNum2Str(1);
            }
            else
            {
                GSTType = CommonFnc.gstTypeNum2Str(0);
            }
            updateGstDetailsVisibility();
            recomputeStateVisibility();
        }

        /// <summary>
        /// State applies only to party, cash or bank accounts in India. Hiding it also clears
        /// State.
        /// </summary>
        private void recomputeStateVisibility()
        {
            bool isIndia = string.Equals(Country, "India", StringComparison.OrdinalIgnoreCase);

            IsStateVisible = isIndia && IsPartyCashBank;

            if (!IsStateVisible)
                State = string.Empty;
        }

        // Universal method to update GST details visibility
        private void updateGstDetailsVisibility()
        {
            bool isReg = GSTType == CommonFnc.gstTypeNum2Str(1);
            IsGstDetailsEnabled = isReg;
            IsITCVisible = isReg && CompSettings.TypeOfDealer == 0;
            IsRCMVisible = isReg && CompSettings.ApplicableGSTIndia;
        }

        /// <summary>
        /// Fetches the account by name and fills the form. A missing account leaves the form
        /// unchanged, and exceptions are shown as a validation message.
        /// </summary>
        private void loadAccountData(string accountName)
        {
            try
            {
                AccountDTO dto = accountService.getAccountByName(accountName);
                if (dto != null)
                {
                    loadFieldsFromDTO(dto);
                }
            }
            catch (Exception ex)
            {
                showValidationError("Failed to load account data: " + ex.Message);
            }
        }

        /// <summary>
        /// Fills the form from a Cloud Sync record for review. It remembers autoCode, masterCode
        /// and selectedIndex, which save passes back through OnCloudSyncMasterSaved. Validation is
        /// suppressed while the setters run. Only part of the DTO is applied: dealer type text "1"
        /// maps to the type 1 string, and any other value leaves the GSTType set by the Group
        /// setter.
        /// </summary>
        public void LoadFromCloudSyncDTO(AccountDTO dto, string originalJson, int autoCode, int masterCode, int selectedIndex)
        {
            try
            {
                if (dto == null)
                {
                    showValidationError("Failed to load account data: Account data is missing");
                    return;
                }

                _isCloudSyncReview = true;
                _cloudSyncAutoCode = autoCode;
                _cloudSyncMasterCode = masterCode;
                _cloudSyncSelectedIndex = selectedIndex;

                _suppressValidation = true;

                _oldName = dto.Name;
                _oldAlias = dto.Alias;

                Name = dto.Name ?? "";
                Alias = dto.Alias ?? "";
                PrintName = dto.PrintName ?? "";
                Group = dto.ParentGroup ?? "";

                if (_mode == 2)
                {
                    _oldGroupName = dto.ParentGroup ?? "";
                    _oldOpBal = dto.OPBal;
                }

                BillByBill = dto.BillByBillBalancing ? "Y" : "N";

                if (dto.Address != null)
                {
                    _addressDTO = dto.Address;
                    // The four stored lines are joined with CRLF and trimmed. Lines "A", "B", "",
                    // "" become "A\r\nB".
                    Address = (dto.Address.Address1 + "\r\n" +
                               dto.Address.Address2 + "\r\n" +
                               dto.Address.Address3 + "\r\n" +
                               dto.Address.Address4).Trim();
                    Country = dto.Address.CountryName ?? "";
                    State = dto.Address.StateName ?? "";
                    PIN = dto.Address.PINCode ?? "";
                    Station = dto.Address.Station ?? "";
                    Transport = dto.Address.Transport ?? "";
                    Mobile = dto.Address.Mobile ?? "";
                    WhatsApp = dto.Address.WhatsAppNo ?? "";
                    Email = dto.Address.Email ?? "";
                    GSTIN = dto.Address.GSTNo ?? "";
                    ITPAN = dto.Address.ITPAN ?? "";
                    AccountNo = dto.Address.AccNo ?? "";
                    IFSCCode = dto.Address.C5 ?? "";
                    SwiftCode = dto.Address.C8 ?? "";
                }

                if (!string.IsNullOrEmpty(dto.TypeOfDealerGST))
                {
                    if (dto.TypeOfDealerGST == "1")
                    {
                        GSTType = CommonFnc.getDealerStr(1);
                    }
                }

                if (dto.MultipleAccAlias != null && dto.MultipleAccAlias.Count > 0)
                {
                    MultiAliasCol = dto.MultipleAccAlias.Cast<AddressDTO>().ToList();
                }

                _suppressValidation = false;
            }
            catch (Exception ex)
            {
                showValidationError("Failed to load Cloud Sync account data: " + ex.Message);
            }
        }

        /// <summary>
        /// Either field is enough to enable Save; save itself reports a missing name or group.
        /// </summary>
        private bool canSave(object parameter)
        {
            return !string.IsNullOrWhiteSpace(Name) || !string.IsNullOrWhiteSpace(Group);
        }

        private bool _isProcessingSave = false;

        /// <summary>
        /// Save pipeline: permissions, HoBoMasterRights.canSaveModify, a re-entry guard,
        /// validateInputs, ProcessAtSaving, alias duplication, an optional modification narration,
        /// then create or modify through AccountService. _isProcessingSave is cleared on each early
        /// return after it is set, and in the success callbacks. A second click while a save is
        /// running is ignored.
        /// </summary>
        private void save(object parameter)
        {
            // Module permission check
            if (_mode == 1 && !Domain.Users.Policies.MasterPolicy.canCreate((int)MasterType.Account)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                return;
            }
            if (_mode == 2 && !Domain.Users.Policies.MasterPolicy.canModify((int)MasterType.Account)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                return;
            }

            if (_mode == 2 && !HoBoMasterRights.canSaveModify(MasterConstants.ACC_MAST, _oldName))
                return;

            if (_isProcessingSave)
                return;

            _isProcessingSave = true;

            if (!validateInputs())
            {
                _isProcessingSave = false;
                return;
            }

            if (!ProcessAtSaving())
            {
                _isProcessingSave = false;
                return;
            }

            if (!validateMultiAliasDuplication())
            {
                _isProcessingSave = false;
                return;
            }

            if (_mode == 2 && CompSettings.MaintainDetailedCheckList)
            {
                // When a detailed check list is kept, modify mode asks for a narration seeded with
                // the last remarks. A blank or cancelled answer keeps the previous _modifyRemarks.
                var getTextPopup = new frmGetText(GetTextFormType.ModificationNarration, true);
                var getTextVM = getTextPopup.ViewModel;
                if (getTextVM != null)
                {
                    getTextVM.cancellationNarration = _modifyRemarks ?? "";
                    bool isComplete = false;
                    string narrationResult = null;

                    getTextVM.RequestClose += (s, success) =>
                    {
                        if (success)
                        {
                            narrationResult = getTextVM.GetResultValue();
                        }
                        ClosePopup();
                        isComplete = true;
                    };

                    PopupForceClosed = false;
                    CurrentPopupPage = getTextPopup;
                    IsPopupOpen = true;

                    while (!isComplete && !PopupForceClosed)
                    {
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                            System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
                    }

                    if (!string.IsNullOrEmpty(narrationResult))
                    {
                        _modifyRemarks = narrationResult;
                    }
                }
            }

            try
            {
                var dto = populateDTO();
                string errorMessage = "";
                bool success;

                if (_mode == 2)
                {
                    success = accountService.modifyAccount(_oldName, dto, ref errorMessage);
                }
                else
                {
                    success = accountService.createAccount(dto, ref errorMessage);
                }


                // After a create, _addressDTO is dropped, so the next record does not reuse the
                // saved address object.
                if (success)
                {
                    if (_mode == 1)
                    {
                        _addressDTO = null;
                    }

                    // Cloud Sync review reports the saved record through OnCloudSyncMasterSaved
                    // and closes after the message. The image prompt runs only outside that
                    // review.
                    if (_isCloudSyncReview)
                    {
                        OnCloudSyncMasterSaved?.Invoke(_cloudSyncAutoCode, _cloudSyncMasterCode, _cloudSyncSelectedIndex);

                        if (!isShowingMessage)
                        {
                            isShowingMessage = true;
                            PopupService.Instance.ShowSuccess("Success",
                                $"Account '{Name}' saved successfully from Cloud Sync!",
                                () => { isShowingMessage = false; _isProcessingSave = false; RequestClose?.Invoke(this, EventArgs.Empty); });
                        }
                    }
                    else
                    {
                        runSaveTimeImageDbPromptSync();

                        if (!isShowingMessage)
                        {
                            isShowingMessage = true;
                            if (_mode == 2)
                            {
                                PopupService.Instance.ShowSuccess("Success",
                                    "Account modified successfully.",
                                    () => { isShowingMessage = false; _isProcessingSave = false; RequestClose?.Invoke(this, EventArgs.Empty); });
                            }
                            else
                            {
                                // When InvokeMasterCreatedCallback reports true for the captured
                                // callback, the form closes at once. Otherwise the success message
                                // clears the fields for the next account.
                                if (MasterFormHelper.InvokeMasterCreatedCallback(_masterReturn, Name.Trim()))
                                {
                                    isShowingMessage = false;
                                    _isProcessingSave = false;
                                    RequestClose?.Invoke(this, EventArgs.Empty);
                                }
                                else
                                {
                                    PopupService.Instance.ShowSuccess("Success",
                                "Account saved successfully.",
                                () => { isShowingMessage = false; _isProcessingSave = false; clearFields(); });
                                }
                            }
                        }
                    }
                }
                else
                {
                    _isProcessingSave = false;
                    showValidationError(errorMessage);
                }
            }
            catch (Exception ex)
            {
                _isProcessingSave = false;
                showValidationError("Failed to save account: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the AccountDTO from the form. Unparsable numbers become 0, and the opening
        /// balance is signed debit-negative. GLName is sent only for ledger type 1, and branch
        /// balances only when BranchwiseBalReq is "Y". TDSApplicable comes from the expense data
        /// for expense groups and from the party data otherwise. Address fields are written onto
        /// _addressDTO itself when it exists. The bill-by-bill list is passed as the same list
        /// after its BranchName values are refreshed from tmpBranchCode.
        /// </summary>
        private AccountDTO populateDTO()
        {
            if (_bbDetailsData != null)
            {
                foreach (var bb in _bbDetailsData)
                {
                    bb.BranchName = MasterHelper.masterCode2NameIfExist((long)bb.tmpBranchCode);
                }
            }

            // Split address into 4 lines
            string[] addressLines = CommonFnc.splitAddress(Address, 40, 4);

            AccountDTO dto = new AccountDTO
            {
                MasterType = (short)MasterType.Account,
                Name = Name?.Trim(),
                Alias = Alias,
                PrintName = PrintName,
                ParentGroup = Group,
                MasterSeriesGroup = MasterSeriesGroupCol,

                TypeOfLedger = MasterHelper.GetLedgerTypeNum(LedgerType),
                GLName = (MasterHelper.GetLedgerTypeNum(LedgerType) == 1) ? LedgerName : "",

                BillByBillBalancing = BillByBill == "Y",
                BranchwiseBalReq = BranchwiseBalReq == "Y",

                OpBalsBranchwise = BranchwiseBalReq == "Y" ? _opBalsBranchwise : new List<AccOpBalMultiCurrDTO>(),

                CreditDaysForSale = int.TryParse(CreditDaysSale, out int cds) ? cds : 0,
                CreditDaysForPurc = int.TryParse(CreditDaysPurchase, out int cdp) ? cdp : 0,
                DebitInterestRate = double.TryParse(InterestRateRec, out double dir) ? dir : 0,
                CreditInterestRate = double.TryParse(InterestRatePay, out double cir) ? cir : 0,
                TaxType = CommonFnc.taxTypeStr2No(TaxType),
                TDSCatName = string.IsNullOrEmpty(_tdsCatName) ? _tdsExpenseData?.TDSCategory ?? "" : _tdsCatName,
                TDSApplicable = MasterHelper.ifExpense(MasterHelper.masterName2CodeIfExist(Group, (short)MasterType.Group)) ? 
                    _tdsExpenseData?.TDSOnExpense == "Y" : _tdsInfoData?.TDSOnExpenseBooking == "Y",
                MaintainZeroAmtTDSRef = _tdsInfoData?.ZeroAmtTDSReferences == "Y",
                TDSDeducteeCatCode = tdsDeducteeCatName2Code(_tdsInfoData?.PayeeCategory),
                ITReturnNotFiled = _tdsInfoData?.IncomeTaxReturnNotFiled == "Y",
                TxnApplicable115BAC = _tdsInfoData?.TaxationApplicable115BAC == "Y",
                GSTType = CommonFnc.gstTypeStr2Num(GSTType),
                TaxCategoryName = TaxCategory,
                HSNCode = HSNCode,
                InputType = CommonFnc.itcString2TypeForHeader(ITCEligibility),
                ReverseChargeType = RCMNature,
                OPBal = (DrCr == "D" ? -1 : 1) * (double.TryParse(OpBal, out double opb) ? opb : 0),
                Address = _addressDTO ?? new AddressDTO(),
                MultipleAccAlias = ConvertToMultipleAliasList(MultiAliasCol),
                DefineCreditLimit = DefineCreditLimit,
                MaxCrdtLmt = MaxCrdtLmt,
                DepForIstHalf = double.TryParse(this.DepreciationData.AnnualRateOfDepreciation, out double dih) ? dih : 0,
                DepForIIndHalf = double.TryParse(this.DepreciationData.HalfYearlyRateOfDepreciation, out double diih) ? diih : 0,
                DepAccordToCompAct = double.TryParse(this.DepreciationData.RateOfDepreciation, out double daca) ? daca : 0,
                OPBalITAct = double.TryParse(this.DepreciationData.OpeningBalance, out double opib) ? opib : 0,
                MasterNotes = AccountNotes?.Notes ?? "",
                ModifyRemarks = _modifyRemarks ?? "",
                BrokerAssigned = BrokerSpecifyDefault,
                BrokerName = BrokerName,
                FreezeBroker = BrokerFreeze,
                DefaultBrokerage = BrokerSpecifyComm,
                BrokerageMode = BrokerMode == "Amount" ? 1 : 0,
                Brokerage = double.TryParse(BrokerComm, out double bc) ? bc : 0,
                FreezeBrokerage = BrokerFreezeComm,
                BSScheduleIIIAc = SchIIIBalanceSheet,
                PLScheduleIIIAc = SchIIIProfitLoss,
                CostCenterApplicable = CostCenterApplicable,
                AccCatCol = AccCatCol,
                DateWiseHSNInfo = ConvertToDateWiseHSNInfoList(DateWiseHSNData),
                ChequesDepositedDetails = ConvertToOpDetailList(ChequesDepositedDetails),
                ChequesIssuedDetails = ConvertToOpDetailList(ChequesIssuedDetails),
                BillByBillDetail = _bbDetailsData,
            };

            dto.Address.Address1 = addressLines.Length > 0 ? addressLines[0] : "";
            dto.Address.Address2 = addressLines.Length > 1 ? addressLines[1] : "";
            dto.Address.Address3 = addressLines.Length > 2 ? addressLines[2] : "";
            dto.Address.Address4 = addressLines.Length > 3 ? addressLines[3] : "";
            dto.Address.CountryName = Country;
            dto.Address.StateName = State;
            dto.Address.PINCode = PIN;
            dto.Address.Station = Station;
            dto.Address.Transport = Transport;
            dto.Address.Mobile = Mobile;
            dto.Address.WhatsAppNo = WhatsApp;
            dto.Address.Email = Email;
            dto.Address.GSTNo = GSTIN;
            dto.Address.ITPAN = ITPAN;
            dto.Address.AccNo = AccountNo;
            dto.Address.C5 = IFSCCode;
            dto.Address.C8 = SwiftCode;
            dto.MasterBlocked = _masterBlocked;
            dto.MasterDeactive = _masterDeactive;

            return dto;
        }

        /// <summary>
        /// Both conversions go through TDSService. loadFieldsFromDTO converts a code only when it
        /// is above 0 and leaves the name empty otherwise.
        /// </summary>
        private static int tdsDeducteeCatName2Code(string name)
        {
            var tdsSvc = new TDSService();
            return tdsSvc.tdsDeducteeCatName2No(name);
        }

        private static string tdsDeducteeCatCode2Name(int code)
        {
            var tdsSvc = new TDSService();
            return tdsSvc.tdsDeducteeCatNo2Name((short)code);
        }


        /// <summary>
        /// Copies every readable and writable public property of AddressDTO from each entry to a
        /// new MultipleAlias, using AddressDTO's PropertyInfo objects. Values are assigned, so
        /// reference-type properties are shared. A null list gives an empty one.
        /// </summary>
        private List<MultipleAlias> ConvertToMultipleAliasList(List<AddressDTO> source)
        {
            if (source == null) return new List<MultipleAlias>();

            var list = new List<MultipleAlias>();
            foreach (var item in source)
            {
                var newItem = new MultipleAlias();

                foreach (var prop in typeof(AddressDTO).GetProperties())
                {
                    if (!prop.CanRead || !prop.CanWrite) continue;

                    var value = prop.GetValue(item);
                    prop.SetValue(newItem, value);
                }

                list.Add(newItem);
            }
            return list;
        }

        /// <summary>
        /// Copies SrNo, wef and HSN into new objects, so the DTO and the form do not share entries.
        /// A null list gives an empty one.
        /// </summary>
        private List<DateWiseHSN> ConvertToDateWiseHSNInfoList(List<DateWiseHSN> source)
        {
            if (source == null) return new List<DateWiseHSN>();

            var list = new List<DateWiseHSN>();
            foreach (var item in source)
            {
                var newItem = new DateWiseHSN
                {
                    SrNo = item.SrNo,
                    wef = item.wef,
                    HSN = item.HSN
                };
                list.Add(newItem);
            }
            return list;
        }

        /// <summary>
        /// Same reflection copy as ConvertToMultipleAliasList, applied to cheque rows.
        /// </summary>
        private List<OpDetailDTO> ConvertToOpDetailList(List<OpDetailDTO> source)
        {
            if (source == null) return new List<OpDetailDTO>();

            var list = new List<OpDetailDTO>();
            foreach (var item in source)
            {
                var newItem = new OpDetailDTO();

                foreach (var prop in typeof(OpDetailDTO).GetProperties())
                {
                    if (!prop.CanRead || !prop.CanWrite) continue;

                    var value = prop.GetValue(item);
                    prop.SetValue(newItem, value);
                }

                list.Add(newItem);
            }
            return list;
        }




        /// <summary>
        /// Runs the field checks in this order and stops at the first failure, which shows its own
        /// message.
        /// </summary>
        public bool validateInputs()
        {
            return validateName(true)
                && validateGroup(true)
                && validateAlias(true, true)
                && validateGSTINField(true)
                && validateEmail(true)
                && validateMobile(true)
                && validateWhatsApp(true)
                && validateSubLedgerGenLedgerName();
        }

        /// <summary>
        /// A sub-ledger needs a general ledger name when sub-ledgers are maintained; in every other
        /// case the check passes.
        /// </summary>
        private bool validateSubLedgerGenLedgerName()
        {
            if (!CompSettings.MaintainSubLedger) return true;
            if (!IsSubLedger) return true;

            if (!string.IsNullOrWhiteSpace(LedgerName)) return true;

            PopupService.Instance.FieldInvalidMsg("Please specify General Ledger name of this Sub Ledger.", "Invalid Data !");
            return false;
        }

        /// <summary>
        /// Requires a name and lets _validatorService check it against _oldName and _mode. It
        /// rejects a name equal to the alias, ignoring case. After a rename that passes, PrintName
        /// follows the name when it was blank or still the old name. Returns true without checking
        /// while _suppressValidation is set.
        /// </summary>
        public bool validateName(bool showMessage = false)
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(Name))
            {
                if (showMessage)
                {
                    showValidationError("Name is required.");
                }
                return false;
            }

            string errorMessage;
            if (!_validatorService.validateMasterName((short)MasterType.Account, Name, _oldName, _mode, 0, out errorMessage, "Name"))
            {
                if (showMessage)
                {
                    showValidationError(errorMessage);
                }
                return false;
            }

            if (!string.IsNullOrWhiteSpace(Alias) && string.Equals(Name, Alias, StringComparison.OrdinalIgnoreCase))
            {
                if (showMessage)
                {
                    showValidationError("Account Name and Alias cannot be the same.");
                }
                return false;
            }
            if (Name != _oldName)
            {
                if (string.IsNullOrWhiteSpace(PrintName) || PrintName == _oldName)
                {
                    PrintName = Name;
                }
            }
            return true;
        }


        private readonly IMasterValidatorService _validatorService;

        /// <summary>
        /// Passes when the name is blank, leaving that case to validateName. An alias equal to the
        /// name fails on save. When leaving the field it returns true, and unless another message
        /// is showing it warns and moves focus back to the alias. Other aliases go to
        /// _validatorService with _oldAlias.
        /// </summary>
        public bool validateAlias(bool showMessage = false, bool fromSave = false)
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(Name))
                return true;



            if (!string.IsNullOrWhiteSpace(Alias))
            {
                if (string.Equals(Alias, Name, StringComparison.OrdinalIgnoreCase))
                {
                    if (fromSave)
                    {
                        if (showMessage) showValidationError("Account Name and Alias cannot be the same.");
                        return false;
                    }

                    if (!isShowingMessage)
                    {
                        isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation Error",
                            "Account Name and Alias cannot be the same.",
                            () => { isShowingMessage = false; RequestFocusField?.Invoke("TxtAlias"); });
                    }
                    return true;
                }

                string errorMessage;
                if (!_validatorService.validateMasterName((short)MasterType.Account, Alias, _oldAlias, _mode, 0, out errorMessage, "Alias"))
                {
                    if (showMessage) showValidationError(errorMessage);
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Requires a group. In modify mode, a different group, compared trimmed and ignoring case,
        /// is allowed only when FreezingService.CanChangeGroup agrees. An account with a non-zero
        /// opening balance or with transactions counts as having transactions. A refused change
        /// puts the old group back through the Group setter, which recomputes the account-type
        /// flags.
        /// </summary>
        public bool validateGroup(bool showMessage = false)
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(Group))
            {
                if (showMessage)
                {
                    showValidationError("Group is required.");
                }
                return false;
            }

            if (_mode == 2)
            {
                if (!string.Equals((Group ?? "").Trim(), (_oldGroupName ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    double opBal;
                    double.TryParse(OpBal, out opBal);

                    string mastHasTran = "";
                    bool tranExists = (opBal != 0) || 
                        (_accountCode > 0 && masterService.isTranExistForMaster(_accountCode, (short)MasterType.Account, ref mastHasTran));

                    string message;
                    if (!FreezingService.CanChangeGroup(tranExists, out message))
                    {
                        if (showMessage)
                        {
                            PopupService.Instance.ShowError("Can't Change !", message);
                        }
                        Group = _oldGroupName; 
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks data freezing as the group is picked. It returns true, after an error popup, when
        /// the choice must be blocked. In create mode a frozen group blocks only when the opening
        /// balance is non-zero. In modify mode an unchanged group passes; otherwise a freeze on
        /// either the old or the new group blocks.
        /// </summary>
        public bool CheckGroupAccBalOnSpot()
        {
            if (!CompSettings.DataFreezed4Account) return false;

            if (string.IsNullOrWhiteSpace(Group)) return false;

            bool ifNew = false;
            int groupCode = MasterHelper.masterName2CodeIfExist(Group, (short)MasterType.Group, ref ifNew);
            if (groupCode <= 0) return false;

            if (_mode != 2)
            {
                string errMsg;
                if (FreezingService.IsAccountBalanceFrozen(groupCode, DateTime.MinValue, out errMsg))
                {
                    double opBal;
                    double.TryParse(OpBal ?? "0", out opBal);
                    if (string.Equals(DrCr, "D", StringComparison.OrdinalIgnoreCase)) opBal = -opBal;
                    if (opBal == 0) return false;

                    PopupService.Instance.ShowError("Invalid Data !",
                        "Cannot create new account in this account group as Account level freezing is applied");
                    return true;
                }
                return false;
            }

            int oldGroupCode = MasterHelper.masterName2CodeIfExist(_oldGroupName ?? "", (short)MasterType.Group, ref ifNew);

            if (groupCode == oldGroupCode) return false;

            string currentFreezeMsg;
            if (oldGroupCode > 0 && FreezingService.IsAccountBalanceFrozen(oldGroupCode, DateTime.MinValue, out currentFreezeMsg))
            {
                PopupService.Instance.ShowError("Invalid Data !",
                    $"Cannot modify account in this account group as Account level freezing is applied in {_oldGroupName ?? string.Empty}.");
                return true;
            }

            string newFreezeMsg;
            if (FreezingService.IsAccountBalanceFrozen(groupCode, DateTime.MinValue, out newFreezeMsg))
            {
                PopupService.Instance.ShowError("Invalid Data !",
                    $"Cannot modify account in this account group as Account level freezing is applied in {Group}.");
                return true;
            }

            return false;
        }



        /// <summary>
        /// Set by LoadFromCloudSyncDTO and used by save to report the record and close the form.
        /// </summary>
        private bool _isCloudSyncReview = false;
        private int _cloudSyncAutoCode = 0;
        private int _cloudSyncMasterCode = 0;
        private int _cloudSyncSelectedIndex = 0;
        /// <summary>
        /// True only while LoadFromCloudSyncDTO fills the fields, so the validate methods pass
        /// without checking.
        /// </summary>
        private bool _suppressValidation = false; 

        /// <summary>
        /// Remember a "continue anyway" answer to the WhatsApp and GSTIN warnings. The matching
        /// setters clear them on any change.
        /// </summary>
        private bool _whatsAppContinueAck = false;
        private bool _gstinContinueAck = false;

        /// <summary>
        /// Checks a non-blank GSTIN against the state's code and the dealer type; type 5 uses the
        /// government party rule. A failure with a message asks whether to continue: Yes passes and
        /// is remembered, No fails. A failure without a message passes. Without showMessage, or
        /// while another message is showing, a failure returns false without asking.
        /// </summary>
        public bool validateGSTINField(bool showMessage = false)
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(GSTIN))
            {
                return true;
            }

            // Once the user chooses to continue past a GSTIN warning, later checks on this screen
            // skip it until the GSTIN changes.
            if (_gstinContinueAck)
                return true;

            long stateCode = MasterHelper.masterName2CodeIfExist(State, MasterConstants.STATE_MAST);
            int gstType = accountService.getTypeOfDealer(GSTType);

            string errorMessage = "";
            bool result;

            if (gstType == 5)
                result = MasterHelper.GSTINValidation4GovtParty(GSTIN, stateCode, ref errorMessage);
            else
                result = MasterHelper.GSTINValidation(GSTIN, stateCode, out errorMessage, false, gstType);

            if (!result && !string.IsNullOrEmpty(errorMessage))
            {
                if (showMessage)
                {
                    if (isShowingMessage) return false;
                    try
                    {
                        isShowingMessage = true;
                        if (PopupService.Instance.ShowMessageWithResultSync(
                                MessageBoxType.Warning, "GSTIN Validation", errorMessage, "Yes", "No", false) == 1)
                        {
                            _gstinContinueAck = true;
                            return true;
                        }
                        return false;
                    }
                    finally
                    {
                        isShowingMessage = false;
                    }
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// A non-blank email, like a mobile number below, is checked by _validatorService. Its
        /// message is shown when showMessage is set.
        /// </summary>
        public bool validateEmail(bool showMessage = false)
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(Email))
                return true;

            string errorMessage;
            if (!_validatorService.validateEmail(Email, out errorMessage))
            {
                if (showMessage)
                {
                    showValidationError(errorMessage);
                }
                return false;
            }
            return true;
        }

        public bool validateMobile(bool showMessage = false)
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(Mobile))
                return true;

            string errorMessage;
            if (!_validatorService.validateMobile(Mobile, out errorMessage))
            {
                if (showMessage)
                {
                    showValidationError(errorMessage);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks a non-blank WhatsApp number, and one Yes to any warning is remembered until the
        /// number changes. Non-digits warn first. When CompSettings.Country is 1, it also warns for
        /// fewer than 10 characters, or more than 10 starting with 0. Example: "919812345678"
        /// passes, "98123" warns as too short, and "0919812345678" warns about the leading 0. Other
        /// countries get only the digit check.
        /// </summary>
        public bool validateWhatsApp(bool showMessage = false)
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(WhatsApp))
                return true;

            if (!WhatsApp.All(char.IsDigit) && !_whatsAppContinueAck)
            {
                if (showMessage)
                {
                    if (isShowingMessage) return false;
                    try
                    {
                        isShowingMessage = true;
                        if (PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning,
                                "Invalid WhatsApp No.",
                                "WhatsApp No. should be numeric starting with country code without '+' sign or '0'. (E.g. 9199XXXXXXXX). Do you want to continue ?",
                                "Yes", "No", false) == 1)
                        {
                            _whatsAppContinueAck = true;
                            return true;
                        }
                        return false;
                    }
                    finally { isShowingMessage = false; }
                }
                return false;
            }

            if (CompSettings.Country != 1)
                return true;

            if (WhatsApp.Length < 10 && !_whatsAppContinueAck)
            {
                if (showMessage)
                {
                    if (isShowingMessage) return false;
                    try
                    {
                        isShowingMessage = true;
                        if (PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning,
                                "Invalid WhatsApp No.",
                                "WhatsApp No. cannot be less than 10 characters. Do you want to continue ?",
                                 "Yes", "No", false) == 1)
                        {
                            _whatsAppContinueAck = true;
                            return true;
                        }
                        return false;
                    }
                    finally { isShowingMessage = false; }
                }
                return false;
            }
            else if (WhatsApp.Length > 10 && WhatsApp.StartsWith("0") && !_whatsAppContinueAck)
            {
                if (showMessage)
                {
                    if (isShowingMessage) return false;
                    try
                    {
                        isShowingMessage = true;
                        if (PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning,
                                "Invalid WhatsApp No.",
                                "WhatsApp No. should be starting with country code without  '+' sign or '0'. (E.g. 9199XXXXXXXX). Do you want to continue ?",
                                 "Yes", "No", false) == 1)
                        {
                            _whatsAppContinueAck = true;
                            return true;
                        }
                        return false;
                    }
                    finally { isShowingMessage = false; }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// IFSC must be 11 characters after trimming: four letters, a '0', then six letters or
        /// digits, in either case. For example, "SBIN0001234" passes.
        /// </summary>
        public bool validateIFSCCode(bool showMessage = false)
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(IFSCCode))
                return true;

            var trimmed = IFSCCode.Trim();

            if (trimmed.Length != 11)
            {
                if (showMessage)
                {
                    showValidationError("IFSC Code must be exactly 11 characters.");
                }
                return false;
            }

            if (!System.Text.RegularExpressions.Regex.IsMatch(trimmed, @"^[A-Za-z]{4}0[A-Za-z0-9]{6}$"))
            {
                if (showMessage)
                {
                    showValidationError("Invalid IFSC Code format. Expected: 4 letters, followed by '0', followed by 6 alphanumeric characters (e.g. SBIN0001234).");
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// SWIFT must be 8 or 11 characters: four letters, two letters, two letters or digits, then
        /// an optional three letters or digits. For example, "ABCDINBB" and "ABCDINBB123" both
        /// pass.
        /// </summary>
        public bool validateSwiftCode(bool showMessage = false)
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(SwiftCode))
                return true;

            var trimmed = SwiftCode.Trim();

            if (trimmed.Length != 8 && trimmed.Length != 11)
            {
                if (showMessage)
                {
                    showValidationError("SWIFT Code must be 8 or 11 characters.");
                }
                return false;
            }

            if (!System.Text.RegularExpressions.Regex.IsMatch(trimmed, @"^[A-Za-z]{4}[A-Za-z]{2}[A-Za-z0-9]{2}([A-Za-z0-9]{3})?$"))
            {
                if (showMessage)
                {
                    showValidationError("Invalid SWIFT Code format. Expected: 4 letters (bank), 2 letters (country), 2 alphanumeric (location), optional 3 alphanumeric (branch).");
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// HSN must be digits only, between 2 and 8 of them. For example, "9983" passes, while "1"
        /// and "12A" fail. With silent set, the result is returned without a message.
        /// </summary>
        public bool validateHSNCode(bool silent = false)
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(HSNCode))
                return true;

            var trimmed = HSNCode.Trim();

            if (!System.Text.RegularExpressions.Regex.IsMatch(trimmed, @"^\d+$"))
            {
                if (!silent)
                    showValidationError("The specified HSN/SAC code must consist of numeric values only.");
                return false;
            }

            if (trimmed.Length < 2 || trimmed.Length > 8)
            {
                if (!silent)
                    showValidationError("The specified HSN/SAC code must contain a minimum of 2 digits and a maximum of 8 digits.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops the message when another guarded message is already in progress.
        /// </summary>
        private void showValidationError(string message)
        {
            if (!isShowingMessage)
            {
                isShowingMessage = true;
                PopupService.Instance.ShowWarning("Validation Error", message);
                isShowingMessage = false;
            }
        }


        /// <summary>
        /// Checks the edition and demo-mode limits and that a GSTIN is present. It then raises
        /// RequestOpenGSTINValidation with ledger code 0, the dealer type number and a 13-item
        /// collection. In order, the items are: name, trimmed GSTIN, six blanks, country, mobile, a
        /// blank, email and a final blank.
        /// </summary>
        private void validateGSTIN(object parameter)
        {
            string reason = "";
            if (CommonFnc.BLSExpired4BasicOnwardEditionInGSTIndia(ref reason))
            {
                PopupService.Instance.ShowWarning("Can't Proceed !", reason);
                return;
            }

            if (string.IsNullOrWhiteSpace(GSTIN))
            {
                PopupService.Instance.ShowWarning("Invalid Entry", "No GSTIN has been specified to validate.");
                return;
            }

            var gstinValidation = new GSTINValidationService();
            string errorMessage = "";

            if (!gstinValidation.ChkToValidateGSTIN_HSNInDemoMode(ref errorMessage))
            {
                PopupService.Instance.ShowWarning("Can't proceed !!", errorMessage);
                return;
            }

            int ledgerCode = 0;
            int typeOfDealer = accountService.getTypeOfDealer(this.GSTType ?? "");
            var info = new Microsoft.VisualBasic.Collection();
            info.Add((Name ?? ""), null, null, null);
            info.Add((GSTIN ?? "").Trim(), null, null, null);
            info.Add("", null, null, null);
            info.Add("", null, null, null);
            info.Add("", null, null, null);
            info.Add("", null, null, null);
            info.Add("", null, null, null);
            info.Add("", null, null, null);
            info.Add((Country ?? ""), null, null, null);
            info.Add((Mobile ?? ""), null, null, null);
            info.Add("", null, null, null);
            info.Add((Email ?? ""), null, null, null);
            info.Add("", null, null, null);

            RequestOpenGSTINValidation?.Invoke(ledgerCode, typeOfDealer, info);
        }

        /// <summary>
        /// Opens date-wise HSN only when the current code passes validateHSNCode silently. An
        /// invalid code shows nothing.
        /// </summary>
        private void hsnBrowse(object parameter)
        {
            if (!validateHSNCode(silent: true))
            {
                return;
            }

            RequestShowDateWiseHSN?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// async void, so every failure is caught here and shown. It requires a code, a company GST
        /// number (offering to open the GST setup otherwise) and internet access.
        /// </summary>
        private async void hsnValidate(object parameter)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(HSNCode))
                {
                    PopupService.Instance.ShowError("Can't proceed !!", "HSN Code can not be blank.");
                    return;
                }

                if (string.IsNullOrWhiteSpace(CompSettings.GSTNo))
                {
                    if (PopupService.Instance.AskYesNo("'GST No.' is not specified in GST configuration. Do you want to configure now?", "Invalid GST No. !!"))
                    {
                        NavigationService.Instance.NavigateTo(new CreateVATGSTPage());
                    }
                    return;
                }

                var bws = new BWSService();
                if (!await bws.isInternetAvailable())
                {
                    PopupService.Instance.ShowError("Internet Connection Error!", "Internet Connection is not available. Please connect your machine to the internet.");
                    return;
                }

                var gstFunc = new Controller.Helpers.GSTFunc();
                // The result either blocks with a message or, when not blocked, asks whether to
                // continue anyway; answering No stops here.
                var validationResult = await gstFunc.ValidateHSNCodeWithPrompt(HSNCode);

                if (!validationResult.IsAllowed)
                {
                    if (validationResult.IsBlocked)
                    {
                        PopupService.Instance.ShowError("Can't proceed !", validationResult.Message);
                        return;
                    }
                    else
                    {
                        if (!PopupService.Instance.AskYesNo(validationResult.Message, "Warning !"))
                            return;
                    }
                }

                var hsnDetCol = new Dictionary<string, GeneralDTO>();
                var hsnCodes = new List<string> { HSNCode };
                await gstFunc.ValidateHSNCodes(hsnCodes, 0, hsnDetCol, false);

                // Details are shown only when the lookup filled an entry keyed by the exact
                // HSNCode text, with one status line per portal.
                if (hsnDetCol.ContainsKey(HSNCode))
                {
                    var hsnDetail = hsnDetCol[HSNCode];

                    var popupData = new HSNDetData
                    {
                        SpecifyHSN = hsnDetail.S1,
                        StatusEwayBillPortal = "  : " + (hsnDetail.I2 == 1 ? "Valid" : "Invalid"),
                        StatusEInvoicePortal = "  : " + (hsnDetail.I3 == 1 ? "Valid" : "Invalid"),
                        StatusGSTPortal = "  : " + (hsnDetail.I1 == 1 ? "Valid" : "Invalid"),
                        IsStatusVisible = true,
                        UsedForUtility = true
                    };

                    string ewb = hsnDetail.S3;
                    string ewB2C = hsnDetail.S4;
                    string gst = hsnDetail.S2;

                    // The description comes from the first portal that reports the code valid,
                    // checked in the order ewb, ewB2C, gst. If none does, the first non-empty text
                    // among gst, ewb and ewB2C is used.
                    if (hsnDetail.I2 == 1) popupData.Description = ewb;
                    else if (hsnDetail.I3 == 1) popupData.Description = ewB2C;
                    else if (hsnDetail.I1 == 1) popupData.Description = gst;
                    else popupData.Description = !string.IsNullOrEmpty(gst) ? gst : !string.IsNullOrEmpty(ewb) ? ewb : ewB2C;

                    var popup = new frmHSNDet(isPopupMode: true);
                    if (popup.DataContext is frmHSNDetViewModel vm)
                    {
                        vm.SetData(popupData);
                        vm.CloseRequested += (s, e) => ClosePopup();
                    }

                    OpenPopup(popup);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", ex.Message);
            }
        }

        /// <summary>
        /// Picking a code writes it to HSNCode and closes the search popup.
        /// </summary>
        private async void hsnSearch(object parameter)
        {
            var popup = new frmSearchHSN();
            if (popup.DataContext is frmSearchHSNViewModel vm)
            {
                vm.IsPopupMode = true;
                vm.RequestClose += (s, e) => ClosePopup();
                vm.HSNSelected += (s, hsn) => { HSNCode = hsn; ClosePopup(); };
            }
            OpenPopup(popup);
        }


        /// <summary>
        /// Resets the form after a create so another account can be entered, clears every
        /// confirmation flag and requests focus on Name. Some values are reset through their
        /// backing fields, which raises no change notification. BrokerMode becomes an empty string,
        /// which populateDTO maps to mode 0 like "Percentage".
        /// </summary>
        private void clearFields()
        {
            Name = string.Empty;
            Alias = string.Empty;
            PrintName = string.Empty;
            Group = string.Empty;
            MasterSeriesGroupCol = string.Empty;
            ImagePath = string.Empty;
            Address = string.Empty;
            Country = string.Empty;
            State = string.Empty;
            GSTIN = string.Empty;
            Email = string.Empty;
            Mobile = string.Empty;
            AccountNo = string.Empty;
            IFSCCode = string.Empty;
            SwiftCode = string.Empty;
            BillByBill = "N";
            CreditDaysSale = "0";
            CreditDaysPurchase = "0";
            InterestRateRec = "0.00";
            InterestRatePay = "0.00";
            TaxType = string.Empty;
            GSTType = string.Empty;
            TaxCategory = string.Empty;
            HSNCode = string.Empty;
            ITCEligibility = string.Empty;
            RCMNature = string.Empty;
            OpBal = "0.00";
            DrCr = "D";
            LedgerType = string.Empty;
            LedgerName = string.Empty;
            PIN = string.Empty;
            Station = string.Empty;
            Transport = string.Empty;
            WhatsApp = string.Empty;
            _bbDetailsData = new List<BillByBillDetDto>();
            MultiAliasCol = new List<AddressDTO>();
            dateWiseHSNData = new List<DateWiseHSN>();
            AccCatCol = string.Empty;
            _addressDTO = null;
            _accountNotes = new NotesData();
            _depreciationData = new DepreciationData();
            _modifyRemarks = string.Empty;
            BrokerSpecifyDefault = false;
            BrokerName = string.Empty;
            BrokerFreeze = false;
            BrokerSpecifyComm = false;
            BrokerMode = string.Empty;
            BrokerComm = string.Empty;
            BrokerFreezeComm = false;
            ITPAN = string.Empty;
            DefineCreditLimit = false;
            MaxCrdtLmt = 0;
            SchIIIBalanceSheet = null;
            SchIIIProfitLoss = null;
            ChequesDepositedDetails = new List<OpDetailDTO>();
            ChequesIssuedDetails = new List<OpDetailDTO>();
            CostCenterApplicable = true;
            _ccApplicableDefaultVal = false;
            BranchwiseBalReq = "N";
            _opBalsBranchwise = new List<AccOpBalMultiCurrDTO>();
            _tdsCatName = "";
            _tdsExpenseData = new TDSInfoExpenseAccData();
            _tdsInfoData = new TDSInfoData();
            _scheduleIIITaggingConfirmed = false;
            _bbDetailsConfirmed = false;
            _brsConfirmed = false;
            _notesConfirmed = false;
            _depreciationConfirmed = false;
            _brokerDetailsConfirmed = false;
            _optionalFieldsConfirmed = false;
            _tagSeriesConfirmed = false;
            _costCenterConfirmed = false;
            FocusRequested?.Invoke(this, nameof(Name));
        }

        /// <summary>
        /// IDataErrorInfo for binding validation: there is no object-level error, and messages are
        /// per property. Credit days and interest rates are checked only for loan accounts. GSTIN
        /// length and an '@' in Email are checked only for bank accounts.
        /// </summary>
        public string Error => string.Empty;

        public string this[string columnName]
        {
            get
            {
                var result = string.Empty;

                switch (columnName)
                {
                    case nameof(Name):
                        if (string.IsNullOrWhiteSpace(Name))
                            result = "Name is required.";
                        break;

                    case nameof(Group):
                        if (string.IsNullOrWhiteSpace(Group))
                            result = "Group is required.";
                        break;

                    case nameof(Alias):
                        if (!string.IsNullOrWhiteSpace(Alias) && string.Equals(Alias, Name, StringComparison.OrdinalIgnoreCase))
                            result = "Alias cannot be same as Name.";
                        break;

                    case nameof(CreditDaysSale):
                        if (IsLoanAccount && !string.IsNullOrWhiteSpace(CreditDaysSale) && !int.TryParse(CreditDaysSale, out _))
                            result = "Credit Days must be a valid number.";
                        break;

                    case nameof(CreditDaysPurchase):
                        if (IsLoanAccount && !string.IsNullOrWhiteSpace(CreditDaysPurchase) && !int.TryParse(CreditDaysPurchase, out _))
                            result = "Credit Days must be a valid number.";
                        break;

                    case nameof(OpBal):
                        if (!string.IsNullOrWhiteSpace(OpBal) && !decimal.TryParse(OpBal, out _))
                            result = "Opening Balance must be a valid number.";
                        break;

                    case nameof(GSTIN):
                        if (IsBankAccount && !string.IsNullOrWhiteSpace(GSTIN) && GSTIN.Length != 15)
                            result = "GSTIN must be 15 characters.";
                        break;

                    case nameof(Email):
                        if (IsBankAccount && !string.IsNullOrWhiteSpace(Email) && !Email.Contains("@"))
                            result = "Invalid email format.";
                        break;

                    case nameof(InterestRateRec):
                        if (IsLoanAccount && !string.IsNullOrWhiteSpace(InterestRateRec) && !decimal.TryParse(InterestRateRec, out _))
                            result = "Interest Rate must be a valid number.";
                        break;

                    case nameof(InterestRatePay):
                        if (IsLoanAccount && !string.IsNullOrWhiteSpace(InterestRatePay) && !decimal.TryParse(InterestRatePay, out _))
                            result = "Interest Rate must be a valid number.";
                        break;
                }

                return result;
            }
        }

        public ICommand OptionalFieldsCommand { get; set; }

        /// <summary>
        /// True when sub-ledgers are not kept or the ledger type is 0.
        /// </summary>
        private bool SavingAsGeneralLedger()
        {
            if (!CompSettings.MaintainSubLedger)
            {
                return true;
            }

            if (MasterHelper.GetLedgerTypeNum(LedgerType) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the view one cost centre field with the current CostCenterApplicable value.
        /// </summary>
        private void ShowCostCentreInfo()
        {
            var fields = new List<string> { "Allocate Amount to Cost Centres" };
            var values = new List<object> { CostCenterApplicable };

            RequestShowCostCentreInfo?.Invoke(fields, values);
        }

        /// <summary>
        /// Copies an existing account into a new create form. The opening balance with its bill,
        /// branch and cheque details, GSTIN and PAN are cleared. Codes below 1000 are treated as
        /// predefined and cannot be copied.
        /// </summary>
        public void copyRec()
        {
            if (_mode == 2)
            {
                if (_accountCode <= 0) 
                    return;

                if (_accountCode < 1000)
                {
                    PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                    return;
                }

                var dto = accountService.getAccountByName(_oldName);
                if (dto == null) return;

                // The copy is built in a new create-mode page. That view model keeps _accountCode
                // at 0 and records no old name, group or balance.
                var page = new Presentation.Views.FrmAccountOther(_title, 1, "");
                var vm = (FrmAccountOtherViewModel)page.DataContext;

                dto.OPBal = 0;
                dto.BillByBillDetail = new List<BillByBillDetDto>();
                dto.OpBalsBranchwise = new List<AccOpBalMultiCurrDTO>();
                dto.ChequesDepositedDetails = new List<OpDetailDTO>();
                dto.ChequesIssuedDetails = new List<OpDetailDTO>();
                if (dto.Address != null)
                {
                    dto.Address.GSTNo = "";
                    dto.Address.ITPAN = "";
                }

                vm.loadFieldsFromDTO(dto);

                NavigationService.Instance.NavigateTo(page);
            }
        }


        /// <summary>
        /// Fills the form from a DTO. In modify mode it first records the old name, alias, code and
        /// block flags, then refreshes the labels and visibility. Setter order matters: Group comes
        /// before GSTType because the Group setter resets the dealer type, and Country comes before
        /// State because hiding the state clears it.
        /// </summary>
        public void loadFieldsFromDTO(AccountDTO dto)
        {
            if (dto == null) return;



            if (_mode == 2)
            {
                _oldName = dto.Name;
                _oldAlias = dto.Alias;
                _accountCode = Controller.Helpers.CommonFnc.masterName2Code(dto.Name, (short)MasterType.Account);

                _masterBlocked = dto.MasterBlocked;
                _masterDeactive = dto.MasterDeactive;
                UpdateBlockedStatusLabel(_masterBlocked, _masterDeactive);
                updateUserDetailsLabel(dto);
                InitVisibility();
            }

            Name = dto.Name;
            Alias = dto.Alias;
            _oldAlias = Alias;
            PrintName = dto.PrintName;
            Group = dto.ParentGroup;
            MasterSeriesGroupCol = dto.MasterSeriesGroup ?? "";
            // With database image saving on, the image is read into a temporary file, and failures
            // leave the path empty.
            if (CompSettings.EnableAccMastImageSaving)
            {
                try
                {
                    var repo = ServiceRegistry.Resolve<IImageRepository>();
                    ImagePath = repo?.loadImageToTempFile(_accountCode, (short)1, dto.Name) ?? "";
                }
                catch { ImagePath = ""; }
            }
            else
            {
                ImagePath = dto.ImagePath ?? "";
            }

            if (_mode == 2)
            {
                _oldGroupName = dto.ParentGroup ?? "";
                _oldOpBal = dto.OPBal;
            }

            _modifyRemarks = dto.ModifyRemarks ?? "";

            LedgerType = Controller.Helpers.MasterHelper.GetLedgerTypeStr(dto.TypeOfLedger);
            if (dto.TypeOfLedger == 1)
            {
                LedgerName = dto.GLName;
            }

            if (dto.Address != null)
            {
                _addressDTO = dto.Address;
                Address = (dto.Address.Address1 + "\r\n" +
                           dto.Address.Address2 + "\r\n" +
                           dto.Address.Address3 + "\r\n" +
                           dto.Address.Address4).Trim();
                Country = dto.Address.CountryName;
                State = dto.Address.StateName;
                PIN = dto.Address.PINCode;
                Station = dto.Address.Station;
                Transport = dto.Address.Transport;
                Mobile = dto.Address.Mobile;
                WhatsApp = dto.Address.WhatsAppNo;
                Email = dto.Address.Email;
                GSTIN = dto.Address.GSTNo;
                ITPAN = dto.Address.ITPAN ?? "";
                AccountNo = dto.Address.AccNo;
                IFSCCode = dto.Address.C5;
                SwiftCode = dto.Address.C8;
            }

            BillByBill = dto.BillByBillBalancing ? "Y" : "N";
            _bbDetailsData = dto.BillByBillDetail ?? new List<BillByBillDetDto>();

            // Rows that carry only a branch name get their branch code back, the reverse of what
            // populateDTO does.
            foreach (var bb in _bbDetailsData)
            {
                if (bb.tmpBranchCode == 0 && !string.IsNullOrEmpty(bb.BranchName))
                {
                    bb.tmpBranchCode = MasterHelper.MasterName2CodeIfExist(bb.BranchName, MasterConstants.BRANCH_MAST);
                }
            }

            // Branch balances are kept only when multi-branch details are maintained, and each
            // row's code is looked up from its branch name.
            if (CompSettings.MaintainMultiBranchDet)
            {
                BranchwiseBalReq = dto.BranchwiseBalReq ? "Y" : "N";
                _opBalsBranchwise = dto.OpBalsBranchwise ?? new List<AccOpBalMultiCurrDTO>();
                foreach (var obw in _opBalsBranchwise)
                {
                    obw.tmpBranchCode = MasterHelper.MasterName2CodeIfExist(obw.BranchName, MasterConstants.BRANCH_MAST);
                }
            }
            else
            {
                BranchwiseBalReq = "N";
                _opBalsBranchwise = new List<AccOpBalMultiCurrDTO>();
            }

            CreditDaysSale = dto.CreditDaysForSale.ToString();
            CreditDaysPurchase = dto.CreditDaysForPurc.ToString();
            InterestRateRec = dto.DebitInterestRate.ToString("F2");
            InterestRatePay = dto.CreditInterestRate.ToString("F2");
            TaxType = Controller.Helpers.CommonFnc.taxTypeNo2Str(dto.TaxType);
            _tdsCatName = dto.TDSCatName ?? "";
            _tdsExpenseData = new TDSInfoExpenseAccData
            {
                TDSOnExpense = dto.TDSApplicable ? "Y" : "N",
                TDSCategory = dto.TDSCatName ?? ""
            };
            _tdsInfoData = new TDSInfoData
            {
                TDSOnExpenseBooking = dto.TDSApplicable ? "Y" : "N",
                ZeroAmtTDSReferences = dto.MaintainZeroAmtTDSRef ? "Y" : "N",
                PayeeCategory = dto.TDSDeducteeCatCode > 0 ? tdsDeducteeCatCode2Name(dto.TDSDeducteeCatCode) : "",
                IncomeTaxReturnNotFiled = dto.ITReturnNotFiled ? "Y" : "N",
                TaxationApplicable115BAC = dto.TxnApplicable115BAC ? "Y" : "N"
            };
            GSTType = Controller.Helpers.CommonFnc.gstTypeNum2Str(dto.GSTType);
            TaxCategory = dto.TaxCategoryName;
            HSNCode = dto.HSNCode;
            ITCEligibility = Controller.Helpers.CommonFnc.itcType2StringForHeader(dto.InputType);
            RCMNature = dto.ReverseChargeType;
            // Loaded balances are signed credit-positive: -1500 becomes "1500.00" with "D", and 0
            // also shows as "D".
            OpBal = Math.Abs(dto.OPBal).ToString("F2");
            DrCr = dto.OPBal > 0 ? "C" : "D";


            // Existing bill references count as confirmed, so a save that leaves the balance
            // unchanged does not reopen the page. Changing OpBal or BillByBill clears this.
            if (_bbDetailsData != null && _bbDetailsData.Count > 0)
            {
                _bbDetailsConfirmed = true;
            }

            MultiAliasCol = dto.MultipleAccAlias?.Cast<AddressDTO>().ToList() ?? new List<AddressDTO>();
            DefineCreditLimit = dto.DefineCreditLimit;
            MaxCrdtLmt = dto.MaxCrdtLmt;

            // All Depreciation control values are displayed in 2 decimal places
            DepreciationData = new
            DepreciationData
            {
                AnnualRateOfDepreciation = dto.DepForIstHalf.ToString("F2"),
                HalfYearlyRateOfDepreciation = dto.DepForIIndHalf.ToString("F2"),
                RateOfDepreciation = dto.DepAccordToCompAct.ToString("F2"),
                OpeningBalance = dto.OPBalITAct.ToString("F2")
            };


            AccountNotes = new NotesData
            {
                Notes = dto.MasterNotes
            };

            BrokerSpecifyDefault = dto.BrokerAssigned;
            BrokerName = dto.BrokerName;
            BrokerFreeze = dto.FreezeBroker;
            BrokerSpecifyComm = dto.DefaultBrokerage;
            BrokerMode = dto.BrokerageMode == 1 ? "Amount" : "Percentage";
            BrokerComm = dto.Brokerage.ToString("F2");
            BrokerFreezeComm = dto.FreezeBrokerage;

            SchIIIBalanceSheet = dto.BSScheduleIIIAc;
            SchIIIProfitLoss = dto.PLScheduleIIIAc;

            CostCenterApplicable = dto.CostCenterApplicable;
            DateWiseHSNData = ConvertToDateWiseHSNInfoList(dto.DateWiseHSNInfo);
            ChequesDepositedDetails = dto.ChequesDepositedDetails ?? new List<OpDetailDTO>();
            ChequesIssuedDetails = dto.ChequesIssuedDetails ?? new List<OpDetailDTO>();
            AccCatCol = dto.AccCatCol;

            // Any load outside modify mode sets the title to Create.
            if (_mode != 2)
            {
                if (TopMenu != null && TopMenu.Count > 0)
                    TopMenu[0].TitleText = "Create " + _title;
            }

        }

        /// <summary>
        /// Moves to the previous account by code in modify mode. _oldName is updated before
        /// loading, so later saves, deletes and navigation refer to the new record. An empty name
        /// for the code leaves the form unchanged.
        /// </summary>
        public void prevRec()
        {
            if (_mode != 2 || _accountCode <= 0) return;

            long prevCode = masterService.getPrevMaster(_oldName, (short)MasterType.Account);
            if (prevCode != 0)
            {
                string prevName = CommonFnc.masterCode2Name((int)prevCode);
                if (!string.IsNullOrEmpty(prevName))
                {
                    _oldName = prevName;
                    loadAccountData(prevName);
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }

        /// <summary>
        /// Same as prevRec, in the other direction, using getNextMaster.
        /// </summary>
        public void nextRec()
        {
            if (_mode != 2 || _accountCode <= 0) return;

            long nextCode = masterService.getNextMaster(_oldName, (short)MasterType.Account);
            if (nextCode != 0)
            {
                string nextName = CommonFnc.masterCode2Name((int)nextCode);
                if (!string.IsNullOrEmpty(nextName))
                {
                    _oldName = nextName;
                    loadAccountData(nextName);
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more next records.");
            }
        }

        /// <summary>
        /// Checks run in this order: delete permission, HoBoMasterRights.canDelete, a loaded
        /// account, no transactions, then FreezingService.CanDeleteAccountMaster. The confirmation
        /// wording changes for a non-zero opening balance. The record is deleted only in the Yes
        /// callback, and success closes the form after its message.
        /// </summary>
        public void deleteRec()
        {
            // Delete permission check
            if (!Domain.Users.Policies.MasterPolicy.canDelete((int)MasterType.Account)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }

            if (!HoBoMasterRights.canDelete(MasterConstants.ACC_MAST, _oldName)) return;

            if (_mode != 2 || _accountCode <= 0) return;

            // Check for transactions
            string tranDescription = "";
            if (masterService.isTranExistForMaster(_accountCode, (short)MasterType.Account, ref tranDescription))
            {
                PopupService.Instance.ShowError("Cannot Delete", string.IsNullOrEmpty(tranDescription) ? "Transactions exist for this master." : tranDescription);
                return;
            }

            string freezeMsg;
            if (!FreezingService.CanDeleteAccountMaster(_accountCode, out freezeMsg))
            {
                PopupService.Instance.ShowError("Can Not Delete !", freezeMsg);
                return;
            }

            // Check opening balance
            decimal openingBal;
            decimal.TryParse(OpBal, out openingBal);
            bool hasOpBal = openingBal != 0;

            string message = hasOpBal ? "This account has some opening balance. Would you still like to delete it ?" : "Delete this master ?";
            string caption = hasOpBal ? "Please Note !" : "Delete ?";

            PopupService.Instance.ShowMessageWithResult(MessageBoxType.Attention, caption, message, "Yes", "No", (result) =>
            {
                if (result == 1) // Yes
                {
                    string errorMessage = "";
                    if (masterService.deleteMasterByCode(_accountCode, ref errorMessage))
                    {
                        PopupService.Instance.ShowSuccess("Deleted", "Account deleted successfully.", () =>
                        {
                            RequestClose?.Invoke(this, EventArgs.Empty);
                        });
                    }
                    else
                    {
                        PopupService.Instance.ShowError("Delete Failed", errorMessage);
                    }
                }
            });
        }

        private string _blockedStatusText = "";
        /// <summary>
        /// Unlike SetProperty, these setters raise PropertyChanged even when the value is the same.
        /// </summary>
        public string BlockedStatusText
        {
            get => _blockedStatusText;
            set { _blockedStatusText = value; OnPropertyChanged(nameof(BlockedStatusText)); }
        }

        private bool _isBlockedStatusVisible = false;
        public bool IsBlockedStatusVisible
        {
            get => _isBlockedStatusVisible;
            set { _isBlockedStatusVisible = value; OnPropertyChanged(nameof(IsBlockedStatusVisible)); }
        }

        /// <summary>
        /// Blocked and deactivated combine into one message; only when neither is set is the label
        /// hidden.
        /// </summary>
        private void UpdateBlockedStatusLabel(bool masterBlocked, bool masterDeactive)
        {
            if (masterBlocked && masterDeactive)
            {
                BlockedStatusText = "[This master has been BLOCKED and DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterBlocked)
            {
                BlockedStatusText = "[This master has been BLOCKED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterDeactive)
            {
                BlockedStatusText = "[This master has been DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else
            {
                BlockedStatusText = "";
                IsBlockedStatusVisible = false;
            }
        }

        private string _userDetailsText = "";
        public string UserDetailsText
        {
            get => _userDetailsText;
            set { _userDetailsText = value; OnPropertyChanged(nameof(UserDetailsText)); }
        }

        private bool _isUserDetailsVisible = false;
        public bool IsUserDetailsVisible
        {
            get => _isUserDetailsVisible;
            set { _isUserDetailsVisible = value; OnPropertyChanged(nameof(IsUserDetailsVisible)); }
        }

        /// <summary>
        /// Check list and approval details are shown only in modify mode, and only when the text is
        /// non-empty.
        /// </summary>
        private void updateUserDetailsLabel(Controller.DTOs.AccountDTO dto)
        {
            string info = _mode == 2 ? Presentation.Helpers.StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, true) : "";
            UserDetailsText = info;
            IsUserDetailsVisible = !string.IsNullOrEmpty(info);
        }

    }
}
