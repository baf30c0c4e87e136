using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Vouchers;
using Xunit;

namespace Tests.Invoice
{
    /// <summary>
    /// What the sale invoice's save checks (CreateInvoice.Validate.cs, a WPF page followed in code) read: the party's
    /// PAN and drug licence number with the warning settings, and the barcode, parameter and MRP stock a line takes.
    /// </summary>
    [Collection("ContextFactory")]
    public class InvoiceSaveChecksTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public InvoiceSaveChecksTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            register<IAccountRepository>(new AccountRepository(db));
            register<IMastListingRepository>(new MastListingRepository(db));
            register<IWarningAlarmRepository>(new WarningAlarmRepository(db));
            db.master(20, 6, "Syrup");
            db.master(30, 11, "Main Store");
        }

        [Fact]
        public void SaleOf60000_PartyWithoutPanOrLicenceIsCaught_PartyWithThemPasses()
        {
            string err = "";
            Assert.True(new CompanyService().saveWarningAlarm(new WarningAlarmDTO { SaleReceiptPAN = 3, SRAmt = 50000, DrugLiceNo = 2 }, ref err), err);
            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Sharma Stores", tmpParentGrpCode = 116 }, ref err), err);
            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Gupta Medicos", tmpParentGrpCode = 116,
                Address = new AddressDTO { ITPAN = "ABCDE1234F", DLNo = "20B-123" } }, ref err), err);
            var cfg = new WarningAlarmService().loadWarningAlarmConfiguration(1);
            Assert.Equal((3, 50000.0, 2), (cfg.SaleReceiptPAN, cfg.SRAmt, cfg.DrugLiceNo));

            // As ValidateSaleReceiptPAN / ValidateDrugLicenceNo read the voucher's party and total.
            (bool noPan, bool noLicence) caught(string party)
            {
                var vm = new CreateInvoiceViewModel(9, 1) { Date = day, Party = party };
                vm.Items.Add(new CreateInvoiceViewModel.ItemViewModel { ItemName = "Syrup", Qty = 600, Price = 100, Amount = 60000 });
                var acc = MasterHelper.getAccountDTO(vm.getPartyCode());
                Assert.True(MasterHelper.ifPANApplicable(acc.tmpParentGrpCode) && MasterHelper.ifParty(acc.tmpParentGrpCode));
                return (CommonFnc.blankStr(acc.Address?.ITPAN) && vm.GrandTotal >= cfg.SRAmt, CommonFnc.blankStr(acc.Address?.DLNo));
            }
            Assert.Equal((true, true), caught("Sharma Stores"));
            Assert.Equal((false, false), caught("Gupta Medicos"));
        }

        [Fact]
        public void BarcodeParameterAndMrpStock_OfThePurchase_IsWhatASaleOfMoreWouldTakeBelowZero()
        {
            db.master(11, 2, "Ravi Traders", 117);
            var purchase = new InvoiceDTO { VchType = VoucherConstants.PURCHASE, VchNo = "P-1", Date = day, MasterName1 = "Ravi Traders", ConMCName = "Main Store" };
            purchase.ItemEntries.Add(new ItemDetail { ItemName = "Syrup", Qty = 5, Price = 80, Amt = 400, ItemMRP = 120,
                ParamStockEntries = new List<ParamStockDetails> { new ParamStockDetails { Param1 = "Red", MainQty = 2, BCN = "B1" }, new ParamStockDetails { Param1 = "Blue", MainQty = 3 } } });
            purchase.ItemEntries.Add(new ItemDetail { ItemName = "Syrup", Qty = 4, Price = 80, Amt = 320, ItemMRP = 100 });
            save(purchase);
            var sale = new InvoiceDTO { VchType = VoucherConstants.SALE, VchNo = "S-1", Date = day, MasterName1 = "Ravi Traders", ConMCName = "Main Store" };
            sale.ItemEntries.Add(new ItemDetail { ItemName = "Syrup", Qty = 6, Price = 150, Amt = 900, ItemMRP = 120 });
            long saleCode = save(sale);

            var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
            Assert.Equal(2, repo.getBCNClosingStock("B1", 30, day, 0, 0, 0, false).Item1);
            Assert.Equal(3, repo.getParamClosingStock(20, 30, day, "Blue", "", "", "", "", 0, 0, 0, false).Item1);
            // MRP 120: 5 bought, 6 sold; the sale left out while it is modified; MRP 100 kept apart.
            Assert.Equal((-1.0, 0.0), repo.getMRPClosingStock(20, 30, day, 120, 6, false, 0));
            Assert.Equal(5, repo.getMRPClosingStock(20, 30, day, 120, 6, false, saleCode).Item1);
            Assert.Equal(4, repo.getMRPClosingStock(20, 0, day, 100, 0, false, 0).Item1);
            Assert.Equal(0, repo.getMRPClosingStock(20, 30, day.AddDays(-1), 120, 0, false, 0).Item1);
        }
    }
}
