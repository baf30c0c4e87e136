using System;
using System.Collections.Generic;
using System.Data;
using Controller.Interfaces.Reports;
using Controller.Reports;
using Xunit;

namespace Tests.Reports
{
    public class ReportsServiceTests
    {
        private class LedgerRows : IReportsRepository
        {
            public List<int> AskedNarrations;
            public DataTable GetLedgerData(DateTime fromDate, DateTime toDate)
            {
                var t = new DataTable();
                t.Columns.Add("VchCode", typeof(int));
                t.Columns.Add("Date", typeof(DateTime));
                t.Columns.Add("Debit", typeof(double));
                t.Columns.Add("Credit", typeof(double));
                t.Rows.Add(5, fromDate, 100.0, 0.0);
                t.Rows.Add(6, fromDate, 0.0, 250.25);
                t.Rows.Add(5, toDate, 20.0, DBNull.Value);
                return t;
            }
            public List<LedgerItemDetailDTO> GetItemDetailsForVouchers(List<int> vouchCodes) { return new List<LedgerItemDetailDTO>(); }
            public List<LedgerBillRefDTO> GetBillRefsForVouchers(List<int> vouchCodes) { return new List<LedgerBillRefDTO>(); }
            public List<LedgerNarrationDTO> GetNarrationForVouchers(List<int> vouchCodes)
            {
                AskedNarrations = vouchCodes;
                return new List<LedgerNarrationDTO> { new LedgerNarrationDTO { VchCode = 6, ShortNarration = "rent" } };
            }
        }

        [Fact]
        public void LedgerReportAddsRunningBalanceAndNarration()
        {
            var repo = new LedgerRows();
            DataTable dt = new ReportsService(repo).GetLedgerReport(new DateTime(2026, 4, 1), new DateTime(2026, 4, 30));

            Assert.Equal(new List<int> { 5, 6 }, repo.AskedNarrations);
            Assert.Equal(100.0, dt.Rows[0]["Balance"]);
            Assert.Equal(-150.25, dt.Rows[1]["Balance"]);
            Assert.Equal(-130.25, dt.Rows[2]["Balance"]);
            Assert.Equal("rent", dt.Rows[1]["Narration"]);
            Assert.Equal(DBNull.Value, dt.Rows[0]["Narration"]);
        }

        [Fact]
        public void CancelledLedgerKeepsRowsDoneSoFar()
        {
            int polls = 0;
            DataTable dt = new ReportsService(new LedgerRows(), () => ++polls > 2).GetLedgerReport(DateTime.Today, DateTime.Today);
            Assert.Equal(2, dt.Rows.Count);
        }

        [Fact]
        public void LedgerWithoutRepositoryFails()
        {
            Assert.Throws<InvalidOperationException>(() => new ReportsService(null).GetLedgerReport(DateTime.Today, DateTime.Today));
        }
    }
}
