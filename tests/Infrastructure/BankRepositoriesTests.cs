using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class BankRepositoriesTests
    {
        [Fact]
        public void BankFeed_FormatRenameDelete_MappingsPerStatementRow()
        {
            var db = new InMemoryMasterDbContext();
            db.ConfigSet.Add(new ConfigEntity { RecType = 259, Code = 1, Value = "{\"Name\":\"HDFC\",\"Fields\":[]}" });
            db.ConfigSet.Add(new ConfigEntity { RecType = 259, Code = 2, Value = "{\"Name\":\"SBI\"}" });
            var repo = new BankFeedRepository(db);

            Assert.False(repo.UpdateImportBankStatementFormat("hdfc", "SBI", 259, out string err));
            Assert.Contains("already exists", err);
            Assert.True(repo.UpdateImportBankStatementFormat("hdfc", "HDFC Bank", 259, out err));
            Assert.Contains("\"Fields\"", db.ConfigSet.Single(c => c.Code == 1).Value);
            Assert.False(repo.DeleteImportBankStatementFormat("HDFC", 259, out err));
            Assert.True(repo.DeleteImportBankStatementFormat("HDFC BANK", 259, out err));
            Assert.Single(db.ConfigSet.Where(c => c.RecType == 259));

            Assert.True(repo.UpdateBankFeedMapping(40, 7, 19, "CHQ1", "Rent", "first", out err));
            Assert.True(repo.UpdateBankFeedMapping(40, 8, 19, "chq1", "Rent paid", "second", out err));
            Assert.Contains("Rent paid", db.ConfigSet.Single(c => c.RecType == BankFeedRepository.RECTYPE_BANK_FEED_MAP).Value);
            Assert.True(repo.DeleteBankFeedMapping(40, 19, "CHQ1", out err));
            Assert.False(repo.DeleteBankFeedMapping(40, 19, "CHQ1", out err));
            Assert.False(repo.UpdateBankFeedMapping(0, 7, 19, "X", "", "", out err));
        }
    }
}
