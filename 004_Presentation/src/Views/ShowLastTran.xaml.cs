using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Views;
using Presentation.Services;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for showLastTran.xaml.
    /// Shows customer visit history, purchase transactions, and current stock information.
    /// </summary>
    public partial class ShowLastTran : Page
    {
        #region Private Fields
        /// <summary>
        /// Created once per page instance in the constructor. Every handler below assumes it is
        /// non-null.
        /// </summary>
        private ShowLastTranViewModel _viewModel;
        #endregion

        #region Public Properties
        public ShowLastTranViewModel ViewModel => _viewModel;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for regular transaction history display.
        /// </summary>
        public ShowLastTran()
        {
            InitializeComponent();
            ThemeManager.Attach(this); // Register for theme changes

            // Initialize ViewModel
            _viewModel = new ShowLastTranViewModel();
            this.DataContext = _viewModel;

            // Wire up events
            wireEvents();
        }

        /// <summary>
        /// Constructor with invoice context.
        /// </summary>
        public ShowLastTran(string partyName, string itemName, long mcCode, int svm, double svp,
                          int vchType, DateTime vchDate, DateTime stockUpdationDate, long vchCode,
                          int inputMode, string unitName, bool vchSeriesDiscEnable = false,
                          bool showMRP = false)
        {
            InitializeComponent();
            ThemeManager.Attach(this); // Register for theme changes

            // Initialize ViewModel with parameters
            _viewModel = new ShowLastTranViewModel();
            // The constructors only store context. Data is loaded later by Initialize in
            // page_Loaded, so every value set below is in place before loading starts.
            this.DataContext = _viewModel;

            // Set context parameters
            _viewModel.PartyName = partyName;
            _viewModel.ItemName = itemName;
            _viewModel.MCCode = mcCode;
            _viewModel.SVM = svm;
            _viewModel.SVP = svp;
            _viewModel.VchType = vchType;
            _viewModel.VchDate = vchDate;
            _viewModel.StockUpdationDate = stockUpdationDate;
            _viewModel.VoucherCode = vchCode;
            _viewModel.InputMode = inputMode;
            _viewModel.MainUnitName = unitName;
            _viewModel.VchSeriesDiscEnable = vchSeriesDiscEnable;
            _viewModel.ShowMRP = showMRP;
            // Cleared explicitly so Enter and double-click open the chosen voucher for editing
            // instead of picking it as a reference.
            _viewModel.IfSalePurcValidate = false;

            // Wire up events
            wireEvents();
        }

        /// <summary>
        /// Constructor for sales/purchase validation mode.
        /// </summary>
        public ShowLastTran(string partyName, int vchType, DateTime retVchDate, string vchSeriesName, string preSelectVchNo = null)
        {
            InitializeComponent();
            ThemeManager.Attach(this); // Register for theme changes

            // Initialize ViewModel for validation mode
            _viewModel = new ShowLastTranViewModel();
            this.DataContext = _viewModel;

            // Set validation mode parameters
            _viewModel.IfSalePurcValidate = true;
            // With this set, Enter and double-click pick the row as a reference through
            // SelectVoucher and never open it for editing.
            _viewModel.PartyName = partyName;
            _viewModel.VchType = vchType;
            _viewModel.RetVchDate = retVchDate;
            _viewModel.VchSeriesName = vchSeriesName;
            // May be null, which is the default when no voucher number is passed.
            _viewModel.PreSelectVchNo = preSelectVchNo;

            // Wire up events
            wireEvents();
        }
        #endregion

        #region Event Wiring
        /// <summary>
        /// Wires up event handlers for the page and controls.
        /// </summary>
        private void wireEvents()
        {
            // Page level events
            this.PreviewKeyDown += page_PreviewKeyDown;
            // Loaded can fire again whenever the page is re-attached to a visual tree, so
            // Initialize, the column refresh and the focus step rerun each time.
            this.Loaded += page_Loaded;

            // DataGrid events
            GrdLastTransactions.MouseDoubleClick += grdLastTransactions_MouseDoubleClick;

            // ViewModel events
            _viewModel.PropertyChanged += viewModel_PropertyChanged;
            // The grid's columns are fixed; a new column set shows through their visibility.
            _viewModel.OnColumnsChanged += updateColumnVisibility;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles page loading - initializes the ViewModel and column visibility.
        /// </summary>
        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.Initialize();
            // Runs after Initialize so the visibility flags reflect the mode that was just loaded.
            updateColumnVisibility();

            // Scroll to selected row and focus OK button after layout completes
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Scroll to selected row if any
                if (GrdLastTransactions.SelectedItem != null)
                {
                    GrdLastTransactions.ScrollIntoView(GrdLastTransactions.SelectedItem);
                }

                // Focus OK button
                BtnOk.Focus();
                Keyboard.Focus(BtnOk);
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Handles ViewModel property changes - updates column visibility when mode changes.
        /// </summary>
        private void viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The columns are not bound to these flags. Any new flag that drives a column must be
            // added here and in the switch in updateColumnVisibility.
            if (e.PropertyName == nameof(_viewModel.IsValidateMode) ||
                e.PropertyName == nameof(_viewModel.PartyColumnVisible) ||
                e.PropertyName == nameof(_viewModel.DiscountColumnVisible) ||
                e.PropertyName == nameof(_viewModel.MRPColumnVisible))
            {
                updateColumnVisibility();
            }
        }

        /// <summary>
        /// Updates DataGrid column visibility based on current mode.
        /// </summary>
        private void updateColumnVisibility()
        {
            if (_viewModel == null) return;

            bool isValidateMode = _viewModel.IsValidateMode;
            bool isRegularMode = !isValidateMode;

            foreach (DataGridColumn column in GrdLastTransactions.Columns)
            {
                // Columns are matched by their header text. A renamed header, a header not listed
                // below, or a null header (read as "") keeps its current visibility.
                var header = column.Header?.ToString() ?? "";
                switch (header)
                {
                    // Validation mode columns
                    case "Item Details":
                    case "Price":
                    case "Amount":
                        column.Visibility = isValidateMode ? Visibility.Visible : Visibility.Collapsed;
                        break;

                    // Regular mode columns - check specific visibility flags
                    case "Party":
                        column.Visibility = isRegularMode && _viewModel.PartyColumnVisible ? Visibility.Visible : Visibility.Collapsed;
                        break;
                    case "MRP":
                        column.Visibility = isRegularMode && _viewModel.MRPColumnVisible ? Visibility.Visible : Visibility.Collapsed;
                        break;
                    case "Disc Basis":
                    case "Disc Amt/Unit":
                        column.Visibility = isRegularMode && _viewModel.DiscountColumnVisible ? Visibility.Visible : Visibility.Collapsed;
                        break;
                    case "List Price":
                    case "Net Price":
                    case "Eff Price":
                        // These three show in every regular-mode view, regardless of the party,
                        // discount and MRP flags.
                        column.Visibility = isRegularMode ? Visibility.Visible : Visibility.Collapsed;
                        break;
                }
            }
        }

        /// <summary>
        /// Handles keyboard shortcuts for the page.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 or ESC to close
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                closeForm();
                e.Handled = true;
                return;
            }

            // Escape closes with any modifier held, while F2 closes only when no modifier is
            // pressed.
            if (e.Key == Key.Escape)
            {
                closeForm();
                e.Handled = true;
                return;
            }

            // Enter key in DataGrid
            if (e.Key == Key.Return && GrdLastTransactions.IsKeyboardFocusWithin)
            {
                // Only handled while focus is inside the grid, so Enter on the buttons still
                // reaches them.
                actionOnEnter();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles double-click on DataGrid rows.
        /// </summary>
        private void grdLastTransactions_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Acts on the currently selected row, through the same checks as Enter.
            actionOnEnter();
        }
        #endregion

        #region Action Methods
        /// <summary>
        /// Handles Enter key or double-click action on selected row.
        /// </summary>
        private void actionOnEnter()
        {
            var selectedItem = GrdLastTransactions.SelectedItem as LastTranItem;
            // Rows with no selection, or with VchCode zero or below, are ignored.
            if (selectedItem != null && selectedItem.VchCode > 0)
            {
                if (_viewModel == null) return;

                if (_viewModel.IfSalePurcValidate)
                {
                    // Sales/Purchase validation mode - select voucher for reference
                    _viewModel.SelectVoucher(selectedItem);
                }
                else
                {
                    // Regular mode
                    if (selectedItem.VchDateValue < Controller.Constants.CompSettings.CurFY)
                    {
                        // Vouchers dated before CurFY are never opened for editing. The method
                        // returns before navigating or closing the popup.
                        PopupService.Instance.ShowInfo("Information", "Can't modify previous year voucher!");
                        return;
                    }

                    // Navigate to voucher for modification
                    Presentation.Services.NavigationService.Instance.NavigateTo(new CreateInvoice((short)_viewModel.CurrentDisplayVchType, 2, selectedItem.VchCode));
                    // The popup is closed only after navigation has been requested.
                    PopupService.Instance.Close();
                }
            }
        }

        /// <summary>
        /// Closes the form and returns to previous page.
        /// </summary>
        private void closeForm()
        {
            // Closing is left to the view model, so F2 and Escape share one path.
            _viewModel.CloseForm();
        }
        #endregion
    }
}
