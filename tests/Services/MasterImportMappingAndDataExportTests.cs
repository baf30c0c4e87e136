using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Import Masters from Excel (frmImportExcel): columns mapped through the screen's boxes, run by its processor;
    /// Export Data / Export Masters files counted by the Import Data screen's summary code.
    /// </summary>
    [Collection("Controller.ServiceRegistry")]
    public class MasterImportMappingAndDataExportTests
    {
        // The screen's constructor without its icons and engine object (WPF images do not load under Mono).
        private static frmImportExcelViewModel screen(short masterType)
        {
            var vm = (frmImportExcelViewModel)FormatterServices.GetUninitializedObject(typeof(frmImportExcelViewModel));
            vm.MasterType = masterType;
            foreach (string step in new[] { "initializeCollections", "loadFieldCatalogFromCom" })
                typeof(frmImportExcelViewModel).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);
            vm.AddNewMasters = true;
            return vm;
        }

        private static void map(frmImportExcelViewModel vm, string field, string col)
        {
            vm.SelectedItemField = field;
            vm.ExcelField = col;
            vm.addField(null);
        }

        // As the screen's import turns its picked fields into the processor's mappings.
        private static List<ImportExcelProcessor.Mapping> mappings(frmImportExcelViewModel vm) => vm.PickedFields
            .Select(p => new ImportExcelProcessor.Mapping { FieldName = p.PickedField, ExcelColumn = ImportExcelProcessor.ExcelColumnNameToNumber(p.Col) }).ToList();

        [Fact]
        public void TwoColumnsMappedThroughTheBoxesImportItemsWithTheirGroup()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 30, MasterType = 5, Name = "Stationery" });
            ServiceRegistry.Register<IItemRepository>(new ItemRepository(db));
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            var vm = screen(6);
            Assert.True(vm.IsGroupVisible);
            // Opening stock is offered under the names canBeSaved refuses outside the beginning year.
            Assert.Contains("ITEM_OP_STOCK_MAIN_UNIT", vm.ItemFieldsOptions);
            Assert.Contains("ITEM_OP_STOCK_ALT_UNIT", vm.ItemFieldsOptions);

            map(vm, "item_name", "a");
            map(vm, "ITEM_GROUP", "B");
            Assert.False(vm.IsGroupVisible);
            Assert.Equal(new[] { "ITEM_NAME:A", "ITEM_GROUP:B" }, vm.PickedFields.Select(p => p.PickedField + ":" + p.Col));
            Assert.DoesNotContain("ITEM_GROUP", vm.ItemFieldsOptions);
            map(vm, "ITEM_ALIAS", "B");                  // a column is mapped once
            Assert.Equal(2, vm.PickedFields.Count);

            vm.removeField(vm.PickedFields[1]);
            Assert.True(vm.IsGroupVisible);
            Assert.Contains("ITEM_GROUP", vm.ItemFieldsOptions);
            map(vm, "ITEM_GROUP", "B");

            string sheet = MasterImportTests.writeSheet(new[] { "Name", "Group" }, new[] { "Pen", "Stationery" }, new[] { "Ink", "Stationery" });
            var r = new ImportExcelProcessor().Run(6, sheet, 1, 2, 0, vm.AddNewMasters, vm.ModifyExistingMasters, mappings(vm),
                vm.ParentGroup, "Pcs", null, null, null, null, new ImportExcelProcessor.ImportOptions());

            Assert.Equal((2, 2, 0), (r.Processed, r.Succeeded, r.Failed));
            Assert.Equal(new int?[] { 30, 30 }, db.Master1Set.Where(m => m.MasterType == 6).Select(m => m.ParentGroupCode));
            Assert.Equal("Stationery", new ItemService().getItemByName("Ink").ParentGroup);
        }

        [Fact]
        public void AnAccountRowNamingAnUnknownGroupIsReportedAndNotSaved()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 5, MasterType = 1, Name = "Sundry Debtors" });
            ServiceRegistry.Register<IAccountRepository>(new AccountRepository(db));
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            var vm = screen(2);
            map(vm, "ACC_NAME", "A");
            map(vm, "ACC_GROUP", "B");
            Assert.False(vm.IsGroupVisible);

            var r = new ImportExcelProcessor().ImportRows(2, new[] { new[] { "Ravi", "Sundry Debtors" }, new[] { "Mohan", "Sundry Lenders" } }, 2,
                true, false, mappings(vm), null, null, null, new ImportExcelProcessor.ImportOptions());

            Assert.Equal((1, 1), (r.Succeeded, r.Failed));
            Assert.Contains("Row 3: Group 'Sundry Lenders' does not exist.", File.ReadAllText(r.ErrorLogPath));
            Assert.Null(new AccountService().getAccountByName("Mohan"));
            Assert.Equal("Sundry Debtors", new AccountService().getAccountByName("Ravi").ParentGroup);
        }

        // The Import Data screen's summary code (frmImportDataViewModel.readCounts) on an export file.
        private static Dictionary<int, long> summary(string file, string xpath, string typeTag, string ctrTag)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(file);
            var reader = FormatterServices.GetUninitializedObject(typeof(frmImportDataViewModel));
            return (Dictionary<int, long>)typeof(frmImportDataViewModel).GetMethod("readCounts", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(reader, new object[] { doc, xpath, typeTag, ctrTag });
        }

        [Fact]
        public void ExportedMastersAndVouchersAreCountedByTypeByTheImportDataScreen()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 10, MasterType = 1, Name = "Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = 2, Name = "Ram Traders", ParentGroupCode = 10 });
            db.Master1Set.Add(new Master1Entity { Code = 21, MasterType = 2, Name = "Shyam Stores", ParentGroupCode = 10 });
            db.Master1Set.Add(new Master1Entity { Code = 30, MasterType = 6, Name = "Pen" });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchNo = "1", Date = new DateTime(2025, 4, 2) });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, VchNo = "2", Date = new DateTime(2025, 4, 3) });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 3, VchType = 2, VchNo = "P1", Date = new DateTime(2025, 4, 3) });
            ServiceRegistry.Register<IMastListingRepository>(new MastListingRepository(db));
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            string masters = Path.GetTempFileName(), vouchers = Path.GetTempFileName();
            try
            {
                var info = new XmlMastersExportInfoDTO { FileName = masters };
                info.MasterDetCol.Add(new XmlMastDetDTO { MasterType = 2 });
                info.MasterDetCol.Add(new XmlMastDetDTO { MasterType = 6 });
                var svc = new DataExchangeXMLService();
                string log = "";
                Assert.True(svc.ExportMastersData2XML(info, svc.BuildWorkList(info, null), CancellationToken.None, ref log), log);
                string err = "";
                var vchInfo = new XMLVchExportInfoDTO { FileName = vouchers, VchDetCol = new List<XMLVchDetDTO> { new XMLVchDetDTO { VchType = 9 }, new XMLVchDetDTO { VchType = 2 } } };
                Assert.True(new InvoiceService(new InvoiceRepository(db)).exportVchData2XML(vchInfo, ref err), err);

                var mast = summary(masters, "//MastersSummary/MastersDet", "MasterType", "NoOfMasters");
                var vch = summary(vouchers, "//VchsSummary/VchDet", "VchType", "NoOfVch");
                Assert.Equal(new[] { "2:2", "6:1" }, mast.OrderBy(k => k.Key).Select(k => k.Key + ":" + k.Value));
                Assert.Equal(new[] { "2:1", "9:2" }, vch.OrderBy(k => k.Key).Select(k => k.Key + ":" + k.Value));
            }
            finally
            {
                File.Delete(masters);
                File.Delete(vouchers);
            }
        }

        // The Import Data screen's zip step (frmImportDataViewModel.expandFiles) on a zip made by the export.
        private static bool expand(string zipPath)
        {
            var vm = FormatterServices.GetUninitializedObject(typeof(frmImportDataViewModel));
            return (bool)typeof(frmImportDataViewModel).GetMethod("expandFiles", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(vm, new object[] { zipPath });
        }

        [Fact]
        public void AZipWithoutItsDataFileIsRefusedAndTheFileBesideItIsNotTakenForItsData()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "Other.DAT"), "<Other/>");
                DataExchangeXMLService.CompressToZip(Path.Combine(dir, "Other.DAT"));
                File.Move(Path.Combine(dir, "Other.ZIP"), Path.Combine(dir, "Data1.ZIP"));
                File.WriteAllText(Path.Combine(dir, "Data1.DAT"), "<Own/>");

                Assert.False(expand(Path.Combine(dir, "Data1.ZIP")));
                Assert.Equal("<Own/>", File.ReadAllText(Path.Combine(dir, "Data1.DAT")));

                File.WriteAllText(Path.Combine(dir, "Data2.DAT"), "<Data2/>");
                DataExchangeXMLService.CompressToZip(Path.Combine(dir, "Data2.DAT"));
                Assert.True(expand(Path.Combine(dir, "Data2.ZIP")));
                Assert.Equal("<Data2/>", File.ReadAllText(Path.Combine(dir, "Data2.DAT")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
