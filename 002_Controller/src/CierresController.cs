/*
 * Web API controller that creates a CierresHandler and a CierreHandler at construction. Each
 * controller instance, normally one per request, gets fresh handlers.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class CierresController : ApiController
{
    private readonly CierresHandler _cierresHandler;
    private readonly CierreHandler _cierreHandler;

    public CierresController()
    {
        _cierresHandler = new CierresHandler();
        _cierreHandler = new CierreHandler();
    }
}
