/*
 * Each SucursalHandler builds and keeps its own SucursalDao at construction.
 */
using System.Web;

public class SucursalHandler
{
    private readonly SucursalDao _sucursalDao;

    public SucursalHandler()
    {
        _sucursalDao = new SucursalDao();
    }

}
