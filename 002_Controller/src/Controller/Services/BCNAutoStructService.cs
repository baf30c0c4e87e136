using Controller.DTOs.Mast;
using Controller.DTOs.BCNAutoStruct;
using Controller.Interfaces;
using Controller.Features.XCodeGen;
using Controller.Features.XCodeGen.General;
using Newtonsoft.Json;
using Controller.Repositories;
using Controller.Features.AutoCode;

namespace Controller.Services
{
    // Service layer for BCN Auto Structure Fill-In.
    public class BCNAutoStructService
    {
        /// <summary>
        /// Repository injected so the service stays free of storage details.
        /// </summary>
        private readonly IBCNAutoStructRepository _repo;
    }
}
