/*
 * Runs the BDEP ID and password entry page. The page builds its view model as data context, passes
 * Escape, F2 and field validation on to it, and acts on its requests to focus a field, close, or
 * open a sub-page. Each sub-page (add, modify details, change password) opens through the shared
 * navigation service. Before leaving, the page records which sub-page is pending in _subNavState
 * and subscribes to Navigated on its own frame. When navigation returns here, it reads that
 * sub-page's result and hands it to the view model. A completed password change is also written to
 * CompSettings and saved with the BDEP config.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmBDEPID : Page
    {
        private FrmBDEPIDViewModel _viewModel;
        /// <summary>
        /// Set just before navigating to a sub-page and reset to Idle on return, so
        /// SubNav_Navigated knows which page's result to read.
        /// </summary>
        private SubNavState _subNavState = SubNavState.Idle;
        /// <summary>
        /// Kept until navigation comes back so EntryDone and the entered values can still be read,
        /// then cleared.
        /// </summary>
        private Presentation.Views.frmBDEPChangeForCS? _bdepChangePage;
        private ChangePassBDEP? _changePwdPage;

        private enum SubNavState { Idle, NewUser, UpdateDetails, ChangePassword }

        /// <summary>
        /// Reports false when there is no view model.
        /// </summary>
        public bool EntryDone => _viewModel?.EntryDone ?? false;

        /// <summary>
        /// Both out values are always assigned: without a view model they come back as empty
        /// strings.
        /// </summary>
        public void GetBDEPID(out string bdepId, out string pwd)
        {
            if (_viewModel != null)
            {
                _viewModel.GetBDEPID(out bdepId, out pwd);
                return;
            }
            bdepId = string.Empty;
            pwd = string.Empty;
        }

        public void SetBDEPConfig(Controller.DTOs.BDEPConfigDTO config)
        {
            _viewModel?.SetBDEPConfig(config);
        }

        public FrmBDEPID()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);

            // The view model must exist before WireEvents runs, since that method subscribes to
            // its events.
            _viewModel = new FrmBDEPIDViewModel();
            DataContext = _viewModel;

            WireEvents();
            InitializeControls();
        }

        private void WireEvents()
        {
            Loaded += FrmBDEPID_Loaded;
            PreviewKeyDown += FrmBDEPID_PreviewKeyDown;

            _viewModel.RequestClose += ViewModel_RequestClose;
            _viewModel.FocusRequested += ViewModel_FocusRequested;
            _viewModel.RequestNavigateToAddBDEP += ViewModel_RequestNavigateToAddBDEP;
            _viewModel.RequestNavigateToModifyBDEP += ViewModel_RequestNavigateToModifyBDEP;
            _viewModel.RequestNavigateToChangePwd += ViewModel_RequestNavigateToChangePwd;
        }

        #region Loaded

        private void FrmBDEPID_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is queued at Input priority so it runs after the work already pending for the
            // load, rather than inside the Loaded handler itself.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtBdepId?.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        #endregion

        #region Key Handling

        private void FrmBDEPID_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While a popup is open, the page handles no keys and leaves them to the popup.
            if (_viewModel?.IsPopupOpen == true) return;

            // Only a bare Escape or F2 is acted on; with Shift, Ctrl or Alt held the key passes
            // through. Marking the key handled stops it from routing further.
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                _viewModel.QuitRec();
                e.Handled = true;
                return;
            }
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                _viewModel.ExecuteSaveRec();
                e.Handled = true;
            }
        }

        #endregion

        #region Popup

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // The validate and delete popups are asked to cancel so they run their own cancel
            // path. Any other popup content is closed directly.
            switch (_viewModel.CurrentPopupPage)
            {
                case Presentation.Views.FrmValidateBDEPChange validateBdep:
                    validateBdep.RequestCancel();
                    break;
                case Presentation.Views.FrmDeleteBDEPValidate deleteBdep:
                    deleteBdep.RequestCancel();
                    break;
                default:
                    _viewModel.ClosePopup();
                    break;
            }
        }

        #endregion

        #region Initialisation

        /// <summary>
        /// The ID field is upper-cased and the password is masked with '*'. Both fields are limited
        /// to 75 characters.
        /// </summary>
        private void InitializeControls()
        {
            if (TxtBdepId != null)
            {
                TxtBdepId.BoxType = 0;
                TxtBdepId.MaxChar = 75;
                TxtBdepId.MakeTextAllCaps = true;
            }
            if (TxtPassword != null)
            {
                TxtPassword.BoxType = 0;
                TxtPassword.MaxChar = 75;
                TxtPassword.PasswordChar = '*';
            }

            TxtBdepId.ValidateEntry += TxtBdepId_ValidateEntry;
            TxtPassword.ValidateEntry += TxtPassword_ValidateEntry;
        }

        private void ShowFieldInvalidMsg(string msg, string title = "Invalid Data !!")
        {
            // The message is queued at Background priority, so it appears after the validation
            // handler has returned and pending input has been processed.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Services.PopupService.Instance.FieldInvalidMsg(msg, title);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtBdepId_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            // Null text counts as empty, and trimming makes an all-space entry fail the check
            // below.
            string entry = (TxtBdepId.Text ?? "").Trim();

            if (string.IsNullOrWhiteSpace(entry))
            {
                ShowFieldInvalidMsg("Please specify a valid BDEP ID.");
                e.IsValid = false;
                return;
            }

            // The service returns the first character it rejects, and that character is quoted in
            // the message.
            if (!Controller.Services.BDEPService.Instance.CheckSpecialCharForBDEPName(entry, out string invalidChar))
            {
                ShowFieldInvalidMsg("BDEP ID contains special character '" + invalidChar + "'.");
                e.IsValid = false;
                return;
            }

            e.IsValid = true;
        }

        private void TxtPassword_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            // A blank password is accepted without asking the view model.
            if (string.IsNullOrWhiteSpace(TxtPassword.Text))
            {
                e.IsValid = true;
                return;
            }

            // The view-model check is deferred, and the entry is reported valid here either way.
            // Any reaction from the view model therefore comes after the field has been accepted.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _viewModel.OnPasswordValidateEntry();
            }), System.Windows.Threading.DispatcherPriority.Background);

            e.IsValid = true;
        }

        #endregion

        #region ViewModel Event Handlers

        private void ViewModel_FocusRequested(object? sender, FocusRequestEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Control names must match exactly; any other name is ignored.
                switch (e.ControlName)
                {
                    case "TxtBdepId":
                        TxtBdepId?.Focus();
                        break;
                    case "TxtPassword":
                        TxtPassword?.Focus();
                        break;
                }
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void ViewModel_RequestClose(object? sender, EventArgs e)
        {
            // The page goes back if there is history. Otherwise, if it sits in a window other than
            // the main one, that window is closed with DialogResult set to EntryDone. With no
            // history inside the main window, nothing happens.
            if (Services.NavigationService.Instance.CanGoBack)
                Services.NavigationService.Instance.GoBack();
            else if (Window.GetWindow(this) is Window w && w != Application.Current.MainWindow)
            {
                w.DialogResult = _viewModel.EntryDone;
                w.Close();
            }
        }

        #endregion

        #region SubNav Hosting

        private void ViewModel_RequestNavigateToAddBDEP(object? sender, EventArgs e)
        {
            // Without a hosting frame the request is dropped and no state changes.
            var nav = System.Windows.Navigation.NavigationService.GetNavigationService(this);
            if (nav == null) return;

            // The add flow passes mode 0 with no config. The modify flow below passes mode 1 with
            // the selected config.
            _bdepChangePage = new frmBDEPChangeForCS(0, null);
            _subNavState = SubNavState.NewUser;
            // The handler is attached to this page's own frame and removed in SubNav_Navigated
            // once navigation lands back here.
            nav.Navigated += SubNav_Navigated;
            Services.NavigationService.Instance.NavigateTo(_bdepChangePage);
        }

        private void ViewModel_RequestNavigateToModifyBDEP(object? sender, BDEPConfigEventArgs e)
        {
            var nav = System.Windows.Navigation.NavigationService.GetNavigationService(this);
            if (nav == null) return;

            _bdepChangePage = new frmBDEPChangeForCS(1, e.BDEPConfig);
            _subNavState = SubNavState.UpdateDetails;
            nav.Navigated += SubNav_Navigated;
            Services.NavigationService.Instance.NavigateTo(_bdepChangePage);
        }

        private void ViewModel_RequestNavigateToChangePwd(object? sender, EventArgs e)
        {
            var nav = System.Windows.Navigation.NavigationService.GetNavigationService(this);
            if (nav == null) return;

            _changePwdPage = new ChangePassBDEP();
            _subNavState = SubNavState.ChangePassword;
            nav.Navigated += SubNav_Navigated;
            Services.NavigationService.Instance.NavigateTo(_changePwdPage);
        }

        private void SubNav_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Events for other content, such as arriving at the sub-page itself, are ignored, and
            // the handler stays attached.
            if (e.Content != this) return;

            if (sender is System.Windows.Navigation.NavigationService ns)
                ns.Navigated -= SubNav_Navigated;

            // The state is captured and reset before acting on it, so a further Navigated event
            // finds Idle and does nothing.
            var state = _subNavState;
            _subNavState = SubNavState.Idle;

            switch (state)
            {
                case SubNavState.NewUser:
                    var newUserDlg = _bdepChangePage;
                    _bdepChangePage = null;
                    // The result is used only if the sub-page reports EntryDone. A cancelled
                    // sub-page leaves the view model untouched.
                    if (newUserDlg != null && newUserDlg.EntryDone)
                    {
                        newUserDlg.GetBDEPCredentials(out string newId, out string newPwd);
                        _viewModel.OnNewUserReturned(newId, newPwd);
                    }
                    break;

                case SubNavState.UpdateDetails:
                    var updateDlg = _bdepChangePage;
                    _bdepChangePage = null;
                    if (updateDlg != null && updateDlg.EntryDone)
                    {
                        _viewModel.OnUpdateDetailsReturned();
                    }
                    break;

                case SubNavState.ChangePassword:
                    var pwdDlg = _changePwdPage;
                    _changePwdPage = null;
                    if (pwdDlg != null && pwdDlg.EntryDone)
                    {
                        _viewModel.Password = pwdDlg.GetNewPwd;
                        // The new password goes to the view model and CompSettings, then is saved
                        // together with the other current BDEP settings. Any null setting is saved
                        // as an empty string.
                        CompSettings.BdepPwd = pwdDlg.GetNewPwd;
                        Controller.Services.BDEPService.Instance.SaveBDEPConfig(new Controller.DTOs.BDEPConfigDTO
                        {
                            BDEPID = CompSettings.BdepID,
                            Pwd = pwdDlg.GetNewPwd,
                            Name = CompSettings.BdepName ?? "",
                            WhatsAppNo = CompSettings.BdepWhatsApp ?? "",
                            Mobile = CompSettings.BdepMobile ?? "",
                            EMail = CompSettings.BdepEmailID ?? "",
                            ImageCtr = CompSettings.BdepImageCtr,
                            ImageLink = CompSettings.BdepImageLink ?? ""
                        });
                    }
                    break;
            }
        }

        #endregion
    }
}
