namespace Heimdall.Licensing
{
    /// <summary>
    /// One feature of a licence as the server lists it.
    /// </summary>
    public class FeatureEntryDTO
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public string ValidUntil { get; set; }
    }
}
