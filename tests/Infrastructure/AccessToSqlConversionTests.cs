// The data conversion page's import of an Access company into the local SQL Server, through the IDataConversionService the
// program registers; both stores are in-memory databases (Access: one per year file, SQL Server: one per database).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Controller.Authorization.AuthServices;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF;
using Presentation.DatabaseInitializer;
using Xunit;

namespace Tests.Infrastructure
{
    [Collection("ContextFactory")]
    public class AccessToSqlConversionTests : IDisposable
    {
        private readonly int savedProvider = GlobalVars.provider;
        private readonly string savedEdition = CommonFnc.readModelFromRegistry(), savedModel = GlobalVars.productModel;
        private readonly Func<string, IMasterDbContext> savedOpen = ContextFactory.openAccessFile;
        private readonly Action<string> savedCreate = ContextFactory.createAccessFile;
        private readonly Func<string, int, IMasterDbContext> savedSql = DataConversionService.createSqlDatabase;
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "conv-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private readonly Dictionary<string, InMemoryMasterDbContext> files = new Dictionary<string, InMemoryMasterDbContext>();
        private readonly Dictionary<string, InMemoryMasterDbContext> sqlDatabases = new Dictionary<string, InMemoryMasterDbContext>();

        public AccessToSqlConversionTests()
        {
            Directory.CreateDirectory(dataPath);
            GlobalVars.provider = Provider.access;
            ContextFactory.createAccessFile = path => File.WriteAllText(path, "");
            ContextFactory.openAccessFile = path =>
            {
                path = Path.GetFullPath(path);
                if (!files.TryGetValue(path, out var db)) files[path] = db = new InMemoryMasterDbContext();
                return db;
            };
            DataConversionService.createSqlDatabase = (code, year) =>
                sqlDatabases.ContainsKey(code + "_" + year) ? null : sqlDatabases[code + "_" + year] = new InMemoryMasterDbContext();
            new DbConfigSetter().loadCompRep();
        }

        public void Dispose()
        {
            ContextFactory.openAccessFile = savedOpen;
            ContextFactory.createAccessFile = savedCreate;
            DataConversionService.createSqlDatabase = savedSql;
            GlobalVars.provider = savedProvider;
            GlobalVars.productModel = savedModel;
            CommonFnc.writeModelToRegistry(savedEdition);
            Directory.Delete(dataPath, true);
        }

        [Fact]
        public void AccessCompany_MastersAndVouchersAreOnSqlServerUnderTheNextFreeCode_AndTheDataSettingsNameSqlServer()
        {
            string err = "";
            var xml = new XElement("Company", new XElement("CompanyInfo", new XElement("CompanyName", "Alpha Traders"), new XElement("BegFY", "01-04-2025"),
                new XElement("CurFY", "01-04-2025"), new XElement("BooksStart", "01-04-2025"), new XElement("Country", "India")));
            Assert.True(new CompanyService().saveCompany(xml.ToString(), ref err, false, 2025, dataPath), err);
            var access = ContextFactory.openAccessFile(Path.Combine(dataPath, "0001", "DB2025.bds"));
            access.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 14, VchNo = "R-1", Date = new DateTime(2025, 6, 10) });
            access.Tran2Set.Add(new Tran2Entity { VchCode = 1, RecType = 1, SrNo = 1, MasterCode1 = 10, Value1 = 500 });
            access.UserProfileSet.Add(new UserProfileEntity { userId = 1, userName = "ANIL", password = new PasswordService().hashPassword("secret") });
            sqlDatabases["0001_2025"] = new InMemoryMasterDbContext();
            GlobalVars.provider = Provider.mssql;

            var service = ServiceRegistry.Resolve<IDataConversionService>();
            var company = service.GetSourceAccessCompanies(dataPath, ref err).Single();
            Assert.Equal(("Alpha Traders", "0001"), (company.CompanyName, company.DatabaseName));
            Assert.False(service.CheckReadyForImportFromAccess(dataPath, "Alpha Traders", true, "ANIL", "wrong", ref err));
            Assert.True(service.CheckReadyForImportFromAccess(dataPath, "Alpha Traders", true, "ANIL", "secret", ref err), err);
            Assert.True(service.ConvertCompanyFromAccess(dataPath, "Alpha Traders", ref err), err);

            var sql = sqlDatabases["0002_2025"];
            Assert.Equal(access.Master1Set.Select(m => m.Name), sql.Master1Set.Select(m => m.Name));
            Assert.Equal("R-1", sql.Tran1Set.Single().VchNo);
            Assert.Equal(500, sql.Tran2Set.Single().Value1);
            Assert.Equal("ANIL", sql.UserProfileSet.Single().userName);
            Assert.Empty(sqlDatabases["0001_2025"].Master1Set);

            // The data settings now name SQL Server: the start reads them so, and opens companies from there.
            GlobalVars.provider = Provider.access;
            CommonFnc.setBusyEnv();
            Assert.Equal((Provider.sqlserver, "EC"), (GlobalVars.provider, GlobalVars.productModel));
        }
    }
}
