/*
 * Code-behind for a query page with a search string box, toggles for account, broker, item and
 * warehouse, and check-all and uncheck-all buttons. It sets a fixed tab order and puts focus in
 * the search box on load. F2 runs the view model's OK command and Escape runs its quit command,
 * each only when that command can execute.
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
    public partial class frmQueryMaster : Page
    {
        private readonly frmQueryMasterViewModel vm;

        public frmQueryMaster()
        {
            InitializeComponent();

            vm = new frmQueryMasterViewModel();
            DataContext = vm;

            ThemeManager.Attach(this);

            // Key handling at page level
            PreviewKeyDown += frmQueryMaster_PreviewKeyDown;

            Loaded += frmQueryMaster_Loaded;

            initializeControls();
        }

        private void initializeControls()
        {
            TxtSearchString.BoxType = QuaraNex.InputBoxType.TextBox;
            TxtSearchString.MaxChar = 100;

            // Tab order runs from the search box, through the four toggles and the check buttons,
            // to OK.
            TxtSearchString.TabIndex = 0;
            TglAccount.TabIndex = 1;
            TglBroker.TabIndex = 2;
            TglItem.TabIndex = 3;
            TglWarehouse.TabIndex = 4;
            BtnCheckAll.TabIndex = 5;
            BtnUncheckAll.TabIndex = 6;
            BtnOk.TabIndex = 7;
        }

        private void frmQueryMaster_Loaded(object sender, RoutedEventArgs e)
        {
            // Background priority runs after layout and rendering are done, so the search box is
            // ready to take focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtSearchString.Focus();
                Keyboard.Focus(TxtSearchString);
            }), DispatcherPriority.Background);
        }

        private void frmQueryMaster_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 is marked handled even when OK cannot run, so it never reaches child controls.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm?.OkCommand != null && vm.OkCommand.CanExecute(null))
                {
                    vm.OkCommand.Execute(null);
                }
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Escape)
            {
                if (vm?.QuitCommand != null && vm.QuitCommand.CanExecute(null))
                {
                    vm.QuitCommand.Execute(null);
                }
                e.Handled = true;
            }
        }

        // Label click sets focus
        private void LblSearchString_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the label moves focus to its search box.
            TxtSearchString.Focus();
        }
    }
}
