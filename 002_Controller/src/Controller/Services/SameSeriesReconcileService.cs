/*
 * Holds the ApiClient that reconciliation calls go through, fixed once constructed.
 */
using CrossCutting.API.Http.Classes;
using Domain.DTOs;

namespace Controller.Services
{
    public partial class SameSeriesReconcileService
    {
        private readonly ApiClient apiClient;
    }
}
