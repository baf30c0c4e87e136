using Controller.Constants;
using Controller.Helpers;

namespace Controller.Services
{
    public partial class GWSService
    {
        /// <summary>
        /// Whether the GST online services (GSTR-2A/2B, IMS, e-returns) may be used: only in a company
        /// under Indian GST whose licence service has not expired. Item2 says why not.
        /// </summary>
        public (bool authorized, string errMsg) AuthorizeToUseGSTService()
        {
            if (!CompSettings.ApplicableGSTIndia)
                return (false, "GST is not applicable in this company.");
            string msg = string.Empty;
            if (CommonFnc.BLSExpired4BasicOnwardEditionInGSTIndia(ref msg))
                return (false, msg);
            return (true, string.Empty);
        }

        /// <summary>
        /// True when the company's GSTIN is well formed and, with confirm, the user answers yes to
        /// the question (asked through askYesNo(message, title)) whether it is the company's GSTIN.
        /// </summary>
        public bool CheckForCompanyGSTIN(string title, bool confirm, System.Func<string, string, bool> askYesNo)
        {
            if (!CheckForCompanyGSTIN(title)) return false;
            if (!confirm || askYesNo == null) return true;
            return askYesNo("Is " + CompSettings.GSTNo + " the GSTIN of your company?", title);
        }
    }
}
