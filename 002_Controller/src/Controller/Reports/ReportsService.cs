/*
 * Serves report data from a reports repository. The default constructor takes the repository from
 * ServiceRegistry when one is registered and otherwise keeps null. GetLedgerReport turns a null
 * repository into an exception, and otherwise adds a running balance and short narrations to the
 * repository's ledger rows. GetLedgerColumns describes how those rows are shown. The last method
 * passes the options as XML to the engine object and returns its recordset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Controller.BusyObjects;
using Controller.DTOs;
using Controller.Interfaces.Reports;
using Controller.Registry;
using Controller.XMLMappers;

namespace Controller.Reports
{
    public class ReportsService : IReportsService
    {
        /// <summary>
        /// Optional; when null, the ledger run is never cancelled.
        /// </summary>
        private Func<bool> cancelCheck;
        private readonly IReportsRepository reportsRepository;

        /// <summary>
        /// Checking first avoids the exception that Resolve throws for an unregistered type.
        /// </summary>
        public ReportsService()
            : this(ServiceRegistry.IsRegistered<IReportsRepository>() ? ServiceRegistry.Resolve<IReportsRepository>() : null)
        {
        }

        public ReportsService(IReportsRepository reportsRepository, Func<bool> cancelCheck = null)
        {
            this.reportsRepository = reportsRepository;
            this.cancelCheck = cancelCheck;
        }

        /// <summary>
        /// The ledger rows of the period (columns VchCode, Date, VchType, VchNo, Account, Debit,
        /// Credit from the repository) with a running Balance (debit positive) and the voucher's
        /// short narration added. A cancelled run returns the rows done so far.
        /// </summary>
        public DataTable GetLedgerReport(DateTime fromDate, DateTime toDate)
        {
            // A service built without a repository fails only when this method is called.
            if (reportsRepository == null)
                throw new InvalidOperationException("No IReportsRepository is registered.");
            DataTable dt = reportsRepository.GetLedgerData(fromDate, toDate);
            // Columns are added only when the repository did not already supply them.
            if (!dt.Columns.Contains("Balance")) dt.Columns.Add("Balance", typeof(double));
            if (!dt.Columns.Contains("Narration")) dt.Columns.Add("Narration", typeof(string));

            // Distinct non-zero voucher codes, in the order first seen, gathered for one narration
            // lookup.
            List<int> vchCodes = new List<int>();
            foreach (DataRow r in dt.Rows)
            {
                int code = r["VchCode"] is DBNull ? 0 : Convert.ToInt32(r["VchCode"]);
                if (code != 0 && !vchCodes.Contains(code)) vchCodes.Add(code);
            }
            Dictionary<int, string> narrations = new Dictionary<int, string>();
            // No query runs when there are no codes; a code returned twice keeps its last
            // narration.
            if (vchCodes.Count > 0)
                foreach (LedgerNarrationDTO n in reportsRepository.GetNarrationForVouchers(vchCodes))
                    narrations[n.VchCode] = n.ShortNarration;

            double balance = 0;
            int done = 0;
            foreach (DataRow r in dt.Rows)
            {
                // Checked before each row; on cancel, rows from this one to the end are removed,
                // so the table keeps only rows that have a balance.
                if (cancelCheck != null && cancelCheck())
                {
                    // Removes from the back so indexes stay valid; with 10 rows and done = 3,
                    // indexes 9 down to 3 go, leaving 3 rows.
                    for (int i = dt.Rows.Count - 1; i >= done; i--) dt.Rows.RemoveAt(i);
                    break;
                }
                // DBNull counts as 0 on either side; a debit of 100 and then a credit of 30 give
                // balances of 100 and 70.
                balance += (r["Debit"] is DBNull ? 0 : Convert.ToDouble(r["Debit"]))
                         - (r["Credit"] is DBNull ? 0 : Convert.ToDouble(r["Credit"]));
                // Only the stored value is rounded; the running sum keeps full precision.
                r["Balance"] = Math.Round(balance, 2);
                int code = r["VchCode"] is DBNull ? 0 : Convert.ToInt32(r["VchCode"]);
                string narr;
                // Rows whose voucher has no narration keep whatever the column already held.
                if (narrations.TryGetValue(code, out narr)) r["Narration"] = narr;
                done++;
            }
            return dt;
        }

        public List<ReportColumn> GetLedgerColumns()
        {
            // Keys match the table's column names; only Debit and Credit are totalled, and Balance
            // and Narration are not sortable.
            return new List<ReportColumn>
            {
                new ReportColumn { Key = "Date", Header = "Date", Width = 90, Format = "dd-MM-yyyy", Alignment = ColumnAlignment.Left, DataType = ReportColumnDataType.Date, IsVisible = true, IsSortable = true },
                new ReportColumn { Key = "VchType", Header = "Type", Width = 80, Alignment = ColumnAlignment.Left, DataType = ReportColumnDataType.Text, IsVisible = true, IsSortable = true },
                new ReportColumn { Key = "VchNo", Header = "Vch/Bill No", Width = 90, Alignment = ColumnAlignment.Left, DataType = ReportColumnDataType.Text, IsVisible = true, IsSortable = true },
                new ReportColumn { Key = "Account", Header = "Account", Width = 200, Alignment = ColumnAlignment.Left, DataType = ReportColumnDataType.Text, IsVisible = true, IsSortable = true },
                new ReportColumn { Key = "Debit", Header = "Debit", Width = 100, Format = "0.00", Alignment = ColumnAlignment.Right, DataType = ReportColumnDataType.Double, IsVisible = true, IsSortable = true, IsTotal = true },
                new ReportColumn { Key = "Credit", Header = "Credit", Width = 100, Format = "0.00", Alignment = ColumnAlignment.Right, DataType = ReportColumnDataType.Double, IsVisible = true, IsSortable = true, IsTotal = true },
                new ReportColumn { Key = "Balance", Header = "Balance", Width = 110, Format = "0.00", Alignment = ColumnAlignment.Right, DataType = ReportColumnDataType.Balance, IsVisible = true },
                new ReportColumn { Key = "Narration", Header = "Narration", Width = 220, Alignment = ColumnAlignment.Left, DataType = ReportColumnDataType.Text, IsVisible = true },
            };
        }

        /// <summary>
        /// Runs a screen report in the accounting engine (project and class named by the options,
        /// the options passed as XML) and returns the engine's recordset, or null when the engine
        /// gives none.
        /// </summary>
        public object getRecordsetFromBusyScreenReport(RepOptionsDTO repOpt)
        {
            string xml = DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
            // The call is bound at run time, so an engine object without this method throws only
            // here.
            dynamic engine = BusyObj.fi1;
            if (engine == null) return null;
            return engine.GetScreenReportRecordset4SyteRia(repOpt.ProjectName, repOpt.CsrName, xml);
        }
    }
}
