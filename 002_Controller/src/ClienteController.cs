/*
 * Web API controller that creates its own Clientehandler in the constructor and holds it
 * read-only.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class ClienteController : ApiController
{
    private readonly Clientehandler _clienteHandler;

    public ClienteController()
    {
        _clienteHandler = new Clientehandler();
    }
}
