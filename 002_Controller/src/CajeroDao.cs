/// <summary>
/// Declares the CajeroDao type, which Cajerohandler creates; it has no members.
/// </summary>
public class CajeroDao
{
}
