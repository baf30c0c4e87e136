using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Vouchers;
using Xunit;

namespace Tests.Presentation
{
    /// <summary>
    /// The steps that reach the GST portal (its stand-in answers "not available"): the bulk GSTIN screen's load of the
    /// parties it validates, and the invoice's e-invoice step after its save.
    /// </summary>
    [Collection("ContextFactory")]
    public class GstPortalStepsTests : VoucherTestData
    {
        private void party(int code, int group, string gstin)
        {
            db.master(code, 2, "P" + code, group);
            if (gstin != null) db.MasterAddressInfoSet.Add(new MasterAddressInfoEntity { ID = code, CMASTERID = code.ToString(), CTXREGCODE = gstin });
        }

        [Fact]
        public async Task BulkGstinScreen_LoadsEachDebtorsGstinOnceForValidation()
        {
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            party(11, 116, "07ABCDE1234F1Z5");
            party(12, 116, null);
            party(13, 116, "07ABCDE1234F1Z5");
            party(14, 117, "09ABCDE1234F1Z5");

            // The screen's load (Load Data, LoadDataCommand) without its constructor, whose top bar needs WPF.
            var vm = (ValidateGSTINViewModel)FormatterServices.GetUninitializedObject(typeof(ValidateGSTINViewModel));
            var type = typeof(ValidateGSTINViewModel);
            var detCol = new List<GeneralDTO>();
            type.GetField("_gstRepository", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, new GSTRepository(db));
            type.GetField("_partyGSTINDataCol", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, new List<GeneralDTO>());
            type.GetField("_gstinDetCol", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, detCol);
            vm.GSTINDataItems = new ObservableCollection<GSTINDataItem>();
            vm.AccountMaster = true;
            vm.SelectedOption = "Sundry Debtors";
            await (Task)type.GetMethod("loadGSTINDataAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

            // A party without a GSTIN, a repeated GSTIN and a creditor are left out; validation takes the row's party.
            Assert.Equal(new[] { ("P11", "07ABCDE1234F1Z5") }, vm.GSTINDataItems.Select(r => (r.AccountName, r.GSTIN)));
            Assert.Equal(11, detCol.Single().L1);
            Assert.Equal(1, vm.RecordCount);
        }

        [Fact]
        public async Task InvoiceOnASeriesMakingEInvoices_AsksThePortalAfterItsSave()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(11, 2, "Ravi Traders", 116);
            db.master(12, 2, "Sales");
            db.master(20, 6, "Pen");
            db.master(30, 11, "Main Store");
            var vm = new CreateInvoiceViewModel(9, 1) { SeriesName = "Main", Date = new DateTime(2025, 6, 10), InvoiceNumber = "S-7", Party = "Ravi Traders", SalePurcAccount = "Sales", SelectedWarehouse = "Main Store" };
            vm.Items.Add(new CreateInvoiceViewModel.ItemViewModel { ItemName = "Pen", Unit = "Pcs", Qty = 10, QtyMainUnit = 10, Price = 50, TaxableAmt = 500, Amount = 500 });
            // The series' configuration as the screen holds it, with Create E-Invoice on (the screen finds the series
            // by its name through the engine's series naming, which its stand-in does not do yet).
            var series = new VchConfigDTO { GenerateEInv = true };
            typeof(CreateInvoiceViewModel).GetField("_configSeries", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, "Main");
            typeof(CreateInvoiceViewModel).GetField("_vchConfig", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, series);
            bool afterSave = false;
            vm.VoucherSaved += (s, e) => afterSave = true;
            // A company that makes no e-invoices goes straight on to the steps after the save.
            Assert.True(vm.saveVoucher());
            Assert.True(afterSave);

            bool gst = CompSettings.ApplicableGSTIndia, eInv = CompSettings.EInvoiceReq;
            try
            {
                CompSettings.ApplicableGSTIndia = CompSettings.EInvoiceReq = true;
                var (status, msg, title) = await vm.eInvoiceAfterSave(null);
                Assert.Equal(("Error", "E-Invoice"), (status, title));
                Assert.Contains("S-7", msg);
                Assert.Contains("not available", msg);

                series.GenerateEInv = false;   // a series that makes none: nothing asked, nothing shown
                Assert.Equal("", (await vm.eInvoiceAfterSave(null)).status);
            }
            finally
            {
                CompSettings.ApplicableGSTIndia = gst;
                CompSettings.EInvoiceReq = eInv;
            }
        }
    }
}
