/*
 * Backs the BDEP configuration screen. It holds the BDEP ID, its password and the registration
 * details as bindable properties, and its commands drive the service calls. New clears the fields
 * and sets the Save button text to Create New, Update sets it to Update, and Save reads that text
 * to choose between registering a new ID and modifying an existing one through BDEPService. Change
 * Password, Forgot Password and Delete each use the ID on screen, or CompSettings.BdepID when that
 * field is blank, and talk to the user through modal dialogs and PopupService prompts. Closing is
 * signalled to the host through RequestClose.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.ViewModels
{
    public class BdepConfigViewModel : INotifyPropertyChanged
    {
        private readonly CSLoginService _csLoginService;
        /// <summary>
        /// Shared instance taken from BDEPService.Instance; Forgot Password, Delete and Save make
        /// their BDEP calls through it.
        /// </summary>
        private readonly BDEPService _bdepService;
        /// <summary>
        /// Set once by the constructor, and the top bar is set up for popup mode only there.
        /// Changing IsPopupMode later raises the notification but leaves the top bar icons as they
        /// are.
        /// </summary>
        private bool _isPopupMode;

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public bool IsPopupMode
        {
            get => _isPopupMode;
            set { _isPopupMode = value; OnPropertyChanged(nameof(IsPopupMode)); }
        }
        /// <summary>
        /// Raised by the top-bar back command and, in popup mode, by the close icon. This class
        /// closes nothing itself, so whoever hosts the view must act on it.
        /// </summary>
        public event EventHandler? RequestClose;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _bdepId;
        public string BdepId
        {
            get => _bdepId;
            set { _bdepId = value; OnPropertyChanged(nameof(BdepId)); }
        }

        private string _companyName;
        public string CompanyName
        {
            get => _companyName;
            set { _companyName = value; OnPropertyChanged(nameof(CompanyName)); }
        }

        private string _mobile;
        public string Mobile
        {
            get => _mobile;
            set { _mobile = value; OnPropertyChanged(nameof(Mobile)); }
        }

        private string _email;
        public string Email
        {
            get => _email;
            set { _email = value; OnPropertyChanged(nameof(Email)); }
        }

        private string _contactPerson;
        public string ContactPerson
        {
            get => _contactPerson;
            set { _contactPerson = value; OnPropertyChanged(nameof(ContactPerson)); }
        }

        private string _gstin;
        public string Gstin
        {
            get => _gstin;
            set { _gstin = value; OnPropertyChanged(nameof(Gstin)); }
        }

        private string _password;
        public string Password
        {
            get => _password;
            set { _password = value; OnPropertyChanged(nameof(Password)); }
        }

        private string _address;
        public string Address
        {
            get => _address;
            set { _address = value; OnPropertyChanged(nameof(Address)); }
        }

        private string _typeOfTrade; // Holds the selected item string
        public string TypeOfTrade
        {
            get => _typeOfTrade;
            set { _typeOfTrade = value; OnPropertyChanged(nameof(TypeOfTrade)); }
        }

        public ObservableCollection<string> TypeOfTradeOptions { get; set; }

        private string _pan;
        public string Pan
        {
            get => _pan;
            set { _pan = value; OnPropertyChanged(nameof(Pan)); }
        }

        /// <summary>A BDEP ID is configured for the company, so it can be modified (its password changed).</summary>
        public bool AllowToModify => !string.IsNullOrWhiteSpace(CompSettings.BdepID);

        // ==================== BUTTON TEXT ÉTATS ====================
        private string _saveBtn = "Save";
        /// <summary>
        /// Also serves as the save mode: executeSave compares this text with "Create New" to choose
        /// registration, so any other value, such as Save or Update, leads to modifying the
        /// existing ID.
        /// </summary>
        public string SaveBtn { get => _saveBtn; set { _saveBtn = value; OnPropertyChanged(nameof(SaveBtn)); } }
        // ===========================================================

        // Commands
        public ICommand NewCommand { get; set; }
        public ICommand UpdateCommand { get; set; }
        public ICommand ChangePasswordCommand { get; set; }
        public ICommand ForgotPasswordCommand { get; set; }
        public ICommand DeleteBdepCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// isPopupMode is written to the field directly, so no PropertyChanged fires during
        /// construction. The top bar is built before the popup adjustment, which edits its first
        /// item.
        /// </summary>
        public BdepConfigViewModel(bool isPopupMode = false)
        {
            _isPopupMode = isPopupMode;
            _csLoginService = CSLoginService.Instance;
            _bdepService = BDEPService.Instance;

            // Build TopBar Menu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "BDEP Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // If launched as a popup, hide the global back arrow in the top bar
            if (isPopupMode)
            {
                configureForPopupMode();
            }

            // Commands
            NewCommand = new RelayCommand(executeNew);
            UpdateCommand = new RelayCommand(executeUpdate);
            ChangePasswordCommand = new RelayCommand(executeChangePassword);
            ForgotPasswordCommand = new RelayCommand(executeForgotPassword);
            DeleteBdepCommand = new RelayCommand(executeDeleteBdep);
            SaveCommand = new RelayCommand(executeSave);
        }

        /// <summary>
        /// In popup mode the back and star icons are removed, and the settings icon becomes an x
        /// icon. Its toggle-settings command raises RequestClose, so the popup can be closed from
        /// the top bar.
        /// </summary>
        private void configureForPopupMode()
        {
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            TopMenu[0].ToggleSettingsCommand = new RelayCommand(_ => onBackClicked());
        }

        private void onBackClicked()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void backCommandExecute(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets every editable text field, TypeOfTrade included, to an empty string and switches
        /// the button text to Create New, which puts executeSave into registration mode. It is also
        /// called after the configured BDEP ID is deleted.
        /// </summary>
        private void executeNew(object obj)
        {
            // Clear fields for new BDEP entry
            BdepId = "";
            CompanyName = "";
            Mobile = "";
            Email = "";
            ContactPerson = "";
            Gstin = "";
            Password = "";
            Address = "";
            Pan = "";
            TypeOfTrade = "";
            SaveBtn = "Create New";
        }

        /// <summary>
        /// Only switches the save mode; the fields keep whatever they already show.
        /// </summary>
        private void executeUpdate(object obj)
        {
            SaveBtn = "Update";
        }

        private void executeChangePassword(object obj)
        {
            try
            {
                // The ID on screen takes precedence, and a blank field falls back to the company's
                // configured ID. If both are blank, the method warns and stops before opening any
                // dialog.
                string bdepId = string.IsNullOrWhiteSpace(BdepId)
                    ? CompSettings.BdepID
                    : BdepId;

                if (string.IsNullOrWhiteSpace(bdepId))
                {
                    PopupService.Instance.ShowWarning("Change Password", "BDEP ID is not configured. Please create or update BDEP ID first.");
                    return;
                }

                // The change-password view model receives the resolved ID. After the dialog
                // closes, it reports the outcome through EntryDone and NewPassword.
                var changePassView = new ChangePassBDEP();
                var viewModel = new ChangePassBDEPViewModel(bdepId);
                changePassView.DataContext = viewModel;

                var dialog = new Window
                {
                    Content = changePassView,
                    Title = "Change BDEP Password",
                    Width = 600,
                    Height = 450,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.SingleBorderWindow
                };

                // The view model's own close request closes the dialog, which lets ShowDialog
                // below return.
                viewModel.RequestClose += (sender, e) =>
                {
                    dialog.Close();
                };

                // Blocks until the dialog closes, so the checks that follow see the view model's
                // final state.
                dialog.ShowDialog();

                // After successful password change, update the field in this view (BdepConfig)
                if (viewModel.EntryDone)
                {
                    Password = viewModel.NewPassword;

                    // The company's stored password, its database copy and the company reload are
                    // updated only when the changed ID equals the configured one under ordinary
                    // case-sensitive equality. Changing the password of any other ID updates only
                    // the Password field on this screen.
                    if (bdepId == CompSettings.BdepID)
                    {
                        CompSettings.BdepPwd = viewModel.NewPassword;
                        ServiceRegistry.Resolve<ICompanyRepository>().updateBDEPPasswordInDB(viewModel.NewPassword);

                        try
                        {
                            ((dynamic)BusyObj.comp).load(out string loadMessage);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup, the dialog or the saves ends here as an error
                // popup that shows its message.
                PopupService.Instance.ShowError(
                    title: "Change Password",
                    message: $"An error occurred:\n{ex.Message}"
                );
            }
        }

        private void executeForgotPassword(object obj)
        {
            try
            {
                string bdepId = string.IsNullOrWhiteSpace(BdepId)
                    ? CompSettings.BdepID
                    : BdepId;

                if (string.IsNullOrWhiteSpace(bdepId))
                {
                    PopupService.Instance.FieldInvalidMsg("Please specify a valid BDEP ID.", "Forgot Password");
                    return;
                }

                // When CheckBDEPID returns true, the ID is reported as not existing and the flow
                // stops before the email lookup.
                if (_bdepService.CheckBDEPID(bdepId, out _))
                {
                    PopupService.Instance.ShowWarning("BDEP Error", "BDEP ID does not exists.");
                    return;
                }

                // Step 1: Get registered email id
                if (!_bdepService.GetBDEPEmailID(bdepId, out string emailId, out string message1))
                {
                    // A failure with an empty message is shown as "Service not available."; every
                    // BDEP service failure in this class uses the same fallback.
                    string err = string.IsNullOrWhiteSpace(message1) ? "Service not available." : message1;
                    PopupService.Instance.ShowError("BDEP Error", err);
                    return;
                }

                // Step 2: Confirm with user
                string emailMasked = getMaskedEmailStr(emailId);
                // Only the masked form of the registered address is shown, both in this
                // confirmation and in the success message.
                string confirmMsg = "BDEP Password will be sent to your registered Email ID\n" +
                                    emailMasked + "\nDo you want to proceed?";
                // Declining returns before any mail is sent.
                if (!PopupService.Instance.AskYesNo(confirmMsg, "Retrieve Password"))
                {
                    return;
                }

                // Step 3: Send mail
                if (_bdepService.SendBDEPRegistrationPwdMail(bdepId, out string message2))
                {
                    PopupService.Instance.ShowSuccess(
                        "Password Mailed",
                        $"BDEP Password has been sent to your registered Email ID {emailMasked}");
                }
                else
                {
                    string err = string.IsNullOrWhiteSpace(message2) ? "Service not available." : message2;
                    PopupService.Instance.ShowError("BDEP Error", err);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError(
                    title: "Forgot Password",
                    message: $"An error occurred:\n{ex.Message}"
                );
            }
        }

        private string getMaskedEmailStr(string emailId)
        {
            if (string.IsNullOrWhiteSpace(emailId))
            {
                return emailId;
            }

            try
            {
                int atIndex = emailId.IndexOf('@');
                if (atIndex <= 0)
                {
                    return emailId;
                }

                string localPart = emailId.Substring(0, atIndex);
                string domainPart = emailId.Substring(atIndex);

                if (localPart.Length > 2)
                {
                    string first = localPart.Substring(0, 1);
                    string last = localPart.Substring(localPart.Length - 1, 1);
                    int starCount = localPart.Length - 2;
                    string stars = new string('*', starCount);
                    return first + stars + last + domainPart;
                }

                return emailId;
            }
            catch
            {
                return emailId;
            }
        }

        private void executeDeleteBdep(object obj)
        {
            try
            {
                string bdepId = string.IsNullOrWhiteSpace(BdepId)
                    ? CompSettings.BdepID
                    : BdepId;

                if (string.IsNullOrWhiteSpace(bdepId))
                {
                    PopupService.Instance.ShowWarning("Delete BDEP ID", "BDEP ID is not configured.");
                    return;
                }

                // The credential dialog receives the resolved ID. Once it closes, the ID and
                // password it returns are the ones used, so the ID deleted may differ from the one
                // on screen.
                var deleteView = new FrmDeleteBDEPValidate(bdepId);

                var deleteWindow = new Window
                {
                    Content = deleteView,
                    Title = "Check BDEP ID & Password",
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    Background = Brushes.Transparent
                };

                // Setting the owner is tried on its own, so a failure there does not stop the
                // dialog from showing.
                try
                {
                    deleteWindow.Owner = Application.Current.MainWindow;
                }
                catch
                {
                    // ignore if owner assignment fails
                }

                deleteView.RequestClose += (s, args) =>
                {
                    deleteWindow.Close();
                };

                deleteWindow.ShowDialog();

                // A cancel, or a blank ID or password, returns silently with no message.
                if (!deleteView.EntryDone ||
                    string.IsNullOrWhiteSpace(deleteView.BdepId) ||
                    string.IsNullOrWhiteSpace(deleteView.Password))
                {
                    return; // user cancelled or validation failed
                }

                // At this point we have BDEP credentials.
                bdepId = deleteView.BdepId;
                // Nothing is deleted until the service has accepted these credentials through
                // CheckBDEPLogin and returned a delete summary; if either call fails, its error
                // message is shown and the method stops.
                string bdepPwd = deleteView.Password;

                // Check BDEP login
                if (!_bdepService.CheckBDEPLogin(bdepId, bdepPwd, out string message1, out _))
                {
                    string err = string.IsNullOrWhiteSpace(message1) ? "Service not available." : message1;
                    PopupService.Instance.ShowError("BDEP Error !", err);
                    return;
                }

                // Get delete summary
                if (!_bdepService.GetBDEPIDDeleteSummary(bdepId, bdepPwd, out string message2, out string message3))
                {
                    string err = string.IsNullOrWhiteSpace(message3) ? "Service not available." : message3;
                    PopupService.Instance.ShowError("BDEP Error !", err);
                    return;
                }

                // message2 from the summary call becomes the prompt text. With a summary, the
                // prompt names the ID and shows the summary; without one, it asks a short question
                // naming the ID.
                string bexmsg;
                if (!string.IsNullOrWhiteSpace(message2))
                {
                    bexmsg =
                        $"BDEP ID : {bdepId}\n\n" +
                        $"{message2}\n\n" +
                        "Do you still want to proceed ?";
                }
                else
                {
                    bexmsg = $"Do you wish to proceed to Delete BDEP ID '{bdepId}' ?";
                }

                if (!PopupService.Instance.AskYesNo(bexmsg, "Delete BDEP ID ?"))
                {
                    return;
                }

                // If mobile app sync is enabled, warn about deleting previous upload data
                if (CompSettings.EnableCloudSync)
                {
                    // A second confirmation is asked only while cloud sync is enabled, because the
                    // deletion then also removes earlier upload data.
                    if (!PopupService.Instance.AskYesNo(
                            "Since Mobile App feature is enabled, deleting BDEP ID will delete previous upload data. Do you still want to continue ?",
                            "Continue ?"))
                    {
                        return;
                    }
                }

                // Proceed to delete BDEP ID
                if (_bdepService.DeleteBDEPID(bdepId, bdepPwd, out string message4))
                {
                    // The comparison ignores case, so deleting ABC12 while abc12 is configured
                    // still counts as the current ID.
                    bool wasCurrent = string.Equals(
                     CompSettings.BdepID,
                         bdepId,
                          StringComparison.OrdinalIgnoreCase);

                    if (wasCurrent)
                    {
                        // Local configuration is cleared only for the configured ID; deleting any
                        // other ID leaves it in place.
                        _bdepService.ClearBDEPConfig();
                    }

                    PopupService.Instance.ShowSuccess("BDEP ID Deleted !", "BDEP ID deleted successfully.");

                    // Delete the voucher data uploaded for the mobile app
                    if (wasCurrent && CompSettings.EnableCloudSync)
                    {
                        // Runs after the success message, and only for the configured ID with
                        // cloud sync enabled.
                        ServiceRegistry.Resolve<ICloudSyncRepository>().DeleteVchDataMobileApp();
                    }

                    // Refresh this view to show empty fields only if the
                    // BDEP that was deleted is the one currently configured.
                    if (wasCurrent)
                    {
                        // Blanks the form and sets Create New, so the next Save registers a new
                        // ID.
                        executeNew(null);
                    }
                }
                else
                {
                    string err = string.IsNullOrWhiteSpace(message4) ? "Service not available." : message4;
                    PopupService.Instance.ShowError("BDEP Error !", err);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError(
                    title: "Delete BDEP ID",
                    message: $"An error occurred while deleting BDEP ID:\n{ex.Message}"
                );
            }
        }

        /// <summary>
        /// Registers the BDEP ID on screen with its details on the BDEP service (after NEW BEP), else saves the changed
        /// details of it; then keeps it as the company's BDEP ID, as the change-BDEP screen does.
        /// </summary>
        private async void executeSave(object obj)
        {
            // The ID and password are required in both modes; no other field is checked here.
            if (string.IsNullOrWhiteSpace(BdepId) || string.IsNullOrWhiteSpace(Password))
            {
                PopupService.Instance.FieldInvalidMsg("Please specify the BDEP ID and its password.", "BDEP ID");
                return;
            }
            // Blank lines are dropped before positions are assigned. For example, "12 Main
            // St\r\n\r\nCity" gives Add1 "12 Main St", Add2 "City", and empty Add3 and Add4.
            string[] lines = (Address ?? "").Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            // An index past the end gives an empty string, so fewer than four lines leave the
            // later address fields empty, and lines after the fourth are not sent.
            string line(int i) => i < lines.Length ? lines[i].Trim() : "";
            // Every value is trimmed, and optional fields that are null become empty strings.
            var config = new BDEPConfigDTO
            {
                BDEPID = BdepId.Trim(), Pwd = Password.Trim(), Name = CompanyName?.Trim() ?? "", Mobile = Mobile?.Trim() ?? "",
                EMail = Email?.Trim() ?? "", ContactPerson = ContactPerson?.Trim() ?? "", TypeOfTrade = TypeOfTrade?.Trim() ?? "",
                PAN = Pan?.Trim() ?? "", Add1 = line(0), Add2 = line(1), Add3 = line(2), Add4 = line(3)
            };
            // The single Gstin field goes to GSTNo when SalesTaxType is 1 and to TIN for any other
            // value.
            if (CompSettings.SalesTaxType == 1) config.GSTNo = Gstin?.Trim() ?? ""; else config.TIN = Gstin?.Trim() ?? "";
            string errMsg;
            // Registration is chosen only by the exact button text that executeNew sets.
            if (SaveBtn == "Create New")
            {
                // The returned code is stored on the config, and a code of zero marks failure,
                // with its error text taken as errMsg.
                var (code, err) = await _bdepService.GenerateBDEPIDAsync(config);
                config.BDEPCode = code;
                errMsg = code != 0 ? null : err;
            }
            else
            {
                var (success, err) = await _bdepService.ModifyBDEPDetailsAsync(config);
                errMsg = success ? null : err;
            }
            // A null errMsg means success. A failure with empty text shows the generic service
            // message.
            if (errMsg != null)
            {
                PopupService.Instance.ShowError("BDEP Error !", string.IsNullOrWhiteSpace(errMsg) ? "Service not available." : errMsg);
                return;
            }
            // The config is saved locally only after the service call has succeeded.
            _bdepService.SaveBDEPConfig(config);
            // AllowToModify reads CompSettings.BdepID, so its binding is told to refresh after the
            // save.
            OnPropertyChanged(nameof(AllowToModify));
            PopupService.Instance.ShowSuccess("BDEP ID Saved !", $"BDEP ID '{config.BDEPID}' saved successfully.");
        }
    }
}
