// The jobs of the handlers and inputs that the original sale/purchase, TDS payment, invoice and batch details pages
// now wire and show, through the view models those pages call. The view models' constructors that
// build top bars (WPF images) are skipped: their own methods run on uninitialised instances.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using Infrastructure.Initializer;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Tests.Vouchers;
using Xunit;
using static Tests.Presentation.Bare;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class ScreenHandlerJobsTests
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        private static void setField(object target, string name, object value)
            => target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

        private static InMemoryMasterDbContext company()
        {
            var db = new InMemoryMasterDbContext();
            db.master(117, 1, "Sundry Creditors");
            db.master(11, 2, "Ravi Traders", 117);
            db.master(13, 2, "Contract Exp");
            db.master(14, 2, "TDS Payable");
            db.master(20, 6, "Pen");
            db.master(60, 22, "194C Contractors");
            db.master(61, 22, "194J Fees");
            db.Master1Set.Add(new Master1Entity { Code = 15, MasterType = 2, Name = "State Bank", Alias = "0510308" });
            InfrastructureInitializer.RegisterRepositories(db);
            return db;
        }

        // Original sale details: the typed original voucher no., on leaving the box, is looked up and gives its date.
        [Fact]
        public void OriginalSaleNoTyped_IsLookedUpOnLeavingTheBox_AndGivesItsDate()
        {
            var db = company();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 5, VchType = VoucherConstants.SALE, VchNo = "S/5", Date = day, MasterCode1 = 11 });
            var vm = new frmOrgSalePurcDetViewModel();
            vm.setVchType(VoucherConstants.SALE_RETURN);
            vm.setPartyCode(11);
            vm.VchNo = "s/5";
            vm.VchNoLostFocusCommand.Execute(null);
            Assert.Equal("10-06-2025", vm.VchDate);
        }

        // TDS payment: a category changed in its box reloads that category's pending deductions; the bank chosen fills
        // its BSR code from the bank's alias.
        [Fact]
        public void TdsPayment_ChangedCategoryReloadsItsPendingRows_AndTheBankFillsTheBsrCode()
        {
            company();
            var bill = new InvoiceDTO { VchType = VoucherConstants.JOURNAL, VchNo = "J-1", Date = day };
            bill.AccEntries.Add(new AccDetail { AccountName = "Contract Exp", AmountType = 1, AmtMainCur = 10000 });
            bill.AccEntries.Add(new AccDetail { AccountName = "Ravi Traders", AmountType = 2, AmtMainCur = 9000 });
            bill.AccEntries.Add(new AccDetail { AccountName = "TDS Payable", AmountType = 2, AmtMainCur = 1000 });
            bill.TDSDets = new List<object> { new TDSInfoDTO { Method = 1, RefNo = "J-1", AccName = "Ravi Traders", TDSCategory = "194J Fees", VchAmt = 10000, TDSRate = 10, TdsAmt = 1000, EntryDate = day, DateOfCredit = day } };
            VoucherTestData.save(bill);

            var vm = bare<frmTDSPaymentViewModel>();
            setField(vm, "_mTDSCol", new List<TDSInfoDTO>());
            setField(vm, "_tdsRepo", ServiceRegistry.Resolve<ITDSRepository>());
            vm.PaymentRows = new ObservableCollection<frmTDSPaymentViewModel.TDSPaymentRow>();
            vm.SetData(new TDSPaymentInputDTO { VchType = VoucherConstants.PAYMENT, VchDate = day, TDSDets = new List<TDSInfoDTO> { new TDSInfoDTO { TDSCategory = "194C Contractors" } } }, 1);
            Assert.Empty(vm.PaymentRows);

            vm.TDSCategory = "194J Fees";
            vm.onTDSCategoryValidated();
            Assert.Equal(new[] { ("J-1", 1000.0) }, vm.PaymentRows.Select(r => (r.RefNo, r.TDSAmt)).ToArray());

            vm.BankWhereTaxDeposited = "State Bank";
            vm.onBankValidated();
            Assert.Equal("0510308", vm.BSRCode);
        }

        // Invoice: an image attached from the party or item image area (copied as <name>.<ext> into the folder the
        // configuration names) is the one the area then shows and opens.
        [Fact]
        public void InvoiceImageAreas_ShowTheImagesAttachedUnderTheMastersNames()
        {
            company();
            string dir = Path.Combine(Path.GetTempPath(), "inv-img-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string oldAcc = CompSettings.AccMastImageFolderPath, oldItem = CompSettings.ItemMastImageFolderPath;
            CompSettings.AccMastImageFolderPath = CompSettings.ItemMastImageFolderPath = dir;
            try
            {
                File.WriteAllText(Path.Combine(dir, "Ravi Traders.png"), "");
                File.WriteAllText(Path.Combine(dir, "Pen.jpg"), "");
                var vm = bare<CreateInvoiceViewModel>();
                vm.loadPartyImage("Ravi Traders");
                vm.loadItemImage("Pen");
                Assert.Equal(Path.Combine(dir, "Ravi Traders.png"), vm.PartyImagePath);
                Assert.Equal(Path.Combine(dir, "Pen.jpg"), vm.ItemImagePath);
                vm.loadItemImage("Contract Exp");
                Assert.Null(vm.ItemImagePath);
            }
            finally
            {
                CompSettings.AccMastImageFolderPath = oldAcc;
                CompSettings.ItemMastImageFolderPath = oldItem;
                Directory.Delete(dir, true);
            }
        }

        // Batch details: the Y/N boxes reach Save's result; with expiry "Not Required" the hidden expiry options come back N.
        [Fact]
        public void BatchDetailsYesNoBoxes_ReachTheSaveResult_AndHiddenExpiryOptionsSaveNo()
        {
            var vm = bare<BatchDetailsViewModel>();
            BatchDetailsResultEventArgs saved = null;
            vm.RequestClose += (s, e) => saved = e;
            vm.MRP = "Y";
            vm.Narration = "Y";
            vm.ExpiredAdjustment = "Y";
            vm.DisallowExpiredNextFY = "Y";
            vm.ExpiryDate = "Not Required";
            Assert.False(vm.IsExpiryRequired);
            call(vm, "SaveExecute", new object[] { null });
            Assert.True(saved.Saved && saved.MRP && saved.Narration);
            Assert.False(saved.SalePrice || saved.ExpiredAdjustment || saved.DisallowExpiredNextFY);
        }
    }
}
