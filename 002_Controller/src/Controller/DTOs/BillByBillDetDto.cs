using System;

namespace Controller.DTOs
{
    // We have this as DTO (not just Query resulted object, as we need to project remaining props from SL table later on)
    public partial class BillByBillDetDto
    {
        /// <summary>
        /// IdBill and IdSub identify the bill and sub-account the row belongs to.
        /// </summary>
        public int IdBill { get; set; }
        public int IdSub { get; set; }

        public int RowId { get; set; }
        public int So { get; set; }

        public int RowNo { get; set; }

        public int VatCode { get; set; }

        /// <summary>
        /// An int, while the open and read balances below are doubles.
        /// </summary>
        public int Balance { get; set; }

        public string AccSubRef { get; set; }

        public string BillRead { get; set; }

        /// <summary>
        /// Text values come back as stored, so a number held as text is not parsed here.
        /// </summary>
        public string AccId { get; set; } // Account Number of bill with tariff
        public string Billable { get; set; }

        public string BillRangeFrom { get; set; }

        public string BillRangeTo { get; set; }

        public DateTime DateBill { get; set; }

        public DateTime DateRead { get; set; }

        public DateTime DateFrom { get; set; }

        public double Due { get; set; }

        /// <summary>
        /// One field holds either an arc value or VAT depending on the row, so a reader has to know
        /// which.
        /// </summary>
        public double ArcOrVat { get; set; }

        public double Gross { get; set; }

        public double BalanceRead { get; set; }

        /// <summary>
        /// Open balance is split into net and VAT parts; their sum gives the open gross.
        /// </summary>
        public double BalanceOpenNet { get; set; }

        public double BalanceOpenVat { get; set; }

        /// <summary>
        /// MatchingRef and AllocatingRef hold the references this row was matched and allocated
        /// against.
        /// </summary>
        public long MatchingRef { get; set; }

        public long AllocatingRef { get; set; }

        public long ProductId { get; set; }

        public long SiteId { get; set; }

        public long BbbAmdId { get; set; }

        /// <summary>
        /// Places to round amounts to, e.g. 2 shows 12.345 as 12.35.
        /// </summary>
        public int DecimalPlaces { get; set; }
    }
}
