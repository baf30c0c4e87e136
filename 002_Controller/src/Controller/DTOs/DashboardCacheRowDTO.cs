/*
 * One dashboard cache row: dimension type, year, report section, metric value and refresh date.
 * period_year is a double, not an int.
 */
using System;

namespace Controller.DTOs
{
    public sealed partial class DashboardCacheRowDTO
    {
        public string dimension_type { get; set; }
        public double period_year { get; set; }
        public string report_section { get; set; }
        public double metric_value { get; set; }
        public DateTime refresh_date { get; set; }
    }
}
