/*
 * Opens the screens behind the main window's setup, configuration, master and voucher-entry
 * commands, mostly by building a view and handing it to the shared navigationService field that
 * the rest of the partial class also uses. Some launchers prepare the view first. They subscribe
 * to a dialog's close event, preselect a voucher type on the view model, load data from a
 * repository resolved through ServiceRegistry, or check company and user permission before
 * navigating. globalKeyDownHandler maps function keys and Ctrl/Alt shortcuts onto these launchers
 * and onto report menu codes, and returns whether the key was consumed.
 * checkApprovalEntriesAtStartup reads the current user's profile and permissions and may offer the
 * approval screen. addVoucherAny filters a fixed table of voucher types by menu visibility before
 * showing a picker.
 */
using Controller.Authorization;
using Controller.Constants;
using Controller.Enum;
using Controller.Helpers;
using Controller.Services;
using Domain.Entities;
using Domain.Enums;
using Heimdall;
using Microsoft.Web.WebView2.Wpf;
using Presentation.Authorization;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller.Registry;

namespace Presentation.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        #region Open Action Methods for Setup
        // Validate HSN :- Single, Multiple
        private void openValidateHSNOption()
        {
            // DisableNavigationOnClose is set before the dialog is navigated to, and the
            // RequestClose handler below decides what happens once the user answers.
            var selectionDialog = new Frm2Option(MessageBoxType.Information, "Validate HSN !", "Validate HSN For", "Multiple HSN", "Single HSN");
            selectionDialog.DisableNavigationOnClose = true;
            // The handler is attached only when the dialog's DataContext is a Frm2OptionViewModel;
            // otherwise the dialog is still shown, but nothing in this method reacts when it
            // closes.
            if (selectionDialog.DataContext is Frm2OptionViewModel vm)
            {
                vm.RequestClose += (s, result) =>
                {
                    // Primary opens FrmHSNValidation and Secondary opens frmHSNDet. Any other
                    // result clears both the navigation history and the current content, so no
                    // page is left showing.
                    if (result == DialogResult.Primary)
                    {
                        navigationService.NavigateTo(new FrmHSNValidation());
                    }
                    else if (result == DialogResult.Secondary)
                    {
                        navigationService.NavigateTo(new frmHSNDet());
                    }
                    else
                    {
                        navigationService.ClearHistory();
                        navigationService.ClearContent();
                        return;
                    }
                };
            }
            // The subscription is made before navigation, so the handler is already in place by
            // the time the user can answer.
            navigationService.NavigateTo(selectionDialog);
        }

        // Select Pending Orders From Previous Year
        private void openSelectPendingOrder()
        {
            navigationService.NavigateTo(new FrmSelectOrderVch());
        }

        // Get Vouchers of Diferent Series Together
        private void openGetVchMastType()
        {
            navigationService.NavigateTo(new FrmGetVchMastType());
        }

        // Upload Images
        private void openUploadImages()
        {
            navigationService.NavigateTo(new frmUploadImages());
        }

        private void openShowImage()
        {
            // This window is shown modally with ShowDialog instead of going through
            // navigationService, so the call blocks until the image window is closed.
            FrmShowImage showimage = new FrmShowImage();
            showimage.ShowDialog();
        }

        // Change Login Password
        private void openChangePassword()
        {
            navigationService.NavigateTo(new FrmChangePassword());
        }

        // Block BDEP ID
        private void openBlockBDEPID()
        {
            navigationService.NavigateTo(new FrmBlockBDEPID());
        }

        // Report: Order Status
        private void openOrderOpDet(int vchType = 0, string customHeading = "")
        {
            // Both parameters have defaults, and they are forwarded unchanged to frmOrderOpDet, so
            // a call without arguments passes vchType 0 and the default heading.
            navigationService.NavigateTo(new frmOrderOpDet(vchType, customHeading));
        }

        // Report: RCM Ref
        private void openRCMRef()
        {
            navigationService.NavigateTo(new FrmRCMRef());
        }



        // Report: Order Status
        private void openOrderDet()
        {
            navigationService.NavigateTo(new FrmOrderDet());
        }

        // Config: Configure HDD Serial No. Binding 
        private void openHardDiskConfig(bool compLevel = false)
        {
            navigationService.NavigateTo(new FrmConfigHDDBinding(compLevel));
        }

        // Config: Default User To Check
        private void openCheckUser()
        {
            navigationService.NavigateTo(new FrmCheckUser());
        }

        // Config: User Controls & Authorizations
        private void openUserMasterControls()
        {
            navigationService.NavigateTo(new FrmUserMasterControls());
        }

        // Config: Company Voucher Series
        private void openGetVchSeries()
        {
            navigationService.NavigateTo(new FrmGetVchSeries());
        }

        // Config: TDS Info and Tax Account
        private void openTDSInfoTaxAcc()
        {
            // Every call opens the TDS screen with the same preset: a fixed false first argument
            // and fixed heading and description texts.
            navigationService.NavigateTo(new FrmTDSInfoTaxAcc(false, "TDS (Interest from a Banking Co)", "Interest from a Banking Company"));
        }

        // Config: Select Master For Deletion
        private void openSelMastforDeletion()
        {
            navigationService.NavigateTo(new FrmSelMastForDeletion());
        }

        // Config: Make and Update Voucher and Billing Details on Multiple Vouchers Simultaneously  
        private void openInputSettlementBillingDet(int updationType, int defaultVchType = VoucherConstants.SALE)
        {
            // updationType is forwarded unchanged, and the form type here is always VchWise.
            // openInputSettlementBillingDetDateWise is the only launcher in this file that asks
            // for DateWise.
            var view = new FrmInputSettlementAndBillingDet(updationType, SettlementBillingFormType.VchWise);
            if (view.DataContext is FrmInputSettlementAndBillingDetViewModel vm)
            {
		// The voucher type code is turned into its full name and preselected only when that name
		// is non-empty and present in VchTypeOptions; otherwise VchType keeps whatever the view
		// model started with. After the property is set, OnVchTypeSelected is called with the same
		// name, so the view model's selection handling runs before the view is displayed.
		string vchTypeName = CommonFnc.vchType2FullName(defaultVchType);
		if (!string.IsNullOrEmpty(vchTypeName) && vm.VchTypeOptions.Contains(vchTypeName))
		{
		    vm.VchType = vchTypeName;
		    vm.OnVchTypeSelected(vchTypeName);
		}
	    }
            navigationService.NavigateTo(view);
        }

        // Config: Make and Update Voucher and Billing Details on Multiple Vouchers Simultaneously  
        private void openInputSettlementBillingDetVchWise()
        {
            navigationService.NavigateTo(new FrmInputSettlementAndBillingDet(SettlementBillingFormType.VchWise));
        }

        // Config: Make and Update Voucher and Billing Details on Multiple Vouchers Simultaneously / Date Wise 
        private void openInputSettlementBillingDetDateWise()
        {
            navigationService.NavigateTo(new FrmInputSettlementAndBillingDet(SettlementBillingFormType.DateWise));
        }
        
        // Config: Update Transport Details
        private void openUpdateTransportDet(int defaultVchType = VoucherConstants.SALE)
        {
            // Unlike openInputSettlementBillingDet, the full name is assigned to SelectedVchType
            // without checking it against any option list. The assignment is made only when the
            // DataContext is a FrmUpdateTransportDetViewModel.
            var view = new FrmUpdateTransportDet();
            if (view.DataContext is FrmUpdateTransportDetViewModel vm)
            {
                vm.SelectedVchType = CommonFnc.vchType2FullName(defaultVchType);
            }
            navigationService.NavigateTo(view);
        }

        /// <summary>
        /// Opens the Update Purchase Bill Details screen.
        /// </summary>
        private void openUpdatePurchaseBillDet()
        {
            // This reuses the transport-details view but passes true to its constructor instead of
            // using the parameterless constructor that openUpdateTransportDet uses. No voucher
            // type is preselected here.
            navigationService.NavigateTo(new FrmUpdateTransportDet(true));
        }

        // Voucher Entry: Direct Single Entry: Cash Receipt
        private void openReceiptAccVchSingleEntry()
        {
            // Both single-entry launchers pass fixed codes to CreateAccVchSingleEntry, and only
            // the first argument differs between them.
            navigationService.NavigateTo(new CreateAccVchSingleEntry(14, 1));
        }

        // Voucher Entry: Direct Single Entry: Cash Payment
        private void openPymtAccVchSingleEntry()
        {
            navigationService.NavigateTo(new CreateAccVchSingleEntry(19, 1));
        }

        // Voucher Entry: E-Way Bill: Self 
        private void openEWayBillTypeSelf()
        {
            navigationService.NavigateTo(new frmEWayBillDetails(EWayBillType.Self));
        }

	/// <summary>
	/// This opens the same view as openEWayBillTypeSelf and differs only in the EWayBillType
	/// passed.
	/// </summary>
	private void openEWayBillTypeOthers()
	{
	    navigationService.NavigateTo(new frmEWayBillDetails(EWayBillType.OtherTransporter));
	}

        private void openCancelEWayBill()
        {
            // The company check runs first, so a company without the feature gets one message and
            // the user check is never reached. The user check fills errorMessage, and that text is
            // shown as-is when the check fails. The cancel screen opens only when both checks
            // pass.
            if (!EWayBillCancelService.isFeatureEnabledForCompany())
            {
                PopupService.Instance.ShowError("Not Applicable!", "E-Way Bill is not enabled for this company.");
                return;
            }
            string errorMessage;
            if (!EWayBillCancelService.isUserAllowedToCancel(out errorMessage))
            {
                PopupService.Instance.ShowError("Can't Cancel!", errorMessage);
                return;
            }
            navigationService.NavigateTo(new FrmCancelEWayBill());
        }

        // Config: Import Voucher from BDE Portal File
        private void openImportVchFromBDEPDet()
        {
            navigationService.NavigateTo(new FrmImportVchFromBDEPDet());
        }

        // GSTR Management: GSTR-2B Invoice Tagging, of the purchases whose ITC is still pending (no report
        // hands it selected vouchers)
        private void openGSTR2InvoiceTagging()
        {
            var page = new FrmGSTR2InvoiceTagging();
            // The ITC-pending repository is resolved from ServiceRegistry at call time, and its
            // voucher list is wrapped with null as the first input argument. SetData runs before
            // navigation, so the page already holds its data when it is displayed.
            page.SetData(GSTR2InvoiceTaggingInput.of(null, ServiceRegistry.Resolve<Controller.Interfaces.IITCPendingRepository>().getITCPendingVchDet()));
            navigationService.NavigateTo(page);
        }

        // Initial Config: Schemes Setup
        private void openFrmSchemeMaster()
        {
            navigationService.NavigateTo(new FrmSchemeMast());
        }

        // Approval and Rejection of Vouchers or Masters 
        private void openFrmApproval()
        {
            // The code maps option 1 to Masters and option 2 to Vouchers. Any other returned
            // value, including 0, ends the method without navigating.
            int option = PopupService.Instance.GetOption2(
                "Entries to be Approved/Rejected", "Masters", "Vouchers",
                "Approve/Reject Entries !");
            if (option == 1 || option == 2)
            {
                var entityType = (option == 2)
                    ? ApprovalEntityType.Vouchers
                    : ApprovalEntityType.Masters;
                var mode = ApprovalMode.ToBeApproved;

                // Super users always get ToBeApproved and are not asked a second question. Other
                // users are asked which entries to show: 0 returns without opening anything, 1
                // switches to RejectedForUser, and any other value keeps ToBeApproved.
                if (!frmApprovalViewModel.IsCurrentUserSuperUser())
                {
                    int modeOption = PopupService.Instance.GetOption2(
                        "Entries to be shown", "Rejected", "To be Approved",
                        "Approve/Reject Entries !");
                    if (modeOption == 0) return;
                    if (modeOption == 1) mode = ApprovalMode.RejectedForUser;
                }

                // The current user name from GlobalVars is handed to the approval screen together
                // with the chosen entity type and mode.
                navigationService.NavigateTo(new frmApproval(
                    entityType, mode, GlobalVars.currUser));
            }
        }

        /// <summary>
        /// Checks at startup whether current user has pending approvals or rejected entries.
        /// If so, asks once and auto-navigates into frmApproval.
        /// </summary>
        private void checkApprovalEntriesAtStartup()
        {
            try
            {
                // Each guard below returns quietly when the setting is off or when the current
                // user, a repository or the user profile is missing, so startup carries on without
                // a prompt.
                if (!CompSettings.EnableAuthorisation)
                    return;

                string currUser = GlobalVars.currUser ?? "";
                if (string.IsNullOrWhiteSpace(currUser))
                    return;

                var userRepo = ServiceRegistry.Resolve<Controller.Interfaces.IUserRepository>();
                if (userRepo == null)
                    return;

                string errMess;
                var selectedUser = userRepo.getUserProfileByUserName(currUser, out errMess);
                if (selectedUser == null)
                    return;

                bool currUserIsSuperUser = selectedUser.isSuperUser;
                var permissions = userRepo.getUserGeneralPermissionsByUserId(selectedUser.userId, out errMess);
                // A null permissions object counts as no permission to approve at startup.
                bool approveAtStartup = permissions != null && permissions.approveEntriesAtStartup;
                bool rejectedAtStartup = false;

                // With neither flag set there is nothing to offer, so the approval repository is
                // not even resolved.
                if (!approveAtStartup && !rejectedAtStartup)
                    return;

                var approvalRepo = ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                if (approvalRepo == null)
                    return;

                // For users authorised for some approval, a prompt appears when approveAtStartup
                // is set, or when rejectedAtStartup is set and rejected entries exist.
                // rejectedSuffix changes the wording: with rejectedAtStartup true the prompt reads
                // "Show Approval/Rejected Entries ?", otherwise "Show Approval Entries ?".
                if (approvalRepo.isUserAuthorisedForAnyApproval(currUser))
                {
                    string rejectedSuffix = rejectedAtStartup ? "/Rejected" : "";
                    bool hasRejected = rejectedAtStartup && approvalRepo.checkIfAnyRejectedVchExistForUser(currUser, currUserIsSuperUser);

                    if (approveAtStartup || hasRejected)
                    {
                        // Setting the override cursor to null restores the normal pointer before
                        // the question is asked.
                        Mouse.OverrideCursor = null;
                        // A Yes answer goes through openFrmApproval, so the user still chooses
                        // Masters or Vouchers, and possibly the mode, there.
                        if (PopupService.Instance.AskYesNo($"Show Approval{rejectedSuffix} Entries ?", $"Approval{rejectedSuffix} Entries!!"))
                            openFrmApproval();
                    }
                }
                else if (rejectedAtStartup && approvalRepo.checkIfAnyRejectedVchExistForUser(currUser, currUserIsSuperUser))
                {
                    // Users with no approval authority can reach only this branch, which offers
                    // the rejected entries through the same openFrmApproval flow.
                    Mouse.OverrideCursor = null;
                    if (PopupService.Instance.AskYesNo("Show Rejected Entries ?", "Rejected Entries!!"))
                        openFrmApproval();
                }
            }
            catch
            {
                // Silent fail — do not block app startup if approval check errors
            }
        }

        // Show PopUp Messages Configured by Admin
        private void openFrmShoPopUpMsg()
        {
            navigationService.NavigateTo(new FrmShowPopUpMsg());
        }

        // Configure Bank Feed
        private void openConfigBankFeed()
        {
            navigationService.NavigateTo(new FrmConfigBankFeed());
        }

        // Carry Forward ITC Entries To Be Tagged
        private void openfrmCarryITCEntriesToBeTagged()
        {
            navigationService.NavigateTo(new FrmCarryITCEntriesToBeTagged());
        }

        // Carry Forward Pending Bank Entries
        private void openfrmCarryPendingBankEntries()
        {
            navigationService.NavigateTo(new FrmCarryPendingBankEntries());
        }

        // Clear Date (Instrument Cleared on)
        private void openClrDate()
        {
            navigationService.NavigateTo(new FrmClrDate());
        }

        // GSTR Input Data
        private void openGSTReturnDashboard(int reportType)
        {
            navigationService.NavigateTo(new FrmGSTReturnDashboard(reportType));
        }

        // Mail Order Reminders
        private void openfrmDirectMail()
        {
            navigationService.NavigateTo(new frmDirectMail());
        }

        // SMS Configuration
        private void openfrmConfigSMS()
        {
            navigationService.NavigateTo(new FrmConfigSMS());
        }

        // Carry Forward Credit Card Accounts Opening Balance
        private void openCCAccOpBals()
        {
            navigationService.NavigateTo(new FrmCCAccOpBals());
        }

        // Carry Forward Party Receivable Opening
        private void openfrmConfigPRRep()
        {
            // This passes the fixed category 2, while openfrmConfigPRRepRegisters forwards
            // whatever category its caller supplies to the same view.
            navigationService.NavigateTo(new frmConfigPRRep(2));
        }

        private void openfrmConfigPRRepRegisters(int configCategory)
        {
            navigationService.NavigateTo(new frmConfigPRRep(configCategory));
        }

        // Data Seal (Date Seal)
        private void openDataFreeze()
        {
            navigationService.NavigateTo(new FrmDataFreezing());
        }

        // Clear Ref
        private void openFrmCancelRef()
        {
            // This command opens no screen; it only shows an information popup and returns.
            PopupService.Instance.ShowInfo(
                "Clear References",
                "Please open a Pending Orders, Quotations, Challans or Indents report and press F4 on the row to clear references.");
        }

	// Create Interest Voucher
	private void openFrmCreateInterestVch()
	{
	    navigationService.NavigateTo(new FrmCreateInterestVch());
	}

        // Reject Entry
        private void openFrmRejectEntry()
        {
            navigationService.NavigateTo(new FrmRejectEntry());
        }

        // Data Seal (Date Seal)
        private void openFrmDataFreezeSelective()
        {
            navigationService.NavigateTo(new FrmDataFreezSelective());
        }

        // Smart Balance Sheet A/c
        private void openBSMast()
        {
            navigationService.NavigateTo(new FrmBSMastChs());
        }

        // Open Select MRP for choosing MRP the same item have more than 1 MRP
        private void openFrmPickMRP()
        {
            navigationService.NavigateTo(new frmPickMRP("",""));
        }

        // Mapping Of Master 
        private void openMappingOfMasters()
        {
            navigationService.NavigateTo(new frmMappingofMasters());
        }

        // Open FrmPhyStkSubDet
        private void openFrmPhyStkSubDet()
        {
            // FrmPhyStkSubDet is always opened with the PhyStkVal form type.
            navigationService.NavigateTo(new FrmPhyStkSubDet(PhyStkSubDetFormType.PhyStkVal));
        }

        // Open frmSelectMaster1
        private void openFrmSelMast()
        {
            navigationService.NavigateTo(new frmSelectMaster1());
        }


        // Printer Setting
        private void openPrinterSetting()
        {
            navigationService.NavigateTo(new FrmPrinterSettings());
        }

        /// <summary>Item-wise discounts for sales and purchases</summary>
        private void openFrmItemDiscount()
        {
            navigationService.NavigateTo(new FrmItemDiscount());
        }

        // Configure Automatic Roundoff for Voucher
        private void openConfigAutoRoundOff()
        {
            navigationService.NavigateTo(new FrmConfigAutoRoundOff());
        }

        // Open FrmOrderDet
        private void openFrmOrderOpDet()
        {
            // This navigates to FrmOrderDet, the same view that openOrderDet opens.
            navigationService.NavigateTo(new FrmOrderDet());
        }

        // Open Update Balance Sheet Stock
        private void openUpdateBalSheetStock()
        {
            navigationService.NavigateTo(new FrmUpdateBalSheetStock());
        }

        private void openFrmSelForVchDel()
        {
            navigationService.NavigateTo(new FrmSelVchForDeletion());
        }

        // Configure Voucher Options and Features
        private void openFrmConfigVchOF()
        {
            navigationService.NavigateTo(new FrmConfigVchOF());
        }

        // Configure Greeting Messages/Template
        private void openEventNotificationConfig()
        {
            navigationService.NavigateTo(new FrmEventNotiConfigDet());
        }

        // Upload Voucher Helpers/Files
        private void openUploadVchToBDEP()
        {
            navigationService.NavigateTo(new frmUploadVchToBDEP());
        }

        // Print Controls and Styles for Product
        private void openItemsPrintingDetails()
        {
            navigationService.NavigateTo(new ItemPrintDet());
        }

        // Configure Additional Company/Account Addresses
        private void openFrmAccountMultipleAddress()
        {
            navigationService.NavigateTo(new FrmAccMultipleAddress());
        }

        // Data Backup
        private void openFrmTakeBakup()
        {
            navigationService.NavigateTo(new FrmTakeBakup());
        }

        // Ledger Work-Formats for Single/Multiple Ledger
        private void openFrmAllLedgerOpts()
        {
            navigationService.NavigateTo(new FrmAllLedgerOpts());
        }

        // Mobile App Onboarding
        private void openFrmMobileAppOnboarding()
        {
            navigationService.NavigateTo(new FrmMobileAppOnboarding());
        }

        // Voucher Review For Admin
        private void openFrmXMPPVchReview()
        {
            // This goes through CloudSyncUIHelper instead of navigationService and always passes
            // 0.
            CloudSyncUIHelper.ShowSameSeriesReconcileForm(0);
        }

        // Configure Default Commission Details For Ledgers
        private void openFrmCommissionDetails()
        {
            navigationService.NavigateTo(new FrmCommissionDetails());
        }

        // Settle Out Credit Debit Changes
        private void openFrmClearAccBal()
        {
            navigationService.NavigateTo(new FrmClearAccBal());
        }

        private void openFrmSearchParty()
        {
            navigationService.NavigateTo(new frmSearchParty());
        }

        private void openFrmQueryMaster()
        {
            navigationService.NavigateTo(new frmQueryMaster());
        }

        private void openFrmPartyRefAdjOptions()
        {
            navigationService.NavigateTo(new FrmPartyRefAdjOptions());
        }

        private void openWarningConfiguration()
        {
            navigationService.NavigateTo(new WarningConfigPage());
        }

        #endregion

        #region Masters
            // Master: Account Master Listing
            private void openAccountMasterList(int? groupCode = null, List<int> excludingGroups = null) => openMastListing(MasterConstants.ACC_MAST, groupCode, excludingGroups);

            // Master: Product Master Listing
            private void openItemMasterList() => openMastListing(MasterConstants.ITEM_MAST, null);

            // Master Group: Account Group Listing
            private void openAccountGroupList() => openMastListing(MasterConstants.AGRP_MAST, null);

            // Master Group: Product Group Listing
            private void openItemGroupList() => openMastListing(MasterConstants.IGRP_MAST, null);

            // Launcher for any master listing
            private void openMastListing(int masterType, int? groupCode = null,
                                         List<int> excludingGroups = null)
            {
                // Every master listing is opened through this launcher. The four wrappers above
                // each pass a master-type constant, and only the account listing can also pass a
                // group code or a list of groups to leave out. Both filters default to null.
                navigationService.NavigateTo(
                    new FrmMastListing(masterType, groupCode, excludingGroups));
            }

        #endregion


        #region Modify Masters
        // config: Standard Document Configuration
        private void openModifyMasterFrmForStdDocConfiguration() { navigationService.NavigateTo(new frmModifyMaster(MasterConstants.STD_DOC_CONFIG_ID, "Standard Document Configuration")); }
        // config: Copy Title Configuration
        private void openModifyMasterFrmForCopyTitleConfiguration() { navigationService.NavigateTo(new frmModifyMaster(MasterConstants.COPY_TITLE_CONFIG_ID, "Copy Title Configuration")); }
        // config: Standard FA Vch Config
        private void openModifyMasterFrmForFAVchStdConfiguration() { navigationService.NavigateTo(new frmModifyMaster(MasterConstants.FA_VCH_STD_CONFIG_ID, "Accounting Voucher Printing - Standard")); }
        #endregion

        #region Keyboard Shortcut Handling
        /// <summary>
        /// Returns true when the key was handled or deliberately swallowed, and false so the caller
        /// can process it. Checks run in a fixed order: plain F1, F3 and F5 first, then Ctrl/Alt+K
        /// and U, then the shortcuts that need a logged-in user. keyHandler is the active page's
        /// view model and only matters for F5.
        /// </summary>
        public bool globalKeyDownHandler(Key key, ModifierKeys modifiers, IKeyHandler keyHandler)
        {
            // F1: Help
            if (key == Key.F1 && modifiers == ModifierKeys.None)
            {
                showHelp();
                return true;
            }
            // F3: add a new master
            if (key == Key.F3 && modifiers == ModifierKeys.None)
            {
                addNewMasterAny();
                return true;
            }
            // Plain F5 on a previous-year voucher view returns true without doing anything, so the
            // key is consumed instead of being passed on.
            if (key == Key.F5 && modifiers == ModifierKeys.None)
            {
                // F5 is inert on a previous-year view.
                if ((keyHandler is CreateInvoiceViewModel civ && civ.IsPrevFyView) ||
                    (keyHandler is CreateAccVchDoubleEntryViewModel davv && davv.IsPrevFyView) ||
                    (keyHandler is CreateAccVchSingleEntryViewModel savv && savv.IsPrevFyView))
                {
                    return true;
                }
                // Only the three voucher-entry view models supply a VchType. If modeVchType stays
                // 0, the active page is not one of them and the master checks below are tried
                // instead.
                short modeVchType = 0;
                if (keyHandler is CreateInvoiceViewModel civ2)
                {
                    modeVchType = civ2.VchType;
                }
                else if (keyHandler is CreateAccVchDoubleEntryViewModel dvv)
                {
                    modeVchType = dvv.VchType;
                }
                else if (keyHandler is CreateAccVchSingleEntryViewModel svv)
                {
                    modeVchType = svv.VchType;
                }

                if (modeVchType > 0)
                {
                    // The property pattern passes true only when the handler is a
                    // CreateInvoiceViewModel with AsChallan set; the other two entry types always
                    // pass false.
                    navigationService.NavigateTo(new Vch_Listing(modeVchType, keyHandler is CreateInvoiceViewModel { AsChallan: true }));
                    return true;
                }

                // F5 on a master page opens the listing of that master type
                short masterType = 0;
                // The first matching view model type wins. Most types map to a fixed master
                // constant, but GroupMastViewModel, CountryMasterViewModel,
                // FrmShortMasterViewModel and CreateSaleTypeViewModel report the type they hold
                // themselves.
                if (keyHandler is ItemMastViewModel)
                {
                    masterType = MasterConstants.ITEM_MAST;
                }
                else if (keyHandler is CustomerMastViewModel)
                {
                    masterType = MasterConstants.ACC_MAST;
                }
                else if (keyHandler is GroupMastViewModel gmv)
                {
                    masterType = gmv.GrpType;
                }
                else if (keyHandler is BSMastViewModel)
                {
                    masterType = MasterConstants.BS_MAST;
                }
                else if (keyHandler is Mast_MCViewModel)
                {
                    masterType = MasterConstants.MC_MAST;
                }
                else if (keyHandler is CountryMasterViewModel cmv)
                {
                    masterType = cmv.MastType;
                }
                else if (keyHandler is StateMasterViewModel)
                {
                    masterType = MasterConstants.STATE_MAST;
                }
                else if (keyHandler is FrmShortMasterViewModel fsm)
                {
                    masterType = fsm.MasterType;
                }
                else if (keyHandler is UnitMasterViewModel)
                {
                    masterType = MasterConstants.UNIT_MAST;
                }
                else if (keyHandler is CreateTaxCategoryViewModel)
                {
                    masterType = MasterConstants.TAX_CATEGORY_MAST;
                }
                else if (keyHandler is CreateSaleTypeViewModel stv)
                {
                    masterType = stv.MastType;
                }
                else if (keyHandler is DiscountMasterViewModel)
                {
                    masterType = MasterConstants.DS_MAST;
                }
                else if (keyHandler is frmTDSMastViewModel)
                {
                    masterType = MasterConstants.TDS_MAST;
                }
                else if (keyHandler is SeriesMasterViewModel)
                {
                    masterType = MasterConstants.SERIES_MAST;
                }
                else if (keyHandler is SalesmanViewModel)
                {
                    masterType = MasterConstants.BROKER_MAST;
                }

                if (masterType > 0)
                {
                    // An account master that has a parent group lists only that group. Otherwise
                    // the account listing opens with groups 116 and 117 excluded, and every other
                    // master type opens an unfiltered listing. If no type matched, plain F5 falls
                    // through and, having no modifiers, ends by returning false.
                    if (masterType == MasterConstants.ACC_MAST && keyHandler is CustomerMastViewModel cust && cust.ParentGrpCode.HasValue)
                    {
                        openAccountMasterList(cust.ParentGrpCode.Value);
                    }
                    else if (masterType == MasterConstants.ACC_MAST)
                    {
                        openAccountMasterList(null, new List<int> { 116, 117 });
                    }
                    else
                    {
                        navigationService.NavigateTo(new FrmMastListing(masterType, null, null));
                    }
                    return true;
                }
            }

            // Control key combinations
            bool isAlt = (modifiers & ModifierKeys.Alt) != 0;
            // Modifiers form a bit set, so Ctrl+Alt counts as both. Each shortcut below accepts
            // Ctrl or Alt but is refused when Shift is also held; for example, Ctrl+Shift+K skips
            // every branch and returns false.
            bool isCtrl = (modifiers & ModifierKeys.Control) != 0;
            bool isShift = (modifiers & ModifierKeys.Shift) != 0;

            // Lock and switch-user are handled before the logged-in and exclusive-operation tests,
            // so they work with no user logged in and while an exclusive operation runs.
            if (key == Key.K && (isAlt || isCtrl) && !isShift)
            { lockBusy(); return true; }

            if (key == Key.U && (isAlt || isCtrl) && !isShift)
            { switchLoginUser(); return true; }

            if (Controller.Constants.GlobalVars.userLoggedIn && (isAlt || isCtrl) && !isShift)
            {
                // While an exclusive operation runs, every Ctrl/Alt key that reaches this point,
                // mapped or not, shows the warning and is reported as handled.
                if (Controller.Constants.GlobalVars.exclusiveOperationInProgress)
                {
                    PopupService.Instance.ShowWarning("Operation in Progress", "Please wait for the ongoing operation to complete.");
                    return true;
                }

                switch (key)
                {
                    // Each report shortcut passes a menu code to openReportIfAllowed, and that
                    // call's result becomes this handler's return value.
                    case Key.B: return openReportIfAllowed("M09-01-01"); // Balance Sheet
                    case Key.T: return openReportIfAllowed("M09-01-03"); // Trial Balance
                    case Key.S: return openReportIfAllowed("M09-07-01"); // Day-Book
                    case Key.A: return openReportIfAllowed("M09-04-01"); // Account Summary
                    case Key.L: return openReportIfAllowed(LEDGER_MENU_CODE); // Ledger
                    case Key.I: return openReportIfAllowed("M09-14-01"); // Item Stock
                    case Key.D: return openReportIfAllowed("M09-08-01"); // Duty & Tax Reports
                    case Key.G: return openReportIfAllowed("M07-04-01"); // Party Statement
                    // With the feature off the key is consumed without opening anything: !false is
                    // true, so the || short-circuits and openReportIfAllowed is never called. With
                    // the feature on, the report call decides the result. Key.C follows the same
                    // pattern using EnableChallan.
                    case Key.O: return !CompSettings.OrderProcessing    // Gated by feature config
                            || openReportIfAllowed("M09-10-02"); // Pending Order
                    case Key.C: return !CompSettings.EnableChallan      // Gated by feature config
                            || openReportIfAllowed("M09-10-03"); // Challan Report

                    case Key.Q:
                        openQuerySystemPicker(); return true;
                    case Key.F:
                        openSettingPicker(); return true;
                    case Key.E:
                        openDataExportImportPicker(); return true;

                    // Plain F1, F3 and F5 were taken above, so only their Ctrl/Alt forms reach
                    // these cases.
                    case Key.F1:
                        openAccountMaster("Customer", 1, 116); return true;
                    case Key.F2: openItemMaster(); return true;
                    case Key.F3: addVoucherAny(); return true;
                    case Key.F5:
                        createPayment(); return true;
                    case Key.F6:
                        createReceipt(); return true;
                    case Key.F7: addJournalVoucher(); return true;
                    case Key.F8: createSaleInvoice(); return true;
                    case Key.F9: createPurchaseBill(); return true;
                }
            }
            // Unmatched keys, and Ctrl/Alt shortcuts other than K and U pressed before login, end
            // up here and return false.
            return false;
        }
        #endregion

        #region Voucher Entry Navigation

            /// <summary>
            /// Only the Ctrl/Alt+F7 shortcut in this file calls this launcher; the voucher picker
            /// uses createJournal instead.
            /// </summary>
            private void addJournalVoucher()
		{
		    navigationService.NavigateTo(
		        new CreateAccVchDoubleEntry(16, 1));
		}

        private void addVoucherAny()
        {
            // Each entry pairs a picker label with its launcher, a menu UID and an entity type
            // code, and the table order is the order shown in the picker. MenuService.showNode
            // decides, from the UID and code, whether the current user sees each entry; some codes
            // repeat across entries with different UIDs.
            var options = new (string Label, Action Action, string UID, int EntityType)[]
            {
                ("Sales",                  createSaleInvoice,        "M02-01", 9),
                ("Sales Quotation",        createSaleQuotation,      "M02-03", 26),
                ("Sales Order",            createSaleOrder,          "M02-04", 12),
                ("Delivery Challan",       createDeliveryChallan,    "M02-05", 11),
                ("Sales Return (Cr. Note)",createSaleReturn,         "M02-02", 3),
                ("Purchase",               createPurchaseBill,       "M03-01", 2),
                ("Purchase Quotation",     createPurchaseQuotation,  "M03-03", 27),
                ("Purchase Order",         createPurchaseOrder,      "M03-04", 13),
                ("GRN (Goods Receipt Note)",createGrn,               "M03-05", 4),
                ("Purchase Return (Dr. Note)",createPurchaseReturn,  "M03-02", 10),
                ("Payment",                createPayment,            "M06-03", 19),
                ("Receipt",                createReceipt,            "M06-02", 14),
                ("Journal",                createJournal,            "M10-01", 16),
                ("Contra",                 createContra,             "M10-02", 15),
                ("Dr. Note (w/o Items)",   createDrNote,             "M10-03", 17),
                ("Cr. Note (w/o Items)",   createCrNote,             "M10-04", 18),
                ("Stock Transfer",         createStockTransfer,      "M08-03", 5),
                ("Stock Journal",          openStockJournalForm,     "M08-10", 8),
                ("Material Issued to Party",createMaterialIssue,     "M08-01", 11),
                ("Material Rcvd. from Party",createMaterialReceipt,  "M08-02", 4),
            };

            var menu = new MenuService();
            var visible = options
                .Where(o => menu.showNode(o.UID, EntityType.Voucher, o.EntityType))
                .ToList();

            // When no entry is visible, the method returns without showing any message.
            if (visible.Count == 0)
                return;

            // The labels come from visible, so the index handed back is looked up in visible and
            // not in options. For example, if Sales is hidden and Sales Quotation is visible,
            // index 0 runs createSaleQuotation.
            var dlg = new FrmGetVchType1("Select Voucher Type",
                visible.Select(o => o.Label),
                idx => visible[idx].Action());
            // The picker is shown through PopupService, not navigationService.
            PopupService.Instance.Show(dlg);
        }
        #endregion
    }
}
