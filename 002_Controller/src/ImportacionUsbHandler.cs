/*
 * Handler that creates one ImportacionUsbDao at construction and keeps it in a readonly field.
 */
using System.Management;
using Domain.Handlers;
using Newtonsoft.Json;
using System.Net;
using Urovo.Sdk;
using Urovo.Sdk.DataController;
using Domain;
using static System.Net.WebRequestMethods;
using static CrossCutting.Rutas;
using System.Security.Policy;
using System.Net.Http;
using System.Net.Http.Headers;
using Telerik.Pivot.Core.Data.OLAP;

public class ImportacionUsbHandler
{
    /// <summary>
    /// Despite the "Controller" in its name, this field holds the ImportacionUsbDao data-access
    /// object.
    /// </summary>
    private readonly ImportacionUsbDao _importacionUsbDAOController;

    public ImportacionUsbHandler()
    {
        _importacionUsbDAOController = new ImportacionUsbDao();
    }
}
