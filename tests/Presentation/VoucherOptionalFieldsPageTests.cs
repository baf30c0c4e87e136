// A payment voucher's optional fields (OptionalFields page): a series with a typed field and a field picked from its
// own master; the page's view model does not load under Mono (its constructor and setupFieldsFromVchConfig reach WPF),
// so the services it calls are followed as it calls them: the series' fields, the field's master type
// (getOFRecTypeMastType), the master F3 creates (ShortMasterService) and its row in the box's list (HELP1 of the
// field's record type), the check at Save (MasterNameExist) and the
// voucher saved and opened with the values (InvoiceService).
using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Infrastructure.Initializer;
using Tests.Infrastructure;
using Tests.Vouchers;
using Xunit;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class VoucherOptionalFieldsPageTests
    {
        [Fact]
        public void TypedAndPickedValuesAreSavedWithThePaymentAndReadWhenItIsOpened()
        {
            var db = new InMemoryMasterDbContext();
            db.master(10, 2, "Cash");
            db.master(11, 2, "Office Rent");
            db.master(50, MasterConstants.SERIES_MAST, "Main", 0, (short)VoucherConstants.PAYMENT);
            InfrastructureInitializer.RegisterRepositories(db);
            string err = "";
            Assert.True(new VchConfigService().Save(new VchConfigDTO
            {
                VsCode = 50, NoOfFld = 2, OfDet = new List<VchOFDetDTO>
                {
                    new VchOFDetDTO { FieldName = "Cheque No.", OFType = 1, VchSubDetails = 1 },
                    new VchOFDetDTO { FieldName = "Courier", OFType = 1, VchSubDetails = 2 },
                },
            }, ref err), err);

            // The page's labels and the courier box's master, as setupFieldsFromVchConfig reads them.
            VchConfigDTO config = new VchConfigService().Load(50);
            Assert.Equal(new[] { "Cheque No.", "Courier" }, config.OfDet.Take(config.NoOfFld).Select(f => f.FieldName));
            int recType = 0, mastType = 0, h2RecType = 0;
            new MasterService().getOFRecTypeMastType(VoucherConstants.PAYMENT, 2, ref recType, ref mastType, ref h2RecType);

            // F3 on the courier box creates the master; Save accepts it and refuses a name that is none.
            Assert.True(new ShortMasterService().createShortMaster(new ShortMasterDTO { Name = "Blue Dart", MasterType = (short)mastType, RecType = recType }, ref err), err);
            Assert.True(MasterHelper.MasterNameExist("Blue Dart", mastType, false));
            Assert.False(MasterHelper.MasterNameExist("Red Line", mastType, false));
            // The box's list (CBrHelp1 of the cell's recType: HELP1 rows of that type, master series 0, active) offers it.
            Assert.Contains(db.Help1Set, h => h.RecordType == recType && h.MasterSeries == 0 && h.Status == 0 && h.NameAlias == "Blue Dart");

            var info = new VchOtherInfoDTO { OFValues = new List<string> { "CHQ-42", "Blue Dart" } };
            var payment = new InvoiceDTO { VchType = VoucherConstants.PAYMENT, VchSeriesName = "Main", VchNo = "P-1", Date = new DateTime(2025, 6, 10), tmpVchConfig = config, VchOtherInfoDetails = info };
            payment.AccEntries.Add(new AccDetail { AccountName = "Office Rent", AmountType = 1, AmtMainCur = 1200 });
            payment.AccEntries.Add(new AccDetail { AccountName = "Cash", AmountType = 2, AmtMainCur = 1200 });
            long code = VoucherTestData.save(payment);

            // Opened again, the voucher gives the page both values, by field.
            var opened = new InvoiceService().getInvoiceByCode(code, VoucherConstants.PAYMENT);
            Assert.Equal(new[] { "CHQ-42", "Blue Dart" }, opened.VchOtherInfoDetails.OFValues.Take(2));
        }
    }
}
