using System;
using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>
    /// Voucher existence, change stamp and previous/next voucher in a series, as the voucher screens use them
    /// (the screens keep the stamp read at load and compare it before saving).
    /// </summary>
    public partial class InvoiceService
    {
        public bool vchCodeExist(long vchCode) => Repo.vchCodeExist(vchCode);

        public int getVchStamp(long vchCode) => Repo.getVchStamp(vchCode);

        /// <summary>Code of the voucher before this one in the series (by date, then number); null when none.</summary>
        public long? getPrevVch(long vchCode, long seriesCode, DateTime vchDate, string vchNo) => Repo.getPrevVch(vchCode, seriesCode, vchDate, vchNo);

        /// <summary>Code of the voucher after this one in the series (by date, then number); null when none.</summary>
        public long? getNextVch(long vchCode, long seriesCode, DateTime vchDate, string vchNo) => Repo.getNextVch(vchCode, seriesCode, vchDate, vchNo);

        /// <summary>
        /// Whether an RCM liability voucher already exists on the date; its number and voucher type come back
        /// through the ref arguments (left as they were when there is none).
        /// </summary>
        public bool checkIfRCMLiabilityVchExistOnGivenDate(DateTime date, ref string vchNo, ref int vchType)
        {
            if (!Repo.checkIfRCMLiabilityVchExistOnGivenDate(date, out string foundNo, out int foundType))
                return false;
            vchNo = foundNo;
            vchType = foundType;
            return true;
        }
    }
}
