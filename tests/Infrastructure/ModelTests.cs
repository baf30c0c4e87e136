using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using Infrastructure.Database.DatabaseContext;
using Xunit;

namespace Tests.Infrastructure
{
    public class ModelTests
    {
        [Fact]
        public void CompanyModel_BuildsForSqlServer()
        {
            var builder = new DbModelBuilder();
            MasterDbContext.ConfigureModel(builder);
            var model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2012"));
            Assert.NotNull(model.Compile());
        }
    }
}
