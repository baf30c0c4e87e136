/*
 * These handlers open utility, configuration, import and print-setting screens from the main
 * window's menu, mostly by building a page and passing it to navigationService.NavigateTo. Some
 * checks run before navigating. Maintenance tasks stop if another user is working in the company.
 * Import tasks need the current financial year to be the beginning year and need create or modify
 * rights on the stock item master. The e-way bill and e-invoice handlers select the sidebar entry,
 * pass the flow to GSTFunc with popup callbacks, and start again when the user comes back from the
 * selection page.
 */
namespace Presentation.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO.Compression;
    using System.IO.Pipes;
    using System.Linq;
    using System.Management;
    using System.Net.Http;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using Controller;
    using Controller.BusyObjects;
    using Controller.Constants;
    using Controller.Enum;
    using Controller.Helpers;
    using Controller.Services;
    using Domain.Users.Policies;
    using Microsoft.VisualBasic;
    using Presentation.Authorization;
    using Presentation.Helpers;
    using Presentation.Services;
    using Presentation.Views;
    using Application = System.Windows.Application;

    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// All handlers down to OpenBillByBill open the same ConfigSettingsPopup page. The
        /// ConfigSettingsFormType passed in decides which settings section it shows.
        /// </summary>
        private void OpenChallanProcessing()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.SalePurchaseChallan));
        }

        private void OpenMRPWiseDetails()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.MrpWiseDetails));
        }

        private void OpenAlternateUnitsOfItems()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.AlternateUnitOfItems));
        }

        private void OpenMultipleAccountAliases()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.MultipleAccountAliases));
        }

        private void OpenMultipleItemAliases()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.MultipleItemAliases));
        }

        private void OpenCostCentres()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.CostCentres));
        }

        private void OpenMultipleGodownInventory()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.MultipleGodownInventory));
        }

        private void OpenFreeQuantInVoucher()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.FreeQuantityInVoucher));
        }

        private void OpenCalcItemSalePrice()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.CalculateItemSalePrice));
        }

        private void OpenUpdItemSalePrice()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.UpdateItemPriceFromVoucher));
        }

        private void OpenAccountingInPureInvVouchers()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.AccountingInPureInvVouchers));
        }

        private void OpenBillByBill()
        {
            this.navigationService.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.BillReferenceGroup));
        }

        private void openfrmUploadUserImage()
        {
            this.navigationService.NavigateTo(new frmUploadUserImage());
        }

        private void openfrmBCPrintfromVch()
        {
            this.navigationService.NavigateTo(new frmBCPrintfromVch());
        }

        private void openfrmBCPrintfromStockStatus()
        {
            this.navigationService.NavigateTo(new BCPrintFromStockStatus());
        }

        private void openfrmAskEmail()
        {
            this.navigationService.NavigateTo(new frmAskEmail());
        }

        private void openfrmBulkUploadBusyDocs()
        {
            this.navigationService.NavigateTo(new frmBulkUploadBusyDocs());
        }

        private void OpenfrmZALSAZOSetConfigFile()
        {
            this.navigationService.NavigateTo(new frmZALSAZOSetConfigFile());
        }

        private void openEmailConfig()
        {
            this.navigationService.NavigateTo(new Config_Email());
        }

        /// <summary>
        /// This handler calls openManageRDPUserPage instead of building a page here, so any logic
        /// that method has applies to this menu entry as well.
        /// </summary>
        private void openRDPUsers()
        {
            this.openManageRDPUserPage();
        }

        private void openItemAlias()
        {
            this.navigationService.NavigateTo(new FrmItemAddAlias());
        }

        private void openGSTAutomationUtilities()
        {
            this.navigationService.NavigateTo(new FrmGSTAutomationUtilities());
        }

        private void openUpdateCriticalLevel()
        {
            this.navigationService.NavigateTo(new FrmUpdateCriticalLevel());
        }

        private void openBCMain()
        {
            this.navigationService.NavigateTo(new FrmBCMain());
        }

        private void openZALSAZOMain()
        {
            this.navigationService.NavigateTo(new FrmZALSAZOMain());
        }

        /// <summary>
        /// Returns true after showing an error popup with the caller's own title and message when
        /// another user has the company open. Otherwise it returns false, so callers return early
        /// on true. Provider 1 asks the dynamic BusyObj.fi1 object, passing the company data path
        /// and 0. Any other provider asks CompanyService by company code.
        /// </summary>
        private bool anotherUserWorkingInCompany(string title, string message)
        {
            // No separator is inserted here, so the path is dataPath followed directly by
            // compCode.
            var path = GlobalVars.dataPath + BusyObj.compCode;
            // The dynamic call's result is cast to bool at run time, so the provider-1 object has
            // to return a boolean for this cast to succeed.
            var anyOtherUserDirectAccess = GlobalVars.provider == 1
                ? (bool)((dynamic)BusyObj.fi1).UserExistInCompany(path, 0)
                : new CompanyService().userExistsInCompany(BusyObj.compCode);

            if (anyOtherUserDirectAccess)
            {
                PopupService.Instance.ShowError(title, message);
                return true;
            }

            return false;
        }

        private void openRebuild()
        {
            // Reindexing is refused while any other user is in the company. If no one else is in
            // it, FrmRebuild opens for the current financial year with true and null as its other
            // arguments.
            if (this.anotherUserWorkingInCompany(" Can't Reindex Database !", "Some other user is working in this company. Can't proceed for reindexing of databases."))
                return;

            this.navigationService.NavigateTo(new FrmRebuild(GlobalVars.curFy, true, null));
        }

        private void openCheckIncompleteVouchers()
        {
            // Uses the same other-user check as reindexing. Instead of navigating to a page, it
            // hands over to CommonFunctions.showUpdateMasterBalances with a mode number.
            if (this.anotherUserWorkingInCompany(" Can't check vouchers !", "Some other user is working in this company. Can't proceed for Checking of Incomplete Vouchers."))
                return;
            CommonFunctions.showUpdateMasterBalances(7 /* 7 = Check Incomplete Vouchers (FrmUpdateMasterBalancesViewModel) */);
        }

        private void openRegenDualVch()
        {
            this.navigationService.NavigateTo(new FrmRegenDualVch());
        }

        private void openFrmItemDesc()
        {
            this.navigationService.NavigateTo(new frmItemDesc());
        }

        private void openFrmHSNDet()
        {
            this.navigationService.NavigateTo(new frmHSNDet());
        }

        /// <summary>
        /// The screen posts the TDS on purchases of goods of the month so far (within the open year), which
        /// TdsVchService works out from the vouchers.
        /// </summary>
        private void openFrmGenTCSVouchers()
        {
            // The end date is today, clamped into the open year. If today is after the
            // financial-year end date, the year end is used. If today is before CurFY, CurFY is
            // used. For example, on the 20th of a month inside the year, to is today.
            DateTime to = DateTime.Today > CommonFnc.getFinancialYearEndDate() ? CommonFnc.getFinancialYearEndDate()
                        : DateTime.Today < CompSettings.CurFY ? CompSettings.CurFY : DateTime.Today;
            // From is the first day of to's month, but never earlier than CurFY. On the 20th of a
            // month inside the year, from is that month's 1st. If the year starts partway through
            // to's month, from is the year start.
            DateTime from = new DateTime(to.Year, to.Month, 1) < CompSettings.CurFY ? CompSettings.CurFY : new DateTime(to.Year, to.Month, 1);
            var repOpt = new Controller.DTOs.RepOptionsDTO { AnyStartDate = from, AnyEndDate = to };
            // The rows are worked out by TdsVchService for the same from and to range before the
            // form appears. ShowForPosting is a static call on the form, not a navigation through
            // navigationService.
            frmGenTCSVouchers.ShowForPosting(repOpt, new TdsVchService().getTDSOnPurchaseRows(from, to), "");
        }

        private void openFrmOrgSalePurcDet()
        {
            this.navigationService.NavigateTo(new frmOrgSalePurcDet());
        }

        private void openFrmIntCalSlab()
        {
            this.navigationService.NavigateTo(new frmIntCalSlabs());
        }

        private void openFrmMaxItemsInGrid()
        {
            this.navigationService.NavigateTo(new frmMaxItemsInGrid());
        }

        private void openFrmMasterRepNotes()
        {
            this.navigationService.NavigateTo(new frmMasterRepNotes());
        }

        private void openFrmZALSAZOInputPrintOpt()
        {
            this.navigationService.NavigateTo(new frmZALSAZOInputPrintOpt());
        }

        private void openFrmItemSNType()
        {
            this.navigationService.NavigateTo(new frmItemSNType());
        }

        private void openFrmLockBusy()
        {
            this.navigationService.NavigateTo(new frmLockBusy());
        }

        private void openFrmUserLoginSchedule()
        {
            this.navigationService.NavigateTo(new FrmUserLoginSchedule());
        }

        private void OpenItemMRP()
        {
            this.navigationService.NavigateTo(new frmItemMRP());
        }

        private void OpenItemTaxRate()
        {
            this.navigationService.NavigateTo(new frmItemTaxRate());
        }

        /// <summary>
        /// These handlers, down to the item group summary ones, all open frmItemSNPrintDet. The
        /// PrintConfigMode picks the detail kind and whether Documents or Reports is configured.
        /// Cost centre and sub-ledger details have only a Documents entry here.
        /// </summary>
        private void OpenItemSNPrintDetDocuments()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.ItemSrNoDocuments));
        }

        private void OpenItemSNPrintDetReports()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.ItemSrNoReports));
        }

        private void OpenBillRefPrintDetDocuments()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.BillReferenceDocuments));
        }

        private void OpenBillRefPrintDetReports()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.BillReferenceReports));
        }

        private void OpenBatchDetailsPrintDetDocuments()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.BatchDetailsDocuments));
        }

        private void OpenBatchDetailsPrintDetReports()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.BatchDetailsReports));
        }

        private void OpenQuotationDetailsPrintDetDocuments()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.QuotationDetailsDocuments));
        }

        private void OpenQuotationDetailsPrintDetReports()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.QuotationDetailsReports));
        }

        private void OpenOrderDetailsPrintDetDocuments()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.OrderDetailsDocuments));
        }

        private void OpenOrderDetailsPrintDetReports()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.OrderDetailsReports));
        }

        private void OpenChallanDetailsPrintDetDocuments()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.ChallanDetailsDocuments));
        }

        private void OpenChallanDetailsPrintDetReports()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.ChallanDetailsReports));
        }

        private void OpenParamStockDetailsPrintDetDocuments()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.ParamStockDetailsDocuments));
        }

        private void OpenParamStockDetailsPrintDetReports()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.ParamStockDetailsReports));
        }

        private void OpenCostCentreDetailsPrintDetDocuments()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.CostCentreDetailsDocuments));
        }

        private void OpenSubLedgerDetailsPrintDetDocuments()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.SubLedgerDetailsDocuments));
        }

        private void OpenJobWorkDetailsPrintDetDocuments()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.JobWorkDetailsDocuments));
        }

        private void OpenJobWorkDetailsPrintDetReports()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.JobWorkDetailsReports));
        }

        private void OpenItemGroupSummaryDetailsPrintDetDocuments()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.ItemGroupSummaryDetailsDocuments));
        }

        private void OpenItemGroupSummaryDetailsPrintDetReports()
        {
            this.navigationService.NavigateTo(new frmItemSNPrintDet(PrintConfigMode.ItemGroupSummaryDetailsReports));
        }

        private void OpenGSTINAddDet()
        {
            this.navigationService.NavigateTo(new frmGSTINDet());
        }
        /// <summary>
        /// Unlike OpenGSTINAddDet just above, this handler opens the voucher selection page, with
        /// no arguments.
        /// </summary>
        private void openSelectVch()
        {
            this.navigationService.NavigateTo(new FrmSelectVch());
        }

        private void OpenImportData()
        {
            this.navigationService.NavigateTo(new frmImportData());
        }

        private void OpenItemCriticalLevels()
        {
            // The static flag is set before the page is constructed, so each opening gets the mode
            // chosen here. This handler sets false, and OpenItemCriticalLevelsMC sets true.
            // Because the flag is shared, leaving this assignment out would reuse whatever mode
            // the last opening set.
            frmItemCriticalLevels.SharedIsMCMode = false;
            this.navigationService.NavigateTo(new frmItemCriticalLevels());
        }

        private void openGenerateAutoItemSerialNumbers()
        {
            this.navigationService.NavigateTo(new ItemSNAutoGen());
        }

        private void openConfigUserBackDate()
        {
            // Opened from the menu the page starts as for a new user profile: no saved entries, and the
            // voucher types the default menu rights allow (FrmUserProfileViewModel does the same).
            var userService = new Controller.Authorization.AuthServices.UserService();
            // The default rights JSON is parsed with argument 1. Only voucher records marked
            // allowed are kept, and Distinct leaves each voucher type once, even if several
            // permission entries name it.
            var voucherTypes = userService.convertJsonToUserMenuPermissionList(userService.loadDefaultUserMenuRights(), 1)
                .Where(m => m.recordType == Domain.Enums.EntityType.Voucher && m.isAllowed)
                .Select(m => m.entityType).Distinct().ToList();
            // The page gets a new empty back-date list, so nothing saved is preloaded, along with
            // the voucher types computed above.
            this.navigationService.NavigateTo(new Config_UserBackDate(new System.Collections.Generic.List<Controller.Authorization.UserDTOs.UserBackDateDTO>(), voucherTypes));
        }


        private void OpenItemCriticalLevelsMC()
        {
            // This is the multi-company variant of OpenItemCriticalLevels. It sets the shared flag
            // to true before the same page is built.
            frmItemCriticalLevels.SharedIsMCMode = true;
            this.navigationService.NavigateTo(new frmItemCriticalLevels());
        }
        private void openMultiStockParamInput()
        {
            this.navigationService.NavigateTo(new FrmMultiStockParamInput());
        }

        private void openMultipleCompDetails()
        {
            this.navigationService.NavigateTo(new FrmMultipleCompDetails());
        }

        private void openClosingStock()
        {
            this.navigationService.NavigateTo(new FrmClosingStocks());
        }

        private void OpenBROpRef()
        {
            this.navigationService.NavigateTo(new FrmBRSOpRef());
        }

        /// <summary>
        /// recType is passed through unchanged. mode falls back to "Automatic" when a caller leaves
        /// it out.
        /// </summary>
        private void OpenSaveGSTR2A(int recType, string mode = "Automatic")
        {
            this.navigationService.NavigateTo(new FrmSaveGSTR2A(recType, mode));
        }

        /// <summary>
        /// Only the mode varies, and it defaults to "Local". The master constant ST_MAST, 0, false,
        /// false and null are always passed as they are.
        /// </summary>
        private void OpenSTPTMultiTaxAcc(string mode = "Local")
        {
            this.navigationService.NavigateTo(new FrmSTPTMultiTaxAcc(mode, MasterConstants.ST_MAST, 0, false, false, null));
        }

        private void openFrmSystemInfo()
        {
            this.navigationService.NavigateTo(new FrmSystemInfo());
        }

        private void openFrmGSTPortalLogin()
        {
            this.navigationService.NavigateTo(new FrmGSTPortalLogin());
        }

        private void openFrmMultipleAccountCreationbyGSTIN()
        {
            this.navigationService.NavigateTo(new FrmMultipleAccountCreationByGSTIN());
        }

        private void openFrmSMSFromExcel()
        {
            this.navigationService.NavigateTo(new FrmSMSFromExcel());
        }

        private void openFrmSendOfflineMsg()
        {
            this.navigationService.NavigateTo(new FrmSendOfflineMsg());
        }

        private void openFrmOptions()
        {
            this.navigationService.NavigateTo(new FrmOptions());
        }

        /// <summary>
        /// Selects the sidebar entry for menuCode, then lets GSTFunc run the e-way bill flow
        /// through four callbacks: a yes/no question, a GST options prompt, a page-showing step
        /// that receives the rows, and an error popup. The handler is async void, so nothing awaits
        /// it from the menu.
        /// </summary>
        private async void openSelectEWayBillVchs(string menuCode)
        {
            this.sideBarViewModel?.SelectByCode(menuCode, false);
            await GSTFunc.OpenEWayBillFromSidebar(
                (title, msg) => PopupService.Instance.AskYesNo(title, msg),
                (repId, msg, options, title) => PopupService.Instance.showOptionsGST(repId, msg, options, title),
                (rows, show) =>
                {
                    // The page is built in EWay mode, and its view model gets the rows before
                    // navigation. If the DataContext is not that view model type, the page opens
                    // without the rows.
                    var page = new FrmSelectEWayBillVchs(GSTFormMode.EWay);
                    (page.DataContext as FrmSelectEWayBillVchsViewModel)?.setData4EWayBillDet(rows);
                    // The menu code is pushed to the navigation service before the page is shown.
                    // The return callback then calls this same method with the same code, which
                    // selects the sidebar entry and runs the GSTFunc flow again.
                    Presentation.Services.NavigationService.Instance.PushSideBarCode(menuCode, false);
                    this.navigationService.NavigateToAndOnReturn(page, () => this.openSelectEWayBillVchs(menuCode));
                },
                (title, msg) => PopupService.Instance.ShowError(title, msg));
        }

        /// <summary>
        /// Works the same way as openSelectEWayBillVchs, but calls GSTFunc.OpenEInvoiceFromSidebar.
        /// The shared selection page is put into EInvoice mode and loaded through
        /// setData4EInvoiceDet.
        /// </summary>
        private async void openSelectEInvoiceVchs(string menuCode)
        {
            this.sideBarViewModel?.SelectByCode(menuCode, false);
            await GSTFunc.OpenEInvoiceFromSidebar(
                (title, msg) => PopupService.Instance.AskYesNo(title, msg),
                (repId, msg, options, title) => PopupService.Instance.showOptionsGST(repId, msg, options, title),
                (rows, show) =>
                {
                    var page = new FrmSelectEWayBillVchs(GSTFormMode.EInvoice);
                    (page.DataContext as FrmSelectEWayBillVchsViewModel)?.setData4EInvoiceDet(rows);
                    Presentation.Services.NavigationService.Instance.PushSideBarCode(menuCode, false);
                    this.navigationService.NavigateToAndOnReturn(page, () => this.openSelectEInvoiceVchs(menuCode));
                },
                (title, msg) => PopupService.Instance.ShowError(title, msg));
        }

        /// <summary>
        /// This is the combined e-invoice and e-way variant. The page is put into EInvoiceAndEWay
        /// mode, but the rows are still loaded with setData4EInvoiceDet, the same loader as the
        /// e-invoice-only path. Returning from the page starts this combined flow again.
        /// </summary>
        private async void openSelectEInvoiceAndEWayVchs(string menuCode)
        {
            this.sideBarViewModel?.SelectByCode(menuCode, false);
            await GSTFunc.OpenCombinedEInvoiceAndEWayFromSidebar(
                (title, msg) => PopupService.Instance.AskYesNo(title, msg),
                (repId, msg, options, title) => PopupService.Instance.showOptionsGST(repId, msg, options, title),
                (rows, show) =>
                {
                    var page = new FrmSelectEWayBillVchs(GSTFormMode.EInvoiceAndEWay);
                    (page.DataContext as FrmSelectEWayBillVchsViewModel)?.setData4EInvoiceDet(rows);
                    Presentation.Services.NavigationService.Instance.PushSideBarCode(menuCode, false);
                    this.navigationService.NavigateToAndOnReturn(page, () => this.openSelectEInvoiceAndEWayVchs(menuCode));
                },
                (title, msg) => PopupService.Instance.ShowError(title, msg));
        }

        private void openImportInvVch()
        {
            this.navigationService.NavigateTo(new FrmImportInvVch());
        }

        private void openFrmBLSDet()
        {
            this.navigationService.NavigateTo(new frmBLSDet());
        }

        private void openFrmCashBankCols()
        {
            this.navigationService.NavigateTo(new frmCashBankCols());
        }

        private void openFrmImportAccBillOpRef()
        {
            // The beginning-year test is written inline here, with its own warning, rather than
            // calling checkBegFinYrGate.
            if (CompSettings.CurFY != CompSettings.BegFY)
            {
                PopupService.Instance.ShowWarning("Data Import !", "This utility can only be used in beginning Financial Year.");
                return;
            }
            // When bill-by-bill is off, the method returns without any message, so the menu entry
            // simply does nothing.
            if (!CompSettings.BillByBill)
                return;
            this.navigationService.NavigateTo(new frmImportAccBillOpRef());
        }

        private void openFrmImportItemBatchOpRef()
        {
            // The two checks run in order. The year check comes first, so a user outside the
            // beginning year sees only the year warning, even without item rights.
            if (!this.checkBegFinYrGate())
                return;
            if (!this.checkItemImportRightsGate())
                return;
            this.navigationService.NavigateTo(new frmImportItemBatchOpRef());
        }

        private void openFrmImportItemParamOpRef()
        {
            if (!this.checkBegFinYrGate())
                return;
            if (!this.checkItemImportRightsGate())
                return;
            this.navigationService.NavigateTo(new frmImportItemParamOpRef());
        }

        /// <summary>Import Data menu begin-year gate.</summary>
        private bool checkBegFinYrGate()
        {
            if (CompSettings.CurFY != CompSettings.BegFY)
            {
                PopupService.Instance.ShowWarning(
                    "Data Import !",
                    "This Utility can only be used in beginning Financial Year.");
                return false;
            }

            return true;
        }

        /// <summary>Import Data menu rights gate (Item master create/modify).</summary>
        private bool checkItemImportRightsGate()
        {
            // canCreate and canModify return delegates, which are invoked right away with the
            // trailing (). Either right is enough. The warning appears only when the user has
            // neither.
            var canCreateItem = MasterPolicy.canCreate(Domain._utils.MasterType.STOCK_ITEM)();
            var canModifyItem = MasterPolicy.canModify(Domain._utils.MasterType.STOCK_ITEM)();
            if (!canCreateItem && !canModifyItem)
            {
                PopupService.Instance.ShowWarning(
                    "Can't proceed !",
                    "You cannot import as you don't have rights to create/modify Item Master.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the same year and rights conditions as the two check methods, but inline. The
        /// rights warning names serial number references.
        /// </summary>
        private void openFrmImportItemSerialNoOpRef()
        {
            if (CompSettings.CurFY != CompSettings.BegFY)
            {
                PopupService.Instance.ShowWarning("Data Import !", "This utility can only be used in beginning Financial Year.");
                return;
            }
            if (!MasterPolicy.canCreate(Domain._utils.MasterType.STOCK_ITEM)()
                && !MasterPolicy.canModify(Domain._utils.MasterType.STOCK_ITEM)())
            {
                PopupService.Instance.ShowWarning(
                    "Data Import !",
                    "You are not allowed to import Serial No. references (no create or modify rights on Item master).");
                return;
            }
            this.navigationService.NavigateTo(new frmImportItemSerialNoOpRef());
        }

        /// <summary>
        /// Applies the same conditions as openFrmImportItemSerialNoOpRef, with a warning wording
        /// specific to MRP-wise stock.
        /// </summary>
        private void openFrmImportMRPWiseOpStock()
        {
            if (CompSettings.CurFY != CompSettings.BegFY)
            {
                PopupService.Instance.ShowWarning("Data Import !", "This utility can only be used in beginning Financial Year.");
                return;
            }

            if (!MasterPolicy.canCreate(Domain._utils.MasterType.STOCK_ITEM)()
                && !MasterPolicy.canModify(Domain._utils.MasterType.STOCK_ITEM)())
            {
                PopupService.Instance.ShowWarning(
                    "Data Import !",
                    "You are not allowed to import MRP-wise Stock (no create or modify rights on Item master).");
                return;
            }

            this.navigationService.NavigateTo(new frmImportMRPWiseOpStock());
        }

        private void openFrmImportWarehouseOpStock()
        {
            if (!this.checkBegFinYrGate())
                return;
            // After the year check, the rights test and the navigation are handed to
            // UIExecutionGuard.run as a predicate and an action, with false as the last argument.
            // This replaces a call to checkItemImportRightsGate.
            UIExecutionGuard.run<bool>(
                () => MasterPolicy.canCreate(Domain._utils.MasterType.STOCK_ITEM)()
                    || MasterPolicy.canModify(Domain._utils.MasterType.STOCK_ITEM)(),
                () => this.navigationService.NavigateTo(new frmImportWarehouseOpStock()),
                false);
        }

        private void openFrmBBdetails()
        {
            this.navigationService.NavigateTo(new FrmBBdetails());
        }

        private void openFrmCompConfigEnterpriseFeatures()
        {
            this.navigationService.NavigateTo(new frmCompConfigEnterpriseFeatures());
        }

        private void openFrmVoucherApproval()
        {
            this.navigationService.NavigateTo(new frmConfigAuthorisation(AuthorisationMode.Voucher));
        }

        private void openFrmMasterApproval()
        {
            this.navigationService.NavigateTo(new frmConfigAuthorisation(AuthorisationMode.Master));
        }

        private void openFrmConfigTriggers()
        {
            this.navigationService.NavigateTo(new frmConfigTriggers());
        }

        private void openFrmGetItemPriceBranchWise()
        {
            this.navigationService.NavigateTo(new frmGetItemPriceBranchWise());
        }

        private void openFrmBranchwiseOpBal()
        {
            this.navigationService.NavigateTo(new frmBranchwiseOpBal());
        }

        private void openFrmItemParameterCriticalLevels()
        {
            this.navigationService.NavigateTo(new FrmItemParameterCriticalLevels());
        }

        private void openFrmQuestion()
        {
            // The title and prompt are fixed literal text. This method fills no actual year into
            // the YYYY-YY part of the prompt.
            this.navigationService.NavigateTo(new FrmQuestion("Switching F.Y.", "Switch to F.Y. YYYY-YY"));
        }

        private void openFrmOFPrinting()
        {
            this.navigationService.NavigateTo(new FrmOFPrinting());
        }

        private void openFrmOFPrintingVchSeries()
        {
            this.navigationService.NavigateTo(new FrmOFPrintingVchSeries());
        }

        private void openFrmMultipleVchSeries()
        {
            this.navigationService.NavigateTo(new FrmMultipleVchSeries());
        }

        private void openVoucherSeriesConfig()
        {
            this.navigationService.NavigateTo(new VoucherSeriesConfig());
        }

        private void openVoucherAuditConfig()
        {
            this.navigationService.NavigateTo(new VoucherAuditConfiguration());
        }

        private void openInvoiceConfig()
        {
            this.navigationService.NavigateTo(new Config_InvoiceDocument());
        }

        private void openImportVchFromCloud()
        {
            // The save reports to the company's cloud-sync user and service, got as the other paths to this screen get them.
            long uid = 0;
            string serviceURL = "";
            // uid and serviceURL start at 0 and empty and are filled by reference. The page
            // receives them after the call, with uid converted to a string.
            OtherServicesExt.ValidateBDEPService_I(ref uid, ref serviceURL);
            var page = new frmImportVchFromCloudSync();
            page.SetUIDAndServiceURL(uid.ToString(), serviceURL);
            this.navigationService.NavigateTo(page);
        }
        
        /// <summary>
        /// Has the same body as openFrmImportWarehouseOpStock: the beginning-year check, then the
        /// guarded rights test and navigation to frmImportWarehouseOpStock.
        /// </summary>
        private void openImportWarehouseOpStock()
        {
            if (!this.checkBegFinYrGate())
                return;
            UIExecutionGuard.run<bool>(
                () => MasterPolicy.canCreate(Domain._utils.MasterType.STOCK_ITEM)()
                    || MasterPolicy.canModify(Domain._utils.MasterType.STOCK_ITEM)(),
                () => this.navigationService.NavigateTo(new frmImportWarehouseOpStock()),
                false);
        }

        private void openBalSheetOpts()
        {
            this.navigationService.NavigateTo(new frmBalSheetOpts());
        }

        private void openGSTInDrCrNote()
        {
            this.navigationService.NavigateTo(new frmGSTInDrCrNote());
        }

        private void openConfigPrintReports()
        {
            this.navigationService.NavigateTo(new frmConfigPrintReports());
        }

        private void openBCPrintSingle()
        {
            this.navigationService.NavigateTo(new frmBCPrintSingle());
        }

        private void openImportVchFromBDEP()
        {
            this.navigationService.NavigateTo(new frmImportVchFromBDEP());
        }

        private void openCarryPDCFromLastYear()
        {
            this.navigationService.NavigateTo(new frmCarryPDCFromLastYear());
        }

        private void openPDC()
        {
            this.navigationService.NavigateTo(new frmPDC());
        }

        /// <summary>
        /// Opens the same frmGSTINDet page as OpenGSTINAddDet, with no arguments.
        /// </summary>
        private void openGSTINDet()
        {
            this.navigationService.NavigateTo(new frmGSTINDet());
        }

        private void openImportApprovalFromCloudSync()
        {
            this.navigationService.NavigateTo(new frmImportApprovalFromCloudSync());
        }
        
        private void openAdvanceRCMJV()
        {
            var advanceRCMPageView = new frmAdvanceRCMJV();
            if (advanceRCMPageView.DataContext is AdvanceRCMJVViewModel advanceRCM)
            {
                // The handler is attached before the page is shown, so any page the view model
                // asks for is opened through this window's navigation service. If the DataContext
                // is not AdvanceRCMJVViewModel, the page still opens, just without this handler.
                advanceRCM.RequestCloseAndNavigate += (Page navigatePage) =>
                {
                    this.navigationService.NavigateTo(navigatePage);
                } ;
            }
            this.navigationService.NavigateTo(advanceRCMPageView);
            
        }

        private void openDownloadGSTReturns()
        {
            this.navigationService.NavigateTo(new frmDownloadGSTReturns());
        }

        private void openBDEPChangeForCS()
        {
            this.navigationService.NavigateTo(new frmBDEPChangeForCS());
        }

        private void openTDSMast()
        {
            // The TDS master page always opens with 1 and an empty string as its arguments from
            // this menu entry.
            this.navigationService.NavigateTo(new frmTDSMast(1, ""));
        }

        private void openTDSSetUp()
        {
            this.navigationService.NavigateTo(new frmCompConfigTDS());
        }

        private void openValidateGSTIN()
        {
            this.navigationService.NavigateTo(new FrmValidateGSTIN());
        }

        private void openShowExImpSummary()
        {
            this.navigationService.NavigateTo(new FrmShowExImpSummary());
        }

        private void openCancelNarration()
        {
            // This handler and the next two share frmGetText. GetTextFormType selects whether the
            // text entered is the cancellation narration, the item posting account or the bill
            // sundry posting account.
            this.navigationService.NavigateTo(new frmGetText(GetTextFormType.CancellationNarration));
        }

        private void openItemLedgerPosting()
        {
            this.navigationService.NavigateTo(new frmGetText(GetTextFormType.ItemAccount));
        }

        private void openBillSundryLedgerPosting()
        {
            this.navigationService.NavigateTo(new frmGetText(GetTextFormType.BillSundryAccount));
        }

        /// <summary>
        /// superUserList defaults to false and is passed straight to UserListing. Callers pass true
        /// for the super-user list.
        /// </summary>
        private void openUserListing(bool superUserList = false)
        {
            this.navigationService.NavigateTo(new UserListing(superUserList));
        }

        private void openCreditLimit()
        {
            this.navigationService.NavigateTo(new FrmCreditLimits());
        }

        private void openTagSch3Acc()
        {
            this.navigationService.NavigateTo(new FrmTagSch3Acc());
        }

        private void openBudgetTarget()
        {
            this.navigationService.NavigateTo(new FrmBudgetTarget());
        }

        private void openDepreciation()
        {
            this.navigationService.NavigateTo(new FrmDepreciation());
        }

        private void openNotes()
        {
            // ClearBillRef is opened with 1 and true for the notes menu entry. Other uses of the
            // page may pass different values.
            this.navigationService.NavigateTo(new ClearBillRef(1, true));
        }

        private void openXMPPVchReview()
        {
            this.navigationService.NavigateTo(new frmXMPPVchReview());
        }

        private void openGeneralSettings()
        {
            this.navigationService.NavigateTo(new CreateGeneralSettingsPage());
        }

        private void openFrmMenuRight()
        {
            this.navigationService.NavigateTo(new FrmMenuRight());
        }

        private void openFrmVchNumConfigBulk()
        {
            this.navigationService.NavigateTo(new FrmVchNumConfigBulk());
        }
    }
}
