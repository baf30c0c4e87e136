using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Mapping of Masters (frmMappingofMasters): a master type picked from the page's list is turned into its type
    /// (txtMasterType_EntryDone, MastConfigService.MasterName2Type) and its Name / Mapped with rows are read
    /// (populateGridFromDb, OtherServices.LoadMappingDet).
    /// </summary>
    [Collection("Controller.ServiceRegistry")]
    public class MasterMappingPageTests
    {
        [Fact]
        public void PickedMasterTypeListsItsNameAndMappedWithRows()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 40, MasterType = 9, Name = "Freight" });
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            var services = new OtherServices();

            int billSundry = new MastConfigService().MasterName2Type("Bill Sundry");
            Assert.Equal(9, billSundry);
            Assert.True(services.SaveMappingDet(billSundry, new List<MasterMappingDTO> { new MasterMappingDTO { Name = "FRT", MappedWithCode = 40 } }));

            var row = services.LoadMappingDet(new MastConfigService().MasterName2Type("bill sundry")).Single();
            Assert.Equal(("FRT", "Freight"), (row.Name, row.MappedWithName));
        }
    }
}
