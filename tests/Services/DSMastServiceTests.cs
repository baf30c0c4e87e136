using System.Collections.Generic;
using Controller.DTOs;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    public class DSMastServiceTests
    {
        // The discount structure screen (DiscountMaster) saves a structure and reads it back by name.
        [Fact]
        public void DiscountStructure_SavedThenReadBack_WithItsNatures()
        {
            var service = new DSMastService(new DSMastRepository(new InMemoryMasterDbContext()));
            string err = "";
            var dto = new DSMastDTO
            {
                Name = "Trade 10+5",
                DSType = 1,
                NoOfDisc = 2,
                AccinMatIssue = true,
                DSNatures = new List<DSMastDTO.DSNature>
                {
                    new DSMastDTO.DSNature { DiscountBasis = 1, DiscountPerBasis = 2, DiscountCaption = "Trade", PostInAccount = true, AccHeadToPost = "Discount A/c" },
                    new DSMastDTO.DSNature { DiscountBasis = 1, DiscountPerBasis = 2, DiscountCaption = "Cash" }
                }
            };

            Assert.True(service.saveDSMast(30, dto, ref err), err);
            var back = service.getDSMastByName(30, "trade 10+5");

            Assert.Equal("Trade 10+5", back.Name);
            Assert.Equal(1, back.DSType);
            Assert.Equal(2, back.NoOfDisc);
            Assert.True(back.AccinMatIssue);
            Assert.Equal(new[] { "Trade", "Cash" }, back.DSNatures.ConvertAll(n => n.DiscountCaption));
            Assert.Equal("Discount A/c", back.DSNatures[0].AccHeadToPost);
            Assert.Null(service.getDSMastByName(31, "Trade 10+5"));
        }

        // Modify renames the structure and rewrites its settings.
        [Fact]
        public void DiscountStructure_ModifyRenamesAndRewrites()
        {
            var service = new DSMastService(new DSMastRepository(new InMemoryMasterDbContext()));
            string err = "";
            Assert.True(service.saveDSMast(30, new DSMastDTO { Name = "A", DSType = 0 }, ref err));

            Assert.True(service.modifyDSMast(30, "A", new DSMastDTO { Name = "A2", DSType = 2, CalculateDiscOnAmt = true }, ref err), err);
            Assert.Null(service.getDSMastByName(30, "A"));
            Assert.True(service.getDSMastByName(30, "A2").CalculateDiscOnAmt);
        }
    }
}
