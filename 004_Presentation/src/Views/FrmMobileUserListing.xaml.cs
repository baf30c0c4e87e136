/*
 * Lists mobile users from a view model that it creates once and sets as the page's DataContext;
 * the view model drives list actions through events that this page turns into navigation to
 * FrmMobileUser or into updates of a busy overlay and the BusyPG progress bar. Row buttons,
 * double-clicks, Enter and Escape are all routed back to the view model's commands. Alt+F12 builds
 * a new FrmMobileUser from data held by FrmMobileUserViewModel's clipboard. The rest handles the
 * search placeholder and custom grid scrolling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmMobileUserListing : Page
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced, so the event subscriptions made
        /// there stay valid for the page's lifetime.
        /// </summary>
        private FrmMobileUserListingViewModel _viewModel;

        public FrmMobileUserListing()
        {
            InitializeComponent();
                        ThemeManager.Attach(this);

            _viewModel = new FrmMobileUserListingViewModel();
            DataContext = _viewModel;

            _viewModel.UserEditRequested += OnUserEditRequested;
            _viewModel.CreateUserRequested += OnCreateUserRequested;

            // Wire up loader progress bar events
            _viewModel.StartProgressRequested += (duration) =>
            {
                DeletingOverlay.Visibility = Visibility.Visible;
                BusyPG.Start(duration, false);
            };
            _viewModel.CompleteProgressRequested += () =>
            {
                BusyPG.Complete();

                DeletingOverlay.Visibility = Visibility.Collapsed;
            };

            // The bulk handlers show the overlay but never hide it; only the
            // CompleteProgressRequested handler collapses it, so the view model must raise that
            // event after a bulk run.
            _viewModel.StartBulkProgress += (total) =>
            {
                DeletingOverlay.Visibility = Visibility.Visible;
                // A total of zero or less becomes a Maximum of 1, so a run with no items still has
                // a usable range.
                BusyPG.Maximum = total > 0 ? total : 1;
                BusyPG.Value = 0;
            };

            // Only this handler goes through the Dispatcher, so it may be raised off the UI
            // thread; the other handlers touch controls directly and must be raised on the UI
            // thread.
            _viewModel.UpdateBulkProgress += (current) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    BusyPG.Value = current;
                }));
            };

            this.Loaded += FrmMobileUserListing_Loaded;
            this.PreviewKeyDown += FrmMobileUserListing_PreviewKeyDown;

            // The handler is added on the grid itself, so Click from any button inside any row
            // bubbles up to OnActionButtonClick.
            UserDataGrid.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnActionButtonClick));
        }

        /// <summary>
        /// Runs on every Loaded, so returning to this page reloads the list; focusing the page lets
        /// its PreviewKeyDown receive keys.
        /// </summary>
        private void FrmMobileUserListing_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.RefreshData();
            this.Focusable = true;
            this.Focus();
        }

        private void FrmMobileUserListing_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                // The key is marked handled even when QuitCommand is missing or cannot run, so
                // Escape never reaches other controls.
                if (_viewModel.QuitCommand?.CanExecute(null) == true)
                {
                    _viewModel.QuitCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if ((e.Key == Key.F12 || (e.Key == Key.System && e.SystemKey == Key.F12)) && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                var clipData = FrmMobileUserViewModel.GetClipboardData();
                if (clipData != null)
                {
                    var addUser = new FrmMobileUser(1, Controller.Constants.CompSettings.EnableCloudSync, "");
                    addUser.ViewModel.SetPreDefinedData(clipData, true);
                    addUser.ViewModel.Initialize();
                    addUser.ViewModel.CopyOfLabel = "(Copy of '" + clipData.UserName?.Trim() + "')";
                    Presentation.Services.NavigationService.Instance.NavigateTo(addUser);
                }
                else PopupService.Instance.ShowWarning("Paste", "No data to paste. Use Copy (F12) first.", null);
                e.Handled = true;
            }
        }

        private void OnUserEditRequested(string userName)
        {
            Presentation.Services.NavigationService.Instance.NavigateTo(new FrmMobileUser(2, Controller.Constants.CompSettings.EnableCloudSync, userName));
        }

        private void OnCreateUserRequested()
        {
            Presentation.Services.NavigationService.Instance.NavigateTo(new FrmMobileUser(1, Controller.Constants.CompSettings.EnableCloudSync, ""));
        }

        private void OnActionButtonClick(object sender, RoutedEventArgs e)
        {
            // If Source is not a button, the loop walks up from the clicked element and stops at
            // the grid (sender), so only buttons inside the grid are found.
            Button? btn = e.Source as Button;
            if (btn == null && e.OriginalSource is DependencyObject depObj)
            {
                var current = depObj;
                while (current != null && current != sender)
                {
                    if (current is Button b) { btn = b; break; }
                    current = VisualTreeHelper.GetParent(current);
                }
            }

            if (btn != null && btn.DataContext != null)
            {
                // Buttons whose DataContext is not a row item return without setting Handled, so
                // their own handling continues.
                if (!(btn.DataContext is FrmMobileUserListingViewModel.MobileUserRowItem rowItem)) return;

                e.Handled = true;
                string btnName = btn.Name ?? "";
                string toolTip = GetToolTipFromButton(btn);

                // Matching uses the button name or tooltip text; Edit is tested first, so a button
                // whose name contains both Edit and Delete opens the user instead of deleting.
                if (btnName.Contains("Edit") || toolTip.Contains("Edit") || btnName.Contains("Modify"))
                {
                    if (_viewModel?.OpenUserCommand?.CanExecute(rowItem) == true)
                        _viewModel.OpenUserCommand.Execute(rowItem);
                }
                else if (btnName.Contains("Delete") || toolTip.Contains("Delete") || btnName.Contains("Trash") || btnName.Contains("Remove"))
                {
                    PopupService.Instance.ShowMessageWithResult(
                        MessageBoxType.Attention,
                        "Delete User",
                        $"Are you sure you want to delete {rowItem.UserName}?",
                        "Yes",
                        "No",
                        (result) =>
                        {
                            // The delete command runs only when the callback reports 1, and
                            // CanExecute is checked again at that point because state may change
                            // while the prompt is open.
                            if (result == 1)
                            {
                                if (_viewModel != null && _viewModel.DeleteUserCommand != null && _viewModel.DeleteUserCommand.CanExecute(rowItem))
                                    _viewModel.DeleteUserCommand.Execute(rowItem);
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Checks the button's tooltip first, then its content's; the empty-string fallback keeps
        /// the Contains checks from failing on null.
        /// </summary>
        private string GetToolTipFromButton(Button btn)
        {
            if (btn.ToolTip != null) return btn.ToolTip.ToString() ?? "";
            if (btn.Content is FrameworkElement fe && fe.ToolTip != null) return fe.ToolTip.ToString() ?? "";
            return "";
        }

        #region Search Placeholder Logic

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Guards against the event firing before PlaceholderText has been assigned.
            if (PlaceholderText == null) return;
            PlaceholderText.Visibility = string.IsNullOrEmpty(SearchBox.Text)
                ? Visibility.Visible
                : Visibility.Hidden;
        }

        private void SearchBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PlaceholderText.Visibility = Visibility.Hidden;
        }

        private void SearchBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(SearchBox.Text))
            {
                PlaceholderText.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// A standard notch delta of 120 moves the offset by 40; subtracting the delta makes
        /// wheel-down (negative) scroll down, or right when Shift is held.
        /// </summary>
        private void UserDataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = FindScrollViewer(UserDataGrid);
            if (scrollViewer != null)
            {
                if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Shift)
                {
                    scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - (e.Delta / 3.0));
                }
                else
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - (e.Delta / 3.0));
                }
                e.Handled = true;
            }
        }

        private void UserDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is always swallowed so the grid does not act on it too; the selected row is
            // opened only when OpenUserCommand allows it.
            if (e.Key == Key.Return)
            {
                e.Handled = true;

                if (UserDataGrid.SelectedItem != null)
                {
                    if (_viewModel?.OpenUserCommand?.CanExecute(UserDataGrid.SelectedItem) == true)
                        _viewModel.OpenUserCommand.Execute(UserDataGrid.SelectedItem);
                }
            }
            else if (e.Key == Key.Left || e.Key == Key.Right)
            {
                // Left and Right scroll the view instead of moving between cells, and stay
                // unhandled if no ScrollViewer is found.
                var scrollViewer = FindScrollViewer(UserDataGrid);
                if (scrollViewer != null)
                {
                    if (e.Key == Key.Left)
                        scrollViewer.LineLeft();
                    else
                        scrollViewer.LineRight();
                    e.Handled = true;
                }
            }
        }

        private void OnRowDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Ignore clicks originating from a button (edit/delete) inside the row.
            if (e.OriginalSource is DependencyObject src)
            {
                DependencyObject? d = src;
                while (d != null && d != sender)
                {
                    if (d is Button) return;
                    d = VisualTreeHelper.GetParent(d);
                }
            }

            if (sender is DataGridRow row && row.DataContext != null)
            {
                if (_viewModel?.OpenUserCommand?.CanExecute(row.DataContext) == true)
                    _viewModel.OpenUserCommand.Execute(row.DataContext);
            }
        }

        /// <summary>
        /// Depth-first search returning the first ScrollViewer in child order, or null when none
        /// exists; it is searched again on every call.
        /// </summary>
        private ScrollViewer? FindScrollViewer(DependencyObject dep)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
            {
                var child = VisualTreeHelper.GetChild(dep, i);
                if (child is ScrollViewer sv)
                    return sv;

                var result = FindScrollViewer(child);
                if (result != null)
                    return result;
            }
            return null;
        }

        #endregion
    }
}
