/*
 * Runs the salesman master page. The constructor checks create or view rights according to mode,
 * then builds a SalesmanViewModel, sets it as DataContext and subscribes to its focus,
 * property-change and close events. It also configures the entry boxes and their lookup lists, and
 * attaches validation handlers. The name and alias validators share _isShowingValidation and
 * _validatingControl, so while one control's failure is being shown, validation from other
 * controls passes; the popup-close handler clears that state after a dispatcher delay.
 * IsNavigationBypass lets Escape and clicks on the window chrome skip validation. The address
 * handlers hold the address to four lines of 40 characters, and PageUp/PageDown step between
 * records.
 */
using Presentation.ViewModels;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class CreateSalesman : Page
    {
        /// <summary>
        /// Stays null when the rights check fails and the constructor returns early. The validation
        /// handlers test for null; InitializeControls does not, and it is only called after the
        /// assignment.
        /// </summary>
        private SalesmanViewModel vm;

        /// <summary>
        /// Set when name or alias validation fails. While it is set, validation raised by any other
        /// control is reported as valid, so focus cannot hop away and raise a second popup.
        /// </summary>
        private bool _isShowingValidation = false;
        /// <summary>
        /// The control whose failed validation set the flag. Its own next validation clears the
        /// flag and runs the check again.
        /// </summary>
        private object _validatingControl;

        /// <summary>
        /// Mode 1 needs create rights and mode 2 needs view rights; any other mode skips both
        /// checks. Both mode and name are passed on to the view model.
        /// </summary>
        public CreateSalesman(int mode, string name = "")
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            if (mode == 1 && !Domain.Users.Policies.MasterPolicy.canCreate(19)())
            {
                Presentation.Services.PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to create this master.");
                // Going back is queued at Background priority because the page is still being
                // constructed. The null-conditional covers the case where the page has no
                // navigation host.
                Dispatcher.BeginInvoke(new Action(() => { NavigationService?.GoBack(); }), System.Windows.Threading.DispatcherPriority.Background);
                // Returning here leaves vm null and wires no handlers or controls.
                return;
            }
            if (mode == 2 && !Domain.Users.Policies.MasterPolicy.canView(19)())
            {
                Presentation.Services.PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to view this master.");
                Dispatcher.BeginInvoke(new Action(() => { NavigationService?.GoBack(); }), System.Windows.Threading.DispatcherPriority.Background);
                return;
            }
            vm = new SalesmanViewModel(mode, name);

            DataContext = vm;

            // Closing goes through the application's NavigationService singleton, not the page's
            // own NavigationService property.
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // Focus assignment
            vm.FocusRequested += Vm_FocusRequested;

            // Keeps txtValue.MaxDecimal in step whenever the view model changes
            // CommissionValueMaxDecimal after start-up.
            vm.PropertyChanged += Vm_PropertyChanged;
            // Must run after vm is assigned, because it reads the view model's lists and
            // CommissionValueMaxDecimal.
            InitializeControls();

            txtName.ValidateEntry += txtName_ValidateEntry;
            txtAlias.ValidateEntry += txtAlias_ValidateEntry;
            txtMobile.ValidateEntry += txtMobile_ValidateEntry;
            // PopupService is a shared instance, so this subscription is removed in Unloaded.
            // Otherwise the service would keep calling into a page that has been left.
            Presentation.Services.PopupService.Instance.PopupCloseRequested += OnValidationPopupClosed;
            Loaded += Page_Loaded;

            this.PreviewKeyDown += Page_PreviewKeyDown;

            this.Unloaded += (s, e) =>
            {
                // Set first so that focus changes while the page unloads do not trigger view-model
                // validation.
                vm.SuppressValidation = true;
                Presentation.Services.PopupService.Instance.PopupCloseRequested -= OnValidationPopupClosed;
            };
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            txtName.Focus();
        }

        private void Page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Makes IsNavigationBypass return true, so validators that fire as focus leaves
                // during the back navigation accept their input.
                _isClosing = true;
                Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }

        private void Vm_FocusRequested(object sender, string propertyName)
        {
            // Focus is deferred through the dispatcher so it runs after the current event
            // finishes. Only Name and Alias are handled; any other property name does nothing.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (propertyName)
                {
                    case nameof(vm.Name):
                        txtName.Focus();
                        break;
                    case nameof(vm.Alias):
                        txtAlias.Focus();
                        break;
                }
            }));
        }

        private void Vm_PropertyChanged(
        object sender,
        System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName ==
                nameof(SalesmanViewModel.CommissionValueMaxDecimal))
            {
                txtValue.MaxDecimal =
                    vm.CommissionValueMaxDecimal;
            }
        }
        /// <summary>
        /// Sets each box's type and length limits, then links three account boxes to one shared
        /// CBrHelp1 lookup and three mode boxes to view-model lists.
        /// </summary>
        private void InitializeControls()
        {
            //  Text Boxes
            txtName.BoxType = 0;
            txtName.MaxChar = 40;

            txtAlias.BoxType = 0;
            txtAlias.MaxChar = 40;

            txtCommissionMode.BoxType = 4;

            txtValue.BoxType = 1;
            txtCommissionDebitModeInSale.BoxType = 4;
            txtCommissionDebitModeInPurchase.BoxType = 4;


            txtPrintName.BoxType = 0;
            txtPrintName.MaxChar = 40;

            txtTelNo.BoxType = 0;
            txtTelNo.MaxChar = 40;

            txtMobile.BoxType = 0;
            txtMobile.MaxChar = 80;

            txtWhatsApp.BoxType = 0;
            txtWhatsApp.MaxChar = 80;

            txtEmail.BoxType = 0;
            txtEmail.MaxChar = 80;
            txtEmail.MakeTextAllSmall = true;

            txtCreditAcc.BoxType = 5;

            txtDebitAccSale.BoxType = 5;
            txtDebitAccPurchase.BoxType = 5;

            txtValue.MaxDecimal = vm.CommissionValueMaxDecimal;

            // list box of account
            CBrHelp1 brAccHead = new CBrHelp1();
            // This one lookup configuration is handed to all three account boxes through
            // UpdateBrowse.
            brAccHead.MaxElmt = 5;
            brAccHead.ShowAllMasters = false;
            brAccHead.RecType = 107;

            // Credit A/C
            txtCreditAcc.MasterType = MasterConstants.ACC_MAST;
            lstCreditAcc.Visibility = System.Windows.Visibility.Visible;
            txtCreditAcc.BoxType = 5;
            txtCreditAcc.MaxChar = 40;
            txtCreditAcc.MaxElmt = 5;

            txtCreditAcc.UpdateBrowse(brAccHead, false);
            txtCreditAcc.UpdateListBox(lstCreditAcc);
            txtCreditAcc.ShowListAtStartup = true;

            // Debit A/C (Sale)
            txtDebitAccSale.MasterType = MasterConstants.ACC_MAST;
            lstDebitAccSale.Visibility = System.Windows.Visibility.Visible;
            txtDebitAccSale.BoxType = 5;
            txtDebitAccSale.MaxChar = 40;
            txtDebitAccSale.MaxElmt = 2;
            txtDebitAccSale.ShowListAtStartup = true;

            txtDebitAccSale.UpdateBrowse(brAccHead, false);
            txtDebitAccSale.UpdateListBox(lstDebitAccSale);

            // Debit A/C (Purchase)
            txtDebitAccPurchase.MasterType = MasterConstants.ACC_MAST;
            lstDebitAccPurchase.Visibility = System.Windows.Visibility.Visible;
            txtDebitAccPurchase.BoxType = 5;
            txtDebitAccPurchase.MaxChar = 40;
            txtDebitAccPurchase.MaxElmt = 2;
            txtDebitAccPurchase.ShowListAtStartup = true;

            txtDebitAccPurchase.UpdateBrowse(brAccHead, false);
            txtDebitAccPurchase.UpdateListBox(lstDebitAccPurchase);

            // Only the local reference is cleared; the boxes keep what UpdateBrowse gave them.
            brAccHead = null;

            // Debit Mode in Sale
            lstCommissionDebitModeSale.Visibility = System.Windows.Visibility.Visible;
            // WPF throws if ItemsSource is set while Items still holds entries, so the list is
            // emptied first.
            lstCommissionDebitModeSale.Items.Clear();

            txtCommissionDebitModeInSale.BoxType = 4;
            txtCommissionDebitModeInSale.MaxChar = 40;
            txtCommissionDebitModeInSale.MaxElmt = 3;

           
            lstCommissionDebitModeSale.ItemsSource =
                vm.CommissionDebitModeSaleList;
            txtCommissionDebitModeInSale.UpdateListBox(lstCommissionDebitModeSale);
            txtCommissionDebitModeInSale.ShowListAtStartup = true;

           
            lstCommissionDebitModePurc.Visibility =
                System.Windows.Visibility.Visible;

            lstCommissionDebitModePurc.Items.Clear();

            txtCommissionDebitModeInPurchase.BoxType = 4;
            txtCommissionDebitModeInPurchase.MaxChar = 40;
            txtCommissionDebitModeInPurchase.MaxElmt = 3;

            
            lstCommissionDebitModePurc.ItemsSource =
                vm.CommissionDebitModePurcList;

            txtCommissionDebitModeInPurchase
                .UpdateListBox(lstCommissionDebitModePurc);

            txtCommissionDebitModeInPurchase.ShowListAtStartup = true;

           
            lstCommissionMode.Visibility =
                System.Windows.Visibility.Visible;

            lstCommissionMode.Items.Clear();

            txtCommissionMode.BoxType = 4;
            txtCommissionMode.MaxChar = 50;
            txtCommissionMode.MaxElmt = 10;

            lstCommissionMode.ItemsSource =
                vm.CommissionModeList;

            txtCommissionMode
                .UpdateListBox(lstCommissionMode);

            txtCommissionMode.ShowListAtStartup = true;
        }

        // =========================
        // Focus Handling
        // =========================
        private void txtCommissionDebitModeInSale_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void txtCommissionDebitModeInSale_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void txtCommissionDebitModeInPurchase_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void txtCommissionDebitModeInPurchase_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void txtCommissionMode_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void txtCommissionMode_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void txtCreditAcc_GotFocus(object sender, System.Windows.RoutedEventArgs e) { }

        private void txtCreditAcc_LostFocus(object sender, System.Windows.RoutedEventArgs e) { }

        private void txtDebitAccSale_GotFocus(object sender, System.Windows.RoutedEventArgs e) { }

        private void txtDebitAccSale_LostFocus(object sender, System.Windows.RoutedEventArgs e) { }

        private void txtDebitAccPurchase_GotFocus(object sender, System.Windows.RoutedEventArgs e) { }

        private void txtDebitAccPurchase_LostFocus(object sender, System.Windows.RoutedEventArgs e) { }

        /// <summary>
        /// Returns true at once during navigation bypass. Otherwise it asks the view model to
        /// validate the name and, on failure, records this box as the control showing validation.
        /// </summary>
        private void txtName_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            if (IsNavigationBypass()) { e.IsValid = true; return; }
            // Example: the name fails, so the flag is set with _validatingControl set to txtName.
            // If txtAlias then validates, it passes without checking; the next txtName validation
            // clears the flag and checks again.
            if (_isShowingValidation) { if (sender == _validatingControl) { _isShowingValidation = false; _validatingControl = null; } else { e.IsValid = true; return; } }
            if (vm != null) { e.IsValid = vm.validateAccName(); if (!e.IsValid) { _isShowingValidation = true; _validatingControl = sender; } }
        }

        private void txtAlias_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            if (IsNavigationBypass()) { e.IsValid = true; return; }
            if (_isShowingValidation) { if (sender == _validatingControl) { _isShowingValidation = false; _validatingControl = null; } else { e.IsValid = true; return; } }
            // Same flow as the name handler, using validateAlias.
            if (vm != null) { e.IsValid = vm.validateAlias(); if (!e.IsValid) { _isShowingValidation = true; _validatingControl = sender; } }
        }

        /// <summary>
        /// Never rejects input. It only fills WhatsApp from Mobile when Mobile has text and
        /// WhatsApp is blank.
        /// </summary>
        private void txtMobile_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            e.IsValid = true;
            if (vm == null) return;
            if (!Presentation.Helpers.CommonFunctions.BlankStr(vm.Mobile) &&
                Presentation.Helpers.CommonFunctions.BlankStr(vm.WhatsApp))
            {
                string m = vm.Mobile.Trim();
                // Keeps at most the first 10 characters of the trimmed mobile number. For example,
                // "12345678901" gives "1234567890" and WhatsApp becomes "911234567890"; a shorter
                // number is used whole.
                string first10 = m.Length > 10 ? m.Substring(0, 10) : m;
                vm.WhatsApp = "91" + first10;
            }
        }

        private void OnValidationPopupClosed(object sender, EventArgs e)
        {
            // Delay reset so Key.Enter from same keystroke doesn't trigger revalidation
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Both fields are cleared whichever control raised the popup.
                _isShowingValidation = false;
                _validatingControl = null;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Set only by the Escape handler and never reset; the page is left right after it is set.
        /// </summary>
        private bool _isClosing = false;

        private bool IsNavigationBypass()
        {
            if (_isClosing) return true;
            // When the left button is down, this walks up the visual tree from the element under
            // the mouse. A hit on the top bar, side bar, menu or window buttons counts as
            // navigation, so validation does not block that click.
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                System.Windows.DependencyObject hit = System.Windows.Input.Mouse.DirectlyOver as System.Windows.DependencyObject;
                while (hit != null)
                {
                    if (hit is Presentation.Controls.TopBarMenuMaster || hit is TopBar || hit is SideBar || hit is Presentation.Controls.WindowControlButtons)
                        return true;
                    hit = System.Windows.Media.VisualTreeHelper.GetParent(hit);
                }
            }
            return false;
        }

        /// <summary>
        /// Treats the address box as at most four lines. Enter inserts a line break, Backspace at a
        /// line start reflows a word upward, and typing past 40 characters wraps the line.
        /// </summary>
        private void txtAddress_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var box = sender as System.Windows.Controls.TextBox;
            if (box == null) return;

            // Enter = newline, but move to next field when 4 lines reached
            if (e.Key == Key.Return)
            {
                // Lines are counted by splitting on every line-break form, so mixed line endings
                // count the same way.
                string[] existingLines = box.Text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                if (existingLines.Length < 4)
                {
                    int ei = box.CaretIndex;
                    box.Text = box.Text.Insert(ei, Environment.NewLine);
                    // The caret is placed just after the inserted line break, because replacing
                    // Text resets the caret.
                    box.CaretIndex = ei + Environment.NewLine.Length;
                }
                else
                {
                    // Enter on a four-line address moves on to the telephone box instead of adding
                    // a fifth line.
                    txtTelNo.Focus();
                }
                e.Handled = true;
                return;
            }

            // When backspace is pressed at the start of a line, pull its first word
            // up to the previous line — but only if the merged line fits 40 chars
            if (e.Key == Key.Back && box.SelectedText.Length == 0)
            {
                int caretPos = box.CaretIndex;
                int curLine = box.GetLineIndexFromCharacterIndex(caretPos);
                int lineStart = box.GetCharacterIndexFromLineIndex(curLine);

                // Example: the lines are "12 Main" and "Road East", with the caret at the start of
                // the second line. "Road" is pulled up, giving "12 Main Road" (12 characters,
                // within 40), and the second line becomes "East".
                if (curLine > 0 && caretPos == lineStart)
                {
                    string[] allLines = box.Text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                    // The TextBox counts its own layout lines, while allLines counts line-break
                    // separators. This check keeps curLine inside the array.
                    if (curLine < allLines.Length)
                    {
                        string prevLine = allLines[curLine - 1];
                        string nextLine = allLines[curLine];

                        // For an empty next line, nothing is handled here and the normal Backspace
                        // removes the line break.
                        if (nextLine.Length > 0)
                        {
                            // Extract first word from next line
                            int sp = nextLine.IndexOf(' ');
                            string firstWord = sp < 0 ? nextLine : nextLine.Substring(0, sp);
                            string restOfNext = sp < 0 ? "" : nextLine.Substring(sp + 1);

                            // Check if merged line fits within 40 chars
                            int mergedLen = prevLine.Length == 0 ? firstWord.Length : prevLine.Length + 1 + firstWord.Length;
                            if (mergedLen <= 40)
                            {
                                allLines[curLine - 1] = prevLine.Length == 0 ? firstWord : prevLine + " " + firstWord;
                                allLines[curLine] = restOfNext;

                                int newPos = 0;
                                // The caret goes to the start of what remains of the current line.
                                // It adds each earlier line's length plus one line break; in the
                                // example, 12 plus 2 gives 14.
                                for (int i = 0; i < curLine; i++)
                                    newPos += allLines[i].Length + Environment.NewLine.Length;
                                box.Text = string.Join(Environment.NewLine, allLines);
                                box.CaretIndex = newPos;
                                e.Handled = true;
                                return;
                            }
                            else
                            {
                                // Merged line too long — stop backspace at line start
                                e.Handled = true;
                                return;
                            }
                        }
                    }
                }
            }

            // Allow navigation keys without enforcement
            if (e.Key == Key.Back || e.Key == Key.Delete ||
                e.Key == Key.Tab || e.Key == Key.Left || e.Key == Key.Right ||
                e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Home ||
                e.Key == Key.End || e.Key == Key.PageUp || e.Key == Key.PageDown ||
                Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                return;

            // Typing path: when the current line already holds 40 or more characters, it is
            // wrapped before the key is processed. The key is not marked handled in that case, so
            // the typed character still goes in at the caret.
            try
            {
                int caretPos = box.CaretIndex;
                int curLine = box.GetLineIndexFromCharacterIndex(caretPos);
                string lineText = box.GetLineText(curLine).TrimEnd('\r', '\n');

                // Auto-break when line reaches 40 display characters
                string[] allLines = box.Text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                if (lineText.Length >= 40 && box.SelectedText.Length == 0)
                {
                    if (allLines.Length < 4)
                    {
                        int spaceIdx = lineText.LastIndexOf(' ');
                        if (spaceIdx > 0)
                        {
                            // The last space on the line is replaced by a line break. A caret
                            // after that point moves back one for the removed space and forward by
                            // the line-break length.
                            int absoluteWordBreak = box.GetCharacterIndexFromLineIndex(curLine) + spaceIdx;
                            string preText = box.Text.Substring(0, absoluteWordBreak);
                            string postText = box.Text.Substring(absoluteWordBreak + 1);
                            box.Text = preText + Environment.NewLine + postText;
                            box.CaretIndex = caretPos <= absoluteWordBreak ? caretPos : caretPos - 1 + Environment.NewLine.Length;
                        }
                        else
                        {
                            // A line with no space, or only a leading space, is broken at the
                            // caret instead.
                            int insertPos = box.CaretIndex;
                            box.Text = box.Text.Insert(insertPos, Environment.NewLine);
                            box.CaretIndex = insertPos + Environment.NewLine.Length;
                        }
                    }
                    else
                    {
                        // All four lines are in use and the current line is full, so the keystroke
                        // is swallowed.
                        e.Handled = true;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Paste builds the whole resulting text itself and then cancels the default paste.
        /// Non-text data and empty text are refused.
        /// </summary>
        private void txtAddress_Pasting(object sender, System.Windows.DataObjectPastingEventArgs e)
        {
            if (!e.DataObject.GetDataPresent(typeof(string)))
            {
                e.CancelCommand();
                return;
            }

            var box = sender as System.Windows.Controls.TextBox;
            if (box == null) return;

            string clipboardText = (string)e.DataObject.GetData(typeof(string));
            if (string.IsNullOrEmpty(clipboardText))
            {
                e.CancelCommand();
                return;
            }

            int selStart = box.SelectionStart;
            int selLen = box.SelectionLength;
            // The pasted text replaces the current selection, just as a normal paste would.
            string before = box.Text.Substring(0, selStart);
            string after = box.Text.Substring(selStart + selLen);
            string combined = before + clipboardText + after;

            var allLines = combined.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            var validated = new System.Collections.Generic.List<string>();

            foreach (var originalLine in allLines)
            {
                // Text beyond four lines is dropped. An empty source line adds nothing, because
                // the inner loop does not run for it.
                if (validated.Count >= 4) break;
                string remaining = originalLine;
                while (remaining.Length > 0 && validated.Count < 4)
                {
                    if (remaining.Length <= 40)
                    {
                        validated.Add(remaining);
                        break;
                    }
                    // Searches backwards from index 39, so a word break leaves a chunk of at most
                    // 39 characters. Example: a 50-character line with its last space before index
                    // 39 at index 30 gives a 30-character line, and the rest continues after the
                    // space.
                    int wordSp = remaining.LastIndexOf(' ', 39);
                    if (wordSp <= 0)
                    {
                        // No usable space: the line is cut hard at exactly 40 characters.
                        validated.Add(remaining.Substring(0, 40));
                        remaining = remaining.Substring(40);
                    }
                    else
                    {
                        validated.Add(remaining.Substring(0, wordSp));
                        remaining = remaining.Substring(wordSp + 1);
                    }
                }
            }

            string result = string.Join(Environment.NewLine, validated);
            box.Text = result;
            // The caret goes to the end of the rebuilt text, even when the paste happened
            // mid-text.
            box.CaretIndex = result.Length;
            // Cancelling after setting Text stops WPF from inserting the clipboard text a second
            // time.
            e.CancelCommand();
        }

        /// <summary>
        /// PageUp and PageDown with no modifier keys move to the previous or next record. The view
        /// model is taken from DataContext, so nothing happens if it was never set.
        /// </summary>
        private void Page_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.PageUp && Keyboard.Modifiers == ModifierKeys.None)
            {
                (this.DataContext as SalesmanViewModel)?.prevRec();
                e.Handled = true;
            }
            else if (e.Key == Key.PageDown && Keyboard.Modifiers == ModifierKeys.None)
            {
                (this.DataContext as SalesmanViewModel)?.nextRec();
                e.Handled = true;
            }
        }
    }
}
