using CrossCutting.Constants;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class FrmSelectOF : Page
    {
        /// <summary>
        /// Nullable, so the keyboard handler below null-checks vm before every use.
        /// </summary>
        FrmSelectOFViewModel? vm;
        public FrmSelectOF()
        {
            InitializeComponent();

            // Attach theme controls for dynamic theme changes
            ThemeManager.Attach(this);                 // BusyBackground → Page.Background
            ThemeManager.Attach(PopupSearchCard);      // Card chrome → Border
            ThemeManager.Attach(lstSearch);            // Themed ListBox row/border brushes
            vm = new FrmSelectOFViewModel();
            this.DataContext = vm;

            // Initialize the controls when the page is loaded
            this.Loaded += FrmSelectOF_Loaded;
            // The view model reads the search text through this delegate on demand instead of a
            // binding, so it always sees what is currently in the box.
            vm.GetTextFromControl = () => txtSearch.Text;
            this.PreviewKeyDown += page_PreviewKeyDown;
        }
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Detect F2 key (no modifier)
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // ✅ Execute the F2 menu command safely
                if (vm?.OkCommand?.CanExecute(null) == true)
                {
                    vm.OkCommand.Execute(null);
                }

                // Mark as handled so it doesn’t bubble up and close dialogs
                e.Handled = true;
                // F2 is marked handled even when OkCommand cannot execute, so the key never
                // reaches parent handlers.
                return;
            }

            if (e.Key == Key.F3)
            {
                // F3 is swallowed only when there is no view model or no positive master type;
                // otherwise it falls through to the search box.
                if (vm == null || vm.MasterType <= 0) { e.Handled = true; return; }
            }

            if (e.Key == Key.Escape)
            {
                // Execute the BACK command (vm.TopMenu[0] is Back by convention)
                vm?.TopMenu?[0]?.BackCommand?.Execute(null);

                // Prevent further bubbling (e.g., to parent panels or window commands)
                e.Handled = true;
                return;
            }
        }
        private void FrmSelectOF_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeControls();

            // Set focus to the search box
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    txtSearch.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
        }
        public void InitializeControls()
        {
            // Values of zero or below fall back to defaults: record type 107, master type 2, 40
            // characters.
            var browse = new global::CBrHelp1
            {
                MaxElmt = vm.MaxElmt,
                ShowAllMasters = false
            };
            // The three-part record type takes precedence; RecType is used only when RecType1 is
            // not positive.
            if (vm.RecType1 > 0)
            {
                browse.RecType1 = vm.RecType1;
                browse.RecType2 = vm.RecType2;
                browse.RecType3 = vm.RecType3;
            }
            else
            {
                browse.RecType = vm.RecType > 0 ? vm.RecType : 107;
            }

            txtSearch.MasterType = vm.MasterType > 0 ? vm.MasterType : 2;
            txtSearch.BoxType = 5;
            txtSearch.MaxChar = vm.MaxChar > 0 ? vm.MaxChar : 40;
            txtSearch.MaxElmt = vm.MaxElmt;
            txtSearch.Hint = vm.SearchHint;
            txtSearch.UpdateBrowse(browse, false);
            txtSearch.UpdateListBox(lstSearch);
            txtSearch.ShowListAtStartup = vm.ShowListAtStartup;

        }
        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            PopSearch.IsOpen = true;
        }

        private void txtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            // Use Dispatcher to delay until focus fully moves off lstSearch
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // If focus moved into the list, the popup stays open so a row can still be picked.
                if (!lstSearch.IsKeyboardFocusWithin)
                {
                    PopSearch.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }
    }
}
