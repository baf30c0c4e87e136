/*
 * Sales-tax totals for taxable, tax, surcharge, cess and overall amounts. Lists hold rates,
 * amounts, names and categories for tax, surcharge, cess and additional cess, together with
 * inclusive flags and a multi-rate flag.
 */
using System.Collections.Generic;

namespace Domain.DTOs
{
    public class SalesTaxInfoDto
    {
        private double taxableAmount;
        private double taxAmount;
        private double surchargeAmount;
        private double cessAmount;
        private double totalAmount;
        private List<double> taxRates;
        private List<double> taxableAmounts;
        /// <summary>
        /// Names and categories are List&lt;object&gt;, not strings, so readers must convert each
        /// entry.
        /// </summary>
        private List<object> taxNames;
        private List<double> taxAmounts;
        private List<double> surchargeRates;
        private List<double> surchargeAmounts;
        private List<object> surchargeNames;
        private List<double> cessRates;
        private List<double> cessAmounts;
        private List<double> addCessRates;
        private List<double> addCessAmounts;
        private List<object> taxCategories;
        private List<bool> inclusiveFlags;
        private bool isMultiRate;
    }
}
