/*
 * Web API controller that creates a single ImportacionUsbHandler in its constructor. The handler
 * lives in a readonly field and is not replaced after construction.
 */
using System.Net.Http;
using System.Web.Http;
using System.Web.Services.Description;
using Renci.SshNet.Security;
using System.Net.Http.Headers;
using System.Web;
using static CrossCutting.Rutas;
using System.Management;

public class ImportacionUsbController : ApiController
{
    private readonly ImportacionUsbHandler _importacionUsbHandler;

    public ImportacionUsbController()
    {
        _importacionUsbHandler = new ImportacionUsbHandler();
    }
}
