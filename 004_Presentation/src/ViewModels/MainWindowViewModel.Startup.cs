/*
 * Runs the main window's start-up and company-login flow and holds the handlers that open pages
 * from menus. OpenInitialPage reads the company list and chooses a first screen. openSelectCompany
 * checks a series of gates before it shows the company picker, and it subscribes to that picker's
 * CompanySelected event. OnCompanySelected sets the flags that the background timer reads, then
 * takes a synchronous or cached path that builds the side bar, top bar and menus, gathers the
 * start-up warnings, shows the landing page and offers approvals. A ten-second DispatcherTimer
 * then uses those flags to resume OCR scanning and run branch-office or head-office data sync.
 */
using Controller;
using Controller.Constants;
using Controller.Helpers;
using Controller.Reports;
using Controller.Registry;
using CrossCutting.Constants;
using Domain.Users;
using Domain.Users.Core;
using Domain.Users.Policies;
using Presentation.Authorization;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Domain.Entities;
using Domain.Enums;
using VchType = Domain.Enums.VchType;
using ClosedXML.Excel;
using System.Linq;
using System.Drawing.Printing;
using System.Windows.Documents;
using System.Net.NetworkInformation;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.VisualBasic;
using Controller.Interfaces;

namespace Presentation.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        #region PageSetup Main
        /// <summary>
        /// The gates run in a fixed order: activation, drive space, a blocked security file, then
        /// the data-path checks for "EM" or the SQL credential check for "EC". The first gate that
        /// fails returns null without navigating, so every caller must test the result with ?.
        /// before using it. If the checks pass, the new page's view model gets OnCompanySelected
        /// attached, so choosing a company there runs the login pipeline below.
        /// </summary>
        public SelectCompany openSelectCompany()
        {
            if (MainWindow.RequiresActivation())
            {
                // The flag is set before the activation page is shown, so that page can tell it
                // was opened from inside the app.
                MainWindow.ActivationOpenedInApp = true;
                MainWindow.ShowActivationPage(new frmActivate());
                return null!;
            }

            if (!checkDriveSpaceOrShutdown())
            {
                return null!;
            }

            if (GlobalVars.securityFileBlocked)
            {
                // A provider of 1 selects the wording for the Access edition; any other provider
                // gets the server wording.
                bool isAccess = GlobalVars.provider == 1;
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention, isAccess ? "Database Path Information !" : "Database Server Information !", isAccess ? "Data Path Information is not Available." : "Server Information is not Available.", "OK");
                return null!;
            }

            // Product models other than "EM" and "EC" skip both the path check and the credential
            // check and go straight to the picker.
            if (GlobalVars.productModel == "EM")
            {
                string dataPath = CommonFnc.getAccessDataPath();
                if (CommonFnc.blankStr(dataPath))
                {
                    PopupService.Instance.ShowError("Error", "Data path is not set");
                    return null!;
                }

                if (!Directory.Exists(dataPath))
                {
                    PopupService.Instance.ShowError("Error !", "Invalid Data Directory!");
                    return null!;
                }

                // The directory must exist and also grant full access, because a readable folder
                // that cannot be written is refused here as well.
                if (!CommonFnc.hasFullAccessOnDataPath(dataPath))
                {
                    PopupService.Instance.ShowError("Access Denied !", "You do not have 'Full Access' on specified data directory.");
                    return null!;
                }
            }

            else if (GlobalVars.productModel == "EC")
            {
                var sqlDto = FileReader.getSqlCredentials();
                // Only the server name and the SQL user name are checked here; a blank password
                // does not stop the picker from opening.
                if (CommonFnc.blankStr(sqlDto.serverName) || CommonFnc.blankStr(sqlDto.sqlUserName))
                {
                    PopupService.Instance.ShowError("Error", "SQL server configuration not set");
                    return null!;
                }
            }

            var selectCompany = new SelectCompany(navigationService);
            // The handler is attached only when the page's DataContext is a
            // SelectCompanyViewModel; with any other context, choosing a company would not start
            // the login pipeline.
            if (selectCompany.DataContext is SelectCompanyViewModel company)
            {
                company.CompanySelected += OnCompanySelected;
            }
            navigationService.NavigateTo(selectCompany);
            return selectCompany;
        }

        /// <summary>
        /// Picks the first screen from the company list. If the security code is not primed, Data
        /// Management opens. If no company exists, Create Company opens. If there is exactly one,
        /// the picker opens and that company is opened straight away. If there are several, the
        /// picker waits for the user. Any exception falls back to the picker, which applies its own
        /// gates.
        /// </summary>
        public void OpenInitialPage()
        {
            try
            {
                // The provider (Access or SQL Server edition) is set first, as the company screens set
                // it before they read the list: the security file and the company list depend on it.
                CommonFnc.setBusyEnv();
                // A null Application.Current or one that is not an App counts as not primed and
                // sends the user to Data Management.
                bool primed = (System.Windows.Application.Current as App)?.primeSecurityCompCodeStr() ?? false;
                if (!primed)
                {
                    openDataManagement(); return;
                }
                // On Access the list is read from the data path, which the company screens set the
                // same way.
                if (GlobalVars.provider == Controller.Constants.Provider.access && CommonFnc.blankStr(GlobalVars.dataPath))
                    GlobalVars.dataPath = CommonFnc.getAccessDataPath();
                var compSvc = new Controller.Services.CompanyService();
                var list = compSvc.getCompanyList(GlobalVars.dataPath);
                // A null list and an empty list are treated the same way.
                if (list == null || list.Count == 0)
                {
                    openCreateCompany(); return;
                }
                if (list.Count == 1)
                {
                    // If a gate in openSelectCompany refuses, the result is null and the automatic
                    // open of the single company is skipped.
                    var selectCompany = openSelectCompany();
                    if (selectCompany?.DataContext is SelectCompanyViewModel company)
                    {
                        company.OpenCompanyByCode(list[0].Code);
                    }
                    return;
                }
                openSelectCompany();
            }
            catch
            {
                openSelectCompany();
            }
        }
        /// <summary>
        /// Default menu rights are loaded for a super user, when no users exist, or when the
        /// current user name is "User" in any letter case. For any other user the session menus are
        /// left as they are.
        /// </summary>
        void setupUserMenu()
        {
            Controller.Authorization.AuthServices.UserService userService = new Controller.Authorization.AuthServices.UserService();
            if (UserPolicy.isSuperUser().Invoke() || UserPolicy.isNoUserExists().Invoke() || GlobalVars.currUser.Equals("User", StringComparison.OrdinalIgnoreCase))
            {
                // The default rights go through three conversions: JSON to permission DTOs, DTOs
                // to entities, and entities to the session's menu model.
                var userMenuPermissionsList = userService.convertJsonToUserMenuPermissionList(userService.loadDefaultUserMenuRights());
                var entities = Controller.Authorization.UserEntityMapper.UserMenuPermissionMapper.toEntitites(userMenuPermissionsList);
                UserSession.updateMenus(UserContextBuilder.MenuPermissionsMapper.map(entities));
            }
        }
        /// <summary>
        /// Synchronous login path, taken when the event args ask for opening-company sync. Unlike
        /// the cached path, it does not load login data from the cache, start the background setup,
        /// or reset userLoggedOut.
        /// </summary>
        private void OnCompanySelectedSync(object sender, EventArgs e)
        {
            isPostLogin = true;
            SetupSideBar();
            SetupTopBar();
            setupUserMenu();
            // CompSettingsSaved is a static event, so removing the handler before adding it leaves
            // exactly one subscription however many times a company is opened in the same session.
            Controller.Services.CompanyService.CompSettingsSaved -= RefreshAfterUserSwitch;
            Controller.Services.CompanyService.CompSettingsSaved += RefreshAfterUserSwitch;

            // All four checks add to one list before any popup appears, so the warnings show in
            // this order: cash, PDCs, trial difference, backup.
            var warnings = new System.Collections.Generic.List<(string title, string message)>();
            checkNegativeCashAtStartup(warnings);
            checkPDCAtStartup(warnings);
            checkTrialDifferenceAtStartup(warnings);
            checkMissedBackupAtStartup(warnings);
            showStartupWarningsSequentially(warnings, 0);

            NavigationService.Instance.ClearContent();
            NavigationService.Instance.NavigateTo(NavigationService.landingPage());
            // The user's "Approval Entries On Log" right: offered once the landing page is shown, so opening
            // the approval screen is not replaced by it.
            checkApprovalEntriesAtStartup();

            if (Controller.Constants.CompSettings.EnableCloudSync && Controller.Constants.CompSettings.SeriesType == 1)
            {
                Controller.Services.SameSeriesService.CreateSameSeriesTextFiles();
                CloudSyncUIHelper.ShowSameSeriesReconcileForm(2);
            }
        }
        /// <summary>
        /// Sets the flags that onAutomateSyncTick reads: the branch-office login sync and the OCR
        /// resume each run once on a later tick, and the periodic sync interval counts from this
        /// moment. Null event args take the cached path.
        /// </summary>
        private void OnCompanySelected(object sender, CompanyLoginEventArgs e)
        {
            isPostLogin = true;
            GlobalVars.showCompSize = false;
            _boLoginSyncPending = true;
            _ocrResumePending = true;
            _boLastPeriodicSync = DateTime.Now;
            // Null args count as false here, so a missing event argument never selects the
            // synchronous path.
            if (e?.OpeningCompSync ?? false)
            {
                OnCompanySelectedSync(sender, e); return;
            }
            onCompanySelectedAsync(sender, e);
        }
        /// <summary>
        /// Cached login path. Login data is loaded from the cache first, so the bars and menus can
        /// be built at once. The background setup then runs and raises BackgroundRefreshCompleted,
        /// which RefreshAfterUserSwitch handles to rebuild with fresh data.
        /// </summary>
        void onCompanySelectedAsync(object sender, CompanyLoginEventArgs e)
        {
            string userName    = GlobalVars.currUser;
            bool   isAuthEnabled = e?.AuthEnabled   ?? false;
            // Null args give a user who is not authenticated and an empty user list rather than a
            // null list.
            var    userIdList    = e?.UserIdList     ?? new System.Collections.Generic.List<Controller.Authorization.UserDTOs.UserProfileDTO>();

            Presentation.Authorization.CompLoginServices.loadFromCache(
                userName, isAuthEnabled, userIdList);

            SetupSideBar();
            SetupTopBar();
            setupUserMenu();
            Controller.Services.CompanyService.CompSettingsSaved -= RefreshAfterUserSwitch;
            Controller.Services.CompanyService.CompSettingsSaved += RefreshAfterUserSwitch;
            // BackgroundRefreshCompleted is also static, so the same remove-then-add step keeps a
            // single handler across repeated logins.
            Presentation.Authorization.CompLoginServices.BackgroundRefreshCompleted -= RefreshAfterUserSwitch;
            Presentation.Authorization.CompLoginServices.BackgroundRefreshCompleted += RefreshAfterUserSwitch;

            // The start time passed to the background setup is taken after the menus are built.
            var startCompLoginAt = System.DateTime.Now;
            Presentation.Authorization.CompLoginServices.startBackgroundSetup(
                startCompLoginAt, userName, isAuthEnabled, userIdList);

            GlobalVars.userLoggedOut = false;

            var warnings = new System.Collections.Generic.List<(string title, string message)>();
            checkNegativeCashAtStartup(warnings);
            checkPDCAtStartup(warnings);
            checkTrialDifferenceAtStartup(warnings);
            checkMissedBackupAtStartup(warnings);
            showStartupWarningsSequentially(warnings, 0);

            NavigationService.Instance.ClearContent();
            NavigationService.Instance.NavigateTo(NavigationService.landingPage());
            checkApprovalEntriesAtStartup();

            // Both login paths end with this same-series reconcile step when cloud sync is on and
            // SeriesType is 1.
            if (Controller.Constants.CompSettings.EnableCloudSync && Controller.Constants.CompSettings.SeriesType == 1)
            {
                Controller.Services.SameSeriesService.CreateSameSeriesTextFiles();
                CloudSyncUIHelper.ShowSameSeriesReconcileForm(2);
            }
        }

        /// <summary>
        /// Handles a request to switch to another company. Runs the logout pipeline first;
        /// if the user confirms, navigates to SelectCompany and opens the chosen company.
        /// </summary>
        private void OnCompanySwitchRequested(object sender, Controller.DTOs.CompanyInfoDTO targetCompany)
        {
            // The switch is refused while a bulk process or an exclusive operation runs, and also
            // when logOut does not return true. A null top bar gives null, which is not true, so
            // it stops the switch as well.
            if (targetCompany == null) return;

            if (BulkProcessStarted)
            {
                PopupService.Instance.ShowWarning(
                    "Process Running",
                    "A process is currently running. Please wait until it completes before switching company.");
                return;
            }
            if (GlobalVars.exclusiveOperationInProgress)
            {
                PopupService.Instance.ShowWarning(
                    "Operation in Progress",
                    "Please wait for the ongoing operation to complete.");
                return;
            }

            if (topBarViewModel?.logOut() != true) return;

            // Navigate to SelectCompany page through the start's gate (activation first); a refused gate opens nothing
            var selectCompany = openSelectCompany();

            // Fire the full login pipeline for the chosen company
            if (selectCompany?.DataContext is SelectCompanyViewModel company)
                company.OpenCompanyByCode(targetCompany.Code);
        }
        // Shows warnings one at a time: closing the current popup opens the next one.
        private void showStartupWarningsSequentially(System.Collections.Generic.List<(string title, string message)> warnings, int index)
        {
            if (index >= warnings.Count) return;
            var (title, message) = warnings[index];
            PopupService.Instance.ShowWarning(title, message,
                () => showStartupWarningsSequentially(warnings, index + 1));
        }

        /// <summary>
        /// Each check catches its own exceptions, so a failure in one check leaves the others and
        /// the login untouched.
        /// </summary>
        private void checkNegativeCashAtStartup(System.Collections.Generic.List<(string title, string message)> warnings)
        {
            try
            {
                var companyService = new Controller.Services.CompanyService();
                var warningAlarm = companyService.loadWarningAlarm(Controller.Constants.CompSettings.Country);

                // A missing alarm setup skips the check, and so does the switch off (stored as 0,
                // on as 1, while the PDC and trial switches keep 1 for off).
                if (warningAlarm == null || warningAlarm.NegativeCashStartup == 0)
                    return;

                var invoiceService = new Controller.Services.InvoiceService();
                // The balance date is the current financial-year end, with today as the fallback
                // when it is unset (default).
                DateTime dateTime = Controller.Constants.CompanyConfig.curFYEndDate != default ? Controller.Constants.CompanyConfig.curFYEndDate : DateTime.Today;

                // The balance is credit positive (getAccountBalance), so an overdrawn cash account reads above 0.
                double cashBalance = invoiceService.getAccountBalance("Cash", dateTime, 0);

                // The sign is flipped for display. For example, a returned balance of 1500 with
                // CurDecimal 2 is shown as "-1,500.00" in the current culture's grouping.
                if (cashBalance > 0)
                {
                    string balanceFormatted = (-cashBalance).ToString($"N{Controller.Constants.CompSettings.CurDecimal}");
                    string asOnDate = (Controller.Constants.CompSettings.BegFY != default) ? Controller.Constants.CompSettings.BegFY.ToString("dd-MM-yyyy") : DateTime.Today.ToString("dd-MM-yyyy");
                    warnings.Add(("Negative Cash Balance !", $"Cash balance is going negative,\n{Controller.Constants.CompSettings.CurSymbol} {balanceFormatted} on {asOnDate}."));
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Skips the check when PDC is disabled for the company, when no alarm setup exists, or
        /// when its PDCStartup switch is No.
        /// </summary>
        private void checkPDCAtStartup(System.Collections.Generic.List<(string title, string message)> warnings)
        {
            try
            {
                if (!Controller.Constants.CompSettings.EnablePDC)
                    return;
                var companyService = new Controller.Services.CompanyService();
                var warningAlarm = companyService.loadWarningAlarm(Controller.Constants.CompSettings.Country);

                if (warningAlarm == null || warningAlarm.PDCStartup == YesNo.No)
                    return;

                var invoiceService = new Controller.Services.InvoiceService();
                // The check uses today's date, so any PDC up to today counts.
                if (invoiceService.checkIfPDCExistsTillDate(DateTime.Today))
                {
                    warnings.Add(("Post Dated Cheques !", "You have some PDCs for clearing."));
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void checkTrialDifferenceAtStartup(System.Collections.Generic.List<(string title, string message)> warnings)
        {
            try
            {
                var companyService = new Controller.Services.CompanyService();
                var warningAlarm = companyService.loadWarningAlarm(Controller.Constants.CompSettings.Country);

                // Unlike the cash switch, this one is compared against YesNo.No, so any other
                // stored value runs the check.
                if (warningAlarm == null || warningAlarm.OBDifferenceStartup == YesNo.No)
                    return;

                var masterService = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();

                (double totalCrDOb, double totalDrDOb, double totalDrDCB, double totalCrDCB) result = masterService.getTrialBalanceTotals();

                double totalCrDOb = result.totalCrDOb;
                double totalDrDOb = result.totalDrDOb;
                double totalCrDCB = result.totalCrDCB;
                double totalDrDCB = result.totalDrDCB;

                // The 0.009 tolerance absorbs rounding. For example, Cr 1000.00 against Dr 999.995
                // differs by 0.005 and is ignored, while 1000.00 against 999.98 differs by 0.02
                // and raises the warning.
                bool isDiffOpening = Math.Abs(totalCrDOb - totalDrDOb) > 0.009;
                bool isDiffClosing = Math.Abs(totalDrDCB - totalCrDCB) > 0.009;

                if (isDiffOpening || isDiffClosing)
                {
                    // The opening difference is shown as debit minus credit and the closing one as
                    // credit minus debit, so each sign follows the order used in its own
                    // subtraction.
                    string diffOB = Controller.Helpers.CommonFnc.FormatNum(totalDrDOb - totalCrDOb, 16, Controller.Constants.CompSettings.CurDecimal, true, false);
                    string diffCB = Controller.Helpers.CommonFnc.FormatNum(totalCrDCB - totalDrDCB, 16, Controller.Constants.CompSettings.CurDecimal, true, false);

                    string message = $"Difference in Opening Trial : {diffOB}\nDifference in Closing Trial  : {diffCB}";
                    warnings.Add(("Difference in Trial !", message));
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Warns about a failed, missing or old backup at most once a day per company. A blank
        /// company code, or a company the backup log treats as new, skips the check.
        /// </summary>
        private void checkMissedBackupAtStartup(System.Collections.Generic.List<(string title, string message)> warnings)
        {
            try
            {
                string compCode = GlobalVars.compCode;
                if (string.IsNullOrWhiteSpace(compCode))
                    return;

                var repo = Controller.Registry.ServiceRegistry.Resolve<IBackupLogRepository>();
                if (repo.IsNewCompany(compCode))
                    return;

                string todayStr = DateTime.Today.ToString("dd-MM-yyyy");
                // The registry value holds the date the reminder was last added for this company.
                // A match with today means it was already shown today.
                if (RegistrySettings.GetSetting("BackupReminderShown", compCode) == todayStr)
                    return;

                var (lastDate, isFailed, failedWhen) = repo.GetLastBackupInfo(compCode);

                string? reminderMsg = null;
                // A failed backup takes priority over the age test. A backup dated exactly three
                // days ago qualifies, because its date equals today minus three days, while one
                // from two days ago produces no reminder.
                if (isFailed)
                    reminderMsg = $"Failed ({failedWhen:dd-MM-yyyy})";
                else if (lastDate == DateTime.MinValue)
                    reminderMsg = "Never";
                else if (lastDate <= DateTime.Today.AddDays(-3))
                    reminderMsg = $"Success ({lastDate:dd-MM-yyyy})";

                if (reminderMsg != null)
                {
                    warnings.Add(("Please Take Backup !", $"Last Backup - {reminderMsg}\nConsider taking data backup on a regular basis to avoid data loss."));
                    // The day is stored only when a warning is actually added, so a day with a
                    // recent backup does not block a reminder later that day.
                    RegistrySettings.SaveSetting("BackupReminderShown", compCode, todayStr);
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion PageSetup Main

        #region OPEN METHODS


        void openCreateVATGSTPage()
        {
            navigationService.NavigateTo(new CreateVATGSTPage());
        }
        #endregion

        #region CREATE METHODS

        void openJournal()
        {
            // Each voucher-list opener passes a numeric voucher type to NavigateToVchList; the
            // optional true flag is passed only by openDeliveryChallan and openGrn.
            navigationService.NavigateToVchList(16);
        }

        void openContra()
        {
            navigationService.NavigateToVchList(15);
        }

        void openDrNote()
        {
            navigationService.NavigateToVchList(17);
        }

        void openCrNote()
        {
            navigationService.NavigateToVchList(18);
        }

        /// <summary>
        /// groupCode is optional and is passed to CustomerMast by name, so callers can open the
        /// account master with or without a preset group.
        /// </summary>
        void openAccountMaster(string title, int mode, int? groupCode = default)
        {
            navigationService.NavigateTo(new CustomerMast(title, mode, groupCode: groupCode));
        }

        void openItemMaster()
        {
            navigationService.NavigateTo(new ItemMast(1));
        }

        void openBulkAcc()
        {
            // MasterPolicy.canModify returns a delegate, and the trailing () invokes it. Bulk
            // account entry is refused unless the user may modify Stock Item masters.
            if (!MasterPolicy.canModify(Domain._utils.MasterType.STOCK_ITEM)())
            {
                PopupService.Instance.ShowWarning("Can't proceed !","You cannot create/modify master as you don't have rights to modify Item Master.");
                return;
            }
            navigationService.NavigateTo(new frmBulkAcc());
        }

        void openUnitMaster()
        {
            navigationService.NavigateTo(new UnitMaster(1));
        }

        void openReceipt()
        {
            navigationService.NavigateToVchList(14);
        }

        void openPayment()
        {
            navigationService.NavigateToVchList(19);
        }

        void openSalesInvoice()
        {
            navigationService.NavigateToVchList(9);
        }

        void openSalesReturn()
        {
            navigationService.NavigateToVchList(3);
        }

        void openQuotation()
        {
            navigationService.NavigateToVchList(26);
        }

        void openSalesOrder()
        {
            navigationService.NavigateToVchList(12);
        }

        void openDeliveryChallan()
        {
            // Type 11 is also opened by openMaterialIssue, but without the true flag; the two
            // openers differ only by that argument.
            navigationService.NavigateToVchList(11, true);
        }
        void openCreateModify()
        {
            MessageBox.Show("Create/Modify");
        }
        void openUpdate()
        {
            MessageBox.Show("Update");
        }

        void openConvert()
        {
            MessageBox.Show("Convert");
        }

        void openBdepExchange()
        {
            MessageBox.Show("BDEP");
        }

        void openPurchaseInvoice()
        {
            navigationService.NavigateToVchList(2);
        }

        void openPurchaseReturn()
        {
            navigationService.NavigateToVchList(10);
        }

        void openPurchaseQuotation()
        {
            navigationService.NavigateToVchList(27);
        }

        void openPurchaseOrder()
        {
            navigationService.NavigateToVchList(13);
        }

        void openGrn()
        {
            // Type 4 is shared with openMaterialReceipt, and the true flag is the only difference
            // between the two.
            navigationService.NavigateToVchList(4, true);
        }

        void openPurchaseIndent()
        {
            navigationService.NavigateToVchList(31);
        }

        void openMaterialIssue()
        {
            navigationService.NavigateToVchList(11);
        }

        void openMaterialReceipt()
        {
            navigationService.NavigateToVchList(4);
        }

        void openStockTransfer()
        {
            navigationService.NavigateToVchList(5);
        }

        void openStockJournal()
        {
            navigationService.NavigateToVchList(8);
        }
        /// <summary>
        /// Each create method opens CreateInvoice with a voucher type and 1 as the second argument.
        /// Delivery challan and GRN also pass 0 and true, and these match the flags their list
        /// openers use.
        /// </summary>
        void createSaleInvoice()
        {
            navigationService.NavigateTo(new CreateInvoice(9, 1));
        }

        void createSaleReturn()
        {
            navigationService.NavigateTo(new CreateInvoice(3, 1));
        }

        void createSaleQuotation()
        {
            navigationService.NavigateTo(new CreateInvoice(26, 1));
        }

        void createSaleOrder()
        {
            navigationService.NavigateTo(new CreateInvoice(12, 1));
        }

        void createDeliveryChallan()
        {
            // This call is the same as createMaterialIssue's except for the extra 0 and true
            // arguments.
            navigationService.NavigateTo(new CreateInvoice(11, 1, 0, true));
        }

        void createPurchaseBill()
        {
            navigationService.NavigateTo(new CreateInvoice(2, 1));
        }

        void createPurchaseReturn()
        {
            navigationService.NavigateTo(new CreateInvoice(10, 1));
        }

        void createPurchaseOrder()
        {
            navigationService.NavigateTo(new CreateInvoice(13, 1));
        }

        void createPurchaseQuotation()
        {
            navigationService.NavigateTo(new CreateInvoice(27, 1));
        }

        void createGrn()
        {
            navigationService.NavigateTo(new CreateInvoice(4, 1, 0, true));
        }

        void createMaterialIssue()
        {
            navigationService.NavigateTo(new CreateInvoice(11, 1));
        }

        void createMaterialReceipt()
        {
            navigationService.NavigateTo(new CreateInvoice(4, 1));
        }

        void createStockTransfer()
        {
            navigationService.NavigateTo(new CreateInvoice(5, 1));
        }

        void createStockJournal()
        {
            navigationService.NavigateTo(new frmStockJournalVch(1));
        }

        /// <summary>
        /// The master type, mode and name are passed unchanged to CreateSaleType.
        /// </summary>
        void createStptType(short mastType, int mode, string name = "")
        {
            navigationService.NavigateTo(new CreateSaleType(mastType, mode, name));
        }

        void createTaxCategory(int mode, string name = "")
        {
            navigationService.NavigateTo(new CreateTaxCategory(mode, name));
        }

        void createSalesman(int mode, string name = "")
        {
            navigationService.NavigateTo(new CreateSalesman(1));
        }

        void openHelpDesk()
        {
            navigationService.NavigateTo(new CreateHelpPage());
        }

        void openLicensePage()
        {
            navigationService.NavigateTo(new CreateLicensePage());
        }
        void openCheckForUpdates()
        {
            navigationService.NavigateTo(new frmCheckforUpdate());
        }
        void openChangeEmailMobile()
        {
            navigationService.NavigateTo(new frmChangeEmailMobile());
        }
        void openBsMaster()
        {
            navigationService.NavigateTo(new BSMast(1));
        }

        void openMcMast(int mode, string name = "")
        {
            navigationService.NavigateTo(new Mast_MC(mode, name));
        }

        void openCostCentreMaster(int mode, string name = "")
        {
            navigationService.NavigateTo(new frmCCMast(mode, name));
        }

        void openSeriesMaster(int vchType)
        {
            navigationService.NavigateTo(new SeriesMaster(vchType));
        }

        void createReceipt()
        {
            // The company's DoubleEntry setting decides which receipt form opens. createPayment
            // makes the same choice, while journal, contra and note vouchers always open the
            // double-entry form.
            navigationService.NavigateTo(CompSettings.DoubleEntry
                ? new CreateAccVchDoubleEntry((int)VchType.Receipt, 1)
                : new CreateAccVchSingleEntry((int)VchType.Receipt, 1));
        }
        void openStockJournalForm()
        {
            navigationService.NavigateTo(new frmStockJournalVch());
        }
        void openPIRConfig(int vchType = (int)VchType.Invoice)
        {
            navigationService.NavigateTo(new frmPIRConfig(vchType));
        }
        void openQtySlabDiscount(int vchType)
        {
            navigationService.NavigateTo(new frmQtySlabDiscount(vchType));
        }
        void openMultiBranchDetails()
        {
            navigationService.NavigateTo(new frmMultiBranchDetails());
        }
        /// <summary>
        /// The flag is false here and true in openAccess2SqlFromAccess; it is the only difference
        /// between the two entry points.
        /// </summary>
        void openAccess2Sql()
        {
            navigationService.NavigateTo(new frmAccess2Sql(false));
        }
        void openAccess2SqlFromAccess()
        {
            navigationService.NavigateTo(new frmAccess2Sql(true));
        }
        void openSmartBankReco()
        {
            // Demo mode is checked before the menu right, so a demo copy always gets the demo
            // message, whatever the user's rights.
            if (GlobalVars.DEMO_COPY)
            {
                PopupService.Instance.ShowWarning("Can't proceed !!", "This service is not available in Demo Mode.");
                return;
            }

            // The right comes from the menu-node code, so a user without access to that node
            // cannot reach the page by this route either.
            if (!MenuService.IsNodeAccessible("M06-05-03"))
            {
                PopupService.Instance.ShowWarning("No Rights !", "You don't have the rights to use Smart Bank Reconciliation.");
                return;
            }
            navigationService.NavigateTo(new frmUploadFile());
        }

        void openConfigDataSyncBO()
        {
            navigationService.NavigateTo(new frmConfigDataSyncBO());
        }

        void openDataSyncBO()
        {
            navigationService.NavigateTo(new frmDataSyncBO());
        }

        void openDataSyncBulkMasters()
        {
            navigationService.NavigateTo(new frmDataSyncBulkMasters());
        }

        void openDataSyncBulkVouchers()
        {
            navigationService.NavigateTo(new frmDataSyncBulkVouchers());
        }

        /// <summary>
        /// Runs the receive step once, with automate false. The timer calls the same orchestrator
        /// with automate true.
        /// </summary>
        void openDataSyncHO()
        {
            var orchestrator = new Presentation.Services.ReceiveDataFromBoOrchestrator();
            orchestrator.ReceiveDataFromBo(false);
        }

        void openDataSyncExplorer()
        {
            // A super user may open the report, and so may anyone when no users exist.
            if (!UserPolicy.isSuperUser().Invoke() && !UserPolicy.isNoUserExists().Invoke())
            {
                PopupService.Instance.ShowWarning("Invalid User !", "This report is available to Super User only.");
                return;
            }

            var improperSyncExists = Controller.Registry.ServiceRegistry
                .Resolve<Controller.Interfaces.IDataSyncQueueRepository>().IfDataSyncImproperEntryExist();

            // While improper sync entries exist, the method returns without launching the report,
            // whatever the user answers.
            if (improperSyncExists)
            {
                if (PopupService.Instance.AskOkCancel("There is some incomplete data found for synchronization. Kindly delete those entries before data synchronization. Do you want to delete those entries?", "Show incomplete entry!"))
                {
                    PopupService.Instance.ShowInfo("Data Sync Explorer", "Viewing the incomplete entries is not available yet. Please remove the DataSync rows with BranchCode = 0 before opening this report.");
                }
                return;
            }

            ReportLauncher.LaunchByMenuCode("M10-11-07");
        }

        void openBoSyncTimingDetails()
        {
            ReportLauncher.LaunchByMenuCode("M10-11-08");
        }

        /// <summary>
        /// Creating the timer only when the field is null makes repeated calls harmless, so a
        /// second call never adds a second Tick handler.
        /// </summary>
        void startAutomateSyncTimer()
        {
            if (_automateSyncTimer != null) return;
            _automateSyncTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(10000) };
            _automateSyncTimer.Tick += onAutomateSyncTick;
            _automateSyncTimer.Start();
        }

        /// <summary>
        /// Each tick does the following in order. Nothing runs until a user is logged in. The OCR
        /// resume runs once per login, and any error it throws is swallowed. Sync is then limited
        /// to provider 2. A branch office runs its own timer sync. A head office receives data only
        /// when no other form is open and the user may sync.
        /// </summary>
        void onAutomateSyncTick(object? sender, EventArgs e)
        {
            if (!GlobalVars.userLoggedIn) return;
            if (_ocrResumePending)
            {
                _ocrResumePending = false;
                // The flag is cleared before Start is called, so a Start that throws is not
                // retried on later ticks.
                try { OcrBatchScanService.Start(); } catch { }
            }
            if (GlobalVars.provider != 2) return;

            // Because branch office and head office each require one sync flag on and the other
            // off, a company with both flags on or both off runs neither sync.
            if (companyIsBranchOffice())
            {
                if (userMayDataSync()) runBoTimerSync();
                return;
            }

            if (!companyIsHeadOffice()) return;
            if (isBusyFormOpen()) return;
            if (!userMayDataSync()) return;
            var orchestrator = new Presentation.Services.ReceiveDataFromBoOrchestrator();
            orchestrator.ReceiveDataFromBo(automate: true);
        }

        static bool companyIsBranchOffice()
        {
            return CompSettings.EnableDataSyncToHO && !CompSettings.EnableDataSyncToBO;
        }

        /// <summary>
        /// On the first tick after login, a company set to sync at login runs that sync and
        /// returns, which skips the periodic check for that tick. Periodic sync then runs once
        /// SyncTimer minutes have passed since the last run or since login. For example, with
        /// SyncTimer 15 and ticks every 10 seconds, the first periodic run comes on the first tick
        /// at least 15 minutes after login.
        /// </summary>
        void runBoTimerSync()
        {
            try
            {
                var cfg = Controller.Services.DataSyncBOConfigService.LoadCentralServerConfig();
                if (_boLoginSyncPending)
                {
                    _boLoginSyncPending = false;
                    if (cfg.DataSyncAtCompLogin) { BoAutoDataSyncService.RunViaScreen(cfg, openWhenNotRequired: true); return; }
                }
                if (cfg.DataSyncPeriodic && cfg.SyncTimer > 0 && (DateTime.Now - _boLastPeriodicSync).TotalMinutes >= cfg.SyncTimer)
                {
                    // The time is stamped before the run, so a slow or failing run still waits a
                    // full interval before the next attempt.
                    _boLastPeriodicSync = DateTime.Now;
                    BoAutoDataSyncService.RunViaScreen(cfg, openWhenNotRequired: false);
                }
            }
            catch (Exception) { }
        }

        static bool companyIsHeadOffice()
        {
            return CompSettings.EnableDataSyncToBO && !CompSettings.EnableDataSyncToHO;
        }

        /// <summary>
        /// The app counts as busy if any visible window from this assembly is open other than the
        /// main window. It is also busy if the current page is unknown or is not a home dashboard,
        /// so head-office sync only runs while the dashboard is shown and nothing else is open.
        /// </summary>
        static bool isBusyFormOpen()
        {
            foreach (Window w in Application.Current.Windows)
                if (w != Application.Current.MainWindow && w.IsVisible && w.GetType().Assembly == typeof(MainWindow).Assembly)
                    return true;
            var currentPage = Presentation.Services.NavigationService.Instance.CurrentPageType;
            return currentPage == null || !typeof(IHomeDashboard).IsAssignableFrom(currentPage);
        }

        /// <summary>
        /// If the user session is not initialised, this returns false before the user context is
        /// read.
        /// </summary>
        static bool userMayDataSync()
        {
            return UserSession.isInitialized && UserSession.userContext.general.askForDataSync;
        }

        /// <summary>
        /// Public entry point that lets logout code open Create Company.
        /// </summary>
        public void OpenCreateCompanyAfterLogout()
        {
            openCreateCompany();
        }

        void createPayment()
        {
            navigationService.NavigateTo(CompSettings.DoubleEntry
                ? new CreateAccVchDoubleEntry((int)VchType.Payment, 1)
                : new CreateAccVchSingleEntry((int)VchType.Payment, 1));
        }

        void CreateTaxCategory() => navigationService.NavigateTo(new CreateTaxCategory());
        /// <summary>
        /// The mode and name arguments are not passed on; the page is always built with 1.
        /// </summary>
        void CreateSalesman(int mode, string name) => navigationService.NavigateTo(new CreateSalesman(1));
        void OpenHelpDesk() => navigationService.NavigateTo(new CreateHelpPage());
        void OpenLicensePage() => navigationService.NavigateTo(new CreateLicensePage());
        void OpenBSMaster() => navigationService.NavigateTo(new BSMast(1));
        void OpenSeriesMaster(int vchType) => navigationService.NavigateTo(new SeriesMaster(vchType));

        /// <summary>
        /// These four creators always open the double-entry form, whatever the company's
        /// DoubleEntry setting.
        /// </summary>
        void createJournal() => navigationService.NavigateTo(new CreateAccVchDoubleEntry((int)VchType.Journal, 1));

        void createContra() => navigationService.NavigateTo(new CreateAccVchDoubleEntry((int)VchType.Contra, 1));

        void createDrNote() => navigationService.NavigateTo(new CreateAccVchDoubleEntry((int)VchType.DebitNote, 1));

        void createCrNote() => navigationService.NavigateTo(new CreateAccVchDoubleEntry((int)VchType.CreditNote, 1));

        /// <summary>
        /// Block and deactivate open the same Mast_Block page, with mode 1 and mode 2.
        /// </summary>
        void openBlockMast()
        {
            navigationService.NavigateTo(new Mast_Block(1));
        }

        void openDeactivateMast()
        {
            navigationService.NavigateTo(new Mast_Block(2));
        }

        void openBillingShippingPopup()
        {
            navigationService.NavigateTo(new BillingShipping());
        }

        void openChangeFY() => navigationService.NavigateTo(new ChangeFY());
        /// <summary>
        /// The input mode, voucher type and code are passed unchanged to the numbering page.
        /// </summary>
        void openVoucherNumberingPopup(int inputMode, int vchType, int code)
        {
            navigationService.NavigateTo(new VoucherNumbering(inputMode, vchType, code));
        }
        void openVoucherSeriesConfigPopup()
        {
            navigationService.NavigateTo(new VoucherSeriesConfig());
        }

        /// <summary>
        /// The mode and name are passed to the TDS master page; the name defaults to empty.
        /// </summary>
        void createTdsCategory(int mode, string name = "")
        {
            navigationService.NavigateTo(new frmTDSMast(mode, name));
        }

        #endregion
    }



}
