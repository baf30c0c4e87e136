using Controller.Helpers;

namespace Controller.Services
{
    public partial class TranServices
    {
        /// <summary>Full name of a voucher type ("" when the type has none).</summary>
        public string VchType2FullName(int vchType) => CommonFnc.vchType2FullName(vchType);
    }
}
