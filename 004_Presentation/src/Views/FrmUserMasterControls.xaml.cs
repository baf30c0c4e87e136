using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Authorization.UserDTOs;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// FrmUserMasterControlsViewModel (voucher types and their series as a tree) and opens
    /// FrmVchConfigControlMaster for the chosen series when the view model asks for it. Closing is left to the
    /// view model (its back command, or the caller's RequestClose handler when shown as a popup).
    /// </summary>
    public partial class FrmUserMasterControls : Page
    {
        private readonly FrmUserMasterControlsViewModel vm;

        public FrmUserMasterControls() : this(null, null) { }

        public FrmUserMasterControls(Dictionary<int, Dictionary<int, UserMasterControlsDTO>> existingDictionary,
                                     List<int> voucherTypeList)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmUserMasterControlsViewModel(existingDictionary, voucherTypeList);
            DataContext = vm;
            TvVoucherTypes.SelectedItemChanged += (s, e) => vm.SelectedNode = e.NewValue as UserMasterControlNodeViewModel;
            vm.RequestNavigateToVchConfigControl += (s, e) =>
                Presentation.Services.NavigationService.Instance.NavigateTo(new FrmVchConfigControlMaster(
                    vm.SelectedNode.Code, vm.SelectedNode.VchType, vm.GetMasterControlDataForSelectedNode()));
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.SaveCommand.CanExecute(null)) { vm.SaveCommand.Execute(null); e.Handled = true; }
            };
        }
    }
}
