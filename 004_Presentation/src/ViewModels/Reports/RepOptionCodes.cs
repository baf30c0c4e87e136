using Controller.Constants;

namespace Presentation.ViewModels.Reports
{
    // Option ids, report ids and master codes under the names the report option screen uses.
    // Each name takes the value of the Controller constant it stands
    // for (RepOptions.OPT_*, RepIDs.RID_*, MasterConstants, or the code its caller's own comment
    // gives). A name for which this program has no option, report or action takes a negative value
    // that no option list, report or action carries, so its branch never fires (the names differ,
    // so switch labels stay distinct).

    /// <summary>Report option ids as removeRedundantOptions names them (values: RepOptions.OPT_*).</summary>
    public enum repOption
    {
        single_unit_or_iut = RepOptions.OPT_IUT,
        currency_type = RepOptions.OPT_CUR_TYPE,
        apply_filter_on_jobID = RepOptions.OPT_APPLY_JOBID_FILTER,
        jobID = RepOptions.OPT_SPECIFY_JOBID,
        cur_tran_enabled = RepOptions.OPT_CUR_TRAN,
        branch_disabled = RepOptions.OPT_BRANCH_NAME,
        multi_branch = RepOptions.OPT_BRANCH_NAME,
        single_branch = RepOptions.OPT_VCH_SERIES_GROUP,
        single_master_srs_grp = RepOptions.OPT_MASTER_SERIES_GROUP,
        show_cur_bifurcation = RepOptions.OPT_CUR_BIFURCATION,
        print_st_no = RepOptions.OPT_PRINT_STNO,
        bill_details = RepOptions.OPT_BILL_DETAILS,
        batch_details = RepOptions.OPT_BATCH_DETAILS,
        order_details = RepOptions.OPT_ORDER_DETAILS,
        order_info = RepOptions.OPT_INCLUDE_ORDER,
        hide_values_of_items = RepOptions.OPT_SHOW_VAL,
        show_report_notes = RepOptions.OPT_SHOW_REPORT_NOTES_IN_COL,
        print_stock_in_chq_status = RepOptions.OPT_INCLUDE_PDC,
        ledger_reco = RepOptions.OPT_LEDGER_RECONCILE,
        ledger_reco_status = RepOptions.OPT_LEDGER_RECONCILIATION_ENTRIES,
        show_freeqty_bifurcation = RepOptions.OPT_FREE_QTY_BIFURCATION,
        bill_to_bill_ref_grp = RepOptions.OPT_REF_GROUP,
        print_serialno_det = RepOptions.OPT_PRINT_ITEM_SERIALNO_DET,
        print_batch_det = RepOptions.OPT_PRINT_BATCH_DET,
        print_param_det = RepOptions.OPT_PRINT_PARAM_DET,
        print_mc = RepOptions.OPT_PRINT_MC,
        approval_status = RepOptions.OPT_APPROVAL_STATUS,
        incl_unapproved = RepOptions.OPT_INCLUDE_UNAPPROVED_VCH,
        print_bill_ref_nar = RepOptions.OPT_PRINT_BILL_REF_NAR,
        print_alt_unit_qty = RepOptions.OPT_ALT_UNIT,
        item_category = RepOptions.OPT_ITEM_CATEGORY,
        acc_category = RepOptions.OPT_ACC_CATEGORY,
        digital_signature = RepOptions.OPT_DIGITAL_SIGNATURE,
        digital_signature_search_text = RepOptions.OPT_DIGITAL_SIGNATURE_SEARCH_TEXT,
        print_QR_code = RepOptions.OPT_PRINT_PAYMENT_QR_CODE,
        update_stock = RepOptions.OPT_UPDATE_STOCK,
        call_type = RepOptions.OPT_CALL_TYPE_FILTER,
        print_inst_det = RepOptions.OPT_INST_DET,
        show_sl_det = RepOptions.OPT_SECOND_LANG,
        quotation_type = RepOptions.OPT_QUOTATION_TYPE,
        po_type = RepOptions.OPT_PO_TYPE,
        pending_report_master_only = RepOptions.OPT_PRIMARY_MASTER_RANGE,
        pending_report_master_range_secondary = RepOptions.OPT_SECONDARY_MASTER_RANGE,
        order_type = RepOptions.OPT_ORDER_TYPE,
        challan_type = RepOptions.OPT_CHALLAN_TYPE,
        // No option of this program carries these.
        repSubID = -1,
        exp_type = -2,
        filter_option = -3,
        report_date = -4,
        showco_exp = -5,
        showqtybelowzero = -6,
        sort_ord_wise = -7,
        stat_option = -8,
        show_ac_gr = -9,
        show_without_group = -10,
        show_with_group = -11,
        show_ac_type = -12,
        pur_fifo_or_sales_fifo = -13,
        body_options = -14,
        print_stock_in_value = -15,
        sort_option = -16,
        mc_sort_option = -17,
        mc_group_option = -18,
        filter = -19,
        tot_cash_rec_by_ac = -20,
        alt_unit_detail = -21,
        alt_unit_info = -22,
        incl_cgst_scheme_taxes = -23,
        sales_tax_details = -24,
        match_by_itemlineno = -25,
        include_other_master_customizations = -26,
        show_std_in_value = -27,
        show_non_tf_mat_in_cs = -28,
        broker_details = -29,
        broker_info = -30,
        multi_godown = -31,
        job_mc_details = -32,
        freeqty_as_qty = -33,
    }

