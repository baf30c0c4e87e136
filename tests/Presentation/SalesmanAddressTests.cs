// A salesman keeps its address through BrokerMastService. (The account page's group prompts run in
// FrmAccountOtherViewModel, which holds a WPF Page and cannot load under Mono: followed in code.)
using Controller.DTOs;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Vouchers;
using Xunit;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class SalesmanAddressTests : VoucherTestData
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
    }
}
