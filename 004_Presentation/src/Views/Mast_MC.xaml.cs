using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// Mast_MCViewModel, which does the loading, validation and saving, and goes back when the view
    /// model asks to close.
    /// </summary>
    public partial class Mast_MC : Page
    {
        private readonly Mast_MCViewModel vm;

        public Mast_MC(int mode = 1, string name = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new Mast_MCViewModel(mode, name);
            DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.RequestFocusName += (s, e) => TxtName.Focus();
            vm.RequestFocusGroup += (s, e) => TxtGroup.Focus();
            vm.RequestFocusStockAcc += (s, e) => TxtStockAccount.Focus();
            // A print name frozen by the master configuration follows the name and is not typed.
            TxtPrintName.IsEnabled = !vm.IsPrintNameReadOnly;
            Loaded += (s, e) => TxtName.Focus();
        }
    }
}
