/*
 * Each PerfilHandler builds and keeps its own PerfilDao at construction.
 */
using System.Web;
using System.Security.Policy;

public class PerfilHandler
{
    private readonly PerfilDao _perfilDao;

    public PerfilHandler()
    {
        _perfilDao = new PerfilDao();
    }
}
