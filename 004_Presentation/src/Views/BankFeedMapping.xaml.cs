/*
 * Hosts the bank feed format mapping page: it builds the view model, binds it, sets up a format
 * picklist and a starting row number box, then hooks Escape to close the page. The format picklist
 * uses a popup that opens on focus, closes on selection, and closes on focus loss unless focus
 * went into the list. Closing steps back in navigation history when possible and otherwise closes
 * the hosting window.
 */
namespace Presentation.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using Presentation.Controls;
    using Presentation.ViewModels;

    /// <summary>
    /// Configure Bank Feed Format Mapping screen. Allows user to set format
    /// column mapping for CSV/Excel importing.
    /// </summary>
    public partial class BankFeedMapping : Page
    {
        private BankFeedMappingViewModel viewModel;

        public BankFeedMapping()
        {
            InitializeComponent();

            this.viewModel = new BankFeedMappingViewModel();
            this.DataContext = this.viewModel;
            this.initializeControls();
            // Events are wired after the controls are configured, so no key handling runs against
            // half-set-up boxes.
            this.wireEvents();
        }

        private void wireEvents()
        {
            // PreviewKeyDown tunnels from the page down, so Escape reaches this handler before the
            // focused child control sees it.
            this.PreviewKeyDown += new KeyEventHandler(this.bankFeedMapping_PreviewKeyDown);
        }

        private void bankFeedMapping_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.closeForm();
                // Marking the key handled stops it routing on to the focused control after the
                // page has closed.
                e.Handled = true;
            }
        }

        private void closeForm()
        {
            // Navigate back
            NavigationService navFrame = NavigationService.GetNavigationService(this);
            // navFrame is null when the page is not hosted by a navigator, and CanGoBack is false
            // when it is the first entry; both fall through to closing the window.
            if (navFrame != null && navFrame.CanGoBack)
            {
                navFrame.GoBack();
            }
            else
            {
                Window window = Window.GetWindow(this);
                if (window != null)
                {
                    window.Close();
                }
            }
        }

        private void initializeControls()
        {
            // Configure Format Selection QuaraNex + List
            this.TxtFormat.BoxType = QuaraNex.BoxTypes.Picklist;
            this.TxtFormat.MaxElmt = 5;
            this.TxtFormat.ShowListAtStartup = true;

            // WPF refuses to set ItemsSource while Items still holds entries, so the list is
            // cleared first.
            this.LstFormat.Items.Clear();
            this.LstFormat.ItemsSource = this.viewModel.FormatOptions;
            // The list is passed to the box only after ItemsSource is set, so it already holds the
            // format options.
            this.TxtFormat.UpdateListBox(this.LstFormat);

            // Configure Starting Row Number
            this.TxtStartingRow.BoxType = QuaraNex.BoxTypes.Num;
            // Whole, non-negative numbers of at most five digits are accepted, and the field
            // starts at row 1.
            this.TxtStartingRow.MaxChar = 5;
            this.TxtStartingRow.MaxDecimal = 0;
            this.TxtStartingRow.AllowNegative = false;
            this.TxtStartingRow.DoubleVal = 1;
        }

        #region Picklist Events

        private void TxtFormat_GotFocus(object sender, RoutedEventArgs e)
        {
            this.PopupFormat.IsOpen = true;
        }

        private void TxtFormat_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred focus check as the box's popup: the popup only closes if focus did not
            // move into the list.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!this.LstFormat.IsKeyboardFocusWithin)
                {
                    this.PopupFormat.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.LstFormat.SelectedItem != null)
            {
                this.TxtFormat.Text = this.LstFormat.SelectedItem.ToString()!;
                this.PopupFormat.IsOpen = false;
            }
        }

        #endregion
    }
}
