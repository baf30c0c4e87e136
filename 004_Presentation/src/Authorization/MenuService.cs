/*
 * Decides whether a sidebar menu node may be shown, and builds and merges the JSON tree of menu
 * rights that goes with the sidebar. For visibility, showNode runs three stages in order: every
 * hyphen-separated prefix of the code must be enabled by MenuPolicy, then the voucher, master or
 * report policy must allow the node, and finally a switch on the exact code may hide it based on
 * company settings. GenerateMenuRightsJson walks the sidebar view model recursively, skips
 * non-menu items, adds generated action children to leaf group nodes, and writes the result to
 * menu-rights.json. MergeTemplateIntoSubUserMenuRights deserializes two such trees, gathers every
 * node code already in the sub-user tree into one set, and appends template nodes whose codes are
 * missing. The methods keep no state between calls; the code set is the only thing the recursive
 * merge steps share.
 */
using Domain.Enums;
using Domain.Users.Policies;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller.Constants;

namespace Presentation.Authorization
{
    /// <summary>
    /// Has no fields, so the one instance method, showNode, behaves the same on every instance; all
    /// the other members are static.
    /// </summary>
    class MenuService
    {

        /// <summary>
        /// Returns every hyphen-segment prefix of the code, from the shortest to the code itself.
        /// For example, "M07-01-02" gives "M07", "M07-01", "M07-01-02". A code without hyphens
        /// gives a one-item list, an empty string gives a list holding one empty string, and a null
        /// code throws on Split.
        /// </summary>
        public static List<string> GetParentNodeCodes(string nodeCode)
        {
            var parents = new List<string>();

            var parts = nodeCode.Split('-');  // e.g., "M02-04-02-06" → [M02, 04, 02, 06]

            // Build parent codes going upward
            for (int i = 1; i <= parts.Length; i++)
            {
                // Take(i) keeps the first i segments, and joining them with "-" rebuilds that
                // prefix; the last pass, where i equals parts.Length, adds the full code itself.
                parents.Add(string.Join("-", parts.Take(i)));
            }

            return parents; // returns [M02], [M02-04], [M02-04-02], [M02-04-02-06]
        }

