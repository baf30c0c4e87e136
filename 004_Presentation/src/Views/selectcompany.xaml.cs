using Presentation.ViewModels;
using Presentation.Services;
using Presentation.Controls;
using Microsoft.Web.WebView2.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views
{
    public partial class SelectCompany : Page
    {
        SelectCompanyViewModel viewModel;
        public event EventHandler CompanySelected;
        /// <summary>
        /// Default view over Companies; the search filter is set on this view, so it is fetched
        /// again after each load to target the collection the grid currently shows.
        /// </summary>
        private System.ComponentModel.ICollectionView collectionView;

        /// <summary>
        /// Sets up the view model and routes its login, delete and split requests to FrmCheckUser
        /// pages shown through CurrentPopupPage. Setting CurrentPopupPage to null collapses the
        /// popup overlay through the DataTrigger in the XAML.
        /// </summary>
        public SelectCompany(INavigationService navigationService = null)
        {
            InitializeComponent();

            // Attach ThemeManager
            Presentation.Services.ThemeManager.Attach(this);

            viewModel = new SelectCompanyViewModel(false, navigationService);
            DataContext = viewModel;

            // Wire up login request event
            viewModel.RequestShowLogin += OnRequestShowLogin;

            // Wire up delete auth request event
            viewModel.RequestShowDeleteAuth += (s, e) =>
            {
                // isComeFromDeleteAuth=true: only authorized users can log in
                var loginPage = new FrmCheckUser(viewModel.UserProfilesForDeleteAuth, deleteCompanyMode: true);
                // The user name is read when login succeeds; if the page's view model or name is
                // null, an empty name is passed on.
                loginPage.LoginSuccessful += (ls, le) =>
                {
                    string authUserName = loginPage.ViewModel?.AuthenticatedUserName ?? "";
                    viewModel.OnDeleteAuthCompleted(authUserName);
                };
                // Closing the popup without a successful login cancels the pending delete
                // authorization.
                loginPage.RequestClose += (ls, le) =>
                {
                    viewModel.CancelDeleteAuth();
                };
                viewModel.CurrentPopupPage = loginPage;
            };

            // Wire up split auth request event
            viewModel.RequestShowSplitAuth += (s, e) =>
            {
                // Uses the same user list as the delete flow; only the flag and the completion and
                // cancel callbacks differ.
                var loginPage = new FrmCheckUser(viewModel.UserProfilesForDeleteAuth, deleteCompanyMode: false);
                loginPage.LoginSuccessful += (ls, le) =>
                {
                    string authUserName = loginPage.ViewModel?.AuthenticatedUserName ?? "";
                    viewModel.OnSplitAuthCompleted(authUserName);
                };
                loginPage.RequestClose += (ls, le) =>
                {
                    viewModel.CancelSplitAuth();
                };
                viewModel.CurrentPopupPage = loginPage;
            };


            // Taken here so filtering works before the first load ends; it is replaced when
            // IsLoading turns false.
            collectionView = CollectionViewSource.GetDefaultView(viewModel.Companies);

            // Refresh collection view when data is loaded
            viewModel.PropertyChanged += (s, e) =>
            {
                // Only the change of IsLoading to false matters. Data size prefetch starts only
                // after the list has loaded.
                if (e.PropertyName == nameof(SelectCompanyViewModel.IsLoading) && !viewModel.IsLoading)
                {
                    collectionView = CollectionViewSource.GetDefaultView(viewModel.Companies);
                    
                    // Start background fetching of data sizes
                    viewModel.StartDataSizePrefetch();
                }
            };
            
            // Apply rounded corners to DataGrid via Border clip or just border properties
            // Making the border radius work with DataGrid often requires Border wrap.
            DataGridBorder.SizeChanged += (s, e) =>
            {
                 // Clip the content to the border's rounded corners
                 DataGridBorder.Clip = new RectangleGeometry(new Rect(0, 0, DataGridBorder.ActualWidth, DataGridBorder.ActualHeight), 12, 12);
            };

            // Suppress field validation while the popup is closed via its close button,
            // and re-enable it once the dispatcher is idle again
            BtnClosePopup.PreviewMouseDown += (s, e) =>
            {
                // Set in PreviewMouseDown, which runs before focus moves and before Click, so the
                // flag is already on when the focused field loses focus.
                Services.NavigationService.Instance.SuppressFieldValidation = true;
                
                // ContextIdle runs after input and rendering work has been processed, so the flag
                // is cleared only after the close and the focus change.
                this.Dispatcher.BeginInvoke(new System.Action(() => 
                {
                    Services.NavigationService.Instance.SuppressFieldValidation = false;
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
            };
        }

        /// <summary>
        /// Each request gets a new login page built from the user list and sync flag carried in the
        /// event args.
        /// </summary>
        private void OnRequestShowLogin(object sender, LoginRequestEventArgs e)
        {
            var loginPage = new FrmCheckUser(e.UserList, e.OldCompSync);
            loginPage.LoginSuccessful += OnLoginSuccessful;
            loginPage.RequestClose += OnLoginRequestClose;
            viewModel.CurrentPopupPage = loginPage;
        }

        private void OnLoginSuccessful(object sender, LoginSuccessEventArgs e)
        {
            // Pass OldCompSync flag to complete login in SelectCompanyViewModel
            viewModel.OnLoginCompleted(e.OldCompSync);

            // After login, check if we should show the mobile app popup
            if (Controller.Constants.CompSettings.EnableCloudSync && Controller.Constants.CompSettings.SeriesType != 1 
                && Domain.Users.Policies.UserPolicy.isSuperUser()())
            {
                // Deferred so the mobile app notice is shown after the login completion work has
                // been processed, not inside the login page's event.
                this.Dispatcher.BeginInvoke(new Action(showMobileAppMessage), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
        }

        /// <summary>
        /// Closing the login page without logging in only closes the popup; no login completion is
        /// reported.
        /// </summary>
        private void OnLoginRequestClose(object sender, EventArgs e)
        {
            viewModel.ClosePopup();
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            viewModel.ClosePopup();
        }

        private void CreateCompany_Click(object sender, RoutedEventArgs e)
        {
            // The same path as "Create New Company" when no company is found (licence gate, then CreateCompany).
            viewModel.CreateCompanyCommand?.Execute(null);
        }
        private void MenuBtn_Click(object sender, RoutedEventArgs e)
        {
            // The Popup's IsOpen is bound two-way to IsMenuOpen, so this flag alone opens and
            // closes the row menu.
            if (sender is System.Windows.Controls.Primitives.ToggleButton btn)
            {
                if (btn.DataContext is SelectCompanyViewModel.Company comp)
                {
                    comp.IsMenuOpen = !comp.IsMenuOpen;
                }
            }
        }

        private void PopupMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Close this popup for sure.
            // Because all clicks bubble up repeatedly to this single container level, ANY click in this popup closes it.
            // And doing it asynchronously (BeginInvoke) ensures it still properly completes its command!
            if (e.OriginalSource is FrameworkElement fe && fe.DataContext is SelectCompanyViewModel.Company comp)
            {
                // Only clicks whose source carries a Company data context close the menu.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    comp.IsMenuOpen = false;
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        // Keyboard support: Enter/Space to activate, Escape to close the popup
        private void PopupMenu_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Space)
            {
                // Walk up from the focused element to find the parent Button and execute its command
                var btn = FindParentButton(System.Windows.Input.Keyboard.FocusedElement as DependencyObject);
                // If no button has focus or its command cannot run, the key is left unhandled and
                // continues normally.
                if (btn?.Command != null && btn.Command.CanExecute(btn.CommandParameter))
                {
                    // Marked handled before executing so the focused button does not also act on
                    // the key and run the command a second time.
                    e.Handled = true;
                    btn.Command.Execute(btn.CommandParameter);
                    
                    // Closed at Background priority so the command finishes before the menu goes
                    // away.
                    if (sender is FrameworkElement feKey && feKey.DataContext is SelectCompanyViewModel.Company compKey)
                    {
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            compKey.IsMenuOpen = false;
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                // Close the popup and return focus to the ToggleButton
                var fe = sender as FrameworkElement;
                if (fe?.DataContext is SelectCompanyViewModel.Company comp)
                {
                    // Walk up from the popup's StackPanel to find the Popup's PlacementTarget (the ToggleButton)
                    var popup = FindParentPopup(fe);
                    var placementTarget = popup?.PlacementTarget;

                    comp.IsMenuOpen = false;

                    if (placementTarget != null)
                    {
                        // Deferred at Input priority so focus moves to the toggle button after the
                        // close has been processed.
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            Keyboard.Focus(placementTarget);
                        }), System.Windows.Threading.DispatcherPriority.Input);
                    }
                    // Handled only when a Company row is found; otherwise Escape keeps bubbling.
                    e.Handled = true;
                }
            }
        }

        // Walk up the visual/logical tree to find a parent Button
        private static System.Windows.Controls.Button FindParentButton(DependencyObject child)
        {
            // Tries the logical parent first and falls back to the visual parent, so the walk can
            // leave popup content and continue upward. Returns null at the root if no Button is
            // found.
            while (child != null)
            {
                if (child is System.Windows.Controls.Button btn) return btn;
                child = LogicalTreeHelper.GetParent(child) ?? VisualTreeHelper.GetParent(child);
            }
            return null;
        }

        // Walk up the visual/logical tree to find a parent Popup
        private static System.Windows.Controls.Primitives.Popup FindParentPopup(DependencyObject child)
        {
            // Same walk as FindParentButton; the logical parent of a Popup's child is the Popup
            // itself.
            while (child != null)
            {
                if (child is System.Windows.Controls.Primitives.Popup p) return p;
                child = LogicalTreeHelper.GetParent(child) ?? VisualTreeHelper.GetParent(child);
            }
            return null;
        }

        // When the popup opens, focus the first button inside it
        private void PopupAction_Opened(object sender, EventArgs e)
        {
            if (sender is System.Windows.Controls.Primitives.Popup popup && popup.Child != null)
            {
                // Deferred so focus is set after the popup content is shown; if the popup holds no
                // Button, nothing is focused.
                popup.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    var btn = FindFirstChild<System.Windows.Controls.Button>(popup.Child);
                    btn?.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        // Depth-first search for the first element of type T in the visual tree
        private static T FindFirstChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // A child is checked before its descendants, and earlier siblings before later ones.
            // Returns null for a null parent or when nothing matches.
            if (parent == null) return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;
                var result = FindFirstChild<T>(child);
                if (result != null) return result;
            }
            return default;
        }

        private void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text counts as empty here and in filterCompanies, so it shows every
            // company.
            if (string.IsNullOrWhiteSpace(TxtSearch.Text))
                LblSearchPlaceholder.Visibility = Visibility.Visible;
            else
                LblSearchPlaceholder.Visibility = Visibility.Hidden;

            if (collectionView != null)
            {
                // Assigning Filter refreshes the view, so it is reassigned on every change to
                // re-run the filter with the new text.
                collectionView.Filter = filterCompanies;
            }
        }

        /// <summary>
        /// async void because it is an event handler. IsLoadingSizes drives the data size overlay
        /// and is reset in finally even if loading throws. The column is shown only after loading
        /// ends.
        /// </summary>
        private async void ChkShowDataSize_Checked(object sender, RoutedEventArgs e)
        {
            // Automatically refresh sizes when the checkbox is checked (or manually toggled by the user)
            if (viewModel != null)
            {
                viewModel.IsLoadingSizes = true;
                try
                {
                    await viewModel.EnsureDataSizesLoadedAsync();
                }
                finally
                {
                    viewModel.IsLoadingSizes = false;
                }
            }

            // Show the data size column
            if (ColDataSize != null)
                ColDataSize.Visibility = Visibility.Visible;
        }

        private void ChkShowDataSize_Unchecked(object sender, RoutedEventArgs e)
        {
            // Hide the data size column
            if (ColDataSize != null)
                ColDataSize.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Case-insensitive substring match on Name, Code or GSTIN; a null field never matches.
        /// Example: "abc" matches the name "XYZ ABC Ltd". Items that are not Company are hidden.
        /// </summary>
        private bool filterCompanies(object obj)
        {
            if (string.IsNullOrWhiteSpace(TxtSearch.Text)) return true;

            if (obj is SelectCompanyViewModel.Company company)
            {
                string search = TxtSearch.Text.ToLower();
                return (company.Name?.ToLower().Contains(search) == true) ||
                       (company.Code?.ToLower().Contains(search) == true) ||
                       (company.GSTIN?.ToLower().Contains(search) == true);
            }
            return false;
        }

        private void TxtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            // Fallback: hide placeholder immediately on focus (WPF IsKeyboardFocusWithin
            // should handle this, but it is unreliable inside Frame/DataGrid contexts)
            if (string.IsNullOrWhiteSpace(TxtSearch.Text))
                LblSearchPlaceholder.Visibility = Visibility.Hidden;

            // If user clicks the Search Textbox,
            // close any currently open row settings popup.
            SelectCompanyViewModel vm = this.DataContext as SelectCompanyViewModel;
            // Every open row menu is closed, not only the selected row's.
            if (vm != null && vm.Companies != null)
            {
                bool shiftedFocus = false;
                foreach (var comp in vm.Companies)
                {
                    if (comp.IsMenuOpen)
                    {
                        comp.IsMenuOpen = false;
                        shiftedFocus = true;
                    }
                }
                
                // If the popup was open, its toggle button had keyboard focus.
                // Closing it drops focus to nothing. We must pull focus back to the search bar.
                if (shiftedFocus)
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        // Focus is pulled back only if it has not already returned to the search
                        // box.
                        if (!TxtSearch.IsKeyboardFocusWithin)
                        {
                            Keyboard.Focus(TxtSearch);
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
        }
        private void TxtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            // Fallback: reliable placeholder restore on focus loss (WPF trigger is unreliable)
            if (string.IsNullOrWhiteSpace(TxtSearch.Text))
                LblSearchPlaceholder.Visibility = Visibility.Visible;
        }

        private void GrdCompanyList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click on a row mirrors the Enter key behavior — invoke selection.
            var vm = this.DataContext as SelectCompanyViewModel;
            // Nothing happens when no row is selected.
            if (vm != null && GrdCompanyList.SelectedItem != null)
            {
                vm.EnterPressedCommand.Execute(GrdCompanyList.SelectedItem);
            }
        }

        /// <summary>
        /// Shows the mobile app notice unless the user opted out earlier. Any exception is caught
        /// here, so a failure does not escape this dispatcher callback.
        /// </summary>
        private void showMobileAppMessage()
        {
            try
            {
                var repository = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                // True means Don't Show Again was ticked before.
                if (repository.getShowMobileAppConfigPopup()) return;

                var popup = new Frm2Option(MessageBoxType.Warning,
                    "Same Voucher Series for Mobile App - Now Available",
                    "Now create vouchers in same series on both Desktop and Mobile App to maintain consistency.",
                    "Configure Now", "")
                { DisableNavigationOnClose = true, ShowDontShowAgain = true };

                // Close handling is attached only for a Frm2OptionViewModel; otherwise the popup
                // is shown without it.
                if (popup.DataContext is Frm2OptionViewModel vm)
                {
                    vm.RequestClose += (s, result) =>
                    {
                        // The popup closes first; the opt-out is saved whichever button closed it,
                        // and navigation happens only for the primary choice.
                        PopupService.Instance.Close();
                        if (popup.DontShowAgain)
                            repository.updateShowMobileAppConfigPopup(true);
                        if (result == DialogResult.Primary)
                            Services.NavigationService.Instance.NavigateTo(new FrmConfigMobileApp());
                    };
                }

                PopupService.Instance.Show(popup);
            }
            catch (Exception) { }
        }
    }
}
