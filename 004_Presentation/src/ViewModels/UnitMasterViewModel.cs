/*
 * Backs a form that creates or modifies one unit-of-measure master record and steps through
 * existing records. The constructor loads the three UQC pick lists and, in mode 2, reads the named
 * record into the bound fields through loadFieldsFromDTO. save and saveAndNew follow the same
 * chain: permission checks, validateInputs, then validateAgainstDataSource, then populateDTO, then
 * the create or modify service call, then a success popup. Two flags are shared across these
 * paths: _isShowingMessage keeps warning and success popups from stacking, and _suppressValidation
 * makes the field-level checks validateUnitName and validateUnitAlias pass while the form is being
 * cleared. The IKeyHandler members provide delete, copy and previous/next navigation, and all of
 * them depend on mode 2 state (_code, _oldUnitName).
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;
using Controller.Services;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Constants;
using System.Windows;
using System.Windows.Threading;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Unit Master (Unit Measurements)
    ///
    /// CREATION/MODIFICATION COMMON LOGIC:
    /// - Same ViewModel handles both CREATE (Mode=1) and MODIFY (Mode=2)
    /// - Uses UnitMasterService for database operations
    /// - Uses MasterValidatorService for duplicate/existence validation
    /// </summary>
    public class UnitMasterViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Both services are created in the constructor, one per view model; no instance is shared
        /// between forms.
        /// </summary>
        private readonly UnitMasterService _service;
        private readonly MasterValidatorService _validatorService;
        /// <summary>
        /// Set to true while a popup from showMessage or a success popup is open, and reset in that
        /// popup's close callback; while it is true, showMessage silently drops further messages.
        /// </summary>
        private bool _isShowingMessage = false;
        /// <summary>
        /// While true, validateUnitName and validateUnitAlias return true without checking. It is
        /// raised before clearFields and lowered again by a dispatcher callback queued at Input
        /// priority.
        /// </summary>
        private bool _suppressValidation = false;

        // ========== PUBLIC PROPERTIES ==========

        public bool SuppressValidation
        {
            // Exposes the same flag that the field-level validators read, so the view can read or
            // toggle it.
            get => _suppressValidation;
            set => _suppressValidation = value;
        }

        // ========== PRIVATE FIELDS ==========
        private int _code;
        /// <summary>
        /// Holds the constructor's inputMode (1 = add, 2 = modify). saveAndNew can switch it from
        /// modify to add after a successful save, which also changes every member that reads it,
        /// including the Allow* navigation flags.
        /// </summary>
        private int _mode;
        /// <summary>
        /// The name and alias as loaded in mode 2. They are passed to the validator next to the
        /// edited values and used as the key for modifyUnitMaster, and they are reset to null when
        /// saveAndNew switches to add mode.
        /// </summary>
        private string _oldUnitName;
        private string _oldAlias;
        private string _unitName;
        private string _alias;
        private string _printName;
        private string _selectedUqcGst;
        private string _selectedUqcEinv;
        private string _selectedUqcEway;
        private bool _isGstApplicable;
        private bool _isEInvoiceApplicable;
        private bool _isEWayBillApplicable;
        private string _titleText;

        // ========== EVENTS ==========
        public event EventHandler? RequestClose;

        // ========== PARAMETERISED PROPERTIES ==========
        public short Mode => (short)_mode;
        public string MasterName { get; }

        // ========== BOUND PROPERTIES ==========
        public string UnitName
        {
            get => _unitName;
            set
            {
                // SetProperty returns true only when the value actually changes, so PrintName is
                // overwritten only on a real change; callers that want a separate print name must
                // set PrintName after UnitName.
                if (SetProperty(ref _unitName, value))
                {
                    // Auto sync Print Name with Unit Name when editing Unit Name
                    PrintName = value;
                }
            }
        }

        public string Alias
        {
            get => _alias;
            set => SetProperty(ref _alias, value);
        }

        public string PrintName
        {
            get => _printName;
            set => SetProperty(ref _printName, value);
        }

        public string SelectedUqcGst
        {
            get => _selectedUqcGst;
            set => SetProperty(ref _selectedUqcGst, value);
        }

        public string SelectedUqcEinv
        {
            get => _selectedUqcEinv;
            set => SetProperty(ref _selectedUqcEinv, value);
        }

        public string SelectedUqcEway
        {
            get => _selectedUqcEway;
            set => SetProperty(ref _selectedUqcEway, value);
        }

        // GST/E-Invoice/E-Way Bill active flags
        public bool IsGstApplicable
        {
            get => _isGstApplicable;
            set => SetProperty(ref _isGstApplicable, value);
        }

        public bool IsEInvoiceApplicable
        {
            get => _isEInvoiceApplicable;
            set => SetProperty(ref _isEInvoiceApplicable, value);
        }

        public bool IsEWayBillApplicable
        {
            get => _isEWayBillApplicable;
            set => SetProperty(ref _isEWayBillApplicable, value);
        }

        // ========== TOP MENU ==========
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string TitleText
        {
            get => _titleText;
            set
            {
                // Keeps the title in sync with the first TopMenu item; the null and count checks
                // matter because the setter could run before TopMenu is built.
                SetProperty(ref _titleText, value);
                if (TopMenu != null && TopMenu.Count > 0)
                {
                    TopMenu[0].TitleText = value;
                }
            }
        }

        // ========== COLLECTIONS ==========
        public ObservableCollection<string>? UqcList { get; private set; }
        /// <summary>
        /// The e-invoice and e-way bill lists are loaded separately from the GST list, and
        /// validateInputs checks each selection only against its own list.
        /// </summary>
        public ObservableCollection<string>? UqcListEInvoice { get; private set; }
        public ObservableCollection<string>? UqcListEWayBill { get; private set; }

        // ========== COMMANDS ==========
        public ICommand SaveCommand { get; }
        public ICommand SaveAndNewCommand { get; }
        public ICommand CancelCommand { get; }

        // Constructor
        public UnitMasterViewModel(short inputMode = (short)1, string mastName = "")
        {
            // Any mode other than 1 gets the modify title, but only mode 2 loads a record below.
            _mode = inputMode;
            MasterName = mastName;

            _service = new UnitMasterService();
            _validatorService = new MasterValidatorService();

            // Initialize TopMenu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The top bar item gets its own title here, because the TitleText setter can
                    // only mirror into TopMenu after the collection exists.
                    TitleText = Mode == 1 ? "Create Unit Master" : "Modify Unit Master",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExectute)
                }
            };
            // Runs after TopMenu is assigned, so the setter also writes the title into TopMenu[0].
            TitleText = Mode == 1 ? "Create Unit Master" : "Modify Unit Master";

            // Load UQC lists (GST + E-Invoice + E-Way Bill)
            loadUqcList();

            // Initialize commands
            SaveCommand = new RelayCommand(save);
            SaveAndNewCommand = new RelayCommand(saveAndNew);
            CancelCommand = new RelayCommand(cancel);

            // Load data if in Modify mode
            if (Mode == 2)
            {
                // The record is looked up by the name the caller passed; loadFieldsFromDTO also
                // refreshes the approval label and returns early if the lookup yields null.
                UnitMastDTO dto = _service.getUnitMasterByName(mastName);
                loadFieldsFromDTO(dto);
            }

            // Initialize GST/E-Invoice/E-Way Bill applicability flags
            IsGstApplicable = CompanyConfig.applicableGSTIndia;
            // GST India must be enabled for any of the three flags to be true; e-invoice and e-way
            // bill also need their company settings, so for example EInvoiceReq set with GST off
            // still gives false.
            IsEInvoiceApplicable = CompanyConfig.applicableGSTIndia && CompSettings.EInvoiceReq;
            IsEWayBillApplicable = CompanyConfig.applicableGSTIndia && CompSettings.EWayBillReqd;
        }

        // ========== LOAD UQC LIST ==========
        private void loadUqcList()
        {
            // The lists are read once per form instance, so UQCs added elsewhere later are not
            // visible until the form is reopened.
            UqcList = new ObservableCollection<string>(_service.getUqcList());
            UqcListEInvoice = new ObservableCollection<string>(_service.getUQCList4EInvoice());
            UqcListEWayBill = new ObservableCollection<string>(_service.getUQCList4EWayBill());
        }

        // ========== POPULATE UI FROM DTO ==========
        public void loadFieldsFromDTO(UnitMastDTO dto)
        {
            // Runs before the null check, so a null dto still clears the approval caption and
            // hides the label.
            updateUserDetailsLabel(dto);

            if (dto == null)
                return;

            // Only in modify mode are the code and the original name and alias captured. When
            // copyRec loads a record into an add-mode form, _code stays 0 and the old values stay
            // null, so the data is later saved as a new record.
            if (Mode == 2)
            {
                _code = CommonFnc.masterName2Code(dto.Name, (short)MasterType.UnitMeasurements);
                _oldUnitName = dto.Name;
                _oldAlias = dto.Alias;
            }

            // UnitName's setter copies the name into PrintName, so PrintName must be assigned
            // after it or the stored print name would be lost.
            UnitName = dto.Name;
            Alias = dto.Alias;
            PrintName = dto.PrintName;
            SelectedUqcGst = dto.UQC;
            SelectedUqcEinv = dto.UQCEInvoice;
            SelectedUqcEway = dto.UQCEWayBill;
        }

        // ========== POPULATE DTO FROM UI ==========
        private UnitMastDTO populateDTO()
        {
            // Text fields are trimmed and null becomes an empty string, but the three UQC
            // selections are passed through as they are and may be null.
            return new UnitMastDTO
            {
                MasterType = (short)MasterType.UnitMeasurements,
                Code = _code,
                Name = UnitName?.Trim() ?? "",
                Alias = Alias?.Trim() ?? "",
                PrintName = PrintName?.Trim() ?? "",
                UQC = SelectedUqcGst,
                UQCEInvoice = SelectedUqcEinv,
                UQCEWayBill = SelectedUqcEway
            };
        }

        // ========== FOCUS REQUEST ==========
        public event EventHandler<string>? FocusRequested;

        // ========== VALIDATION ==========
        private bool validateInputs()
        {
            // A whitespace-only name counts as blank.
            if (string.IsNullOrWhiteSpace(UnitName))
            {
                showMessage("Unit Name cannot be blank.", () => FocusRequested?.Invoke(this, nameof(UnitName)));
                return false;
            }

            // The comparison trims both values and ignores case, so a name of "Box" with an alias
            // of " box " is rejected; an empty alias skips the check.
            if (!string.IsNullOrWhiteSpace(Alias) &&
                string.Equals(UnitName?.Trim() ?? "", Alias?.Trim() ?? "", StringComparison.OrdinalIgnoreCase))
            {
                showMessage("Unit Name and Alias cannot be same.", () => FocusRequested?.Invoke(this, nameof(Alias)));
                return false;
            }

            // GST / E-Invoice / E-Way Bill UQC validations (only for GST India company)
            if (CompanyConfig.applicableGSTIndia)
            {
                // Mandatory UQC(GST) when GST is applicable
                if (string.IsNullOrWhiteSpace(SelectedUqcGst))
                {
                    // UQC errors go through FieldInvalidMsg, not showMessage, so they are not
                    // gated by _isShowingMessage and focus is requested immediately instead of
                    // after the popup closes.
                    PopupService.Instance.FieldInvalidMsg("Please specify UQC for GST e-Return.", "Invalid Data !!");
                    FocusRequested?.Invoke(this, nameof(SelectedUqcGst));
                    return false;
                }

                // Valid UQC(GST) check (only when combo visible/GST applicable)
                if (IsGstApplicable && !string.IsNullOrWhiteSpace(SelectedUqcGst))
                {
                    // A linear, case-insensitive search of the loaded list: "nos" matches a list
                    // entry "NOS". A typed value that is not in the list fails the check even when
                    // it is non-blank.
                    bool found = false;
                    foreach (string u in UqcList)
                    {
                        if (string.Equals(u, SelectedUqcGst, StringComparison.OrdinalIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        PopupService.Instance.FieldInvalidMsg("Invalid UQC.", "Invalid Data !!");
                        FocusRequested?.Invoke(this, nameof(SelectedUqcGst));
                        return false;
                    }
                }

                // E-Invoice UQC checks
                if (CompSettings.EInvoiceReq && string.IsNullOrWhiteSpace(SelectedUqcEinv))
                {
                    // E-invoice UQC is mandatory whenever the company requires e-invoicing; this
                    // check runs only inside the GST India branch.
                    PopupService.Instance.FieldInvalidMsg("Please specify UQC for E-Invoice.", "Invalid Data !!");
                    FocusRequested?.Invoke(this, nameof(SelectedUqcEinv));
                    return false;
                }

                // The membership check depends on IsEInvoiceApplicable, which the constructor
                // derives from the same two settings but which has a public setter.
                if (IsEInvoiceApplicable && !string.IsNullOrWhiteSpace(SelectedUqcEinv))
                {
                    bool found = false;
                    foreach (string u in UqcListEInvoice)
                    {
                        if (string.Equals(u, SelectedUqcEinv, StringComparison.OrdinalIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        PopupService.Instance.FieldInvalidMsg("Invalid UQC for E-Invoice.", "Invalid Data !!");
                        FocusRequested?.Invoke(this, nameof(SelectedUqcEinv));
                        return false;
                    }
                }

                // E-Way Bill UQC checks
                if (CompSettings.EWayBillReqd && string.IsNullOrWhiteSpace(SelectedUqcEway))
                {
                    // Same pattern as e-invoice: the field is mandatory when e-way bills are
                    // required, then checked against UqcListEWayBill.
                    PopupService.Instance.FieldInvalidMsg("Please specify UQC for E-Way Bill.", "Invalid Data !!");
                    FocusRequested?.Invoke(this, nameof(SelectedUqcEway));
                    return false;
                }

                if (IsEWayBillApplicable && !string.IsNullOrWhiteSpace(SelectedUqcEway))
                {
                    bool found = false;
                    foreach (string u in UqcListEWayBill)
                    {
                        if (string.Equals(u, SelectedUqcEway, StringComparison.OrdinalIgnoreCase))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        PopupService.Instance.FieldInvalidMsg("Invalid UQC For E-Way Bill.", "Invalid Data !!");
                        FocusRequested?.Invoke(this, nameof(SelectedUqcEway));
                        return false;
                    }
                }
            }

            // Reached only when every applicable rule passes; when GST India is off, only the name
            // and alias rules apply.
            return true;
        }

        // ========== VALIDATE AGAINST DATABASE ==========
        private bool validateAgainstDataSource()
        {
            // The database check receives the edited name together with the original name, the
            // mode and the code; on failure the validator's message comes back through unitError
            // and focus returns to the name field after the popup closes.
            if (!_validatorService.validateMasterName(
                (short)MasterType.UnitMeasurements,
                UnitName,
                _oldUnitName,
                Mode,
                _code,
                out string unitError,
                "Unit Name"))
            {
                showMessage(unitError, () => FocusRequested?.Invoke(this, nameof(UnitName)));
                return false;
            }

            // The alias is checked against stored masters only when it is non-blank, using the
            // original alias for comparison in the same way as the name.
            if (!string.IsNullOrWhiteSpace(Alias) &&
                !_validatorService.validateMasterName(
                    (short)MasterType.UnitMeasurements,
                    Alias,
                    _oldAlias,
                    Mode,
                    _code,
                    out string aliasError,
                    "Alias"))
            {
                showMessage(aliasError, () => FocusRequested?.Invoke(this, nameof(Alias)));
                return false;
            }

            return true;
        }

        // ========== MESSAGE HELPER ==========
        private void showMessage(string message, Action? onClose = null)
        {
            // If a popup is already open, the message is dropped and onClose never runs, so any
            // focus request in it is lost too.
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                PopupService.Instance.ShowWarning("Validation Error", message, () =>
                {
                    _isShowingMessage = false;
                    onClose?.Invoke();
                });
            }
        }

        // ========== COMMAND HANDLERS ==========
        private void save(object obj)
        {
            // The policy calls return a delegate that is invoked at once with (). Add mode needs
            // the create right and modify mode needs the modify right.
            if (_mode == (short)ScreenMode.Add && !Domain.Users.Policies.MasterPolicy.canCreate((short)MasterType.UnitMeasurements)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                return;
            }
            if (_mode == (short)ScreenMode.Modify && !Domain.Users.Policies.MasterPolicy.canModify((short)MasterType.UnitMeasurements)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                return;
            }
            // HO-BO master rights check
            if (_mode == (short)ScreenMode.Modify && !HoBoMasterRights.canSaveModify((short)MasterType.UnitMeasurements, _oldUnitName))
            {
                // The HO-BO rights check returns without a popup here, so any message has to come
                // from canSaveModify itself.
                return;
            }

            // Local input checks run first, so the database is queried only for inputs that are
            // already well formed.
            if (!validateInputs()) return;
            if (!validateAgainstDataSource()) return;

            UnitMastDTO dto = populateDTO();
            string errMsg = string.Empty;
            bool success;

            if (Mode == (short)ScreenMode.Modify)
            {
                // Modify looks up the record by its original name, so renaming it is possible
                // because the DTO carries the new name.
                success = _service.modifyUnitMaster(_oldUnitName, dto, ref errMsg);
            }
            else
            {
                success = _service.createUnitMaster(dto, ref errMsg);
            }

            if (!success)
            {
                // Save failures use showMessage without a callback, so no field is focused
                // afterwards.
                showMessage($"Error: {errMsg}");
                return;
            }

            // If a popup is already open, the save has succeeded but no confirmation is shown and
            // the form stays as it is.
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                if (Mode == (short)ScreenMode.Modify)
                {
                    // Field validation stays suppressed after a modify, because the form navigates
                    // away once the popup closes.
                    _suppressValidation = true;
                    PopupService.Instance.ShowSuccess("Success", "Unit modified successfully!", () =>
                    {
                        _isShowingMessage = false;
                        backCmdExectute(obj);
                    });
                    return;
                }

                // Return to the source form when this master was created from another form.
                _isShowingMessage = false;
                // The guard is reset first. If NotifyMasterCreated reports that another form
                // requested this master, that form is returned to without a success popup.
                if (MasterFormHelper.NotifyMasterCreated(UnitName))
                {
                    backCmdExectute(obj);
                    return;
                }

                // After the popup closes, the fields are cleared with validation suppressed; the
                // deferred callback then lowers the flag and focuses UnitName once pending input
                // work has run.
                PopupService.Instance.ShowSuccess("Success", "Unit saved successfully!", () =>
                {
                    _suppressValidation = true;
                    clearFields();
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _suppressValidation = false;
                        FocusRequested?.Invoke(this, nameof(UnitName));
                    }),
                    System.Windows.Threading.DispatcherPriority.Input);
                });
            }
        }

        /// <summary>
        /// Repeats save's permission, validation and persistence steps and differs only in what
        /// happens after a successful save.
        /// </summary>
        private void saveAndNew(object obj)
        {
            if (_mode == (short)ScreenMode.Add && !Domain.Users.Policies.MasterPolicy.canCreate((short)MasterType.UnitMeasurements)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                return;
            }
            if (_mode == (short)ScreenMode.Modify && !Domain.Users.Policies.MasterPolicy.canModify((short)MasterType.UnitMeasurements)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                return;
            }
            if (_mode == (short)ScreenMode.Modify && !HoBoMasterRights.canSaveModify((short)MasterType.UnitMeasurements, _oldUnitName))
            {
                return;
            }

            if (!validateInputs()) return;
            if (!validateAgainstDataSource()) return;

            UnitMastDTO dto = populateDTO();
            string errMsg = string.Empty;
            bool success;

            if (Mode == (short)ScreenMode.Modify)
            {
                success = _service.modifyUnitMaster(_oldUnitName, dto, ref errMsg);
            }
            else
            {
                success = _service.createUnitMaster(dto, ref errMsg);
            }

            if (!success)
            {
                showMessage($"Error: {errMsg}");
                return;
            }

            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                // Unlike save, this path never calls NotifyMasterCreated and always shows the
                // confirmation, even after a modify.
                PopupService.Instance.ShowSuccess("Success", "Unit saved successfully!", () =>
                {
                    _isShowingMessage = false;
                    _suppressValidation = true;
                    // After a modify, the form switches to add mode: code and original values are
                    // reset and the title changes, so the next save creates a new record and the
                    // copy/prev/next keys become unavailable.
                    if (_mode == (short)ScreenMode.Modify)
                    {
                        _mode = (short)ScreenMode.Add;
                        _code = 0;
                        _oldUnitName = null;
                        _oldAlias = null;
                        TitleText = "Create Unit Master";
                    }
                    clearFields();
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _suppressValidation = false;
                        FocusRequested?.Invoke(this, nameof(UnitName));
                    }),
                    System.Windows.Threading.DispatcherPriority.Input);
                });
            }
        }

        private void clearFields()
        {
            // Clearing UnitName also clears PrintName through its setter; PrintName is then set
            // explicitly in case the name was already empty.
            UnitName = string.Empty;
            Alias = string.Empty;
            PrintName = string.Empty;
            SelectedUqcGst = null;
            SelectedUqcEinv = null;
            SelectedUqcEway = null;
        }

        private void cancel(object obj)
        {
            backCmdExectute(obj);
        }

        /// <summary>
        /// Returns true when validation is suppressed or the name is blank, leaving the blank case
        /// to validateInputs. On success the name is converted to title case, and because of
        /// UnitName's setter this also overwrites PrintName when the casing changes. The parameter
        /// hides the method of the same name, hence this.showMessage below.
        /// </summary>
        public bool validateUnitName(bool showMessage = true)
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(UnitName))
                return true;

            if (!_validatorService.validateMasterName(
                (short)MasterType.UnitMeasurements,
                UnitName?.Trim(),
                _oldUnitName?.Trim(),
                Mode,
                _code,
                out string error,
                "Unit Name"))
            {
                if (showMessage)
                {
                    this.showMessage(error, () => FocusRequested?.Invoke(this, nameof(UnitName)));
                }
                return false;
            }

            UnitName = CommonFunctions.ToTitleCase(UnitName!);
            return true;
        }

        /// <summary>
        /// Returns true without checking when the name is blank, so an alias typed before any name
        /// is checked only at save time.
        /// </summary>
        public bool validateUnitAlias()
        {
            if (_suppressValidation)
                return true;

            if (string.IsNullOrWhiteSpace(UnitName))
                return true;

            if (!string.IsNullOrWhiteSpace(Alias))
            {
                if (string.Equals(
                    UnitName?.Trim() ?? "",
                    Alias?.Trim() ?? "",
                    StringComparison.OrdinalIgnoreCase))
                {
                    // A clashing alias is reported and then cleared, so the field is already empty
                    // when focus returns to it.
                    showMessage("Unit Name and Alias cannot be the same.", () => FocusRequested?.Invoke(this, nameof(Alias)));
                    Alias = "";
                    return false;
                }

                if (!_validatorService.validateMasterName(
                    (short)MasterType.UnitMeasurements,
                    Alias?.Trim(),
                    _oldAlias?.Trim(),
                    Mode,
                    _code,
                    out string error,
                    "Alias"))
                {
                    showMessage(error, () => FocusRequested?.Invoke(this, nameof(Alias)));
                    return false;
                }

                // Title-casing happens only after both the equality check and the stored-master
                // check pass.
                Alias = CommonFunctions.ToTitleCase(Alias!);
            }

            return true;
        }

        /// <summary>
        /// Navigation is deferred to Background priority so it runs after the current command and
        /// any popup callback finish; it does nothing if there is no page to go back to.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (NavigationService.Instance.CanGoBack)
                {
                    NavigationService.Instance.GoBack();
                }
            }, DispatcherPriority.Background);
        }

        // ========== IKeyHandler Implementation ==========

        #region IKeyHandler Implementation

        public string FormTag => "MASTER";
        public int FormState => 0; // View state by default
        /// <summary>
        /// Every mode other than 2 is reported to the key handler as add (1).
        /// </summary>
        int Presentation.Services.IKeyHandler.InputMode => _mode == 2 ? 2 : 1; // 1 = Add, 2 = Modify
        /// <summary>
        /// Plain backing field with no change notification; it is only read and written through
        /// KeyPressed.
        /// </summary>
        private bool _keyPressed = false;
        public bool KeyPressed
        {
            get => _keyPressed;
            set => _keyPressed = value;
        }
        /// <summary>
        /// These three flags read _mode directly, so they turn false as soon as saveAndNew switches
        /// the form to add mode.
        /// </summary>
        public bool AllowCopyRec => _mode == 2; // Only in modify
        public bool AllowPrevRec => _mode == 2; // Only in modify
        public bool AllowNextRec => _mode == 2; // Only in modify
        public bool AllowPrintRec => false; // No print for masters
        public bool IsPopupOpen => false;

        public void saveRec()
        {
            // Passing null is harmless because the argument only reaches backCmdExectute, which
            // ignores it.
            save(null);
        }

        /// <summary>
        /// Checks run in order: delete right, HO-BO rights, then mode 2 with a positive code, then
        /// whether transactions exist. Only after all of them does the user get a confirmation
        /// prompt.
        /// </summary>
        public void deleteRec()
        {
            if (!Domain.Users.Policies.MasterPolicy.canDelete((short)MasterType.UnitMeasurements)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }
            if (!HoBoMasterRights.canDelete((short)MasterType.UnitMeasurements, _oldUnitName))
                return;
            if (Mode != 2 || _code <= 0)
                return;

            string edittedBy = "";
            if (new MasterService().isTranExistForMaster(_code, MasterConstants.UNIT_MAST, ref edittedBy))
            {
                // The service fills edittedBy with its own text; when it leaves it empty, a
                // generic message is shown instead.
                PopupService.Instance.ShowError("Cannot Delete", string.IsNullOrEmpty(edittedBy) ? "Transactions exist for this master." : edittedBy);
                return;
            }
            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention,
                "Delete ?",
                "Delete this master ?",
                "Yes",
                "No",
                result =>
                {
                    // Only result 1 proceeds with the delete; any other result closes the prompt
                    // without action.
                    if (result == 1)
                    {
                        string error = "";
                        var masterService = new MasterService();
                        if (masterService.deleteMasterByCode(_code, ref error))
                        {
                            PopupService.Instance.ShowSuccess("Deleted", "Unit deleted successfully.", () =>
                            {
                                // On success the form raises RequestClose instead of navigating
                                // back, leaving the close to whoever handles the event.
                                RequestClose?.Invoke(this, EventArgs.Empty);
                            });
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Delete Failed", error);
                        }
                    }
                });
        }

        /// <summary>
        /// Quit needs no extra handling on this form, so the method is left empty.
        /// </summary>
        public void quitRec()
        {
        }

        /// <summary>
        /// Works only in modify mode with a loaded name. The copy is read again from storage by the
        /// original name, so unsaved edits on screen are not carried over.
        /// </summary>
        public void copyRec()
        {
            if (Mode == 2)
            {
                if (string.IsNullOrEmpty(_oldUnitName)) return;

                // Pre-defined masters cannot be copied
                long nCode = CommonFnc.masterName2Code(_oldUnitName, (short)MasterType.UnitMeasurements);
                // Codes 1 to 999 count as pre-defined: code 12 is refused, while 1000 or 0 (name
                // not found) continue.
                if (nCode > 0 && nCode < 1000)
                {
                    PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                    return;
                }

                UnitMastDTO dto = _service.getUnitMasterByName(_oldUnitName);
                if (dto != null)
                {
                    // Open a new form in Add mode (Mode=1) and load the record data
                    var newForm = new Views.UnitMaster(1, "");
                    // The new view sets up its own view model as DataContext; loading happens in
                    // add mode, so the copy keeps code 0 and no original name.
                    var vm = (UnitMasterViewModel)newForm.DataContext;
                    vm.loadFieldsFromDTO(dto);

                    // Going back first makes the copy replace the current form in navigation
                    // history instead of stacking on top of it.
                    NavigationService.Instance.GoBack();
                    NavigationService.Instance.NavigateTo(newForm);
                }
            }
        }

        /// <summary>
        /// Navigates relative to the original name, not the edited one. A return value of 0 means
        /// there is no earlier record.
        /// </summary>
        public void prevRec()
        {
            if (Mode != 2 || _code <= 0) return;

            long newCode = new MasterService().getPrevMaster(_oldUnitName, (short)MasterType.UnitMeasurements);
            if (newCode != 0)
            {
                // The code is narrowed from long to int before being turned back into a name.
                string prevName = CommonFnc.masterCode2Name((int)newCode);
                if (!string.IsNullOrEmpty(prevName))
                {
                    UnitMastDTO dto = _service.getUnitMasterByName(prevName);
                    if (dto != null)
                    {
                        // In mode 2 this also replaces _code and the original name and alias, so
                        // the next prevRec call steps from the newly loaded record.
                        loadFieldsFromDTO(dto);
                    }
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }

        /// <summary>
        /// Mirrors prevRec in the other direction: neighbour code, then name, then a fresh record
        /// read.
        /// </summary>
        public void nextRec()
        {
            if (Mode != 2 || _code <= 0) return;

            long newCode = new MasterService().getNextMaster(_oldUnitName, (short)MasterType.UnitMeasurements);
            if (newCode != 0)
            {
                string nextName = CommonFnc.masterCode2Name((int)newCode);
                if (!string.IsNullOrEmpty(nextName))
                {
                    UnitMastDTO dto = _service.getUnitMasterByName(nextName);
                    if (dto != null)
                    {
                        loadFieldsFromDTO(dto);
                    }
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more next records.");
            }
        }

        /// <summary>
        /// Matches AllowPrintRec being false, so the handler has nothing to do.
        /// </summary>
        public void printRec()
        {
            // Unit masters do not support printing
        }

        #endregion

        // ========== USER DETAILS LABEL ==========
        private string _userDetailsText = "";
        public string UserDetailsText
        {
            get => _userDetailsText;
            // Raises PropertyChanged on every assignment, even when the text is unchanged.
            set { _userDetailsText = value; OnPropertyChanged(nameof(UserDetailsText)); }
        }

        private bool _isUserDetailsVisible;
        public bool IsUserDetailsVisible
        {
            get => _isUserDetailsVisible;
            set { _isUserDetailsVisible = value; OnPropertyChanged(nameof(IsUserDetailsVisible)); }
        }

        private void updateUserDetailsLabel(UnitMastDTO dto)
        {
            // The caption is built only in mode 2; a null dto passes null approval details, and an
            // empty caption hides the label.
            string caption = _mode == 2 ? StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, false) : "";
            UserDetailsText = caption;
            IsUserDetailsVisible = !string.IsNullOrEmpty(caption);
        }
    }
}
