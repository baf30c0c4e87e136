using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Reports;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Initializer;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels.Reports;
using Tests.Infrastructure;
using Xunit;
using static Tests.Vouchers.VoucherTestData;

namespace Tests.Reports
{
    /// <summary>
    /// The options a report screen keeps, the e-way bill / e-invoice voucher selection and the TDS help on a
    /// payment, through the calls their screens make, on the repositories InfrastructureInitializer registers
    /// over the test data layer.
    /// </summary>
    [Collection("ContextFactory")]
    public class ReportOptionsAndTdsTests
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private static readonly List<int> ledgerOptions = new List<int> { RepOptions.OPT_START_DATE, RepOptions.OPT_END_DATE };

        private static InMemoryMasterDbContext company()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 116, MasterType = MasterConstants.AGRP_MAST, Name = "Sundry Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 117, MasterType = MasterConstants.AGRP_MAST, Name = "Sundry Creditors" });
            db.Master1Set.Add(new Master1Entity { Code = 125, MasterType = MasterConstants.AGRP_MAST, Name = "Expenses (Indirect)" });
            InfrastructureInitializer.RegisterRepositories(db);
            return db;
        }

        [Fact]
        public void ReportOptions_ConfirmedOnOk_AreReadBackWhenTheReportOpensAgain()
        {
            company();
            DateTime fyStart = CommonFnc.getFinancialYearStartDate();
            // As RepOptionsViewModel.SaveCurrentOptions saves them once the dialog's OK has copied the controls.
            var confirmed = new RepOptionsDTO
            {
                RepID = RepIDs.RID_ACC_REGISTER, tmpVchType = VoucherConstants.SALE, StartDate = fyStart.AddMonths(1), EndDate = fyStart.AddMonths(2),
                Bool1 = true, MasterName1 = "Ravi Traders", AccRange = 4, AccRangeSelectedCol = new List<long> { 5, 6 }
            };
            OtherServices.saveRepOptionValues(confirmed, RepIDs.RID_ACC_REGISTER, 1, ledgerOptions, "Wide");

            // As showFormScrRep loads them for the purchase register, which shares the report id.
            var opened = new RepOptionsDTO { RepID = RepIDs.RID_ACC_REGISTER, tmpVchType = VoucherConstants.PURCHASE };
            OtherServices.getRepOptValues(opened, RepIDs.RID_ACC_REGISTER, 1, ledgerOptions, out string formatName);
            Assert.Equal((true, "Ravi Traders", 4, "Wide"), (opened.Bool1, opened.MasterName1, opened.AccRange, formatName));
            Assert.Equal(new long[] { 5, 6 }, opened.AccRangeSelectedCol);
            Assert.Equal((fyStart.AddMonths(1), fyStart.AddMonths(2)), (opened.StartDate, opened.EndDate));
            Assert.Equal(VoucherConstants.PURCHASE, opened.tmpVchType);   // the register's own voucher type stays

            // A report never confirmed opens on the financial year's first day, with nothing else filled in.
            var other = new RepOptionsDTO();
            OtherServices.getRepOptValues(other, RepIDs.RID_BAL_SHEET, 1, ledgerOptions, out formatName);
            Assert.Equal((fyStart, false, null, ""), (other.StartDate, other.Bool1, other.MasterName1, formatName));
        }

        /// <summary>Opens the menu's report as the program does: the launcher hands it to the options screen's view model.</summary>
        private static RepOptionsViewModel openOptions(string menuCode, Action<RepOptionsDTO> configure = null)
        {
            RepOptionsViewModel vm = null;
            ReportLauncher.Presenter = (o, ids, show) => { vm = new RepOptionsViewModel(); vm.showFormScrRep(ids, o, o.RepID); return true; };
            try { Assert.True(ReportLauncher.LaunchByMenuCode(menuCode, "", configure)); }
            finally { ReportLauncher.Presenter = null; }
            return vm;
        }

        [Fact]
        public void ReportOptionsScreen_OffersThePeriod_AndRunsWithThePeriodTypedLastTime()
        {
            company();
            foreach (string menu in new[] { "M09-02-02", "M09-01-03", "M09-07-01" })   // ledger, trial balance, stock status
                Assert.Subset(new HashSet<int>(openOptions(menu).OptionControls.Select(c => c.OptionId)), new HashSet<int> { 1, 2 });
            Assert.Contains(openOptions("M09-02-02").OptionControls, c => c.OptionId == RepOptions.OPT_MASTER_NAME1);

            // The dialog's OK copies the typed dates into the options (copyData), saves them and runs the report on them.
            DateTime from = CommonFnc.getFinancialYearStartDate().AddMonths(2), to = from.AddMonths(1);
            RepOptionsViewModel typed = openOptions("M09-01-03");
            typed.RepOpt.StartDate = from;
            typed.RepOpt.EndDate = to;
            typed.SaveCurrentOptions();

            RepOptionsViewModel again = openOptions("M09-01-03");
            Assert.Equal((from, to), (again.RepOpt.StartDate, again.RepOpt.EndDate));
            Assert.Equal(new DateTime?[] { from, to }, again.OptionControls.Where(c => c.OptionId <= 2).Select(c => c.DateValue).ToArray());
        }

        [Fact]
        public void ReportPeriodPopup_PeriodPicked_IsRunAlthoughAnotherWasSaved()
        {
            company();
            // As openReconcileReport hands the months picked in its popup (fiscal months 1-based from April) to the launch.
            Action<RepOptionsDTO> months(int start, int end) => o =>
            {
                o.ReportDateMode = 1;
                o.StartMonth = start;
                o.EndMonth = end;
                o.StartDate = CommonFnc.GetMonthStartDate(start);
                o.EndDate = CommonFnc.GetMonthLastDate(end);
            };
            openOptions("M07-11-02", months(1, 1)).SaveCurrentOptions();   // an April run

            RepOptionsDTO run = openOptions("M07-11-02", months(2, 3)).RepOpt;
            Assert.Equal((2, 3, CommonFnc.GetMonthStartDate(2), CommonFnc.GetMonthLastDate(3)), (run.StartMonth, run.EndMonth, run.StartDate, run.EndDate));
        }

        [Fact]
        public void EWayBillSelection_ListsASavedSale_UntilItGetsItsEWayBill()
        {
            var db = company();
            db.Master1Set.Add(new Master1Entity { Code = 11, MasterType = MasterConstants.ACC_MAST, Name = "Ravi Traders", ParentGroupCode = 116 });
            db.Master1Set.Add(new Master1Entity { Code = 12, MasterType = MasterConstants.ACC_MAST, Name = "Sales" });
            db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = MasterConstants.ITEM_MAST, Name = "Pen" });
            db.Master1Set.Add(new Master1Entity { Code = 30, MasterType = MasterConstants.MC_MAST, Name = "Main Store" });
            db.Master1Set.Add(new Master1Entity { Code = 60, MasterType = MasterConstants.VCH_SERIES_GRP_MAST, Name = "North" });
            db.Master1Set.Add(new Master1Entity { Code = 50, MasterType = MasterConstants.SERIES_MAST, Name = "Main", Option1 = VoucherConstants.SALE, ParentGroupCode = 60 });
            var sale = new InvoiceDTO { VchType = VoucherConstants.SALE, VchSeriesName = "Main", VchNo = "S-1", Date = day, MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store" };
            sale.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 10, Price = 50, Amt = 500 });
            long code = save(sale);

            // As FrmSelectEWayBillVchsViewModel.LoadList asks: all types of the e-way bill list, the series group, no party filter.
            var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
            var row = repo.getEWayBillVchList(0, 60, day, day, true, 0, 0).Single();
            Assert.Equal((code, "S-1", "Ravi Traders", 500.0, "Main", 30), ((long)row.VchCode, row.VchNo, row.PartyName, row.Amount, row.VchSeries, row.MCCode));
            Assert.Single(repo.getEWayBillVchList(0, 0, day, day, true, 11, 1));   // the e-invoice list of the party
            Assert.Empty(repo.getEWayBillVchList(0, 61, day, day, true, 0, 0));

            ServiceRegistry.Resolve<IGSTRepository>().saveVchOtherInfo(code, "Fast Movers", "GR-9", day, 1, 120, "MH12AB1234", "Pune", "331000000001", "", day);
            Assert.Empty(repo.getEWayBillVchList(0, 0, day, day, true, 0, 0));
            Assert.Equal(("331000000001", "Fast Movers", "GR-9"), repo.getEWayBillVchList(0, 0, day, day, false, 0, 0).Select(v => (v.EWayBillNo, v.TransportName, v.GRRRNo)).Single());
            Assert.Single(repo.getEWayBillVchList(0, 0, day, day, true, 0, 1));   // still without its e-invoice
        }

        [Fact]
        public void TDSHelp_OnAPaymentToAContractor_ShowsTheEarlierPaymentsAndTheTaxOnThem()
        {
            var db = company();
            string err = "";
            var tdsMast = new TDSMastRepository(db);
            Assert.True(tdsMast.saveTDSCatMast(new TDSCatMastDTO
            {
                MasterType = MasterConstants.TDS_MAST, TDSCatName = "Payment to Contractors", TDSSecCode = "194C",
                TDSCategoryDetails = new List<TDSCatMastDTO.TDSCategoryDet> { new TDSCatMastDTO.TDSCategoryDet { TDSNormalRate = 2, ThresholdLimit = 30000 } }
            }, null, new DateTime(2025, 4, 1), ref err), err);
            var accounts = new AccountService();
            Assert.True(accounts.createAccount(new AccountDTO { Name = "Contract Charges", ParentGroup = "Expenses (Indirect)", TDSApplicable = true, TDSCatName = "Payment to Contractors" }, ref err), err);
            Assert.True(accounts.createAccount(new AccountDTO { Name = "Ravi Contractors", ParentGroup = "Sundry Creditors", TDSApplicable = true, Address = new AddressDTO { ITPAN = "ABCDE1234F" } }, ref err), err);
            Assert.True(accounts.createAccount(new AccountDTO { Name = "TDS Payable", TaxType = 1, TDSCatName = "Payment to Contractors" }, ref err), err);
            int expense = accounts.getAccountByName("Contract Charges").Code, payee = accounts.getAccountByName("Ravi Contractors").Code;

            // Two earlier bills of the contractor, and one after the payment.
            InvoiceDTO bill(string no, DateTime date, double amount)
            {
                var dto = new InvoiceDTO { VchType = VoucherConstants.JOURNAL, VchNo = no, Date = date };
                dto.AccEntries.Add(new AccDetail { AccountName = "Contract Charges", AmountType = 1, AmtMainCur = amount });
                dto.AccEntries.Add(new AccDetail { AccountName = "Ravi Contractors", AmountType = 2, AmtMainCur = amount });
                return dto;
            }
            save(bill("J-1", day.AddDays(-20), 20000));
            save(bill("J-2", day.AddDays(-5), 15000));
            save(bill("J-3", day.AddDays(5), 9000));

            // As frmTDSHelpViewModel asks for a payment of 12000 on the day (a new voucher).
            var tds = ServiceRegistry.Resolve<ITDSRepository>();
            long category = tds.getExpTDSCategoryCode(expense);
            Assert.Equal(35000, tds.checkPayeeTansactions(category, expense, day, 0, payee));
            var earlier = tds.getAllPrevPaymentVchToCalTDS(category, payee, day, 0, tds.getITPANForMastercode(payee), out bool deducted, out double threshold);
            Assert.Equal(new[] { ("J-1", 20000.0), ("J-2", 15000.0) }, earlier.Select(r => (r.S1, r.D1)).ToArray());
            Assert.Equal((false, 30000.0, "TDS Payable"), (deducted, threshold, tds.getTDSAccountFromTDSCatCode(category)));

            // The help's grid: the tax on each at the contractor's rate, rounded as the company rounds TDS.
            var rate = tds.getPayeeTDSCategroyDetails(payee, category, day).TDSNormalRate;
            var round = ServiceRegistry.Resolve<ITDSService>();
            Assert.Equal(new[] { 400.0, 300.0 }, earlier.Select(r => round.getTDSAmtRoundedOff(r.D1 * rate / 100, 1)).ToArray());
        }

        [Fact]
        public void GenerateTDSVouchers_TakesThePurchasesOfTheMonthBeyondTheYearsThreshold()
        {
            var db = company();
            string err = "";
            Assert.True(new TDSMastRepository(db).saveTDSCatMast(new TDSCatMastDTO
            {
                MasterType = MasterConstants.TDS_MAST, TDSCatName = "Purchase of Goods", TDSSecCode = "194Q",
                TDSCategoryDetails = new List<TDSCatMastDTO.TDSCategoryDet> { new TDSCatMastDTO.TDSCategoryDet { TDSNormalRate = 0.1, ThresholdLimit = 5000000 } }
            }, null, new DateTime(2025, 4, 1), ref err), err);
            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Steel Mills", ParentGroup = "Sundry Creditors", Address = new AddressDTO { ITPAN = "ABCDE1234F" } }, ref err), err);
            db.Master1Set.Add(new Master1Entity { Code = 12, MasterType = MasterConstants.ACC_MAST, Name = "Purchase" });
            db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = MasterConstants.ITEM_MAST, Name = "Steel" });
            void purchase(string no, DateTime date, double amount)
            {
                var dto = new InvoiceDTO { VchType = VoucherConstants.PURCHASE, VchNo = no, Date = date, MasterName1 = "Steel Mills", MasterName2 = "Purchase" };
                dto.ItemEntries.Add(new ItemDetail { ItemName = "Steel", Qty = 1, Price = amount, Amt = amount });
                save(dto);
            }
            purchase("P-1", new DateTime(2025, 5, 10), 4000000);
            purchase("P-2", new DateTime(2025, 6, 5), 2000000);

            // As the menu hands the screen its rows for June: 0.1% of the 10 lakh beyond the threshold.
            var row = new TdsVchService().getTDSOnPurchaseRows(new DateTime(2025, 6, 1), new DateTime(2025, 6, 30)).Single();
            Assert.Equal(("Steel Mills", 1000.0), (row.S1, row.D1));
            Assert.Empty(new TdsVchService().getTDSOnPurchaseRows(new DateTime(2025, 5, 1), new DateTime(2025, 5, 31)));
        }
    }
}
