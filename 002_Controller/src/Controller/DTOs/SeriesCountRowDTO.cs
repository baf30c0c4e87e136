/*
 * Pairs a serial number with an int counter, an int count and a long VchID.
 */
namespace Controller.DTOs
{
    public partial class SeriesCountRowDTO
    {
        public int F_Counter { get; set; }
        public string SerialNo { get; set; }
        public int VchAcCount { get; set; }
        public long VchID { get; set; }
    }
}
