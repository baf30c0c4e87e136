/*
 * Web API controller that creates a single PinpadHandler in its constructor. Web API normally
 * builds one controller per request, so each request gets a fresh handler instance.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Policy;
using System.Web;
using System.Web.DynamicData;
using System.Web.Http;
using System.Web.Services.Description;
using Urovo.Sdk;
using Urovo.Sdk.Emv;
using Urovo.Sdk.Constant;
using Urovo.Sdk.Pinpad;
using System.Management;
using System.IO.Ports;
using Renci.SshNet;

public class PinpadController : ApiController
{
    private readonly PinpadHandler _pinpadHandler; 

    public PinpadController()
    {
        _pinpadHandler = new PinpadHandler();
    }
}
