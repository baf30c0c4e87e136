/*
 * Web API controller that creates one SucursalesHandler and one SucursalHandler in its
 * constructor. Both are readonly and set only during construction.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;
using Newtonsoft.Json;

public class SucursalController : ApiController
{
    private readonly SucursalesHandler _sucursalesHandler;
    private readonly SucursalHandler _sucursalHandler;

    public SucursalController()
    {
        _sucursalesHandler = new SucursalesHandler();
        _sucursalHandler = new SucursalHandler();
    }
}
