using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Scheme types as the scheme master stores them (FrmSchemeMastViewModel): 1-4 on an individual item,
    /// 5-7 clubbed on a group or optional field, 8 free/discounted item on the voucher, 9 bill-sundry
    /// discount on the voucher, 10 item-wise discount on the voucher.
    /// </summary>
    public partial class SchemeMastService
    {
        /// <summary>Type of the scheme with this code; 0 when there is no such scheme.</summary>
        public static int schemeCode2Type(long schemeCode)
        {
            if (schemeCode <= 0) return 0;
            return ServiceRegistry.Resolve<ISchemeMastRepository>().GetSchemeMastDataByCode(schemeCode)?.SchemeType ?? 0;
        }

        /// <summary>True for the schemes applied on the whole voucher (types 8, 9 and 10).</summary>
        public static bool isVchWiseScheme(int schemeType) => schemeType >= 8 && schemeType <= 10;

        /// <summary>
        /// True when the scheme report (item, quantity sold, free quantity, discount per item) can show the scheme:
        /// every type but the bill-sundry discount (9), which gives no item lines.
        /// </summary>
        public static bool isRenderableInSchemeReport(int schemeType) => schemeType != 9;
    }
}
