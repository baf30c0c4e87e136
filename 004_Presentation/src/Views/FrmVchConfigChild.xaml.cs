using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// FrmVchConfigChildViewModel (the configuration of one voucher series; code 0 = a new one), shows the view
    /// model's popups (the series' grid configuration among them), runs its progress bar and goes back when the view
    /// model asks to.
    /// </summary>
    public partial class FrmVchConfigChild : Page
    {
        private readonly FrmVchConfigChildViewModel vm;

        public FrmVchConfigChild(short vchType, long code)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmVchConfigChildViewModel(vchType, code);
            DataContext = vm;
            vm.StartProgressRequested += duration => BusyPG.Start(duration, false);
            vm.CompleteProgressRequested += () => BusyPG.Complete();
            vm.BackRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.OnGridConfigRequested += () =>
            {
                var grid = new GridConfigPopup(vm.Code);
                grid.OnSave += vm.ClosePopup;
                vm.OpenPopup(grid);
            };
            // The scanning priority's configure button opens the same priority popup as its row.
            vm.OnScanningPriorityConfigRequested += () => vm.ScanningPriorityCommand.Execute(null);
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.SaveCommand.CanExecute(null)) { vm.SaveCommand.Execute(null); e.Handled = true; }
            };
        }
    }
}
