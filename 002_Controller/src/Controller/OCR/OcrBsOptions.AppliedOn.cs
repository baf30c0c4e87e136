using System;
using System.Collections.Generic;

namespace Controller.OCR
{
    public static partial class OcrBsOptions
    {
        /// <summary>
        /// The Applied On choices a basis of charges offers: only a percentage is worked out on a base
        /// (the nett bill or the taxable amount); the absolute and per-quantity bases offer none.
        /// </summary>
        public static List<string> AppliedOn(string basis)
        {
            if (string.Equals(basis, BasisPercentage, StringComparison.Ordinal))
                return new List<string> { AppliedOnNettBill, AppliedOnTaxable };
            return new List<string>();
        }

        /// <summary>
        /// The Applied On value a bill sundry takes by default: "" when its basis offers no choice; a
        /// GST sundry (CGST, IGST) is charged on the taxable amount, any other on the nett bill.
        /// </summary>
        public static string DefaultAppliedOn(string nature, string basis)
        {
            if (AppliedOn(basis).Count == 0) return string.Empty;
            return nature == NatureCGST || nature == NatureIGST ? AppliedOnTaxable : AppliedOnNettBill;
        }
    }
}
