namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Brings a discount (or markup) taken from a master into the form the voucher grid keeps: a compound text
        /// of one stage without basis notation ("10") is a simple discount, so its value goes to the percentage
        /// (when that is not set already) and the compound text is cleared; a compound text of several stages
        /// stays the compound discount. The amount (the grid column's value) is kept as it is.
        /// </summary>
        public static void InterChangeDiscountAndMarkupVariable(ref double discount, ref double discAmt, ref string compoundDisc)
        {
            if (BlankCompDiscStr(compoundDisc ?? "")) { compoundDisc = ""; return; }
            if (compoundDisc.Contains("+") || CheckIfCompoundDiscDiffNature(compoundDisc)) return;
            if (IfZero(discount)) discount = Text2Dbl(compoundDisc.Trim());
            compoundDisc = "";
        }
    }
}
