/*
 * Loads and saves listing filters kept per menu, voucher type, and creator type and id.
 */
using Domain.Entities;

namespace Controller.Interfaces
{
    public interface IListingFiltersRepository
    {
        MastVchListingFiltersEntity getFilters(int menuCode, int vchType, int createdByType, int createdById);
        void saveFilters(MastVchListingFiltersEntity filters);
    }
}
