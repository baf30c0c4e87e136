using System;
using System.Threading.Tasks;
using Controller.Constants;
using CrossCutting.Configuration;

namespace Controller.Services
{
    public partial class BWSService
    {
        /// <summary>
        /// Reports the company in use (code, name, financial year, user, time, and the licence details the
        /// program keeps) to the BWS usage stream "CompanyUsageDet" (service code SC_SAVE_COMPANY_USAGE_DET).
        /// </summary>
        public Task SaveCompanyUsageDet() => saveCompanyUsage(BWSConstants.SC_SAVE_COMPANY_USAGE_DET, TARGET_USAGE_ACCESS);

        /// <summary>The same report to the daily usage stream "CompanyUsageDailyDet" (SC_SAVE_COMPANY_USAGE_DAILY_DET).</summary>
        public Task SaveCompanyUsageDailyDet() => saveCompanyUsage(BWSConstants.SC_SAVE_COMPANY_USAGE_DAILY_DET, TARGET_USAGE_DAILY);

        private Task saveCompanyUsage(int serviceCode, string target)
        {
            var body = new
            {
                SC = serviceCode,
                Target = target,
                CompCode = GlobalVars.compCode ?? "",
                CompName = CompSettings.CompanyName ?? "",
                FinYear = GlobalVars.curFy,
                UserName = GlobalVars.currUser ?? "",
                UsedOn = DateTime.Now,
                License = GlobalVars.licenseDetDTO
            };
            return _apiClient.PostAsync<string>(ApiConfig.getUrl(ApiServiceType.BWS), ApiServiceType.BWS, body);
        }
    }
}
