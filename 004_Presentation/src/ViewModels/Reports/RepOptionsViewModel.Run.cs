using Controller.DTOs;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel
    {
        /// <summary>
        /// Written for the build (frmRepOptionsDialog's OK path calls it): runs the report of these
        /// options and returns its rows, field layout and title (ReportGridViewModel.RunReport).
        /// </summary>
        public ReportDataResultDTO Action() => ReportGridViewModel.RunReport(RepOpt);
    }
}
