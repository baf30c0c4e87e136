using System;
using Controller.DTOs;
using Xunit;

namespace Tests.Reports
{
    public class LedgerAndInterestTests
    {
        [Fact]
        public void AccountLedgerRunsFromOpeningBalance()
        {
            var rows = ScreenReportTests.Run(new RepOptionsDTO { CsrName = "CSR_AccLedger" },
                new[] { "I1", "Date1", "C3", "D1", "D2", "L1" },
                new object[] { 0, null, null, 0.0, 300.0, 0L },
                new object[] { 1, new DateTime(2026, 4, 5), "Sales", 1000.0, 0.0, 41L },
                new object[] { 1, new DateTime(2026, 4, 9), "Bank", 0.0, 950.0, 42L });
            Assert.Equal("Opening Balance", rows[0].RepFields[3]);
            Assert.Equal(300.0, rows[0].RepFields[5]);
            Assert.Equal("300.00 Cr", rows[0].RepFields[6]);
            Assert.Equal("700.00 Dr", rows[1].RepFields[6]);
            Assert.Equal("250.00 Cr", rows[2].RepFields[6]);
            Assert.Equal(42L, rows[2].OnEnterInfo.VchCode);
        }

        [Fact]
        public void AgeingPutsEachBillInItsSlab()
        {
            var opt = new RepOptionsDTO { CsrName = "CSR_Ageing", RepDate = new DateTime(2026, 6, 30) };
            var rows = ScreenReportTests.Run(opt, new[] { "C1", "Date1", "D1" },
                new object[] { "A", new DateTime(2026, 6, 20), 100.0 },
                new object[] { "A", new DateTime(2026, 5, 16), 200.0 },
                new object[] { "B", new DateTime(2025, 12, 1), 300.0 });
            // default slabs 0-30, 31-60, 61-90, 91-120, 121-150, above 150 in columns 4..9
            Assert.Equal(100.0, rows[0].RepFields[4]);
            Assert.Equal(45L, rows[1].RepFields[3]);
            Assert.Equal(200.0, rows[1].RepFields[5]);
            Assert.Equal(0.0, rows[1].RepFields[4]);
            Assert.Equal(300.0, rows[2].RepFields[9]);
        }

        [Fact]
        public void CashBookCarriesBalanceBroughtForward()
        {
            var rows = ScreenReportTests.Run(new RepOptionsDTO { CsrName = "CSR_CashBankBook" },
                new[] { "I1", "C1", "D1", "D2" },
                new object[] { 0, null, 500.0, 0.0 },
                new object[] { 1, "Sales", 200.0, 0.0 },
                new object[] { 1, "Rent", 0.0, 800.0 });
            Assert.Equal("Balance B/F", rows[0].RepFields[1]);
            Assert.Equal(700.0, rows[1].RepFields[5]);
            Assert.Equal(-100.0, rows[2].RepFields[5]);
        }

        [Fact]
        public void BillInterestCountsDaysAfterGrace()
        {
            var opt = new RepOptionsDTO { CsrName = "CSR_IntBills", RepDate = new DateTime(2026, 6, 30), GraceDays = 10, DaysInYear = 360 };
            var rows = ScreenReportTests.Run(opt, new[] { "C1", "Date1", "Date2", "D1", "D2", "D3" },
                new object[] { "B1", new DateTime(2026, 4, 1), new DateTime(2026, 5, 1), 36000.0, 18.0, 12.0 },
                new object[] { "B2", new DateTime(2026, 6, 1), null, 1000.0, 0.0, 12.0 },
                new object[] { "B3", new DateTime(2026, 6, 25), null, 1000.0, 18.0, 0.0 });
            Assert.Equal(50L, rows[0].RepFields[5]);
            Assert.Equal(900.0, rows[0].RepFields[7]);
            Assert.Equal(12.0, rows[1].RepFields[6]);         // no rate on the bill: the party's
            Assert.Equal(19L, rows[1].RepFields[5]);
            Assert.Equal(0L, rows[2].RepFields[5]);            // still within grace
            Assert.Equal(0.0, rows[2].RepFields[7]);
        }
    }
}
