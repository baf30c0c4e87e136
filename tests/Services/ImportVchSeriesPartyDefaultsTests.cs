// Voucher import (FrmImportInvVch) from a sheet with no series or party column: the series and party typed on the
// page (the context setKeyFieldData builds: VchSeriesName, DefaultPartyName) go on every voucher, saved through
// InvoiceService.
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Vouchers;
using Xunit;

namespace Tests.Services
{
    [Collection("ContextFactory")]
    public class ImportVchSeriesPartyDefaultsTests : VoucherTestData
    {
        [Fact]
        public void ASheetWithoutSeriesAndPartyColumnsImportsItsRowsUnderThePagesSeriesAndParty()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.master(11, 2, "Ravi Traders", 116);
            db.master(20, 6, "Pen");
            db.master(50, MasterConstants.SERIES_MAST, "Main", option1: (short)VoucherConstants.SALE);
            db.master(51, MasterConstants.SERIES_MAST, "Branch", option1: (short)VoucherConstants.SALE);
            string path = MasterImportTests.writeSheet(new[] { "No", "Item", "Qty", "Price" }, new[] { "S-1", "Pen", "2", "10" }, new[] { "S-2", "Pen", "1", "10" });
            var ctx = new ImportVchContextDTO
            {
                FilePath = path, SheetNo = 1, StartRow = 2, VchType = VoucherConstants.SALE, AddVouchers = true, SilentImport = true,
                DefaultDate = new System.DateTime(2025, 6, 10), VchSeriesName = "Branch", DefaultPartyName = "Ravi Traders",
                HeaderFields = { new FormatFieldMapping { FieldName = "VCH_NO", ExcelColLetter = "A" } },
                BodyFields = { new FormatFieldMapping { FieldName = "ITEM_NAME", ExcelColLetter = "B" },
                               new FormatFieldMapping { FieldName = "QTY", ExcelColLetter = "C" },
                               new FormatFieldMapping { FieldName = "PRICE", ExcelColLetter = "D" } },
            };

            var result = new ImportVchEngine(null, null, null, null).Run(ctx);

            Assert.Equal((2, 2, 0), (result.RowsRead, result.ImportedCount, result.ErrorCount));
            Assert.All(db.Tran1Set.ToList(), t => Assert.Equal(51, t.VchSeriesCode));
            var saved = db.Tran1Set.ToList().Select(t => new InvoiceService().getInvoiceByCode(t.VchCode, VoucherConstants.SALE));
            Assert.Equal(new[] { "S-1 Branch Ravi Traders", "S-2 Branch Ravi Traders" }, saved.Select(v => v.VchNo + " " + v.VchSeriesName + " " + v.MasterName1).ToArray());
        }
    }
}
