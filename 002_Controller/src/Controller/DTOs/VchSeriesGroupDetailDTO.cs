/*
 * Pairs a series display name with its int VchSeries id.
 */
namespace Controller.DTOs
{
    public class VchSeriesGroupDetailDTO
    {
        public string DisplayName { get; set; }

        public int VchSeries { get; set; }
    }
}
