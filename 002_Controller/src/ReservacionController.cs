/*
 * Web API controller that creates one ReservacionHandler and one ReservacionesHandler at
 * construction. Web API normally makes one controller per request, so these handlers are not
 * shared between requests.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class ReservacionController : ApiController
{
    private readonly ReservacionHandler _reservacionHandler;
    private readonly ReservacionesHandler _reservacionesHandler;

    public ReservacionController()
    {
        _reservacionHandler = new ReservacionHandler();
        _reservacionesHandler = new ReservacionesHandler();
    }
}
