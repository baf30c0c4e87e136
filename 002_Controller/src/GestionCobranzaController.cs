/*
 * Web API controller that creates both cobranza handlers in its constructor. The names run
 * crosswise: _GestionesCobranzaHandler holds a GestionCobranzaHandler, and _gestionCobranzaHandler
 * holds a GestionCobranzasHandler.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class GestionCobranzaController : ApiController
{
    private readonly GestionCobranzaHandler _GestionesCobranzaHandler;
    private readonly GestionCobranzasHandler _gestionCobranzaHandler;

    public GestionCobranzaController()
    {
        _GestionesCobranzaHandler = new GestionCobranzaHandler();
        _gestionCobranzaHandler = new GestionCobranzasHandler();
    }
}
