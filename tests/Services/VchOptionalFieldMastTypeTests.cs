using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Voucher optional fields kept as master lists (OptionalFieldsViewModel, FrmInputSettlementAndBillingDet,
    /// FrmShortMaster titles): one master type in 1000-5000 per (voucher type, field number).
    /// </summary>
    public class VchOptionalFieldMastTypeTests
    {
        [Fact]
        public void MasterTypesAreUniqueInRangeAndDecodeBack()
        {
            var service = new MasterService();
            var seen = new HashSet<int>();
            for (int vchType = VoucherConstants.OP_BAL; vchType <= VoucherConstants.FORMS_CANCELLED_ATHOURITY; vchType++)
                for (int ofNo = 1; ofNo <= 20; ofNo++)
                {
                    int recType = -1, mastType = 0, h2RecType = 0;
                    service.getOFRecTypeMastType(vchType, ofNo, ref recType, ref mastType, ref h2RecType);
                    Assert.InRange(mastType, 1000, 5000);
                    Assert.True(seen.Add(mastType));
                    Assert.Equal(mastType, recType);
                    Assert.Equal(ofNo <= 10 ? ofNo : 30 + ofNo, h2RecType);
                    Assert.True(MasterHelper.VchOFFromMastType(mastType, out int v, out int n));
                    Assert.Equal((vchType, ofNo), (v, n));
                }
            Assert.Equal(0, MasterHelper.VchOFMastType(VoucherConstants.SALE, 21));
            Assert.False(MasterHelper.VchOFFromMastType(MasterHelper.VchOFMastType(VoucherConstants.SALE, 20) + 1, out _, out _));
            Assert.False(MasterHelper.VchOFFromMastType(MasterConstants.OF1_ACC_MAST, out _, out _));
        }

        [Fact]
        public void ValuesAreAlignedWithTheSeriesFields()
        {
            var config = new VchConfigDTO { NoOfFld = 2, OfDet = new List<VchOFDetDTO> { new VchOFDetDTO(), new VchOFDetDTO() } };
            var info = new VchOtherInfoDTO { OFValues = new List<string> { "a", null, "stale" } };
            new MasterService().getVchOptionalFieldsVals(config, info);
            Assert.Equal(20, info.OFValues.Count);
            Assert.Equal(new[] { "a", "", "" }, info.OFValues.GetRange(0, 3));
            Assert.Equal(2, info.OFCount);
            Assert.Equal(2, info.OFDetails.Count);
        }
    }
}
