/*
 * Code-behind for a WPF page that creates or edits a user profile: it builds a view model from the
 * mode and user name, binds it as DataContext and reacts to its events. Popup pages chosen by the
 * view model's CurrentPopupPage are shown in PopupFrame. After each navigation or popup close,
 * keyboard focus is moved again. A saving overlay rotates captions on a timer driven by view model
 * events. Input boxes get length limits, character filters and list or browse helpers, and F2, F8
 * and Escape are routed to the view model or to the open popup's own commands.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Presentation.Controls;
using Presentation.Services;
using System.Windows.Threading;
using Heimdall;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmUserProfile : Page
    {

        /// <summary>
        /// Created in the constructor and also used as DataContext; the handlers below call it
        /// directly instead of reading DataContext.
        /// </summary>
        private FrmUserProfileViewModel vm;
        private int _mode;
        private string _oldName;
        private string name;
        /// <summary>
        /// Flips SavingCaption every two seconds while a save runs; only the view model's saving
        /// events start or stop it.
        /// </summary>
        private DispatcherTimer _captionTimer;
        /// <summary>
        /// Position in _captions; reset to 0 on each save start and wrapped by modulo on each tick.
        /// </summary>
        private int _captionIndex;
        /// <summary>
        /// Caption set picked in the constructor: the mode 2 set speaks of updating, any other mode
        /// of creating.
        /// </summary>
        private string[] _captions;

        public FrmUserProfile(int mode = 0, string userName = "")
        {
            this.name = userName;
            _mode = mode;
            _oldName = userName;
            // Named elements such as PopupFrame, SavingCaption and TxtUserName exist only after
            // InitializeComponent, so every step that touches them comes after this call.
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            // mode and userName are passed to the view model as given; the page keeps no other use
            // of them in the code shown here.
            vm = new FrmUserProfileViewModel(mode, userName);
            this.DataContext = vm;

            vm.RequestClose += ViewModel_RequestClose;

            PopupFrame.Navigated += (s, e) =>
            {
                // Update focus after page load
                if (PopupFrame.Content is Page page)
                {
                    // Focus is deferred at Input priority so the newly navigated page has been
                    // loaded before MoveFocus picks its first focusable element.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        page.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                    }), DispatcherPriority.Input);
                }
            };
            vm.PropertyChanged += (s, e) =>
            {
                // The property name is matched as a string, so a rename in the view model would
                // silently stop popup navigation.
                if (e.PropertyName == "CurrentPopupPage")
                {
                    // Back entries are removed before every navigation so popup pages do not pile
                    // up in the frame's history; a null page clears Content instead of navigating.
                    clearPopupFrameJournal();
                    if (vm.CurrentPopupPage != null)
                        PopupFrame.Navigate(vm.CurrentPopupPage);
                    else
                        PopupFrame.Content = null;
                }
                else if (e.PropertyName == "IsPopupOpen" && !vm.IsPopupOpen)
                {
                    // When popup closes, set focus back to main page
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Focus returns to the first focusable element of this page, deferred so
                        // the popup has finished closing first.
                        this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                    }), DispatcherPriority.Input);
                }
            };

            // ── Saving overlay caption ────────────────────────────────────────
            // Saving overlay caption — flip every 2s, no auto-close
            string[] captions = mode == 2
                ? new[] { "Updating user...", "Securing credentials...", "Saving permissions...", "Applying changes...", "Almost there..." }
                : new[] { "Creating user...", "Securing credentials...", "Setting up permissions...", "Configuring profile...", "Almost there..." };

            _captionTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            _captionTimer.Tick += (s, e) =>
            {
                // With five captions, index 4 gives (4 + 1) % 5 = 0, so the rotation wraps back to
                // the first caption.
                _captionIndex = (_captionIndex + 1) % captions.Length;
                SavingCaption.Text = captions[_captionIndex];
            };

            // The tick handler captures the local array and the event handlers below use this
            // field; both refer to the same array.
            _captions = captions;

            // The first caption shows at once and the first tick replaces it with the second one
            // two seconds later.
            vm.StartSavingRequested  += () => { _captionIndex = 0; SavingCaption.Text = _captions[0]; _captionTimer.Start(); };
            // Restoring the first caption leaves the overlay ready for the next save.
            vm.CompleteSavingRequested += () => { _captionTimer.Stop(); SavingCaption.Text = _captions[0]; };
            // The timer is stopped so the next tick does not overwrite the caption sent by the
            // view model.
            vm.UpdateSavingCaption   += (caption) => { _captionTimer.Stop(); SavingCaption.Text = caption; };

            // Must follow view model creation because it binds vm.StateList, vm.ReadRightsList and
            // vm.ReportNotesList.
            initializeControls();
            this.PreviewKeyDown += Page_PreviewKeyDown;
            vm.RequestFocusUserName += () => FocusUserName();
            // Initial focus on load; later requests from the view model go through FocusUserName.
            this.Loaded += (s, e) => TxtUserName.Focus();
        }

        /// <summary>
        /// Closing requested by the view model goes back through the shared navigation service,
        /// while Escape closes this page type by ClosePage.
        /// </summary>
        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        private void TxtUserName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Checks the entered name against existing users each time the box loses focus.
            vm.ValidateUserNameExists();
        }

        private void FocusUserName()
        {
            // Input priority lets pending focus and layout work finish before focus moves.
            this.Dispatcher.BeginInvoke(new Action(() => TxtUserName.Focus()), System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Sets each custom box's BoxType and MaxChar. Boxes with BoxType 4 take their items from a
        /// view model list, and boxes with BoxType 5 get a CBrHelp1 browse helper. Each list box is
        /// linked to its input box and shown at startup.
        /// </summary>
        private void initializeControls()
        {
            // User Name
            TxtUserName.BoxType = 0;
            TxtUserName.MaxChar = 20;
            // User name, password and recheck share one filter that lets only printable ASCII be
            // typed.
            TxtUserName.PreviewTextInput += AsciiPrintableOnly_PreviewTextInput;


            // Password
            TxtPassword.BoxType = 0;
            TxtPassword.MaxChar = 20;
            TxtPassword.IsPassword = true;
            TxtPassword.PreviewTextInput += AsciiPrintableOnly_PreviewTextInput;

            // Recheck Password
            TxtRecheckPassword.BoxType = 0;
            TxtRecheckPassword.MaxChar = 20;
            TxtRecheckPassword.IsPassword = true;
            TxtRecheckPassword.PreviewTextInput += AsciiPrintableOnly_PreviewTextInput;

            // Hierarchy Level
            TxtHierarchyLevel.BoxType = 1;
            TxtHierarchyLevel.MaxChar = 1;

            // Department
            TxtDepartment.BoxType = 0;
            TxtDepartment.MaxChar = 5;
            TxtDepartment.PreviewTextInput += AlphanumericOnly_PreviewTextInput;

            // State
            LstState.Visibility = System.Windows.Visibility.Visible;
            LstState.Items.Clear();
            TxtState.BoxType = 4;
            TxtState.MaxChar = 40;
            TxtState.MaxElmt = 5;
            LstState.ItemsSource = vm.StateList;
            // The list box is linked only after its ItemsSource is set, so the box sees the view
            // model's state list.
            TxtState.UpdateListBox(LstState);
            TxtState.ShowListAtStartup = true;
            CBrHelp1 cbrHelpState = new CBrHelp1();
            cbrHelpState.RecType = 51;
            cbrHelpState.MaxElmt = 5;
            cbrHelpState.ShowAllMasters = false;

            // Group Name 1
            LstGrpName1.Visibility = System.Windows.Visibility.Visible;
            LstGrpName1.Items.Clear();
            TxtGrpName1.BoxType = 5;
            TxtGrpName1.MaxChar = 40;
            TxtGrpName1.MaxElmt = 5;

            TxtGrpName1.UpdateBrowse(cbrHelpState, false);
            TxtGrpName1.UpdateListBox(LstGrpName1);
            TxtGrpName1.ShowListAtStartup = true;

            // Branch For User
            CBrHelp1 cbrHelpBranch = new CBrHelp1();
            cbrHelpBranch.RecType = 59;
            cbrHelpBranch.MaxElmt = 5;


            LstBranchForUser.Visibility = System.Windows.Visibility.Visible;
            LstBranchForUser.Items.Clear();
            TxtBranchForUser.BoxType = 5;
            TxtBranchForUser.MaxChar = 20;
            // Unlike the other helpers, ShowAllMasters is not set on the branch helper, and the
            // box itself gets a master type constant.
            TxtBranchForUser.MasterType = MasterConstants.BRANCH_MAST;
            TxtBranchForUser.MaxElmt = 5;
            TxtBranchForUser.UpdateBrowse(cbrHelpBranch, false);
            TxtBranchForUser.UpdateListBox(LstBranchForUser);
            TxtBranchForUser.ShowListAtStartup = true;

            // Group Name 2
            CBrHelp1 cbrHelpGrp2 = new CBrHelp1();
            cbrHelpGrp2.RecType = 58;
            cbrHelpGrp2.MaxElmt = 5;
            cbrHelpGrp2.ShowAllMasters = false;

            LstGrpName2.Visibility = System.Windows.Visibility.Visible;
            LstGrpName2.Items.Clear();
            TxtGrpName2.BoxType = 5;
            TxtGrpName2.MaxChar = 40;
            TxtGrpName2.MaxElmt = 5;
            TxtGrpName2.UpdateBrowse(cbrHelpGrp2, false);
            TxtGrpName2.UpdateListBox(LstGrpName2);
            TxtGrpName2.ShowListAtStartup = true;

            // Executive
            CBrHelp1 cbrHelpExec = new CBrHelp1();
            cbrHelpExec.RecType = 33;
            cbrHelpExec.MaxElmt = 5;
            cbrHelpExec.ShowAllMasters = false;

            LstExecutive.Visibility = System.Windows.Visibility.Visible;
            LstExecutive.Items.Clear();
            TxtExecutive.BoxType = 5;
            TxtExecutive.MaxChar = 40;
            TxtExecutive.MaxElmt = 5;
            TxtExecutive.UpdateBrowse(cbrHelpExec, false);
            TxtExecutive.UpdateListBox(LstExecutive);
            TxtExecutive.ShowListAtStartup = true;

            // Read Rights
            LstReadRights.Visibility = System.Windows.Visibility.Visible;
            LstReadRights.Items.Clear();
            TxtReadRights.BoxType = 4;
            TxtReadRights.MaxChar = 40;
            TxtReadRights.MaxElmt = 5;
            LstReadRights.ItemsSource = vm.ReadRightsList;
            TxtReadRights.UpdateListBox(LstReadRights);
            TxtReadRights.ShowListAtStartup = true;

            // Report Notes
            LstReportNotes.Visibility = System.Windows.Visibility.Visible;
            LstReportNotes.Items.Clear();
            TxtReportNotes.BoxType = 4;
            TxtReportNotes.MaxChar = 40;
            // Report notes allow three elements where the other list boxes allow five.
            TxtReportNotes.MaxElmt = 3;
            LstReportNotes.ItemsSource = vm.ReportNotesList;
            TxtReportNotes.UpdateListBox(LstReportNotes);
            TxtReportNotes.ShowListAtStartup = true;

            // Price Category
            TxtPriceCategory.BoxType = 0;
            // Price category and Purc take a single letter, combining MaxChar 1 with the
            // letter-only filter.
            TxtPriceCategory.MaxChar = 1;
            TxtPriceCategory.PreviewTextInput += AlphabetOnly_PreviewTextInput;

            // Purc
            TxtPurc.BoxType = 0;
            TxtPurc.MaxChar = 1;
            TxtPurc.PreviewTextInput += AlphabetOnly_PreviewTextInput;
        }

        private void AlphanumericOnly_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Setting Handled blocks the input: "a7 " passes, while "-" or "é" is rejected.
            e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"^[a-zA-Z0-9 ]+$");
        }

        private void AsciiPrintableOnly_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // The range \x20 to \x7E runs from space to tilde, so accented letters and other
            // non-ASCII characters are refused.
            e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"^[\x20-\x7E]+$");
        }

        private void AlphabetOnly_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // The pattern has no quantifier, so exactly one letter per composition passes; a
            // multi-character composition such as "ab" is rejected as a whole.
            e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"^[a-zA-Z]$");
        }

        private void TxtState_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtState_LostFocus(object sender, RoutedEventArgs e) { }

        private void TxtGrpName1_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtGrpName1_LostFocus(object sender, RoutedEventArgs e) { }

        private void TxtBranchForUser_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtBranchForUser_LostFocus(object sender, RoutedEventArgs e) { }

        private void TxtGrpName2_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtGrpName2_LostFocus(object sender, RoutedEventArgs e) { }

        private void TxtExecutive_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtExecutive_LostFocus(object sender, RoutedEventArgs e) { }

        private void LstExecutive_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check skips the event raised when the selection is cleared; otherwise the
            // item's ToString fills the box and the popup closes.
            if (LstExecutive.SelectedItem != null)
            {
                TxtExecutive.Text = LstExecutive.SelectedItem.ToString();
                PopupExecutive.IsOpen = false;
            }
        }

        private void TxtReadRights_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtReadRights_LostFocus(object sender, RoutedEventArgs e) { }

        private void TglReadRights_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit false resets the rights; an
            // indeterminate state does nothing.
            if (TglReadRights.IsChecked == false)
            {
                // Reinitialize default rights when toggled to false
                var vm = this.DataContext as FrmUserProfileViewModel;
                // Here the view model is read from DataContext, and ?. skips the reset if
                // DataContext is not this view model type.
                vm?.initializeDefaultsForReadRights();
            }
        }

        private void TxtReportNotes_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtReportNotes_LostFocus(object sender, RoutedEventArgs e) { }

        private void LstReportNotes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstReportNotes.SelectedItem != null)
            {
                TxtReportNotes.Text = LstReportNotes.SelectedItem.ToString();
                PopupReportNotes.IsOpen = false;
            }
        }

        private void BtnBindUserWithHDD_Click(object sender, RoutedEventArgs e)
        {
            // These buttons forward to view model commands without checking CanExecute, and a null
            // command makes the click do nothing.
            vm.BindUserWithHDDConfigCommand?.Execute(null);
        }
        private void BtnPriceChange_Click(object sender, RoutedEventArgs e)
        {
            vm.PriceChangeConfigCommand?.Execute(null);

        }
        private void BtnPrintDocument_Click(object sender, RoutedEventArgs e)
        {
            vm.PrintDocumentConfigCommand?.Execute(null);

        }
        private void BtnDiscountChange_Click(object sender, RoutedEventArgs e)
        {
            vm.DiscountChangeConfigCommand?.Execute(null);

        }

        private void BtnLastTransInPurc_Click(object sender, RoutedEventArgs e)
        {
            vm.LastTransInPurcConfigCommand?.Execute(null);

        }
        private void BtnMarkupChange_Click(object sender, RoutedEventArgs e)
        {
            vm.MarkupChangeConfigCommand?.Execute(null);
        }
        private void BtnBackDateEntries_Click(object sender, RoutedEventArgs e)
        {
            vm.BackDateEntriesConfigCommand?.Execute(null);

        }

        private void BtnLastTransInSales_Click(object sender, RoutedEventArgs e)
        {
            vm.LastTransInSalesConfigCommand?.Execute(null);
        }

        private void BtnLoginSchedule_Click(object sender, RoutedEventArgs e)
        {
            vm.LoginScheduleConfigCommand?.Execute(null);
        }

        private void ClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // This and BtnClosePopup_Click close the popup the same way, through the view model.
            vm.ClosePopup();
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm.ClosePopup();
        }

        private void BtnPopupBack_Click(object sender, RoutedEventArgs e)
        {
            // Unlike tryExecutePopupSave, this looks up only SaveCommand by reflection; if it is
            // missing or cannot run, the popup stays as it is.
            if (PopupFrame.Content is Page page && page.DataContext != null)
            {
                var popupVm = page.DataContext;

                // Check if the popup VM has SaveCommand
                var saveCommandProp = popupVm.GetType().GetProperty("SaveCommand");
                if (saveCommandProp != null)
                {
                    var saveCommand = saveCommandProp.GetValue(popupVm) as ICommand;
                    if (saveCommand != null && saveCommand.CanExecute(null))
                    {
                        saveCommand.Execute(null);
                        return;
                    }
                }
            }
        }
        private void clearPopupFrameJournal()
        {
            try
            {
                // Removes back entries until none remain. The catch ignores any navigation error,
                // so a failed clear never blocks opening the next popup.
                while (PopupFrame.NavigationService != null && PopupFrame.NavigationService.CanGoBack)
                    PopupFrame.NavigationService.RemoveBackEntry();
            }
            catch { }
        }
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F8)
            {
                // F8 deletes only when no popup is open, and the key is marked handled either way.
                if (!vm.IsPopupOpen)
                {
                    if (vm.DeleteCommand?.CanExecute(null) == true)
                        vm.DeleteCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                // Try popup Save/Ok first if popup is open, then main Save
                if (vm.IsPopupOpen)
                    tryExecutePopupSave();
                else if (vm.SaveCommand?.CanExecute(null) == true)
                    vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape first closes an open popup; only with no popup does it ask before closing
                // the form.
                if (vm.IsPopupOpen)
                {
                    vm.ClosePopup();
                    e.Handled = true;
                    return;
                }

                if (PopupService.Instance.AskYesNo("Would you like to close the form?", "Confirm"))
                    Presentation.Services.NavigationService.Instance.ClosePage(typeof(FrmUserProfile));

                // Handled even when the user answers No, so Escape does not reach other controls.
                e.Handled = true;
            }
        }

        private void tryExecutePopupSave()
        {
            // Returns quietly when the frame holds no page or the page has no DataContext.
            if (!(PopupFrame.Content is Page p) || p.DataContext == null) return;
            var popupVm = p.DataContext;
            // Prefer Ok/Save command from the custom child view model
            var cmd = popupVm.GetType().GetProperty("OkCommand")?.GetValue(popupVm) as ICommand
                   ?? popupVm.GetType().GetProperty("SaveCommand")?.GetValue(popupVm) as ICommand;
            if (cmd != null && cmd.CanExecute(null))
                cmd.Execute(null);
        }

    }
}
