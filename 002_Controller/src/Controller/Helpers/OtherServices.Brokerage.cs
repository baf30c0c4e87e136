using System;
using Controller.Constants;

namespace Controller.Helpers
{
    // The commission (brokerage) amount of a voucher by its mode.
    public partial class OtherServices
    {
        /// <summary>
        /// Commission for the voucher: percentage of the voucher amount (mode 0), the rate as a lump sum (1),
        /// or the rate per main (2), alternate (3) or packaging (4) quantity; rounded to the currency decimals.
        /// </summary>
        public double getCalculatedBrokerageAmt(int brokerageMode, double vchAmt, double rate, double mainQty, double altQty, double pkgQty)
        {
            double amt;
            switch (brokerageMode)
            {
                case (int)eBrokerage.Percentage: amt = vchAmt * rate / 100; break;
                case (int)eBrokerage.Amount: amt = rate; break;
                case (int)eBrokerage.Qty: amt = mainQty * rate; break;
                case (int)eBrokerage.AltQty: amt = altQty * rate; break;
                case (int)eBrokerage.PkgQty: amt = pkgQty * rate; break;
                default: amt = 0; break;
            }
            return Math.Round(amt, CompSettings.CurDecimal, MidpointRounding.AwayFromZero);
        }
    }

    public static partial class CommonFnc
    {
        /// <summary>
        /// Whether the broker window offers the quantity modes: brokerageQty when commission is enabled on
        /// an inventory side (sales or purchase, whose vouchers carry quantities); qtyWise when it is kept at
        /// item level.
        /// </summary>
        public static void CheckForBrokerWindow(ref bool brokerageQty, ref bool qtyWise)
        {
            brokerageQty = CompSettings.BrokerageEnableInSales || CompSettings.BrokerageEnableInpurchase;
            qtyWise = CompSettings.BrokerageLevel != 0;
        }
    }
}
