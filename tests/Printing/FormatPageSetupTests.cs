using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.Constants;
using Controller.Interfaces;
using Infrastructure.Repositories.EF;
using Presentation.Helpers;
using Presentation.ViewModels;
using Tests.Vouchers;
using Xunit;

namespace Tests.Printing
{
    /// <summary>
    /// Page Settings of a format on the format configuration screen keeps that format's page, the sales invoice's
    /// staying as they were.
    /// </summary>
    [Collection("ContextFactory")]
    public class FormatPageSetupTests : VoucherTestData
    {
        private static Config_PRRep3ViewModel screen() => (Config_PRRep3ViewModel)FormatterServices.GetUninitializedObject(typeof(Config_PRRep3ViewModel));

        [Fact]
        public void RegisterFormatsPageSettings_AreThatFormats_AndTheSalesInvoicesStay()
        {
            var repo = new PrintRepository(db, new MasterServiceRepository(db));
            register<IPrintRepository>(repo);
            Assert.True(repo.createNewPRFormat(226, "Monthly"));   // Add Format on the Sale Register root
            var invoice = screen();
            invoice.NoOfLinesHeader = "23";
            PageSetupValues.Save(invoice, RepIDs.PRID_SALE_INVOICE);

            var typed = screen();
            typed.NoOfLinesHeader = "40";
            typed.EjectInvoice = "Y";
            PageSetupValues.Save(typed, 226, "Monthly");

            var shown = screen();
            PageSetupValues.Load(shown, 226, "MONTHLY");
            Assert.Equal(("40", "Y"), (shown.NoOfLinesHeader, shown.EjectInvoice));
            Assert.Single(repo.readFullPrFormat(226, "Monthly"));   // kept in the page-settings record Add Format made
            var invoiceShown = screen();
            PageSetupValues.Load(invoiceShown, RepIDs.PRID_SALE_INVOICE);
            Assert.Equal(("23", null), (invoiceShown.NoOfLinesHeader, invoiceShown.EjectInvoice));
        }

        [Fact]
        public void RegisterBodyItemRowWiderThan60_OpensWithItsSavedSize()
        {
            var repo = new PrintRepository(db, new MasterServiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            // An Item row saved with its bifurcation total 20 + 20 + 25 as its size, in the body screen's 44-character layout.
            repo.savePrFormat(5, 226, "Monthly", new List<string> { string.Format("{0,6}{1,12}{2,6}{3,20}", 4, 10, 65, "Pen") }, new List<int> { 20 }, false);
            var page = Tests.Presentation.Bare.bare<FrmAccRegColsViewModel>();   // its constructor builds the top bar (WPF images)
            foreach (var (name, value) in new (string, object)[] { ("_printRepository", repo), ("_repid", 226), ("_formatName", "Monthly") })
                typeof(FrmAccRegColsViewModel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, value);
            page.Columns = new ObservableCollection<AccRegColItem>();
            Tests.Presentation.Bare.call(page, "loadExistingColumns");
            Assert.Equal(65, Assert.Single(page.Columns).FieldSize);
        }
    }
}
