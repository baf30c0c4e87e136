using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Controller.BankReco;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using CrossCutting.Configuration;
using Domain.Entities;
using Infrastructure.Initializer;
using Tests.DataSync;
using Tests.Infrastructure;
using Xunit;

namespace Tests.BankReco
{
    /// <summary>
    /// Smart Bank Reco (M06-05-03) as its pages join it: the landing page (frmUploadFile) uploads a CSV statement made
    /// here and reads its details and columns, the mapping is saved, the listing (frmAIBankRecoListing) sends the bank
    /// account's entries in the books and has the service pair them, a voucher is created for a line left over
    /// (frmAIBankRecoCreateVoucher), and Save clears the entries in the books; against the web services stand-in
    /// (stubs/WebServices, started by HeadOfficeExchangeTests) through BankRecoService and IBankRecoExportRepository.
    /// </summary>
    [Collection("ContextFactory")]
    public class SmartBankRecoTests
    {
        private const int Bank = 14;
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private readonly BankRecoService svc = new BankRecoService();
        private string err = "";
        private bool ok;

        /// <summary>A company with a bank account, a receipt of 500 (10 June) and a payment of 1,200 (12 June) through it.</summary>
        private static (long Receipt, long Payment) company()
        {
            var db = new InMemoryMasterDbContext();
            void master(int code, short type, string name, int? parent, short? option = null)
                => db.Master1Set.Add(new Master1Entity { Code = code, MasterType = type, Name = name, ParentGroupCode = parent, Option1 = option });
            master(11, MasterConstants.ACC_MAST, "Ravi Traders", 116);
            master(12, MasterConstants.ACC_MAST, "Office Rent", 117);
            master(13, MasterConstants.ACC_MAST, "Bank Interest", 116);
            master(Bank, MasterConstants.ACC_MAST, "State Bank", 112);
            master(50, MasterConstants.SERIES_MAST, "Main", null, VoucherConstants.RECEIPT);
            db.SaveChanges();
            InfrastructureInitializer.RegisterRepositories(db);
            long post(int type, string party, int bankSide, double amount, DateTime date)
            {
                var dto = new InvoiceDTO { VchType = type, VchNo = type + "-" + amount, Date = date, MasterName1 = party };
                dto.AccEntries.Add(new AccDetail { AccountName = "State Bank", AmountType = bankSide, AmtMainCur = amount });
                dto.AccEntries.Add(new AccDetail { AccountName = party, AmountType = 3 - bankSide, AmtMainCur = amount });
                string e = "";
                long code = 0;
                Assert.True(new InvoiceService().createInvoice(dto, ref e, false, 0, ref code), e);
                return code;
            }
            return (post(VoucherConstants.RECEIPT, "Ravi Traders", 1, 500, day), post(VoucherConstants.PAYMENT, "Office Rent", 2, 1200, day.AddDays(2)));
        }

        private static string csv(params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "stmt-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(path, lines);
            return path;
        }

        private static readonly string[] statement =
        {
            "Bank Name: State Bank of India", "Branch,MG Road", "IFSC Code: SBIN0001234", "Account No: 12345678901", "",
            "Txn Date,Value Date,Description,Ref No,Withdrawal Amt,Deposit Amt,Balance",
            "11/06/2025,11/06/2025,NEFT CR RAVI TRADERS,UTR1,,500.00,10500.00",
            "13/06/2025,13/06/2025,RENT JUNE,CHQ 22,\"1,200.00\",,9300.00",
            "20/06/2025,20/06/2025,INTEREST CREDIT,,,75.00,9375.00",
            "Closing balance,,,,,,9375.00"
        };

