using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Invoice tax figures where almost every amount is Nullable, so a missing value stays apart
    /// from zero.
    /// </summary>
    public class GstInfoEntity 
    {
        /// <summary>
        /// The only non-nullable number; it is always present, while invoiceId may be null.
        /// </summary>
        private int extTransId;
        private Nullable<int> invoiceId;
        private Nullable<DateTime> invoiceDate;
        private Nullable<short> independentMonth;
        private Nullable<short> independentYear;
        private Nullable<short> frequency;
        private Nullable<double> taxableValue;
        private Nullable<double> igst;
        private Nullable<double> cgst;
        private Nullable<double> sgst;
        private Nullable<double> totalTax;
        private Nullable<double> remainingBalance;
        /// <summary>
        /// Stored next to remainingBalance with no link between them, so each must be updated on
        /// its own.
        /// </summary>
        private Nullable<double> cumulativeBalance;
        private Nullable<double> itcAvailable;
        private Nullable<double> itcNotAvailable;
        private Nullable<double> tcsTax;
        private Nullable<double> finalRatio;
        private string plugin;
        private string usercode;
        private string clientCode;
        private string poSingleGroup;
        /// <summary>
        /// A freeze is recorded by date and user code; both being null means no freeze was
        /// recorded.
        /// </summary>
        private Nullable<DateTime> freezeDate;
        private string freezeUsercode;
        private Nullable<DateTime> paymentDate;
        private Nullable<double> purchaseQty;
        private Nullable<double> grnqty;
        private Nullable<double> invoiceQty;
        private string ifSrv;
        private string plant;
        private Nullable<double> srvamt;
        private Nullable<double> netAmount;
        private Nullable<double> discountAmt;
        private Nullable<double> otherCharges;
        private Nullable<double> totalAmt;
        /// <summary>
        /// Nullable arithmetic yields null when any operand is null, so sums over these fields need
        /// explicit handling of missing values.
        /// </summary>
        private Nullable<double> roundOff;
        private Nullable<double> itcAmount;
        private Nullable<double> cess;
        private Nullable<double> igstItc;
        private Nullable<double> cgstItc;
        private Nullable<double> sgstItc;
        private Nullable<double> cessItc;
        private Nullable<double> tdsAmount;
        private Nullable<double> paidAmount;
        private Nullable<double> balanceAmount;
    }
}
