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
    }
}
