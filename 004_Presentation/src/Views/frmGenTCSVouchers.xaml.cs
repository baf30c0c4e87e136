/*
 * Runs a voucher generation form whose fields are a voucher type, series, date, account,
 * collection code and narration. Each constructor creates a matching view model and then calls
 * `wireUp`, which sets up the theme, close behaviour, key handling, the three dropdown boxes and
 * tab order. `ShowForPosting` opens the form in popup mode with a posting context. It prefers
 * `OpenPopup`/`ClosePopup` methods found by reflection on the current page's DataContext and falls
 * back to `PopupService`. OK and Quit are triggered from two places: `PreviewKeyDown` handlers on
 * the page and its host window, and a thread-wide message hook. The window handler and the hook
 * are added once in `Loaded` and removed in `Unloaded`.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Controller.DTOs;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmGenTCSVouchers
    {
        /// <summary>
        /// Readonly, yet `ShowForPosting` can still set `IsPopupMode` on it, because a nested
        /// object initializer sets members on the existing instance rather than assigning the
        /// field.
        /// </summary>
        private readonly frmGenTCSVouchersViewModel _vm;
        /// <summary>
        /// Loaded can fire more than once for the same page, so this flag stops the window handler
        /// and thread hook from being added twice. `Unloaded` clears it so a later load adds them
        /// again.
        /// </summary>
        private bool _keyHooksAttached = false;
        /// <summary>
        /// Kept so that `Unloaded` removes the handler from the same window it was added to.
        /// </summary>
        private Window _hostWindow = null;

        public frmGenTCSVouchers()
        {
            InitializeComponent();
            _vm = new frmGenTCSVouchersViewModel();
            DataContext = _vm;
            wireUp();
        }

        public frmGenTCSVouchers(DateTime startDate, DateTime endDate)
        {
            InitializeComponent();
            _vm = new frmGenTCSVouchersViewModel(startDate, endDate);
            DataContext = _vm;
            wireUp();
        }

        public frmGenTCSVouchers(DateTime startDate, DateTime endDate, bool forTDS)
        {
            InitializeComponent();
            _vm = new frmGenTCSVouchersViewModel(startDate, endDate, forTDS);
            DataContext = _vm;
            wireUp();
        }

        /// <summary>
        /// A null options object returns without showing anything. Otherwise the form is built with
        /// the options' start and end dates and `forTDS` set to true.
        /// </summary>
        public static void ShowForPosting(RepOptionsDTO repOpt, List<GeneralDTO> dataCol, string seriesName)
        {
            if (repOpt == null)
            {
                return;
            }
            // `IsPopupMode` is set only after the constructor has run `wireUp`. This still works
            // because the close handler reads the flag when the event fires, so it sees true and
            // skips GoBack.
            var frm = new frmGenTCSVouchers(repOpt.AnyStartDate, repOpt.AnyEndDate, forTDS: true)
            {
                _vm = { IsPopupMode = true }
            };
            frm._vm.SetPostingContext(repOpt, dataCol, seriesName);
            frm.Title = frm._vm.TitleText;

            var navContent = Services.NavigationService.Instance.CurrentContent as FrameworkElement;
            var hostVm = navContent?.DataContext;
            // `GetMethod` with a name and a parameter list finds only public methods with that
            // exact signature. If either method is missing, or there is no current content, the
            // form goes through `PopupService` instead.
            var openPopup = hostVm?.GetType().GetMethod("OpenPopup", new[] { typeof(System.Windows.Controls.Page) });
            var closePopup = hostVm?.GetType().GetMethod("ClosePopup", Type.EmptyTypes);

            if (openPopup != null && closePopup != null)
            {
                // This handler is added alongside the one from `wireUp`. In popup mode only this
                // one acts, closing whichever popup host opened the form.
                frm._vm.CloseRequested += (s, e) => closePopup.Invoke(hostVm, null);
                openPopup.Invoke(hostVm, new object[] { frm });
            }
            else
            {
                frm._vm.CloseRequested += (s, e) => PopupService.Instance.Close();
                PopupService.Instance.Show(frm);
            }
        }

        /// <summary>
        /// `_vm` and the DataContext must already be set, because the dropdown setup binds to and
        /// reads lists from the view model.
        /// </summary>
        private void wireUp()
        {
            Services.ThemeManager.Attach(this);
            // Navigates back only for a standalone form. A popup form relies on its own close
            // handler from `ShowForPosting`.
            _vm.CloseRequested += (s, e) =>
            {
                if (!_vm.IsPopupMode)
                {
                    Services.NavigationService.Instance.GoBack();
                }
            };
            PreviewKeyDown += frmGenTCSVouchers_PreviewKeyDown;
            Loaded += frmGenTCSVouchers_Loaded;
            initializeVoucherTypeDropdown();
            initializeVoucherSeriesDropdown();
            initializeTcsAccountDropdown();
            InitializeTabOrder();
        }

        /// <summary>
        /// The list box is filled from `VoucherTypeList` before being linked to the box. The
        /// binding is built in code with `Source` set to `_vm`, two-way and updated on
        /// PropertyChanged, so every keystroke writes `VoucherType`.
        /// </summary>
        private void initializeVoucherTypeDropdown()
        {
            LstVoucherType.Visibility = Visibility.Visible;
            TxtVoucherType.BoxType = 4;
            TxtVoucherType.MaxElmt = 5;
            LstVoucherType.ItemsSource = _vm.VoucherTypeList;
            TxtVoucherType.UpdateListBox(LstVoucherType);
            TxtVoucherType.ShowListAtStartup = true;

            var binding = new System.Windows.Data.Binding("VoucherType")
            {
                Source = _vm,
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            };
            TxtVoucherType.SetBinding(Controls.QuaraNex.TextProperty, binding);
        }

        /// <summary>
        /// Same pattern as the voucher type box, but fed by `VoucherSeriesList`, limited to 10
        /// characters and 20 list entries, and bound to `VoucherSeries`.
        /// </summary>
        private void initializeVoucherSeriesDropdown()
        {
            LstVoucherSeries.Visibility = Visibility.Visible;
            TxtVoucherSeries.BoxType = 4;
            TxtVoucherSeries.MaxChar = 10;
            TxtVoucherSeries.MaxElmt = 20;
            LstVoucherSeries.ItemsSource = _vm.VoucherSeriesList;
            TxtVoucherSeries.UpdateListBox(LstVoucherSeries);
            TxtVoucherSeries.ShowListAtStartup = true;

            var binding = new System.Windows.Data.Binding("VoucherSeries")
            {
                Source = _vm,
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            };
            TxtVoucherSeries.SetBinding(Controls.QuaraNex.TextProperty, binding);
        }

        /// <summary>
        /// Unlike the other two dropdowns, this box is given a browse helper through `UpdateBrowse`
        /// and a master type instead of an `ItemsSource`. It is bound two-way to `TcsAccount`.
        /// </summary>
        private void initializeTcsAccountDropdown()
        {
            CBrHelp1 cbrHelp = new CBrHelp1 { MaxElmt = 5, RecType = 102 };
            LstTcsAccount.Visibility = Visibility.Visible;
            TxtTcsAccount.MasterType = MasterConstants.ACC_MAST;
            TxtTcsAccount.BoxType = 5;
            TxtTcsAccount.MaxChar = 40;
            TxtTcsAccount.MaxElmt = 5;
            TxtTcsAccount.UpdateBrowse(cbrHelp, false);
            TxtTcsAccount.UpdateListBox(LstTcsAccount);
            TxtTcsAccount.ShowListAtStartup = true;

            var binding = new System.Windows.Data.Binding("TcsAccount")
            {
                Source = _vm,
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            };
            TxtTcsAccount.SetBinding(Controls.QuaraNex.TextProperty, binding);
        }

        /// <summary>
        /// Sets the Tab key order explicitly, from voucher type down to narration.
        /// </summary>
        private void InitializeTabOrder()
        {
            TxtVoucherType.TabIndex = 0;
            TxtVoucherSeries.TabIndex = 1;
            TxtVoucherDate.TabIndex = 2;
            TxtTcsAccount.TabIndex = 3;
            TxtCollectionCode.TabIndex = 4;
            TxtNarration.TabIndex = 5;
        }

        #region Keyboard & Focus Handling

        /// <summary>
        /// The hooks are added only once per load cycle, but focus moves to the voucher type box on
        /// every load. Background priority runs the focus call after the pending layout work.
        /// </summary>
        private void frmGenTCSVouchers_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_keyHooksAttached)
            {
                _keyHooksAttached = true;
                _hostWindow = Window.GetWindow(this);
                if (_hostWindow != null)
                {
                    _hostWindow.PreviewKeyDown += new KeyEventHandler(frmGenTCSVouchers_PreviewKeyDown);
                }
                ComponentDispatcher.ThreadPreprocessMessage += tdsThreadPreprocess;
                Unloaded += frmGenTCSVouchers_Unloaded;
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtVoucherType.Focus();
                Keyboard.Focus(TxtVoucherType);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Removing with a new `KeyEventHandler` still works, because delegate equality compares
        /// the target and method, not the delegate instance.
        /// </summary>
        private void frmGenTCSVouchers_Unloaded(object sender, RoutedEventArgs e)
        {
            _keyHooksAttached = false;
            if (_hostWindow != null)
            {
                _hostWindow.PreviewKeyDown -= new KeyEventHandler(frmGenTCSVouchers_PreviewKeyDown);
                _hostWindow = null;
            }
            ComponentDispatcher.ThreadPreprocessMessage -= tdsThreadPreprocess;
        }

        /// <summary>
        /// The hook sees every message on the UI thread, not just this form's. It passes on
        /// anything that is not the one message number it checks, anything that arrives while
        /// posting is in progress, and anything that arrives while the host window is inactive. If
        /// the page has no host window, the inactive-window check is skipped.
        /// </summary>
        private void tdsThreadPreprocess(ref MSG msg, ref bool handled)
        {
            if (msg.message != 256)
            {
                return;
            }
            if (_vm != null && _vm.IsPosting)
            {
                return;
            }
            // Keys meant for another window on this thread are left to that window.
            if (_hostWindow != null && !_hostWindow.IsActive)
            {
                return;
            }
            int vk = msg.wParam.ToInt32();
            // The first key value runs OK only with no modifier keys held. The second key value
            // ignores modifiers. Both keys are marked handled even when the command cannot
            // execute, so the key is swallowed either way.
            if (vk == 0x71 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (_vm?.OkCommand != null && _vm.OkCommand.CanExecute(null))
                {
                    _vm.OkCommand.Execute(null);
                }
                handled = true;
            }
            else if (vk == 0x1B)
            {
                // If any dropdown popup is open, all three are closed and Quit is not run on that
                // key press.
                if (PopupVoucherType.IsOpen || PopupVoucherSeries.IsOpen || PopupTcsAccount.IsOpen)
                {
                    PopupVoucherType.IsOpen = false;
                    PopupVoucherSeries.IsOpen = false;
                    PopupTcsAccount.IsOpen = false;
                }
                else if (_vm?.QuitCommand != null && _vm.QuitCommand.CanExecute(null))
                {
                    _vm.QuitCommand.Execute(null);
                }
                handled = true;
            }
        }

        /// <summary>
        /// F2 runs OK; ESC closes an open dropdown popup, otherwise runs Quit.
        /// </summary>
        private void frmGenTCSVouchers_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While posting is in progress, keys are ignored so that OK or Quit cannot start again
            // mid-post.
            if (_vm != null && _vm.IsPosting)
            {
                return;
            }
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (_vm?.OkCommand != null && _vm.OkCommand.CanExecute(null))
                {
                    _vm.OkCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Closes all three popups instead of tracking which one is open. Escape is marked
                // handled in both branches.
                if (PopupVoucherType.IsOpen || PopupVoucherSeries.IsOpen || PopupTcsAccount.IsOpen)
                {
                    PopupVoucherType.IsOpen = false;
                    PopupVoucherSeries.IsOpen = false;
                    PopupTcsAccount.IsOpen = false;
                    e.Handled = true;
                }
                else
                {
                    if (_vm?.QuitCommand != null && _vm.QuitCommand.CanExecute(null))
                    {
                        _vm.QuitCommand.Execute(null);
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Clicking a label focuses its field. For the dropdown fields this also opens their popup
        /// through the GotFocus handlers.
        /// </summary>
        private void LblVoucherType_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TxtVoucherType.Focus();
        }

        private void LblVoucherSeries_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TxtVoucherSeries.Focus();
        }

        private void LblVoucherDate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TxtVoucherDate.Focus();
        }

        private void LblTcsAccount_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TxtTcsAccount.Focus();
        }

        private void LblCollectionCode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TxtCollectionCode.Focus();
        }

        private void LblNarration_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TxtNarration.Focus();
        }

        /// <summary>
        /// The popup opens whenever the box gains focus, including focus set from code in `Loaded`.
        /// </summary>
        private void TxtVoucherType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupVoucherType.IsOpen = true;
        }

        private void TxtVoucherType_LostFocus(object sender, RoutedEventArgs e)
        {
            // The close check is deferred to Background priority so that focus has settled first.
            // If focus has moved into the list, the popup stays open so an item can be picked.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVoucherType.IsKeyboardFocusWithin)
                {
                    PopupVoucherType.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtVoucherSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupVoucherSeries.IsOpen = true;
        }

        /// <summary>
        /// Same deferred check as the voucher type box, applied to the series list.
        /// </summary>
        private void TxtVoucherSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVoucherSeries.IsKeyboardFocusWithin)
                {
                    PopupVoucherSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtTcsAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupTcsAccount.IsOpen = true;
        }

        /// <summary>
        /// Same deferred check, applied to the account list.
        /// </summary>
        private void TxtTcsAccount_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstTcsAccount.IsKeyboardFocusWithin)
                {
                    PopupTcsAccount.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        #endregion
    }
}
