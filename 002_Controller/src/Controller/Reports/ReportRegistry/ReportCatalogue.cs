using System;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Reports.ReportRegistry
{
    /// <summary>
    /// The report headings the menus open, filled into the registry when it initialises. Each
    /// heading is tied to its report the way the program's own code ties them: the report id the
    /// menu node carries (RepIDs.RID_*), the report class the option screens and launches name for
    /// that id (CSR_*), the menu text as caption, and the option values the screens set for it.
    /// Menu codes whose report class the code does not name are left out.
    /// </summary>
    public static partial class ReportRegistry
    {
        private const string ACC = "BM2LA", ACC2 = "BMBR1", GST = "BMBS1", AUDIT = "BS121";

        // The option ids a heading's options screen offers: the period of a dated report, and the ids the
        // screen's own rules name for it (the ledger's account range, account and year-wise balances; the
        // final results' scale factor and its currency text; the GST ledgers' own dates).
        private static readonly int[] PERIOD = { RepOptions.OPT_START_DATE, RepOptions.OPT_END_DATE },
            LEDGER = { RepOptions.OPT_START_DATE, RepOptions.OPT_END_DATE, RepOptions.OPT_ACC_RANGE, RepOptions.OPT_MASTER_NAME1, RepOptions.OPT_BOOL8 },
            FINAL_RESULT = { RepOptions.OPT_START_DATE, RepOptions.OPT_END_DATE, RepOptions.OPT_DOUBLE_WO_ZERO, RepOptions.OPT_TEXT1 },
            ANY_PERIOD = { RepOptions.OPT_ANY_START_DATE, RepOptions.OPT_ANY_END_DATE };

        private static void Add(string menuCode, int repID, string caption, string csrName,
            string projectName = null, Action<RepOptionsDTO> init = null, params int[] options)
        {
            ReportDefinition def = new ReportDefinition
            {
                MenuCode = menuCode, RepID = repID, Caption = caption, CsrName = csrName, ProjectName = projectName,
                InitializeOptions = init, ShowOnLV = true, AllowSorting = true, UsedForScrRepOnly = true,
            };
            def.DefaultOptions.AddRange(options);
            Register(def);
        }

        private static Action<RepOptionsDTO> VchType(int vchType) { return o => o.tmpVchType = vchType; }

        /// <summary>Receivable (1) or payable (2) side of an outstanding report.</summary>
        private static Action<RepOptionsDTO> AmtType(int amtType) { return o => o.tmpAmtType = amtType; }

        /// <summary>The broker-wise reports carry the company's own name for a broker.</summary>
        private static Action<RepOptionsDTO> BrokerWise(int amtType, string side)
        {
            return o =>
            {
                o.tmpAmtType = amtType;
                string broker = !string.IsNullOrEmpty(CompSettings.BrokerRepStr) ? CompSettings.BrokerRepStr : "Salesman";
                o.Caption = o.RepTitle = broker + "-Wise " + side;
            };
        }

        private static void RegisterCatalogue()
        {
            const int RECEIVABLE = 1, PAYABLE = 2;

            // Final results. The schedule III statements become the non-corporate ones from FY 2025.
            Add("M09-01-01", RepIDs.RID_BAL_SHEET, "Balance Sheet", "CSR_BalSheet", ACC, options: FINAL_RESULT);
            Add("M09-01-02", RepIDs.RID_PROFIT_LOSS, "Profit & Loss A/C", "CSR_ProfitLoss", ACC, options: FINAL_RESULT);
            Add("M09-01-03", RepIDs.RID_TRIALBAL_ALPHA, "Trial Balance", "CSR_TrialBalAlpha", options: PERIOD);
            Add("M09-01-04", RepIDs.RID_CASH_FLOW_DET, "Payment & Receipt A/C", "CSR_CashFlowDet", ACC, options: PERIOD);
            Add("M09-01-06", RepIDs.PRID_BALANCE_SHEET_SCHIII, "Balance Sheet as per Schedule III", "CSR_Balsheet_sch3", null, o =>
            {
                if (CompSettings.CurFY.Year < 2025) return;
                o.RepID = o.tmpOrgRepID = RepIDs.PRID_BALANCE_SHEET_NON_CORP;
                o.Caption = o.RepTitle = "Balance Sheet For Non Corporates";
            }, options: PERIOD);
            Add("M09-01-07", RepIDs.PRID_PROFIT_LOSS_SCHIII_CORP, "Profit & Loss as per Schedule III", "CSR_ProfitLoss_Sch3", null, o =>
            {
                if (CompSettings.CurFY.Year < 2025) return;
                o.RepID = o.tmpOrgRepID = RepIDs.PRID_PROFIT_LOSS_SCHIII_NON_CORP;
                o.Caption = o.RepTitle = "Profit & Loss For Non Corporates";
            }, options: PERIOD);

            // Account books; the registers share one report told apart by voucher type.
            Add("M09-02-01", RepIDs.RID_ACC_DAYBOOK, "Day Book", "CSR_AccDayBook", options: PERIOD);
            Add("M09-02-02", RepIDs.RID_ACC_LEDGER, "Ledger", "CSR_AccLedger", options: LEDGER);
            Add("M09-02-03", RepIDs.RID_SUB_ACC_LEDGER, "Sub Ledger", "CSR_SubAccLedger", options: PERIOD);
            Add("M09-02-04", RepIDs.RID_CASHBANKBOOK, "Cash/Bank Book", "CSR_CashBankBook", options: PERIOD);
            Add("M09-02-05", RepIDs.RID_ACC_REGISTER, "Sales Register", "CSR_AccRegister", null, VchType(VoucherConstants.SALE), options: PERIOD);
            Add("M09-02-06", RepIDs.RID_ACC_REGISTER, "Purchase Register", "CSR_AccRegister", null, VchType(VoucherConstants.PURCHASE), options: PERIOD);
            Add("M09-02-07", RepIDs.RID_ACC_REGISTER, "Sales Return Register", "CSR_AccRegister", null, VchType(VoucherConstants.SALE_RETURN), options: PERIOD);
            Add("M09-02-08", RepIDs.RID_ACC_REGISTER, "Purchase Return Register", "CSR_AccRegister", null, VchType(VoucherConstants.PURCHASE_RETURN), options: PERIOD);
            Add("M09-02-09", RepIDs.RID_ACC_REGISTER_PYMT_RCPT, "Payment Register", "CSR_PmtRecRegister", null, VchType(VoucherConstants.PAYMENT), options: PERIOD);
            Add("M09-02-10", RepIDs.RID_ACC_REGISTER_PYMT_RCPT, "Receipt Register", "CSR_PmtRecRegister", null, VchType(VoucherConstants.RECEIPT), options: PERIOD);
            Add("M09-02-11", RepIDs.RID_ACC_REGISTER, "Journal Register", "CSR_JournalReg", null, VchType(VoucherConstants.JOURNAL), options: PERIOD);
            Add("M09-02-12", RepIDs.RID_ACC_REGISTER, "Contra Register", "CSR_AccRegister", null, VchType(VoucherConstants.CONTRA), options: PERIOD);
            Add("M09-02-13", RepIDs.RID_ACC_REGISTER, "Debit Note Register", "CSR_AccRegister", null, VchType(VoucherConstants.DR_NOTE), options: PERIOD);
            Add("M09-02-14", RepIDs.RID_ACC_REGISTER, "Credit Note Register", "CSR_AccRegister", null, VchType(VoucherConstants.CR_NOTE), options: PERIOD);
            Add("M09-02-15-01", RepIDs.RID_ACC_REGISTER_COL, "Sales Register", "CSR_AccRegColumnar", null, VchType(VoucherConstants.SALE), options: PERIOD);
            Add("M09-02-15-02", RepIDs.RID_ACC_REGISTER_COL, "Purchase Register", "CSR_AccRegColumnar", null, VchType(VoucherConstants.PURCHASE), options: PERIOD);
            Add("M09-02-15-03", RepIDs.RID_ACC_REGISTER_COL, "Sales Return Register", "CSR_AccRegColumnar", null, VchType(VoucherConstants.SALE_RETURN), options: PERIOD);
            Add("M09-02-15-04", RepIDs.RID_ACC_REGISTER_COL, "Purchase Return Register", "CSR_AccRegColumnar", null, VchType(VoucherConstants.PURCHASE_RETURN), options: PERIOD);
            Add("M09-02-15-05", RepIDs.RID_PAYMT_RCPT_REG_COLUMNAR, "Payment Register", "CSR_PymtRcptRegColumnar", null, VchType(VoucherConstants.PAYMENT), options: PERIOD);
            Add("M09-02-15-06", RepIDs.RID_PAYMT_RCPT_REG_COLUMNAR, "Receipt Register", "CSR_PymtRcptRegColumnar", null, VchType(VoucherConstants.RECEIPT), options: PERIOD);
            Add("M09-02-15-07", RepIDs.RID_ACC_REGISTER_COL, "Journal Register", "CSR_AccRegColumnar", null, VchType(VoucherConstants.JOURNAL), options: PERIOD);
            Add("M09-02-15-08", RepIDs.RID_ACC_REGISTER_COL, "Contra Register", "CSR_AccRegColumnar", null, VchType(VoucherConstants.CONTRA), options: PERIOD);
            Add("M09-02-15-09", RepIDs.RID_ACC_REGISTER_COL, "Debit Note Register", "CSR_AccRegColumnar", null, VchType(VoucherConstants.DR_NOTE), options: PERIOD);
            Add("M09-02-15-10", RepIDs.RID_ACC_REGISTER_COL, "Credit Note Register", "CSR_AccRegColumnar", null, VchType(VoucherConstants.CR_NOTE), options: PERIOD);

            // Outstanding: payable first, so the receivable heading answers for its report id.
            Add("M09-03-08", RepIDs.RID_AMOUNT_RECPAY, "Amount Payable", "CSR_AmtRecPay", null, o => { o.tmpAmtType = PAYABLE; o.FixFilterAmtType = true; }, options: PERIOD);
            Add("M09-03-01", RepIDs.RID_AMOUNT_RECPAY, "Amount Receivable", "CSR_AmtRecPay", null, o => { o.tmpAmtType = RECEIVABLE; o.FixFilterAmtType = true; }, options: PERIOD);
            Add("M09-03-09", RepIDs.RID_BILLS_RECPAY, "Bills Payable", "CSR_BillsRecPay", ACC, AmtType(PAYABLE), options: PERIOD);
            Add("M09-03-02", RepIDs.RID_BILLS_RECPAY, "Bills Receivable", "CSR_BillsRecPay", ACC, AmtType(RECEIVABLE), options: PERIOD);
            Add("M09-03-10", RepIDs.RID_BILLS_RECPAY_FIFO, "Bills Payable (FIFO)", "CSR_BillsRecPay_FIFO", null, AmtType(PAYABLE), options: PERIOD);
            Add("M09-03-03", RepIDs.RID_BILLS_RECPAY_FIFO, "Bills Receivable (FIFO)", "CSR_BillsRecPay_FIFO", null, AmtType(RECEIVABLE), options: PERIOD);
            Add("M09-03-11", RepIDs.RID_BILLS_RECPAY_WITH_UDYAM_NO, "Udyam No.-wise Payable", "CSR_BillsRecPay", ACC, AmtType(PAYABLE), options: PERIOD);
            Add("M09-03-04", RepIDs.RID_BILLS_RECPAY_WITH_UDYAM_NO, "Udyam No.-wise Receivable", "CSR_BillsRecPay", ACC, AmtType(RECEIVABLE), options: PERIOD);
            Add("M09-03-12", RepIDs.RID_AGEING_SUM, "Ageing Payables", "CSR_AgeingSum", null, AmtType(PAYABLE), options: PERIOD);
            Add("M09-03-05", RepIDs.RID_AGEING_SUM, "Ageing Receivables", "CSR_AgeingSum", null, AmtType(RECEIVABLE), options: PERIOD);
            Add("M09-03-13", RepIDs.RID_ACCOUNT_AGEING_SUM, "Ageing Payables (FIFO Basis)", "CSR_AccAgeing_FIFO", null, AmtType(PAYABLE), options: PERIOD);
            Add("M09-03-06", RepIDs.RID_ACCOUNT_AGEING_SUM, "Ageing Receivables (FIFO Basis)", "CSR_AccAgeing_FIFO", null, AmtType(RECEIVABLE), options: PERIOD);
            Add("M09-03-14", RepIDs.RID_BROKER_OUTSTANDING_SUM, "Salesman-Wise Payable", "CSR_BrokerOutstandingSum", ACC2, BrokerWise(PAYABLE, "Payable"), options: PERIOD);
            Add("M09-03-07", RepIDs.RID_BROKER_OUTSTANDING_SUM, "Salesman-Wise Receivable", "CSR_BrokerOutstandingSum", ACC2, BrokerWise(RECEIVABLE, "Receivable"), options: PERIOD);
            Add("M09-03-15", RepIDs.RID_ONACC_ENTRIES, "On Account Entries", "CSR_OnAccEntries", options: PERIOD);
            Add("M09-03-16", RepIDs.RID_MSME_DET_REP, "MSME Audit Info", "CSR_MSMEDet", options: PERIOD);

            // Account summary.
            Add("M09-04-01", RepIDs.RID_ACCSUM_HORIZONTAL, "Monthly Summary", "CSR_AccSumHorizontal", ACC2, options: PERIOD);
            Add("M09-04-02", RepIDs.RID_ACC_TRANSUM, "Transaction Summary", "CSR_AccTranSum", options: PERIOD);
            Add("M09-04-03", RepIDs.RID_PDC_SUMMARY, "PDC Details", "CSR_PDCSum", options: PERIOD);
            Add("M09-04-06", RepIDs.RID_ACC_INVALID_PAN, "Parties with Invalid PAN", "CSR_PANAudit");
            Add("M09-04-07", RepIDs.RID_ACC_TURNOVER_DETAILS, "Party Turnover Details", "CSR_TurnoverDet", options: PERIOD);
            Add("M09-04-08", RepIDs.RID_ACC_DAILY_SUM, "Daily Summary", "CSR_AccDailySum", options: PERIOD);
            Add("M09-04-09", RepIDs.RID_PARTY_CASH_ABSTRACT, "Party Cash Summary", "CSR_PartyCashSummary", options: PERIOD);
            Add("M09-04-10", RepIDs.RID_UNBILLED_PARTIES, "UnBilled Parties", "CSR_UnbilledParties", options: PERIOD);
            Add("M09-04-11", RepIDs.RID_BILL_WISE_CASH_SUMMARY, "Cash Against Invoices", "CSR_PartyCashRecdAgnstBill", options: PERIOD);
            Add("M09-04-12", RepIDs.RID_CASH_CREDIT_SALES, "Cash/Credit Summary", "CSR_CashCreditSale", options: PERIOD);

            // Interest, commission, depreciation.
            Add("M09-13-01", RepIDs.RID_INT_PROD, "Product Basis", "CSR_IntProd", options: PERIOD);
            Add("M09-13-03", RepIDs.RID_INT_BILLS, "Bills Payable", "CSR_IntBills", null, AmtType(PAYABLE), options: PERIOD);
            Add("M09-13-02", RepIDs.RID_INT_BILLS, "Bills Receivable", "CSR_IntBills", null, AmtType(RECEIVABLE), options: PERIOD);
            Add("M09-05", RepIDs.RID_BROKERAGE, "Commission", "CSR_Brockerage", options: PERIOD);
            Add("M09-06", RepIDs.RID_DEPRECIATION, "Depreciation", "CSR_Depreciation", options: PERIOD);

            CostCentreReportDefinitions.Register();

            // Stock status and inventory books; the inventory registers go by voucher type too.
            Add("M09-07-01", RepIDs.RID_STOCKSTATUS_ALPHA, "Stock Status", "CSR_StockAlpha", options: PERIOD);
            Add("M09-07-02", RepIDs.RID_COMMODITY_CODEWISE, "Stock Status (HSN Code Wise)", "CSR_CommCodeWiseStock", options: PERIOD);
            Add("M09-07-03", RepIDs.RID_GST_TAX_RATE_WISE_STOCK, "Stock Status (Tax Rate Wise)", "CSR_TaxRateWiseStock", options: PERIOD);
            Add("M09-08-01", RepIDs.RID_STOCK_LEDGER, "Stock Ledger", "CSR_ItemLedger", options: PERIOD);
            Add("M09-08-03", RepIDs.RID_MC_REG, "Warehouse Register", "CSR_MCReg", options: PERIOD);
            Add("M09-08-04", RepIDs.RID_MINIMUM_LEVEL, "Item Critical Level", "CSR_CriticalLevels", options: PERIOD);
            Add("M09-08-05", RepIDs.RID_ITEM_UNMOVEDSUM, "Unmoved Items", "CSR_ItemUnmovedSum", options: PERIOD);
            Add("M09-08-06", RepIDs.RID_STOCK_AGEING_SUM, "Stock Ageing FIFO Basis", "CSR_StockAgeing_FIFO", options: PERIOD);
            Add("M09-08-09", RepIDs.RID_BS_LEDGER, "Bill Sundry Ledger", "CSR_BSLedger", options: PERIOD);
            Add("M09-08-07-01", RepIDs.RID_INV_REGISTER, "Sales Register", "CSR_InvRegister", null, VchType(VoucherConstants.SALE), options: PERIOD);
            Add("M09-08-07-02", RepIDs.RID_INV_REGISTER, "Purchase Register", "CSR_InvRegister", null, VchType(VoucherConstants.PURCHASE), options: PERIOD);
            Add("M09-08-07-03", RepIDs.RID_INV_REGISTER, "Sales Return Register", "CSR_InvRegister", null, VchType(VoucherConstants.SALE_RETURN), options: PERIOD);
            Add("M09-08-07-04", RepIDs.RID_INV_REGISTER, "Purchase Return Register", "CSR_InvRegister", null, VchType(VoucherConstants.PURCHASE_RETURN), options: PERIOD);
            Add("M09-08-07-05", RepIDs.RID_INV_REGISTER, "Material Issue Register", "CSR_InvRegister", null, VchType(VoucherConstants.MATERIAL_ISSUE), options: PERIOD);
            Add("M09-08-07-06", RepIDs.RID_INV_REGISTER, "Material Receipt Register", "CSR_InvRegister", null, VchType(VoucherConstants.MATERIAL_RECEIPT), options: PERIOD);
            Add("M09-08-07-07", RepIDs.RID_INV_REGISTER, "Stock Transfer Register", "CSR_StkTfrReg", null, VchType(VoucherConstants.STOCK_TRANSFER), options: PERIOD);
            Add("M09-08-07-10", RepIDs.RID_INV_REGISTER, "Stock Journal Register", "CSR_StockJournal", null, VchType(VoucherConstants.STOCK_JOURNAL), options: PERIOD);
            Add("M09-08-07-11", RepIDs.RID_INV_REGISTER, "Sale Order Register", "CSR_InvRegister", null, VchType(VoucherConstants.SALE_ORDER), options: PERIOD);
            Add("M09-08-07-12", RepIDs.RID_INV_REGISTER, "Purchase Order Register", "CSR_InvRegister", null, VchType(VoucherConstants.PURCHASE_ORDER), options: PERIOD);
            Add("M09-08-07-13", RepIDs.RID_INV_REGISTER, "Sale Quotation Register", "CSR_InvRegister", null, VchType(VoucherConstants.SALE_QUOTATION), options: PERIOD);
            Add("M09-08-07-14", RepIDs.RID_INV_REGISTER, "Purchase Quotation Register", "CSR_InvRegister", null, VchType(VoucherConstants.PURCHASE_QUOTATION), options: PERIOD);
            Add("M09-14-01", RepIDs.RID_ITEMSUM_HORIZONTAL, "Monthly Summary", "CSR_ItemSumHorizontal", ACC2, options: PERIOD);
            Add("M09-14-02", RepIDs.RID_SCHEME_USED, "Scheme Report", "CSR_SchemeDet", options: PERIOD);

            // Advanced inventory.
            Add("M09-09-02", RepIDs.RID_BATCH_RECISS, "Expiring Batches", "CSR_BatchDet", options: PERIOD);
            Add("M09-09-01", RepIDs.RID_BATCH_RECISS, "Batch-wise Stock", "CSR_BatchDet", options: PERIOD);
            Add("M09-09-09", RepIDs.RID_ONACC_BATCH_SUM, "Batch - On Account", "CSR_OnAccBatchSum", options: PERIOD);
            Add("M09-09-03", RepIDs.RID_MRP_WISE_STOCK, "MRP-wise Stock", "CSR_MRPStock", options: PERIOD);
            Add("M09-09-04", RepIDs.RID_MRP_WISE_STOCK_LEDGER, "MRP-wise Stock Ledger", "CSR_StockLedgerMRP", options: PERIOD);
            Add("M09-09-05", RepIDs.RID_PARAM_WISE_STOCK_STATUS, "Parameterized Stock", "CSR_StockStatusParam", options: PERIOD);
            Add("M09-09-06", RepIDs.RID_PARAM_PENORDERS_SUM, "Parameterized Orders", "CSR_PenOrderSum", options: PERIOD);
            Add("M09-09-07", RepIDs.RID_BCN_CLOSING_STOCK, "BCN-wise Stock", "CSR_BCN_StockStatus", options: PERIOD);
            Add("M09-09-08", RepIDs.RID_ITEM_SERIALNO_STOCK, "Serial No.-wise Stock", "CSR_ItemSNStock", options: PERIOD);

            // Quotation / order / challan processing.
            Add("M09-10-01", RepIDs.RID_PENQUOTATIONS_SUM, "Pending Quotation", "CSR_PenOrderSum", options: PERIOD);
            Add("M09-10-02", RepIDs.RID_PENORDERS_SUM, "Pending Order", "CSR_PenOrderSum", options: PERIOD);
            Add("M09-10-03", RepIDs.RID_PENCHALLAN_SUM, "Pending Challan", "CSR_PenOrderSum", options: PERIOD);
            Add("M09-10-04", RepIDs.RID_PENCHALLAN_DOCWISE, "Challan wise Statement", "CSR_PenOrderDocWise", options: PERIOD);
            Add("M09-10-05", RepIDs.RID_PENORDERS_DOCWISE, "Order wise Statement", "CSR_PenOrderDocWise", options: PERIOD);
            Add("M09-10-06", RepIDs.RID_PENQUOTATION_DOCWISE, "Quotation wise Statement", "CSR_PenOrderDocWise", options: PERIOD);

            // TDS; the return form is Form 140 from FY 2026.
            Action<RepOptionsDTO> form26Q = o =>
            {
                if (CompSettings.CurFY.Year >= 2026) o.Caption = o.RepTitle = o.Caption.Replace("Form 26Q", "Form 140");
            };
            Add("M09-11-01", RepIDs.RID_TDS_26Q_NEW, "Form 26Q", "CSR_Tds_26q", null, form26Q, options: PERIOD);
            Add("M09-11-02", RepIDs.RID_TDS_26Q_DET_NEW, "Form 26Q Annexure", "CSR_TDS_26QDet", null, form26Q, options: PERIOD);
            Add("M09-11-03", RepIDs.RID_TDS_PENDING_REF, "TDS Deduction Details (Non-Salary)", "CSR_TDSPendingRef", options: PERIOD);
            Add("M09-11-04", RepIDs.RID_TDS_AUDIT, "Audit Report", "CSR_TDSAudit", options: PERIOD);
            Add("M09-11-05", RepIDs.RID_PAN_BASED_GROSS_PURC_PYMT, "Payments eligible for TDS", "CSR_PANGrossReceipt", options: PERIOD);
            Add("M09-11-06", RepIDs.RID_PAN_BASED_GROSS_PURC, "Purchases eligible for TDS", "CSR_PANGrossReceipt", options: PERIOD);

            // MIS and check lists.
            Add("M09-15-01", RepIDs.RID_CASH_FLOW, "Cash Flow", "CSR_CashFlow", ACC2, options: PERIOD);
            Add("M09-15-03-01", RepIDs.RID_BILLWISE_PROFITABILITY, "Bill-wise", "CSR_BillwiseProfit", options: PERIOD);
            Add("M09-15-03-02", RepIDs.RID_PARTYWISE_PROFITABILITY, "Party-wise", "CSR_BillwiseProfit", options: PERIOD);
            Add("M09-15-03-03", RepIDs.RID_ITEMWISE_PROFITABILITY_SALE, "Item-wise", "CSR_BillwiseProfit", options: PERIOD);
            Add("M09-15-04", RepIDs.RID_CREDIT_LIMIT, "Credit Limit Variance", "CSR_CreditLimitVariance", options: PERIOD);
            Add("M09-12-01", RepIDs.RID_MAST_STAT, "Master Statistics", "CSR_MastStat");
            Add("M09-12-02", RepIDs.RID_VCH_STAT, "Voucher Statistics", "CSR_VchStat", options: PERIOD);
            Add("M09-12-03", RepIDs.RID_AUDIT_TRAIL, "Audit Trail", "CSR_AuditTrail", options: PERIOD);
            Add("M09-12-04", RepIDs.RID_APPROVAL, "Approval Report", "CSR_ApprovalEntries", options: PERIOD);

            // Banking, GST queries and GST reports opened from the other menus.
            Add("M06-05-02-01", RepIDs.RID_BANK_RECO_ENTRIES, "Bank Entries", "CSR_BankRecoEntries", options: PERIOD);
            Add("M06-05-02-02", RepIDs.RID_BANK_RECO_STATEMENT, "Statement", "CSR_BankRecoStatement", options: PERIOD);
            Add("M04-03-04", RepIDs.RID_GSTR1_FILING_STATUS, "Check Return Filing Status", "CSR_GST_ReturnFilingStatus");
            Add("M04-03-05", RepIDs.RID_QRY_ON_GSTIN, "Query on GSTIN", "CSR_QueryOnGSTIN");
            Add("M07-01-04", RepIDs.RID_GST_EWAY_BILL_AUDIT_DET, "E-Way Bill Audit Report", "CSR_GST_eWayBillAudit", AUDIT, null,
                RepOptions.OPT_VCH_SERIES_GROUP, RepOptions.OPT_START_DATE, RepOptions.OPT_END_DATE);
            Add("M07-01-05", RepIDs.RID_GST_EINVOICE_AUDIT_DET, "E-Invoice Audit Report", "CSR_EInvoiceAudit", AUDIT, null,
                RepOptions.OPT_VCH_SERIES_GROUP, RepOptions.OPT_START_DATE, RepOptions.OPT_END_DATE);
            Add("M07-01-09", RepIDs.RID_GST_EWAY_BILL_CANCEL_REG, "Cancelled E-Way Bills", "CSR_EWayBillCancelReg", options: PERIOD);
            Add("M07-02-01", RepIDs.RID_GST_R1_IFF, "IFF (Invoice Furnishing Facility)", "CSR_GST_R1_wefAug2020", GST, options: PERIOD);
            Add("M07-02-02", RepIDs.RID_GSTR1_WEF_AUG2020_SUM, "GSTR-1", "CSR_GST_R1_wefAug2020", GST, options: PERIOD);
            Add("M07-02-04", RepIDs.RID_GSTR_FORM_3B_WEF_AUG22, "GSTR-3B", "CSR_GST3B_wefAug2022", GST, options: PERIOD);
            Add("M07-02-06", RepIDs.RID_GST_R6, "GSTR 6", "CSR_GST_R6", GST, options: PERIOD);
            Add("M07-02-08-01", RepIDs.RID_GST_RFD_STMT_1A, "S01A", "CSR_GSTR1A", GST, options: PERIOD);
            Add("M07-02-08-02", RepIDs.RID_GST_RFD_S04, "S04", "CSR_GSTRefund_S04", GST, options: PERIOD);
            Add("M07-02-08-03", RepIDs.RID_GST_RFD_S05, "S05", "CSR_GSTRefund_S05", GST, options: PERIOD);
            Add("M07-02-08-04", RepIDs.RID_GST_RFD_S05B, "05B", "CSR_GSTRefund_S05B", GST, options: PERIOD);
            Add("M07-04-01", RepIDs.RID_GSTINDIA_SUM, "GST Summary", "CSR_GSTSummary", options: PERIOD);
            Add("M07-04-05", RepIDs.RID_SALE_TYPE_SUM_GST, "Purchase Type Summary", "CSR_SaleTypeSumGST", null, VchType(VoucherConstants.PURCHASE), options: PERIOD);
            Add("M07-04-04", RepIDs.RID_SALE_TYPE_SUM_GST, "Sale Type Summary", "CSR_SaleTypeSumGST", null, VchType(VoucherConstants.SALE), options: PERIOD);
            Add("M07-06-05", RepIDs.RID_GST_REGISTER, "Sales Register", "CSR_GST_Registers", options: PERIOD);
            Add("M07-02-16", RepIDs.RID_GST_PURCHASE_REGISTER, "Purchase Register (For Offline Reconciliation)", "CSR_GSTPurchaseRegister", GST, options: PERIOD);
            Add("M07-06-06", RepIDs.RID_GST_PURCHASE_REGISTER, "Purchase Register", "CSR_GSTPurchaseRegister", GST, options: PERIOD);
            Add("M07-06-07", RepIDs.RID_OUTWARD_SUPPLY_REG, "Supply Outward Register", "CSR_GST_SupOut_Reg", options: PERIOD);
            Add("M07-06-08", RepIDs.RID_INWARD_SUPPLY_REG, "Supply Inward Register", "CSR_GST_SupIn_Reg", options: PERIOD);
            Add("M07-06-09", RepIDs.RID_GST_R2A_REGISTER_PARTYWISE, "GSTR-2A Register", "CSR_GSTR2ARegister", null, o =>
            {
                if (CompSettings.TypeOfDealer != __enGSTCompType.dtRegular) o.Caption = o.RepTitle = "GSTR-4A Register";
            }, options: PERIOD);
            Add("M07-06-13", RepIDs.RID_GST_MONTHLY_ITC_TAGGING_PARTY_WISE_2B, "Monthly ITC Tagging (2B)", "CSR_MonthlyITCTagging_2B", options: PERIOD);
            Add("M07-06-14", RepIDs.RID_GST_INPUT_CLAIM_SUMMARY, "ITC Claimed Summary", "CSR_GSTInputClaimSummary", options: PERIOD);
            Add("M07-06-15", RepIDs.RID_GST_ITC_CLAIMED_REGISTER_PARTY_WISE, "ITC Claimed Register", "CSR_GSTInputClaimReg", options: PERIOD);
            Add("M07-06-19", RepIDs.RID_GST_TDS_TCS_CREDIT_RECEIVED_DATA, "TDS & TCS Credit Received", "CSR_TDS_TCS_Credit_Received", options: PERIOD);
            Add("M07-08-05", RepIDs.RID_GST_COMMON_MISTAKES, "Common Mistakes", "CSR_GST_CommonMistakes", options: PERIOD);
            Add("M07-08-06", RepIDs.RID_VAT_TIN_VALIDATION, "Parties with Invalid GSTIN", "CSR_ValidatePartyTIN");
            Add("M07-08-08", RepIDs.RID_RECONCILE_GST_ACC_SALE, "Reconcile Accounts & GST", "CSR_ReconGSTandAcc", options: PERIOD);
            Add("M07-11-01", RepIDs.RID_GST_R1_RECONCILE_SAVED, "Reconcile GSTR-1", "CSR_GSTR1_Reconcile", options: PERIOD);
            Add("M07-11-02", RepIDs.RID_GST_3B_RECONCILE_SUM, "Reconcile GSTR-3B", "CSR_Reconcile_GSTR3B", options: PERIOD);
            Add("M07-11-08", RepIDs.RID_GST_R2_JSON_MISMATCH_SUM_IMPG, "Reconcile GSTR-2B (IMPG/SEZ)", "CSR_GSTR2A_IMPG_MatchingSum", options: PERIOD);
            Add("M07-11-05", RepIDs.RID_GST_R2_JSON_MISMATCH_SUM_IMPG, "Reconcile GSTR-2A (IMPG/SEZ)", "CSR_GSTR2A_IMPG_MatchingSum", options: PERIOD);
            Add("M07-11-11", RepIDs.RID_GST_R1_3B_RECONCILE_SUM, "Compare Sales, GSTR-1 & GSTR-3B", "CSR_ReconcileSalesR13B", options: PERIOD);
            Add("M07-11-12", RepIDs.RID_GST_RECON_BOOKS_3B_2A, "Compare Purchase, GSTR-3B and GSTR-2A", "CSR_ReconBook_3B2A2B", options: PERIOD);
            Add("M07-11-13", RepIDs.RID_GST_RECON_BOOKS_3B_2B, "Compare Purchase, GSTR-3B and GSTR-2B", "CSR_ReconBook_3B2A2B", options: PERIOD);
            Add("M07-12-01", RepIDs.RID_GSTR_2A_2B_RECONCILE_PARTY_WISE, "Reconcile GSTR-2A vs GSTR-2B (Party Wise)", "CSR_Reconcile_2A_2B_PartyWise", options: PERIOD);
            Add("M07-12-02", RepIDs.RID_GSTR_2A_2B_RECONCILE_VCH_WISE, "Reconcile GSTR-2A vs GSTR-2B (Vch. Wise)", "CSR_Reconcile_2A_2B_VchWise", options: PERIOD);
            // The two RCM/ITC comparisons as the main window's own definitions of them set up; the
            // period popup picks month or quarter and sets the dates.
            Add("M07-13-01", RepIDs.RID_RCM_PAID_VS_CLAIMED, "RCM Paid vs RCM ITC Claimed", "CSR_Reconcile_RCM_PaidVsClaimed", GST, o =>
            {
                o.DirectPrintFromGrid = true;
                o.Bool6 = true;
                o.ParentRepID = RepIDs.RID_RCM_PAID_VS_CLAIMED;
                o.strStartMonthName = "Start Month";
                o.strEndMonthName = "End Month";
            }, RepOptions.OPT_VCH_SERIES_GROUP, RepOptions.OPT_START_MONTH, RepOptions.OPT_END_MONTH);
            Add("M07-13-02", RepIDs.RID_ITC_CLAIMED_VS_UTILIZATION, "ITC Claimed vs ITC Utilization", "CSR_Recon_ITC_ClaimVsUtilized", GST, o =>
            {
                o.DirectPrintFromGrid = true;
                o.Bool6 = true;
                o.ParentRepID = RepIDs.RID_ITC_CLAIMED_VS_UTILIZATION;
                o.VchPurcBillDateChs = "V";
                o.Bool5 = false;
                o.strBool5 = "Pick Relevant ITC from 'Monthly ITC Tagging' ?";
                o.strStartMonthName = "Start Month";
                o.strEndMonthName = "End Month";
            }, RepOptions.OPT_VCH_SERIES_GROUP, RepOptions.OPT_START_MONTH, RepOptions.OPT_END_MONTH, RepOptions.OPT_VCH_PURBILLDATE_CHS);
            Add("M07-14-01", RepIDs.RID_GST_CASH_CREDIT_LEDGER_LIVE_BALANCES, "Cash/Credit Ledger Live Balances", "CSR_GSTCashCreditLedgerLiveBal");
            Add("M07-14-02", RepIDs.RID_GST_ELECTRONIC_CASH_CREDIT_LEDGER, "Electronic Cash/Credit Ledger", "CSR_GSTCashCreditLedger", options: ANY_PERIOD);
            Add("M07-14-03", RepIDs.RID_GST_ELECTRONIC_LIABILITY_REGISTER, "Electronic Liability Register", "CSR_GSTeLiabilityReg", options: PERIOD);
            Add("M07-14-04", RepIDs.RID_GST_CREDIT_REVERSAL_RECLAIM_STMT, "Electronic Credit Reversal & Reclaim Statement", "CSR_GSTCreditRevReclaimStmt", options: ANY_PERIOD);
            Add("M10-11-07", RepIDs.RID_HO_BO_EXPLORER, "Data Sync Explorer", "CSR_DSExplorerSum");

            // Reports the screens open by report id (with the menu code where a menu node opens them).
            Add(null, RepIDs.RID_CHECK_INCOMPLETE_VOUCHERS, "Check Incomplete Vouchers", "CSR_CheckIncompleteVch", options: PERIOD);
            Add("M07-08-07", RepIDs.RID_INVALID_TAX_RATE_SALE_PURC, "Invalid Tax Rate in Vouchers", "CSR_ReconVchWiseVAT", null, VchType(VoucherConstants.SALE), options: PERIOD);
            Add("M07-08-09", RepIDs.RID_ITEM_TAX_CATEGORY_CHANGE, "Change in Item Tax Rates", "CSR_ItemwiseTaxCategoryChange");
            Add("M07-08-04", RepIDs.RID_GST_CLAUSE_44_FOR_TAX_AUDIT_SUM, "Tax Audit Report - Clause 44", "CSR_Clause44TaxAudit", options: PERIOD);
            Add(null, RepIDs.RID_GST_MONTHLY_RCM_REGISTER, "Check/Post Consolidated RCM Payable", "CSR_RCMMonthly", options: PERIOD);
            Add(null, RepIDs.RID_GST_RCM_SUM, "Check/Post Consolidated RCM Payable", "CSR_RCMSum", options: PERIOD);
            Add(null, RepIDs.RID_CHECK_JUNK_CHARACTER_REP, "Check Junk Characters", "CSR_CheckJunkChars");
            Add(null, RepIDs.RID_GLOBAL_QUERY_MAST, "Query on Masters", "CSR_QueryMaster");
            Add("M07-15-01", RepIDs.RID_INVOICE_MANAGEMENT_SYSTEM, "Invoice Management System (IMS)", "CSR_IMS", options: PERIOD);
        }
    }
}
