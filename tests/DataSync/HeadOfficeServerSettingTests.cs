// The head office's server setting as its data-sync configuration screen saves it (frmConfigDataSyncHOViewModel.save:
// the Central Server IP its branches name, under its own company code), then Receive Data from BO
// (ReceiveDataFromBoOrchestrator: HoDataSyncEngine.ExchangeWithBranches with that setting) against the web services
// stand-in started by HeadOfficeExchangeTests.
using System;
using Controller.DTOs;
using Controller.Services;
using Domain.Entities;
using Controller.Constants;
using Xunit;
using static Tests.DataSync.HeadOfficeExchangeTests;

namespace Tests.DataSync
{
    [Collection("ContextFactory")]
    public class HeadOfficeServerSettingTests
    {
        [Fact]
        public void HeadOfficeGivenTheCentralServerIP_ReceivesTheAccountABranchSentThere()
        {
            string ip = new Uri(server.Value).Authority;
            var ho = new Side("C54", "", null);
            ho.Db.Master1Set.Add(new Master1Entity { Code = 1001, MasterType = MasterConstants.BRANCH_MAST, Name = "Pune" });
            ho.Db.SaveChanges();
            var bo = new Side("C54", "", "Pune").Open();
            bo.Cfg = new CentralServerConfigDTO { CentralSvrIP = ip, CompanyCode = "C54", BranchCode = "Pune" };
            string err = "";
            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Ravi Traders", ParentGroup = "Sundry Debtors" }, ref err), err);
            sendFromBranch(bo);

            ho.Open();
            DataSyncBOConfigService.SaveCentralServerConfig(new CentralServerConfigDTO { CentralSvrIP = ip, CompanyCode = "C54" });
            ho.Cfg = DataSyncBOConfigService.LoadCentralServerConfig();
            applyAtHeadOffice(ho, 1001);
            Assert.Equal("Sundry Debtors", new AccountService().getAccountByName("Ravi Traders")?.ParentGroup);
        }
    }
}
