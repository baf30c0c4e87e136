using Controller.Helpers;

namespace Controller.Services
{
    public partial class TranServices
    {
        /// <summary>The voucher type of a name VchType2ShortName(vchType, series, true) gave (0 for any other text).</summary>
        public int ShortName2VchType(string name) => CommonFnc.fullName2VchType(name);
    }
}
