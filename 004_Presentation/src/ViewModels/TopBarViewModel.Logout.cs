using Controller.Authorization.AuthServices;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.DTOs;
using Presentation;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    public partial class TopBarViewModel : INotifyPropertyChanged, IDisposable
    {
        void checkIfCarryBalancePending()
        {
            //check if there are any finyr balance entry pending
            //trigger carry balance
            try
            {
                if (!string.IsNullOrEmpty(GlobalVars.compCode))
                {
                    var AccessRep = BusyObj.dataManager.GetAllFinYears(GlobalVars.compCode);
                    // Runs only when the company has more than one financial year and the year at
                    // index 1 of the list is not the current one; with one year or none there is
                    // nothing to carry forward.
                    if (AccessRep != null && AccessRep.Count > 1 && ((int)AccessRep.Item(1) != CompSettings.CurFY.Year))
                    {
                        object balanceProcess;
                        // Slot 0 is left at 0 and slot 4 is passed by reference, so the COM call
                        // can write a value back into args[4]; the flags in slots 1 to 3 go to
                        // ReadBals in this order.
                        object[] args = new object[5] { 0, false, false, true, 0};
                        ParameterModifier myModifier = new ParameterModifier(5);
                        myModifier[4] = true;
                        System.Reflection.ParameterModifier[] byRefModifier ={ myModifier };
                        // This is late-bound, so a missing or unregistered ProgID throws here and
                        // the outer catch swallows it, leaving balances uncarried without any
                        // message.
                        balanceProcess = BusyObj.createObject("BM2L.CFinYr");
                        try
                        {
                            balanceProcess.GetType().InvokeMember("ReadBals", System.Reflection.BindingFlags.InvokeMethod, null, balanceProcess, args, byRefModifier, null, null);
                        }
                        finally
                        {
                            // Released in finally so that the COM reference is dropped even when
                            // ReadBals throws.
                            BusyObj.releaseCom(ref balanceProcess);
                        }
                    }
                }
            }
            catch
            {

            }
            
        }
        /// <summary>
        /// Unhooks the static FavoritesService events; without this the static events keep this
        /// view model alive after the top bar goes away.
        /// </summary>
        public void Dispose()
        {
            FavoritesService.FavoriteAdded   -= OnFavoriteAdded;
            FavoritesService.FavoriteRemoved -= OnFavoriteRemoved;
            FavoritesService.FavoriteRenamed -= OnFavoriteRenamed;
        }
        private void switchUser()
        {
            if (isBusyMagicSyncBlocking()) return;
            if (exclusiveOperationInProgress()) return;
            UserService userService = new UserService();
            if (!userService.isAuthEnabledInCompany())
            {
                PopupService.Instance.ShowWarning("User Error", "Kindly enable authentication in your company in order to switch user");
                return;
            }
            else if(userService.getUserList(true, false).Count < 2)
            {
                PopupService.Instance.ShowWarning("User Error", "You do not have another user to switch to");
                return;
            }
            else NavigationService.Instance.NavigateTo(new frmLockBusy(true));
        }
        /// <summary>
        /// Closes the company and logs its user out; false when a running operation refuses or the user keeps the
        /// company for its vouchers on hold. On a refused licence (licenceRefused) that question is not asked: the
        /// company is closed and the held vouchers stay held.
        /// </summary>
        public bool logOut(bool licenceRefused = false)
        {
            // A second log-out request made during RunAtExit returns false here instead of
            // starting the shutdown again.
            if (_logOutInProgress) return false;
            if (exclusiveOperationInProgress()) return false;

            // An OCR scan is tied to the shared local data tables and an in-flight
            // HTTP request — leaving the report mid-scan throws away the backend's
            // completed parse (the user loses the scan it already spent). Refuse
            // while a scan is running; if batches are merely *queued* (another
            // report's, or this one's next batch), confirm that discarding them is
            // on purpose.
            if (OcrBatchScanService.scanInProgress()) return false;
            if (!OcrBatchScanService.confirmLeaveWithScan()) return false;

            //Check if there are any Vouchers in hold for Closing company
            if (!LicenceLock.heldVouchersLetClose(licenceRefused)) return false;

            //Stop sending keep-alive AppStatus pings — closeCompany below clears the
            //company string, and one more tick would refire BOOpenCoWatcher.
            try
            {
                CompanyKeepAliveService.Stop();
            }
            catch
            {

            }

            // The OCR service is static and keeps working after the OCR screen
            // closes, so without this closeCompany() pulls the company list/paths
            // out from under any in-flight scan. Stop now so ProcessPendingAsync
            // and its StabilityTimer tick bail early on their `disposed` checks.
            try
            {
                OcrBatchScanService.Stop();
            }
            catch
            {

            }
            // The flag covers only the exit sync. It is cleared in finally, so a failing sync
            // cannot block later log-out attempts; an exception from RunAtExit still skips closing
            // the company.
            _logOutInProgress = true;
            try
            {
                BoAutoDataSyncService.RunAtExit();
            }
            finally
            {
                _logOutInProgress = false;
            }
            // The company is closed before the globals are cleared, because closeCompany may still
            // read the current company fields.
            companyService?.closeCompany();
            GlobalVars.compName = string.Empty;
            GlobalVars.currUser = string.Empty;
            ServiceRegistry.Register<BusyUserProfileDTO>(null);
            GlobalVars.compCode = string.Empty;
            // userLoggedOut and userLoggedIn are set together, and MainWindowViewModel.logout runs
            // only after the session state has been reset.
            GlobalVars.userLoggedOut = true;
            GlobalVars.companyInfoList = new System.Collections.Generic.List<Controller.DTOs.CompanyInfoDTO>();
            GlobalVars.userLoggedIn = false;
            MainWindowViewModel.Instance?.logout();
            MemoryCleanup.ReclaimMemory();
            return true;
        }

        private void finalizeBatchOrderPricesItem()
        {
            // The lookups match the exact caption and menu text. If either text is renamed, the
            // entry is no longer found and is left unchanged.
            var housekeeping = LeftMenu?.FirstOrDefault(m => m.Caption == "Housekeeping");
            var orderInventoryMenu = housekeeping?.SubMenuItems?.FirstOrDefault(p => p.Text == "Update Batch/Order/Challan/Parameter Prices");

            if (orderInventoryMenu == null)
                return;

            bool batchWisestatus = CompSettings.BatchByBatch;
            bool orderWiseStatus = CompSettings.OrderProcessing;
            bool enableChallan = CompSettings.EnableChallan;
            bool paramWiseStatus = CompSettings.EnableMultiParamStock;

            // When none of the four features is on, the entry is removed. Because of that, a later
            // call cannot find it, and turning a feature on again does not bring it back.
            if (!batchWisestatus && !orderWiseStatus && !enableChallan && !paramWiseStatus)
            {
                housekeeping.SubMenuItems.Remove(orderInventoryMenu);
                return;
            }

            List<string> activeItems = new List<string>();
            if (batchWisestatus) activeItems.Add("Batch");
            if (orderWiseStatus) activeItems.Add("Order");
            if (enableChallan) activeItems.Add("Challan");
            if (paramWiseStatus) activeItems.Add("Parameter");

            // For example, with Batch and Challan on, the text reads "Update Batch/Challan
            // Prices". The order of the parts is fixed by the checks above.
            orderInventoryMenu.Text = $"Update {string.Join("/", activeItems)} Prices";
        }

        /// <summary>
        /// Shows a single warning that explains why the action is blocked and returns true. Callers
        /// should stop without showing a message of their own.
        /// </summary>
        public static bool exclusiveOperationInProgress()
        {
            if (GlobalVars.exclusiveOperationInProgress)
            {
                // An OCR scan takes precedence over the other captions.
                if (OcrBatchScanService.inlineScanRunning)
                    PopupService.Instance.ShowWarning("AI Scan in Progress", "A document is still being scanned. Please wait for it to finish — leaving now would discard the scan and use up a scan from your quota.");
                else if (NavigationService.Instance.CurrentContent is frmAccess2Sql)
                    PopupService.Instance.ShowWarning("Data Conversion in Progress", "Please wait while data is being Converted.");
                else
                    PopupService.Instance.ShowWarning("Operation in Progress", "Please wait for the ongoing operation to complete.");

                return true;
            }

            return false;
        }

    }
}
