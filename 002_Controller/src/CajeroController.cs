/*
 * Web API controller that creates its own Cajerohandler in the constructor and keeps it in a
 * readonly field.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class CajeroController : ApiController
{
    private readonly Cajerohandler _cajeroHandler;

    public CajeroController()
    {
        _cajeroHandler = new Cajerohandler();
    }
}
