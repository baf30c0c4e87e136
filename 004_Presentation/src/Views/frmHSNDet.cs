/*
 * Hosts an HSN detail page whose view model is built in popup or full-page mode, with popup as the
 * default, and is exposed through ViewModel. After load, and after any mouse press that leaves
 * keyboard focus outside the page, focus goes to the HSN text box if it is visible and enabled,
 * and otherwise to the save button. F2 with no modifiers runs save-and-close when the command
 * allows it. Escape closes an open popup overlay, or otherwise goes back through the top menu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Win32;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.ViewModels;
using Presentation.Views;
using WpfThreading = System.Windows.Threading;

namespace Presentation.Views
{
    public partial class frmHSNDet : Page
    {
        private frmHSNDetViewModel vm;

        public frmHSNDetViewModel ViewModel => vm;

        public frmHSNDet() : this(true)
        {
        }

        public frmHSNDet(bool isPopupMode)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            vm = new frmHSNDetViewModel(isPopupMode);
            DataContext = vm;
            PreviewKeyDown += frmHSNDet_PreviewKeyDown;
            Loaded += frmHSNDet_Loaded;
            PreviewMouseDown += frmHSNDet_PreviewMouseDown;
        }

        private void frmHSNDet_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The check is deferred to Input priority so it runs after the press has been
            // processed, and it changes nothing if focus ended up inside the page.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!IsLoaded) return;
                if (IsKeyboardFocusWithin) return;

                if (TxtSpecifyHSN.IsVisible && TxtSpecifyHSN.IsEnabled)
                {
                    Keyboard.Focus(TxtSpecifyHSN);
                    return;
                }

                if (BtnSaveHSNDet.IsVisible)
                {
                    Keyboard.Focus(BtnSaveHSNDet);
                }
            }), WpfThreading.DispatcherPriority.Input);
        }

        private void frmHSNDet_Loaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (TxtSpecifyHSN.IsVisible && TxtSpecifyHSN.IsEnabled)
                {
                    TxtSpecifyHSN.Focus();
                    Keyboard.Focus(TxtSpecifyHSN);
                    return;
                }

                if (BtnSaveHSNDet.IsVisible)
                {
                    Keyboard.Focus(BtnSaveHSNDet);
                }
                else
                {
                    // If neither the text box nor the save button is visible, the page itself
                    // takes focus.
                    Focus();
                }
            }), WpfThreading.DispatcherPriority.Loaded);
        }

        private void frmHSNDet_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 is marked handled even when the command cannot run, so it never reaches any other
            // handler.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm?.SaveAndCloseCommand?.CanExecute(null) == true)
                {
                    vm.SaveAndCloseCommand.Execute(null);
                }
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Escape)
            {
                // The popup overlay takes priority, so Escape only navigates back once no overlay
                // is open.
                if (vm.IsPopupOverlayOpen)
                    vm.ClosePopupCommand?.Execute(null);
                else
                    vm.TopMenu?.BackCommand?.Execute(null);
                e.Handled = true;
            }
        }
    }
}
