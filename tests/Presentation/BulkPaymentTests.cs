// The bulk payment page's Settle All and Save, through its view model's commands: the settled rows stored as
// payment vouchers through InvoiceService, a Bill row adjusting the party's pending bill.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Vouchers;
using Xunit;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class BulkPaymentTests : VoucherTestData
    {
        [Fact]
        public void SettleAllThenSave_StoresAPaymentVoucherForEachRow()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(10, 2, "Cash", 111);
            db.master(11, 2, "Ravi Traders", 117);
            db.master(12, 2, "Mohan Stores", 117);
            db.master(13, 2, "Purchases");
            db.master(20, 6, "Pen");
            db.master(30, 11, "Main Store");
            db.ConfigSet.Add(new ConfigEntity { RecType = AccountRepository.RECTYPE_ACCOUNT_DTO, Code = 11, Value = "{\"BillByBillBalancing\":true}" });
            var day = new DateTime(2025, 6, 10);
            bool billByBill = CompSettings.BillByBill;
            CompSettings.BillByBill = true;
            try
            {
                var purchase = new InvoiceDTO { VchType = 2, VchNo = "P-1", Date = day, MasterName1 = "Ravi Traders", MasterName2 = "Purchases", ConMCName = "Main Store" };
                purchase.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 20, Price = 50, Amt = 1000 });
                save(purchase);

                // The page's view model without its constructor, whose top bar needs WPF: its ten rows and its commands.
                var vm = (BulkPaymentViewModel)FormatterServices.GetUninitializedObject(typeof(BulkPaymentViewModel));
                var type = typeof(BulkPaymentViewModel);
                type.GetField("<PaymentRows>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(vm, new ObservableCollection<BulkPaymentRowVM>(Enumerable.Range(1, 10).Select(i => new BulkPaymentRowVM { SerialNo = i })));
                type.GetMethod("initializeCommands", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);
                vm.VoucherDate = day;
                vm.PaymentMode = "Cash";
                vm.PostSeparateVoucher = true;
                bool closed = false;
                vm.RequestClose += (s, e) => closed = true;
                vm.PaymentRows[0].Party = "Ravi Traders";
                vm.PaymentRows[0].RefNo = "P-1";
                vm.PaymentRows[0].Type = "Bill";
                vm.PaymentRows[0].Balance = 400;
                vm.PaymentRows[1].Party = "Mohan Stores";
                vm.PaymentRows[1].Balance = 250;
                vm.SettleAllCommand.Execute(null);
                vm.SaveCommand.Execute(null);

                Assert.True(closed);
                var payments = db.Tran1Set.Where(t => t.VchType == VoucherConstants.PAYMENT).ToList();
                Assert.Equal(2, payments.Count);
                var service = new InvoiceService();
                Assert.Equal(new[] { ("Ravi Traders", 400.0), ("Mohan Stores", 250.0) },
                    payments.Select(p => service.getInvoiceByCode(p.VchCode, VoucherConstants.PAYMENT).AccEntries.Single(a => a.AmountType == VoucherConstants.DEBIT))
                        .Select(a => (a.AccountName, a.AmtMainCur)));
                var left = new BillReferenceService(new InvoiceRepository(db)).GetPendingReferencesForDisplay(11, -1, null, 0, 0, 0, false).Single();
                Assert.Equal(600.0, left.reference.tmpBalance1);
            }
            finally { CompSettings.BillByBill = billByBill; }
        }
    }
}
