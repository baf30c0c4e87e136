using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Reports;
using Controller.Reports.ReportClass;
using Xunit;

namespace Tests.Reports
{
    public class ScreenReportTests
    {
        /// <summary>
        /// Runs a report as the program does: the class named by the options' CsrName, init,
        /// generateReport, then one getSRRepData per recordset row.
        /// </summary>
        internal static List<SRRepDataDTO> Run(RepOptionsDTO opt, string[] cols, params object[][] rows)
        {
            var data = new object[cols.Length, rows.Length];
            var idx = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int c = 0; c < cols.Length; c++)
            {
                idx[cols[c]] = c;
                for (int r = 0; r < rows.Length; r++) data[c, r] = rows[r][c] ?? DBNull.Value;
            }
            IScreenReport rep = ScreenReportFactory.Create(opt.CsrName);
            Assert.NotNull(rep);
            rep.init(opt);
            Assert.True(rep.generateReport());
            Assert.Equal(rep.getFieldsInfo().Count, rep.getColumns().Count);
            var reader = new DaoRowReader(data, idx);
            var result = new List<SRRepDataDTO>();
            for (; !reader.EOF; reader.MoveNext())
            {
                SRRepDataDTO row = rep.getSRRepData(reader);
                Assert.Equal(rep.FieldsInfo.Count, row.RepFields.Count);
                result.Add(row);
            }
            return result;
        }

