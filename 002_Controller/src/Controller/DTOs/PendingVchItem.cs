/*
 * Carries one pending voucher line as plain properties: voucher number and id, item and batch ids,
 * primary and secondary quantities with their totals, rates, discounts, tax and net amounts,
 * reference text, timestamps and Gen-prefixed fields. It has no logic and derives nothing, so
 * totals such as fTotalQty are stored as given rather than computed from Quantity.
 */
using System;

namespace Controller.DTOs
{
    /// <summary>
    /// Represents a pending voucher item with quantity tracking.
    /// </summary>
    public class PendingVchItem
    {
        public string VchNo { get; set; }
        public long VchId { get; set; }
        public string ItemName { get; set; }

        // Line item identification
        public int TLinNo { get; set; }

        // Quantity tracking
        public double Quantity { get; set; }
        /// <summary>
        /// fTotalQty, fTotalSecQty and TotalFreeQty are independent setters, so changing Quantity,
        /// SecQty or FreeQty does not update them.
        /// </summary>
        public double fTotalQty { get; set; }
        public double SecQty { get; set; }
        public double fTotalSecQty { get; set; }
        public double ParentFreeQty { get; set; }
        public double FreeQty { get; set; }
        /// <summary>
        /// iQty, iSecQty and iQtyBase are doubles, even though this class also uses the i prefix
        /// for long ids such as iItemID and iBatchID.
        /// </summary>
        public double iQty { get; set; }
        public double iSecQty { get; set; }
        public double iQtyBase { get; set; }

        // Item metadata
        public long iItemID { get; set; }
        public string BatchNo { get; set; }
        public double InvoicePrice { get; set; }
        public double fUserRate { get; set; }

        /// <summary>
        /// FDSId is typed as a double, unlike the long ids iItemID and iBatchID.
        /// </summary>
        public double FDSId { get; set; }
        public double fSPLDisPerc { get; set; }
        public double fDiscPerc { get; set; }
        public double fTaxPerc { get; set; }
        public double fTaxAmount { get; set; }
        public double fNetAmount { get; set; }

        // Reference fields
        public string ReferenceVch { get; set; }
        public string BaseDocument { get; set; }
        public string ItemUnit { get; set; }
        public string Remarks { get; set; }

        // Purchase/Scheme fields
        public double fPurRateOnlyForPOS { get; set; }

        // Aggregated totals
        public double SaleValue { get; set; }
        public double BeforeDiscRate { get; set; }
        public double TotalValue { get; set; }
        public double TotalFreeQty { get; set; }

        // Batch/MRP fields
        public double MRP { get; set; }

        // Rate/Cost fields
        public double fDecRoundedAmnt { get; set; }
        public double fUnitMRP { get; set; }
        public double fUnitCostPrice { get; set; }
        public double fUnitPTR { get; set; }
        public long iBatchID { get; set; }
        public string Narration { get; set; }

        // Audit timestamps
        public DateTime CreateStamp { get; set; }
        /// <summary>
        /// UpdateStamp and CreateStamp are DateTime values and read DateTime.MinValue when not set.
        /// </summary>
        public DateTime UpdateStamp { get; set; }

        // Pharmacy/Product flags
        public bool IsScheduledDrug { get; set; }

        // Landing cost fields
        public double fUnitLandingCost { get; set; }
        public double fUnitLandingCost2 { get; set; }
        public double fUnitMRP_FC { get; set; }

        // Scheme/Discount fields
        public string FreeScheme { get; set; }
        public double fSchDiscPerc { get; set; }
        public string HideBrand { get; set; }

        // Gen fields
        public string GenString { get; set; }
        /// <summary>
        /// Together with GenString, the Gen-prefixed members are two strings, one int and two
        /// doubles, defaulting to null or 0.
        /// </summary>
        public string GenString2 { get; set; }
        public int GenInteger { get; set; }
        public double GenReal { get; set; }
        public double GenReal2 { get; set; }
    }
}
