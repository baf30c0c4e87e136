using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using ICSharpCode.SharpZipLib.Zip;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Opening information of parties (frmOrderOpDet), the purchase bill number check (FrmPurchaseDetails) and
    /// the restore of an Access backup (frmRestore).
    /// </summary>
    [Collection("Controller.ServiceRegistry")]
    public class OpeningAndRestoreTests
    {
        private static InMemoryMasterDbContext dbWithItems()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 60, MasterType = 6, Name = "Wire" });
            db.Master1Set.Add(new Master1Entity { Code = 61, MasterType = 6, Name = "Bulb" });
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            return db;
        }

        [Fact]
        public void PartyOpeningStock_SaveReplacesTheLoadedItemsAndRefusesARepeatedItem()
        {
            var db = dbWithItems();
            var svc = new PartyOpStockService(new PartyOpStockRepository(db));
            int type = PartyOpStockService.GetStockType(VoucherConstants.MATERIAL_ISSUE);
            string err = "";
            var first = new List<Tran6Entity> { new Tran6Entity { MasterCode2 = 60, SrNo = 1, D1 = 5, D3 = 50 } };
            Assert.True(svc.SaveEntries(7, type, new List<Tran6Entity>(), first, ref err));

            var loaded = svc.LoadByParty(7, type);
            var second = new List<Tran6Entity>
            {
                new Tran6Entity { MasterCode2 = 61, SrNo = 1, D1 = 2, D3 = 20 },
                new Tran6Entity { MasterCode2 = 60, SrNo = 2, D1 = 3, D3 = 30 },
            };
            Assert.True(svc.ValidateEntries(second, ref err));
            Assert.True(svc.SaveEntries(7, type, loaded, second, ref err));
            Assert.Equal(new[] { (60, 3.0), (61, 2.0) }, svc.LoadByParty(7, type).Select(t => (t.MasterCode2, t.D1)));

            second.Add(new Tran6Entity { MasterCode2 = 61, SrNo = 3, D1 = 1 });
            Assert.False(svc.ValidateEntries(second, ref err));
            Assert.Contains("Bulb", err);
        }

        [Fact]
        public void PartyOpeningStock_ARowWhoseItemNameIsChangedIsSavedWithTheNewItem()
        {
            dbWithItems();
            var vm = (frmOrderOpDetViewModel)System.Runtime.Serialization.FormatterServices
                .GetUninitializedObject(typeof(frmOrderOpDetViewModel));
            var type = typeof(frmOrderOpDetViewModel);
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            type.GetProperty("IsPartyOpStockMode").SetValue(vm, true);
            type.GetField("_vchType", flags).SetValue(vm, VoucherConstants.MATERIAL_ISSUE);
            type.GetField("_partyCode", flags).SetValue(vm, 7);
            // A loaded row: the item name is shown in RefNo and the item code is carried in WarehouseCode.
            vm.GridData = new System.Collections.ObjectModel.ObservableCollection<OrderOpDetGridRow>
            {
                new OrderOpDetGridRow { SN = "1", RefNo = "Wire", Qty1 = "5.00", Amount = "50.00", WarehouseCode = 60 }
            };

            vm.updateGridData(0, 1, "Bulb");
            var rows = (List<Tran6Entity>)type.GetMethod("collectPartyOpStockData", flags).Invoke(vm, null);

            Assert.Equal(61, Assert.Single(rows).MasterCode2);
        }

        [Fact]
        public void OpeningReferences_OutwardTypesAreSavedNegativeAndDroppedRowsAreDeleted()
        {
            var db = dbWithItems();
            var repo = new OpeningRefRepository(db);
            var svc = new OpeningRefService(repo);
            int type = OpeningRefService.GetRecType(VoucherConstants.SALE_ORDER);
            string err = "";
            var rows = new List<OpeningRefDTO>
            {
                new OpeningRefDTO { SrNo = 1, RefNo = "SO-1", Qty1 = 4, Price = 10, Amount = 40, Date = new DateTime(2026, 4, 1) },
                new OpeningRefDTO { SrNo = 2, RefNo = "SO-2", Qty1 = 1, Price = 10, Amount = 10 },
            };
            Assert.True(svc.ValidateReferences(rows, VoucherConstants.SALE_ORDER, 60, 7, ref err, false, false));
            Assert.True(svc.SaveReferences(VoucherConstants.SALE_ORDER, 60, 7, new List<OpeningRefDTO>(), rows, ref err));
            var saved = svc.LoadReferences(VoucherConstants.SALE_ORDER, 60, 7);
            Assert.Equal(new[] { -4.0, -1.0 }, saved.Select(r => r.Qty1));
            Assert.Equal(-40.0, saved[0].Amount);

            var keep = new List<OpeningRefDTO> { saved[0] };
            Assert.True(svc.SaveReferences(VoucherConstants.SALE_ORDER, 60, 7, saved, keep, ref err));
            Assert.Equal(new[] { "SO-1" }, svc.LoadReferences(VoucherConstants.SALE_ORDER, 60, 7).Select(r => r.RefNo));
            Assert.True(svc.CheckRefNoExists(type, 60, 7, "so-1", 0));
            Assert.False(svc.CheckRefNoExists(type, 60, 7, "SO-1", saved[0].RefCode));
            Assert.Empty(svc.LoadReferences(VoucherConstants.SALE_ORDER, 61, 7));

            Assert.True(OpeningRefService.IsQtyNegative(VoucherConstants.SALE_ORDER));
            Assert.False(OpeningRefService.IsQtyNegative(VoucherConstants.PURCHASE_ORDER));
            Assert.Equal(0, OpeningRefService.GetRecType(VoucherConstants.MATERIAL_ISSUE));
        }

        [Fact]
        public void OpeningReferences_NeedANumberUsedOnceAndAQuantity()
        {
            var svc = new OpeningRefService((IOpeningRefRepository)null);
            string err = "";
            Assert.False(svc.ValidateReferences(new List<OpeningRefDTO> { new OpeningRefDTO { SrNo = 1, RefNo = " ", Qty1 = 1 } }, 12, 60, 7, ref err, false, false));
            Assert.False(svc.ValidateReferences(new List<OpeningRefDTO>
            {
                new OpeningRefDTO { SrNo = 1, RefNo = "A", Qty1 = 1 }, new OpeningRefDTO { SrNo = 2, RefNo = "a ", Qty1 = 1 }
            }, 12, 60, 7, ref err, false, false));
            Assert.Contains("repeated", err);
            Assert.False(svc.ValidateReferences(new List<OpeningRefDTO> { new OpeningRefDTO { SrNo = 1, RefNo = "A" } }, 12, 60, 7, ref err, false, false));
            Assert.True(svc.ValidateReferences(new List<OpeningRefDTO> { new OpeningRefDTO { SrNo = 1, RefNo = "A", Qty2 = 2 } }, 12, 60, 7, ref err, false, true));
            Assert.False(svc.ValidateReferences(new List<OpeningRefDTO> { new OpeningRefDTO { SrNo = 1, RefNo = "A", Qty1 = 2 } }, 12, 60, 7, ref err, true, false));
        }

        [Fact]
        public void AccessRestore_UnpacksIntoTheNextFreeCodeWhenANewNameIsAsked()
        {
            string root = Path.Combine(Path.GetTempPath(), "pcrestore" + Guid.NewGuid().ToString("N"));
            string backup = Path.Combine(root, "bkp");
            string src = Path.Combine(root, "src");
            Directory.CreateDirectory(backup);
            Directory.CreateDirectory(src);
            Directory.CreateDirectory(Path.Combine(root, "data", "Comp0007"));
            File.WriteAllText(Path.Combine(src, "db.bds"), "data");
            new FastZip().CreateZip(Path.Combine(backup, "DATA.ZIP"), src, false, null);
            File.WriteAllLines(Path.Combine(backup, "DISK1.DB"), new[] { "CompanyCode=Comp0007", "CompanyName=Acme" });
            string oldPath = GlobalVars.dataPath;
            int oldProvider = GlobalVars.provider;
            try
            {
                GlobalVars.dataPath = Path.Combine(root, "data") + Path.DirectorySeparatorChar;
                GlobalVars.provider = Provider.access;
                new BackupRestoreService().RestoreDatabase(backup, null, true, null);
                Assert.Equal("data", File.ReadAllText(Path.Combine(root, "data", "Comp0008", "db.bds")));
                Assert.Throws<FileNotFoundException>(() => new BackupRestoreService().RestoreDatabase(src, null, false, "Comp0007"));
            }
            finally
            {
                GlobalVars.dataPath = oldPath;
                GlobalVars.provider = oldProvider;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void MobileUsers_CloudSyncSettingsComeBackAndBrowsingStaysWithinTheUserType()
        {
            var db = new InMemoryMasterDbContext();
            ServiceRegistry.Register<IUserRepository>(new UserRepository(db));
            string err = "";
            var cs = new CloudSyncUserDTO { UserName = "ravi", Password = "p1", AccRange = 2, SelectedAccCol = new List<long> { 5, 9 }, CancelSale = true };
            Assert.True(MobileUserHelper.SaveCloudSyncUser(1, "ravi", cs, ref err));
            Assert.True(MobileUserHelper.SaveMobileUser(1, "amit", new GeneralDTO { S1 = "amit", S2 = "p2" }, ref err));
            Assert.True(MobileUserHelper.SaveCloudSyncUser(1, "zoya", new CloudSyncUserDTO { UserName = "zoya", Password = "p3" }, ref err));

            var loaded = MobileUserHelper.LoadCloudSyncUser("RAVI", ref err);
            Assert.Equal((2, true, "p1"), (loaded.AccRange, loaded.CancelSale, loaded.Password));
            Assert.Equal(new long[] { 5, 9 }, loaded.SelectedAccCol);
            Assert.Equal(new[] { ("amit", 0), ("ravi", 1), ("zoya", 1) },
                MobileUserHelper.GetAllMobileUsers(ref err).Select(u => (u.UserName, u.RecType)));
            Assert.Equal("zoya", MobileUserHelper.GetNextMobileUser("ravi"));
            Assert.Equal("", MobileUserHelper.GetPrevMobileUser("ravi"));
            Assert.True(MobileUserHelper.ChkCloudSyncUserExist("Zoya", ref err));

            loaded.UserName = "ravi2";
            Assert.True(MobileUserHelper.SaveCloudSyncUser(2, "ravi", loaded, ref err));
            Assert.False(MobileUserHelper.ChkMobileUserExist("ravi", ref err));
            Assert.True(MobileUserHelper.DeleteCloudSyncUser("ravi2", ref err));
            err = "";
            MobileUserHelper.LoadCloudSyncUser("ravi2", ref err);
            Assert.NotEqual("", err);
        }

        [Fact]
        public void SchemeMaster_SavedSettingsComeBackUnderTheNewNameAfterARename()
        {
            var db = dbWithItems();
            var svc = new SchemeMastService(new SchemeMastRepository(db));
            string msg = "";
            Assert.True(svc.createSchemeMast(new SchemeMasterDTO { Name = "Diwali", Basis = 2, ItemWise = true, OFNo = 3 }, ref msg), msg);
            var dto = svc.getSchemeMastByName("Diwali");
            Assert.Equal((2, true, 3), (dto.Basis, dto.ItemWise, dto.OFNo));

            dto.Name = "Diwali 2026";
            dto.Basis = 1;
            Assert.True(svc.modifySchemeMast("Diwali", dto, ref msg), msg);
            Assert.Null(svc.getSchemeMastByName("Diwali"));
            Assert.Equal(1, svc.getSchemeMastByName("Diwali 2026").Basis);
        }

        [Fact]
        public void TdsCategory_RatesAreKeptPerDateAndTheLatestSetIsShown()
        {
            var db = dbWithItems();
            var svc = new TDSMastService(new TDSMastRepository(db));
            string err = "";
            var apr = new DateTime(2026, 4, 1);
            var oct = new DateTime(2026, 10, 1);
            var dto = new TDSCatMastDTO { TDSCatName = "Contractors", MasterType = 22, TDSSecCode = "194C", wefDate = apr,
                TDSCategoryDetails = new List<TDSCatMastDTO.TDSCategoryDet> { new TDSCatMastDTO.TDSCategoryDet { SrNo = 1, PayeeCatCode = 1, TDSNormalRate = 1 } } };
            Assert.True(svc.saveTDSMast(dto, ref err), err);
            long code = MasterHelper.masterName2CodeIfExist("Contractors", 22);
            Assert.False(svc.multipleDateExistInTDSCatDet(code));

            dto.TDSCategoryDetails[0].TDSNormalRate = 2;
            Assert.True(svc.modifyTDSMast("Contractors", dto, oct, ref err), err);
            Assert.True(svc.multipleDateExistInTDSCatDet(code));
            Assert.Equal(2, svc.getTDSMastByName(22, "Contractors").TDSCategoryDetails.Single().TDSNormalRate);

            Assert.True(svc.removeTDSCatDetForDate(code, oct));
            Assert.Equal(1, svc.getTDSMastByName(22, "Contractors").TDSCategoryDetails.Single().TDSNormalRate);
        }
    }
}
