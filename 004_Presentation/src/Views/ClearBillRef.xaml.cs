/*
 * Code-behind for a WPF page where the user picks an account range and name, and, depending on the
 * reference type, an order type, machine range and name, item range and name, and dates, all held
 * in a ClearBillRefViewModel. The constructor builds the view model from the reference type and
 * auto-adjust flag and makes it the DataContext. It then connects each QuaraNex input to its list
 * box and to a two-way binding on a view-model property. When the view model reports that a range
 * property changed, the matching name browse list is rebuilt or cleared and focus moves to it.
 * Page-level key handling, focus-driven popups and the view model's progress events complete the
 * flow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class ClearBillRef : Page
    {
        /// <summary>
        /// Created once in the constructor and used as the explicit Source of every binding here,
        /// so bindings do not depend on DataContext inheritance.
        /// </summary>
        private readonly ClearBillRefViewModel _vm;
        /// <summary>
        /// Kept because InitializeNameDropdown runs again after construction, on every account
        /// range change, and needs the type to choose between item and account masters.
        /// </summary>
        private readonly int _refType;

        public ClearBillRef(int reftype, bool isAutoAdjust = false)
        {
            // Must run first, because the named controls used below are null until the XAML has
            // been loaded.
            InitializeComponent();

            // Popup content lives in its own visual tree, so each popup card is attached
            // separately as well as the page.
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupOrderTypeCard);
            ThemeManager.Attach(PopupMCRangeCard);
            ThemeManager.Attach(PopupMCNameCard);
            ThemeManager.Attach(PopupAccRangeCard);
            ThemeManager.Attach(PopupNameCard);
            ThemeManager.Attach(PopupItemRangeCard);
            ThemeManager.Attach(PopupItemNameCard);

            _refType = reftype;
            _vm = new ClearBillRefViewModel(reftype, isAutoAdjust, 0);
            DataContext = _vm;

            // Subscribed before the page is shown, so progress raised by any later command reaches
            // the busy indicator.
            _vm.StartProgressRequested += OnStartProgress;
            _vm.CompleteProgressRequested += OnCompleteProgress;

            // PreviewKeyDown tunnels from the page down, so F2 and Escape are seen here before the
            // focused text box can consume them.
            PreviewKeyDown += ClearBillRef_PreviewKeyDown;

            Loaded += (s, e) =>
            {
                // Focus is set at Background priority so it runs after layout and templates have
                // finished; focus set directly in Loaded can be lost. Focus and Keyboard.Focus are
                // both called to set logical and keyboard focus.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // If Type 4 and AutoAdjust, focus OrderType
                    if (reftype == 4 && isAutoAdjust)
                    {
                        // For example, reftype 4 with isAutoAdjust true starts on the order type
                        // even when the date range is visible.
                        TxtOrderType.Focus();
                        Keyboard.Focus(TxtOrderType);
                    }
                    else if (_vm.IsDateRangeVisible)
                    {
                        TxtStartDate.Focus();
                        Keyboard.Focus(TxtStartDate);
                    }
                    else
                    {
                        TxtAccRange.Focus();
                        Keyboard.Focus(TxtAccRange);
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            };

            // Initialize AccRange Dropdown
            LstAccRange.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is assigned, otherwise WPF throws
            // InvalidOperationException.
            LstAccRange.Items.Clear();
            TxtAccRange.BoxType = 4; // ListBox
            TxtAccRange.MaxChar = 40;
            TxtAccRange.MaxElmt = 4;
            LstAccRange.ItemsSource = _vm.AccRangeList;
            // Called after ItemsSource is set, so the control is linked to a list box that already
            // has its items.
            TxtAccRange.UpdateListBox(LstAccRange);
            TxtAccRange.ShowListAtStartup = true;

            var bindingAccRange = new Binding("SelectedAccRange")
            {
                Source = _vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            // With UpdateSourceTrigger.PropertyChanged, every text change writes SelectedAccRange
            // at once, which raises PropertyChanged and reaches OnAccRangeChanged through the
            // handler below.
            TxtAccRange.SetBinding(QuaraNex.TextProperty, bindingAccRange);

            // When AccRange changes, reload Name dropdown
            _vm.PropertyChanged += (s, e) =>
            {
                // The property is matched by a string literal, so renaming SelectedAccRange in the
                // view model would stop this handler from ever running, with no compile error.
                if (e.PropertyName == "SelectedAccRange")
                {
                    OnAccRangeChanged();
                }
            };

            // Initialize OrderType Dropdown
            if (reftype == 4 || reftype == 5 || reftype == 3)
            {
                // Only reference types 3, 4 and 5 get an order type list; for any other type
                // TxtOrderType is left unbound.
                LstOrderType.Visibility = Visibility.Visible;
                LstOrderType.Items.Clear();
                TxtOrderType.BoxType = 4; // ListBox
                TxtOrderType.MaxChar = 20;
                // The count is read once here, so items added to OrderTypeList later do not change
                // the limit.
                TxtOrderType.MaxElmt = _vm.OrderTypeList.Count;
                LstOrderType.ItemsSource = _vm.OrderTypeList;
                TxtOrderType.UpdateListBox(LstOrderType);
                TxtOrderType.ShowListAtStartup = true;

                var bindingOrderType = new Binding("SelectedOrderType")
                {
                    Source = _vm,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                TxtOrderType.SetBinding(QuaraNex.TextProperty, bindingOrderType);
            }

            // Initialize MCRange Dropdown
            if (_vm.IsMCRangeVisible)
            {
                // IsMCRangeVisible is read only once, in the constructor; if it changes later this
                // list and its change handler are never set up.
                LstMCRange.Visibility = Visibility.Visible;
                LstMCRange.Items.Clear();
                TxtMCRange.BoxType = 4;
                TxtMCRange.MaxChar = 20;
                TxtMCRange.MaxElmt = _vm.MCRangeList.Count;
                LstMCRange.ItemsSource = _vm.MCRangeList;
                TxtMCRange.UpdateListBox(LstMCRange);
                TxtMCRange.ShowListAtStartup = true;

                var bindingMCRange = new Binding("SelectedMCRange")
                {
                    Source = _vm,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                TxtMCRange.SetBinding(QuaraNex.TextProperty, bindingMCRange);

                // When MCRange changes, update the MCName dropdown
                _vm.PropertyChanged += (s, e) =>
                {
                    // Registered only when the machine range is visible, so OnMCRangeChanged can
                    // never run for a page without it.
                    if (e.PropertyName == "SelectedMCRange")
                    {
                        OnMCRangeChanged();
                    }
                };
            }

            // Initialize ItemRange Dropdown
            if (_vm.IsItemRangeVisible)
            {
                LstItemRange.Visibility = Visibility.Visible;
                LstItemRange.Items.Clear();
                TxtItemRange.BoxType = 4;
                TxtItemRange.MaxChar = 20;
                TxtItemRange.MaxElmt = _vm.ItemRangeList.Count;
                LstItemRange.ItemsSource = _vm.ItemRangeList;
                TxtItemRange.UpdateListBox(LstItemRange);
                TxtItemRange.ShowListAtStartup = true;

                var bindingItemRange = new Binding("SelectedItemRange")
                {
                    Source = _vm,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                TxtItemRange.SetBinding(QuaraNex.TextProperty, bindingItemRange);

                // Same pattern as the machine range: the item name list is reacted to only when
                // the item range exists.
                _vm.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "SelectedItemRange")
                    {
                        OnItemRangeChanged();
                    }
                };
            }

            // Initialize Name Dropdown
            InitializeNameDropdown();
        }

        /// <summary>
        /// Rebuilds the name browse list each time it is called, so the RecType and MasterType
        /// chosen here are what switch TxtName between group and individual masters. The helper
        /// gets the same RecType as the text box, so both point at the same master list.
        /// </summary>
        private void InitializeNameDropdown()
        {
            LstName.Visibility = Visibility.Visible;
            TxtName.BoxType = 5; // Browse
            TxtName.MaxChar = 40;
            TxtName.MaxElmt = 100;
            TxtName.ShowListAtStartup = true;

            var helper = new CBrHelp1();
            helper.MaxElmt = 100;
            helper.ShowAllMasters = true;

            // A null range counts as empty. "Group" is matched anywhere, ignoring case: "Account
            // Group" gives true and "All Accounts" gives false.
            bool isGroup = (_vm.SelectedAccRange ?? "").IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0;

            // Reference type 2 browses item masters; every other type browses account masters.
            if (_refType == 2)
            {
                if (isGroup)
                {
                    TxtName.RecType = 4;
                    TxtName.MasterType = MasterConstants.IGRP_MAST;
                    helper.RecType = 4;
                }
                else
                {
                    TxtName.RecType = 3;
                    TxtName.MasterType = MasterConstants.ITEM_MAST;
                    helper.RecType = 3;
                }
            }
            else
            {
                if (isGroup)
                {
                    // The company setting BillByBillForAllAcc picks one of two record types for
                    // account groups, and the helper copies whichever value was chosen.
                    TxtName.RecType = Controller.Constants.CompSettings.BillByBillForAllAcc ? 2 : 204;
                    TxtName.MasterType = MasterConstants.AGRP_MAST;
                    helper.RecType = TxtName.RecType;
                }
                else
                {
                    // Same setting-driven choice for single accounts, with a different pair of
                    // record types.
                    TxtName.RecType = Controller.Constants.CompSettings.BillByBillForAllAcc ? 1 : 111;
                    TxtName.MasterType = MasterConstants.ACC_MAST;
                    helper.RecType = TxtName.RecType;
                }
            }

            // The browse source is configured before the list box is linked, so the list opens
            // with the new master type.
            TxtName.UpdateBrowse(helper, false);
            TxtName.UpdateListBox(LstName);

            var binding = new Binding("SelectedName")
            {
                Source = _vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            // Calling SetBinding again replaces any earlier binding on TextProperty, so repeated
            // rebuilds do not stack bindings.
            TxtName.SetBinding(QuaraNex.TextProperty, binding);
        }

        /// <summary>
        /// The list is rebuilt first and the name cleared afterwards, so a name picked from the
        /// previous master type is not kept. Both the view model and the text box are cleared.
        /// </summary>
        private void OnAccRangeChanged()
        {
            InitializeNameDropdown();
            _vm.SelectedName = "";
            TxtName.Text = "";

            string accRange = _vm.SelectedAccRange ?? "";
            // Focus moves to the name only when a specific group or account has to be chosen. For
            // example, "One Account" moves focus, while "All Accounts" leaves it where it is.
            if (accRange.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0 ||
                accRange.IndexOf("One", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtName.Focus();
                    Keyboard.Focus(TxtName);
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        private void OnMCRangeChanged()
        {
            string mcRange = _vm.SelectedMCRange ?? "";
            bool isGroup = mcRange.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0;
            // "Single" and "One" both count as a single machine, while a range with neither word
            // and without "Group" means no machine name is needed.
            bool isSingle = mcRange.IndexOf("Single", StringComparison.OrdinalIgnoreCase) >= 0 ||
                            mcRange.IndexOf("One", StringComparison.OrdinalIgnoreCase) >= 0;

            if (isGroup || isSingle)
            {
                // The list is rebuilt before the old name is cleared, so the cleared value is
                // never checked against the wrong master list.
                InitializeMCNameDropdown(isGroup);
                _vm.SelectedMCName = "";
                TxtMCName.Text = "";

                // Move focus to MCName if it is group or single
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtMCName.Focus();
                    Keyboard.Focus(TxtMCName);
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            else
            {
                // Without a group or single choice the list is not rebuilt; only the previous
                // selection is removed, so TxtMCName keeps its last configuration.
                _vm.SelectedMCName = "";
                TxtMCName.Text = "";
            }
        }

        /// <summary>
        /// Same build steps as the account name list, but fixed to machine group or machine
        /// masters; the helper's RecType matches the text box's.
        /// </summary>
        private void InitializeMCNameDropdown(bool isGroup)
        {
            LstMCName.Visibility = Visibility.Visible;
            TxtMCName.BoxType = 5; // Browse
            TxtMCName.MaxChar = 40;
            TxtMCName.MaxElmt = 100;
            TxtMCName.ShowListAtStartup = true;

            var helper = new CBrHelp1();
            helper.MaxElmt = 100;
            helper.ShowAllMasters = true;

            if (isGroup)
            {
                // M/C Group
                TxtMCName.RecType = 14;
                TxtMCName.MasterType = MasterConstants.MCGRP_MAST;
                helper.RecType = 14;
            }
            else
            {
                // M/C
                TxtMCName.RecType = 10;
                TxtMCName.MasterType = MasterConstants.MC_MAST;
                helper.RecType = 10;
            }

            TxtMCName.UpdateBrowse(helper, false);
            TxtMCName.UpdateListBox(LstMCName);

            var binding = new Binding("SelectedMCName")
            {
                Source = _vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            TxtMCName.SetBinding(QuaraNex.TextProperty, binding);
        }

        /// <summary>
        /// Unlike the machine range, only "One" marks a single item here. The name is cleared in
        /// every case, while the rebuild and focus move happen only for a group or single choice.
        /// </summary>
        private void OnItemRangeChanged()
        {
            string itemRange = _vm.SelectedItemRange ?? "";
            bool isGroup = itemRange.IndexOf("Group", StringComparison.OrdinalIgnoreCase) >= 0;
            bool isSingle = itemRange.IndexOf("One", StringComparison.OrdinalIgnoreCase) >= 0;

            if (isGroup || isSingle)
            {
                // Item Range Group / One -> enable ItemName dropdown
                InitializeItemNameDropdown(isGroup);
            }

            _vm.SelectedItemName = "";
            TxtItemName.Text = "";

            if (isGroup || isSingle)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtItemName.Focus();
                    Keyboard.Focus(TxtItemName);
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Same build steps as the machine name list, switching between item group and item
        /// masters.
        /// </summary>
        private void InitializeItemNameDropdown(bool isGroup)
        {
            LstItemName.Visibility = Visibility.Visible;
            TxtItemName.BoxType = 5; // Browse
            TxtItemName.MaxChar = 40;
            TxtItemName.MaxElmt = 100;
            TxtItemName.ShowListAtStartup = true;

            var helper = new CBrHelp1();
            helper.MaxElmt = 100;
            helper.ShowAllMasters = true;

            if (isGroup)
            {
                // Item Group
                TxtItemName.RecType = 4;
                TxtItemName.MasterType = MasterConstants.IGRP_MAST;
                helper.RecType = 4;
            }
            else
            {
                // Item
                TxtItemName.RecType = 3;
                TxtItemName.MasterType = MasterConstants.ITEM_MAST;
                helper.RecType = 3;
            }

            TxtItemName.UpdateBrowse(helper, false);
            TxtItemName.UpdateListBox(LstItemName);

            var binding = new Binding("SelectedItemName")
            {
                Source = _vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            TxtItemName.SetBinding(QuaraNex.TextProperty, binding);
        }

        /// <summary>
        /// F2 runs ProceedCommand only when CanExecute allows it, and is marked handled either way
        /// so the focused text box never receives it.
        /// </summary>
        private void ClearBillRef_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (_vm.ProceedCommand.CanExecute(null))
                    _vm.ProceedCommand.Execute(null);
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Escape)
            {
                // Escape works in two steps: if any popup is open, the first press closes all of
                // them and stays on the page; the next press navigates back.
                if (PopupAccRange.IsOpen || PopupName.IsOpen || PopupOrderType.IsOpen ||
                    PopupMCRange.IsOpen || PopupMCName.IsOpen || PopupItemRange.IsOpen || PopupItemName.IsOpen)
                {
                    PopupAccRange.IsOpen = false;
                    PopupName.IsOpen = false;
                    PopupOrderType.IsOpen = false;
                    PopupMCRange.IsOpen = false;
                    PopupMCName.IsOpen = false;
                    PopupItemRange.IsOpen = false;
                    PopupItemName.IsOpen = false;
                    e.Handled = true;
                    return;
                }

                // NavigationService is null when the page is not hosted in a navigation container;
                // Escape is then consumed and does nothing.
                if (NavigationService != null && NavigationService.CanGoBack)
                    NavigationService.GoBack();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each popup is tied to its text box's focus: it opens on GotFocus and closes on
        /// LostFocus, so moving focus between fields swaps the visible list.
        /// </summary>
        private void TxtMCName_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupMCName.IsOpen = true;
        }

        private void TxtMCName_LostFocus(object sender, RoutedEventArgs e)
        {
            PopupMCName.IsOpen = false;
        }

        private void TxtAccRange_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupAccRange.IsOpen = true;
        }

        private void TxtAccRange_LostFocus(object sender, RoutedEventArgs e)
        {
            PopupAccRange.IsOpen = false;
        }

        private void TxtMCRange_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupMCRange.IsOpen = true;
        }

        private void TxtMCRange_LostFocus(object sender, RoutedEventArgs e)
        {
            PopupMCRange.IsOpen = false;
        }

        private void TxtOrderType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupOrderType.IsOpen = true;
        }

        private void TxtOrderType_LostFocus(object sender, RoutedEventArgs e)
        {
            PopupOrderType.IsOpen = false;
        }

        private void TxtName_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupName.IsOpen = true;
        }

        private void TxtName_LostFocus(object sender, RoutedEventArgs e)
        {
            PopupName.IsOpen = false;
        }

        private void TxtItemRange_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupItemRange.IsOpen = true;
        }

        private void TxtItemRange_LostFocus(object sender, RoutedEventArgs e)
        {
            PopupItemRange.IsOpen = false;
        }

        private void TxtItemName_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupItemName.IsOpen = true;
        }

        private void TxtItemName_LostFocus(object sender, RoutedEventArgs e)
        {
            PopupItemName.IsOpen = false;
        }

        /// <summary>
        /// Raised by the view model with the expected duration; the indicator is made visible
        /// before it starts so its animation can be seen.
        /// </summary>
        private void OnStartProgress(TimeSpan duration)
        {
            BusyPG.Visibility = Visibility.Visible;
            BusyPG.Start(duration, false);
        }

        private void OnCompleteProgress()
        {
            // Completed before it is collapsed, so the indicator finishes its run before it is
            // hidden.
            BusyPG.Complete();
            BusyPG.Visibility = Visibility.Collapsed;
        }
    }
}
