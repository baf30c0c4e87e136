using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// True when the company is kept under Nepal's rules (CompSettings.Country 3, as
        /// CommonFnc.Countries numbers it and FrmPurchaseDetails tests it).
        /// </summary>
        public static bool GetNepalRestriction()
        {
            return CompSettings.Country == 3;
        }
    }
}
