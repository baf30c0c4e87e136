/*
 * Groups, for one price date, lists of sale, purchase, MRP, minimum sale, self-value and cost
 * prices with lists of unit and price names.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class MultiPriceDateWiseUI
    {
        #region Variables

		DateTime priceDate;

        List<double> salePrices, purchasePrices, mrpValues, minSalePrices, selfValPrices;

        List<string> unitNames, priceNames;
		List<double> costPrices;
       
        #endregion
    }
}
