using System.Collections.Generic;
using System.IO;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Rules under the e-way bill / e-invoice selection, transporter, IMS tagging and print-id screens.
    /// </summary>
    public class GstScreenRulesTests
    {
        [Fact]
        public void TransporterRowsNeedNameIdAValidGstinAndASixDigitPin()
        {
            var svc = new TransporterService(null);
            string err = "";
            Assert.False(svc.ValidateTransporterEntry("", "27AAPFU0939F1ZV", ref err));
            Assert.False(svc.ValidateTransporterEntry("Roadways", " ", ref err));
            Assert.True(svc.ValidateTransporterEntry("Roadways", "27AAPFU0939F1ZV", ref err));

            Assert.True(svc.ValidateGSTIN("27aapfu0939f1zv", ref err));
            Assert.False(svc.ValidateGSTIN("27AAPFU0939F1ZW", ref err));
            Assert.False(svc.ValidateGSTIN("27AAPFU0939F1Z", ref err));

            Assert.False(svc.ValidatePortEntry("INBOM1", "", ref err));
            Assert.True(svc.ValidatePincode("400001", ref err));
            Assert.False(svc.ValidatePincode("040001", ref err));
            Assert.False(svc.ValidatePincode("40001A", ref err));
        }

        [Fact]
        public void ImsActionsMapToItcStatusesAndIneligibleInputTypesKeepTheirs()
        {
            Assert.Equal("A", GSTFunc.GetIMSStatusStr2Val("Accepted"));
            Assert.Equal("N", GSTFunc.GetIMSStatusStr2Val("no action"));
            Assert.Equal(1, GSTFunc.GetITCStatusFromIMSAction("Accepted"));
            Assert.Equal(3, GSTFunc.GetITCStatusFromIMSAction("Rejected"));
            Assert.Equal(0, GSTFunc.GetITCStatusFromIMSAction("Pending"));
            Assert.Equal(2, GSTFunc.GetITCStatusFromInputType(1));
            Assert.Equal(1, GSTFunc.GetITCStatusFromInputType(3));
            Assert.Equal("Not to be Claimed", GSTFunc.GetITCStatusInt2Str(3));
            Assert.Equal("Pending", GSTFunc.GetITCStatusInt2Str(42));
            Assert.Equal(2, GSTFunc.GetSecStr2ValForIMS("b2ba"));
            Assert.Equal(0, GSTFunc.GetSecStr2ValForIMS("XYZ"));
        }

        [Fact]
        public void PrintIdsGiveTheirVoucherTypeAndChallansMatchTheirVoucherSide()
        {
            Assert.Equal(VoucherConstants.SALE, CommonFnc.prid2VchType(RepIDs.PRID_FAVCH_SALE));
            Assert.Equal(VoucherConstants.MATERIAL_RECEIPT, CommonFnc.prid2VchType(RepIDs.PRID_MR_MEMO));
            Assert.Equal(0, CommonFnc.prid2VchType(RepIDs.PRID_PAYMENT_REMINDER));

            var saleChallan = new ReferenceDTO { VchType = VoucherConstants.MATERIAL_ISSUE, TranType = 3 };
            var purcChallan = new ReferenceDTO { VchType = VoucherConstants.MATERIAL_RECEIPT, TranType = 3 };
            Assert.True(VchHelper.ValidChallanRefData(VoucherConstants.SALE, saleChallan));
            Assert.False(VchHelper.ValidChallanRefData(VoucherConstants.SALE, purcChallan));
            Assert.True(VchHelper.ValidChallanRefData(VoucherConstants.PURCHASE, purcChallan));
            Assert.False(VchHelper.ValidChallanRefData(VoucherConstants.PURCHASE, null));
        }

        [Fact]
        public void EWayBillSelectionBuildsItsReportOptionsAndClearsOnlyItsTempFolder()
        {
            RepOptionsDTO repOpt = null;
            List<int> option = null;
            var codes = new List<long> { 5, 7 };
            GSTFunc.BuildCheckEInvoiceDetailsRepOptions(codes, new System.DateTime(2025, 4, 1), new System.DateTime(2025, 4, 30), 3, true, 11, 1, 100, true, ref repOpt, ref option);
            Assert.Equal(RepIDs.RID_GST_EINV_GEN_IRN_DET, repOpt.RepID);
            Assert.Equal(codes, repOpt.SelectedVchCol);
            Assert.Equal(11, repOpt.tmpMCCode);
            Assert.True(repOpt.Bool1);
            GSTFunc.BuildCheckEWayBillDetailsRepOptions(codes, System.DateTime.Today, System.DateTime.Today, 0, false, 11, 2, 100, ref repOpt, ref option);
            Assert.Equal(0, repOpt.tmpMCCode);
            Assert.True(GSTFunc.InvVch(VoucherConstants.CR_NOTE));
            Assert.False(GSTFunc.InvVch(VoucherConstants.MATERIAL_ISSUE));

            string root = Path.Combine(Path.GetTempPath(), "ewbsel" + System.Guid.NewGuid().ToString("N"));
            string einv = GSTFunc.TempJsonFolder(root, true), ewb = GSTFunc.TempJsonFolder(root, false);
            Directory.CreateDirectory(einv);
            Directory.CreateDirectory(ewb);
            File.WriteAllText(Path.Combine(einv, "a.json"), "{}");
            File.WriteAllText(Path.Combine(ewb, "b.json"), "{}");
            GSTFunc.ClearTempJsonFolder(root, true);
            Assert.Empty(Directory.GetFiles(einv));
            Assert.Single(Directory.GetFiles(ewb));
            Directory.Delete(root, true);
        }
        [Fact]
        public void StockJournalNumberLimitMergedBatchesAndInventoryCostCentres()
        {
            var os = new OtherServices();
            var numbering = new VoucherNumberingDTO { NumberingType = (int)enuNumType.Automatic, SpecifyEndingNo = true, EndingNo = 100, WarningBeforeNoOfVchLeft = 5 };
            Assert.False(os.checkLimitationForAutomaticVchNo(new InvoiceDTO { AutoVchNo = 101 }, numbering, out string msg, out bool ask, System.DateTime.Today));
            Assert.True(os.checkLimitationForAutomaticVchNo(new InvoiceDTO { AutoVchNo = 97 }, numbering, out msg, out ask, System.DateTime.Today));
            Assert.True(ask);
            Assert.True(os.checkLimitationForAutomaticVchNo(new InvoiceDTO { AutoVchNo = 50 }, numbering, out msg, out ask, System.DateTime.Today));
            Assert.False(ask);
            numbering.NumberingType = (int)enuNumType.Manual;
            Assert.True(os.checkLimitationForAutomaticVchNo(new InvoiceDTO { AutoVchNo = 101 }, numbering, out msg, out ask, System.DateTime.Today));

            var kept = new ItemDetail { tmpItemBatchesDet = new List<BatchReference> { new BatchReference { BatchNo = "B1", Qty = 2 } } };
            var removed = new ItemDetail { tmpItemBatchesDet = new List<BatchReference> { new BatchReference { BatchNo = " b1 ", Qty = 3 }, new BatchReference { BatchNo = "B2", Qty = 1 } } };
            var merged = OtherServices.consolidateBatch(removed, kept);
            Assert.Equal(2, merged.Count);
            Assert.Equal(5, merged[0].Qty);
            Assert.Equal(2, merged[1].SrNo);

            var cc = new List<CCDataDTO> { new CCDataDTO() };
            Assert.True(CostCentreService.GetCCInputForInvVch(cc, 0, 0, VoucherConstants.STOCK_JOURNAL, (a, b, c, d, e, f) => throw new System.Exception("no popup")));
            Assert.False(CostCentreService.GetCCInputForInvVch(cc, 10, 10, VoucherConstants.STOCK_JOURNAL, (a, b, c, d, e, f) => (false, null)));
            Assert.True(CostCentreService.GetCCInputForInvVch(cc, 10, 10, VoucherConstants.STOCK_JOURNAL,
                (a, b, c, d, e, f) => (true, new List<CCDataDTO> { new CCDataDTO(), new CCDataDTO() })));
            Assert.Equal(2, cc.Count);
            Assert.All(cc, c => Assert.Equal(VoucherConstants.STOCK_JOURNAL, c.VchType));
        }
    }
}
