/*
 * Extends the default Enter handler, naming one temporary table.
 */
namespace Controller.Reports.OnEnterHandlers.Handlers
{
    public class TDSPendingRefOnEnterHandler : DefaultOnEnterHandler
    {
        private const string VCH_TBL_TDSPENDINGREF = "CSR_Temp4";
    }
}
