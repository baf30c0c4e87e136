/*
 * Extends the default Enter handler, naming field 3 the taxable amount.
 */
using Domain.Enums;

namespace Controller.Reports.OnEnterHandlers.Handlers
{
    public class GSTSummaryOnEnterHandler : DefaultOnEnterHandler
    {
        private const int FIELD_GSTTAXABLEAMT = 3;
    }
}
