/*
 * Handles keyboard and mouse input for the QuaraNex text box and its drop-down list, and starts
 * the add or modify flows for masters. The KeyDown handler combines the pressed key with
 * m_BoxType, m_nMasterType and the grid flags to change letter case, move or page through
 * m_Listbox1, leave the box through MySendkeys or the grid helpers, or call AddNewMaster and
 * ModifyMasterByName. List clicks copy the chosen item into the text box and hide the list. Both
 * master methods first raise RequestMasterAction so a host can take over. Otherwise they go
 * through MasterFormHelper and NavigationService, and use dispatcher callbacks to put focus back
 * in the text box on return.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Linq;
using System.Text;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Reflection.Emit;
using System.Data.SqlClient;
using System.Data.Entity;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.Entity.Infrastructure;
using System.Windows.Controls.Primitives;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.VisualBasic;
using Controller.Constants;
using Clipboard = System.Windows.Clipboard;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using Image = System.Windows.Controls.Image;
using Label = System.Windows.Controls.Label;
using ListBox = System.Windows.Controls.ListBox;
using ListView = System.Windows.Controls.ListView;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;
using ProgressBar = System.Windows.Controls.ProgressBar;
using RichTextBox = System.Windows.Controls.RichTextBox;
using Size = System.Windows.Size;
using TextBox = System.Windows.Controls.TextBox;
using ToolTip = System.Windows.Controls.ToolTip;
using UserControl = System.Windows.Controls.UserControl;
using Win32 = Microsoft.Win32;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using CheckBox = System.Windows.Controls.CheckBox;
using Control = System.Windows.Controls.Control;
using Cursors = System.Windows.Input.Cursors;
using DragEventArgs = System.Windows.DragEventArgs;
using Encoding = System.Text.Encoding;
using FontFamily = System.Windows.Media.FontFamily;
using Grid = System.Windows.Controls.Grid;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Rectangle = System.Windows.Shapes.Rectangle;
using RowDefinition = System.Windows.Controls.RowDefinition;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using TextBlock = System.Windows.Controls.TextBlock;
using TextDecoration = System.Windows.TextDecoration;

namespace Presentation.Controls;

public partial class QuaraNex : UserControl
{
	/// <summary>
	/// Runs for every key pressed in the inner text box. Branches that set e.Handled keep the key
	/// from the TextBox itself. MyKeyDown is raised at the end whether or not the key was handled,
	/// so subscribers also see swallowed keys.
	/// </summary>
	private void InnerTextBox_KeyDown(object sender, KeyEventArgs e)
	{
		// Backspace at the very start, Up, and Shift+Tab are the backward-moving keys, so they set
		// skipValidation; this handler only ever sets it and never clears it.
		if ((e.Key == Key.Back && innerTextBox.CaretIndex == 0) || e.Key == Key.Up || (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Shift))
		{
			skipValidation = true;
		}
		string sSearch = "";
		m_AddInfoFilterStart = false;
		// The Ctrl case shortcuts apply only to box type 0 while it can be changed. They act on
		// the selection when there is one, otherwise on the whole text; for example, Ctrl+U with
		// "ab" selected in "abc" gives "ABc".
		if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
		{
			if (m_BoxType == 0 && m_CanBeChanged)
			{
				switch (e.Key)
				{
				case Key.F:
					e.Handled = true;
					if (innerTextBox.SelectionLength > 0)
					{
						innerTextBox.SelectedText = MakeFirstLetterCapitalForEachWord(innerTextBox.SelectedText);
					}
					else
					{
						innerTextBox.Text = MakeFirstLetterCapitalForEachWord(innerTextBox.Text);
					}
					break;
				case Key.L:
					e.Handled = true;
					if (innerTextBox.SelectionLength > 0)
					{
						innerTextBox.SelectedText = innerTextBox.SelectedText.ToLower();
					}
					else
					{
						innerTextBox.Text = innerTextBox.Text.ToLower();
					}
					break;
				case Key.U:
					e.Handled = true;
					if (innerTextBox.SelectionLength > 0)
					{
						innerTextBox.SelectedText = innerTextBox.SelectedText.ToUpper();
					}
					else
					{
						innerTextBox.Text = innerTextBox.Text.ToUpper();
					}
					break;
				}
			}
		}
		// Ctrl+Enter is swallowed so no line break or default action happens, and, like Tab over a
		// selection, it leaves m_ClearText false.
		if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && e.Key == Key.Return)
		{
			e.Handled = true;
			m_ClearText = false;
		}
		if (e.Key == Key.Tab && innerTextBox.SelectionLength > 0)
		{
			m_ClearText = false;
		}
		// Tab on an open list commits the highlighted item. The box text is cut to m_MaxChar
		// characters while m_ListValue keeps the full item; for example, m_MaxChar 5 and item
		// "Mumbai" put "Mumba" in the box.
		if (e.Key == Key.Tab && (m_BoxType == 4 || m_BoxType == 5) && IsListVisible() && m_Listbox1.SelectedIndex >= 0)
		{
			string sListTab = m_Listbox1.Items[m_Listbox1.SelectedIndex].ToString();
			innerTextBox.Text = sListTab.Substring(0, Math.Min(m_MaxChar, sListTab.Length));
			m_ListValue = sListTab;
			SetListVisibility(show: false);
		}
		// F10 without Shift is always swallowed here. Inside a grid, focus moves to the grid first
		// and F10 is sent again, so the grid receives the key instead of the editor.
		if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift) && e.Key == Key.F10)
		{
			e.Handled = true;
			if (m_UseInGrid == 1)
			{
				SetFocusToGrid();
				MySendkeys("{F10}", bDontWaitKey: false);
			}
		}
		switch (e.Key)
		{
		case Key.Return:
			// In box type 6, Enter moves focus to the next element instead of reaching the
			// TextBox.
			if (m_BoxType == 6)
			{
				e.Handled = true;
				innerTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
			break;
		case Key.Right:
		case Key.End:
			// Blocking Right and End for types 6 and 7 works with the caret reset after the
			// switch, so the caret cannot be moved away from the start.
			if (m_BoxType == 6 || m_BoxType == 7)
			{
				e.Handled = true;
			}
			break;
		// Delete is refused with a message when the box cannot be changed, and ignored for types 6
		// and 7.
		case Key.Delete:
			if (!m_CanBeChanged)
			{
				e.Handled = true;
				ShowCantChangeMsg();
			}
			else if (m_BoxType == 6 || m_BoxType == 7)
			{
				e.Handled = true;
			}
			else if (m_BoxType == 5 && innerTextBox.SelectionStart < innerTextBox.Text.Length)
			{
				if (innerTextBox.SelectionStart == 0)
				{
					sSearch = innerTextBox.Text.Substring(1);
				}
				else
				{
					sSearch = innerTextBox.Text.Substring(0, innerTextBox.SelectionStart) + innerTextBox.Text.Substring(innerTextBox.SelectionStart + 1);
				}
				UpdateList(sSearch, false);
			}
			break;
		// In a grid editor, F3 walks up the visual tree to the nearest BusyGrid and hands the key
		// to it. The key is marked handled only if such an ancestor exists; otherwise it keeps
		// bubbling.
		case Key.F3:
			if (m_UsedForGrid)
			{
				SetListVisibility(show: false);
				DependencyObject parent;
				for (parent = VisualTreeHelper.GetParent(this); parent != null && parent is not BusyGrid; parent = VisualTreeHelper.GetParent(parent))
				{
				}
				if (parent is BusyGrid)
				{
					((BusyGrid)parent).HandleF3FromEditor();
					e.Handled = true;
				}
			}
			else if ((m_BoxType == 5 || m_BoxType == 4 || m_BoxType == 0) && m_nMasterType > 0)
			{
				AddNewMaster();
				if (m_nMasterType != SN_MAST)
				{
					e.Handled = true;
				}
			}
			else if (m_nMasterType == 0)
			{
				AddNewMaster();
				e.Handled = true;
			}
			break;
		// Alt+N and Alt+M are checked here and again under Key.System, because WPF normally
		// reports Alt combinations as Key.System with the letter in e.SystemKey.
		case Key.N:
			if ((m_BoxType == 5 || m_BoxType == 4 || m_BoxType == 0) && m_nMasterType > 0 && (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)))
			{
				AddNewMaster();
				e.Handled = true;
			}
			break;
		case Key.M:
			if ((m_BoxType == 5 || m_BoxType == 0 || m_BoxType == 4) && m_nMasterType > 0 && (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)))
			{
				e.Handled = true;
				ModifyMasterByName();
			}
			break;
		case Key.System:
			if (e.SystemKey == Key.N)
			{
				if ((m_BoxType == 5 || m_BoxType == 4 || m_BoxType == 0) && m_nMasterType > 0)
				{
					AddNewMaster();
					e.Handled = true;
				}
			}
			else if (e.SystemKey == Key.M && (m_BoxType == 5 || m_BoxType == 0 || m_BoxType == 4) && m_nMasterType > 0)
			{
				e.Handled = true;
				ModifyMasterByName();
			}
			break;
		case Key.Up:
			// Box types without a list leave backwards on Up when m_ExitFromUpArrowKey is set:
			// Shift+Tab outside a grid, or the previous grid column inside one.
			if (m_BoxType != 4 && m_BoxType != 5)
			{
				if (!m_SkipUpDownArrow && m_ExitFromUpArrowKey)
				{
					e.Handled = true;
					if (m_UseInGrid == 0)
					{
						MySendkeys("+{TAB}", bDontWaitKey: true);
					}
					else
					{
						SetFocusToGridAndDecrementCol();
					}
				}
			}
			else if (IsListVisible())
			{
				int iFindItm;
				e.Handled = true;
				// Type 5 grows its list upward on demand. When the first item is selected,
				// m_Browse.GetPrev supplies the entry before it, and a non-blank result is
				// inserted at the top.
				if (m_BoxType == 5 && m_Listbox1.Items.Count > 0 && m_Listbox1.SelectedIndex == 0)
				{
					if (m_ShowAddnInfo)
					{
						sSearch = m_Browse.GetPrev(m_Listbox1.Items[0].ToString().Substring(0, 50), innerTextBox.Text);
					}
					else
					{
						sSearch = m_Browse.GetPrev(m_Listbox1.Items[0].ToString(), innerTextBox.Text);
					}
					if (!string.IsNullOrWhiteSpace(sSearch))
					{
						m_Listbox1.Items.Insert(0, sSearch);
					}
				}
				// Type 4 with intellisense and more than one typed character searches for a match
				// to the typed text, starting one item above the current selection. The selection
				// moves only when a match is found, since -1 means none; otherwise Up steps back
				// one item.
				if (m_BoxType == 4 && m_IntellisenseBoxType4 && innerTextBox.Text.Trim().Length > 1)
				{
					iFindItm = FindItemInList(innerTextBox.Text, false, m_Listbox1.SelectedIndex - 1, true);
					if (iFindItm != -1)
					{
						m_Listbox1.SelectedIndex = iFindItm;
						m_Listbox1.ScrollIntoView(m_Listbox1.SelectedItem);
					}
				}
				else if (m_Listbox1.SelectedIndex > 0)
				{
					m_Listbox1.SelectedIndex--;
					m_Listbox1.ScrollIntoView(m_Listbox1.SelectedItem);
				}
			}
			else if (m_ExitFromUpArrowKey)
			{
				e.Handled = true;
				if (m_UseInGrid == 0)
				{
					MySendkeys("+{TAB}", bDontWaitKey: true);
				}
				else
				{
					SetFocusToGridAndDecrementCol();
				}
			}
			break;
		case Key.Down:
			// Down mirrors Up but leaves only after CheckValidEntry sets m_ValidEntry. Outside a
			// grid it raises EntryDone and sends Tab. In a grid it refreshes the values and raises
			// ValidateEntry, takes IsValid as the result, and moves to the next column only when
			// valid. When the entry is invalid the key stays unhandled.
			if (m_BoxType != 4 && m_BoxType != 5)
			{
				// UsedForBarCode and m_SkipUpDownArrow both keep Down from leaving the box.
				if (m_ExitFromDownArrowKey && !UsedForBarCode && !m_SkipUpDownArrow)
				{
					CheckValidEntry();
					if (m_ValidEntry)
					{
						e.Handled = true;
						if (m_UseInGrid == 0)
						{
							EntryDone?.Invoke(this, EventArgs.Empty);
							MySendkeys("{TAB}", bDontWaitKey: true);
						}
						else
						{
							UpdateTextBoxVals();
							ValidateEntryEventArgs iValidArg = new ValidateEntryEventArgs();
							ValidateEntry?.Invoke(this, iValidArg);
							m_ValidEntry = iValidArg.IsValid;
							innerTextBox.Focus();
							if (m_ValidEntry)
							{
								SetFocusToGridAndIncrementCol();
							}
						}
					}
				}
			}
			else if (IsListVisible())
			{
				e.Handled = true;
				// Type 5 at its last item asks m_Browse.GetNext for the following entry. It skips
				// this when the last item already matches m_LastValueForBox5 (CompareStr returns
				// 0), and appends the result only if it is not already in the list.
				if (m_BoxType == 5 && m_Listbox1.Items.Count > 0 && m_Listbox1.SelectedIndex == m_Listbox1.Items.Count - 1)
				{
					string s3 = m_Listbox1.Items[m_Listbox1.Items.Count - 1].ToString();
					if (m_ShowAddnInfo)
					{
						if (((dynamic)g_CL).CompareStr(m_LastValueForBox5, s3.Substring(0, 50)) != 0)
						{
							sSearch = m_Browse.GetNext(s3.Substring(0, 50), innerTextBox.Text);
						}
					}
					else if (((dynamic)g_CL).CompareStr(m_LastValueForBox5, s3) != 0)
					{
						sSearch = m_Browse.GetNext(s3, innerTextBox.Text);
					}
					if (!string.IsNullOrWhiteSpace(sSearch) && FindItemInList(sSearch, false, 0, false) == -1)
					{
						m_Listbox1.Items.Add(sSearch);
					}
				}
				if (m_BoxType == 4 && m_IntellisenseBoxType4 && innerTextBox.Text.Trim().Length > 1)
				{
					int iFindItm2 = FindItemInList(innerTextBox.Text, false, m_Listbox1.SelectedIndex + 1, false);
					if (iFindItm2 != -1)
					{
						m_Listbox1.SelectedIndex = iFindItm2;
						m_Listbox1.ScrollIntoView(m_Listbox1.SelectedItem);
					}
				}
				else if (m_Listbox1.SelectedIndex < m_Listbox1.Items.Count - 1)
				{
					m_Listbox1.SelectedIndex++;
					m_Listbox1.ScrollIntoView(m_Listbox1.SelectedItem);
				}
			}
			else if (m_ExitFromDownArrowKey && !UsedForBarCode)
			{
				CheckValidEntry();
				if (m_ValidEntry)
				{
					e.Handled = true;
					if (m_UseInGrid == 0)
					{
						EntryDone?.Invoke(this, EventArgs.Empty);
						MySendkeys("{TAB}", bDontWaitKey: true);
					}
					else
					{
						UpdateTextBoxVals();
						ValidateEntryEventArgs iValidArg2 = new ValidateEntryEventArgs();
						ValidateEntry?.Invoke(this, iValidArg2);
						m_ValidEntry = iValidArg2.IsValid;
						innerTextBox.Focus();
						if (m_ValidEntry)
						{
							SetFocusToGridAndIncrementCol();
						}
					}
				}
			}
			break;
		// PgUp moves the selection back by m_Browse.MaxElmt for type 5 and by 6 for type 4,
		// clamped at 0; for example, with step 6, index 10 goes to 4 and index 3 goes to 0.
		case Key.Prior:
			if ((m_BoxType == 4 || m_BoxType == 5) && IsListVisible() && m_Listbox1.Items.Count > 0)
			{
				e.Handled = true;
				if (m_Listbox1.SelectedIndex > 0)
				{
					if (m_BoxType == 5)
					{
						int iNewSelInx = m_Listbox1.SelectedIndex - m_Browse.MaxElmt;
						if (iNewSelInx < 0)
						{
							iNewSelInx = 0;
						}
						m_Listbox1.SelectedIndex = iNewSelInx;
					}
					else if (m_Listbox1.Items.Count <= 6)
					{
						m_Listbox1.SelectedIndex = 0;
					}
					else
					{
						int newIndex = m_Listbox1.SelectedIndex - 6;
						if (newIndex < 0)
						{
							newIndex = 0;
						}
						m_Listbox1.SelectedIndex = newIndex;
					}
				}
			}
			break;
		case Key.Next:
			// PgDn pages an open list forward by the same step PgUp pages it back, stopping at its last item.
			if ((m_BoxType == 4 || m_BoxType == 5) && IsListVisible() && m_Listbox1.Items.Count > 0)
			{
				e.Handled = true;
				// With no selection (index -1) and step 6, PgDn selects index 5; with 20 items and
				// index 17 selected, Min(23, 19) selects 19.
				int iStep = (m_BoxType == 5) ? m_Browse.MaxElmt : 6;
				m_Listbox1.SelectedIndex = Math.Min(m_Listbox1.SelectedIndex + iStep, m_Listbox1.Items.Count - 1);
				m_Listbox1.ScrollIntoView(m_Listbox1.SelectedItem);
			}
			break;
		case Key.F2:
			break;
		}
		// After any key handled here, types 6 and 7 put the caret back at the start, as the click
		// handler does.
		if (m_BoxType == 6 || m_BoxType == 7)
		{
			innerTextBox.CaretIndex = 0;
		}
		MyKeyDown?.Invoke(sender, e);
	}

	private void InnerTextBox_KeyUp(object sender, KeyEventArgs e)
	{
		MyKeyUp?.Invoke(sender, e);
	}

	/// <summary>
	/// A click also returns the caret to the start for types 6 and 7 and clears m_ClearText before
	/// forwarding the event as MyClick.
	/// </summary>
	private void InnerTextBox_Click(object sender, RoutedEventArgs e)
	{
		if (m_BoxType == 6 || m_BoxType == 7)
		{
			innerTextBox.CaretIndex = 0;
		}
		m_ClearText = false;
		MyClick?.Invoke(sender, e);
	}

	/// <summary>
	/// Gives both logical and keyboard focus to the inner text box rather than the user control
	/// itself. Unlike UIElement.Focus, it returns no result.
	/// </summary>
	public void Focus()
	{
		innerTextBox.Focus();
		Keyboard.Focus(innerTextBox);
	}

	/// <summary>
	/// Walks the logical tree from root recursively. For each QuaraNex placed directly in a Grid,
	/// it picks the TextBlock in the same row with the nearest column to its left; for example,
	/// labels in columns 0 and 2 with the control in column 3 pick column 2. The Transparent
	/// background makes the whole label area hit-testable. The handler marks the click handled, so
	/// the label only moves focus.
	/// </summary>
	public static void SetupLabelClickToFocus(DependencyObject root)
	{
		foreach (object child in LogicalTreeHelper.GetChildren(root))
		{
			if (child is QuaraNex quaraNex && quaraNex.Parent is Grid parentGrid)
			{
				int borderCol = Grid.GetColumn(quaraNex);
				int borderRow = Grid.GetRow(quaraNex);
				TextBlock labelTb = null;
				int bestCol = -1;
				foreach (UIElement sibling in parentGrid.Children)
				{
					if (sibling is TextBlock tb && Grid.GetRow(tb) == borderRow)
					{
						int tbCol = Grid.GetColumn(tb);
						if (tbCol < borderCol && tbCol > bestCol)
						{
							labelTb = tb;
							bestCol = tbCol;
						}
					}
				}
				if (labelTb != null)
				{
					QuaraNex target = quaraNex;
					labelTb.Background = Brushes.Transparent;
					labelTb.Cursor = System.Windows.Input.Cursors.Arrow;
					labelTb.PreviewMouseLeftButtonDown += delegate(object _, MouseButtonEventArgs e)
					{
						target.Focus();
						e.Handled = true;
					};
				}
			}
			if (child is DependencyObject childNode)
			{
				SetupLabelClickToFocus(childNode);
			}
		}
	}

	private void InnerTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
	{
		m_ClearText = false;
		DblClick?.Invoke(sender, e);
	}

	/// <summary>
	/// m_ListValue is taken from the selection only while m_UserClicked is set. When the pointer is
	/// over the list's scroll bar, the flag is cleared without taking a value. The flag is cleared
	/// in both cases, so one click updates the value at most once.
	/// </summary>
	private void m_Listbox1_SelectionChanged(object senders, SelectionChangedEventArgs e)
	{
		if (!m_UserClicked)
		{
			return;
		}
		DependencyObject depObj = Mouse.DirectlyOver as DependencyObject;
		if (depObj != null && IsInsideScrollBar(depObj))
		{
			m_UserClicked = false;
		}
		else
		{
			if (m_Listbox1.SelectedItem != null)
			{
				m_ListValue = m_Listbox1.SelectedItem.ToString();
			}
			m_UserClicked = false;
		}
	}

	/// <summary>
	/// A single click outside the scroll bar commits the item through GetTextFromListItem, hides
	/// the list and raises ValidateEntry. A valid entry raises EntryDone and tabs onward; an
	/// invalid one puts focus back in the text box.
	/// </summary>
	private void m_Listbox1_MouseClick(object sender, MouseButtonEventArgs e)
	{
		if (e.OriginalSource is DependencyObject depObj && IsInsideScrollBar(depObj))
		{
			return;
		}
		if (m_Listbox1.SelectedIndex >= 0)
		{
			string sSel = m_Listbox1.SelectedItem.ToString();
			innerTextBox.Text = GetTextFromListItem(sSel);
			m_ListValue = GetTextFromListItem(sSel);
			SetListVisibility(show: false);
			m_UserClicked = false;
			UpdateTextBoxVals();
			ValidateEntryEventArgs iValidArg = new ValidateEntryEventArgs();
			ValidateEntry?.Invoke(this, iValidArg);
			if (iValidArg.IsValid)
			{
				EntryDone?.Invoke(this, EventArgs.Empty);
				MySendkeys("{TAB}", bDontWaitKey: true);
			}
			else
			{
				innerTextBox.Focus();
			}
		}
	}

	/// <summary>
	/// A double click commits the raw item cut to m_MaxChar characters and raises EntryDone without
	/// raising ValidateEntry, unlike the single-click path.
	/// </summary>
	private void m_Listbox1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
	{
		if (e.OriginalSource is DependencyObject depObj && IsInsideScrollBar(depObj))
		{
			return;
		}
		if (m_Listbox1.SelectedIndex >= 0)
		{
			string sSel = m_Listbox1.Items[m_Listbox1.SelectedIndex].ToString();
			innerTextBox.Text = sSel.Substring(0, Math.Min(m_MaxChar, sSel.Length));
			SetListVisibility(show: false);
			EntryDone?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Does nothing for master type 0 or less. A RequestMasterAction subscriber that sets Handled
	/// stops the built-in flow. Otherwise the add form is opened with a pending callback and a
	/// return action.
	/// </summary>
	public void AddNewMaster()
	{
		if (m_nMasterType <= 0)
		{
			return;
		}
		SetListVisibility(show: false);
		MasterActionEventArgs args = new MasterActionEventArgs
		{
			ActionType = "Add",
			MasterType = m_nMasterType,
			CurrentText = innerTextBox.Text
		};
		RequestMasterAction?.Invoke(this, args);
		if (args.Handled)
		{
			return;
		}
		string prevText = innerTextBox.Text;
		string prevOldVal = m_OldVal;
		bool masterSaved = false;
		// A non-empty new name becomes the box text, m_OldVal is put back to its value from before
		// the form opened, and m_NewMasterAdded is set. Focus then moves on later at Background
		// priority: grid editors raise MasterCreated, other boxes raise EntryDone and tab onward.
		// An empty name restores the earlier text.
		Presentation.Services.MasterFormHelper.PendingMasterCallback = delegate(string newMasterName)
		{
			if (!string.IsNullOrEmpty(newMasterName))
			{
				masterSaved = true;
				Text = newMasterName;
				m_OldVal = prevOldVal;
				m_NewMasterAdded = true;
				Application.Current.Dispatcher.BeginInvoke(new Action(delegate
				{
					if (m_UsedForGrid)
					{
						MasterCreated?.Invoke(this, EventArgs.Empty);
					}
					else
					{
						EntryDone?.Invoke(this, EventArgs.Empty);
						MySendkeys("{TAB}", bDontWaitKey: true);
					}
				}), DispatcherPriority.Background);
			}
			else
			{
				Text = prevText;
			}
		};
		// masterSaved is shared by both delegates, so the text box gets focus back only if the
		// callback has not reported a saved master by the time the form returns.
		Action onReturn = delegate
		{
			if (!masterSaved)
			{
				Application.Current.Dispatcher.BeginInvoke(new Action(delegate
				{
					innerTextBox.Focus();
					Keyboard.Focus(innerTextBox);
				}), DispatcherPriority.Background);
			}
		};
		Presentation.Services.MasterFormHelper.OpenAddMasterForm(m_nMasterType, m_UsedForGrid, onReturn);
	}

	/// <summary>
	/// Needs a master type above 0 and non-blank text, and offers the request to
	/// RequestMasterAction first, as AddNewMaster does.
	/// </summary>
	public void ModifyMasterByName()
	{
		if (m_nMasterType <= 0 || string.IsNullOrWhiteSpace(innerTextBox.Text))
		{
			return;
		}
		SetListVisibility(show: false);
		MasterActionEventArgs args = new MasterActionEventArgs
		{
			ActionType = "Modify",
			MasterType = m_nMasterType,
			CurrentText = innerTextBox.Text
		};
		RequestMasterAction?.Invoke(this, args);
		if (args.Handled)
		{
			return;
		}
		// For ACC_MAST, a name that resolves to a non-zero code and passes one of the two ifChild
		// checks opens a CustomerMast page with "Customer" or "Supplier" and returns. A name that
		// does not resolve, or passes neither check, falls through to the generic page lookup.
		if (m_nMasterType == MasterConstants.ACC_MAST)
		{
			string sName = innerTextBox.Text;
			long lMCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(sName, MasterConstants.ACC_MAST);
			if (lMCode != 0L)
			{
				bool isCustomer = Controller.Helpers.MasterHelper.ifChild(lMCode, 116L);
				bool isSupplier = Controller.Helpers.MasterHelper.ifChild(lMCode, 117L);
				// Focus goes back to the text box at Background priority, and
				// SuppressPageFocusOnReturn is cleared only at the lower SystemIdle priority. This
				// makes the flag stay set until after the refocus has run.
				Action restoreFocus = delegate
				{
					Dispatcher.BeginInvoke(new Action(delegate
					{
						innerTextBox.Focus();
					}), DispatcherPriority.Background);
					Dispatcher.BeginInvoke(new Action(delegate
					{
						Presentation.Services.MasterFormHelper.SuppressPageFocusOnReturn = false;
					}), DispatcherPriority.SystemIdle);
				};
				if (isCustomer)
				{
					Presentation.Services.MasterFormHelper.SuppressPageFocusOnReturn = true;
					Presentation.Services.NavigationService.Instance.NavigateToAndOnReturn(new Presentation.Views.CustomerMast("Customer", 2, sName), restoreFocus);
					return;
				}
				if (isSupplier)
				{
					Presentation.Services.MasterFormHelper.SuppressPageFocusOnReturn = true;
					Presentation.Services.NavigationService.Instance.NavigateToAndOnReturn(new Presentation.Views.CustomerMast("Supplier", 2, sName), restoreFocus);
					return;
				}
			}
		}
		// A null page from GetModifyPage means nothing is opened and focus stays where it is.
		Page existingPage = Presentation.Services.MasterFormHelper.GetModifyPage(m_nMasterType, innerTextBox.Text);
		if (existingPage != null)
		{
			Presentation.Services.MasterFormHelper.SuppressPageFocusOnReturn = true;
			Presentation.Services.NavigationService.Instance.NavigateToAndOnReturn(existingPage, delegate
			{
				Dispatcher.BeginInvoke(new Action(delegate
				{
					innerTextBox.Focus();
				}), DispatcherPriority.Background);
				Dispatcher.BeginInvoke(new Action(delegate
				{
					Presentation.Services.MasterFormHelper.SuppressPageFocusOnReturn = false;
				}), DispatcherPriority.SystemIdle);
			});
		}
	}
}
