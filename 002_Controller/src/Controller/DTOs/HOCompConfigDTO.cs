/*
 * Carries a flat set of company-level settings, nearly all bool switches with a few int counts and
 * ids and two strings, and no methods or checks. Every flag defaults to false and every number to
 * zero. A new instance therefore has all options off, and a caller that sets only some fields
 * leaves the rest in that state.
 */
namespace Controller.DTOs
{
    public class HOCompConfigDTO
    {
        /// <summary>
        /// These reference ids are int, while HeadOfficeConfigLoadResult and
        /// HeadOfficeConfigSaveRequest hold BranchRefId, MasterRefId and CashRefId as long, so
        /// moving a value from those objects into this one needs an explicit narrowing cast.
        /// </summary>
        public int BranchRefId { get; set; }
        public int MasterRefId { get; set; }
        public int CashRefId { get; set; }
        /// <summary>
        /// CashAcctId is int here but short in ImportExcelConfigDTO, so a value copied from this
        /// object to that one has to fit the short range, at most 32,767.
        /// </summary>
        public int CashAcctId { get; set; }
        public int SundryDiscLedgId { get; set; }
        public int SundryDiscLossLedgId { get; set; }
        /// <summary>
        /// HoBoSyncLogDays, ReminderForRenewDays and RestrictFYCanMoveDays are plain ints with no
        /// range check, so zero or a negative value is accepted as given.
        /// </summary>
        public int HoBoSyncLogDays { get; set; }
        public bool SODRequired { get; set; }
        public bool ShowHiddenParams { get; set; }
        public bool ShowHiddenParamsWarn { get; set; }
        public bool IncludeMfgDateForBatch { get; set; }
        public bool SetZeroStockBatchDefRate { get; set; }
        public bool AllowAccsDebitInSales { get; set; }
        public bool FirstRemarkMandatory { get; set; }
        public bool AutoProcedureSC { get; set; }
        public bool RetainUnfinishedCountVchs { get; set; }
        public bool AllowLinkWithHO { get; set; }
        public bool UserRightLinkWithHO { get; set; }
        public bool QryLinkWithHO { get; set; }
        public bool ReportsLinkWithHO { get; set; }
        public bool TaskScheduleLinkWithHO { get; set; }
        public bool OtherOptsLinkWithHO { get; set; }
        public bool CountLinkWithHO { get; set; }
        public bool FurtherTranClbCheckReqdForMastEntry { get; set; }
        public bool SiCreationOptionAllowed { get; set; }
        public bool FurtherTranClbCheckReqdForPOSMastEntry { get; set; }
        public bool StopDoubleEntryForPOS { get; set; }
        public bool SupplyExpiredGstDetails { get; set; }
        public bool DeceasedClosingStockShouldNotCombedPrftandLoss { get; set; }
        public bool DeceasedClosingStockShouldNotCombedBalanceSheet { get; set; }
        public bool AllowAnalisyingInAlt { get; set; }
        /// <summary>
        /// Several names start with a lower-case letter, such as allowrestrictonbeforecompleteyear
        /// and pOFAutoCompleteIT; any mapping that matches properties by exact, case-sensitive name
        /// has to use them as written.
        /// </summary>
        public bool allowrestrictonbeforecompleteyear { get; set; }
        public bool allowDevSysInvForHOCheck { get; set; }
        public bool allowLabelInGridForSi { get; set; }
        public bool allowNoOfShortExpiryDays { get; set; }
        public bool AllowPrintLabelinLightScreenforSI { get; set; }
        public bool ShowBonusWhilePrintLabelForSI { get; set; }
        public bool RetainLabelNumberWhileAltQty { get; set; }
        public bool AppendLabelNumberForPrevious { get; set; }
        public bool ShowDetailsForLabels { get; set; }
        public bool RetainState { get; set; }
        public bool MrpChangeInPricelightscreenForAlert { get; set; }
        public int ReminderForRenewDays { get; set; }
        public int HOChgInExportFl { get; set; }
        public bool MrpChangeInPricelightscreenForSales { get; set; }
        public bool OldSalesPriceRetain { get; set; }
        public bool MainTTHDateInvalid { get; set; }
        public bool AutoCompletingITinSFOof { get; set; }
        public int UnitFldsRetainNo { get; set; }
        public bool SOFAutoCompleteIT { get; set; }
        /// <summary>
        /// EXPIMPDontAskForCreateMsg is a string that shares its stem with the
        /// EXPIMPDontAskForCreate bool further down; they are separate fields, and setting one
        /// leaves the other unchanged.
        /// </summary>
        public string EXPIMPDontAskForCreateMsg { get; set; }
        public bool pOFAutoCompleteIT { get; set; }
        public bool AllowDataMining { get; set; }
        public bool AllowCSUsercount { get; set; }
        public bool UseQueryTimeOut { get; set; }
        public bool SendEmailHOOrgLogin { get; set; }
        public bool ShowNoOfTaskSendInSummaryLog { get; set; }
        public bool RestrictSupChgWhenCanMove { get; set; }
        public int IdefQtyCrForOtherVch { get; set; }
        public bool RestrictOpSyncWhenCanMove { get; set; }
        public bool RestrictClSyncWhenCanMove { get; set; }
        public bool RestrictTranImpWhenCanMove { get; set; }
        public bool RestrictFYImpWhenCanMove { get; set; }
        public bool ShowCIMOption { get; set; }
        public bool ShowKOTOption { get; set; }
        public bool ShowFOCforCessValue { get; set; }
        public bool EXPIMPDontAskForCreate { get; set; }
        public bool ExpiryAlert { get; set; }
        public bool DisplayDescriptionAndAltQty { get; set; }
        public bool DisplayDocumentInSmallWindow { get; set; }
        public bool RestrictProccessAfterEOD { get; set; }
        public bool AfterEODProccessingMsg { get; set; }
        public bool WantAlertToCreateUPIId { get; set; }
        public bool SendLocAuditToBO { get; set; }
        public int RestrictFYCanMoveDays { get; set; }
        public bool MobileNumberMandatoryInTr1 { get; set; }
        public bool AllowClosePrice { get; set; }
        public bool StopBatchSeriesFiltering { get; set; }
        public bool ShowMsgForPrdFlipKart { get; set; }
        public bool AllowEditDelBOTasks { get; set; }
        public bool WantHSNWiseCompSplitInSysVch { get; set; }
    }
}
