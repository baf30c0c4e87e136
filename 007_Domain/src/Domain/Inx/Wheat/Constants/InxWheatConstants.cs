namespace Domain.Inx.Wheat.Constants
{
    /// <summary>Report constants, imported through the alias R_; no member is read yet.</summary>
    public static class R_
    {
    }
}
