/*
 * Drives a prompt that asks for a missing email ID or mobile number for one account, and records
 * which of four buttons closed it. The constructor fixes email-or-mobile mode once, and that flag
 * picks the title, field label, toggle label, warning text and blank-input error. Each button
 * command sets one outcome flag, clears the other three and raises CloseRequested, so the host
 * closes the view and then reads the flags along with emailId and updateEmailInMaster. The top
 * bar's back button instead navigates back or closes the hosting window, and leaves every outcome
 * flag false.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    public class frmAskEmailViewModel : ViewModelBase
    {
        private string _titleText;
        private string _accountName;
        private bool _forEmail;
        private string _fieldLabel;
        private string _toggleLabel;
        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string accountName
        {
            get => _accountName;
            // Also raises a change for warningMessage, because that text embeds the account name;
            // nothing is raised when SetProperty reports the value unchanged.
            set { if (SetProperty(ref _accountName, value)) OnPropertyChanged(nameof(warningMessage)); }
        }

        public string fieldLabel
        {
            get => _fieldLabel;
            set => SetProperty(ref _fieldLabel, value);
        }

        public string toggleLabel
        {
            get => _toggleLabel;
            set => SetProperty(ref _toggleLabel, value);
        }

        public string warningMessage
        {
            get
            {
                // The mode is fixed in the constructor. With the default empty account name, the
                // parentheses in the text are left empty.
                if (_forEmail)
                    return $"Email ID for the Account ({accountName}) is not specified in master. Please specify a valid Email ID for this account.";
                else
                    return $"Mobile number for the Account ({accountName}) is not specified in master. Please specify a valid Mobile number for this account.";
            }
        }

        private string _emailId;
        public string emailId { get => _emailId; set => SetProperty(ref _emailId, value); }

        private bool _updateEmailInMaster;
        public bool updateEmailInMaster { get => _updateEmailInMaster; set => SetProperty(ref _updateEmailInMaster, value); }

        /// <summary>
        /// Outcome flags the host reads after CloseRequested. The constructor clears them all, and
        /// each command sets exactly one, so at most one is true at a time.
        /// </summary>
        public bool wasCancelled { get; private set; }
        public bool wasSkipped { get; private set; }
        public bool skipAllBlankIds { get; private set; }
        public bool wasOk { get; private set; }

        public ICommand cancelCommand { get; }
        public ICommand skipCommand { get; }
        public ICommand skipAllBlankIdCommand { get; }
        public ICommand okCommand { get; }

        public event System.EventHandler CloseRequested;

        public frmAskEmailViewModel(string accountName = "", bool forEmail = true)
        {
            // Must be set first: every label below and warningMessage depend on it.
            _forEmail = forEmail;
            TitleText = forEmail ? "Specify Email ID" : "Specify Mobile Number";
            fieldLabel = forEmail ? "Email ID" : "Mobile No.";
            toggleLabel = forEmail ? "Update above Email ID in the Master" : "Update above Mobile number in the master.";
            this.accountName = accountName;
            emailId = "";
            updateEmailInMaster = false;
            wasCancelled = false;
            wasSkipped = false;
            skipAllBlankIds = false;
            wasOk = false;

            cancelCommand = new RelayCommand(_ => cancel());
            skipCommand = new RelayCommand(_ => skip());
            skipAllBlankIdCommand = new RelayCommand(_ => skipAllBlankId());
            okCommand = new RelayCommand(_ => ok());
            
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // Copies the title once at construction, so later TitleText changes do not
                    // reach the top bar.
                    TitleText = TitleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };
        }

        private void backCmdExecute(object obj)
        {
            // Queued at Background priority, so going back or closing happens after the current
            // input is handled. Nothing happens unless obj is a DependencyObject from the view.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (obj is DependencyObject depObj)
                {
                    var navService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                    // Going back inside a navigation host is preferred. The containing window is
                    // closed only when there is no back entry.
                    if (navService != null && navService.CanGoBack)
                    {
                        navService.GoBack();
                        return;
                    }

                    var window = Window.GetWindow(depObj);
                    window?.Close();
                }
            }, DispatcherPriority.Background);
        }

        private void cancel()
        {
            wasCancelled = true;
            wasSkipped = false;
            skipAllBlankIds = false;
            wasOk = false;
            CloseRequested?.Invoke(this, System.EventArgs.Empty);
        }

        private void skip()
        {
            wasSkipped = true;
            wasCancelled = false;
            skipAllBlankIds = false;
            wasOk = false;
            CloseRequested?.Invoke(this, System.EventArgs.Empty);
        }

        private void skipAllBlankId()
        {
            skipAllBlankIds = true;
            wasSkipped = false;
            wasCancelled = false;
            wasOk = false;
            CloseRequested?.Invoke(this, System.EventArgs.Empty);
        }

        private void ok()
        {
            // Whitespace-only input counts as blank. The error is shown and the prompt stays open
            // with no flag changed.
            if (string.IsNullOrWhiteSpace(emailId))
            {
                if(_forEmail)
                {
                    PopupService.Instance.ShowError("Blank Email ID", "Please specify a valid Email ID.");
                }
                else
                {
                    PopupService.Instance.ShowError("Blank Mobile No.", "Please specify a valid Mobile number.");
                }
                return;
            }

            // emailId is passed on as typed, with no trimming and no format check.
            wasOk = true;
            wasCancelled = false;
            wasSkipped = false;
            skipAllBlankIds = false;
            CloseRequested?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
