/*
 * Lists users and lets the operator edit one, delete one or turn authentication on and off. The
 * constructor passes the list flag to a view model, binds it and hooks the load and resize events.
 * Each load reads the stored authentication state into the toggle, reloads the users and sizes the
 * grid. Edits go to the super-user form or the profile form, depending on the user. Deletes run on
 * a worker thread behind an overlay. If no super user is left afterwards, the session switches to
 * "User" and the main window is told to refresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Presentation.Services;
using Controller.Authorization.AuthServices;
using Controller.Constants;
using System;

namespace Presentation.Views
{
    public partial class UserListing : Page
    {
        private UserListingViewModel viewModel;
        private UserService userService = new UserService();
        private bool _isFirstLoad = true;
        
        private bool _superUserList = false;

        public UserListing(bool superUserList = false)
        {
            InitializeComponent();
            
            // Attach ThemeManager
            Presentation.Services.ThemeManager.Attach(this);

            _superUserList = superUserList;
            viewModel = new UserListingViewModel(superUserList);
            DataContext = viewModel;

            // Handle page load
            Loaded += OnPageLoaded;

            // Update DataGrid width when Border size changes
            DataGridBorder.SizeChanged += DataGridBorder_SizeChanged;
        }

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {

            if (_isFirstLoad)
            {
                _isFirstLoad = false;
            }

            // The toggle is reloaded from storage on every load, not only the first, so returning
            // to this page shows changes made elsewhere.
            TglEnableAuth.IsChecked = new UserService().checkIfAuthEnabledInBusy();
            
            viewModel.RefreshUsers();

            // Width is also set here so the grid fits the border even when no SizeChanged follows
            // the load.
            UpdateDataGridWidth();
        }

        // =========================================================
        // Dynamic Width Logic
        // =========================================================
        private void DataGridBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateDataGridWidth();
        }

        private void UpdateDataGridWidth()
        {
            // Get Border width
            double borderWidth = DataGridBorder.ActualWidth;

            // Set DataGrid width to match border width
            // Subtract border thickness to show scrollbar properly
            if (borderWidth > 0)
            {
                // For example, a 600-wide border with 1-pixel left and right edges gives a grid
                // width of 598. While the border is still 0 wide before layout, the width is left
                // alone.
                GrdUserList.Width = borderWidth - DataGridBorder.BorderThickness.Left - DataGridBorder.BorderThickness.Right;
            }
        }
        // =========================================================

        private void BtnEdit_Click(object sender, RoutedEventArgs e)
        {
            
            // The button sits in a row template, so its DataContext is the row's UserItem. Any
            // other context makes the click do nothing.
            if ((sender as Button)?.DataContext is UserItem selectedUser)
            {
                if (selectedUser != null)
                {
                    
                    // Mode 2 opens the form for editing, and super users are edited on a separate
                    // form.
                    if (userService.isSuperUser(selectedUser.UserName))
                    {
                        var superUserPage = new FrmSuperUser(2, selectedUser.UserName); // 2 for Edit mode
                        Services.NavigationService.Instance.NavigateTo(superUserPage);
                    }
                    else
                    {
                        var userProfile = new FrmUserProfile(2, selectedUser.UserName); // 2 for Edit mode
                        Services.NavigationService.Instance.NavigateTo(userProfile);
                    }
                }
            }
        }

        private async void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            UserItem selectedUser = button?.DataContext as UserItem;

            if (selectedUser == null) return;
            // This stops a second delete from starting while one is still running.
            if (viewModel.IsDeleting) return;

            // Ensure overlay is visible on UI thread instantly so the blur paints immediately
            viewModel.DeletingCaption = "Deleting user '" + selectedUser.UserName + "'...";
            // Set before the await so the overlay shows before the worker thread starts.
            viewModel.IsDeleting = true;

            string responseMsg = "";
            bool isDeleted = false;
            try
            {
                // deleteUser runs off the UI thread, and responseMsg is filled through the
                // lambda's out argument before the await resumes.
                isDeleted = await System.Threading.Tasks.Task.Run(() =>
                    userService.deleteUser(selectedUser.UserName, out responseMsg));
            }
            catch (Exception ex)
            {
                responseMsg = ex.Message;
                isDeleted = false;
            }
            finally
            {
                // The overlay is cleared even when deleteUser throws, and the exception's message
                // is shown as the failure text.
                viewModel.IsDeleting = false;
            }

            if (isDeleted)
            {
                PopupService.Instance.ShowSuccess("Success", responseMsg);
                viewModel.RefreshUsers();
            }
            else
            {
                PopupService.Instance.ShowError("Failure", responseMsg);
            }

            // Runs after both success and failure, so a failed delete can still trigger the switch
            // when no super user exists.
            if (!userService.checkIfSuperUserExists())
            {
                LoginService loginService = new LoginService();
                // The stored authentication state is read before the toggle is forced off below.
                bool authEnableStatus = new UserService().checkIfAuthEnabledInBusy();
                loginService.switchUserContext("User", authEnableStatus);

                TglEnableAuth.IsChecked = false;
                GlobalVars.currUser = "User";

                var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                // This local shadows the page's field and refers to the main window's view model.
                var viewModel = mainWindow?.DataContext as MainWindowViewModel;
                viewModel?.RefreshAfterUserSwitch();
            }
        }

        private void EditSelectedUser()
        {
            // Shared by double-click and Enter, and acts on the grid's current selection rather
            // than a row button.
            if (GrdUserList.SelectedItem is UserItem selectedUser)
            {
                if (selectedUser != null)
                {
                    if (userService.isSuperUser(selectedUser.UserName))
                    {
                        var superUserPage = new FrmSuperUser(2, selectedUser.UserName); // 2 for Edit mode
                        Services.NavigationService.Instance.NavigateTo(superUserPage);
                    }
                    else
                    {
                        var userProfile = new FrmUserProfile(2, selectedUser.UserName); // 2 for Edit mode
                        Services.NavigationService.Instance.NavigateTo(userProfile);
                    }
                }
            }
        }

        private void GrdUserList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditSelectedUser();
        }

        private void GrdUserList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                EditSelectedUser();
                // Marking the key handled keeps the DataGrid from applying its own Enter handling,
                // which moves to the next row.
                e.Handled = true;
            }
        }

        private void TglEnableAuth_Clicked(object sender, RoutedEventArgs e)
        {
            // If the list is empty, the click is rejected and the toggle forced off, whichever way
            // it was switched.
            if (new UserService().getUserList(true).Count == 0)
            {
                PopupService.Instance.ShowError("Error", "At least one user must be created to enable authentication.");
                TglEnableAuth.IsChecked = false;
                return;
            }
            // The saved value is read from the view model's property, not from the toggle control.
            userService.saveAuthStatusOfCompany(viewModel.IsAuthenticationEnabled);
        }
    }
}
