/*
 * Web API controller that lists points of sale for a branch. Each request passes through
 * PuntoDeVentaHandler to PuntoDeVentaDao.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;

using System.Web;
using System.Web.Services.Description;
using AutoMapper;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using RestSharp.Serialization;

public class PuntoDeVentaController : ApiController
{
    private readonly PuntoDeVentaHandler _PuntoDeVentaHandler;

    public PuntoDeVentaController()
    {
        _PuntoDeVentaHandler = new PuntoDeVentaHandler();
    }

    /// <summary>
    /// Because SucursalId is a simple int, Web API binds it from the query string. For example, GET
    /// api/ObtenerPdvs?SucursalId=5 passes 5.
    /// </summary>
    [HttpGet]
    [Route("api/ObtenerPdvs")]
    public List<PuntosVentaDTO> ObtenerPdvs(int SucursalId)
    {
        try
        {
            List<PuntosVentaDTO> PDVs = _PuntoDeVentaHandler.ObtenerPdvs(SucursalId);

            return PDVs;
        }
        catch (Exception)
        {
            // A bare throw rethrows the same exception with its original stack trace, so callers
            // see the handler's error.
            throw;
        }
    }
}
