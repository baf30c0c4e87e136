namespace Domain.Reporting
{
    /// <summary>
    /// Other files import Domain.Reporting (and read no member of it yet), so the namespace holds this
    /// one type; members come when a caller needs them.
    /// </summary>
    public static class ReportingNamespace
    {
    }
}
