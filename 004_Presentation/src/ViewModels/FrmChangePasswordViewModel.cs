/*
 * Backs a change-password form. The user name comes from GlobalVars.currUser, and the bound
 * password fields raise change notifications. SaveCommand runs three checks in order (old, new,
 * confirm), and the first failure shows a validation popup and stops the save. Once all checks
 * pass, the new password is upper-cased and stored for GlobalVars.currUser through UserService.
 * The returned message is shown in a success or failure popup, and both popups are given a
 * callback that navigates back. Unexpected exceptions fall through to a plain error message box.
 */
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Controller.Constants;
using Controller.Authorization.AuthServices;
namespace Presentation.ViewModels
{
    public class FrmChangePasswordViewModel :  INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Properties 
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _userName;
        public string UserName
        {
            get => _userName;
            set
            {
                // Setting the same value again raises no notifications.
                if (_userName != value)
                {
                    _userName = value;
                    onPropertyChanged(nameof(UserName));
                    // UserNameDisplay is derived from UserName, so it must be re-notified too, or
                    // the label would keep showing the old name.
                    onPropertyChanged(nameof(UserNameDisplay));
                }
            }
        }

        /// <summary>
        /// Falls back from UserName to GlobalVars.currUser and then to an empty string. For
        /// example, UserName "ADMIN" gives "User Name - ADMIN".
        /// </summary>
        public string UserNameDisplay => "User Name - " + (UserName ?? GlobalVars.currUser ?? "");

        private string _oldPassword;
        public string OldPassword
        {
            get => _oldPassword;
            set
            {
                if (_oldPassword != value)
                {
                    _oldPassword = value;
                    onPropertyChanged(nameof(OldPassword));
                }
            }
        }

        private string _newPassword;
        public string NewPassword
        {
            get => _newPassword;
            set
            {
                if (_newPassword != value)
                {
                    _newPassword = value;
                    onPropertyChanged(nameof(NewPassword));
                }
            }
        }

        private string _recheckPassword;
        public string RecheckPassword
        {
            get => _recheckPassword;
            set
            {
                if (_recheckPassword != value)
                {
                    _recheckPassword = value;
                    onPropertyChanged(nameof(RecheckPassword));
                }
            }
        }

        public ICommand SaveCommand { get; set; }
        #endregion



        #region Constructor
        public FrmChangePasswordViewModel()
        {
            // This runs through the setter, so the display label is notified before the top menu
            // exists. setUserName can replace the name later.
            UserName = GlobalVars.currUser;
            initializeTopMenu();

            initializeCommands();
        }
        #endregion

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
               new TopBarMenuMasterViewModel()
                {
                     TitleText="Change Password",
                     UsedForListing=false,
                     StarSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                     BackCommandSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                     SettingSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                     BackCommand = new RelayCommand(backCommandExecute),
                },
            };
        }



        /// <summary>
        /// Has no parameter, so it can also serve as the popup callback after a save. It only
        /// navigates when the navigation stack has a page to return to.
        /// </summary>
        private void backCommandExecute()
        {
            if (NavigationService.Instance.CanGoBack)
            {
                NavigationService.Instance.GoBack();
            }
        }

    

        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(saveExecute, canSaveExecute);
           
        }


        public void setUserName(string userName)
        {
            UserName = userName;
        }


        private void saveExecute(object obj)
        {


            try
            {
                string error = null;
                // The checks reuse one error variable. Each failure returns early, so later checks
                // never run once one has failed.
                if (!validateOldPassword(out error))
                {
                    PopupService.Instance.ShowError("Validation", error);
                    return;
                }

                if (!validateNewPassword(out error))
                {
                    PopupService.Instance.ShowError("Validation", error);
                    return;
                }

                if (!validateConfirmPassword(out error))
                {
                    PopupService.Instance.ShowError("Validation", error);
                    return;
                }


                

                UserService userService = new UserService();
                string msg = "";
                // NewPassword is known to be non-blank here, because validateNewPassword passed.
                // The update targets GlobalVars.currUser, not the UserName property.
                // updatePassword fills msg by ref, and that text is what the popup shows.
                if (userService.updatePassword(GlobalVars.currUser,NewPassword.ToUpper(),ref msg))
                {

                    // The lambda passed here calls backCommandExecute, so whenever the popup
                    // invokes it, the form returns to the previous page.
                    PopupService.Instance.ShowSuccess("Success", msg, () =>
                    {
                        backCommandExecute();
                        
                    });
                   
                }
                else
                {
                    // The failure path is also given a callback that navigates back, so the form
                    // is not reopened for another attempt.
                    PopupService.Instance.ShowError("Failure", msg, () =>
                    {


                        backCommandExecute();


                    });
                }

                





            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Error: " + ex.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Always true, so the Save button stays enabled, and all checking happens inside
        /// saveExecute.
        /// </summary>
        private bool canSaveExecute(object obj)
        {
            return true;
        }

        #region Validation

        public bool validateOldPassword(out string error)
        {
            error = null;

            // A blank or whitespace-only entry fails before any login call is made.
            if (string.IsNullOrWhiteSpace(OldPassword))
            {
                error = "Please enter Old Password.";
                return false;
            }

            string msg;
            LoginService loginService = new LoginService();
            // The password is upper-cased, as it is when saving, so a case difference in what the
            // user typed does not fail the check. The false argument and the msg output are passed
            // to authenticate but not used here.
            bool result = loginService.authenticate(GlobalVars.currUser, OldPassword.ToUpper(), out msg, false);

            if(result == false)
            {
                error = "Incorrect Old Password" ;
                return false;
            }

            return true;
        }


        public bool validateNewPassword(out string error)
        {
            error = null;

            // Whitespace-only input counts as empty.
            if (string.IsNullOrWhiteSpace(NewPassword))
            {
                error = "Please enter New Password";
                return false;
            }
            
            // Old password still match with new password ;
            if (!string.IsNullOrWhiteSpace(OldPassword))
            {
                // The comparison ignores case, matching the upper-casing on save. Old "abc" and
                // new "ABC" are rejected as the same password.
                if (OldPassword.Equals(NewPassword, StringComparison.OrdinalIgnoreCase))
                {
                    error = "New Password must be different from Old Password";
                    return false;
                }
            }

            return true;
        }


        public bool validateConfirmPassword(out string error)
        {
            error = null;

            // Confirm is checked for presence first, so an empty confirm gets its own message
            // instead of a mismatch message.
            if (string.IsNullOrWhiteSpace(RecheckPassword))
            {
                error = "Please enter Confirm Password";
                return false;
            }


            if (string.IsNullOrWhiteSpace(NewPassword) == false)
            {
                // The comparison ignores case, so new "Pass1" with confirm "PASS1" is accepted.
                // Both would be stored as "PASS1".
                if (!NewPassword.Equals(RecheckPassword, StringComparison.OrdinalIgnoreCase))
                {
                    error = "New Password and Confirm Password do not match.";
                    return false;
                }
            }

            return true;
        }
        #endregion


        #region Indferror
        /// <summary>
        /// Returning null here and from the indexer means the bindings never report a field error.
        /// All validation feedback comes from the popups in saveExecute.
        /// </summary>
        public string Error => null;

        public string this[string columnName] => null;
        #endregion
    }
}
