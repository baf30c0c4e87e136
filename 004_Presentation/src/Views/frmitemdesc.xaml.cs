using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Controller;
using Controller.DTOs;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmItemDesc : Page
    {
        private readonly frmItemDescViewModel _vm;

        // Pick-from-Transaction lookup host state.
        private Action _closeLookup;

        public frmItemDesc()
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);

            // Create the view-model and bind the view to it.
            this._vm = new frmItemDescViewModel();
            DataContext = this._vm;

            // VM requests to pick a value from earlier transactions; the lookup
            // is hosted in a Frame over an overlay.
            this._vm.RequestPickAF += OnRequestPickAF;
            this._vm.RequestPickDesc += OnRequestPickDesc;

            // Keyboard shortcuts (page-wide PreviewKeyDown):
            //   • F2     → Done
            //   • Enter  → Done when focus is on the last visible item-desc
            //              line / the single Field textbox; otherwise advance
            //              focus to the next control.
            //   • Escape → Cancel
            // Shortcuts are muted while the Pick-from-Transactions lookup overlay
            // is showing so the overlay's own key handling is untouched.
            this.PreviewKeyDown += Page_PreviewKeyDown;

            // Defer focus until the page is loaded and laid out (including the async
            // visibility loads), so the target control is actually visible/focusable.
            Loaded += Page_Loaded;
        }

        // (Re)focus the primary editable control once the page has finished loading.
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs at Loaded priority so the visibility bindings have applied before focusing. The
            // Field box wins over the description lines when both are shown.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_vm.IsFieldVisible)
                {
                    TxtField.Focus();
                }
                else if (_vm.IsItemDescriptionVisible && _vm.VisibleLineCount >= 1)
                {
                    TxtLine1.Focus();
                }
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        #region Pick-from-transactions lookup host

        private void OnRequestPickAF(object sender, PickDescEventArgs e)
        {
            OpenOFLookup(e.VSCode, e.RecType, e.Caption,
                value =>
                {
                    // A null value means the user cancelled, and empty means nothing was picked.
                    // Both leave the view-model untouched, and real values are trimmed before
                    // storing.
                    if (!string.IsNullOrEmpty(value))
                    {
                        _vm.setAFValue(value.Trim());
                    }
                });
        }

        private void OnRequestPickDesc(object sender, PickDescEventArgs e)
        {
            OpenOFLookup(e.VSCode, e.RecType, e.Caption,
                value =>
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        // LineIndex comes from the request, so the value goes back to the line
                        // that asked for it.
                        _vm.setDescLineValue(e.LineIndex, value.Trim());
                    }
                });
        }

        // Shows FrmSelectOF over an overlay. onPicked receives the final
        // value (or null if the user cancelled). Closes on the host's
        // RequestClose event, or on the X button via _closeLookup.
        private void OpenOFLookup(long vsCode, int recType, string fieldName, Action<string> onPicked)
        {
            var popup = new FrmSelectOF();
            // If the popup is not backed by the expected view-model, nothing is shown and onPicked
            // is never called.
            if (!(popup.DataContext is FrmSelectOFViewModel vm))
            {
                return;
            }

            vm.InitializeData(1, recType, vsCode, fieldName);
            vm.IsPopupMode = true;

            // Captured before the overlay takes focus, so focus can return to the requesting
            // control after close.
            var prevFocus = Keyboard.FocusedElement;
            LookupTitle.Text = fieldName;

            // Shared by both close paths so the teardown and onPicked run exactly once.
            bool done = false;
            Action<string> close = value =>
            {
                if (done)
                {
                    return; // idempotent: host and X button may both fire
                }
                done = true;
                LookupOverlay.Visibility = Visibility.Collapsed;
                LookupHost.Content = null;
                // Cleared before onPicked runs, so a callback that opens another lookup keeps the
                // new close action.
                _closeLookup = null;

                onPicked(value);

                if (prevFocus != null)
                {
                    // Deferred so it runs after the overlay collapse and content removal have been
                    // processed.
                    Dispatcher.BeginInvoke(new Action(() => Keyboard.Focus(prevFocus)),
                        System.Windows.Threading.DispatcherPriority.Input);
                }
            };

            vm.RequestClose += delegate
            {
                close(vm.SelectedValue);
            };
            // The X button closes with null, which the callers treat as a cancel.
            _closeLookup = () => close(null);

            LookupHost.Navigate(popup);
            LookupOverlay.Visibility = Visibility.Visible;
        }

        private void LookupClose_Click(object sender, RoutedEventArgs e)
        {
            _closeLookup?.Invoke();
        }
        #endregion

        #region Keyboard shortcuts (F2 / Enter / Esc)

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ignore keys while the Pick-from-Transactions lookup overlay is up.
            if (LookupOverlay.Visibility == Visibility.Visible)
            {
                return;
            }

            // F2 → Done
            if (e.Key == Key.F2)
            {
                if (_vm.DoneCommand.CanExecute(null))
                {
                    _vm.DoneCommand.Execute(null);
                }
                e.Handled = true;
            }
            // Enter → Done at the end of the input area, otherwise move focus on
            else if (e.Key == Key.Return)
            {
                // Enter is always consumed here, so it never reaches the focused control,
                // including buttons such as BtnOk.
                e.Handled = true;

                string focused = GetFocusedQuaraNexName();
                if (string.IsNullOrEmpty(focused))
                {
                    return; // focus is not on one of this view's editable controls
                }

                // "Completed" = on the input where Enter finished the data entry:
                // the last VISIBLE item-desc line, or the single Field textbox.
                bool isLastInput = false;
                if (_vm.IsItemDescriptionVisible && _vm.VisibleLineCount > 0)
                {
                    // This depends on the XAML names TxtLine1..TxtLine20; for example,
                    // VisibleLineCount 3 ends input on "TxtLine3". When lines are shown, Enter on
                    // TxtField only advances focus.
                    if (focused == ("TxtLine" + _vm.VisibleLineCount))
                    {
                        isLastInput = true;
                    }
                }
                else if (_vm.IsFieldVisible && focused == "TxtField")
                {
                    isLastInput = true;
                }

                if (isLastInput)
                {
                    if (_vm.DoneCommand.CanExecute(null))
                    {
                        _vm.DoneCommand.Execute(null);
                    }
                }
                else
                {
                    (Keyboard.FocusedElement as UIElement)?.MoveFocus(
                        new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
            // Esc → Cancel
            else if (e.Key == Key.Escape)
            {
                // Cancel runs without a CanExecute check, unlike Done.
                _vm.Cancel();
                e.Handled = true;
            }
        }

        // Walks up from the focused element to the enclosing QuaraNex and
        // returns its x:Name (or string.Empty when focus is not inside a
        // QuaraNex, e.g. it is on a button).
        private string GetFocusedQuaraNexName()
        {
            DependencyObject source = Keyboard.FocusedElement as DependencyObject;
            while (source != null)
            {
                var quaraNex = source as Presentation.Controls.QuaraNex;
                if (quaraNex != null)
                {
                    // The nearest enclosing QuaraNex decides, so focus inside a line's inner parts
                    // still maps to that line.
                    return quaraNex.Name;
                }
                source = VisualTreeHelper.GetParent(source);
            }
            return string.Empty;
        }
        #endregion

        public void SetData(ItemDescInputDTO input)
        {
            this._vm.SetData(input);
        }

        public ItemDescInputDTO GetData(ItemDescInputDTO input)
        {
            return this._vm.GetData(input);
        }

        public bool IsSaved
        {
            get { return _vm.IsSaved; }
        }

        /// <summary>
        /// Constructor that accepts item details
        /// </summary>
        public frmItemDesc(string itemName, int serialNo) : this()
        {
            // The chained this() runs first, so _vm already exists here.
            _vm.setItemInfo(itemName, serialNo);
        }

        /// <summary>
        /// Constructor that accepts item details and UI configuration
        /// </summary>
        public frmItemDesc(string itemName, int serialNo, bool addFieldEnabled, bool itemDescEnabled, int lineCount)
            : this()
        {
            _vm.setItemInfo(itemName, serialNo);
            // Item info is set before the features that decide which inputs are visible.
            _vm.configureFeatures(addFieldEnabled, itemDescEnabled, lineCount);
        }
    }
}
