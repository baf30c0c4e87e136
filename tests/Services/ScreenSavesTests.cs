using System.Collections.Generic;
using Controller.Printing.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>Saves of the settings screens that were only messages, through the services the screens call.</summary>
    public class ScreenSavesTests
    {
        /// <summary>The report header screen (frmConfigPrintReports) keeps each section of each format of a report.</summary>
        [Fact]
        public void ReportHeader_KeptPerFormatAndSectionAndReadBack()
        {
            var print = new PrintingService(new PrintRepository(new InMemoryMasterDbContext()));
            Assert.Empty(print.loadReportHeader(7, 2, "Standard"));

            print.saveReportHeader(7, 2, "Standard", new Dictionary<string, string> { ["FirstPagePortrait"] = "Sales Register", ["SetAsDefaultFormat"] = "False" });
            print.saveReportHeader(7, 8, "Standard", new Dictionary<string, string> { ["FirstPagePortrait"] = "Footer" });
            print.saveReportHeader(7, 2, "Short", new Dictionary<string, string> { ["FirstPagePortrait"] = "Short header" });

            Assert.Equal("Sales Register", print.loadReportHeader(7, 2, " standard ")["FirstPagePortrait"]);
            Assert.Equal("False", print.loadReportHeader(7, 2, "Standard")["SetAsDefaultFormat"]);
            Assert.Equal("Footer", print.loadReportHeader(7, 8, "Standard")["FirstPagePortrait"]);
            Assert.Equal("Short header", print.loadReportHeader(7, 2, "Short")["FirstPagePortrait"]);
            Assert.Empty(print.loadReportHeader(8, 2, "Standard"));

            print.saveReportHeader(7, 2, "Standard", new Dictionary<string, string> { ["FirstPagePortrait"] = "Changed" });
            Assert.Equal("Changed", print.loadReportHeader(7, 2, "Standard")["FirstPagePortrait"]);
            Assert.Equal("Footer", print.loadReportHeader(7, 8, "Standard")["FirstPagePortrait"]);
        }
    }
}