        /// <summary>
        /// True only when MenuPolicy enables each prefix, so disabling a top-level code such as
        /// "M02" hides every descendant of it. Checking goes from the root down and stops at the
        /// first prefix that is disabled.
        /// </summary>
        public static bool IsNodeAccessible(string nodeCode)
        {
            var parentCodes = GetParentNodeCodes(nodeCode);

            foreach (var code in parentCodes)
            {
                // isNodeEnabled returns a delegate, and Invoke evaluates it right here, so the
                // policy result is read fresh on every call and never cached by this class.
                bool isEnabled = Domain.Users.Policies.MenuPolicy.isNodeEnabled(code).Invoke();
                if (!isEnabled)
                {
                    // Returning on the first disabled prefix means deeper prefixes are not
                    // evaluated once an ancestor fails.
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// For vouchers and masters, either the list right or the create right is enough to make
        /// the node visible. For reports, only the node's first permission child is checked. Other,
        /// Undefined and any other value fall to true, so showNode called without a record type
        /// gets no policy check from this method.
        /// </summary>
        public static bool HasPermission(EntityType recordType, int entityType, string nodeCode)
        {
            switch (recordType)
            {
                case EntityType.Vouchers:
                    return VoucherPolicy.canList(entityType).Invoke() ||
                           VoucherPolicy.canCreate(entityType).Invoke();

                case EntityType.Masters:
                    return MasterPolicy.canList(entityType).Invoke() ||
                           MasterPolicy.canCreate(entityType).Invoke();
                case EntityType.Reports:
                    // Appends "-01", the code GetPermissionChildren gives to the first report
                    // action, "View". For example, report node "M05-03" is visible only when
                    // "M05-03-01" is enabled, so the report's View right controls whether the menu
                    // shows it.
                    return MenuPolicy.isNodeEnabled(nodeCode + "-01").Invoke();

                case EntityType.Other:
                    return true; // Always visible

                default:
                    return true;
            }
        }

        /// <summary>
        /// Runs only the policy check. It skips both the ancestor walk and the settings switch that
        /// showNode applies, so the two can disagree for the same code.
        /// </summary>
        public static bool IsNodeVisible(string nodeCode, EntityType recordType, int entityType)
        {
            return HasPermission(recordType, entityType, nodeCode);
        }

        /// <summary>
        /// Used for each sidebar node. With the default arguments, HasPermission falls to its
        /// default branch, so only the ancestor check and the settings switch decide the outcome.
        /// </summary>
        public bool showNode(string nodeCode, EntityType recordtype = EntityType.Undefined, int entityType = 0)
        {
            // The initial true is overwritten at once by IsNodeAccessible; it only gives the local
            // a definite value.
            bool exists = true;
            //check for any of the parent codes was false
            exists = IsNodeAccessible(nodeCode);


            //since no respective parent code is false
            if (exists)
                exists = HasPermission(recordtype, entityType, nodeCode);


            // This early return is needed because the switch below assigns exists outright.
            // Without it, a node denied by policy could become visible again whenever its setting
            // is on.
            if (exists == false)
                return exists;

            // When control reaches this point exists is true, and each listed case replaces it
            // with a settings expression. Codes without a case, and the main-node cases that only
            // break, stay visible. Only the exact code is matched, so a setting that hides a
            // parent here does not hide that parent's children; each child code needs its own
            // case.
            switch (nodeCode)
            {
                //SUBNODES

                case "M02-03"://sales Order Processing - Sale Quotation
                    // For example, with EnableSaleQuotation false, "M02-03" is hidden even when
                    // every policy check passed.
                    exists = CompSettings.EnableSaleQuotation;
                    break;

                case "M02-04"://sales Order Processing - Sale Order Processing
                    exists = CompSettings.OrderProcessing;
                    break;

                case "M02-05"://Sales Order Processing - Delivery Challan
                    exists = CompSettings.EnableChallan;
                    break;

                case "M02-06-02-05"://sales List - Modify - Update Serial Nos
                    exists = CompSettings.EnableSerialNoTracking;
                    break;

                case "M02-06-02-06"://sales List - Modify - Update SR Nos.
                    exists = CompSettings.EnableSerialNoTracking;
                    break;

                case "M02-06-02-07"://sales List - Modify - Generate Sales Quotation.
                    exists = CompSettings.EnableSaleQuotation;
                    break;

                case "M02-06-02-08"://sales List - Modify - Generate Sales Order
                    exists = CompSettings.OrderProcessing;
                    break;

                case "M02-06-02-09"://sales List - Modify - Generate Challan
                    exists = CompSettings.EnableChallan;
                    break;

                case "M02-06-02-10"://sales List - Modify - Generate Sales
                    exists = CompSettings.EnableChallan;
                    break;

                // The sales and purchase document-sharing nodes, and the shared-folder and
                // master-list ones further down, all depend on the single EnableDocsInGoogleDrive
                // flag.
                case "M02-06-04"://sales List - Send documents to Google Drive
                    exists = CompSettings.EnableDocsInGoogleDrive;
                    break;

                case "M03-03"://purchase Order Processing - Purchase Quotation.
                    exists = CompSettings.EnablePurchaseQuotation;
                    break;

                case "M03-04"://purchase Order Processing - Purchase Order
                    exists = CompSettings.OrderProcessing;
                    break;

                case "M03-05"://purchase Order Processing - Receive Challan
                    exists = CompSettings.EnableChallan;
                    break;

                case "M03-06-02-06"://purchase List - Update Serial Nos.
                    exists = CompSettings.EnableSerialNoTracking;
                    break;

                case "M03-06-02-07"://purchase List - Modify - Generate Purchase Quotation.
                    exists = CompSettings.EnablePurchaseQuotation;
                    break;

                case "M03-06-02-08"://purchase List - Modify - Generate Purchase Order.
                    exists = CompSettings.OrderProcessing;
                    break;

                case "M03-06-02-09"://purchase List - Modify - Generate Challan
                    exists = CompSettings.EnableChallan;
                    break;

                case "M03-06-02-10"://purchase List - Modify - Generate Purchase
                    exists = CompSettings.EnableChallan;
                    break;

                case "M03-06-04"://purchase List - Send Documents to Google Drive
                    exists = CompSettings.EnableDocsInGoogleDrive;
                    break;

                // GST-related report nodes in this block require ApplicableGSTIndia. "M04-03-06"
                // below also needs EWayBillReqd, so both flags must be on.
                case "M04-03-01-01"://Gstr1 - Generate GSTR-1
                    exists = CompSettings.ApplicableGSTIndia;
                    break;

                case "M04-03-02-01"://EwayBill - Geenrate EwayBill
                    exists = CompSettings.BillByBill;
                    break;

                case "M04-03-02-03"://EwayBill - Generate Path EwayBill
                    exists = CompSettings.EWayBillReqd;
                    break;

                case "M04-03-03":
                    exists = CompSettings.ApplicableGSTIndia;
                    break;

                case "M04-03-04":
                    exists = CompSettings.ApplicableGSTIndia;
                    break;

                case "M04-03-05":
                    exists = CompSettings.ApplicableGSTIndia;
                    break;

                case "M04-03-06":
                    exists = CompSettings.ApplicableGSTIndia && CompSettings.EWayBillReqd;
                    break;

                case "M05-03-01-02"://STOCK REPORTS - Item Transactions - Transactions Summery
                    // Either tax regime enables this node, so it stays hidden only when both
                    // ApplicableGSTIndia and ApplicableVATUAE are false.
                    exists = CompSettings.ApplicableGSTIndia || CompSettings.ApplicableVATUAE;//for applying GST filter in Filter wizard form
                    break;

                case "M05-03-01-03"://STOCK REPORTS - Item Transactions - Serial No Summery
                    exists = CompSettings.EnableSerialNoTracking;
                    break;

                case "M05-03-01-04"://STOCK REPORTS - Item Transactions - MultiParam Summary
                    exists = CompSettings.EnableMultiParamStock;
                    break;


                case "M05-03-01-05":
                    exists = CompSettings.BatchByBatch;
                    break;

                case "M05-03-01-06":
                    exists = CompSettings.MultiGodown;
                    break;

                case "M05-03-01-07":
                    exists = CompSettings.EnableMRPWiseStock;
                    break;

                case "M05-03-01-08":
                    exists = CompSettings.MultiGodown;
                    break;


                case "M05-03-02-01"://STOCK REPORTS - Item Statements - Stock in TOTAL || Stock By Group.
                    exists = CompSettings.ApplicableGSTIndia || CompSettings.ApplicableVATUAE;//for applying GST filter in Filter wizard form
                    break;

                case "M05-03-03":
                    exists = CompSettings.ApplicableGSTIndia;
                    break;

                case "M05-03-04":
                    exists = CompSettings.ApplicableGSTIndia;
                    break;//STOCK REPORTS - Statistical Reports - HSN Summary

                case "M05-03-05":
                    exists = CompSettings.ApplicableGSTIndia;
                    break;//STOCK REPORTS - Statistical Reports - HSN Summary

                case "M06-05":
                    exists = CompSettings.EnableBankReco;//BANK RECONCILIATION
                    break;

                case "M06-05-02":
                    exists = CompSettings.EnableBankReco;//BANK RECONCILIATION-Bank Acc List
                    break;

                case "M06-05-03":
                    // All three conditions must hold: bank reconciliation enabled, the named
                    // feature flag on, and the build not a demo copy. Turning off any one of them
                    // hides only the upload node, while "M06-05" and "M06-05-02" still depend on
                    // EnableBankReco alone.
                    exists = CompSettings.EnableBankReco && FeatureGate.IsEnabled("BMG_MAGIC_BANK_RECON") && !GlobalVars.DEMO_COPY;//BANK STATEMENT UPLOAD - Upload from CSV file
                    break;

                case "M06-06-04":
                    exists = CompSettings.EnableDocsInGoogleDrive;//SHARED FOLDER - Send Documents To Google Drive.
                    break;

                case "M07"://GSTr2B/3B/9 Form Menu 
                    exists = CompSettings.ApplicableGSTIndia;
                    break;

                case "M07-01"://GSTr2B - Download 2B / 2B Compare / Reports
                    // The parent shows if either flag is on, while each child asks for one
                    // specific flag. For example, with EWayBillReqd true, EInvoiceReq false and a
                    // normal dealer, "M07-01" and "M07-01-01" show, but "M07-01-02" and
                    // "M07-01-03" are hidden.
                    exists = (CompSettings.EWayBillReqd || CompSettings.EInvoiceReq) && CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-01-01"://GSTr2B - 2B Download
                    exists = CompSettings.EWayBillReqd && CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-01-02"://GSTr2B - 2B Compare
                    exists = CompSettings.EInvoiceReq && CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-01-03"://GSTr2B - 2B Reports
                    // This child is the strictest in the group: it needs both EWayBillReqd and
                    // EInvoiceReq as well as a dealer type other than OTHERSTATE_DEALER_URD.
                    exists = CompSettings.EWayBillReqd && CompSettings.EInvoiceReq && CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-01-04"://GSTr2B - RCM Report
                    exists = CompSettings.EWayBillReqd && CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-01-05"://GSTr2B - Past Compare
                    exists = CompSettings.EInvoiceReq && CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-01-06"://GSTr2B - Portal vs Local
                    exists = CompSettings.EWayBillReqd && CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-01-07"://GSTr2B - Purchase Eway
                    exists = CompSettings.EWayBillReqd && CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                // These two stacked labels share one body, so both codes follow the same rule.
                case "M07-01-08"://GSTr2B - AI-Details
                case "M07-01-09"://GSTr2B - AI-Analysis
                    exists = CompSettings.EWayBillReqd && CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;


                case "M07-02-01"://GSTr3B
                    // Needs both a NORMAL_DEALER type and a filing mode other than Offline. The
                    // sibling nodes below check only the dealer type, except "M07-02-11", which
                    // checks only the filing mode.
                    exists = CompSettings.TypeOfDealer == (int)DealerTypes.NORMAL_DEALER && CompSettings.ReturnFillingMode != (int)FilingModes.Offline;//For all dealer except others State dealer
                    break;

                case "M07-02-02"://GSTr3B-Sales Summary
                    exists = CompSettings.TypeOfDealer == (int)DealerTypes.NORMAL_DEALER;//For all dealer except others State dealer
                    break;

                case "M07-02-04":
                    exists = CompSettings.TypeOfDealer == (int)DealerTypes.NORMAL_DEALER;//For all dealer except others State dealer
                    break;

                case "M07-02-06":
                    exists = CompSettings.TypeOfDealer == (int)DealerTypes.NORMAL_DEALER;//For all dealer except others State dealer
                    break;

                case "M07-02-11":
                    exists = CompSettings.ReturnFillingMode != (int)FilingModes.Offline;
                    break;

                case "M07-02-12":
                    exists = CompSettings.TypeOfDealer == (int)DealerTypes.NORMAL_DEALER;//For all dealer except others State dealer
                    break;

                case "M07-05-02":
                    // !(Year < 2024) is the same as Year >= 2024. For example, with the dealer
                    // type allowed, a CurFY year of 2023 hides the node and 2024 shows it.
                    exists = CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD && !(CompSettings.CurFY.Year < 2024);
                    break;

                case "M07-05-03":
                    exists = CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-05-04":
                    exists = CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-05-05":
                    exists = CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-05-06":
                    exists = CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-05-07":
                    exists = CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD && !(CompSettings.CurFY.Year < 2024);
                    break;

                case "M07-05-09":
                    exists = CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-06-10":
                    exists = CompSettings.TypeOfDealer == (int)DealerTypes.NORMAL_DEALER;
                    break;

                case "M07-06-19":
                    exists = CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-13":
                    exists = CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                case "M07-15":
                    exists = CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD;
                    break;

                // Both codes also require GSTOnAdvanceReceipt on top of the dealer-type test.
                case "M07-16-02":
                case "M07-16-03":
                    exists = CompSettings.TypeOfDealer != (int)DealerTypes.OTHERSTATE_DEALER_URD && CompSettings.GSTOnAdvanceReceipt;
                    break;


                case "M07-17-02":
                    exists = CompSettings.ApplicableGSTIndia && CompSettings.EWayBillReqd;
                    break;

                case "M07-17-03":
                    exists = CompSettings.ApplicableGSTIndia;
                    break;

                case "M07-17-04":
                    exists = CompSettings.ApplicableGSTIndia;
                    break;

                case "M07-17-05":
                    exists = CompSettings.ApplicableGSTIndia;
                    break;


                case "M08-03":
                    exists = CompSettings.MultiGodown;
                    break;//Change Items GroupDefault Godown

                case "M08-09-01-01":
                    exists = CompSettings.BatchByBatch;
                    break;

                case "M08-09-01-02":
                    exists = CompSettings.OrderProcessing;
                    break;

                case "M08-09-01-03":
                    // Shown if either sales or purchase quotations are enabled; hidden only when
                    // both are off.
                    exists = (CompSettings.EnableSaleQuotation || CompSettings.EnablePurchaseQuotation);
                    break;

                case "M08-09-01-04":
                    exists = CompSettings.EnableChallan;
                    break;

                case "M08-09-05":
                    exists = CompSettings.EnableDocsInGoogleDrive;
                    break;

                case "M09-02-03"://Ledger Account Data Entry - Billwise
                    exists = CompSettings.MaintainSubLedger;//MAINTAIN SUBLEDGER
                    break;

                // These five stacked codes share the BillByBill rule. The next two groups add
                // EnableUdyamNo or Brokers, and both flags must be true in those groups.
                case "M09-03-02":
                case "M09-03-05":
                case "M09-03-09":
                case "M09-03-12":
                case "M09-03-15":
                    exists = CompSettings.BillByBill;
                    break;

                case "M09-03-04":
                case "M09-03-11":
                case "M09-03-16":
                    exists = CompSettings.EnableUdyamNo && CompSettings.BillByBill;
                    break;

                case "M09-03-07":
                case "M09-03-14"://Due List With Broker's Name
                    exists = CompSettings.BillByBill && CompSettings.Brokers;
                    break;

                case "M09-04-03"://PDC
                    exists = CompSettings.EnablePDC;
                    break;

                case "M09-05"://Broker Menu.
                    exists = CompSettings.Brokers;
                    break;

                case "M09-07-02"://Batch Filter Option - Price List
                case "M09-07-03"://Batch Filter Option - Basic List
                    exists = CompSettings.ApplicableGSTIndia;
                    break;

                case "M09-08-02":
                case "M09-08-03":
                    exists = CompSettings.MultiGodown;
                    break;//Change Items and Default Godown || Default Godown


                case "M09-08-07-07":
                case "M09-08-08-07":
                    exists = CompSettings.MultiGodown;
                    break;//Visibility of Total Item Wise Godown-Wise Stock --BEFORE RECEIVING PARAM    ||    Visibility of Total Item Wise Godown-Wise Stock --BEFORE ISSUING PARAM


                // Stacked codes share one body. The trailing comments after break describe the
                // nodes and have no effect on the logic.
                case "M09-09-01":
                case "M09-09-02":
                case "M09-09-09":
                    exists = CompSettings.BatchByBatch;
                    break;//Visibility of Total item wise Batch-wise Stock - -BEFORE RECEIVING PARAM || Visibility of Total item wise Batch-wise Stock - -BEFORE ISSUING PARAM | ||Close Parish with Profit/Loss. 


                case "M09-09-03":
                case "M09-09-04":
                    exists = CompSettings.EnableMRPWiseStock;
                    break;//Visibility of Total item wise MRP-wise Stock - -BEFORE RECEIVING PARAM || Visibility of Total item wise MRP-wise Stock - -BEFORE ISSUING PARAM | ||Close Parish with Profit/Loss.


                case "M09-09-05":
                case "M09-09-07":
                    exists = CompSettings.EnableMultiParamStock;
                    break;//Visibility of Total item wise and Multi-Param-wise Stock - -BEFORE RECEIVING PARAM || Visibility of Total item wise and Multi-Param-wise Stock - -BEFORE ISSUING PARAM


                case "M09-09-06":
                    // Needs both multi-param stock and order processing; either one being off
                    // hides the node.
                    exists = CompSettings.EnableMultiParamStock && CompSettings.OrderProcessing;
                    break;//Visibility of Total item Godown wise and Multi-Param-wise Stock - -BEFORE RECEIVING PARAM

                case "M09-09-08":
                    exists = CompSettings.EnableSerialNoTracking;
                    break;//Visibility of Total item wise Serial no-wise stock in BOTH || Visibility of Total item wise Serial no-wise stock $ --BEFORE RECEIVING PARAM || Close Parish with Profit/Loss


                case "M09-10-01":
                    exists = CompSettings.EnableSaleQuotation;
                    break;

                case "M09-10-02":
                    exists = CompSettings.OrderProcessing;
                    break;

                case "M09-10-03":
                    exists = CompSettings.EnableChallan;
                    break;

                case "M09-10-04":
                    exists = CompSettings.EnableChallan;
                    break;

                case "M09-10-05":
                    exists = CompSettings.OrderProcessing;
                    break;

                case "M09-10-06":
                    exists = CompSettings.EnableSaleQuotation;
                    break;

                case "M10-11-02-01"://Backup and Restore - Backup and Restore - BillwIse Update 
                    exists = CompSettings.BillByBill;
                    break;

                case "M10-11-02-02":
                    exists = CompSettings.EnableSerialNoTracking;
                    break;

                case "M10-11-02-03":
                    exists = CompSettings.EnableMultiParamStock;
                    break;

                case "M10-11-02-04":
                    exists = CompSettings.BatchByBatch;
                    break;

                case "M10-11-02-05":
                    exists = CompSettings.MultiGodown;
                    break;

                case "M10-11-02-06":
                    exists = CompSettings.EnableMRPWiseStock;
                    break;

                case "M10-11-02-07":
                    exists = CompSettings.MultiGodown;//for PrCat6
                    break;

                case "M10-11-04":
                    // Shown only for a SQLite provider with sync to BO on and sync to HO off. This
                    // pairs with "M10-11-05", which needs the opposite combination.
                    exists = GlobalVars.provider == DatabaseProviders.SQLite && CompSettings.EnableDataSyncToBO && !CompSettings.EnableDataSyncToHO;
                    break;

                case "M10-11-05":
                    exists = CompSettings.EnableDataSyncToHO && !CompSettings.EnableDataSyncToBO;
                    break;

                case "M10-11-06":
                case "M10-11-06-01":
                case "M10-11-06-02":
                    // The group node and its two children show if either sync direction is on. For
                    // example, with both BO and HO sync on, "M10-11-06" shows while "M10-11-04",
                    // "M10-11-05", "M10-11-07" and "M10-11-08" are all hidden, because each of
                    // those requires one flag on and the other off.
                    exists = CompSettings.EnableDataSyncToBO || CompSettings.EnableDataSyncToHO;
                    break;

                case "M10-11-07":
                    exists = CompSettings.EnableDataSyncToBO && !CompSettings.EnableDataSyncToHO;
                    break;

                case "M10-11-08":
                    exists = CompSettings.EnableDataSyncToBO && !CompSettings.EnableDataSyncToHO;
                    break;

                case "M10-12-03":
                    // Because && short-circuits, the regularize-PDC policy delegate is only
                    // invoked when EnablePDC is true.
                    exists = CompSettings.EnablePDC && GeneralPermissionPolicy.canReularizePdc().Invoke();//Regularize PDC - modify voucher 
                    break;

                case "M10-12-06":
                    exists = CompSettings.EnableSerialNoTracking;
                    break;//Regenerate Serial nos in 253 - Update/Link Serial no with voucher 

                case "M10-12-08":
                    exists = CompSettings.EWayBillReqd;
                    break;

                case "M10-12-09":
                    exists = CompSettings.ApplicableGSTIndia && CompSettings.EWayBillReqd;
                    break;//Link Eway With Voucher - Select Vouhcer for linking EWay With Transactions 

                case "M10-12-10-03":
                    exists = CompSettings.EnableSaleQuotation;
                    break;

                case "M10-12-10-04":
                    exists = CompSettings.EnablePurchaseQuotation;
                    break;

                case "M10-12-10-05":
                    exists = CompSettings.OrderProcessing;
                    break;

                case "M10-12-10-06":
                    exists = CompSettings.OrderProcessing;
                    break;

                case "M10-12-10-07":
                    exists = CompSettings.EnableChallan;
                    break;

                case "M10-12-10-08":
                    exists = CompSettings.EnableChallan;
                    break;

                case "M10-12-10-09":
                    exists = CompSettings.EnableChallan;
                    break;

                case "M10-12-10-10":
                    exists = CompSettings.EnableChallan;
                    break;

                case "M10-14-06-03":
                    exists = CompSettings.OrderProcessing;
                    break;

                case "M10-14-07-03":
                    exists = CompSettings.OrderProcessing;
                    break;

                case "M10-14-07-04":
                    exists = CompSettings.EnableSaleQuotation || CompSettings.EnablePurchaseQuotation;
                    break;

                case "M10-14-07-05":
                    exists = CompSettings.EnableChallan;
                    break;

                case "M10-15-16":
                    exists = CompSettings.MultiGodown;
                    break;


                case "M10-15-17":
                    exists = CompSettings.MultiGodown;
                    break;//Update Godown Master

                case "M10-15-18":
                    exists = CompSettings.ApplicableGSTIndia || CompSettings.ApplicableVATUAE;
                    break;

                case "M10-15-19":
                    exists = CompSettings.ApplicableGSTIndia || CompSettings.ApplicableVATUAE;
                    break;

                case "M10-15-20":
                    exists = CompSettings.Brokers;
                    break;

                case "M10-15-22":
                    exists = CompSettings.EnableScheme;
                    break;

                case "M10-15-25":
                    exists = CompSettings.ApplicableGSTIndia || CompSettings.ApplicableVATUAE;
                    break;

                case "M10-15-26":
                    exists = CompSettings.TDSReports;
                    break;

                case "M10-15-30":
                    exists = CompSettings.MaintainAccCategory;
                    break;

                case "M10-15-31":
                    exists = CompSettings.MaintainItemCategory;
                    break;

                case "M10-15-33":
                    // Hidden only when the item-wise discount type equals HSN_WISE. Any other
                    // stored value, including ones without a matching enum member, leaves it
                    // shown.
                    exists = CompSettings.ItemWiseDiscountType != (int)ItemwiseDiscountMarkupHSNwise.HSN_WISE;
                    break;

                case "M10-15-34":
                    exists = CompSettings.ItemWiseMarkupType != (int)ItemwiseDiscountMarkupHSNwise.HSN_WISE;
                    break;

                case "M11-01-03":
                    exists = CompSettings.SeriesType == 1;
                    break;

                case "M11-01-02":
                    exists = CompSettings.EWayBillReqd || CompSettings.EInvoiceReq;//For EWAY BILL - Cancel E-Way Bill/E-Invoice.
                    break;





                //MAIN NODES - HERE NO NEED TO HIDE 

                case "M01"://CREATE NEW MASTER
                    // From here on, the cases only break without assigning, so exists stays true.
                    // Their results are the same as for codes with no case at all.
                    break;

                case "M01-01":
                    break;

                case "M01-02":
                    break;

                case "M01-03":
                    break;

                case "M01-04":
                    break;

                case "M01-05":
                    break;

                case "M01-06":
                    break;

                case "M02"://SALES
                    break;

                case "M02-01":
                    break;

                case "M02-02":
                    break;

                case "M11-02":
                    break;

                case "M11-02-01":
                    break;

                case "M11-02-02":
                    break;

                case "M11-02-03":
                    break;

                case "M11-02-04":
                    break;

                case "M11-02-05":
                    break;

                case "M11-02-06":
                    break;

                case "M11-03":
                    break;

                case "M11-03-01":
                    break;

                case "M11-03-02":
                    break;

                case "M11-03-03":
                    break;

                case "M11-03-04":
                    break;

                case "M11-04":
                    break;

                case "M11-05":
                    break;

                case "M11-06":
                    break;

                case "M11-07":
                    break;

                case "M11-08":
                    break;

                case "M11-09":
                    break;

                case "M11-10":
                    break;

                case "M11-10-01":
                    break;

                case "M11-10-04":
                    break;

                case "M11-10-05":
                    break;

                case "M11-10-10":
                    break;

                case "M11-10-10-01":
                    break;

                case "M11-10-10-02":
                    break;

                case "M11-10-10-03":
                    break;

                case "M11-10-10-04":
                    break;

                case "M11-10-10-05":
                    break;

                case "M11-10-10-06":
                    break;

                case "M11-10-10-07":
                    break;

                case "M11-10-10-08":
                    break;

                case "M11-10-10-09":
                    break;

                case "M11-11":
                    break;

                case "M11-11-03":
                    break;

                case "M11-11-04":
                    break;

                case "M11-12":
                    break;

                case "M11-12-01":
                    break;
            }

            // False here means a failed ancestor or policy check came earlier, or a settings case
            // turned the node off.
            return exists;
        }

        /// <summary>
        /// Generates the menu-rights JSON template from the sidebar structure.
        /// Each node gets: title, checked:true, nodeCode, recordType, entitytype.
        /// Captions are sourced from sidebars.json via SideBarViewModel (authoritative source).
        /// </summary>
        public static void GenerateMenuRightsJson(SideBarViewModel sidebarVM)
        {
            // Holds the top-level nodes. Only sidebar items that are not skipped become roots, and
            // each one brings its whole filtered subtree.
            var roots = new List<MenuRightsNode>();

            foreach (var item in sidebarVM.MenuItems)
            {
                // A skipped item is dropped together with all its children, since its subtree is
                // never visited.
                if (IsSkippableItem(item))
                    continue;

                roots.Add(BuildNode(item));
            }

            // Ignoring nulls drops the recordType and entitytype keys on non-group nodes, and the
            // children key where no children were built.
            var json = JsonConvert.SerializeObject(roots, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });

            // Save alongside sidebars.json in ConfigJson folder
            string folder;
            // With a debugger attached, the file goes three directory levels above the build
            // output into Controller\ConfigJson. Otherwise it goes into a ConfigJson folder under
            // the application base directory.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                folder = Path.Combine(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..")), "Controller", "ConfigJson");
            }
            else
            {
                folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigJson");
            }
            // The folder must exist before the write. WriteAllText then replaces any
            // menu-rights.json already there.
            Controller.Helpers.CommonFnc.ensureDirectoryExists(folder);
            File.WriteAllText(Path.Combine(folder, "menu-rights.json"), json);
        }

        /// <summary>
        /// Separators, spacers, the app-name label, pre-login controls and invisible items never
        /// appear in the rights tree. This filter is applied to roots and children alike.
        /// </summary>
        private static bool IsSkippableItem(SideBarItemViewModel item)
        {
            // Skip separators, spacers, appname labels, and hidden items
            return item.IsSeparator || item.IsSpacer || item.IsAppName
                || item.IsPreLoginControl || !item.IsVisible;
        }

        private static MenuRightsNode BuildNode(SideBarItemViewModel item)
        {
            var nodeCode = item.Code;
            // An item counts as a group only when its record type is neither EntityType.None nor
            // the integer 0. Only groups carry recordType and entitytype, and only groups can get
            // generated permission children.
            var isMenuGroup = item.RecordType != EntityType.None && (int)item.RecordType != 0;

            // Each generated node starts checked. Non-group nodes get null type fields, which the
            // serializer then leaves out.
            var node = new MenuRightsNode
            {
                Title = item.Caption,
                Checked = true,
                NodeCode = nodeCode,
                RecordType = isMenuGroup ? (int?)item.RecordType : null,
                Entitytype = isMenuGroup ? (int?)item.EntityType : null
            };

            // Build children from actual sidebar children (exclude plus buttons from permission sub-nodes)
            var sidebarChildren = new List<SideBarItemViewModel>();
            // Children go through the same skip filter as roots, so a group whose children are all
            // skipped counts as a leaf below.
            foreach (var child in item.Children)
            {
                if (IsSkippableItem(child))
                    continue;
                sidebarChildren.Add(child);
            }

            // There are three outcomes. A group with no kept children gets generated action
            // children, which may be null. Any node with kept children recurses into them and gets
            // no action children of its own. A non-group leaf keeps Children null.
            if (isMenuGroup && sidebarChildren.Count == 0)
            {
                // No real sidebar children — create permission-only children (for master/action nodes like M01-01, M02-01)
                node.Children = GetPermissionChildren(nodeCode, (int)item.RecordType, item.EntityType, item.HasPlusButton);
            }
            else if (sidebarChildren.Count > 0)
            {
                // Has real sidebar children — recurse
                node.Children = new List<MenuRightsNode>();
                foreach (var child in sidebarChildren)
                {
                    // Recursion depth follows the depth of the sidebar tree, and each child is
                    // built with the same rules as its parent.
                    node.Children.Add(BuildNode(child));
                }
            }

            return node;
        }

        /// <summary>
        /// Generate static permission children based on recordType.
        /// </summary>
        private static List<MenuRightsNode> GetPermissionChildren(string parentNodeCode, int recordType, int entityType, bool hasPlusButton)
        {
            // The switch picks the action list. Voucher and master nodes without a plus button get
            // no action children, and any record type not listed also gets none.
            string[] actions;
            switch ((EntityType)recordType)
            {
                case EntityType.Vouchers:
                    if (!hasPlusButton) return null; // No permissions if no create button
                    actions = new[] { "Create", "Modify", "Delete", "View", "List", "Cancel" };
                    break;
                case EntityType.Masters:
                    if (!hasPlusButton) return null; // No permissions if no create button
                    actions = new[] { "Create", "Modify", "Delete", "View", "List" };
                    break;
                case EntityType.Reports:
                    actions = new[] { "View", "Print" };
                    break;
                case EntityType.Other:
                    actions = new[] { "View" };
                    break;
                default:
                    return null;
            }

            var children = new List<MenuRightsNode>();
            // Child codes come from the action index, so reordering an array renumbers the rights.
            // For example, parent "M02-01" as a voucher gives "M02-01-01" Create through
            // "M02-01-06" Cancel, and a report gives "-01" View and "-02" Print, matching the
            // "-01" check in HasPermission.
            for (int i = 0; i < actions.Length; i++)
            {
                children.Add(new MenuRightsNode
                {
                    Title = actions[i],
                    Checked = true,
                    NodeCode = $"{parentNodeCode}-{(i + 1):D2}",
                    RecordType = recordType,
                    Entitytype = entityType
                });
            }
            // Each child copies the parent's record and entity type, so the action nodes serialize
            // those fields as well.
            return children;
        }

        /// <summary>
        /// Cloud/Demo mode: merge template menu rights into subUser's existing menu rights.
        /// Template provides base permissions; subUser can only have additions (superset).
        /// Missing nodes from template are added; existing nodes are preserved.
        /// </summary>
        public static string MergeTemplateIntoSubUserMenuRights(string subUserJson, string templateJson)
        {
            // Any exception thrown while merging, such as malformed JSON from Json.NET, leads to
            // the sub-user's string being returned unchanged.
            try
            {
                // Without a template there is nothing to add, so the sub-user's input is returned
                // as is, even if it is itself empty.
                if (string.IsNullOrWhiteSpace(templateJson))
                    return subUserJson;

                // An empty sub-user tree gets the template string back verbatim, not reformatted,
                // so the result can differ in layout from a merged one.
                if (string.IsNullOrWhiteSpace(subUserJson) || subUserJson.Trim() == "[]")
                    return templateJson; // Fallback: use template as-is

                // Either list can come back null when its JSON is the literal null. Both lists are
                // handled just below.
                var templateNodes = JsonConvert.DeserializeObject<List<MenuRightsNode>>(templateJson);
                var subUserNodes = JsonConvert.DeserializeObject<List<MenuRightsNode>>(subUserJson);

                if (templateNodes == null || templateNodes.Count == 0)
                    return subUserJson;

                // For example, a sub-user string of "null" passes the emptiness check above,
                // deserializes to null, and becomes an empty list here, so every coded template
                // root is appended.
                if (subUserNodes == null)
                    subUserNodes = new List<MenuRightsNode>();

                // Build a set of all existing node codes in subUser's tree
                var subUserNodeCodes = new HashSet<string>();
                // The set spans the whole sub-user tree at every depth, so a template code found
                // anywhere counts as present.
                foreach (var node in subUserNodes)
                    CollectNodeCodes(node, subUserNodeCodes);

                // Merge missing nodes from template
                MergeNodeLists(templateNodes, subUserNodes, subUserNodeCodes);

                // The sub-user's own nodes keep their Checked values; the merge only adds missing
                // nodes and never changes existing ones.
                return JsonConvert.SerializeObject(subUserNodes, Formatting.Indented, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
            }
            catch (Exception)
            {
                // Graceful fallback: return subUser's own rights unchanged
                return subUserJson;
            }
        }

        /// <summary>
        /// Depth-first walk that adds each non-empty code. Null nodes and null child lists are
        /// tolerated, so partially filled JSON does not throw here.
        /// </summary>
        private static void CollectNodeCodes(MenuRightsNode node, HashSet<string> codes)
        {
            if (node == null) return;
            if (!string.IsNullOrEmpty(node.NodeCode))
                codes.Add(node.NodeCode);
            if (node.Children != null)
            {
                foreach (var child in node.Children)
                    CollectNodeCodes(child, codes);
            }
        }

        private static void MergeNodeLists(List<MenuRightsNode> templateNodes, List<MenuRightsNode> subUserNodes, HashSet<string> subUserNodeCodes)
        {
            // Walks one level of the template, matched against the sub-user list at the same
            // level.
            foreach (var templateNode in templateNodes)
            {
                // Template nodes without a code are never merged, and neither are their children.
                if (string.IsNullOrEmpty(templateNode.NodeCode))
                    continue;

                // A code missing from the whole sub-user tree is appended at the current level.
                // The template node is added together with its entire subtree, so its Checked
                // flags come along. Its codes are then recorded so later template entries with the
                // same codes are not added a second time.
                if (!subUserNodeCodes.Contains(templateNode.NodeCode))
                {
                    // Node missing from subUser — add it
                    subUserNodes.Add(templateNode);
                    CollectNodeCodes(templateNode, subUserNodeCodes);
                }
                else
                {
                    // Node exists — recurse into children to check for missing child nodes
                    var existingNode = FindNodeByCode(subUserNodes, templateNode.NodeCode);
                    // The lookup covers only the current level. If the code exists in the sub-user
                    // tree only under a different parent, existingNode is null, so the template
                    // node is neither added nor recursed into.
                    if (existingNode != null && templateNode.Children != null && templateNode.Children.Count > 0)
                    {
                        // Creates the list so missing children can be appended to a sub-user node
                        // that had none.
                        if (existingNode.Children == null)
                            existingNode.Children = new List<MenuRightsNode>();
                        // Passes the same code set down, so additions made in this subtree are
                        // visible to every later comparison.
                        MergeNodeLists(templateNode.Children, existingNode.Children, subUserNodeCodes);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first node in this list whose code matches by ordinal string equality, or
        /// null. It does not search children.
        /// </summary>
        private static MenuRightsNode FindNodeByCode(List<MenuRightsNode> nodes, string nodeCode)
        {
            foreach (var node in nodes)
            {
                if (node.NodeCode == nodeCode)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Matches the JSON shape of the rights tree that is both written and read here. Keys are
        /// camel case, except "entitytype", which is all lower case and has to match exactly for
        /// existing files to deserialize.
        /// </summary>
        private class MenuRightsNode
        {
            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("checked")]
            public bool Checked { get; set; }

            [JsonProperty("nodeCode")]
            public string NodeCode { get; set; }

            /// <summary>
            /// Left out when null, so non-group nodes written by BuildNode have no recordType key.
            /// </summary>
            [JsonProperty("recordType", NullValueHandling = NullValueHandling.Ignore)]
            public int? RecordType { get; set; }

            [JsonProperty("entitytype", NullValueHandling = NullValueHandling.Ignore)]
            public int? Entitytype { get; set; }

            /// <summary>
            /// Null for leaves without action children. The merge creates this list on demand
            /// before appending children to it.
            /// </summary>
            [JsonProperty("children", NullValueHandling = NullValueHandling.Ignore)]
            public List<MenuRightsNode> Children { get; set; }
        }

    }

}
