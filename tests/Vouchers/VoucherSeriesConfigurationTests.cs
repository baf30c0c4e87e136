using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// Voucher series as the voucher screens find them (the engine's master name of a type and series), and the series'
    /// configuration page (FrmVchConfigChild, M11-03-01) and its grid configuration as a sale then reads them.
    /// </summary>
    [Collection("ContextFactory")]
    public class VoucherSeriesConfigurationTests : VoucherTestData
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly VchSeriesConfigService series;

        public VoucherSeriesConfigurationTests()
        {
            var masters = new MasterServiceRepository(db);
            register<IMasterServiceRepository>(masters);
            register<IVchSeriesConfigRepository>(new VchSeriesConfigRepository(db, masters));
            register<IInvoiceRepository>(new InvoiceRepository(db));
            series = new VchSeriesConfigService();
        }

        private int newSeries(string name, int vchType)
        {
            string err = "";
            var dto = new VchSeriesIDDTO { SeriesName = name, VchType = vchType };
            Assert.True(series.saveVchSeries(dto, 1, null, 21, ref err), err);
            return dto.VchSeriesID;
        }

        private static object call(object vm, string method, params object[] args) => vm.GetType().GetMethod(method, Private).Invoke(vm, args);

        /// <summary>The page's view model as its constructor makes it for a sale series, less its top bar (WPF images do not load under Mono).</summary>
        private static FrmVchConfigChildViewModel page(long code)
        {
            var vm = (FrmVchConfigChildViewModel)FormatterServices.GetUninitializedObject(typeof(FrmVchConfigChildViewModel));
            foreach (var (field, value) in new (string, object)[] { ("_vchType", (short)9), ("code", code), ("vchConfigDTO", new VchConfigDTO()),
                ("_masterService", new MasterService()), ("_vchSeriesConfigService", new VchSeriesConfigService()) })
                typeof(FrmVchConfigChildViewModel).GetField(field, Private).SetValue(vm, value);
            vm.DocFormatOptions = new ObservableCollection<string>();
            call(vm, "initializeLists");
            call(vm, "setOptions", 9);
            call(vm, "loadData");
            return vm;
        }

        /// <summary>As Save runs: the page's checks, then doSave; its closing success message needs WPF.</summary>
        private static void save(FrmVchConfigChildViewModel vm)
        {
            object[] args = { null };
            Assert.True((bool)vm.GetType().GetMethod("processAtSaving", Private).Invoke(vm, args), (string)args[0]);
            try { call(vm, "doSave"); }
            catch (TargetInvocationException e) when (e.InnerException is FileNotFoundException) { }
        }

        [Fact]
        public void SameSeriesNameForSaleAndPurchase_TwoMasters_FoundByTypeAndName_TurnedBack()
        {
            int sale = newSeries("Main", 9), purchase = newSeries("Main", 2);
            Assert.NotEqual(sale, purchase);
            foreach (var (code, vchType) in new[] { (sale, 9), (purchase, 2) })
            {
                Assert.Equal(code, MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(vchType, "Main"), 21));
                Assert.Equal("Main", MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(code)));
                Assert.Equal(new[] { "Main" }, new InvoiceService().GetSeriesList(vchType));
            }
        }

        [Fact]
        public void ItemWiseDiscountSwitchedOnOnThePage_SaleOnTheSeriesLoadsIt()
        {
            int code = newSeries("Main", 9);
            db.master(60, 30, "Trade Discount");
            var vm = page(code);
            vm.ItemWiseDiscount = "Y";
            vm.ItemWiseDiscountValue = "Trade Discount";
            save(vm);

            db.master(11, 2, "Ravi Traders", 116);
            db.master(12, 2, "Sales");
            db.master(20, 6, "Pen");
            var sale = new CreateInvoiceViewModel(9, 1) { SeriesName = "Main", Date = new DateTime(2025, 6, 10), InvoiceNumber = "S-1", Party = "Ravi Traders", SalePurcAccount = "Sales" };
            Assert.Equal((true, "Trade Discount", 60), (sale.VchConfig.ItemwiseDiscount, sale.VchConfig.DiscStructName, sale.VchConfig.TmpDsCode));
            sale.Items.Add(new CreateInvoiceViewModel.ItemViewModel { ItemName = "Pen", Unit = "Pcs", Qty = 10, QtyMainUnit = 10, Price = 50, ListPrice = 50, TaxableAmt = 500, Amount = 500 });
            Assert.True(sale.saveVoucher());
            Assert.Equal(code, db.Tran1Set.Single().VchSeriesCode);
            Assert.Equal("Main", new CreateInvoiceViewModel(9, 2, sale.VchCode).SeriesName);
        }

        [Fact]
        public void DefaultPartyAndQuantity_ReopenWithTheSeries_NewRowTakesTheQuantity()
        {
            int code = newSeries("Main", 9);
            db.master(11, 2, "Ravi Traders", 116);
            var vm = page(code);
            vm.PartyFieldType = "Fixed";
            vm.PartyDefaultValue = "Ravi Traders";
            save(vm);
            var grid = new GridConfigPopupViewModel(code) { DefaultQty = "2" };
            grid.SaveCommand.Execute(null);

            var reopened = page(code);
            Assert.Equal(("Fixed", "Ravi Traders"), (reopened.PartyFieldType, reopened.PartyDefaultValue));
            Assert.Equal(2, double.Parse(new GridConfigPopupViewModel(code).DefaultQty));
            Assert.Equal(2, new CreateInvoiceViewModel(9, 1) { SeriesName = "Main" }.VchConfig.DefaultQty);
            // Saved again unchanged, the party stays.
            save(reopened);
            Assert.Equal(11, series.loadPOSVchConfig(code).ValParty);
        }
    }
}
