/*
 * Web API controller that creates its own SimulacionCambioHandler in the constructor. The handler
 * lives in a readonly field for the controller's lifetime.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;
using static System.Net.WebRequestMethods;

public class SimulacionCambioController : ApiController
{
    private readonly SimulacionCambioHandler _simulacionCambioHandler;

    public SimulacionCambioController()
    {
        _simulacionCambioHandler = new SimulacionCambioHandler();
    }
}
