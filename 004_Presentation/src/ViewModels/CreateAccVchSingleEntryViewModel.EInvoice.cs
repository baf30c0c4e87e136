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

        private void HandleEInvRepOptionsRouting(RepOptionsDTO repOpt, List<int> options)
        {
            _eInvErrorGridShown = true;
            _eInvOptionsPage = showEInvErrorReport(repOpt, options);
        }

        /// <summary>
        /// Shows the e-invoice error report the generation step hands over (the invoice's too): its
        /// options page, whose Apply opens the report grid.
        /// </summary>
        internal static Views.Reports.frmRepOptionsPage showEInvErrorReport(RepOptionsDTO repOpt, List<int> options)
        {
            var repOptionsVM = new RepOptionsViewModel { ExternalDataLoading = true };
            repOptionsVM.showFormScrRep(options, repOpt, repOpt.RepID);
            var page = new Views.Reports.frmRepOptionsPage(repOptionsVM, confirmed =>
            {
                if (!confirmed) return;
                var gridVM = new ReportGridViewModel(repOptionsVM.RepOpt, repOptionsVM.RepID, repOptionsVM.Options) { RepOptionsVM = repOptionsVM };
                NavigationService.Instance.NavigateTo(new Views.Reports.ReportGridView(gridVM));
                gridVM.LoadDataAsync(repOptionsVM);
            });
            NavigationService.Instance.NavigateTo(page);
            return page;
        }
    }
}
