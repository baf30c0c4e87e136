namespace Controller.DTOs
{
    /// <summary>
    /// The names the dashboard reads a cache row by: the metric a row carries is its report section
    /// (total_sales, cash_balance, ...), its value the metric value.
    /// </summary>
    public sealed partial class DashboardCacheRowDTO
    {
        public string MetricName => report_section;
        public double Value => metric_value;
        /// <summary>
        /// Change against the comparison period. The cache table has no trend column, so rows read from it
        /// carry 0, which the dashboard shows as no change (it then computes trends only on the live path).
        /// </summary>
        public double TrendPercentage { get; set; }
    }
}
