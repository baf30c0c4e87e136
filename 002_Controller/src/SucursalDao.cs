/// <summary>
/// Declares the SucursalDao type, which SucursalHandler creates; it has no members.
/// </summary>
public class SucursalDao
{
}
