/*
 * Supplies the string keys used to look up licence feature entries. FeatureGate.Load stores each
 * FeatureInfoDTO under its Feature_Str, and callers pass one of these constants to
 * FeatureGate.IsEnabled or FeatureGate.GetLimit to read the matching entry. The match ignores
 * letter case but is otherwise exact ordinal text, so a constant only works if its value equals
 * the Feature_Str carried by the licence data. Unlike the compile-time switches in FeatureFlags,
 * these values decide nothing on their own: the answer depends on which licence was last loaded
 * and whether its entry has Activate set.
 */
namespace Controller.Constants
{
    /// <summary>
    /// Holds constants only, with no state or logic. Because they are const, the C# compiler copies
    /// each value into every assembly that uses it, so a changed value takes effect in another
    /// assembly only after that assembly is rebuilt too. The order and grouping of members has no
    /// effect on lookup, since entries are found by value alone.
    /// </summary>
    public static class FeatureCodes
    {
        /// <summary>
        /// A code read through GetLimit returns the entry's Limit only while Activate is true. For
        /// example, an entry with Limit 200 and Activate false yields 0, the same as a code missing
        /// from the licence, so a caller cannot tell a switched-off feature from an unlisted one.
        /// </summary>
        public const string MobileLiteCredits = @"BMG_MOBILE_LITE_CREDITS";
        public const string NoOfUsersRdp = @"BMG_NO_OF_USERS_RDP";
        public const string NoOfCosBranch = @"BMG_NO_OF_COS_BRANCH";
        public const string AutoVoucherPosting = @"BMG_AUTO_VOUCHER_POSTING";
        public const string EwbEInvoice = @"BMG_EWB_E_INVOICE";
        public const string JobWork = @"BMG_JOB_WORK";
        public const string AutoDataMergeHoBo = @"BMG_AUTO_DATA_MERGE_HO_BO";
        public const string MultiBranchMgmt = @"BMG_MULTI_BRANCH_MGMT";
        public const string HoBoOptional = @"BMG_HO_BO_OPTIONAL";
        /// <summary>
        /// This value differs from MobileLiteCredits, so the two read separate licence entries; a
        /// licence that lists only one of them leaves the other at false and 0.
        /// </summary>
        public const string MobileLite200Credits = @"BMG_MOBILE_LITE_200_CREDITS";
        public const string SingleEntryPaymentReceipt = @"BMG_SINGLE_ENTRY_PAYMENT_RECEIPT";
        public const string LedgerReconciliation = @"BMG_LEDGER_RECONCILIATION";
        public const string SmallOutstandingBalanceAdj = @"BMG_SMALL_OUTSTANDING_BALANCE_ADJ";
        public const string DepreciationItCompanyAct = @"BMG_DEPRECIATION_IT_COMPANY_ACT";
        /// <summary>
        /// Worked lookup: if the loaded licence holds an entry whose Feature_Str is
        /// "bmg_bill_by_bill" with Activate true, IsEnabled(BillByBill) returns true because the
        /// cache compares keys with OrdinalIgnoreCase. This key is separate from
        /// CompanyConfig.billByBill, a static field that this lookup neither reads nor sets.
        /// </summary>
        public const string BillByBill = @"BMG_BILL_BY_BILL";
        public const string UpiQrLedgerPrint = @"BMG_UPI_QR_LEDGER_PRINT";
        public const string ScheduleIiiNonCorporateReports = @"BMG_SCHEDULE_III_NON_CORPORATE_REPORTS";
        public const string UdyamMsmeType = @"BMG_UDYAM_MSME_TYPE";
        public const string MsmeAuditReport = @"BMG_MSME_AUDIT_REPORT";
        public const string MsmeForm1 = @"BMG_MSME_FORM_1";
        public const string AccountCategoriesSubLedgers = @"BMG_ACCOUNT_CATEGORIES_SUB_LEDGERS";
        public const string MultipleAccountAliases = @"BMG_MULTIPLE_ACCOUNT_ALIASES";
        /// <summary>
        /// Before Load runs, and again after Clear, featureCache is null, so IsEnabled(CostCentres)
        /// returns false and GetLimit returns 0. Code that checks a feature during startup
        /// therefore sees every key here as off until a licence is loaded.
        /// </summary>
        public const string CostCentres = @"BMG_COST_CENTRES";
        public const string SalesmanBrokerReports = @"BMG_SALESMAN_BROKER_REPORTS";
        public const string RoyaltyCalculation = @"BMG_ROYALTY_CALCULATION";
        public const string ChartOfAccounts = @"BMG_CHART_OF_ACCOUNTS";
        public const string PAndL = @"BMG_P_AND_L";
        public const string BalanceSheet = @"BMG_BALANCE_SHEET";
        public const string SalesApprovals = @"BMG_SALES_APPROVALS";
        public const string PurchaseApprovals = @"BMG_PURCHASE_APPROVALS";
        public const string RecurringExpenses = @"BMG_RECURRING_EXPENSES";
        public const string TransactionLocking = @"BMG_TRANSACTION_LOCKING";
        public const string AutoLedgerSharing = @"BMG_AUTO_LEDGER_SHARING";
        public const string SmoothSync = @"BMG_SMOOTH_SYNC";
        public const string MagicBankRecon = @"BMG_MAGIC_BANK_RECON";
        public const string GstFilingAssistant = @"BMG_GST_FILING_ASSISTANT";
        public const string PaymentAdvice = @"BMG_PAYMENT_ADVICE";
        /// <summary>
        /// Keys are matched as whole strings, so ManualBankRecon and MagicBankRecon never stand in
        /// for each other. A near-miss such as a trailing space or a shortened prefix finds no
        /// entry and returns false rather than a partial match.
        /// </summary>
        public const string ManualBankRecon = @"BMG_MANUAL_BANK_RECON";
        public const string BankInstrumentDetails = @"BMG_BANK_INSTRUMENT_DETAILS";
        public const string PdcMgmt = @"BMG_PDC_MGMT";
        public const string InterestCalcAutoPosting = @"BMG_INTEREST_CALC_AUTO_POSTING";
        public const string EPaymentHdfcCorporate = @"BMG_E_PAYMENT_HDFC_CORPORATE";
        public const string ChequePrinting = @"BMG_CHEQUE_PRINTING";
        public const string AutoBankReconImport = @"BMG_AUTO_BANK_RECON_IMPORT";
        public const string AutoPaymentReminder = @"BMG_AUTO_PAYMENT_REMINDER";
        public const string TaxInclusiveMrpBilling = @"BMG_TAX_INCLUSIVE_MRP_BILLING";
        public const string MultiGstTaxBilling = @"BMG_MULTI_GST_TAX_BILLING";
        public const string PaymentSettlementModes = @"BMG_PAYMENT_SETTLEMENT_MODES";
        public const string ShowPartyLastPrices = @"BMG_SHOW_PARTY_LAST_PRICES";
        public const string AllowSalePurReturn = @"BMG_ALLOW_SALE_PUR_RETURN";
        public const string SimpleDiscountMarkup = @"BMG_SIMPLE_DISCOUNT_MARKUP";
        public const string PrintDuplicateInvoice = @"BMG_PRINT_DUPLICATE_INVOICE";
        public const string PrintTwoInvoices = @"BMG_PRINT_TWO_INVOICES";
        public const string DigitalSignatureInvoices = @"BMG_DIGITAL_SIGNATURE_INVOICES";
        public const string CompoundDiscountMarkup = @"BMG_COMPOUND_DISCOUNT_MARKUP";
        public const string ItemBarcodeDesignPrint = @"BMG_ITEM_BARCODE_DESIGN_PRINT";
        public const string CompositeBarcodeConfig = @"BMG_COMPOSITE_BARCODE_CONFIG";
        public const string PosScreenFastBilling = @"BMG_POS_SCREEN_FAST_BILLING";
        public const string DynamicPaymentQrCode = @"BMG_DYNAMIC_PAYMENT_QR_CODE";
        public const string DateWisePricing = @"BMG_DATE_WISE_PRICING";
        public const string CalcSalesPriceFromPur = @"BMG_CALC_SALES_PRICE_FROM_PUR";
        public const string ShowLastTransactions = @"BMG_SHOW_LAST_TRANSACTIONS";
        public const string MaintainPackingDetails = @"BMG_MAINTAIN_PACKING_DETAILS";
        /// <summary>
        /// If the licence lists the same Feature_Str twice, Load keeps the later entry because it
        /// assigns by key. An earlier active entry for PriceList can therefore be hidden by a later
        /// inactive one, making IsEnabled(PriceList) false.
        /// </summary>
        public const string PriceList = @"BMG_PRICE_LIST";
        public const string MultipleSeriesInvoices = @"BMG_MULTIPLE_SERIES_INVOICES";
        public const string AutoInvoiceSharing = @"BMG_AUTO_INVOICE_SHARING";
        public const string MultiLingualInvoices = @"BMG_MULTI_LINGUAL_INVOICES";
        public const string InvoiceCustomisation = @"BMG_INVOICE_CUSTOMISATION";
        public const string MultiCurrencyInvoices = @"BMG_MULTI_CURRENCY_INVOICES";
        public const string RecurringInvoices = @"BMG_RECURRING_INVOICES";
        public const string ChangeVoucherTypeCaptions = @"BMG_CHANGE_VOUCHER_TYPE_CAPTIONS";
        public const string CallManagement = @"BMG_CALL_MANAGEMENT";
        public const string EwayBillReports = @"BMG_EWAY_BILL_REPORTS";
        public const string EwayBillEinvoiceAudit = @"BMG_EWAY_BILL_EINVOICE_AUDIT";
        /// <summary>
        /// Load drops any entry whose Feature_Str is null or empty, so such an entry can never
        /// answer for a key here. To enable this feature the licence entry must carry the full text
        /// "BMG_GST_PORTAL_LOGIN", in any letter case, with Activate true.
        /// </summary>
        public const string GstPortalLogin = @"BMG_GST_PORTAL_LOGIN";
        public const string CompareSalesGstr1Gstr3b = @"BMG_COMPARE_SALES_GSTR1_GSTR3B";
        public const string ComparePurGstr3bGstr2a = @"BMG_COMPARE_PUR_GSTR3B_GSTR2A";
        public const string ComparePurGstr3bGstr2b = @"BMG_COMPARE_PUR_GSTR3B_GSTR2B";
        public const string Gstr1IffDashboard = @"BMG_GSTR1_IFF_DASHBOARD";
        public const string Gstr9AnnualReturnView = @"BMG_GSTR9_ANNUAL_RETURN_VIEW";
        public const string Gstr9Dashboard = @"BMG_GSTR9_DASHBOARD";
        public const string DownloadGstr9Table8a = @"BMG_DOWNLOAD_GSTR9_TABLE8A";
        public const string Gstr9Table8aGstr2a2bRecon = @"BMG_GSTR9_TABLE8A_GSTR2A_2B_RECON";
        public const string Gstr9HsnSummaryJson = @"BMG_GSTR9_HSN_SUMMARY_JSON";
        public const string OnlineGstActivityTracker = @"BMG_ONLINE_GST_ACTIVITY_TRACKER";
        public const string FetchCompanyPartyGstin = @"BMG_FETCH_COMPANY_PARTY_GSTIN";
        public const string RspBasedValuationTobacco = @"BMG_RSP_BASED_VALUATION_TOBACCO";
        public const string RcmAdvanceReceiptAuto = @"BMG_RCM_ADVANCE_RECEIPT_AUTO";
        public const string GstSummary = @"BMG_GST_SUMMARY";
        public const string ItemTaxRateChangeHistory = @"BMG_ITEM_TAX_RATE_CHANGE_HISTORY";
        public const string TaxAuditReportClause44 = @"BMG_TAX_AUDIT_REPORT_CLAUSE44";
        public const string ManageMultipleGstins = @"BMG_MANAGE_MULTIPLE_GSTINS";
        public const string CreateMultiplePartiesGstin = @"BMG_CREATE_MULTIPLE_PARTIES_GSTIN";
        public const string CheckPartyReturnStatus = @"BMG_CHECK_PARTY_RETURN_STATUS";
        public const string CheckAllCompaniesReturnStatus = @"BMG_CHECK_ALL_COMPANIES_RETURN_STATUS";
        public const string DownloadGstDocuments = @"BMG_DOWNLOAD_GST_DOCUMENTS";
        public const string ViewPanWiseTurnover = @"BMG_VIEW_PAN_WISE_TURNOVER";
        public const string ChangeReturnFilingFreq = @"BMG_CHANGE_RETURN_FILING_FREQ";
        public const string CheckElectronicCashCredit = @"BMG_CHECK_ELECTRONIC_CASH_CREDIT";
        public const string LiveBalanceCashCredit = @"BMG_LIVE_BALANCE_CASH_CREDIT";
        public const string ElectronicLiabilityRegister = @"BMG_ELECTRONIC_LIABILITY_REGISTER";
        public const string ElectronicCreditReversalReclaim = @"BMG_ELECTRONIC_CREDIT_REVERSAL_RECLAIM";
        public const string DownloadAllGstReturns = @"BMG_DOWNLOAD_ALL_GST_RETURNS";
        public const string MonthlyItcTagging = @"BMG_MONTHLY_ITC_TAGGING";
        public const string DownloadGstTdsTcsCredit = @"BMG_DOWNLOAD_GST_TDS_TCS_CREDIT";
        public const string RcmPaidVsRcmItcRecon = @"BMG_RCM_PAID_VS_RCM_ITC_RECON";
        public const string CbicNotificationCirculars = @"BMG_CBIC_NOTIFICATION_CIRCULARS";
        public const string Gstr3bAnnualSummary = @"BMG_GSTR3B_ANNUAL_SUMMARY";
        public const string GstrFiling = @"BMG_GSTR_FILING";
        public const string GstReconciliation = @"BMG_GST_RECONCILIATION";
        public const string GstFilingHistory = @"BMG_GST_FILING_HISTORY";
        public const string GstinValidationSearch = @"BMG_GSTIN_VALIDATION_SEARCH";
        public const string HsnValidationSearch = @"BMG_HSN_VALIDATION_SEARCH";
        public const string InvoiceMgmtSystem = @"BMG_INVOICE_MGMT_SYSTEM";
        public const string DateWiseGstRatesHsn = @"BMG_DATE_WISE_GST_RATES_HSN";
        public const string QueryGstinHsnSac = @"BMG_QUERY_GSTIN_HSN_SAC";
        /// <summary>
        /// The case-insensitive comparison is ordinal, so it folds case character by character
        /// without culture rules. Digits and underscores must match exactly, which means
        /// "BMG_STOCK_AGEING_FIFO" and "BMG_STOCK-AGEING-FIFO" are different keys.
        /// </summary>
        public const string StockAgeingFifo = @"BMG_STOCK_AGEING_FIFO";
        public const string StockValuationMethod = @"BMG_STOCK_VALUATION_METHOD";
        public const string DoNotMaintainStockItemLevel = @"BMG_DO_NOT_MAINTAIN_STOCK_ITEM_LEVEL";
        public const string FreeQuantityVouchers = @"BMG_FREE_QUANTITY_VOUCHERS";
        public const string SchemeMgmtFmcgRetail = @"BMG_SCHEME_MGMT_FMCG_RETAIL";
        public const string MrpWiseStockMgmt = @"BMG_MRP_WISE_STOCK_MGMT";
        public const string ParameterizedItems = @"BMG_PARAMETERIZED_ITEMS";
        public const string PickItemSizingInfo = @"BMG_PICK_ITEM_SIZING_INFO";
        public const string AccountingPureInventoryVouchers = @"BMG_ACCOUNTING_PURE_INVENTORY_VOUCHERS";
        public const string MultipleUnitsPerItem = @"BMG_MULTIPLE_UNITS_PER_ITEM";
        public const string ItemCategories = @"BMG_ITEM_CATEGORIES";
        public const string MultipleItemAliases = @"BMG_MULTIPLE_ITEM_ALIASES";
        public const string DifferentPricingModeVoucher = @"BMG_DIFFERENT_PRICING_MODE_VOUCHER";
        public const string ProductCataloguePrinting = @"BMG_PRODUCT_CATALOGUE_PRINTING";
        public const string MaterialCentersWarehouses = @"BMG_MATERIAL_CENTERS_WAREHOUSES";
        /// <summary>
        /// Batch and SerialNo have short values, but a lookup still needs the whole string
        /// "BMG_BATCH"; "BATCH" alone finds nothing. Batch is not linked to
        /// CompanyConfig.batchByBatch, so the two can disagree.
        /// </summary>
        public const string Batch = @"BMG_BATCH";
        public const string SerialNo = @"BMG_SERIAL_NO";
        public const string MfgExpiryDate = @"BMG_MFG_EXPIRY_DATE";
        public const string Barcode2dPrinting = @"BMG_BARCODE_2D_PRINTING";
        public const string SkuWiseStockWithImages = @"BMG_SKU_WISE_STOCK_WITH_IMAGES";
        public const string StockReorderLevels = @"BMG_STOCK_REORDER_LEVELS";
        public const string FifoWeightedAvgCosting = @"BMG_FIFO_WEIGHTED_AVG_COSTING";
        public const string PromptCopyVoucher = @"BMG_PROMPT_COPY_VOUCHER";
        public const string RatioAnalysis = @"BMG_RATIO_ANALYSIS";
        public const string DayEndReport = @"BMG_DAY_END_REPORT";
        public const string UdyamWiseReceivablePayable = @"BMG_UDYAM_WISE_RECEIVABLE_PAYABLE";
        public const string HolidayTransactionsReport = @"BMG_HOLIDAY_TRANSACTIONS_REPORT";
        public const string HighestLowestValueTransactions = @"BMG_HIGHEST_LOWEST_VALUE_TRANSACTIONS";
        public const string MultiYearPartyDayBook = @"BMG_MULTI_YEAR_PARTY_DAY_BOOK";
        public const string UnbilledPartiesReport = @"BMG_UNBILLED_PARTIES_REPORT";
        public const string ExportReportsExcelPdf = @"BMG_EXPORT_REPORTS_EXCEL_PDF";
        public const string MultiCompanyResults = @"BMG_MULTI_COMPANY_RESULTS";
        /// <summary>
        /// Budgets, Targets and CreditLimits share names with CompanyConfig.budgets, targets and
        /// creditLimits, but nothing here connects them. A company setting can be true while
        /// IsEnabled(Budgets) is false, and the reverse.
        /// </summary>
        public const string Budgets = @"BMG_BUDGETS";
        public const string Targets = @"BMG_TARGETS";
        public const string CreditLimits = @"BMG_CREDIT_LIMITS";
        public const string ExportLedgerEntryPdfLinks = @"BMG_EXPORT_LEDGER_ENTRY_PDF_LINKS";
        public const string ExportReportsGoogleSheets = @"BMG_EXPORT_REPORTS_GOOGLE_SHEETS";
        public const string UserDefinableReportColumns = @"BMG_USER_DEFINABLE_REPORT_COLUMNS";
        public const string SearchSortFilterGroupReports = @"BMG_SEARCH_SORT_FILTER_GROUP_REPORTS";
        public const string PredefinedMastersQuickStart = @"BMG_PREDEFINED_MASTERS_QUICK_START";
        public const string UserWiseFavourites = @"BMG_USER_WISE_FAVOURITES";
        public const string UserDefinableShortcuts = @"BMG_USER_DEFINABLE_SHORTCUTS";
        public const string MultipleUsersSingleCompany = @"BMG_MULTIPLE_USERS_SINGLE_COMPANY";
        public const string BlockAccountItem = @"BMG_BLOCK_ACCOUNT_ITEM";
        public const string DeActivateMasters = @"BMG_DE_ACTIVATE_MASTERS";
        public const string WarningAlarms = @"BMG_WARNING_ALARMS";
        public const string RegionalSettings = @"BMG_REGIONAL_SETTINGS";
        public const string TagSalePurchaseAccount = @"BMG_TAG_SALE_PURCHASE_ACCOUNT";
        public const string UpdateItemPriceVoucher = @"BMG_UPDATE_ITEM_PRICE_VOUCHER";
        public const string AllocateExpensesPurItem = @"BMG_ALLOCATE_EXPENSES_PUR_ITEM";
        public const string GlobalSearch = @"BMG_GLOBAL_SEARCH";
        public const string PartyTurnoverDetails = @"BMG_PARTY_TURNOVER_DETAILS";
        public const string ReportHeaderPrinting = @"BMG_REPORT_HEADER_PRINTING";
        public const string LetterTextConfig = @"BMG_LETTER_TEXT_CONFIG";
        public const string CancelledVoucherWatermark = @"BMG_CANCELLED_VOUCHER_WATERMARK";
        public const string SystemInfoWindow = @"BMG_SYSTEM_INFO_WINDOW";
        public const string ImportMastersVouchersExcel = @"BMG_IMPORT_MASTERS_VOUCHERS_EXCEL";
        public const string MultiCompanyMultiYear = @"BMG_MULTI_COMPANY_MULTI_YEAR";
        public const string MaintainFssaiLicence = @"BMG_MAINTAIN_FSSAI_LICENCE";
        public const string MaintainDrugLicense = @"BMG_MAINTAIN_DRUG_LICENSE";
        public const string BusyAgent = @"BMG_BUSY_AGENT";
        public const string Tally2BusyUtility = @"BMG_TALLY_2_BUSY_UTILITY";
        public const string Marg2BusyUtility = @"BMG_MARG_2_BUSY_UTILITY";
        /// <summary>
        /// Passing one of these constants always supplies a non-null key. The null check in
        /// IsEnabled and GetLimit matters only for keys built at run time.
        /// </summary>
        public const string Dashboard = @"BMG_DASHBOARD";
        public const string BusinessNotificationApp = @"BMG_BUSINESS_NOTIFICATION_APP";
        public const string BulkPaymentsReceipts = @"BMG_BULK_PAYMENTS_RECEIPTS";
        public const string AdvanceDocumentDesign = @"BMG_ADVANCE_DOCUMENT_DESIGN";
        public const string VoucherReplication = @"BMG_VOUCHER_REPLICATION";
        public const string IndentManagement = @"BMG_INDENT_MANAGEMENT";
        public const string MasterSeriesGroups = @"BMG_MASTER_SERIES_GROUPS";
        public const string ImportMastersVouchersGoogleSheets = @"BMG_IMPORT_MASTERS_VOUCHERS_GOOGLE_SHEETS";
        public const string ColumnarRegistersMultiYear = @"BMG_COLUMNAR_REGISTERS_MULTI_YEAR";
        public const string UploadDocumentsImagesGoogleDrive = @"BMG_UPLOAD_DOCUMENTS_IMAGES_GOOGLE_DRIVE";
        public const string MaintainTrackingNoVouchers = @"BMG_MAINTAIN_TRACKING_NO_VOUCHERS";
        public const string NotesWithMastersVouchers = @"BMG_NOTES_WITH_MASTERS_VOUCHERS";
        public const string ImagesWithMastersVouchers = @"BMG_IMAGES_WITH_MASTERS_VOUCHERS";
        public const string EmailSmsWhatsappBusy = @"BMG_EMAIL_SMS_WHATSAPP_BUSY";
        public const string DefaultWhatsappApiFormat = @"BMG_DEFAULT_WHATSAPP_API_FORMAT";
        public const string EventNotificationsBnsApp = @"BMG_EVENT_NOTIFICATIONS_BNS_APP";
        public const string PartyDashboardVoucherEntry = @"BMG_PARTY_DASHBOARD_VOUCHER_ENTRY";
        /// <summary>
        /// Each lookup takes FeatureGate's lock, and Load swaps in a complete dictionary in one
        /// assignment. A check for VoucherAuditing made while a new licence is loading therefore
        /// sees either the whole old set or the whole new one, never a mix. Two checks made on
        /// either side of a Load can still disagree.
        /// </summary>
        public const string VoucherAuditing = @"BMG_VOUCHER_AUDITING";
        public const string ConsignmentModule = @"BMG_CONSIGNMENT_MODULE";
        public const string SplitVoucher = @"BMG_SPLIT_VOUCHER";
        public const string FinalResultConfig = @"BMG_FINAL_RESULT_CONFIG";
        public const string BusyWatermark = @"BMG_BUSY_WATERMARK";
        public const string BuildCustomValidations = @"BMG_BUILD_CUSTOM_VALIDATIONS";
        public const string CustomFields = @"BMG_CUSTOM_FIELDS";
        public const string AddOnsCustomisation = @"BMG_ADD_ONS_CUSTOMISATION";
        public const string CustomisedUserAccessRights = @"BMG_CUSTOMISED_USER_ACCESS_RIGHTS";
        public const string AuditTrail = @"BMG_AUDIT_TRAIL";
        public const string ScheduleWiseInvoiceLocking = @"BMG_SCHEDULE_WISE_INVOICE_LOCKING";
        public const string BuildCustomReports = @"BMG_BUILD_CUSTOM_REPORTS";
        public const string AutoBackupGoogleDrive = @"BMG_AUTO_BACKUP_GOOGLE_DRIVE";
        public const string ReceivablesPayablesAgeing = @"BMG_RECEIVABLES_PAYABLES_AGEING";
        public const string BillWiseOutstandingReports = @"BMG_BILL_WISE_OUTSTANDING_REPORTS";
        public const string ConfigurablePaymentReminders = @"BMG_CONFIGURABLE_PAYMENT_REMINDERS";
        public const string StockReports = @"BMG_STOCK_REPORTS";
        public const string SalesReports = @"BMG_SALES_REPORTS";
        public const string PurchaseReports = @"BMG_PURCHASE_REPORTS";
        public const string ProfitabilityReports = @"BMG_PROFITABILITY_REPORTS";
        public const string OtherReports = @"BMG_OTHER_REPORTS";
        public const string DataFreezing = @"BMG_DATA_FREEZING";
        public const string AccountBalanceFreezing = @"BMG_ACCOUNT_BALANCE_FREEZING";
        public const string BackupRestoreDeleteConfigLogs = @"BMG_BACKUP_RESTORE_DELETE_CONFIG_LOGS";
        public const string UserLoginScheduling = @"BMG_USER_LOGIN_SCHEDULING";
        public const string BindDataUsersComputers = @"BMG_BIND_DATA_USERS_COMPUTERS";
        public const string ApprovalRejectionVouchers = @"BMG_APPROVAL_REJECTION_VOUCHERS";
        public const string UserActivityLog = @"BMG_USER_ACTIVITY_LOG";
        public const string SupportEmail = @"BMG_SUPPORT_EMAIL";
        public const string SupportWhatsappChat = @"BMG_SUPPORT_WHATSAPP_CHAT";
        public const string SupportVoiceRegular = @"BMG_SUPPORT_VOICE_REGULAR";
        public const string SupportVoicePremium = @"BMG_SUPPORT_VOICE_PREMIUM";
        public const string TdsTcsSummary = @"BMG_TDS_TCS_SUMMARY";
        public const string TdsTcsFiling = @"BMG_TDS_TCS_FILING";
        public const string TdsTcsReconciliation = @"BMG_TDS_TCS_RECONCILIATION";
        public const string StockJournal = @"BMG_STOCK_JOURNAL";
        public const string ProductionUnassemble = @"BMG_PRODUCTION_UNASSEMBLE";
        public const string PhysicalStockVoucher = @"BMG_PHYSICAL_STOCK_VOUCHER";
        public const string MaterialIssueReceipt = @"BMG_MATERIAL_ISSUE_RECEIPT";
        /// <summary>
        /// The codes from here on are looked up the same way as the rest. Adding a code means
        /// adding a const whose value matches the licence's Feature_Str; FeatureGate needs no other
        /// registration, because its cache holds whatever keys the licence supplies.
        /// </summary>
        public const string Quotation = @"BMG_QUOTATION";
        public const string Proforma = @"BMG_PROFORMA";
        public const string Order = @"BMG_ORDER";
        public const string Invoice = @"BMG_INVOICE";
        public const string Expenses = @"BMG_EXPENSES";
        public const string PurchaseInvoices = @"BMG_PURCHASE_INVOICES";
        public const string PurchaseOrders = @"BMG_PURCHASE_ORDERS";
        public const string ReceiptsPayments = @"BMG_RECEIPTS_PAYMENTS";
        public const string OtherAccountingVouchers = @"BMG_OTHER_ACCOUNTING_VOUCHERS";
        public const string CreditDebitNotes = @"BMG_CREDIT_DEBIT_NOTES";
    }
}
