/*
 * Holds one row of tax amounts, Itc splits, quantities and payment figures, with no Table
 * attribute applied, unlike GSTStatusDetEntity. ExtTransId is the only non-nullable member, so a
 * new instance has ExtTransId 0 and every other member null. The class derives nothing: totals,
 * balances and ratios are whatever the caller assigns.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    public class GstInfoEntity 
    {
        /// <summary>
        /// ExtTransId is an int here, while the GSTR classes use a short for the same name. Values
        /// above 32767 fit here but not there.
        /// </summary>
        private int extTransId;
        private Nullable<int> invoiceId;
        private Nullable<DateTime> invoiceDate;
        /// <summary>
        /// IndependentMonth and IndependentYear are unrestricted Nullable&lt;short&gt;, so a month
        /// of 0 or 13 is accepted.
        /// </summary>
        private Nullable<short> independentMonth;
        private Nullable<short> independentYear;
        private Nullable<short> frequency;
        /// <summary>
        /// Nullable arithmetic lifts null: with Igst 18 and Cgst null, Igst + Cgst is null, not 18.
        /// Callers summing these should apply ?? 0 or GetValueOrDefault first.
        /// </summary>
        private Nullable<double> taxableValue;
        private Nullable<double> igst;
        private Nullable<double> cgst;
        private Nullable<double> sgst;
        private Nullable<double> totalTax;
        /// <summary>
        /// RemainingBalance and CumulativeBalance are stored values, and nothing here carries one
        /// into the other.
        /// </summary>
        private Nullable<double> remainingBalance;
        private Nullable<double> cumulativeBalance;
        private Nullable<double> itcAvailable;
        private Nullable<double> itcNotAvailable;
        private Nullable<double> tcsTax;
        /// <summary>
        /// FinalRatio accepts any double, including NaN, and no range is enforced.
        /// </summary>
        private Nullable<double> finalRatio;
        private string plugin;
        private string usercode;
        private string clientCode;
        private string poSingleGroup;
        /// <summary>
        /// FreezeDate and FreezeUsercode are separate members, and setting one does not set the
        /// other.
        /// </summary>
        private Nullable<DateTime> freezeDate;
        private string freezeUsercode;
        private Nullable<DateTime> paymentDate;
        /// <summary>
        /// Lifted comparisons on these quantities return false when either side is null. InvoiceQty
        /// &gt; Grnqty is false both for 5 against null and for null against 5.
        /// </summary>
        private Nullable<double> purchaseQty;
        private Nullable<double> grnqty;
        private Nullable<double> invoiceQty;
        private string ifSrv;
        private string plant;
        private Nullable<double> srvamt;
        /// <summary>
        /// TotalAmt is not computed from NetAmount, DiscountAmt, OtherCharges and RoundOff, so the
        /// caller must assign it.
        /// </summary>
        private Nullable<double> netAmount;
        private Nullable<double> discountAmt;
        private Nullable<double> otherCharges;
        private Nullable<double> totalAmt;
        private Nullable<double> roundOff;
        private Nullable<double> itcAmount;
        private Nullable<double> cess;
        /// <summary>
        /// The per-head Itc amounts and ItcAmount are stored independently, and their sum need not
        /// match ItcAmount.
        /// </summary>
        private Nullable<double> igstItc;
        private Nullable<double> cgstItc;
        private Nullable<double> sgstItc;
        private Nullable<double> cessItc;
        /// <summary>
        /// BalanceAmount is not derived. With TotalAmt 1000 and PaidAmount 400, it stays null or at
        /// its last value rather than becoming 600.
        /// </summary>
        private Nullable<double> tdsAmount;
        private Nullable<double> paidAmount;
        private Nullable<double> balanceAmount;

        // Public properties over the fields above, for EF and the repositories.
        public int ExtTransId { get => extTransId; set => extTransId = value; }
        public Nullable<int> InvoiceId { get => invoiceId; set => invoiceId = value; }
        public Nullable<DateTime> InvoiceDate { get => invoiceDate; set => invoiceDate = value; }
        public Nullable<short> IndependentMonth { get => independentMonth; set => independentMonth = value; }
        public Nullable<short> IndependentYear { get => independentYear; set => independentYear = value; }
        public Nullable<short> Frequency { get => frequency; set => frequency = value; }
        public Nullable<double> TaxableValue { get => taxableValue; set => taxableValue = value; }
        public Nullable<double> Igst { get => igst; set => igst = value; }
        public Nullable<double> Cgst { get => cgst; set => cgst = value; }
        public Nullable<double> Sgst { get => sgst; set => sgst = value; }
        public Nullable<double> TotalTax { get => totalTax; set => totalTax = value; }
        public Nullable<double> RemainingBalance { get => remainingBalance; set => remainingBalance = value; }
        public Nullable<double> CumulativeBalance { get => cumulativeBalance; set => cumulativeBalance = value; }
        public Nullable<double> ItcAvailable { get => itcAvailable; set => itcAvailable = value; }
        public Nullable<double> ItcNotAvailable { get => itcNotAvailable; set => itcNotAvailable = value; }
        public Nullable<double> TcsTax { get => tcsTax; set => tcsTax = value; }
        public Nullable<double> FinalRatio { get => finalRatio; set => finalRatio = value; }
        public string Plugin { get => plugin; set => plugin = value; }
        public string Usercode { get => usercode; set => usercode = value; }
        public string ClientCode { get => clientCode; set => clientCode = value; }
        public string PoSingleGroup { get => poSingleGroup; set => poSingleGroup = value; }
        public Nullable<DateTime> FreezeDate { get => freezeDate; set => freezeDate = value; }
        public string FreezeUsercode { get => freezeUsercode; set => freezeUsercode = value; }
        public Nullable<DateTime> PaymentDate { get => paymentDate; set => paymentDate = value; }
        public Nullable<double> PurchaseQty { get => purchaseQty; set => purchaseQty = value; }
        public Nullable<double> Grnqty { get => grnqty; set => grnqty = value; }
        public Nullable<double> InvoiceQty { get => invoiceQty; set => invoiceQty = value; }
        public string IfSrv { get => ifSrv; set => ifSrv = value; }
        public string Plant { get => plant; set => plant = value; }
        public Nullable<double> Srvamt { get => srvamt; set => srvamt = value; }
        public Nullable<double> NetAmount { get => netAmount; set => netAmount = value; }
        public Nullable<double> DiscountAmt { get => discountAmt; set => discountAmt = value; }
        public Nullable<double> OtherCharges { get => otherCharges; set => otherCharges = value; }
        public Nullable<double> TotalAmt { get => totalAmt; set => totalAmt = value; }
        public Nullable<double> RoundOff { get => roundOff; set => roundOff = value; }
        public Nullable<double> ItcAmount { get => itcAmount; set => itcAmount = value; }
        public Nullable<double> Cess { get => cess; set => cess = value; }
        public Nullable<double> IgstItc { get => igstItc; set => igstItc = value; }
        public Nullable<double> CgstItc { get => cgstItc; set => cgstItc = value; }
        public Nullable<double> SgstItc { get => sgstItc; set => sgstItc = value; }
        public Nullable<double> CessItc { get => cessItc; set => cessItc = value; }
        public Nullable<double> TdsAmount { get => tdsAmount; set => tdsAmount = value; }
        public Nullable<double> PaidAmount { get => paidAmount; set => paidAmount = value; }
        public Nullable<double> BalanceAmount { get => balanceAmount; set => balanceAmount = value; }
    }
}
