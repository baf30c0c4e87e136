using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Newtonsoft.Json;
using Presentation.ViewModels;
using Tests.Vouchers;
using Xunit;

namespace Tests.Invoice
{
    /// <summary>
    /// A sale entered in the invoice screen's view model (rows as the grid computes them) saved through its
    /// saveVoucher and opened again for modification: the item taxes, the GST summary, the batch and the bill
    /// sundries with their percentage.
    /// </summary>
    [Collection("ContextFactory")]
    public class InvoiceTaxAndSundryTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public InvoiceTaxAndSundryTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(11, 2, "Ravi Traders", 116);
            db.master(12, 2, "Sales");
            db.master(20, 6, "Pen");
            db.master(30, 11, "Main Store");
            db.master(40, 9, "Freight", option2: 1);
            db.master(41, 9, "Discount", option2: 0);
            db.master(50, 21, "Main", option1: 9);
        }

        private static CreateInvoiceViewModel sale()
        {
            var vm = new CreateInvoiceViewModel(9, 1) { SeriesName = "Main", Date = day, InvoiceNumber = "S-1", Party = "Ravi Traders", SalePurcAccount = "Sales", SelectedWarehouse = "Main Store" };
            // 10 pens at 50 with 9 + 9 % GST, as UpdateAmtInGrid / UpdateTaxAmtInGrid leave the row.
            vm.Items.Add(new CreateInvoiceViewModel.ItemViewModel { ItemName = "Pen", Unit = "Pcs", Qty = 10, QtyMainUnit = 10, Price = 50, ListPrice = 50, TaxableAmt = 500, TaxPercent = 9, TaxPercent1 = 9, TaxAmt = 90, Amount = 590, BatchNo = "B7" });
            return vm;
        }

        private static CreateInvoiceViewModel saved(CreateInvoiceViewModel vm)
        {
            Assert.True(vm.saveVoucher());
            return new CreateInvoiceViewModel(9, 2, vm.VchCode);
        }

        [Fact]
        public void ItemTax_KeptOnTheLineAndInTheGstSummary_ShownOnModify()
        {
            var vm = sale();
            var open = saved(vm);
            var line = new InvoiceService().getInvoiceByCode(vm.VchCode, 9).ItemEntries.Single();
            Assert.Equal((18.0, 90.0, "B7"), (line.STPercent, line.STAmount, line.tmpItemBatchesDet.Single().BatchNo));
            var gst = new InvoiceService().getVchGSTSumItemWiseByVchCode(vm.VchCode).ItemGstDet.Single();
            Assert.Equal((1, 500.0, 45.0, 45.0), (gst.ItemSrNo, gst.TaxableAmt, gst.TaxAmt, gst.TaxAmt1));

            var row = open.Items.Single();
            Assert.Equal((9.0, 9.0, 90.0, 500.0, 590.0, "B7"), (row.TaxPercent, row.TaxPercent1, row.TaxAmt, row.TaxableAmt, row.Amount, row.BatchNo));
            // Saved again unchanged, the voucher keeps its tax.
            Assert.True(open.saveVoucher());
            Assert.Equal(90, new InvoiceService().getInvoiceByCode(vm.VchCode, 9).ItemEntries.Single().STAmount);
        }

        [Fact]
        public void BillSundries_AdditiveAndSubtractive_InTheTotal_PercentKeptOnModify()
        {
            var vm = sale();
            vm.BillSundries.Add(new CreateInvoiceViewModel.BillSundryViewModel { BSName = "Freight", Percent = 2, Amount = 11.8 });
            vm.BillSundries.Add(new CreateInvoiceViewModel.BillSundryViewModel { BSName = "Discount", Amount = 1.8, AmtOverridden = true });
            var open = saved(vm);
            // The items with their tax, the freight added, the discount taken off.
            Assert.Equal(600, new InvoiceService().getInvoiceByCode(vm.VchCode, 9).NetAmt);
            Assert.Equal(-600, new InvoiceService().getAccountBalance(11, day));

            var freight = open.BillSundries.First();
            Assert.Equal(("Freight", 2.0, 11.8, false), (freight.BSName, freight.Percent, freight.Amount, freight.AmtOverridden));
            Assert.Equal(("Discount", 1.8, true), (open.BillSundries[1].BSName, open.BillSundries[1].Amount, open.BillSundries[1].AmtOverridden));
        }

        [Fact]
        public void SchemeSundryPerMainQty_IsTheRateTimesTheBillQuantity()
        {
            // As the check-scheme screen works out a bill scheme's sundry at 3 per main quantity on 10 pens worth 500
            // (its constructor loads WPF images, so the screen is made without it).
            var vm = Tests.Presentation.Bare.bare<frmCheckSchemeViewModel>();
            const BindingFlags priv = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(frmCheckSchemeViewModel).GetField("_newItemCol", priv).SetValue(vm, new List<ItemDetail> { new ItemDetail { Qty = 10, QtyMainUnit = 10 } });
            var bs = new BSDetail { tmpBSMast = new BSMastDTO { AmountBasis = 2 }, PercentVal = 3 };
            Tests.Presentation.Bare.call(vm, "UpdateTotalQty");
            Tests.Presentation.Bare.call(vm, "UpdateBSAmt", bs, 500.0);
            Assert.Equal(30, bs.Amt);
        }

        [Fact]
        public void TaxAndFreight_PostedToTheirAccounts_VoucherBalances_ModifyAndDeleteFollow()
        {
            register<ISTPTMastRepository>(new STPTMastRepository(db));
            register<IBSMastRepository>(new BSMastRepository(db));
            db.master(13, 2, "CGST Output");
            db.master(14, 2, "SGST Output");
            db.master(15, 2, "Freight Charges");
            string err = "";
            Assert.True(new STPTMastRepository(db).saveStPtMasterDTO(new STPTMastDTO { MasterType = 13, Name = "Local", MultiTax = true, TaxAccName = "CGST Output", TaxAccName1 = "SGST Output" }, null, ref err), err);
            // Freight posted to its own account, the party taking it.
            db.ConfigSet.Add(new ConfigEntity { RecType = BSMastRepository.RECTYPE_BS_DTO, Code = 40,
                Value = JsonConvert.SerializeObject(new BSMastDTO { AffectAccountingInSale = true, AdjustSaleInPartyAmt = true, SalesAccName = "Freight Charges" }) });
            var vm = sale();
            vm.SaleType = "Local";
            vm.BillSundries.Add(new CreateInvoiceViewModel.BillSundryViewModel { BSName = "Freight", Amount = 10, AmtOverridden = true });
            Assert.Equal(600, vm.BillTotal);
            var open = saved(vm);
            (double, double, double, double, double, double) posted()
            {
                double bal(int acc) => -new InvoiceService().getAccountBalance(acc, day); // debit positive
                return (bal(11), bal(12), bal(13), bal(14), bal(15), bal(11) + bal(12) + bal(13) + bal(14) + bal(15));
            }
            Assert.Equal((600.0, -500.0, -45.0, -45.0, -10.0, 0.0), posted());

            open.BillSundries.Single().Amount = 20;
            Assert.True(open.saveVoucher());
            Assert.Equal((610.0, -500.0, -45.0, -45.0, -20.0, 0.0), posted());
            Assert.True(new InvoiceService().delete(vm.VchCode, 9, ref err), err);
            Assert.Equal((0.0, 0.0, 0.0, 0.0, 0.0, 0.0), posted());
        }
    }
}
