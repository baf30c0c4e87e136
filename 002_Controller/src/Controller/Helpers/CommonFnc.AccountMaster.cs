using System;
using System.Collections.Generic;

namespace Controller.Helpers
{
    /// <summary>
    /// Option texts of the account masters (FrmAccountOther, CustomerMast, FrmRCMRef...) and their
    /// codes: type of dealer (MasterConstants.GST_TYPE_OF_DEALER_*), account tax type, RCM nature
    /// and ITC eligibility. Each pair converts both ways over one table.
    /// </summary>
    public static partial class CommonFnc
    {
        // MasterConstants.GST_TYPE_OF_DEALER_*: 0 unregistered ("Un-Registered", FrmAccountOther's
        // prompt), 1 regular, 2 composition, 3 UIN holder, 4 overseas tourist, 5 government body.
        private static readonly Dictionary<int, string> dealerTexts = new Dictionary<int, string>
        { { 0, "Un-Registered" }, { 1, "Regular" }, { 2, "Composition" }, { 3, "UIN Holder" }, { 4, "Overseas Tourist" }, { 5, "Govt. Body" } };

        // Account tax types as FrmGSTInfoViewModel and the voucher screens read them: 1 TDS, 6 TCS,
        // 71 SGST, 72 CGST, 73 IGST, 74 cess, 75 additional cess, 8x the same heads under RCM, 91-93
        // IGST/CGST/SGST of the third group, 2 and 11 the UAE VAT heads; 0 none. Codes the program
        // names nowhere show as "Tax Type n".
        private static readonly Dictionary<int, string> accTaxTypeTexts = new Dictionary<int, string>
        {
            { 0, "Others" }, { 1, "TDS" }, { 2, "VAT" }, { 6, "TCS" }, { 11, "VAT (Reverse Charge)" },
            { 71, "SGST" }, { 72, "CGST" }, { 73, "IGST" }, { 74, "Cess" }, { 75, "Addl. Cess" },
            { 81, "SGST (RCM)" }, { 82, "CGST (RCM)" }, { 83, "IGST (RCM)" }, { 84, "Cess (RCM)" },
            { 91, "IGST (Output)" }, { 92, "CGST (Output)" }, { 93, "SGST (Output)" },
        };

        // RCM nature of an account; 0 none.
        private static readonly Dictionary<int, string> rcmNatureTexts = new Dictionary<int, string>
        { { 0, "Not Applicable" }, { 101, "Import of Services" }, { 102, "Under Section 9(3)" }, { 103, "Under Section 9(4)" } };

        // ITC eligibility: FrmAccountOther lists the texts in the order FrmRCMRef lists the codes
        // (0, 2, 3, 1, 4, 5).
        private static readonly Dictionary<int, string> itcTexts = new Dictionary<int, string>
        {
            { 0, "Input Goods/Services" }, { 2, "Input Services" }, { 3, "Capital Goods/Services" },
            { 1, "Section 17(5)-ITC None" }, { 4, "Section 16(4)-ITC None" }, { 5, "ITC Restricted Due To Pos Rules" },
        };

        public static string getDealerStr(int dealerType) => codeText(dealerTexts, dealerType);
        public static int getDealerType(string text) => textCode(dealerTexts, text, 0);

        public static string gstTypeNum2Str(int gstType) => codeText(dealerTexts, gstType);
        public static int gstTypeStr2Num(string text) => textCode(dealerTexts, text, 0);

        public static string taxTypeNo2Str(int taxType) => accTaxTypeTexts.TryGetValue(taxType, out var text) ? text : "Tax Type " + taxType;

        /// <summary>Text to account tax type (AccountDTO.TaxType is a short).</summary>
        public static short taxTypeStr2No(string text)
        {
            string t = (text ?? "").Trim();
            if (t.StartsWith("Tax Type ") && short.TryParse(t.Substring(9), out short code)) return code;
            return (short)textCode(accTaxTypeTexts, t, 0);
        }

        /// <summary>The RCM nature's text (the same in the account master and its header).</summary>
        public static string reverseChargeType2String(int rcmNature, bool forMaster) => codeText(rcmNatureTexts, rcmNature);
        public static int reverseChargeString2Type(string text) => textCode(rcmNatureTexts, text, 0);

        public static string itcType2StringForHeader(int itcType) => codeText(itcTexts, itcType);
        public static int itcString2TypeForHeader(string text) => textCode(itcTexts, text, 0);
    }
}
