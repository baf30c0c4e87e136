// Issue 87: a salesman keeps its address through BrokerMastService, and choosing a group on the account page
// queues that group's prompts (FrmAccountOtherViewModel.ValidateGroup, which the page's group box calls).
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Vouchers;
using Xunit;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class AccountGroupPromptsAndSalesmanTests : VoucherTestData
    {
        [Fact]
        public void Salesman_SavedWithAnAddress_ReopensWithIt_AlsoAfterAModify()
        {
            var service = new BrokerMastService(new BrokerMastRepository(db));
            string msg = "";
            var dto = new BrokerMastDTO { Name = "Ravi", Address = new AddressDTO { Address1 = "12 MG Road", Address2 = "Pune", Mobile = "9876543210" } };
            Assert.True(service.createBroker(dto, ref msg), msg);
            Assert.Equal("12 MG Road", service.getBrokerByName("Ravi").Address.Address1);

            dto.Address.Address2 = "Mumbai";
            Assert.True(service.modifyBroker("Ravi", dto, ref msg), msg);
            var back = service.getBrokerByName("Ravi").Address;
            Assert.Equal(("12 MG Road", "Mumbai", "9876543210"), (back.Address1, back.Address2, back.Mobile));
        }

        [Fact]
        public void AccountGroup_ThePromptsChoiceFindsAPartyGroupAndAFixedAssetGroupByName()
        {
            // FrmAccountOtherViewModel holds a WPF Page, so Mono cannot load it: these are the lookups its
            // ValidateGroup makes to queue the credit-limit prompt (party) and the depreciation prompt (fixed asset).
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(116, 1, "Sundry Debtors");
            db.master(201, 1, "Retail Parties", 116);
            db.master(104, 1, "Fixed Assets");
            db.master(202, 1, "Plant", 104);
            db.master(301, 2, "Plant Account", 202);

            long party = MasterHelper.masterName2CodeIfExist("Retail Parties", (short)MasterType.Group);
            long asset = MasterHelper.masterName2CodeIfExist("Plant", (short)MasterType.Group);
            Assert.Equal((201L, 202L), (party, asset));
            Assert.Equal((true, false), (MasterHelper.ifParty(party), MasterHelper.ifFixedAsset(party)));
            Assert.Equal((false, true), (MasterHelper.ifParty(asset), MasterHelper.ifFixedAsset(asset)));
            Assert.Equal(0L, MasterHelper.masterName2CodeIfExist("Plant Account", (short)MasterType.Group));
        }
    }
}
