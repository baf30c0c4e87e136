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
    /// Interaction logic for FilterOptions.xaml.
    /// Provides filter configuration UI for grid column filtering with operator and value inputs.
    /// </summary>
    public partial class FilterOptions : Page
    {
        #region Private Fields
        private FilterOptionsViewModel _viewModel;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for FilterOptions.
        /// </summary>
        public FilterOptions()
        {
            InitializeComponent();

            // Initialize ViewModel
            _viewModel = new FilterOptionsViewModel();
            this.DataContext = _viewModel;

            // Wire up events
            wireEvents();

            // Initialize control settings
            initializeControls();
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
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Initializes control properties and settings.
        /// </summary>
        private void initializeControls()
        {
            // Setup Operator QuaraNex control (BoxType 4 = Text)
            TxtOperator.BoxType = 4;
            TxtOperator.MaxElmt = 7;
            TxtOperator.ShowListAtStartup = true;
            TxtOperator.AutoResizeList = true;

            // Populate operator list box
            LstOperator.Items.Clear();
            // Items must be cleared before ItemsSource is assigned. Once ItemsSource is set,
            // changing Items directly throws.
            LstOperator.ItemsSource = _viewModel.FilterOperators;
            // Called after ItemsSource is assigned, so the list box passed in already holds the
            // operators.
            TxtOperator.UpdateListBox(LstOperator);

            // Setup Value1 QuaraNex control (BoxType 1 = Amount)
            TxtValue1.BoxType = 1;
            TxtValue1.MaxDecimal = 2;
            // Both values start at zero, accept two decimals and reject negatives.
            TxtValue1.DoubleVal = 0;
            TxtValue1.AllowNegative = false;

            // Setup Value2 QuaraNex control (BoxType 1 = Amount)
            TxtValue2.BoxType = 1;
            TxtValue2.MaxDecimal = 2;
            TxtValue2.DoubleVal = 0;
            TxtValue2.AllowNegative = false;

            // Setup AmtType QuaraNex controls (BoxType 7 = Combo)
            TxtAmtType1.BoxType = 7;
            TxtAmtType2.BoxType = 7;
        }
        #endregion

        #region Dropdown Event Handlers

        private void TxtOperator_GotFocus(object sender, RoutedEventArgs e)
        {
            // The popup has StaysOpen set to True, so it never closes on an outside click. Every
            // close happens in this code.
            PopupOperator.IsOpen = true;
        }


        private void TxtOperator_LostFocus(object sender, RoutedEventArgs e)
        {
            // Dispatch to BACKGROUND priority - runs after focus change completes
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Focus is checked only after it has settled, because at LostFocus time the list
                // has not yet received it.
                if (!LstOperator.IsKeyboardFocusWithin)
                {
                    PopupOperator.IsOpen = false;
                }
                // else: focus moved to list → keep popup open
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstOperator_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstOperator.SelectedItem != null)
            {
                // The box text and the view model get the same string, so they stay equal. A null
                // selection, such as after the list is cleared, changes nothing.
                TxtOperator.Text = LstOperator.SelectedItem.ToString();
                _viewModel.SelectedFilterOperator = LstOperator.SelectedItem.ToString();
                PopupOperator.IsOpen = false;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles keyboard shortcuts for the page.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Goes back when the navigation journal allows it, otherwise closes the host window.
            // If neither exists nothing closes, but the key is still marked handled.
            if (e.Key == Key.Escape)
            {
                // Esc to go back
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                }
                else
                {
                    // Fallback: close window
                    var window = Window.GetWindow(this);
                    window?.Close();
                }
                e.Handled = true;
            }
        }
        #endregion
    }
}
