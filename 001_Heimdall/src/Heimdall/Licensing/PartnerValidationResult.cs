namespace Heimdall.Licensing
{
    /// <summary>
    /// Server answer for a partner account; unset strings stay null.
    /// </summary>
    public class PartnerValidationResult
    {
        public bool Ok { get; set; }
        public string Reason { get; set; }
        public string Role { get; set; }
    }
}
