/*
 * Pairs a series name, a DataLock value and a ConfigItemId with two nested configurations,
 * VchSeries and PosConfigSeries, each null until assigned.
 */
namespace Controller.DTOs
{
    public class HOSeriesConfigDTO
    {
        public string SeriesName { get; set; }
        public int DataLock { get; set; }
        public long ConfigItemId { get; set; }
        public VchConfigDTO VchSeries { get; set; }
        public POSVchConfigDTO PosConfigSeries { get; set; }
    }
}
