// What a user's job asks the engine about the company's own data, answered from what the program keeps (handed to
// the engine by InfrastructureInitializer), called through BusyObj as the screens call it.
using System;
using System.Collections;
using System.Linq;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Initializer;
using Tests.Infrastructure;
using Tests.Vouchers;
using Xunit;
using static Tests.Vouchers.VoucherTestData;

namespace Tests.Controller
{
    [Collection("ContextFactory")]
    public class EngineJobsFromProgramDataTests : IDisposable
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private readonly InMemoryMasterDbContext db = new InMemoryMasterDbContext();
        private readonly DateTime savedCurFY = CompSettings.CurFY;
        private readonly FreezeConfigDTO savedFreeze = CompSettings.FREEZE_INFO;

        public EngineJobsFromProgramDataTests()
        {
            db.master(11, MasterConstants.ACC_MAST, "Ravi Traders");
            db.master(12, MasterConstants.ACC_MAST, "Sales");
            db.master(151, MasterConstants.IGRP_MAST, "Stationery");
            db.master(601, MasterConstants.ITEM_MAST, "Ink", 151);
            db.master(602, MasterConstants.ITEM_MAST, "Paper", 151);
            db.master(201, MasterConstants.MC_MAST, "Main Store");
            db.master(202, MasterConstants.MC_MAST, "Godown");
            db.master(252, MasterConstants.MCGRP_MAST, "Branch Stores");
            db.master(251, MasterConstants.MCGRP_MAST, "Stores");
            db.master(901, MasterConstants.USER_MAST, "ADMIN");
            InfrastructureInitializer.RegisterRepositories(db);
            CompSettings.CurFY = new DateTime(2025, 4, 1);
        }

        public void Dispose()
        {
            CompSettings.CurFY = savedCurFY;
            CompSettings.FREEZE_INFO = savedFreeze;
        }

        private static long bill(int vchType, string no, DateTime date, string mc, double qty)
        {
            var dto = new InvoiceDTO { VchType = vchType, VchNo = no, Date = date, MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = mc };
            dto.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = qty, Price = 10, Amt = qty * 10 });
            return save(dto);
        }

        [Fact]
        public void SeriesMastersStockFreezeUploadNamesStatementsAndFirstMaster_FromTheProgramsData()
        {
            // Mobile-app "Create series": made once, found again; another voucher type gets its own.
            int series = (int)BusyObj.fi1.SaveVchSeriesForMultiSeriesCreation("Mobile", 9);
            Assert.True(series > 0);
            Assert.Equal(series, (int)BusyObj.fi1.SaveVchSeriesForMultiSeriesCreation("Mobile", 9));
            var masters = ServiceRegistry.Resolve<IMasterServiceRepository>();
            Assert.Equal(series, masters.getMasterCode((string)BusyObj.os.Series2MasterName(9, "Mobile"), MasterConstants.SERIES_MAST));
            Assert.NotEqual(series, (int)BusyObj.fi1.SaveVchSeriesForMultiSeriesCreation("Mobile", 14));

            // Bulk HSN on a group range lists the group's items; a new branch's warehouse takes the first warehouse group.
            Assert.Equal(new long[] { 601, 602 }, ((IEnumerable)BusyObj.os.GetAllMasterCode((short)6, 151L)).Cast<object>().Select(Convert.ToInt64));
            Assert.Equal(251, Convert.ToInt32(BusyObj.os.GetFirstMasterCode((short)10)));

            // Stock of Pen in Main Store: 8 bought, 3 sold, 4 in the godown and 10 bought later; the warehouse picker's figure.
            string err = "";
            Assert.True(new ItemService().createItem(new ItemDTO { Name = "Pen", MainUnitName = "Box" }, ref err), err);
            bill(VoucherConstants.PURCHASE, "P-1", day, "Main Store", 8);
            long sale = bill(VoucherConstants.SALE, "S-1", day.AddDays(1), "Main Store", 3);
            bill(VoucherConstants.PURCHASE, "P-2", day, "Godown", 4);
            bill(VoucherConstants.PURCHASE, "P-3", day.AddDays(5), "Main Store", 10);
            long pen = masters.getMasterCode("Pen", MasterConstants.ITEM_MAST);
            double alt = 0;
            Assert.Equal(5, CommonFnc.GetItemMCClosingBals(pen, 201, day.AddDays(2), ref alt, 0));
            Assert.Equal(8, CommonFnc.GetItemMCClosingBals(pen, 201, day.AddDays(2), ref alt, sale));
            Assert.Equal("Box", (string)BusyObj.ms.GetItemMainUnitName("Pen"));

            // Update Balance Sheet Stock: the GP-ratio figure is the service's; a frozen month is refused.
            double gp = new MasterService().getClosingStockWithGPRatio(25, 3);
            Assert.NotEqual(0, gp);
            Assert.Equal(gp, (double)BusyObj.os.GetClosingStockWithGPRatio(25.0, 3));
            new MasterService().saveClosingStock(3, new double[13], Enumerable.Range(0, 13).Select(m => m == 2).ToArray());
            Assert.True((bool)BusyObj.ms.IfClosingStockFreezed(3, 2));
            Assert.False((bool)BusyObj.ms.IfClosingStockFreezed(3, 3));

            // Bank clearing dates: the company's data freeze reaches FrmClrDate's check.
            CompSettings.FREEZE_INFO = new FreezeConfigDTO { DataFreezed = true, FreezeDate = day, FreezeType = FreezeType.Full };
            dynamic comp = BusyObj.comp;
            Assert.True((bool)comp.FreezConfig.DataFreezed);
            Assert.Equal(day, (DateTime)comp.FreezConfig.FreezeDate);

            // The incremental upload summary reads a completed bulk upload.
            new CloudSyncService().UpdateBulkUploadStatusInBusy(2, "PC-1");
            dynamic rst = BusyObj.os.GetRecordset("Select * from CloudSyncStatus");
            Assert.Equal(1, (int)rst.RecordCount);
            Assert.Equal(2, Convert.ToInt32(BusyObj.os.GetFldVal(rst.Fields["BulkStatus"].Value)));
            Assert.NotNull(BusyObj.os.GetFldVal(rst.Fields["BulkDateTime"].Value));

            // Names shown and the super user.
            Assert.Equal(new MastConfigService().MasterType2Name(6), (string)BusyObj.os.MasterType2Name(6));
            Assert.NotEqual("", (string)BusyObj.os.MasterType2Name(6));
            Assert.Equal(CommonFnc.vchType2FullName(9), (string)BusyObj.os.VchType2FullName(9));
            Assert.NotEqual("", (string)BusyObj.os.VchType2FullName(9));
            Assert.Equal("April", (string)BusyObj.os.GetFullMonthStr(4));
            Assert.Equal("2025-2026", (string)BusyObj.fi1.GetFYStrWithoutCaption(CompSettings.CurFY));
            Assert.Equal("ADMIN", (string)BusyObj.fi1.GetSuperUserName());
            Assert.Equal("ADMIN", (string)BusyObj.os.GetSuperUserName());

            // Changing the BDEP ID clears the mobile app's vouchers.
            db.VchDataMobileAppSet.Add(new VchDataMobileAppEntity { RefOrderID = 1 });
            BusyObj.os.ExecuteStrQry("DELETE FROM VchDataMobileApp");
            Assert.Empty(db.VchDataMobileAppSet);

            // An Excel import set-up saved with "Main/Alt." reopens with it.
            string conType = (string)BusyObj.cl.ConversionTypeNum2Str(1);
            Assert.Equal(1, ImportFieldMapper.ConversionTypeStr2Num(conType));
        }
    }
}