    /// <summary>Report option ids as the option checks name them (values: RepOptions.OPT_*).</summary>
    public static class OptionType
    {
        public const int AccountRange = RepOptions.OPT_ACC_RANGE;
        public const int BranchName = RepOptions.OPT_BRANCH_NAME;
        public const int BrokerList = RepOptions.OPT_BROKER_RANGE;
        public const int CustomAction1 = RepOptions.OPT_CUSTOM_ACTION1;
        public const int CustomAction2 = RepOptions.OPT_CUSTOM_ACTION2;
        public const int CustomAction3 = RepOptions.OPT_CUSTOM_ACTION3;
        public const int CustomAction4 = RepOptions.OPT_CUSTOM_ACTION4;
        public const int IncludeMasterLevel1 = RepOptions.OPT_INCLUDE_MASTER1;
        public const int ItemList = RepOptions.OPT_ITEM_RANGE;
        public const int MCSelection = RepOptions.OPT_MC_RANGE;
        public const int MasterCC = RepOptions.OPT_CC_RANGE;
        public const int Master_2 = RepOptions.OPT_MASTER_NAME2;
        public const int MonthName = RepOptions.OPT_MONTH;
        public const int MonthStartEndWise = RepOptions.OPT_START_MONTH;
        public const int QuarterStartEndWise = RepOptions.OPT_START_QUARTER;
        public const int PartyLevel = RepOptions.OPT_ACCOUNT_INFO;
        public const int PrimaryMasterRange = RepOptions.OPT_PRIMARY_MASTER_RANGE;
        public const int Santax = RepOptions.OPT_SERVICE_TAX_CATEGORY;
        public const int SchemeName = RepOptions.OPT_SCHEME_NAME;
        public const int ScreenMastSeriesGroup = RepOptions.OPT_MASTER_SERIES_GROUP;
        public const int VchSeries = RepOptions.OPT_VCH_SERIES_NAME;
        public const int VchSeriesGroup = RepOptions.OPT_VCH_SERIES_GROUP;
    }

