using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>The GST debit/credit note sections and the voucher import's date reading.</summary>
    public class GstNoteAndImportDateTests
    {
        [Fact]
        public void NoteSectionTextAndNumberMapBothWaysAndUnknownIsNone()
        {
            string text = CommonFnc.SectionDrCrNoteInt2Str((int)ManualDrCrSection.deemedexport);
            Assert.Equal((short)ManualDrCrSection.deemedexport, CommonFnc.SectionDrCrNoteStr2Int(text.ToUpperInvariant()));
            Assert.Equal("", CommonFnc.SectionDrCrNoteInt2Str(0));
            Assert.Equal(0, CommonFnc.SectionDrCrNoteStr2Int("Something else"));
        }

        [Fact]
        public void ImportDatesAreDayFirstOrExcelSerialsAndImpossibleDatesAreRejected()
        {
            Assert.Equal(new DateTime(2026, 3, 5), ImportVchDateParser.Parse("05-03-2026"));
            Assert.Equal(new DateTime(2026, 3, 5), ImportVchDateParser.Parse("5/3/26"));
            Assert.Equal(new DateTime(2026, 3, 5), ImportVchDateParser.Parse(new DateTime(2026, 3, 5).ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture)));
            Assert.Null(ImportVchDateParser.Parse("31-02-2026"));
            Assert.Null(ImportVchDateParser.Parse(" "));
        }

        [Fact]
        public void ImportColumnNamesAreNumberedLikeTheSheetAndOthersAreRejected()
        {
            Assert.Equal(new[] { 1, 26, 27, 52, 703 }, new[] { "A", "z", "AA", "AZ", "AAA" }.Select(ImportExcelProcessor.ExcelColumnNameToNumber));
            Assert.Equal(new[] { 0, 0, 0 }, new[] { "", "A1", "ABCD" }.Select(ImportExcelProcessor.ExcelColumnNameToNumber));
        }
    }

    /// <summary>Export Masters: the chosen master types (under a chosen group) written to the XML data file.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class MasterExportTests
    {
        [Fact]
        public void OnlyMastersUnderTheChosenGroupAreWrittenWithTheirGroupName()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 10, MasterType = 1, Name = "Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 11, MasterType = 1, Name = "Creditors" });
            db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = 2, Name = "Ram Traders", ParentGroupCode = 10, Alias = "RT" });
            db.Master1Set.Add(new Master1Entity { Code = 21, MasterType = 2, Name = "Shyam Stores", ParentGroupCode = 11 });
            ServiceRegistry.Register<IMastListingRepository>(new MastListingRepository(db));
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            string file = Path.Combine(Path.GetTempPath(), "pb2-mast-export-" + Guid.NewGuid().ToString("N") + ".DAT");
            try
            {
                var info = new XmlMastersExportInfoDTO { FileName = file };
                info.MasterDetCol.Add(new XmlMastDetDTO { MasterType = 2, GrpCode = 10 });
                var svc = new DataExchangeXMLService();
                string log = "";

                bool ok = svc.ExportMastersData2XML(info, svc.BuildWorkList(info, null), CancellationToken.None, ref log);

                Assert.True(ok, log);
                var masters = XDocument.Load(file).Root.Elements("Master").ToList();
                Assert.Single(masters);
                Assert.Equal("Ram Traders", (string)masters[0].Element("Name"));
                Assert.Equal("RT", (string)masters[0].Element("Alias"));
                Assert.Equal("Debtors", (string)masters[0].Element("ParentGroupName"));
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }
    }
    /// <summary>Voucher import formats: the mapped columns and the key-field defaults saved with a format.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class ImportVchFormatStoreTests
    {
        [Fact]
        public void ColumnsAndKeyFieldsSavedWithAFormatComeBackAndAMissingFormatIsRefused()
        {
            ServiceRegistry.Register<IBankFeedRepository>(new BankFeedRepository(new InMemoryMasterDbContext()));
            var svc = new OtherServicesExt();
            Assert.True(svc.SaveImportVchFromExcelFormatName("Sales Fmt", 501, out string err), err);
            string error = "";
            var cols = new System.Collections.Generic.List<OtherServicesExt.ImportVchFormatField>
            {
                new OtherServicesExt.ImportVchFormatField { SrNo = 1, FldName = "VCH_NO", FldType = 2, ExcelColValue = "A" },
                new OtherServicesExt.ImportVchFormatField { SrNo = 2, FldName = "ITEM_NAME", FldType = 3, ExcelColValue = "C" },
            };
            Assert.True(svc.SaveImportVchFromExcelFormatConfig("Sales Fmt", 501, cols, ref error), error);
            Assert.True(svc.SaveImportVchFromExcelKeyField("Sales Fmt", 501, new GeneralDTO { L2 = 77, I1 = 1, S5 = "8471" }, out err), err);

            var loaded = svc.LoadImportVchFromExcelFormatConfig("Sales Fmt", 501);
            var key = svc.LoadImportVchFromExcelKeyField("Sales Fmt", 501);

            Assert.Equal(new[] { "VCH_NO:A", "ITEM_NAME:C" }, loaded.Select(f => f.FldName + ":" + f.ExcelColValue));
            Assert.Equal(3, loaded[1].FldType);
            Assert.Equal((77, (short)1, "8471"), (key.L2, key.I1, key.S5));
            Assert.False(svc.SaveImportVchFromExcelKeyField("No Such Fmt", 501, new GeneralDTO(), out _));
            Assert.Empty(svc.LoadImportVchFromExcelFormatConfig("No Such Fmt", 501));
        }
    }
    /// <summary>Branch office bulk voucher sync: chosen vouchers already sent are queued for the next upload again.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class BulkVoucherReQueueTests
    {
        [Fact]
        public void OnlyVouchersOfTheChosenSeriesInTheDateRangeAreSentAgain()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchSeriesCode = 5, Date = new DateTime(2026, 4, 2) });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, VchSeriesCode = 5, Date = new DateTime(2026, 6, 2) });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 3, VchType = 9, VchSeriesCode = 6, Date = new DateTime(2026, 4, 3) });
            var repo = new DataSyncBORepository(db);
            ServiceRegistry.Register<IDataSyncBORepository>(repo);
            repo.UpdateSyncStatusOfAllObjectsInBO(true);   // everything already sent

            int n = new BulkUpdationToHOService().ReQueueVouchers(
                new System.Collections.Generic.List<(int, System.Collections.Generic.IList<long>)> { (9, new System.Collections.Generic.List<long> { 5 }) },
                new DateTime(2026, 4, 1), new DateTime(2026, 4, 30));

            Assert.Equal(1, n);
            Assert.Equal(new[] { false, true, true }, new long[] { 1, 2, 3 }.Select(repo.IsVoucherSynced));
        }
    }
}
