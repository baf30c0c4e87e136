using System;
using Microsoft.VisualBasic;
using WinInput = System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Presentation.Controls
{
    public partial class QuaraNex : System.Windows.Controls.UserControl
    {
        public void ForceText(string p_Text)
        {
            // The flag is saved and restored rather than reset to false, so a caller that already
            // allowed changes keeps that state after the forced write.
            bool orgCanBeChanged = m_CanBeChanged;
            m_CanBeChanged = true;
            innerTextBox.Text = p_Text;
            m_CanBeChanged = orgCanBeChanged;
        }
        public void ForceShowList()
        {
            if ((m_ParentPopup != null) && (m_Listbox1 != null))
            {
                m_ParentPopup.PlacementTarget = this;
                m_ParentPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                m_ParentPopup.StaysOpen = true;
                m_Listbox1.Visibility = Visibility.Visible;
                m_ParentPopup.IsOpen = true;
            }
        }
        public void RefreshList()
        {
            if (m_Listbox1 != null)
            {
                // Only list (4) and lookup (5) boxes fill their list from a source, so other kinds
                // are not refreshed here.
                if (m_BoxType == 4 || m_BoxType == 5)
                {
                    ShowList(false);
                }
            }
        }
        public void UpdateListBox(System.Windows.Controls.ListBox newListBox, System.Windows.Controls.Primitives.Popup parentPopup)
        {
            // Set before UpdateListBoxInternal so the walk up the visual tree is skipped when the
            // caller gives the popup directly.
            m_ParentPopup = parentPopup;
            if (m_ParentPopup != null)
            {
                m_ParentPopup.PlacementTarget = this;
                m_ParentPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            }
            UpdateListBoxInternal(newListBox);
        }
        /// <summary>
        /// Auto-discovers the parent Popup by walking the visual tree upward.
        /// </summary>
        public void UpdateListBox(System.Windows.Controls.ListBox newListBox)
        {
            UpdateListBoxInternal(newListBox);
        }

        private RoutedEventHandler m_ListLoadedHandler;
        private System.Windows.Input.MouseButtonEventHandler m_ListMouseDownHandler;
        private System.Windows.Input.KeyEventHandler m_ListKeyDownHandler;
        private SizeChangedEventHandler m_TextSizeChangedHandler;

        private void DetachListBoxHandlers()
        {
            if (m_Listbox1 != null)
            {
                m_Listbox1.Loaded -= m_ListLoadedHandler;
                m_Listbox1.PreviewMouseLeftButtonDown -= m_ListMouseDownHandler;
                m_Listbox1.PreviewMouseLeftButtonUp -= m_Listbox_MouseClick;
                m_Listbox1.SelectionChanged -= m_Listbox1_SelectionChanged;
                m_Listbox1.PreviewKeyDown -= m_ListKeyDownHandler;
            }
            innerTextBox.SizeChanged -= m_TextSizeChangedHandler;
        }

        private void UpdateListBoxInternal(System.Windows.Controls.ListBox newListBox)
        {
            DetachListBoxHandlers();
            m_Listbox1 = newListBox;

            // Try to auto-discover the parent Popup from the visual tree
            if (m_ParentPopup == null)
            {
                // If the ListBox is not yet in a tree this finds nothing, and the Loaded handler
                // below tries again.
                m_ParentPopup = FindParentPopup(m_Listbox1);
            }

            // Walk up the visual tree once the listbox is actually in the visual tree
            if (m_ParentPopup == null && m_Listbox1 != null)
            {
                // The handler stays until a list box is attached again, so it runs on every
                // Loaded. The null check keeps a popup that has already been found.
                m_ListLoadedHandler = (s, e) =>
                {
                    if (m_ParentPopup == null)
                        m_ParentPopup = FindParentPopup(m_Listbox1);
                };
                m_Listbox1.Loaded += m_ListLoadedHandler;
            }

            // The list always starts closed after a new ListBox is attached.
            SetListVisibility(false);

            // Flag the click inside the list and apply the clicked item once the input has been processed
            m_ListMouseDownHandler = (s, e) => {
                // Ignore clicks on the ScrollBar — let it scroll, don't select items
                if (e.OriginalSource is DependencyObject dep && IsInsideScrollBar(dep))
                {
                    return;
                }

                // Lets other handlers tell a click in the list apart from typing. It is cleared
                // once the clicked value has been applied, but stays set if nothing was picked.
                m_UserClicked = true;

                // Capture the clicked item BEFORE the async BeginInvoke so selection changes don't interfere
                string capturedItem = (m_Listbox1.SelectedIndex >= 0 && m_Listbox1.SelectedItem != null)
                    ? m_Listbox1.SelectedItem.ToString()
                    : null;

                // Runs at Input priority so the list's own mouse-up and selection handling finish
                // before the text is filled in. A value already in m_ListValue takes precedence
                // over the item captured at mouse-down.
                this.Dispatcher.BeginInvoke(new Action(() => {
                    string listValue = !string.IsNullOrEmpty(m_ListValue) ? m_ListValue : capturedItem;
                    if (!string.IsNullOrEmpty(listValue))
                    {
                        string textVal = GetTextFromListItem(listValue);
                        innerTextBox.Text = textVal;
                        SetListVisibility(false);
                        m_UserClicked = false;
                        // Set before ValidateEntry is raised so the validation pass started by the
                        // click is told to skip its usual re-check of this value.
                        skipValidation = true;
                        // Run validation so the field behaves exactly as if EnterMove / Enter key had been pressed
                        var ev = new ValidateEntryEventArgs();
                        ValidateEntry?.Invoke(this, ev);
                        // Only a valid pick raises EntryDone and moves focus on. An invalid one
                        // leaves focus in this box so the user can correct the text.
                        if (ev.IsValid)
                        {
                            EntryDone?.Invoke(this, EventArgs.Empty);
                            MySendkeys("{TAB}", true);
                        }
                        else
                        {
                            innerTextBox.Focus();
                        }
                    }
                }), System.Windows.Threading.DispatcherPriority.Input);
            };
            m_Listbox1.PreviewMouseLeftButtonDown += m_ListMouseDownHandler;

            if (m_ShowAddnInfo)
            {
                // The tag value is matched by styling elsewhere to switch to the layout with extra
                // info.
                m_Listbox1.Tag = "PB";
            }
            else
            {
                m_Listbox1.Tag = null;
            }
            m_Listbox1.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
            m_Listbox1.FontSize = innerTextBox.FontSize;
            m_Listbox1.PreviewMouseLeftButtonUp += m_Listbox_MouseClick;
            m_Listbox1.SelectionChanged += m_Listbox1_SelectionChanged;
            m_ListKeyDownHandler = (s, ev) =>
            {
                if (ev.Key == System.Windows.Input.Key.Escape)
                {
                    SetListVisibility(false);
                    innerTextBox.Focus();
                    ev.Handled = true;
                }
            };
            m_Listbox1.PreviewKeyDown += m_ListKeyDownHandler;

            // Vertical scrolling only within the list
            System.Windows.Controls.ScrollViewer.SetVerticalScrollBarVisibility(m_Listbox1, System.Windows.Controls.ScrollBarVisibility.Auto);
            System.Windows.Controls.ScrollViewer.SetHorizontalScrollBarVisibility(m_Listbox1, System.Windows.Controls.ScrollBarVisibility.Disabled);

            SyncListBoxWidth();

            // React to width changes when user resizes the parent window maximized/restored/dragged to a different monitor
            m_TextSizeChangedHandler = (s, e) => SyncListBoxWidth();
            innerTextBox.SizeChanged += m_TextSizeChangedHandler;
        }
        public void ClearList()
        {
            if (m_Listbox1 != null)
            {
                m_Listbox1.Items.Clear();
            }
        }
        public void AddListItem(string displayString, object associatedData)
        {
            if (m_Listbox1 != null)
            {
                var listItem = new ListItemWrapper { DisplayString = displayString, AssociatedData = associatedData };
                m_Listbox1.Items.Add(listItem);
            }
        }
        /// <summary>
        /// Synchronizes the ListBox and its parent Popup/Border width to match the TextBox width
        /// Called when window is maximized, restored, or resized to handle multi-monitor DPI changes
        /// 
        /// Sets minimum width to the larger of TextBox width or longest item width,
        /// so the list expands when items are wider than the control but never shrinks below it.
        /// </summary>
        private void SyncListBoxWidth()
        {
            if (m_Listbox1 == null || innerTextBox.ActualWidth <= 0) return;

            double textBoxWidth = innerTextBox.ActualWidth;
            // The 65 added to the text width leaves room for padding and the scroll bar. For
            // example, a 200 wide item gives 265, and a 240 wide box then uses 265.
            double longestItemWidth = MeasureLongestItemWidth() + 65;

            // Use whichever is larger — TextBox width as minimum, item width as preferred
            double displayWidth = Math.Max(textBoxWidth, longestItemWidth);

            // Use MinWidth so the list expands when items are wider than the control
            // but never shrinks below the control's width
            m_Listbox1.MinWidth = displayWidth;
            // NaN means auto width in WPF. Without it, a fixed Width from SetListWidth would
            // override MinWidth.
            m_Listbox1.Width = double.NaN; // Let Width be determined by layout, ignore stale values
            
            // Re-acquire parent popup if popup was opened after the listbox
            if (m_ParentPopup == null)
            {
                m_ParentPopup = FindParentPopup(m_Listbox1);
            }

            // Update the popup container if it exists
            if (m_ParentPopup != null)
            {
                // Only a Border child is resized. Any other kind of popup child keeps its own
                // width.
                var border = m_ParentPopup.Child as System.Windows.Controls.Border;
                if (border != null)
                {
                    border.MinWidth = displayWidth;
                    border.Width = double.NaN;
                }
            }
        }

        /// <summary>
        /// Checks if an element is inside a ScrollBar by walking up the visual tree
        /// </summary>
        private static bool IsInsideScrollBar(DependencyObject element)
        {
            var current = element;
            while (current != null)
            {
                if (current is System.Windows.Controls.Primitives.ScrollBar)
                    return true;
                // Goes through the visual parent because mouse sources such as scroll bar thumbs
                // sit inside templates, where the logical parent is often null.
                current = VisualTreeHelper.GetParent(current);
            }
            return false;
        }

        /// <summary>
        /// Measures the longest item text width using FormattedText for accurate rendering size
        /// </summary>
        private double MeasureLongestItemWidth()
        {
            if (m_Listbox1 == null || m_Listbox1.Items.Count == 0) return 0;

            double maxWidth = 0;
            var typeface = new System.Windows.Media.Typeface(m_Listbox1.FontFamily, m_Listbox1.FontStyle, m_Listbox1.FontWeight, m_Listbox1.FontStretch);
            // Falls back to 12 so the measured width is never zero when no font size has been set.
            double fontSize = m_Listbox1.FontSize > 0 ? m_Listbox1.FontSize : 12;

            foreach (var item in m_Listbox1.Items)
            {
                // Wrapper items are measured through their ToString, so a wrapper must return its
                // display text from ToString.
                string text = item?.ToString() ?? string.Empty;
                var ft = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                if (ft.Width > maxWidth) maxWidth = ft.Width;
            }

            return maxWidth;
        }

        /// <summary>
        /// Walks up the visual tree to find the parent Popup element
        /// </summary>
        private System.Windows.Controls.Primitives.Popup FindParentPopup(DependencyObject child)
        {
            if (child == null) return null;

            var current = child as FrameworkElement;
            while (current != null)
            {
                if (current is System.Windows.Controls.Primitives.Popup popup)
                {
                    return popup;
                }
                // Follows logical parents. A Popup's child has the Popup as its logical parent,
                // which the visual tree does not show.
                current = current.Parent as FrameworkElement;
            }

            // Fallback: find a Popup named "Popup" + this.Name (e.g. TxtUsduCode -> PopupUsduCode),
            // searching up from this.Parent since this only has a logical parent, not a visual parent.
            return FindPopupByPlacementTarget();
        }

        /// <summary>
        /// Finds a Popup in the logical-parent tree whose name matches "Popup" + this.Name
        /// (strips leading "Txt" if present). Uses FindName which works with x:Name=.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup FindPopupByPlacementTarget()
        {
            string controlName = this.Name;
            if (string.IsNullOrEmpty(controlName)) return null;

            // Only an exact, case-sensitive "Txt" prefix is removed. For example, "TxtCode" looks
            // for "PopupCode", and "Code" also looks for "PopupCode".
            string popupName = controlName.StartsWith("Txt")
                ? "Popup" + controlName.Substring(3)
                : "Popup" + controlName;

            // walk up the logical tree to find a Popup with that name
            DependencyObject search = this.Parent as FrameworkElement;
            while (search != null)
            {
                var popup = (search as FrameworkElement)?.FindName(popupName) as System.Windows.Controls.Primitives.Popup;
                if (popup != null) return popup;
                search = (search as FrameworkElement)?.Parent as FrameworkElement;
            }
            return null;
        }

        public void UpdateBrowse(CBrHelp1 newBrowse, bool p_ClearList = false)
        {
            m_Browse = newBrowse;
            if (p_ClearList)
            {
                if (m_Listbox1 != null)
                {
                    m_Listbox1.Items.Clear();
                }
            }
            // Cleared so that a blank-text request in grid mode does not reuse a name from the
            // previous source.
            m_LastMasterName = "";
        }
        /// <summary>
        /// Only "{TAB}" and "+{TAB}" are handled, and any other text is ignored. The wait flag is
        /// not used.
        /// </summary>
        public void MySendkeys(string p_Text, bool bDontWaitKey = false)
        {
            if (p_Text == "{TAB}")
            {
                var tr = new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next);
                innerTextBox.MoveFocus(tr); // Move focus to the next logical element
            }
            else if (p_Text == "+{TAB}")  // Handle shift+{TAB} as well  
            {
                var tr = new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Previous);
                innerTextBox.MoveFocus(tr); // Move focus to the previous logical element  
            }
        }
        public int MaxDecimal
        {
            get
            {
                return m_MaxDecimal;
            }
            set
            {
                // The value is cast to short, and the stored number is rounded to the new
                // precision right away. For example, 2 turns 3.14159 into 3.14. Math.Round throws
                // for a value outside 0 to 15.
                m_MaxDecimal = (short)value;
                m_DoubleVal = Math.Round(m_DoubleVal, m_MaxDecimal);
            }
        }
        /// <summary>
        /// Returns true for any box kind not listed, so plain text boxes accept every key.
        /// </summary>
        public bool ValidateKey(int keyAscii)
        {
            bool result = true;
            switch (BoxType)
            {
                case 1: // BT_NUM  
                    result = ValidNumKey(keyAscii);
                    break;
                case 2: // BT_DATE  
                case 8: // WITH_DATE  
                    result = ValidDateKey(keyAscii);
                    break;
                case 3: // BT_CHOICE  
                    result = ValidChoiceKey(keyAscii);
                    break;
                case 4: // BT_LIST  
                    result = ValidListKey(keyAscii, true);
                    break;
                case 5: // BT_BROWSE1  
                    result = ValidBrowseKey(keyAscii);
                    break;
                case 9: // WITH_TIME - digits (0-9) and ':' characters only  
                    result = ValidTimeKey(keyAscii);
                    // The time rule is tested after ValidTimeKey, so a ':' is refused only while
                    // the text is empty. Any other key that ValidTimeKey passes gets through.
                    if (result)
                    {
                        // Prevent colon as the first character  
                        if (((keyAscii >= (int)'0') && (keyAscii <= (int)'9')) ||
                            (innerTextBox.Text.Length > 0))
                        {
                            // Allow digits and ':' if not the first character  
                            result = true;
                        }
                        else
                        {
                            // Reject key if it's the first character and not a digit  
                            result = false;
                        }
                    }
                    break;
                case 6: // BT_YESNO  
                    if (keyAscii == (int)'y' || keyAscii == (int)'Y' || keyAscii == (int)'n' || keyAscii == (int)'N')
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case 7: // BT_CAPITALDEP  
                    if (keyAscii == (int)'d' || keyAscii == (int)'D' || keyAscii == (int)'c' || keyAscii == (int)'C')
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
            }
            return result;
        }
        private void UpdateList(string sText, bool p_ConsiderListBoxItem, Microsoft.VisualBasic.Collection p_ColItems = null)
        {
            dynamic colItems;
            int i = 0;
            string sShow;
            string sAddnInfoBt;
            int nAddnInfoBtLineSize;
            bool partialMatch = false;

            if (p_ColItems == null)
            {
                if (m_EnableEndOfList)
                {
                    // Partial matching is asked for only when the text has content, so a blank
                    // field always gets the full list.
                    partialMatch = !BlankStr(sText);
                }
                // A non-short-circuit '&' is used, so both sides are always evaluated. The outcome
                // is the same as with '&&'.
                if (m_Listbox1.Items.Count > 0 & p_ConsiderListBoxItem)
                {
                    var selectedItem = (m_Listbox1.SelectedItem != null) ? m_Listbox1.SelectedItem.ToString() : "";
                    colItems = m_Browse?.GetList(sText, selectedItem, partialMatch);
                }
                else if (BlankStr(sText) && m_UseInGrid == 1)
                {
                    colItems = m_Browse?.GetList(m_LastMasterName, "", partialMatch);
                }
                else
                {
                    colItems = m_Browse?.GetList(sText, "", partialMatch);
                }
            }
            else
            {
                colItems = p_ColItems;
            }

           
            m_Listbox1.Items.Clear();
            
            if (colItems != null)
            {
                // colItems must be a VB Collection, or this cast throws. VB Collections are
                // indexed from 1, which is why the loop runs from 1 to count.
                Microsoft.VisualBasic.Collection vbColl = (Microsoft.VisualBasic.Collection)colItems;
                int count = vbColl.Count;
                for (i = 1; i <= count; i++)
                {
                    string itemStr = vbColl[i]?.ToString();
                    // Skips items whose leading m_MaxChar characters match an item already added,
                    // so duplicates by name appear once.
                    if (FindItemInList(itemStr, true) == -1)
                    {
                        m_Listbox1.Items.Add(itemStr);
                    }
                }
            }
            
            if (m_Listbox1.Items.Count > 0)
            {
                // The first row is always selected, even when the end-of-list entry heads the list
                // and is skipped for sizing.
                m_Listbox1.SelectedIndex = 0;
                // Skip the end-of-list entry when it heads the list
                if (((dynamic)g_CC)?.EnableEndOfList == true && CompareStr(GetEndOfListStr(), m_Listbox1.Items[0].ToString()) == 0 && m_Listbox1.Items.Count > 1)
                {
                    SplitListItem(m_Listbox1.Items[1].ToString(), out sShow, out sAddnInfoBt, out nAddnInfoBtLineSize);
                }
                else
                {
                    SplitListItem(m_Listbox1.Items[0].ToString(), out sShow, out sAddnInfoBt, out nAddnInfoBtLineSize);
                }
                if (m_TextBoxBT != null)
                {
                    Canvas.SetLeft(m_TextBoxBT, Canvas.GetLeft(m_Listbox1));
                    // The info box width is the per-character width times the first info line's
                    // length. For example, 40 characters give 40 × TEXT_CHAR_BT_WIDTH.
                    m_TextBoxBT.Width = TEXT_CHAR_BT_WIDTH * nAddnInfoBtLineSize;
                }
                if (m_ShowAddnInfo)
                {
                    // Three characters of margin are added. SetListWidth then halves this for the
                    // list itself.
                    SetListWidth(TEXT_CHAR_WIDTH * (sShow.Length + 3));
                    if (m_Listbox1.ActualWidth < innerTextBox.ActualWidth)
                    {
                        SetListWidth(innerTextBox.ActualWidth);
                    }
                }
            }
            if (m_LastValueForBox5 == null)
            {
                m_LastValueForBox5 = "";
            }
            if (BlankStr(m_LastValueForBox5))
            {
                // Fetched only once, while the stored value is blank, and kept for later requests.
                m_LastValueForBox5 = m_Browse?.GoBottom()?.ToString() ?? "";
            }
        }
        /// <summary>
        /// Splits a list item into the text shown in the list and the additional info text,
        /// which follows the '\u00FE' separator. The line size is the length of the
        /// additional info up to the first '\u00FF'.
        /// </summary>
        /// <param name="p_ListItem">Raw list item string from the browse</param>
        /// <param name="p_ShowInList">The name shown on the list</param>
        /// <param name="p_AddnInfoBt">The additional info text</param>
        /// <param name="p_AddnInfoBtLineSize">Character width needed to display the additional info line</param>
        public void SplitListItem(string p_ListItem, out string p_ShowInList, out string p_AddnInfoBt, out int p_AddnInfoBtLineSize)
        {
            p_ShowInList = "";
            p_AddnInfoBt = "";
            p_AddnInfoBtLineSize = 0;

            const char addnInfoSepChar = '\u00FE';
            const char addnInfoBtChar = '\u00FF';

            // Text after a second separator is dropped. Only parts[0] and parts[1] are used.
            string[] parts = p_ListItem.Split(addnInfoSepChar);
            if (parts.Length >= 1)
            {
                p_ShowInList = parts[0];
                // With the extra-info line on, the last 10 characters of the name part are cut
                // off, so names of 10 characters or fewer stay as they are.
                if (p_ShowInList.Length > 10 && m_ShowAddnInfoBt)
                {
                    p_ShowInList = p_ShowInList.Substring(0, p_ShowInList.Length - 10);
                }
            }

            if (parts.Length >= 2)
            {
                p_AddnInfoBt = parts[1];
                string[] lines = p_AddnInfoBt.Split(addnInfoBtChar);
                if (lines.Length >= 1)
                {
                    p_AddnInfoBtLineSize = lines[0].Length;
                }
            }
        }
        private int FindItemInList(string sText, bool bFullCompare, int nStartIndex = 0, bool bMoveUp = false)
        {
            int result;
            string sItem;
            int nTextLen;
            result = -1;
            // Throws on a null sText, since Length is read before the blank check.
            nTextLen = sText.Length;
            if (!string.IsNullOrWhiteSpace(sText))
            {
                // Intellisense search on list boxes first tries a prefix match, then a match
                // anywhere after the first character (index > 0), searching downward from
                // nStartIndex.
                if ((m_BoxType == 4 & m_IntellisenseBoxType4) && !bFullCompare)
                {
                    if (!bMoveUp)
                    {
                        for (int i = nStartIndex; i < m_Listbox1.Items.Count; i++)
                        {
                            sItem = m_Listbox1.Items[i].ToString().Substring(0, Math.Min(nTextLen, m_Listbox1.Items[i].ToString().Length));
                            if (CompareStr(sItem, sText) == 0)
                            {
                                result = i;
                                break;
                            }
                        }
                        // Search also over the mid character if not found at starting index position
                        if (result == -1)
                        {
                            for (int i = nStartIndex; i < m_Listbox1.Items.Count; i++)
                            {
                                if (m_Listbox1.Items[i].ToString().IndexOf(sText, StringComparison.OrdinalIgnoreCase) > 0)
                                {
                                    result = i;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The upward search uses only the prefix test and starts at nStartIndex,
                        // which must be a valid index.
                        for (int i = nStartIndex; i >= 0; i--)
                        {
                            sItem = m_Listbox1.Items[i].ToString().Substring(0, Math.Min(nTextLen, m_Listbox1.Items[i].ToString().Length));
                            if (CompareStr(sItem, sText) == 0)
                            {
                                result = i;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < m_Listbox1.Items.Count; i++)
                    {
                        if (bFullCompare)
                        {
                            // A full compare cuts each item to m_MaxChar characters, so extra info
                            // past the name does not stop a match.
                            sItem = m_Listbox1.Items[i].ToString().Substring(0, Math.Min(m_MaxChar, m_Listbox1.Items[i].ToString().Length));
                        }
                        else
                        {
                            sItem = m_Listbox1.Items[i].ToString().Substring(0, Math.Min(nTextLen, m_Listbox1.Items[i].ToString().Length));
                        }
                        if (CompareStr(sItem, sText) == 0)
                        {
                            result = i;
                            break;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Displays the appropriate list, and positions it
        /// </summary>
        public void ShowList(bool p_ConsiderListBoxItem)
        {
            if (m_BoxType == 4) // BT_LIST
            {
                // When m_ListCol is empty the ListBox keeps its current items.
                if (m_ListCol.Count > 0)
                {
                    m_Listbox1.ItemsSource = null;
                    m_Listbox1.Items.Clear();
                    foreach (string s in m_ListCol)
                    {
                        m_Listbox1.Items.Add(s);
                    }
                }
                int n = FindItemInList(innerTextBox.Text, false);
                if (n < 0)
                {
                    // Text that matches no item is cleared, so a list box never keeps a value that
                    // is not in the list.
                    innerTextBox.Text = "";
                    if (m_Listbox1.Items.Count > 0)
                    {
                        m_Listbox1.SelectedIndex = 0;
                    }
                }
                else
                {
                    m_Listbox1.SelectedIndex = n;
                    m_Listbox1.ScrollIntoView(m_Listbox1.SelectedItem);
                }
            }
            else
            {
                UpdateList(innerTextBox.Text, p_ConsiderListBoxItem);
                m_Listbox1.ScrollIntoView(m_Listbox1.SelectedItem);
            }
            SetListVisibility(true);
            MarkCheckedItem();
        }
        /// <summary>
        /// Marks the currently checked/selected item in the list with a "Checked" tag
        /// This allows the DataTemplate trigger to apply checked styling
        /// 
        /// Deferred to Loaded priority so item containers are realized before we search them
        /// </summary>
        private void MarkCheckedItem()
        {
            if (m_Listbox1 == null) return;

            // Runs at Loaded priority so item containers exist. Items that have not been realized,
            // because they are scrolled out of view with virtualization, get no tag.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                string currentValue = innerTextBox.Text.Trim();
                for (int i = 0; i < m_Listbox1.Items.Count; i++)
                {
                    var item = m_Listbox1.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    if (item != null)
                    {
                        // Get the display text (either string or from wrapper)
                        string displayText = m_Listbox1.Items[i].ToString();
                        if (m_ShowAddnInfo)
                        {
                            // Compare only the leading name part of the item
                            displayText = displayText.Substring(0, Math.Min(m_MaxChar, displayText.Length)).Trim();
                        }
                        else
                        {
                            displayText = displayText.Trim();
                        }

                        String newTag = String.Equals(displayText, currentValue, StringComparison.OrdinalIgnoreCase) ? "Checked" : null;
                        item.Tag = newTag;
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }
        public System.Windows.Controls.ListBox GetListBox()
        {
            return m_Listbox1;
        }
        public string GetInnerText()
        {
            return innerTextBox.Text;
        }
        /// <summary>
        /// Forwards a key character or text to the inner TextBox so it appears inside the control
        /// </summary>
        public void SendKeyToInnerTextBox(string text)
        {
            this.innerTextBox.Focus();
            // Sent as a text composition so TextInput handlers, including key validation, see it
            // as if it had been typed.
            System.Windows.Input.TextCompositionManager.StartComposition(
                new System.Windows.Input.TextComposition(System.Windows.Input.InputManager.Current, this.innerTextBox, text));
        }
        public void SetListVisibility(bool show)
        {
            if (m_Listbox1 == null)
            {
                return;
            }

            if (show)
            {
                // A disabled control never opens its list or joins the set of open lists.
                if (!this.IsEnabled) return;
                // The shared set records which boxes have an open list. Closing always removes
                // this box, even if it was never added.
                _openListInstances.Add(this);
            }
            else
            {
                _openListInstances.Remove(this);
            }

            // Re-acquire parent popup if it wasn't found earlier (timing issue during window construction)
            if (m_ParentPopup == null)
            {
                m_ParentPopup = FindParentPopup(m_Listbox1);
            }
            
            // Use the parent popup if available, otherwise use inline list
            if (m_ParentPopup != null)
            {
                if (show)
                {
                    // Show the popup
                    m_ParentPopup.PlacementTarget = this;
                    m_ParentPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    SyncListBoxWidth(); // Re-sync width before showing to handle any DPI changes
                    m_ParentPopup.StaysOpen = true;
                    m_Listbox1.Visibility = Visibility.Visible;
                    m_ParentPopup.IsOpen = true;
                }
                else
                {
                    m_ParentPopup.IsOpen = false;
                }
            }
            else
            {
                // Inline list visibility
                m_Listbox1.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }

            if (m_TextBoxBT != null)
            {
                if (m_ShowAddnInfoBt)
                {
                    // With the extra-info line on, the info box hides only when the list opens
                    // empty. It stays shown while the list is closed.
                    m_TextBoxBT.Visibility = (!show || m_Listbox1.Items.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    m_TextBoxBT.Visibility = Visibility.Hidden;
                }
      
                if (m_TextBoxBT.Visibility != Visibility.Visible)
                {
                    m_TextBoxBT.Text = "";
                }
            }

            // Reads the real state after the change, since opening a popup can leave it closed.
            bool isListVisible = m_ParentPopup != null ? m_ParentPopup.IsOpen : m_Listbox1.Visibility == Visibility.Visible;

            if (isListVisible && m_ShowAddnInfo && m_BoxType == 5)
            {
                // Assumes m_Browse is set whenever a lookup box with extra info shows its list.
                string filterText = m_Browse.GetAddInfoFilter()?.ToString() ?? "";
                if (!string.IsNullOrWhiteSpace(filterText))
                {
                    m_Listbox1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(128, 64, 64));
                    System.Windows.Controls.ToolTipService.SetToolTip(m_Listbox1, "List being filtered on '" + filterText.Trim() + "'");
                }
                else
                {
                    m_Listbox1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(15, 15, 15));
                    System.Windows.Controls.ToolTipService.SetToolTip(m_Listbox1, "");
                }
                if (m_TextBoxBT != null && m_TextBoxBT.Visibility == System.Windows.Visibility.Visible)
                {
                    m_TextBoxBT.Foreground = m_Listbox1.Foreground;
                    System.Windows.Controls.ToolTipService.SetToolTip(m_TextBoxBT, System.Windows.Controls.ToolTipService.GetToolTip(m_Listbox1));
                }
            }
        }
        private string GetTextFromListItem(string listItem)
        {
            if (m_BoxType == 5 && m_Browse != null)
            {
                bool even = false;
                string nameOnly = m_ShowAddnInfo
                    ? listItem.Substring(0, Math.Min(MASTER_NAME_LEN, listItem.Length)).Trim()
                    : listItem;
                // Only the first MASTER_NAME_LEN characters are used to find the value, and the
                // result is cut to m_MaxChar. The even flag returned is ignored.
                return LeftStr(m_Browse.GetActualValue(nameOnly, ref even), m_MaxChar);
            }
            else if (m_BoxType == 4 && m_StartingCharToUpdateTextBox != 0)
            {
                // Mid is 1-based. A start of 5 takes up to m_MaxChar characters from the fifth
                // character on.
                return Mid(listItem, m_StartingCharToUpdateTextBox, m_MaxChar).Trim();
            }
            else
            {
                return LeftStr(listItem, m_MaxChar);
            }
        }
        /// <summary>
        /// Sets the width of the list and widens the additional info box to match
        /// </summary>
        private void SetListWidth(double p_Value)
        {
            // The list gets half the given width, while the info box is widened to the full value
            // but never narrowed.
            m_Listbox1.Width = (p_Value / 2);
            if (m_TextBoxBT != null)
            {
                Canvas.SetLeft(m_TextBoxBT, Canvas.GetLeft(m_Listbox1));
                if (m_TextBoxBT.Width < p_Value)
                {
                    m_TextBoxBT.Width = p_Value;
                }
            }
        }
        private bool IsListVisible()
        {
            if (m_Listbox1 == null)
            {
                return false;
            }
            
            // Re-acquire parent popup if it wasn't found earlier
            if (m_ParentPopup == null)
            {
                m_ParentPopup = FindParentPopup(m_Listbox1);
            }
            
            // Check parent popup if available
            if (m_ParentPopup != null)
            {
                return m_ParentPopup.IsOpen;
            }
            // Otherwise check if listbox is visible
            return m_Listbox1.Visibility == Visibility.Visible;
        }
    }
}
