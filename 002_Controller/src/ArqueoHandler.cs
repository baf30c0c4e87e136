/*
 * Each ArqueoHandler creates its own ArqueosDao and ArqueoDao when it is constructed.
 */
using System.Web;

public class ArqueoHandler
{
    private readonly ArqueosDao _ArqueosDao;
    private readonly ArqueoDao _ArqueoDao;

    public ArqueoHandler()
    {
        _ArqueosDao = new ArqueosDao();
        _ArqueoDao = new ArqueoDao();
    }
}
