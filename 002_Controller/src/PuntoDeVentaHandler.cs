/*
 * Handler that owns one PuntoDeVentaDao and forwards point-of-sale queries to it.
 */
using System.Collections.Generic;
using System.Web;

public class PuntoDeVentaHandler
{
    private readonly PuntoDeVentaDao _puntoDeVentaDao;

    public PuntoDeVentaHandler()
    {
        _puntoDeVentaDao = new PuntoDeVentaDao();
    }

    /// <summary>
    /// Passes SucursalId to the DAO unchanged and returns its list without checks.
    /// </summary>
    public List<PuntosVentaDTO> ObtenerPdvs(int SucursalId)
    {
        List<PuntosVentaDTO> Resultado = _puntoDeVentaDao.ObtenerPdvs(SucursalId);
        return Resultado;
    }
}
