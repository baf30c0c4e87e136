/*
 * One sync grid row with RecordId, AccountName, TransactionVchNo and Bank, plus bool columns.
 * VchDate and Narration hold true or false, not a date or text.
 */
namespace Controller.DTOs
{
    public partial class VoucherSyncGridRow
    {
        public int RecordId { get; set; }

        public string AccountName { get; set; }

        public long TransactionVchNo { get; set; }

        public string Bank { get; set; }

        public bool VchDate { get; set; }

        public bool Narration { get; set; }

        public bool Status { get; set; }

        public bool Modified { get; set; }
    }
}
