namespace Controller.DTOs
{
    /// <summary>
    /// One IMS summary row per trade type (TranType 1..8) with the invoice counts by IMS action, as the
    /// IMS summary screen shows them.
    /// </summary>
    public partial class IMSSummaryDTO
    {
        public int TranType { get; set; }
        public int NoActionCount { get; set; }
        public int AcceptCount { get; set; }
        public int RejectCount { get; set; }
        public int PendingCount { get; set; }
    }
}
