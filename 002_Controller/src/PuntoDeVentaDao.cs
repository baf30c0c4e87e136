/// <summary>
/// Declares the PuntoDeVentaDao type, which PuntoDeVentaHandler creates; it has no members.
/// </summary>
public class PuntoDeVentaDao
{
}
