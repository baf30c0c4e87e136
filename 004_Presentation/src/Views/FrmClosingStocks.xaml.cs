/*
 * Drives a twelve-month closing stock entry page whose months run from April (index 1) to March
 * (index 12), each with an amount box and a C/D Mode box. The constructor creates and binds the
 * view model, then wires guards for each month: focus tracking into CurrentMonthIndex, a freeze
 * guard that blocks edits to frozen months, and Mode boxes limited to C or D. On load a
 * window-level key handler for Return, Esc, F2 and F4 is attached, and on unload it is removed
 * again. Closing and a completed save both navigate back through the shared navigation service.
 * Popup state lives in the view model's IsInfoPopupOpen and IsGpRatioPopupOpen flags.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.Controls;

namespace Presentation.Views
{
    public partial class FrmClosingStocks : Page
    {
        /// <summary>
        /// Created once in the constructor and never replaced; every handler below reads it.
        /// </summary>
        private ClosingStocksViewModel viewModel;
        /// <summary>
        /// Held in a field so onUnloaded can remove the very same delegate instance that onLoaded
        /// registered.
        /// </summary>
        private readonly KeyEventHandler _keyHandler;
        /// <summary>
        /// The window the key handler was attached to, kept so unload detaches from that same
        /// window without looking it up again.
        /// </summary>
        private Window _ownerWindow;

        public ClosingStocksViewModel ViewModel => viewModel;

        public FrmClosingStocks()
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);

            viewModel = new ClosingStocksViewModel();
            this.DataContext = viewModel;
            // Back, Esc and a completed save close the page.
            viewModel.CloseRequested += () => Presentation.Services.NavigationService.Instance.GoBack();
            viewModel.SaveCompleted += () => Presentation.Services.NavigationService.Instance.GoBack();

            // Only the opening of the GP ratio popup is acted on here; closing it triggers
            // nothing.
            viewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(ClosingStocksViewModel.IsGpRatioPopupOpen)
                    && viewModel.IsGpRatioPopupOpen)
                {
                    // Deferred at Input priority so the focus change runs after the
                    // property-change notification has finished, not inside it.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (TxtGpRatio != null)
                        {
                            TxtGpRatio.Focus();
                            TxtGpRatio.SelectAll();
                        }
                    }), System.Windows.Threading.DispatcherPriority.Input);
                }
            };

            // Freeze guard: block month-amount and Mode editing for frozen months.
            for (int m = 1; m <= 12; m++)
            {
                // The amount box and Mode box of a month share one index, so freezing a month
                // locks both columns. These guards are attached before wireModeNotBlank, so for a
                // frozen month their Handled flag keeps the later Mode handlers from changing the
                // value.
                wireFreezeGuard(monthBox(m), m);
                wireFreezeGuard(monthModeBox(m), m);
            }

            // Track which month the user is on (April first).
            wireMonthFocus(TxtApril, 1);
            wireMonthFocus(TxtMay, 2);
            wireMonthFocus(TxtJune, 3);
            wireMonthFocus(TxtJuly, 4);
            wireMonthFocus(TxtAugust, 5);
            wireMonthFocus(TxtSeptember, 6);
            wireMonthFocus(TxtOctober, 7);
            wireMonthFocus(TxtNovember, 8);
            wireMonthFocus(TxtDecember, 9);
            wireMonthFocus(TxtJanuary, 10);
            wireMonthFocus(TxtFebruary, 11);
            wireMonthFocus(TxtMarch, 12);

            // ValueDecimals sets the decimal precision of the month amount boxes.
            int qtyDecimals = viewModel.ValueDecimals;
            for (int m = 1; m <= 12; m++)
            {
                var box = monthBox(m);
                // A null box is skipped; monthBox itself maps any index outside 1–12 to April.
                if (box != null)
                    box.MaxDecimal = qtyDecimals;
            }

            // Mode boxes accept only "C" or "D" and can never be left blank.
            wireModeNotBlank(TxtAprilMode);
            wireModeNotBlank(TxtMayMode);
            wireModeNotBlank(TxtJuneMode);
            wireModeNotBlank(TxtJulyMode);
            wireModeNotBlank(TxtAugustMode);
            wireModeNotBlank(TxtSeptemberMode);
            wireModeNotBlank(TxtOctoberMode);
            wireModeNotBlank(TxtNovemberMode);
            wireModeNotBlank(TxtDecemberMode);
            wireModeNotBlank(TxtJanuaryMode);
            wireModeNotBlank(TxtFebruaryMode);
            wireModeNotBlank(TxtMarchMode);

            _keyHandler = onPreviewKeyDown;

            this.Loaded += onLoaded;
            this.Unloaded += onUnloaded;
        }

        // Key handling is attached at window level, including already-handled events.
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // If the page has no owning window, the ?. skips attaching, and onUnloaded then has
            // nothing to remove.
            _ownerWindow = Window.GetWindow(this);
            _ownerWindow?.AddHandler(UIElement.PreviewKeyDownEvent, _keyHandler, handledEventsToo: true);

            // Focus the current month's box (April by default) once the page is
            // shown — deferred a tick so it applies after the page is focused.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // If the current month's box is null, April's box is used; if that is null too,
                // nothing is focused.
                var box = monthBox(viewModel.CurrentMonthIndex) ?? TxtApril;
                if (box == null) return;
                box.Focus();
                // Both logical and keyboard focus are set, and the text is selected, so the first
                // keystroke replaces the amount.
                Keyboard.Focus(box);
                box.SelectAll();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Maps a financial-year month index to its amount box: 1 is April, 9 is December, 10 is
        /// January and 12 is March; any other index, such as 0 or 13, falls back to April.
        /// </summary>
        private QuaraNex monthBox(int monthIndex)
        {
            switch (monthIndex)
            {
                case 1: return TxtApril;
                case 2: return TxtMay;
                case 3: return TxtJune;
                case 4: return TxtJuly;
                case 5: return TxtAugust;
                case 6: return TxtSeptember;
                case 7: return TxtOctober;
                case 8: return TxtNovember;
                case 9: return TxtDecember;
                case 10: return TxtJanuary;
                case 11: return TxtFebruary;
                case 12: return TxtMarch;
                default: return TxtApril;
            }
        }

        /// <summary>
        /// Same index mapping and April fallback as monthBox, but returning the Mode column box.
        /// </summary>
        private QuaraNex monthModeBox(int monthIndex)
        {
            switch (monthIndex)
            {
                case 1: return TxtAprilMode;
                case 2: return TxtMayMode;
                case 3: return TxtJuneMode;
                case 4: return TxtJulyMode;
                case 5: return TxtAugustMode;
                case 6: return TxtSeptemberMode;
                case 7: return TxtOctoberMode;
                case 8: return TxtNovemberMode;
                case 9: return TxtDecemberMode;
                case 10: return TxtJanuaryMode;
                case 11: return TxtFebruaryMode;
                case 12: return TxtMarchMode;
                default: return TxtAprilMode;
            }
        }

        // Freeze guard for one month: typing, deleting, pasting or cutting in its
        // amount or Mode box is blocked, with a warning popup, while the month is frozen.
        private void wireFreezeGuard(QuaraNex box, int monthIndex)
        {
            // A null box is skipped so that a missing control does not stop construction.
            if (box == null) return;
            // The frozen check runs on every keystroke, so freezing or unfreezing a month takes
            // effect at once.
            box.PreviewTextInput += (s, e) =>
            {
                if (viewModel != null && viewModel.IsMonthFrozen(monthIndex))
                {
                    e.Handled = true;
                    viewModel.ShowFrozenWarning(monthIndex);
                }
            };
            box.PreviewKeyDown += (s, e) =>
            {
                // These keys edit text without passing through the text-input check above, so they
                // are caught here as key presses.
                bool reset = e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Space;
                bool paste = e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                bool cut = e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                if ((reset || paste || cut) && viewModel != null && viewModel.IsMonthFrozen(monthIndex))
                {
                    e.Handled = true;
                    viewModel.ShowFrozenWarning(monthIndex);
                }
            };
        }

        /// <summary>
        /// Detaches the window-level handler so the page stops reacting to keys once it has been
        /// navigated away from. Clearing the field makes a second unload do nothing.
        /// </summary>
        private void onUnloaded(object sender, RoutedEventArgs e)
        {
            if (_ownerWindow != null)
            {
                _ownerWindow.RemoveHandler(UIElement.PreviewKeyDownEvent, _keyHandler);
                _ownerWindow = null;
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor so the view model exists and every box is wired
        /// before Init receives the master code, month and branch.
        /// </summary>
        public FrmClosingStocks(int masterCode, int finMonth, long branchCode) : this()
        {
            viewModel.Init(masterCode, finMonth, branchCode);
        }

        // Records which month box has keyboard focus, driving ViewModel.CurrentMonthIndex.
        private void wireMonthFocus(UIElement element, int monthIndex)
        {
            // Only focus is tracked; leaving a box does not reset CurrentMonthIndex, so it keeps
            // the last month visited.
            if (element == null) return;
            element.GotFocus += (s, e) =>
            {
                if (viewModel != null) viewModel.CurrentMonthIndex = monthIndex;
            };
        }

        // Mode-column box: typing "C" or "D" replaces the value, other input is ignored,
        // deleting is blocked, and anything other than "C" or "D" reverts to "D" on leaving.
        private void wireModeNotBlank(QuaraNex box)
        {
            if (box == null) return;
            box.PreviewTextInput += (s, e) =>
            {
                // Every text input is swallowed. A typed c or d is upper-cased and replaces the
                // whole text, so typing never appends to the box.
                string typed = e.Text?.ToUpperInvariant();
                if (typed == "C" || typed == "D")
                    box.Text = typed;
                e.Handled = true;
            };
            box.PreviewKeyDown += (s, e) =>
            {
                // Blocking these keys stops the box from being emptied or given a space by the
                // keyboard.
                if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Space)
                    e.Handled = true;
            };
            box.LostFocus += (s, e) =>
            {
                // The text is trimmed and upper-cased before the check, so " c " counts as valid
                // and is left unchanged, while empty text or "X" becomes "D".
                string current = box.Text?.Trim().ToUpperInvariant();
                if (current != "C" && current != "D") box.Text = "D";
            };
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Same path Esc uses.
            viewModel.RequestClose();
        }

        // Window-level key handler: Return and Esc close popups, Esc closes the page,
        // F4 opens the GP ratio popup and F2 saves.
        private void onPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Checked before Esc, so Return only dismisses the info popup and otherwise passes
            // through to the focused control.
            if (e.Key == Key.Return && viewModel.IsInfoPopupOpen)
            {
                e.Handled = true;
                viewModel.IsInfoPopupOpen = false;
                return;
            }

            if (e.Key == Key.Escape)
            {
                // Esc is always marked handled, so no control below sees it, even when it only
                // closes a popup.
                e.Handled = true;

                // Esc peels back any open popup first, otherwise closes the page.
                if (viewModel.IsInfoPopupOpen)
                    viewModel.IsInfoPopupOpen = false;
                else if (viewModel.IsGpRatioPopupOpen)
                    viewModel.IsGpRatioPopupOpen = false;
                else
                    viewModel.RequestClose();
                return;
            }

            if (e.Key == Key.F4)
            {
                e.Handled = true;
                // F4 is consumed even when nothing opens, for example while a popup is already
                // showing or the command refuses.
                if (!viewModel.IsGpRatioPopupOpen && !viewModel.IsInfoPopupOpen && viewModel.OpenGpRatioCommand.CanExecute(null))
                    viewModel.OpenGpRatioCommand.Execute(null);
                return;
            }

            // F2 is left unhandled while either popup is open, so it reaches the popup's controls
            // instead of saving.
            if (e.Key == Key.F2 && !viewModel.IsGpRatioPopupOpen && !viewModel.IsInfoPopupOpen)
            {
                e.Handled = true;
                var save = viewModel?.SaveCommand;
                if (save != null && save.CanExecute(null))
                    save.Execute(null);
                return;
            }
        }

        /// <summary>
        /// Return runs the apply command only when it can execute, but it is marked handled either
        /// way so the ratio box never receives it.
        /// </summary>
        private void TxtGpRatio_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                if (viewModel.ApplyGpRatioCommand.CanExecute(null))
                {
                    viewModel.ApplyGpRatioCommand.Execute(null);
                }
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                viewModel.IsGpRatioPopupOpen = false;
            }
        }
    }
}
