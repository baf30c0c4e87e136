namespace Domain.Inx.Wheat.Extensions
{
    /// <summary>
    /// Other files import Domain.Inx.Wheat.Extensions (and read no member of it yet), so the namespace holds this
    /// one type; members come when a caller needs them.
    /// </summary>
    public static class WheatExtensions
    {
    }
}
