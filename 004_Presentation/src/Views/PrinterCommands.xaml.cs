using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Views;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for printerCommands.xaml.
    /// Configures printer control command strings for various print formatting operations.
    /// </summary>
    public partial class PrinterCommands : Page
    {
        #region Private Fields
        /// <summary>
        /// Created once in the constructor and used as the DataContext for bindings.
        /// </summary>
        private PrinterCommandsViewModel _viewModel;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for PrinterCommands.
        /// </summary>
        public PrinterCommands()
        {
            InitializeComponent();

            // Initialize ViewModel
            _viewModel = new PrinterCommandsViewModel();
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
            // Setup all text boxes with appropriate settings
            // All are text boxes (BoxType 0) with max 20 characters
            TxtInitialize.BoxType = 0;
            // Every command box gets the same settings, which cap each command string at 20
            // characters. A box added to the XAML needs matching lines here, or it keeps the
            // control's own defaults.
            TxtInitialize.MaxChar = 20;

            TxtEject.BoxType = 0;
            TxtEject.MaxChar = 20;

            TxtCPI10.BoxType = 0;
            TxtCPI10.MaxChar = 20;

            TxtCPI12.BoxType = 0;
            TxtCPI12.MaxChar = 20;

            TxtDoubleWidthON.BoxType = 0;
            TxtDoubleWidthON.MaxChar = 20;

            TxtDoubleWidthOFF.BoxType = 0;
            TxtDoubleWidthOFF.MaxChar = 20;

            TxtBoldON.BoxType = 0;
            TxtBoldON.MaxChar = 20;

            TxtBoldOFF.BoxType = 0;
            TxtBoldOFF.MaxChar = 20;

            TxtDoubleStrikeON.BoxType = 0;
            TxtDoubleStrikeON.MaxChar = 20;

            TxtDoubleStrikeOFF.BoxType = 0;
            TxtDoubleStrikeOFF.MaxChar = 20;

            TxtUnderLineON.BoxType = 0;
            TxtUnderLineON.MaxChar = 20;

            TxtUnderLineOFF.BoxType = 0;
            TxtUnderLineOFF.MaxChar = 20;

            TxtCondensedON.BoxType = 0;
            TxtCondensedON.MaxChar = 20;

            TxtCondensedOFF.BoxType = 0;
            TxtCondensedOFF.MaxChar = 20;

            TxtPageLength11Inch.BoxType = 0;
            TxtPageLength11Inch.MaxChar = 20;

            TxtPageLength12Inch.BoxType = 0;
            TxtPageLength12Inch.MaxChar = 20;

            TxtItalicON.BoxType = 0;
            TxtItalicON.MaxChar = 20;

            TxtItalicOFF.BoxType = 0;
            TxtItalicOFF.MaxChar = 20;

            TxtPaperCutFull.BoxType = 0;
            TxtPaperCutFull.MaxChar = 20;

            TxtPaperCutSemi.BoxType = 0;
            TxtPaperCutSemi.MaxChar = 20;

            TxtOpenCashDrawer.BoxType = 0;
            TxtOpenCashDrawer.MaxChar = 20;

            // Additional Commands (1-3)
            TxtCommand1.BoxType = 0;
            // The three free commands follow the same 20-character limit as the named ones.
            TxtCommand1.MaxChar = 20;

            TxtCommand2.BoxType = 0;
            TxtCommand2.MaxChar = 20;

            TxtCommand3.BoxType = 0;
            TxtCommand3.MaxChar = 20;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles keyboard shortcuts for the page.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Esc to go back
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                // Goes back when the navigation journal allows it. Otherwise it closes the window
                // hosting the page, and does nothing if there is no host window.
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
                // Marked handled in both branches, so Escape never reaches other handlers.
                e.Handled = true;
            }
        }
        #endregion
    }
}
