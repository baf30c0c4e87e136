using System.Linq;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Saved filters of the master and voucher listings (MastVchListingFilters), one row per screen
    /// (ScreenType = the menu code), voucher type and creator (CreatedByType, UserCode).
    /// </summary>
    public class ListingFiltersRepository : IListingFiltersRepository
    {
        private readonly IMasterDbContext oDbcontext;

        public ListingFiltersRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        /// <summary>
        /// The saved row; null when none is saved.
        /// </summary>
        public MastVchListingFiltersEntity getFilters(int menuCode, int vchType, int createdByType, int createdById)
            => oDbcontext.MastVchListingFiltersSet.FirstOrDefault(f => f.ScreenType == menuCode && f.VoucherType == vchType
                && f.CreatedByType == createdByType && f.UserCode == createdById);

        /// <summary>
        /// Adds the row when none of its screen, voucher type and creator is saved, else copies it over
        /// the saved one.
        /// </summary>
        public void saveFilters(MastVchListingFiltersEntity filters)
        {
            if (filters == null) return;
            var stored = getFilters(filters.ScreenType, filters.VoucherType, filters.CreatedByType, filters.UserCode);
            if (stored == null)
                oDbcontext.MastVchListingFiltersSet.Add(filters);
            else if (!ReferenceEquals(stored, filters))
                foreach (var p in typeof(MastVchListingFiltersEntity).GetProperties().Where(p => p.CanRead && p.CanWrite))
                    p.SetValue(stored, p.GetValue(filters));
            oDbcontext.SaveChanges();
        }
    }
}
