using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class SerialNoAndParamTests
    {
        private static readonly DateTime Apr1 = new DateTime(2025, 4, 1);

        private static ItemSerialNoEntity serialRow(int vch, int item, string serial, double qty, DateTime date, long? autoNo = null)
            => new ItemSerialNoEntity { RecordType = ItemRepository.RECORD_SERIAL, VoucherCode = vch, ItemCode = item, MaterialCentreCode = 20, SerialNo = serial, Quantity = qty, Date = date, AutoSrNo = autoNo };

        // Structure screen, item master, inward serial entry (auto numbers), issue entry (pending serials)
        // and renumbering from the item's numbering screen, over the rows a purchase and a sale keep.
        [Fact]
        public void SerialNumbers_GeneratedByTheStructure_PendingAfterIssue_Renumbered()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = MasterConstants.MC_MAST, Name = "Main Store", Alias = "MS" });
            var repo = new MasterServiceRepository(db);
            var master = new MasterService(repo);
            string err = "";
            Assert.True(master.saveItemSrAutoNumConfig(new ItemSrAutoNumStructDTO
            {
                StructureName = "Phone SN",
                ComponentEntries = new List<CompDetails>
                {
                    new CompDetails { Component = MasterConstants.ITEM_SRNO_AUTO_NUM_COMPONENT_ITEM_ALIAS, Width = 2, PadAling = 2 },
                    new CompDetails { Component = MasterConstants.ITEM_SRNO_AUTO_NUM_COMPONENT_CUSTOM, Width = 1, CustomVal = "-", PadAling = 2 },
                    new CompDetails { Component = MasterConstants.ITEM_SRNO_AUTO_NUM_COMPONENT_AUTO_NUM, Width = 4, PadChar = "0", PadAling = 1 }
                }
            }, ref err), err);
            Assert.True(new ItemService(new ItemRepository(db)).createItem(new ItemDTO { Name = "Phone", Alias = "PH", ItemSrNoType = 2, ItemSrNoStructure = "Phone SN", ItemAutoSrNum = 1 }, ref err), err);
            int item = repo.getMasterCode("Phone", MasterConstants.ITEM_MAST);
            Assert.True(master.isStructureExistInItemMaster("phone sn"));
            Assert.False(master.isStructureExistInItemMasterForBatch("Phone SN"));

            var service = new ItemSerialNoService(repo);
            var input = new ItemSerialNoInputDTO { tmpItemCode = item, tmpMCCode = 20, VchDate = Apr1, MainQty = 3, AutoNumReq = true, AutoNumStructure = "Phone SN", AutoNumVal = 1 };
            var generated = service.GenerateAutoSerialNumbers(input);
            Assert.Equal(new[] { "PH-0001", "PH-0002", "PH-0003" }, generated.Select(g => g.SerialNo));

            foreach (var g in generated) db.ItemSerialNoSet.Add(serialRow(1, item, g.SerialNo, 1, Apr1, g.AutoSrNo));
            db.ItemSerialNoSet.Add(serialRow(2, item, "PH-0002", -1, Apr1.AddDays(2)));

            Assert.Equal(new[] { "PH-0001", "PH-0003" }, repo.getPendingItemSerialNumbers(item, 0, 0, Apr1.AddDays(5)).Select(d => d.SerialNo));
            Assert.Equal(new[] { "PH-0001", "PH-0002", "PH-0003" }, repo.getPendingItemSerialNumbers(item, 20, 2, Apr1.AddDays(5)).Select(d => d.SerialNo));
            Assert.Equal("PH-0004", service.GenerateAutoSerialNumbers(new ItemSerialNoInputDTO { tmpItemCode = item, VchDate = Apr1, MainQty = 1, AutoNumStructure = "Phone SN", AutoNumVal = 1 }).Single().SerialNo);
            string existing = "";
            Assert.True(service.CheckSerialNumberExistsInDb(item, new List<ItemSerialNoDataDTO> { new ItemSerialNoDataDTO { SerialNo = "ph-0003" } }, 9, ref existing));
            Assert.Equal("ph-0003", existing);
            Assert.False(service.CheckSerialNumberExistsInDb(item, new List<ItemSerialNoDataDTO> { new ItemSerialNoDataDTO { SerialNo = "PH-0003" } }, 1, ref existing));

            Assert.True(master.renumberManual2Automatic(item, 101, "Phone SN", 0, true, false));
            Assert.Equal(new[] { "PH-0101", "PH-0103" }, repo.getPendingItemSerialNumbers(item, 0, 0, Apr1.AddDays(5)).Select(d => d.SerialNo));
            Assert.Equal("PH-0102", repo.getLastItemSerialNumberDet(item, false).SerialNo);
            Assert.Equal(103, repo.getLastItemSerialNumberDet(item, true).AutoSrNo);

            master.renumberAutomatic2Manual(item);
            Assert.Equal(0, repo.getLastItemSerialNumberDet(item, true).AutoSrNo);
            Assert.False(master.renumberAllItemSerialNumbers("No Such", 0, ref err));
        }

        private static ItemParamDetEntity paramRow(int vch, short row, string colour, string bcn, double qty, double mrp, int autoBcn = 0)
            => new ItemParamDetEntity
            {
                RecordType = MasterServiceRepository.RECORD_PARAM_STOCK, VoucherCode = vch, ItemCode = 6, MaterialCentreCode = 20, SerialNo = row, Date = Apr1.AddDays(vch),
                ParamText1 = colour, ParamText2 = "XL", BatchNo = bcn, ParamValue1 = qty, ParamValue3 = mrp, ParamValue4 = mrp - 10, ParamValue6 = autoBcn
            };

        // The parameter entry of a voucher line: the stock of each parameter combination and barcode left
        // by the purchases and the sale, leaving out the voucher being edited; and an item group's parameters.
        [Fact]
        public void ItemParameters_StockByCombinationAndBarcode_GroupConfig()
        {
            var db = new InMemoryMasterDbContext();
            db.ItemParamDetSet.Add(paramRow(1, 1, "Red", "B1", 5, 100, 7));
            db.ItemParamDetSet.Add(paramRow(1, 2, "Blue", "B2", 3, 100));
            db.ItemParamDetSet.Add(paramRow(2, 1, "red", "B3", 2, 120, 8));
            db.ItemParamDetSet.Add(paramRow(3, 1, "Red", "B1", -5, 100));
            var master = new MasterService(new MasterServiceRepository(db));

            var pending = master.getPendingItemParamStockForVch(6, 20, 0, Apr1.AddDays(9), 9, 0, 0);
            Assert.Equal(new[] { "B2", "B3" }, pending.Select(p => p.BCN));
            Assert.Equal(new[] { 3d, 2d }, pending.Select(p => p.tmpBalance1));
            Assert.Equal(110, pending[1].SalesPrice);
            Assert.Contains("B1", master.getPendingItemParamStockForVch(6, 20, 3, Apr1.AddDays(9), 9, 0, 0).Select(p => p.BCN));
            Assert.Empty(master.getPendingItemParamStockForVch(6, 20, 0, Apr1.AddDays(1), 9, 0, 0).Where(p => p.BCN == "B3"));

            Assert.Equal(new[] { "B3" }, master.getPendingItemParamBCNStock(6, 20, "RED", "xl", "", "", "", 0, Apr1.AddDays(9), 9).Select(p => p.BCN));
            var mrps = new MasterServiceRepository(db).getAllMRPForBCN("b1", 20, Apr1.AddDays(9), 3, false);
            Assert.Equal(100, mrps.Single().MRP);
            Assert.Equal(5, mrps.Single().tmpBalance1);
            Assert.Equal(8, new MasterServiceRepository(db).getLastParamAutoBCN());

            Assert.True(master.saveStockParamConfig(5, new List<StockParamDetail> { new StockParamDetail { ParamName = "Colour" }, new StockParamDetail { ParamName = "Size", ParamMaxChar = 4 } }));
            Assert.Equal(new[] { "Colour" }, master.loadStockParamConfig(5, 1).Select(p => p.ParamName));
            Assert.Equal(4, master.loadStockParamConfig(5, 2)[1].ParamMaxChar);
            Assert.Empty(master.loadStockParamConfig(6, 2));
            Assert.False(master.infoSavedOrNotForParticularParams(6, 9, Apr1, "Red", "XL", "", "", "", ""));
        }

        // F4 on a voucher optional field lists its earlier values (Help2 rows of the field's record type and
        // the series); FrmSelectOF deletes the one picked.
        [Fact]
        public void OptionalFieldValues_DeleteRemovesOnlyThePickedValueOfTheField()
        {
            var db = new InMemoryMasterDbContext();
            var master = new MasterService(new MasterServiceRepository(db));
            int recType = 0, mastType = 0, h2Field3 = 0, h2Field4 = 0;
            master.getOFRecTypeMastType(9, 3, ref recType, ref mastType, ref h2Field3);
            master.getOFRecTypeMastType(9, 4, ref recType, ref mastType, ref h2Field4);
            db.Help2Set.Add(new Help2Entity { RecordType = 1, MasterType = (short)h2Field3, Code = 1, RecType1 = 1, RecType2 = h2Field3, RecType3 = 301, Name = "Blue" });
            db.Help2Set.Add(new Help2Entity { RecordType = 1, MasterType = (short)h2Field4, Code = 1, RecType1 = 1, RecType2 = h2Field4, RecType3 = 301, Name = "Blue" });

            master.deleteFromHelp2(1, h2Field3, 301, "Red");
            Assert.Equal(2, db.Help2Set.Count());
            master.deleteFromHelp2(1, h2Field3, 301, " blue ");
            Assert.Equal(h2Field4, db.Help2Set.Single().MasterType);
        }

        // ClosingStocks screen: the month values and freeze marks of the stock account are saved and read
        // back; the balance-sheet update writes one month and keeps the rest.
        [Fact]
        public void ClosingStock_SavedPerMonthWithFreeze_OpeningKept()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 115, MasterType = MasterConstants.AGRP_MAST, Name = "Stock-in-hand" });
            db.Master1Set.Add(new Master1Entity { Code = 3, MasterType = MasterConstants.ACC_MAST, Name = "Stock", ParentGroupCode = 115 });
            db.Folio1Set.Add(new Folio1Entity { Number = 3, Amount1 = 500 });
            var master = new MasterService(new MasterServiceRepository(db));
            Assert.Equal(3, master.getStockAccountForGroup(115));

            var values = new double[13];
            var freeze = new bool[13];
            values[1] = -1500;
            values[12] = 800;
            freeze[1] = true;
            master.saveClosingStock(3, values, freeze);
            var folio = master.getFolioSum(3);
            folio.StockVals[2] = 900;
            master.updateClosingStock(3, folio.StockVals);

            var back = master.getFolioSum(3);
            Assert.Equal(new[] { -1500d, 900, 800 }, new[] { back.StockVals[1], back.StockVals[2], back.StockVals[12] });
            Assert.Equal(new[] { 1, 0 }, new[] { back.FreezeStockVals[1], back.FreezeStockVals[2] });
            Assert.Equal(500, db.Folio1Set.Single().Amount1);
            Assert.Equal(0, master.getFolioSum(4).StockVals[1]);
        }

        // A branch's balance takes the vouchers of the series in the branch's voucher series group only.
        [Fact]
        public void BranchBalance_VouchersOfTheBranchsSeriesGroup()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 50, MasterType = MasterConstants.VCH_SERIES_GRP_MAST, Name = "Delhi Series" });
            db.Master1Set.Add(new Master1Entity { Code = 51, MasterType = MasterConstants.SERIES_MAST, Name = "Delhi Sale", ParentGroupCode = 50, Option1 = 9 });
            new HeadOfficeSyncConfigRepository(db).TagBranchVchSeriesGrp(7, 50);
            db.Folio1Set.Add(new Folio1Entity { Number = 40, Amount1 = 1000 });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 1, VchSeriesCode = 51, RecType = VoucherConstants.T2_ACC_DATA, MasterCode1 = 40, Value1 = -300, Date = Apr1 });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 2, VchSeriesCode = 52, RecType = VoucherConstants.T2_ACC_DATA, MasterCode1 = 40, Value1 = -50, Date = Apr1 });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 3, VchSeriesCode = 51, RecType = VoucherConstants.T2_ACC_DATA_UNAPPROVED, MasterCode1 = 40, Value1 = -20, Date = Apr1 });
            var repo = new MasterServiceRepository(db);

            Assert.Equal(300, repo.getAccClosingBalForBranchTransBal(40, Apr1, false, 0, new List<int> { 7 }));
            Assert.Equal(320, repo.getSubAccClosingBalForBranchTransBal(40, Apr1, true, new List<int> { 7 }));
            Assert.Equal(0, repo.getAccClosingBalForBranchTransBal(40, Apr1, false, 1, new List<int> { 7 }));
            Assert.Equal(1350, repo.getAccClosingBalForBranchTransBal(40, Apr1, false, 0, new List<int> { 0 }));
        }
    }

    /// <summary>
    /// The master lookups the screens reach through MasterHelper / OtherServices (registered repository).
    /// </summary>
    [Collection("Controller.ServiceRegistry")]
    public class MasterAliasAndDeactivateTests
    {
        // An account's multiple aliases (account master) are found by the billing screen and the alias
        // checks; Mast_Block deactivates the accounts of a group and reads the status back.
        [Fact]
        public void MultipleAliasesAndDeactivation_ThroughTheHelpers()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 117, MasterType = MasterConstants.AGRP_MAST, Name = "Sundry Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 130, MasterType = MasterConstants.AGRP_MAST, Name = "Delhi Debtors", ParentGroupCode = 117 });
            db.Master1Set.Add(new Master1Entity { Code = 104, MasterType = MasterConstants.AGRP_MAST, Name = "Fixed Assets" });
            var repo = new MasterServiceRepository(db);
            ServiceRegistry.Register<IMasterServiceRepository>(repo);
            string msg = "";
            Assert.True(new AccountService(new AccountRepository(db)).createAccount(new AccountDTO
            {
                Name = "Ram Traders",
                ParentGroup = "Delhi Debtors",
                MultipleAccAlias = new List<MultipleAlias> { new MultipleAlias { AliasName = "RT-DEL", AccName = "Ram Traders Delhi", Mode = "11", Address1 = "Karol Bagh" } }
            }, ref msg), msg);
            int ram = repo.getMasterCode("Ram Traders", MasterConstants.ACC_MAST);

            Assert.Equal(ram, MasterHelper.masterMultipleAlias2CodeIfExist("rt-del", MasterConstants.ACC_MAST, out string name));
            Assert.Equal("Ram Traders", name);
            Assert.Equal(0, MasterHelper.masterMultipleAlias2CodeIfExist("rt-del", MasterConstants.ITEM_MAST, out _));
            Assert.True(MasterHelper.CheckIfMultipleAliasExistsForGivenAcc(ram, "RT-DEL"));
            Assert.Equal("Karol Bagh", repo.getDetailsFromMultipleAliasofAccount(ram, "rt-del").Address1);
            Assert.Null(repo.getDetailsFromMultipleAliasofAccount(ram, "RT"));
            Assert.Equal(new[] { "Fixed Assets" }, new MasterService(repo).getNonPartyGroupNames());
            Assert.Equal(new long[] { ram }, new MasterService(repo).getPartyCashBankCol());
            Assert.True(CommonFnc.IfChildInGrpCol(117, ram, null));

            foreach (long code in OtherServices.getAllChildsFromDataBase(117, true, MasterConstants.ACC_MAST))
                OtherServices.setDeactiveMaster(code, true);
            Assert.True(OtherServices.getMasterDeactiveStatus(ram));
            OtherServices.setDeactiveMaster(ram, false);
            Assert.False(OtherServices.getMasterDeactiveStatus(ram));
        }
    }
}
