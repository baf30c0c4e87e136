/*
 * Runs a WPF page for adding or modifying a BDEP configuration. Field-level validation and focus
 * handling stay in code-behind, while data and commands live in a view model. The constructor
 * builds that view model from the input mode and optional configuration, makes it the DataContext,
 * configures each input box and wires the ValidateEntry handlers. Page_Loaded then wires closing
 * to back navigation and sets the initial focus. Required fields are checked in a fixed chain:
 * each required-field handler stays silent while any earlier field is blank or flagged invalid, so
 * only the first failing field raises a popup. Escape, a press on the top bar and the view model's
 * BeforeQuit hook detach the required-field validators before the page is left.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Services;
using Controller.DTOs;
using Presentation.Helpers;

namespace Presentation.Views
{
    /// <summary>
    /// Code-Behind: Frontend Handshake Only
    /// Separates UI-specific validation logic from ViewModel
    /// </summary>
    public partial class frmBDEPChangeForCS : Page
    {
        #region ViewModel

        /// <summary>
        /// Created once in the constructor and never replaced. The handlers below read it without a
        /// null check, while the forwarding members guard against null.
        /// </summary>
        private readonly frmBDEPChangeForCSViewModel vm;

        #endregion

        #region ViewModel Forwarding

        /// <summary>
        /// Reports false when there is no view model; otherwise passes through the view model's
        /// EntryDone flag.
        /// </summary>
        public bool EntryDone => vm?.EntryDone ?? false;

        /// <summary>
        /// Hands a caller the BDEP ID and password held by the view model. If there is no view
        /// model, both out values are set to empty strings rather than left unassigned.
        /// </summary>
        public void GetBDEPCredentials(out string bdepId, out string pwd)
        {
            if (vm != null)
            {
                vm.GetBDEPID(out bdepId, out pwd);
            }
            else
            {
                bdepId = string.Empty;
                pwd = string.Empty;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor - opens in Add mode
        /// </summary>
        public frmBDEPChangeForCS() : this(0, null)
        {
        }

        /// <summary>
        /// Constructor with inputMode parameter for Add/Modify mode detection
        /// </summary>
        /// <param name="inputMode">0=Add, 1=Modify</param>
        /// <param name="bdepConfig">Optional BDEP configuration for Modify mode</param>
        public frmBDEPChangeForCS(int inputMode, BDEPConfigDTO bdepConfig = null)
        {
            // InitializeComponent must run first so that the named controls used below exist
            // before handlers are attached to them.
            InitializeComponent();

            ThemeManager.Attach(this);

            // Create ViewModel
            vm = new frmBDEPChangeForCSViewModel(inputMode, bdepConfig);
            // Setting DataContext lets the XAML bindings resolve against this view model.
            DataContext = vm;

            // Subscribe to Page.Loaded for close wiring and initial focus
            Loaded += Page_Loaded;

            // Subscribe to ViewModel events
            vm.FocusRequested += Vm_FocusRequested;

            // When the view model invokes BeforeQuit, the required-field handlers are detached, so
            // leaving the page with blank boxes raises no blank-field popups.
            vm.BeforeQuit = () => UnsubscribeRequiredValidators();

            // Unsubscribe required-field hooks before the top bar handles the click
            TopBarMenu.PreviewMouseLeftButtonDown += (s, args) => UnsubscribeRequiredValidators();

            // Clear error flags when user edits a field that previously triggered invalid
            TxtBDEPID.MyTextChanged += (s, args) =>
            {
                // Editing a field resets its flags, so the next validation evaluates it fresh and
                // can show a popup again. For BDEP ID this also clears the guard shared by the
                // special-character and duplicate popups.
                _bdepIdErrorShown = false;
                _bdepIdBlankErrorShown = false;
                _bdepIdInvalid = false;
            };
            TxtPassword.MyTextChanged += (s, args) =>
            {
                _pwdBlankErrorShown = false;
                _pwdInvalid = false;
            };
            TxtRecheckPassword.MyTextChanged += (s, args) =>
            {
                _recheckPwdBlankErrorShown = false;
                _recheckPwdInvalid = false;
            };
            TxtCompanyName.MyTextChanged += (s, args) =>
            {
                _companyNameBlankErrorShown = false;
                _companyNameInvalid = false;
            };
            TxtMobile.MyTextChanged += (s, args) =>
            {
                _mobileBlankErrorShown = false;
                _mobileInvalid = false;
            };
            TxtEmail.MyTextChanged += (s, args) =>
            {
                _emailBlankErrorShown = false;
                _emailInvalid = false;
            };
            TxtContactPerson.MyTextChanged += (s, args) =>
            {
                _contactPersonBlankErrorShown = false;
                _contactPersonInvalid = false;
            };
            TxtTypeOfTrade.MyTextChanged += (s, args) =>
            {
                // Type of Trade resets only its popup guard, because its check records no invalid
                // flag.
                _typeOfTradeBlankErrorShown = false;
            };

            // Attach GSTIN input filter
            CommonFunctions.AttachGSTINInputFilter(TxtGSTIN);

            // Box settings and validation wiring come last, after the view model exists, because
            // InitializeControls reads vm.IsModifyMode.
            InitializeControls();
        }

        /// <summary>
        /// RequestClose is assigned once the page has loaded. Initial focus is queued at Input
        /// priority, so it runs after pending binding, render and loaded work rather than being
        /// overridden by it.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Wire RequestClose to page navigation
            vm.RequestClose = () => Presentation.Services.NavigationService.Instance.GoBack();

            // Set initial focus once the page is loaded
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (vm.IsModifyMode)
                {
                    // Skip TxtBDEPID (disabled in Modify mode) - start at first enabled field
                    TxtCompanyName?.Focus();
                }
                else
                {
                    // Add mode starts at BDEP ID, the first link in the validation chain.
                    TxtBDEPID?.Focus();
                }
            }), DispatcherPriority.Input);
        }

        /// <summary>
        /// Initialize control properties
        /// </summary>
        private void InitializeControls()
        {
            // BDEP ID (Caption: 25)
            TxtBDEPID.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            // Limited to 75 characters with MakeTextAllCaps set. The special-character and
            // duplicate checks run on the trimmed Text of this box.
            TxtBDEPID.MaxChar = 75;
            TxtBDEPID.MakeTextAllCaps = true;

            // In Modify mode, BDEP ID cannot be changed
            if (vm.IsModifyMode)
            {
                // The box is disabled, but its validation handler stays attached. The duplicate
                // lookup in that handler runs only in Add mode.
                TxtBDEPID.IsEnabled = false;
            }

            // Password (Caption: 26) - max 75 chars
            TxtPassword.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtPassword.MaxChar = 75;
            TxtPassword.PasswordChar = '*';

            // Recheck Password (Caption: 27) - max 75 chars
            TxtRecheckPassword.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            // The recheck box uses the same 75-character limit and asterisk masking as the
            // password box.
            TxtRecheckPassword.MaxChar = 75;
            TxtRecheckPassword.PasswordChar = '*';

            // Company Name (Caption: 28)
            TxtCompanyName.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtCompanyName.MaxChar = 75;

            // Address (Caption: 29) - Multiline
            TxtAddress.MaxLength = 500;

            // Mobile No. (Caption: 30)
            TxtMobile.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtMobile.MaxChar = 40;

            // WhatsApp No. (Caption: 31) - Defaults to mobile number
            TxtWhatsAppNo.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            // WhatsApp No. shares the 40-character limit with Mobile. Its focus event is handed to
            // the view model below.
            TxtWhatsAppNo.MaxChar = 40;

            // Email (Caption: 32) - Auto-lowercase
            TxtEmail.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtEmail.MaxChar = 40;
            TxtEmail.MakeTextAllSmall = true;

            // Contact Person (Caption: 33)
            TxtContactPerson.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtContactPerson.MaxChar = 40;

            // Type of Trade (Caption: 34)
            TxtTypeOfTrade.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtTypeOfTrade.MaxChar = 40;

            // GSTIN (Caption: 35)
            TxtGSTIN.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            // GSTIN and IT-PAN get no MaxChar here and no ValidateEntry handler. GSTIN also has
            // the input filter attached in the constructor.
            TxtGSTIN.MakeTextAllCaps = true;

            // IT-PAN (Caption: 36)
            TxtITPAN.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtITPAN.MakeTextAllCaps = true;

            // BDEP Logo File (Caption: 37)
            TxtBDEPLogo.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;

            // === Wire up local validation events ===

            // Required field validation events - order matches VB6 sequence
            TxtBDEPID.ValidateEntry += TxtBDEPID_ValidateEntry;
            // The order matches the validation chain, because each later handler reads the flags
            // and text of the earlier ones. A new required field needs its flags added to every
            // handler after it, and its handler added to UnsubscribeRequiredValidators.
            TxtPassword.ValidateEntry += TxtPassword_ValidateEntry;
            TxtRecheckPassword.ValidateEntry += TxtRecheckPassword_ValidateEntry;
            TxtCompanyName.ValidateEntry += TxtCompanyName_ValidateEntry;
            TxtMobile.ValidateEntry += TxtMobile_ValidateEntry;
            TxtEmail.ValidateEntry += TxtEmail_ValidateEntry;
            TxtContactPerson.ValidateEntry += TxtContactPerson_ValidateEntry;
            TxtTypeOfTrade.ValidateEntry += TxtTypeOfTrade_ValidateEntry;

            // Optional field validation events
            TxtWhatsAppNo.ValidateEntry += TxtWhatsAppNo_ValidateEntry;
            // These optional handlers are not removed by UnsubscribeRequiredValidators, so they
            // keep running after a quit path has detached the required ones.
            TxtBDEPLogo.ValidateEntry += TxtBDEPLogo_ValidateEntry;
            TxtWhatsAppNo.MyGotFocus += TxtWhatsAppNo_MyGotFocus;

            // Logo preview double-click
            ImgBDEPLogo.MouseLeftButtonDown += (s, e) =>
            {
                // MouseLeftButtonDown reports the click count, so a count of 2 is treated as a
                // double-click and routed to the preview handler. Single clicks do nothing.
                if (e.ClickCount == 2)
                {
                    ImgBDEPLogo_MouseDoubleClick(s, e);
                }
            };

            // Page-level keyboard shortcuts
            PreviewKeyDown += Page_PreviewKeyDown;
        }

        /// <summary>
        /// TxtAddress - Enter key to move to next field
        /// In WPF multiline textbox, Enter inserts newline by default, so we need to intercept it
        /// </summary>
        private void TxtAddress_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a plain Enter is taken over. With a modifier held, for example Shift+Enter, the
            // key is left to the text box itself.
            if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Move focus to next control
                TxtMobile.Focus();
                e.Handled = true; // Prevent newline insertion
            }
        }

        /// <summary>
        /// Page-level keyboard shortcuts (Escape = Quit, F2 = Save)
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape detaches the required-field handlers before QuitRec, so leaving with blank
            // fields raises no blank-field popups. Handled stops the key from reaching the focused
            // box.
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                UnsubscribeRequiredValidators();
                vm.QuitRec();
                e.Handled = true;
            }
            else if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F2 saves through the view model without detaching any validators. Only
                // unmodified keys are handled, so Ctrl+F2 or Shift+Escape pass through.
                vm.ExecuteSaveRec();
                e.Handled = true;
            }
        }
        #endregion

        #region ViewModel Event Handlers

        /// <summary>
        /// The view model names a control by its field name, and the switch maps that exact,
        /// case-sensitive string to the box. Names not listed are ignored. Focus is queued at Input
        /// priority, so it happens after the current event has finished.
        /// </summary>
        private void Vm_FocusRequested(object sender, FocusRequestEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (e.ControlName)
                {
                    case "TxtBDEPID":
                        TxtBDEPID?.Focus();
                        break;
                    case "TxtPassword":
                        TxtPassword?.Focus();
                        break;
                    case "TxtRecheckPassword":
                        TxtRecheckPassword?.Focus();
                        break;
                    case "TxtCompanyName":
                        TxtCompanyName?.Focus();
                        break;
                    case "TxtMobile":
                        TxtMobile?.Focus();
                        break;
                    case "TxtWhatsAppNo":
                        TxtWhatsAppNo?.Focus();
                        break;
                    case "TxtEmail":
                        TxtEmail?.Focus();
                        break;
                    case "TxtContactPerson":
                        TxtContactPerson?.Focus();
                        break;
                    case "TxtTypeOfTrade":
                        TxtTypeOfTrade?.Focus();
                        break;
                    case "TxtGSTIN":
                        TxtGSTIN?.Focus();
                        break;
                    case "TxtITPAN":
                        TxtITPAN?.Focus();
                        break;
                    case "TxtBDEPLogo":
                        TxtBDEPLogo?.Focus();
                        break;
                }
            }), DispatcherPriority.Input);
        }

        #endregion

        #region UI Validation Helpers

        /// <summary>
        /// Queues the popup at Background priority, which runs after pending input and rendering,
        /// so a focus change already in progress completes before the popup appears. Unlike the
        /// required-field checks, no guard flag is used, so each failed call queues its own popup.
        /// </summary>
        private void ShowFieldInvalidMsg(string msg, string title = "Invalid Data !!")
        {

            // Dispatcher pattern: Show popup after focus change
            Dispatcher.BeginInvoke(new Action(() =>
            {
                PopupService.Instance.FieldInvalidMsg(msg, title);
            }), DispatcherPriority.Background);
        }

        #endregion

        /// <summary>
        /// Per-field validation state. The Invalid flags record the last check's result and hold
        /// back the later fields in the chain. The ErrorShown flags are set while a popup for that
        /// field is queued. Both kinds are reset when the field's text changes.
        /// </summary>
        private bool _bdepIdInvalid = false;
        private bool _pwdInvalid = false;
        private bool _recheckPwdInvalid = false;
        private bool _companyNameInvalid = false;
        private bool _mobileInvalid = false;
        private bool _emailInvalid = false;
        private bool _contactPersonInvalid = false;
        /// <summary>
        /// _bdepIdErrorShown guards both the special-character popup and the duplicate popup, so at
        /// most one of the two is queued at a time.
        /// </summary>
        private bool _bdepIdErrorShown = false;
        private bool _bdepIdBlankErrorShown = false;
        private bool _pwdBlankErrorShown = false;
        private bool _recheckPwdBlankErrorShown = false;
        private bool _companyNameBlankErrorShown = false;
        private bool _mobileBlankErrorShown = false;
        private bool _emailBlankErrorShown = false;
        private bool _contactPersonBlankErrorShown = false;
        private bool _typeOfTradeBlankErrorShown = false;

        /// <summary>
        /// TxtBDEPID validation - MandateText + Special chars + DB duplicate check
        /// </summary>
        private void TxtBDEPID_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // Text is trimmed before every check, so " AB " is tested and looked up as "AB". A
            // null Text becomes empty and fails the blank rule.
            string bdepId = (TxtBDEPID.Text ?? string.Empty).Trim();

            // R1-BDEPID: MandateText - blank
            if (string.IsNullOrWhiteSpace(bdepId))
            {
                _bdepIdInvalid = true;
                // The guard is set before queueing and cleared inside the queued callback after
                // the popup call returns. Any validation event that fires before then queues no
                // second popup.
                if (!_bdepIdBlankErrorShown)
                {
                    _bdepIdBlankErrorShown = true;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PopupService.Instance.FieldInvalidMsg("Please specify a valid BDEP ID.", "Invalid Data !!");
                        _bdepIdBlankErrorShown = false;
                    }), DispatcherPriority.Background);
                }
                // Failing the entry leaves _bdepIdInvalid true, so every later required field
                // skips its own check until BDEP ID passes.
                e.IsValid = false;
                return;
            }

            // R1-BDEPID: MaxChar handled by TextBox MaxLength attribute
            // R2: Special character check
            string splChar;
            // On failure the service returns false and puts the offending character in splChar,
            // which the popup quotes.
            if (!BDEPService.Instance.CheckSpecialCharForBDEPName(bdepId, out splChar))
            {
                _bdepIdInvalid = true;
                if (!_bdepIdErrorShown)
                {
                    _bdepIdErrorShown = true;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PopupService.Instance.FieldInvalidMsg("BDEP ID contains special character '" + splChar + "'.", "Invalid Data !!");
                        _bdepIdErrorShown = false;
                    }), DispatcherPriority.Background);
                }
                e.IsValid = false;
                return;
            }

            // R3: Duplicate BDEP ID UI handshake
            if (vm.IsAddMode)
            {
                // The duplicate lookup runs only in Add mode. In Modify mode a non-blank ID free
                // of special characters passes straight through.
                string errMsg;
                // errMsg comes from the service and is shown unchanged as the body of the error
                // popup.
                bool isValid = BDEPService.Instance.CheckBDEPID(bdepId, out errMsg);
                if (!isValid)
                {
                    _bdepIdInvalid = true;
                    if (!_bdepIdErrorShown)
                    {
                        _bdepIdErrorShown = true;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            PopupService.Instance.ShowError("Invalid BDEP ID!", errMsg);
                            _bdepIdErrorShown = false;
                        }), DispatcherPriority.Background);
                    }
                    e.IsValid = false;
                    return;
                }
            }

            // Passing every rule clears the invalid flag, which lets the password check and the
            // later checks run.
            _bdepIdInvalid = false;
            e.IsValid = true;
        }

        /// <summary>
        /// TxtPassword validation - MandateText + MaxChar
        /// </summary>
        private void TxtPassword_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // Rule: BDEP ID must be valid first
            if (string.IsNullOrWhiteSpace(TxtBDEPID.Text) || _bdepIdInvalid)
            {
                // While BDEP ID is blank or invalid, the password reports valid without a popup,
                // so only the BDEP ID error is raised. The password is checked once the ID passes.
                e.IsValid = true;
                return;
            }

            // R1-Password: MandateText - blank
            if (string.IsNullOrWhiteSpace(TxtPassword.Text))
            {
                // A password made only of spaces counts as blank. The value is not trimmed, so
                // surrounding spaces are kept in a non-blank password.
                _pwdInvalid = true;
                if (!_pwdBlankErrorShown)
                {
                    _pwdBlankErrorShown = true;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PopupService.Instance.FieldInvalidMsg("Password is blank.", "Invalid Data !!");
                        _pwdBlankErrorShown = false;
                    }), DispatcherPriority.Background);
                }
                e.IsValid = false;
                return;
            }

            // R2-Password: MaxChar handled by TextBox MaxLength attribute

            _pwdInvalid = false;
            e.IsValid = true;
        }

        /// <summary>
        /// Shared blank-field rule for the later required boxes. The caller passes lambdas that
        /// read and write its own flags, so the helper needs no knowledge of which field it serves.
        /// A whitespace-only value sets the invalid flag, queues a single guarded popup and fails
        /// the entry. Any other value clears the invalid flag and passes. The value itself is never
        /// trimmed or inspected further.
        /// </summary>
        private void RunBlankRequiredCheck(
            QuaraNex field,
            string blankMsg,
            Func<bool> getShown,
            Action<bool> setShown,
            Action<bool> setInvalid,
            ValidateEntryEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(field.Text))
            {
                setInvalid(true);
                if (!getShown())
                {
                    setShown(true);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PopupService.Instance.FieldInvalidMsg(blankMsg, "Invalid Data !!");
                        setShown(false);
                    }), DispatcherPriority.Background);
                }
                e.IsValid = false;
                return;
            }

            setInvalid(false);
            e.IsValid = true;
        }

        /// <summary>
        /// True when BDEP ID or the password is blank or flagged invalid. This is the base
        /// condition to which each later required field adds its own predecessors.
        /// </summary>
        private bool BDEPIdOrPasswordStillInvalid()
            => string.IsNullOrWhiteSpace(TxtBDEPID.Text) || _bdepIdInvalid
            || string.IsNullOrWhiteSpace(TxtPassword.Text) || _pwdInvalid;

        /// <summary>
        /// TxtRecheckPassword validation
        /// </summary>
        private void TxtRecheckPassword_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // Rule: Previous fields must be valid first
            if (BDEPIdOrPasswordStillInvalid())
            {
                // Reporting valid while an earlier field is failing keeps the popup on the first
                // bad field. For example, with Password blank, leaving Recheck Password raises
                // nothing until Password is filled.
                e.IsValid = true;
                return;
            }

            RunBlankRequiredCheck(
                TxtRecheckPassword,
                "Recheck Password is blank.",
                () => _recheckPwdBlankErrorShown,
                v => _recheckPwdBlankErrorShown = v,
                v => _recheckPwdInvalid = v,
                e);
        }

        /// <summary>
        /// TxtCompanyName validation - MandateText
        /// </summary>
        private void TxtCompanyName_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // Rule: Previous fields must be valid first
            if (BDEPIdOrPasswordStillInvalid() || _recheckPwdInvalid
                || string.IsNullOrWhiteSpace(TxtRecheckPassword.Text))
            {
                // Blank text is tested alongside the flags because a field whose check was skipped
                // still has its invalid flag false. For example, if the Recheck Password check was
                // skipped, its empty text still holds this check back.
                e.IsValid = true;
                return;
            }

            RunBlankRequiredCheck(
                TxtCompanyName,
                "Company Name is blank.",
                () => _companyNameBlankErrorShown,
                v => _companyNameBlankErrorShown = v,
                v => _companyNameInvalid = v,
                e);
        }

        /// <summary>
        /// TxtMobile validation - MandateText
        /// </summary>
        private void TxtMobile_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // Rule: Previous fields must be valid first
            if (BDEPIdOrPasswordStillInvalid() || _recheckPwdInvalid || _companyNameInvalid
                || string.IsNullOrWhiteSpace(TxtRecheckPassword.Text)
                || string.IsNullOrWhiteSpace(TxtCompanyName.Text))
            {
                // Mobile waits on the four fields before it, by both flag and text.
                e.IsValid = true;
                return;
            }

            RunBlankRequiredCheck(
                TxtMobile,
                "Mobile No. is blank.",
                () => _mobileBlankErrorShown,
                v => _mobileBlankErrorShown = v,
                v => _mobileInvalid = v,
                e);
        }

        /// <summary>
        /// TxtEmail validation - MandateText
        /// </summary>
        private void TxtEmail_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // Rule: Previous fields must be valid first
            if (BDEPIdOrPasswordStillInvalid() || _recheckPwdInvalid || _companyNameInvalid
                || _mobileInvalid || string.IsNullOrWhiteSpace(TxtRecheckPassword.Text)
                || string.IsNullOrWhiteSpace(TxtCompanyName.Text)
                || string.IsNullOrWhiteSpace(TxtMobile.Text))
            {
                // Email adds Mobile to the conditions; each step in the chain repeats all earlier
                // conditions plus one.
                e.IsValid = true;
                return;
            }

            RunBlankRequiredCheck(
                TxtEmail,
                "Email is blank.",
                () => _emailBlankErrorShown,
                v => _emailBlankErrorShown = v,
                v => _emailInvalid = v,
                e);
        }

        /// <summary>
        /// TxtContactPerson validation - MandateText
        /// </summary>
        private void TxtContactPerson_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // Rule: Previous fields must be valid first
            if (BDEPIdOrPasswordStillInvalid() || _recheckPwdInvalid || _companyNameInvalid
                || _mobileInvalid || _emailInvalid
                || string.IsNullOrWhiteSpace(TxtRecheckPassword.Text)
                || string.IsNullOrWhiteSpace(TxtCompanyName.Text)
                || string.IsNullOrWhiteSpace(TxtMobile.Text)
                || string.IsNullOrWhiteSpace(TxtEmail.Text))
            {
                // Contact Person waits until Email, and everything before it, is filled and not
                // flagged.
                e.IsValid = true;
                return;
            }

            RunBlankRequiredCheck(
                TxtContactPerson,
                "Contact Person is blank.",
                () => _contactPersonBlankErrorShown,
                v => _contactPersonBlankErrorShown = v,
                v => _contactPersonInvalid = v,
                e);
        }

        /// <summary>
        /// TxtTypeOfTrade validation - MandateText (validate before GSTIN)
        /// </summary>
        private void TxtTypeOfTrade_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // Rule: Previous fields must be valid first
            if (BDEPIdOrPasswordStillInvalid() || _recheckPwdInvalid || _companyNameInvalid
                || _mobileInvalid || _emailInvalid || _contactPersonInvalid
                || string.IsNullOrWhiteSpace(TxtRecheckPassword.Text)
                || string.IsNullOrWhiteSpace(TxtCompanyName.Text)
                || string.IsNullOrWhiteSpace(TxtMobile.Text)
                || string.IsNullOrWhiteSpace(TxtEmail.Text)
                || string.IsNullOrWhiteSpace(TxtContactPerson.Text))
            {
                // Type of Trade is the last link: all seven earlier required fields must be filled
                // and not flagged.
                e.IsValid = true;
                return;
            }

            // The invalid setter passed here is a no-op. A blank Type of Trade fails the entry and
            // shows the popup, but no flag records it and no other handler waits on it.
            RunBlankRequiredCheck(
                TxtTypeOfTrade,
                "Type of Trade is blank.",
                () => _typeOfTradeBlankErrorShown,
                v => _typeOfTradeBlankErrorShown = v,
                v => { },
                e);
        }

        #region Validation Event Unsubscription

        /// <summary>
        /// Unsubscribe required field validators before form unloads
        /// </summary>
        private void UnsubscribeRequiredValidators()
        {
            // Removes only the eight required-field handlers. Nothing in this page attaches them
            // again, so once any quit path has run, leaving a required box no longer validates it.
            TxtBDEPID.ValidateEntry -= TxtBDEPID_ValidateEntry;
            TxtPassword.ValidateEntry -= TxtPassword_ValidateEntry;
            TxtRecheckPassword.ValidateEntry -= TxtRecheckPassword_ValidateEntry;
            TxtCompanyName.ValidateEntry -= TxtCompanyName_ValidateEntry;
            TxtMobile.ValidateEntry -= TxtMobile_ValidateEntry;
            TxtEmail.ValidateEntry -= TxtEmail_ValidateEntry;
            TxtContactPerson.ValidateEntry -= TxtContactPerson_ValidateEntry;
            TxtTypeOfTrade.ValidateEntry -= TxtTypeOfTrade_ValidateEntry;
        }

        #endregion

        #region Optional Field Validations



        /// <summary>
        /// TxtWhatsAppNo validation - optional: validate only when non-empty
        /// </summary>
        private void TxtWhatsAppNo_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // A blank value is allowed. A non-blank value must pass the service's numeric check,
            // called with true as its second argument.
            string waNo = (TxtWhatsAppNo.Text ?? string.Empty).Trim();

            // Optional field - validate only when non-empty
            if (string.IsNullOrWhiteSpace(waNo))
            {
                e.IsValid = true;
                return;
            }

            // C2-WA No: IsNumericInStr validation
            if (!BDEPService.Instance.CheckNumericInStr(waNo, true))
            {
                // Uses the unguarded popup helper with a title of its own, and fails the entry.
                ShowFieldInvalidMsg("WhatsApp No. should be numeric starting with country code without '+' sign or '0'. (E.g. 9199XXXXXXXX)", "Invalid WhatsApp No.");
                e.IsValid = false;
                return;
            }

            e.IsValid = true;
        }

        /// <summary>
        /// TxtWhatsAppNo GotFocus - populate from mobile if empty
        /// </summary>
        private void TxtWhatsAppNo_MyGotFocus(object sender, EventArgs e)
        {
            // Delegates entirely to the view model; the page itself does not change the box's text
            // here.
            vm.OnWhatsAppNoGotFocus();
        }

        /// <summary>
        /// TxtBDEPLogo validation - block navigation on an invalid file path, otherwise load the logo file
        /// Only active when IsBusyOnlineMode is true
        /// </summary>
        private void TxtBDEPLogo_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // Skip validation in local mode
            if (!vm.IsBusyOnlineMode)
            {
                // Outside busy-online mode the logo path is not checked or loaded at all.
                e.IsValid = true;
                return;
            }

            string path = (TxtBDEPLogo.Text ?? string.Empty).Trim();

            // Empty path: keep currently-loaded logo, validate passes
            if (string.IsNullOrWhiteSpace(path))
            {
                e.IsValid = true;
                return;
            }

            // File Type + UNC rules (VB6: IsFileTypeOK)
            string errMsg;
            // Format and path rules live in the view model, which returns the message shown to the
            // user. A rejected path fails the entry without loading anything.
            if (!vm.ValidateImageFileField(path, out errMsg))
            {
                ShowFieldInvalidMsg(errMsg);
                e.IsValid = false;
                return;
            }

            // Load the image
            vm.LoadImageFromBONLPath(path);  // VB6: Validate_TxtBDEPLogo → ReadImageFromFile
            // The image is loaded only after the path passes. No result from the load is checked
            // here, and the entry is reported valid once it returns.
            e.IsValid = true;
        }

        #endregion

        #region UI-Specific Event Handlers

        private void RemoveLogo_Click(object sender, RoutedEventArgs e)
        {
            // Runs the view model's remove command only when it exists and CanExecute allows it,
            // so a click while removal is unavailable does nothing.
            if (vm.RemoveLogoCommand != null && vm.RemoveLogoCommand.CanExecute(null))
            {
                vm.RemoveLogoCommand.Execute(null);
            }
        }

        /// <summary>
        /// ImgBDEPLogo MouseDoubleClick - Preview logo (VB6: Image1_DblClick)
        /// </summary>
        private void ImgBDEPLogo_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The view model decides which path to preview. A blank result means there is nothing
            // to show, and the double-click is ignored.
            string userFile = vm.GetImagePathForPreview();
            if (!string.IsNullOrWhiteSpace(userFile))
            {
                // Any exception from creating or showing the preview window is reported in an
                // error popup instead of propagating out of the mouse handler.
                try
                {
                    FrmShowImage frm = new FrmShowImage();
                    frm.setImagePath(userFile);
                    frm.ShowDialog();
                }
                catch (Exception ex)
                {
                    PopupService.Instance.ShowError("Preview Error", ex.Message);
                }
            }
        }

        #endregion
    }
}
