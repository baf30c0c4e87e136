using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class SerialNoEntryInputTests
    {
        // The inward serial entry hands its input (party, rows above) to the master repository as an
        // ItemSerialNoInput: the numbers carry the party's alias and continue after the rows above.
        [Fact]
        public void AutoSerialNumbers_TakeThePartyAndContinueAfterTheRowsAbove()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 30, MasterType = MasterConstants.ACC_MAST, Name = "Asha Traders", Alias = "AT" });
            var repo = new MasterServiceRepository(db);
            string err = "";
            Assert.True(new MasterService(repo).saveItemSrAutoNumConfig(new ItemSrAutoNumStructDTO
            {
                StructureName = "Party SN",
                ComponentEntries = new List<CompDetails>
                {
                    new CompDetails { Component = MasterConstants.ITEM_SRNO_AUTO_NUM_COMPONENT_PARTY_ALIAS, Width = 2, PadAling = 2 },
                    new CompDetails { Component = MasterConstants.ITEM_SRNO_AUTO_NUM_COMPONENT_AUTO_NUM, Width = 3, PadChar = "0", PadAling = 1 }
                }
            }, ref err), err);

            var input = new ItemSerialNoInputDTO
            {
                tmpItemCode = 7, tmpPartyCode = 30, VchDate = new DateTime(2025, 4, 1), MainQty = 2, AutoNumStructure = "Party SN", AutoNumVal = 1,
                LastSerialNo = new List<ItemSerialNoDataDTO> { new ItemSerialNoDataDTO { SerialNo = "AT007", AutoSrNo = 7 } }
            };
            Assert.Equal(new[] { "AT008", "AT009" }, new ItemSerialNoService(repo).GenerateAutoSerialNumbers(input).Select(s => s.SerialNo));
        }
    }
}
