// A company's life from the start path: created through CompanyService as the company form saves it, listed,
// opened as the company screen opens it (DbConfigSetter), given its first account and modified. Access store:
// each year file of the data path is an in-memory database (a year file copied holds its source's path: a copy of it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Presentation.DatabaseInitializer;
using Xunit;

namespace Tests.Infrastructure
{
    [Collection("ContextFactory")]
    public partial class CompanyLifecycleTests : IDisposable
    {
        private readonly int savedProvider = GlobalVars.provider;
        private readonly string savedDataPath = GlobalVars.dataPath;
        private readonly Func<string, IMasterDbContext> savedOpen = ContextFactory.openAccessFile;
        private readonly Action<string> savedCreate = ContextFactory.createAccessFile;
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "life-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private readonly Dictionary<string, InMemoryMasterDbContext> files = new Dictionary<string, InMemoryMasterDbContext>();
        private readonly CompanyService service = new CompanyService();

        public CompanyLifecycleTests()
        {
            Directory.CreateDirectory(dataPath);
            GlobalVars.provider = Provider.access;
            GlobalVars.dataPath = dataPath;
            ContextFactory.createAccessFile = path => File.WriteAllText(path, Path.GetFullPath(path));
            ContextFactory.openAccessFile = fileDb;
            new DbConfigSetter().loadCompRep();
        }

        public void Dispose()
        {
            ContextFactory.openAccessFile = savedOpen;
            ContextFactory.createAccessFile = savedCreate;
            ContextFactory.SetThreadDbContext(null);
            GlobalVars.provider = savedProvider;
            GlobalVars.dataPath = savedDataPath;
            DbContextLifecycle.OpenFormLoadScopeFactory = null;
            DbContextLifecycle.OpenFinancialYearScopeFactory = null;
            DbContextLifecycle.FinancialYearAvailableCheck = null;
            Directory.Delete(dataPath, true);
        }

        private InMemoryMasterDbContext fileDb(string path)
        {
            path = Path.GetFullPath(path);
            if (!files.TryGetValue(path, out var db))
                files[path] = db = File.Exists(path) && files.TryGetValue(File.ReadAllText(path), out var source) ? copyOf(source) : new InMemoryMasterDbContext();
            return db;
        }

