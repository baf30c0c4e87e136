/*
 * Web API controller that creates one PerfilesHandler and one PerfilHandler in its constructor.
 * Both fields are readonly, so they are assigned only there.
 */
using RestSharp;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class PerfilesController : ApiController
{
    private readonly PerfilesHandler _perfilesHandler;
    private readonly PerfilHandler _perfilHandler;

    public PerfilesController()
    {
        _perfilesHandler = new PerfilesHandler();
        _perfilHandler = new PerfilHandler();
    }
}
