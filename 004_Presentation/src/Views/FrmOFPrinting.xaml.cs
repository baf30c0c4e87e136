/*
 * Hosts a page for choosing which print fields are shown. It builds its view model from the
 * voucher type, an optional standard-document config and a persist callback. The constructor
 * creates that view model and subscribes to its back request, then binds a string-list text box
 * and its list box to the view model's field list. F2 runs SaveCommand only when it can execute.
 * Escape and the view model's back request both return through the shared NavigationService
 * singleton.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class FrmOFPrinting : Page
    {
        FrmOFPrintingViewModel vm;
        private int _vchType;
        private long _seriesCode;
        private bool _usedForStdDocPrinting;

        /// <summary>
        /// Chains to the main constructor with voucher type 0 and series code 0, leaving the flag
        /// false and the config and callback null.
        /// </summary>
        public FrmOFPrinting() : this(0, 0)
        {
        }

        public FrmOFPrinting(int vchType, long seriesCode, bool usedForStdDocPrinting = false, Domain.DTOs.StdConfigDTO stdDocConfig = null, System.Action persistCallback = null)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            _vchType = vchType;
            _seriesCode = seriesCode;
            _usedForStdDocPrinting = usedForStdDocPrinting;

            // Enable keyboard handling
            Focusable = true;
            Loaded += FrmOFPrinting_Loaded;
            PreviewKeyDown += FrmOFPrinting_PreviewKeyDown;

            // Create with stdDocConfig; callback flows through to VM
            DataContext = new FrmOFPrintingViewModel(vchType, stdDocConfig, persistCallback);
            // Cached so that handlers and InitializeControls can use the view model without
            // casting DataContext; it must be set before InitializeControls runs.
            vm = (FrmOFPrintingViewModel)DataContext;

            vm.BackRequested += ViewModel_BackRequested;

            InitializeControls();
        }

        private void FrmOFPrinting_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void ViewModel_BackRequested(object sender, System.EventArgs e)
        {
            Services.NavigationService.Instance.GoBack();
        }

        void InitializeControls()
        {
            LstPrintFieldsToBeShown.Visibility = System.Windows.Visibility.Visible;
            // WPF throws if ItemsSource is assigned while the Items collection still holds
            // entries, so it is cleared first.
            LstPrintFieldsToBeShown.Items.Clear();
            TxtPrintFieldsToBeShown.BoxType = Presentation.Controls.BoxType.Strings;
            TxtPrintFieldsToBeShown.MaxChar = 50;
            TxtPrintFieldsToBeShown.MaxElmt = 10;

            LstPrintFieldsToBeShown.ItemsSource = vm.PrintFieldsToBeShownList;

            // ItemsSource is already set here, so the text box is linked to a list that shows the
            // view model's items.
            TxtPrintFieldsToBeShown.UpdateListBox(LstPrintFieldsToBeShown);
            TxtPrintFieldsToBeShown.ShowListAtStartup = true;
        }

        private void TxtPrintFieldsToBeShown_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void TxtPrintFieldsToBeShown_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void LstPrintFieldsToBeShown_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void FrmOFPrinting_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 - Save
            if (e.Key == Key.F2)
            {
                // If the view model or command is null, the expression yields null rather than
                // true, so nothing runs.
                if (vm?.SaveCommand?.CanExecute(null) == true)
                {
                    vm.SaveCommand.Execute(null);
                }
                // The key is marked handled even when no save ran, so F2 never reaches the focused
                // child control.
                e.Handled = true;
                return;
            }
            // Escape - go back
            if (e.Key == Key.Escape)
            {
                Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }
    }
}
