/*
 * Extends the default Enter handler with the column numbers of the GSTR-1 reconciliation report.
 * Each section (B2B, B2C, advances, exports, and registered and unregistered credit notes) has an
 * added and a reduced difference column, followed by e-commerce columns.
 */
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Controller.Services;

namespace Controller.Reports.OnEnterHandlers.Handlers
{
    public class Gstr1ReconcileOnEnterHandler : DefaultOnEnterHandler
    {
        private const int FIELD_DIFFB2BAMTADD = 1;
        private const int FIELD_DIFFB2BAMTSUB = 2;
        private const int FIELD_DIFFB2CAMTADD = 3;
        private const int FIELD_DIFFB2CAMTSUB = 4;
        private const int FIELD_DIFFATAMTADD = 5;
        private const int FIELD_DIFFATAMTSUB = 6;
        private const int FIELD_DIFFEXPAMTADD = 7;
        private const int FIELD_DIFFEXPAMTSUB = 8;
        private const int FIELD_DIFFCDNRAMTADD = 9;
        private const int FIELD_DIFFCDNRAMTSUB = 10;
        private const int FIELD_DIFFCDNURAMTADD = 11;
        /// <summary>
        /// The numbering jumps here: this field is 20 rather than 12, and the e-commerce fields
        /// follow at 21 to 23.
        /// </summary>
        private const int FIELD_DIFFCDNURAMTSUB = 20;
        private const int FIELD_ECOMMADDREDUCTAMT = 21;
        private const int FIELD_ECOMMOTHERSAMT = 22;
        private const int FIELD_ECOMMOTHERSGST = 23;
    }
}
