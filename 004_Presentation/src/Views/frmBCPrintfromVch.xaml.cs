/*
 * Code-behind for a WPF page that collects the options for printing BC labels from vouchers:
 * voucher type and series, BC format and unit, item range, item group or item, and a start and end
 * date. The constructor creates one view model, makes it the DataContext and sets up each dropdown
 * as a text box, a list and a popup, with the text bound two-way to a view-model property.
 * View-model property changes feed back into the page: a new voucher type rebuilds the series
 * list, and a new item range clears the item fields and moves focus. A key handler on the host
 * window is added on Loaded and removed on Unloaded; Escape goes back and F2 runs the proceed
 * command. Dates are checked against the current financial year and the start date, and a
 * dispatcher timer cycles loader captions while the view model reports progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.ViewModels;
using Presentation.Services;
using Constants = Controller.Constants;


namespace Presentation.Views
{
    public partial class frmBCPrintfromVch : Page
    {
        /// <summary>
        /// The single view model behind the page. It is the DataContext and the explicit Source of
        /// every binding built below.
        /// </summary>
        private readonly frmBCPrintfromVchViewModel _vm;

        /// <summary>
        /// Advances _captionIndex every two seconds while the loader runs. onStartLoader starts it
        /// and onStopLoader stops it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _captionTimer;
        private int _captionIndex;

        /// <summary>
        /// Both fields are set only between the Loaded hook and the Unloaded unhook. The stored
        /// window is the one RemoveHandler is later called on, so the handler comes off the same
        /// window it was added to.
        /// </summary>
        private System.Windows.Input.KeyEventHandler _windowKeyDownHandler;
        private System.Windows.Window _hostWindowForKeys;
        /// <summary>
        /// True from the moment OnItemRangeChanged queues its focus move until the second queued
        /// callback finishes, or until the first one fails. While it is true, focus may leave the
        /// item range box only for the item box or the group box.
        /// </summary>
        private bool _pendingItemRangeFocusRedirect;


        public frmBCPrintfromVch()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);

            _vm = new frmBCPrintfromVchViewModel();
            this.DataContext = _vm;

            // These calls come after _vm exists and the DataContext is set, because each one binds
            // to _vm or reads its lists. The series setup also reads _vm.voucherType.
            InitializeVoucherTypeDropdown();
            InitializeVoucherSeriesDropdown();
            InitializeBCFormatDropdown();
            InitializeBCUnitDropdown();
            InitializeItemRangeDropdown();
            InitializeItemGroupNameDropdown();
            InitializeItemNameDropdown();

            // The handler is attached after the dropdowns are built, so changes made while
            // building them do not reach it. A new itemRange clears and refocuses the item fields,
            // and a new voucherType rebuilds the series list to match.
            _vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(frmBCPrintfromVchViewModel.itemRange))
                    OnItemRangeChanged();
                else if (e.PropertyName == nameof(frmBCPrintfromVchViewModel.voucherType))
                    RefreshVoucherSeriesList();
            };

            // Closing from the view model goes back in the same way as the Escape key.
            _vm.CloseRequested += (s, e) =>
            {
                Services.NavigationService.Instance.GoBack();
            };

            // The view model's progress events start and stop the caption timer.
            _vm.StartProgressRequested += onStartLoader;
            _vm.CompleteProgressRequested += onStopLoader;

            _captionTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(2)
            };
            _captionTimer.Tick += (s, e) =>
            {
                // The index wraps with the array length. With four captions it runs 0, 1, 2, 3, 0
                // and so on.
                _captionIndex = (_captionIndex + 1) % _captions.Length;
                if (LoaderCaption != null)
                    LoaderCaption.Text = _captions[_captionIndex];
            };

            // Keys are hooked on Loaded because Window.GetWindow gives null until the page sits
            // inside a window.
            this.Loaded += BCPrintfromVch_Loaded_HookKeys;
            this.Unloaded += BCPrintfromVch_Unloaded_UnhookKeys;
        }

        private void BCPrintfromVch_Loaded_HookKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire more than once, and this check keeps the handler from being
                // added twice.
                if (_windowKeyDownHandler != null)
                    return;

                var w = Window.GetWindow(this);
                // If there is no window yet, nothing is hooked and the handler field stays null,
                // so a later Loaded event can try again.
                if (w == null)
                    return;

                _windowKeyDownHandler = Window_KeyDown_EscapeOrF2;
                _hostWindowForKeys = w;
                // The handler is added to the window rather than the page, so keys are seen
                // wherever focus is inside that window. Errors are logged and not rethrown.
                w.AddHandler(System.Windows.Input.Keyboard.KeyDownEvent, _windowKeyDownHandler);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("frmBCPrintfromVch.HookKeys", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        private void BCPrintfromVch_Unloaded_UnhookKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_windowKeyDownHandler != null && _hostWindowForKeys != null)
                    _hostWindowForKeys.RemoveHandler(System.Windows.Input.Keyboard.KeyDownEvent, _windowKeyDownHandler);
                // Both fields are cleared so that the next Loaded hooks the keys again.
                _windowKeyDownHandler = null;
                _hostWindowForKeys = null;
            }
            catch { }
        }

        private void Window_KeyDown_EscapeOrF2(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Escape goes back and marks the key handled.
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
                else if (e.Key == System.Windows.Input.Key.F2)
                {
                    // F2 runs proceed only when CanExecute allows it. Otherwise the key is left
                    // unhandled and keeps routing.
                    if (_vm?.proceedCommand != null && _vm.proceedCommand.CanExecute(null))
                    {
                        _vm.proceedCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("frmBCPrintfromVch.Window_KeyDown", "error : " + ex.Message, ex, "", "", 0);
            }
        }

        /// <summary>
        /// Builds a fixed list of voucher type full names in this order. Purchase order and sales
        /// order are added only when OrderProcessing is set, and transfer only when MultiGodown is
        /// set. The text is bound two-way to voucherType, so picking a type starts
        /// RefreshVoucherSeriesList through the handler in the constructor.
        /// </summary>
        private void InitializeVoucherTypeDropdown()
        {
            LstVoucherType.Visibility = Visibility.Visible;
            TxtVoucherType.BoxType = (int)Controls.QuaraNex.BrowserType.List;
            TxtVoucherType.MaxChar = 50;
            TxtVoucherType.MaxElmt = 20;
            TxtVoucherType.ShowListAtStartup = true;

            var items = new ObservableCollection<string>();
            items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.Purchase, 0, false));
            if (Constants.CompSettings.OrderProcessing)
                items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.PurchaseOrder, 0, false));
            items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.Sales, 0, false));
            items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.PhysicalStock, 0, false));
            if (Constants.CompSettings.OrderProcessing)
                items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.SalesOrder, 0, false));
            items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.StockJournal, 0, false));
            if (Constants.CompSettings.MultiGodown)
                items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.Transfer, 0, false));
            items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.DebitNote, 0, false));
            items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.CreditNote, 0, false));
            items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.Expenses, 0, false));
            items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.Contra, 0, false));
            items.Add(CommonFnc.vchType2FullName((int)Constants.VchType.Production, 0, false));
            LstVoucherType.ItemsSource = items;

            TxtVoucherType.UpdateListBox(LstVoucherType);

            var binding = new Binding(nameof(frmBCPrintfromVchViewModel.voucherType))
            {
                Source = _vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            TxtVoucherType.SetBinding(Controls.QuaraNex.TextProperty, binding);
        }

        /// <summary>
        /// The list box is linked while still empty and then filled by RefreshVoucherSeriesList
        /// from the current _vm.voucherType.
        /// </summary>
        private void InitializeVoucherSeriesDropdown()
        {
            LstVoucherSeries.Visibility = Visibility.Visible;
            TxtVoucherSeries.BoxType = (int)Controls.QuaraNex.BrowserType.List;
            TxtVoucherSeries.MaxChar = 50;
            TxtVoucherSeries.MaxElmt = 50;
            TxtVoucherSeries.ShowListAtStartup = true;

            TxtVoucherSeries.UpdateListBox(LstVoucherSeries);
            RefreshVoucherSeriesList();

            var binding = new Binding(nameof(frmBCPrintfromVchViewModel.voucherSeries))
            {
                Source = _vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            TxtVoucherSeries.SetBinding(Controls.QuaraNex.TextProperty, binding);
        }

        private void RefreshVoucherSeriesList()
        {
            // ItemsSource is set to null first, because WPF will not let Items be changed while an
            // ItemsSource is set.
            LstVoucherSeries.ItemsSource = null;
            LstVoucherSeries.Items.Clear();
            int vchType = CommonFnc.fullName2VchType(_vm.voucherType);
            // If the name maps to no positive type, the list stays empty and voucherSeries is left
            // unchanged.
            if (vchType > 0)
            {
                // "ALL" goes first. When the permission policy requires a series group, the list
                // is cleared again below, so "ALL" is dropped and only the allowed series remain.
                LstVoucherSeries.Items.Add("ALL");
                List<string>? seriesNames = OtherServices.getVchSeriesNames(vchType);
                if (seriesNames != null)
                {
                    if (GeneralPermissionPolicy.specifyVchSeriesGrp().Invoke())
                    {
                        LstVoucherSeries.Items.Clear();
                        string? vsgName = GeneralPermissionPolicy.vchSeriesGrpName().Invoke();
                        // An empty group name or an unknown group code leaves seriesNames as the
                        // full list, though without "ALL".
                        if (!string.IsNullOrEmpty(vsgName))
                        {
                            int vsgCode = MasterHelper.MasterName2CodeIfExist(vsgName, (int)Constants.MasterType.VchSerieGrp);
                            if (vsgCode != 0)
                            {
                                DashboardService dashboardService = new DashboardService();
                                List<int> vchSeriesCodeList = dashboardService.getVchSeriesCodeListBasedOnVsGrp(vsgCode);
                                if (vchSeriesCodeList != null && vchSeriesCodeList.Count > 0)
                                {
                                    List<string> vsToConsider = new List<string>();
                                    foreach (string vs in seriesNames)
                                    {
                                        // The lookup key is the voucher type as two digits
                                        // followed by the series name. For example, type 5 with
                                        // series "A" gives "05A", and type 12 gives "12A". A
                                        // series is kept only if its master code is in the group's
                                        // code list.
                                        string vchSeries = vchType.ToString();
                                        if (vchSeries.Length == 1)
                                            vchSeries = "0" + vchSeries;
                                        int vsCode = MasterHelper.MasterName2CodeIfExist(vchSeries + vs, (int)Constants.MasterType.VchSerie);
                                        if (vchSeriesCodeList.Contains(vsCode))
                                            vsToConsider.Add(vs);
                                    }
                                    seriesNames = vsToConsider;
                                }
                                else
                                {
                                    // A group with no series codes leaves the list empty.
                                    seriesNames = new List<string>();
                                }
                            }
                        }
                    }
                    foreach (string s in seriesNames)
                    {
                        LstVoucherSeries.Items.Add(s);
                    }
                }
            }
            // This runs after every rebuild, including when the list ends up empty.
            TxtVoucherSeries.ResetFilterCache();
            // "ALL" is chosen when it is listed, otherwise the first entry. An empty list leaves
            // voucherSeries at its previous value.
            if (LstVoucherSeries.Items.Count > 0)
            {
                if (LstVoucherSeries.Items.Contains("ALL"))
                    _vm.voucherSeries = "ALL";
                else
                    _vm.voucherSeries = LstVoucherSeries.Items.GetItemAt(0)?.ToString();
            }
        }

        /// <summary>
        /// The entries come from the view model's bcFormatList, and the text is bound to bcFormat.
        /// </summary>
        private void InitializeBCFormatDropdown()
        {
            LstBCFormat.Visibility = Visibility.Visible;
            TxtBCFormat.BoxType = (int)Controls.QuaraNex.BrowserType.List;
            TxtBCFormat.MaxChar = 50;
            TxtBCFormat.MaxElmt = 100;
            TxtBCFormat.ShowListAtStartup = true;

            LstBCFormat.ItemsSource = _vm.bcFormatList;

            TxtBCFormat.UpdateListBox(LstBCFormat);

            var binding = new Binding(nameof(frmBCPrintfromVchViewModel.bcFormat))
            {
                Source = _vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            TxtBCFormat.SetBinding(Controls.QuaraNex.TextProperty, binding);
        }

        /// <summary>
        /// The entries come from the view model's bcUnitList, and the text is bound to bcUnit.
        /// </summary>
        private void InitializeBCUnitDropdown()
        {
            LstBCUnit.Visibility = Visibility.Visible;
            TxtBCUnit.BoxType = (int)Controls.QuaraNex.BrowserType.List;
            TxtBCUnit.MaxChar = 30;
            TxtBCUnit.MaxElmt = 10;
            TxtBCUnit.ShowListAtStartup = true;

            LstBCUnit.ItemsSource = _vm.bcUnitList;

            TxtBCUnit.UpdateListBox(LstBCUnit);

            var binding = new Binding(nameof(frmBCPrintfromVchViewModel.bcUnit))
            {
                Source = _vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            TxtBCUnit.SetBinding(Controls.QuaraNex.TextProperty, binding);
        }

        /// <summary>
        /// Same setup as the other lists, plus the PreviewLostKeyboardFocus hook that the focus
        /// redirect in OnItemRangeChanged depends on.
        /// </summary>
        private void InitializeItemRangeDropdown()
        {
            LstItemRange.Visibility = Visibility.Visible;
            TxtItemRange.BoxType = (int)Controls.QuaraNex.BrowserType.List;
            TxtItemRange.MaxChar = 20;
            TxtItemRange.MaxElmt = 3;
            TxtItemRange.ShowListAtStartup = true;

            LstItemRange.ItemsSource = _vm.itemRangeList;

            TxtItemRange.UpdateListBox(LstItemRange);

            var binding = new Binding(nameof(frmBCPrintfromVchViewModel.itemRange))
            {
                Source = _vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            TxtItemRange.SetBinding(Controls.QuaraNex.TextProperty, binding);

            TxtItemRange.PreviewLostKeyboardFocus += OnTxtItemRange_PreviewLostKeyboardFocus;
        }

        /// <summary>While we redirect focus after a programmatic clear, block WPF from going to the next tab stop.
        /// Focus moving into the item or group box is the redirect itself and is let through.</summary>
        private void OnTxtItemRange_PreviewLostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (!_pendingItemRangeFocusRedirect)
                return;
            var newFocus = e.NewFocus as DependencyObject;
            // Walks up from the new focus target. It uses the visual parent for Visual elements
            // and falls back to the logical parent. Landing anywhere inside the item box or the
            // group box ends the walk with a match.
            while (newFocus != null && !ReferenceEquals(newFocus, TxtItemName) && !ReferenceEquals(newFocus, TxtItemGroupName))
                newFocus = (newFocus is Visual ? VisualTreeHelper.GetParent(newFocus) : null) ?? LogicalTreeHelper.GetParent(newFocus);
            // Reaching the top with no match means focus is heading elsewhere. Marking the event
            // handled cancels that change and keeps focus here until the queued redirect runs.
            if (newFocus == null)
                e.Handled = true;
        }

        /// <summary>
        /// A browse box over stock groups. The request object is filled in before UpdateBrowse, and
        /// the box gets the same RecType along with the StockGroup master type.
        /// </summary>
        private void InitializeItemGroupNameDropdown()
        {
            LstItemGroupName.Visibility = Visibility.Visible;
            TxtItemGroupName.BoxType = (int)Controls.QuaraNex.BrowserType.CBrowse;
            TxtItemGroupName.MaxChar = 100;
            TxtItemGroupName.MaxElmt = 100;
            TxtItemGroupName.ShowListAtStartup = true;

            var bReq = new CBrHelp1();
            bReq.MaxElmt = 100;
            bReq.ShowAllMasters = false;
            bReq.RecType = (int)Constants.RecordType.GodownOrStockGroup;
            TxtItemGroupName.RecType = (int)Constants.RecordType.GodownOrStockGroup;
            TxtItemGroupName.MasterType = (int)Constants.MasterType.StockGroup;
            TxtItemGroupName.UpdateBrowse(bReq, false);
            TxtItemGroupName.UpdateListBox(LstItemGroupName);
            var binding = new Binding(nameof(frmBCPrintfromVchViewModel.itemGroupName)) { Source = _vm, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            TxtItemGroupName.SetBinding(Controls.QuaraNex.TextProperty, binding);
        }

        /// <summary>
        /// Same pattern as the group box, but for stock items, using the Stock record and master
        /// types.
        /// </summary>
        private void InitializeItemNameDropdown()
        {
            LstItemName.Visibility = Visibility.Visible;
            TxtItemName.BoxType = (int)Controls.QuaraNex.BrowserType.CBrowse;
            TxtItemName.MaxChar = 40;
            TxtItemName.MaxElmt = 100;
            TxtItemName.ShowListAtStartup = true;

            var bReq = new CBrHelp1();
            bReq.MaxElmt = 100;
            bReq.ShowAllMasters = false;
            bReq.RecType = (int)Constants.RecordType.Stock;
            TxtItemName.RecType = (int)Constants.RecordType.Stock;
            TxtItemName.MasterType = (int)Constants.MasterType.Stock;
            TxtItemName.UpdateBrowse(bReq, false);
            TxtItemName.UpdateListBox(LstItemName);
            var binding = new Binding(nameof(frmBCPrintfromVchViewModel.itemName)) { Source = _vm, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            TxtItemName.SetBinding(Controls.QuaraNex.TextProperty, binding);
        }

        private void OnItemRangeChanged()
        {
            // Both the view-model values and the box texts are cleared on every range change,
            // whatever the new range is.
            _vm.itemGroupName = "";
            _vm.itemName = "";
            TxtItemGroupName.Text = "";
            TxtItemName.Text = "";
            Controls.QuaraNex? target = null;
            // The comparison ignores case. "One Item" targets the item box and "Group of Items"
            // targets the group box. Any other range clears the fields and leaves focus where it
            // is.
            if (string.Equals(_vm.itemRange, "One Item", StringComparison.OrdinalIgnoreCase))
                target = TxtItemName;
            else if (string.Equals(_vm.itemRange, "Group of Items", StringComparison.OrdinalIgnoreCase))
                target = TxtItemGroupName;

            if (target == null)
                return;

            // The redirect happens only when the change was made from the item range box, so a
            // change made anywhere else does not pull focus away.
            if (!TxtItemRange.IsKeyboardFocusWithin)
                return;

            // The flag is set before posting so the PreviewLostKeyboardFocus guard is active at
            // once. Focus is tried at Loaded priority, then checked again at Input priority and
            // retried if it did not stick. The flag is cleared in the inner finally, or in the
            // outer catch if the first attempt throws.
            _pendingItemRangeFocusRedirect = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    target.Focus();
                    System.Windows.Input.Keyboard.Focus(target);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            if (!target.IsKeyboardFocusWithin)
                            {
                                target.Focus();
                                System.Windows.Input.Keyboard.Focus(target);
                            }
                        }
                        catch (Exception ex)
                        {
                            CommonFnc.logErrorToFile("frmBCPrintfromVch.OnItemRangeChanged.focusShift.inner", "error : " + ex.Message, ex, "", "", 0);
                        }
                        finally
                        {
                            _pendingItemRangeFocusRedirect = false;
                        }
                    }), System.Windows.Threading.DispatcherPriority.Input);
                }
                catch (Exception ex)
                {
                    CommonFnc.logErrorToFile("frmBCPrintfromVch.OnItemRangeChanged.focusShift", "error : " + ex.Message, ex, "", "", 0);
                    _pendingItemRangeFocusRedirect = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void TxtVoucherType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupVoucherType.IsOpen = true;
        }

        /// <summary>
        /// Closing is deferred to Background priority so focus has settled first. The popup stays
        /// open if focus moved into its own list. The other LostFocus handlers below work the same
        /// way.
        /// </summary>
        private void TxtVoucherType_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVoucherType.IsKeyboardFocusWithin)
                    PopupVoucherType.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtVoucherSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            // The list is rebuilt on every focus. The chosen series is kept when it is still
            // listed, otherwise it resets to "ALL" or the first entry.
            var chosen = _vm.voucherSeries;
            RefreshVoucherSeriesList();
            if (chosen != null && LstVoucherSeries.Items.Contains(chosen))
                _vm.voucherSeries = chosen;
            PopupVoucherSeries.IsOpen = true;
        }

        private void TxtVoucherSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVoucherSeries.IsKeyboardFocusWithin)
                    PopupVoucherSeries.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// A date picked in the calendar is checked against the financial year and then stored as
        /// dd-MM-yyyy text. If the check fails, a message is shown and startDate is left unchanged.
        /// </summary>
        private void OpenStartDateCalendar_Click(object sender, RoutedEventArgs e)
        {
            OpenDatePicker(_vm.startDate, dt =>
            {
                if (!validateDateInFY(dt, "Start Date")) return;
                _vm.startDate = dt.ToString("dd-MM-yyyy");
            }, StartDateCalendarButton);
        }

        /// <summary>
        /// Same as the start date, but the picked end date must also not be earlier than the start
        /// date.
        /// </summary>
        private void OpenEndDateCalendar_Click(object sender, RoutedEventArgs e)
        {
            OpenDatePicker(_vm.endDate, dt =>
            {
                if (!validateDateInFY(dt, "End Date")) return;
                if (!validateEndNotBeforeStart(dt)) return;
                _vm.endDate = dt.ToString("dd-MM-yyyy");
            }, EndDateCalendarButton);
        }

        private void OpenDatePicker(string currentText, Action<DateTime> apply, FrameworkElement target)
        {
            // The dialog opens with no minimum. Text that does not parse also gives no reference
            // date.
            DateTime? current = null;
            if (DateTime.TryParseExact(currentText, "dd-MM-yyyy",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime dt))
                current = dt;

            var dialog = new Presentation.Controls.CustomDateRangeDialog(
                initialFrom: current,
                singleDateMode: true,
                minDate: null,
                title: "Select Date");

            // apply runs only when the dialog returns true and a from date was chosen. Cancelling
            // leaves the field as it was.
            if (dialog.ShowDialog(target) == true && dialog.SelectedFromDate is DateTime sel)
                apply(sel);
        }

        /// <summary>Guards against keyboard entry outside FY (e.g. 02-01-2026 when FY is 01-04-2025..31-03-2026).</summary>
        private bool validateDateInFY(DateTime dt, string label)
        {
            // The helper's message is shown as a popup. A false return tells the caller to skip
            // the assignment or to mark the entry invalid.
            if (!Helpers.CommonFunctions.ValidDateInCurFY(dt, label, out string errMsg))
            {
                PopupService.Instance.FieldInvalidMsg(errMsg, "Invalid Data !!");
                return false;
            }
            return true;
        }

        private bool validateEndNotBeforeStart(DateTime endDt)
        {
            // If the start date does not parse, there is nothing to compare and the end date
            // passes. For example, start 10-05-2025 with end 09-05-2025 fails, while an equal date
            // passes because only a strictly earlier date is rejected.
            if (DateTime.TryParseExact(_vm.startDate, "dd-MM-yyyy",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime startDt))
            {
                if (endDt < startDt)
                {
                    PopupService.Instance.FieldInvalidMsg("End Date cannot be earlier than Start Date.", "Invalid Data !!");
                    return false;
                }
            }
            return true;
        }

        private void TxtStartDate_ValidateEntry(object sender, Controls.ValidateEntryEventArgs e)
        {
            // Moving back to voucher type or series skips validation, so the user can leave an
            // unfinished start date by going backwards.
            if (isFocusEscapingTo(TxtVoucherType, TxtVoucherSeries))
            {
                e.IsValid = true;
                return;
            }
            e.IsValid = tryValidateDateText(TxtStartDate.Text, "Start Date");
        }

        private void TxtEndDate_ValidateEntry(object sender, Controls.ValidateEntryEventArgs e)
        {
            // The allowed backward targets also include the start date box and its calendar
            // button.
            if (isFocusEscapingTo(
                    TxtVoucherType, TxtVoucherSeries, TxtStartDate,
                    StartDateCalendarButton))
            {
                e.IsValid = true;
                return;
            }

            if (!tryValidateDateText(TxtEndDate.Text, "End Date"))
            {
                e.IsValid = false;
                return;
            }
            // Text that does not parse passed tryValidateDateText and also skips this comparison,
            // so it ends up valid here.
            if (DateTime.TryParseExact(TxtEndDate.Text, "dd-MM-yyyy",
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out DateTime endDt))
            {
                e.IsValid = validateEndNotBeforeStart(endDt);
                return;
            }
            e.IsValid = true;
        }

        /// <summary>True when keyboard focus moved to one of our own controls (not due to a validation error).</summary>
        private static bool isFocusEscapingTo(params UIElement[] allowed)
        {
            // Walks up from the focused element through visual and then logical parents. Focus on
            // a part inside one of the allowed controls therefore also counts as a match.
            var focused = System.Windows.Input.Keyboard.FocusedElement as DependencyObject;
            while (focused != null)
            {
                foreach (var a in allowed)
                    if (ReferenceEquals(focused, a)) return true;
                focused = VisualTreeHelper.GetParent(focused) ?? LogicalTreeHelper.GetParent(focused);
            }
            return false;
        }

        private bool tryValidateDateText(string text, string label)
        {
            // Only text that parses as dd-MM-yyyy is checked against the financial year. Anything
            // else returns true; for example, "31-02-2026" does not parse and is accepted.
            if (!DateTime.TryParseExact(text, "dd-MM-yyyy",
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out DateTime dt))
                return true;

            return validateDateInFY(dt, label);
        }

        private void TxtBCFormat_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupBCFormat.IsOpen = true;
        }

        private void TxtBCFormat_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstBCFormat.IsKeyboardFocusWithin)
                    PopupBCFormat.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtBCUnit_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupBCUnit.IsOpen = true;
        }

        private void TxtBCUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstBCUnit.IsKeyboardFocusWithin)
                    PopupBCUnit.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtItemRange_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupItemRange.IsOpen = true;
        }

        private void TxtItemRange_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstItemRange.IsKeyboardFocusWithin)
                    PopupItemRange.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtItemGroupName_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupItemGroupName.IsOpen = true;
        }

        private void TxtItemGroupName_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstItemGroupName.IsKeyboardFocusWithin)
                    PopupItemGroupName.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtItemName_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupItemName.IsOpen = true;
        }

        private void TxtItemName_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstItemName.IsKeyboardFocusWithin)
                    PopupItemName.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void onStartLoader(TimeSpan duration)
        {
            // The index is reset and the first caption shown before the timer starts, so each run
            // begins at the first caption.
            _captionIndex = 0;
            if (LoaderCaption != null)
                LoaderCaption.Text = _captions[0];
            _captionTimer?.Start();
        }

        private void onStopLoader()
        {
            // After stopping, the text goes back to the first caption so the next run starts from
            // there.
            _captionTimer?.Stop();
            if (LoaderCaption != null)
                LoaderCaption.Text = _captions[0];
        }

        /// <summary>
        /// The captions the timer cycles through. The tick handler's modulo uses this array's
        /// length.
        /// </summary>
        private static readonly string[] _captions = new[]
        {
            "Fetching Barcode Data...",
            "Resolving item references...",
            "Preparing barcode rows...",
            "Almost there..."
        };
    }
}
