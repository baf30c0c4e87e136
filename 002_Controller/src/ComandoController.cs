/*
 * Web API controller that creates one ComandosHandler and one ComandoHandler in its constructor.
 * Both fields are readonly, so they are set only there.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class ComandoController : ApiController
{
    private readonly ComandosHandler _ComandosHandler;
    private readonly ComandoHandler _ComandoHandler;

    public ComandoController()
    {
        _ComandosHandler = new ComandosHandler();
        _ComandoHandler = new ComandoHandler();
    }
}
