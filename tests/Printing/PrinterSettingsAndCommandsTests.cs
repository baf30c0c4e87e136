// Printer Settings (FrmPrinterSettings) keeps its printer choice in the format's page setup beside the page settings;
// the Printer Commands page keeps its commands with the printer (hardware) configuration.
using System.Collections.Generic;
using System.Runtime.Serialization;
using Controller.Interfaces;
using Controller.Printing.Services;
using Controller.Registry;
using Domain.DTOs;
using Infrastructure.Repositories.EF;
using Presentation.Helpers;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Printing
{
    [Collection("Controller.ServiceRegistry")]
    public class PrinterSettingsAndCommandsTests
    {
        private static PrintingService registered()
        {
            var repo = new PrintRepository(new InMemoryMasterDbContext());
            ServiceRegistry.Register<IPrintRepository>(repo);
            return new PrintingService(repo);
        }

        private static FrmPrinterSettingsViewModel printerScreen()
            => (FrmPrinterSettingsViewModel)FormatterServices.GetUninitializedObject(typeof(FrmPrinterSettingsViewModel));

        [Fact]
        public void PrinterSettingsAreKeptInTheFormatsPageSetupBesideItsPageSettings()
        {
            var print = registered();
            print.savePageSetup(1, new Dictionary<string, string> { ["Invoice"] = "Tax Invoice", ["NoOfLinesBody"] = "30" });

            // As Print/OK saves the screen (PageSetupValues.Save), then the page settings are saved again.
            var screen = printerScreen();
            screen.PrinterDriver = "Epson"; screen.PrinterStyle = "Landscape"; screen.NoOfCopies = "2"; screen.DOS = "No";
            PageSetupValues.Save(screen, 1);
            var saved = print.loadPageSetup(1);
            saved["NoOfLinesBody"] = "32";
            print.savePageSetup(1, saved);

            var reopened = printerScreen();
            PageSetupValues.Load(reopened, 1);
            Assert.Equal(("Epson", "Landscape", "2", "No"), (reopened.PrinterDriver, reopened.PrinterStyle, reopened.NoOfCopies, reopened.DOS));
            Assert.Equal("Tax Invoice", print.loadPageSetup(1)["Invoice"]);
            Assert.Empty(print.loadPageSetup(2));
        }

        [Fact]
        public void PrinterCommandsAreKeptWithTheHardwareConfigurationWhenItIsSavedAgain()
        {
            var print = registered();
            print.saveHardwareConfig(new PrinterConfigDTO { winDrvName = "Laser" });

            // As the Printer Commands page saves: the stored configuration with its commands.
            var config = print.getHardwareConfig();
            config.printerCommands = new Dictionary<string, string> { ["Initialize"] = "27,64", ["BoldON"] = "27,71" };
            Assert.True(print.saveHardwareConfig(config));

            // As the Printer Configuration screen saves: a configuration built from its fields, without commands.
            Assert.True(print.saveHardwareConfig(new PrinterConfigDTO { winDrvName = "Dot Matrix", pageLen = 12 }));

            var back = print.getHardwareConfig();
            Assert.Equal("Dot Matrix", back.winDrvName);
            Assert.Equal("27,64", back.printerCommands["Initialize"]);
            Assert.Equal("27,71", back.printerCommands["BoldON"]);
        }
    }
}
