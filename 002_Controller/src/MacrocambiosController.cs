/*
 * Web API controller that creates one MacrocambioHandler and one MacrocambiosHandler in its
 * constructor. As a result, each controller instance holds two separate MacrocambioHandler
 * objects, including the one inside MacrocambiosHandler.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using static System.Net.WebRequestMethods;
using System.Web.Http;

public class MacrocambiosController : ApiController
{
    private readonly MacrocambioHandler _macrocambioHandler;
    private readonly MacrocambiosHandler _macrocambiosHandler;

    public MacrocambiosController()
    {
        _macrocambioHandler = new MacrocambioHandler();
        _macrocambiosHandler = new MacrocambiosHandler();
    }
}
