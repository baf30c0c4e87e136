// Upload Voucher to BDEP (frmUploadVchToBDEPViewModel: the listing and the upload of the selected vouchers) at one
// company and Import from BDEP (frmImportVchFromBDEPViewModel: the list of received vouchers and their save) at the
// company of the party's BDEP ID, through BDEPService against the web services stand-in started by
// HeadOfficeExchangeTests; each company is its own data layer, as in those tests.
using System;
using System.Linq;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Xunit;
using static Tests.DataSync.HeadOfficeExchangeTests;

namespace Tests.Services
{
    [Collection("ContextFactory")]
    public class BDEPVoucherExchangeTests
    {
        [Fact]
        public Task SaleUploadedForThePartysBDEPID_IsListedThere_AndItsImportSavesItAgainstTheSendersAccount()
            => CloudSyncTests.withCloudLogin(server.Value, () =>
            {
                string err = "";
                long code = 0;
                new Side("BDA", "", null).Open();
                CompSettings.BdepID = "BD-A";
                Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Bharat Stores", ParentGroup = "Sundry Debtors", BDEPID = "BD-B" }, ref err), err);
                Assert.True(new ItemService().createItem(new ItemDTO { Name = "Pen", SalePrice = 50 }, ref err), err);
                var sale = new InvoiceDTO { VchType = VoucherConstants.SALE, VchSeriesName = "Main", VchNo = "S-7", Date = day, MasterName1 = "Bharat Stores" };
                sale.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 4, Price = 50, Amt = 200 });
                Assert.True(new InvoiceService().createInvoice(sale, ref err, false, 0, ref code), err);
                var listed = BDEPService.Instance.GetVchsForUpload(VoucherConstants.SALE, "Main", day, day, 1, "Bharat Stores").Single();
                Assert.Equal(("S-7", "BD-B"), (listed.vch.VchNo, listed.bdepId));
                Assert.True(BDEPService.Instance.UploadVch(listed.vch.VchCode, listed.bdepId, out err), err);

                new Side("BDB", "", null).Open();
                CompSettings.BdepID = "BD-B";
                Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Anand Traders", ParentGroup = "Sundry Debtors", BDEPID = "BD-A" }, ref err), err);
                Assert.True(new ItemService().createItem(new ItemDTO { Name = "Pen" }, ref err), err);
                Assert.True(BDEPService.Instance.GetListOfDataAsRecipient(false, out var received, out err), err);
                var entry = received.Single();
                Assert.Equal(("BD-A", "S-7", 200.0), (entry.SenderBDEPID, entry.VchNo, entry.Amount));
                Assert.True(BDEPService.Instance.LoadVchData(entry, out var vch, out err), err);
                vch.VchType = VoucherConstants.PURCHASE;   // Voucher to be saved as: Purchase
                Assert.True(new InvoiceService().createInvoice(vch, ref err, false, 0, ref code), err);

                var saved = new InvoiceService().getInvoiceByCode(code, VoucherConstants.PURCHASE);
                Assert.Equal(("Anand Traders", "S-7", 200.0), (saved.MasterName1, saved.VchNo, saved.NetAmt));
                Assert.Equal(("Pen", 4.0), (saved.ItemEntries.Single().ItemName, saved.ItemEntries.Single().Qty));
                Assert.True(BDEPService.Instance.GetListOfDataAsRecipient(false, out received, out err), err);
                Assert.Empty(received);   // taken: it waits no longer
                return Task.CompletedTask;
            });
    }
}
