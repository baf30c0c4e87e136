/*
 * Extends the default Enter handler with a master configuration service.
 */
using Controller.Services;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Heimdall;

namespace Controller.Reports.OnEnterHandlers.Handlers
{
    public class MastStatOnEnterHandler : DefaultOnEnterHandler
    {
        private readonly MastConfigService mastConfigService;
    }
}
