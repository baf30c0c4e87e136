namespace Controller.DTOs
{
    /// <summary>
    /// Result of a GSTIN status validation call.
    /// </summary>
    public class GSTINValidationResult
    {
        /// <summary>
        /// IsValid and IsInvalid are set independently, so both can be false when the result is not
        /// known.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>Parsed GSTIN detail DTO.</summary>
        public GSTINDetDTO GSTINDet { get; set; }

        /// <summary>Human-readable message describing the result.</summary>
        public string Message { get; set; }

        /// <summary>
        /// ResCode is copied with the result so callers can branch on it without reading GSTINDet.
        /// </summary>
        public int ResCode { get; set; }

        public bool IsInvalid { get; set; }

        /// <summary>
        /// PAN check outcome kept as text alongside the GSTIN result.
        /// </summary>
        public string PanValidationStatus { get; set; }
    }
}
