using System;
using System.Windows;
using System.Windows.Input;
using Controller.DTOs;
using Presentation.ViewModels;

namespace Presentation.Views
{
    // Code-behind for the Item MRP edit screen (frmItemMRP), presented as a
    // Page (popup) hosting the data.
    public partial class frmItemMRP : System.Windows.Controls.Page
    {
        private frmItemMRPViewModel vm;

        // Read-only access to the bound view-model (set in the constructor).
        public frmItemMRPViewModel ViewModel => vm;

        public frmItemMRP()
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);

            // Decimal caps are stored on the decimal controls themselves; no XAML needed.
            TxtMRP.MaxDecimal = Controller.Constants.CompSettings.CurDecimal;
            // The decimal caps are read once from company settings at construction, so later
            // setting changes do not reach an open page.
            TxtSalesPrice.MaxDecimal = Controller.Constants.CompSettings.CurDecimal;

            // Instantiate the VM and bind it to the view.
            vm = new frmItemMRPViewModel();
            DataContext = vm;

            Loaded += FrmItemMRP_Loaded;
            // F2 → Save, Esc → Back, while the Page has focus.
            PreviewKeyDown += page_PreviewKeyDown;
        }

        void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 = Save
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm?.SaveCommand?.CanExecute(null) == true)
                    vm.SaveCommand.Execute(null);
                // The key is consumed even when saving is not allowed, so F2 never reaches the
                // focused control.
                e.Handled = true;
            }
            // Esc = Back
            else if (e.Key == Key.Escape)
            {
                if (vm?.BackCommand?.CanExecute(null) == true)
                    vm.BackCommand.Execute(null);
                e.Handled = true;
            }
        }

        // Always start on the highest (first) editing control.
        private void FrmItemMRP_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to MRP, the first input, each time the page loads.
            TxtMRP.Focus();
        }

        // Sets the input data for the popup (MRP, sales price).
        public void SetData(ItemMRPInput input)
        {
            if (vm != null)
            {
                vm.Initialize(input);
            }
        }

        // Returns the current value back to the caller.
        public ItemMRPInput GetData()
        {
            if (vm == null)
            {
                // Returns null only when no view-model exists.
                return null;
            }
            return vm.GetResult();
        }

        public bool IsSaved
        {
            get { return vm != null && vm.IsSaved; }
        }

        private void LblItemPicker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Presentation.Services.PopupService.Instance.ShowInfo("Info", "Pick from Transaction clicked", null);
        }
    }
}
