using System;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;

namespace Controller.Services
{
    /// <summary>
    /// Reads and writes a listing's saved preferences (date filter, custom range, sort, visible columns,
    /// stock-item types, tax-inclusive choice) through the IListingFiltersRepository registered in
    /// ServiceRegistry. A listing is keyed by its screen type (menu code) and voucher / master type; userId 0
    /// is the company-wide entry (creator type 0), any other user id keeps the user's own entry (creator type 1).
    /// </summary>
    public static partial class ListingFiltersService
    {
        private static IListingFiltersRepository Repo => ServiceRegistry.Resolve<IListingFiltersRepository>();

        private static int creatorType(int userId) => userId == 0 ? 0 : 1;

        /// <summary>The saved preferences of the listing, or null when none were saved.</summary>
        public static MastVchListingFiltersEntity loadFilters(int screenType, int voucherType, int userId = 0, int dateRangeTypeCode = 0)
        {
            return Repo.getFilters(screenType, voucherType, creatorType(userId), userId);
        }

        /// <summary>
        /// Saves the given preferences over the listing's entry; a value passed as null keeps the one saved
        /// before (so the date filter and the sort of one listing are saved independently).
        /// </summary>
        public static void saveFilters(int screenType, int voucherType, int userId = 0, int dateRangeTypeCode = 0,
            int? dateFilterKey = null, DateTime? customDateFrom = null, DateTime? customDateTo = null,
            string stockItemTypesReceipt = null, string stockItemTypesPayment = null, string stockItemTypesContra = null,
            bool? taxTypeInclusive = null, string sortColumn = null, bool? sortAscending = null, string visibleColumns = null)
        {
            IListingFiltersRepository repo = Repo;
            int createdByType = creatorType(userId);
            MastVchListingFiltersEntity filters = repo.getFilters(screenType, voucherType, createdByType, userId)
                ?? new MastVchListingFiltersEntity { ScreenType = screenType, VoucherType = voucherType, CreatedByType = createdByType, UserCode = userId };
            filters.DateRangeTypeCode = dateRangeTypeCode;
            if (dateFilterKey.HasValue) filters.DateFilterKey = dateFilterKey;
            if (customDateFrom.HasValue) filters.CustomDateFrom = customDateFrom;
            if (customDateTo.HasValue) filters.CustomDateTo = customDateTo;
            if (stockItemTypesReceipt != null) filters.StockItemTypesReceipt = stockItemTypesReceipt;
            if (stockItemTypesPayment != null) filters.StockItemTypesPayment = stockItemTypesPayment;
            if (stockItemTypesContra != null) filters.StockItemTypesContra = stockItemTypesContra;
            if (taxTypeInclusive.HasValue) filters.TaxTypeInclusive = taxTypeInclusive;
            if (sortColumn != null) filters.SortColumn = sortColumn;
            if (sortAscending.HasValue) filters.SortAscending = sortAscending;
            if (visibleColumns != null) filters.VisibleColumns = visibleColumns;
            repo.saveFilters(filters);
        }
    }
}
