/*
 * Code-behind for a page that creates or updates a user; mode 2 selects the "Updating" captions
 * and any other mode the "Creating" ones. The constructor wires view-model events to the view.
 * RequestClose navigates back. Changes to HDDBindingPopupPage drive what PopupFrame shows, and
 * closing that popup returns focus to this page. While saving, a two-second timer cycles progress
 * captions until the view model completes or supplies its own caption. Keys are handled page-wide:
 * F2 saves, either the popup's page or this page, F8 deletes, and Escape closes the popup or asks
 * before closing the page.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmSuperUser : Page
    {
        private FrmSuperUserViewModel vm;
        private string name = "";
        /// <summary>
        /// Runs only between StartSavingRequested and CompleteSavingRequested or
        /// UpdateSavingCaption, and each tick advances _captionIndex through _captions.
        /// </summary>
        private DispatcherTimer _captionTimer;
        private int _captionIndex = 0;
        private string[] _captions;

        public FrmSuperUser(int mode = 0, string userName = "")
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);

            name = userName;

            vm = new FrmSuperUserViewModel(mode, userName);
            DataContext = vm;
            vm.RequestClose += ViewModel_RequestClose;

            // After each navigation of PopupFrame, focus moves to the first focusable element of
            // the hosted page. The move is queued at Input priority so that it runs after the
            // Navigated handling has finished.
            PopupFrame.Navigated += (s, e) =>
            {
                if (PopupFrame.Content is System.Windows.Controls.Page p)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        p.MoveFocus(new System.Windows.Input.TraversalRequest(
                            System.Windows.Input.FocusNavigationDirection.First));
                    }), System.Windows.Threading.DispatcherPriority.Input);
                }
            };
            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(vm.HDDBindingPopupPage))
                {
                    // The journal is cleared before every popup navigation, so back entries do not
                    // pile up and an earlier popup page cannot be returned to through the frame's
                    // history.
                    clearPopupFrameJournal();
                    if (vm.HDDBindingPopupPage != null)
                        PopupFrame.Navigate(vm.HDDBindingPopupPage);
                    else
                        PopupFrame.Content = null;
                }
                else if (e.PropertyName == nameof(vm.IsHDDBindingPopupOpen) && !vm.IsHDDBindingPopupOpen)
                {
                    // When the popup closes, focus is sent back to this page's first focusable
                    // element, again queued at Input priority.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MoveFocus(new System.Windows.Input.TraversalRequest(
                            System.Windows.Input.FocusNavigationDirection.First));
                    }), System.Windows.Threading.DispatcherPriority.Input);
                }
            };

            // Both arrays have five entries, and index 0 is the caption shown when saving starts.
            _captions = mode == 2
                ? new[]
                {
                    "Updating user...",
                    "Securing credentials...",
                    "Applying changes...",
                    "Configuring profile...",
                    "Almost there..."
                }
                : new[]
                {
                    "Creating user...",
                    "Securing credentials...",
                    "Setting up permissions...",
                    "Configuring profile...",
                    "Almost there..."
                };

            _captionTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(2)
            };

            _captionTimer.Tick += (s, e) =>
            {
                // Wraps around: with five captions, index 4 becomes (4 + 1) % 5 = 0. Because
                // saving starts at 0, the first tick, two seconds in, shows index 1.
                _captionIndex = (_captionIndex + 1) % _captions.Length;
                SavingCaption.Text = _captions[_captionIndex];
            };

            vm.StartSavingRequested += () =>
            {
                // Each save restarts the cycle at the first caption.
                _captionIndex = 0;
                SavingCaption.Text = _captions[0];
                _captionTimer.Start();
            };

            vm.CompleteSavingRequested += () =>
            {
                _captionTimer.Stop();
                // Leaves the first caption in place, so the next display starts from the
                // beginning.
                SavingCaption.Text = _captions[0];
            };

            vm.UpdateSavingCaption += (caption) =>
            {
                // Stopping first keeps the next tick from overwriting the caption the view model
                // just set.
                _captionTimer.Stop();
                SavingCaption.Text = caption;
            };

            initializeControls();
            PreviewKeyDown += Page_PreviewKeyDown;

            Loaded += (s, e) =>
            {
                TxtUserName.Focus();
            };
        }

        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            // This path uses GoBack, whereas Escape closes this page type through ClosePage.
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        private void initializeControls()
        {
            //================ User Name ================
            TxtUserName.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtUserName.MaxChar = 20;
            // Keystrokes outside printable ASCII are dropped for the user name and both password
            // boxes.
            TxtUserName.PreviewTextInput += AsciiPrintableOnly_PreviewTextInput;

            //================ Password ================
            TxtPassword.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtPassword.MaxChar = 20;
            TxtPassword.IsPassword = true;
            TxtPassword.PreviewTextInput += AsciiPrintableOnly_PreviewTextInput;

            //================ Re-Check Password ================
            TxtRecheckPassword.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtRecheckPassword.MaxChar = 20;
            TxtRecheckPassword.IsPassword = true;
            TxtRecheckPassword.PreviewTextInput += AsciiPrintableOnly_PreviewTextInput;

            //================ Executive ================
            CBrHelp1 oHelp = new CBrHelp1();
            oHelp.RecType = (int)CBrHelp1.Record.Salesman;
            oHelp.MaxElmt = 5;
            oHelp.ShowAllMasters = false;

            LstExecutive.Visibility = Visibility.Visible;
            LstExecutive.Items.Clear();

            TxtExecutive.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Masters;
            TxtExecutive.MaxChar = 40;
            TxtExecutive.MaxElmt = 5;
            // The browse helper set up above limits TxtExecutive to Salesman records, five
            // elements at a time, without showing all masters.
            TxtExecutive.UpdateBrowse(oHelp, false);
            TxtExecutive.UpdateListBox(LstExecutive);
            TxtExecutive.ShowListAtStartup = true;

            //================ PurchasePrice ================
            TxtPriceCategory.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtPriceCategory.Text = "";
            TxtPriceCategory.MaxChar = 1;
            // TxtPriceCategory and TxtPurc each accept exactly one letter, enforced by MaxChar and
            // the letter-only filter.
            TxtPriceCategory.PreviewTextInput += AlphabetOnly_PreviewTextInput;

            //================ PurchasePrice Access ================
            TxtPurc.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtPurc.Text = "";
            TxtPurc.MaxChar = 1;
            TxtPurc.PreviewTextInput += AlphabetOnly_PreviewTextInput;
        }

        private void AlphanumericOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !Regex.IsMatch(e.Text, @"^[a-zA-Z0-9 ]+$");
        }

        private void AsciiPrintableOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled rejects the input. The range covers space (0x20) through tilde
            // (0x7E), so "a~" passes but "é" or a tab is blocked.
            e.Handled = !Regex.IsMatch(e.Text, @"^[\x20-\x7E]+$");
        }

        private void AlphabetOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern requires exactly one letter, so any composition longer than one
            // character is rejected as a whole.
            e.Handled = !Regex.IsMatch(e.Text, @"^[a-zA-Z]$");
        }

        private void TxtExecutive_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtExecutive_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void LstExecutive_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The same guard as the other lists: a null selection is ignored.
            if (LstExecutive.SelectedItem != null)
            {
                TxtExecutive.Text = LstExecutive.SelectedItem.ToString();
                PopupExecutive.IsOpen = false;
            }
        }

        private void CloseHDDBindingPopup_Click(object sender, RoutedEventArgs e)
        {
            vm.closeHDDBindingPopup();
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm.closeHDDBindingPopup();
        }

        private void clearPopupFrameJournal()
        {
            try
            {
                // Removes every back entry. Any exception while doing so is swallowed, so a frame
                // without a NavigationService does not stop the popup navigation that follows.
                while (PopupFrame.NavigationService != null && PopupFrame.NavigationService.CanGoBack)
                    PopupFrame.NavigationService.RemoveBackEntry();
            }
            catch { }
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 saves through the popup page when the popup is open, and otherwise through the
            // page's SaveCommand, if it exists and can run. The key is marked handled in both
            // cases, even when nothing executes.
            if (e.Key == Key.F2)
            {
                if (vm.IsHDDBindingPopupOpen)
                    tryExecutePopupSave();
                else if (vm.SaveCommand?.CanExecute(null) ?? false)
                    vm.SaveCommand.Execute(null);
                e.Handled = true;
                return;
            }

            // F8 is consumed but does nothing while the popup is open, so a delete cannot run
            // behind the popup.
            if (e.Key == Key.F8)
            {
                if (!vm.IsHDDBindingPopupOpen)
                {
                    if (vm.DeleteCommand?.CanExecute(null) ?? false)
                        vm.DeleteCommand.Execute(null);
                }
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Escape)
            {
                if (vm.IsHDDBindingPopupOpen)
                {
                    vm.closeHDDBindingPopup();
                }
                else
                {
                    // Escape closes only the popup when one is open; otherwise the page closes
                    // only after the user confirms.
                    if (PopupService.Instance.AskYesNo("Would you like to close the form?", "Confirm"))
                        Presentation.Services.NavigationService.Instance.ClosePage(typeof(FrmSuperUser));
                }
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Finds the popup page's command by reflection, looking for a public OkCommand property
        /// and then a SaveCommand property. For example, a DataContext with only SaveCommand uses
        /// that one. It returns quietly when there is no page, no DataContext, or no usable
        /// ICommand.
        /// </summary>
        private void tryExecutePopupSave()
        {
            if (!(PopupFrame.Content is System.Windows.Controls.Page popupPage)) return;

            var holder = popupPage.DataContext;
            if (holder == null) return;

            var okCmdProp = holder.GetType().GetProperty("OkCommand");
            var cmd = okCmdProp?.GetValue(holder) as System.Windows.Input.ICommand
                   ?? holder.GetType().GetProperty("SaveCommand")?.GetValue(holder) as System.Windows.Input.ICommand;

            if (cmd != null && cmd.CanExecute(null))
                cmd.Execute(null);
        }
    }
}
