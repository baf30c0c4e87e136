namespace Controller.DTOs
{
    /// <summary>
    /// How many vouchers of one voucher type wait to be sent to (or received from) the head office, and how
    /// many deletions of that type wait with them (the Data Sync BO screen's send / receive grid).
    /// </summary>
    public class VoucherSyncCountDTO
    {
        public int Count { get; set; }
        public int DeletionCount { get; set; }
    }
}
