using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// A party's GSTIN, e-mail, mobile and state as the account screen saves them, read back where billing,
    /// e-mail and GST read them: the account's address row.
    /// </summary>
    [Collection("ContextFactory")]
    public class PartyAddressDetailsTests
    {
        [Fact]
        public void PartyDetails_AreReadFromItsAddressRow_UntilModifiedAndDeleted()
        {
            var db = MasterLifecycleTests.company();
            db.Master1Set.Add(new Master1Entity { Code = 301, MasterType = 56, Name = "Maharashtra" });
            db.Master1Set.Add(new Master1Entity { Code = 302, MasterType = 56, Name = "Gujarat" });
            var accounts = new AccountService();
            var master = ServiceRegistry.Resolve<IMasterServiceRepository>();
            var accountRepo = ServiceRegistry.Resolve<IAccountRepository>();
            string err = "", gstin = "27AAAAA0000A1Z5";
            // The state by name alone, as imports give it; the account screen also gives its code.
            Assert.True(accounts.createAccount(new AccountDTO { Name = "Ravi Traders", ParentGroup = "Sundry Debtors",
                Address = new AddressDTO { GSTNo = gstin, Email = "ravi@example.com", Mobile = "9800000001", StateName = "Maharashtra" } }, ref err), err);
            int code = (int)accounts.getAccountByName("Ravi Traders").Code;

            Assert.Equal((gstin, "ravi@example.com", "9800000001", 301),
                (master.getGSTINForPartyCode(code), accountRepo.getEmailByMasterCode(code), accountRepo.getWhatsAppOrMobileByMasterCode(code, false), master.getStateCodeFromParty(code)));
            Assert.Equal("Ravi Traders", accounts.IsTin_GSTAlreadyExist(gstin, true));   // a second party with this GSTIN is refused
            Assert.Equal("", accounts.IsTin_GSTAlreadyExist(gstin, true, code));

            var loaded = accounts.getAccountByName("Ravi Traders");
            loaded.Address.GSTNo = "24BBBBB1111B1Z5";
            loaded.Address.Email = "accounts@ravi.example.com";
            loaded.Address.StateName = "Gujarat";
            loaded.Address.StateCode = CommonFnc.stateName2Code("Gujarat");   // as CustomerMastViewModel.populateDTO sets it
            Assert.True(accounts.modifyAccount("Ravi Traders", loaded, ref err), err);
            Assert.Equal(("24BBBBB1111B1Z5", "accounts@ravi.example.com", 302), (master.getGSTINForPartyCode(code), accountRepo.getEmailByMasterCode(code), master.getStateCodeFromParty(code)));
            Assert.Equal("", accounts.IsTin_GSTAlreadyExist(gstin, true));
            Assert.Single(db.MasterAddressInfoSet);

            Assert.True(new MasterService().deleteMasterByCode(code, ref err), err);
            Assert.Equal(("", "", 0), (master.getGSTINForPartyCode(code), accountRepo.getEmailByMasterCode(code), master.getStateCodeFromParty(code)));
            Assert.Empty(db.MasterAddressInfoSet);
        }
    }
}
