/*
 * Routes a leaf menu selection to the form, report or launcher tied to its menu code.
 * OnMenuItemSelected skips parent items and any selection made while the top bar reports an
 * exclusive operation, shows the form-open hourglass, and stores the item's path and node key in
 * FavoritesService. Codes holding a colon are split into a base code, a form type and optional
 * numeric arguments, and a few of those open parameterised forms straight away. Every remaining
 * code is pushed to the side-bar history, passed through a GST gate when it starts with M07, and
 * matched in one large switch. The shared flag _navigationHandled is set true before routing and
 * set back to false only by the switch's default branch.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Controller.Constants;
using Domain.Enums;
using VchType = Domain.Enums.VchType;
using Domain.Users.Policies;
using Presentation.Authorization;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Handles a side-bar selection. The sender is never read; the item's code alone decides
        /// the destination. Matching uses exact string equality, so a code that differs from a
        /// label by case, spacing or an extra suffix falls to the default branch. The method
        /// returns nothing, and its outcome is left in _navigationHandled.
        /// </summary>
        private void OnMenuItemSelected(object sender, SideBarItemViewModel item)
        {
            // Returning here, before any other step, means a parent node does not trigger
            // ShowFormOpenHourglass, leaves FavoritesService untouched and keeps
            // _navigationHandled at whatever value the previous selection left.
            if (item.HasChildren)
                return;

            // Like the parent-node check, this comes before the hourglass. A click rejected during
            // an exclusive operation therefore never calls ShowFormOpenHourglass and does not
            // change _navigationHandled.
            if (TopBarViewModel.exclusiveOperationInProgress())
                return;

            // Called before the code is even inspected. The hourglass is shown for every leaf that
            // passes the two guards above, including codes that later hit the GST gate, the
            // default branch or an information popup.
            ShowFormOpenHourglass();

            // A null code skips the favourites bookkeeping, but the method still goes on. The
            // colon check is false, PushSideBarCode receives null, and the switch on a null string
            // falls to default, which sets _navigationHandled to false.
            if (item.Code != null)
            {
                // The path and key are recorded before any routing. They are set even when the
                // code later matches no case or is stopped by the GST gate.
                FavoritesService.CurrentNavigationPath = item.GetFullPath();
                // The node key is the menu code with "-L" appended, so "M02-01" becomes
                // "M02-01-L". For a colon code such as "M10-12-04:DateWise" the key is
                // "M10-12-04:DateWise-L", because the whole code is used here before it is split.
                FavoritesService.CurrentNodeKey = item.Code + "-L";
                // Every leaf selection with a code writes the same fixed value 200, whichever menu
                // the item belongs to.
                FavoritesService.CurrentRectype = 200;
            }

            // Dynamic form launch for Account Wise vouchers
            // MenuCode format: "M10-12-04:AcWise" or "M10-12-04:DateWise" or "M02-06-02-01:BillWise"
            if (item.Code != null && item.Code.Contains(":"))
            {
                // Split has no count limit, so every colon starts a new part. "M11-10-01:Doc2:7:1"
                // yields four parts: "M11-10-01", "Doc2", "7" and "1". Because the Contains check
                // passed, the array always holds at least two entries.
                string[] parts = item.Code.Split(':');
                string baseMenuCode = parts[0];
                // formType is the text between the first and second colon. For "M10-12-04:AcWise"
                // it is "AcWise", and for "A:VchNum:5:2" it is "VchNum".
                string formType = parts.Length > 1 ? parts[1] : "";
                // Only the exact text "DateWise" selects SettlementBillingFormType.DateWise.
                // "AcWise", "Doc", an empty segment or any other text all map to AcWise. The value
                // is computed for every colon code but is read only by the two
                // settlement-and-billing branches below.
                SettlementBillingFormType stgType = formType == "DateWise" ? SettlementBillingFormType.DateWise : SettlementBillingFormType.AcWise;

                // One trailing "-L" or "-F" is removed from the base, so "M10-12-07-F:DateWise"
                // still matches "M10-12-07". Only a single suffix is stripped, and only from the
                // base part, never from the segments after the colon.
                if (baseMenuCode.EndsWith("-L") || baseMenuCode.EndsWith("-F"))
                    baseMenuCode = baseMenuCode.Substring(0, baseMenuCode.Length - 2);

                // The branches are tried from top to bottom and the first match wins. A base of
                // M10-12-04 or M10-12-07 opens the settlement form whatever the form type is, so
                // "M10-12-04:VchNum:5:2" never reaches the VchNum branch.
                if (baseMenuCode == "M10-12-04")
                {
                    // Each direct branch sets the flag and returns at once. These forms therefore
                    // bypass PushSideBarCode, the GST gate and the switch entirely.
                    _navigationHandled = true;
                    // Worked case: "M10-12-04:DateWise" constructs
                    // FrmInputSettlementAndBillingDet(1, DateWise). The plain code "M10-12-04" has
                    // no colon; it goes through the switch to openInputSettlementBillingDet(1,
                    // TaxInvoice).
                    navigationService.NavigateTo(new Views.FrmInputSettlementAndBillingDet(1, stgType));
                    return;
                }
                else if (baseMenuCode == "M10-12-07")
                {
                    _navigationHandled = true;
                    // Same pattern with first argument 4. The plain code "M10-12-07" instead
                    // reaches openInputSettlementBillingDet(4, TaxInvoice) in the Misc.Ops cases.
                    navigationService.NavigateTo(new Views.FrmInputSettlementAndBillingDet(4, stgType));
                    return;
                }
                else if (formType == "VchNum" && parts.Length >= 4 && int.TryParse(parts[2], out int vtypeV1) && int.TryParse(parts[3], out int voucherBk))
                {
                    _navigationHandled = true;
                    // The first argument is always 2 on this path. Only the second and third
                    // arguments come from the menu code.
                    navigationService.NavigateTo(new Views.VoucherNumbering(2, vtypeV1, voucherBk));
                    return;
                }
                else if (baseMenuCode == "M11-10-01" && formType == "Doc" && parts.Length >= 3 && int.TryParse(parts[2], out int docVtype))
                {
                    _navigationHandled = true;
                    navigationService.NavigateTo(new Views.FrmConfigStdDoc(docVtype));
                    return;
                }
                else if (baseMenuCode == "M11-10-01" && formType == "Doc1" && parts.Length >= 3 && int.TryParse(parts[2], out int docVtype1))
                {
                    _navigationHandled = true;
                    navigationService.NavigateTo(new Views.frmConfigStdDoc1(docVtype1));
                    return;
                }
                else if (baseMenuCode == "M11-10-01" && formType == "Doc2" && parts.Length >= 4 && int.TryParse(parts[2], out int docVtype2) && int.TryParse(parts[3], out int copyType))
                {
                    _navigationHandled = true;
                    navigationService.NavigateTo(new Views.frmConfigStdDoc2(docVtype2, copyType));
                    return;
                }
            }

            // A colon code that none of the direct branches accepted arrives here with its full
            // text, colon and arguments included, and is treated like any other code. The flag is
            // set before the switch and only the default case clears it. Explicit empty cases and
            // popup-only cases therefore still count as handled.
            _navigationHandled = true;

            // The code is pushed to the side-bar history before the GST gate and before the
            // switch. Codes that are then blocked, or that match no case, are still recorded.
            NavigationService.Instance.PushSideBarCode(item.Code);

            // The null-conditional makes a null code count as not starting with M07.
            // gstGateBlocked is consulted only for M07 codes. When it blocks, the method returns
            // with _navigationHandled already true and the code already pushed.
            if ((item.Code?.StartsWith("M07") ?? false) && gstGateBlocked())
                return;

            // Most cases call one opener and break, and stacked labels share one opener. A null
            // code matches no label and goes to default.
            switch (item.Code)
            {
                #region Import/Export

                case "M10-11-03-01-01":
                    openFrmExportMastData();
                    break;
                case "M10-11-03-01-02":
                    openFrmExportData();
                    break;
                // The two stacked labels run the same statement, and OpenImportData is called with
                // no arguments for either code.
                case "M10-11-03-02":   // Import From BUSY Guest (FY-restricted, all BC downloaded vouchers)
                case "M10-16-33":      // Import From BusyAndroid Export (unrestricted, returns FY-excluded records with confirm)
                    OpenImportData();
                    break;
                case "M06-05-03":
                    openSmartBankReco();
                    break;
                // Goes to the same handler as M10-11-03-01-02, and the next case to the same
                // handler as M10-11-03-01-01.
                case "M10-16-80-15":   // Old: Export TO BUSY Guest
                    openFrmExportData();
                    break;
                case "M10-16-80-28":   // Old: Export Accounting Master Data
                    openFrmExportMastData();
                    break;
                // Opens the same listing as the Bill-To Ship-To Master entry M10-15-22; both pass
                // the integer value of DbTables.tacplcodeMast.
                case "M10-25-14":
                    openMastListing((int)DbTables.tacplcodeMast);
                    break;


                #endregion

                // The approval and OCR entries sit outside any region. M10-90 calls a static
                // launcher on Helpers.OcrBatchLauncher rather than an opener of this class.
                case "M10-31":
                    openFrmApproval();
                    break;
                case "M10-90":
                    Helpers.OcrBatchLauncher.OpenDashboard();
                    break;


                #region Dashboard menu

                case "M01-03":
                    // Passes the literal arguments "Customer", 1 and 116 straight to
                    // openAccountMaster; nothing is taken from the menu item.
                    openAccountMaster("Customer", 1, 116);
                    break;
                case "M01-01":
                    createSaleInvoice();
                    break;
                case "M01-02":
                    createPurchaseBill();
                    break;
                case "M01-04":
                    openItemMaster();
                    break;
                case "M01-05":
                    createReceipt();
                    break;
                case "M01-06":
                    openStockJournalForm();
                    break;
                case "M11-12-12":
                    // The M11-12-12/M11-12-13 pair and the M10-21-01/M10-21-02 pair pass the same
                    // two integers in the same order: 9 for the first code and 2 for the second.
                    openPIRConfig(9);
                    break;
                case "M11-12-13":
                    openPIRConfig(2);
                    break;
                case "M10-21-01":
                    openQtySlabDiscount(9);
                    break;
                case "M10-21-02":
                    openQtySlabDiscount(2);
                    break;
                case "M01-07":
                    openMultiBranchDetails();
                    break;
                // M01-08 and M10-30 call two different openers, openAccess2Sql and
                // openAccess2SqlFromAccess.
                case "M01-08":
                    openAccess2Sql();
                    break;
                case "M01-09":
                    openFrmUploadVoucherImages();
                    break;

                case "M10-30":
                    openAccess2SqlFromAccess();
                    break;
                case "M10-11-09":
                    // The import entries M10-11-09 and M10-11-10 are started through
                    // DashBoardViewModel rather than by a method of this class.
                    DashBoardViewModel.ImportTally2Busy();
                    break;
                case "M10-11-10":
                    DashBoardViewModel.ImportMarg2Busy();
                    break;

                case "M10-11-06-01":
                    openDataSyncBulkMasters();
                    break;
                case "M10-11-06-02":
                    openDataSyncBulkVouchers();
                    break;

                #endregion

                #region Sales module

                case "M02-01":
                    openSalesInvoice();
                    break;
                case "M02-02":
                    openSalesReturn();
                    break;
                case "M02-03":
                    openQuotation();
                    break;
                case "M02-04":
                    openSalesOrder();
                    break;
                case "M02-05":
                    openDeliveryChallan();
                    break;
                case "M02-06-01":
                    openCreateModify();
                    break;
                case "M02-06-02":
                    openUpdate();
                    break;
                case "M02-06-02-01":
                    // The first argument takes the values 1 to 4 and the second chooses the
                    // voucher type. In the sales block, the codes ending -01, -03, -04 and -05
                    // pass 1, 2, 4 and 3. The menu order does not follow the numbering, so match
                    // by argument, not position, when adding entries.
                    openInputSettlementBillingDet(1, (int)VchType.TaxInvoice);
                    break;
                case "M02-06-02-02":
                    openUpdateTransportDet((int)VchType.TaxInvoice);
                    break;
                case "M02-06-02-03":
                    openInputSettlementBillingDet(2, (int)VchType.TaxInvoice);
                    break;
                case "M02-06-02-04":
                    openInputSettlementBillingDet(4, (int)VchType.TaxInvoice);
                    break;
                case "M02-06-02-05":
                    openInputSettlementBillingDet(3, (int)VchType.TaxInvoice);
                    break;
                case "M02-06-02-07":
                    // Sales order-detail entries pass 26, 12, 9 and 3, each with an empty second
                    // argument. The purchase and Material blocks use other numbers from the same
                    // set.
                    openOrderOpDet(26, "");
                    break;
                case "M02-06-02-08":
                    openOrderOpDet(12, "");
                    break;
                case "M02-06-02-09":
                    openOrderOpDet(9, "");
                    break;
                case "M02-06-02-10":
                    openOrderOpDet(3, "");
                    break;
                case "M02-06-03":
                    openConvert();
                    break;

                // openfrmBulkUploadBusyDocs takes no argument. M03-06-04, M08-09-05 and M06-06-04
                // make the identical call, so all four entries behave the same from this method's
                // side.
                case "M02-06-04":
                    openfrmBulkUploadBusyDocs();
                    break;
                case "M02-06-05":
                    openBdepExchange();
                    break;
                #endregion

                #region Purchase module

                case "M03-01":
                    openPurchaseInvoice();
                    break;
                case "M03-02":
                    openPurchaseReturn();
                    break;
                case "M03-03":
                    openPurchaseQuotation();
                    break;
                case "M03-04":
                    openPurchaseOrder();
                    break;
                case "M03-05":
                    openGrn();
                    break;
                // The purchase block puts a bill-details opener first. Its settlement entries
                // M03-06-02-02, -04, -05 and -06 pass 1, 2, 4 and 3 with VchType.PurchaseInvoice.
                case "M03-06-02-01":
                    openUpdatePurchaseBillDet();
                    break;
                case "M03-06-02-02":
                    openInputSettlementBillingDet(1, (int)VchType.PurchaseInvoice);
                    break;
                case "M03-06-02-03":
                    openUpdateTransportDet((int)VchType.PurchaseInvoice);
                    break;
                case "M03-06-02-04":
                    openInputSettlementBillingDet(2, (int)VchType.PurchaseInvoice);
                    break;
                case "M03-06-02-05":
                    openInputSettlementBillingDet(4, (int)VchType.PurchaseInvoice);
                    break;
                case "M03-06-02-06":
                    openInputSettlementBillingDet(3, (int)VchType.PurchaseInvoice);
                    break;
                case "M03-06-02-07":
                    openOrderOpDet(27, "");
                    break;
                case "M03-06-02-08":
                    openOrderOpDet(13, "");
                    break;
                case "M03-06-02-09":
                    openOrderOpDet(2, "");
                    break;
                case "M03-06-02-10":
                    openOrderOpDet(10, "");
                    break;
                case "M03-06-04":
                    openfrmBulkUploadBusyDocs();
                    break;
                #endregion

                #region Masters module

                case "M04-01":
                    // Each entry filters the account list by one predefined group. The group is
                    // passed by name as groupCode, so any other optional parameters keep their
                    // default values.
                    openAccountMasterList(groupCode: (int)SystemPredefAcGroups.sundryDebtors);
                    break;
                case "M04-02":
                    openAccountMasterList(groupCode: (int)SystemPredefAcGroups.sundryCreditors);
                    break;
                case "M04-03":
                    openLocationMaster();
                    break;

                #endregion Masters module

                #region Reports module

                #region Summary menu

                // Most report entries call OpenReport with their own menu code as the key. The few
                // that pass a different code are noted at those cases.
                case "M07-02-04":
                    OpenReport("M07-02-04");
                    break;
                case "M07-02-11":
                    // These e-return entries call static launchers on Services.EReturnLauncher and
                    // do not go through navigationService.
                    Services.EReturnLauncher.LaunchIFFEReturn();
                    break;
                case "M07-02-10":
                    Services.EReturnLauncher.LaunchGSTR1EReturn();
                    break;
                case "M07-02-09":
                    Services.EReturnLauncher.LaunchGSTR3BEReturn();
                    break;
                case "M07-02-12":
                    Services.EReturnLauncher.LaunchGSTR6EReturn();
                    break;
                case "M07-02-13-03":
                    Services.EReturnLauncher.LaunchS05EReturn();
                    break;
                case "M07-02-13-04":
                    Services.EReturnLauncher.LaunchS05BEReturn();
                    break;
                #endregion

                #region E-Invoice Data menu

                // The menu code is forwarded, so the same opener serves M07-03-01 and M07-01-02
                // and receives the code of whichever entry was chosen.
                case "M07-03-01":
                    openSelectEInvoiceVchs(item.Code);
                    break;

                #endregion

                #region E-Way Bill Data menu

                // openSelectEInvoiceAndEWayVchs is shared in the same way by M07-07-01 and
                // M07-01-03; each call passes its own code.
                case "M07-07-01":
                    openSelectEInvoiceAndEWayVchs(item.Code);
                    break;
                case "M07-01-01":
                    openSelectEWayBillVchs(item.Code);
                    break;
                case "M07-01-02":
                    openSelectEInvoiceVchs(item.Code);
                    break;
                case "M07-01-03":
                    openSelectEInvoiceAndEWayVchs(item.Code);
                    break;

                #endregion

                #region GST Audit menu

                case "M07-08-06":
                    openInvalidGSTINParties();
                    break;
                case "M07-08-07":
                    openInvalidTaxRateReport();
                    break;
                case "M07-08-08":
                    OpenReport("M07-08-08");
                    break;
                case "M07-08-09":
                    openChangeInItemTaxRatesReport();
                    break;
                case "M07-08-04":
                    openClause44TaxAuditReport();
                    break;

                #endregion

                #region EWayBill Nominal Data menu
                case "M07-01-04":
                    OpenReport("M07-01-04");
                    break;
                case "M07-01-05":
                    OpenReport("M07-01-05");
                    break;
                case "M07-01-06":
                    // The self and others e-way bill types have separate openers, while the
                    // neighbouring nominal-data entries go through OpenReport.
                    openEWayBillTypeSelf();
                    break;
                case "M07-01-07":
                    openEWayBillTypeOthers();
                    break;
                case "M07-01-08":
                    openCancelEWayBill();
                    break;
                case "M07-01-09":
                    OpenReport("M07-01-09");
                    break;

                #endregion

                #region GST Returns
                case "M07-02-01":
                    OpenReport("M07-02-01");
                    break;
                case "M07-02-02":
                    OpenReport("M07-02-02");
                    break;
                case "M07-02-06":
                    OpenReport("M07-02-06");
                    break;
                case "M07-02-13":
                    OpenReport("M07-02-13");
                    break;

                case "M07-02-08-01":
                    OpenReport("M07-02-08-01");
                    break;
                case "M07-02-08-02":
                    OpenReport("M07-02-08-02");
                    break;
                case "M07-02-08-03":
                    OpenReport("M07-02-08-03");
                    break;
                case "M07-02-08-04":
                    OpenReport("M07-02-08-04");
                    break;
                case "M07-02-13-01":
                    Services.EReturnLauncher.LaunchS01AEReturn();
                    break;
                case "M07-02-13-02":
                    Services.EReturnLauncher.LaunchRefundS04EReturn();
                    break;
                case "M07-02-15":
                    Services.EReturnLauncher.LaunchPurchaseRegisterEReturn();
                    break;
                case "M07-02-16":
                    OpenReport("M07-02-16");
                    break;
                #endregion

                #region Advance Reports

                // This case uses NavigationService.Instance rather than the navigationService
                // field. The result of NavigateTo is discarded with _ and never inspected.
                case "M09-00":
                    _ = NavigationService.Instance.NavigateTo(new Views.frmDashboardGraph());
                    break;

                case "M09-01-01":  // Day Summary
                    OpenReport("M09-01-01");
                    break;
                case "M09-01-02":  // Stock Summary
                    OpenReport("M09-01-02");
                    break;
                case "M09-01-03":  // Sales Summary
                    OpenReport("M09-01-03");
                    break;
                case "M09-01-04":  // Purchase Summary
                    OpenReport("M09-01-04");
                    break;
                case "M09-01-05":  // Account Category wise
                    OpenReport("M09-01-05");
                    break;
                case "M09-01-06":  // Annual Summary
                    OpenReport("M09-01-06");
                    break;
                case "M09-01-07":  // Profit Summary
                    OpenReport("M09-01-07");
                    break;

                case "M09-02-01":  // DayBook
                    openDayBookReport();
                    break;
                // A case label must be a compile-time constant, so LEDGER_MENU_CODE has to be a
                // const. Its value must also differ from every literal label in this switch, or
                // the switch will not compile.
                case LEDGER_MENU_CODE:  // Ledger
                    openLedgerReport();
                    break;
                case "M09-02-03":  // Ledger Summary
                    OpenReport("M09-02-03");
                    break;
                case "M09-02-04":  // Cash/Bank Book
                    openCashBankBookReport();
                    break;
                case "M09-02-05":  // Day Summary
                    OpenReport("M09-02-05");
                    break;
                case "M09-02-06":  // Pdc Register
                    OpenReport("M09-02-06");
                    break;
                case "M09-02-07":  // Lr Wise Tracking Register
                    OpenReport("M09-02-07");
                    break;
                case "M09-02-08":  // Order Mgmt Adv
                    OpenReport("M09-02-08");
                    break;
                case "M09-02-09":  // Journal Audit Trial
                    OpenReport("M09-02-09");
                    break;
                case "M09-02-10":  // Stock Journal Audit Trail
                    OpenReport("M09-02-10");
                    break;
                case "M09-02-11":  // Lr Wise Tracking Register
                    OpenReport("M09-02-11");
                    break;
                case "M09-02-12":  // Emi Track Register
                    OpenReport("M09-02-12");
                    break;
                case "M09-02-13":  // Emi Posting Register
                    OpenReport("M09-02-13");
                    break;
                case "M09-02-14":  // Earning Dedution Book
                    OpenReport("M09-02-14");
                    break;
                case "M09-02-15-01":  // Adjustment Entries
                    OpenReport("M09-02-15-01");
                    break;
                case "M09-02-15-02":  // Processing Order Reg
                    OpenReport("M09-02-15-02");
                    break;
                case "M09-02-15-03":  // Job Processing Register
                    OpenReport("M09-02-15-03");
                    break;
                case "M09-02-15-04":  // Bank Ticket Register
                    OpenReport("M09-02-15-04");
                    break;
                case "M09-02-15-05":  // Invoice Printing Register
                    OpenReport("M09-02-15-05");
                    break;
                case "M09-02-15-06":  // Export Job Wise Summ
                    OpenReport("M09-02-15-06");
                    break;
                case "M09-02-15-07":  // Export Job Wise Datel
                    OpenReport("M09-02-15-07");
                    break;
                case "M09-02-15-08":  // Branch Transfer Reg
                    OpenReport("M09-02-15-08");
                    break;
                case "M09-02-15-09":  // Loc Transfer Reg
                    OpenReport("M09-02-15-09");
                    break;
                case "M09-02-15-10":  // SMS Register
                    OpenReport("M09-02-15-10");
                    break;

                case "M09-03-01":  // Stock Summary
                    OpenReport("M09-03-01");
                    break;
                case "M09-03-02":  // Stock Ageing
                    OpenReport("M09-03-02");
                    break;
                case "M09-03-03":  // Stock Movement
                    OpenReport("M09-03-03");
                    break;
                case "M09-03-04":  // Item Analysis
                    OpenReport("M09-03-04");
                    break;
                case "M09-03-05":  // Stock Var due to Price Rev
                    OpenReport("M09-03-05");
                    break;
                case "M09-03-06":  // Item Order Pending Position
                    OpenReport("M09-03-06");
                    break;
                case "M09-03-07":  // Item Grn Pending Position
                    OpenReport("M09-03-07");
                    break;
                case "M09-03-08":  // Item Last Opening
                    OpenReport("M09-03-08");
                    break;
                case "M09-03-09":  // Item Serial No
                    OpenReport("M09-03-09");
                    break;
                case "M09-03-10":  // Batch Detail
                    OpenReport("M09-03-10");
                    break;
                case "M09-03-11":  // Item Mrp Wise
                    OpenReport("M09-03-11");
                    break;
                case "M09-03-12":  // Item Param
                    OpenReport("M09-03-12");
                    break;
                case "M09-03-13":  // Job Card Position
                    OpenReport("M09-03-13");
                    break;
                case "M09-03-14":  // Batch Task Summary
                    OpenReport("M09-03-14");
                    break;
                case "M09-03-15":  // Batch Tax Posting Validation
                    OpenReport("M09-03-15");
                    break;
                case "M09-03-16":  // Batch TaxableAmt & Posted Amt
                    OpenReport("M09-03-16");
                    break;

                case "M09-04-01":  // Sales Register
                    OpenReport("M09-04-01");
                    break;
                case "M09-04-02":  // Purchase Register
                    OpenReport("M09-04-02");
                    break;
                case "M09-04-03":  // Sales Return Register
                    OpenReport("M09-04-03");
                    break;
                case "M09-04-04":  // Pur Return Register
                    OpenReport("M09-04-04");
                    break;
                case "M09-04-05":  // Trial Balance
                    OpenReport("M09-04-05");
                    break;
                case "M09-04-06":  // Profit & Loss
                    OpenReport("M09-04-06");
                    break;
                case "M09-04-07":  // Balance Sheet
                    OpenReport("M09-04-07");
                    break;
                case "M09-04-08":  // TDS Register
                    OpenReport("M09-04-08");
                    break;
                case "M09-04-09":  // Dept Wise Summary
                    OpenReport("M09-04-09");
                    break;
                case "M09-04-10":  // Consolidated Balance Sheet
                    OpenReport("M09-04-10");
                    break;
                case "M09-04-11":  // Consolidated Trial Balance
                    OpenReport("M09-04-11");
                    break;
                case "M09-04-12":  // Consolidated Profit & Loss
                    OpenReport("M09-04-12");
                    break;

                case "M09-13-01":  // Five Years
                    OpenReport("M09-13-01");
                    break;
                case "M09-13-02":  // Trend Analysis
                    OpenReport("M09-13-02");
                    break;
                case "M09-13-03":  // Instrument
                    OpenReport("M09-13-03");
                    break;
                case "M09-05":  // Profitability Ratios
                    OpenReport("M09-05");
                    break;
                case "M09-06":  // BreakEven Analysis
                    OpenReport("M09-06");
                    break;

                case "M09-07-01":  // Value Addition
                    OpenReport("M09-07-01");
                    break;
                case "M09-07-02":  // Cost Sheet
                    OpenReport("M09-07-02");
                    break;
                case "M09-07-03":  // Cost Analysis
                    OpenReport("M09-07-03");
                    break;

                case "M09-08-01":  // Customer Aging
                    OpenReport("M09-08-01");
                    break;
                case "M09-08-02":  // Customer Due Date
                    OpenReport("M09-08-02");
                    break;
                case "M09-08-03":  // Graph for Customer Aging
                    OpenReport("M09-08-03");
                    break;
                case "M09-08-04":  // Supplier Aging
                    OpenReport("M09-08-04");
                    break;
                case "M09-08-05":  // Supplier Due Date
                    OpenReport("M09-08-05");
                    break;
                case "M09-08-06":  // Graph for Supplier Aging
                    OpenReport("M09-08-06");
                    break;
                case "M09-08-09":  // Top 50 Debtor
                    OpenReport("M09-08-09");
                    break;

                case "M09-08-07-01":  // AR Collections Report-1
                    OpenReport("M09-08-07-01");
                    break;
                case "M09-08-07-02":  // AR Collections Report-2
                    OpenReport("M09-08-07-02");
                    break;
                case "M09-08-07-03":  // AR Collections Report-3
                    OpenReport("M09-08-07-03");
                    break;
                case "M09-08-07-04":  // AR Collections Report-4
                    OpenReport("M09-08-07-04");
                    break;
                case "M09-08-07-05":  // AR Collections Report-5
                    OpenReport("M09-08-07-05");
                    break;
                case "M09-08-07-06":  // AR Collections Report-6
                    OpenReport("M09-08-07-06");
                    break;
                case "M09-08-07-07":  // AR Collections Report-7
                    OpenReport("M09-08-07-07");
                    break;
                case "M09-08-07-08":  // AR Collections Report-8
                    OpenReport("M09-08-07-08");
                    break;
                case "M09-08-07-09":  // AR Collections Report-9
                    OpenReport("M09-08-07-09");
                    break;
                case "M09-08-07-10":  // AR Collections Report-10
                    OpenReport("M09-08-07-10");
                    break;
                case "M09-08-07-11":  // AR Collections Report-11
                    OpenReport("M09-08-07-11");
                    break;
                case "M09-08-07-12":  // AR Collections Report-12
                    OpenReport("M09-08-07-12");
                    break;
                case "M09-08-07-13":  // AR Collections Report-13
                    OpenReport("M09-08-07-13");
                    break;
                case "M09-08-07-14":  // AR Collections Report-14
                    OpenReport("M09-08-07-14");
                    break;

                case "M09-08-08-01":  // AP Collections Report-1
                    OpenReport("M09-08-08-01");
                    break;
                case "M09-08-08-02":  // AP Collections Report-2
                    OpenReport("M09-08-08-02");
                    break;
                case "M09-08-08-03":  // AP Collections Report-3
                    OpenReport("M09-08-08-03");
                    break;
                case "M09-08-08-04":  // AP Collections Report-4
                    OpenReport("M09-08-08-04");
                    break;
                case "M09-08-08-05":  // AP Collections Report-5
                    OpenReport("M09-08-08-05");
                    break;
                case "M09-08-08-06":  // AP Collections Report-6
                    OpenReport("M09-08-08-06");
                    break;
                case "M09-08-08-07":  // AP Collections Report-7
                    OpenReport("M09-08-08-07");
                    break;
                case "M09-08-08-08":  // AP Collections Report-8
                    OpenReport("M09-08-08-08");
                    break;
                case "M09-08-08-09":  // AP Collections Report-9
                    OpenReport("M09-08-08-09");
                    break;
                case "M09-08-08-10":  // AP Collections Report-10
                    OpenReport("M09-08-08-10");
                    break;
                case "M09-08-08-11":  // AP Collections Report-11
                    OpenReport("M09-08-08-11");
                    break;

                case "M09-09-01":  // Sales Summary I
                    OpenReport("M09-09-01");
                    break;
                case "M09-09-02":  // Sales Summary II
                    OpenReport("M09-09-02");
                    break;
                case "M09-09-09":  // SalesMan Month Analysis
                    OpenReport("M09-09-09");
                    break;
                case "M09-09-03":  // Item Ledger
                    OpenReport("M09-09-03");
                    break;
                case "M09-09-04":  // Order Execution Ratio
                    OpenReport("M09-09-04");
                    break;
                case "M09-09-05":  // Sales Function Evaluation
                    OpenReport("M09-09-05");
                    break;
                case "M09-09-06":  // Sales Analysis-H.O
                    OpenReport("M09-09-06");
                    break;
                case "M09-09-07":  // Sell in Sell Out Analysis
                    OpenReport("M09-09-07");
                    break;
                case "M09-09-08":  // Dispatch Analysis
                    OpenReport("M09-09-08");
                    break;

                case "M09-14-01":  // Eway Bill
                    OpenReport("M09-14-01");
                    break;
                case "M09-14-02":  // HSN Summary
                    OpenReport("M09-14-02");
                    break;

                case "M09-10-01":  // Purchase Summary I
                    OpenReport("M09-10-01");
                    break;
                case "M09-10-02":  // Purchase Summary II
                    OpenReport("M09-10-02");
                    break;
                case "M09-10-03":  // Send & Receive Man Report
                    OpenReport("M09-10-03");
                    break;
                case "M09-10-04":  // Item Supplier Ranking
                    OpenReport("M09-10-04");
                    break;
                case "M09-10-05":  // Purc Val Variation
                    OpenReport("M09-10-05");
                    break;
                case "M09-10-06":  // Suppliers Ranking
                    OpenReport("M09-10-06");
                    break;

                case "M09-11-01":  // Cash Flow
                    OpenReport("M09-11-01");
                    break;
                case "M09-11-02":  // Fund Flow
                    OpenReport("M09-11-02");
                    break;
                case "M09-11-03":  // Net Working Capital
                    OpenReport("M09-11-03");
                    break;
                case "M09-11-04":  // Receivable Payable Position
                    OpenReport("M09-11-04");
                    break;
                case "M09-11-05":  // Projected Cash Flow
                    OpenReport("M09-11-05");
                    break;
                case "M09-11-06":  // Depreciation Schedule
                    OpenReport("M09-11-06");
                    break;

                case "M09-16-01":  // Order Tracking
                    OpenReport("M09-16-01");
                    break;
                case "M09-16-02":  // Order Execution Detail
                    OpenReport("M09-16-02");
                    break;
                case "M09-16-03":  // Order Pending Item Detail
                    OpenReport("M09-16-03");
                    break;
                case "M09-16-04":  // Dispatch from Store
                    OpenReport("M09-16-04");
                    break;
                case "M09-16-05":  // Order Dispatch Journey
                    OpenReport("M09-16-05");
                    break;

                case "M09-15-01":  // CO2 Emission Stat Report
                    OpenReport("M09-15-01");
                    break;
                case "M09-15-02":  // SDO Details statement
                    OpenReport("M09-15-02");
                    break;
                case "M09-15-03-01":  // Filling Plant Statements
                    OpenReport("M09-15-03-01");
                    break;
                case "M09-15-03-02":  // Filling Plant Sale Summary
                    OpenReport("M09-15-03-02");
                    break;
                case "M09-15-03-03":  // Block Stock Statement
                    OpenReport("M09-15-03-03");
                    break;
                case "M09-15-04":  // CO2 Emission Stat Report 1
                    OpenReport("M09-15-04");
                    break;

                case "M09-12-01":  // Billing & Collections Performance
                    OpenReport("M09-12-01");
                    break;
                case "M09-12-02":  // Bill Line-Up Performance
                    OpenReport("M09-12-02");
                    break;
                case "M09-12-03":  // Payment Performance Summary
                    OpenReport("M09-12-03");
                    break;
                case "M09-12-04":  // Collections Performance 
                    OpenReport("M09-12-04");
                    break;

                // The bare M05 code opens the report list. It gets here only when that item has no
                // children, because parent items return at the top of the method.
                case "M05":  // Reports
                    openReports();
                    break;

                #endregion

                #endregion

                #region Top menu

                #region Utilities

                case "M05-03-02":  // Block Masters
                    openBlockMast();
                    break;
                // Three labels from the account, item and utility menus stack onto one
                // openDeactivateMast call that takes no argument.
                case "M04-03-02-04":  // Deactivate / Activate Account Masters
                case "M05-03-02-02":  // Deactivate / Activate Item Masters
                case "M10-14-05":  // Deactivate/Activate
                    openDeactivateMast();
                    break;
                case "P04-03":  // Help Desk
                    openHelpDesk();
                    break;
                case "P04-01":  // License Info
                    openLicensePage();
                    break;
                case "P04-04":  // Change Email/Mobile
                    openChangeEmailMobile();
                    break;

                // M10-11-02-02 to -06 call the same openers as M05-03-01-03 to -07. M10-11-02-01
                // calls the same opener as M04-03-02-01.
                case "M10-11-02-01":
                    openFrmImportAccBillOpRef();
                    break;
                case "M10-11-02-02":
                    openFrmImportItemSerialNoOpRef();
                    break;
                case "M10-11-02-03":
                    openFrmImportItemParamOpRef();
                    break;
                case "M10-11-02-04":
                    openFrmImportItemBatchOpRef();
                    break;
                case "M10-11-02-05":
                    openFrmImportWarehouseOpStock();
                    break;
                case "M10-11-02-06":
                    openFrmImportMRPWiseOpStock();
                    break;
                case "M10-11-04":  // HO Sync
                    openDataSyncHO();
                    break;
                case "M10-11-05":  // BO Sync
                    openDataSyncBO();
                    break;

                case "M10-11-07":  // Repository Explorer
                    openDataSyncExplorer();
                    break;
                case "M10-11-08":
                    openBoSyncTimingDetails();
                    break;
                #region Masters menu

                // Passes null as the first argument and a list holding the sundry debtors and
                // sundry creditors group codes as the second. By contrast, M04-01 and M04-02 each
                // pass one group by name.
                case "M10-15-01":  // Account Master
                    openAccountMasterList(null, new List<int> { (int)SystemPredefAcGroups.sundryDebtors, (int)SystemPredefAcGroups.sundryCreditors });
                    break;
                case "M10-15-02":  // Account Group Master
                    openAccountGroupList();
                    break;
                case "M10-15-14":  // Item Group Master
                    openItemGroupList();
                    break;
                case "M10-15-06":  // Location Master
                    // Most listing entries pass the integer value of a DbTables member. The
                    // Warehouse, Batch Config and Param masters pass MasterConstants values to the
                    // same parameter instead.
                    openMastListing((int)DbTables.tblocationMast);
                    break;
                case "M10-15-07":  // Warehouse Master
                    openMastListing(MasterConstants.CCGRP_MAST);
                    break;
                case "M10-15-04":  // Cost Center Master
                    openMastListing((int)DbTables.tccMast);
                    break;
                case "M10-15-22":  // Bill-To Ship-To Master
                    openMastListing((int)DbTables.tacplcodeMast);
                    break;
                case "M10-15-16":  // Bank Master
                    openMastListing((int)DbTables.tbankMast);
                    break;
                case "M10-15-17":  // Branch Master
                    openMastListing((int)DbTables.tbankbranchMast);
                    break;
                case "M10-15-15":  // Transporter Master
                    openMastListing((int)DbTables.transportMast);
                    break;
                case "M10-15-32":  // Godown Movement Info Master
                    openMastListing((int)DbTables.tblorryMast);
                    break;
                case "M10-15-23":  // Bank Onlie Service Master
                    openMastListing((int)DbTables.tposMast);
                    break;
                case "M10-15-08":  // Industry Segment Master
                    openMastListing((int)DbTables.tindustrySegMast);
                    break;
                case "M10-15-30":  // Broker Master
                    openMastListing((int)DbTables.tbrokerMast);
                    break;
                case "M10-15-31":  // Jurisdiction Master
                    openMastListing((int)DbTables.tJurisdictionMast);
                    break;
                case "M10-15-33":
                    openMastListing((int)DbTables.tvehicleMast);
                    break;
                case "M10-15-34":  // GST RCM Commodity Master  
                    openMastListing((int)DbTables.tRCMMast);
                    break;
                case "M10-15-27":  // Mode of Payment Master
                    openMastListing((int)DbTables.tmodeofPaymentMast);
                    break;
                case "M10-15-18":  // Department Master
                    openMastListing((int)DbTables.tdeptMast);
                    break;
                case "M10-15-19":  // Category Master
                    openMastListing((int)DbTables.tcatMast);
                    break;
                case "M10-15-20":  // Brand Master
                    openMastListing((int)DbTables.tbrandMast);
                    break;
                case "M10-15-25":  // External Codes Master
                    openMastListing((int)DbTables.texternalcode);
                    break;
                // Account Closing Values, Item Opening Values and M11-02-04 all call
                // openFrmCompConfigInv with no argument, so they open the same page.
                case "M10-15-28":  // Account Closing Values
                    openFrmCompConfigInv();
                    break;
                case "M10-15-26":  // Lot Number Master
                    openMastListing((int)DbTables.tlotnoMast);
                    break;
                case "M10-16-06":  // Batch Config Master
                    openMastListing(MasterConstants.SCHEME_MAST);
                    break;
                case "M10-16-07":  // Param Master
                    openMastListing(MasterConstants.DS_MAST);
                    break;
                case "M10-15-29":  // Item Opening Values
                    openFrmCompConfigInv();
                    break;

                #endregion

                case "M10-17-136":
                    openXMPPVchReview();
                    break;
                case "P02":
                    openSelectCompany();
                    break;

                // Goes through the openClearBillRef helper with (2, false). M10-14-07-02 and
                // M08-09-01-01 instead construct Views.ClearBillRef(2, false) directly on
                // navigationService.
                case "M10-16-29":
                    openClearBillRef(2, false);
                    break;
                case "M10-16-31":
                    openfrmBCPrintOpt();
                    break;
                case "P03":
                    openDataManagement();
                    break;
                case "P05":
                    openCheckForUpdates();
                    break;
                case "M10-05": //PURCHASE INDENT
                    openPurchaseIndent();
                    break;

                case "M10-16-24":
                    OpenCheckInvoiceIn2A();
                    break;
                // M10-16-25 and M10-16-26 call OpenImportItemSerialNoOpRef and
                // OpenImportMRPWiseOpStock. These are separate methods from the openFrmImport
                // openers used by M10-11-02, while M10-16-27 and -28 reuse the openFrm versions.
                case "M10-16-25":
                    OpenImportItemSerialNoOpRef();
                    break;
                case "M10-16-26":
                    OpenImportMRPWiseOpStock();
                    break;
                case "M10-16-27":
                    openFrmImportItemParamOpRef();
                    break;
                case "M10-16-28":
                    openFrmImportItemBatchOpRef();
                    break;
                case "M10-16-30":
                    OpenImportExcel();
                    break;

                // Same opener as M04-03-01-01 in Master Utilities.
                case "M10-16-80-01":  // Create A/C by GSTIN
                    openFrmMultipleAccountCreationbyGSTIN();
                    break;
                case "M10-16-80-19":  // Rewrite OP/Ref IDs...
                    openFrmRewrite();
                    break;
                #endregion

                #region Material

                case "M08-01":
                    openMaterialIssue();
                    break;
                case "M08-02":
                    openMaterialReceipt();
                    break;
                case "M08-03":
                    openStockTransfer();
                    break;
                // The delivery-challan variants pass VchType.DeliveryChallan with 1 and 4, and the
                // transport entry passes the same voucher type to openUpdateTransportDet.
                case "M08-09-03-01":
                    openInputSettlementBillingDet(1, (int)VchType.DeliveryChallan);
                    break;
                case "M08-09-03-02":
                    openUpdateTransportDet((int)VchType.DeliveryChallan);
                    break;
                case "M08-09-03-03":
                    openInputSettlementBillingDet(4, (int)VchType.DeliveryChallan);
                    break;
                case "M08-09-03-06":
                    openOrderOpDet(4, "");
                    break;
                case "M08-09-03-07":
                    openOrderOpDet(11, "");
                    break;
                case "M08-09-01-01":
                    // These four entries build ClearBillRef views directly, with first arguments
                    // 2, 4, 5 and 3 and false. The M10-14-07-02 to -05 cases repeat exactly these
                    // pairs.
                    navigationService.NavigateTo(new Views.ClearBillRef(2, false));
                    break;
                case "M08-09-01-02":
                    navigationService.NavigateTo(new Views.ClearBillRef(4, false));
                    break;
                case "M08-09-01-03":
                    navigationService.NavigateTo(new Views.ClearBillRef(5, false));
                    break;
                case "M08-09-01-04":
                    navigationService.NavigateTo(new Views.ClearBillRef(3, false));
                    break;
                case "M08-09-05":
                    openfrmBulkUploadBusyDocs();
                    break;

                #endregion Material

                #endregion

                #region Side menu

                #region Backup Rest

                // UIExecutionGuard.run receives a collection expression holding two policy
                // results, plus a lambda. The lambda defers openUserListing(true) so that run
                // decides whether it executes, and how the two results combine is up to run. The
                // collection syntax needs C# 12 or later.
                case "M10-19-01":  // Add User
                    UIExecutionGuard.run(
                        [UserPolicy.isSuperUser(), UserPolicy.isNoUserExists()],
                        () => openUserListing(true)
                    );
                    break;
                case "M10-19-02":  // Change Password
                    // Here a single policy result guards openUserListing(false). The boolean is
                    // the only difference between the Add User and Change Password calls to
                    // openUserListing.
                    UIExecutionGuard.run(
                        UserPolicy.isSuperUser(),
                        () => openUserListing(false)
                    );
                    break;

                #endregion

                #region Accounting Vouchers

                // M08-04 and M08-10 both call openStockJournal. The dashboard's M01-06 calls the
                // separate openStockJournalForm.
                case "M08-04":
                    openStockJournal();
                    break;
                case "M08-10":
                    openStockJournal();
                    break;
                case "M06-02":
                    openReceipt();
                    break;
                case "M06-03":
                    openPayment();
                    break;
                case "M06-05-01-01":
                    openImportBankStatement();
                    break;
                case "M06-05-02-01":
                    OpenReport("M06-05-02-01");
                    break;
                case "M06-05-02-02":
                    OpenReport("M06-05-02-02");
                    break;
                // With the same first argument 1, the boolean separates the two views.
                // M06-06-02-01 passes false, like M10-14-07-01, and M06-06-02-02 passes true, like
                // M10-14-06-01.
                case "M06-06-02-01":
                    navigationService.NavigateTo(new Views.ClearBillRef(1, false));
                    break;
                case "M06-06-02-02":
                    navigationService.NavigateTo(new Views.ClearBillRef(1, true));
                    break;
                // Uses the same variant 4 for tax invoices as M02-06-02-04 and M10-12-07.
                case "M06-06-02-04":
                    openInputSettlementBillingDet(4, (int)VchType.TaxInvoice);
                    break;
                case "M06-06-04":
                    openfrmBulkUploadBusyDocs();
                    break;
                #endregion

                #region Master Utilities

                // Same opener as M10-16-80-01.
                case "M04-03-01-01":
                    openFrmMultipleAccountCreationbyGSTIN();
                    break;
                case "M04-03-03":
                    openValidateGSTINUtility();
                    break;
                // The -Single and -Multiple codes are ordinary labels. They contain no colon, so
                // the colon parser above never splits them.
                case "M04-03-03-Single":
                    openGSTINValidationSingle();
                    break;
                case "M04-03-03-Multiple":
                    openGSTINValidationMultiple();
                    break;
                case "M04-03-04":
                    OpenReport("M04-03-04");
                    break;
                case "M04-03-05":
                    OpenReport("M04-03-05");
                    break;
                case "M05-03-05":
                    OpenReport("M05-03-05");
                    break;

                #endregion

                #region GST Returns

                // openPortDetailsPage is also reached from M10-12-09.
                case "M07-17-02":  // Port Details
                    openPortDetailsPage();
                    break;

                case "M07-04-01":
                    OpenReport("M07-04-01");
                    break;
                // Passes 136, the same value M07-05-01 uses when TypeOfDealer is not 1.
                case "M07-04-02":
                    openGSTReturnDashboard(136);
                    break;
                case "M07-04-04":
                    OpenReport("M07-04-04");
                    break;
                case "M07-04-05":
                    OpenReport("M07-04-05");
                    break;
                #endregion

                #region GSTR-2A Reconciliation

                // TypeOfDealer selects the first argument. A value of 1 gives OpenSaveGSTR2A(144,
                // "Automatic"); any other value, including 0, gives 136. The other entries in this
                // group pass a fixed number with the same "Automatic" text.
                case "M07-05-01":  // in TN M07-06-02
                    if (CompSettings.TypeOfDealer == 1)
                        OpenSaveGSTR2A(144, "Automatic");
                    else
                        OpenSaveGSTR2A(136, "Automatic");
                    break;

                case "M07-05-02": // in TN M07-06-02-01
                    OpenSaveGSTR2A(180, "Automatic");
                    break;

                case "M07-05-03": // in TN M07-06-02-02
                    OpenSaveGSTR2A(135, "Automatic");
                    break;

                case "M07-05-04":
                    OpenSaveGSTR2A(143, "Automatic");
                    break;

                case "M07-05-05":
                    OpenSaveGSTR2A(138, "Automatic");
                    break;

                // M07-05-06 is the only entry in this group that does not call OpenSaveGSTR2A.
                case "M07-05-06":
                    openDownloadGSTReturns();
                    break;

                case "M07-05-07":
                    OpenSaveGSTR2A(176, "Automatic");
                    break;

                case "M07-05-09":
                    OpenSaveGSTR2A(191, "Automatic");
                    break;
                #endregion

                #region Reconcile Reports
                // Reconcile entries pass their own menu code to openReconcileReport unless noted
                // otherwise.
                case "M07-11-02":
                    openReconcileReport("M07-11-02");
                    break;
                case "M07-11-03":
                    openReconcileReport("M07-11-03");
                    break;
                case "M07-11-04":
                    openReconcileReport("M07-11-04");
                    break;
                case "M07-11-05":
                    openReconcileReport("M07-11-05");
                    break;
                case "M07-11-06":
                    openReconcileReport("M07-11-06");
                    break;
                case "M07-11-07":
                    openReconcileReport("M07-11-07");
                    break;
                case "M07-11-08":
                    openReconcileReport("M07-11-08");
                    break;
                case "M07-11-12":
                    openReconcileReport("M07-11-12");
                    break;
                case "M07-11-13":
                    openReconcileReport("M07-11-13");
                    break;

                case "M07-12-01":
                    openReconcileReport("M07-12-01");
                    break;
                case "M07-12-02":
                    openReconcileReport("M07-12-02");
                    break;
                case "M07-12-03":
                    openReconcileReport("M07-12-03");
                    break;
                case "M07-12-04":
                    openReconcileReport("M07-12-04");
                    break;

                // M07-15-01 has its own IMS opener. The next two entries pass M07-06-12 and
                // M07-06-13 to openReconcileReport, so the report opened is keyed by an M07-06
                // code rather than by the menu code.
                case "M07-15-01":
                    openIMSReport();
                    break;
                case "M07-15-02":
                    openReconcileReport("M07-06-12");
                    break;
                case "M07-15-03":
                    openReconcileReport("M07-06-13");
                    break;
                // OpenReport receives M07-06-14 and M07-06-15 here, not M07-15-04 and M07-15-05.
                case "M07-15-04":
                    OpenReport("M07-06-14");
                    break;
                case "M07-15-05":
                    OpenReport("M07-06-15");
                    break;
                #endregion

                #region Other Vouchers

                case "M10-01":
                    openJournal();
                    break;
                case "M10-02":
                    openContra();
                    break;
                case "M10-03":
                    openDrNote();
                    break;
                case "M10-04":
                    openCrNote();
                    break;
                // M10-16-103 sits among the voucher entries but calls OpenItemCriticalLevelsMC.
                case "M10-16-103":
                    OpenItemCriticalLevelsMC();
                    break;

                case "M10-25-02":
                    openFrmSelectVch();
                    break;
                #endregion


                #region Configuration

                case "M11-05":
                    openHardwareConfigPage();
                    break;

                #region Voucher Prints

                // Reached only by the plain code. Colon forms of M11-10-01 with Doc, Doc1 or Doc2
                // and valid integers were already routed before the switch.
                case "M11-10-01":
                    openModifyMasterFrmForStdDocConfiguration();
                    break;
                case "M11-10-04":
                    openModifyMasterFrmForCopyTitleConfiguration();
                    break;
                case "M11-10-05":
                    openModifyMasterFrmForFAVchStdConfiguration();
                    break;

                // Each print-detail entry from -01 to -09 has its own opener, and none takes an
                // argument.
                case "M11-10-10-01":
                    OpenBillRefPrintDetDocuments();
                    break;

                case "M11-10-10-02":
                    openItemSNPrintDet();
                    break;

                case "M11-10-10-03":
                    OpenBatchDetailsPrintDetDocuments();
                    break;

                case "M11-10-10-04":
                    OpenParamStockDetailsPrintDetDocuments();
                    break;

                case "M11-10-10-05":
                    OpenCostCentreDetailsPrintDetDocuments();
                    break;

                case "M11-10-10-06":
                    OpenSubLedgerDetailsPrintDetDocuments();
                    break;

                case "M11-10-10-07":
                    OpenQuotationDetailsPrintDetDocuments();
                    break;

                case "M11-10-10-08":
                    OpenOrderDetailsPrintDetDocuments();
                    break;

                case "M11-10-10-09":
                    OpenChallanDetailsPrintDetDocuments();
                    break;

                #endregion Voucher Prints

                #region Interactive Business Center

                // Opens FrmZALSAZOMain through the static NavigationService.Instance rather than
                // the navigationService field.
                case "M10-16":
                    NavigationService.Instance.NavigateTo(new Views.FrmZALSAZOMain());
                    break;
                case "M10-25-11":
                    openFrmUploadMasterImages();
                    break;
                #endregion
                case "M05-01":
                    openItemMasterList();
                    break;
                // M10-16-95 and M11-09 both call openWarningConfiguration.
                case "M10-16-95":
                    openWarningConfiguration();
                    break;
                case "M11-04":
                    openMastConfigPage();
                    break;
                // Setting
                case "M11-06":
                    openFrmEmail();
                    break;
                case "M11-07":
                    openfrmConfigSMS();
                    break;

                case "M11-08":
                    openFrmTakeBakup();
                    break;
                case "M11-09":
                    openWarningConfiguration();
                    break;

                case "M11-01-01":
                    openFrmMobileAppOnboarding();
                    break;
                // M11-01-03 calls openFrmXMPPVchReview, while M10-17-136 calls openXMPPVchReview;
                // the two are different methods.
                case "M11-01-03":
                    openFrmXMPPVchReview();
                    break;
                case "M11-01-02":
                    OpenReport("M11-01-02");
                    break;

                #region Config
                case "M11-02-01":
                    openCompConfigGeneral();
                    break;
                case "M11-02-02":
                    openGeneralSettings();
                    break;
                case "M11-02-03":
                    openFrmCompConfigAccounts();
                    break;

                case "M11-03-01":
                    openVoucherSeriesConfig();
                    break;
                case "M11-02-04":
                    openFrmCompConfigInv();
                    break;
                case "M11-02-05":
                    openCreateVATGSTPage();
                    break;

                case "M11-02-06":
                    openCompConfigTDS();
                    break;

                case "M11-02-07":
                    openFrmCompConfigEnterpriseFeatures();
                    break;

                // Only the integer argument differs among the three register configuration
                // entries.
                case "M11-11-01-01":  // Sales Register
                    openfrmConfigPRRepRegisters(5);
                    break;

                case "M11-11-01-02":  // Purchase Register
                    openfrmConfigPRRepRegisters(9);
                    break;

                case "M11-11-01-03":  // Delivery Challan Register
                    openfrmConfigPRRepRegisters(13);
                    break;

                // Ageing slabs open with VchType.TaxInvoice or the literal 44. The M11-12-17-01
                // and -02 codes repeat the M11-11-03 and -04 calls exactly.
                case "M11-11-03":
                    openAgeingSlabPage((int)VchType.TaxInvoice);
                    break;
                case "M11-11-04":
                    openAgeingSlabPage(44);
                    break;
                case "M11-12-01":  // Max Item Rows In Grid
                    openFrmMaxItemsInGrid();
                    break;
                case "M11-12-17-01":
                    openAgeingSlabPage((int)VchType.TaxInvoice);
                    break;
                case "M11-12-17-02":
                    openAgeingSlabPage(44);
                    break;
                #endregion Config
                #endregion
                #endregion

                // These GST audit, reconcile, schedule and HSN entries follow the closing
                // #endregion lines. Regions are editor markers only, so where a case sits has no
                // effect on matching.
                case "M07-08-05":
                    OpenReport("M07-08-05");
                    break;
                case "M07-08-10-01":
                    OpenReport("M07-08-10-01");
                    break;
                case "M07-08-10-02":
                    OpenReport("M07-08-10-02");
                    break;

                case "M07-11-01":
                    openReconcileReport("M07-11-01");
                    break;
                case "M07-11-11":
                    openReconcileReport("M07-11-11");
                    break;

                #region Schedule menu

                case "M07-06-05":
                    OpenReport("M07-06-05");
                    break;
                case "M07-06-06":
                    OpenReport("M07-06-06");
                    break;
                case "M07-06-07":
                    OpenReport("M07-06-07");
                    break;
                case "M07-06-08":
                    OpenReport("M07-06-08");
                    break;

                case "M07-06-09":
                    openReconcileReport("M07-06-09");
                    break;
                case "M07-06-10":
                    openReconcileReport("M07-06-10");
                    break;

                case "M07-06-19":
                    openReconcileReport("M07-06-19");
                    break;
                #endregion Schedule

                // openValidateHSNOption is reached from M07-09-05, M07-17-03 and M05-03-03, and
                // openfrmsearchhsn from M07-09-06, M07-17-04 and M05-03-04.
                case "M07-09-05":
                    openValidateHSNOption();
                    break;
                case "M07-09-06":
                    openfrmsearchhsn();
                    break;
                // openFrmComCodeDesc is also reached from M10-12-12.
                case "M07-09-07":
                    openFrmComCodeDesc();
                    break;

                case "M07-13-01":
                    openReconcileReport("M07-13-01");
                    break;
                case "M07-13-02":
                    openReconcileReport("M07-13-02");
                    break;

                #region Reverse Charge
                case "M07-14-01":
                    OpenReport("M07-14-01");
                    break;
                case "M07-14-02":
                    OpenReport("M07-14-02");
                    break;
                case "M07-14-03":
                    OpenReport("M07-14-03");
                    break;
                case "M07-14-04":
                    OpenReport("M07-14-04");
                    break;
                #endregion

                // The RCM and advance-tax entries each use their own opener instead of OpenReport.
                case "M07-16-01":
                    openConsolidatedRCMPayable();
                    break;
                case "M07-16-02":
                    openTaxOnAdvanceReceipt();
                    break;
                case "M07-16-03":
                    openTaxAdjustableAgainstAdvance();
                    break;

                case "M07-17-03":
                    openValidateHSNOption();
                    break;
                case "M07-17-04":
                    openfrmsearchhsn();
                    break;
                // Passes M05-03-05 to OpenReport, so this entry opens the same report as the
                // M05-03-05 case.
                case "M07-17-05":
                    OpenReport("M05-03-05");
                    break;

                #region Misc.Ops

                // M10-12-01 repeats the sales update-transport call, and M10-12-02 repeats the
                // purchase bill-details call.
                case "M10-12-01":
                    openUpdateTransportDet((int)VchType.TaxInvoice);
                    break;
                case "M10-12-02":
                    openUpdatePurchaseBillDet();
                    break;
                case "M10-12-03":
                    openPDC();
                    break;
                // The plain codes land here. With a suffix such as :DateWise, M10-12-04 and
                // M10-12-07 were already handled by the direct branches before the switch, with
                // the same first argument.
                case "M10-12-04":
                    openInputSettlementBillingDet(1, (int)VchType.TaxInvoice);
                    break;
                case "M10-12-05":
                    openInputSettlementBillingDet(2, (int)VchType.TaxInvoice);
                    break;
                case "M10-12-06":
                    openInputSettlementBillingDet(3, (int)VchType.TaxInvoice);
                    break;
                case "M10-12-07":
                    openInputSettlementBillingDet(4, (int)VchType.TaxInvoice);
                    break;
                case "M10-12-11":
                    openUpdateBalSheetStock();
                    break;
                case "M10-12-12":
                    openFrmComCodeDesc();
                    break;
                case "M10-12-08":
                    openTransporterIDPage();
                    break;
                case "M10-12-09":
                    openPortDetailsPage();
                    break;

                // This group covers every order-detail number used elsewhere: 4 and 11 from
                // Material, 26, 12, 9 and 3 from Sales, and 27, 13, 2 and 10 from Purchase, all
                // with an empty second argument.
                case "M10-12-10-01":
                    openOrderOpDet(4, "");
                    break;
                case "M10-12-10-02":
                    openOrderOpDet(11, "");
                    break;
                case "M10-12-10-03":
                    openOrderOpDet(26, "");
                    break;
                case "M10-12-10-04":
                    openOrderOpDet(27, "");
                    break;
                case "M10-12-10-05":
                    openOrderOpDet(12, "");
                    break;
                case "M10-12-10-06":
                    openOrderOpDet(13, "");
                    break;
                case "M10-12-10-07":
                    openOrderOpDet(9, "");
                    break;
                case "M10-12-10-08":
                    openOrderOpDet(3, "");
                    break;
                case "M10-12-10-09":
                    openOrderOpDet(2, "");
                    break;
                case "M10-12-10-10":
                    openOrderOpDet(10, "");
                    break;
                case "M05-03-03":
                    openValidateHSNOption();
                    break;
                case "M05-03-04":
                    openfrmsearchhsn();
                    break;

                // M05-03-06 calls openBulkAcc; the rebuild, incomplete-voucher and change-FY
                // entries that follow each have a dedicated opener.
                case "M05-03-06":
                    openBulkAcc();
                    break;

                case "M10-16-59":
                    openRebuild();
                    break;
                case "M10-16-104":
                    openCheckIncompleteVouchers();
                    break;
                case "M10-20-09":
                    openChangeFY();
                    break;
                #endregion

                // The M10-14-06 group passes true and the M10-14-07 group passes false as the
                // second argument. Their first arguments run 1, 2, 4 and then 1, 2, 4, 5, 3.
                case "M10-14-06-01":
                    navigationService.NavigateTo(new Views.ClearBillRef(1, true));
                    break;
                case "M10-14-06-02":
                    navigationService.NavigateTo(new Views.ClearBillRef(2, true));
                    break;
                case "M10-14-06-03":
                    navigationService.NavigateTo(new Views.ClearBillRef(4, true));
                    break;
                case "M10-14-07-01":
                    navigationService.NavigateTo(new Views.ClearBillRef(1, false));
                    break;
                case "M10-14-07-02":
                    navigationService.NavigateTo(new Views.ClearBillRef(2, false));
                    break;
                case "M10-14-07-03":
                    navigationService.NavigateTo(new Views.ClearBillRef(4, false));
                    break;
                case "M10-14-07-04":
                    navigationService.NavigateTo(new Views.ClearBillRef(5, false));
                    break;
                case "M10-14-07-05":
                    navigationService.NavigateTo(new Views.ClearBillRef(3, false));
                    break;
                case "M10-14-08":
                    openDataFreeze();
                    break;
                case "M10-14-11":
                    openMappingOfMasters();
                    break;

                // The M10-17-142 to -146 entries each call a dedicated opener with no arguments.
                case "M10-17-142": //Advance Cancel Reference !! 
                    openFrmCancelRef();
                    break;
                case "M10-17-143": //Calculate Interest
                    openFrmCreateInterestVch();
                    break;
                case "M10-17-144": //Automatically Clear A/c Balalnces
                    openFrmClearAccBal();
                    break;
                case "M10-17-145": //Generate TCS Voucher
                    openFrmGenTCSVouchers();
                    break;
                case "M10-17-146": //Reject Entry
                    openFrmRejectEntry();
                    break;

                // Party search and query master open through their own openers.
                case "M09-17-01":
                    openFrmSearchParty();
                    break;

                case "M09-17-02":
                    openFrmQueryMaster();
                    break;

                #region Data Entry Utilities
                // Uses the same openers as M10-25-11 for master images and M01-09 for voucher
                // images.
                case "M10-14-09":
                    openFrmUploadMasterImages();
                    break;
                case "M10-14-10":
                    openFrmUploadVoucherImages();
                    break;

                // frmImportExcel takes a short cast from CommonConfig.frmImportExcelType. SM is
                // used by M04-03-01-02 and M10-11-01-02, and IM by M05-03-01-01 and M10-11-01-01.
                case "M04-03-01-02":
                    navigationService.NavigateTo(new Views.frmImportExcel((short)CommonConfig.frmImportExcelType.SM));
                    break;
                case "M05-03-01-01":
                    navigationService.NavigateTo(new Views.frmImportExcel((short)CommonConfig.frmImportExcelType.IM));
                    break;
                // These two entries open nothing and only show an information popup.
                // _navigationHandled stays true, because only the default branch clears it.
                case "M05-03-01-08":
                    PopupService.Instance.ShowInfo("Information", "This form is under development, will be linked afterwards");
                    break;
                case "M06-05-01-02":
                    PopupService.Instance.ShowInfo("Information", "This form is under development, will be linked afterwards");
                    break;
                case "M10-11-01-01":
                    navigationService.NavigateTo(new Views.frmImportExcel((short)CommonConfig.frmImportExcelType.IM));
                    break;
                case "M10-11-01-02":
                    navigationService.NavigateTo(new Views.frmImportExcel((short)CommonConfig.frmImportExcelType.SM));
                    break;
                // FrmImportInvVch is constructed directly, with no arguments.
                case "M10-11-01-04":
                    navigationService.NavigateTo(new Views.FrmImportInvVch());
                    break;
                #endregion

                case "M04-03-06":
                    openTransporterIDPage();
                    break;
                case "M04-03-02-01":
                    openFrmImportAccBillOpRef();
                    break;
                // createTaxCategory is given 1 and an empty string as literal arguments.
                case "M05-03-01-02":
                    createTaxCategory(1, "");
                    break;
                case "M05-03-01-03":
                    openFrmImportItemSerialNoOpRef();
                    break;
                case "M05-03-01-04":
                    openFrmImportItemParamOpRef();
                    break;
                case "M05-03-01-05":
                    openFrmImportItemBatchOpRef();
                    break;
                case "M05-03-01-06":
                    openFrmImportWarehouseOpStock();
                    break;
                case "M05-03-01-07":
                    openFrmImportMRPWiseOpStock();
                    break;
                // Passes variant 3 with VchType.TaxInvoice, the same call as M02-06-02-05 and
                // M10-12-06.
                case "M08-09-03-04":
                    openInputSettlementBillingDet(3, (int)VchType.TaxInvoice);
                    break;
                // The voucher series forms are constructed directly on NavigationService.Instance,
                // and Config_VSGrp receives 0.
                case "M11-03-02":
                    NavigationService.Instance.NavigateTo(new Views.FrmMultipleVchSeries());
                    break;
                case "M11-03-03":
                    NavigationService.Instance.NavigateTo(new Views.Config_VSGrp(0));
                    break;
                case "M11-03-04":
                    NavigationService.Instance.NavigateTo(new Views.FrmVchNumConfigBulk());
                    break;
                // The P04 entries open the RDP user and company management pages through their own
                // openers.
                case "P04-02":
                    openRDPUsers();
                    break;
                case "P04-07":
                    openManageCompanies();
                    break;
                // An explicit empty case. Selecting M09-15-03 opens nothing, yet unlike the
                // default branch it leaves _navigationHandled true.
                case "M09-15-03":
                    break;
                default:
                    // Reached for unknown codes, a null code and colon codes the direct branches
                    // did not accept. Clearing the flag is this method's only signal that no
                    // destination was found.
                    _navigationHandled = false;
                    break;
            }
        }
    }
}
