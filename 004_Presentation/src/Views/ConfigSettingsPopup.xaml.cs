/*
 * Hosts one configuration settings form, chosen by the view model that also serves as the page's
 * data context. Each constructor builds that view model and binds five drop-down lists to its
 * option collections: three price-pick lists, an adjustment list and a bill reference group tag
 * list. It then hooks the load, unload and key events. On load the page subscribes to its host
 * window's deactivation, so the drop-down popups close when the window loses activation, and moves
 * focus to the active form's first toggle. On unload it drops that subscription, and the key
 * handler maps F2 and Escape to view model commands. In this file the unqualified name
 * ConfigSettingsFormType means the aliased nested enum, because an alias takes precedence over a
 * type imported through a using namespace directive.
 */
using ConfigSettingsFormType = Presentation.ViewModels.ConfigSettingsPopupViewModel.ConfigSettingsFormType;
using Presentation.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class ConfigSettingsPopup : Page
    {
        /// <summary>
        /// Created in whichever constructor runs and never replaced, so every handler can read
        /// FormType and commands from it without a null check.
        /// </summary>
        private ConfigSettingsPopupViewModel viewModel;
        /// <summary>
        /// The window whose Deactivated event was subscribed to on load, kept so Unloaded can
        /// unsubscribe from that same window. It is null before load, after unload, and when the
        /// page has no window.
        /// </summary>
        private System.Windows.Window? hostWindow;

        /// <summary>
        /// Uses the view model's parameterless constructor, so the form type is whatever that
        /// constructor sets.
        /// </summary>
        public ConfigSettingsPopup()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            viewModel = new ConfigSettingsPopupViewModel();
            DataContext = viewModel;
            // Must run after the view model exists, because it reads the option collections from
            // viewModel, and after InitializeComponent, which creates the named controls it
            // touches.
            InitializePopups();

            // Set focus to first toggle after page loads
            this.Loaded += ConfigSettingsPopup_Loaded;
            // Unloaded removes the Deactivated handler that Loaded adds, so a removed page is no
            // longer referenced by its window's event.
            this.Unloaded += ConfigSettingsPopup_Unloaded;

            this.PreviewKeyDown += Page_PreviewKeyDown;
        }

        // Constructor to receive form type and open specific form directly
        // The callers name the form with Presentation.ViewModels.ConfigSettingsFormType; the view model
        // takes its own nested enum of the same members, so the form is passed on by name.
        public ConfigSettingsPopup(Presentation.ViewModels.ConfigSettingsFormType formType, bool isPopupMode = false, int mode = 0)
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            // Enum.Parse maps by member name, for example the outer CostCentres to the nested
            // CostCentres. A name missing from the nested enum makes Parse throw
            // ArgumentException, so both enums must keep the same member names.
            viewModel = new ConfigSettingsPopupViewModel((ConfigSettingsFormType)System.Enum.Parse(typeof(ConfigSettingsFormType), formType.ToString()), isPopupMode, mode);
            DataContext = viewModel;
            InitializePopups();

            // Set focus to first toggle after page loads
            this.Loaded += ConfigSettingsPopup_Loaded;
            this.Unloaded += ConfigSettingsPopup_Unloaded;

            this.PreviewKeyDown += Page_PreviewKeyDown;
        }

        private void ConfigSettingsPopup_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Subscribe to window deactivation
            var window = System.Windows.Window.GetWindow(this);
            // Window.GetWindow returns null when the page is not inside a window; then no
            // subscription is made and hostWindow stays null.
            if (window != null)
            {
                window.Deactivated += Window_Deactivated;
                hostWindow = window;
            }
            
            // Form types not listed here, such as PrintingOfDocuments or PriceChangeConfig, fall
            // through without any focus change.
            switch (viewModel.FormType)
            {
                case ConfigSettingsFormType.CostCentres:
                    ToggleCostCentresFirst?.Focus();
                    break;
                case ConfigSettingsFormType.MultipleAccountAliases:
                    ToggleMultipleAliasesFirst?.Focus();
                    break;
                case ConfigSettingsFormType.BillReferenceGroup:
                    ToggleBillRefGroupFirst?.Focus();
                    break;
                case ConfigSettingsFormType.CreditLimitOptions:
                    ToggleCreditLimitFirst?.Focus();
                    break;
                case ConfigSettingsFormType.QuotationProcessing:
                    ToggleQuotationFirst?.Focus();
                    break;
                case ConfigSettingsFormType.OrderProcessing:
                    ToggleOrderProcessingFirst?.Focus();
                    break;
                case ConfigSettingsFormType.SalePurchaseChallan:
                    ToggleChallanFirst?.Focus();
                    break;
                case ConfigSettingsFormType.AlternateUnitOfItems:
                    ToggleAlternateUnitFirst?.Focus();
                    break;
                case ConfigSettingsFormType.MultipleGodownInventory:
                    ToggleMultiGodownFirst?.Focus();
                    break;
                case ConfigSettingsFormType.FreeQuantityInVoucher:
                    ToggleFreeQtyFirst?.Focus();
                    break;
                case ConfigSettingsFormType.MultipleItemAliases:
                    ToggleMultipleItemAliasesFirst?.Focus();
                    break;
                case ConfigSettingsFormType.MrpWiseDetails:
                    ToggleMrpWiseFirst?.Focus();
                    break;
                case ConfigSettingsFormType.PrintQuotationOrderChallanNo:
                    TogglePrintQuotationNoFirst?.Focus();
                    break;
                case ConfigSettingsFormType.PrintBillSundryDetails:
                    TogglePrintZeroBSFirst?.Focus();
                    break;
            }
        }

        private void ConfigSettingsPopup_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reads and clears the field first, so a second Unloaded finds null and does nothing.
            var window = hostWindow;
            hostWindow = null;
            if (window != null)
            {
                window.Deactivated -= Window_Deactivated;
            }
        }

        private void Window_Deactivated(object sender, System.EventArgs e)
        {
            // A Popup is its own top-level window, so without this an open list would stay visible
            // over the window the user switched to.
            CloseAllPopups();
        }

        private void CloseAllPopups()
        {
            // Closes all five popups that the GotFocus handlers open; setting IsOpen to false on a
            // closed popup has no effect.
            PopupQuotationPricePick.IsOpen = false;
            PopupOrderPricePick.IsOpen = false;
            PopupChallanPricePick.IsOpen = false;
            BorderAdjustmentWoStock.IsOpen = false;
            PopupBillRefGroupTag.IsOpen = false;
        }

        /// <summary>
        /// Each block binds a list to a view model collection, puts the QuaraNex box into list mode
        /// and links it to that list, then pairs GotFocus and LostFocus so the list's popup opens
        /// and closes with the box.
        /// </summary>
        private void InitializePopups()
        {
            // Quotation Processing
            LstQuotationPricePick.Items.Clear();
            // Items must be empty before ItemsSource is set, since WPF throws
            // InvalidOperationException otherwise; the adjustment and bill reference lists below
            // have no Clear call.
            LstQuotationPricePick.ItemsSource = viewModel.PricePickOptions;
            TxtQuotationPricePick.BoxType = (int)Controls.CConstants.quaraNexBoxType.BoxList;
            // UpdateListBox is called after ItemsSource is assigned, so the box is linked to a
            // list that already carries its options.
            TxtQuotationPricePick.UpdateListBox(LstQuotationPricePick);
            TxtQuotationPricePick.ShowListAtStartup = true;
            TxtQuotationPricePick.GotFocus += TxtQuotationPricePick_GotFocus;
            TxtQuotationPricePick.LostFocus += TxtQuotationPricePick_LostFocus;

            // Order Processing
            LstOrderPricePick.Items.Clear();
            LstOrderPricePick.ItemsSource = viewModel.OrderPricePickOptions;
            TxtOrderPricePick.BoxType = (int)Controls.CConstants.quaraNexBoxType.BoxList;
            TxtOrderPricePick.UpdateListBox(LstOrderPricePick);
            TxtOrderPricePick.ShowListAtStartup = true;
            TxtOrderPricePick.GotFocus += TxtOrderPricePick_GotFocus;
            TxtOrderPricePick.LostFocus += TxtOrderPricePick_LostFocus;

            // Challan
            LstChallanPricePick.Items.Clear();
            // The challan box draws from OrderChallanPricePickOptions, a collection separate from
            // the order box's OrderPricePickOptions.
            LstChallanPricePick.ItemsSource = viewModel.OrderChallanPricePickOptions;
            TxtChallanPricePick.BoxType = (int)Controls.CConstants.quaraNexBoxType.BoxList;
            TxtChallanPricePick.UpdateListBox(LstChallanPricePick);
            TxtChallanPricePick.ShowListAtStartup = true;
            TxtChallanPricePick.GotFocus += TxtChallanPricePick_GotFocus;
            TxtChallanPricePick.LostFocus += TxtChallanPricePick_LostFocus;

            // Adjustment WO Stock
            LstAdjustmentWoStock.ItemsSource = viewModel.AdjustmentWoStockOptions;
            TxtAdjustmentWoStock.BoxType = (int)Controls.CConstants.quaraNexBoxType.BoxList;
            TxtAdjustmentWoStock.UpdateListBox(LstAdjustmentWoStock);
            TxtAdjustmentWoStock.ShowListAtStartup = true;
            TxtAdjustmentWoStock.GotFocus += TxtAdjustmentWoStock_GotFocus;
            TxtAdjustmentWoStock.LostFocus += TxtAdjustmentWoStock_LostFocus;

            // Bill Reference Group Tag
            LstBillRefGroupTag.ItemsSource = viewModel.BillRefGroupTagOptions;
            TxtBillRefGroupTag.BoxType = (int)Controls.CConstants.quaraNexBoxType.BoxList;
            TxtBillRefGroupTag.UpdateListBox(LstBillRefGroupTag);
            TxtBillRefGroupTag.ShowListAtStartup = true;
            TxtBillRefGroupTag.GotFocus += TxtBillRefGroupTag_GotFocus;
            TxtBillRefGroupTag.LostFocus += TxtBillRefGroupTag_LostFocus;
        }

        // QuaraNex GotFocus/LostFocus handlers
        private void TxtQuotationPricePick_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens on every focus entry, including when focus comes back from the popup's own
            // list.
            PopupQuotationPricePick.IsOpen = true;
        }

        private void TxtQuotationPricePick_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Deferred at Background priority so the check runs after focus has finished moving.
            // When the box loses focus to an item in LstQuotationPricePick, the popup stays open
            // for picking; any other destination closes it.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstQuotationPricePick.IsKeyboardFocusWithin)
                    PopupQuotationPricePick.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtOrderPricePick_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupOrderPricePick.IsOpen = true;
        }

        private void TxtOrderPricePick_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // The same deferred check as the quotation box, made against the order list.
                if (!LstOrderPricePick.IsKeyboardFocusWithin)
                    PopupOrderPricePick.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtChallanPricePick_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupChallanPricePick.IsOpen = true;
        }

        private void TxtChallanPricePick_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // The same deferred check, made against the challan list.
                if (!LstChallanPricePick.IsKeyboardFocusWithin)
                    PopupChallanPricePick.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtAdjustmentWoStock_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // BorderAdjustmentWoStock is the element whose IsOpen this box's handlers and
            // CloseAllPopups toggle.
            BorderAdjustmentWoStock.IsOpen = true;
        }

        private void TxtAdjustmentWoStock_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // The same deferred check, made against the adjustment list.
                if (!LstAdjustmentWoStock.IsKeyboardFocusWithin)
                    BorderAdjustmentWoStock.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtBillRefGroupTag_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            PopupBillRefGroupTag.IsOpen = true;
        }

        private void TxtBillRefGroupTag_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // The same deferred check, made against the bill reference group tag list.
                if (!LstBillRefGroupTag.IsKeyboardFocusWithin)
                    PopupBillRefGroupTag.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// PreviewKeyDown tunnels, so the page sees F2 and Escape before the focused toggle,
        /// QuaraNex or list can act on them.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handle Shortcut F2 (OK command based on form type)
            if (e.Key == Key.F2)
            {
                // Seven form types have their own OK command, and every other type falls to the
                // shared OkCommand. For example, CreditLimitOptions runs
                // CreditLimitOptionsOkCommand, while CostCentres runs OkCommand.
                System.Windows.Input.ICommand? okCommand = viewModel.FormType switch
                {
                    ConfigSettingsFormType.PrintingOfDocuments => viewModel.PrintingOfDocumentsOkCommand,
                    ConfigSettingsFormType.ShowLastTransactions => viewModel.ShowLastTransactionsOkCommand,
                    ConfigSettingsFormType.PriceChangeConfig => viewModel.PriceChangeConfigOkCommand,
                    ConfigSettingsFormType.CreditLimitOptions => viewModel.CreditLimitOptionsOkCommand,
                    ConfigSettingsFormType.PrintingOptionsForPartyDetails => viewModel.PrintingOptionsForPartyDetailsOkCommand,
                    ConfigSettingsFormType.PrintQuotationOrderChallanNo => viewModel.PrintQuotationOrderChallanNoOkCommand,
                    ConfigSettingsFormType.PrintBillSundryDetails => viewModel.PrintBillSundryDetailsOkCommand,
                    _ => viewModel.OkCommand
                };

                // A null command is skipped, and CanExecute keeps F2 from running a command that
                // is currently disabled.
                if (okCommand != null && okCommand.CanExecute(null))
                {
                    okCommand.Execute(null);
                }
                // Handled is set even when no command ran, so the focused control never sees F2.
                e.Handled = true;
            }
            // Handle Escape key - go back
            else if (e.Key == Key.Escape)
            {
                // Unlike F2, CanExecute is not consulted here, and Escape is swallowed even when
                // BackCommand is null.
                viewModel.BackCommand?.Execute(null);
                e.Handled = true;
            }
        }
    }
}
