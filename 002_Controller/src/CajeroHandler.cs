/*
 * Each Cajerohandler builds and keeps its own CajeroDao at construction.
 */
using Newtonsoft.Json;
using System.Web;

public class Cajerohandler
{
    private readonly CajeroDao _cajeroDao;

    public Cajerohandler()
    {
        _cajeroDao = new CajeroDao();
    }
}