        private static InMemoryMasterDbContext copyOf(InMemoryMasterDbContext source)
        {
            var copy = new InMemoryMasterDbContext();
            var clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var set in typeof(IMasterDbContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
            {
                var rows = (IList)set.PropertyType.GetProperty("Local").GetValue(set.GetValue(copy));
                foreach (object row in (IEnumerable)set.GetValue(source)) rows.Add(clone.Invoke(row, null));
            }
            return copy;
        }

        private InMemoryMasterDbContext companyDb(string code) => fileDb(ContextFactory.GetAccessFilePath(code, 2025));

        /// <summary>The company XML as CreateCompanyViewModel.saveRec builds it.</summary>
        private static string companyXml(string name, string gstin) => new XElement("Company",
            new XElement("CompanyInfo", new XElement("CompanyName", name), new XElement("ShortName", ""), new XElement("PrintName", name),
                new XElement("BegFY", "01-04-2025"), new XElement("CurFY", "01-04-2025"), new XElement("BooksStart", "01-04-2025"),
                new XElement("DateType", "1"), new XElement("Address", "4 Mall Road"), new XElement("Country", "India"),
                new XElement("State", "Punjab"), new XElement("City", "Amritsar")),
            new XElement("VatGst", new XElement("EnableVatGstRep", true), new XElement("SalesTaxType", "GST"),
                new XElement("TypeOfDealer", "Regular"), new XElement("GSTNo", gstin)),
            new XElement("Accounts", new XElement("MSMEType", 0), new XElement("UdyamNo", ""))).ToString();

        private void createAndOpen(params string[] names)
        {
            string msg = "";
            foreach (string name in names)
                Assert.True(service.saveCompany(companyXml(name, ""), ref msg, false, 2025, dataPath), msg);
            new DbConfigSetter().setDbConfig("0001", 2025, dataPath);
        }

        [Fact]
        public void CreateListOpenModify_TouchesOnlyTheOpenCompany()
        {
            string msg = "";
            Assert.True(service.saveCompany(companyXml("Alpha Traders", "03AAACA1234A1Z5"), ref msg, false, 2025, dataPath), msg);
            Assert.True(service.saveCompany(companyXml("Beta Stores", ""), ref msg, false, 2025, dataPath), msg);

            var list = service.getCompanyList(dataPath);
            Assert.Equal(new[] { "Alpha Traders", "Beta Stores" }, list.Select(c => c.Name));
            CompanyInfoDTO alpha = list[0];
            Assert.Equal("0001", alpha.Code);
            Assert.Equal("03AAACA1234A1Z5", alpha.GSTNo);
            Assert.Equal("2025-26", alpha.CompFYStr);
            Assert.False(string.IsNullOrEmpty(alpha.GUID));
            Assert.NotEqual(alpha.GUID, list[1].GUID);

            // Opened as the company screen opens it.
            Assert.Equal(new[] { "2025" }, service.getAllFinYears(alpha.Code));
            new DbConfigSetter().setDbConfig(alpha.Code, 2025, dataPath);
            Assert.True(service.validateCompanyCreationDate(alpha.Code, 2025));
            service.loadCompanyConfig();
            service.loadCompSettings();
            Assert.Equal(alpha.GUID, CompanyConfig.compGUID);
            Assert.Equal("Alpha Traders", CompSettings.CompanyName);
            Assert.Equal(new DateTime(2025, 4, 1), CompSettings.BegFY);
            Assert.Equal("Punjab", CommonFnc.stateCode2Name(CompSettings.State));

            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Sharma & Sons", ParentGroup = "Sundry Debtors" }, ref msg), msg);
            Assert.Equal(116, companyDb("0001").Master1Set.Single(m => m.Name == "Sharma & Sons").ParentGroupCode);

            // 004 passes copyUsersFromLatestComp = true on SQL Server: the other company's users stay its own.
            companyDb("0002").UserProfileSet.Add(new UserProfileEntity { userId = 1, userName = "clerk" });
            Assert.True(service.modifyCompany(new CompanyDTO
            {
                CompanyName = "Alpha Traders Pvt Ltd", PrintName = "Alpha Traders Pvt Ltd", GSTNo = "03AAACA1234A1Z5", Address = "12 GT Road",
                Country = "India", State = "Punjab", BooksStart = new DateTime(2025, 4, 1), DateType = 1
            }, ref msg, true, dataPath), msg);
            Assert.Equal("Alpha Traders Pvt Ltd", CompSettings.CompanyName);
            Assert.Equal("12 GT Road", CompSettings.Address1);
            list = service.getCompanyList(dataPath);
            Assert.Equal(new[] { "Alpha Traders Pvt Ltd", "Beta Stores" }, list.Select(c => c.Name));
            Assert.Equal(alpha.GUID, list[0].GUID);
            Assert.Empty(companyDb("0001").UserProfileSet);
        }

        [Fact]
        public void CopyFromExistingCompany_KeepsTheNewCompanysOwnDetails()
        {
            createAndOpen("Alpha Traders", "Beta Stores");
            var alphaSettings = companyDb("0001").ConfigSet.Single(c => c.RecType == 112);
            alphaSettings.Value = alphaSettings.Value.Replace("</CompSettings>", "<QtyDecimal>3</QtyDecimal></CompSettings>");
            new DbConfigSetter().setDbConfig("0002", 2025, dataPath);
            string guid = service.getCompanyList(dataPath)[1].GUID;

            string err = "";
            Assert.True(service.copyFromExistingCompany("0001", false, true, ref err), err);
            service.loadCompanyConfig();
            service.loadCompSettings();

            Assert.Equal(3, CompSettings.QtyDecimal);
            Assert.Equal("Beta Stores", CompSettings.CompanyName);
            Assert.Equal(guid, CompanyConfig.compGUID);
            Assert.Equal(new[] { "Alpha Traders", "Beta Stores" }, service.getCompanyList(dataPath).Select(c => c.Name));
            Assert.Contains("<CompanyName>Alpha Traders</CompanyName>", companyDb("0001").ConfigSet.Single(c => c.RecType == 112).Value);
        }

        [Fact]
        public void ChangeFY_OpensTheOtherYearsDatabase()
        {
            createAndOpen("Alpha Traders");
            service.loadCompanyConfig();
            File.WriteAllText(ContextFactory.GetAccessFilePath("0001", 2026), "");

            // As the top bar's adminChangeFY switches to a year without carrying balances.
            string msg = "";
            double begFY = DateTime.ParseExact(CompanyConfig.curFY, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToOADate();
            Assert.True((bool)BusyObj.cl.CheckNepaliDateAsBegFY(begFY, CompanyConfig.dateType, ref msg), msg);
            Assert.True((bool)BusyObj.dataManager.NextYearExist);
            BusyObj.dataManager.ChangeFY((short)2026);
            service.refreshDbContextForFY(2026);

            Assert.Equal(2026, ContextFactory.fy);
            Assert.Same(fileDb(ContextFactory.GetAccessFilePath("0001", 2026)), ContextFactory.GetDbContext());
            Assert.False((bool)BusyObj.dataManager.NextYearExist);
        }

        [Fact]
        public void DefaultGstTypesAndTdsCategories_CreatedOnce()
        {
            createAndOpen("Alpha Traders");
            var db = companyDb("0001");

            Assert.True(service.createStPtTypes(1, 5, 12, false, true));
            Assert.True(service.createStPtTypes(1, 5, 12, false, true));
            Assert.Equal(4, db.Master1Set.Count(m => m.MasterType == MasterConstants.ST_MAST));
            Assert.Equal(4, db.Master1Set.Count(m => m.MasterType == MasterConstants.PT_MAST));
            STPTMastDTO local = new STPTMastService().getStPtMasterByName(MasterConstants.ST_MAST, "GST Local 12%");
            Assert.Equal(6, local.TaxPercent);
            Assert.Equal("SGST", local.TaxAccName1);
            Assert.Equal(106, db.Master1Set.Single(m => m.Name == "IGST").ParentGroupCode);

            Assert.True(service.createTDSCategories());
            Assert.True(service.createTDSCategories());
            Assert.Equal(8, db.Master1Set.Count(m => m.MasterType == MasterConstants.TDS_MAST));
            var contractors = new TDSMastService().getTDSMastByName(MasterConstants.TDS_MAST, "Payment to Contractors");
            Assert.Equal(new[] { 2.0, 1.0, 2.0, 2.0 }, contractors.TDSCategoryDetails.Select(d => d.TDSNormalRate));
        }
    }
}
