// Settings saved as the screens save them come back as saved: data freezing (FrmDataFreezingViewModel saves
// through IFreezingRepository and reloads with FreezingService.ReloadFreezeConfig; the voucher screens ask
// FreezingService whether an account is frozen) and the interest slabs (frmIntCalSlabs, InterestSlabService).
using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    [Collection("Controller.ServiceRegistry")]
    public class SavedSettingsTests
    {
        [Fact]
        public void InterestSlabs_SavedPerBasisOnANewCompany_LoadBack()
        {
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(new InMemoryMasterDbContext()));
            var slabs = new InterestSlabService();
            Assert.True(slabs.saveSlabs(new List<IntSlabDTO> { new IntSlabDTO { Slab = 30, Percent = 12 }, new IntSlabDTO { Slab = 60, Percent = 18 } }, 24, out string err), err);
            Assert.True(slabs.saveSlabs(new List<IntSlabDTO> { new IntSlabDTO { Slab = 10000, Percent = 9 } }, 25, out err), err);
            Assert.Equal(new[] { "30 12", "60 18" }, slabs.loadSlabs(24).Select(s => $"{s.Slab} {s.Percent}"));
            Assert.Equal(9, new InterestSlabService().loadSlabs(25).Single().Percent);
        }

        [Fact]
        public void FullRemoval_PartialSave_AccountAndGroupRows_LoadAsSaved_AFrozenGroupRefusesItsAccount()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 116, MasterType = 1, Name = "Sundry Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 11, MasterType = 2, Name = "Bank" });
            db.Master1Set.Add(new Master1Entity { Code = 12, MasterType = 2, Name = "Party", ParentGroupCode = 116 });
            db.Master1Set.Add(new Master1Entity { Code = 13, MasterType = 2, Name = "Cash" });
            db.Folio1Set.Add(new Folio1Entity { Number = 13, Amount1 = 500 });
            var repo = new FreezingRepository(db);
            ServiceRegistry.Register<IFreezingRepository>(repo);
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            DateTime begFY = CompSettings.BegFY;
            bool forAccount = CompSettings.DataFreezed4Account;
            var info = CompSettings.FREEZE_INFO;
            bool status = CompSettings.FREEZE_STATUS;
            try
            {
                CompSettings.BegFY = new DateTime(2025, 4, 1);
                repo.UpdateFullFreeze(new DateTime(2025, 6, 30), true);
                FreezingService.ReloadFreezeConfig();
                Assert.True(FreezingService.IsDateFrozen(9, 0, new DateTime(2025, 6, 1), out _));
                // Removed as the screen removes it: the day before the year.
                repo.UpdateFullFreeze(CompSettings.BegFY.AddDays(-1), false);
                FreezingService.ReloadFreezeConfig();
                Assert.False(CompSettings.FreezConfig.DataFreezed);

                var partial = new FreezeConfigDTO { DataFreezed = true };
                partial.PartialFreezConfig[9] = new FreezeVchConfigDTO { VchType = 9, Frze = true, FrzeType = PartialFreezeMode.DateWise, FrzeDate = new DateTime(2025, 5, 31) };
                repo.UpdatePartialFreeze(partial);
                FreezingService.ReloadFreezeConfig();
                Assert.True(FreezingService.IsDateFrozen(9, 0, new DateTime(2025, 5, 1), out _));
                Assert.False(FreezingService.IsDateFrozen(2, 0, new DateTime(2025, 5, 1), out _));

                repo.SaveAccountBalanceFreeze(new List<AccountFreezeEntryDTO>
                {
                    new AccountFreezeEntryDTO { MasterType = 1, MasterCode = 116, MasterName = "Sundry Debtors", FrzeDate = new DateTime(2025, 9, 30) },
                    new AccountFreezeEntryDTO { MasterType = 2, MasterCode = 11, MasterName = "Bank", FrzeDate = new DateTime(2025, 8, 31) }
                });
                Assert.Equal(new[] { "Bank 2 31-08-2025", "Sundry Debtors 1 30-09-2025" },
                    repo.LoadAccountFreezeRows().Select(e => $"{e.MasterName} {e.MasterType} {e.FrzeDate:dd-MM-yyyy}"));

                FreezingService.ReloadFreezeConfig();
                CompSettings.DataFreezed4Account = repo.LoadDataFreezed4Account();   // as the login's reload sets it
                CompSettings.FREEZE_INFO_COLL = null;
                Assert.True(FreezingService.CheckVoucherAccountsFrozen(new DateTime(2025, 9, 1), new[] { 13, 12 }, out string msg));
                Assert.Equal("Balance of Sundry Debtors has been frozen up to 30-09-2025.", msg);
                Assert.False(FreezingService.CheckVoucherAccountsFrozen(new DateTime(2025, 10, 1), new[] { 12, 11 }, out _));
                Assert.False(FreezingService.IsAccountBalanceFrozen(13, DateTime.MinValue, out _));
            }
            finally
            {
                CompSettings.BegFY = begFY;
                CompSettings.DataFreezed4Account = forAccount;
                CompSettings.FREEZE_INFO = CompSettings.FreezConfig = info;
                CompSettings.FREEZE_INFO_COLL = null;
                CompSettings.FREEZE_STATUS = status;
            }
        }
    }
}
