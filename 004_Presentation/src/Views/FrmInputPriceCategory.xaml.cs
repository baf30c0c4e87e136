using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmInputPriceCategory : Page
    {
        /// <summary>
        /// This single instance is also the DataContext, so bindings and ViewModel share it.
        /// </summary>
        private readonly FrmInputPriceCategoryViewModel _vm;

        /// <summary>Exposed so the popup host can wire callbacks
        /// onto the page's ViewModel.</summary>
        public FrmInputPriceCategoryViewModel ViewModel => _vm;

        public FrmInputPriceCategory()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            _vm = new FrmInputPriceCategoryViewModel();
            DataContext = _vm;

            PreviewKeyDown += page_PreviewKeyDown;
            Loaded         += page_Loaded;
        }

        /// <summary>Convenience factory: constructs the page and pushes
        /// the initial values in one step.</summary>
        public static FrmInputPriceCategory CreateForPopup(int priceCategory, int vchType, string caption)
        {
            var page = new FrmInputPriceCategory();
            // SetData runs before the page is shown. Focus is set later in page_Loaded.
            page._vm.SetData(priceCategory, vchType, caption);
            return page;
        }

        /// <summary>Returns the current PriceList integer value for the caller to write back.</summary>
        public int getData() => _vm.GetData();

        // ── Event handlers ───────────────────────────────────────────────

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Defer to ApplicationIdle so focus is set after the page has finished loading.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtPriceCategory?.Focus();
                Keyboard.Focus(TxtPriceCategory);
            }), DispatcherPriority.ApplicationIdle);
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return confirms here as well as F2. Handled is set even when OkCommand cannot run,
            // so neither key reaches the text box.
            if ((e.Key == Key.F2 || e.Key == Key.Return) && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (_vm.OkCommand?.CanExecute(null) == true)
                    _vm.OkCommand.Execute(null);

                e.Handled = true;
                return;
            }

            // Only unmodified Escape runs CancelCommand. With modifiers it passes through.
            if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (_vm.CancelCommand?.CanExecute(null) == true)
                    _vm.CancelCommand.Execute(null);

                e.Handled = true;
                return;
            }
        }
    }
}
