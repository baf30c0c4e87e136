using System.Windows.Controls;
using Microsoft.Win32;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// The first commit has no view for this screen: this is its plainest working form. It hosts
    /// MultiplePymtRcptViewModel (Import Bank Statement): the header is validated by the view model when the user
    /// moves down to the data stage (▼) and is opened again with ▲; Browse picks the statement file.
    /// </summary>
    public partial class MultiplePymtRcpt : Page
    {
        private readonly MultiplePymtRcptViewModel vm;

        public MultiplePymtRcpt()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new MultiplePymtRcptViewModel();
            DataContext = vm;

            vm.BrowseRequested += _ =>
            {
                var dlg = new OpenFileDialog { Filter = "Excel files (*.xls;*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*" };
                if (dlg.ShowDialog() == true) vm.Path = dlg.FileName;
            };
            vm.BillRefDownRequested += _ =>
            {
                string err;
                if (!vm.validateHeader(out err))
                {
                    PopupService.Instance.ShowError("Invalid Data !!", err);
                    return;
                }
                int startRow;
                int.TryParse(vm.StartRow, out startRow);
                vm.enterDataEntryPhase(vm.ManualEntry, startRow);
            };
            vm.BillRefUpRequested += _ => vm.resetToHeaderPhase();
            vm.FocusUrlFieldRequested += () => TxtPath.Focus();
        }
    }
}
