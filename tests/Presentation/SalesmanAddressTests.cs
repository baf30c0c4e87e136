// A salesman keeps its address through BrokerMastService. (The account page's group prompts run in
// FrmAccountOtherViewModel, which holds a WPF Page and cannot load under Mono: followed in code.)
using System.Reflection;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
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

        [Fact]
        public void SalesmanScreen_TenDigitWhatsAppStartingWith91_GetsTheIndianPrefix()
        {
            int country = CompSettings.Country;
            CompSettings.Country = (int)global::Domain.Enums.bmCountry.bmcIndia;
            try
            {
                var vm = Bare.bare<SalesmanViewModel>();
                var dto = new BrokerMastDTO();
                typeof(SalesmanViewModel).GetField("_dto", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, dto);
                vm.WhatsApp = "9123456789";
                Bare.call(vm, "populateDTO");
                Assert.Equal("919123456789", dto.Address.WhatsAppNo);
            }
            finally { CompSettings.Country = country; }
        }
    }
}
