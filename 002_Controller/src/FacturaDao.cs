/// <summary>
/// Declares the FacturaDao type, which FacturaHandler creates; it has no members.
/// </summary>
public class FacturaDao
{
}
