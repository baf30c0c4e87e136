/*
 * Top-bar menu handlers for maintenance tools and help screens. Most tool handlers first stop when
 * isBusyMagicSyncBlocking reports a block or MainWindowViewModel.Instance.BulkProcessStarted is
 * set. ReindexDatabases, RewriteBooks and CheckIncompleteVouchers also refuse while another user
 * is in the company, then ask the user to confirm after a backup warning. Only after that do they
 * set FavoritesService.CurrentNodeKey and open the form or start the process. The help and company
 * handlers just open views or popups. CreateCompany uses exclusiveOperationInProgress instead of
 * the two guards.
 */
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Reports;
using Controller.DTOs;
using Controller.Helpers;
using Domain;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Windows;

namespace Presentation.ViewModels
{
    public partial class TopBarViewModel : INotifyPropertyChanged, IDisposable
    {
        // --------------------------------------------------------------------------------
        // Tools
        // --------------------------------------------------------------------------------
        #region Tools

        private void UpdateMasterBalances()
        {
            // The sync check runs before the bulk-process check, so a blocking sync stops the call
            // without showing the "Operation In Progress" warning.
            if (isBusyMagicSyncBlocking())
                return;

            if (MainWindowViewModel.Instance.BulkProcessStarted)
            {
                PopupService.Instance.ShowWarning(
                    "Operation In Progress",
                    "Another process is currently in progress. Please wait until it completes.");
                return;
            }

            // Collect only enabled price-update options in order
            var options = new List<(string Label, int Choice, string Name)>();

            // Choice is the process code later passed to showUpdateMasterBalances, so the codes
            // are fixed per option (1, 2, 5, 9). They do not follow the option's position in the
            // list.
            if (CompSettings.BatchByBatch)
                options.Add(("Update Batch Prices", 1, "Batch"));

            if (CompSettings.OrderProcessing)
                options.Add(("Update Order Prices", 2, "Order"));

            if (CompSettings.EnableChallan)
                options.Add(("Update Challan Prices", 5, "Challan"));

            if (CompSettings.EnableMultiParamStock)
                options.Add(("Update Parameter Nett Amount", 9, "Parameter"));

            // With no enabled setting there is nothing to offer, so no popup is shown at all.
            if (options.Count == 0)
                return;

            // The caption joins the enabled names; with BatchByBatch and EnableChallan on, it
            // reads "Update Batch/Challan Prices".
            string winCaption = $"Update {string.Join("/", options.Select(x => x.Name))} Prices";
            int choice = PopupService.Instance.showOptionsGST(0,
                "Select the price updation process to run:",
                options.Select(x => x.Label).ToList(),
                winCaption);

            // The returned choice is a 1-based position in the displayed list; anything outside
            // 1..Count, such as 0, is treated as no selection. With Batch and Challan enabled,
            // choice 2 maps to options[1], so process code 5 is run.
            if (choice < 1 || choice > options.Count)
                return;

            CommonFunctions.showUpdateMasterBalances(options[choice - 1].Choice, 0);
        }

        private void RegenerateDualVch()
        {
            if (isBusyMagicSyncBlocking())
                return;

            if (MainWindowViewModel.Instance.BulkProcessStarted)
            {
                PopupService.Instance.ShowWarning(
                    "Operation In Progress",
                    "Another process is currently in progress. Please wait until it completes.");
                return;
            }

            var result = PopupService.Instance.ShowMessageWithResultSync(
                MessageBoxType.Warning,
                "Please Take Backup Before Regenerate Dual Voucher!",
                "Before starting this operation, we advise you to take the backup of your data.",
                "Proceed", "Cancel");


            // A result of 1 corresponds to the first button, "Proceed"; any other result leaves
            // the screen unchanged.
            if (result == 1)
            {
                NavigationService.Instance.NavigateTo(new Presentation.Views.FrmRegenDualVch());
            }
        }

        private void CheckJunkCharacters()
        {
            if (isBusyMagicSyncBlocking())
                return;

            if (MainWindowViewModel.Instance.BulkProcessStarted)
            {
                PopupService.Instance.ShowWarning(
                    "Operation In Progress",
                    "Another process is currently in progress. Please wait until it completes.");
                return;
            }

            List<string> options = new List<string>() { "Masters", "Vouchers" };

            int choice = PopupService.Instance.showOptionsGST(0, "Check Junk Characters for", options, "Select Option");
            // Zero means no option was picked; 1 is "Masters" and 2 is "Vouchers", following the
            // list order.
            if (choice == 0)
                return;

            // Report 4951 receives the raw choice in Int1, and the caption is picked to match it,
            // so both options share one report ID.
            ReportLauncher.LaunchByRepID(4951, "", repOpt =>
            {
                repOpt.Int1 = choice;
                if (choice == 1)
                    repOpt.Caption = "List of Masters with Junk Characters";
                else
                    repOpt.Caption = "Remove Junk Characters from Vouchers";
            });
        }

