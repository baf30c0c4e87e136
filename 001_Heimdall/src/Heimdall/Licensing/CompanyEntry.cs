namespace Heimdall.Licensing
{
    /// <summary>
    /// One company registered against a licence, as in the server's "companies" list.
    /// </summary>
    public class CompanyEntry
    {
        public string CompanyId { get; set; }
        public string Name { get; set; }
        public string Gstin { get; set; }
    }
}
