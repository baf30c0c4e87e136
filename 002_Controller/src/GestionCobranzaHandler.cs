/*
 * Each GestionCobranzaHandler creates and keeps one RegistroGestionCobranzaDao in a readonly
 * field.
 */
using System.Web;

public class GestionCobranzaHandler
{
    private readonly RegistroGestionCobranzaDao _gestionCobranzaDao;

    public GestionCobranzaHandler()
    {
        _gestionCobranzaDao = new RegistroGestionCobranzaDao();
    }
}
