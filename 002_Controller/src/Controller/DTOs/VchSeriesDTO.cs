/*
 * One series entry: a display name, the series id, an int AutoVoucher and the long LastVchNo.
 */
namespace Controller.DTOs
{
    public partial class VchSeriesDTO
    {
        public string DisplayName { get; set; }

        public int VchSeries { get; set; }

        public int AutoVoucher { get; set; }

        public long LastVchNo { get; set; }
    }
}
