namespace Controller.Services
{
    public partial class VoucherNumberingService
    {
        /// <summary>
        /// True when the series is tagged to a mobile app (cloud sync) user, i.e. vouchers of the
        /// series are held for a mobile user; the voucher screens then keep the series fixed.
        /// </summary>
        public bool CheckCSUserTagging(long vchSeriesCode, ref string userName, bool showMessage)
            => vchSeriesCode > 0 && voucherNumberingRepository.CheckCSUserTagging4SameSeries(vchSeriesCode);
    }
}