        private void ReindexDatabases()
        {
            if (isBusyMagicSyncBlocking())
                return;

            if (MainWindowViewModel.Instance.BulkProcessStarted)
            {
                PopupService.Instance.ShowWarning(
                    "Operation In Progress",
                    "Another process is currently in progress. Please wait until it completes.");
                return;
            }

            string path = GlobalVars.dataPath + BusyObj.compCode;
            bool otherUserInCompany;

            // On the mssql provider the check goes through fi1 with the company's data path; every
            // other provider asks companyService by company code instead.
            if (GlobalVars.provider == Provider.mssql)
                otherUserInCompany = (bool)BusyObj.fi1.UserExistInCompany(path, 0);
            else
                otherUserInCompany = companyService.userExistsInCompany(BusyObj.compCode);

            if (otherUserInCompany)
            {
                PopupService.Instance.ShowError(" Can't Reindex Database !", "Some other user is working in this company. " +
                                                      "Can't proceed for reindexing of databases.");
                return;
            }

            var result = PopupService.Instance.ShowMessageWithResultSync(
                MessageBoxType.Warning,
                "Please Take Backup Before Reindexing Databases !",
                "Before starting this operation, we advise you to take the backup of your data.",
                "Proceed", "Cancel");

            if (result == 1)
            {
                // GetDayMonthYear fills day, month and year from the current financial-year date,
                // but only the year is passed on to FrmRebuild.
                int d = 0, m = 0, y = 0;

                CommonFnc.GetDayMonthYear(ref d, ref m, ref y,
                                          CompSettings.CurFY.ToOADate(),
                                          CompSettings.DateType);
                string logmsg = String.Format("'ReIndexing Databases' started on {0:dd-MM-yyyy} at {1:HH:mm:ss}",
                                                DateTime.Now, DateTime.Now);
                // A failure to write the start log is swallowed so that logging problems never
                // stop the reindex from opening.
                try
                {
                    BusyObj.os.SaveAdminTaskUserLog("M06-01", logmsg, "",
                                                    (int)AdminTaskType.Rebuild, logmsg);
                }
                catch { }

                // The node key is set before navigation so the opened form is tied to this menu
                // entry.
                FavoritesService.CurrentNodeKey = "M10-16-59-L";
                NavigationService.Instance.NavigateTo(new Presentation.Views.FrmRebuild(y, true, createdb =>
                {
                    // The completion log is written only when the rebuild callback reports true; a
                    // false result leaves no completion entry.
                    if (createdb)
                    {
                        string completedLog = String.Format("'ReIndexing Databases' completed on {0:dd-MM-yyyy} at {1:HH:mm:ss}",
                                        DateTime.Now, DateTime.Now);
                        try
                        {
                            // The save is wrapped in DontCreateLog(false) and DontCreateLog(true),
                            // so the flag ends at true afterwards. If the save throws, the second
                            // call is skipped and the exception is swallowed.
                            BusyObj.os.DontCreateLog(false);
                            BusyObj.os.SaveAdminTaskUserLog("M06-01", completedLog, "",
                                                            (int)AdminTaskType.Rebuild, completedLog);
                            BusyObj.os.DontCreateLog(true);
                        }
                        catch { }
                    }
                }));
            }
        }

        private void RewriteBooks()
        {
            if (isBusyMagicSyncBlocking())
                return;

            if (MainWindowViewModel.Instance.BulkProcessStarted)
            {
                PopupService.Instance.ShowWarning(
                    "Operation In Progress",
                    "Another process is currently in progress. Please wait until it completes.");
                return;
            }

            // This path is needed for checking of other user in the company
            string path = GlobalVars.dataPath + BusyObj.compCode;
            bool otherUserInCompany;

            if (GlobalVars.provider == Provider.mssql)
                otherUserInCompany = (bool)BusyObj.fi1.UserExistInCompany(path, 0);
            else
                otherUserInCompany = companyService.userExistsInCompany(BusyObj.compCode);

            if (otherUserInCompany)
            {
                PopupService.Instance.ShowError(" Can't Rewrite Books !", "Some other user is working in this company. " +
                                                      "Can't proceed for rewriting of books.");
                return;
            }

            var result = PopupService.Instance.ShowMessageWithResultSync(
                MessageBoxType.Warning,
                "Please Take Backup Before Rewriting!",
                "Before starting this operation, we advise you to take the backup of your data.",
                "Proceed", "Cancel");

            if (result == 1)
            {
                // As with reindexing, the node key is set before opening FrmRewrite.
                FavoritesService.CurrentNodeKey = "M10-16-80-19-L";
                NavigationService.Instance.NavigateTo(new Presentation.Views.FrmRewrite());
            }
        }

