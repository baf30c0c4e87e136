using System.Globalization;
using Controller.DTOs;

namespace Controller.Helpers
{
    // The discount structure rules the scheme check applies to an item line.
    public partial class OtherServices
    {
        /// <summary>
        /// The discount basis of a discount structure (that of its first nature; 0 amount, 1 percentage, ...),
        /// 0 for no such structure; discRowsAdded is the number of its natures (discount columns).
        /// </summary>
        public int getValidDiscBasis(string discStructName, out int discRowsAdded)
        {
            discRowsAdded = 0;
            DSMastDTO ds = string.IsNullOrWhiteSpace(discStructName) ? null : MasterHelper.GetDiscountStructDetails(discStructName);
            if (ds == null) return 0;
            if (ds.DSNatures != null && ds.DSNatures.Count > 0)
            {
                discRowsAdded = ds.DSNatures.Count;
                return ds.DSNatures[0].DiscountBasis;
            }
            return ds.DiscountBasis;
        }

        /// <summary>
        /// The compound text of a simple discount: the percentage when there is one, else the amount; "" when
        /// both are zero.
        /// </summary>
        public string getCompoundDiscFromSimpleDisc(DSMastDTO discStructure, double discPercent, double discAmt)
        {
            if (discPercent != 0) return discPercent.ToString(CultureInfo.InvariantCulture);
            if (discAmt != 0) return discAmt.ToString(CultureInfo.InvariantCulture);
            return "";
        }
    }
}
