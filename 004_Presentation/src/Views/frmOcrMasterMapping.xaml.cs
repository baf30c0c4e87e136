/*
 * Handles focus, list wiring and text-box key behaviour for a mapping page whose data lives in
 * FrmOcrMasterMappingViewModel, which the constructor creates and binds as the data context. The
 * constructor defers its hooks to Loaded, because they need the named controls. Each hook method
 * keeps a flag so that a repeated Loaded adds no second handler, while onLoadedFocus runs on every
 * load. List wiring runs again whenever the view model reports a new SelectedRow, because the
 * map-to browse depends on that row. Focus moves are queued through Dispatcher.BeginInvoke so they
 * run after the event that triggers them has finished. When the page is hosted as a dialog, Close
 * sets DialogResult and raises Closed for the host.
 */
using Controller.Helpers;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Controller.Constants;
using CommonFunctions = Controller.Helpers.CommonFnc;

namespace Presentation.Views
{
    public partial class FrmOcrMasterMapping : Page
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so handlers attached to it stay
        /// valid for the life of the page.
        /// </summary>
        public FrmOcrMasterMappingViewModel ViewModel { get; }

        /// <summary>The outcome when the page is hosted as a dialog: false cancelled, true closed after the mapping was committed.</summary>
        public bool? DialogResult { get; set; }

        /// <summary>Raised by Close, so the popup host can close the page.</summary>
        public event EventHandler Closed;