        private void CheckIncompleteVouchers()
        {
            if (isBusyMagicSyncBlocking())
                return;

            if (MainWindowViewModel.Instance.BulkProcessStarted)
            {
                PopupService.Instance.ShowWarning(
                    "Operation In Progress",
                    "Another process is currently in progress. Please wait until it completes.");
                return;
            }

            // Server starts as true, so only the sqlserver provider can reach the "run from
            // server" prompt below.
            bool Server = true;

            if (GlobalVars.provider == Provider.sqlserver)
            {
                Server = (bool)BusyObj.os.WorkingOnServer;
            }

            bool bl = true;
            // Off the server, the user must answer "Yes" to continue; "No" ends the method
            // silently.
            if (!Server)
            {
                bl = PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Warning,
                    "Warning !",
                    "It is recommended to run this process only from the server system. Would you like to continue?",
                    "Yes", "No") == 1;
            }

            if (bl)
            {
                // The other-user check happens inside the confirmed branch, after the server
                // prompt, so the user may see that prompt first and still be refused.
                string path = GlobalVars.dataPath + BusyObj.compCode;
                bool otherUserInCompany;

                if (GlobalVars.provider == Provider.mssql)
                    otherUserInCompany = (bool)BusyObj.fi1.UserExistInCompany(path, 0);
                else
                    otherUserInCompany = companyService.userExistsInCompany(BusyObj.compCode);

                if (otherUserInCompany)
                {
                    PopupService.Instance.ShowError(" Can't check vouchers !", "Some other user is working in this company. " +
                                                          "Can't proceed for Checking of Incomplete Vouchers.");
                    return;
                }

                // Exclusive mode is set before the backup prompt. Cancel resets it below, but on
                // the Proceed path this method does not reset it.
                BusyObj.fi1.SetExclusiveMode(path);

                var result = PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Warning,
                    "Please Take Backup Before Checking Incomplete Vouchers !!",
                    "Before starting this operation, we advise you to take the backup of your data.",
                    "Proceed", "Cancel");

                if (result == 1)
                {
                    FavoritesService.CurrentNodeKey = "M10-16-104-L";
                    // Process code 7 of showUpdateMasterBalances is the same entry point
                    // UpdateMasterBalances uses for its price options.
                    CommonFunctions.showUpdateMasterBalances(7, 0);
                }
                else
                {
                    try
                    {
                        // Reset errors are ignored so cancelling always returns quietly.
                        BusyObj.fi1.ResetExclusiveMode();
                    }
                    catch { }
                }
            }
        }

        #endregion
        // --------------------------------------------------------------------------------
        // Help
        // --------------------------------------------------------------------------------

        private void ShowHelpShortCut()
        {
            PopupService.Instance.Show(new Presentation.Views.FrmHelpShortcut());
        }

        private void ShowAboutGST()
        {
            PopupService.Instance.Show(new Presentation.Views.CreateLicensePage(true));
        }

        /// <summary>
        /// The predicate enables the command only for the menu item whose caption is exactly
        /// "Favourites" (case-sensitive string equality).
        /// </summary>
        private bool CanShowFavAll(TopBarMenuItemViewModel m) => m.Caption == "Favourites";

        private void CreateCompany()
        {
            // Creating a company is refused while any exclusive operation runs; the sync and
            // bulk-process checks used by the tools are not applied here.
            if (exclusiveOperationInProgress())
                return;

            Presentation.Services.NavigationService.Instance.NavigateTo(new Presentation.Views.CreateCompany(2));
        }

        private int ParseRecentCompanyId(string fileName)
        {
            // The whole name must be an integer string; "0012" gives 12, while any other character
            // throws FormatException, which is not caught here.
            return int.Parse(fileName);
        }
    }
}
