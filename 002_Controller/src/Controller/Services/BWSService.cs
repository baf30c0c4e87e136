using Newtonsoft.Json;
using Controller.AppModels;
using Controller.DAO;
using CrossCutting.API.Http.Classes;
using CrossCutting.API.Http.Responses;
using CrossCutting.Common;
using Controller.DTOs;
using System.Web;
using CrossCutting.API.Http.Logs;
using CrossCutting.DB.Local.Default;
using CrossCutting.Environment;
using CrossCutting.Exceptions;
using Domain.Enums;
using View.Language;
using Controller.DTOs.BWS_API.Users;
using System.Windows.Forms;
using Controller.DTOs.BWS_API.Backupfiles;
using Domain.Helper;
using Controller.Helpers;
using Controller.Handler;
using Controller.DTOs.BWS_API.Forms;
using Controller.DTOs.BWS_API;
using System.Windows;
using Controller.Categories;
using Controller.DTOs.BWS;

namespace Controller.Services
{
    public class BWSService
    {
        private CrossCutting.API.Http.Classes.ApiClient _apiClient;

        /// <summary>
        /// Single shared client instance; creation is serialised through the lock.
        /// </summary>
        private static BWSService s_instance;

        private static readonly object s_lock = new object();
        /// <summary>
        /// Target names for the two usage streams, full access details and daily details.
        /// </summary>
        private const string TARGET_USAGE_ACCESS = "CompanyUsageDet";
        private const string TARGET_USAGE_DAILY = "CompanyUsageDailyDet";
    }
}
