using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Printing.Services;
using Controller.Registry;
using Domain.DTOs;
using Infrastructure.Initializer;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Tests.Vouchers;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// The document design as its screens save and reload it through PrintingService, and the ITC tagging as
    /// its menu opener hands FrmGSTR2InvoiceTagging the pending purchases and the screen's save stores the status.
    /// </summary>
    [Collection("ContextFactory")]
    public class DocumentDesignAndItcTaggingTests
    {
        [Fact]
        public void DocumentDesign_TermsAndBankDetails_SavedAndReloaded()
        {
            var print = new PrintingService(new PrintRepository(new InMemoryMasterDbContext()));
            bool notFound = false;
            var design = print.loadStdConfigDTO(7, ref notFound, false);
            Assert.True(notFound);
            design.Terms1 = "Goods once sold will not be taken back.";
            design.BankDetails = "State Bank, A/c 1234";
            design.LogoPath = @"C:\logo.png";
            design.LogoPosition = "Right";
            print.saveStdConfigDTO(design, 7, false);

            var again = print.loadStdConfigDTO(7, ref notFound, false);
            Assert.False(notFound);
            Assert.Equal((design.Terms1, design.BankDetails, design.LogoPath, "Right"), (again.Terms1, again.BankDetails, again.LogoPath, again.LogoPosition));
        }

        // A company in FY 2025-26 with a party, a purchase account and an item; purchase(vchNo) saves a
        // purchase of 10 Pens at 50 plus 18% GST on 10-05-2025 and gives its code.
        private static void inPurchaseCompany(Action<InMemoryMasterDbContext, Func<string, long>> test)
        {
            DateTime savedFY = CompSettings.CurFY;
            CompSettings.CurFY = new DateTime(2025, 4, 1);
            try
            {
                var db = new InMemoryMasterDbContext();
                db.master(11, 2, "Ravi Traders");
                db.master(12, 2, "Purchase");
                db.master(20, 6, "Pen");
                InfrastructureInitializer.RegisterRepositories(db);
                test(db, vchNo =>
                {
                    var dto = new InvoiceDTO { VchType = VoucherConstants.PURCHASE, VchNo = vchNo, Date = new DateTime(2025, 5, 10), MasterName1 = "Ravi Traders", MasterName2 = "Purchase" };
                    dto.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 10, Price = 50, Amt = 500, STPercent = 18, STAmount = 90 });
                    return VoucherTestData.save(dto);
                });
            }
            finally
            {
                CompSettings.CurFY = savedFY;
            }
        }

        [Fact]
        public void ItcTagging_PendingPurchaseTaggedClaimed()
        {
            inPurchaseCompany((db, purchase) =>
            {
                long code = purchase("P-1");

                // As MainWindowViewModel.openGSTR2InvoiceTagging hands the screen its vouchers (all pending ones), and
                // FrmGSTR2InvoiceTaggingViewModel.SaveRec stores "Claimed" in May (financial month 2) for each of them.
                var input = GSTR2InvoiceTaggingInput.of(null, ServiceRegistry.Resolve<IITCPendingRepository>().getITCPendingVchDet());
                Assert.True((bool)input[7]);
                long pending = ((List<long>)input[4]).Single();
                string[] parts = ((List<string>)input[5]).Single().Split((char)253);
                Assert.True(DateTime.TryParse(parts[1], out DateTime vchDate));
                var gst = ServiceRegistry.Resolve<IGSTRepository>();
                gst.updateITCClaimedStatusInTable(true, gst.getVchTypeFromVchCode(pending, out string err), pending, parts[0], vchDate, parts[2], DateTime.MinValue, 1, 2, parts[4] == "1", 0, 0, 0, out err);
                Assert.Equal("", err);

                Assert.Equal(1, new GSTRepository(db).getVchITCTag(code).Status);
                Assert.Empty(ServiceRegistry.Resolve<IITCPendingRepository>().getITCPendingVchDet());
            });
        }

        [Fact]
        public void ItcTagging_BackToSelectedVouchers_SavesTheSelectedOnes()
        {
            inPurchaseCompany((db, purchase) =>
            {
                long chosen = purchase("P-1"), other = purchase("P-2");

                // P-1 chosen; the user looks at all pending vouchers, goes back to the chosen one and saves it Claimed in May.
                var pending = ServiceRegistry.Resolve<IITCPendingRepository>().getITCPendingVchDet();
                var vm = (FrmGSTR2InvoiceTaggingViewModel)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(FrmGSTR2InvoiceTaggingViewModel));
                typeof(FrmGSTR2InvoiceTaggingViewModel).GetField("_oCol", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(vm, new List<string>());
                typeof(FrmGSTR2InvoiceTaggingViewModel).GetMethod("initializeLists", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(vm, null);
                vm.SetData(GSTR2InvoiceTaggingInput.of(pending.Where(v => v.L1 == chosen).ToList(), pending));
                vm.IsAllPendingVoucher = true;
                vm.IsSelectedVoucher = true;
                vm.SelectReturnPeriod = vm.SelectReturnPeriodList[1];
                Assert.True(vm.SaveRec());

                Assert.Equal(1, new GSTRepository(db).getVchITCTag(chosen).Status);
                Assert.Equal(new[] { other }, ServiceRegistry.Resolve<IITCPendingRepository>().getITCPendingVchDet().Select(v => (long)v.L1));
            });
        }
    }
}
