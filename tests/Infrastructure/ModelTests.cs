using System;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using Domain.Entities;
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

        /// <summary>The Access context's table scripts, with no connection (OleDb is not under Mono).</summary>
        private static AccessDbContext accessTables() => (AccessDbContext)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(AccessDbContext));

        [Fact]
        public void AccessTables_NumberTheirIdKeysAsSqlServerDoes_TheProgramsKeysStayPlain()
        {
            var ctx = accessTables();
            // EF reads these keys back from the database (IDENTITY on SQL Server): the user rights and checklists.
            foreach (var t in new[] { typeof(UserGeneralRightsEntity), typeof(UserLoginScheduleEntity), typeof(UserMasterControlRightsEntity),
                         typeof(UserMastVchPermissionsEntity), typeof(UserMenuPermissionsEntity), typeof(ChecklistEntity), typeof(ChecklistOldEntity) })
                Assert.Contains("[Id] COUNTER", ctx.CreateTableScript(t));
            // The program numbers these itself.
            Assert.Contains("[ID] LONG", ctx.CreateTableScript(typeof(MasterAddressInfoEntity)));
            Assert.Contains("[Code] LONG", ctx.CreateTableScript(typeof(Master1Entity)));
        }

        [Fact]
        public void CompanyModel_HasTheImagesTableTheImageRepositoryKeeps()
        {
            Assert.Contains("Images", MasterDbContext.ModelTables());
            var builder = new DbModelBuilder();
            MasterDbContext.ConfigureModel(builder);
            var images = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2012")).StoreModel.Container.EntitySets.Single(s => s.Table == "Images");
            Assert.Equal(new[] { "RecordType", "Code" }, images.ElementType.KeyMembers.Select(m => m.Name));
            Assert.Contains("[ImageData] LONGBINARY, [ImageName] MEMO", accessTables().CreateTableScript(typeof(ImagesEntity)));
        }
    }
}
