using Controller.DTOs;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel
    {
        /// <summary>
        /// Called by frmRepOptionsDialog's OK path: runs the report of these
        /// options and returns its rows, field layout and title (ReportGridViewModel.RunReport).
        /// </summary>
        public ReportDataResultDTO Action() => ReportGridViewModel.RunReport(RepOpt);
    }
}
