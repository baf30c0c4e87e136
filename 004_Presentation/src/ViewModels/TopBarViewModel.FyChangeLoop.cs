/*
 * Switches the application's current financial year and reloads everything tied to it.
 * executeFYChange jumps straight to the target year when balances are not carried. Otherwise it
 * hands off to executeFYChangeLoop, which moves one year per pass: it derives the next year from
 * the loaded company config, switches to it, then calls itself until that year equals the target.
 * Each switch writes the year to the registry, refreshes the company DbContext, reloads config and
 * settings, sets GlobalVars.curFy, reloads the user session if one exists, clears the company
 * repository cache and refreshes the main window.
 */
using Controller;
using Controller.Authorization.AuthServices;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Users.Core;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    public partial class TopBarViewModel : INotifyPropertyChanged, IDisposable
    {
        void executeFYChange(int targetYear, bool carryBals, int carryBalType, bool createNewYear = false)
        {
            // Without carrying balances no intermediate years are visited, so the switch goes
            // directly to targetYear in one step.
            if (!carryBals)
            {
                NavigationService.Instance.ClearAll();
                PopupService.Instance.ShowBusyOverlay("Switching Financial Year...");
                CommonFunctions.SetCurYearToReg(GlobalVars.compName, targetYear);
                BusyObj.dataManager.ChangeFY((short)targetYear);
                companyService.refreshDbContextForFY(targetYear);
                companyService.loadCompanyConfig();
                companyService.loadCompSettings();
                PopupService.Instance.HideBusyOverlay();
                PopupService.Instance.ShowSuccess("Change FY Successful !", "Financial year changed successfully.");
                GlobalVars.curFy = targetYear;
                //LOGIN TO NEW YEAR
                if (UserSession.isInitialized)
                {
                    UserSession.clear();
                    new LoginService().loadUserContext(GlobalVars.currUser);
                }
                // The cache is cleared only after config and user context are reloaded, so later
                // repository reads are made against the new year's context.
                ServiceRegistry.Resolve<ICompanyRepository>().clearAllCache();
                var mainVM = (System.Windows.Application.Current.MainWindow as MainWindow)?.DataContext as MainWindowViewModel;
                mainVM?.RefreshAfterUserSwitch();
                return;
            }
            executeFYChangeLoop(targetYear , carryBalType , createNewYear);
        }
        void executeFYChangeLoop(int targetYear, int carryBalType, bool createNewYear)
        {
            // 1. Initial Checks
            bool ok = true;
            // Sets ok to false when master balances have not been updated, which decides between
            // the ChangeFY page path and the fallback below.
            BusyObj.os.CheckForUpdateMasterBalancesMsg(ref ok);
            
            int tempDay = 0, tempMonth = 0, tempYear = 0;
            // The next year comes from the reloaded CompanyConfig.curFY, not from targetYear, so
            // each pass moves one year on from wherever the previous pass left the config. For
            // example, if the year read from "01-04-2023" is 2023, tempYear becomes 2024, and with
            // targetYear 2026 the passes switch to 2024, 2025 and then 2026.
            CommonFnc.GetDayMonthYear(ref tempDay, ref tempMonth, ref tempYear, 
                    DateTime.ParseExact(CompanyConfig.curFY, "dd-MM-yyyy",
                    System.Globalization.CultureInfo.InvariantCulture).ToOADate(), CompanyConfig.dateType);
            
            tempYear += 1;
            
            if (ok)
            {
                var changeFYPage = new ChangeFY(carryBalType);
                // The switch runs in this callback only after the ChangeFY page returns, and the
                // recursive call inside it opens the page again for the following year.
                NavigationService.Instance.NavigateToAndOnReturn(changeFYPage, () =>
                {
                    // Leaving the page without completing it stops the loop and leaves the current
                    // year unchanged.
                    if (!changeFYPage.Done)
                        return;

                    CommonFunctions.SetCurYearToReg(GlobalVars.compName, tempYear);

                    companyService.refreshDbContextForFY(tempYear);
                    companyService.loadCompanyConfig();
                    companyService.loadCompSettings();

                    GlobalVars.curFy = tempYear;
                    
                    //LOGIN TO NEW YEAR
                    if (UserSession.isInitialized)
                    {
                        UserSession.clear();
                        new LoginService().loadUserContext(GlobalVars.currUser);
                    }
                    
                    ServiceRegistry.Resolve<ICompanyRepository>().clearAllCache();
                    var mainVM = (System.Windows.Application.Current.MainWindow as MainWindow)?.DataContext as MainWindowViewModel;
                    mainVM?.RefreshAfterUserSwitch();
                    
                    // StartYear (tempYear) < EndYear (targetYear)
                    
                    if (tempYear == targetYear)
                        return;
                    // The loop stops only when tempYear equals targetYear exactly; otherwise
                    // another pass starts from the newly loaded config.
                    executeFYChangeLoop(targetYear, carryBalType, createNewYear);
                });
                return;
            }
            // Creating a new year is refused outright when master balances are not updated,
            // instead of offering to continue without carrying.
            if (createNewYear)
            {
                PopupService.Instance.ShowError("Can't Change Financial Year !", "Please Run 'Update Master Balances' first.");
                return;
            }
            // Answering no leaves the year unchanged and ends the loop.
            if (PopupService.Instance.AskYesNo("Can't Carry Balances as you have not Run 'Update Master Balances'. Do You wish To Continue ?", "Can't Carry Balances !"))
            {
                // The logout and login log entries bracket the data manager's year change.
                BusyObj.os.SaveAdminTaskUserLog("", "", "", 1, "Logged out from Financial Year");
                CommonFunctions.SetCurYearToReg(GlobalVars.compName, tempYear);
                BusyObj.dataManager.ChangeFY((short)tempYear);
                BusyObj.os.SaveAdminTaskUserLog("", "", "", 1, "Logged in to Financial Year");
                companyService.refreshDbContextForFY(tempYear);
                companyService.loadCompanyConfig();
                companyService.loadCompSettings();
                PopupService.Instance.ShowSuccess("Change FY Successful !", "Financial year changed successfully.");
                
                GlobalVars.curFy = tempYear;
                
                //LOGIN TO NEW YEAR
                if (UserSession.isInitialized)
                {
                    UserSession.clear();
                    new LoginService().loadUserContext(GlobalVars.currUser);
                }
                
                ServiceRegistry.Resolve<ICompanyRepository>().clearAllCache();
                var mainVM = (System.Windows.Application.Current.MainWindow as MainWindow)?.DataContext as MainWindowViewModel;
                mainVM?.RefreshAfterUserSwitch();

                BusyObj.os.DontCreateLog(false);
                BusyObj.os.SaveAdminTaskUserLog("M02-06", " To - " + tempYear.ToString(), "");
                
                // Looping Condition for fallback path
                if (tempYear == targetYear)
                    return;
                // Each fallback pass repeats the master balance check, so the question may be
                // asked again for every remaining year.
                executeFYChangeLoop(targetYear, carryBalType, createNewYear);
            }
        }
    }
}
