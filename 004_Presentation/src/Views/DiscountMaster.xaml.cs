using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// DiscountMasterViewModel, which does the loading, validation and saving, and goes back when the view
    /// model asks to close.
    /// </summary>
    public partial class DiscountMaster : Page
    {
        private readonly DiscountMasterViewModel vm;

        public DiscountMaster(short masterType, int mode = 1, string name = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new DiscountMasterViewModel(masterType, mode, name);
            DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.FocusNameRequested += (s, e) => TxtName.Focus();
            vm.SyncGridData = () => GridRows.CommitEdit(DataGridEditingUnit.Row, true);
            Loaded += (s, e) => TxtName.Focus();
        }
    }
}
