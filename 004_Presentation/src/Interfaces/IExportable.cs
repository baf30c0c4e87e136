// A page whose content the top bar's export, print and e-mail buttons can hand out
// (TopBarMenuMaster calls these on the nearest page implementing it).
namespace Presentation.Interfaces
{
    public interface IExportable
    {
        void ExportToExcel();
        void ExportToPdf();
        void PrintReport();
        void ExportAndEmail();
    }
}
