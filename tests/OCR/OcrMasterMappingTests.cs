using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.OCR;
using Controller.Registry;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.OCR
{
    /// <summary>The accounts of a scanned receipt matched to the account masters before the voucher is filled.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class OcrMasterMappingTests
    {
        [Fact]
        public void AliasIsTakenMissingAccountIsCreatedWithItsStateAndItsMappingRememberedForTheNextScan()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 117, MasterType = 1, Name = "Sundry Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 40, MasterType = 2, Name = "Ravi Traders", Alias = "RAVI", ParentGroupCode = 117 });
            db.Master1Set.Add(new Master1Entity { Code = 41, MasterType = 2, Name = "Cash", ParentGroupCode = 117 });
            db.Master1Set.Add(new Master1Entity { Code = 600, MasterType = 56, Name = "Maharashtra" });
            ServiceRegistry.Register<IAccountRepository>(new AccountRepository(db));
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            ServiceRegistry.Register<IMastListingRepository>(new MastListingRepository(db));

            InvoiceDTO scanned() => new InvoiceDTO
            {
                PartyName = "Ravi Traderz",
                tmpPartyState = "Maharashtra",
                AccEntries = new List<AccDetail>
                {
                    new AccDetail { AccountName = "RAVI", AmountType = 1 },
                    new AccDetail { AccountName = "Ravi Traderz", AmountType = 2 }
                }
            };

            var dto = scanned();
            OcrMasterMappingService.applyRememberedMappings(dto);
            var pass = OcrMasterMappingService.buildMoneyAccountPass(dto, true, false);
            Assert.Equal("Ravi Traders", dto.AccEntries[0].AccountName);          // found by its alias
            Assert.True(pass.HasAny);
            var missing = Assert.Single(pass.MissingMasters);
            Assert.Equal(("Ravi Traderz", "Sundry Debtors", "Maharashtra"), (missing.OcrName, missing.ParentGroup, missing.StateName));
            Assert.Contains("Maharashtra", pass.StateList);
            Assert.Contains("Sundry Debtors", pass.AccountGroups);
            Assert.Contains("Ravi Traders", pass.SuggestedAccounts);
            Assert.DoesNotContain("Cash", pass.SuggestedAccounts);

            missing.Name = "Ravi Traders Pune";
            OcrMasterMappingService.commitMappings(dto, pass);
            Assert.Equal("Ravi Traders Pune", dto.AccEntries[1].AccountName);
            Assert.Contains(db.Master1Set, m => m.Name == "Ravi Traders Pune" && m.ParentGroupCode == 117);

            var next = scanned();
            OcrMasterMappingService.applyRememberedMappings(next);
            Assert.Equal("Ravi Traders Pune", next.AccEntries[1].AccountName);
            Assert.False(OcrMasterMappingService.buildMoneyAccountPass(next, true, false).HasAny);
        }
    }
}
