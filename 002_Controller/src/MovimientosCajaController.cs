/*
 * Web API controller that creates one MovimientosCajasHandler and one MovimientosCajaHandler at
 * construction. Web API normally makes one controller per request, so these handlers are not
 * shared between requests.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class MovimientosCajaController : ApiController
{
    private readonly MovimientosCajasHandler _movimientosCajasHandler;
    private readonly MovimientosCajaHandler _movimientosCajaHandler;

    public MovimientosCajaController()
    {
        _movimientosCajasHandler = new MovimientosCajasHandler();
        _movimientosCajaHandler = new MovimientosCajaHandler();
    }
}
