using Controller.Helpers;

namespace Controller.Services
{
    public partial class TranServices
    {
        /// <summary>Full name of a voucher type ("" when the type has none).</summary>
        public string VchType2FullName(int vchType, long vchSeriesCode = 0, bool flag = false) => CommonFnc.vchType2FullName(vchType, vchSeriesCode, flag);
    }
}
