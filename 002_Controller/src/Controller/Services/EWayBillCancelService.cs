using System.Text.RegularExpressions;
using Controller.Constants;
using Domain.Users.Policies;

namespace Controller.Services
{
    /// <summary>
    /// Cancelling E-Way Bills: whether the company and the licence have the feature, whether the
    /// signed-in user may cancel, and the E-Way Bill number as the screens compare it.
    /// </summary>
    public partial class EWayBillCancelService
    {
        /// <summary>Menu node of "Cancel E-Way Bill"; its right decides who may cancel.</summary>
        private const string CancelMenuNode = "M07-01-08";

        /// <summary>Licence feature of E-Way Bill / e-Invoice generation.</summary>
        private const string EWayBillFeature = "BMG_EWB_E_INVOICE";

        /// <summary>
        /// The company keeps E-Way Bills: GST India applies, E-Way Bill is required and the dealer
        /// is not a composition dealer (type 1) — the side bar's own condition for its E-Way Bill menu.
        /// </summary>
        public static bool isFeatureEnabledForCompany()
        {
            return CompSettings.ApplicableGSTIndia && CompSettings.EWayBillReqd && CompSettings.TypeOfDealer != __enGSTCompType.dtComposition;
        }

        /// <summary>
        /// The company keeps E-Way Bills and the licence has the E-Way Bill feature.
        /// </summary>
        public static bool isFeatureAvailable()
        {
            return isFeatureEnabledForCompany() && FeatureGate.IsEnabled(EWayBillFeature);
        }

        public static bool isUserAllowedToCancel(out string reason)
        {
            reason = string.Empty;
            if (MenuPolicy.isNodeEnabled(CancelMenuNode)()) return true;
            reason = "You are not authorised to cancel E-Way Bills.";
            return false;
        }

        /// <summary>
        /// The number without spaces and hyphens ("1234 5678-9012" gives "123456789012").
        /// </summary>
        public static string normalizeEWayBillNo(string eWayBillNo)
        {
            return Regex.Replace(eWayBillNo ?? string.Empty, @"[\s\-]", string.Empty);
        }
    }
}
