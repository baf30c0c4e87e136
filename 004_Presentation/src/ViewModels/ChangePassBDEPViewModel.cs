/*
 * Drives a dialog that changes the password of a BDEP ID through BDEPService. The ID comes from
 * the constructor argument or, when that is blank, from CompSettings.BdepID, and the three
 * password fields start empty. Save checks the fields in order, raising FocusRequested with the
 * name of the failing property, then calls ChangeBDEPPwd once and reports the outcome through
 * PopupService. The view closes on RequestClose, and EntryDone tells the caller whether the change
 * went through.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class ChangePassBDEPViewModel : INotifyPropertyChanged
    {
        /* ===================== INPC ===================== */
        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

        /* ===================== FIELDS ===================== */
        private readonly BDEPService _bdepService;
        private string _bdepID;
        private string _oldPassword;
        private string _newPassword;
        private string _recheckPassword;
        /// <summary>
        /// Blocks a second save while one is running; it is reset on every path after the service
        /// call, including exceptions.
        /// </summary>
        private bool _processing = false;

        /* ===================== PROPERTIES ===================== */
        public event EventHandler RequestClose;
        /// <summary>
        /// Carries a property name such as "OldPassword", so the view must map these strings to its
        /// controls.
        /// </summary>
        public event EventHandler<string> FocusRequested;
        public bool EntryDone { get; private set; }
        public TopBarMenuMasterViewModel TopMenu { get; set; }
        public string BDEPID
        {
            get => _bdepID;
            set { if (_bdepID != value) { _bdepID = value; onPropertyChanged("BDEPID"); } }
        }

        public string OldPassword
        {
            get => _oldPassword;
            set { if (_oldPassword != value) { _oldPassword = value; onPropertyChanged("OldPassword"); } }
        }

        /// <summary>
        /// Also raises RecheckPassword, so anything bound to the recheck field is refreshed when
        /// the new password changes.
        /// </summary>
        public string NewPassword
        {
            get => _newPassword;
            set
            {
                if (_newPassword != value)
                {
                    _newPassword = value;
                    onPropertyChanged("NewPassword");
                    onPropertyChanged("RecheckPassword");
                }
            }
        }

        public string RecheckPassword
        {
            get => _recheckPassword;
            set { if (_recheckPassword != value) { _recheckPassword = value; onPropertyChanged("RecheckPassword"); } }
        }

        /* ===================== COMMANDS ===================== */
        public ICommand SaveCommand { get; private set; }
        public ICommand QuitCommand { get; private set; }

        /* ===================== CONSTRUCTOR ===================== */
        public ChangePassBDEPViewModel(string bdepId = null)
        {
            _bdepService = BDEPService.Instance;
            initializeTopMenu();
            initializeCommands();
            initializeData(bdepId);
        }

        /* ===================== INIT ===================== */
        private void initializeTopMenu()
        {
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.TitleText = "Change BDEP ID Password";

            TopMenu.BackCommand = new RelayCommand(executeBackCommand);

            TopMenu.BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png");
        }
        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(executeSaveCommand);
            QuitCommand = new RelayCommand(executeBackCommand);
        }

        private void initializeData(string bdepId = null)
        {
            // A whitespace-only bdepId counts as missing, so "  " falls back to
            // CompSettings.BdepID.
            BDEPID = !string.IsNullOrWhiteSpace(bdepId) ? bdepId : CompSettings.BdepID;
            OldPassword = "";
            NewPassword = "";
            RecheckPassword = "";
            EntryDone = false;
        }

        private void executeSaveCommand(object parameter)
        {
            // The checks below run in order and stop at the first failure: a blank ID, then a
            // blank old or new password (whitespace-only counts as blank), then an ordinal
            // comparison of new and recheck, so "Abc" and "abc" do not match.
            if (_processing) return;

            try
            {
                /* ---------------- VALIDATION ---------------- */
                if (string.IsNullOrWhiteSpace(BDEPID))
                {
                    PopupService.Instance.FieldInvalidMsg("Please specify a valid BDEP ID for changing Password.", "Invalid Data !!");
                    FocusRequested?.Invoke(this, "BDEPID");
                    return;
                }

                if (string.IsNullOrWhiteSpace(OldPassword))
                {
                    PopupService.Instance.FieldInvalidMsg("Old Password cannot be Blank.", "Invalid Data !!");
                    FocusRequested?.Invoke(this, "OldPassword");
                    return;
                }

                if (string.IsNullOrWhiteSpace(NewPassword))
                {
                    PopupService.Instance.FieldInvalidMsg("New Password cannot be Blank.", "Invalid Data !!");
                    FocusRequested?.Invoke(this, "NewPassword");
                    return;
                }

                if (NewPassword != RecheckPassword)
                {
                    PopupService.Instance.FieldInvalidMsg("New Password does not match with Recheck Password.", "Invalid Data !!");
                    FocusRequested?.Invoke(this, "RecheckPassword");
                    return;
                }

                /* ---------------- API CALL ---------------- */
                _processing = true;

                // Synchronous call; result holds the service's message and is shown only on
                // failure.
                bool success = _bdepService.ChangeBDEPPwd(BDEPID, OldPassword, NewPassword, out string result);

                if (success)
                {
                    EntryDone = true;
                    _processing = false;

                    // The close request is deferred to the popup's callback, so the dialog stays
                    // open until the success message is dismissed.
                    PopupService.Instance.ShowSuccess("BDEP Password Changed !", "BDEP Password changed successfully.",
                        () => { RequestClose?.Invoke(this, EventArgs.Empty); });
                }
                else
                {
                    EntryDone = false;
                    _processing = false;

                    // An empty or whitespace result is replaced with a generic message.
                    string displayMessage = string.IsNullOrWhiteSpace(result)
                        ? "Service not available."
                        : result;

                    PopupService.Instance.ShowError("BDEP Error !", displayMessage,
                        () => { FocusRequested?.Invoke(this, "OldPassword"); });
                }
            }
            catch (Exception ex)
            {
                // Resets the flag so a later save can run; EntryDone keeps whatever value it had.
                _processing = false;
                PopupService.Instance.ShowError("BDEP Error !", "An error occurred while changing password:\n" + ex.Message, null);
            }
        }
        private void executeBackCommand(object parameter)
        {
            // Shared by the top-bar back button and QuitCommand; it marks the entry as not done
            // before asking the view to close.
            EntryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
