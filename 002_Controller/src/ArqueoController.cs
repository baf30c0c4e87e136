/*
 * Web API controller that creates one ArqueoHandler and one ArqueosHandler in its constructor. Web
 * API normally makes a new controller for each request, so these handlers are not shared between
 * requests.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class ArqueoController : ApiController
{
    private readonly ArqueoHandler _ArqueoHandler;
    private readonly ArqueosHandler _ArqueosHandler;

    public ArqueoController()
    {
        _ArqueoHandler = new ArqueoHandler();
        _ArqueosHandler = new ArqueosHandler();
    }
}
