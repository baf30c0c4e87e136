using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// The advance lines the voucher screens keep in the voucher's GST summary reach the GST advance
    /// adjustment screen's pending list (GSTAdvanceService) when the voucher is saved, and leave it when
    /// it is deleted.
    /// </summary>
    [Collection("ContextFactory")]
    public class GstAdvanceFromVouchersTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public GstAdvanceFromVouchersTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(10, 2, "Cash", 111);
            db.master(11, 2, "Ravi Traders", 116);
        }

        private static InvoiceDTO vch(string vchNo, int gstRecType, double advance, int drSide)
        {
            var dto = new InvoiceDTO { VchType = 14, VchNo = vchNo, Date = day, GSTRectype = (short)gstRecType };
            dto.AccEntries.Add(new AccDetail { AccountName = "Cash", AmountType = drSide, AmtMainCur = advance });
            dto.AccEntries.Add(new AccDetail { AccountName = "Ravi Traders", AmountType = 3 - drSide, AmtMainCur = advance });
            dto.VchGstSumAcc = new VchGstSumDTO { PartyCode = 11, ItemGstDet = new List<ItemGstDetDTO> { new ItemGstDetDTO { OrgVchNo = "ADV-1", AdvanceAmt = advance } } };
            return dto;
        }

        [Fact]
        public void AdvanceReceipt_SavedIsPending_AdjustedInPart_DeletedGoesAgain()
        {
            var advances = new GSTAdvanceService(new GSTAdvanceRepository(db));
            double pending() => advances.getPendingGSTAdvanceCol(11, 0, day, 14, 0).Sum(i => i.AdvanceAmt);

            long receipt = save(vch("R-1", 56, 1000, 1));
            Assert.Equal("ADV-1", advances.getPendingGSTAdvanceCol(11, 0, day, 14, 0).Single().OrgVchNo);
            long adjusting = save(vch("R-2", 0, 400, 2));
            Assert.Equal(600, pending());
            Assert.True(advances.ifGSTAdvanceRefAdjusted("ADV-1", 11, 14));

            string err = "";
            Assert.True(new InvoiceService().delete(adjusting, 14, ref err), err);
            Assert.Equal(1000, pending());
            Assert.True(new InvoiceService().delete(receipt, 14, ref err), err);
            Assert.Equal(0, pending());
        }
    }
}
