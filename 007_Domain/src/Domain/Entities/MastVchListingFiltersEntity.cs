/*
 * Holds one set of voucher-listing filters for the user in UserCode: voucher type, series and
 * account codes, then an optional material centre, date range, voucher-number range, narration
 * text and a show-cancelled switch, each stored as given.
 */
using System;

namespace Domain.Entities
{
    public partial class MastVchListingFiltersEntity
    {
        private int userCode;
        private int voucherType;
        private int seriesCode;
        private int accountCode;
        /// <summary>
        /// The nullable members let a filter be left out. Null means not set, which differs from 0
        /// or false.
        /// </summary>
        private int? materialCentreCode;
        private DateTime? fromDate;
        private DateTime? toDate;
        /// <summary>
        /// Voucher-number bounds are strings, so under ordinal text comparison "10" sorts before
        /// "9".
        /// </summary>
        private string voucherNoFrom;
        private string voucherNoTo;
        private string narration;
        private bool? showCancelled;

        // Public properties over the fields above, for EF and the repositories.
        public int UserCode { get => userCode; set => userCode = value; }
        public int VoucherType { get => voucherType; set => voucherType = value; }
        public int SeriesCode { get => seriesCode; set => seriesCode = value; }
        public int AccountCode { get => accountCode; set => accountCode = value; }
        public int? MaterialCentreCode { get => materialCentreCode; set => materialCentreCode = value; }
        public DateTime? FromDate { get => fromDate; set => fromDate = value; }
        public DateTime? ToDate { get => toDate; set => toDate = value; }
        public string VoucherNoFrom { get => voucherNoFrom; set => voucherNoFrom = value; }
        public string VoucherNoTo { get => voucherNoTo; set => voucherNoTo = value; }
        public string Narration { get => narration; set => narration = value; }
        public bool? ShowCancelled { get => showCancelled; set => showCancelled = value; }
    }
}
