/*
 * Runs a login dialog in one of two modes chosen by the constructor. Full mode starts from a list
 * of user DTOs. A listed name is checked and saved through UserService.mapUsers and then starts a
 * UserSession. Any other name goes through LoginService.authenticate, and its user context is
 * loaded from cache or rebuilt. Password-only mode starts from profile entities and only checks
 * the typed password against the matching entity through PasswordService. Results reach the view
 * through the LoginSuccessful, RequestClose and RequestPasswordFocus events. The view must call
 * notifyClosed when it closes, so that an unfinished full-mode login closes the open company.
 */
using Controller.Authorization.AuthServices;
using Controller.Authorization.UserDTOs;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using Domain.Users.Core;
using Presentation.Helpers;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Presentation.Authorization;

namespace Presentation.ViewModels
{
    public class FrmCheckUserViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Users passed in for full mode. An entry is removed once mapUsers reports it saved, so a
        /// later attempt with the same name skips mapUsers and goes to LoginService.authenticate.
        /// </summary>
        private List<UserProfileDTO> _userList;
        public List<UserProfileDTO> UserList => _userList;

        /// <summary>
        /// Set only by the entity constructor and read only in password-only mode, so it stays null
        /// in full-mode instances without being touched.
        /// </summary>
        private List<UserProfileEntity> _userProfileEntities;
        /// <summary>
        /// True only through the entity constructor. It selects the entity branch in
        /// validateUserName and loginExecute, and it makes notifyClosed do nothing.
        /// </summary>
        private bool _passwordOnlyMode;
        /// <summary>
        /// When true, an unknown user name gets a "Not Allowed" warning and the dialog closes,
        /// instead of getting a retryable "Invalid Username." warning.
        /// </summary>
        private bool _deleteCompanyMode;

        private System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> _topMenu;
        private string _userName;
        private string _password;
        /// <summary>
        /// Set only after a password-only success, from the entity's own userName, so it keeps the
        /// stored casing rather than the typed casing.
        /// </summary>
        public string AuthenticatedUserName { get; private set; }

        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu
        {
            get => _topMenu;
            set => setProperty(ref _topMenu, value);
        }

        public string UserName
        {
            get => _userName;
            set => setProperty(ref _userName, value);
        }
        public string Password
        {
            get => _password;
            set => setProperty(ref _password, value);
        }
        public ICommand LoginCommand { get; }

        private bool _oldCompSync;
        /// <summary>
        /// Marks a full-mode success, and is also set by notifyClosed, so the company is closed at
        /// most once and never after a successful login.
        /// </summary>
        private bool _loginCompleted = false;

        public event EventHandler RequestClose;
        public event EventHandler LoginSuccessful;
        public event EventHandler RequestPasswordFocus;

        /// <summary>
        /// Shared instance used only for authenticate in the unlisted-user branch; the cache and
        /// context steps create their own LoginService instances.
        /// </summary>
        private LoginService login = new LoginService();

