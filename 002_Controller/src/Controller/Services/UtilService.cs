/*
 * Utility service over an ApiClient; the field is not readonly and can be replaced after
 * construction.
 */
using System.Net.Http;
using CrossCutting.API.Http.Classes;
using Domain.DTOs;
using Newtonsoft.Json;

namespace Controller.Services
{
    public class UtilService
    {
        private ApiClient apiClient;
    }
}
