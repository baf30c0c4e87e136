using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Helpers;

namespace Controller.Services
{
    public partial class DSMastService
    {
        /// <summary>
        /// Amounts of the stages of a row's discount (type 1) or markup (type 2). The stages are the
        /// "+"-separated values of the compound text (CompoundDiscount/CompoundMarkup), or the simple
        /// percentage/amount when the text is blank. A stage whose basis (the structure's nature at the
        /// same place; percent when there is none) is 1 is a percentage of the running value (less the
        /// discounts before it, plus the markups), basis 3 a percentage of the MRP value, basis 4 a rate
        /// per quantity, the other bases an amount. <paramref name="onAmt"/> tells whether an amount
        /// stage was used.
        /// </summary>
        public static List<double> discMarkupStages(int type, ItemDetail d, DSMastDTO structure, out bool onAmt)
        {
            onAmt = false;
            var amounts = new List<double>();
            if (d == null) return amounts;
            double qty = d.Qty;
            double baseVal = qty * (type == 2 && !CommonFnc.IfZero(d.tmpNettPriceAfterDiscount) ? d.tmpNettPriceAfterDiscount : d.ListPrice);
            string compound = type == 1 ? d.CompoundDiscount : d.CompoundMarkup;
            var values = new List<double>();
            if (!CommonFnc.BlankCompDiscStr(compound ?? ""))
                foreach (string s in compound.Split('+')) values.Add(CommonFnc.Text2Dbl(s));
            else
            {
                double pct = type == 1 ? d.DiscountPercent : d.MarkupPercent;
                double amt = type == 1 ? d.Discount : d.Markup;
                if (!CommonFnc.IfZero(pct)) values.Add(pct);
                else if (!CommonFnc.IfZero(amt)) { amounts.Add(amt); onAmt = true; return amounts; }
            }
            double running = baseVal;
            for (int i = 0; i < values.Count; i++)
            {
                int basis = structure?.DSNatures != null && i < structure.DSNatures.Count ? structure.DSNatures[i].DiscountBasis : 1;
                double stage;
                switch (basis)
                {
                    case 1: stage = running * values[i] / 100.0; break;
                    case 3: stage = d.ItemMRP * qty * values[i] / 100.0; break;
                    case 4: stage = values[i] * qty; onAmt = true; break;
                    default: stage = values[i]; onAmt = true; break;
                }
                stage = Math.Round(stage, Constants.CompSettings.CurDecimal);
                amounts.Add(stage);
                running = type == 1 ? running - stage : running + stage;
            }
            return amounts;
        }

        /// <summary>
        /// The simple equivalent of a row's discount (type 1) or markup (type 2): its percentage of the
        /// row's value; <paramref name="amount"/> receives the total of the stages. The currency code
        /// (1 for the alternate currency) only tells which prices the row holds; they come filled.
        /// </summary>
        public double getSimpleDiscFromCompoundDiscount(int type, ItemDetail d, long curCode, out double amount)
        {
            DSMastDTO structure = MasterHelper.GetDiscountStructDetails(type == 1 ? d?.DiscountStructure : d?.MarkupStructure);
            var stages = discMarkupStages(type, d, structure, out _);
            amount = 0;
            foreach (double a in stages) amount += a;
            if (d == null) return 0;
            double baseVal = d.Qty * (type == 2 && !CommonFnc.IfZero(d.tmpNettPriceAfterDiscount) ? d.tmpNettPriceAfterDiscount : d.ListPrice);
            return CommonFnc.IfZero(baseVal) ? 0 : Math.Round(amount * 100.0 / baseVal, Constants.CompSettings.ItemwiseDiscDecimal);
        }
    }
}
