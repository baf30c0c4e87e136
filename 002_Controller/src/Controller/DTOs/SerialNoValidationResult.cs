namespace Controller.DTOs
{
    /// <summary>
    /// Result of a serial number check; Success and Type can be set independently, so read both.
    /// </summary>
    public partial class SerialNoValidationResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public SerialNoValidationType Type { get; set; }
        /// <summary>
        /// MatchedSerialNo carries the match found, and can be null when no perfect match exists.
        /// </summary>
        public bool FoundPerfectMatch { get; set; }
        public string MatchedSerialNo { get; set; }
    }

    /// <summary>
    /// Underlying values are fixed at 0 to 3; reordering them changes what stored or compared
    /// values mean.
    /// </summary>
    public enum SerialNoValidationType
    {
        Success = 0,
        Warning = 1,
        Error = 2,
        // The same serial number twice in the entry grid.
        DuplicateInGrid = 3
    }
}
