// The jobs of the bulk transactions / masters, data freezing and XML export pages. Their OK and Save run
// through PopupService and the WPF dispatcher, which do not load under Mono: the bulk pages' selections go to the writers
// as the view models build them; the freezing page's loader and the export page's form-to-info step run on the view models.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Domain.Enums;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Presentation
{
    [Collection("Controller.ServiceRegistry")]
    public class SyncFreezeExportPagesTests
    {
        private static readonly DateTime day = new DateTime(2025, 4, 5);

        // Two Sales series, Main (50) tagged to the branch Pune (7), and Counter (51).
        private static InMemoryMasterDbContext companyWithTwoSalesSeries()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 7, MasterType = MasterConstants.BRANCH_MAST, Name = "Pune" });
            db.Master1Set.Add(new Master1Entity { Code = 50, MasterType = MasterConstants.SERIES_MAST, Name = "09Main", Option1 = 9, BranchCode = 7 });
            db.Master1Set.Add(new Master1Entity { Code = 51, MasterType = MasterConstants.SERIES_MAST, Name = "09Counter", Option1 = 9 });
            global::Infrastructure.Initializer.InfrastructureInitializer.RegisterRepositories(db);
            return db;
        }

        private static T call<T>(object vm, string method, params object[] args)
            => (T)vm.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, args);

        // The export page's form without its constructor (WPF icons): Sales ticked with series Main on
        // the day, to be written to filePath.
        private static FrmExportDataViewModel salesExportForm(string filePath)
        {
            var vm = (FrmExportDataViewModel)FormatterServices.GetUninitializedObject(typeof(FrmExportDataViewModel));
            typeof(FrmExportDataViewModel).GetField("m_udtVchExport", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, new XMLVchExportInfoDTO());
            call<object>(vm, "buildVchRows");
            vm.Sales = true;
            vm.SalesSeries = "Main";
            vm.VoucherDateEnabled = true;
            vm.VoucherStartDate = vm.VoucherEndDate = day.ToString("dd-MM-yyyy");
            vm.FilePath = filePath;
            return vm;
        }

        [Fact]
        public void BulkTransactions_TheTickedTypeOfTheChosenSeriesIsQueuedForTheTickedBranch()
        {
            var db = companyWithTwoSalesSeries();
            string err = "";
            long main = 0, counter = 0;
            Assert.True(new InvoiceService().createInvoice(new InvoiceDTO { VchType = 9, VchSeriesName = "Main", tmpVchSeriesCode = 50, VchNo = "M-1", Date = day }, ref err, false, 0, ref main), err);
            Assert.True(new InvoiceService().createInvoice(new InvoiceDTO { VchType = 9, VchSeriesName = "Counter", tmpVchSeriesCode = 51, VchNo = "C-1", Date = day }, ref err, false, 0, ref counter), err);

            // As okHeadOffice builds it from the ticked Sales row with its Selected Series and the ticked branch.
            var row = new VoucherSyncItem { Name = "Sales", VchType = 9, IsChecked = true, SeriesMode = "Selected Series", SelectedSeriesCodes = new List<long> { 50 } };
            var selection = new BulkVoucherSelection { VchType = row.VchType, Name = row.Name, SeriesCodes = row.SelectedSeriesCodes.ToList() };
            var result = new DataSyncBulkVoucherWriter().WriteVouchersToBranches(new List<BulkVoucherSelection> { selection }, new List<int> { 7 }, day, day, null, CancellationToken.None);

            Assert.True(result.Success, result.ErrMsg);
            Assert.Equal(1, result.VouchersQueued);
            var queue = ServiceRegistry.Resolve<IDataSyncQueueRepository>();
            Assert.Single(queue.GetDataSyncDetail(7, SyncEntityKind.Voucher, (int)main, SyncRecordType.HoToBo));
            Assert.Empty(queue.GetDataSyncDetail(7, SyncEntityKind.Voucher, (int)counter, SyncRecordType.HoToBo));
        }

        [Fact]
        public void BulkMasters_AccountInGroupScopeQueuesOnlyTheGroupsAccounts()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 116, MasterType = 1, Name = "Sundry Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 117, MasterType = 1, Name = "Sundry Creditors" });
            db.Master1Set.Add(new Master1Entity { Code = 101, MasterType = 2, Name = "Ravi Traders", ParentGroupCode = 116 });
            db.Master1Set.Add(new Master1Entity { Code = 102, MasterType = 2, Name = "Mohan Supplies", ParentGroupCode = 117 });
            global::Infrastructure.Initializer.InfrastructureInitializer.RegisterRepositories(db);

            // The Account row ticked with scope Group and its group, as ok() resolves it.
            var account = new SpecialMasterItem { Name = "Account", MasterType = 2, GroupMasterType = 1, IsSelected = true, ScopeMode = "Group", GroupName = "Sundry Debtors" };
            long grpCode = global::Controller.Helpers.MasterHelper.masterName2CodeIfExist(account.GroupName, account.GroupMasterType);
            var result = new DataSyncBulkMasterWriter().WriteMastersToBranches(
                new List<BulkMasterSelection> { new BulkMasterSelection { MasterType = account.MasterType, GrpCode = (int)grpCode, Name = account.Name } },
                new List<int> { 7 }, null);

            Assert.True(result.Success, result.ErrMsg);
            Assert.Equal(1, result.MastersResolved);
            var queue = ServiceRegistry.Resolve<IDataSyncQueueRepository>();
            Assert.Single(queue.GetDataSyncDetail(0, SyncEntityKind.Master, 101, SyncRecordType.HoToBo));
            Assert.Empty(queue.GetDataSyncDetail(0, SyncEntityKind.Master, 102, SyncRecordType.HoToBo));
        }

        [Fact]
        public void PartialFreeze_SalesSeriesWise_IsSavedFrozenAndReadBackByThePage()
        {
            var db = companyWithTwoSalesSeries();
            var info = CompSettings.FREEZE_INFO;
            var saved = CompSettings.FreezConfig;
            try
            {
                CompSettings.FREEZE_INFO = null;
                // The Sales row as savePartialFreezePath stores it: Freeze on, Selected Series, the series chosen in the popup.
                var cfg = new FreezeConfigDTO { DataFreezed = true, FreezeType = FreezeType.Partial };
                cfg.PartialFreezConfig[9] = new FreezeVchConfigDTO { VchType = 9, Frze = true, FrzeType = PartialFreezeMode.SeriesWise, FrzeDate = DateTime.MinValue,
                    FrzeCol = new List<SeriesWiseFrzeDTO> { new SeriesWiseFrzeDTO { VchType = 9, VchSeriesCode = 50, VchSeriesName = "Main", FrzeDate = day } } };
                ServiceRegistry.Resolve<IFreezingRepository>().UpdatePartialFreeze(cfg);

                // The page opened again: its rows and its loader, without the constructor's WPF icons.
                var vm = (FrmDataFreezingViewModel)FormatterServices.GetUninitializedObject(typeof(FrmDataFreezingViewModel));
                call<object>(vm, "buildVoucherRows");
                call<object>(vm, "loadCurrentFreezeState");

                Assert.True(vm.IsPartialDataFreezing);
                var sales = vm.VoucherRows.Single(r => r.VchType == 9);
                Assert.Equal((true, "Selected Series", "Main"), (sales.Freeze, sales.SeriesSelection, sales.SelectedSeriesSummary));
                Assert.False(vm.VoucherRows.Single(r => r.VchType == 2).Freeze);
                Assert.True(FreezingService.IsDateFrozen(9, 50, day, out _));
                Assert.False(FreezingService.IsDateFrozen(9, 51, day, out _));
            }
            finally
            {
                CompSettings.FREEZE_INFO = info;
                CompSettings.FreezConfig = saved;
            }
        }

        [Fact]
        public void XmlExport_WritesTheTickedTypesOfTheChosenSeriesToTheChosenFile()
        {
            var db = companyWithTwoSalesSeries();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchSeriesCode = 50, VchNo = "M-1", Date = day });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, VchSeriesCode = 51, VchNo = "C-1", Date = day });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 3, VchType = 2, VchNo = "P-1", Date = day });
            DateTime cur = CompSettings.CurFY, beg = CompSettings.BegDate;
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                CompSettings.CurFY = CompSettings.BegDate = new DateTime(2025, 4, 1);
                var vm = salesExportForm(dir + "\\Sales.DAT");
                Assert.True(call<bool>(vm, "writeData2Object"));

                // What runExport then asks the service for.
                string err = "";
                Assert.True(new InvoiceService().exportVchData2XML(vm.ExportInfo, ref err), err);
                var vouchers = XDocument.Load(Path.Combine(dir, "Sales.DAT")).Root.Elements("Voucher");
                Assert.Equal(new[] { "9 M-1" }, vouchers.Select(v => v.Attribute("VchType").Value + " " + v.Attribute("VchNo").Value));
            }
            finally
            {
                CompSettings.CurFY = cur;
                CompSettings.BegDate = beg;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void XmlExport_FileNameTypedWithoutExtension_InAFolderWithADot_GetsDAT()
        {
            companyWithTwoSalesSeries();
            DateTime cur = CompSettings.CurFY, beg = CompSettings.BegDate;
            // A random name has a dot, as "x1y2z3w4.abc".
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                CompSettings.CurFY = CompSettings.BegDate = new DateTime(2025, 4, 1);
                var vm = salesExportForm(dir + "\\Sales");
                Assert.True(call<bool>(vm, "writeData2Object"));
                Assert.Equal(dir + "\\Sales.DAT", vm.ExportInfo.FileName);
            }
            finally
            {
                CompSettings.CurFY = cur;
                CompSettings.BegDate = beg;
                Directory.Delete(dir, true);
            }
        }
    }
}
