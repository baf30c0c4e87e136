using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.Constants;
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
    /// Item rows of the invoice screen's view model as the grid and its popups leave them (batch, serial numbers,
    /// alternate quantity, the line's material centre, prices, markup, description, the party's price category, the item-wise discount), saved
    /// through its saveVoucher and opened again for modification; the round-off sundry the save adds; a sale
    /// quotation and a delivery challan taken by an invoice as the adjustment popup (FrmOrderDet) offers them.
    /// </summary>
    [Collection("ContextFactory")]
    public class InvoiceEntryTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public InvoiceEntryTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            register<IVchListingRepository>(new VchListingRepository(db));
            db.master(11, 2, "Ravi Traders", 116);
            db.master(12, 2, "Sales");
            db.master(20, 6, "Pen");
            db.master(21, 6, "Phone");
            db.master(22, 6, "Syrup");
            db.master(30, 11, "Main Store");
            db.master(31, 11, "Godown 2");
            db.master(41, 9, "Discount", option2: 0);
            db.master(42, 9, "Round Up", option2: 1);
            db.master(43, 9, "Round Down", option2: 0);
            db.master(50, 21, "Main", option1: 9);
        }

        /// <summary>The voucher's header as entered (Ravi Traders, at the Main Store) and its rows.</summary>
        private static CreateInvoiceViewModel entered(CreateInvoiceViewModel vm, string no, params Row[] rows)
        {
            vm.SeriesName = "Main";
            vm.Date = day;
            vm.InvoiceNumber = no;
            vm.Party = "Ravi Traders";
            vm.SalePurcAccount = "Sales";
            vm.SelectedWarehouse = "Main Store";
            foreach (var r in rows) vm.Items.Add(r);
            return vm;
        }

        private static CreateInvoiceViewModel sale(params Row[] rows) => entered(new CreateInvoiceViewModel(9, 1), "S-1", rows);

        [Fact]
        public void BatchAndSerialRows_SavedAndSavedAgainOnModify_KeepBatchSerialsAltQtyMaterialCentrePricesAndDescription()
        {
            bool oldMC = CompSettings.MCAtItemLevel;
            CompSettings.MCAtItemLevel = true;
            try
            {
                var vm = sale(
                    new Row { ItemName = "Syrup", Unit = "Btl", Qty = 10, QtyMainUnit = 10, QtyAltUnit = 2, AltQty = 2, Price = 50, TaxableAmt = 500, Amount = 500,
                        BatchNo = "B7", tmpItemBatchesDet = new List<BatchReference> { new BatchReference { BatchNo = "B7", Qty = 10 } }, tmpMCCode = 31, ItemMCName = "Godown 2",
                        ListPrice = 50, SalesPrice = 65, PriceCategory = 2, ItemMRP = 75, Discount = 10, DiscAmt = 50, CompoundDiscount = "10", Markup = 2, MarkupAmt = 9,
                        ItemDescInfo = new ItemDescInfoDTO { Description1 = "Red cap", FreeQty = 1 } },
                    new Row { ItemName = "Phone", Unit = "Pcs", Qty = 2, QtyMainUnit = 2, QtyAltUnit = 2, Price = 1000, TaxableAmt = 2000, Amount = 2000,
                        SerialNoEntries = new List<ItemSerialNoDetail> { new ItemSerialNoDetail { SerialNo = "SN1", MainQty = 1 }, new ItemSerialNoDetail { SerialNo = "SN2", MainQty = 1 } } });
                Assert.True(vm.saveVoucher());
                Assert.True(new CreateInvoiceViewModel(9, 2, vm.VchCode).saveVoucher());

                var lines = new InvoiceService().getInvoiceByCode(vm.VchCode, 9).ItemEntries;
                Assert.Equal(("B7", 2.0, "Godown 2"), (lines[0].tmpItemBatchesDet.Single().BatchNo, lines[0].QtyAltUnit, lines[0].ItemMCName));
                Assert.Equal((50.0, 65.0, 2, 75.0), (lines[0].ListPrice, lines[0].SalesPrice, lines[0].PriceCategory, lines[0].ItemMRP));
                Assert.Equal((10.0, 50.0, "10", 2.0, 9.0), (lines[0].DiscountPercent, lines[0].Discount, lines[0].CompoundDiscount, lines[0].MarkupPercent, lines[0].Markup));
                Assert.Equal(("Red cap", 1.0), (lines[0].ItemDescInfo.Description1, lines[0].ItemDescInfo.FreeQty));
                Assert.Equal(new[] { "SN1", "SN2" }, lines[1].ItemSerialNoDet.Select(s => s.SerialNo));
                Assert.Equal(("Main Store", 2.0), (lines[1].ItemMCName, lines[1].QtyAltUnit));
            }
            finally { CompSettings.MCAtItemLevel = oldMC; }
        }

        [Fact]
        public void PartyPriceCategory_GivesTheRowTheItemsPriceInThatCategory()
        {
            register<IAccountRepository>(new AccountRepository(db));
            register<IItemRepository>(new ItemRepository(db));
            register<IMastListingRepository>(new MastListingRepository(db));
            string err = "";
            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Sharma Stores", tmpParentGrpCode = 116, PriceLevel = "B" }, ref err), err);
            var prices = new SaleMultiPricesInfo { WEFDate = new DateTime(2025, 4, 1), Prices = new[] { 110.0, 120.0 } };
            Assert.True(new ItemService().createItem(new ItemDTO { Name = "Ink", SalePrice = 100, SaleMultiPrices = new List<SaleMultiPricesInfo> { prices } }, ref err), err);

            // As the party box takes the party's category (setPartyPriceCategory) and a new row its price (UpdatePriceFromConfig).
            var vm = new CreateInvoiceViewModel(9, 1) { Date = day, Party = "Sharma Stores" };
            vm.PriceCategory = (short)CreateInvoiceViewModel.parsePriceCategory(MasterHelper.getAccountDTO(vm.getPartyCode()).PriceLevel);
            var price = new PricingInfo();
            vm.getItemCategoryPrice(vm.PriceCategory, new InvoiceService().getItemDetails("Ink", day), 9, 0, price, false);
            Assert.Equal((2, 120.0, true), (vm.PriceCategory, price.Price, price.tmpCategoryPriceFound));
        }

        [Fact]
        public void ItemwiseDiscount_WorkedOutAgainOnANewPrice_IsTheAmountBeforeTax()
        {
            var row = new Row { ItemName = "Pen", Unit = "Pcs", Qty = 10, QtyMainUnit = 10, ListPrice = 100, Price = 100, Discount = 10 };
            var vm = sale(row);
            // As the grid works a typed price out: the discount on it (DSMastService), then the amount.
            void typed(double price)
            {
                row.ListPrice = row.Price = price;
                new DSMastService(null).getSimpleDiscFromCompoundDiscount(1, vm.itemDetailOf(row, 1), 0, out double discAmt);
                row.DiscAmt = discAmt;
                vm.updateAmtAfterDiscMarkup(row);
            }
            typed(100);
            typed(200);
            Assert.Equal((200.0, 1800.0, 1800.0), (row.DiscAmt, row.TaxableAmt, row.Amount));
            Assert.True(vm.saveVoucher());
            var line = new InvoiceService().getInvoiceByCode(vm.VchCode, 9).ItemEntries.Single();
            Assert.Equal((1800.0, 10.0, 200.0), (line.Amt, line.DiscountPercent, line.Discount));
        }

        /// <summary>The series configuration the screen reads, whatever series it names.</summary>
        private class SeriesConfig : VchSeriesConfigRepository, IVchSeriesConfigRepository
        {
            private readonly VchConfigDTO config;
            public SeriesConfig(global::Infrastructure.Database.DatabaseContext.IMasterDbContext db, VchConfigDTO config) : base(db) { this.config = config; }
            VchConfigDTO IVchSeriesConfigRepository.loadConfig(int vchSeriesCode) => config;
        }

        [Fact]
        public void RoundOff_CountsTheSubtractiveSundriesAndReplacesAnEarlierTry()
        {
            register<IBSMastRepository>(new BSMastRepository(db));
            var config = new VchConfigDTO { AutoRoundOff = true, RoundOffLimit = 3, RoundOffNearestVal = 1, RoundOffBsCodeUpper = 42, RoundOffBsCodeLower = 43 };
            register<IVchSeriesConfigRepository>(new SeriesConfig(db, config));
            int oldCur = CompSettings.CurDecimal;
            CompSettings.CurDecimal = 2;
            try
            {
                var vm = sale(new Row { ItemName = "Pen", Unit = "Pcs", Qty = 10, QtyMainUnit = 10, Price = 100, TaxableAmt = 1000, Amount = 1000 });
                vm.BillSundries.Add(new CreateInvoiceViewModel.BillSundryViewModel { BSName = "Discount", Amount = 10.40, AmtOverridden = true });
                vm.BillSundries.Add(new CreateInvoiceViewModel.BillSundryViewModel { BSName = "Round Down", Amount = 0.40, AmtOverridden = true });

                Assert.True(vm.AddRoundOffBillSundry());
                Assert.Equal(new[] { ("Discount", 10.40), ("Round Up", 0.40) }, vm.BillSundries.Select(b => (b.BSName, b.Amount)));
                Assert.True(vm.saveVoucher());
                Assert.Equal(990, new InvoiceService().getInvoiceByCode(vm.VchCode, 9).NetAmt, 2);

                // Always down (the configuration's limit 2): 989.60 less 0.60.
                config.RoundOffLimit = 2;
                Assert.True(vm.AddRoundOffBillSundry());
                Assert.Equal(("Round Down", 0.60), (vm.BillSundries.Last().BSName, Math.Round(vm.BillSundries.Last().Amount, 2)));
                Assert.Equal(2, vm.BillSundries.Count);
            }
            finally { CompSettings.CurDecimal = oldCur; }
        }

        private static Row pens(List<ReferenceDTO> takes = null) => new Row { ItemName = "Pen", Unit = "Pcs", Qty = 5, QtyMainUnit = 5, Price = 50, TaxableAmt = 250, Amount = 250, OrderRefs = takes };

        /// <summary>What the adjustment popup lists for a sale's row of Pen: the pending sale quotations and sale challans of the party.</summary>
        private static List<ReferenceDTO> offered()
            => VchHelper.getPendingRefs(5, 1, 11, 20, 0, null, 0, 0)
                .Concat(VchHelper.getPendingRefs(3, 2, 11, 20, 0, null, 0, 0).Where(r => VchHelper.ValidChallanRefData(9, r))).ToList();

        [Fact]
        public void QuotationAndChallan_TakenByAnInvoice_NoLongerPending_ChallanInTheChallanList()
        {
            Assert.True(entered(new CreateInvoiceViewModel(26, 1), "Q-1", pens()).saveVoucher());
            var challan = entered(new CreateInvoiceViewModel(11, 1, asChallan: true), "DC-1", pens());
            Assert.True(challan.saveVoucher());
            var refs = offered();
            Assert.Equal(new[] { "Q-1", "DC-1" }, refs.Select(r => r.RefNo));

            var sale = entered(new CreateInvoiceViewModel(9, 1) { TranType = 6 }, "S-1",
                pens(refs.Select(r => new ReferenceDTO { Method = 2, tmpRefCode = r.tmpRefCode, No = r.RefNo, Value1 = 5, Value2 = 5, tmpRecType = r.tmpRecType }).ToList()));
            Assert.True(sale.saveVoucher());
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

        [Fact]
        public void ChallanList_CreatesAChallan_ThatItLists()
        {
            // Vch_Listing.openVoucher opens the invoice page with the list's IsChallanMode (the page followed in code).
            Vch_ListingViewModel list(bool challans)
            {
                var vm = (Vch_ListingViewModel)FormatterServices.GetUninitializedObject(typeof(Vch_ListingViewModel));
                foreach (var (field, value) in new (string, object)[] { ("_isChallanMode", challans), ("_config", Vch_ListingConfig.getConfig(11)) })
                    typeof(Vch_ListingViewModel).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, value);
                return vm;
            }
            CreateInvoiceViewModel created(Vch_ListingViewModel from) => new CreateInvoiceViewModel((short)from.VoucherType, 1, 0, from.IsChallanMode);
            Assert.True(entered(created(list(true)), "DC-2", pens()).saveVoucher());
            Assert.True(entered(created(list(false)), "MI-2", pens()).saveVoucher());

            var rows = new VchListingService();
            Assert.Equal("DC-2", rows.getVchList4VchWisePaged(11, 0, 10, null, null, new List<int> { 3, 4, 5 }).rows.Single().C2);
            Assert.Equal("MI-2", rows.getVchList4VchWisePaged(11, 0, 10, null, null, new List<int> { 0, 2 }).rows.Single().C2);
        }

        [Fact]
        public void NewRow_OnASeriesWithDefaultQuantity_CountsItBeforeAnyTyping()
        {
            register<IVchSeriesConfigRepository>(new SeriesConfig(db, new VchConfigDTO { DefaultQty = 2 }));
            var row = new Row { ItemName = "Pen", Unit = "Pcs", Price = 50 };
            var vm = sale(row);
            // The item's entry writes the series' quantity into the cell (CreateInvoice.xaml.cs, setGridTextAndApply)
            // and the quantity column's handling takes it as typed (GrdItem_TextChanged_Case2_Qty: ReadQtyFromContents,
            // then the amount), followed in code: the page does not run here.
            string cell = CommonFnc.FormatNum(vm.VchConfig.DefaultQty, 15, CompSettings.QtyDecimal, true);
            Assert.True(double.TryParse(cell.Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out double typed));
            row.Qty = row.QtyMainUnit = typed;
            vm.updateAmtAfterDiscMarkup(row);
            Assert.True(vm.saveVoucher());
            var line = new InvoiceService().getInvoiceByCode(vm.VchCode, 9).ItemEntries.Single();
            Assert.Equal((2.0, 100.0), (line.Qty, line.Amt));
        }
    }

    public class OrderDetPopupTests
    {
        [Fact]
        public void CancelledLine_NewRefLeftWithoutQty_TakesTheLinesNegativeQty()
        {
            // The adjustment popup (FrmOrderDet) of a cancelled line of -10: the user names a new reference and leaves
            // its quantity for the popup to fill; the row then covers the line, with the line's sign.
            var vm = (FrmOrderDetViewModel)FormatterServices.GetUninitializedObject(typeof(FrmOrderDetViewModel));
            typeof(FrmOrderDetViewModel).GetField("_inputData", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(vm, new RefInputData { Value1 = -10, Value2 = -10, VchDate = new DateTime(2025, 6, 10) });
            vm.OrderReferences = new System.Collections.ObjectModel.ObservableCollection<OrderReferenceItem>
            {
                new OrderReferenceItem { SrNo = 1, RefNo = "R1", Method = 1 }
            };

            vm.onColEntryDone(0, 1);

            Assert.Equal(-10, vm.OrderReferences[0].Qty);
            Assert.False(vm.ShowOnAccount);
            Assert.Equal(-10, vm.getReferences().Single().Value1);
        }
    }
}
