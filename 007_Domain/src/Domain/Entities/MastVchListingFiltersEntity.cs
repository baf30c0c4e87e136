using System;

namespace Domain.Entities
{
    /// <summary>
    /// The four int fields read 0 when unset; the nullable ones stay null so an absent filter is
    /// told apart from a 0 or false value.
    /// </summary>
    public class MastVchListingFiltersEntity
    {
        private int userCode;
        private int voucherType;
        private int seriesCode;
        private int accountCode;
        private int? materialCentreCode;
        /// <summary>
        /// Nothing here requires fromDate to be on or before toDate.
        /// </summary>
        private DateTime? fromDate;
        private DateTime? toDate;
        private string voucherNoFrom;
        private string voucherNoTo;
        private string narration;
        /// <summary>
        /// Null leaves the choice open, distinct from false.
        /// </summary>
        private bool? showCancelled;
    }
}
