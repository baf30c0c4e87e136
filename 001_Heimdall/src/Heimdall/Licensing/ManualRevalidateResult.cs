namespace Heimdall.Licensing
{
    /// <summary>
    /// Outcome of a manual revalidation, from refreshed to no licence file.
    /// </summary>
    public enum ManualRevalidateResult
    {
        Refreshed = 0,
        NetworkError = 1,
        Rejected = 2,
        NoLicenseFile = 3
    }
}
