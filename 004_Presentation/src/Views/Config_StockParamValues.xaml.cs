/*
 * Code-behind for a page that edits a parameter value; its four constructors differ only in which
 * arguments they pass to Config_StockParamValuesViewModel. Each constructor applies the theme,
 * creates the view model, sets it as the DataContext and then calls wireEvents. After that, the
 * page's own work is limited to two things: putting keyboard focus on TxtParameterValue once it
 * loads, and handling Escape to leave the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.Services;
using Presentation.ViewModels;
 
namespace Presentation.Views
{
    public partial class Config_StockParamValues : Page
    {
        /// <summary>
        /// Set once by whichever constructor runs and also used as the DataContext, so bindings and
        /// this field always refer to the same instance.
        /// </summary>
        private Config_StockParamValuesViewModel viewModel;
 
        public Config_StockParamValues()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = new Config_StockParamValuesViewModel();
            this.DataContext = viewModel;
            wireEvents();
        }
 
        public Config_StockParamValues(int parameterIndex, string parameterName)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = new Config_StockParamValuesViewModel(parameterIndex, parameterName);
            this.DataContext = viewModel;
            wireEvents();
        }
 
        public Config_StockParamValues(int parameterIndex, string parameterName, int maxChar)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = new Config_StockParamValuesViewModel(parameterIndex, parameterName, maxChar);
            this.DataContext = viewModel;
            wireEvents();
        }
 
        /// <summary>
        /// Passes every argument through unchanged; this page does not check or interpret mode,
        /// grpCode, chkGrp or pNo.
        /// </summary>
        public Config_StockParamValues(int parameterIndex, string parameterName, int mode, string existingParamValue, string existingAlias, long grpCode, bool chkGrp, int pNo, int maxChar)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = new Config_StockParamValuesViewModel(parameterIndex, parameterName, mode, existingParamValue, existingAlias, grpCode, chkGrp, pNo, maxChar);
            this.DataContext = viewModel;
            wireEvents();
        }
 
        /// <summary>
        /// Shared by all constructors so every variant gets the same Loaded and PreviewKeyDown
        /// handlers; each constructor calls it once, so the handlers are attached once.
        /// </summary>
        private void wireEvents()
        {
            this.Loaded += Page_Loaded;
            this.PreviewKeyDown += page_PreviewKeyDown;
        }
 
        /// <summary>
        /// Runs at Background priority so the focus call happens after layout and binding finish;
        /// called directly in Loaded, the text box might not be ready to take focus.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Give initial focus to parameter value for quick entry
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                TxtParameterValue.Focus();
            }));
        }
 
        /// <summary>
        /// Handled at the page in the tunnelling preview phase, so Escape works whichever child
        /// control has focus.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (navService != null && navService.CanGoBack)
                {
                    // When navigation is possible, going back is tried before closing a window, so
                    // a page inside a frame is never closed with its host.
                    navService.GoBack();
                }
                else
                {
                    // Nothing to go back to (e.g. hosted as a window) - close it
                    var window = Window.GetWindow(this);
                    if (window != null) window.Close();
                }
                // Marks the key as handled so no later KeyDown handlers below the page also react
                // to the same Escape press.
                e.Handled = true;
            }
        }
    }
}
