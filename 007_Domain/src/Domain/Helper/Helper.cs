namespace Domain.Helper
{
    /// <summary>
    /// Other files import Domain.Helper (and read no member of it yet), so the namespace holds this
    /// one type; members come when a caller needs them.
    /// </summary>
    public static class HelperNamespace
    {
    }
}
