/*
 * Code-behind for a WPF page that shows barcode items in a DataGrid whose text columns are
 * generated from the view model's column definitions. Each public constructor builds a
 * FrmBCGridViewModel for a different input, and the private constructor wires themes, columns,
 * popups and handlers around it. The page then reacts to view model events: CloseRequested
 * navigates onward or back, PropertyChanged toggles the editable column's read-only state and
 * scrolls to search matches, and, in the voucher-code flow, ColumnsRebuildRequested regenerates
 * the columns. Loaded attaches a window message hook for horizontal wheel scrolling and a
 * window-level Esc/F2 handler, and Unloaded detaches both.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Controller.Helpers;
using Controller.Printing.DTOs;
using Presentation.Services;
using Presentation.ViewModels.Barcode_Printing;
namespace Presentation.Views.Barcode_Printing
{
public partial class FrmBCGrid : System.Windows.Controls.Page
{
private FrmBCGridViewModel vm;
/// <summary>
/// First editable generated column. Its IsReadOnly follows vm.SelectQtyForAll, and it is null when
/// no column is editable.
/// </summary>
private DataGridTextColumn _qtyColumn;
private const int WM_MOUSEHWHEEL = 0x020E;
/// <summary>
/// The hook source, key handler and window are remembered so Unloaded can detach exactly what
/// Loaded attached; null means nothing is attached.
/// </summary>
private System.Windows.Interop.HwndSource _hwndSource;
private System.Windows.Input.KeyEventHandler _windowKeyDownHandler;
private System.Windows.Window _hostWindowForKeys;
public FrmBCGridViewModel ViewModel
{
get { return this.vm; }
}
/// <summary>
/// A null formatName is passed on as an empty string.
/// </summary>
public FrmBCGrid(List<BCDataDTO> bcData, int barcodeType, string formatName = "")
: this(new FrmBCGridViewModel(bcData, barcodeType, formatName ?? ""))
{
}
public FrmBCGrid(List<BCItemDetDTO> itemDet, int barcodeType = 1, List<BCItemDetDTO> preSelected = null)
: this(new FrmBCGridViewModel(itemDet, barcodeType, preSelected))
{
}
public FrmBCGrid(int vchCode)
: this(new FrmBCGridViewModel(vchCode))
{
}
/// <summary>
/// Maps each generated column to its definition for GrdItems_BeginningEdit. ColSelect is never
/// added, so edits on it are not intercepted.
/// </summary>
private readonly Dictionary<DataGridColumn, BCGridColumnDef> _columnDefs = new Dictionary<DataGridColumn, BCGridColumnDef>();
private FrmBCGrid(FrmBCGridViewModel viewModel)
{
this.InitializeComponent();
Presentation.Services.ThemeManager.Attach(this);
Presentation.Services.ThemeManager.Attach(this.PopupVchFormatCard);
Presentation.Services.ThemeManager.Attach(this.LstVchFormat);
Presentation.Services.ThemeManager.Attach(this.PopupVchUnitCard);
Presentation.Services.ThemeManager.Attach(this.LstVchUnit);
Presentation.Services.ThemeManager.Attach(this.PopupSearchCard);
Presentation.Services.ThemeManager.Attach(this.LstSearch);
this.Focusable = true;
this.vm = viewModel;
this.DataContext = this.vm;
// Columns must be built before _qtyColumn is read below, because buildDataGridColumns is what
// assigns it.
this.buildDataGridColumns();
if (this.ColSelect != null)
{
this.ColSelect.Visibility = (this.vm.MasterMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
}
this.GrdItems.BeginningEdit += this.GrdItems_BeginningEdit;
this.GrdItems.PreparingCellForEdit += this.GrdItems_PreparingCellForEdit;
// Goes to the report options page only after entry is done with a print request outside master
// mode; every other close returns to the previous page.
this.vm.CloseRequested += delegate(object s, System.EventArgs e)
{
if (this.vm.EntryDone && this.vm.BCPrintRequest != null && !this.vm.MasterMode)
{
Presentation.Services.NavigationService.Instance.NavigateTo(new FrmRepoption(this.vm.BCPrintRequest, this.vm.MasterMode));
}
else
{
Presentation.Services.NavigationService.Instance.GoBack();
}
};
this.vm.PropertyChanged += this.vm_PropertyChanged;
if (this._qtyColumn != null) this._qtyColumn.IsReadOnly = this.vm.SelectQtyForAll;
this.PreviewKeyDown += this.Page_PreviewKeyDown;
this.Loaded += this.FrmBCGrid_Loaded_HookHWheel;
this.Unloaded += this.FrmBCGrid_Unloaded_UnhookHWheel;
this.InitializeSearchItemDropdown();
// The format and unit dropdowns and column rebuilding apply only to the voucher-code flow.
if (this.vm.IsVchCodeFlow)
{
initializeVchFormatDropdown();
initializeVchUnitDropdown();
vm.ColumnsRebuildRequested += vm_ColumnsRebuildRequested;
}
this.Loaded += (s, e) =>
{
// This clears focus at Input priority. The focus chosen in FrmBCGrid_Loaded_HookHWheel is queued
// later at ApplicationIdle, so it runs after this and sets the final focus.
this.Dispatcher.BeginInvoke(new Action(() =>
{
this.Focus();
System.Windows.Input.Keyboard.ClearFocus();
System.Windows.Input.FocusManager.SetFocusedElement(this, null);
}), System.Windows.Threading.DispatcherPriority.Input);
};
}
private void Page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
{
try
{
// Esc = quit.
if (e.Key == System.Windows.Input.Key.Escape)
{
this.vm?.QuitCommand?.Execute(null);
// Marking the key handled stops the window-level KeyDown handler, which does not listen for
// handled events, from acting on the same press. That handler covers presses while focus is
// outside this page.
e.Handled = true;
return;
}
// F2 = save.
if (e.Key == System.Windows.Input.Key.F2)
{
this.vm?.SaveCommand?.Execute(null);
e.Handled = true;
}
}
catch (Exception ex)
{
Controller.Helpers.CommonFnc.logErrorToFile("FrmBCGrid.Page_PreviewKeyDown", "error : " + ex.Message, ex);
}
}
/// <summary>
/// Generates one text column per view model definition; a null column list leaves the grid
/// unchanged. PropertyChanged bindings push each keystroke to the row item, and editable columns
/// get the GridEditTextBox style when that resource exists.
/// </summary>
private void buildDataGridColumns()
{
if (this.vm?.Columns == null) return;
_columnDefs.Clear();
foreach (var col in this.vm.Columns)
{
var gridCol = new System.Windows.Controls.DataGridTextColumn
{
Header = col.Header,
Width = parseColumnWidth(col.Width)
};
var binding = new System.Windows.Data.Binding(col.BindingPath)
{
UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
};
gridCol.Binding = binding;
if (col.IsEditable)
{
var editStyle = this.TryFindResource("GridEditTextBox") as System.Windows.Style;
if (editStyle != null) gridCol.EditingElementStyle = editStyle;
}
GrdItems.Columns.Add(gridCol);
_columnDefs[gridCol] = col;
// Only the first editable column becomes _qtyColumn, because the null check keeps later ones from
// replacing it. A rebuild must therefore reset it first.
if (col.IsEditable && this._qtyColumn == null) this._qtyColumn = gridCol;
}
}
private void GrdItems_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
{
if (e.EditingElement is TextBox tb)
{
// Selecting the whole text lets typing replace the old value instead of appending to it.
tb.Focus();
tb.SelectAll();
}
}
private void GrdItems_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
{
// Columns missing from the map, such as ColSelect, are left to edit normally. Mapped read-only
// columns cancel the edit and show an error popup, and a popup failure is only logged.
if (e?.Column == null || !_columnDefs.TryGetValue(e.Column, out var def)) return;
if (!def.IsEditable)
{
e.Cancel = true;
try { PopupService.Instance.ShowError("Read-only field", def.Header + " is not editable", null); } catch (System.Exception logEx) { CommonFnc.logErrorToFile("FrmBCGrid.GrdItems_BeginningEdit", "popup error : " + logEx.Message, logEx); }
}
}
private static System.Windows.Controls.DataGridLength parseColumnWidth(string w)
{
// Empty, "*" or unparsable → star width; a number → fixed pixel width.
if (string.IsNullOrWhiteSpace(w))
return new System.Windows.Controls.DataGridLength(1.0, System.Windows.Controls.DataGridLengthUnitType.Star);
if (w.Trim() == "*")
return new System.Windows.Controls.DataGridLength(1.0, System.Windows.Controls.DataGridLengthUnitType.Star);
double px;
// NumberStyles.Any with the invariant culture reads "120" as 120 px and "1,200" as 1200 px; text
// such as "auto" falls through to star width.
if (double.TryParse(w, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out px))
return new System.Windows.Controls.DataGridLength(px);
return new System.Windows.Controls.DataGridLength(1.0, System.Windows.Controls.DataGridLengthUnitType.Star);
}
private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
{
if (e.PropertyName == "SelectQtyForAll" && this._qtyColumn != null)
{
this._qtyColumn.IsReadOnly = this.vm.SelectQtyForAll;
return;
}
if (e.PropertyName == "SearchText")
{
this.navigateToSearchMatch();
}
}
// Select the first item matching the search text and scroll it into view.
private void navigateToSearchMatch()
{
try
{
if (this.vm == null || this.GrdItems == null) return;
string needle = this.vm.SearchText;
if (string.IsNullOrWhiteSpace(needle)) return;
// With no match, the current selection and scroll position stay as they were.
var match = this.vm.findFirstItemNameMatch(needle);
if (match == null) return;
this.GrdItems.SelectedItem = match;
this.GrdItems.ScrollIntoView(match);
}
catch (System.Exception logEx)
{
CommonFnc.logErrorToFile("FrmBCGrid.navigateToSearchMatch", "error : " + logEx.Message, logEx);
}
}
private void InitializeSearchItemDropdown()
{
try
{
if (this.PopupSearch != null) this.PopupSearch.IsOpen = false;
if (this.LstSearch != null) this.LstSearch.Visibility = System.Windows.Visibility.Collapsed;
this.TxtSearch.BoxType = 0;
this.TxtSearch.MaxChar = 40;
this.TxtSearch.ShowListAtStartup = false;
}
catch (System.Exception ex)
{
Controller.Helpers.CommonFnc.logErrorToFile("FrmBCGrid.InitializeSearchItemDropdown", "error : " + ex.Message, ex);
}
}
private void TxtVchFormat_GotFocus(object sender, System.Windows.RoutedEventArgs e)
{
PopupVchFormat.IsOpen = true;
}
private void TxtVchFormat_LostFocus(object sender, System.Windows.RoutedEventArgs e)
{
// Closing is deferred to Background priority. By then, if focus has moved into the list,
// IsKeyboardFocusWithin is already true and the popup stays open for a pick.
this.Dispatcher.BeginInvoke(new Action(() =>
{
if (!LstVchFormat.IsKeyboardFocusWithin)
PopupVchFormat.IsOpen = false;
}), System.Windows.Threading.DispatcherPriority.Background);
}
private void TxtVchUnit_GotFocus(object sender, System.Windows.RoutedEventArgs e)
{
PopupVchUnit.IsOpen = true;
}
private void TxtVchUnit_LostFocus(object sender, System.Windows.RoutedEventArgs e)
{
this.Dispatcher.BeginInvoke(new Action(() =>
{
if (!LstVchUnit.IsKeyboardFocusWithin)
PopupVchUnit.IsOpen = false;
}), System.Windows.Threading.DispatcherPriority.Background);
}
private void initializeVchFormatDropdown()
{
try
{
this.LstVchFormat.Visibility = System.Windows.Visibility.Visible;
this.TxtVchFormat.BoxType = 4;
this.TxtVchFormat.MaxChar = 50;
this.TxtVchFormat.MaxElmt = 100;
this.TxtVchFormat.ShowListAtStartup = true;
// The list is filled before UpdateListBox is called, and the two-way binding writes the box text
// straight into SelectedBCFormat on each change.
this.LstVchFormat.ItemsSource = this.vm.BCFormatList;
this.TxtVchFormat.UpdateListBox(this.LstVchFormat);
var binding = new System.Windows.Data.Binding("SelectedBCFormat")
{ Source = vm, Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged };
this.TxtVchFormat.SetBinding(Presentation.Controls.QuaraNex.TextProperty, binding);
}
catch (System.Exception ex)
{
Controller.Helpers.CommonFnc.logErrorToFile("FrmBCGrid.initializeVchFormatDropdown", "error : " + ex.Message, ex);
}
}
private void initializeVchUnitDropdown()
{
try
{
this.LstVchUnit.Visibility = System.Windows.Visibility.Visible;
this.TxtVchUnit.BoxType = 4;
this.TxtVchUnit.MaxChar = 30;
this.TxtVchUnit.MaxElmt = 10;
this.TxtVchUnit.ShowListAtStartup = true;
// Same set-up as the format dropdown, bound to BCUnitList and SelectedBCUnit.
this.LstVchUnit.ItemsSource = this.vm.BCUnitList;
this.TxtVchUnit.UpdateListBox(this.LstVchUnit);
var binding = new System.Windows.Data.Binding("SelectedBCUnit")
{ Source = vm, Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged };
this.TxtVchUnit.SetBinding(Presentation.Controls.QuaraNex.TextProperty, binding);
}
catch (System.Exception ex)
{
Controller.Helpers.CommonFnc.logErrorToFile("FrmBCGrid.initializeVchUnitDropdown", "error : " + ex.Message, ex);
}
}
// The VM asked for the DataGrid columns to be rebuilt from its current column list.
private void vm_ColumnsRebuildRequested(object sender, System.EventArgs e)
{
try
{
// Remove every column except the ColSelect template column.
for (int i = this.GrdItems.Columns.Count - 1; i >= 0; i--)
{
if (!ReferenceEquals(this.GrdItems.Columns[i], this.ColSelect))
this.GrdItems.Columns.RemoveAt(i);
}
_columnDefs.Clear();
// Reset so that buildDataGridColumns picks the first editable column of the new set; otherwise its
// null check would keep the removed column.
_qtyColumn = null;
buildDataGridColumns();
// New columns start editable, so the current SelectQtyForAll state is applied again.
if (this._qtyColumn != null)
this._qtyColumn.IsReadOnly = this.vm.SelectQtyForAll;
}
catch (System.Exception ex)
{
Controller.Helpers.CommonFnc.logErrorToFile("FrmBCGrid.vm_ColumnsRebuildRequested", "error : " + ex.Message, ex);
}
}
// Hook the host window for horizontal mouse-wheel scrolling of the grid and for
// window-level Esc / F2 handling, then set the initial focus.
private void FrmBCGrid_Loaded_HookHWheel(object sender, System.Windows.RoutedEventArgs e)
{
try
{
var window = System.Windows.Window.GetWindow(this);
if (window == null) return;
// Loaded can fire again when the page is shown again, and these null checks keep the hook and key
// handler from being added twice.
if (_hwndSource == null)
{
_hwndSource = System.Windows.PresentationSource.FromVisual(window) as System.Windows.Interop.HwndSource;
_hwndSource?.AddHook(WndProc);
}
if (_windowKeyDownHandler == null)
{
_windowKeyDownHandler = new System.Windows.Input.KeyEventHandler(Window_KeyDown_EscapeOrF2);
_hostWindowForKeys = window;
window.AddHandler(System.Windows.Input.Keyboard.KeyDownEvent, _windowKeyDownHandler);
}
// The outer Input callback queues the focus step at ApplicationIdle, so it runs after pending
// input and layout work. Focus goes to the details button in the voucher-code flow, else to Save
// outside master mode, else to the page itself.
this.Dispatcher.BeginInvoke(new System.Action(() =>
{
this.Dispatcher.BeginInvoke(new System.Action(() =>
{
try
{
System.Windows.UIElement focusTarget;
if (this.vm != null && this.vm.IsVchCodeFlow && this.BtnShowDetails != null) focusTarget = this.BtnShowDetails;
else if (this.vm != null && !this.vm.MasterMode && this.BtnSave != null) focusTarget = this.BtnSave;
else focusTarget = this;
// SetFocusedElement sets logical focus inside the page's focus scope, and the two following calls
// move keyboard focus there.
System.Windows.Input.FocusManager.SetFocusedElement(this, focusTarget);
focusTarget?.Focus();
System.Windows.Input.Keyboard.Focus(focusTarget);
}
catch (System.Exception ex)
{
Controller.Helpers.CommonFnc.logErrorToFile("FrmBCGrid.AutoFocus", "error : " + ex.Message, ex);
}
}), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
}), System.Windows.Threading.DispatcherPriority.Input);
}
catch (System.Exception ex)
{
Controller.Helpers.CommonFnc.logErrorToFile("FrmBCGrid.HookHWheel", "error : " + ex.Message, ex);
}
}
private void FrmBCGrid_Unloaded_UnhookHWheel(object sender, System.Windows.RoutedEventArgs e)
{
try
{
_hwndSource?.RemoveHook(WndProc);
_hwndSource = null;
// Detach the window-level key handler so it doesn't fire after the
// page has been navigated away.
if (_windowKeyDownHandler != null && _hostWindowForKeys != null)
{
_hostWindowForKeys.RemoveHandler(System.Windows.Input.Keyboard.KeyDownEvent, _windowKeyDownHandler);
}
// Clearing both fields lets the next Loaded attach the handler again.
_windowKeyDownHandler = null;
_hostWindowForKeys = null;
}
catch { /* tearing down */ }
}
// Esc or F2 anywhere in the window → quit or save when the VM command allows it.
private void Window_KeyDown_EscapeOrF2(object sender, System.Windows.Input.KeyEventArgs e)
{
try
{
if (e.Key == System.Windows.Input.Key.Escape)
{
// Unlike Page_PreviewKeyDown, this checks CanExecute, and the key is marked handled only when the
// command actually runs.
if (this.vm?.QuitCommand != null && this.vm.QuitCommand.CanExecute(null))
{
this.vm.QuitCommand.Execute(null);
e.Handled = true;
}
return;
}
if (e.Key == System.Windows.Input.Key.F2)
{
if (this.vm?.SaveCommand != null && this.vm.SaveCommand.CanExecute(null))
{
this.vm.SaveCommand.Execute(null);
e.Handled = true;
}
}
}
catch (System.Exception ex)
{
Controller.Helpers.CommonFnc.logErrorToFile("FrmBCGrid.Window_KeyDown_EscapeOrF2", "error : " + ex.Message, ex);
}
}
private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
{
// Other messages pass through untouched, with handled left false.
if (msg != WM_MOUSEHWHEEL) return IntPtr.Zero;
if (this.GrdItems == null || !this.GrdItems.IsVisible) return IntPtr.Zero;
// Only act when the cursor is over the grid.
var pos = System.Windows.Input.Mouse.GetPosition(this.GrdItems);
// The cursor position is relative to the grid, so anything outside 0..ActualWidth by
// 0..ActualHeight is ignored.
if (pos.X < 0 || pos.Y < 0 || pos.X > this.GrdItems.ActualWidth || pos.Y > this.GrdItems.ActualHeight)
return IntPtr.Zero;
var sv = findChildScrollViewer(this.GrdItems);
if (sv == null) return IntPtr.Zero;
// The signed high word of wParam is the wheel delta: 120 scrolls 48 px right, and −240 scrolls 96
// px left.
short delta = (short)((wParam.ToInt64() >> 16) & 0xFFFF);
if (delta == 0) return IntPtr.Zero;
// Standard tick is 120; scroll 48 px per tick.
const double pxPerTick = 48.0;
double scrollAmount = (delta / 120.0) * pxPerTick;
sv.ScrollToHorizontalOffset(sv.HorizontalOffset + scrollAmount);
// Marking the message handled keeps the window from processing it further.
handled = true;
return IntPtr.Zero;
}
/// <summary>
/// Depth-first search of the visual tree below root that returns the first ScrollViewer in child
/// order. Root itself is not tested, and null comes back when none exists.
/// </summary>
private static System.Windows.Controls.ScrollViewer findChildScrollViewer(System.Windows.DependencyObject root)
{
if (root == null) return null;
int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(root);
for (int i = 0; i < count; i++)
{
var child = System.Windows.Media.VisualTreeHelper.GetChild(root, i);
if (child is System.Windows.Controls.ScrollViewer sv) return sv;
var inner = findChildScrollViewer(child);
if (inner != null) return inner;
}
return null;
}
}
}
