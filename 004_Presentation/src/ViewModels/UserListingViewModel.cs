/*
 * Backs a WPF user list screen. On construction it fills an observable collection with usernames
 * from UserService and reads whether authentication is enabled. Bound commands create a user,
 * delete a user or navigate back. Creating a user first checks for a super user, then checks the
 * authentication flag. Deleting a user asks for confirmation and removes the row only after the
 * service reports success.
 */
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Controller.Authorization.AuthServices;

namespace Presentation.ViewModels
{
    public class UserListingViewModel : ViewModelBase
    {
        /// <summary>
        /// One service instance per view model is shared by loading, the creation checks and
        /// deletion.
        /// </summary>
        private UserService userService = new UserService();
        private bool _isLoading;
        private bool _isDeleting;
        private bool _isAuthenticationEnabled;
        private string _deletingCaption = "Deleting user...";
        private ObservableCollection<UserItem> _users;

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public bool IsDeleting
        {
            get { return _isDeleting; }
            set { SetProperty(ref _isDeleting, value); }
        }

        public string DeletingCaption
        {
            get { return _deletingCaption; }
            set { SetProperty(ref _deletingCaption, value); }
        }

        public bool IsAuthenticationEnabled
        {
            get { return _isAuthenticationEnabled; }
            set { SetProperty(ref _isAuthenticationEnabled, value); }
        }

        public ObservableCollection<UserItem> Users
        {
            get { return _users; }
            set { SetProperty(ref _users, value); }
        }

        public ICommand CreateUserCommand { get; }
        public ICommand EditUserCommand { get; }
        public ICommand DeleteUserCommand { get; }
        public ICommand BackCommand { get; }

        /// <summary>
        /// Users must be created before RefreshUsers runs, because RefreshUsers calls Clear on it.
        /// The authentication flag is read once here, and CreateUser relies on this cached value
        /// rather than querying again.
        /// </summary>
        public UserListingViewModel(bool superUserList = false)
        {
            Users = new ObservableCollection<UserItem>();
            CreateUserCommand = new RelayCommand(_ => CreateUser());
            DeleteUserCommand = new RelayCommand(param => DeleteUser(param as UserItem));
            BackCommand = new RelayCommand(_ => GoBack());

            RefreshUsers();
            IsAuthenticationEnabled = userService.isAuthEnabledInCompany();

        }

        /// <summary>
        /// LoadUsers only appends, so clearing first keeps a repeated refresh from duplicating
        /// every name.
        /// </summary>
        public void RefreshUsers()
        {
            Users.Clear();
            LoadUsers();
        }

        private void LoadUsers()
        {
            // Each returned name becomes one UserItem, in the order the service returns them.
            List<string> usernames = userService.getUserList(true, false);
            foreach (string username in usernames)
            {
                Users.Add(new UserItem { UserName = username });
            }
        }

        private void GoBack()
        {
            // Checking CanGoBack makes the command do nothing when there is no navigation history.
            if (NavigationService.Instance.CanGoBack)
            { NavigationService.Instance.GoBack(); }
        }

        private void CreateUser()
        {
            // The super user check comes first, so with no super user the super user form opens
            // even when authentication is disabled.
            if (!userService.checkIfSuperUserExists())
            {
                NavigationService.Instance.NavigateTo(new FrmSuperUser(0, ""));
            }
            else if (!IsAuthenticationEnabled)
            {
                PopupService.Instance.ShowWarning(
                       "Authentication Disabled",
                       "Kindly enable authentication in order to create a user", null);
                return;
            }
            else
            {
                NavigationService.Instance.NavigateTo(new FrmUserProfile(1, ""));
            }
        }

        private void DeleteUser(UserItem user)
        {
            // The command passes its parameter through an "as" cast, so any parameter that is not
            // a UserItem arrives here as null and is ignored.
            if (user == null) return;
            if (MessageBox.Show($"Are you sure you want to delete user '{user.UserName}'?",
                "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // The message from the service is shown only when deletion fails.
                if (userService.deleteUser(user.UserName, out var message))
                {
                    // The row is removed locally instead of reloading the list, and the observable
                    // collection updates the bound view.
                    Users.Remove(user);
                    PopupService.Instance.ShowSuccess("Success",$"User '{user.UserName}' deleted successfully", null);
                }
                else
                {
                    PopupService.Instance.ShowError("Error", message, null);
                }
            }
        }
    }

    /// <summary>
    /// Wraps a single username so bindings get change notification when the name is set.
    /// </summary>
    public class UserItem : ViewModelBase
    {
        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set { SetProperty(ref _userName, value); }
        }
    }

}
