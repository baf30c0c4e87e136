/*
 * Holds per-line amounts and a discount for an offer reference; Is_Percentage is a short, not a
 * bool.
 */
namespace Domain.Entities
{
    public partial class Tran4Entity
    {
        private int YYYYCCCCCCRRRRRRRRRR;
        private int PD_No;
        private int TX_No;
        private double Total_Amount;
        private double Item_Amount;
        private double Discount_Amount;
        private int Offr_XRefNo;
        private short Is_Percentage;
    }
}
