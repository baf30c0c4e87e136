namespace Domain.Services
{
    /// <summary>
    /// Other files import Domain.Services (and read no member of it yet), so the namespace holds this
    /// one type; members come when a caller needs them.
    /// </summary>
    public static class ServicesNamespace
    {
    }
}
