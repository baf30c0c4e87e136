/*
 * Handles input for a WPF user control that wraps an inner TextBox and changes its behavior by the
 * box type stored in m_BoxType. The box types cover masked password entry, Y/N and C/D toggles,
 * number, date, time and choice key filtering, and list or browse boxes with a drop-down list.
 * Focus handlers set colors, remember the value to restore, format numbers and open the list. On
 * lost focus the control pushes the value to the Text binding and raises ValidateEntry, refocusing
 * the box when validation fails. Key and text-input previews route Enter, Backspace, Escape and
 * arrow keys to list visibility, validation, and tab or grid-column moves. Shared flags such as
 * m_ClearText, m_UserClicked, skipValidation and m_IsUpdatingPassword carry state from one handler
 * to the next, while m_RealPassword holds the unmasked password and the box shows only mask
 * characters.
 */
using Controller;
using Heimdall;
using Microsoft.VisualBasic;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Presentation.Controls
{
    /// <summary>
    /// Interaction logic for QuaraNex.xaml
    /// </summary>
    public partial class QuaraNex : UserControl
    {
        /// <summary>
        /// Change callback for the time dependency property, which acts only when the box is a time
        /// box and ignores the new value otherwise. It stores the DateTime in m_TimeVal, calls the
        /// instance hook, then rewrites the visible text through FormatTime.
        /// </summary>
        private static void OnTimeValChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            QuaraNex quaraNex = (QuaraNex)d;

            if (quaraNex.m_BoxType == (int)CConstants.quaraNexBoxType.BoxFormatTypeTime)
            {
                // The cast requires the new value to be a DateTime; any other value type throws
                // InvalidCastException here.
                quaraNex.m_TimeVal = (DateTime)e.NewValue;
                quaraNex.OnTimeValChanged();
                // When g_CC is null the null-conditional chain yields null, so format 0 is passed
                // instead.
                quaraNex.innerTextBox.Text = FormatTime(quaraNex.m_TimeVal, false, true, g_CC?.TimeFormat ?? 0);
            }
        }

        private void InnerTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The caret is put at the start because m_ClearText is set below; the first printable
            // key typed at caret 0 then wipes the old text in InnerTextBox_PreviewTextInput
            // instead of appending to it.
            innerTextBox.CaretIndex = 0;

            // The list items are snapshotted into m_ListCol once, while that collection is empty.
            // InnerTextBox_TextChanged later rebuilds m_Listbox1.Items from this snapshot, so the
            // snapshot has to exist before any filtering clears the Items.
            if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxList &&
                m_ListCol.Count == 0)
            {
                m_ListCol = new System.Collections.ObjectModel.ObservableCollection<string>();

                foreach (var item in m_Listbox1.Items)
                {
                    // A null item is stored as an empty string, so the filter's IndexOf call never
                    // meets a null entry.
                    m_ListCol.Add((item?.ToString() ?? ""));
                }
            }

            // An empty or whitespace-only box starts with m_ToMakeCharCapital set; any existing
            // text clears it.
            if (string.IsNullOrWhiteSpace(innerTextBox.Text))
                m_ToMakeCharCapital = true;
            else
                m_ToMakeCharCapital = false;

            // m_OldVal is the value InnerTextBox_TextChanged puts back when the box may not be
            // changed. For password boxes it is the real password, not the mask. When
            // m_NewMasterAdded is set, the previous m_OldVal is kept for this one focus and the
            // flag is reset.
            if (!m_NewMasterAdded)
            {
                if (m_PasswordChar != '\0')
                    m_OldVal = m_RealPassword;
                else
                    m_OldVal = innerTextBox.Text;
            }
            else
                m_NewMasterAdded = false;

            //This will visually cue the user that they can enter a new value in this field.
            #region SetColors
            if (m_CanBeChanged)
            {
                // Editable boxes take the selected back color and the themed input foreground
                // through a resource reference, so a theme switch updates the foreground live.
                // Non-editable boxes get the can't-change colors instead, so the user sees at once
                // whether typing is allowed.
                innerTextBox.Background = m_BackColorWhenSelected;
                innerTextBox.SetResourceReference(Control.ForegroundProperty, "ThmInputText");
                if (m_DontChangeFont == false)
                    innerTextBox.FontFamily = m_FontWhenSelected;
            }
            else
            {
                innerTextBox.Background = m_BackColorWhenCantChange;
                innerTextBox.Foreground = m_ForeColorWhenCantChange;
                if (m_DontChangeFont == false)
                    innerTextBox.FontFamily = m_FontWhenCantChange;
            }
            #endregion

            // Floats/integers formatting.
            m_ClearText = true;
            // Editable number boxes re-render m_DoubleVal on focus, either through
            // FormatNumWithoutZeros or through FormatNum, depending on m_FormatWithoutZero.
            // SuppressFormattingOnFocus skips exactly one such reformat and then resets itself.
            if (BoxType == (int)CConstants.quaraNexBoxType.BoxFormatTypeNumber && m_CanBeChanged == true)
            {
                if (SuppressFormattingOnFocus)
                {
                    SuppressFormattingOnFocus = false;
                }
                else if (m_FormatWithoutZero)
                    innerTextBox.Text = FormatNumWithoutZeros(
                        m_DoubleVal, m_MaxChar, m_MaxDecimal, true);
                else
                    innerTextBox.Text = FormatNum(
                        m_DoubleVal, m_MaxChar, m_MaxDecimal, false);
            }

            // MyGotFocus is raised after the colors and number formatting are applied and before
            // any list opens, so subscribers see the formatted text.
            MyGotFocus?.Invoke(sender, e);

            if (BoxType == (int)CConstants.quaraNexBoxType.BoxList 
                || BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse)
            {
                // The list opens on focus only for editable boxes that are not used for a grid.
                // SuppressShowListOnFocus is a one-shot flag that skips a single opening and then
                // clears.
                if (m_Listbox1 != null && m_UsedForGrid == false && m_CanBeChanged)
                {
                    if (SuppressShowListOnFocus)
                    {
                        SuppressShowListOnFocus = false;
                        return;
                    }
                    else
                    {
                        ShowList(false);
                    }
                }
            }
        }

        private void InnerTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // For password boxes, a paste is applied to m_RealPassword rather than to the box. For
            // example, real "abcd" with the caret at 1 and a selection of 2, pasting "XY", removes
            // "bc" to give "ad", then inserts to give "aXYd". The box then shows four mask
            // characters with the caret at 3.
            if (m_PasswordChar != '\0')
            {
                if (e.DataObject.GetDataPresent(typeof(string)))
                {
                    string pasteText = (string)e.DataObject.GetData(typeof(string));

                    if (m_RealPassword == null)
                        m_RealPassword = "";

                    // The caret and selection come from the masked box, so they are clamped to the
                    // real password's length; selLen can never go negative or run past the end.
                    int caret = Math.Min(innerTextBox.CaretIndex, m_RealPassword.Length);
                    int selLen = Math.Max(0,
                        Math.Min(innerTextBox.SelectionLength, m_RealPassword.Length - caret));

                    if (selLen > 0)
                        m_RealPassword = m_RealPassword.Remove(caret, selLen);

                    m_RealPassword = m_RealPassword.Insert(caret, pasteText);

                    // Display masked version
                    m_IsUpdatingPassword = true;
                    // m_IsUpdatingPassword is held true only while the mask text and caret are
                    // written, marking the change as internal. SetCurrentValue then writes the
                    // unmasked value to Text without replacing any binding on that property.
                    innerTextBox.Text =
                        new string(m_PasswordChar, m_RealPassword.Length);

                    innerTextBox.CaretIndex = caret + pasteText.Length;
                    m_IsUpdatingPassword = false;

                    // Update binding with unmasked value
                    SetCurrentValue(TextProperty, m_RealPassword);
                }

                // Every paste into a password box is cancelled, including non-string data, so raw
                // clipboard characters never reach the masked box.
                e.CancelCommand();
                return;
            }

            // For editable list and browse boxes, the text that would result from the paste is
            // built first. The paste is allowed only if that text matches the list or the browse
            // source; other box types, and non-editable boxes, paste normally here.
            if ((m_BoxType == (int)CConstants.quaraNexBoxType.BoxList ||
                 m_BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse) &&
                m_CanBeChanged &&
                e.DataObject.GetDataPresent(typeof(string)))
            {
                string pasteText = (string)e.DataObject.GetData(typeof(string));

                // An empty paste returns early without cancelling, so the default paste runs with
                // nothing to insert.
                if (string.IsNullOrEmpty(pasteText))
                    return;

                int caret = innerTextBox.CaretIndex;
                int selLen = innerTextBox.SelectionLength;
                string curText = innerTextBox.Text ?? string.Empty;

                // The selection is removed, then the clipboard text is inserted at the caret. For
                // example, "ABC" with the caret at 1 and a selection of 1, pasting "ZZ", gives
                // "AC" and then "AZZC"; with m_MaxChar 3 this is cut to "AZZ" before the check.
                string newText =
                     (selLen > 0 ? curText.Remove(caret, selLen) : curText)
                        .Insert(caret, pasteText);

                // An m_MaxChar of zero or less means no truncation is applied to the text being
                // checked.
                if (m_MaxChar > 0 && newText.Length > m_MaxChar)
                    newText = newText.Substring(0, m_MaxChar);

                // ✅ Validate the full resulting text
                bool ok;

                if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxList)
                {
                    // list typed
                    ok = (FindItemInList(newText, false, 0, false) >= 0);
                }
                else
                {
                    // When m_Browse is null, col is null and the paste is rejected; any non-empty
                    // result from GetList accepts it.
                    var col = m_Browse?.GetList(newText, "", false);
                    ok = (col != null && col.Count > 0); // your browse “browses partial”, so don’t require exact
                }

                if (!ok)
                {
                    // A rejected paste beeps and is cancelled, leaving the box text exactly as it
                    // was.
                    System.Media.SystemSounds.Beep.Play();
                    e.CancelCommand();
                }
            }
        }

        //new mouse previewing to bring list box

        private void InnerTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on list and browse boxes are handled through a Dispatcher callback at Input
            // priority, so the mouse press finishes its own focus and caret handling first. The
            // callback then focuses the box and opens the list if it is hidden. This path does not
            // check m_UsedForGrid or SuppressShowListOnFocus.
            if (BoxType == (int)CConstants.quaraNexBoxType.BoxList ||
                BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse)
            {
                if (m_Listbox1 != null && m_CanBeChanged)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!innerTextBox.IsFocused)
                            innerTextBox.Focus();

                        if (!IsListVisible())
                            ShowList(false);
                    }), DispatcherPriority.Input);
                }
            }
        }

        private void InnerTextBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse click means the user placed the caret on purpose, so the next typed
            // character should edit the text instead of clearing it.
            m_ClearText = false;
        }


        private void InnerTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Hide the list the moment focus leaves the combo for any reason.
            // LostFocus fires: Tab, print dialog, report viewer dialog, backup dialog, etc.
            if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxList ||
                m_BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse)
            {
                // While m_UserClicked is set, the list stays open so the pending click on an item
                // can still land on it.
                if (!m_UserClicked)
                    SetListVisibility(false);
            }

            // Only run validation logic when the user is genuinely leaving
            // a combo — skip validation if the list click is what caused LostFocus,
            // because InnerTextBox_LostFocus fires BEFORE m_Listbox_MouseClick
            // in the event order. If we validate here, SelectedIndex is still -1
            // and we overwrite innerTextBox.Text with an empty string.
            if (m_UserClicked &&
                (m_BoxType == (int)CConstants.quaraNexBoxType.BoxList 
                || m_BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse))
                return;

            // Suppress validation during navigation-based dialogs.
            if (NavigationService.Instance.SuppressFieldValidation)
            {
                // When navigation suppresses validation, the handler returns before the binding
                // update, the color reset and ValidateEntry, so the box keeps its selected colors.
                e.Handled = true;
                return;
            }

            try
            {
                bool isValid = true;
                // m_InhouseValid is reset before UpdateTextBoxVals, which may clear it. If it ends
                // up false, focus is pulled back and m_ClearText is set, so the next key typed at
                // caret 0 replaces the text.
                m_InhouseValid = true;

                UpdateTextBoxVals();
                // The bound source of Text is updated explicitly here; when no binding exists, the
                // null-conditional skips the call.
                GetBindingExpression(TextProperty)?.UpdateSource();

                if (m_InhouseValid)
                {
                    innerTextBox.Background = m_BackColorWhenNotSelected;
                    innerTextBox.SetResourceReference(Control.ForegroundProperty, "ThmInputText");
                    if (m_DontChangeFont == false)
                        innerTextBox.FontFamily = m_FontWhenNotSelected;

                    if (isValid)
                    {
                        m_ValidEntry = true;

                        // skipValidation is set by the Enter path after ValidateEntry has already
                        // run there. This prevents the LostFocus caused by the Tab it sends from
                        // raising ValidateEntry a second time. The flag is consumed once and
                        // cleared just below.
                        if (!skipValidation) {
                            ValidateEntryEventArgs val = new ValidateEntryEventArgs();
                            ValidateEntry?.Invoke(this, val);
                            m_ValidEntry = val.IsValid;
                        }

                        skipValidation = false;

                        // On failure, MyLostFocus is not raised; m_ClearText is set and
                        // refocusAfterValidationFail takes focus back.
                        if (!m_ValidEntry)
                        {
                            m_ClearText = true;
                            refocusAfterValidationFail();
                            return;
                        }

                        MyLostFocus?.Invoke(sender, e);
                    }
                }
                else
                {
                    innerTextBox.Focus();
                    m_ClearText = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void m_Listbox_MouseClick(object sender, MouseButtonEventArgs e)
        {

            // Check if the click originated from the scrollbar
            if (e.OriginalSource is DependencyObject clickedElement)
            {
                // Clicks on the list's scrollbar are ignored, so scrolling never selects an item
                // or closes the list.
                if (IsInsideScrollBar(clickedElement))
                {
                    return;
                }
            }

            // Prevent selection if control can't be changed with keyboard
            if (_usesFieldType && !m_CanBeChanged)
            {
                SetListVisibility(false);
                return;
            }

            // Ignore invalid selections
            if (m_Listbox1.SelectedIndex < 0)
            {
                // A click that leaves no item selected does nothing and the list stays open.
                return;
            }

            // Get the selected item and set the corresponding text
            string selectedItem = m_Listbox1.SelectedItem.ToString();
            // The text and m_ListValue both come from GetTextFromListItem; the caret then moves to
            // the end so further typing appends. EntryDone is raised after CheckValidEntry,
            // whatever that check's outcome.
            innerTextBox.Text = GetTextFromListItem(selectedItem);
            m_ListValue = GetTextFromListItem(selectedItem);
            SetListVisibility(false);
            innerTextBox.CaretIndex = innerTextBox.Text.Length;

            // Perform additional validation if needed
            CheckValidEntry();
            EntryDone?.Invoke(this, EventArgs.Empty);
        }

        private void InnerTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {

            // SuppressTextChanged skips everything here, including list filtering and
            // MyTextChanged.
            if (SuppressTextChanged)
            {
                return;
            }

            // Password box text is only the mask, which the key and paste handlers maintain, so it
            // is neither filtered nor reported.
            if (m_PasswordChar != '\0') return;

            // Prevent changes if not allowed
            if (!m_CanBeChanged)
            {
                // A non-editable box puts m_OldVal back and shows the can't-change message. For
                // field-typed boxes this happens only while the box has keyboard focus, so text
                // set while the box is unfocused is kept.
                if (_usesFieldType)
                {
                    if (innerTextBox.IsKeyboardFocused)
                    {
                        ShowCantChangeMsg();
                        innerTextBox.Text = m_OldVal;
                    }
                    return;
                }
                else
                {
                    ShowCantChangeMsg();
                    innerTextBox.Text = m_OldVal;
                    return;
                }
            }
            else
            {
                // When an editable, non-grid browse box is cleared to blank, the browse list is
                // refreshed through UpdateList with that blank text.
                if (string.IsNullOrWhiteSpace(innerTextBox.Text) && m_BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse && !m_UsedForGrid)
                    UpdateList(innerTextBox.Text, false, null);
            }

            // The list box is rebuilt from the m_ListCol snapshot, keeping entries that contain
            // the typed text, case-insensitively; blank text keeps every entry. ItemsSource must
            // be null before Items can be cleared or added to, or WPF throws. For example,
            // {"Apple","Grape","Pear"} filtered by "ap" leaves Apple and Grape, with Apple
            // selected.
            if(m_BoxType == (int)CConstants.quaraNexBoxType.BoxList && m_ListCol.Count > 0) {
                if (m_Listbox1.ItemsSource != null)
                    m_Listbox1.ItemsSource = null;
                

                m_Listbox1.Items.Clear();

                var filterText = innerTextBox.Text;

                foreach (var item in m_ListCol)
                {
                    if (string.IsNullOrWhiteSpace(filterText) || item.ToString().IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0 )
                    {
                        m_Listbox1.Items.Add(item);
                    }
                }

                if (m_Listbox1.Items.Count > 0)
                    m_Listbox1.SelectedIndex = 0;
            }

            // MyTextChanged is raised only when none of the early returns above were taken.
            MyTextChanged?.Invoke(sender, e);

        }

        #region quaraNexBox PreviewKeyDown

        private void InnerTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            // In password boxes, Space, Backspace and Delete are applied to m_RealPassword here
            // and marked handled, so the TextBox never edits the mask itself. Enter moves focus to
            // the next control, and Escape is swallowed.
            if (m_PasswordChar != '\0')
            {
                if (e.Key == Key.Return || e.Key == Key.Enter)
                {
                    e.Handled = true;
                    innerTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    return;
                }

                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    return;
                }

                if (e.Key == Key.Space)
                {
                    InsertIntoPassword(" ");
                    e.Handled = true;
                    return;
                }

                if (e.Key == Key.Back)
                {
                    if (m_RealPassword == null) m_RealPassword = "";

                    // Backspace with no selection removes the character before the caret. For
                    // example, real "abc" with the caret at 2 becomes "ac" with the caret at 1,
                    // and the box shows two mask characters. With a selection, only the selected
                    // range is removed.
                    int caret = Math.Min(innerTextBox.CaretIndex, m_RealPassword.Length);
                    int selLen = Math.Max(0,
                        Math.Min(innerTextBox.SelectionLength, m_RealPassword.Length - caret));

                    if (selLen > 0)
                    {
                        m_RealPassword = m_RealPassword.Remove(caret, selLen);
                    }
                    else if (caret > 0)
                    {
                        m_RealPassword = m_RealPassword.Remove(caret - 1, 1);
                        caret--;
                    }

                    m_IsUpdatingPassword = true;
                    innerTextBox.Text = new string(m_PasswordChar, m_RealPassword.Length);
                    innerTextBox.CaretIndex = Math.Min(caret, m_RealPassword.Length);
                    m_IsUpdatingPassword = false;

                    SetCurrentValue(TextProperty, m_RealPassword);
                    e.Handled = true;
                    return;
                }

                if (e.Key == Key.Delete)
                {
                    if (m_RealPassword == null) m_RealPassword = "";

                    // Delete with no selection removes the character at the caret. For example,
                    // "abc" with the caret at 0 becomes "bc" and the caret stays at 0; with the
                    // caret at the end, nothing is removed.
                    int caret = Math.Min(innerTextBox.CaretIndex, m_RealPassword.Length);
                    int selLen = Math.Max(0,
                        Math.Min(innerTextBox.SelectionLength, m_RealPassword.Length - caret));

                    if (selLen > 0)
                    {
                        m_RealPassword = m_RealPassword.Remove(caret, selLen);
                    }
                    else if (caret < m_RealPassword.Length)
                    {
                        m_RealPassword = m_RealPassword.Remove(caret, 1);
                    }

                    m_IsUpdatingPassword = true;
                    innerTextBox.Text = new string(m_PasswordChar, m_RealPassword.Length);
                    innerTextBox.CaretIndex = Math.Min(caret, m_RealPassword.Length);
                    m_IsUpdatingPassword = false;

                    SetCurrentValue(TextProperty, m_RealPassword);
                    e.Handled = true;
                    return;
                }
            }

            // Up and Down are forwarded to InnerTextBox_KeyDown and marked handled, so the TextBox
            // itself does not move the caret. Execution continues, so only the Ctrl test further
            // down can still affect these keys.
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                InnerTextBox_KeyDown(sender, e);
                e.Handled = true;
            }

            // Backspace with the caret at 0 and no selection never deletes anything. Outside a
            // grid (m_UseInGrid 0) it sends Shift+Tab when m_ExitFromBS is set and TabIndex is
            // above 0, and beeps otherwise; inside a grid it moves to the previous column.
            if (e.Key == Key.Back && innerTextBox.CaretIndex == 0 && innerTextBox.SelectionLength == 0)
            {
                e.Handled = true;
                if (m_UseInGrid == 0)
                {
                    if (m_ExitFromBS && this.TabIndex > 0)
                        MySendkeys("+{TAB}", true);
                    else
                        SystemSounds.Beep.Play();
                }
                else
                {
                    SetFocusToGridAndDecrementCol();
                }
                return;
            }

            if (e.Key == Key.Space)
            {
                // Space toggles bool and credit/debit boxes, and any text other than "Y" (or "C")
                // becomes "Y" (or "C"). For example, an empty bool box becomes "Y". In list and
                // browse boxes, a space is blocked with a beep when ValidListKey rejects code 32.
                if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxBool)
                {
                    e.Handled = true;
                    innerTextBox.Text =
                        (innerTextBox.Text == "Y") ? "N" : "Y";
                    innerTextBox.CaretIndex = 0;
                }
                else if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxCreditDebit)
                {
                    e.Handled = true;
                    innerTextBox.Text =
                        (innerTextBox.Text == "C") ? "D" : "C";
                    innerTextBox.CaretIndex = 0;
                }
                else if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxList || m_BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse)
                {
                    if (!ValidListKey(32, true))
                    {
                        e.Handled = true;
                        System.Media.SystemSounds.Beep.Play();
                    }
                }
            }

            // Caret-moving keys, Delete and Ctrl combinations clear m_ClearText, so the next typed
            // character edits the text instead of wiping it.
            if (e.Key == Key.Left || e.Key == Key.Right ||
                e.Key == Key.Home || e.Key == Key.End ||
                e.Key == Key.Delete)
            {
                m_ClearText = false;
            }

            if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) ||
                System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
            {
                m_ClearText = false;
            }

            if (e.Key == Key.Escape)
            {
                // Escape closes an open list and is swallowed there; with no open list it passes
                // on to the parent.
                if ((m_BoxType == (int)CConstants.quaraNexBoxType.BoxList || m_BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse)
                    && IsListVisible())
                {
                    SetListVisibility(false);
                    e.Handled = true;
                    return; // Don't pass escape to parent
                }
            }

            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                if (m_PasswordChar != '\0')
                {
                    e.Handled = true;
                    innerTextBox.MoveFocus(
                        new TraversalRequest(FocusNavigationDirection.Next));
                    return;
                }

                // With m_ExitFromEnter set, Enter first copies a visible selected list item into
                // the box, then runs CheckValidEntry, UpdateTextBoxVals and ValidateEntry. On
                // success, outside a grid it raises EntryDone and sends Tab; inside a grid it
                // moves to the next column. When m_ExitFromEnter is false, Enter is left
                // unhandled.
                if (m_ExitFromEnter)
                {
                    e.Handled = true;

                    if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxList || m_BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse)
                    {
                        if (IsListVisible() && m_Listbox1.SelectedIndex >= 0)
                        {
                            string item = m_Listbox1.Items[m_Listbox1.SelectedIndex].ToString();
                            // The box text is cut to m_MaxChar while m_ListValue keeps the whole
                            // item. For example, "Northern Region" with m_MaxChar 8 shows
                            // "Northern".
                            innerTextBox.Text = item.Substring(0,
                                Math.Min((int)m_MaxChar, item.Length));
                            m_ListValue = item;
                        }
                    }

                    CheckValidEntry();

                    if (m_ValidEntry)
                    {
                        if (m_UseInGrid == 0)
                        {
                            UpdateTextBoxVals();
                            ValidateEntryEventArgs val = new ValidateEntryEventArgs();
                            ValidateEntry?.Invoke(this, val);
                            m_ValidEntry = val.IsValid;
                            if (m_ValidEntry)
                            {
                                // skipValidation must be set before the Tab is sent, because the
                                // LostFocus that the Tab triggers reads and clears it.
                                skipValidation = true;
                                EntryDone?.Invoke(this, EventArgs.Empty);
                                MySendkeys("{TAB}", true);
                            }
                            else
                            {
                                refocusAfterValidationFail();
                            }
                        }
                        else
                        {
                            UpdateTextBoxVals();
                            ValidateEntryEventArgs val = new ValidateEntryEventArgs();
                            ValidateEntry?.Invoke(this, val);
                            m_ValidEntry = val.IsValid;
                            if (m_ValidEntry)
                            {
                                SetFocusToGridAndIncrementCol();
                            }
                            else
                            {
                                refocusAfterValidationFail();
                            }
                        }
                    }
                }
                return; // Only Enter/Return — leave everything else alone, including TextChanged
            }

        }
        #endregion

        /// <summary>
        /// Typed text goes into the real password at the caret, replacing any selection; the box
        /// shows the mask.
        /// </summary>
        private void InsertIntoPassword(string text)
        {
            // Insert new characters at the caret position instead of overwriting from 0
            if (m_RealPassword == null) m_RealPassword = "";

            // Shared by the Space branch of InnerTextBox_PreviewKeyDown and by
            // InnerTextBox_PreviewTextInput. For example, real "abc" with the caret at 3, typing
            // "d", gives "abcd" with the caret at 4. A selection is removed first, with the same
            // clamping as in the paste handler.
            int caret = Math.Min(innerTextBox.CaretIndex, m_RealPassword.Length);
            int selLen = Math.Max(0,
                Math.Min(innerTextBox.SelectionLength, m_RealPassword.Length - caret));

            if (selLen > 0)
                m_RealPassword = m_RealPassword.Remove(caret, selLen);

            m_RealPassword = m_RealPassword.Insert(caret, text);

            // Display masked version
            m_IsUpdatingPassword = true;
            innerTextBox.Text = new string(m_PasswordChar, m_RealPassword.Length);
            innerTextBox.CaretIndex = caret + text.Length;
            m_IsUpdatingPassword = false;

            // Update the Text dependency property with unmasked value
            SetCurrentValue(TextProperty, m_RealPassword);
        }

        #region quaraNexBox PreviewTextInput

        private void InnerTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Guard against null text
            if (string.IsNullOrEmpty(e.Text))
            {
                // Input with no text is swallowed before any box-type logic runs.
                e.Handled = true;
                return;
            }
            int KeyPressed = 0;

            if (m_PasswordChar != '\0')
            {
                // Carriage return, line feed and Escape pass through unhandled in password boxes;
                // every other input is inserted into the real password.
                if (e.Text == "\r" || e.Text == "\n" || e.Text == "\u001B")
                    return;

                InsertIntoPassword(e.Text);
                e.Handled = true;
                return;
            }

            // Only the first UTF-16 character is examined; codes 8, 10, 13 and 27 are the
            // backspace, line feed, carriage return and escape control characters.
            KeyPressed = e.Text[0];

            // Block linefeed
            if (KeyPressed == 10)
            {
                e.Handled = true;
                return;
            }

            // Handle key input
            if (m_CanBeChanged || KeyPressed == 13 || (KeyPressed == 8 && innerTextBox.CaretIndex == 0))
            {
                if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxBool)
                {
                    // Return in a bool box is left unhandled here so that
                    // InnerTextBox_PreviewKeyDown's Enter path decides what happens.
                    if (KeyPressed == 13) return; // Return exits via @Enter handler

                    e.Handled = true;

                    string typed = e.Text ?? string.Empty;
                    if (typed.Length == 0) return;

                    // Only y/Y and n/N change the bool box, always to the upper-case letter. Any
                    // other character is swallowed without changing the text.
                    char ch = typed[0]; // first typed char wins
                    if (ch == 'y' || ch == 'Y')
                        innerTextBox.Text = "Y";
                    else if (ch == 'n' || ch == 'N')
                        innerTextBox.Text = "N";
                    else
                        return; // ignore other chars

                    innerTextBox.CaretIndex = innerTextBox.Text.Length;
                    innerTextBox.SelectionLength = 0;
                    return; // do NOT fall through to normal text insertion
                }
                else if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxCreditDebit)
                {
                    e.Handled = true;

                    string typed = e.Text ?? string.Empty;
                    if (typed.Length == 0) return;

                    // Only c/C and d/D change a credit/debit box; any other character is handled
                    // and ignored.
                    char ch = typed[0];
                    if (ch == 'c' || ch == 'C')
                        innerTextBox.Text = "C";
                    else if (ch == 'd' || ch == 'D')
                        innerTextBox.Text = "D";
                    else
                        return;

                    innerTextBox.CaretIndex = innerTextBox.Text.Length;
                    innerTextBox.SelectionLength = 0;
                    return;
                }
                else
                {
                    // Clear-on-first-keystroke: the first printable character wipes the text only
                    // when the caret is at 0 and the box is not m_UsedForGrid. m_ClearText is
                    // reset either way, so only one keystroke per focus can trigger it. For
                    // example, "123.00" shown after focus is replaced when "5" is typed at caret
                    // 0.
                    if (KeyPressed != 13 && KeyPressed != 8 && m_ClearText &&
                        m_BoxType != (int)CConstants.quaraNexBoxType.BoxBool &&
                        m_BoxType != (int)CConstants.quaraNexBoxType.BoxCreditDebit)
                    {
                        if (innerTextBox.CaretIndex == 0 
                            && !m_UsedForGrid)
                        {
                            innerTextBox.Text = "";
                            m_ToMakeCharCapital = true;
                        }
                        m_ClearText = false;
                    }

                    switch (KeyPressed)
                    {
                        case 13: // Enter
                            // This mirrors the Enter logic of InnerTextBox_PreviewKeyDown. When
                            // CheckValidEntry fails, break leaves the input handled with no focus
                            // move and no ValidateEntry.
                            if (m_ExitFromEnter)
                            {
                                e.Handled = true;

                                if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxList ||
                                    m_BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse)
                                {
                                    if (IsListVisible() && m_Listbox1.SelectedIndex >= 0)
                                    {
                                        string item = m_Listbox1.Items[m_Listbox1.SelectedIndex].ToString();
                                        innerTextBox.Text = item.Substring(0,
                                            Math.Min((int)m_MaxChar, item.Length));
                                        m_ListValue = item;
                                    }
                                }

                                CheckValidEntry();

                                if (!m_ValidEntry)
                                {
                                    break;
                                }

                                if (m_UseInGrid == 0)
                                {
                                    UpdateTextBoxVals();
                                    ValidateEntryEventArgs val = new ValidateEntryEventArgs();
                                    ValidateEntry?.Invoke(this, val);
                                    m_ValidEntry = val.IsValid;
                                    if (m_ValidEntry)
                                    {
                                        skipValidation = true;
                                        EntryDone?.Invoke(this, EventArgs.Empty);
                                        MySendkeys("{TAB}", true);
                                    }
                                    else
                                    {
                                        refocusAfterValidationFail();
                                    }
                                }
                                else
                                {
                                    UpdateTextBoxVals();
                                    ValidateEntryEventArgs val = new ValidateEntryEventArgs();
                                    ValidateEntry?.Invoke(this, val);
                                    m_ValidEntry = val.IsValid;
                                    if (m_ValidEntry)
                                    {
                                        SetFocusToGridAndIncrementCol();
                                    }
                                    else
                                    {
                                        refocusAfterValidationFail();
                                    }
                                }
                            }
                            break;

                        case 8: // Backspace
                            int caretPos = innerTextBox.CaretIndex;
                            // The list is made visible before anything else for every Backspace.
                            // At caret 0, a blank list or browse box has its selection cleared,
                            // then Shift+Tab, a beep or a grid column move follows. Elsewhere in
                            // the text, a visible list is shown again through ShowList.
                            SetListVisibility(true);
                            if (caretPos == 0)
                            {
                                e.Handled = true;
                                if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxList ||
                                    m_BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse)
                                {
                                    if (IsListVisible() &&
                                        String.IsNullOrWhiteSpace(innerTextBox.Text))
                                    {
                                        m_Listbox1.SelectedIndex = -1;
                                    }
                                }
                                if (m_UseInGrid == 0)
                                {
                                    if (m_ExitFromBS && this.TabIndex > 0)
                                        MySendkeys("+{TAB}", true);
                                    else
                                        SystemSounds.Beep.Play();
                                }
                                else
                                {
                                    SetFocusToGridAndDecrementCol();
                                }
                            }
                            else if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxList ||
                                     m_BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse)
                            {
                                if (IsListVisible())
                                    ShowList(false);
                            }
                            else if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxBool ||
                                     m_BoxType == (int)CConstants.quaraNexBoxType.BoxCreditDebit)
                            {
                                e.Handled = true;
                            }
                            break;

                        default:
                            // Escape key
                            if (KeyPressed == 27)
                            {
                                // Escape closes a visible list and is swallowed; otherwise it
                                // continues to the MyPreviewTextInput event below.
                                if ((m_BoxType == (int)CConstants.quaraNexBoxType.BoxList ||
                                     m_BoxType == (int)CConstants.quaraNexBoxType.BoxBrowse)
                                    && IsListVisible())
                                {
                                    SetListVisibility(false);
                                    e.Handled = true;
                                }
                            }
                            else
                            {
                                if (m_BoxType != (int)CConstants.quaraNexBoxType.BoxBool && m_BoxType != (int)CConstants.quaraNexBoxType.BoxCreditDebit)
                                {
                                    // Once the text has reached m_MaxChar, further characters are
                                    // rejected. For example, with m_MaxChar 5 and "12345" in the
                                    // box, the next key is swallowed; below the limit the caret
                                    // position is saved in m_nPosition.
                                    if (innerTextBox.Text.Length < (int)m_MaxChar)
                                        m_nPosition = innerTextBox.CaretIndex;
                                    else if (KeyPressed != 8)
                                        e.Handled = true; // Max length reached
                                }

                                // Validate key input based on box type
                                if (!e.Handled && KeyPressed > 0)
                                {
                                    bool valid = true;
                                    // Each box type has its own key check; types not listed keep
                                    // valid as true, so their input is accepted.
                                    switch (BoxType)
                                    {
                                        case (int)CConstants.quaraNexBoxType.BoxFormatTypeNumber:
                                            valid = ValidNumKey(KeyPressed);
                                            break;
                                        case (int)CConstants.quaraNexBoxType.BoxDate:
                                        case (int)CConstants.quaraNexBoxType.BoxShortDate:
                                            valid = ValidDateKey(KeyPressed);
                                            break;
                                        case (int)CConstants.quaraNexBoxType.BoxChoice:
                                            valid = ValidChoiceKey(KeyPressed);
                                            break;
                                        case (int)CConstants.quaraNexBoxType.BoxList:
                                            valid = ValidListKey(KeyPressed, true);
                                            // For list and browse boxes, a hidden list is opened
                                            // whether or not the key was accepted.
                                            if (!valid && !IsListVisible())
                                                ShowList(false);
                                            else if (valid && !IsListVisible())
                                                ShowList(false);
                                            break;
                                        case (int)CConstants.quaraNexBoxType.BoxBrowse:
                                            valid = ValidBrowseKey(KeyPressed);
                                            if (!valid && !IsListVisible())
                                                ShowList(false);
                                            else if (valid && !IsListVisible())
                                                ShowList(false);
                                            break;
                                        case (int)CConstants.quaraNexBoxType.BoxFormatTypeTime:
                                            valid = ValidTimeKey(KeyPressed);
                                            // A time box rejects a non-digit (outside codes 48–57)
                                            // as its first character even when ValidTimeKey
                                            // accepts it. For example, ":" typed into an empty box
                                            // beeps.
                                            if (valid && (KeyPressed < 48 || KeyPressed > 57) && innerTextBox.Text.Length == 0)
                                                valid = false;
                                            break;
                                    }

                                    // A rejected key beeps and is marked handled, so it never
                                    // reaches the text.
                                    if (!valid &&
                                        m_BoxType != (int)CConstants.quaraNexBoxType.BoxBool &&
                                        m_BoxType != (int)CConstants.quaraNexBoxType.BoxCreditDebit)
                                    {
                                        System.Media.SystemSounds.Beep.Play();
                                        e.Handled = true;
                                    }
                                }
                            }
                            break;
                    }

                    // MyPreviewTextInput is raised for editable-path input that was not returned
                    // from earlier, including rejected keys, so subscribers can check e.Handled.
                    MyPreviewTextInput?.Invoke(sender, e);
                }
            }
            else
            {
                // Any other input into a non-editable box is swallowed and the can't-change
                // message is shown.
                e.Handled = true;
                ShowCantChangeMsg();
            }

            // Reset caret position for bool / creditdebit
            if (m_BoxType == (int)CConstants.quaraNexBoxType.BoxBool ||
                m_BoxType == (int)CConstants.quaraNexBoxType.BoxCreditDebit)
            {
                // Bool and credit/debit boxes reach this line only through the non-editable
                // branch, because their editable branches return earlier; the caret goes back to
                // 0.
                innerTextBox.CaretIndex = 0;
            }
        }
        #endregion
    }
}
