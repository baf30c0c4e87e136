// The start path's database step: DbConfigSetter hands AssemblyLoader the company and year, which loads
// Infrastructure.dll from the program folder and calls InfrastructureInitializer.Initialize through reflection.
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Initializer;
using Presentation.DatabaseInitializer;
using Xunit;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class DbConfigSetterTests
    {
        [Fact]
        public void SetDbConfig_LoadsInfrastructureAndRegistersTheCompanyRepositories()
        {
            GlobalVars.provider = 2;
            new DbConfigSetter().setDbConfig("P010", 2024);

            Assert.True(InfrastructureInitializer.initialized);
            Assert.True(ContextFactory.isSqlDb);
            Assert.Contains("P010_2024", ((SqlServerDbContext)ContextFactory.GetDbContext()).Database.Connection.ConnectionString);
            Assert.NotNull(ServiceRegistry.Resolve<IUserRepository>());
        }

        [Fact]
        public void LoadCompRep_RegistersTheCompanyRepositoryTheStartPathResolves()
        {
            new DbConfigSetter().loadCompRep();

            Assert.NotNull(ServiceRegistry.Resolve<ICompanyRepository>());
        }
    }
}
