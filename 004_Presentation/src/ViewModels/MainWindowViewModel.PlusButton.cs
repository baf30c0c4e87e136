/*
 * Turns a click on a sidebar item's plus button into the opening of one form or page, chosen by
 * the item's code string. Control first checks a global exclusive-operation flag and stops there
 * if it is set. Otherwise it calls ShowFormOpenHourglass, records the item's path and a derived
 * key in FavoritesService, and passes the code to NavigationService.Instance.PushSideBarCode. Only
 * then does one large string switch call the matching opener. A code with no case, including a
 * null code, falls to the default branch, which clears _navigationHandled. A separate drive-space
 * check warns on low space and shuts the application down on critical space.
 */
using Presentation.ViewModels;
using Controller.Constants;
using Controller.Helpers;
using Domain.Constants;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.VisualElements;
using Presentation.Services;
using Presentation.Views;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using static Presentation.Authorization.MenuService;
using static Presentation.Services.NavigationService;

namespace Presentation.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The handler's only result is its side effects. It dereferences item.Code without a null
        /// check, so item itself must not be null or the first access throws
        /// NullReferenceException. sender is never read, so any raiser can pass anything there. The
        /// order of steps below matters: guard, hourglass, favorites state, history push, then
        /// dispatch. A new code needs only a new case label in the switch, because the earlier
        /// steps already run for every code.
        /// </summary>
        private void OnPlusButtonClicked(object sender, SideBarItemViewModel item)
        {
            // This guard comes before every other step. While the global flag is set, a click
            // changes nothing: no hourglass, no favorites fields, no history entry and no form.
            // Moving any of those calls above this check would leave that state changed even
            // though no form opens.
            if (Controller.Constants.GlobalVars.exclusiveOperationInProgress)
            {
                // The click is dropped, not queued. After the ongoing operation finishes, the user
                // must click the plus button again to get the form.
                PopupService.Instance.ShowWarning("Operation in Progress", "Please wait for the ongoing operation to complete.");
                return;
            }

            // This runs for every click that passes the guard, including codes that the default
            // branch later rejects. Nothing in this method reverses it on the unmatched path.
            ShowFormOpenHourglass();

            // Set navigation path for favorite save
            if (item.Code != null)
            {
                // These three static fields are set only when the code is non-null. A null-code
                // click leaves the values from the previous click in place. Anything that reads
                // FavoritesService afterwards therefore sees stale data for such a click rather
                // than cleared fields.
                FavoritesService.CurrentNavigationPath = item.GetFullPath();
                // The key is the code with a fixed suffix. For example, "M10-16-07" becomes
                // "M10-16-07-F" and "P02" becomes "P02-F". Because the code is non-null here, the
                // concatenation never produces the suffix alone.
                FavoritesService.CurrentNodeKey = item.Code + "-F";
                // Every plus-button click stores this same constant, whatever the code. Codes are
                // not distinguished by record type here.
                FavoritesService.CurrentRectype = 200;
            }

            // Unlike the favorites block, this call is not guarded by the null check, so a null
            // code is passed through as-is. It also runs before the switch, so a code with no
            // matching case is still recorded even though no form opens. The second argument is
            // the constant true on every path through this method.
            NavigationService.Instance.PushSideBarCode(item.Code, true);

            // C# matches string cases by exact, case-sensitive comparison, so "m02-01" or "M02-01
            // " reach default. A null code matches no case label and also goes to default.
            // Duplicate labels are a compile error, so a code can appear only once, but many
            // labels share a target. Case order has no effect on which branch runs, and several
            // blocks are not sorted. Each branch ends in break, so the opener's own call is the
            // last thing this method does.
            switch (item.Code)
            {
                // The M02 codes -01 to -05 each call a parameterless create method. Their sequence
                // is mirrored by the M03 codes -01 to -05 below, so changing one of these families
                // usually means checking its counterpart.
                case "M02-01":
                    createSaleInvoice();
                    break;
                case "M02-02":
                    createSaleReturn();
                    break;
                case "M02-03":
                    createSaleQuotation();
                    break;
                case "M02-04":
                    createSaleOrder();
                    break;
                case "M02-05":
                    createDeliveryChallan();
                    break;
                case "M03-01":
                    createPurchaseBill();
                    break;
                case "M03-02":
                    createPurchaseReturn();
                    break;
                case "M03-03":
                    createPurchaseQuotation();
                    break;
                case "M03-04":
                    createPurchaseOrder();
                    break;
                case "M03-05":
                    createGrn();
                    break;
                // M08-04 and M08-10 reach two different methods, createStockJournal and
                // openStockJournalForm. Editing one does not affect the path taken by the other
                // code.
                case "M08-01":
                    createMaterialIssue();
                    break;
                case "M08-02":
                    createMaterialReceipt();
                    break;
                case "M08-03":
                    createStockTransfer();
                    break;
                case "M08-04":
                    createStockJournal();
                    break;
                case "M08-10":
                    openStockJournalForm();
                    break;
                // "P02" has no M prefix and fewer segments than its neighbours. Codes share no
                // enforced format, and only the exact string stored on the sidebar item matters
                // for matching.
                case "P02":
                    openCreateCompany();
                    break;
                case "M06-02":
                    createReceipt();
                    break;
                case "M06-03":
                    createPayment();
                    break;
                case "M10-01":
                    createJournal();
                    break;
                case "M10-02":
                    createContra();
                    break;
                case "M10-03":
                    createDrNote();
                    break;
                case "M10-04":
                    createCrNote();
                    break;
                // Both codes call the same creator and differ only in the MasterConstants value
                // passed. The trailing 1 is the same for both. A further kind handled by
                // createStptType would follow this pattern with a new constant.
                case "M10-15-18":
                    createStptType(Controller.Constants.MasterConstants.PT_MAST, 1);
                    break;
                case "M10-15-19":
                    createStptType(Controller.Constants.MasterConstants.ST_MAST, 1);
                    break;
                // These creators take only the numeric argument 1. The same trailing 1 is passed
                // to most master openers in this switch, such as openMcMast and
                // openCostCentreMaster below.
                case "M10-15-25":
                    createTaxCategory(1);
                    break;
                case "M10-15-26":
                    createTdsCategory(1);
                    break;
                case "M10-15-20":
                    createSalesman(1);
                    break;
                // The same call, with the same "Account" label and 1, is also made from
                // M10-17-108. Changing the arguments here does not change that case, so the two
                // codes could drift apart if only one is edited.
                case "M10-15-01":
                    openAccountOthers("Account", 1);
                    break;
                // Customer and supplier share one opener. They differ in both the label string and
                // the third numeric argument, 116 versus 117. Each code passes a fixed pair, and
                // the pair is written out in full in both cases.
                case "M04-01":
                    openAccountMaster("Customer", 1, 116);
                    break;
                case "M04-02":
                    openAccountMaster("Supplier", 1, 117);
                    break;
                // Four codes share openGroupMaster and differ only in the MasterConstants group
                // value. All four pass the same trailing 1.
                case "M10-15-14":
                    openGroupMaster(Controller.Constants.MasterConstants.IGRP_MAST, 1);
                    break;
                case "M10-15-17":
                    openGroupMaster(Controller.Constants.MasterConstants.MCGRP_MAST, 1);
                    break;
                case "M10-15-07":
                    openGroupMaster(Controller.Constants.MasterConstants.CCGRP_MAST, 1);
                    break;
                case "M10-15-02":
                    openGroupMaster(Controller.Constants.MasterConstants.AGRP_MAST, 1);
                    break;
                // openBsMaster is a separate method from openBSMast, which M10-25-15 calls. C#
                // identifiers are case-sensitive, so the two are not interchangeable, and renaming
                // either one does not touch the other call site.
                case "M10-15-04":
                    openBsMaster();
                    break;
                // openFrmSchemeMaster is also reached from M10-25-14. Both codes open the same
                // thing with no arguments.
                case "M10-15-22":
                    openFrmSchemeMaster();
                    break;
                case "M10-16-03":
                    OpenfrmEWayBillConfig();
                    break;
                case "M10-16-04":
                    openfrmEmail();
                    break;
                // openCompStdDoc2 with argument 9 is a different method from openConfigStdDoc2,
                // which M10-17-117 calls with no arguments.
                case "M10-16-05":
                    openCompStdDoc2(9);
                    break;
                case "M10-16-06":
                    openPriceCategoryMaster();
                    break;
                // This exact call, with DS_MAST and 1, is repeated at M10-15-33. M10-15-34 uses
                // the same opener with MS_MAST instead.
                case "M10-16-07":
                    openDiscountMaster(Controller.Constants.MasterConstants.DS_MAST, 1);
                    break;
                case "M10-16-08":
                    openFrmCompConfigAccounts();
                    break;
                case "M10-16-09":
                    openGspCredentials();
                    break;
                case "M10-16-21":
                    openVchMastCaptions();
                    break;
                case "M10-16-22":
                    openDSC();
                    break;
                case "M10-16-23":
                    OpenConfigEventNoti();
                    break;
                case "M10-16-66":
                    openFrmItemDesc();
                    break;
                case "M10-16-47":
                    openFrmHSNDet();
                    break;
                case "M10-16-48":
                    openFrmGenTCSVouchers();
                    break;
                case "M10-16-49":
                    openFrmOrgSalePurcDet();
                    break;
                case "M10-16-45":
                    openFrmIntCalSlab();
                    break;
                case "M10-16-46":
                    openFrmMaxItemsInGrid();
                    break;
                case "M10-16-67":
                    openFrmCompConfigInv();
                    break;
                case "M10-16-61":
                    openFrmMasterRepNotes();
                    break;
                case "M10-16-62":
                    openFrmZALSAZOInputPrintOpt();
                    break;
                case "M10-16-63":
                    openFrmItemSNType();
                    break;
                case "M10-16-64":
                    openFrmLockBusy();
                    break;
                case "M10-16-65":
                    openFrmUserLoginSchedule();
                    break;
                case "M10-16-68":
                    openFrmSystemInfo();
                    break;
                case "M10-16-69":
                    openFrmGSTPortalLogin();
                    break;
                // Codes with the longer M10-16-80 prefix get no shared handling. Because matching
                // is exact, each full string needs its own case, and a prefix alone matches
                // nothing.
                case "M10-16-80-01":
                    openFrmMultipleAccountCreationbyGSTIN();
                    break;
                case "M10-16-80-02":
                    openFrmSMSFromExcel();
                    break;
                case "M10-16-80-03":
                    openFrmSendOfflineMsg();
                    break;
                case "M10-16-80-04":
                    openFrmOptions();
                    break;
                case "M10-16-80-05":
                    openFrmAccountMultipleAddress();
                    break;
                case "M10-16-80-06":
                    openFrmTakeBakup();
                    break;
                case "M10-16-80-07":
                    openFrmAllLedgerOpts();
                    break;
                case "M10-16-80-08":
                    openFrmMobileAppOnboarding();
                    break;
                case "M10-16-80-09":
                    openFrmCommissionDetails();
                    break;
                case "M10-16-80-10":
                    openFrmClearAccBal();
                    break;
                case "M10-16-80-11":
                    openFrmPartyRefAdjOptions();
                    break;
                case "M10-16-01":
                    openBillingShippingPopup();
                    break;
                // The three integer arguments are spread over several lines. This is the only call
                // to openVoucherNumberingPopup in this method, so its argument values live only
                // here.
                case "M10-16-02":
                    openVoucherNumberingPopup(2,
                                              9,
                                              258
                                              );
                    break;
                case "M05-01":
                    openItemMaster();
                    break;
                case "M10-15-27":
                    openUnitMaster();
                    break;
                // Six codes share openFrmShortMaster with the trailing arguments 0, 1, 0, and only
                // the MasterConstants value changes. M10-16-80-16 calls the same name with no
                // arguments, so the method accepts both a four-argument and an empty call.
                case "M10-15-08":
                    openFrmShortMaster(Controller.Constants.MasterConstants.COUNTRY_MAST, 0, 1, 0);
                    break;
                case "M10-15-23":
                    openFrmShortMaster(Controller.Constants.MasterConstants.STATE_MAST, 0, 1, 0);
                    break;
                case "M10-15-30":
                    openFrmShortMaster(Controller.Constants.MasterConstants.ACC_CATEGORY_MAST, 0, 1, 0);
                    break;
                case "M10-15-31":
                    openFrmShortMaster(Controller.Constants.MasterConstants.ITEM_CATEGORY_MAST, 0, 1, 0);
                    break;
                case "M10-15-15":
                    openFrmShortMaster(Controller.Constants.MasterConstants.MAST_SERIES_GRP_MAST, 0, 1, 0);
                    break;
                case "M10-15-32":
                    openFrmShortMaster(Controller.Constants.MasterConstants.BILL_REFGRP_MAST, 0, 1, 0);
                    break;
                case "M10-15-33":
                    openDiscountMaster(Controller.Constants.MasterConstants.DS_MAST, 1);
                    break;
                case "M10-15-34":
                    openDiscountMaster(Controller.Constants.MasterConstants.MS_MAST, 1);
                    break;
                case "M10-15-16":
                    openMcMast(1);
                    break;
                case "M10-15-06":
                    openCostCentreMaster(1);
                    break;
                // These two codes build a new ClearBillRef page directly with arguments 1 and
                // true, through the navigationService field. M10-16-11 instead goes through
                // openClearBillRef with 2 and false. A fresh page object is constructed on each
                // click of either code.
                case "M06-06-02-02":
                    navigationService.NavigateTo(new Views.ClearBillRef(1, true));
                    break;
                case "M10-16-10":
                    navigationService.NavigateTo(new Views.ClearBillRef(1, true));
                    break;
                case "M10-16-11":
                    openClearBillRef(2, false);
                    break;
                // Nine codes call openPendingRef with three integers. The last two arguments come
                // in pairs: (4,0) for -12 and -13, (5,0) for -14 and -15, (3,3) for -16 and -17,
                // (3,4) for -18 and -19, and (6,0) for -20. The first argument is different in
                // every one of the nine calls.
                case "M10-16-12":
                    openPendingRef(12, 4, 0);
                    break;
                case "M10-16-13":
                    openPendingRef(13, 4, 0);
                    break;
                case "M10-16-14":
                    openPendingRef(26, 5, 0);
                    break;
                case "M10-16-15":
                    openPendingRef(27, 5, 0);
                    break;
                case "M10-16-16":
                    openPendingRef(11, 3, 3);
                    break;
                case "M10-16-17":
                    openPendingRef(4, 3, 3);
                    break;
                case "M10-16-18":
                    openPendingRef(3, 3, 4);
                    break;
                case "M10-16-19":
                    openPendingRef(10, 3, 4);
                    break;
                case "M10-16-20":
                    openPendingRef(0, 6, 0);
                    break;
                // openOrderOpDet is also called from the M10-18-10 to M10-18-18 block with other
                // first arguments, and sometimes with a string as a second argument. This case
                // passes 0 alone.
                case "M10-16-52":
                    openOrderOpDet(0);
                    break;
                case "M10-16-41":
                    openfrmsearchhsn();
                    break;
                case "M10-16-42":
                    openEWayBillTypeSelf();
                    break;
                case "M10-16-43":
                    openEWayBillTypeOthers();
                    break;
                case "M10-16-32":
                    OpenfrmZALSAZOSetConfigFile();
                    break;
                case "M10-16-73-05":
                    openUploadVchToBDEP();
                    break;
                case "M10-16-24":
                    OpenItemMRP();
                    break;
                case "M10-16-25":
                    OpenItemTaxRate();
                    break;
                case "M10-16-27":
                    OpenItemSNPrintDetDocuments();
                    break;
                case "M10-16-28":
                    OpenItemSNPrintDetReports();
                    break;
                case "M10-16-29":
                    OpenGSTINAddDet();
                    break;
                case "M10-16-30":
                    OpenImportExcel();
                    break;
                case "M10-16-31":
                    OpenExportRep();
                    break;
                case "P04-01":
                    openLicensePage();
                    break;
                case "P04-03":
                    openHelpDesk();
                    break;
                case "M10-16-36":
                    openZALSAZOAutoGenAlias();
                    break;
                case "M10-16-37":
                    openSettlementConfig();
                    break;
                case "M10-16-38":
                    openGenericConfig();
                    break;
                case "M10-16-39":
                    openBCEncodeNumConfig();
                    break;
                case "M10-16-40":
                    OpenSTPTMultiTaxAcc("Local");
                    break;
                case "M10-16-44":
                    openGSTAutomationUtilities();
                    break;
                case "M10-16-56":
                    openUpdateCriticalLevel();
                    break;
                case "M10-16-57":
                    openBCMain();
                    break;
                case "M10-16-58":
                    openZALSAZOMain();
                    break;
                case "M10-16-59":
                    openRebuild();
                    break;
                case "M10-16-60":
                    openRegenDualVch();
                    break;
                case "M10-11-03-01-01":
                    openFrmExportMastData();
                    break;
                case "M10-11-03-01-02":
                    openFrmExportData();
                    break;
                case "M10-11-03-02":
                    OpenImportData();
                    break;
                case "M10-16-34":
                    OpenItemCriticalLevels();
                    break;
                // This opener is given its own code as a literal string. If the case label is ever
                // changed, the argument does not follow, and the two must be edited together.
                case "M10-17-01":
                    openSelectEWayBillVchs("M10-17-01");
                    break;
                case "M10-17-02":
                    openImportInvVch();
                    break;
                case "M10-17-03":
                    openFrmBLSDet();
                    break;
                case "M10-17-04":
                    openFrmCashBankCols();
                    break;
                case "M10-17-05":
                    openFrmImportAccBillOpRef();
                    break;
                case "M10-17-06":
                    openFrmBBdetails();
                    break;
                // Exact matching keeps longer codes apart from shorter ones. For example,
                // "M10-17-300" here does not match "M10-17-30", which opens openDemoActivationOTP,
                // even though one string starts with the other.
                case "M10-17-300":
                    openFrmCompConfigEnterpriseFeatures();
                    break;
                case "M10-17-301":
                    openFrmVoucherApproval();
                    break;
                case "M10-17-302":
                    openFrmMasterApproval();
                    break;
                case "M10-17-303":
                    openFrmConfigTriggers();
                    break;
                case "M10-17-304":
                    openFrmGetItemPriceBranchWise();
                    break;
                case "M10-17-305":
                    openFrmBranchwiseOpBal();
                    break;
                case "M10-17-07":
                    openFrmItemParameterCriticalLevels();
                    break;
                case "M10-17-08":
                    openFrmQuestion();
                    break;
                case "M10-17-09":
                    openFrmOFPrintingVchSeries();
                    break;
                case "M10-17-10":
                    openFrmMultipleVchSeries();
                    break;
                case "M10-17-11":
                    openVoucherSeriesConfig();
                    break;
                case "M10-17-12":
                    openVoucherAuditConfig();
                    break;
                case "M10-17-13":
                    openInvoiceConfig();
                    break;
                case "M10-17-14":
                    openImportVchFromCloud();
                    break;
                case "M10-17-15":
                    openImportWarehouseOpStock();
                    break;
                case "M10-17-16":
                    openBalSheetOpts();
                    break;
                case "M10-17-17":
                    openGSTInDrCrNote();
                    break;
                case "M10-17-18":
                    openConfigPrintReports();
                    break;
                case "M10-17-19":
                    openBCPrintSingle();
                    break;
                case "M10-17-20":
                    openImportVchFromBDEP();
                    break;
                case "M10-17-21":
                    openCarryPDCFromLastYear();
                    break;
                case "M10-17-22":
                    openGSTINDet();
                    break;
                case "M10-17-23":
                    openImportApprovalFromCloudSync();
                    break;
                case "M10-17-24":
                    openAdvanceRCMJV();
                    break;
                case "M10-17-25":
                    openDownloadGSTReturns();
                    break;
                case "M10-17-26":
                    openBDEPChangeForCS();
                    break;
                case "M10-17-27":
                    openTDSMast();
                    break;
                case "M10-17-29":
                    openDemoActivation();
                    break;
                case "M10-17-30":
                    openDemoActivationOTP();
                    break;
                case "M10-17-31":
                    openPrintConfigInvoice();
                    break;
                case "M10-17-32":
                    openPrintConfigAccounting();
                    break;
                case "M10-17-33":
                    openPrintConfigInventory();
                    break;
                case "M10-17-34":
                    openSMSConfig();
                    break;
                case "M10-17-35":
                    openEmailConfig();
                    break;
                case "M10-17-36":
                    openNotificationConfig();
                    break;
                case "M10-17-37":
                    openTDSInfoPage();
                    break;
                case "M10-17-38":
                    openTDSInfoExpenseAccPage();
                    break;
                // The three-digit suffixes -200 and -201 sit among the two-digit ones.
                // openTDSInfoTaxAcc is also called from M10-18-28.
                case "M10-17-200":
                    openTDSInfoTaxAcc();
                    break;
                case "M10-17-201":
                    openTDSSetUp();
                    break;
                case "M10-17-39":
                    openManageRDPUserPage();
                    break;
                // Codes -40 to -51 form twelve cases. Four suffixes (Information, Warning,
                // Success, Attention) are repeated across three method families: open2Option,
                // open3Option and open3OptionsBig. Each code calls exactly one of these twelve
                // methods.
                case "M10-17-40":
                    open2OptionInformation();
                    break;
                case "M10-17-41":
                    open2OptionWarning();
                    break;
                case "M10-17-42":
                    open2OptionSuccess();
                    break;
                case "M10-17-43":
                    open2OptionAttention();
                    break;
                case "M10-17-44":
                    open3OptionInformation();
                    break;
                case "M10-17-45":
                    open3OptionWarning();
                    break;
                case "M10-17-46":
                    open3OptionSuccess();
                    break;
                case "M10-17-47":
                    open3OptionAttention();
                    break;
                case "M10-17-48":
                    open3OptionsBigInformation();
                    break;
                case "M10-17-49":
                    open3OptionsBigWarning();
                    break;
                case "M10-17-50":
                    open3OptionsBigSuccess();
                    break;
                case "M10-17-51":
                    open3OptionsBigAttention();
                    break;
                case "M10-17-52":
                    openFrmVchNumConfigBulk();
                    break;
                case "M10-17-53":
                    openFrmVchConfigChild();
                    break;
                case "M10-17-54":
                    openFrmUserProfile();
                    break;
                case "M10-17-55":
                    openFrmSuperUser();
                    break;
                case "M10-17-58":
                    openSelectOF();
                    break;
                case "M10-17-59":
                    openUploadMobileData();
                    break;
                case "M10-17-60":
                    openUploadMobileDataIncrSummary();
                    break;
                case "M10-17-61":
                    openBBDetailsOfOpBal();
                    break;
                case "M10-17-62":
                    openUpdateMasterBalances();
                    break;
                case "M10-17-63":
                    openOptionsGST();
                    break;
                case "M10-17-64":
                    openFrmMenuRight();
                    break;
                case "M10-17-65":
                    openValidateGSTIN();
                    break;
                case "M10-17-66":
                    openShowExImpSummary();
                    break;
                case "M10-17-67":
                    openCancelNarration();
                    break;
                case "M10-17-68":
                    openItemLedgerPosting();
                    break;
                case "M10-17-69":
                    openBillSundryLedgerPosting();
                    break;
                case "M10-17-70":
                    openUserListing(false);
                    break;
                case "M10-17-71":
                    openCreditLimit();
                    break;
                case "M10-17-72":
                    openTagSch3Acc();
                    break;
                case "M10-17-73":
                    openBudgetTarget();
                    break;
                case "M10-17-74":
                    openDepreciation();
                    break;
                case "M10-17-75":
                    openNotes();
                    break;
                case "M10-17-76":
                    openPaymentQRCode();
                    break;
                case "M10-17-77":
                    openB2CQRCode();
                    break;
                case "M10-17-78":
                    openCreateDefaultGSTMaster();
                    break;
                case "M10-17-79":
                    openConfigNoteImageAccount();
                    break;
                case "M10-17-80":
                    openConfigNoteImageInventory();
                    break;
                case "M10-17-81":
                    openSerialNumberConfig();
                    break;
                case "M10-17-82":
                    openPhysicalStock();
                    break;
                case "M10-17-83":
                    openConfigStdDoc1();
                    break;
                case "M10-17-84":
                    openBulkPaymentPage();
                    break;
                case "M10-17-85":
                    openBatchAtItemEntry();
                    break;
                case "M10-17-86":
                    openWarningConfigPage();
                    break;
                case "M10-17-87":
                    openMrpWiseStockPage();
                    break;
                case "M10-17-88":
                    openBatchDetailsPage();
                    break;
                case "M10-17-89":
                    openMastConfigPage();
                    break;
                case "M10-17-90":
                    openBdepConfigPage();
                    break;
                case "M10-17-91":
                    openVatGstConfigPage();
                    break;
                case "M10-17-92":
                    openPRFormatNamePage();
                    break;
                case "M10-17-93":
                    openImportVchFromCloudSyncPage();
                    break;
                case "M10-17-94":
                    openImportItemMCOpStockPage();
                    break;
                case "M10-17-95":
                    openAgeingSlabPage(9);
                    break;
                case "M10-17-96":
                    openBalanceSheetOptPage();
                    break;
                case "M10-17-97":
                    openGSTInDrCrNotePage();
                    break;
                case "M10-17-98":
                    openHardwareConfigPage();
                    break;
                case "M10-17-99":
                    openConfigPrintReportsPage();
                    break;
                // openRestorePage is also reached from M10-17-139. The profile and super-user
                // pages below are likewise shared with M10-19-02 and M10-19-01.
                case "M10-17-100":
                    openRestorePage();
                    break;
                case "M10-17-102":
                    openUserProfilePage();
                    break;
                case "M10-17-103":
                    openSuperUserPage();
                    break;
                case "M10-17-104":
                    openRegenDualVchPage();
                    break;
                case "M10-17-105":
                    openGSTInfoPage();
                    break;
                case "M10-17-106":
                    openTransporterIDPage();
                    break;
                case "M10-17-107":
                    openCopyVouchersPage();
                    break;
                // This duplicates the M10-15-01 case exactly, with the same label and 1.
                case "M10-17-108":
                    openAccountOthers("Account", 1);
                    break;
                case "M10-17-109":
                    openPurchaseBillDetails();
                    break;
                case "M10-17-110":
                    openExportShippingBillDetails();
                    break;
                // openConfigStdDoc is the target of four codes: M10-17-118, -111, -116 and
                // M10-18-43. Their labels are not adjacent, so finding every path to it means
                // searching the whole switch.
                case "M10-17-118":
                    openConfigStdDoc();
                    break;
                case "M10-17-111":
                    openConfigStdDoc();
                    break;
                case "M10-17-112":
                    openConfigGSTSum();
                    break;
                case "M10-17-113":
                    OpenBillRefPrintDetDocuments();
                    break;
                case "M10-17-115":
                    openItemsPrintingDetails();
                    break;
                case "M10-17-116":
                    openConfigStdDoc();
                    break;
                case "M10-17-117":
                    openConfigStdDoc2();
                    break;
                case "M10-17-119":
                    openUpdateTransportDetails();
                    break;
                case "M10-17-136":
                    openXMPPVchReview();
                    break;
                case "M10-17-137":
                    openHSNSACDescPage();
                    break;
                case "M10-17-138":
                    openBackupMasterPage();
                    break;
                case "M10-17-139":
                    openRestorePage();
                    break;
                case "M10-17-140":
                    openRepoptionPage();
                    break;
                // openDataFreeze is reached from M10-17-141, M10-14-08 and M10-25-19. M10-25-20
                // calls the separate selective method instead.
                case "M10-17-141":
                    openDataFreeze();
                    break;
                // These two codes construct frmIntCalSlabs directly, with 2 and 1, through
                // NavigationService.Instance rather than the navigationService field used for
                // ClearBillRef. M10-16-45 calls openFrmIntCalSlab, which is a different member.
                case "M10-17-142":
                    NavigationService.Instance.NavigateTo(new Views.frmIntCalSlabs(2));
                    break;
                case "M10-17-143":
                    NavigationService.Instance.NavigateTo(new Views.frmIntCalSlabs(1));
                    break;
                case "M10-14-08":
                    openDataFreeze();
                    break;
                // openMappingOfMasters is also called from M10-25-28.
                case "M10-14-11":
                    openMappingOfMasters();
                    break;
                case "M10-20-01":
                    openSubLedgerDetails();
                    break;
                case "M10-20-02":
                    openItemsPrintingDetails();
                    break;
                case "M10-20-03":
                    openConfigUserBackDate();
                    break;
                case "M10-20-04":
                    openGSTOnAdvance();
                    break;
                case "M10-20-05":
                    openMCOpStock();
                    break;
                case "M10-20-06":
                    openGenerateAutoItemSerialNumbers();
                    break;
                case "M10-20-07":
                    openConfigImportingBankStatement();
                    break;
                case "M10-20-09":
                    openChangeFY();
                    break;
                case "M10-20-11":
                    openImportBankStatement();
                    break;
                case "M10-20-12":
                    openOptionalFields();
                    break;
                case "M10-20-13":
                    openCompConfigTDS();
                    break;
                case "M10-20-41":
                    openFrmTransportFullForm();
                    break;
                case "M10-20-42":
                    openFrmTransportBasic();
                    break;
                case "M10-20-43":
                    openFrmTransportEInvoiceOnly();
                    break;
                case "M10-20-15":
                    openConfigPRRep3();
                    break;
                case "M10-20-16":
                    openGetItemMC();
                    break;
                case "M10-20-17":
                    openConfigStockParamValues();
                    break;
                case "M10-20-33":
                    openZALSAZOBarcodeStructure();
                    break;
                case "M10-20-34":
                    openSelectMast();
                    break;
                case "M10-20-35":
                    openAutoBankReconciliation();
                    break;
                case "M10-20-36":
                    openConfigVSGroup();
                    break;
                case "M10-20-37":
                    openSoftLockRegRegistration();
                    break;
                case "M10-20-39":
                    openFrmHelpHotKeys();
                    break;
                case "M10-20-40":
                    openFrmGetLicenseFile();
                    break;
                case "M10-20-70":
                    openFrmDND();
                    break;
                case "M10-20-44":
                    openCompConfigGeneral();
                    break;
                case "M10-25-01":
                    openGSTReturnDashboard(136);
                    break;
                case "M10-25-03":
                    openCCAccOpBals();
                    break;
                case "M10-25-04":
                    openfrmDirectMail();
                    break;
                case "M10-25-06":
                    openfrmConfigPRRep();
                    break;
                // Here M10-25-09 appears before M10-25-08. Case order does not affect dispatch, so
                // codes can be added anywhere in the switch.
                case "M10-25-09":
                    openConfigAutoRoundOff();
                    break;
                case "M10-25-08":
                    openConfigBankFeed();
                    break;
                case "M10-25-12":
                    openfrmConfigSMS();
                    break;
                case "M10-25-13":
                    openGSTR2InvoiceTagging();
                    break;
                case "M10-25-14":
                    openFrmSchemeMaster();
                    break;
                case "M10-25-16":
                    openfrmCarryITCEntriesToBeTagged();
                    break;
                case "M10-25-17":
                    openfrmCarryPendingBankEntries();
                    break;
                // openBSMast is distinct from openBsMaster at M10-15-04, as noted there.
                case "M10-25-15":
                    openBSMast();
                    break;
                case "M10-25-18":
                    openFrmShoPopUpMsg();
                    break;
                case "M10-25-19":
                    openDataFreeze();
                    break;
                case "M10-25-20":
                    openFrmDataFreezeSelective();
                    break;
                case "M10-25-24":
                    openFrmPickMRP();
                    break;
                case "M10-25-26":
                    openClrDate();
                    break;
                case "M10-25-27":
                    openFrmPhyStkSubDet();
                    break;
                case "M10-25-22":
                    openFrmSelMast();
                    break;
                case "M10-25-25":
                    openFrmOrderOpDet();
                    break;
                case "M10-25-28":
                    openMappingOfMasters();
                    break;
                case "M10-25-33":
                    openPrinterSetting();
                    break;
                case "M10-25-32":
                    openFrmItemDiscount();
                    break;
                case "M10-25-53":
                    openCreateVATGSTPage();
                    break;
                case "M10-20-18":
                    openShowLastTran();
                    break;
                case "M10-20-19":
                    openFilterOptions();
                    break;
                case "M10-25-31":
                    openFrmSelForVchDel();
                    break;
                case "M10-25-34":
                    openUpdateBalSheetStock();
                    break;
                case "M10-25-35":
                    openEventNotificationConfig();
                    break;
                case "M10-25-36":
                    openImportVchFromBDEPDet();
                    break;
                // openUploadVchToBDEP is also reached from M10-16-73-05.
                case "M10-25-40":
                    openUploadVchToBDEP();
                    break;
                case "M10-20-20":
                    openPrinterCommands();
                    break;
                case "M10-20-21":
                    openGDriveBackupDetBONL();
                    break;
                case "M10-20-22":
                    openSendSMS();
                    break;
                case "M10-20-23":
                    openMobileUserPreference();
                    break;
                case "M10-20-24":
                    openBCFormat();
                    break;
                case "M10-20-25":
                    openGSTAdvanceRefAdjust();
                    break;
                case "M10-20-26":
                    openConfigPRRep4();
                    break;
                case "M10-20-27":
                    openChangePassBDEP();
                    break;
                case "M10-20-28":
                    openCSUserRights();
                    break;
                case "M10-20-29":
                    openConfigStdDoc3();
                    break;
                case "M10-20-30":
                    openSelectRefNo();
                    break;
                case "M10-20-31":
                    openSearchMenu();
                    break;
                case "M10-20-32":
                    openShowPendingRefs();
                    break;
                case "M10-25-54":
                    openGeneralSettings();
                    break;
                case "M10-16-80-12":
                    openConfigVchOF();
                    break;
                case "M10-16-80-13":
                    openConfigParamStruct();
                    break;
                case "M10-16-80-14":
                    openFrmQuestion3();
                    break;
                // openFrmExportData duplicates the M10-11-03-01-02 target. openFrmExportMastData
                // at M10-16-80-28 duplicates M10-11-03-01-01.
                case "M10-16-80-15":
                    openFrmExportData();
                    break;
                // This is the empty-argument form of the call used with four arguments by the
                // M10-15 short-master codes.
                case "M10-16-80-16":
                    openFrmShortMaster();
                    break;
                case "M10-16-80-19":
                    openFrmRewrite();
                    break;
                case "M10-16-80-20":
                    openFrmBDEPID();
                    break;
                case "M10-16-80-21":
                    openFrmUploadMobileDataIncrSummary();
                    break;
                case "M10-16-80-23":
                    openFrmMultiBoolOptions();
                    break;
                case "M10-16-80-24":
                    openFrmZALSAZOFormat();
                    break;
                case "M10-16-80-25":
                    openConfigEPayemnt();
                    break;
                case "M10-16-80-26":
                    openConfigPRRep1();
                    break;
                case "M10-16-80-28":
                    openFrmExportMastData();
                    break;
                case "M10-16-80-29":
                    openConfigBackup();
                    break;
                case "M10-16-80-30":
                    openFrmUploadVoucherImages();
                    break;
                case "M10-16-80-31":
                    openFrmUploadMasterImages();
                    break;
                case "M10-16-80-32":
                    openFrmBarcodeStructure();
                    break;
                case "M10-16-80-33":
                    openFrmGSTCreateChallan();
                    break;
                case "M10-16-80-34":
                    openFrmDepreciation();
                    break;
                case "M10-16-80-35":
                    openFrmCreditLimit();
                    break;
                case "M10-16-80-36":
                    openFrmTagSchIIIAccounts();
                    break;
                case "M10-16-80-17":
                    openConfigPRRep2();
                    break;
                case "M10-16-80-18":
                    openFrmPrintFromGridOptions();
                    break;
                case "M10-18-01":
                    openListofHolidays();
                    break;
                case "M10-18-02":
                    openItemSNStruct();
                    break;
                case "M10-18-03":
                    openItemSNQtyIn();
                    break;
                case "M10-18-04":
                    openItemSNQtyOut();
                    break;
                case "M10-18-05":
                    openValidateHSN();
                    break;
                case "M10-18-06":
                    openSelectPendingOrder();
                    break;
                case "M10-18-07":
                    openShowImage();
                    break;
                case "M10-18-08":
                    openGetVchMastType();
                    break;
                case "M10-18-09":
                    openUploadImages();
                    break;
                // The M10-18-10 to M10-18-14 codes pass 12, 13, 26, 27 and 31. The M10-18-15 to
                // M10-18-18 codes pass 0 with a second string argument, so openOrderOpDet accepts
                // one or two arguments.
                case "M10-18-10":
                    openOrderOpDet(12);
                    break;
                case "M10-18-11":
                    openOrderOpDet(13);
                    break;
                case "M10-18-12":
                    openOrderOpDet(26);
                    break;
                case "M10-18-13":
                    openOrderOpDet(27);
                    break;
                case "M10-18-14":
                    openOrderOpDet(31);
                    break;
                case "M10-18-15":
                    openOrderOpDet(0, "Sales Challan");
                    break;
                case "M10-18-16":
                    openOrderOpDet(0, "Purchase Challan");
                    break;
                case "M10-18-17":
                    openOrderOpDet(0, "Sales Return Challan");
                    break;
                case "M10-18-18":
                    openOrderOpDet(0, "Purchase Return Challan");
                    break;
                case "M10-18-19":
                    openOrderDet();
                    break;
                case "M10-18-20":
                    openRCMRef();
                    break;
                // Two codes share openHardDiskConfig and differ only in the boolean argument.
                case "M10-18-21":
                    openHardDiskConfig(true);
                    break;
                case "M10-18-22":
                    openHardDiskConfig(false);
                    break;
                case "M10-18-23":
                    openCheckUser();
                    break;
                case "M10-18-24":
                    openUserMasterControls();
                    break;
                case "M10-18-25":
                    openGetVchSeries();
                    break;
                case "M10-18-26":
                    openChangePassword();
                    break;
                case "M10-18-27":
                    openBlockBDEPID();
                    break;
                case "M10-18-28":
                    openTDSInfoTaxAcc();
                    break;
                case "M10-18-29":
                    openSelMastforDeletion();
                    break;
                case "M10-18-30":
                    openPriceChangeConfig();
                    break;
                case "M10-18-31":
                    openPrintingOfDocuments();
                    break;
                case "M10-18-32":
                    openShowLastTransactions();
                    break;
                case "M10-18-33":
                    openInputSettlementBillingDetVchWise();
                    break;
                case "M10-18-34":
                    openInputSettlementBillingDetDateWise();
                    break;
                // openUpdateTransportDet with 9 is separate from the parameterless
                // openUpdateTransportDetails called at M10-17-119.
                case "M10-18-35":
                    openUpdateTransportDet(9);
                    break;
                case "M10-18-36":
                    openBCPrintFromVchDirect();
                    break;
                case "M10-18-37":
                    openGenEPaymentFile();
                    break;
                case "M10-18-38":
                    openIMSSummary();
                    break;
                case "M10-18-39":
                    openBrokerConfig();
                    break;
                case "M10-18-40":
                    openIMSInvoiceTaggingPartyWise();
                    break;
                case "M10-18-41":
                    openIMSInvoiceTaggingDateWise();
                    break;
                case "M10-18-42":
                    openMobileUserConfig();
                    break;
                case "M10-18-43":
                    openConfigStdDoc();
                    break;
                case "M10-18-44":
                    openReceiptAccVchSingleEntry();
                    break;
                case "M10-18-45":
                    openPymtAccVchSingleEntry();
                    break;
                // openFrmConfigVchOF is a different member from openConfigVchOF, which
                // M10-16-80-12 calls.
                case "M10-25-07":
                    openFrmConfigVchOF();
                    break;
                case "M10-16-50":
                    openVoucherSeriesConfigPopup();
                    break;
                case "M10-16-95":
                    openWarningConfiguration();
                    break;
                // User Rights Code
                case "M10-19-01":
                    // Both user-rights codes reuse pages also opened by M10-17-103 and M10-17-102.
                    openSuperUserPage();
                    break;
                case "M10-19-02":
                    openUserProfilePage();
                    break;
                // The default branch handles any code with no label, and a null code. It sets
                // _navigationHandled to false with no message to the user, after the hourglass
                // call and the history push have already run. Matched cases never assign
                // _navigationHandled in this method, so on those paths it keeps its previous
                // value. Here, return and break have the same effect because nothing follows the
                // switch.
                default:
                    _navigationHandled = false;
                    return;
            }
        }
        /// <summary>
        /// The method returns false only when the status is Critical, after telling the user and
        /// requesting shutdown. Warning and every other severity return true, so the caller
        /// continues.
        /// </summary>
        private bool checkDriveSpaceOrShutdown()
        {
            // The severity and the message text both come from CommonFnc. This method only
            // branches on Severity and passes Message through unchanged.
            var status = CommonFnc.CheckDriveSpaceStatus();

            if (status.Severity == CommonFnc.DriveSpaceSeverity.Critical)
            {
                // The synchronous call waits until the user presses OK. This is why the message is
                // fully seen before Shutdown is requested on the next line.
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention, "Insufficient Drive Space",
                    status.Message, "OK");
                // The null-conditional call skips shutdown when Application.Current is null.
                // Requesting shutdown does not end this method, so the false return is what tells
                // the caller not to go on with its work.
                Application.Current?.Shutdown();
                return false;
            }

            // A warning uses the same blocking message call with a different type and title.
            // Unlike the critical branch, it then falls through to return true, so the caller
            // proceeds after OK.
            if (status.Severity == CommonFnc.DriveSpaceSeverity.Warning)
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Warning, "Low Drive Space",
                    status.Message, "OK");
            }

            // This is reached on Warning after its message, and directly for any severity that is
            // neither Critical nor Warning.
            return true;
        }
    }
}
