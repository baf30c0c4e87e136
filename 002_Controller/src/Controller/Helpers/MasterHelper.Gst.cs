using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Helpers
{
    // Party GST lookups and small master checks the GST and reference screens use.
    public static partial class MasterHelper
    {
        /// <summary>
        /// Return filing frequency of the party's GSTIN: "Monthly" (1), "Quarterly" (2), else
        /// "Not Known" (the captions the GSTIN screens show for these codes).
        /// </summary>
        public static string GetFilingFrequencyFromPartyCode(long partyCode)
        {
            if (partyCode <= 0) return "Not Known";
            switch (repository().getFilingFrequencyFromPartyCode(partyCode))
            {
                case 1: return "Monthly";
                case 2: return "Quarterly";
                default: return "Not Known";
            }
        }

        /// <summary>GSTIN stored on the party's master ("" when none).</summary>
        public static string GetGSTINForPartyCode(long partyCode, int option1 = 0, int option2 = 0)
        {
            if (partyCode <= 0) return "";
            return repository().getGSTINForPartyCode(partyCode) ?? "";
        }

        /// <summary>The party's state code; returns its GST TIN digits ("" when unknown).</summary>
        public static string getStateTinDigitfromPartyCode(long partyCode, out int stateCode)
        {
            stateCode = partyCode > 0 ? repository().getStateCodeFromParty((int)partyCode) : 0;
            return stateCode > 0 ? (repository().stateCode2TinDigit(stateCode) ?? "") : "";
        }

        /// <summary>True when the master is any of the groups, or lies under one of them.</summary>
        public static bool ifChildInArr(long code, IEnumerable<long> groupCodes)
        {
            if (groupCodes == null) return false;
            foreach (long g in groupCodes)
                if (ifChild(code, g)) return true;
            return false;
        }

        /// <summary>Name of a voucher type as the lists show it.</summary>
        public static string VchType2ShortName(int vchType) => CommonFnc.vchType2FullName(vchType);

        /// <summary>The discount structure with this name; null when there is none.</summary>
        public static DSMastDTO GetDiscountStructDetails(string structName)
        {
            if (string.IsNullOrWhiteSpace(structName)) return null;
            int code = MasterName2CodeIfExist(structName.Trim(), MasterConstants.DS_MAST);
            return code > 0 ? repository().getDiscStructure(code) : null;
        }
    }
}
