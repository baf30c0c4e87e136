/*
 * Holds the top bar's admin menu handlers: opening the data patch form, logging out, switching
 * company, changing or creating a financial year, and opening the carry-entry windows. The logout
 * and company-switch handlers stop early while isBusyMagicSyncBlocking reports true. Both
 * financial-year handlers pass through adminChangeFY, and completeChangeFY then reloads company,
 * user and window state for the year it was given.
 */
using Controller;
using Controller.Authorization;
using Controller.Authorization.AuthServices;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Domain.Users.Core;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Presentation.ViewModels {
    public partial class TopBarViewModel : INotifyPropertyChanged, IDisposable {

        /// <summary>
        /// With provider 2 and WorkingOnServer false, a Yes/No warning appears and only a result of
        /// 1 keeps openPatch true; with any other provider the form opens without asking.
        /// </summary>
        private void adminCommand(INavigationService navigationService, object o) {
	            bool openPatch = true;

                bool workingOnServer = true;
                if (GlobalVars.provider == 2) {
	            if ((bool)BusyObj.os.WorkingOnServer == false) {
	                workingOnServer = false;
	            }
                }
	            if (!workingOnServer) {
	            int resultYesNo = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Warning !", "It is recommended to run this process only from the server system. Would you like to continue?", "Yes", "No", false);
	            if (resultYesNo != 1) {
		            openPatch = false;
	            }
	            }
	            if (openPatch) {
	                // Opens the text-entry form in ApplyDataPatch mode; nothing opens when
	                // navigationService is null.
	                navigationService?.NavigateTo(new frmGetText(GetTextFormType.ApplyDataPatch, false));
	            }
        }

        private void adminLogOut(object o) {
	        if (TopBarViewModel.isBusyMagicSyncBlocking()) {
		        return;
	        }
            logOut();
        }

        private void adminCompanySwitch(object o) {
	        if (TopBarViewModel.isBusyMagicSyncBlocking()) {
		        return;
	        }
	        // The create-company screen opens only when logOut returns true, so a logout that does
	        // not complete leaves the current company open.
	        if (!logOut()) {
                return;
            }
            MainWindowViewModel.Instance?.OpenCreateCompanyAfterLogout();
        }

        /// <summary>Handles a click on a company entry in the Switch Company dropdown.
        /// Raises <see cref="CompanySwitchRequested"/> for that company.</summary>
        private void adminSwitchToCompany(CompanyInfoDTO capturedComp) {
	        CompanySwitchRequested?.Invoke(this, capturedComp);
        }

        /// <summary>Opens the Carry ITC window.</summary>
        private void adminCarryITCEntries(object o) {
            openCarryITCEntries();
        }

        private void adminCarryPendingBankEntries(object o) {
            openCarryPendingBankEntries();
        }

        /// <summary>
        /// Switching and creating share adminChangeFY and differ only by the createNewYear flag,
        /// false here and true below.
        /// </summary>
        private void adminSwitchToFY(int fyYear) {
            adminChangeFY(fyYear, false);
        }

        private void adminCreateNewYearWithFY(int createNewYearTarget) {
            adminChangeFY(createNewYearTarget, true);
        }

        private void completeChangeFY(ChangeFY changeFYPage, int tempYear, int targetYear, int carryBalType, bool createNewYear) {
            // Nothing is refreshed unless the ChangeFY page reports Done.
            if (changeFYPage.Done) {
	            // Stores tempYear for the company, then points the database context at it before
	            // the config and settings loads and the curFy update.
	            CommonFunctions.SetCurYearToReg(GlobalVars.compName, tempYear);
	            companyService.refreshDbContextForFY(tempYear);
	            companyService.loadCompanyConfig(false);
	            companyService.loadCompSettings(false);
	            GlobalVars.curFy = tempYear;
            // The user context is cleared and reloaded only when a session already exists.
            if (UserSession.isInitialized) {
                UserSession.clear();
                LoginService loginService = new LoginService();
                loginService.loadUserContext(GlobalVars.currUser, true);
            }
            var repo = ServiceRegistry.Resolve<ICompanyRepository>();
            repo.clearAllCache();
            var mainWin = System.Windows.Application.Current.MainWindow as MainWindow;
            var mwvm = mainWin?.DataContext as MainWindowViewModel;
            mwvm?.RefreshAfterUserSwitch();
            // tempYear is the year just reached; when it differs from targetYear,
            // executeFYChangeLoop carries on toward the target with the same carryBalType and
            // createNewYear values.
            if (tempYear == targetYear) {
                return;
            }

            executeFYChangeLoop(targetYear, carryBalType, createNewYear);

            }
        }

        }

    }