        private void withStandIn(Action work)
        {
            try
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", HeadOfficeExchangeTests.server.Value);
                ApiConfig.initialize();
                work();
            }
            finally
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", null);
                ApiConfig.initialize();
            }
        }

        /// <summary>Import, then Save &amp; Next and Start as the landing page does them; the statement id.</summary>
        private string importAndMap(string path, int bankCode)
        {
            string id = svc.UploadStatement(path, ref err, ref ok)?.draft_statement_id;
            Assert.True(ok, err);
            svc.SaveBankHeaders(id, svc.BankHeaders(id, ref err, ref ok), bankCode, ref err, ref ok);
            Assert.True(ok, err);
            svc.SaveMapping(id, svc.DraftTxns(id, ref err, ref ok).mappings, ref err, ref ok);
            Assert.True(ok, err);
            return id;
        }

        /// <summary>As the listing opens: the bank account's entries in the books sent, paired, listed.</summary>
        private (ReconcileResult, TxnListResult) openListing(string id)
        {
            var repo = ServiceRegistry.Resolve<IBankRecoExportRepository>();
            var entries = repo.GetUnclearedBankEntries(Bank).Concat(repo.GetClearedBankEntries(Bank));
            svc.SyncVouchers(id, BankRecoExportService.WriteNdjsonGz(entries, "State Bank"), ref err, ref ok);
            Assert.True(ok, err);
            var counts = svc.Reconcile(id, ref err, ref ok);
            var txns = svc.ListTxns(id, ref err, ref ok);
            Assert.True(ok, err);
            return (counts, txns);
        }

        [Fact]
        public void ImportedStatement_ItsDetailsAndColumnsRead_TheBankAccountOffered() => withStandIn(() =>
        {
            company();
            Assert.Contains(("State Bank", Bank), new MasterService().getBankAccountsUnderGroup(MasterHelper.GRP_BANK));
            Assert.Empty(new MasterService().getBankAccountsUnderGroup(MasterHelper.GRP_BANK_OD));

            var upload = svc.UploadStatement(csv(statement), ref err, ref ok);
            Assert.True(ok, err);
            Assert.Equal(("SBIN0001234", "csv"), (upload.ifsc_code, upload.file_type));
            var headers = svc.BankHeaders(upload.draft_statement_id, ref err, ref ok);
            Assert.Equal(("State Bank of India", "MG Road", "12345678901", "11-06-2025", "20-06-2025"),
                (headers.BankAny, headers.BranchAny, headers.account_no, headers.start_date, headers.end_date));

            var draft = svc.DraftTxns(upload.draft_statement_id, ref err, ref ok);
            Assert.Equal(7, draft.bank_columns.Count);
            Assert.Equal(new[] { "Txn Date", "Description", "Ref No", "Deposit Amt", "Withdrawal Amt" },
                new[] { "transaction_date", "narration", "chq_ref_no", "deposit", "withdrawl" }.Select(draft.PossibleFor));
            Assert.Equal(3, draft.draft_txns.Count);   // the closing balance line has no date
            Assert.Equal((1200m, "2025-06-13"), (draft.draft_txns[1].withdrawl.Value, draft.draft_txns[1].transaction_date));

            svc.SaveBankHeaders(upload.draft_statement_id, headers, Bank, ref err, ref ok);
            Assert.Contains("State Bank of India", svc.BankNames(ref err, ref ok));
            Assert.Null(svc.UploadStatement(csv("no columns here"), ref err, ref ok));
            Assert.Equal("The statement has no column row naming a date.", err);
        });

        [Fact]
        public void TwoLinesPairedWithTheBooks_TheThirdGetsANewVoucher_SaveClearsAllThree_TheLandingListsItReconciled() => withStandIn(() =>
        {
            var (receipt, payment) = company();
            string id = importAndMap(csv(statement), Bank);
            var (counts, list) = openListing(id);
            Assert.Equal((3, 2, 1), (counts.total, counts.cleared, counts.uncleared));
            Assert.Equal(new[] { receipt.ToString(), payment.ToString(), null }, list.txns.Select(t => t.status == "cleared" ? t.matched_voucher.vch_id : null));
            Assert.Null(list.txns[2].matched_voucher);

            // Create Voucher for the interest line: posted, sent, registered and matched as the page does it.
            BankTxn interest = list.txns[2];
            var post = new BankRecoVoucherPoster().Post((short)VoucherConstants.RECEIPT, "Bank Interest", "State Bank", 75, day.AddDays(10), "", interest.narration, true);
            Assert.True(post.Ok, post.Error);
            var repo = ServiceRegistry.Resolve<IBankRecoExportRepository>();   // the party the listing checks the match against
            Assert.Equal("Bank Interest", repo.GetCurrentBankEntries(new[] { post.VchCode }, Bank)[post.VchCode].PartyName);
            var created = new UnreconciledEntryDTO { VchId = (int)post.VchCode, VchType = "receipt", VchDate = day.AddDays(10), PartyName = "Bank Interest", Amount = 75 };
            svc.SyncVouchers(id, BankRecoExportService.WriteNdjsonGz(new[] { created }, "State Bank"), ref err, ref ok);
            long key = (long)svc.AddVoucher(id, post.VchCode.ToString(), "receipt", ref err, ref ok)["data"]["vch"]["vch_primary_key"];
            svc.MatchVoucher(id, interest.txn_id, key, "uncleared_to_cleared", ref err, ref ok);
            Assert.True(ok, err);

            // Save: each matched voucher cleared on its statement line's date, reported back.
            list = svc.ListTxns(id, ref err, ref ok);
            Assert.All(list.txns, t => Assert.Equal("cleared", t.status));
            var lines = list.txns.Select(t => (long.Parse(t.matched_voucher.vch_id), DateTime.ParseExact(t.transaction_date, "dd-MMM-yy", CultureInfo.InvariantCulture))).ToList();
            Assert.Equal(3, repo.ClearBankEntries(lines, Bank, out _, out List<long> cleared));
            Assert.Equal(new[] { (receipt, day.AddDays(1)), (payment, day.AddDays(3)), (post.VchCode, day.AddDays(10)) },
                repo.GetClearedBankEntries(Bank).Select(e => ((long)e.VchId, e.ClearingDate)).OrderBy(e => e.Item2));
            Assert.Empty(repo.GetUnclearedBankEntries(Bank));
            svc.SaveCleared(id, list.txns.Select(t => (t.txn_id, long.Parse(t.matched_voucher.vch_id))), ref err, ref ok);
            Assert.True(ok, err);

            LandingStatement shown = svc.Landing(ref err, ref ok).StatementsAny.Single(s => s.StatementIdAny.ToString() == id);
            Assert.Equal(("reconciled", 1775m, 0m, Bank), (shown.status, shown.ReconciledAmt, shown.UnclearedAmt, shown.BankCodeAny));
        });

        [Fact]
        public void Pairing_TakesTheDirectionAmountAndDateWindow_EachVoucherOnce_NearestFirst() => withStandIn(() =>
        {
            company();   // receipt 500 on 10 June, payment 1,200 on 12 June
            string id = importAndMap(csv("Date,Narration,Debit,Credit",
                "25/06/2025,LATE CREDIT,,500",         // the receipt, 15 days off: only suggested
                "12/06/2025,SAME AMOUNT OUT,500,",     // a withdrawal: a receipt never pairs with it
                "14/06/2025,RENT,1200,",               // the payment, 2 days off
                "13/06/2025,RENT AGAIN,1200,"), Bank);  // 1 day off: nearest, takes the payment
            var (counts, list) = openListing(id);
            Assert.Equal((4, 1, 1), (counts.total, counts.cleared, counts.uncleared_with_recom));
            Assert.Equal(new[] { "uncleared", "uncleared", "uncleared", "cleared" }, list.txns.Select(t => t.status));
            Assert.Equal("receipt", list.txns[0].matched_voucher.vch_type);   // suggested outside the window
            Assert.Equal("receipt", svc.RecommendedVouchers(id, list.txns[0].txn_id, ref err, ref ok).Single().vch_type);
            Assert.Null(list.txns[1].matched_voucher);
            Assert.Empty(svc.RecommendedVouchers(id, list.txns[2].txn_id, ref err, ref ok));   // the payment is taken

            // Detach: the match comes off at the service, and the voucher's clearing date in the books.
            var repo = ServiceRegistry.Resolve<IBankRecoExportRepository>();
            long vch = long.Parse(list.txns[3].matched_voucher.vch_id);
            repo.ClearBankEntries(new List<(long, DateTime)> { (vch, day.AddDays(3)) }, Bank, out _);
            svc.Unmatch(id, new[] { list.txns[3].txn_id }, ref err, ref ok);
            Assert.True(repo.UnclearBankEntries(new List<long> { vch }, Bank, out _) == 1 && ok, err);
            Assert.Equal(2, svc.AllVouchers(id, ref err, ref ok).Count);
            BankTxn detached = svc.ListTxns(id, ref err, ref ok).txns[3];
            Assert.Equal(("uncleared", vch.ToString()), (detached.status, detached.matched_voucher.vch_id));   // now only suggested

            svc.DeleteStatement(id, ref err, ref ok);
            Assert.DoesNotContain(svc.Landing(ref err, ref ok).StatementsAny, s => s.StatementIdAny.ToString() == id);
            Assert.Null(svc.Reconcile(id, ref err, ref ok));
            Assert.Equal("No statement " + id + ".", err);
        });
    }
}
