/*
 * Switches the company to another financial year or creates a new one, for an administrator, after
 * confirming the choice through popups. The method first checks that the current year start,
 * parsed from CompanyConfig, is accepted by the calendar check, and suppresses logging while it
 * works. A later year than the current one leads either to new-year creation or to a carry-forward
 * choice, and both run through executeFYChange under exclusive mode once no other user is in the
 * company. An earlier or equal year, or a later one without carrying balances, only swaps the data
 * source, reloads configuration and the user session, and refreshes the main window. Any exception
 * is reported in a popup and logging is turned back on.
 */
using Controller.Authorization.AuthServices;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain;
using Domain.Users.Core;
using Presentation.Helpers;
using Presentation.Models;
using Presentation.Services;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;

namespace Presentation.ViewModels
{
    public partial class TopBarViewModel : INotifyPropertyChanged, IDisposable
    {
        private void adminChangeFY(int newYear, bool isCreateNewYear = false)
        {
            // No work is done while another exclusive operation reports itself in progress.
            if (exclusiveOperationInProgress()) return;

            try
            {
                // msg is filled by the calendar check or by the rights checks below and, if set
                // when nothing proceeds, is shown as the error text.
                string msg = "";
                // forNewYear decides whether anything is carried out, and checkUpdate picks the
                // exclusive executeFYChange path over the plain switch.
                bool forNewYear = false;
                bool checkUpdate = false;
                bool isAdmin = true;       // Track if user has admin privileges
                // cancel holds the carry-balances answer, and getMastersOrJvfs the carry option
                // that is passed to executeFYChange.
                int cancel = 0;
                int getMastersOrJvfs = 0;
                // The current year start is stored as "dd-MM-yyyy" and turned into an OLE
                // Automation day count, for example "01-04-2023" gives 45017; text in any other
                // form throws and ends in the catch block below.
                double minDate = DateTime.ParseExact(CompanyConfig.curFY, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToOADate();
                int calType = CompanyConfig.dateType;
                if ((bool)BusyObj.cl.CheckNepaliDateAsBegFY(minDate, calType, ref msg))
                {
                    // Logging stays off from here on and is turned back on by each exit of this
                    // branch, including the catch block.
                    BusyObj.os.DontCreateLog(true);
                    // A year of 0 means nothing was chosen, so logging is restored before
                    // returning.
                    if (newYear == 0)
                    {
                        BusyObj.os.DontCreateLog(false);
                        return;
                    }

                    forNewYear = true;
                    int newYearSt = 0, newMonthSt = 0, curYear = 0;
                    // Only the month and current year taken from the current start date are used
                    // below.
                    CommonFnc.GetDayMonthYear(ref newYearSt, ref newMonthSt, ref curYear, minDate, calType);
                    DateTime startDateYr = DateTime.MinValue;
                    DateTime endDateYr = DateTime.MinValue;
                    // The start date of the requested year, built from the current start month, is
                    // formatted into dt for the prompts.
                    BusyObj.cl.GetStartDateEndDateFromYearMonth((short)newYear, (short)newMonthSt, ref startDateYr, ref endDateYr, (short)calType);
                    string dt = BusyObj.cl.FormatDate(BusyObj.cl.Convert2Date((short)startDateYr.Day, (short)startDateYr.Month, (short)startDateYr.Year, (short)0), true);

                    if (forNewYear)
                    {
                        // Only a later year can create a year or carry balances; an earlier or
                        // equal year is just a confirmed switch.
                        if (newYear > curYear)
                        {
                            if (isCreateNewYear)
                            {
                                // Creating a year needs approval rights first, and then one of the
                                // three user-context flags below.
                                if ((bool)BusyObj.os.CanUserChangeFYForApproval() == false)
                                {
                                    forNewYear = false;
                                    msg = "Can't change Financial Year as you don't have rights for Master/Voucher Approval !";
                                }
                                else
                                {
                                    // Any one flag is enough; a null context or profile counts as
                                    // false.
                                    bool forNewYearAllow = UserSession.userContext?.profile?.isSuperUser == true ||
                                                           UserSession.userContext?.general?.allowFYCreation == true
                                                           || UserSession.userContext?.profile?.noUserExists == true;
                                    if (forNewYearAllow == false)
                                    {
                                        msg = "You don't have rights to create New Financial Year.";
                                        forNewYear = false;
                                        // isAdmin false picks the "Can't Create" title for the
                                        // error popup.
                                        isAdmin = false;
                                    }
                                    else
                                    {
                                        forNewYear = PopupService.Instance.AskOkCancel(
                                            $"You are going to create a new F.Y. starting from {dt}.",
                                            "Create New F.Y. !");
                                        checkUpdate = true;
                                    }
                                }
                            }
                            else
                            {
                                // Without approval rights, cancel is fixed at 2, so the carry
                                // options are skipped and the user can only switch without
                                // carrying.
                                if ((bool)BusyObj.os.CanUserChangeFYForApproval() == false)
                                {
                                    cancel = 2;
                                    forNewYear = PopupService.Instance.AskYesNo(
                                        "Can't carry forward the balances as you don't have rights for Master/Voucher Approval. Do you want to continue ?",
                                        "Can't Carry Balances !");
                                }
                                else
                                {
                                    cancel = PopupService.Instance.AskYesNoCancel(
                                        $"You are going to change to F.Y. starting from {dt}. Do you want to carry forward the balances ? ",
                                        "Carry Balances ?");
                                    // An answer of 3 abandons the change; any other answer goes
                                    // on.
                                    if (cancel == 3)
                                    {
                                        forNewYear = false;
                                    }
                                    else
                                    {
                                        forNewYear = true;
                                    }

                                }

                                // Only an answer of 1 asks which masters to carry, and only then
                                // is the exclusive path used; any other value does a plain switch.
                                if (cancel == 1)
                                {
                                    getMastersOrJvfs = PopupService.Instance.GetOption2(
                                        message: "Balances to be carried for",
                                        option1: "All Masters",
                                        option2: "New & Changed Masters",
                                        title: "Carry Balances !",
                                        defaultToSecondary: false);
                                    // A result of 0 from the option popup abandons the change.
                                    if (getMastersOrJvfs == 0)
                                    {
                                        forNewYear = false;
                                    }

                                    checkUpdate = true;
                                }
                                else
                                {
                                    checkUpdate = false;
                                }
                            }
                        }
                        else
                        {
                            forNewYear = PopupService.Instance.AskYesNo(
                                $"Do you want to switch to F.Y. starting from {dt}.",
                                "Change F.Y. ?");
                            checkUpdate = false;
                        }
                    }

                    if (forNewYear)
                    {
                        if (checkUpdate)
                        {
                            // The company path is the data path with the company code appended,
                            // and it is what exclusive mode and the file-based user check work on.
                            string acPath = GlobalVars.dataPath + GlobalVars.compCode;
                            bool exists;

                            // Check if user exists in target company
                            if (GlobalVars.provider == 1)
                            {
                                // Provider 1 checks users through the file layer and other
                                // providers ask the company service; if any user is found the
                                // change is refused.
                                exists = BusyObj.fi1.UserExistInCompany(acPath, 0);
                                if (exists)
                                {
                                    exists = BusyObj.fi1.UserExistInCompany(acPath, 0);
                                }
                            }
                            else
                            {
                                exists = companyService.userExistsInCompany(GlobalVars.compCode);
                            }

                            if (exists)
                            {
                                // User exists in target company, cannot change FY
                                PopupService.Instance.ShowError(
                                    " Can't Change F.Y. !",
                                    "Some other user is working in this company. Can't proceed for changing of F.Y.");
                            }
                            else
                            {
                                // Set exclusive mode through the controller
                                BusyObj.fi1.SetExclusiveMode(acPath);

                                try
                                {
                                    if (isCreateNewYear)
                                    {
                                        if (GlobalVars.provider == 1)
                                        {
                                            executeFYChange(newYear, checkUpdate, getMastersOrJvfs, true);
                                        }
                                        else
                                        {
                                            // For providers other than 1, only the SQL login "SA",
                                            // compared without case, may create a year; missing
                                            // credentials compare as "" and are refused.
                                            string sqlUserName = Controller.Helpers.FileReader.getSqlCredentials()?.sqlUserName;
                                            if (string.Equals(sqlUserName ?? "", "SA", StringComparison.OrdinalIgnoreCase) == true)
                                            {
                                                executeFYChange(newYear, checkUpdate, getMastersOrJvfs, true);
                                            }
                                            else
                                            {
                                                PopupService.Instance.ShowError(
                                                    "Can't Create New FY !",
                                                    "Client User is not allowed to create new Financial Year.");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Process FY change for existing year
                                        executeFYChange(newYear, checkUpdate, getMastersOrJvfs);
                                    }
                                }
                                finally
                                {
                                    // Always reset exclusive mode
                                    BusyObj.fi1.ResetExclusiveMode();
                                }
                            }
                        }
                        else
                        {
                            // Processing normal FY change process

                            // Clear navigation history, so user doesn't navigate back to previous FY data
                            NavigationService.Instance.ClearAll();

                            // Show message to user to prevent impression that system has hanged
                            PopupService.Instance.ShowBusyOverlay($"Switching to F.Y. {dt}...", "");

                            // The logout entry is written before the year is switched and the
                            // login entry after it, so each entry belongs to its own year.
                            BusyObj.os.SaveAdminTaskUserLog("", "", "",
                                1, "Logged out from Financial Year");

                            // The registry value and the data manager are both moved to newYear
                            // before the DB context and configuration are reloaded, so the reloads
                            // follow the new year.
                            CommonFunctions.SetCurYearToReg(GlobalVars.compName, newYear);
                            BusyObj.dataManager.ChangeFY((short)newYear);

                            // Check if CarryBalance is pending for selected FY
                            if (GlobalVars.DEBUG_MODE == true)
                            {
                                checkIfCarryBalancePending();
                            }

                            BusyObj.os.SaveAdminTaskUserLog("", "", "",
                                1, "Logged in to Financial Year");

                            companyService.refreshDbContextForFY(newYear);

                            companyService.loadCompanyConfig(false);
                            companyService.loadCompSettings(false);
                            // The overlay shown before the switch is hidden before the success
                            // popup.
                            PopupService.Instance.HideBusyOverlay();
                            PopupService.Instance.ShowSuccess("Change FY Successful !", "Financial year changed successfully.");

                            // Reload user context since user access settings might be different for new year
                            GlobalVars.curFy = newYear;
                            // GlobalVars.curFy is updated before the user context is rebuilt, and
                            // the rebuild happens only when a session already exists, since access
                            // settings can differ per year.
                            if (UserSession.isInitialized)
                            {
                                UserSession.clear();
                                var loginService = new LoginService();
                                loginService.loadUserContext(GlobalVars.currUser, true);
                            }
                            var companyRepository = ServiceRegistry.Resolve<ICompanyRepository>();
                            // Cached company data from the previous year is dropped.
                            companyRepository.clearAllCache();

                            // Refresh UI elements after user switch so page title & help link get updated
                            MainWindow currwindow = Application.Current.MainWindow as MainWindow;
                            (currwindow?.DataContext as MainWindowViewModel)?.RefreshAfterUserSwitch();

                            BusyObj.os.DontCreateLog(false);
                            // Logging is turned back on first so that this change entry is
                            // recorded.
                            BusyObj.os.SaveAdminTaskUserLog($"M02-06", $" To - {newYear}", "");
                        }
                    }
                    else if (string.IsNullOrEmpty(msg) == false)
                    {
                        // isAdmin is false only when the create-year rights check failed, so every
                        // other refusal uses the change title.
                        if (isAdmin == false)
                        {
                            PopupService.Instance.ShowError("Can't Create Financial Year !", msg);
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Can't Change Financial Year !", msg);
                        }
                    }
                }
                else
                {
                    // This branch never turned logging off, so it returns without resetting it.
                    if (string.IsNullOrEmpty(msg))
                    {
                        PopupService.Instance.ShowError("Can't Change Financial Year !", "Unable to Change Financial Year !");
                    }
                    else
                    {
                        PopupService.Instance.ShowError("Can't Change Financial Year !", msg);
                    }
                    return;
                }

                // This runs after the confirmed, declined and refused paths alike; for the plain
                // switch it repeats the reset already done there.
                BusyObj.os.DontCreateLog(false);
            }
            catch (Exception ex)
            {
                // Hide busy overlay
                PopupService.Instance.HideBusyOverlay();

                // Show error message
                PopupService.Instance.ShowError("Error", $"Error changing financial year: {ex.Message}");

                // The reset has its own try so that a failure there cannot escape the handler; the
                // original error has already been shown and the method returns normally.
                try
                {
                    BusyObj.os.DontCreateLog(false);
                }
                catch { }
            }
        }
    }
}
