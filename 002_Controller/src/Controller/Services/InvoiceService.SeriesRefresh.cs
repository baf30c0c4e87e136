using Controller.Authorization.AuthServices;
using Controller.Constants;
using Domain.Users.Core;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>
        /// After series are created through the engine (FrmConfigMobileApp): the series lists are read
        /// from the company data each time (GetSeriesList), but the signed-in user's rights, which
        /// name the series the user may use, were read at sign-in; they are read again so the session
        /// holds the rights as they now stand. Nothing to do before sign-in.
        /// </summary>
        public static void refreshSeriesListAfterComCreate()
        {
            if (!UserSession.isInitialized || string.IsNullOrEmpty(GlobalVars.currUser)) return;
            new LoginService().loadUserContext(GlobalVars.currUser, new UserService().checkIfAuthEnabledInBusy());
        }
    }
}
