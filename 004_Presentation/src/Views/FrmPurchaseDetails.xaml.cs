/*
 * Code-behind for a bill details page whose view model is built for a BillDetailsMode, with
 * PurchaseBill as the default. Keyboard handling is done at page level. F2 runs the OK command.
 * Escape goes back in navigation or closes the host window. F4 in the port code box opens a modal
 * selection window and writes the picked code into both the view model and the text box. It also
 * sets the input type and character limit of the bill number, date and port code boxes.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.Views
{
    public partial class FrmPurchaseDetails : Page
    {
        private FrmPurchaseDetailsViewModel vm;

        public FrmPurchaseDetails() : this(BillDetailsMode.PurchaseBill)
        {
        }

        public FrmPurchaseDetails(BillDetailsMode mode)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            vm = new FrmPurchaseDetailsViewModel(mode);
            DataContext = vm;

            PreviewKeyDown += page_PreviewKeyDown;

            // Keeps the vm field pointing at whatever view model is assigned later, so the key
            // handlers act on the current DataContext.
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is FrmPurchaseDetailsViewModel viewModel)
                    vm = viewModel;
            };

            TxtPortCode.PreviewKeyDown += txtPortCode_PreviewKeyDown;

            Loaded += page_Loaded;

            initializeControls();
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus BillNo on load
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtBillNo.Focus();
                Keyboard.Focus(TxtBillNo);
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 counts only with no modifier keys. It is marked handled even when the OK command
            // cannot execute.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm?.OkCommand?.CanExecute(null) == true)
                {
                    vm.OkCommand.Execute(null);
                }
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Escape)
            {
                // If the page is hosted with navigation history, Escape goes back. Otherwise it
                // closes the containing window, and it does nothing if there is none.
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (nav != null && nav.CanGoBack)
                    nav.GoBack();
                else
                    Window.GetWindow(this)?.Close();
                e.Handled = true;
            }
        }

        private void txtPortCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F4 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Open SelectOF for Port Code
                string selectedCode = GetTranOF(0, 29, "Port Code");
                // An empty result leaves the existing port code unchanged. The text box is set as
                // well as the view model property.
                if (!string.IsNullOrEmpty(selectedCode))
                {
                    vm.PortCode = selectedCode;
                    TxtPortCode.Text = selectedCode;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hosts FrmSelectOF in a fixed-size modal tool window and blocks until that window closes.
        /// It returns "" if the page's DataContext is not a FrmSelectOFViewModel, or if the window
        /// is closed without RequestClose being raised.
        /// </summary>
        private string GetTranOF(int seriesCode, int fieldType, string fieldName)
        {
            var dlg = new FrmSelectOF();
            var ofVm = dlg.DataContext as FrmSelectOFViewModel;
            if (ofVm == null) return "";

            ofVm.InitializeData(1, fieldType, seriesCode, fieldName);
            string result = "";

            var window = new Window
            {
                Content = dlg,
                Title = fieldName,
                Width = 500,
                Height = 450,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.ToolWindow
            };

            ofVm.RequestClose += (s, ev) =>
            {
                string currentText = ofVm.GetTextFromControl?.Invoke() ?? "";
                // The selected value wins. If it is null or empty, the text typed in the selector
                // is used instead, so a typed code still comes back when nothing is picked.
                result = ofVm.SelectedValue ?? currentText;
                if (string.IsNullOrEmpty(result))
                    result = currentText;
                window.Close();
            };

            window.ShowDialog();
            return result;
        }

        /// <summary>
        /// Character limits are 25 for the bill number, 10 for the date and 10 for the port code.
        /// </summary>
        private void initializeControls()
        {
            TxtBillNo.BoxType = QuaraNex.InputBoxType.TextBox;
            TxtBillNo.MaxChar = 25;

            TxtBillDate.BoxType = QuaraNex.InputBoxType.Date;
            TxtBillDate.MaxChar = 10;

            TxtPortCode.BoxType = QuaraNex.InputBoxType.TextBox;
            TxtPortCode.MaxChar = 10;
        }
    }
}
