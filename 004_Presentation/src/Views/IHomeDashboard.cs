// Marks the pages that are a home dashboard (frmDashBoard, FrmDashboard2, frmDashboardGraph):
// MainWindowViewModel runs the head office's silent receive only while one is on screen.
namespace Presentation.Views
{
    public interface IHomeDashboard
    {
    }
}
