/*
 * Handler that owns one FacturaDao and exposes invoice lookup over it.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;

public class FacturaHandler
{
    private readonly FacturaDao _facturaDao;

    public FacturaHandler()
    {
        _facturaDao = new FacturaDao();
    }

    /// <summary>
    /// Passes the filter unchanged, including null, to FacturaDao.ObtenerFacturas and returns its
    /// list as is.
    /// </summary>
    public List<FacturaDTO> ObtenerFacturas(FacturaDTOFiltro Filtro)
    {
        List<FacturaDTO> Resultado = _facturaDao.ObtenerFacturas(Filtro);
        return Resultado;
    }
}
