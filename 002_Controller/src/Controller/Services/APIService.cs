/*
 * Holds, for each instance, a read-only API repository and a replaceable default-headers provider
 * from the cross-cutting HTTP classes.
 */
using System.Web;
using CrossCutting.API.Http.Classes;
using Newtonsoft.Json;
using System.Reflection.Emit;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class APIService
    {
        private readonly IApiRepository _apiRepo;
        private CrossCutting.API.Http.Classes.DefaultHeadersProvider m_authHeader;
    }
}
