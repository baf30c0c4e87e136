/*
 * Wraps a NotificacionHandler, held in _notificacionDao, created at construction.
 */
using System.Web;

public class NotificacionesHandler
{
    private readonly NotificacionHandler _notificacionDao;

    public NotificacionesHandler()
    {
        _notificacionDao = new NotificacionHandler();
    }
}
