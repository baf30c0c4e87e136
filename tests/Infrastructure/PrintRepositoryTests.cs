using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class PrintRepositoryTests
    {
        [Fact]
        public void Formats_CreateRenameAndLinesPerDashboardFlag()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new PrintRepository(db);

            Assert.True(repo.createNewPRFormat(7, "Standard"));
            Assert.False(repo.createNewPRFormat(7, " standard "));
            repo.savePrFormat(3, 7, "Standard", new List<string> { "Date", "Party" }, new List<int> { 10, 30 }, false);
            repo.savePrFormat(3, 7, "Standard", new List<string> { "Amount" }, new List<int> { 12 }, true);
            repo.savePrFormat(3, 7, "Standard", new List<string> { "Date", "Vch No", "Party" }, new List<int> { 10, 8, 30 }, false);

            Assert.Equal(new[] { "Date", "Vch No", "Party" }, repo.readPrFormat(7, 0, "Standard", false).Select(p => p.ScriptLine).ToArray());
            Assert.Equal("Amount", repo.readPrFormat(7, 1, "Standard", false).Single().ScriptLine);
            Assert.Equal(3, repo.getConfigCategory(7));
            Assert.NotNull(repo.getPageSettings(7, "STANDARD"));

            Assert.True(repo.createNewPRFormat(7, "Short"));
            Assert.False(repo.renamePRFormat(7, "Short", "standard"));
            Assert.True(repo.renamePRFormat(7, "Standard", "Detailed"));
            Assert.False(repo.prFormatNameExists(7, "Standard"));
            Assert.Equal(5, repo.readFullPrFormat(7, "Detailed").Count);
        }

        [Fact]
        public void PrintDetConfig_KeptUnderItsOwnRecTypeByMode()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new PrintRepository(db);
            repo.savePrintDetConfig(new ConfigEntity { Code = 2, Value = "{\"a\":1}" });
            repo.savePrintDetConfig(new ConfigEntity { Code = 2, Value = "{\"a\":2}" });
            repo.saveDocCopyConfiguration(new ConfigEntity { RecType = 22, Code = 2, Value = "[\"Original\"]" });

            Assert.Equal("{\"a\":2}", repo.getPrintDetConfig(2).Value);
            Assert.Equal("[\"Original\"]", repo.getCopyTitleConfig(2).Value);
            Assert.Null(repo.getPrintDetConfig(1));
        }

        [Fact]
        public void StdConfigPerFormatSize_AdditionalFieldsRoundTrip()
        {
            var repo = new PrintRepository(new InMemoryMasterDbContext());
            repo.saveStdConfigJson(9, false, "{\"small\":1}");
            repo.saveStdConfigJson(9, true, "{\"large\":1}");
            Assert.Equal("{\"small\":1}", repo.getStdConfigJson(9, false));
            Assert.Equal("{\"large\":1}", repo.getStdConfigJson(9, true));
            Assert.Null(repo.getStdConfigJson(8, false));

            Assert.False(repo.getAdditionalFldsForBusyMagic(9).PrintHeaderOnEveryPage);
            repo.saveAdditionalFldsForBusyMagic(9, true, false, true);
            var f = repo.getAdditionalFldsForBusyMagic(9);
            Assert.True(f.PrintHeaderOnEveryPage);
            Assert.False(f.PrintFooterOnEveryPage);
            Assert.True(f.PrintPartyBalance);
            Assert.Null(repo.getHardwareConfig().dosDrvName);
            Assert.True(repo.saveHardwareConfig(new global::Domain.DTOs.PrinterConfigDTO { dosDrvName = "LPT1", fileNameBasis = 2 }));
            Assert.Equal("LPT1", repo.getHardwareConfig().dosDrvName);
        }
    }
}
