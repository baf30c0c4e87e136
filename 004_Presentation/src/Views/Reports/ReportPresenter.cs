using System.Collections.Generic;
using System.Windows;
using Controller.DTOs;
using Controller.Reports;
using Presentation.ViewModels.Reports;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// The window side of Controller.Reports.ReportLauncher (Install() sets
    /// ReportLauncher.Presenter). Install() is called once at start; a launched report
    /// then opens its options dialog (which shows the grid on OK), or straight into the grid.
    /// </summary>
    public static class ReportPresenter
    {
        public static void Install()
        {
            ReportLauncher.Presenter = Present;
        }

        private static bool Present(RepOptionsDTO repOpt, List<int> options, bool showOptions)
        {
            RepOptionsViewModel vm = new RepOptionsViewModel();
            vm.showFormScrRep(options, repOpt, repOpt.RepID);
            if (showOptions)
            {
                frmRepOptionsDialog dlg = new frmRepOptionsDialog(vm, false) { Owner = Application.Current.MainWindow };
                dlg.ShowDialog();
                return true;
            }
            var gridVM = new ReportGridViewModel(vm.RepOpt, vm.RepID, vm.Options) { RepOptionsVM = vm };
            Presentation.Services.NavigationService.Instance.NavigateTo(new ReportGridView(gridVM));
            _ = gridVM.LoadDataAsync(vm);
            return true;
        }
    }
}
