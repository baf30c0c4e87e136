using Controller.Constants;

namespace Presentation.ViewModels
{
    // Code tables FrmMobileAppOnboardingViewModel names. Country values from Controller.Constants.COUNTRY;
    // date types as the company stores them (CommonFnc.Convert2Date: 0 = Gregorian/AD; 2 = Nepali/BS, as
    // FrmCarryPendingBankEntriesViewModel and SaveGSTR2AViewModel read CompSettings.DateType).
    public partial class FrmMobileAppOnboardingViewModel
    {
        private static class GlobalEnum
        {
            public enum Country { India = COUNTRY.INDIA }

            public enum DATE_TYPE { AD = 0, BS = 2 }
        }
    }
}
