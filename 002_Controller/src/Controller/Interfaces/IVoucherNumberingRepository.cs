/*
 * A contract for voucher numbering per series. It loads and modifies numbering settings, reads the
 * last automatic number, and renumbers or clears voucher numbers. It also checks user tagging and
 * whether any voucher exists for a series.
 */
using System;
using Controller.DTOs;

namespace Controller.Interfaces
{
    public interface IVoucherNumberingRepository
    {
        bool modify(VoucherNumberingDTO dto, ref string errMess);
        VoucherNumberingDTO load(int seriesCode);
        VoucherNumberingDTO getVchNumInfoData(int vchSeriesCode);
        long getVchSeriesStampFromCode(int vchSeriesCode);
        long getLastAutoVchNo(int vchSeriesCode, int setNumber, DateTime vchDate);
        /// <summary>
        /// The format is given entirely by the parameters: prefix, digit count, suffix and
        /// date-wise mode. The date range and minVchCode limit which vouchers are renumbered.
        /// </summary>
        bool renumVchNos(int vchSeriesCode, DateTime minDate, DateTime maxDate, long minVchCode, int vchType,
            string vchNoType, string prefix, bool isDatewise, int noOfDigits, string suffix, 
            bool isFilter, int groupPos, int branch, string masterNameSalesman, bool isVchwise);
        bool CheckCSUserTagging(long vchCode, ref string errMess, bool showMessage, int userId);
        bool CheckCSUserTagging4SameSeries(long vchSeriesCode);
        int GetVchNumberingType(long vchSeriesCode);
        /// <summary>
        /// Follows the Try pattern: the bool result says whether noOfDigits and setNo hold real
        /// values.
        /// </summary>
        bool TryGetVchNumberingConfig(long vchSeriesCode, out int noOfDigits, out int setNo);
        string GetSuperUserName();
        void renumVchNosBusy(int vchSeriesCode); 
        void clearVchNos(int vchSeriesCode);
        bool checkIfAnyVchExistForSeries(int aeVchSeriesType);
    }
}
