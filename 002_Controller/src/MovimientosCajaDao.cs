/// <summary>
/// Declares the MovimientosCajaDao type, which MovimientosCajaHandler creates; it has no members.
/// </summary>
public class MovimientosCajaDao
{
}
