// The voucher series configuration's Zero Validation popup (its toggles saved with the series configuration and read
// back) and the report header's picked colour.
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Presentation
{
    [Collection("Controller.ServiceRegistry")]
    public class VoucherConfigAndReportHeaderTests
    {
        [Fact]
        public void ZeroValidationTogglesSaveWithTheSeriesAndLoadBack()
        {
            var db = new InMemoryMasterDbContext();
            var masterRepo = new MasterServiceRepository(db);
            ServiceRegistry.Register<IMasterServiceRepository>(masterRepo);
            var svc = new VchSeriesConfigService(new VchSeriesConfigRepository(db, masterRepo));
            string err = "";
            var series = new VchSeriesIDDTO { SeriesName = "Main", VchType = 9 };
            Assert.True(svc.saveVchSeries(series, 1, null, 21, ref err));

            // As FrmVchConfigChild opens the popup and saves the series configuration.
            VchConfigDTO config = svc.loadConfig(series.VchSeriesID);
            var popup = new FrmConfigVchQtyAmtValidationViewModel();
            popup.SetData(config.DisAllowZeroQtyAmtConfig, 9, series.VchSeriesID);
            popup.OnSaveCompleted += updated => config.DisAllowZeroQtyAmtConfig = updated;
            popup.ZeroItemQty = true;
            popup.ZeroItemAltPrice = true;
            popup.ZeroVoucherAmount = true;
            popup.OkCommand.Execute(null);
            Assert.True(svc.saveVoucherConfiguration(config, ref err));

            var reopened = new FrmConfigVchQtyAmtValidationViewModel();
            reopened.SetData(svc.loadConfig(series.VchSeriesID).DisAllowZeroQtyAmtConfig, 9, series.VchSeriesID);
            Assert.True(reopened.ZeroItemQty);
            Assert.True(reopened.ZeroItemAltPrice);
            Assert.True(reopened.ZeroVoucherAmount);
            Assert.False(reopened.ZeroItemPrice);
            Assert.False(reopened.ZeroVoucherQty);
        }

        [Fact]
        public void ReportHeaderColourKeepsRedGreenAndBlue()
        {
            string stored = frmConfigPrintReportsViewModel.ColorCodes.colorCode(10, 20, 200).ToString();
            Assert.Equal(((byte)10, (byte)20, (byte)200), frmConfigPrintReportsViewModel.ColorCodes.colorParts(int.Parse(stored)));
            Assert.Equal(((byte)255, (byte)0, (byte)0), frmConfigPrintReportsViewModel.ColorCodes.colorParts(255));   // the default stays red
        }
    }
}
