using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.Interfaces;

namespace Controller.Services
{
    /// <summary>
    /// TDS lists and rounding for the TDS screens (category master, payee details, TDS help and
    /// reversal). Deductee categories are numbered from 1 in list order; 0 means none.
    /// </summary>
    public class TDSService : ITDSService
    {
        // The entity categories the program names for TDS parties (the same names its TDS company
        // configuration lists).
        private static readonly string[] deducteeCategories =
        {
            "Central Government", "State Government", "Statutory Body", "Autonomous Body", "Local Authority",
            "Company", "Branch/Division of Company", "Individual/HUF", "AOP/BOI", "AOP (Trust)", "Firm", "Others"
        };

        // The states the program's TDS configuration lists.
        private static readonly string[] states =
        {
            "Andhra Pradesh", "Arunachal Pradesh", "Assam", "Bihar", "Chhattisgarh", "Goa", "Gujarat", "Haryana",
            "Himachal Pradesh", "Jharkhand", "Karnataka", "Kerala", "Madhya Pradesh", "Maharashtra", "Manipur",
            "Meghalaya", "Mizoram", "Nagaland", "Odisha", "Punjab", "Rajasthan", "Sikkim", "Tamil Nadu", "Telangana",
            "Tripura", "Uttar Pradesh", "Uttarakhand", "West Bengal", "Delhi", "Jammu and Kashmir", "Ladakh"
        };

        /// <summary>
        /// Rounds one TDS amount to whole units when the company rounds that kind of amount
        /// (amtType 1 TDS/TCS, 2 surcharge, 3 cess, 4 SHE cess). Round-off basis as the TDS round-off
        /// screen lists it: 1 Upper Limit, 2 Lower Limit, else Automatic (nearest).
        /// </summary>
        public double getTDSAmtRoundedOff(double tdsAmt, short roundFactor)
        {
            if (!CompSettings.TDSRoundOffAmts) return tdsAmt;
            bool roundThis;
            switch (roundFactor)
            {
                case 1: roundThis = CompSettings.TDSRoundOffTDSAmt; break;
                case 2: roundThis = CompSettings.TDSRoundOffSurAmt; break;
                case 3: roundThis = CompSettings.TDSRoundOffCessAmt; break;
                case 4: roundThis = CompSettings.TDSRoundOffSHECessAmt; break;
                default: roundThis = false; break;
            }
            if (!roundThis) return tdsAmt;
            switch (CompSettings.TDSRoundOffType)
            {
                case 1: return Math.Ceiling(tdsAmt);
                case 2: return Math.Floor(tdsAmt);
                default: return Math.Round(tdsAmt, 0, MidpointRounding.AwayFromZero);
            }
        }

        public string tdsDeducteeCatNo2Name(short catNum)
        {
            return catNum >= 1 && catNum <= deducteeCategories.Length ? deducteeCategories[catNum - 1] : "";
        }

        public int tdsDeducteeCatName2No(string catName)
        {
            if (string.IsNullOrWhiteSpace(catName)) return 0;
            int idx = Array.FindIndex(deducteeCategories, c => string.Equals(c, catName.Trim(), StringComparison.OrdinalIgnoreCase));
            return idx + 1;
        }

        public List<string> getTDSDeducteeCategoryList()
        {
            return deducteeCategories.ToList();
        }

        public List<string> getTDSStateList()
        {
            return states.ToList();
        }
    }
}
