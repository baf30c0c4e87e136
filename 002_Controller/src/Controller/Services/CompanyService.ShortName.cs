using Controller.Constants;

namespace Controller.Services
{
    public partial class CompanyService
    {
        /// <summary>Saves the company's short name (sent with its SMS) and makes it the one in use.</summary>
        public bool saveCompanyShortName(string shortName, ref string errorMessage)
        {
            string name = (shortName ?? "").Trim();
            if (name.Length == 0)
            {
                errorMessage = "Short Name cannot be blank.";
                return false;
            }
            if (!Repo.updateCompanyShortName(name, ref errorMessage)) return false;
            CompSettings.CompanyShortName = name;
            CompanyConfig.companyShortName = name;
            CompSettingsSaved?.Invoke();
            return true;
        }
    }
}
