using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.DTOs;
using Controller.Interfaces;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// A voucher's output: the e-mail and SMS screens' party look-ups (their view models without their WPF
    /// constructors, which do not run under Mono).
    /// </summary>
    [Collection("ContextFactory")]
    public class VoucherOutputTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private readonly AccountRepository accounts;

        public VoucherOutputTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IVchListingRepository>(new VchListingRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            register<IPrintRepository>(new PrintRepository(db));
            register<IAccountRepository>(accounts = new AccountRepository(db));
            db.master(111, 1, "Cash-in-hand");
            db.master(10, 2, "Cash", 111);
            db.master(11, 2, "Ravi Traders", 116);
            db.master(12, 2, "Sales");
            db.master(14, 2, "Mohan Stores", 116);
            db.master(20, 6, "Pen");
            db.master(30, 11, "Main Store");
            db.master(50, 21, "Main", option1: 9);
            db.master(51, 21, "Main", option1: 14);
        }

        private static object run(object vm, string method, params object[] args)
            => vm.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, args);

        private static T screen<T>(params (string field, object value)[] fields)
        {
            var vm = (T)FormatterServices.GetUninitializedObject(typeof(T));
            foreach (var (field, value) in fields) typeof(T).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, value);
            return vm;
        }

        [Fact]
        public void EmailAndSmsScreens_FindTheVoucherPartysAddressAndMobile()
        {
            accounts.updateEmailByMasterCode(11, "ravi@example.com");
            accounts.updateMobileByMasterCode(11, "9876543210", false);
            var sale = new InvoiceDTO { VchType = 9, VchSeriesName = "Main", VchNo = "S-1", Date = day, MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store" };
            sale.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 10, Price = 50, Amt = 500 });
            long saleCode = save(sale);

            // frmEmail on the sale: the party's saved address, and the sales account asked for none.
            var mail = screen<frmEmailViewModel>();
            run(mail, "loadPartyEmailsFromVoucher", saleCode);
            Assert.Equal("ravi@example.com", mail.to);
            Assert.Empty((List<(int, string)>)typeof(frmEmailViewModel).GetField("_missingEmailMasters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mail));

            // SendSMS on a receipt printed party-wise (report 3, style 2): each party's mobile; a party without one is asked for.
            var receipt = new InvoiceDTO { VchType = 14, VchSeriesName = "Main", VchNo = "R-1", Date = day, tmpVchConfig = new VchConfigDTO() };
            receipt.AccEntries.Add(new AccDetail { AccountName = "Cash", AmountType = 1, AmtMainCur = 300 });
            receipt.AccEntries.Add(new AccDetail { AccountName = "Ravi Traders", AmountType = 2, AmtMainCur = 200 });
            receipt.AccEntries.Add(new AccDetail { AccountName = "Mohan Stores", AmountType = 2, AmtMainCur = 100 });
            var sms = screen<SendSMSViewModel>(("_vchCode", save(receipt)), ("_repId", 3), ("_accPrintStyle", 2));
            run(sms, "loadPartyMobileFromVoucher", false);
            Assert.Equal("9876543210", sms.WhatsappNo);
            Assert.Equal(new List<(int, string)> { (14, "Mohan Stores") }, (List<(int, string)>)typeof(SendSMSViewModel).GetField("_missingMobileMasters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sms));
        }
    }
}
