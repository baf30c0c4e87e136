/*
 * Each ComandosHandler creates and keeps one ComandoDao in a readonly field.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;

public class ComandosHandler
{
    private readonly ComandoDao _comandoDao;

    public ComandosHandler()
    {
        _comandoDao = new ComandoDao();
    }
}
