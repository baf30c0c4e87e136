// The master browse list (CBrHelp1) as the item master fills its discount structures with it: the engine objects it
// makes and the company's settings it reads, with the company's HELP1 rows given by the common repository.
using System.Data;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using Controller.BusyObjects;
using Infrastructure.Initializer;
using Infrastructure.Repositories.Common;
using Tests.Infrastructure;
using Tests.Services;
using Xunit;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class MasterBrowseListTests
    {
        [Fact]
        public void DiscountStructureList_FilledWithTheCompanysStructures()
        {
            InfrastructureInitializer.RegisterRepositories(new InMemoryMasterDbContext());
            CompanyConfig.intelliSenseType = 0;
            var help1 = new DataTable();
            help1.Columns.Add("NAMEALIAS", typeof(string));
            help1.Columns.Add("STATUS", typeof(short));
            help1.Rows.Add("Festive 5%", (short)0);
            help1.Rows.Add("Old Scheme", (short)1);
            help1.Rows.Add("Wholesale 10%", (short)0);
            var common = new RepoDouble<ICommonRepository>()
                .On("getRecordset", a => new ADODB.Recordset(help1))
                .On("getBusyObjMS", a => BusyObj.ms).On("getBusyObjComp", a => BusyObj.comp)
                .On("getBusyObjOS", a => BusyObj.os).On("getBusyObjCL", a => BusyObj.cl);
            ServiceRegistry.Register<ICommonRepository>(common.Instance);
            try
            {
                // ItemMastViewModel.LoadDiscountStructureNames with item-wise discount type 1.
                var brHelp = new CBrHelp1();
                brHelp.RecType = 24;
                brHelp.MaxElmt = 100;
                var names = brHelp.GetList("", "", false);

                Assert.Equal(new object[] { "Festive 5%", "Wholesale 10%" }, new[] { names[1], names[2] });
                Assert.Equal(2, names.Count);
                Assert.Contains(common.Calls, c => c.StartsWith("getRecordset(SELECT TOP 100 * FROM HELP1 WHERE MASTERSERIES = 0 AND RECTYPE = 24 AND STATUS = 0"));
            }
            finally
            {
                ServiceRegistry.Register<ICommonRepository>(new CommonRepository());
            }
        }
    }
}
