/*
 * Groups the date-wise price, MRP, discount and markup objects for a purchase. Each is a separate
 * reference that stays null until it is assigned.
 */
namespace Controller.DTOs
{
    public partial class PurcMultiPricesInfo
    {
        public MultiPricesDateWise MultiPric;
        public MultiPricesDateWiseDU MultiPricAvgD;
        public MultiPricesDateWisePU MultiPricAvgP;
        public MultiMRPDateWise MPrcAvgMRP;
        public DiscountsDateWise DiscAvgD;
        public CompoundDiscountsDateWise DiscAvgCD;
        public MarkupsDateWise MrkAvgD;
        public CompoundMarkupsDateWise MrkAvgCD;
        /// <summary>
        /// The effective price is kept as text, so a caller must parse it before doing arithmetic
        /// with it.
        /// </summary>
        public string EffectivePrice;
    }
}
