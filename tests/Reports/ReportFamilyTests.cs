using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Controller.DTOs;
using Controller.Reports;
using Controller.Reports.ReportClass;
using Xunit;

namespace Tests.Reports
{
    /// <summary>
    /// One test per report family, through the factory as the report grid runs them; rows a
    /// report leaves out come back as null.
    /// </summary>
    public class ReportFamilyTests
    {
        internal static List<SRRepDataDTO> Rows(RepOptionsDTO opt, string[] cols, params object[][] rows)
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
            var result = new List<SRRepDataDTO>();
            for (var reader = new DaoRowReader(data, idx); !reader.EOF; reader.MoveNext())
            {
                SRRepDataDTO row = rep.getSRRepData(reader);
                if (row != null) Assert.Equal(rep.FieldsInfo.Count, row.RepFields.Count);
                result.Add(row);
            }
            return result;
        }

        [Fact]
        public void EveryReportLaysOutItsColumnsAndReadsItsLines()
        {
            var names = typeof(IScreenReport).Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IScreenReport).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => t.Name).ToList();
            Assert.True(names.Count >= 170);
            var failed = new List<string>();
            foreach (string name in names)
            {
                try
                {
                    var opt = new RepOptionsDTO { CsrName = name, StartDate = new DateTime(2026, 4, 1), EndDate = new DateTime(2027, 3, 31) };
                    IScreenReport rep = ScreenReportFactory.Create(name);
                    rep.init(opt);
                    rep.generateReport();
                    if (rep.getFieldsInfo().Count != rep.getColumns().Count) { failed.Add(name + ": columns"); continue; }
                    // an empty line, then a detail line (row kinds I1 and I2 set to 1)
                    var reader = new DaoRowReader(new object[2, 2] { { DBNull.Value, 1 }, { DBNull.Value, 1 } },
                        new Dictionary<string, int> { { "I1", 0 }, { "I2", 1 } });
                    for (; !reader.EOF; reader.MoveNext())
                    {
                        SRRepDataDTO row = rep.getSRRepData(reader);
                        if (row != null && row.RepFields.Count != rep.FieldsInfo.Count) { failed.Add(name + ": row width"); break; }
                    }
                }
                catch (Exception e)
                {
                    failed.Add(name + ": " + e.GetType().Name + " " + e.Message);
                }
            }
            Assert.Empty(failed);
        }

        [Fact]
        public void ScreenNamesReachTheClassesTheyMean()
        {
            Assert.IsType<CSR_Brokerage>(ScreenReportFactory.Create("CSR_Brockerage"));
            Assert.IsType<CSR_GST_RFD_S05B>(ScreenReportFactory.Create("CSR_GSTRefund_S05B"));
            Assert.IsType<CSR_GST_RFD_S01A>(ScreenReportFactory.Create("CSR_GSTR1A"));
            Assert.IsType<CSR_GSTR1>(ScreenReportFactory.Create("CSR_GST_R1_wefAug2020"));
        }

        [Fact]
        public void FifoOutstandingSettlesOldestBillsFirst()
        {
            // the screens name it CSR_BillsRecPay_FIFO; the class is CSR_BillsRecPayFIFO
            var opt = new RepOptionsDTO { CsrName = "CSR_BillsRecPay_FIFO", RepDate = new DateTime(2026, 6, 30) };
            var rows = Rows(opt, new[] { "C1", "C2", "Date1", "D1", "D2", "L1" },
                new object[] { "A", "B1", new DateTime(2026, 4, 1), 100.0, 150.0, 1L },
                new object[] { "A", "B2", new DateTime(2026, 5, 1), 200.0, 150.0, 2L },
                new object[] { "B", "B3", new DateTime(2026, 6, 20), 80.0, 0.0, 3L });
            Assert.Equal(0.0, rows[0].RepFields[6]);
            Assert.Equal(50.0, rows[1].RepFields[5]);            // what the first bill left of the receipts
            Assert.Equal(150.0, rows[1].RepFields[6]);
            Assert.Equal("", rows[1].RepFields[0]);
            Assert.Equal(80.0, rows[2].RepFields[7]);             // a new party starts its own total
            Assert.Equal(10L, rows[2].RepFields[3]);
        }

        [Fact]
        public void FifoAgeingPutsWhatIsLeftInItsSlab()
        {
            var opt = new RepOptionsDTO { CsrName = "CSR_AccAgeing_FIFO", RepDate = new DateTime(2026, 6, 30) };
            var rows = Rows(opt, new[] { "C1", "C2", "Date1", "D1", "D2" },
                new object[] { "A", "B1", new DateTime(2026, 1, 1), 300.0, 100.0 },
                new object[] { "A", "B2", new DateTime(2026, 6, 10), 50.0, 100.0 });
            Assert.Equal(200.0, rows[0].RepFields[4]);
            Assert.Equal(200.0, rows[0].RepFields[10]);          // 180 days: above the last slab
            Assert.Equal(50.0, rows[1].RepFields[5]);            // 20 days: first slab
        }

        [Fact]
        public void GstSummaryTotalsSectionsAndHidesDetailsUnlessAsked()
        {
            string[] cols = { "I1", "I2", "C1", "D1", "D2", "D3", "D4", "D5", "L1" };
            object[][] lines =
            {
                new object[] { 1, 0, "Outward supplies", 0.0, 0.0, 0.0, 0.0, 0.0, 0L },
                new object[] { 1, 1, "B2B", 1000.0, 0.0, 90.0, 90.0, 0.0, 3L },
                new object[] { 1, 1, "B2C", 500.0, 90.0, 0.0, 0.0, 5.0, 2L },
                new object[] { 1, 2, "Total", 0.0, 0.0, 0.0, 0.0, 0.0, 0L },
            };
            var detailed = Rows(new RepOptionsDTO { CsrName = "CSR_GSTSummary", FullDet = true }, cols, lines);
            Assert.Equal(180.0, detailed[1].RepFields[6]);
            Assert.Equal(1500.0, detailed[3].RepFields[1]);
            Assert.Equal(275.0, detailed[3].RepFields[6]);
            Assert.Equal(SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS, detailed[3].SpecialEffects);

            var brief = Rows(new RepOptionsDTO { CsrName = "CSR_GSTSummary" }, cols, lines);
            Assert.Null(brief[1]);
            Assert.Equal(1500.0, brief[3].RepFields[1]);         // hidden details still count
        }

        [Fact]
        public void GstRegisterKeepsChosenCategoriesAndFlaggedKinds()
        {
            string[] cols = { "Date1", "C1", "C2", "C3", "C4", "D1", "D2", "I1", "L1" };
            object[] plain = { new DateTime(2026, 4, 2), "1", "P", "G", "B2B", 100.0, 18.0, 0, 1L };
            object[] reverse = { new DateTime(2026, 4, 3), "2", "P", "G", "B2B", 100.0, 18.0, 16, 2L };
            object[] other = { new DateTime(2026, 4, 4), "3", "P", "G", "EXP", 100.0, 0.0, 0, 3L };

            var rows = Rows(new RepOptionsDTO { CsrName = "CSR_GST_Registers", GSTCategoryCol = new List<string> { "B2B" } }, cols, plain, reverse, other);
            Assert.NotNull(rows[0]);
            Assert.Null(rows[1]);
            Assert.Null(rows[2]);
            Assert.Equal(18.0, rows[0].RepFields[10]);

            rows = Rows(new RepOptionsDTO { CsrName = "CSR_GST_Registers", Bool5 = true }, cols, reverse, other);
            Assert.NotNull(rows[0]);
            Assert.NotNull(rows[1]);
        }

        [Fact]
        public void PartyGstinCheckFindsBadCheckDigitStateAndDuplicates()
        {
            var rows = Rows(new RepOptionsDTO { CsrName = "CSR_ValidatePartyTIN" }, new[] { "L1", "C1", "C2", "I1" },
                new object[] { 1L, "A", "27AAPFU0939F1ZV", 0 },
                new object[] { 2L, "B", "27AAPFU0939F1ZW", 0 },
                new object[] { 3L, "C", "99AAPFU0939F1ZV", 0 },
                new object[] { 4L, "D", "27aapfu0939f1zv", 0 },
                new object[] { 5L, "E", "", 1 });
            Assert.Equal("", rows[0].RepFields[3]);
            Assert.Equal("Check digit wrong", rows[1].RepFields[3]);
            Assert.Equal("Unknown state code", rows[2].RepFields[3]);
            Assert.Equal("Duplicate GSTIN", rows[3].RepFields[3]);
            Assert.Equal("", rows[4].RepFields[3]);
            Assert.Equal(5L, rows[4].RepFields[0]);
        }

        [Fact]
        public void PendingOrdersValueWhatIsLeftAndMarkLateLines()
        {
            var opt = new RepOptionsDTO { CsrName = "CSR_PenOrder", RepDate = new DateTime(2026, 6, 30), OtherInfoCol = new List<string> { "Size" } };
            var rows = Rows(opt, new[] { "Date1", "C1", "C2", "C3", "D1", "D2", "D3", "Date2", "C11", "L1" },
                new object[] { new DateTime(2026, 6, 1), "SO/1", "P", "Shirt", 10.0, 4.0, 50.0, new DateTime(2026, 6, 15), "XL", 7L },
                new object[] { new DateTime(2026, 6, 1), "SO/1", "P", "Cap", 5.0, 5.0, 20.0, null, "M", 7L },
                new object[] { new DateTime(2026, 6, 2), "SO/2", "P", "Belt", 2.0, 0.0, 30.0, new DateTime(2026, 7, 15), "L", 8L });
            Assert.Equal(6.0, rows[0].RepFields[6]);
            Assert.Equal(300.0, rows[0].RepFields[8]);
            Assert.Equal("XL", rows[0].RepFields[10]);
            Assert.Equal("PIC_RED_BULLET", rows[0].OnEnterInfo.Str1);
            Assert.Null(rows[1]);                                 // fully supplied
            Assert.Equal(0, rows[2].SpecialEffects);              // not yet due
        }

        [Fact]
        public void BankRecoStatementWorksBankBalanceFromBooks()
        {
            var rows = Rows(new RepOptionsDTO { CsrName = "CSR_BankRecoStatement" }, new[] { "I1", "C1", "D1" },
                new object[] { 0, "", 1000.0 },
                new object[] { 1, "Chq 11 to X", 300.0 },
                new object[] { 2, "Deposit", 500.0 });
            Assert.Equal("1300.00 Dr", rows[1].RepFields[4]);
            Assert.Equal("800.00 Dr", rows[2].RepFields[4]);
        }

        [Fact]
        public void MissingVoucherNumbersAreTheGapsInEachSeries()
        {
            var rows = Rows(new RepOptionsDTO { CsrName = "CSR_AuditMissingVchNo" }, new[] { "C1", "L1" },
                new object[] { "Sales", 1L }, new object[] { "Sales", 2L }, new object[] { "Sales", 6L }, new object[] { "Purc", 3L });
            Assert.Null(rows[1]);
            Assert.Equal(new List<object> { "Sales", 3L, 5L, 3L }, rows[2].RepFields);
            Assert.Equal(new List<object> { "Purc", 1L, 2L, 2L }, rows[3].RepFields);
        }

        [Fact]
        public void AdvanceTaxIsBackedOutAndSplitByPlaceOfSupply()
        {
            var rows = Rows(new RepOptionsDTO { CsrName = "CSR_GSTTaxOnAdvance" }, new[] { "Date1", "C1", "C2", "D1", "D2", "I1" },
                new object[] { new DateTime(2026, 4, 1), "R1", "P", 1180.0, 18.0, 0 },
                new object[] { new DateTime(2026, 4, 1), "R2", "Q", 1180.0, 18.0, 1 });
            Assert.Equal(1000.0, rows[0].RepFields[5]);
            Assert.Equal(90.0, rows[0].RepFields[7]);
            Assert.Equal(0.0, rows[0].RepFields[6]);
            Assert.Equal(180.0, rows[1].RepFields[6]);
        }

        [Fact]
        public void TdsAuditFlagsShortDeduction()
        {
            var rows = Rows(new RepOptionsDTO { CsrName = "CSR_TDSAudit" }, new[] { "C1", "C2", "C3", "D1", "D2", "D3" },
                new object[] { "A", "AAAPA1234A", "194C", 100000.0, 1000.0, 2.0 },
                new object[] { "B", "AAAPB1234B", "194J", 50000.0, 5000.0, 10.0 });
            Assert.Equal(1000.0, rows[0].RepFields[7]);
            Assert.Equal(0.0, rows[1].RepFields[7]);
        }

        [Fact]
        public void DayBookKeepsChosenKindsAndUser()
        {
            string[] cols = { "Date1", "C1", "C2", "C3", "D1", "D2", "C4", "I1", "L1" };
            object[] sale = { new DateTime(2026, 4, 1), "Sales", "1", "P", 100.0, 0.0, "anil", 4, 1L };
            object[] purc = { new DateTime(2026, 4, 1), "Purc", "2", "Q", 0.0, 50.0, "ravi", 2, 2L };
            var all = Rows(new RepOptionsDTO { CsrName = "CSR_CL_AccDayBook" }, cols, sale, purc);
            Assert.All(all, Assert.NotNull);
            var salesOnly = Rows(new RepOptionsDTO { CsrName = "CSR_CL_AccDayBook", Bool4 = true }, cols, sale, purc);
            Assert.Null(salesOnly[1]);
            var ravi = Rows(new RepOptionsDTO { CsrName = "CSR_CL_AccDayBook", UserName = "Ravi" }, cols, sale, purc);
            Assert.Null(ravi[0]);
            Assert.NotNull(ravi[1]);
        }

        [Fact]
        public void InvoiceRegisterShowsItemAndTaxLinesByOption()
        {
            string[] cols = { "I1", "Date1", "C1", "C2", "C3", "D1", "D2", "D3", "L1" };
            object[] vch = { 0, new DateTime(2026, 4, 1), "Sales", "1", "P", 0.0, 0.0, 118.0, 1L };
            object[] item = { 1, null, null, null, "Pen", 2.0, 50.0, 100.0, 1L };
            object[] tax = { 2, null, null, null, "IGST", 0.0, 0.0, 18.0, 1L };
            var plain = Rows(new RepOptionsDTO { CsrName = "CSR_InvRegister" }, cols, vch, item, tax);
            Assert.Null(plain[1]);
            Assert.Null(plain[2]);
            var full = Rows(new RepOptionsDTO { CsrName = "CSR_InvRegister", ItemDetails = true, TaxBifurcation = true }, cols, vch, item, tax);
            Assert.Null(full[1].RepFields[6]);                    // only the voucher adds up in Amount
            Assert.Equal(100.0, full[1].RepFields[7]);
            Assert.Null(full[2].RepFields[4]);
        }

        [Fact]
        public void EWayBillErrorsFillTheGridTableInColumnOrder()
        {
            DataTable dt = CSR_Ewb_Einv_ErrList.CreateErrorDataTable();
            CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(dt, new List<string[]> { new[] { "01-04-2026", "S/1", "Party", " Invalid GSTIN ", "2001" }, new[] { "02-04-2026", "S/2" } });
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("Invalid GSTIN", dt.Rows[0][3]);
            Assert.Equal("", dt.Rows[1][3]);
            var cols = CSR_Ewb_Einv_ErrList.GetReportColumns();
            Assert.Equal(dt.Columns.Count - 2, cols.Count); // + the hidden _Series and _VchCode
            Assert.Equal(dt.Columns[3].ColumnName, cols[3].SourceColumn);
        }
    }
}
