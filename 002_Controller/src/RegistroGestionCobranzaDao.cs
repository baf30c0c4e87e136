/// <summary>
/// Declares the type GestionCobranzaHandler uses for its DAO; it has no members.
/// </summary>
public class RegistroGestionCobranzaDao
{
}
