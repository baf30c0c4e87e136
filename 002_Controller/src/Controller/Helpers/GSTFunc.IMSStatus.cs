using System;
using Controller.Reports.ReportClass;

namespace Controller.Helpers
{
    /// <summary>
    /// IMS (invoice management system) tagging: the IMS action codes (A accepted, P pending, R rejected, N no action;
    /// their texts are CSR_IMS.GetIMStatusVal2Str's), the ITC status of a purchase voucher (0 pending, 1 claimed,
    /// 2 section 17(5) ITC none, 3 not to be claimed, 4 section 16(4) ITC none, 5 restricted by place-of-supply
    /// rules, 6 all ineligible: the GSTR-2 invoice tagging's list) and the account ITC input types that make ITC
    /// ineligible (1 section 17(5), 4 section 16(4), 5 place-of-supply rules: CommonFnc's ITC texts).
    /// </summary>
    public partial class GSTFunc
    {
        private static readonly string[] ITCStatusTexts =
        {
            "Pending", "Claimed", "Section 17(5)-ITC None", "Not to be Claimed", "Section 16(4)-ITC None",
            "ITC Restricted Due To Pos Rules", "All Ineligible",
        };

        private static readonly string[] IMSActionCodes = { "A", "P", "R", "N" };

        /// <summary>IMS sections of the invoices, numbered from 1 in the portal's order; 0 for other text.</summary>
        private static readonly string[] IMSSections = { "B2B", "B2BA", "B2B-DN", "B2B-DNA", "B2B-CN", "B2B-CNA", "ECOM", "ECOMA" };

        /// <summary>The IMS action code of its text ("Accepted" gives "A"); a code or unknown text comes back as given.</summary>
        public static string GetIMSStatusStr2Val(string statusText)
        {
            string t = (statusText ?? "").Trim();
            foreach (string code in IMSActionCodes)
                if (string.Equals(CSR_IMS.GetIMStatusVal2Str(code), t, StringComparison.OrdinalIgnoreCase)) return code;
            return t;
        }

        /// <summary>ITC status an IMS action gives: accepted is claimed, rejected is not to be claimed, else pending.</summary>
        public static int GetITCStatusFromIMSAction(string statusText)
        {
            switch (GetIMSStatusStr2Val(statusText).ToUpperInvariant())
            {
                case "A": return 1;
                case "R": return 3;
                default: return 0;
            }
        }

        /// <summary>Text of an ITC status; "Pending" for an unknown status.</summary>
        public static string GetITCStatusInt2Str(int status)
        {
            return status >= 0 && status < ITCStatusTexts.Length ? ITCStatusTexts[status] : ITCStatusTexts[0];
        }

        /// <summary>ITC status of an accepted invoice by the account's input type: the ineligible kinds keep their status, others are claimed.</summary>
        public static int GetITCStatusFromInputType(int inputType)
        {
            switch (inputType)
            {
                case 1: return 2;
                case 4: return 4;
                case 5: return 5;
                default: return 1;
            }
        }

        /// <summary>Number of an IMS section (see IMSSections); 0 for other text.</summary>
        public static int GetSecStr2ValForIMS(string section)
        {
            int i = Array.FindIndex(IMSSections, s => string.Equals(s, (section ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            return i + 1;
        }
    }
}
