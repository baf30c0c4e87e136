namespace CrossCutting
{
    /// <summary>
    /// Result of FileValidator.InspectPdf. Callers name the same two failures in two ways
    /// (Password / PasswordProtected, Corrupt / Damaged), so both names stand for one value.
    /// </summary>
    public enum PdfCheckStatus
    {
        Ok,
        PasswordProtected,
        Corrupt,
        Password = PasswordProtected,
        Damaged = Corrupt
    }
}
