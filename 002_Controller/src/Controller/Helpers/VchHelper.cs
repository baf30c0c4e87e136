using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Helpers
{
    /// <summary>
    /// Voucher lookups shared by the voucher screens.
    /// </summary>
    public static partial class VchHelper
    {
        /// <summary>
        /// Standard name of a voucher type ("" when the type has none).
        /// </summary>
        public static string getVchNameFromVchType(int vchType)
        {
            return CommonFnc.vchType2FullName(vchType);
        }

        /// <summary>
        /// Numbering settings of a voucher series, from the registered numbering repository.
        /// </summary>
        public static VoucherNumberingDTO getVchNumInfoData(int vchSeriesCode)
        {
            return ServiceRegistry.Resolve<IVoucherNumberingRepository>().getVchNumInfoData(vchSeriesCode);
        }

        /// <summary>
        /// Has the accounting engine create a voucher series of this name for a voucher type; the series' code
        /// (the existing one when the type already has it).
        /// </summary>
        public static long SaveVchSeriesForMultiSeriesCreation(string seriesName, int vchType)
        {
            return System.Convert.ToInt64(Controller.BusyObjects.BusyObj.fi1.SaveVchSeriesForMultiSeriesCreation(seriesName, vchType));
        }
    }
}
