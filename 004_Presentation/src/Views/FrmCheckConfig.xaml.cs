/*
 * Hosts a check-configuration page bound to a CheckConfigViewModel and maps keys to its commands.
 * A caller can put a view model in the static SharedViewModel before navigation; the parameterless
 * constructor takes it once and clears it, otherwise a new one is built. When the page loads,
 * focus moves to the OK button.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmCheckConfig : System.Windows.Controls.Page
    {
        public static CheckConfigViewModel SharedViewModel { get; set; }

        public CheckConfigViewModel ViewModel { get; }

        /// <summary>
        /// The chained constructor reads SharedViewModel before this body clears it, so only the
        /// next page built this way gets the staged instance.
        /// </summary>
        public FrmCheckConfig() : this(SharedViewModel ?? new CheckConfigViewModel())
        {
            SharedViewModel = null;
        }

        public FrmCheckConfig(CheckConfigViewModel vm)
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            ViewModel = vm;
            DataContext = vm;
            Loaded += FrmCheckConfig_Loaded;
            PreviewKeyDown += FrmCheckConfig_PreviewKeyDown;
        }
        private void FrmCheckConfig_Loaded(object sender, RoutedEventArgs e)
        {
            // Delay to a later dispatcher cycle so other Loaded handlers
            // cannot take focus back after it is set here.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
            {
                BtnOk.Focus();
                System.Windows.Input.Keyboard.Focus(BtnOk);
            }));
        }
        private void FrmCheckConfig_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While a popup is open every key passes through untouched, so the popup keeps Escape,
            // F2 and Enter for itself.
            if (ViewModel?.IsPopupOpen == true)
                return;

            if (e.Key == Key.Escape)
            {
                if (ViewModel.QuitCommand?.CanExecute(null) == true)
                    ViewModel.QuitCommand.Execute(null);
                // Marked handled even when the command cannot run, so Escape goes no further.
                e.Handled = true;
                return;
            }

            if (e.Key == Key.F2)
            {
                if (ViewModel.OkCommand?.CanExecute(null) == true)
                    ViewModel.OkCommand.Execute(null);
                e.Handled = true;
                return;
            }

            // Enter on a focused ButtonControl is left unhandled so the button responds itself.
            // Inside LstCompanyConfig, Enter is swallowed without running OK. Anywhere else it
            // acts like F2.
            if (e.Key == Key.Return)
            {
                if (Keyboard.FocusedElement is ButtonControl)
                    return;

                if (LstCompanyConfig.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                    return;
                }

                if (ViewModel.OkCommand?.CanExecute(null) == true)
                    ViewModel.OkCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
