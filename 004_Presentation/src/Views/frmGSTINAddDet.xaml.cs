/*
 * Shows GSTIN details in a WPF page. Setting GSTIN builds a new view model, binds it as
 * DataContext and passes its close request on through the page's own CloseRequested event. The
 * Escape key and the close button raise the same event. The constructor themes the page and, once
 * it is loaded, its host window, then takes keyboard focus so that Escape is caught.
 */
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class frmGSTINAddDet : Page
    {
        private frmGSTINAddDetViewModel vm;

        public event Action CloseRequested;

        /// <summary>
        /// Each assignment replaces the view model and DataContext, and subscribes only the new
        /// instance.
        /// </summary>
        public string GSTIN
        {
            set
            {
                vm = new frmGSTINAddDetViewModel();
                vm.GSTIN = value;
                // Passes the view model's close request on, so the host needs to listen only to
                // the page.
                vm.CloseRequested += () => CloseRequested?.Invoke();
                this.DataContext = vm;
            }
        }

        public frmGSTINAddDet()
        {
            InitializeComponent();

            // Apply theme shortly after page attaches (covers dynamic theme setup)
            ThemeManager.Attach(this);
            Loaded += (_, __) =>
            {
                // GetWindow returns null until the page sits inside a window, which is why this
                // runs on Loaded and checks for null.
                var window = Window.GetWindow(this);
                if (window != null)
                {
                    ThemeManager.Attach(window);
                }
            };

            PreviewKeyDown += Page_PreviewKeyDown;
            Loaded += Page_Loaded;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Ensure page can receive keyboard focus (panel host might not have it yet)
            this.Focusable = true;
            this.Focus();
            System.Windows.Input.Keyboard.Focus(this);
        }

        private void Page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Close window when Escape key is pressed
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                CloseRequested?.Invoke();
                // Marking the key handled stops Escape from reaching later handlers.
                e.Handled = true;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseRequested?.Invoke();
        }
    }
}