        [Fact]
        public void LedgerRunsBalanceAcrossEntries()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_CCLedger" },
                new[] { "Date1", "C2", "C3", "D1", "D2", "L1" },
                new object[] { new DateTime(2026, 4, 1), "1", "Cash", 1000.0, 0.0, 11L },
                new object[] { new DateTime(2026, 4, 2), "2", "Bank", 0.0, 1500.5, 12L });

            Assert.Equal("1000.00 Dr", rows[0].RepFields[6]);
            Assert.Equal("500.50 Cr", rows[1].RepFields[6]);
            Assert.Equal(1500.5, rows[1].RepFields[5]);
            Assert.Equal(12L, rows[1].OnEnterInfo.VchCode);
        }

        [Fact]
        public void StockLedgerClosesOpeningPlusReceiptsLessIssues()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_ItemLedger", MasterName1 = "Widget" },
                new[] { "I1", "Date1", "C3", "D1", "D2", "D3", "D4" },
                new object[] { 0, null, null, 10.0, 100.0, 0.0, 0.0 },
                new object[] { 1, new DateTime(2026, 4, 3), "Purchase", 5.0, 60.0, 0.0, 0.0 },
                new object[] { 1, new DateTime(2026, 4, 4), "Sale", 0.0, 0.0, 12.0, 130.0 });

            Assert.Equal("Opening", rows[0].RepFields[3]);
            Assert.Equal(10.0, rows[0].RepFields[8]);
            Assert.Equal(0.0, rows[0].RepFields[4]);            // the opening is not a receipt
            Assert.Equal(15.0, rows[1].RepFields[8]);
            Assert.Equal(160.0, rows[1].RepFields[9]);
            Assert.Equal(3.0, rows[2].RepFields[8]);
            Assert.Equal(30.0, rows[2].RepFields[9]);
        }

        [Fact]
        public void Gstr1NamesSectionsAndSumsTax()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_GSTR1" },
                new[] { "I1", "I2", "C1", "L1", "D1", "D2", "D3", "D4", "D5" },
                new object[] { 0, 1, "", 3L, 1000.0, 0.0, 90.0, 90.0, 0.0 },
                new object[] { 0, 2, "27AAAAA0000A1Z5", 1L, 200.0, 0.0, 18.0, 18.0, 1.25 },
                new object[] { 99, 1, "Other", 0L, 0.0, 0.0, 0.0, 0.0, 0.0 });

            Assert.Equal("B2B Invoices", rows[0].RepFields[0]);
            Assert.Equal(180.0, rows[0].RepFields[7]);
            Assert.Equal(SpecialEffectsConstants.SPECIAL_EFFECTS_HEADING, rows[0].SpecialEffects);
            Assert.Equal("27AAAAA0000A1Z5", rows[1].RepFields[0]);
            Assert.Equal(37.25, rows[1].RepFields[7]);
            Assert.Equal(SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS, rows[1].SpecialEffects);
            Assert.Equal("Other", rows[2].RepFields[0]);     // index outside the sections keeps its text
        }

        [Fact]
        public void PdcSplitsAmountByTypeAndFollowsInstrumentOption()
        {
            string[] cols = { "Date1", "I1", "C2", "C3", "D1", "C4", "C5", "C6", "C7", "C8", "L1" };
            object[] issued = { new DateTime(2026, 5, 1), 1, "P/1", "Supplier", 250.0, "Cheque", "000123", "short", "n1", "n2", 7L };
            object[] received = { new DateTime(2026, 5, 2), 2, "R/1", "Customer", 400.0, "DD", "9", "s", "a", "b", 8L };

            var plain = Run(new RepOptionsDTO { CsrName = "CSR_PDCDet" }, cols, issued, received);
            Assert.Equal(250.0, plain[0].RepFields[4]);
            Assert.Equal(0.0, plain[0].RepFields[5]);
            Assert.Equal("Rcpt", plain[1].RepFields[1]);
            Assert.Equal(400.0, plain[1].RepFields[5]);
            Assert.Equal("short", plain[0].RepFields[6]);
            Assert.Equal(9, plain[0].RepFields.Count);
            Assert.Equal(8L, plain[1].OnEnterInfo.VchCode);

            var inst = Run(new RepOptionsDTO { CsrName = "CSR_PDCDet", PrintInstDet = true }, cols, issued);
            Assert.Equal("Cheque", inst[0].RepFields[6]);
            Assert.Equal("000123", inst[0].RepFields[7]);
            Assert.Equal("n2", inst[0].RepFields[9]);
        }

        [Fact]
        public void ImsShowsActionTextAndRoundedAmounts()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_IMS" },
                new[] { "C1", "C2", "C3", "Date1", "D1", "D2", "C4", "C5" },
                new object[] { "Sup", "GSTIN", "INV1", new DateTime(2026, 6, 1), 100.456, 18.004, "r", "" });

            Assert.Equal("Rejected", rows[0].RepFields[6]);
            Assert.Equal(100.46, rows[0].RepFields[4]);
            Assert.Equal("Pending", CSR_IMS.GetIMStatusVal2Str("P"));
            Assert.Equal("X", CSR_IMS.GetIMStatusVal2Str("X"));
        }

        [Fact]
        public void ProfitAndLossShowsBothSidesAndMarksNettLines()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_ProfitLoss" },
                new[] { "C1", "D1", "C2", "D2" },
                new object[] { "Purchase", 800.0, "Sales", 1000.0 },
                new object[] { "Nett Profit", 200.0, null, null },
                new object[] { "", null, "Nett Loss", 50.0 });

            Assert.Equal(new List<object> { "Purchase", 800.0, "Sales", 1000.0 }, rows[0].RepFields);
            Assert.Null(rows[1].RepFields[3]);
            Assert.Equal(SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS, rows[1].SpecialEffects);
            Assert.Equal(SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS, rows[2].SpecialEffects);
            Assert.Equal(0, rows[0].SpecialEffects);
        }

        [Fact]
        public void StockSummaryClosesQuantityFromMovements()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_ItemSumVertical" },
                new[] { "C1", "C2", "D1", "D2", "D3", "D4", "D5" },
                new object[] { "Bolt", "Hardware", 100.0, 500.0, 40.0, 125.5, 72.25 });
            Assert.Equal(14.5, rows[0].RepFields[6]);
            Assert.Equal(72.25, rows[0].RepFields[7]);
        }

        [Fact]
        public void AccountSummaryClosesOpeningPlusDebitsLessCredits()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_AccSumVertical" },
                new[] { "C1", "D1", "D2", "D3" },
                new object[] { "Party A", -200.0, 50.0, 0.0 },
                new object[] { "Party B", 0.0, 300.0, 100.0 });
            Assert.Equal("200.00 Cr", rows[0].RepFields[1]);
            Assert.Equal("150.00 Cr", rows[0].RepFields[4]);
            Assert.Equal("200.00 Dr", rows[1].RepFields[4]);
        }

        [Fact]
        public void Gstr2PartySummaryTellsMatchFromMismatch()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_GSTR2_PartyWiseSum" },
                new[] { "C1", "C2", "D1", "D2", "D3", "D4" },
                new object[] { "A", "G1", 1000.0, 180.0, 1000.0, 180.4 },
                new object[] { "B", "G2", 1000.0, 180.0, 1000.0, 90.0 },
                new object[] { "C", "G3", 500.0, 90.0, 0.0, 0.0 },
                new object[] { "D", "G4", 0.0, 0.0, 10.0, 1.8 });
            Assert.Equal("Matched", rows[0].RepFields[7]);
            Assert.Equal(90.0, rows[1].RepFields[6]);
            Assert.Equal("Mismatch", rows[1].RepFields[7]);
            Assert.Equal("Not in GSTR-2", rows[2].RepFields[7]);
            Assert.Equal("Not in Books", rows[3].RepFields[7]);
        }

        [Fact]
        public void UnmovedItemsCountDaysFromLastMovementOrPeriodStart()
        {
            var opt = new RepOptionsDTO { CsrName = "CSR_ItemUnmovedSum", StartDate = new DateTime(2026, 4, 1), EndDate = new DateTime(2026, 6, 30) };
            var rows = Run(opt, new[] { "C1", "Date1", "D1" },
                new object[] { "Old", new DateTime(2026, 6, 20), 1.0 },
                new object[] { "Never", null, 2.0 },
                new object[] { "Before", new DateTime(2025, 12, 1), 3.0 });
            Assert.Equal(10L, rows[0].RepFields[3]);
            Assert.Equal(90L, rows[1].RepFields[3]);
            Assert.Equal(90L, rows[2].RepFields[3]);
        }

        [Fact]
        public void ItemGrossProfitWorksOutProfitAndPercent()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_ItemWiseGP" },
                new[] { "C1", "D1", "D2", "D3" },
                new object[] { "Pen", 10.0, 200.0, 150.0 },
                new object[] { "Free sample", 1.0, 0.0, 5.0 });
            Assert.Equal(50.0, rows[0].RepFields[4]);
            Assert.Equal(25.0, rows[0].RepFields[5]);
            Assert.Equal(-5.0, rows[1].RepFields[4]);
            Assert.Equal(0.0, rows[1].RepFields[5]);      // no sales: no percentage
        }

        [Fact]
        public void BillProfitComparesInvoiceWithCost()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_BillwiseProfit" },
                new[] { "C1", "D1", "D2", "L1" },
                new object[] { "S/7", 1180.0, 900.0, 77L });
            Assert.Equal(280.0, rows[0].RepFields[5]);
            Assert.Equal(23.73, rows[0].RepFields[6]);
            Assert.Equal(77L, rows[0].OnEnterInfo.VchCode);
        }

        [Fact]
        public void ReceiptIssueSplitsByQuantitySignWithRate()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_ItemRecIss" },
                new[] { "D1", "D2" },
                new object[] { 4.0, 100.0 },
                new object[] { -3.0, -75.0 },
                new object[] { 0.0, 12.0 });
            Assert.Equal(new object[] { 4.0, 0.0, 25.0, 100.0 }, rows[0].RepFields.GetRange(4, 4).ToArray());
            Assert.Equal(new object[] { 0.0, 3.0, 25.0, 75.0 }, rows[1].RepFields.GetRange(4, 4).ToArray());
            Assert.Equal(0.0, rows[2].RepFields[6]);      // value without quantity: no rate
        }

        [Fact]
        public void CriticalLevelsNameTheLevelCrossed()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_CriticalLevels" },
                new[] { "C1", "D1", "D2", "D3", "D4" },
                new object[] { "A", 4.0, 5.0, 10.0, 50.0 },
                new object[] { "B", 10.0, 5.0, 10.0, 50.0 },
                new object[] { "C", 51.0, 5.0, 10.0, 50.0 },
                new object[] { "D", 20.0, 5.0, 10.0, 50.0 },
                new object[] { "E", 0.0, 0.0, 0.0, 0.0 });
            Assert.Equal(new[] { "Below Minimum", "Re-order", "Above Maximum", "", "" },
                rows.ConvertAll(r => (string)r.RepFields[5]).ToArray());
        }

        [Fact]
        public void JournalRegisterShowsRunningDebitCreditDifference()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_JournalReg" },
                new[] { "C2", "D1", "D2" },
                new object[] { "Rent", 500.0, 0.0 },
                new object[] { "Cash", 0.0, 500.0 },
                new object[] { "Bank", 10.0, 0.0 });
            Assert.Equal(500.0, rows[0].RepFields[5]);
            Assert.Equal(0.0, rows[1].RepFields[5]);
            Assert.Equal(10.0, rows[2].RepFields[5]);
        }

        [Fact]
        public void CreditLimitVarianceFlagsExceededParties()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_CreditLimitVariance" },
                new[] { "C1", "D1", "D2" },
                new object[] { "A", 1000.0, 1200.0 },
                new object[] { "B", 1000.0, 300.0 },
                new object[] { "C", 0.0, 300.0 });
            Assert.Equal(-200.0, rows[0].RepFields[3]);
            Assert.Equal("Exceeded", rows[0].RepFields[4]);
            Assert.Equal("Within", rows[1].RepFields[4]);
            Assert.Equal("No Limit", rows[2].RepFields[4]);
        }

        [Fact]
        public void DailySummaryCarriesBalanceFromOpening()
        {
            var opt = new RepOptionsDTO { CsrName = "CSR_AccDailySum" };
            var rows = Run(opt, new[] { "I1", "Date1", "D1", "D2" },
                new object[] { 0, null, 0.0, 100.0 },
                new object[] { 1, new DateTime(2026, 4, 1), 250.0, 0.0 },
                new object[] { 1, new DateTime(2026, 4, 2), 0.0, 300.0 });
            Assert.Equal("100.00 Cr", rows[0].RepFields[3]);
            Assert.Equal("150.00 Dr", rows[1].RepFields[3]);
            Assert.Equal("150.00 Cr", rows[2].RepFields[3]);
            Assert.Equal(15, opt.tmpVchType);                 // no voucher type chosen: the default one
        }

        [Fact]
        public void DepreciationOnWrittenDownValue()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_Depreciation" },
                new[] { "C1", "D1", "D2", "D3", "D4" },
                new object[] { "Car", 100000.0, 20000.0, 10000.0, 15.0 },
                new object[] { "Sold", 5000.0, 0.0, 6000.0, 15.0 });
            Assert.Equal(16500.0, rows[0].RepFields[5]);
            Assert.Equal(93500.0, rows[0].RepFields[6]);
            Assert.Equal(0.0, rows[1].RepFields[5]);          // nothing left to depreciate
        }

        [Fact]
        public void AgeingSummaryHeadsSlabsAndTotalsParty()
        {
            IScreenReport rep = ScreenReportFactory.Create("CSR_AgeingSum");
            rep.init(new RepOptionsDTO());
            rep.generateReport();
            Assert.Equal("0-30 Days", rep.FieldsInfo[1].Heading);
            Assert.Equal("31-60 Days", rep.FieldsInfo[2].Heading);
            Assert.Equal("Above 150 Days", rep.FieldsInfo[6].Heading);

            var rows = Run(new RepOptionsDTO { CsrName = "CSR_AgeingSum" },
                new[] { "C1", "D1", "D2", "D6" },
                new object[] { "A", 10.0, 20.0, 5.5 });
            Assert.Equal(35.5, rows[0].RepFields[7]);
            Assert.Equal(5.5, rows[0].RepFields[6]);
        }

        [Fact]
        public void InterestOnProductsOfDailyBalance()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_IntProd", DaysInYear = 365 },
                new[] { "I1", "Date1", "D1", "D2", "D3" },
                new object[] { 0, new DateTime(2026, 4, 1), 10000.0, 0.0, 18.25 },
                new object[] { 1, new DateTime(2026, 4, 11), 0.0, 4000.0, 18.25 },
                new object[] { 1, new DateTime(2026, 4, 21), 0.0, 0.0, 18.25 });
            Assert.Equal(0L, rows[0].RepFields[4]);
            Assert.Equal(100000.0, rows[1].RepFields[5]);     // 10000 held for 10 days
            Assert.Equal(50.0, rows[1].RepFields[6]);
            Assert.Equal("6000.00 Dr", rows[1].RepFields[3]);
            Assert.Equal(60000.0, rows[2].RepFields[5]);
        }

        [Fact]
        public void BrokerageIsRateOnAmount()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_Brokerage" }, new[] { "D1", "D2" }, new object[] { 25000.0, 0.5 });
            Assert.Equal(125.0, rows[0].RepFields[6]);
        }

        [Fact]
        public void CashCreditSaleSharesOfTheDay()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_CashCreditSale" }, new[] { "D1", "D2" },
                new object[] { 300.0, 700.0 }, new object[] { 0.0, 0.0 });
            Assert.Equal(1000.0, rows[0].RepFields[3]);
            Assert.Equal(30.0, rows[0].RepFields[4]);
            Assert.Equal(0.0, rows[1].RepFields[4]);
        }

        [Fact]
        public void CostCentreTrialBalanceSplitsClosingSides()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_CCTrialBal" }, new[] { "C1", "D1", "D2", "D3" },
                new object[] { "Plant", 100.0, 50.0, 400.0 }, new object[] { "Office", 0.0, 75.0, 25.0 });
            Assert.Equal(new object[] { 0.0, 250.0 }, rows[0].RepFields.GetRange(4, 2).ToArray());
            Assert.Equal(new object[] { 50.0, 0.0 }, rows[1].RepFields.GetRange(4, 2).ToArray());
        }

        [Fact]
        public void Gstr1PartySummaryTotalsTaxAndFlagsBadGstin()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_GSTR1_PartyWiseSum" },
                new[] { "C1", "D1", "D2", "D3", "D4", "D5" },
                new object[] { "27AAAAA0000A1Z5", 1000.0, 0.0, 90.0, 90.0, 10.0 },
                new object[] { "AB123", 500.0, 90.0, 0.0, 0.0, 0.0 });
            Assert.Equal(190.0, rows[0].RepFields[8]);
            Assert.Equal("", rows[0].RepFields[9]);
            Assert.Equal("Invalid GSTIN", rows[1].RepFields[9]);
        }

        [Fact]
        public void BillsSummarySplitsPendingIntoNotDueAndOverdue()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_BillsRecPaySum" }, new[] { "C1", "D1", "D2" },
                new object[] { "A", 800.0, 200.0 }, new object[] { "B", 0.0, 0.0 });
            Assert.Equal(600.0, rows[0].RepFields[3]);
            Assert.Equal(25.0, rows[0].RepFields[5]);
            Assert.Equal(0.0, rows[1].RepFields[5]);
        }

        [Fact]
        public void PanAuditChecksPanFormat()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_PANAudit" }, new[] { "C1", "C2" },
                new object[] { "A", "abcde1234f" }, new object[] { "B", "ABCD1234F" }, new object[] { "C", "" });
            Assert.Equal(new[] { "Valid", "Invalid", "Not Given" }, rows.ConvertAll(r => (string)r.RepFields[2]).ToArray());
            Assert.Equal("ABCDE1234F", rows[0].RepFields[1]);
        }

        [Fact]
        public void MsmeDetailsCheckUdyamNumber()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_MSMEDet" }, new[] { "C1", "C2" },
                new object[] { "A", "UDYAM-MH-26-0012345" }, new object[] { "B", "UDYAM-MH-26-12" }, new object[] { "C", null });
            Assert.Equal(new[] { "", "Invalid Reg. No.", "Not Registered" }, rows.ConvertAll(r => (string)r.RepFields[4]).ToArray());
        }

        [Fact]
        public void InterestSummaryOnNetProducts()
        {
            var rows = Run(new RepOptionsDTO { CsrName = "CSR_IntProdSum" }, new[] { "C1", "D1", "D2", "D3" },
                new object[] { "A", 1000000.0, 270000.0, 10.0 }, new object[] { "B", 0.0, 365000.0, 10.0 });
            Assert.Equal(200.0, rows[0].RepFields[4]);
            Assert.Equal("Dr", rows[0].RepFields[5]);
            Assert.Equal(100.0, rows[1].RepFields[4]);
            Assert.Equal("Cr", rows[1].RepFields[5]);
        }

        [Fact]
        public void FactoryKnowsNoUnbuiltReport()
        {
            Assert.Null(ScreenReportFactory.Create("CSR_NoSuchReport"));
            Assert.Null(ScreenReportFactory.Create(null));
        }
    }
}
