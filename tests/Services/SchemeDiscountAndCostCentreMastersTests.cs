using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// The scheme (M10-15-22), discount structure (M10-15-33) and cost centre (M10-15-06) masters through the
    /// services their screens call: saved as the view models build them, found in their lists, opened again.
    /// </summary>
    [Collection("ContextFactory")]
    public class SchemeDiscountAndCostCentreMastersTests
    {
        private static ReportRowsDTO listed(int masterType) => MasterLifecycleTests.listing(masterType).Single();

        [Fact]
        public void Scheme_SalesWithOneDateRangeAndOneRow_ReopensWithThemAndAnswersItsType()
        {
            MasterLifecycleTests.company();
            var schemes = new SchemeMastService();
            string err = "";
            // As FrmSchemeMastViewModel.buildDto leaves a voucher-wise bill sundry discount on sales, all series, all parties.
            var dto = new SchemeMasterDTO { Name = "Diwali", PrintName = "Diwali", SchemeType = 9, PartyRange = 3, VchAmtType = 2,
                VchDetails = new List<VchDetDTO> { new VchDetDTO { VchType = VoucherConstants.SALE, VchSeries = new List<VchSeriesDTO>() } },
                DateRanges = new List<DateRangeDTO> { new DateRangeDTO { FROMDATE = new DateTime(2025, 10, 20), TODATE = new DateTime(2025, 11, 5) } },
                Details = new List<SchemeDetailDTO> { new SchemeDetailDTO { Basis = 1, Amount = 5000, Discount = 250, BSName = "Discount", SchemeType = 9 } } };
            Assert.True(schemes.createSchemeMast(dto, ref err), err);

            var row = listed(MasterConstants.SCHEME_MAST);
            Assert.Equal("Diwali", row.C1);
            var open = schemes.getSchemeMastByName(row.C1);   // as the view model loads it for modifying
            Assert.Equal((9, VoucherConstants.SALE, new DateTime(2025, 11, 5)), (open.SchemeType, open.VchDetails.Single().VchType, open.DateRanges.Single().TODATE));
            Assert.Equal((5000.0, 250.0, "Discount"), (open.Details.Single().Amount, open.Details.Single().Discount, open.Details.Single().BSName));

            // The scheme reports ask the type by code: a bill sundry discount has no item lines to show.
            Assert.Equal(9, SchemeMastService.schemeCode2Type(row.L1));
            Assert.False(SchemeMastService.isRenderableInSchemeReport(SchemeMastService.schemeCode2Type(row.L1)));
        }

        [Fact]
        public void DiscountStructure_CompoundWithTwoDiscounts_ReopensWithItsTypeAndCaptions()
        {
            MasterLifecycleTests.company();
            var structures = new DSMastService();
            string err = "";
            // As DiscountMasterViewModel.populateDTO leaves "Compound Discount with Different Nature", two discounts.
            var dto = new DSMastDTO { Name = "Trade + Cash", DSType = 2, NoOfDisc = 2, CalculateDiscOnAmt = true, DSNatures = new List<DSMastDTO.DSNature>
            {
                new DSMastDTO.DSNature { DiscountCaption = "Trade", DiscountBasis = 1, DiscountPerBasis = 2, AccHeadToPost = "---", PartyAccHeadToPost = "---" },
                new DSMastDTO.DSNature { DiscountCaption = "Cash", DiscountBasis = 0, AccHeadToPost = "---", PartyAccHeadToPost = "---" }
            } };
            Assert.True(structures.saveDSMast(MasterConstants.DS_MAST, dto, ref err), err);

            var open = structures.getDSMastByName(MasterConstants.DS_MAST, listed(MasterConstants.DS_MAST).C1);
            Assert.Equal((2, 2, true), (open.DSType, open.NoOfDisc, open.CalculateDiscOnAmt));
            Assert.Equal(new[] { "Trade", "Cash" }, open.DSNatures.Select(n => n.DiscountCaption));
            Assert.Equal(new[] { 1, 0 }, open.DSNatures.Select(n => n.DiscountBasis));
        }

        [Fact]
        public void CostCentre_FromItsList_OpensForModify()
        {
            MasterLifecycleTests.company();
            var centres = new CCMastService();
            string err = "";
            Assert.True(centres.saveCCMaster(new CCMastDTO { Name = "Mumbai Branch", Alias = "MUM", MasterType = MasterConstants.CC_MAST }, ref err), err);

            // MasterFormHelper.GetModifyPage(4, name) opens frmCCMast(2, name) once the name is a cost centre's,
            // and its view model loads the record by that name.
            string name = listed(MasterConstants.CC_MAST).C1;
            Assert.NotEqual(0, MasterHelper.masterName2CodeIfExist(name, MasterConstants.CC_MAST));
            Assert.Equal("MUM", centres.getCCMasterByName(MasterConstants.CC_MAST, name).Alias);
        }
    }
}
