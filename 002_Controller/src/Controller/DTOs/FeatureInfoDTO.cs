namespace Controller.DTOs
{
    /// <summary>
    /// A feature flag: Activate turns on the feature named by FeatureId.
    /// </summary>
    public class FeatureInfoDTO
    {
        public string Feature_Str { get; set; }
        public bool Activate { get; set; }
        public long FeatureId { get; set; }
        public string Feature_Nm { get; set; }
        /// <summary>
        /// Usage limit granted with the feature (e.g. e-way bills / e-invoices), 0 when none.
        /// </summary>
        public long Limit { get; set; }
    }
}
