namespace CrossCutting.Firma
{
    /// <summary>The source kept by GuardContext; its own file names no members of it.</summary>
    internal class PB1A7530
    {
    }
}
