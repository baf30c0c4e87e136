/*
 * Each MovimientosCajaHandler builds and keeps its own MovimientosCajaDao at construction.
 */
using System.Web;

public class MovimientosCajaHandler
{
    private readonly MovimientosCajaDao _movimientosCajaDao;

    public MovimientosCajaHandler()
    {
        _movimientosCajaDao = new MovimientosCajaDao();
    }
}
