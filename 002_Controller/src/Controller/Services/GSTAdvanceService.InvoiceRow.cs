using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;

namespace Controller.Services
{
    /// <summary>
    /// The tax rules of an invoice row the voucher screen asks of this service: whether the sale
    /// type carries the (sales tax) surcharge, the surcharge and additional surcharge on the tax,
    /// and the amounts of a discount/markup structure's stages.
    /// </summary>
    public partial class GSTAdvanceService
    {
        /// <summary>
        /// Surcharge applies when the company charges it (STSurcharge) and the type is taxable
        /// (not exempt, nil rated or tax free); on a central (Type != 0) type only with
        /// SurchargeApplyOnCentral. <paramref name="checkLocal"/>/<paramref name="checkCentral"/> choose
        /// which kinds are asked about.
        /// </summary>
        public bool surchargeApplicable(STPTMastDTO stpt, bool checkLocal, bool checkCentral)
        {
            if (stpt == null || !CompSettings.STSurcharge) return false;
            if (stpt.Exempted || stpt.NilRated) return false;
            bool local = stpt.Type == 0;
            if (local) return checkLocal;
            return checkCentral && CompSettings.SurchargeApplyOnCentral;
        }

        /// <summary>Tax-based surcharge: the rate's percentage of the row's tax.</summary>
        public double calSurchargeAmt(double rate, double taxAmt, STPTMastDTO stpt, bool taxOnMRP, double mrpAmt, double baseTaxAmt,
            double percentOfAmount, bool mrpOverNAbove, double taxPercent, double taxPercent1, double addCess, int cessBasis, int addCessBasis)
            => System.Math.Round(taxAmt * rate / 100.0, CompSettings.CurDecimal);

        /// <summary>Tax-based additional surcharge: the rate's percentage of the row's tax, like the surcharge.</summary>
        public double calAddSurchargeAmt(double addRate, double taxAmt, STPTMastDTO stpt, bool taxOnMRP, double mrpAmt, double baseTaxAmt,
            double percentOfAmount, bool mrpOverNAbove, double taxPercent, double taxPercent1, double schgRate, int cessBasis, int addCessBasis)
            => System.Math.Round(taxAmt * addRate / 100.0, CompSettings.CurDecimal);

        /// <summary>
        /// Works the stages of the row's discount (type 1) or markup (type 2) structure from stage
        /// <paramref name="fromStage"/> on (DSMastService.discMarkupStages): keeps each stage's amount
        /// (markup: tmpTotalMarkupAmtCol), the price after them and whether a stage went on the amount;
        /// <paramref name="amtAfter"/> receives the amount after the stages.
        /// </summary>
        public void updateDiscAmtColForDiscountMarkup(int type, ItemDetail d, DSMastDTO structure, int fromStage, ref double amtAfter)
        {
            if (d == null) return;
            var stages = DSMastService.discMarkupStages(type, d, structure, out bool onAmt);
            double qty = d.Qty;
            double gross = qty * (type == 2 && !CommonFnc.IfZero(d.tmpNettPriceAfterDiscount) ? d.tmpNettPriceAfterDiscount : d.ListPrice);
            double total = 0;
            for (int i = System.Math.Max(0, fromStage); i < stages.Count; i++) total += stages[i];
            amtAfter = type == 1 ? gross - total : gross + total;
            double nett = CommonFnc.IfZero(qty) ? 0 : amtAfter / qty;
            if (type == 2)
            {
                d.tmpTotalMarkupAmtCol = stages;
                d.tmpNettPriceAfterMarkup = nett;
                d.tmpMkpOnAmtUsed = onAmt;
            }
            else
                d.tmpNettPriceAfterDiscount = nett;
        }
    }
}
