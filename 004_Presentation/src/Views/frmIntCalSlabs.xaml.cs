using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Interest-calculation slab setup.
    /// A 5-row x (#, Type, &lt;amount|days&gt;, Percentage) grid: Type is a fixed UPTO /
    /// ABOVE choice; the amount/days column's caption and decimals follow the
    /// basis (0 dp for days, CurDecimal for amount). Rows below a row whose Type
    /// is ABOVE are blocked.
    /// </summary>
    public partial class frmIntCalSlabs
    {
        private readonly frmIntCalSlabsViewModel _vm;
        // Injected close behaviour: NavigationService back in page mode, or the
        // host's close when shown as a popup or overlay.
        private System.Action _onRequestClose;

        // Grid layout: 5 slab rows x 4 logical cells (#, Type, Amount/Days, Percentage).
        private const int ROWS = 5;
        private const int COL_TYPE = 1;
        private const int COL_AMT = 2;
        private const int COL_PCT = 3;
        private const string UPTO = "Upto";
        private const string ABOVE = "Above";

        /// <summary>
        /// Set around programmatic SetGridText calls so the Type-change handler does not re-run the
        /// blocking while the grid is being filled or cleared.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// While the Type editor has focus, ValidateCol skips its empty-Type check.
        /// </summary>
        private bool _typeEditorActive;   // set in GotFocus/LostFocus of the Type editor
        private int _curRow;
        private int _curCol = COL_TYPE;
        private int _amtDecimals;
        private readonly InterestSlabService _slabService = new InterestSlabService();

        public frmIntCalSlabs() : this(1) { }

        public frmIntCalSlabs(int basis)
        {
            InitializeComponent();

            // Track the application theme.
            Presentation.Services.ThemeManager.Attach(this);

            _vm = new frmIntCalSlabsViewModel(basis);
            // The view model calls back here to validate and save.
            _vm.ProcessAtVchSavingHandler = processAtVchSaving;

            // Back / Esc / Save hand control back via this hook; in page mode
            // this navigates back.
            _onRequestClose = () => Presentation.Services.NavigationService.Instance.GoBack();
            // The lambda reads _onRequestClose when it runs, not when it is attached, so the popup
            // and overlay hosts can replace the close behaviour after construction.
            _vm.RequestClose += (s, e) => _onRequestClose?.Invoke();

            DataContext = _vm;

            SetupIntCalSlabsGrid();

            // Enforce the Above rule: editing a Type cell re-applies the block;
            // rows below an ABOVE row may not be edited.
            grdIntCalSlabs.MyGridTextChanged += (s, e) =>
            {
                // applyAboveRowBlocking itself writes Type cells, and the _loading guard stops it
                // from triggering itself again.
                if (!_loading && e.p_Col == COL_TYPE) applyAboveRowBlocking();
            };
            grdIntCalSlabs.MyCanEditCol += (s, e) =>
            {
                if (isRowBlocked(e.RowNo)) e.Cancel = true;
            };

            // After a percentage is entered on an ABOVE row (the last usable
            // slab), return focus to the Save button.
            grdIntCalSlabs.MyColEntryDone += (s, e) =>
            {
                if (e.p_Col != COL_PCT) return;                                   // only after % entry
                if (!string.Equals(typeAt(e.p_Row), ABOVE, System.StringComparison.OrdinalIgnoreCase)) return;
                // Deferred to Loaded priority so the focus change happens after the grid finishes
                // handling the current entry.
                Dispatcher.BeginInvoke(new System.Action(() => BtnSaveSlabs.Focus()),
                    System.Windows.Threading.DispatcherPriority.Loaded);
            };

            // Track the current cell.
            grdIntCalSlabs.RowColChange += (s, e) =>
            {
                // Kept for the Enter and Tab handlers, which need the current cell.
                _curRow = e.NewRow;
                _curCol = e.NewCol;
            };

            // Leaving the last row moves focus to the Save button.
            grdIntCalSlabs.ExitOnLastRow = true;
            grdIntCalSlabs.ExitFromLastRow +=
                (s, e) => BtnSaveSlabs.Focus();

            // Enter on the last slab's Percentage cell, outside an editor, moves
            // focus to the Save button.
            grdIntCalSlabs.PreviewKeyDown += (s, e) =>
            {
                if (e.Key != Key.Return) return;
                // While a cell editor has focus, Enter is left to the editor.
                if (System.Windows.Input.Keyboard.FocusedElement is System.Windows.Controls.TextBox) return;
                // Last slab row's Percentage cell is (Row index 4, Col index 3).
                if (_curRow != ROWS - 1 || _curCol != COL_PCT) return;
                BtnSaveSlabs.Focus();
                e.Handled = true;
            };
            // Tab outside an editor: from an ABOVE row's Percentage cell go to
            // Save; otherwise move to the next cell, stopping after the last row.
            grdIntCalSlabs.PreviewKeyDown += (s, e) =>
            {
                // Shift+Tab is not intercepted and keeps the grid's default behaviour.
                if (e.Key != Key.Tab || (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != 0) return;
                if (System.Windows.Input.Keyboard.FocusedElement is System.Windows.Controls.TextBox) return;

                int nextCol = _curCol + 1;
                int nextRow = _curRow;

                if (nextCol > COL_PCT)
                {
                    // Past Percentage: hitting the Above row's last cell sends
                    // focus to Save; otherwise open up the next row's Type cell.
                    if (string.Equals(typeAt(_curRow), ABOVE, System.StringComparison.OrdinalIgnoreCase))
                    {
                        // Rows below an ABOVE row are blocked, so Tab has nowhere to go in the
                        // grid.
                        BtnSaveSlabs.Focus();
                        e.Handled = true;
                        return;
                    }
                    nextCol = COL_TYPE;
                    nextRow++;
                }
                // Past the last row the key is left unhandled, so default Tab handling applies.
                if (nextRow >= ROWS) return;

                grdIntCalSlabs.PositionCursorOnCell(nextRow, nextCol);
                e.Handled = true;
            };

            grdIntCalSlabs.ValidateCol += (s, e) =>
            {
                if (e.p_ColNo != COL_TYPE || _typeEditorActive) return;
                var typ = (grdIntCalSlabs.GetGridText(e.p_RowNo, COL_TYPE) ?? "").Trim();
                // An empty Type cancels leaving the cell, with an empty message, so no text is
                // shown.
                if (string.IsNullOrEmpty(typ)) { e.Cancel = true; e.ErrorMessage = ""; }
            };

            // Esc = close; F2 = save.
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape) { _onRequestClose?.Invoke(); e.Handled = true; }
                else if (e.Key == Key.F2) { _vm.SaveCommand.Execute(null); e.Handled = true; }
            };

            // Put the cursor on the first Type cell once the page has loaded.
            Loaded += (s, e) => Dispatcher.BeginInvoke(new System.Action(() =>
                grdIntCalSlabs.PositionCursorOnCell(0, COL_TYPE)),
                System.Windows.Threading.DispatcherPriority.Loaded);

            // Must run after SetupIntCalSlabsGrid, which sets _amtDecimals and creates the five
            // rows that loadSlabs fills.
            loadSlabs();
        }

        // ------------------------------------------------------------------
        // Overlay hosting: when the current view's DataContext exposes
        // OpenPopup(Page) and ClosePopup(), the page is shown through them.
        // Returns false when the current view offers no such pair.
        // ------------------------------------------------------------------
        public static bool ShowInHostOverlay(int calType)
        {
            // Reflection finds only public methods with exactly these signatures: OpenPopup(Page)
            // and a parameterless ClosePopup().
            System.Windows.FrameworkElement hostView =
                Presentation.Services.NavigationService.Instance.CurrentContent as System.Windows.FrameworkElement;
            object hostVm = hostView?.DataContext;
            System.Reflection.MethodInfo openMethod = hostVm?.GetType().GetMethod(
                "OpenPopup", new[] { typeof(System.Windows.Controls.Page) });
            System.Reflection.MethodInfo closeMethod = hostVm?.GetType().GetMethod(
                "ClosePopup", System.Type.EmptyTypes);
            // Returns before a page is built, so nothing is loaded when the host lacks either
            // method.
            if (openMethod == null || closeMethod == null) return false;

            var page = new frmIntCalSlabs(calType);
            page._vm.IsPopupMode = true;
            page.Title = page._vm.TitleText;
            // Captures hostVm so closing goes back to the same host that opened the page.
            page._onRequestClose = () => closeMethod.Invoke(hostVm, null);
            openMethod.Invoke(hostVm, new object[] { page });
            return true;
        }

        // ------------------------------------------------------------------
        // Popup hosting: onClosed runs once the popup has been closed.
        // ------------------------------------------------------------------
        public static void ShowAsPopup(int calType, System.Action onClosed = null)
        {
            var page = new frmIntCalSlabs(calType);
            page._vm.IsPopupMode = true;

            // With the main window active (or no active window), use the app's
            // popup service.
            var activeWin = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            // FirstOrDefault yields null when no window of the application is active.
            if (activeWin == null || activeWin == Application.Current.MainWindow)
            {
                // Closes the popup first, then runs onClosed.
                page._onRequestClose = () => { PopupService.Instance.Close(); onClosed?.Invoke(); };
                PopupService.Instance.Show(page);
                return;
            }

            // Otherwise show a borderless owned window with a dark backdrop
            // covering the active window.
            var win = new Window
            {
                Content = page,
                Title = page._vm.TitleText,
                Owner = activeWin,
                WindowStartupLocation = WindowStartupLocation.Manual,
                Left = activeWin.Left, Top = activeWin.Top,
                Width = activeWin.ActualWidth, Height = activeWin.ActualHeight,
                ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false,
                WindowStyle = WindowStyle.None, AllowsTransparency = true,
                Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(204, 0, 0, 0))
            };

            page._onRequestClose = () => win.Close();
            // ShowDialog blocks until the window closes, so onClosed runs only afterwards.
            win.ShowDialog();
            onClosed?.Invoke();
        }

        // ConfigRecType: 24 = Days basis, 25 = Amount basis.
        private int configRecType() => _vm.IsAmountBasis ? 25 : 24;

        // ------------------------------------------------------------------
        // Loading and saving the slabs.
        // ------------------------------------------------------------------
        // Fills the five rows from the stored slabs. ABOVE rows are shown in
        // Amount/Days as stored.
        private void loadSlabs()
        {
            var slabs = _slabService.loadSlabs(configRecType());
            // With nothing stored, the empty rows from SetupIntCalSlabsGrid remain.
            if (slabs == null || slabs.Count == 0) return;

            _loading = true;
            // Stored slabs beyond the fifth are not shown.
            for (int i = 0; i < slabs.Count && i < ROWS; i++)
            {
                var s = slabs[i];
                // Any stored LimitType other than 2 shows as UPTO. persistSlabs writes 2 for ABOVE
                // and 1 otherwise.
                grdIntCalSlabs.SetGridText(i, COL_TYPE, s.LimitType == 2 ? ABOVE : UPTO);
                // Invariant culture matches numAt's parsing, so values round-trip. For example,
                // 1500 with 2 decimals gives "1500.00".
                grdIntCalSlabs.SetGridText(i, COL_AMT, s.Slab.ToString("F" + _amtDecimals, CultureInfo.InvariantCulture));
                grdIntCalSlabs.SetGridText(i, COL_PCT, s.Percent.ToString("F" + CompSettings.CurDecimal, CultureInfo.InvariantCulture));
            }
            _loading = false;
            // Runs after _loading is cleared. Stored rows below the first ABOVE are wiped on
            // display and are then never saved.
            applyAboveRowBlocking();
        }

        // Saves the active rows.
        private bool persistSlabs()
        {
            var slabs = new List<IntSlabDTO>();
            for (int i = 0; i < ROWS; i++)
            {
                // Rows below the first ABOVE are left out of the saved list.
                if (!isActive(i)) continue;
                int limitType = string.Equals(typeAt(i), ABOVE, System.StringComparison.OrdinalIgnoreCase) ? 2 : 1;
                slabs.Add(new IntSlabDTO
                {
                    LimitType = limitType,
                    Slab = numAt(i, COL_AMT),
                    Percent = numAt(i, COL_PCT)
                });
            }

            string error;
            // The service's error text is appended to the message, and the save reports failure.
            if (!_slabService.saveSlabs(slabs, configRecType(), out error))
            {
                PopupService.Instance.FieldInvalidMsg("Could not save the slabs. " + error, "Invalid Data !!");
                return false;
            }
            return true;
        }

        // ------------------------------------------------------------------
        // Grid setup.
        // ------------------------------------------------------------------
        private void SetupIntCalSlabsGrid()
        {
            grdIntCalSlabs.FixedCols = 1;   // "#" column stays fixed
            grdIntCalSlabs.GridHeight = 340;

            // Four characters allow at most 9999 days, which matches the days limit checked on
            // save.
            int amtLen = _vm.IsAmountBasis ? 16 : 4;
            int amtDec = _vm.IsAmountBasis ? CompSettings.CurDecimal : 0;
            string amtCaption = _vm.IsAmountBasis ? "Amount" : "No. of Days";

            // Days grid -> "No. of Days" (0dp), amount grid -> "Amount" (CurDecimal).
            _amtDecimals = amtDec;

            var cols = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                new GridColDef
                {
                    Name = "Type", Width = 140, BoxType = QuaraNex.BoxTypes.Comb_Box,
                    HasList = true, ShowListAtStartup = true, MaxElmt = 2, MaxChar = 10,
                    FixedListItems = new List<string> { UPTO, ABOVE }
                },
                new GridColDef
                {
                    Name = amtCaption, Width = 150, BoxType = QuaraNex.BoxTypes.Numerical_Box,
                    MaxChar = amtLen, MaxDecimal = amtDec, AllowNegative = false
                },
                new GridColDef
                {
                    Name = "Percentage", Width = 160, BoxType = QuaraNex.BoxTypes.Numerical_Box,
                    MaxChar = CompSettings.CurDecimal + 4, MaxDecimal = CompSettings.CurDecimal, AllowNegative = false
                }
            };

            grdIntCalSlabs.AddRows(ROWS);
            // The "#" definition is skipped. Column 0 gets its caption and width directly below.
            grdIntCalSlabs.LoadColumns(cols.GetRange(1, cols.Count - 1));

            grdIntCalSlabs.SetColumnHeader(0, "#");
            grdIntCalSlabs.SetColumnWidth(0, 50);

            _loading = true;
            for (int r = 0; r < ROWS; r++)
            {
                grdIntCalSlabs.SetGridText(r, 0, (r + 1).ToString());
                grdIntCalSlabs.SetGridText(r, COL_AMT, string.Empty);
                grdIntCalSlabs.SetGridText(r, COL_PCT, string.Empty);
            }
            _loading = false;

            var typeEditor = new QuaraNex { Hint = "Type" };
            typeEditor.GotFocus += (s, e) => _typeEditorActive = true;
            typeEditor.LostFocus += (s, e) => _typeEditorActive = false;

            var editors = new List<QuaraNex>
            {
                typeEditor,
                new QuaraNex { Hint = amtCaption },
                new QuaraNex { Hint = "Percentage" }
            };
            // Editor order must match COL_TYPE, COL_AMT and COL_PCT.
            grdIntCalSlabs.AssignEditors(editors);

            grdIntCalSlabs.RefreshGridWidth(24);
        }

        // ------------------------------------------------------------------
        // Slab-array access and row blocking (ABOVE blocks all lower rows).
        // ------------------------------------------------------------------
        private int firstAboveIndex()
        {
            for (int i = 0; i < ROWS; i++)
                if (string.Equals(typeAt(i), ABOVE, System.StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        private bool isRowBlocked(int row)
        {
            // Only the first ABOVE counts. A later ABOVE lies in a blocked row.
            int ai = firstAboveIndex();
            return ai >= 0 && row > ai;
        }

        private void applyAboveRowBlocking()
        {
            int ai = firstAboveIndex();
            if (ai < 0) return;
            _loading = true;
            for (int i = ai + 1; i < ROWS; i++)
            {
                // Clears Type too, so the blocked rows read as inactive to every check.
                grdIntCalSlabs.SetGridText(i, COL_TYPE, "");
                grdIntCalSlabs.SetGridText(i, COL_AMT, string.Empty);
                grdIntCalSlabs.SetGridText(i, COL_PCT, string.Empty);
            }
            _loading = false;
        }

        private string typeAt(int i) => (grdIntCalSlabs.GetGridText(i, COL_TYPE) ?? "").Trim();

        /// <summary>
        /// Empty or unparseable text reads as 0, and the zero checks in processAtVchSaving then
        /// catch it. NumberStyles.Any also accepts group separators and a currency symbol.
        /// </summary>
        private double numAt(int i, int col) =>
            double.TryParse((grdIntCalSlabs.GetGridText(i, col) ?? "").Trim(),
                System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : 0;

        private bool isActive(int i)
        {
            int ai = firstAboveIndex();
            // With no ABOVE, all five rows are active. Active rows are always a run from row 0.
            return ai < 0 || i <= ai;
        }

        // Puts the cursor on the given cell.
        private void focusCell(int row, int col) => grdIntCalSlabs.PositionCursorOnCell(row, col);

        // ------------------------------------------------------------------
        // Process_AtVchSaving (ProcessAtVchSavingHandler): validates the slabs
        // and saves them; on failure the cursor is put on the offending cell.
        // ------------------------------------------------------------------
        private bool processAtVchSaving()
        {
            bool isAmount = _vm.IsAmountBasis;
            string basisText = isAmount ? "Amount" : "Days";

            // Last slab must end the chain with ABOVE.
            if (firstAboveIndex() < 0)
            { PopupService.Instance.FieldInvalidMsg("Upper Limit Not Set", "Invalid Data !!"); focusCell(0, COL_TYPE); return false; }

            // An active row without Upto/Above fails with no message; only the cursor moves to the
            // cell.
            for (int i = 0; i < ROWS; i++)
            {
                if (!isActive(i)) continue;
                var t = typeAt(i);
                if (!string.Equals(t, UPTO, System.StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(t, ABOVE, System.StringComparison.OrdinalIgnoreCase))
                { focusCell(i, COL_TYPE); return false; }
            }

            for (int i = 0; i < ROWS; i++)
            {
                if (!isActive(i)) continue;
                double limit = numAt(i, COL_AMT);
                if (isAmount)
                {
                    // On the Amount basis only an UPTO limit of zero is rejected here. An ABOVE
                    // zero is caught in the descending check. Days may be zero but not above 9999.
                    if (string.Equals(typeAt(i), UPTO, System.StringComparison.OrdinalIgnoreCase) && limit == 0)
                    { PopupService.Instance.FieldInvalidMsg("Amount limit can not be zero", "Invalid Data !!"); focusCell(i, COL_AMT); return false; }
                }
                else if (limit > 9999)
                { PopupService.Instance.FieldInvalidMsg("No. of days can not be greater than 9999", "Invalid Data !!"); focusCell(i, COL_AMT); return false; }
            }

            // Descending check walks down from the last slab; each UPTO row must
            // exceed the one above it and each ABOVE row must be >= and non-zero.
            for (int i = ROWS - 1; i >= 1; i--)
            {
                if (!isActive(i)) continue;
                double cur = numAt(i, COL_AMT), prev = numAt(i - 1, COL_AMT);
                if (string.Equals(typeAt(i), UPTO, System.StringComparison.OrdinalIgnoreCase) && cur <= prev)
                { PopupService.Instance.FieldInvalidMsg(basisText + " in slab " + (i + 1) + " cannot be less than or equal to slab " + i, "Invalid Data !!"); focusCell(i, COL_AMT); return false; }
                if (string.Equals(typeAt(i), ABOVE, System.StringComparison.OrdinalIgnoreCase) && (cur < prev || cur == 0))
                { PopupService.Instance.FieldInvalidMsg(basisText + " in slab " + (i + 1) + " cannot be less than slab " + i + " " + basisText.ToLower() + " or equal to zero", "Invalid Data !!"); focusCell(i, COL_AMT); return false; }
            }

            // Each active percentage must be in the range (0, 100].
            for (int i = 0; i < ROWS; i++)
            {
                if (!isActive(i)) continue;
                var pct = numAt(i, COL_PCT);
                if (pct > 100) { PopupService.Instance.FieldInvalidMsg("Percentage can not be greater than 100 ", "Invalid Data !!"); focusCell(i, COL_PCT); return false; }
                if (pct == 0) { PopupService.Instance.FieldInvalidMsg("Percentage can not be 0 ", "Invalid Data !!"); focusCell(i, COL_PCT); return false; }
            }

            // Saving happens only after every check has passed.
            return persistSlabs();
        }
    }
}
