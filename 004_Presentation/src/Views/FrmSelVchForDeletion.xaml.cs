using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Controller;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmSelVchForDeletion : Page
    {
        public FrmSelVchForDeletionViewModel ViewModel { get; set; }

        /// <summary>
        /// The ViewModel is created before DataContext is set, and both happen before Loaded can
        /// fire. InitializeControls can therefore rely on ViewModel and its collections being
        /// present.
        /// </summary>
        public FrmSelVchForDeletion()
        {
            InitializeComponent();
            ViewModel = new FrmSelVchForDeletionViewModel();
            // DataContext is assigned only here. ViewModel has a public setter, but assigning a
            // new instance later does not rebind the page. The lists handed to the drop-downs in
            // InitializeControls are read from whatever ViewModel holds at Loaded time.
            DataContext = ViewModel;
            Loaded += FrmSelVchForDeletion_Loaded;
        }

        private void FrmSelVchForDeletion_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF raises Loaded each time the page is attached to a visual tree, not only the
            // first time, so this setup can run more than once for the same page instance.
            InitializeControls();
        }

        /// <summary>
        /// The order of calls has no effect on behaviour; each call touches only its own text box,
        /// list and collection.
        /// </summary>
        private void InitializeControls()
        {
            // One call per voucher type in the XAML WrapPanel. Adding a voucher type needs a
            // matching XAML block (CheckBox, QuaraNex, Popup, ListBox), a call here, and its own
            // GotFocus/LostFocus pair below.
            InitializeSeriesTextBox(TxtSaleQuotationSeries, LstSaleQuotationSeries, ViewModel.SaleQuotationSeriesList);
            InitializeSeriesTextBox(TxtPurchaseSeries, LstPurchaseSeries, ViewModel.PurchaseSeriesList);
            InitializeSeriesTextBox(TxtCreditNoteSeries, LstCreditNoteSeries, ViewModel.CreditNoteSeriesList);
            InitializeSeriesTextBox(TxtPurcQuotationSeries, LstPurcQuotationSeries, ViewModel.PurcQuotationSeriesList);
            InitializeSeriesTextBox(TxtPurchaseReturnSeries, LstPurchaseReturnSeries, ViewModel.PurchaseReturnSeriesList);
            InitializeSeriesTextBox(TxtDebitNoteSeries, LstDebitNoteSeries, ViewModel.DebitNoteSeriesList);
            InitializeSeriesTextBox(TxtSaleOrderSeries, LstSaleOrderSeries, ViewModel.SaleOrderSeriesList);
            InitializeSeriesTextBox(TxtPaymentSeries, LstPaymentSeries, ViewModel.PaymentSeriesList);
            InitializeSeriesTextBox(TxtMaterialIssueSeries, LstMaterialIssueSeries, ViewModel.MaterialIssueSeriesList);
            InitializeSeriesTextBox(TxtPurcOrderSeries, LstPurcOrderSeries, ViewModel.PurcOrderSeriesList);
            InitializeSeriesTextBox(TxtReceiptSeries, LstReceiptSeries, ViewModel.ReceiptSeriesList);
            InitializeSeriesTextBox(TxtMaterialReceiptSeries, LstMaterialReceiptSeries, ViewModel.MaterialReceiptSeriesList);
            InitializeSeriesTextBox(TxtSalesSeries, LstSalesSeries, ViewModel.SalesSeriesList);
            InitializeSeriesTextBox(TxtContraSeries, LstContraSeries, ViewModel.ContraSeriesList);
            InitializeSeriesTextBox(TxtStockTransferSeries, LstStockTransferSeries, ViewModel.StockTransferSeriesList);
            InitializeSeriesTextBox(TxtSalesReturnSeries, LstSalesReturnSeries, ViewModel.SalesReturnSeriesList);
            InitializeSeriesTextBox(TxtJournalSeries, LstJournalSeries, ViewModel.JournalSeriesList);
            InitializeSeriesTextBox(TxtStockJournalSeries, LstStockJournalSeries, ViewModel.StockJournalSeriesList);
            // The three filter fields reuse the series helper, so they get the same searchable
            // behaviour and the same MaxElmt limit as the voucher series boxes.
            InitializeSeriesTextBox(TxtSelectAccount, LstSelectAccount, ViewModel.AccountList);
            InitializeSeriesTextBox(TxtSelectItem, LstSelectItem, ViewModel.ItemList);
            InitializeSeriesTextBox(TxtSelectWarehouse, LstSelectWarehouse, ViewModel.WarehouseList);
        }

        /// <summary>
        /// Shared setup for every searchable drop-down on the page, covering both voucher series
        /// and the account, item and warehouse filters. Each call pairs a QuaraNex with the ListBox
        /// inside its own Popup and a collection from the ViewModel. A mismatched pair would show
        /// one field's entries under another field.
        /// </summary>
        private void InitializeSeriesTextBox(QuaraNex textBox, ListBox listBox, ObservableCollection<string> itemsSource)
        {
            // The ListBox sits inside a Popup, so it stays hidden until the popup is open whatever
            // its own Visibility is. Setting it Visible here only ensures the list shows once the
            // popup opens.
            listBox.Visibility = Visibility.Visible;
            // Items must be emptied before ItemsSource is assigned. WPF throws
            // InvalidOperationException if Items is changed while ItemsSource is set, so this line
            // cannot move below the assignment.
            if (listBox.ItemsSource == null)
                listBox.Items.Clear();

            // 🔍 Enable Search-like behavior (List_Searchable)
            textBox.BoxType = QuaraNex.BoxTypeEnum.List_Searchable;

            // Every drop-down on the page uses the same MaxElmt value; change it here to change
            // all 21 fields.
            textBox.MaxElmt = 5;
            // ItemsSource is set before UpdateListBox so the list passed to the text box already
            // has its source. The collection is used by reference, so later adds or removes in the
            // ObservableCollection appear in the list without calling this method again.
            listBox.ItemsSource = itemsSource;
            textBox.UpdateListBox(listBox);
            // Set last, after the list has been attached through UpdateListBox.
            textBox.ShowListAtStartup = true;
        }

        private void TxtSaleQuotationSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opening is unconditional on focus. Closing happens only in the matching LostFocus
            // handler, so each GotFocus/LostFocus pair must name the same popup and list.
            PopSaleQuotationSeries.IsOpen = true;
        }
        private void TxtSaleQuotationSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Background priority puts this check behind the dispatcher's pending input and
                // focus work, so IsKeyboardFocusWithin reports where focus actually went rather
                // than the state during the focus change. Every LostFocus handler below repeats
                // this pattern with its own list and popup.
                if (!LstSaleQuotationSeries.IsKeyboardFocusWithin)
                {
                    PopSaleQuotationSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtPurchaseSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopPurchaseSeries.IsOpen = true;
        }
        private void TxtPurchaseSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstPurchaseSeries.IsKeyboardFocusWithin)
                {
                    PopPurchaseSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtCreditNoteSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopCreditNoteSeries.IsOpen = true;
        }
        private void TxtCreditNoteSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstCreditNoteSeries.IsKeyboardFocusWithin)
                {
                    PopCreditNoteSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtPurcQuotationSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopPurcQuotationSeries.IsOpen = true;
        }
        private void TxtPurcQuotationSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstPurcQuotationSeries.IsKeyboardFocusWithin)
                {
                    PopPurcQuotationSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtPurchaseReturnSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopPurchaseReturnSeries.IsOpen = true;
        }
        private void TxtPurchaseReturnSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstPurchaseReturnSeries.IsKeyboardFocusWithin)
                {
                    PopPurchaseReturnSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtDebitNoteSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopDebitNoteSeries.IsOpen = true;
        }
        private void TxtDebitNoteSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstDebitNoteSeries.IsKeyboardFocusWithin)
                {
                    PopDebitNoteSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtSaleOrderSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopSaleOrderSeries.IsOpen = true;
        }
        private void TxtSaleOrderSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSaleOrderSeries.IsKeyboardFocusWithin)
                {
                    PopSaleOrderSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtPaymentSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopPaymentSeries.IsOpen = true;
        }
        private void TxtPaymentSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstPaymentSeries.IsKeyboardFocusWithin)
                {
                    PopPaymentSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtMaterialIssueSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopMaterialIssueSeries.IsOpen = true;
        }
        private void TxtMaterialIssueSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstMaterialIssueSeries.IsKeyboardFocusWithin)
                {
                    PopMaterialIssueSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtPurcOrderSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopPurcOrderSeries.IsOpen = true;
        }
        private void TxtPurcOrderSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstPurcOrderSeries.IsKeyboardFocusWithin)
                {
                    PopPurcOrderSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtReceiptSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopReceiptSeries.IsOpen = true;
        }
        private void TxtReceiptSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstReceiptSeries.IsKeyboardFocusWithin)
                {
                    PopReceiptSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtMaterialReceiptSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopMaterialReceiptSeries.IsOpen = true;
        }
        private void TxtMaterialReceiptSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstMaterialReceiptSeries.IsKeyboardFocusWithin)
                {
                    PopMaterialReceiptSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtSalesSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopSalesSeries.IsOpen = true;
        }
        private void TxtSalesSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSalesSeries.IsKeyboardFocusWithin)
                {
                    PopSalesSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtContraSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopContraSeries.IsOpen = true;
        }
        private void TxtContraSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstContraSeries.IsKeyboardFocusWithin)
                {
                    PopContraSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtStockTransferSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopStockTransferSeries.IsOpen = true;
        }
        private void TxtStockTransferSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstStockTransferSeries.IsKeyboardFocusWithin)
                {
                    PopStockTransferSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtSalesReturnSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopSalesReturnSeries.IsOpen = true;
        }
        private void TxtSalesReturnSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSalesReturnSeries.IsKeyboardFocusWithin)
                {
                    PopSalesReturnSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtJournalSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopJournalSeries.IsOpen = true;
        }
        private void TxtJournalSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstJournalSeries.IsKeyboardFocusWithin)
                {
                    PopJournalSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtStockJournalSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopStockJournalSeries.IsOpen = true;
        }
        private void TxtStockJournalSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstStockJournalSeries.IsKeyboardFocusWithin)
                {
                    PopStockJournalSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
        private void TxtSelectAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            PopSelectAccount.IsOpen = true;
        }
        private void TxtSelectAccount_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSelectAccount.IsKeyboardFocusWithin)
                {
                    PopSelectAccount.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtSelectItem_GotFocus(object sender, RoutedEventArgs e)
        {
            PopSelectItem.IsOpen = true;
        }
        private void TxtSelectItem_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSelectItem.IsKeyboardFocusWithin)
                {
                    PopSelectItem.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtSelectWarehouse_GotFocus(object sender, RoutedEventArgs e)
        {
            PopSelectWarehouse.IsOpen = true;
        }
        private void TxtSelectWarehouse_LostFocus(object sender, RoutedEventArgs e)
        {
            // Delay the close to allow user to click items or navigate with keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSelectWarehouse.IsKeyboardFocusWithin)
                {
                    PopSelectWarehouse.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtStockTransferSeries_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
