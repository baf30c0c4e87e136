namespace Controller.DTOs
{
    /// <summary>
    /// Summary totals DTO for voucher listing and summary pages
    /// </summary>
    public partial class VchListingTotalsDTO
    {
        /// <summary>
        /// Total number of records
        /// </summary>
        public int TotalRecords { get; set; }

        /// <summary>
        /// Total number of active records
        /// </summary>
        public int TotalActiveRecords { get; set; }

        /// <summary>
        /// Total number of inactive records
        /// </summary>
        public int TotalInactiveRecords { get; set; }

        /// <summary>
        /// Total number of active records [DONE LETTER]
        /// </summary>
        public int TotalActiveDLRecords { get; set; }

        /// <summary>
        /// Total number of inactive records [DONE LETTER]
        /// </summary>
        public int TotalInactiveDLRecords { get; set; }

        /// <summary>
        /// Total number of active records [DONE AMOUNT]
        /// </summary>
        public int TotalActiveDARecords { get; set; }

        /// <summary>
        /// Total number of inactive records [DONE AMOUNT]
        /// </summary>
        public int TotalInactiveDARecords { get; set; }

        /// <summary>
        /// Total number of maily active records
        /// </summary>
        public int TotalActiveMailyRecords { get; set; }

        /// <summary>
        /// Total number of mail print inactive records
        /// </summary>
        public int TotalInactiveMailyRecords { get; set; }

        /// <summary>
        /// Total amount of records
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Average amount per record
        /// </summary>
        public decimal AverageAmountPerVoucher { get; set; }
    }
}
