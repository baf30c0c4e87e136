using System.Linq;
using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>Code of a state master (type STATE_MAST) by name; 0 when there is none.</summary>
        public static int stateName2Code(string stateName)
        {
            if (string.IsNullOrWhiteSpace(stateName)) return 0;
            return MasterHelper.MasterName2CodeIfExist(stateName.Trim(), MasterConstants.STATE_MAST);
        }

        /// <summary>Name of a state master by code; "" when there is none.</summary>
        public static string stateCode2Name(long stateCode)
        {
            return stateCode > 0 ? (MasterHelper.masterCode2NameIfExist(stateCode) ?? "") : "";
        }

        /// <summary>The GST state code (TIN digits) of a state given by name; "" when unknown.</summary>
        public static string stateName2TinDigit(string stateName)
        {
            int code = stateName2Code(stateName);
            return code > 0 ? (MasterHelper.stateCode2TinDigit(code) ?? "") : "";
        }

        /// <summary>
        /// GST invoice numbers may hold letters, digits and the symbols '/' and '-' only.
        /// </summary>
        public static bool CheckForSymBolsInVchNoForGST(string vchNo)
        {
            if (string.IsNullOrEmpty(vchNo)) return true;
            return vchNo.Trim().All(c => char.IsLetterOrDigit(c) || c == '/' || c == '-');
        }
    }
}
