/*
 * Sets up a themed stock-update page backed by its own view model, with a two-element basis
 * dropdown shown in a popup and a decimal GP ratio box. The basis popup opens when its box gains
 * focus and closes after focus leaves, unless the list holds keyboard focus. Escape returns to the
 * previous page unless the view model reports that it is processing.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class FrmUpdateBalSheetStock : Page
    {
        private FrmUpdateBalSheetStockViewModel viewModel;

        public FrmUpdateBalSheetStock()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupStockUpdationBasisCard);
            ThemeManager.Attach(LstStockUpdationBasis);

            // The view model is created before initializeControls because the dropdown set-up
            // reads viewModel.StockUpdationBasisList.
            viewModel = new FrmUpdateBalSheetStockViewModel();
            DataContext = viewModel;

            initializeControls();

            // PreviewKeyDown tunnels down from the page, so the page sees Escape before any child
            // control can handle it.
            this.PreviewKeyDown += FrmUpdateBalSheetStock_PreviewKeyDown;
        }

        private void initializeControls()
        {
            initializeStockUpdationBasisDropdown();

            // GP Ratio: percentage (BoxType=1), MaxChar=16, MaxDecimal=2
            TxtGPRatio.BoxType = 1;
            TxtGPRatio.MaxChar = 16;
            TxtGPRatio.MaxDecimal = 2;
        }

        private void initializeStockUpdationBasisDropdown()
        {
            LstStockUpdationBasis.Visibility = Visibility.Visible;

            TxtStockUpdationBasis.BoxType = 4;
            TxtStockUpdationBasis.MaxElmt = 2;
            TxtStockUpdationBasis.ShowListAtStartup = true;

            LstStockUpdationBasis.ItemsSource = viewModel.StockUpdationBasisList;
            TxtStockUpdationBasis.UpdateListBox(LstStockUpdationBasis);

            TxtStockUpdationBasis.MyGotFocus += txtStockUpdationBasis_GotFocus;
            TxtStockUpdationBasis.MyLostFocus += txtStockUpdationBasis_LostFocus;
        }

        private void FrmUpdateBalSheetStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape is marked handled even while IsProcessing is true, so it is swallowed
                // rather than passed on while work runs.
                if (!viewModel.IsProcessing)
                    Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }

        private void txtStockUpdationBasis_GotFocus(object sender, System.EventArgs e)
        {
            PopupStockUpdationBasis.IsOpen = true;
        }

        private void BtnOk_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void txtStockUpdationBasis_LostFocus(object sender, System.EventArgs e)
        {
            // The check is queued at Background priority so that it runs after focus has moved. A
            // click into the list therefore keeps the popup open.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstStockUpdationBasis.IsKeyboardFocusWithin)
                {
                    PopupStockUpdationBasis.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }
    }
}
