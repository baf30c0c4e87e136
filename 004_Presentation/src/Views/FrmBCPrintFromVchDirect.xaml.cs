/*
 * Runs a page with six pick-list fields and two date boxes. The constructor creates the view
 * model, makes it the DataContext and has its RequestClose navigate back, then wires each field.
 * Each pick-list is a text box with a popup list: focusing the box opens the popup, picking an
 * item copies its text into the box and closes the popup, and leaving the box closes the popup
 * unless focus went into the list. On Loaded a key handler is attached to the host window, where
 * Escape goes back and F2 runs ProceedCommand; on Unloaded it is removed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.Helpers;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmBCPrintFromVchDirect : Page
    {
        /// <summary>
        /// Assigned before initializeControls runs, because that method reads its option
        /// collections as the list sources.
        /// </summary>
        private FrmBCPrintFromVchDirectViewModel vm;

        // ── Window keyboard handlers (stored for cleanup on Unloaded) ──
        private KeyEventHandler? _windowKeyDownHandler;
        /// <summary>
        /// The window and delegate are kept so Unloaded can remove the exact handler from the same
        /// window it was added to. RemoveHandler only matches the same delegate instance.
        /// </summary>
        private Window? _hostWindowForKeys;

        public FrmBCPrintFromVchDirect()
        {
            InitializeComponent();

            // Initialize ViewModel
            vm = new FrmBCPrintFromVchDirectViewModel();
            this.DataContext = vm;
            // The view model closes the page by raising this event. It does not navigate itself.
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // Initialize controls after DataContext is set
            initializeControls();

            // Hooking waits for Loaded because Window.GetWindow returns null until the page sits
            // inside a window.
            this.Loaded += FrmBCPrintFromVchDirect_Loaded_HookKeys;
            this.Unloaded += FrmBCPrintFromVchDirect_Unloaded_UnhookKeys;
        }

        private void FrmBCPrintFromVchDirect_Loaded_HookKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                // A second Loaded with no Unloaded in between would otherwise add a second
                // handler, so Escape and F2 would act twice. After Unloaded clears the field, the
                // next Loaded hooks again.
                if (this._windowKeyDownHandler != null) return;
                var win = Window.GetWindow(this);
                // If there is no host window yet, nothing is stored and the shortcuts stay
                // inactive until a later Loaded finds one.
                if (win == null) return;

                this._windowKeyDownHandler = new KeyEventHandler(this.Window_KeyDown_EscapeOrF2);
                this._hostWindowForKeys = win;
                // The handler is attached at window level so the keys work whatever control has
                // focus. With handledEventsToo set to false, it skips KeyDown events that a
                // control already marked handled.
                win.AddHandler(Keyboard.KeyDownEvent, this._windowKeyDownHandler, false);
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the page still loads, only without the
                // shortcuts.
                CommonFnc.logErrorToFile("FrmBCPrintFromVchDirect.HookKeys", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        private void FrmBCPrintFromVchDirect_Unloaded_UnhookKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._windowKeyDownHandler != null && this._hostWindowForKeys != null)
                    this._hostWindowForKeys.RemoveHandler(Keyboard.KeyDownEvent, this._windowKeyDownHandler);
                // Both fields are cleared so the next Loaded passes the guard and hooks again.
                this._windowKeyDownHandler = null;
                this._hostWindowForKeys = null;
            }
            catch
            { /* safe cleanup */ }
        }

        /// <summary>
        /// Escape always navigates back. F2 runs ProceedCommand only when CanExecute(null) is true,
        /// and otherwise leaves the key unhandled.
        /// </summary>
        private void Window_KeyDown_EscapeOrF2(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Escape)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
                else if (e.Key == Key.F2)
                {
                    if (vm?.ProceedCommand != null && vm.ProceedCommand.CanExecute(null))
                    {
                        vm.ProceedCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCPrintFromVchDirect.Window_KeyDown", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        /// <summary>
        /// Every pick-list below follows the same four steps: set BoxType, set the list source from
        /// the view model, link the text box to its list through UpdateListBox, then add the focus
        /// and selection handlers.
        /// </summary>
        private void initializeControls()
        {
            // Voucher Type
            this.TxtVoucherType.BoxType = 4;
            this.LstVoucherType.ItemsSource = vm.VoucherTypeOptions;
            this.TxtVoucherType.UpdateListBox(this.LstVoucherType);

            // The popup opens on every focus, not only the first.
            this.TxtVoucherType.GotFocus += (s, e) => this.PopVoucherType.IsOpen = true;
            // The popup is not closed here directly. Moving focus from the box into its list also
            // raises LostFocus, and closing at once would hide the list before a choice is made.
            this.TxtVoucherType.LostFocus += (s, e) => closePopupWithDelay(this.PopVoucherType, this.LstVoucherType);

            this.LstVoucherType.SelectionChanged += (s, e) =>
            {
                // SelectionChanged also fires when the selection is cleared. In that case the text
                // and popup are left as they are.
                if (this.LstVoucherType.SelectedItem != null)
                {
                    // The box text comes from the item's ToString().
                    this.TxtVoucherType.Text = this.LstVoucherType.SelectedItem.ToString();
                    this.PopVoucherType.IsOpen = false;
                }
            };

            // Voucher Series
            this.TxtVoucherSeries.BoxType = 4;
            this.LstVoucherSeries.ItemsSource = vm.VoucherSeriesOptions;
            this.TxtVoucherSeries.UpdateListBox(this.LstVoucherSeries);

            this.TxtVoucherSeries.GotFocus += (s, e) => this.PopVoucherSeries.IsOpen = true;
            this.TxtVoucherSeries.LostFocus += (s, e) => closePopupWithDelay(this.PopVoucherSeries, this.LstVoucherSeries);

            this.LstVoucherSeries.SelectionChanged += (s, e) =>
            {
                if (this.LstVoucherSeries.SelectedItem != null)
                {
                    this.TxtVoucherSeries.Text = this.LstVoucherSeries.SelectedItem.ToString();
                    this.PopVoucherSeries.IsOpen = false;
                }
            };

            // Date boxes
            this.TxtStartDate.BoxType = 2;
            // The date boxes only get BoxType 2. No list or popup is wired for them.
            this.TxtEndDate.BoxType = 2;

            // UNIT
            this.TxtUnit.BoxType = 4;
            // Same pattern, with its items taken from vm.UnitOptions.
            this.LstUnit.ItemsSource = vm.UnitOptions;
            this.TxtUnit.UpdateListBox(this.LstUnit);

            this.TxtUnit.GotFocus += (s, e) => this.PopUnit.IsOpen = true;
            this.TxtUnit.LostFocus += (s, e) => closePopupWithDelay(this.PopUnit, this.LstUnit);

            this.LstUnit.SelectionChanged += (s, e) =>
            {
                if (this.LstUnit.SelectedItem != null)
                {
                    this.TxtUnit.Text = this.LstUnit.SelectedItem.ToString();
                    this.PopUnit.IsOpen = false;
                }
            };

            // FORMAT
            this.TxtFormat.BoxType = 4;
            // Same pattern, with its items taken from vm.FormatOptions.
            this.LstFormat.ItemsSource = vm.FormatOptions;
            this.TxtFormat.UpdateListBox(this.LstFormat);

            this.TxtFormat.GotFocus += (s, e) => this.PopFormat.IsOpen = true;
            this.TxtFormat.LostFocus += (s, e) => closePopupWithDelay(this.PopFormat, this.LstFormat);

            this.LstFormat.SelectionChanged += (s, e) =>
            {
                if (this.LstFormat.SelectedItem != null)
                {
                    this.TxtFormat.Text = this.LstFormat.SelectedItem.ToString();
                    this.PopFormat.IsOpen = false;
                }
            };

            // SELECT ITEM RANGE
            this.TxtSelectItemRange.BoxType = 4;
            // Same pattern, with its items taken from vm.ItemRangeOptions.
            this.LstSelectItemRange.ItemsSource = vm.ItemRangeOptions;
            this.TxtSelectItemRange.UpdateListBox(this.LstSelectItemRange);

            this.TxtSelectItemRange.GotFocus += (s, e) => this.PopSelectItemRange.IsOpen = true;
            this.TxtSelectItemRange.LostFocus += (s, e) => closePopupWithDelay(this.PopSelectItemRange, this.LstSelectItemRange);

            this.LstSelectItemRange.SelectionChanged += (s, e) =>
            {
                if (this.LstSelectItemRange.SelectedItem != null)
                {
                    this.TxtSelectItemRange.Text = this.LstSelectItemRange.SelectedItem.ToString();
                    this.PopSelectItemRange.IsOpen = false;
                }
            };

            // SELECT ITEM
            this.TxtSelectItem.BoxType = 4;
            // Same pattern, with its items taken from vm.ItemOptions.
            this.LstSelectItem.ItemsSource = vm.ItemOptions;
            this.TxtSelectItem.UpdateListBox(this.LstSelectItem);

            this.TxtSelectItem.GotFocus += (s, e) => this.PopSelectItem.IsOpen = true;
            this.TxtSelectItem.LostFocus += (s, e) => closePopupWithDelay(this.PopSelectItem, this.LstSelectItem);

            this.LstSelectItem.SelectionChanged += (s, e) =>
            {
                if (this.LstSelectItem.SelectedItem != null)
                {
                    this.TxtSelectItem.Text = this.LstSelectItem.SelectedItem.ToString();
                    this.PopSelectItem.IsOpen = false;
                }
            };
        }

        /// <summary>
        /// The check is queued at Background priority, so it runs after the focus change that
        /// raised LostFocus has finished. For example, tabbing from TxtUnit into LstUnit keeps
        /// PopUnit open, while tabbing on to TxtFormat closes it.
        /// </summary>
        private void closePopupWithDelay(Popup popup, ListBox listBox)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!listBox.IsKeyboardFocusWithin)
                {
                    popup.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }
    }
}
