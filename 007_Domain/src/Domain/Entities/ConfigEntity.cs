namespace Domain.Entities
{
    /// <summary>
    /// One stored configuration record (warning and TDS settings, copy titles, print details),
    /// found by its record type and code; the settings themselves are kept as text.
    /// </summary>
    public class ConfigEntity
    {
        public short RecType { get; set; }
        public int Code { get; set; }
        public string Value { get; set; }
    }
}
