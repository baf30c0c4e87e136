namespace Controller.DTOs
{
    public partial class PricingInfo
    {
        /// <summary>Clears the prices, discount and markup before a row is priced anew.</summary>
        public void Init()
        {
            CompoundDisc = "";
            CompoundMarkup = "";
            DiscAmt = 0;
            DiscPercentage = 0;
            MRP = 0;
            MarkupAmt = 0;
            MarkupPercentage = 0;
            Price = 0;
            PriceDU = 0;
            PricePU = 0;
            tmpCategoryPriceFound = false;
        }
    }
}
