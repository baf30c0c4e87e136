using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Vouchers;
using Xunit;
using Row = Presentation.ViewModels.CreateInvoiceViewModel.ItemViewModel;

namespace Tests.Invoice
{
    /// <summary>
    /// A sale quotation and a delivery challan (the Delivery Challan menu's screen) entered in the invoice screen's view
    /// model, then taken by an invoice Against Challan as the adjustment popup (FrmOrderDet) offers them; the challan
    /// in the challan list.
    /// </summary>
    [Collection("ContextFactory")]
    public class QuotationAndChallanConversionTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public QuotationAndChallanConversionTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            register<IVchListingRepository>(new VchListingRepository(db));
            db.master(11, 2, "Ravi Traders", 116);
            db.master(12, 2, "Sales");
            db.master(20, 6, "Pen");
            db.master(30, 11, "Main Store");
        }

        private static CreateInvoiceViewModel entered(CreateInvoiceViewModel vm, string no, List<ReferenceDTO> takes = null)
        {
            vm.Date = day;
            vm.InvoiceNumber = no;
            vm.Party = "Ravi Traders";
            vm.SalePurcAccount = "Sales";
            vm.SelectedWarehouse = "Main Store";
            vm.Items.Add(new Row { ItemName = "Pen", Unit = "Pcs", Qty = 5, QtyMainUnit = 5, Price = 50, TaxableAmt = 250, Amount = 250, OrderRefs = takes });
            Assert.True(vm.saveVoucher());
            return vm;
        }

        /// <summary>What the adjustment popup lists for a sale's row of Pen: the pending sale quotations and sale challans of the party.</summary>
        private static List<ReferenceDTO> offered()
            => VchHelper.getPendingRefs(5, 1, 11, 20, 0, null, 0, 0)
                .Concat(VchHelper.getPendingRefs(3, 2, 11, 20, 0, null, 0, 0).Where(r => VchHelper.ValidChallanRefData(9, r))).ToList();

        [Fact]
        public void QuotationAndChallan_TakenByAnInvoice_NoLongerPending_ChallanInTheChallanList()
        {
            entered(new CreateInvoiceViewModel(26, 1), "Q-1");
            var challan = entered(new CreateInvoiceViewModel(11, 1, asChallan: true), "DC-1");
            var refs = offered();
            Assert.Equal(new[] { "Q-1", "DC-1" }, refs.Select(r => r.RefNo));

            var sale = entered(new CreateInvoiceViewModel(9, 1) { TranType = 6 }, "S-1",
                refs.Select(r => new ReferenceDTO { Method = 2, tmpRefCode = r.tmpRefCode, No = r.RefNo, Value1 = 5, Value2 = 5, tmpRecType = r.tmpRecType }).ToList());
            Assert.Empty(offered());
            // Opened for modification and saved again, it still takes them.
            Assert.True(new CreateInvoiceViewModel(9, 2, sale.VchCode).saveVoucher());
            Assert.Empty(offered());

            // The challan list (tran types 3 to 5) has the challan, the material issues' list (0 and 2) not.
            var list = new VchListingService();
            Assert.Equal("DC-1", list.getVchList4VchWisePaged(11, 0, 10, null, null, new List<int> { 3, 4, 5 }).rows.Single().C2);
            Assert.Empty(list.getVchList4VchWisePaged(11, 0, 10, null, null, new List<int> { 0, 2 }).rows);
            Assert.Equal(CreateInvoiceViewModel.CHALLAN_TRAN_TYPE, new CreateInvoiceViewModel(11, 2, challan.VchCode).TranType);
        }
    }
}
