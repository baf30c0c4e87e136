/*
 * Handler that owns one SimulacionCambioDao for simulating changes. It creates the DAO in its
 * parameterless constructor and holds it for the handler's lifetime.
 */
using System.Web.SessionState;
using RestSharp;
using System.Security.Cryptography;
using System.Web.Http;
using CrossCutting;
using Domain;
using Telerik.Pivot.Core.Data.Common;
using System.Dynamic;
using System.IdentityModel.Tokens.Jwt;
using System.Management;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Policy;
using System.Web;
using Microsoft.IdentityModel.Tokens;
using DocumentFormat.OpenXml.Spreadsheet;
using Telerik.Pivot.Core.Data.OLAP;
using Urovo.Sdk.Emv;
using Urovo.Sdk.Pinpad;
using Renci.SshNet.Security;
using Urovo.Sdk.Constant;
using System.Linq.Dynamic;
using System.IO.Ports;
using Renci.SshNet;

public class SimulacionCambioHandler
{
    /// <summary>
    /// The field is readonly, so it is set only in the constructor. Each handler instance therefore
    /// keeps the same DAO and never shares it with another handler.
    /// </summary>
    private readonly SimulacionCambioDao _simulacionCambioDao;

    public SimulacionCambioHandler()
    {
        _simulacionCambioDao = new SimulacionCambioDao();
    }
}
