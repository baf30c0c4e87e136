using System;
using Controller.BankReco;
using Controller.Interfaces;
using Controller.Registry;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.BankReco
{
    /// <summary>The AI bank reconciliation's line memory: which statement rows are the same line, and the lines it keeps.</summary>
    [Collection("ContextFactory")]
    public class BankRecoLineMemoryTests
    {
        [Fact]
        public void SameLineFromAnotherStatementGetsItsVoucherBack_DayDirectionAndAmountTellLinesApart()
        {
            var day = new DateTime(2025, 4, 3);
            string key = BankRecoLineMemory.LineKey(day, true, 1500m, "NEFT-CR/ravi traders/UTR123456", "chq 0001");
            Assert.Equal(key, BankRecoLineMemory.LineKey(day.AddHours(10), true, -1500.001m, "NEFT CR RAVI  TRADERS UTR123456", "CHQ-0001"));
            Assert.NotEqual(key, BankRecoLineMemory.LineKey(day, false, 1500m, "NEFT-CR/ravi traders/UTR123456", "chq 0001"));
            Assert.NotEqual(key, BankRecoLineMemory.LineKey(day.AddDays(1), true, 1500m, "NEFT-CR/ravi traders/UTR123456", "chq 0001"));
            Assert.NotEqual(key, BankRecoLineMemory.LineKey(day, true, 1500.5m, "NEFT-CR/ravi traders/UTR123456", "chq 0001"));

            ServiceRegistry.Register<IBankRecoLineRepository>(new BankRecoLineRepository(new InMemoryMasterDbContext()));
            new BankRecoLineMemory(40).Remember(new[]
            {
                new ReconciledLine { VchCode = 7, ClearDate = day, Amount = 1500m, LineKey = key, StatementId = "S1", TxnId = 11, Source = "seen" },
                new ReconciledLine { VchCode = 8, ClearDate = day, Amount = 90m, LineKey = "other", StatementId = "S1", TxnId = 12, Source = "seen" }
            });
            new BankRecoLineMemory(40).Remember(new[] { new ReconciledLine { VchCode = 7, ClearDate = day, Amount = 1500m, LineKey = key, StatementId = "S2", TxnId = 31, Source = "save" } });

            var kept = new BankRecoLineMemory(40).Load();
            Assert.Equal(2, kept.Count);
            Assert.Equal("S2", kept[7].StatementId);
            Assert.Equal("save", kept[7].Source);
            Assert.Empty(new BankRecoLineMemory(41).Load());

            new BankRecoLineMemory(40).Forget(new[] { 7 });
            Assert.Equal(new[] { 8 }, new BankRecoLineMemory(40).Load().Keys);
        }
    }
}
