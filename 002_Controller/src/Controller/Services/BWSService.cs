/*
 * Keeps one static instance slot guarded by a static lock, an API client for each instance, and
 * two fixed target names. One target name is for usage access details and the other for daily
 * usage details.
 */
using Newtonsoft.Json;
using CrossCutting.API.Http.Classes;
using Controller.DTOs;
using System.Web;
using Domain.Enums;
using System.Windows.Forms;
using Domain.Helper;
using Controller.Helpers;
using System.Windows;

namespace Controller.Services
{
    public partial class BWSService
    {
        private CrossCutting.API.Http.Classes.ApiClient _apiClient;

        private static BWSService s_instance;

        private static readonly object s_lock = new object();
        private const string TARGET_USAGE_ACCESS = "CompanyUsageDet";
        private const string TARGET_USAGE_DAILY = "CompanyUsageDailyDet";
    }
}
