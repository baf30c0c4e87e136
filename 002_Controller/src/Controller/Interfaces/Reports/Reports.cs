/*
 * Ledger report contracts: the repository returns raw ledger rows for a date range and per-voucher
 * detail lists, and the service exposes the report table together with its column definitions.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Controller.Interfaces.Reports
{
    public interface IReportsRepository
    {
        System.Data.DataTable GetLedgerData(System.DateTime fromDate, System.DateTime toDate);

        /// <summary>
        /// Each of these takes a list of voucher codes, so details for a whole set of vouchers come
        /// back in one call.
        /// </summary>
        System.Collections.Generic.List<LedgerItemDetailDTO> GetItemDetailsForVouchers(System.Collections.Generic.List<int> vouchCodes);
        System.Collections.Generic.List<LedgerBillRefDTO> GetBillRefsForVouchers(System.Collections.Generic.List<int> vouchCodes);
        System.Collections.Generic.List<LedgerNarrationDTO> GetNarrationForVouchers(System.Collections.Generic.List<int> vouchCodes);
    }

    public interface IReportsService
    {
        System.Data.DataTable GetLedgerReport(System.DateTime fromDate, System.DateTime toDate);

        System.Collections.Generic.List<ReportColumn> GetLedgerColumns();
    }
}
