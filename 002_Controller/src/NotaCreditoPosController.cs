/*
 * Web API controller for point-of-sale credit notes that creates one NotasCreditosPOSHandler in
 * its constructor and keeps it read-only.
 */
using Domain.Handlers;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class NotaCreditoPosController : ApiController
{
    private readonly NotasCreditosPOSHandler _notasCreditoPosHandler;

    public NotaCreditoPosController()
    {
        _notasCreditoPosHandler = new NotasCreditosPOSHandler();
    }
}
