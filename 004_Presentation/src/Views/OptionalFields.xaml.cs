/*
 * Shows a page of optional fields laid out as rows, each with a left and a right cell from
 * OptionalFieldsViewModel, and sets up the QuaraNex input controls in those rows once layout is
 * done. On load it posts setup work to the dispatcher: it copies each cell's settings and value
 * into its control, makes boxType 5 cells into browse fields where F3 opens a FrmShortMaster form,
 * and gives qualifying cells an F4 key that opens FrmSelectOF in a nested dispatcher frame. After
 * that it retries focusing the first field. _currentQuaraNex, _currentCell and _shortMasterVm hold
 * the field being edited from the F3 open until the popup closes or navigation returns, when the
 * added value is pushed back into the control and the cell. Page-level F2 and Escape go into the
 * open popup when there is one, and otherwise save or cancel on the view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Windows.Media;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class OptionalFields : Page
    {
        /// <summary>
        /// Current view model. It starts as the one built in the constructor, but Page_Loaded and
        /// focusFirstField replace it when DataContext holds a different OptionalFieldsViewModel.
        /// Every public wrapper below acts on whichever instance is current at the time of the
        /// call.
        /// </summary>
        private OptionalFieldsViewModel _vm;
        public OptionalFieldsViewModel ViewModel => _vm;
        /// <summary>
        /// Captured on the first Loaded that finds a navigation service, and subscribed to
        /// Navigated only that once.
        /// </summary>
        private System.Windows.Navigation.NavigationService _navService;
        /// <summary>
        /// Set to true only when Focus reports success. Once true, focusFirstField and
        /// scheduleInitialFocus do nothing.
        /// </summary>
        private bool _initialFocusDone;
        /// <summary>
        /// Counts focus attempts over the page's whole lifetime and is never reset. After five
        /// posted attempts no further focus tries are made, even on a later Loaded or visibility
        /// change.
        /// </summary>
        private int _initialFocusAttempts;
        /// <summary>
        /// Together with _currentCell and _shortMasterVm, this holds one F3 short-master session.
        /// OpenShortMasterForField sets them, and RefreshAfterShortMasterClosed or OnNavigatedTo
        /// consumes and clears them.
        /// </summary>
        private QuaraNex _currentQuaraNex;
        private FieldCell _currentCell;
        private FrmShortMasterViewModel _shortMasterVm;
        /// <summary>
        /// Reentrancy guard for forwarded keys. A PreviewKeyDown raised on the popup page tunnels
        /// down from its ancestors, so this page's own handler sees it again. The flag makes that
        /// second pass return at once.
        /// </summary>
        private bool _isForwardingKeyToPopup;

        /// <summary>
        /// When a subscriber exists, the short-master page is handed to it (for example a separate
        /// popup window) instead of the in-page overlay.
        /// </summary>
        public event Action<Page> ShortMasterPopupOpenRequested;
        /// <summary>
        /// When a subscriber exists, closing is delegated to it instead of calling
        /// _vm.CloseShortMasterPopup.
        /// </summary>
        public event Action ShortMasterPopupCloseRequested;

        /// <summary>
        /// Request to close short master popup. Called by popup Window when user closes it.
        /// </summary>
        public void RequestCloseShortMasterPopup()
        {
            // Goes through CloseShortMasterPopup so the field refresh after closing also runs.
            CloseShortMasterPopup();
        }

        /// <summary>
        /// The parameterless constructor builds the view model in popup mode. The tuple-list
        /// constructors below use non-popup mode instead.
        /// </summary>
        public OptionalFields() : this(true)
        {

        }

        public OptionalFields(bool isPopupMode)
        {
            // Must come first: ShortMasterPopupFrame and the other named elements exist only after
            // InitializeComponent.
            InitializeComponent();
            ThemeManager.Attach(this);
            _vm = new OptionalFieldsViewModel(isPopupMode);
            // The view model is set as DataContext before events are wired, so Page_Loaded
            // compares any later DataContext against this instance.
            DataContext = _vm;
            initializeControls(_vm);
            wireEvents();
        }

        /// <summary>
        /// Create OptionalFields with field definitions (old format - backward compatible).
        /// </summary>
        public OptionalFields(List<(string label, string value)> fieldDefinitions) : this(false)
        {
            // Chains to this(false), so rows are loaded into a non-popup view model.
            _vm.loadFields(fieldDefinitions);
        }

        /// <summary>
        /// Create OptionalFields with field definitions (full format - with masterType and allowNegative).
        /// </summary>
        public OptionalFields(List<(string label, string value, string masterType, string allowNegative)> fieldDefinitions) : this(false)
        {
            _vm.loadFields(fieldDefinitions);
        }

        public OptionalFields(string title, List<(string label, string value)> fieldDefinitions) : this(false)
        {
            // The title is set before the rows are loaded. Both go to the view model created by
            // this(false).
            _vm.TitleText = title;
            _vm.loadFields(fieldDefinitions);
        }

        private void initializeControls(OptionalFieldsViewModel vm)
        {
        }

        private void wireEvents()
        {
            // PreviewKeyDown tunnels, so this page sees F2 and Escape before any child control.
            PreviewKeyDown += page_PreviewKeyDown;
            Loaded += Page_Loaded;
            IsVisibleChanged += Page_IsVisibleChanged;
        }

        private void Nav_Navigated(object sender, NavigationEventArgs e)
        {
            // Navigated fires for every navigation in the service. Only a return to this page's
            // own content runs the short-master refresh.
            if (e.Content == this)
                OnNavigatedTo();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Capture frame navigation once when possible (window frame may not be ready at ctor)
            if (_navService == null)
            {
                // Returns null while the page is not hosted in a navigation container. In that
                // case _navService stays null and capture is retried on the next Loaded.
                _navService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (_navService != null)
                    _navService.Navigated += Nav_Navigated;
            }

            // Allow forms to replace DataContext after construction.
            if (DataContext is OptionalFieldsViewModel newVm && !ReferenceEquals(newVm, _vm))
                _vm = newVm;


            // Defer initialization until layout is complete (dispatcher post) so QuaraNex controls are in visual tree and initialized
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Posted at Loaded priority so the QuaraNex controls are already in the visual
                // tree. Properties are applied first, then the master-field setups, and focus is
                // scheduled last.
                SetupQuaraNexProperties();
                SetupPureMasterFields();
                SetupSemiMasterFields();
                scheduleInitialFocus();
            }), DispatcherPriority.Loaded);
        }

        private void scheduleInitialFocus()
        {
            // Stops once focus has succeeded or five attempts have been used up.
            if (_initialFocusDone || _initialFocusAttempts >= 5)
                return;
            _initialFocusAttempts++;
            // ApplicationIdle runs after pending layout and input work. A failed attempt schedules
            // the next one, so retries chain until focus succeeds or the cap is reached.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                focusFirstField();
                if (!_initialFocusDone)
                    scheduleInitialFocus();
            }), DispatcherPriority.ApplicationIdle);
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to visible retries focus. The shared five-attempt cap still applies.
            if (!(e.NewValue is bool visible) || !visible)
                return;
            scheduleInitialFocus();
        }

        private void focusFirstField()
        {
            // Returning without setting _initialFocusDone lets scheduleInitialFocus post another
            // attempt, while any remain.
            if (_initialFocusDone)
                return;

            // Frame navigation may set DataContext after Loaded (or swap VM); pick up the live VM.
            if (DataContext is OptionalFieldsViewModel liveVm)
                _vm = liveVm;

            // Wait until data is wired
            if (_vm == null || _vm.rows == null || _vm.rows.Count == 0)
                return;
            // Only the first row's left cell decides which kind of control to look for. When that
            // cell is null, nothing is focused on this attempt.
            var first = _vm.rows[0].left;
            if (first == null)
                return;

            IInputElement target = null;
            // A first cell of boxType 6 is shown as a ToggleButton, not a QuaraNex.
            if (first.boxType == 6)
            {
                // Takes the first visible ToggleButton in depth-first order across the whole page,
                // not one tied to the first cell.
                foreach (var tb in FindAllVisualChildren<ToggleButton>(this))
                {
                    if (tb.IsVisible)
                    {
                        target = tb;
                        break;
                    }
                }
            }
            else
            {
                foreach (var bt in FindAllVisualChildren<QuaraNex>(this))
                {
                    if (bt.IsVisible)
                    {
                        // Prefers the first TextBox inside the first visible QuaraNex. If none is
                        // found, the QuaraNex itself is focused.
                        var tb = FindFirstVisualChild<System.Windows.Controls.TextBox>(bt);
                        target = tb ?? (IInputElement)bt;
                        break;
                    }
                }
            }

            if (target == null)
                return;

            // Focus returns false when focus did not actually move. The flag then stays false and
            // the next scheduled attempt tries again.
            _initialFocusDone = target.Focus();
            if (_initialFocusDone)
                Keyboard.Focus(target);
        }

        /// <summary>
        /// Reinitialize QuaraNex controls after XAML has been re-rendered (e.g. after language change).
        /// Call this after changing LayoutDirection and allowing UI to re-render.
        /// </summary>
        public void ReinitializeQuaraNexProperties()
        {
            // Runs the same setup steps as Page_Loaded, but synchronously and without scheduling
            // focus.
            SetupQuaraNexProperties();
            SetupPureMasterFields();
            SetupSemiMasterFields();
        }

        private void SetupQuaraNexProperties()
        {
            // Set QuaraNex properties directly from ViewModel
            if (_vm == null || _vm.rows == null)
                return;

            // Find all QuaraNex controls in the tree
            var quaraNexControls = FindAllVisualChildren<QuaraNex>(this);

            // Controls are matched to cells by position. Every row uses two slots, left then
            // right, even when a cell is null. This only lines up if the visual tree gives exactly
            // two QuaraNex controls per row, in row order.
            int index = 0;
            // Example: rows [A, null] and [B, C] map A to control 0, B to control 2 and C to
            // control 3. Control 1 is skipped by the null right slot.
            foreach (var row in _vm.rows)
            {
                // Left cell
                if (row.left != null && index < quaraNexControls.Count)
                {
                    var quaraNex = quaraNexControls[index];
                    if (quaraNex != null)
                    {
                        // Always set MaxDecimal explicitly (even if 0 or empty)
                        quaraNex.MaxDecimal = row.left.maxDecimal;
                        
                        // Always set AllowNegative explicitly
                        quaraNex.AllowNegative = row.left.allowNegative;
                        
                        // Update Value from ViewModel Value property
                        var cellValue = row.left.value;
                        // Numeric cells (boxType 1) are parsed with the current culture. An empty
                        // or unparseable value leaves DoubleVal as it was.
                        if (row.left.boxType == 1 && !string.IsNullOrEmpty(cellValue) &&
                            double.TryParse(cellValue, out var numVal))
                        {
                            quaraNex.DoubleVal = numVal;
                        }
                        // Date cells (boxType 2) need an exact dd-MM-yyyy match under the
                        // invariant culture. An empty value, or any other format, sets DateVal to
                        // the current date and time.
                        if (row.left.boxType == 2)
                        {
                            if (!string.IsNullOrEmpty(row.left.value) &&
                                DateTime.TryParseExact(row.left.value, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d))
                                quaraNex.DateVal = d;
                            else
                                quaraNex.DateVal = DateTime.Now;
                        }
                    }
                }
                // Advances even when the cell or its control is missing, so the right slot keeps
                // its position.
                index++;

                // Right cell
                if (row.right != null && index < quaraNexControls.Count)
                {
                    var quaraNex = quaraNexControls[index];
                    if (quaraNex != null)
                    {
                        // Always set MaxDecimal explicitly (even if 0 or empty)
                        quaraNex.MaxDecimal = row.right.maxDecimal;
                        
                        // Always set AllowNegative explicitly
                        quaraNex.AllowNegative = row.right.allowNegative;
                        
                        // Update Value from ViewModel Value property
                        var cellValue = row.right.value;
                        // Right cell, handled with the same numeric rule as the left cell.
                        if (row.right.boxType == 1 && !string.IsNullOrEmpty(cellValue) &&
                            double.TryParse(cellValue, out var numVal))
                        {
                            quaraNex.DoubleVal = numVal;
                        }
                        // Right cell, handled with the same date rule as the left cell, including
                        // the fallback to now.
                        if (row.right.boxType == 2)
                        {
                            if (!string.IsNullOrEmpty(row.right.value) &&
                                DateTime.TryParseExact(row.right.value, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d))
                                quaraNex.DateVal = d;
                            else
                                quaraNex.DateVal = DateTime.Now;
                        }
                    }
                }
                // The second slot of the row, so the next row starts at an even index.
                index++;
            }
        }

        private void SetupPureMasterFields()
        {
            // Set up pure master type QuaraNex fields (BoxType=5)
            if (_vm == null || _vm.rows == null)
                return;

            // Uses the same two-slots-per-row positional mapping as SetupQuaraNexProperties.
            var quaraNexControls = FindAllVisualChildren<QuaraNex>(this);
            int index = 0;
            foreach (var row in _vm.rows)
            {
                // Left cell - setup pure master if boxType is pure master
                if (row.left != null && row.left.boxType == 5)
                {
                    // Only boxType 5 cells are configured. The helper checks the slot index
                    // against the control count.
                    SetupPureMasterField(quaraNexControls, index, row.left);
                }
                index++;
                // Right cell - setup pure master if boxType is pure master
                if (row.right != null && row.right.boxType == 5)
                {
                    SetupPureMasterField(quaraNexControls, index, row.right);
                }
                // Both slots advance for every row, whatever the cell types, so the indices match
                // the other setup passes.
                index++;
            }
        }

        private void SetupPureMasterField(List<QuaraNex> quaraNexControls, int index, FieldCell cell)
        {
            // When there are fewer controls than slots, this field is skipped without error.
            if (index >= quaraNexControls.Count)
                return;

            var quaraNex = quaraNexControls[index];
            if (quaraNex == null)
                return;

            // Any exception while configuring this control is swallowed. The remaining fields are
            // still set up, but this control may be left with only some of its settings applied.
            try
            {
                // Find the popup's ListBox
                var listBox = FindListBoxForQuaraNex(quaraNex);

                // Create CBrHelp1 from cell MRU info
                var mruInfo = new CBrHelp1();
                // The same MaxElmt value and the cell's recType are used again when the browse is
                // refreshed after the short-master popup closes.
                mruInfo.MaxElmt = 5;
                mruInfo.RecType = cell.recType;

                // Enable browser mode and set master type
                quaraNex.BoxType = 5;
                quaraNex.MaxChar = 30;
                quaraNex.MasterType=cell.masterType;
                // The first load passes false; both refresh paths call UpdateBrowse with true.
                quaraNex.UpdateBrowse(mruInfo, false);
                if (listBox != null)
                {
                    // The list box is attached, and shown at startup, only when
                    // FindListBoxForQuaraNex found the expected Popup shape.
                    quaraNex.UpdateListBox(listBox);
                    quaraNex.ShowListAtStartup = true;
                }

                // Wire F3 key to open ShortMaster popup
                quaraNex.PreviewKeyDown += (sender, e) =>
                {
                    // F3 is handled at the control's preview stage and marked handled, so the page
                    // handler never sees it.
                    if (e.Key == Key.F3)
                    {
                        OpenShortMasterForField(quaraNex, cell);
                        e.Handled = true;
                    }
                };
            }
            catch (Exception)
            {
                // Failed to setup pure master field
            }
        }

        private void SetupSemiMasterFields()
        {
            // Set up semi master type QuaraNex fields: F4 opens Select OF
            if (_vm == null || _vm.rows == null)
                return;

            var quaraNexControls = FindAllVisualChildren<QuaraNex>(this);
            int index = 0;
            foreach (var row in _vm.rows)
            {
                // A cell qualifies only when vchSubDetails and ofType are both 1 and h2RecType is
                // non-zero.
                if (row.left != null && row.left.vchSubDetails == 1 && row.left.ofType == 1 && row.left.h2RecType != 0)
                    SetupSemiMasterField(quaraNexControls, index, row.left);
                index++;
                if (row.right != null && row.right.vchSubDetails == 1 && row.right.ofType == 1 && row.right.h2RecType != 0)
                    SetupSemiMasterField(quaraNexControls, index, row.right);
                // Slot indices advance the same way as in the other setup passes.
                index++;
            }
        }

        private void SetupSemiMasterField(List<QuaraNex> quaraNexControls, int index, FieldCell cell)
        {
            if (index >= quaraNexControls.Count)
                return;
            var quaraNex = quaraNexControls[index];
            if (quaraNex == null)
                return;
            quaraNex.PreviewKeyDown += (sender, e) =>
            {
                // F4 reacts only with no modifier keys held, so combinations such as Alt+F4 pass
                // through untouched.
                if (e.Key == Key.F4 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    OpenSelectOFForField(quaraNex, cell);
                    e.Handled = true;
                }
            };
        }

        private void OpenSelectOFForField(QuaraNex quaraNex, FieldCell cell)
        {
            // A new picker form is created on every F4 press.
            var frmSelectOF = new FrmSelectOF();
            var selectOFVm = frmSelectOF.DataContext as Presentation.ViewModels.FrmSelectOFViewModel;
            // If the form's DataContext is not the expected view model, nothing opens.
            if (selectOFVm == null)
                return;
            selectOFVm.IsPopupMode = true;
            // In master mode the picker gets 2 and MastVchType. Otherwise it gets 1 and
            // VchSeriesCode. Both paths pass the cell's h2RecType and label.
            if (_vm.IsMaster)
                selectOFVm.InitializeData(2, cell.h2RecType, _vm.MastVchType, cell.label);
            else
                selectOFVm.InitializeData(1, cell.h2RecType, _vm.VchSeriesCode, cell.label);
            // PushFrame blocks this method while the dispatcher keeps pumping UI messages. The
            // wait ends when Continue is set to false.
            var frame = new DispatcherFrame();
            string selectedValue = null;
            // Captures the picked value before closing the overlay, then ends the nested frame.
            selectOFVm.RequestClose += (s, ev) =>
            {
                selectedValue = selectOFVm.SelectedValue;
                _vm.CloseShortMasterPopup();
                frame.Continue = false;
            };
            // This picker always uses the in-page overlay, even when ShortMasterPopupOpenRequested
            // has a subscriber.
            _vm.OpenShortMasterPopup(frmSelectOF);
            // The X button closes the overlay without the picker's RequestClose; the wait ends then too.
            System.ComponentModel.PropertyChangedEventHandler overlayClosed = (s, ev) =>
            {
                if (ev.PropertyName == nameof(OptionalFieldsViewModel.IsShortMasterPopupOpen) && !_vm.IsShortMasterPopupOpen)
                    frame.Continue = false;
            };
            // Subscribed only for the length of the wait and removed right after, so handlers do
            // not pile up across F4 presses.
            _vm.PropertyChanged += overlayClosed;
            Dispatcher.PushFrame(frame);
            _vm.PropertyChanged -= overlayClosed;
            // If the overlay was closed with no selection, or the selection is empty, the cell and
            // the control keep their old value.
            if (!string.IsNullOrEmpty(selectedValue))
            {
                cell.value = selectedValue;
                quaraNex.Text = selectedValue;
            }
            // Focus goes back to the field at Input priority, after the overlay removal has been
            // processed.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                quaraNex.Focus();
                Keyboard.Focus(quaraNex);
            }), DispatcherPriority.Input);
        }

        /// <summary>
        /// Find the QuaraNex's ListBox by looking for the Popup in the parent StackPanel
        /// </summary>
        private ListBox FindListBoxForQuaraNex(QuaraNex quaraNex)
        {
            // QuaraNex is in a StackPanel with the ListBox in a Popup
            var stackPanel = VisualTreeHelper.GetParent(quaraNex) as StackPanel;
            // Returns null unless the control's direct visual parent is a StackPanel.
            if (stackPanel == null)
                return null;

            // The Popup is a child of the StackPanel (via logical tree)
            foreach (var child in LogicalTreeHelper.GetChildren(stackPanel))
            {
                if (child is System.Windows.Controls.Primitives.Popup popup)
                {
                    // Only a Popup whose child is a Border that directly holds a ListBox matches.
                    // Any other shape falls through to null.
                    if (popup.Child is Border border && border.Child is ListBox listBox)
                        return listBox;
                }
            }

            return null;
        }

        #region ShortMaster Popup (F3 Pure Master)

        private void OpenShortMasterForField(QuaraNex quaraNex, FieldCell cell)
        {
            int masterType = cell.masterType;
            int recType = cell.recType;
            // When both the master type and the record type are zero, no form opens and no session
            // state is set.
            if (masterType == 0 && recType == 0)
                return;

            // Recorded before the form opens, so the close and navigation paths know which field
            // to refresh.
            _currentQuaraNex = quaraNex;
            _currentCell = cell;

            // Create FrmShortMaster with field's MRU info, iType=1 (insert mode)
            var frmShortMaster = new FrmShortMaster((short)masterType, recType, 1, 0L);

            // Get the ViewModel and configure it
            var vm = frmShortMaster.DataContext as FrmShortMasterViewModel;
            if (vm != null)
            {
                // Kept so GetLastAdded can be read after the popup closes.
                _shortMasterVm = vm;

                // Set QuitAfterSaving so popup closes after save
                vm.SetQuitAfterSaving(true);
                vm.IsPopupMode = true;

                // Subscribe to CloseRequested
                vm.CloseRequested += (s, args) =>
                {
                    CloseShortMasterPopup();
                };

                // An external host takes precedence. The overlay is used only when no one
                // subscribes to ShortMasterPopupOpenRequested.
                if (ShortMasterPopupOpenRequested != null)
                    ShortMasterPopupOpenRequested.Invoke(frmShortMaster);
                else
                    _vm.OpenShortMasterPopup(frmShortMaster);
            }
        }

        private void BtnCloseShortMasterPopup_Click(object sender, RoutedEventArgs e)
        {
            // The overlay's close button takes the same close-and-refresh path as Escape or the
            // form's own close.
            CloseShortMasterPopup();
        }

        private void CloseShortMasterPopup()
        {
            // With a subscriber, the host window closes itself. Otherwise the overlay is removed
            // through the view model.
            if (ShortMasterPopupCloseRequested != null)
            {
                // Popup window path: let the popup window close itself.
                ShortMasterPopupCloseRequested.Invoke();
            }
            else
            {
                // Overlay path: remove overlay from this page.
                _vm.CloseShortMasterPopup();
            }

            // Runs on both paths, after the popup has been asked to close.
            RefreshAfterShortMasterClosed();
        }

        private void RefreshAfterShortMasterClosed()
        {
            // Acts only when an F3 session is pending. Otherwise it just clears the state.
            if (_shortMasterVm != null && _currentQuaraNex != null && _currentCell != null)
            {
                // Read before the session fields are cleared below.
                string lastValue = _shortMasterVm.GetLastAdded();

                // Refresh the QuaraNex browse from repository
                var mruInfo = new CBrHelp1();
                mruInfo.MaxElmt = 5;
                mruInfo.RecType = _currentCell.recType;
                _currentQuaraNex.UpdateBrowse(mruInfo, true);

                // When a value was added, the field takes it and focus moves on to the next
                // control. When nothing was added, focus returns to the same field.
                if (!string.IsNullOrEmpty(lastValue))
                {
                    _currentQuaraNex.Text = lastValue;
                    _currentCell.value = lastValue;
                    // Copied to a local because the fields are cleared below, before the posted
                    // action runs.
                    var quaraNexToMove = _currentQuaraNex;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        quaraNexToMove?.Focus();
                        quaraNexToMove?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }), DispatcherPriority.Input);
                }
                else
                {
                    var quaraNexToFocus = _currentQuaraNex;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        quaraNexToFocus?.Focus();
                        Keyboard.Focus(quaraNexToFocus);
                    }), DispatcherPriority.Input);
                }
            }

            // Clearing ends the session, so a later close or navigation does not apply it a second
            // time.
            _currentQuaraNex = null;
            _currentCell = null;
            _shortMasterVm = null;
        }

        #endregion

        /// <summary>
        /// Runs when navigation returns to this page while an F3 session is pending. It does the
        /// same refresh as the close path, but focus always stays on the field.
        /// </summary>
        private void OnNavigatedTo()
        {
            if (_shortMasterVm != null && _currentQuaraNex != null && _currentCell != null)
            {
                string lastValue = _shortMasterVm.GetLastAdded();

                var mruInfo = new CBrHelp1();
                mruInfo.MaxElmt = 5;
                mruInfo.RecType = _currentCell.recType;
                _currentQuaraNex.UpdateBrowse(mruInfo, true);

                if (!string.IsNullOrEmpty(lastValue))
                {
                    _currentQuaraNex.Text = lastValue;
                    _currentCell.value = lastValue;
                }
                else
                {
                    // With no added value, Text is set to empty and then back to its prior value,
                    // so it ends unchanged after passing through an empty value.
                    var currentText = _currentQuaraNex.Text;
                    _currentQuaraNex.Text = "";
                    _currentQuaraNex.Text = currentText;
                }

                // Copied to a local because the session fields are cleared before the posted focus
                // runs.
                var quaraNexToFocus = _currentQuaraNex;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    quaraNexToFocus?.Focus();
                    Keyboard.Focus(quaraNexToFocus);
                }), DispatcherPriority.Input);
            }

            // Clears the session whether or not a refresh happened.
            _currentQuaraNex = null;
            _currentCell = null;
            _shortMasterVm = null;
        }

        #region Visual tree helpers

        private static List<T> FindAllVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            // Collects matches in depth-first pre-order, which is the order the positional slot
            // mapping relies on.
            var results = new List<T>();
            FindAllVisualChildrenRecursive(parent, results);
            return results;
        }

        private static void FindAllVisualChildrenRecursive<T>(DependencyObject parent, List<T> results)
            where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                    results.Add(match);
                // Also recurses into matched elements, so a match nested inside another match is
                // listed right after its parent.
                FindAllVisualChildrenRecursive(child, results);
            }
        }

        private static T FindFirstVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first search that returns the first match. It returns null when the subtree
            // has none.
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child != null && child is T found)
                    return found;
                var nested = FindFirstVisualChild<T>(child);
                if (nested != null)
                    return nested;
            }
            return null;
        }

        #endregion

        void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Skips keys this page raised itself while forwarding to the popup.
            if (_isForwardingKeyToPopup) return;

            // While the popup is open, only Escape and F2 are acted on. Other keys return
            // unhandled and continue to the focused control.
            if (_vm != null && _vm.IsShortMasterPopupOpen)
            {
                if (e.Key == Key.Escape)
                {
                    // When the frame holds a page, Escape is forwarded so that page handles its
                    // own close. Otherwise the popup is closed directly.
                    var popupPage = ShortMasterPopupFrame.Content as Page;
                    if (popupPage != null)
                    {
                        _isForwardingKeyToPopup = true;
                        try
                        {
                            // The new args reuse the original device, source and timestamp, but
                            // are routed as a fresh PreviewKeyDown on the popup page.
                            var forwardedEsc = new KeyEventArgs(
                                e.KeyboardDevice,
                                e.InputSource,
                                e.Timestamp,
                                Key.Escape)
                            {
                                RoutedEvent = Keyboard.PreviewKeyDownEvent
                            };
                            popupPage.RaiseEvent(forwardedEsc);
                        }
                        finally
                        {
                            _isForwardingKeyToPopup = false;
                        }
                    }
                    else
                    {
                        CloseShortMasterPopup();
                    }
                    // Marking the original press handled stops it from also reaching the controls
                    // under the overlay.
                    e.Handled = true;
                    return;
                }

                if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    var popupPage = ShortMasterPopupFrame.Content as Page;
                    if (popupPage != null)
                    {
                        _isForwardingKeyToPopup = true;
                        try
                        {
                            // F2 is forwarded as PreviewKeyDown first. If the popup leaves it
                            // unhandled, it is forwarded again as KeyDown so bubbling handlers get
                            // it too.
                            var forwardedF2Preview = new KeyEventArgs(
                                e.KeyboardDevice,
                                e.InputSource,
                                e.Timestamp,
                                Key.F2)
                            {
                                RoutedEvent = Keyboard.PreviewKeyDownEvent
                            };
                            popupPage.RaiseEvent(forwardedF2Preview);
                            if (!forwardedF2Preview.Handled)
                            {
                                var forwardedF2Key = new KeyEventArgs(
                                    e.KeyboardDevice,
                                    e.InputSource,
                                    e.Timestamp,
                                    Key.F2)
                                {
                                    RoutedEvent = Keyboard.KeyDownEvent
                                };
                                popupPage.RaiseEvent(forwardedF2Key);
                            }
                        }
                        finally
                        {
                            _isForwardingKeyToPopup = false;
                        }
                    }
                    // F2 is marked handled even when the frame holds no page, so it never triggers
                    // this page's own save.
                    e.Handled = true;
                }
                return;
            }

            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Save runs only when the command exists and CanExecute is true. F2 is marked
                // handled either way.
                if (_vm?.saveCommand?.CanExecute(null) == true)
                    _vm.saveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape cancels through the view model, whatever control has focus.
                _vm?.CancelAndClose();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Load field definitions from a list of tuples(old format - backward compatible).
        /// </summary>
        public void loadFields(List<(string label, string value)> fieldDefinitions)
        {
            // Acts on the current _vm, which may already have been replaced from DataContext.
            _vm.loadFields(fieldDefinitions);
        }

        /// <summary>
        /// Load field definitions from a list of tuples(full format - with masterType and allowNegative).
        /// </summary>
        public void loadFields(List<(string label, string value, string masterType, string allowNegative)> fieldDefinitions)
        {
            // Like the shorter overload, this goes to the current _vm.
            _vm.loadFields(fieldDefinitions);
        }

        /// <summary>
        /// Add a new row to the optional fields page dynamically.
        /// </summary>
        public void addField(string leftLabel, string leftValue = "", string rightLabel = null, string rightValue = "")
        {
            // Delegates to the current view model. Row controls for the new row are not configured
            // until the setup passes run again.
            _vm.addRow(leftLabel, leftValue, rightLabel, rightValue);
        }

        /// <summary>
        /// Clear all optional fields.
        /// </summary>
        public void clearFields()
        {
            // Delegates to the current view model's clearRows.
            _vm.clearRows();
        }

        /// <summary>
        /// Get all current field values as a dictionary.
        /// </summary>
        public Dictionary<string, string> getFieldValues()
        {
            // Returns whatever the current view model builds. Values set by the pickers reach it
            // through cell.value.
            return _vm.getFieldValues();
        }

        /// <summary>
        /// Set the title of the optional fields page.
        /// </summary>
        public void setTitle(string title)
        {
            // Sets the title on the current view model.
            _vm.TitleText = title;
        }
    }
}
