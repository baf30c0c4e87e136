using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Printing.Services;
using Controller.Services;
using Domain.DTOs;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Vouchers;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Company settings that a job reads come back from where the program keeps them, and the settings screens'
    /// saves come back as saved.
    /// </summary>
    [Collection("ContextFactory")]
    public class CompanySettingsReachReadersTests : VoucherTestData
    {
        private readonly CompanyService company = new CompanyService(new CompanyRepository());

        public CompanySettingsReachReadersTests()
        {
            ContextFactory.SetThreadDbContext(db);
            register<ICompanyRepository>(new CompanyRepository());
        }

        public override void Dispose()
        {
            ContextFactory.SetThreadDbContext(null);
            base.Dispose();
        }

        private void save()
        {
            string err = "";
            Assert.True(company.saveCompSettings(ref err), err);
        }

        [Fact]
        public void CloudSyncAndNotesSwitch_ComeBackOnADatabaseLogin()
        {
            CompSettings.EnableCloudSync = true;
            CompSettings.EnableAccMastNotes = true;   // as the Options for Images and Notes screen saves it
            save();
            CompSettings.EnableCloudSync = CompanyConfig.enableCloudSync = CompSettings.EnableAccMastNotes = false;

            company.loadCompanyConfig(true);   // CompLoginServices.loadFromCache without a cache
            company.loadCompSettings(true);
            Assert.True(CompanyConfig.enableCloudSync);
            Assert.True(CompSettings.EnableAccMastNotes);   // FrmAccountOtherViewModel asks for notes by it
            CompSettings.EnableCloudSync = CompanyConfig.enableCloudSync = CompSettings.EnableAccMastNotes = false;
        }

        [Fact]
        public void VoucherAudit_SwitchedOnAtItsPage_IsOnAfterReopening()
        {
            string err = "";
            Assert.True(company.saveVchAuditConfig(new[] { new VchAuditConfigDTO { VoucherType = "Sale", VoucherSeries = "Main", UsersWhoCanAudit = "Admin" },
                new VchAuditConfigDTO() }, ref err), err);
            CompSettings.EnableVchAudit = false;

            company.loadCompSettings();
            Assert.True(CompSettings.EnableVchAudit);
            Assert.Equal(("Sale", "Main", "Admin"), company.loadVchAuditConfig().Select(r => (r.VoucherType, r.VoucherSeries, r.UsersWhoCanAudit)).Single());
            Assert.True(company.saveVchAuditConfig(new List<VchAuditConfigDTO>(), ref err), err);
            company.loadCompSettings();
            Assert.False(CompSettings.EnableVchAudit);
        }

        [Fact]
        public void AccountFrozenOnTheDataFreezingScreen_IsRefusedInAVoucher()
        {
            db.master(11, MasterConstants.ACC_MAST, "Ravi Traders", 116);
            db.Folio1Set.Add(new Folio1Entity { Number = 11, Amount1 = 500 });
            var repo = new FreezingRepository(db);
            register<IFreezingRepository>(repo);
            repo.SaveAccountBalanceFreeze(new List<AccountFreezeEntryDTO> { new AccountFreezeEntryDTO { MasterCode = 11, MasterType = 2, FrzeDate = new DateTime(2025, 9, 30) } });

            FreezingService.ReloadFreezeConfig();   // as the voucher's date check does before saving
            Assert.True(CompSettings.DataFreezed4Account);
            Assert.True(FreezingService.CheckVoucherAccountsFrozen(new DateTime(2025, 9, 1), new[] { 11 }, out string msg));
            Assert.Contains("Ravi Traders", msg);

            repo.DeleteData4AccountFreezing();
            FreezingService.ReloadFreezeConfig();
            Assert.False(FreezingService.CheckVoucherAccountsFrozen(new DateTime(2025, 9, 1), new[] { 11 }, out msg));
        }

        [Fact]
        public void SeriesGroup_ReopensWithItsSeriesAndGstAccounts_SavesAgainAndDeletes()
        {
            db.master(900, MasterConstants.VCH_SERIES_GRP_MAST, "North");
            db.master(1001, MasterConstants.SERIES_MAST, "09Main", 900, 9);
            db.master(1002, MasterConstants.SERIES_MAST, "09Cash", 0, 9);
            var masters = new MasterServiceRepository(db);
            var groups = new VchSeriesConfigService(new VchSeriesConfigRepository(db, masters));
            var service = new MasterService(masters);
            string err = "";

            groups.saveVchSeriesGrpConfig(new VchSeriesGrpConfigDTO { TmpVchSerGrpCode = 900, VchSeriesCodeCol = new List<object> { 1001, 1002 }, VatAccCol = new List<object> { 777 } });
            VchSeriesGrpConfigDTO cfg = service.loadVchSeriesGrpConfig(900, ref err);
            Assert.Equal("", err);   // Config_VSGrpViewModel shows it as an error
            Assert.Equal(900, cfg.TmpVchSerGrpCode);
            Assert.Equal(new long[] { 1001, 1002 }, cfg.VchSeriesCodeCol.Select(Convert.ToInt64));
            Assert.Equal(new long[] { 777 }, cfg.VatAccCol.Select(Convert.ToInt64));

            // Saved again as the screen's setSelectedItemCol refills it.
            cfg.VchSeriesCodeCol.Clear();
            cfg.VatAccCol.Clear();
            cfg.VchSeriesCodeCol.Add(1002);
            groups.saveVchSeriesGrpConfig(cfg);
            Assert.Equal(1002L, Convert.ToInt64(service.loadVchSeriesGrpConfig(900, ref err).VchSeriesCodeCol.Single()));

            groups.deleteVchSeriesGrpConfig(service.loadVchSeriesGrpConfig(900, ref err).TmpVchSerGrpCode);
            Assert.Equal(1001L, Convert.ToInt64(service.loadVchSeriesGrpConfig(900, ref err).VchSeriesCodeCol.Single()));
        }

        [Fact]
        public void SalesmanReportingScreen_RateThatIsNotANumber_IsRefusedBeforeAnySettingIsWritten()
        {
            var screen = (FrmBrokerConfigViewModel)FormatterServices.GetUninitializedObject(typeof(FrmBrokerConfigViewModel));
            MethodInfo write = typeof(FrmBrokerConfigViewModel).GetMethod("WriteToCompSettings", BindingFlags.NonPublic | BindingFlags.Instance);
            screen.SalesmanBroker = "Agent"; screen.CommissionRate = "2.5";
            write.Invoke(screen, null);
            screen.SalesmanBroker = "Broker"; screen.CommissionRate = "2.5%";
            var refused = Record.Exception(() => write.Invoke(screen, null));
            Assert.IsType<FormatException>(refused?.InnerException);
            Assert.Equal(("Agent", 2.5), (CompSettings.BrokerRepStr, CompSettings.Brokerage));
        }

        [Fact]
        public void HardwarePage_ValuesComeBackAsTyped()
        {
            register<IPrintRepository>(new PrintRepository(db, new MasterServiceRepository(db)));
            const BindingFlags priv = BindingFlags.NonPublic | BindingFlags.Instance;
            var typed = (HardwareConfigurationViewModel)FormatterServices.GetUninitializedObject(typeof(HardwareConfigurationViewModel));
            typed.DefaultPrinterDriver = "Office Laser"; typed.PrintingStyle = "Windows"; typed.PageLength = "72";
            typed.LinePerPageNormal = "66"; typed.LinePerPageLandscape = "44"; typed.PaperTopMargin = "0.5"; typed.PaperLeftMargin = "0.3";
            typed.ShrinkPrintingNormal = "95"; typed.ShrinkPrintingLandscape = "90"; typed.DosEmulation = "Epson";
            typed.AlwaysCreateSpoolFile = "Y"; typed.FilePath = "/tmp/prints"; typed.FileNamePickedFrom = "Sequential";
            Assert.True(new PrintingService().saveHardwareConfig((PrinterConfigDTO)typeof(HardwareConfigurationViewModel).GetMethod("populateDTO", priv).Invoke(typed, null)));

            var shown = (HardwareConfigurationViewModel)FormatterServices.GetUninitializedObject(typeof(HardwareConfigurationViewModel));
            typeof(HardwareConfigurationViewModel).GetMethod("loadDataFromDTO", priv).Invoke(shown, new object[] { new PrintingService().getHardwareConfig() });
            foreach (PropertyInfo p in typeof(HardwareConfigurationViewModel).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite))
                Assert.Equal(p.Name + "=" + p.GetValue(typed), p.Name + "=" + p.GetValue(shown));
        }
    }
}
