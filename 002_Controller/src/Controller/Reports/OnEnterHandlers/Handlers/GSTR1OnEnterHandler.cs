/*
 * Extends the default Enter handler with one set of GSTR-1 report field ids. The set covers
 * section, supply type, tax rate, the three tax amounts, adjustments and other charges.
 */
using System.Collections.Generic;
using Domain.Enums;
using ConstsR = Domain.Enums.Constants.Reports;

namespace Controller.Reports.OnEnterHandlers.Handlers
{
    public class GSTR1OnEnterHandler : DefaultOnEnterHandler
    {
        /// <summary>
        /// Static, so one set is built for the class and shared by all instances; a set gives quick
        /// membership checks.
        /// </summary>
        private static readonly HashSet<int> GSTR1_FIELD_IDS = new()
        {
            (int)ConstsR.FieldList.GSTR1Section,
            (int)ConstsR.FieldList.GSTR1SupplyType,
            (int)ConstsR.FieldList.GSTR1TaxPer,
            (int)ConstsR.FieldList.GSTR1CAmt,
            (int)ConstsR.FieldList.GSTR1SAmt,
            (int)ConstsR.FieldList.GSTR1IAmt,
            (int)ConstsR.FieldList.GSTR1AdjAmtAdd,
            (int)ConstsR.FieldList.GSTR1AdjAmtSub,
            (int)ConstsR.FieldList.GSTR1OtherCharges,
        };
    }
}
