/*
 * Code-behind for a credit-limit page bound to FrmCreditLimitsViewModel. Both constructors build
 * the view model, configure the maximum-credit box and focus the set-limit toggle on load. Only
 * the parameterless constructor wires F2 to the OK command.
 */
using System.Windows;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmCreditLimits : System.Windows.Controls.Page
    {
        private FrmCreditLimitsViewModel? vm;

        public FrmCreditLimits()
        {
            this.InitializeComponent();
            ThemeManager.Attach(this);
            this.vm = new FrmCreditLimitsViewModel();
            this.DataContext = this.vm;
            this.initializeControls();
            this.Loaded += this.page_Loaded;
            this.PreviewKeyDown += this.page_PreviewKeyDown;
        }

        private void page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F2 without modifiers is marked handled even when OkCommand cannot run, so it never
            // reaches other handlers.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (this.vm!.OkCommand?.CanExecute(null) == true)
                {
                    this.vm.OkCommand.Execute(null);
                }
                e.Handled = true;
            }
        }

        public FrmCreditLimits(int mode, string name = "")
        {
            this.InitializeComponent();
            ThemeManager.Attach(this);
            this.vm = new FrmCreditLimitsViewModel(mode, name, false);
            this.DataContext = this.vm;
            this.initializeControls();

            this.Loaded += this.page_Loaded;
        }

        /// <summary>
        /// Gives callers the view model built by whichever constructor ran.
        /// </summary>
        public FrmCreditLimitsViewModel ViewModel => this.vm!;

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            this.TglWantToSetCreditLimit.Focus();
        }

        private void initializeControls()
        {
            // Allows up to 15 characters with 2 decimal places in box type 1.
            this.TxtMaximumCreditAllowed.BoxType = 1;
            this.TxtMaximumCreditAllowed.MaxChar = 15;
            this.TxtMaximumCreditAllowed.MaxDecimal = 2;
        }
    }
}
