// The favourites the menu adds (FavoritesService) are kept in the open company's data through the IUserControlService
// registered with the company's repositories, and a company opened later reads and keeps its own.
using System.Linq;
using Controller.Constants;
using Infrastructure.Initializer;
using Presentation.Services;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class FavouritesStoreTests
    {
        [Fact]
        public void FavouriteIsStoredInTheOpenCompany_AnotherCompanyListsItsOwn()
        {
            string user = GlobalVars.currUser;
            try
            {
                GlobalVars.currUser = "ANIL";
                var first = new InMemoryMasterDbContext();
                InfrastructureInitializer.RegisterRepositories(first);
                FavoritesService.LoadFavoritesFromDb();
                FavoritesService.CurrentNodeKey = "M03-01";
                FavoritesService.AddFavorite("Ledger");
                Assert.Equal("M03-01", first.UserControlSet.Single().Name);

                var second = new InMemoryMasterDbContext();
                InfrastructureInitializer.RegisterRepositories(second);
                FavoritesService.LoadFavoritesFromDb();
                Assert.Empty(FavoritesService.Favorites);
                FavoritesService.CurrentNodeKey = "M02-04-01";
                FavoritesService.AddFavorite("Data Freezing");
                Assert.Equal("M02-04-01", second.UserControlSet.Single().Name);
                Assert.Single(first.UserControlSet);
            }
            finally
            {
                GlobalVars.currUser = user;
                FavoritesService.CurrentNodeKey = null;
            }
        }
    }
}
