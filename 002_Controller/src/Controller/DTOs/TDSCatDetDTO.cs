/*
 * Declares a standalone detail row whose fields mirror TDSCatMastDTO.TDSCategoryDet, but with
 * short ids and a non-nullable effective date.
 */
using System;

namespace Controller.DTOs
{
    public partial class TDSCatDetDTO
    {
        #region Declaration Section

        private short categoryId;
        private short serialNo;
        private double tdsRate;
        private double surchargeRate;
        private double cessRate;
        private double higherCessRate;
        private double thresholdAmount;
        private double surchargeLimit;
        private DateTime effectiveDate;

        #endregion
    }
}
