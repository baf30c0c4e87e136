/*
 * Web API controller that creates its own NotificacionesHandler at construction and keeps it in a
 * readonly field.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Services.Description;

public class NotificacionController : ApiController
{
    private readonly NotificacionesHandler _NotificacionesHandler;

    public NotificacionController()
    {
        _NotificacionesHandler = new NotificacionesHandler();
    }
}
