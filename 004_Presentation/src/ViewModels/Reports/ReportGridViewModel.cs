namespace Presentation.ViewModels.Reports
{
    public partial class ReportGridViewModel
    {
    }
}
