using System;
using System.Collections.Generic;
using System.IO;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Tests.Controller
{
    /// <summary>The Controller rules the screens (scheme check, bill sundry, broker, configuration, backup) rest on.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class PricingConfigAndBackupRulesTests
    {
        [Fact]
        public void CompoundDiscountResolvesToOneSimpleValue()
        {
            Assert.Equal(14.5, CommonFnc.GetSimpleDiscFromCompoundDiscWithSameNature(1, "10+5", 1), 6);
            Assert.Equal(15.5, CommonFnc.GetSimpleDiscFromCompoundDiscWithSameNature(2, "10+5", 1), 6);
            Assert.Equal(15, CommonFnc.GetSimpleDiscFromCompoundDiscWithSameNature(1, "10+5", 0), 6);
            Assert.Equal(14.5, CommonFnc.GetSimpleDiscFromCompoundDiscWithSameNature(1, "10PP+5PP", 1), 6);
            Assert.True(CommonFnc.CheckIfCompoundDiscDiffNature("10PP+5AB"));
            Assert.False(CommonFnc.CheckIfCompoundDiscDiffNature("10+5"));
            Assert.Equal("10+5", CommonFnc.GetCompoundDiscStrWithoutNotation("10PP+5AB"));
            string err = "";
            Assert.False(CommonFnc.ValidateCompoundDiscount("10+x", ref err));
            Assert.Contains("stage 2", err);
        }

        [Fact]
        public void BillSundryRoundOffFollowsItsType()
        {
            Assert.Equal(13, CommonFnc.GetRoundedOffBSAmt(12.3, 1, 1), 6);
            Assert.Equal(12, CommonFnc.GetRoundedOffBSAmt(12.7, 2, 1), 6);
            Assert.Equal(15, CommonFnc.GetRoundedOffBSAmt(12.5, 3, 5), 6);
            Assert.Equal(12.3, CommonFnc.GetRoundedOffBSAmt(12.3, 0, 1), 6);
        }

        [Fact]
        public void VoucherSchemeSlabIsTheNearestThatHolds()
        {
            var slabs = new List<SchemeDetailDTO>
            {
                new SchemeDetailDTO { Basis = 2, Amount = 1000 },
                new SchemeDetailDTO { Basis = 2, Amount = 5000 },
                new SchemeDetailDTO { Basis = 1, Amount = 500 },
            };
            var svc = new SchemeApplicationService();
            Assert.Equal(1, svc.GetVchSMBestMatchPos(6000, slabs));
            Assert.Equal(2, svc.GetVchSMBestMatchPos(400, slabs));
            Assert.Equal(-1, svc.GetVchSMBestMatchPos(400, new List<SchemeDetailDTO> { slabs[0] }));
            Assert.Equal("10+5", SchemeApplicationService.AppendSMDiscInCompDisc("10", "5"));
            Assert.Equal("5", SchemeApplicationService.AppendSMDiscInCompDisc("", "5"));
        }

        [Fact]
        public void BrokerageAmountByMode()
        {
            int saved = CompSettings.CurDecimal;
            CompSettings.CurDecimal = 2;
            try
            {
                var os = new OtherServices();
                Assert.Equal(20, os.getCalculatedBrokerageAmt((int)eBrokerage.Percentage, 1000, 2, 0, 0, 0), 6);
                Assert.Equal(7, os.getCalculatedBrokerageAmt((int)eBrokerage.Amount, 1000, 7, 0, 0, 0), 6);
                Assert.Equal(15, os.getCalculatedBrokerageAmt((int)eBrokerage.Qty, 1000, 3, 5, 9, 9), 6);
                Assert.Equal(27, os.getCalculatedBrokerageAmt((int)eBrokerage.AltQty, 1000, 3, 5, 9, 1), 6);
            }
            finally { CompSettings.CurDecimal = saved; }
        }

        [Fact]
        public void ConfigurationNamesRoundTripAndRejectUnknown()
        {
            Assert.Equal(2, CommonFnc.dateFormatName2Code(CommonFnc.dateFormatCode2Name(2)));
            Assert.Equal("24 Hours", CommonFnc.timeFormatCode2Name(2));
            Assert.Equal(3, CommonFnc.tdsRoundOffTypeName2Code("Automatic"));
            Assert.Equal(4, CommonFnc.brokerageModeMode2Code("Per Pack.Qty."));
            Assert.Equal((int)DataType.DecimalNo, CommonFnc.name2DataType(CommonFnc.dataType2Name((int)DataType.DecimalNo)));
            Assert.Equal((int)DataType.None, CommonFnc.name2DataType("Bogus"));
        }

        [Fact]
        public void AccessBackupZipsTheCompanyFolderAndRecordsIt()
        {
            string root = Path.Combine(Path.GetTempPath(), "pbbkp" + Guid.NewGuid().ToString("N"));
            string savedPath = GlobalVars.dataPath, savedUser = GlobalVars.currUser;
            int savedProvider = GlobalVars.provider;
            try
            {
                Directory.CreateDirectory(Path.Combine(root, "data", "Comp0001"));
                File.WriteAllText(Path.Combine(root, "data", "Comp0001", "db1.bds"), "data");
                File.WriteAllText(Path.Combine(root, "data", "Comp0001", "lock.$$s"), "temp");
                GlobalVars.dataPath = Path.Combine(root, "data") + Path.DirectorySeparatorChar;
                GlobalVars.provider = Provider.access;
                GlobalVars.currUser = "admin";
                string target = Path.Combine(root, "bkp");
                var svc = new BackupRestoreService();
                Assert.True(svc.CheckAccessOnServerPath(root).Item1);
                svc.BackupDatabase(target, "Comp0001", "2024-25", null, "Acme Traders", null);

                var meta = svc.ReadBackupMetadata(target);
                Assert.Equal("Acme Traders", meta.CompanyName);
                Assert.Equal("2024", meta.FinYear);
                var names = new List<string>();
                using (var zip = new ZipFile(Path.Combine(target, "DATA.ZIP")))
                    foreach (ZipEntry e in zip) names.Add(e.Name);
                Assert.Contains("db1.bds", names);
                Assert.DoesNotContain("lock.$$s", names);
                Assert.Null(svc.ReadBackupMetadata(Path.Combine(root, "data")));
            }
            finally
            {
                GlobalVars.dataPath = savedPath;
                GlobalVars.provider = savedProvider;
                GlobalVars.currUser = savedUser;
                try { Directory.Delete(root, true); } catch { }
            }
        }
    
        /// <summary>A format store in memory: formats by type and name with their fields.</summary>
        private sealed class FormatStore : IBankFeedRepository
        {
            public readonly Dictionary<string, List<OtherServicesExt.ImportBankStatementFormatField>> Formats = new Dictionary<string, List<OtherServicesExt.ImportBankStatementFormatField>>();
            private static string key(string name, short type) => type + "|" + name;
            public bool DeleteImportBankStatementFormat(string n, short t, out string e) { e = ""; return Formats.Remove(key(n, t)); }
            public List<string> GetImportBankStatementFormatNames(short t)
            {
                var names = new List<string>();
                foreach (var k in Formats.Keys) if (k.StartsWith(t + "|")) names.Add(k.Substring(k.IndexOf('|') + 1));
                return names;
            }
            public bool SaveImportBankStatementFormatName(string n, short t, out string e) { e = ""; Formats[key(n, t)] = new List<OtherServicesExt.ImportBankStatementFormatField>(); return true; }
            public bool LoadImportBankStatementFormatConfig(string n, short t, out List<OtherServicesExt.ImportBankStatementFormatField> f, out int row, out string e)
            { e = ""; row = 1; return Formats.TryGetValue(key(n, t), out f); }
            public bool SaveImportBankStatementFormatConfig(string n, short t, List<OtherServicesExt.ImportBankStatementFormatField> f, int row, out string e)
            { e = ""; if (!Formats.ContainsKey(key(n, t))) { e = "no format"; return false; } Formats[key(n, t)] = f; return true; }
            public bool SaveBankFeedMapping(string b, string a, string n, out string e) { e = ""; return true; }
            public bool UpdateBankFeedMapping(string b, string oa, string na, string on, string nn, out string e) { e = ""; return true; }
            public bool DeleteBankFeedMapping(string b, string a, string n, out string e) { e = ""; return true; }
            public bool UpdateImportBankStatementFormat(string n, string nn, short t, out string e) { e = ""; return false; }
            public bool UpdateBankFeedMapping(int m, int a, int v, string r, string u, string d, out string e) { e = ""; return false; }
            public bool DeleteBankFeedMapping(int m, int v, string r, out string e) { e = ""; return false; }
            public GeneralDTO LoadImportVchKeyField(string n, short t) => null;
            public bool SaveImportVchKeyField(string n, short t, GeneralDTO k, out string e) { e = ""; return true; }
        }

        [Fact]
        public void VoucherImportFormatSurvivesACopyToDiskAndBack()
        {
            var saved = ServiceRegistry.IsRegistered<IBankFeedRepository>() ? ServiceRegistry.Resolve<IBankFeedRepository>() : null;
            var store = new FormatStore();
            ServiceRegistry.Register<IBankFeedRepository>(store);
            try
            {
                int prid = RepIDs.PRID_IMPORT_SALE_VOUCHER_FROM_EXCEL;
                var svc = new OtherServicesExt();
                string err = "";
                Assert.True(svc.SaveImportVchFromExcelFormatName("Fmt A", prid, out err));
                Assert.True(svc.SaveImportVchFromExcelFormatConfig("Fmt A", prid, new List<OtherServicesExt.ImportVchFormatField>
                {
                    new OtherServicesExt.ImportVchFormatField { SrNo = 1, FldType = 2, FldName = "VchNo", FldCaption = "Invoice No", ExcelColValue = "A" },
                    new OtherServicesExt.ImportVchFormatField { SrNo = 2, FldType = 3, FldName = "Item", FldCaption = "Item Name", ExcelColValue = "C" },
                }, ref err));

                var lines = svc.CopyImportVchFromExcelFormat2Disk(prid, "Fmt A", out err);
                Assert.Equal(3, lines.Count);
                Assert.Equal("Fmt A", lines[0].Split('\u00FF')[1]);

                Assert.True(svc.CopyImportVchFromExcelFormatFromDisk("Fmt B", prid, lines, out err));
                var copied = svc.LoadImportVchFromExcelFormatConfig("Fmt B", prid);
                Assert.Equal(2, copied.Count);
                Assert.Equal("Item Name", copied[1].FldCaption);
                Assert.Equal("C", copied[1].ExcelColValue);

                Assert.False(svc.CopyImportVchFromExcelFormatFromDisk("Fmt C", prid, new List<string> { lines[0], "garbage" }, out err));
                Assert.Equal("", OtherServicesExt.RepID2ImportFormatFileName(RepIDs.PRID_JOURNAL_REG));
                Assert.Equal("IMPVCH240.FMT", OtherServicesExt.RepID2ImportFormatFileName(prid));
            }
            finally
            {
                if (saved != null) ServiceRegistry.Register(saved);
            }
        }
    }
}
