namespace Controller.DTOs
{
    /// <summary>
    /// Voucher Listing Filter Criteria
    /// </summary>
    public partial class VchListingFilterCriteria
    {
        /// <summary>
        /// Start Account Number
        /// </summary>
        public long? AccountFrom { get; set; }

        /// <summary>
        /// End Account Number
        /// </summary>
        public long? AccountTo { get; set; }

        /// <summary>
        /// Start Item Number
        /// </summary>
        public long? ItemFrom { get; set; }

        /// <summary>
        /// End Item Number
        /// </summary>
        public long? ItemTo { get; set; }
    }
}
