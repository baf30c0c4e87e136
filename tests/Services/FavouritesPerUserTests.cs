using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>Each user's favourites through UserControlService, as the menu's FavoritesService keeps them.</summary>
    [Collection("ContextFactory")]
    public class FavouritesPerUserTests
    {
        [Fact]
        public void TwoUsersFavouritesOfOneNode_StayApart()
        {
            string saved = GlobalVars.currUser;
            var db = new InMemoryMasterDbContext();
            var service = new UserControlService(new UserControlRepository(db));
            try
            {
                foreach (string user in new[] { "ANIL", "RAVI" })
                {
                    GlobalVars.currUser = user;
                    Assert.True(service.AddToFavorites(new UserControlDTO { UserName = user, NodeKey = "M03-01", NodeCaption = "Ledger" }, out string msg), msg);
                }

                // RAVI renames and then removes his; ANIL's stays as it was.
                Assert.True(service.UpdateFavoriteCaption("M03-01", "My Ledger", out _));
                Assert.Equal("My Ledger", service.GetFavorites().Single().NodeCaption);
                Assert.True(service.RemoveFromFavorites("M03-01", out _));
                Assert.Empty(service.GetFavorites());
                GlobalVars.currUser = "ANIL";
                Assert.Equal("Ledger", service.GetFavorites().Single().NodeCaption);
            }
            finally
            {
                GlobalVars.currUser = saved;
            }
        }
    }
}
