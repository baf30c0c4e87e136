using System;
using System.Collections.Generic;
using System.IO;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Tests.PB
{
    /// <summary>The Controller rules the pB screens (scheme check, bill sundry, broker, configuration, backup) rest on.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class PBScreenRulesTests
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
    }
}
