namespace Controller.DTOs
{
    public partial class ExternalDataDTO
    {
        /// <summary>How a voucher from the external application warns before it is modified (2: ask with C2's text).</summary>
        public int WarningType { get; set; }

        /// <summary>The external application's own warning text, shown before its question.</summary>
        public string C2 { get; set; }
    }
}
