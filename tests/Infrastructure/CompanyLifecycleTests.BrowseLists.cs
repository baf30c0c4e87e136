// The master browse lists (CBrHelp1) on a company the program made: the SQL the browse builds is answered from the HELP1 /
// HELP2 rows the program keeps, by the columns the program's tables have (as the company database would answer it).
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.Common;
using Infrastructure.Repositories.EF;
using Tests.Services;
using Xunit;

namespace Tests.Infrastructure
{
    public partial class CompanyLifecycleTests
    {
        /// <summary>The rows of a table as the company database gives them to a SELECT of the browse.</summary>
        private static ADODB.Recordset select<T>(IEnumerable<T> rows, Match q)
        {
            var props = typeof(T).GetProperties().Where(p => p.GetCustomAttribute<NotMappedAttribute>() == null).ToList();
            var table = new DataTable();
            foreach (var p in props)
                table.Columns.Add(p.GetCustomAttribute<ColumnAttribute>()?.Name ?? p.Name, System.Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            foreach (var r in rows) table.Rows.Add(props.Select(p => p.GetValue(r) ?? (object)System.DBNull.Value).ToArray());
            var found = table.Select(q.Groups["where"].Value, q.Groups["order"].Value);
            var answer = table.Clone();
            foreach (var r in found.Take(q.Groups["top"].Success ? int.Parse(q.Groups["top"].Value) : found.Length)) answer.ImportRow(r);
            return new ADODB.Recordset(answer);
        }

        [Fact]
        public void BrowseLists_ListWhatTheCompanyKeeps()
        {
            createAndOpen("Alpha Traders");
            var db = companyDb("0001");
            var common = new RepoDouble<ICommonRepository>()
                .On("getRecordset", a =>
                {
                    var q = Regex.Match((string)a[0], @"^SELECT (TOP (?<top>\d+) )?.+? FROM (?<table>HELP\d) WHERE (?<where>.+?)( ORDER BY (?<order>.+))?$", RegexOptions.IgnoreCase);
                    return q.Groups["table"].Value.ToUpper() == "HELP1" ? select(db.Help1Set, q) : select(db.Help2Set, q);
                })
                .On("getBusyObjMS", a => BusyObj.ms).On("getBusyObjComp", a => BusyObj.comp).On("getBusyObjOS", a => BusyObj.os).On("getBusyObjCL", a => BusyObj.cl);
            string err = "";
            var ds = new DSMastService();
            Assert.True(ds.saveDSMast(MasterConstants.DS_MAST, new DSMastDTO { Name = "Festive 5%", NoOfDisc = 1 }, ref err), err);
            Assert.True(ds.saveDSMast(MasterConstants.DS_MAST, new DSMastDTO { Name = "Wholesale" }, ref err), err);
            Assert.True(ds.modifyDSMast(MasterConstants.DS_MAST, "Wholesale", new DSMastDTO { Name = "Wholesale 10%" }, ref err), err);
            Assert.True(new GroupService().CreateGroup(MasterConstants.AGRP_MAST, new GroupMastDTO { Name = "Agents", Alias = "AGT", ParentGroupName = "Sundry Creditors" }, ref err), err);
            Assert.True(new GroupService().CreateGroup(MasterConstants.AGRP_MAST, new GroupMastDTO { Name = "Advances Given", ParentGroupName = "Current Assets" }, ref err), err);
            Assert.True(new CCMastService().saveCCMaster(new CCMastDTO { Name = "Workshop" }, ref err), err);
            // A transport name typed on a voucher (frmGetTransportDetViewModel), a transporter (FrmTransporterID) and an
            // optional field's value of a voucher of series 301 (the date-wise optional fields screen).
            ServiceRegistry.Resolve<IInvoiceRepository>().AddToHelp2(0, 11, "Road Lines");
            Assert.True(new TransporterService().SaveTransporters(new List<GeneralDTO> { new GeneralDTO { S10 = "Fast Cargo", S11 = "" } }, ref err), err);
            db.Tran1Set.Add(new Tran1Entity { VchCode = 7, VchType = 9, VchSeriesCode = 301 });
            Assert.True(ServiceRegistry.Resolve<IGSTRepository>().saveVchOptionalFields(7, new VchOtherInfoDTO { OFValues = new List<string> { "", "Blue" }, OFCount = 2 }));

            ServiceRegistry.Register<ICommonRepository>(common.Instance);
            try
            {
                List<string> list(CBrHelp1 browse) => browse.GetList("", "", false).Cast<object>().Select(o => o.ToString()).ToList();
                CompanyConfig.intelliSenseType = 0;
                // ItemMastViewModel.LoadDiscountStructureNames (item-wise discount type 1).
                Assert.Equal(new[] { "Festive 5%", "Wholesale 10%" }, list(new CBrHelp1 { RecType = 24, MaxElmt = 100 }));
                Assert.Equal(new[] { "Festive 5%" }, list(new CBrHelp1 { RecType = 501, MaxElmt = 100 }));
                // FrmAccLedgerOptions' account range (107), its group range (2) and FrmExportMastData's account groups.
                Assert.Equal(new[] { "Cash", "Purchase", "Sales" }, list(new CBrHelp1 { MaxElmt = 100, ShowAllMasters = false, RecType = 107 }));
                var groups = list(new CBrHelp1 { MaxElmt = 100, ShowAllMasters = false, RecType = 2 });
                Assert.Subset(new HashSet<string>(groups), new HashSet<string> { "Agents", "AGT", "Advances Given", "Sundry Debtors" });
                Assert.Equal(new[] { "Advances Given", "Agents" }, list(new CBrHelp1 { MaxElmt = 10, RecType = 2 }).Take(2));
                Assert.Equal(new[] { "Workshop" }, list(new CBrHelp1 { MaxElmt = 9, RecType = MasterConstants.H1_CC }));
                // The transport name box / transporter grid, and F4 on the voucher's second optional field.
                Assert.Equal(new[] { "Fast Cargo", "Road Lines" }, list(new CBrHelp1 { MaxElmt = 5, RecType1 = 1, RecType2 = 11 }));
                Assert.Equal(new[] { "Blue" }, list(new CBrHelp1 { MaxElmt = 10, RecType1 = 1, RecType2 = 2, RecType3 = 301 }));
            }
            finally
            {
                ServiceRegistry.Register<ICommonRepository>(new CommonRepository());
            }
        }
    }
}
