namespace Controller.Services
{
    public partial class BDEPService
    {
        /// <summary>
        /// The series code of the last voucher of the type (cash and credit bills), which the mobile app
        /// configuration offers as the series for that type; 0 when the type has no voucher yet.
        /// </summary>
        public int GetLastVchSeriesForCallVchTypes(int vchType)
            => new VchSeriesConfigService().getLastVch(vchType, true, true)?.tmpVchSeriesCode ?? 0;
    }
}
