/*
 * Hosts the hard disk serial binding page, creating its view model with the company-level and
 * popup-mode flags and binding it as the data context. F2 and Escape map to the save and back
 * commands, and each command runs only if its CanExecute allows it.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class FrmConfigHDDBinding : Page
    {
        private FrmConfigHDDBindingViewModel _vm;

        public FrmConfigHDDBinding(bool compLevel = false, bool isPopupMode = false)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            _vm = new FrmConfigHDDBindingViewModel(compLevel, isPopupMode);
            DataContext = _vm;

            initializeControls();

            PreviewKeyDown += Page_PreviewKeyDown;
            Loaded += (s, e) =>
            {
                // Focus is queued at Input priority rather than set directly, so it runs after the
                // loading work already queued at higher priority.
                Dispatcher.BeginInvoke(new Action(() => TxtHardDiskSerialNo.Focus()), DispatcherPriority.Input);
            };
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (_vm.SaveCommand?.CanExecute(null) == true) _vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape is marked handled even when the back command cannot run.
                if (_vm.BackCommand?.CanExecute(null) == true) _vm.BackCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void initializeControls()
        {
            TxtHardDiskSerialNo.BoxType = QuaraNex.QuaraNexBoxTypes.BLACKBOX;
            TxtHardDiskSerialNo.MaxChar = 100;

            // The error message box accepts up to 200 characters, against 100 for the serial
            // number.
            TxtErrorMessage.BoxType = QuaraNex.QuaraNexBoxTypes.BLACKBOX;
            TxtErrorMessage.MaxChar = 200;
        }
    }
}