        /// <summary>Ends the dialog: DialogResult becomes true unless it was set false, and Closed is raised.</summary>
        public void Close()
        {
            // Only an explicit false survives: if DialogResult is null or true, it ends as true.
            if (DialogResult != false) DialogResult = true;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public FrmOcrMasterMapping()
        {
            InitializeComponent();
            ViewModel = new FrmOcrMasterMappingViewModel();
            DataContext = ViewModel;
            // A failure to attach the theme is swallowed, so the page still opens without it.
            try { ThemeManager.Attach(this); } catch { }
            // Loaded can fire each time the page is shown again; the flagged hooks ignore repeats,
            // but onLoadedFocus always runs and restores focus.
            Loaded += (s, e) => { hookQuaraNexSourceUpdates(); wireLists(); hookHsnEnter(); hookMasterFieldFocusReturn(); onLoadedFocus(); };
            ViewModel.PropertyChanged += onViewModelPropertyChanged;
            ViewModel.FocusNameRequested += (s, e) => focusNameField();
        }

        private bool _hsnEnterHooked;

        // Enter on the HSN field advances to the next pending item. Hooked once,
        // from the Loaded event; the flag keeps it idempotent.
        private void hookHsnEnter()
        {
            // If TxtHsn does not exist yet, this returns before setting the flag, so a later
            // Loaded can still hook it.
            if (_hsnEnterHooked || TxtHsn == null) return;
            _hsnEnterHooked = true;
            try
            {
                TxtHsn.MyKeyDown += onHsnKeyDown;
            }
            catch (Exception ex)
            {
                CommonFunctions.logErrorToFile("FrmOcrMasterMapping.hookHsnEnter", "", ex, "", "", 0);
            }
        }

        private void onHsnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return && e.Key != Key.Return) return;
            try { ViewModel?.advanceItemOnEnter(); }
            catch (Exception ex) { CommonFunctions.logErrorToFile("FrmOcrMasterMapping.onHsnKeyDown", "", ex, "", "", 0); }
        }


        private bool _masterFocusReturnHooked;

        // Field whose master action was left unhandled; focus returns to it
        // the next time the page loads.
        private Presentation.Controls.QuaraNex _f3MasterField;

        private void hookMasterFieldFocusReturn()
        {
            // Only the item group, main unit, alternate unit and tax category fields take part in
            // focus return.
            if (_masterFocusReturnHooked) return;
            _masterFocusReturnHooked = true;
            try
            {
                foreach (var t in new[] { TxtItemGroup, TxtMainUnit, TxtAltUnit, TxtTaxCategory })
                    if (t != null)
                        t.RequestMasterAction += (s, a) =>
                        {
                            // A request that a handler marked Handled records nothing; if several
                            // go unhandled, the last field wins.
                            if (!a.Handled) _f3MasterField = s as Presentation.Controls.QuaraNex;
                        };
            }
            catch (Exception ex)
            {
                CommonFunctions.logErrorToFile("FrmOcrMasterMapping.hookMasterFieldFocusReturn", "", ex, "", "", 0);
            }
        }

        private void onLoadedFocus()
        {
            if (_f3MasterField == null)
            {
                focusNameField();
                return;
            }
            var target = _f3MasterField;
            // ApplicationIdle priority holds the focus change until the loading and rendering work
            // already queued is done.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (target == TxtItemGroup)
                        ViewModel?.SelectedRow?.InvalidateGroupCache();
                    // The field is cleared before focusing, so the next load without a new master
                    // request falls back to the name field.
                    _f3MasterField = null;
                    // A field inside a panel hidden for the current row type is not visible and is
                    // left alone.
                    if (target != null && target.IsVisible) target.Focus();
                }
                catch (Exception ex)
                {
                    CommonFunctions.logErrorToFile("FrmOcrMasterMapping.onLoadedFocus", "", ex, "", "", 0);
                }
            }), DispatcherPriority.ApplicationIdle);
        }

        // Keyboard focus landing on Cancel moves on to the primary button,
        // or back to the name field when that button is disabled.
        private bool _cancelBounceHooked;

        private void onCancelGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Mouse clicks on Cancel keep focus there; only keyboard navigation such as Tab is
            // redirected.
            if (!(InputManager.Current.MostRecentInputDevice is KeyboardDevice)) return;
            // Queued at Input priority so the redirect happens after WPF has finished moving focus
            // onto Cancel.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (BtnPrimary != null && BtnPrimary.IsEnabled)
                        BtnPrimary.Focus();
                    else
                        focusNameField();
                }
                catch (Exception ex)
                {
                    CommonFunctions.logErrorToFile("FrmOcrMasterMapping.onCancelGotKeyboardFocus", "", ex, "", "", 0);
                }
            }), DispatcherPriority.Input);
        }

        // Focuses the name field of the panel that matches the selected row.
        private void focusNameField()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    var row = ViewModel?.SelectedRow;
                    if (row == null) return;
                    // Flags are tested in this order, so a row with more than one flag goes to the
                    // first match; TxtName is used when none is set.
                    Presentation.Controls.QuaraNex target = row.IsMap ? TxtMapTo :
                                                            row.IsAccount ? TxtAccName :
                                                            row.IsItem ? TxtItemName :
                                                            row.IsBillSundry ? TxtBsName : TxtName;
                    if (target != null && target.IsVisible) target.Focus();
                }
                catch (Exception ex)
                {
                    CommonFunctions.logErrorToFile("FrmOcrMasterMapping.focusNameField", "", ex, "", "", 0);
                }
            }), DispatcherPriority.Input);
        }

        private void onViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedRow") return;
            // Queued at Loaded priority so the controls for the new row are updated before wiring;
            // wiring changes SelectedRow, so the event re-enters this handler.
            Dispatcher.BeginInvoke(new Action(wireLists), DispatcherPriority.Loaded);
        }

        // Runs on load and after every SelectedRow change; each control is wired
        // to its list box only once.
        private void wireLists()
        {
            try
            {
                wire(TxtUqc,     LstUqc,     PopUqc);
                wire(TxtUqcEinv, LstUqcEinv, PopUqcEinv);
                wire(TxtUqcEway, LstUqcEway, PopUqcEway);
                wire(TxtAccGroup,   LstAccGroup,   PopAccGroup);
                wire(TxtDealerType, LstDealerType, PopDealerType);
                wire(TxtState,      LstState,      PopState);
                wire(TxtBsType,     LstBsType,     PopBsType);
                wire(TxtBsNature,   LstBsNature,   PopBsNature);
                wire(TxtBsBasis,    LstBsBasis,    PopBsBasis);
                wire(TxtBsAppliedOn, LstBsAppliedOn, PopBsAppliedOn);

                // Browse-backed widgets take their suggestions from a master browse.
                var sel = ViewModel?.SelectedRow;
                // The map-to browse takes its master and record types from the selected row and is
                // rebuilt on every row change; with no row selected it is skipped.
                if (sel != null)
                    wireBrowse(TxtMapTo, LstMapTo, PopMapTo, sel.MapMasterType, sel.MapRecType);
                // The other browses have fixed types; the main and alternate unit fields both
                // browse the unit master.
                wireBrowse(TxtItemGroup, LstItemGroup, PopItemGroup, MasterConstants.IGRP_MAST, 4);
                wireBrowse(TxtMainUnit, LstMainUnit, PopMainUnit, MasterConstants.UNIT_MAST, 7);
                wireBrowse(TxtAltUnit, LstAltUnit, PopAltUnit, MasterConstants.UNIT_MAST, 7);
                wireBrowse(TxtTaxCategory, LstTaxCategory, PopTaxCategory, MasterConstants.TAX_CATEGORY_MAST, 60);
            }
            catch (Exception ex)
            {
                CommonFunctions.logErrorToFile("FrmOcrMasterMapping.wireLists", "", ex, "", "", 0);
            }
        }

        // Maximum lines in the address box; Enter adds a line only below this count.
        private const int ADDR_MAX_LINES = 4;
        // Longest line that Backspace may create by joining a word onto the line above.
        private const int ADDR_LINE_LEN = 40;

        private void TxtAddress_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox box)) return;
            if (e.Key == Key.Return)
            {
                // For example, "Line1\r\nLine2" splits into 2 lines, fewer than 4, so Enter
                // inserts a newline at the caret; at 4 lines Enter moves focus to the next control
                // instead.
                if (box.Text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Length < ADDR_MAX_LINES)
                {
                    int caret = box.CaretIndex;
                    box.Text = box.Text.Insert(caret, Environment.NewLine);
                    // The caret is placed after the inserted newline, because setting Text resets
                    // the caret position.
                    box.CaretIndex = caret + Environment.NewLine.Length;
                }
                else
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                // Enter is always handled, so the TextBox never adds a newline of its own on top
                // of this one.
                e.Handled = true;
                return;
            }
            // With a selection, Backspace just deletes the selection and is not checked here.
            if (e.Key == Key.Back && box.SelectedText.Length == 0)
            {
                int caret = box.CaretIndex;
                int line = box.GetLineIndexFromCharacterIndex(caret);
                // Continues only when the caret is at the start of a line other than the first,
                // where Backspace would join this line onto the previous one.
                if (line <= 0 || caret != box.GetCharacterIndexFromLineIndex(line)) return;
                var lines = box.Text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                // GetLineIndexFromCharacterIndex counts displayed lines, including wrapped ones,
                // so the index can exceed the number of split lines.
                if (line >= lines.Length) return;
                string cur = lines[line], prev = lines[line - 1];
                if (cur.Length == 0) return;
                int wordEnd = cur.IndexOf(' ');
                string firstWord = wordEnd < 0 ? cur : cur.Substring(0, wordEnd);
                // Example: prev "12 Main Street" (14) and cur "Apartment 5" give 14 + 1 + 9 = 24,
                // which is 40 or less, so the join goes ahead; a 35-character prev gives 45, so
                // the key is swallowed.
                if ((prev.Length == 0 ? firstWord.Length : prev.Length + 1 + firstWord.Length) > ADDR_LINE_LEN)
                    e.Handled = true; // would strand the pulled word on an over-long line
            }
        }

        // Pushes each QuaraNex's text to its binding source as it changes.
        private bool _sourceUpdatesHooked;

        private void hookQuaraNexSourceUpdates()
        {
            if (_sourceUpdatesHooked) return;
            _sourceUpdatesHooked = true;
            foreach (var t in new[]
            {
                TxtMapTo,
                TxtName, TxtAlias, TxtPrintName, TxtUqc, TxtUqcEinv, TxtUqcEway,
                TxtItemName, TxtItemAlias, TxtItemPrintName, TxtItemGroup, TxtMainUnit, TxtAltUnit, TxtConFactor, TxtTaxCategory, TxtHsn,
                TxtAccName, TxtAccAlias, TxtAccPrintName, TxtAccGroup, TxtDealerType, TxtState, TxtGstin, TxtMobile, TxtEmail,
                TxtAccNo, TxtBankName, TxtIfsc,
                TxtBsName, TxtBsType, TxtBsNature, TxtBsBasis, TxtBsAppliedOn
            })
                if (t != null)
                    t.MyTextChanged += (s, e) =>
                    {
                        // Updating on every text change lets the view model see typed text right
                        // away, not only when the binding's own trigger fires.
                        try { t.GetBindingExpression(QuaraNex.TextProperty)?.UpdateSource(); }
                        catch (Exception ex) { CommonFunctions.logErrorToFile("FrmOcrMasterMapping.sourceUpdate", "", ex, "", "", 0); }
                    };
        }

        // Controls already wired to their list box; a second UpdateListBox call
        // would stack another set of handlers.
        private readonly HashSet<QuaraNex> _listBoxWired = new HashSet<QuaraNex>();

        private void updateListBoxOnce(QuaraNex txt, ListBox lst, Popup pop)
        {
            // HashSet.Add returns false for a control already in the set, so it is wired at most
            // once for the life of the page.
            if (!_listBoxWired.Add(txt)) return;
            txt.UpdateListBox(lst, pop);
        }

        private void wire(QuaraNex txt, ListBox lst, Popup pop)
        {
            if (txt == null || lst == null) return;
            try
            {
                // Plain list fields use box type 4; browse-backed fields use 5 in wireBrowse.
                txt.BoxType = 4;
                updateListBoxOnce(txt, lst, pop);
            }
            catch (Exception ex)
            {
                CommonFunctions.logErrorToFile("FrmOcrMasterMapping.wire", "", ex, "", "", 0);
            }
        }

        // Browse-backed widgets: each has its own list box and a master browse
        // for the given master and record types.
        private void wireBrowse(QuaraNex txt, ListBox lst, Popup pop, int masterType, int recType)
        {
            if (txt == null || lst == null) return;
            try
            {
                // The list box is made visible on every call, even when its control was wired
                // earlier.
                lst.Visibility = Visibility.Visible;
                txt.BoxType = 5;
                txt.MasterType = masterType;
                txt.MaxElmt = 10;
                txt.ShowListAtStartup = false;
                var cbr = new CBrHelp1 { MaxElmt = 10, ShowAllMasters = false, RecType = recType };
                // UpdateBrowse runs on every call, unlike the list-box wiring, so the map-to field
                // picks up the new row's master and record types.
                txt.UpdateBrowse(cbr, false);
                updateListBoxOnce(txt, lst, pop);
            }
            catch (Exception ex)
            {
                CommonFunctions.logErrorToFile("FrmOcrMasterMapping.wireBrowse", "", ex, "", "", 0);
            }
        }

        // Scrolls the editor by the wheel delta, unless the wheel event comes
        // from inside a popup.
        private void EditorScroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (EditorScroll == null || e.Handled) return;
            if (e.OriginalSource is DependencyObject d && isInsidePopup(d)) return;
            // A wheel turn up gives a positive Delta, for example 120, which lowers the offset by
            // 120 and scrolls up.
            EditorScroll.ScrollToVerticalOffset(EditorScroll.VerticalOffset - e.Delta);
            // Marking the event handled stops inner controls from scrolling on the same wheel
            // turn.
            e.Handled = true;
        }

        private static bool isInsidePopup(DependencyObject d)
        {
            while (d != null)
            {
                // PopupRoot is an internal WPF type, so it is matched by type name; popup content
                // sits under it.
                if (d.GetType().Name == "PopupRoot") return true;
                // VisualTreeHelper.GetParent accepts only Visual or Visual3D, so other elements
                // such as text content are followed through their logical parent.
                d = d is Visual || d is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(d)
                    : LogicalTreeHelper.GetParent(d);
            }
            // The walk reached a root without passing a PopupRoot.
            return false;
        }
    }
}
