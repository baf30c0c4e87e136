using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// FrmVchNumConfigBulkViewModel (numbering of all voucher series of a series group in one grid): the grid
    /// edits ConfigItems in place, so a sync before saving only commits the open edit.
    /// </summary>
    public partial class FrmVchNumConfigBulk : Page
    {
        private readonly FrmVchNumConfigBulkViewModel vm;

        public FrmVchNumConfigBulk()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmVchNumConfigBulkViewModel();
            DataContext = vm;
            vm.StartProgressRequested += duration => BusyPG.Start(duration, false);
            vm.CompleteProgressRequested += () => BusyPG.Complete();
            vm.OnSyncGridToItemsRequested += (s, e) => GrdConfig.CommitEdit(DataGridEditingUnit.Row, true);
            vm.BackRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.SaveSuccessful += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.SaveCommand.CanExecute(null)) { vm.SaveCommand.Execute(null); e.Handled = true; }
            };
        }
    }
}