        /// <summary>
        /// A null list becomes empty, so every lookup misses and each login goes through
        /// LoginService.authenticate.
        /// </summary>
        public FrmCheckUserViewModel(List<UserProfileDTO> userList = null, bool oldCompanySync = false)
        {
            _userList = userList ?? new List<UserProfileDTO>();
            _oldCompSync = oldCompanySync;

            _topMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Login",
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    UsedForListing = false,
                    BackCommand = new RelayCommand(backCmdExecute)
                },
            };

            LoginCommand = new RelayCommand(loginExecute);
        }

        /// <summary>
        /// The DTO list is left empty because this mode never reads it. A null entity list becomes
        /// empty, so every name is then rejected.
        /// </summary>
        public FrmCheckUserViewModel(List<UserProfileEntity> userProfileEntities, bool deleteCompanyMode = false)
        {
            _userList = new List<UserProfileDTO>();
            _userProfileEntities = userProfileEntities ?? new List<UserProfileEntity>();
            _passwordOnlyMode = true;
            _deleteCompanyMode = deleteCompanyMode;

            _topMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Login",
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    UsedForListing = false,
                    BackCommand = new RelayCommand(backCmdExecute)
                },
            };

            LoginCommand = new RelayCommand(loginExecute);
        }

        /// <summary>
        /// Returns false with a message for a blank name or an unknown one. Names match without
        /// regard to case, so "admin" matches a user stored as "ADMIN". In full mode a name also
        /// passes when UserService.checkIfUserExists confirms it, but because of the
        /// short-circuiting ||, that service call is made only when no list entry matches.
        /// </summary>
        public bool validateUserName(out string errorMessage)
        {
            errorMessage = null;

            if (string.IsNullOrWhiteSpace(UserName))
            {
                errorMessage = "User name can not be empty.";
                return false;
            }

            bool isValid;
            if (_passwordOnlyMode)
            {
                isValid = _userProfileEntities.Any(u => u.userName.Equals(UserName, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                isValid = _userList.Any(u => u.userName.Equals(UserName, StringComparison.OrdinalIgnoreCase)) || new UserService().checkIfUserExists(UserName);
            }

            if (!isValid)
            {
                errorMessage = "Invalid Username.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only raises RequestClose; whether the company closes depends on the view calling
        /// notifyClosed.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void loginExecute(object obj)
        {
            // Only trailing whitespace is removed, and the result is written back through the
            // property so the view shows it. For example "abc  " becomes "abc" and null becomes
            // "". Leading spaces stay.
            Password = (Password?.TrimEnd() ?? "");

            bool usernameEmpty = string.IsNullOrWhiteSpace(UserName);
            bool passwordEmpty = string.IsNullOrWhiteSpace(Password);

            // Blank checks run in this order, so when both fields are blank a single combined
            // warning is shown.
            if (usernameEmpty && passwordEmpty)
            {
                PopupService.Instance.ShowWarning("Login Failed", "Username and Password can not be empty.");
                return;
            }

            if (usernameEmpty)
            {
                PopupService.Instance.ShowWarning("Login Failed", "User name can not be empty.");
                return;
            }

            if (passwordEmpty)
            {
                PopupService.Instance.ShowWarning("Login Failed", "Password can not be empty.", () =>
                {
                    RequestPasswordFocus?.Invoke(this, EventArgs.Empty);
                });
                return;
            }

            // The previous cursor is saved here and restored in the finally block, so every return
            // inside the try, early ones included, puts it back.
            var originalCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            try
            {
                if (_passwordOnlyMode)
                {
                    // Takes the first entity whose name matches without regard to case.
                    var userEntity = _userProfileEntities.FirstOrDefault(u => u.userName.Equals(UserName, StringComparison.OrdinalIgnoreCase));

                    if (userEntity == null)
                    {
                        if (_deleteCompanyMode)
                        {
                            PopupService.Instance.ShowWarning("Not Allowed", "You are not allowed to delete the company.", () =>
                            {
                                RequestClose?.Invoke(this, EventArgs.Empty);
                            });
                            return;
                        }

                        PopupService.Instance.ShowWarning("Login Failed", "Invalid Username.");
                        return;
                    }

                    var passService = new PasswordService();
                    // The typed password is upper-cased before it is verified, so "secret" and
                    // "SECRET" are checked the same way.
                    bool isValidPass = passService.verifyPassword(Password.ToUpper(), userEntity.password);

                    if (!isValidPass)
                    {
                        PopupService.Instance.ShowWarning("Login Failed", "Invalid Password.", () =>
                        {
                            RequestPasswordFocus?.Invoke(this, EventArgs.Empty);
                        });
                        return;
                    }

                    // _loginCompleted is not set on this path, but notifyClosed returns early in
                    // this mode anyway. LoginSuccessful is raised before RequestClose, so
                    // subscribers hear of the success before the close request.
                    AuthenticatedUserName = userEntity.userName;
                    LoginSuccessful?.Invoke(this, EventArgs.Empty);
                    RequestClose?.Invoke(this, EventArgs.Empty);
                    return;
                }

                // Full mode: a listed user is sent to mapUsers with the password as typed, not
                // upper-cased; unlisted names fall to the else branch below.
                var user = _userList.Where(u => u.userName.Equals(UserName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (user != null)
                {
                    // The list entry is removed once the service reports it saved, whether or not
                    // authentication failed. The typed password goes with the user: the service checks
                    // it, or stores its hash at the user's first login.
                    var typed = new UserProfileDTO { userId = user.userId, userName = user.userName, password = Password, isSuperUser = user.isSuperUser };
                    UserMapDTO authResult = new UserService().mapUsers(new List<UserProfileDTO> { typed }, true);

                    if (authResult.userSaved)
                    {
                        _userList.Remove(user);
                    }

                    // An authentication failure returns after the saved entry may already have
                    // been removed from the list.
                    if (authResult.authFailed)
                    {
                        PopupService.Instance.ShowWarning("Login Failed", authResult.errorMessage, () =>
                        {
                            RequestPasswordFocus?.Invoke(this, EventArgs.Empty);
                        });
                        return;
                    }

                    // Every part of the returned context must be present. If any is null, the
                    // login stops before UserSession is touched and _loginCompleted stays false,
                    // so a later notifyClosed still closes the company.
                    if (authResult.userContext.profile == null ||
                        authResult.userContext.general == null ||
                        authResult.userContext.masters == null ||
                        authResult.userContext.vouchers == null ||
                        authResult.userContext.reports == null ||
                        authResult.userContext.configs == null ||
                        authResult.userContext.loginSchedule == null ||
                        authResult.userContext.backDateRules == null ||
                        authResult.userContext.masterControls == null ||
                        authResult.userContext.menus == null
                    )
                    {
                        PopupService.Instance.ShowWarning("Login Failed", "Failed to initialize user session, kindly try to logging again");
                        return;
                    }

                    // Runs only once all checks pass: the session starts, the profile is
                    // registered, and then the globals record the name as typed, not as stored in
                    // the list.
                    UserSession.initialize(authResult.userContext);
                    LoginService.registerUserProfile();

                    GlobalVars.currUser = UserName;
                    GlobalVars.userLoggedIn = true;

                    // Set before the events are raised, so if notifyClosed runs from a close
                    // handler it returns early instead of closing the company.
                    _loginCompleted = true;
                    LoginSuccessful?.Invoke(this, EventArgs.Empty);
                    RequestClose?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    // Unlisted name: both the name and the password are upper-cased for
                    // authenticate. On failure, its errorMessage is shown and the focus callback
                    // is passed to the popup.
                    if (login.authenticate(UserName.ToUpper(), Password.ToUpper(), out string errorMessage, true))
                    {
                        // The cache is looked up by company code, GlobalVars.curFy and the typed
                        // user name.
                        if (Controller.Services.CacheServices.tryLoadUserContextCache(
                                GlobalVars.compCode,
                                GlobalVars.curFy,
                                UserName,
                                out var cachedUserContext
                            ))
                        {
                            // If starting a session from the cached context throws, the code falls
                            // back to a fresh loadUserContext. This is the same path as a cache
                            // miss and also sets IsUserContextCacheMissed.
                            try
                            {
                                LoginService _loginService = new LoginService();
                                _loginService.initializeUserSessionFromCache(cachedUserContext);
                            }
                            catch
                            {
                                LoginService _loginService = new LoginService();
                                _loginService.loadUserContext(UserName, true);
                                // This static flag is set to true on both fallback paths and is
                                // never reset here.
                                CompLoginServices.IsUserContextCacheMissed = true;
                            }
                        }
                        else
                        {
                            LoginService _loginService = new LoginService();
                            _loginService.loadUserContext(UserName, true);
                            CompLoginServices.IsUserContextCacheMissed = true;
                        }

                        // Same finishing order as the listed-user path: globals, then the
                        // completion flag, then LoginSuccessful and RequestClose.
                        GlobalVars.currUser = UserName;
                        GlobalVars.userLoggedIn = true;

                        _loginCompleted = true;
                        LoginSuccessful?.Invoke(this, EventArgs.Empty);
                        RequestClose?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        PopupService.Instance.ShowWarning("Login Failed", errorMessage, () =>
                        {
                            RequestPasswordFocus?.Invoke(this, EventArgs.Empty);
                        });
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = originalCursor;
            }
        }

        /// <summary>
        /// Called when the view closes; if login was not completed in full mode, the open company
        /// is closed.
        /// </summary>
        public void notifyClosed()
        {
            // Setting _loginCompleted before closing makes repeated calls no-ops. An exception
            // from resolving or closing is swallowed, and a null repository is skipped.
            if (_passwordOnlyMode) return;
            if (_loginCompleted) return;

            _loginCompleted = true;

            try
            {
                var svc = ServiceRegistry.Resolve<ICompanyRepository>();
                svc?.closeCompany();
            }
            catch (Exception)
            {
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged only when the value differs by Equals and returns whether it did.
        /// Assigning the same UserName string twice raises one notification.
        /// </summary>
        protected bool setProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value)) return false;
            storage = value;
            onPropertyChanged(propertyName);
            return true;
        }
    }
}
