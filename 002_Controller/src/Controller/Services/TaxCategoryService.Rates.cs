using System;
using Controller.Helpers;

namespace Controller.Services
{
    public partial class TaxCategoryService
    {
        /// <summary>
        /// The rates and options of a tax category in the order the category keeps them: the six
        /// rates (for a GST category: the first rate, CGST, SGST, IGST, cess ad valorem, specific
        /// cess) and the two options.
        /// </summary>
        public void GetTaxRateFromTaxCategoryCode(long taxCategoryCode, ref double rate1, ref double cgstRate, ref double sgstRate, ref double igstRate,
            ref double cessAdValorem, ref double cessSpecific, ref int option1, ref int option2)
        {
            taxCategoryRepository.GetTaxRateFromTaxCategoryCode(taxCategoryCode, out rate1, out cgstRate, out sgstRate, out igstRate,
                out cessAdValorem, out cessSpecific, out option1, out option2);
        }

        /// <summary>
        /// GST percentage of a tax category (its integrated rate), with the intra-state rate (CGST
        /// + SGST), the inter-state rate, the cess rates on amount and on quantity and the
        /// category's name. The category keeps one set of rates, which applies on every date.
        /// </summary>
        public double GetTaxCatPercentageOnSpecificDate(DateTime date, long taxCategoryCode, ref double intraStatePct, ref double interStatePct,
            ref double cessOnAmtPct, ref double cessOnQtyPct, ref string taxCatName)
        {
            double rate1 = 0, cgst = 0, sgst = 0, igst = 0, cessAdValorem = 0, cessSpecific = 0;
            int option1 = 0, option2 = 0;
            GetTaxRateFromTaxCategoryCode(taxCategoryCode, ref rate1, ref cgst, ref sgst, ref igst, ref cessAdValorem, ref cessSpecific, ref option1, ref option2);
            intraStatePct = cgst + sgst;
            interStatePct = igst;
            cessOnAmtPct = cessAdValorem;
            cessOnQtyPct = cessSpecific;
            taxCatName = MasterHelper.masterCode2NameIfExist(taxCategoryCode);
            return igst;
        }
    }
}
