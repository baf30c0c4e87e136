using System;

namespace Domain.Entities
{
    /// <summary>
    /// The saved listing preferences the listing screens read back: which listing (screen / menu code),
    /// whose (creator type and id), the date filter preset, sort order, visible columns and the
    /// stock-item-type and tax-inclusive choices of the voucher listings, and the custom date range.
    /// </summary>
    public partial class MastVchListingFiltersEntity
    {
        public int ScreenType { get; set; }
        public int CreatedByType { get; set; }
        public int DateRangeTypeCode { get; set; }
        public int? DateFilterKey { get; set; }
        public DateTime? CustomDateFrom { get; set; }
        public DateTime? CustomDateTo { get; set; }
        public string SortColumn { get; set; }
        public bool? SortAscending { get; set; }
        public string VisibleColumns { get; set; }
        public string StockItemTypesReceipt { get; set; }
        public string StockItemTypesPayment { get; set; }
        public string StockItemTypesContra { get; set; }
        public bool? TaxTypeInclusive { get; set; }
    }
}
