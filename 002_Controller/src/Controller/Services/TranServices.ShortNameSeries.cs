using Controller.Helpers;

namespace Controller.Services
{
    public partial class TranServices
    {
        /// <summary>The voucher type's name as VchType2FullName gives it for a series (vchSeriesCode 0: none).</summary>
        public string VchType2ShortName(int vchType, long vchSeriesCode, bool flag) => CommonFnc.vchType2FullName(vchType, vchSeriesCode, flag);
    }
}
