using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>The code (TIN digits) kept with a country master given by name, as stateName2TinDigit for states; "" when unknown.</summary>
        public static string countryName2TinDigit(string countryName)
        {
            if (string.IsNullOrWhiteSpace(countryName)) return "";
            int code = MasterHelper.MasterName2CodeIfExist(countryName.Trim(), MasterConstants.COUNTRY_MAST);
            return code > 0 ? (ServiceRegistry.Resolve<IMasterServiceRepository>().countryCode2TinDigit(code) ?? "") : "";
        }
    }
}
