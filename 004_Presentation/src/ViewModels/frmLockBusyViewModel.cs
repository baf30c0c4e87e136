/*
 * Drives a screen that either reopens a locked session for the current user or signs in a
 * different user; the constructor flag picks the captions, the heading and which Unlock path can
 * act. UnlockCommand is enabled only while Password is non-empty. Its handler validates input,
 * authenticates on a background thread and reports the outcome through PopupService. While it
 * works, IsSaving plus the StartSavingRequested, UpdateSavingCaption and CompleteSavingRequested
 * events let the view show a busy state. A successful unlock navigates the main frame back, while
 * a successful switch clears cached pages, sets GlobalVars.currUser and asks the main window's
 * view model to refresh.
 */
using Controller.Authorization.AuthServices;
using Controller.Constants;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Lock screen or switch-user screen; the constructor flag picks captions, heading and what
    /// Unlock does: unlock for the user who locked, or switch to another user.
    /// </summary>
    public class frmLockBusyViewModel : ViewModelBase
    {
        /// <summary>
        /// Fixed at construction; it decides both the captions and which branch of unlockBusy can
        /// act.
        /// </summary>
        private bool _isSwitchUser;

        private string _userName;
        private string _password;
        private string _unlockBtnCaption;
        private string _minimizeBtnCaption;
        private string _titleText;
        private bool _isSaving;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string Password
        {
            get => _password;
            set
            {
                // SetProperty's result gates the re-query, so the Unlock button's enabled state is
                // re-evaluated only when the text actually changed.
                if (SetProperty(ref _password, value))
                    (UnlockCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }

        public string UnlockBtnCaption
        {
            get => _unlockBtnCaption;
            set => SetProperty(ref _unlockBtnCaption, value);
        }

        public string MinimizeBtnCaption
        {
            get => _minimizeBtnCaption;
            set => SetProperty(ref _minimizeBtnCaption, value);
        }

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                _isSaving = value;
                OnPropertyChanged(nameof(IsSaving));
            }
        }

        /// <summary>
        /// Start is raised before each authentication, and Complete follows on success, failure and
        /// exception alike; UpdateSavingCaption fires only during a successful switch.
        /// </summary>
        public event Action StartSavingRequested;
        public event Action CompleteSavingRequested;
        public event Action<string> UpdateSavingCaption;

        public ICommand UnlockCommand { get; private set; }
        public ICommand MinimizeCommand { get; private set; }

        public frmLockBusyViewModel(bool switchUser)
        {
            _isSwitchUser = switchUser;

            UnlockBtnCaption = _isSwitchUser ? "Login" : "Unlock";
            MinimizeBtnCaption = _isSwitchUser ? "Quit" : "Minimize";

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText        = getHeadingForForm(_isSwitchUser),
                    UsedForListing   = false,
                    ShowStarButton   = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    BackCommand      = new RelayCommand(backCmdExecute)
                }
            };

            UserName = "";
            Password = "";

            // The lambdas ignore the command parameter. canUnlock uses IsNullOrEmpty, so a
            // whitespace-only password enables the button, but unlockBusy then rejects it with a
            // popup.
            UnlockCommand = new RelayCommand(
                execute: _ => unlockBusy(),
                canExecute: _ => canUnlock());

            MinimizeCommand = new RelayCommand(
                execute: _ => minimizeBusy());
        }

        private void backCmdExecute(object obj)
        {
            // The command parameter must be an element inside the page; anything else, or a frame
            // with no back history, leaves navigation unchanged. The WPF NavigationService is
            // written in full to keep it apart from the application's NavigationService.Instance
            // used in unlockBusy.
            if (obj is DependencyObject dep)
            {
                System.Windows.Navigation.NavigationService navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
            }
        }

        private bool canUnlock() => !string.IsNullOrEmpty(Password);

        /// <summary>
        /// Declared async void so the command can await the background login; exceptions thrown
        /// inside the try blocks are shown as popups.
        /// </summary>
        private async void unlockBusy()
        {
            if (string.IsNullOrWhiteSpace(Password))
            {
                PopupService.Instance.ShowError("Invalid Password", "Password cannot be empty.");
                return;
            }

            if (string.IsNullOrWhiteSpace(UserName))
            {
                PopupService.Instance.ShowError("Invalid Username", "Username cannot be empty.");
                return;
            }

            // --- Lock path: the user who locked the program unlocks it with his password and
            // goes back to where he was ---
            if (!_isSwitchUser && UserName.Equals(GlobalVars.currUser, StringComparison.OrdinalIgnoreCase))
            {
                // Reached only in lock mode, when the typed name matches the current user ignoring
                // case.
                IsSaving = true;
                StartSavingRequested?.Invoke();
                try
                {
                    string responseMsg = "";
                    // Credentials are upper-cased before authenticate. responseMsg is a captured
                    // local, so the message that authenticate writes through out is readable after
                    // the await.
                    bool res = await Task.Run(() => new LoginService().authenticate(
                        UserName.ToUpper(), Password.ToUpper(), out responseMsg, false));
                    // The busy state is dropped before the result is acted on, for both outcomes;
                    // on success minimizeBusy returns to the page that was locked.
                    CompleteSavingRequested?.Invoke();
                    IsSaving = false;
                    if (res) minimizeBusy();
                    else PopupService.Instance.ShowWarning("Login Failed", responseMsg);
                }
                catch (Exception ex)
                {
                    CompleteSavingRequested?.Invoke();
                    IsSaving = false;
                    PopupService.Instance.ShowError("Error", ex.Message);
                }
                return;
            }

            // Case-insensitive match against the current user blocks switching to yourself.
            if (UserName.Equals(GlobalVars.currUser, StringComparison.OrdinalIgnoreCase))
            {
                // Only switch mode reaches this with a matching name, because a matching name in
                // lock mode already returned above.
                PopupService.Instance.ShowError("Error!", "You are already logged in as this user.");
                return;
            }

            // --- Switch-user path ---
            if (_isSwitchUser)
            {
                IsSaving = true;
                StartSavingRequested?.Invoke();

                try
                {
                    LoginService loginService = new LoginService();
                    string responseMsg = "";

                    bool res = await Task.Run(() => loginService.authenticate(
                        UserName.ToUpper(), Password.ToUpper(), out responseMsg, false));

                    if (res)
                    {
                        // switchUserContext receives the name as typed, not upper-cased, and runs
                        // on a background thread like authenticate.
                        UpdateSavingCaption?.Invoke("Loading permissions...");

                        await Task.Run(() => loginService.switchUserContext(UserName, true));

                        // Clear all cached pages so the next visit to each screen
                        // is a fresh arrival.
                        NavigationService.Instance.ClearAll();
                        NavigationService.Instance.ClearContent();

                        UpdateSavingCaption?.Invoke("Configuring session...");
                        // Switch complete — update the global session user then
                        // refresh the main window.
                        GlobalVars.currUser = UserName;
                        ((Application.Current.MainWindow as MainWindow)
                            ?.DataContext as MainWindowViewModel)
                            ?.RefreshAfterUserSwitch();

                        // Reached after currUser is set and the refresh call is made. The
                        // null-conditional chain skips the refresh when the main window or its
                        // DataContext is of another type, and completion is still signalled.
                        CompleteSavingRequested?.Invoke();
                        IsSaving = false;
                    }
                    else
                    {
                        CompleteSavingRequested?.Invoke();
                        IsSaving = false;
                        PopupService.Instance.ShowWarning("Login Failed", responseMsg);
                    }
                }
                catch (Exception ex)
                {
                    CompleteSavingRequested?.Invoke();
                    IsSaving = false;
                    PopupService.Instance.ShowError("Error", ex.Message);
                }
            }
        }

        /// <summary>
        /// Uses the main window's frame directly, unlike backCmdExecute, so it needs no command
        /// parameter; it serves as both the Minimize/Quit action and the follow-up to a successful
        /// unlock.
        /// </summary>
        private void minimizeBusy()
        {
            // Minimize path — navigate back
            (Application.Current.MainWindow as MainWindow)?.MainFrame.GoBack();
        }

        private string getHeadingForForm(bool switchUser)
        {
            return switchUser ? "Switch User" : "Unlock BUSY";
        }
    }
}