    /// <summary>Report ids the option checks compare with (values: RepIDs.RID_*).</summary>
    public static class ReportIDs
    {
        public const int Daybook = RepIDs.RID_ACC_DAYBOOK;
        public const int Daybook_complete = RepIDs.RID_ACC_DAYBOOK_WITHCASH;
        public const int Cashbook = RepIDs.RID_CASHBANKBOOK;
        public const int MRPWise_Stock = RepIDs.RID_MRP_WISE_STOCK;
        public const int IndentStatus = RepIDs.RID_PENINDENTS;
        // No report of this program carries these.
        public const int Cashbook_complete = -1;
        public const int Stock_Valuation = -2;
        public const int Stock_Summary = -3;
        public const int Period_Stock = -4;
        public const int PO_Realization = -5;
        public const int Job_Rec = -6;
        public const int Job_Dispatch = -7;
        public const int reportsData = -8;
        public const int Stock_Journal = -9;
        public const int Stkin_detail_project = -10;
        public const int Sales = -11;
        public const int Purchase = -12;
        public const int Outstanding_out_of_selected_grp = -13;
        public const int NarWise_Statement = -14;
        public const int MaterialIssue = -15;
        public const int LOS_Finish = -16;
        public const int IndentRegister = -17;
        public const int DebitNote = -18;
        public const int CreditNote = -19;
        public const int Bal_Confirm = -20;
    }

    /// <summary>Order and pending-voucher report ids of the order options (none in this program).</summary>
    public static class ReportIDS
    {
        public const int VoucherWisePend_Sale_Rpt = -101;
        public const int VoucherWisePend_Pur_Rpt = -102;
        public const int Order_Rpt = -103;
        public const int Order_Pur_Rpt = -104;
    }

    /// <summary>Custom actions run on confirming the options (the codes EReturnLauncher sets).</summary>
    public static class EnmCustomActionType
    {
        public const int GSTR6EReturn = 120;
        public const int S01AEReturn = 123;
        public const int PurchaseRegisterEReturn = 125;
        public const int S05EReturn = 126;
        public const int S05BEReturn = 127;
        // No screen of this program sets these.
        public const int GSTErrorCheck = -1;
        public const int EInvoiceErrorCheck = -2;
        public const int GSTR2Reconcile = -3;
        public const int ReconBooks3B = -4;
        public const int GSTR1Reconcile = -5;
        public const int GSTR1_3B_Reconcile = -6;
        public const int GSTR3BReconcile = -7;
        public const int GSTSummary = -8;
        public const int GSTR2A2BReconcilePartyWise = -9;
        public const int GSTITCTagging = -10;
        public const int ProfitLoss = -11;
        public const int BalanceSheet = -12;
    }

    /// <summary>Master types of the pending-report ranges (values as the callers' comments give them).</summary>
    public static class MasterTypes
    {
        public const int Account = 1;
        public const int Customer = 2;
        public const int Product = 5;
        public const int Department = 6;
        public const int VchSeriesGrp = MasterConstants.VCH_SERIES_GRP_MAST;
        public const int MastSrsGrp = MasterConstants.MAST_SERIES_GRP_MAST;
    }

    /// <summary>Record types of the pending-report ranges (values as the callers' comments give them).</summary>
    public static class RecTypes
    {
        public const int Category = 3;
        public const int group = 4;
        public const int SundryCreditorsAc = 104;
        public const int SundryDebtorsAc = 205;
    }

    /// <summary>Master types of the cost-centre / ledger choice (MasterConstants).</summary>
    public static class DbMasterType
    {
        public const int MasterTypeAcc_Group = MasterConstants.AGRP_MAST;
        public const int MasterTypeAcc_Ledger = MasterConstants.ACC_MAST;
        public const int MasterTypeCC_Group = MasterConstants.CCGRP_MAST;
        public const int MasterTypeCC_Acc = MasterConstants.CC_MAST;
    }

    /// <summary>Record types of the cost-centre / ledger choice (the H1_ help codes).</summary>
    public static class OptMemberType
    {
        public const int OptMemTypeAccLg_Grp = MasterConstants.H1_AGRP;
        public const int OptMemTypeAccLg_Acc = MasterConstants.H1_ACC;
        public const int OptMemTypeCC_AccGrp = MasterConstants.H1_CCGRP;
        public const int OptMemTypeCC_Acc = MasterConstants.H1_CC;
    }

    /// <summary>
    /// Level brokerage is worked at (CompSettings.BrokerageLevel: 0 voucher level, 1 item level, as
    /// the broker configuration screen stores it).
    /// </summary>
    public static class AcFunc
    {
        public const int Voucher = 0;
    }
}
