/*
 * Extends the default Enter handler with two display names: the adjustment voucher column and the
 * cleared quantity details.
 */
using Domain.Enums;
using Domain.Enums.Constants;

namespace Controller.Reports.OnEnterHandlers.Handlers
{
    public class ChallanDocWiseOnEnterHandler : DefaultOnEnterHandler
    {
        private const string VCHCOL_IDX_ADJUSTMENT = "Adjustment Voucher";
        private const string FIELD_CHLQTYDET = "Cleared Qty. Details";
    }
}
