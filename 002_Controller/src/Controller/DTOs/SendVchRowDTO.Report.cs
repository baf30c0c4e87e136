using System;

namespace Controller.DTOs
{
    /// <summary>
    /// The SendVchRowDTO members the data-sync statistics report prints (one voucher per row).
    /// </summary>
    public partial class SendVchRowDTO
    {
        public long VchCode { get; set; }
        public int VchType { get; set; }
        public string SeriesName { get; set; }
        public DateTime Date { get => VchDate ?? DateTime.MinValue; set => VchDate = value; }
        public string PartyName { get; set; }
        public string McName { get; set; }
    }
}
