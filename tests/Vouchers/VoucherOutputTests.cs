using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Tests.Services;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// A voucher's output: the e-mail and SMS screens' party look-ups (their view models without their WPF
    /// constructors, which do not run under Mono), the invoice's and the stock journal's steps after a save, direct
    /// mail to the parties its selection names, and the voucher list's PDF actions.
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
            sms.SendSmsToList = new System.Collections.ObjectModel.ObservableCollection<string>();
            run(sms, "loadPartyMobileFromVoucher", false);
            Assert.Equal("9876543210", sms.WhatsappNo);
            Assert.Equal(new[] { "9876543210" }, sms.SendSmsToList);   // the Send SMS To list
            Assert.Equal(new List<(int, string)> { (14, "Mohan Stores") }, (List<(int, string)>)typeof(SendSMSViewModel).GetField("_missingMobileMasters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sms));

            // Sent with no typed message, each party's built message is cut to the API's length like a typed one.
            var listener = LoopbackHttp.listen(out string url);
            var body = LoopbackHttp.answer(listener, (q, b) => "ok");
            var apis = new SmsApiConfigRepository(new InMemoryMasterDbContext());
            string err = "";
            apis.SaveSmsApiConfig(new SmsApiDTO { apiName = "Json", uploadFileToServer = 2, smsLength = 17, messageParameter = "#MSG#", smsApi = url + "|||{\"msg\":\"#MSG#\"}" }, 1, ref err);
            typeof(SendSMSViewModel).GetField("_smsApiRepo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sms, apis);
            typeof(SendSMSViewModel).GetField("_smsApi", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sms, "Json");
            try
            {
                // The send ends in the screen's popup (WPF, not in Mono); a first call in the run stops where the method is compiled.
                Record.Exception(() => run(sms, "sendSms"));
                if (!body.Wait(2000)) Record.Exception(() => run(sms, "sendSms"));
                Assert.True(body.Wait(5000));
                Assert.Equal("{\"msg\":\"Dear Ravi Traders\"}", body.Result);
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void InvoiceAfterSave_RunsThePrintEmailAndSmsItsSeriesSets()
        {
            var masters = new MasterServiceRepository(db);
            register<IVchSeriesConfigRepository>(new VchSeriesConfigRepository(db, masters));
            var series = new VchSeriesConfigService();
            string err = "";
            VchConfigDTO config = series.loadConfig(50);
            config.PrintEmail = true;
            Assert.True(series.saveVoucherConfiguration(config, ref err), err);

            // The steps the screen runs after its save (CreateInvoiceViewModel.runAfterSaveSteps on its series' configuration):
            // the e-mail alone, not asked first. Followed for the view part: CreateInvoice.openOutput opens FrmRepoption(62),
            // which writes the voucher's PDF and opens frmEmail on it, which sends it through MailService (the path
            // VoucherListEmailTests runs).
            Assert.Equal(new[] { (CreateAccVchDoubleEntryViewModel.AfterSaveActionType.Email, 1, (string)null) },
                CreateInvoiceViewModel.afterSaveSteps(series.loadConfig(50), "Sales Invoice"));
            // Each document format printed first, one asked where its slot's prompt is set.
            config = new VchConfigDTO { PrintDocument = true, NoOfFormats = 2, PromptToPrintDoc = new[] { false, false, true }, DocFormatNames = new[] { "", "STANDARD", "A5" } };
            Assert.Equal(new[] { (CreateAccVchDoubleEntryViewModel.AfterSaveActionType.PrintDocument, 1, (string)null), (CreateAccVchDoubleEntryViewModel.AfterSaveActionType.PrintDocument, 2, "Print Sales Invoice (A5) ?") },
                CreateInvoiceViewModel.afterSaveSteps(config, "Sales Invoice"));
        }

        [Fact]
        public void StockJournalAfterSave_HandsEachFormatToThePageAndGoesOnWhenTheUserIsBack()
        {
            // A stock journal printing two document formats: its save raises the first, the page opens that format's slot
            // on the print options page (FrmStockJournalVch: VoucherOutputPages.openPrintOptions, slot index + 1) and runs
            // the continuation it is handed once the user is back, which raises the next format, then lets the form clear
            // or close. (The accounting vouchers' view models hold WPF fields and do not load under Mono.)
            var journal = screen<frmStockJournalVchViewModel>();
            journal.m_udtVchConfig = new VchConfigDTO { PrintDocument = true, NoOfFormats = 2 };
            var steps = new List<(frmStockJournalVchViewModel.AfterSaveActionType, int)>();
            Action next = null;
            journal.AfterSaveActionRequested += (step, vchCode, index, continuation) => { steps.Add((step, index)); next = continuation; };
            bool done = false;
            run(journal, "afterSaveActions", 8L, (Action)(() => done = true));
            next();
            Assert.False(done);
            next();
            Assert.True(done);
            Assert.Equal(new[] { (frmStockJournalVchViewModel.AfterSaveActionType.PrintDoc, 0), (frmStockJournalVchViewModel.AfterSaveActionType.PrintDoc, 1) }, steps);
        }

        [Fact]
        public void DirectMail_SendsOneMessageToEachPartyTheSelectionNames()
        {
            db.master(120, 1, "Delhi Parties", 116);
            db.master(15, 2, "Sita Mart", 120);
            db.master(16, 2, "Gita Mart", 120);
            db.master(17, 2, "Hari Mart", 120);
            accounts.updateEmailByMasterCode(11, "ravi@example.com");
            accounts.updateEmailByMasterCode(15, "sita@example.com");
            accounts.updateEmailByMasterCode(16, "gita@example.com");
            var sale = new InvoiceDTO { VchType = 9, VchSeriesName = "Main", VchNo = "S-3", Date = day, MasterName1 = "Gita Mart", MasterName2 = "Sales", ConMCName = "Main Store" };
            sale.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 1, Price = 50, Amt = 50 });
            save(sale);
            register<IUserPref1Repository>(new UserPref1Repository(new InMemoryMasterDbContext()));
            var (port, dialogues) = MailSyncAndPrintingTests.StartSmtpStandIn(2);
            string err = "";
            new MailService().saveEmailConfig(new EmailDTO { emailSendMode = 1, smtpServer = "127.0.0.1", smtpPort = (short)port, senderEmail = "shop@example.com" }, ref err);

            // The group's parties with an address (Hari Mart has none, Ravi Traders is outside the group), one message each.
            var screen = screen<frmDirectMailViewModel>();
            screen.SendEmailTo = "Account Group";
            screen.SelectAccountGroup = "Delhi Parties";
            screen.Subject = "Diwali offer";
            Assert.Equal("", run(screen, "send"));
            Assert.True(dialogues.Wait(10000), "the SMTP stand-in got fewer messages");
            Assert.Equal(new[] { "gita@example.com", "sita@example.com" },
                dialogues.Result.Select(d => string.Join(",", Regex.Matches(d, "RCPT TO:<([^>]+)>", RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Groups[1].Value))).OrderBy(a => a));

            // A voucher type keeps the parties of its vouchers between the dates; "As Specified Below" only the typed To.
            screen.VoucherType = "Sales";
            screen.StartingDate = "1/6/2025";
            screen.EndingDate = "30/6/2025";
            Assert.Equal(new List<string> { "gita@example.com" }, run(screen, "partyAddresses"));
            screen.EndingDate = "9/6/2025";
            Assert.Empty((List<string>)run(screen, "partyAddresses"));
            screen.SendEmailTo = "As Specified Below";
            screen.EndingDate = "";
            Assert.Empty((List<string>)run(screen, "partyAddresses"));
        }

        [Fact]
        public void VoucherList_ExportAndOpenPdf_AskTheViewForTheirOwnOutput()
        {
            // Vch_Listing.printVoucher writes the PDF, then hands it to the export page or opens it (followed for the view part).
            var list = screen<Vch_ListingViewModel>(("_config", Vch_ListingConfig.getConfig(16)));
            var modes = new List<int>();
            list.PrintRequested += (section, repId, vchCode, mode) => modes.Add(mode);
            var row = new VoucherRowItem(new ReportRowsDTO { L1 = 7 });
            foreach (string action in new[] { "ExportPDF", "OpenPDF", "PrintPreview" }) run(list, "ExecuteMenuAction", Tuple.Create(action, (object)row));
            Assert.Equal(new[] { Vch_ListingViewModel.ExportPdfMode, Vch_ListingViewModel.OpenPdfMode, 0 }, modes);
        }
    }
}
