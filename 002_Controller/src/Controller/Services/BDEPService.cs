/*
 * Keeps a static slot for one shared instance, guarded by a static lock object, and a read-only
 * API client for each instance.
 */
using Controller.DTOs;
using CrossCutting.API.Http.Classes;
using Domain.Enums;
using Domain.Helper;
using ACC_CONSTANTS = Domain.Enums.ACCConstants;

namespace Controller.Services
{
    /// <summary>
    /// Service for BDEP API operations.
    /// </summary>
    public partial class BDEPService
    {
        private static BDEPService s_instance;
        private static readonly object s_lock = new object();
        private readonly ApiClient _client;
    }
}
