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

        [Fact]
        public void CreateTableScript_OneColumnPerField_KeysTheScreensDoNotRewrite()
        {
            using (var ctx = new SqlServerDbContext("Server=127.0.0.1;Database=none"))
            {
                // guid/Guid, formatname/Formatname... read the same fields: a second column of the same
                // name (SQL Server ignores case) would make CREATE TABLE fail.
                string script = ctx.CreateTableScript(typeof(global::Domain.Entities.BarcodePrintFormatEntity));
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(script, @"\[guid\]", System.Text.RegularExpressions.RegexOptions.IgnoreCase));
            }
            // Layouts are renamed in place, so the name may not be part of their key.
            Assert.Equal(new[] { "Guid" }, MasterDbContext.KeyOf(typeof(global::Domain.Entities.BarcodePrintFormatEntity)));
        }
    }
}
