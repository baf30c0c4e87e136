using Controller.Helpers;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>Master Configuration (Config_Mast) on a new company, through MastConfigService as MastConfigViewModel loads and saves.</summary>
    public class MasterConfigurationTests
    {
        [Fact]
        public void NewCompanysType_LoadsEmptyAndSaves_YesNoFieldKeepsItsType()
        {
            var service = new MastConfigService(new MastConfigRepository(new InMemoryMasterDbContext()));
            var config = service.Load(6);
            Assert.Equal((3, 0, 20), (config.AddnInfo.Length, config.AddnInfo[0], config.OF.Length));

            // As populateDTOFromUI fills it from the grid's rows (type names as the grid lists them).
            config.NoOfFld = 1;
            config.OF[0] = "Imported";
            config.OFType[0] = MasterHelper.Name2DataType("Yes/No");
            string msg = "";
            Assert.True(service.Save(config, ref msg), msg);

            var back = service.Load(6);
            Assert.Equal(("Imported", "Y/N"), (back.OF[0], MasterHelper.DataType2Name(back.OFType[0])));
        }
    }
}
