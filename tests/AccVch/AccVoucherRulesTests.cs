using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.OCR;
using Controller.Printing.Barcode_Printing.Services;
using Controller.Registry;
using Controller.Services;
using Domain.Constants;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.AccVch
{
    /// <summary>The Controller rules the account voucher screens (payments, receipts, journals, contra) rest on.</summary>
    [Collection("ContextFactory")]
    public class AccVoucherRulesTests
    {
        [Fact]
        public void AutoNumberFollowsTheLastNumberOfTheSeriesWithPrefixPaddingAndSuffix()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 19, VchSeriesCode = 5, Date = new DateTime(2025, 4, 2), VchNo = "P/007", AutoVchNo = 7 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 19, VchSeriesCode = 5, Date = new DateTime(2025, 4, 3), VchNo = "P/012", AutoVchNo = 12 });
            bool had = ServiceRegistry.IsRegistered<IVoucherNumberingRepository>();
            var old = had ? ServiceRegistry.Resolve<IVoucherNumberingRepository>() : null;
            var repo = new VoucherNumberingRepository(db);
            var numbering = new VoucherNumberingDTO { VSCode = 5, NumberingType = (int)enuNumType.Automatic, Prefix = "P/", NoOfDigits = 3, StartingNo = 1 };
            string err = "";
            Assert.True(repo.modify(numbering, ref err));
            ServiceRegistry.Register<IVoucherNumberingRepository>(repo);
            try
            {
                string vchNo = "";
                Assert.Equal(13, VchHelper.GenerateAutoVchNumber(numbering, ref vchNo, new DateTime(2025, 4, 10)));
                Assert.Equal("P/013", vchNo);

                // A number already given to the voucher and not below the next one is kept.
                Assert.Equal(20, VchHelper.GenerateAutoVchNumber(numbering, ref vchNo, new DateTime(2025, 4, 10), 20));
                Assert.Equal("P/020", vchNo);

                // Manual numbering leaves the typed number alone.
                string typed = "X1";
                numbering.NumberingType = (int)enuNumType.Manual;
                Assert.Equal(0, VchHelper.GenerateAutoVchNumber(numbering, ref typed, new DateTime(2025, 4, 10)));
                Assert.Equal("X1", typed);
            }
            finally { if (had) ServiceRegistry.Register(old); }
        }

        [Fact]
        public void BlankRowsAreAllowedOnlyAtTheEndOfTheGrid()
        {
            var rows = new List<string> { "Cash", "", "Bank", "" };
            Assert.False(CommonFnc.ValidateNoBlankRowsInBetween(rows, string.IsNullOrEmpty, out int blank));
            Assert.Equal(1, blank);
            Assert.True(CommonFnc.ValidateNoBlankRowsInBetween(new List<string> { "Cash", "Bank", "", "" }, string.IsNullOrEmpty, out _));
        }

        [Fact]
        public void BlankVoucherNumberIsRefusedAllowedOrWarnedAsTheSeriesSays()
        {
            var service = new InvoiceService((IInvoiceRepository)null);
            var numbering = new VoucherNumberingDTO { NumberingType = (int)enuNumType.Manual, BlankBillNo = (int)enuBlankActionType.NotAllowed };
            var r = service.checkForBlankDuplicateVchNo(numbering, 0, 0, " ", 1, 19);
            Assert.False(r.IsValid);

            numbering.BlankBillNo = (int)enuBlankActionType.ErrorIfBlank;
            r = service.checkForBlankDuplicateVchNo(numbering, 0, 0, "", 1, 19);
            Assert.True(r.IsValid);
            Assert.True(r.ShowWarning);

            numbering.BlankBillNo = (int)enuBlankActionType.Allowed;
            Assert.True(service.checkForBlankDuplicateVchNo(numbering, 0, 0, "", 1, 19).IsValid);

            // Series without numbering are not checked at all.
            numbering.NumberingType = (int)enuNumType.NotRequired;
            numbering.BlankBillNo = (int)enuBlankActionType.NotAllowed;
            Assert.True(service.checkForBlankDuplicateVchNo(numbering, 0, 0, "", 1, 19).IsValid);
        }

        [Fact]
        public void CostCentresAreAskedOnlyForRowsWhoseAllocationsDoNotTotalTheAmount()
        {
            var keeps = new AccountDTO { CostCenterApplicable = true };
            var rows = CostCentreService.ToSignedAmounts(new List<AccDetail>
            {
                new AccDetail { AccountName = "Rent", AmountType = 1, AmtMainCur = 500, tmpAccMast = keeps },
                new AccDetail { AccountName = "Cash", AmountType = 2, AmtMainCur = 500, tmpAccMast = new AccountDTO() },
            });
            Assert.Equal(-500, rows[0].AmtMainCur);   // debit negative, as the popup keeps it
            Assert.Equal(500, rows[1].AmtMainCur);

            var cc = new List<CCDataDTO>();
            var asked = new List<string>();
            Assert.True(CostCentreService.GetCCDetInVch(rows, cc, 19, (acc, amt, existing, vchType, inv) =>
            {
                asked.Add(acc);
                return (true, new List<CCDataDTO> { new CCDataDTO { CCName = "Office", AmtMainCur = amt } });
            }));
            Assert.Equal(new[] { "Rent" }, asked);
            Assert.Single(cc);

            // Allocations that already total the amount are not asked again; a cancelled popup stops the save.
            Assert.True(CostCentreService.GetCCDetInVch(rows, cc, 19, (a, b, c, d, e) => throw new InvalidOperationException()));
            rows[0].AmtMainCur = -700;
            Assert.False(CostCentreService.GetCCDetInVch(rows, cc, 19, (a, b, c, d, e) => (false, null)));

            // Allocations of a changed amount or of a row gone from the voucher are dropped.
            CostCentreService.RemoveOrphanCCEntries(cc, rows);
            Assert.Empty(cc);
            cc.Add(new CCDataDTO { AccName = "Travel", AmtMainCur = -10 });
            CostCentreService.RemoveOrphanCCEntries(cc, rows, false);
            Assert.Empty(cc);
        }

        [Fact]
        public void GstAppliesToVouchersFromItsStartDate()
        {
            bool old = global::Controller.Constants.CompSettings.ApplicableGSTIndia;
            global::Controller.Constants.CompSettings.ApplicableGSTIndia = true;
            try
            {
                var gst = new GSTAdvanceService((IGSTAdvanceRepository)null);
                Assert.False(gst.ifVoucherBelongToGST(new DateTime(2017, 6, 30), 1));
                Assert.True(gst.ifVoucherBelongToGST(new DateTime(2017, 7, 1), 1));
                Assert.Equal(global::Controller.Constants.LocType.Local, (global::Controller.Constants.LocType)gst.initVchGSTSum().LocType);
            }
            finally { global::Controller.Constants.CompSettings.ApplicableGSTIndia = old; }
        }

        [Fact]
        public void LabelDesignerCodesReadAsTheirConstantsAndBack()
        {
            Assert.Equal("Item Name", BarCodeService.BCDF2Str(BCConstants.BC_DF_ITEM_NAME));
            Assert.Equal(BCConstants.BC_DF_MRP, BarCodeService.Str2BCDF("mrp", out bool found));
            Assert.True(found);
            Assert.Equal(-1, BarCodeService.Str2BCDF("no such field", out found));
            Assert.False(found);
            Assert.Equal("Serialno", BarCodeService.BCImageValue2Str(BCConstants.BC_SERIALNO_IMAGE));
            Assert.True(BarCodeService.isDataFieldNumeric(BCConstants.BC_DF_SALES_PRICE));
            Assert.False(BarCodeService.isDataFieldNumeric(BCConstants.BC_DF_ITEM_NAME));
        }

        [Fact]
        public void ScanPayloadFieldsAreReadByPathAndFileNamesLoseForbiddenCharacters()
        {
            var unmapped = new OcrUnmappedDataDTO { OriginalPayload = Newtonsoft.Json.Linq.JObject.Parse("{\"voucher_details\":{\"notes\":\"Paid rent\"}}") };
            Assert.Equal("Paid rent", unmapped.Get(new[] { "voucher_details", "notes" }));
            Assert.Null(unmapped.Get(new[] { "voucher_details", "missing" }));
            Assert.Null(unmapped.Get(new[] { "voucher_details" }));

            Assert.Equal("Payment-P12", GSTFunc.CheckSpecialCharacters("Payment-P/12"));
        }
    }
}
