/*
 * Runs a four-step, keyboard-first filter form with ITC status, an optional return period, GSTR-2B
 * status and GSTR-2B period. Each step is a QuaraNex dropdown paired with a ListBox shown in a
 * Popup. The page holds no filter values of its own: it sets text or list selections, then reads
 * the chosen values back from the view model, for example SelectGSTR2BStatus, to decide the next
 * step. A step can end by EntryDone, by Enter routed through handleEnterKey, or by a mouse pick,
 * and all three routes lead to the same navigate-or-save decisions. Leaving after a save happens
 * only through saveAndClose, which calls SaveRec and then goBack.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmGSTR2InvoiceTagging : Page
    {
        /// <summary>
        /// Created once in the constructor and shared by every handler; SetData, GetData and Saved
        /// simply forward to it.
        /// </summary>
        private FrmGSTR2InvoiceTaggingViewModel viewModel;
        /// <summary>
        /// Remembers which window received the PreviewKeyDown handler, so Unloaded detaches from
        /// that same window rather than looking the window up again.
        /// </summary>
        private Window hookedWindow;

        /// <summary>
        /// When a host subscribes, closing and a successful save raise this event instead of using
        /// page navigation.
        /// </summary>
        public event EventHandler RequestClose;
        // SetPopupMode hides the embedded nav bar + sets page bg transparent.
        public void SetPopupMode()
        {
            TopBarContainer.Visibility = Visibility.Collapsed;
            BrdPopupHeader.Visibility = Visibility.Visible;
            RootGrid.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // Removes the height limit on the container so the whole form can show while it is
            // centred as a popup.
            GrdPopupContainer.MaxHeight = double.PositiveInfinity;
            Background = System.Windows.Media.Brushes.Transparent;
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // A subscribed host decides how to close; without one the page falls back to
            // navigation.
            if (RequestClose != null) { RequestClose(this, EventArgs.Empty); return; }
            goBack();
        }

        public FrmGSTR2InvoiceTagging()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            // The popup cards get their own theme attachment because Popup content does not sit in
            // the page's visual tree.
            ThemeManager.Attach(PopupSelectITCStatusCard);
            ThemeManager.Attach(PopupSelectReturnPeriodCard);
            ThemeManager.Attach(PopupSelectGSTR2BStatusCard);
            ThemeManager.Attach(PopupSelectGSTR2BPeriodCard);
            viewModel = new FrmGSTR2InvoiceTaggingViewModel();
            this.DataContext = viewModel;

            // The key handler is attached at window level so Escape, F2 and Enter still arrive
            // while focus is inside a popup list.
            this.Loaded += (s, ev) =>
            {
                var win = Window.GetWindow(this);
                if (win != null) { win.PreviewKeyDown += Page_PreviewKeyDown; hookedWindow = win; }
            };

            this.Unloaded += (s, ev) =>
            {
                // Detaching here keeps the window from calling into a page that has left; the next
                // Loaded attaches it again.
                if (hookedWindow != null) hookedWindow.PreviewKeyDown -= Page_PreviewKeyDown;
                hookedWindow = null;
            };

            // This must run after the view model exists, because it binds the four lists to the
            // view model's collections.
            InitializeControls();
        }

        public void SetData(List<object> iCol)
        {
            viewModel.SetData(iCol);
        }

        public List<string> GetData()
        {
            return viewModel.GetData();
        }

        public bool Saved { get { return viewModel.Saved; } }

        private void InitializeControls()
        {
            // All four dropdowns get the same setup: dropdown mode, a 50-character limit, their
            // list from the view model, and the list shown as soon as the box opens.
            TxtSelectITCStatus.BoxType = QuaraNex.QuaraNexType.dropdown;
            TxtSelectITCStatus.MaxChar = 50;
            LstSelectITCStatus.ItemsSource = viewModel.SelectITCStatusList;
            TxtSelectITCStatus.UpdateListBox(LstSelectITCStatus);
            TxtSelectITCStatus.ShowListAtStartup = true;

            TxtSelectReturnPeriod.BoxType = QuaraNex.QuaraNexType.dropdown;
            TxtSelectReturnPeriod.MaxChar = 50;
            LstSelectReturnPeriod.ItemsSource = viewModel.SelectReturnPeriodList;
            TxtSelectReturnPeriod.UpdateListBox(LstSelectReturnPeriod);
            TxtSelectReturnPeriod.ShowListAtStartup = true;

            TxtSelectGSTR2BStatus.BoxType = QuaraNex.QuaraNexType.dropdown;
            TxtSelectGSTR2BStatus.MaxChar = 50;
            LstSelectGSTR2BStatus.ItemsSource = viewModel.SelectGSTR2BStatusList;
            TxtSelectGSTR2BStatus.UpdateListBox(LstSelectGSTR2BStatus);
            TxtSelectGSTR2BStatus.ShowListAtStartup = true;

            TxtSelectGSTR2BPeriod.BoxType = QuaraNex.QuaraNexType.dropdown;
            TxtSelectGSTR2BPeriod.MaxChar = 50;
            LstSelectGSTR2BPeriod.ItemsSource = viewModel.SelectGSTR2BPeriodList;
            TxtSelectGSTR2BPeriod.UpdateListBox(LstSelectGSTR2BPeriod);
            TxtSelectGSTR2BPeriod.ShowListAtStartup = true;

            // The EntryDone handlers form the forward chain ITC status, then return period (only
            // when IsReturnPeriodVisible), then GSTR-2B status, then GSTR-2B period.
            TxtSelectITCStatus.EntryDone += (s, e) =>
            {
                if (viewModel.IsReturnPeriodVisible)
                    this.focusQuaraNex(TxtSelectReturnPeriod);
                else
                    this.focusQuaraNex(TxtSelectGSTR2BStatus);
            };

            TxtSelectReturnPeriod.EntryDone += (s, e) => this.navigateFromReturnPeriod();

            TxtSelectGSTR2BStatus.EntryDone += (s, e) =>
            {
                int iStatus = viewModel.getGSTR2BStatusStr2Int(viewModel.SelectGSTR2BStatus);
                // Status codes 0 and 2 (All and NA in the inline notes) need no 2B period, so the
                // form saves at once; any other code moves on to the period field.
                if (iStatus == 0 /*fFilter_GSTR2BStatus_All*/ || iStatus == 2 /*fFilter_GSTR2BStatus_NA*/)
                {
                    this.saveAndClose();
                }
                else
                {
                    this.focusQuaraNex(TxtSelectGSTR2BPeriod);
                }
            };

            TxtSelectGSTR2BPeriod.EntryDone += (s, e) => this.saveFromGSTR2BPeriod();

            // Initial focus goes through the deferred focusQuaraNex, so it lands after the first
            // layout pass.
            this.Loaded += (s, e) =>
            {
                // This Loaded handler is added after the constructor's, so it runs once the window
                // key hook is in place.
                this.focusQuaraNex(TxtSelectITCStatus);
            };
        }

        private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Delegate to the window-level handler so listbox keys are handled
            Page_PreviewKeyDown(sender, e);
        }

        /// <summary>
        /// Escape leaves without saving. F2 saves only with no modifier held, so Ctrl+F2 and
        /// similar pass through. Return is handled only while a popup list has focus; Enter in a
        /// text box is left unhandled here.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                goBack();
                e.Handled = true;
            }
            else if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                saveAndClose();
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                // Focus may be on a ListBox inside a Popup (separate visual tree)
                if (LstSelectITCStatus.IsKeyboardFocusWithin ||
                    LstSelectReturnPeriod.IsKeyboardFocusWithin ||
                    LstSelectGSTR2BStatus.IsKeyboardFocusWithin ||
                    LstSelectGSTR2BPeriod.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                    // Handled is set first so the list does not also act on the same Enter press.
                    handleEnterKey();
                }
            }
        }

        /// <summary>
        /// Returns at once; the focus move to the first focusable element inside the target runs
        /// later on the dispatcher at Input priority.
        /// </summary>
        private void focusQuaraNex(QuaraNex target)
        {
            // Deferred to let popup visibility changes propagate first
            System.Windows.Threading.DispatcherPriority priority = System.Windows.Threading.DispatcherPriority.Input;
            Action action = () =>
            {
                target.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };
            this.Dispatcher.BeginInvoke(priority, action);
        }

        private void pickListItem(QuaraNex txt, ListBox lst, System.Windows.Controls.Primitives.Popup popup)
        {
            // The list item is copied only when the popup is open and something is selected;
            // header items beginning with "<" are never copied. The popup is closed in every case.
            if (popup.IsOpen && lst.SelectedItem != null)
            {
                string val = lst.SelectedItem.ToString();
                if (!val.StartsWith("<"))
                    txt.Text = val;
            }
            popup.IsOpen = false;
        }

        /// <summary>
        /// Finds the field that owns focus (its box or its list), commits the list pick, and then
        /// takes the same next step as that field's EntryDone.
        /// </summary>
        private void handleEnterKey()
        {
            if (TxtSelectITCStatus.IsKeyboardFocusWithin || LstSelectITCStatus.IsKeyboardFocusWithin)
            {
                pickListItem(TxtSelectITCStatus, LstSelectITCStatus, PopupSelectITCStatus);
                if (viewModel.IsReturnPeriodVisible)
                    this.focusQuaraNex(TxtSelectReturnPeriod);
                else
                    this.focusQuaraNex(TxtSelectGSTR2BStatus);
            }
            else if (TxtSelectReturnPeriod.IsKeyboardFocusWithin || LstSelectReturnPeriod.IsKeyboardFocusWithin)
            {
                pickListItem(TxtSelectReturnPeriod, LstSelectReturnPeriod, PopupSelectReturnPeriod);
                this.navigateFromReturnPeriod();
            }
            else if (TxtSelectGSTR2BStatus.IsKeyboardFocusWithin || LstSelectGSTR2BStatus.IsKeyboardFocusWithin)
            {
                pickListItem(TxtSelectGSTR2BStatus, LstSelectGSTR2BStatus, PopupSelectGSTR2BStatus);
                int iStatus = viewModel.getGSTR2BStatusStr2Int(viewModel.SelectGSTR2BStatus);
                if (iStatus == 0 /*fFilter_GSTR2BStatus_All*/ || iStatus == 2 /*fFilter_GSTR2BStatus_NA*/)
                    this.saveAndClose();
                else
                    this.focusQuaraNex(TxtSelectGSTR2BPeriod);
            }
            else if (TxtSelectGSTR2BPeriod.IsKeyboardFocusWithin || LstSelectGSTR2BPeriod.IsKeyboardFocusWithin)
            {
                pickListItem(TxtSelectGSTR2BPeriod, LstSelectGSTR2BPeriod, PopupSelectGSTR2BPeriod);
                // An invalid 2B period is cleared and focus stays on that field, so nothing is
                // saved.
                if (!viewModel.isValidMonthSelection(viewModel.SelectGSTR2BPeriod))
                {
                    viewModel.SelectGSTR2BPeriod = "";
                    TxtSelectGSTR2BPeriod.Focus();
                    return;
                }
                this.saveAndClose();
            }
            else
            {
                // Enter with focus outside all four fields restarts at the first one.
                TxtSelectITCStatus.Focus();
            }
        }

        private void saveAndClose()
        {
            // On a false result the page stays open, with focus left where it was.
            bool ok = viewModel.SaveRec();
            if (ok)
                this.goBack();
        }

        private void goBack()
        {
            // With no host subscribed and no back history, nothing happens and the page stays.
            if (RequestClose != null) { RequestClose(this, EventArgs.Empty); return; }
            if (this.NavigationService != null && this.NavigationService.CanGoBack)
                this.NavigationService.GoBack();
        }

        // Sync the list selection to the current text value (find & select matching item)
        private void syncListSelection(QuaraNex txt, ListBox lst)
        {
            // Empty or whitespace text leaves the current selection unchanged; otherwise the first
            // item whose ToString equals the trimmed text exactly is selected and scrolled into
            // view.
            string curText = (txt.Text ?? "").Trim();
            if (string.IsNullOrEmpty(curText)) return;
            for (int j = 0; j < lst.Items.Count; j++)
            {
                if (lst.Items[j].ToString() == curText)
                {
                    lst.SelectedIndex = j;
                    lst.ScrollIntoView(lst.Items[j]);
                    return;
                }
            }
        }

        // Skip over "<...>" header items in list; lastValidIndex tracks previous valid selection
        private void skipFYHeaderInList(ListBox lst, ref int lastValidIndex)
        {
            // Runs from SelectionChanged. Setting SelectedIndex below raises SelectionChanged
            // again, and that call ends at once because the new item is not a header.
            int idx = lst.SelectedIndex;
            if (idx < 0 || idx >= lst.Items.Count) return;

            string val = lst.Items[idx].ToString();
            if (!val.StartsWith("<"))
            {
                lastValidIndex = idx;
                return;
            }

            // Direction follows the user's movement. Example with headers at 0 and 3:
            // lastValidIndex 2 and a move to 3 gives +1, which lands on 4; lastValidIndex 4 and a
            // move to 3 gives -1, which lands on 2; with lastValidIndex -1 and a move to 0 the
            // search goes down to 1.
            int direction = (lastValidIndex < 0 || idx > lastValidIndex) ? 1 : -1;
            int target = idx + direction;

            while (target >= 0 && target < lst.Items.Count)
            {
                string tv = lst.Items[target].ToString();
                if (!tv.StartsWith("<"))
                {
                    lst.SelectedIndex = target;
                    lst.ScrollIntoView(lst.Items[target]);
                    lastValidIndex = target;
                    return;
                }
                target += direction;
            }

            // Fallback: stay at last valid
            if (lastValidIndex >= 0 && lastValidIndex < lst.Items.Count)
            {
                // When no item in that direction is selectable (a header at the list's end), the
                // selection returns to the last valid item. If there is none, the header stays
                // selected.
                lst.SelectedIndex = lastValidIndex;
                lst.ScrollIntoView(lst.Items[lastValidIndex]);
            }
        }

        // ===== ITC STATUS dropdown events =====
        private void TxtSelectITCStatus_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSelectITCStatus.IsOpen = true;
            syncListSelection(TxtSelectITCStatus, LstSelectITCStatus);
        }

        private void TxtSelectITCStatus_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check is deferred to Background priority so that focus has settled; if it moved
            // into the popup's list, the popup stays open.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
            {
                if (!LstSelectITCStatus.IsKeyboardFocusWithin)
                    PopupSelectITCStatus.IsOpen = false;
            }));
        }

        private void LstSelectITCStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No text update here — pick updates on PreviewMouseLeftButtonUp / Enter key via handleEnterKey()
        }

        private void LstSelectITCStatus_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (LstSelectITCStatus.SelectedItem != null && PopupSelectITCStatus.IsOpen)
            {
                // This list is copied without the "<" header test used for the period lists.
                TxtSelectITCStatus.Text = LstSelectITCStatus.SelectedItem.ToString();
                PopupSelectITCStatus.IsOpen = false;
                this.navigateFromITCStatus();
            }
        }

        private void navigateFromITCStatus()
        {
            if (viewModel.IsReturnPeriodVisible)
                this.focusQuaraNex(TxtSelectReturnPeriod);
            else
                this.focusQuaraNex(TxtSelectGSTR2BStatus);
        }



        // ===== RETURN PERIOD dropdown events =====
        private void TxtSelectReturnPeriod_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSelectReturnPeriod.IsOpen = true;
            syncListSelection(TxtSelectReturnPeriod, LstSelectReturnPeriod);
        }

        private void TxtSelectReturnPeriod_LostFocus(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
            {
                if (!LstSelectReturnPeriod.IsKeyboardFocusWithin)
                    PopupSelectReturnPeriod.IsOpen = false;
            }));
        }

        private void LstSelectReturnPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No text update here — pick updates on PreviewMouseLeftButtonUp / Enter key via handleEnterKey()
            skipFYHeaderInList(LstSelectReturnPeriod, ref _lastReturnPeriodIndex);
        }
        /// <summary>
        /// Starts at -1, meaning no valid item has been seen yet, so the first header skip searches
        /// downward.
        /// </summary>
        int _lastReturnPeriodIndex = -1;

        private void LstSelectReturnPeriod_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (LstSelectReturnPeriod.SelectedItem != null && PopupSelectReturnPeriod.IsOpen)
            {
                string val = LstSelectReturnPeriod.SelectedItem.ToString();
                // A click on a header does nothing and the popup stays open.
                if (!val.StartsWith("<"))
                {
                    TxtSelectReturnPeriod.Text = val;
                    PopupSelectReturnPeriod.IsOpen = false;
                    this.navigateFromReturnPeriod();
                }
            }
        }

        private void navigateFromReturnPeriod()
        {
            // The view model may put a yes/no question to the user through PopupService. A false
            // result keeps focus on the return period.
            if (!viewModel.validateMonthEntry(viewModel.SelectReturnPeriod, PopupService.Instance.AskYesNo))
            {
                this.focusQuaraNex(TxtSelectReturnPeriod);
                return;
            }
            this.focusQuaraNex(TxtSelectGSTR2BStatus);
        }



        // ===== GSTR-2B STATUS dropdown events =====
        private void TxtSelectGSTR2BStatus_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSelectGSTR2BStatus.IsOpen = true;
            syncListSelection(TxtSelectGSTR2BStatus, LstSelectGSTR2BStatus);
        }

        private void TxtSelectGSTR2BStatus_LostFocus(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
            {
                if (!LstSelectGSTR2BStatus.IsKeyboardFocusWithin)
                    PopupSelectGSTR2BStatus.IsOpen = false;
            }));
        }

        private void LstSelectGSTR2BStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No text update here — pick updates on PreviewMouseLeftButtonUp / Enter key via handleEnterKey()
        }

        private void LstSelectGSTR2BStatus_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (LstSelectGSTR2BStatus.SelectedItem != null && PopupSelectGSTR2BStatus.IsOpen)
            {
                TxtSelectGSTR2BStatus.Text = LstSelectGSTR2BStatus.SelectedItem.ToString();
                PopupSelectGSTR2BStatus.IsOpen = false;
                this.navigateFromGSTR2BStatus();
            }
        }

        /// <summary>
        /// Does the same status test as the EntryDone and Enter paths, so a mouse pick follows the
        /// same save-or-continue rule.
        /// </summary>
        private void navigateFromGSTR2BStatus()
        {
            int iStatus = viewModel.getGSTR2BStatusStr2Int(viewModel.SelectGSTR2BStatus);
            if (iStatus == 0 /*fFilter_GSTR2BStatus_All*/ || iStatus == 2 /*fFilter_GSTR2BStatus_NA*/)
                this.saveAndClose();
            else
                this.focusQuaraNex(TxtSelectGSTR2BPeriod);
        }



        // ===== GSTR-2B PERIOD dropdown events =====
        private void TxtSelectGSTR2BPeriod_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSelectGSTR2BPeriod.IsOpen = true;
            syncListSelection(TxtSelectGSTR2BPeriod, LstSelectGSTR2BPeriod);
        }

        private void TxtSelectGSTR2BPeriod_LostFocus(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
            {
                if (!LstSelectGSTR2BPeriod.IsKeyboardFocusWithin)
                    PopupSelectGSTR2BPeriod.IsOpen = false;
            }));
        }

        private void LstSelectGSTR2BPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No text update here — pick updates on PreviewMouseLeftButtonUp / Enter key via handleEnterKey()
            skipFYHeaderInList(LstSelectGSTR2BPeriod, ref _lastGSTR2BPeriodIndex);
        }
        /// <summary>
        /// Tracks the 2B period list the same way _lastReturnPeriodIndex tracks the return period
        /// list.
        /// </summary>
        int _lastGSTR2BPeriodIndex = -1;

        private void LstSelectGSTR2BPeriod_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (LstSelectGSTR2BPeriod.SelectedItem != null && PopupSelectGSTR2BPeriod.IsOpen)
            {
                string val = LstSelectGSTR2BPeriod.SelectedItem.ToString();
                if (!val.StartsWith("<"))
                {
                    TxtSelectGSTR2BPeriod.Text = val;
                    PopupSelectGSTR2BPeriod.IsOpen = false;
                    // Picking a valid period by mouse saves at once.
                    this.saveFromGSTR2BPeriod();
                }
            }
        }

        private void saveFromGSTR2BPeriod()
        {
            // Shared by EntryDone and mouse picks. An invalid period is cleared and refocused
            // through the deferred focus call, which differs from the direct Focus used on the
            // Enter path.
            if (!viewModel.isValidMonthSelection(viewModel.SelectGSTR2BPeriod))
            {
                viewModel.SelectGSTR2BPeriod = "";
                this.focusQuaraNex(TxtSelectGSTR2BPeriod);
                return;
            }
            this.saveAndClose();
        }


    }
}
