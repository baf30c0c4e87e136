/*
 * Holds Excel's SaveAs format codes: 51 for .xlsx and 56 for .xls.
 */
namespace Controller.Helpers
{
    public static class ExcelComWriter
    {
        private const int XLSX = 51;

        private const int XLS = 56;
    }
}
