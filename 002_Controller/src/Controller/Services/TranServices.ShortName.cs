using Controller.Helpers;

namespace Controller.Services
{
    public partial class TranServices
    {
        /// <summary>Short name of a voucher type as the voucher lists show it (the type's standard name).</summary>
        public string VchType2ShortName(int vchType) => MasterHelper.VchType2ShortName(vchType);
    }
}
