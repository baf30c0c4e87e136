using System.Collections.Generic;
using Controller.DTOs;
using Presentation.Services;
using Presentation.ViewModels.Reports;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchSingleEntryViewModel
    {
        /// <summary>Set when the e-invoice step showed its error report, which ends the save flow there.</summary>
        private bool _eInvErrorGridShown;

        /// <summary>
        /// Shows the e-invoice error report the generation step hands over: its options page, whose
        /// Apply opens the report grid.
        /// </summary>
        private void HandleEInvRepOptionsRouting(RepOptionsDTO repOpt, List<int> options)
        {
            var repOptionsVM = new RepOptionsViewModel { ExternalDataLoading = true };
            repOptionsVM.showFormScrRep(options, repOpt, repOpt.RepID);
            _eInvOptionsPage = new Views.Reports.frmRepOptionsPage(repOptionsVM, confirmed =>
            {
                if (!confirmed) return;
                var gridVM = new ReportGridViewModel(repOptionsVM.RepOpt, repOptionsVM.RepID, repOptionsVM.Options) { RepOptionsVM = repOptionsVM };
                NavigationService.Instance.NavigateTo(new Views.Reports.ReportGridView(gridVM));
                gridVM.LoadDataAsync(repOptionsVM);
            });
            _eInvErrorGridShown = true;
            NavigationService.Instance.NavigateTo(_eInvOptionsPage);
        }
    }
}
