namespace Heimdall.Licensing
{
    /// <summary>
    /// Outcome of a manual revalidation, from success to an invalid or missing licence file.
    /// </summary>
    public enum ManualRevalidateResult
    {
        Success = 0,
        NetworkError = 1,
        ServerRefused = 2,
        InvalidLicenseFile = 3
    }
}
