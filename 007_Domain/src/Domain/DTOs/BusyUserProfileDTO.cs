/*
 * Defines the settings loaded for a user profile in two shapes, plus one login-schedule entry.
 * BusyUserProfile1DTO is the smaller shape, with an Exists flag and a list of schedule entries.
 * BusyUserProfileDTO repeats many of the same names and adds job-extraction, serial-number,
 * display and cache settings, a single login window, and lists of voucher types and BDEntryDto
 * entries. No code here copies values between the two, so a member present in both must be filled
 * on each. With no initializers, every bool starts false, every number zero, DateTime members at
 * DateTime.MinValue, and strings and lists null.
 */
using System;
using System.Collections.Generic;

namespace Domain.DTOs
{
    public class BusyUserProfile1DTO
    {
        /// <summary>
        /// Only Exists says whether the other members were loaded; a new object has it false, so
        /// reading the rest without checking it sees defaults, not settings.
        /// </summary>
        public bool Exists { get; set; }
        public string ConfigurationVersion { get; set; }
        public string USerName { get; set; }
        public string PhysicalDBName { get; set; }
        public bool PrintUdfInInvoices { get; set; }
        public bool PrintConstraintEntriesAlongWithUdfInACNarrationVouchers { get; set; }
        public string PrintFormsDatabase { get; set; }
        public bool IsExceedingTransactionReportInvoicesToBeLimited { get; set; }
        /// <summary>
        /// Each Default...Count is a long kept apart from the IsExceeding...ToBeLimited flags;
        /// nothing here ties a count to a flag, and a count of 0 looks the same as one never set.
        /// </summary>
        public long DefaultTransactionReportInvoicesCount { get; set; }
        public bool IsExceedingOutstandingReportTransactionsToBeLimited { get; set; }
        public bool IsExceedingCollectionReportGroupsToBeLimited { get; set; }
        public bool IsExceedingRemittanceReportVouchersToBeLimited { get; set; }
        public bool IsExceedingCostCentreAreasToBeLimited { get; set; }
        public bool AreChequeDetailsDownloadedFromServer { get; set; }
        public bool AreUSerSpecificPrintFormsToBeUsed { get; set; }
        public bool PrintDescriptionAlongWithReceiptModeNameInMultiModeInvoices { get; set; }
        public bool EnhancedEmailer { get; set; }
        public long DefaultOutstandingReportTransactionsCount { get; set; }
        public long DefaultCollectionReportGroupsCount { get; set; }
        public long DefaultCostCentreAreasCount { get; set; }
        public long DefaultPurchaseOrderOutstandingAreasCount { get; set; }
        public long DefaultSalesOrderOutstandingAreasCount { get; set; }
        public long DefaultVouchersCountInRemittanceReport { get; set; }
        public long TransactionsRestoreVersidcounter { get; set; }
        public bool AreMastersUpdatedFromRevenue { get; set; }
        public bool IsstkMirrorDbCheckPostRestore { get; set; }
        public bool OptionFlag1 { get; set; }
        public bool OptionFlag2 { get; set; }
        public bool OptionFlag3 { get; set; }
        /// <summary>
        /// LoginsSchedule is null until assigned, not empty, so enumerating it on a fresh object
        /// throws NullReferenceException unless the caller checks first.
        /// </summary>
        public List<LoginScheduleEntryDto> LoginsSchedule { get; set; }
        public bool IsAreaWiseItemLocation { get; set; }
    }

    /// <summary>
    /// One login window: a day number and a from and to time. Both times are full DateTime values,
    /// so they carry a date part too; nothing here limits LoginDay's range or checks that
    /// LoginTimeFrom comes before LoginTimeTo.
    /// </summary>
    public class LoginScheduleEntryDto
    {
        public int SNo { get; set; }
        public int LoginDay { get; set; }
        public DateTime LoginTimeFrom { get; set; }
        public DateTime LoginTimeTo { get; set; }
    }

    /// <summary>
    /// The fuller profile has no Exists flag, so a default instance can't be told from a loaded one
    /// with every option off. Its OptionFlag members run from 1 to 36 but are interleaved with
    /// cache intervals, counts and text options, so the number in a name says nothing about its
    /// position.
    /// </summary>
    public class BusyUserProfileDTO
    {
        public string ConfigurationVersion { get; set; }
        public string USerName { get; set; }
        public string PhysicalDBName { get; set; }
        public bool PrintUdfInInvoices { get; set; }
        public bool PrintConstraintEntriesAlongWithUdfInACNarrationVouchers { get; set; }
        public bool ExtractLocationFromJob { get; set; }
        public bool ExtractARefFromJob { get; set; }
        public bool IsStkJournalJobMandatory { get; set; }
        public bool ExtractLocationFromPrj { get; set; }
        public bool AreSTKSerialNosLinkedToJWVoucher { get; set; }
        public bool IsSeriesTypeSortCaseSensitive { get; set; }
        public bool ExtractARefFromPrj { get; set; }
        public bool CanPrintExceedingTransactionReportInvoices { get; set; }
        public bool IsExceedingTransactionReportInvoicesToBeLimited { get; set; }
        public bool IsExceedingOutstandingReportTransactionsToBeLimited { get; set; }
        public bool IsExceedingCollectionReportGroupsToBeLimited { get; set; }
        public bool IsExceedingRemittanceReportVouchersToBeLimited { get; set; }
        public bool IsExceedingCostCentreAreasToBeLimited { get; set; }
        public bool AreChequeDetailsDownloadedFromServer { get; set; }
        public bool AreUSerSpecificPrintFormsToBeUsed { get; set; }
        public bool AllowJrnlWithSameReturnArea { get; set; }
        public bool PrintDescriptionAlongWithReceiptModeNameInMultiModeInvoices { get; set; }
        public bool CanAutomakeSeriesForAZSeriesType { get; set; }
        public bool AutoSelectRegFromCostCentre { get; set; }
        public bool AutoSelectPriceLevelFromCostCentre { get; set; }
        public bool AutoSelectAreaWiseOfferForRtl { get; set; }
        public bool ExcludeZeroAreasInTransactionReport { get; set; }
        /// <summary>
        /// Here the emailer setting is named IsEnhancedEmailerEnabled, where the smaller profile
        /// calls it EnhancedEmailer, so a copy that matches members by name would not carry it
        /// across.
        /// </summary>
        public bool IsEnhancedEmailerEnabled { get; set; }
        public bool IsAgeingPagePrintAfterEveryAccount { get; set; }
        public bool IsBillToBeDisplayedForRetail { get; set; }
        public bool IsMandatoryDiscountToBePriceLevelWise { get; set; }
        public bool IsNarrationToBePrintedInECRePrintMode { get; set; }
        public bool BrokerPanNumberMandatory { get; set; }
        public bool ItemCodeManditory { get; set; }
        public bool EInvoiceIdField { get; set; }
        public bool AreMastersUpdatedFromRevenue { get; set; }
        public bool IsstkMirrorDbCheckPostRestore { get; set; }
        public bool IsAreaWiseItemLocation { get; set; }
        public bool ShowOwnExtInfoForSubTotal { get; set; }
        public bool ShowItemLocWhileItemNameWithSerial { get; set; }
        public bool IsSerialNoStockOnlyToBeDisplayedForIssQty { get; set; }
        public bool ShowSerialNoInNarration { get; set; }
        public bool PopUpForUpdatableBodys { get; set; }
        public bool ShowAlertForSerialNosInJV { get; set; }
        public bool OptionFlag1 { get; set; }
        /// <summary>
        /// The ...CacheTimerInterval members are ints with no unit stated here, and each starts at
        /// zero until set.
        /// </summary>
        public int VouchersCacheTimerInterval { get; set; }
        public int VoucherTypesCacheTimerInterval { get; set; }
        public int UserDefinedFieldsMasterCacheTimerInterval { get; set; }
        public bool OptionFlag2 { get; set; }
        public bool OptionFlag3 { get; set; }
        public bool OptionFlag4 { get; set; }
        public int SeriesMasterCacheTimerInterval { get; set; }
        public int ControlsMasterForVchCacheTimerInterval { get; set; }
        /// <summary>
        /// A single login window, where the smaller profile holds a list; when unset, both ends are
        /// DateTime.MinValue and therefore equal.
        /// </summary>
        public DateTime LoginTimeFrom { get; set; }
        public DateTime LoginTimeTo { get; set; }
        public bool OptionFlag5 { get; set; }
        public bool OptionFlag6 { get; set; }
        public bool OptionFlag7 { get; set; }
        public bool OptionFlag8 { get; set; }
        public bool OptionFlag9 { get; set; }
        public bool OptionFlag10 { get; set; }
        public long DefaultTransactionReportInvoicesCount { get; set; }
        public bool OptionFlag11 { get; set; }
        public bool OptionFlag12 { get; set; }
        public bool OptionFlag13 { get; set; }
        public bool OptionFlag14 { get; set; }
        public bool OptionFlag15 { get; set; }
        public bool OptionFlag16 { get; set; }
        public bool OptionFlag17 { get; set; }
        public long DefaultOutstandingReportTransactionsCount { get; set; }
        public bool OptionFlag18 { get; set; }
        public bool OptionFlag19 { get; set; }
        public long DefaultCollectionReportGroupsCount { get; set; }
        public bool OptionFlag20 { get; set; }
        public bool OptionFlag21 { get; set; }
        public long DefaultVouchersCountInRemittanceReport { get; set; }
        public bool OptionFlag22 { get; set; }
        public int ItemGroupsCacheTimerInterval { get; set; }
        public string PrintFormsDatabase { get; set; }
        public bool OptionFlag23 { get; set; }
        /// <summary>
        /// OptionText1 to OptionText5 are strings that start null, so string methods called on them
        /// need a null check.
        /// </summary>
        public string OptionText1 { get; set; }
        public bool OptionFlag24 { get; set; }
        public string OptionText2 { get; set; }
        public string OptionText3 { get; set; }
        public bool OptionFlag25 { get; set; }
        public bool OptionFlag26 { get; set; }
        public bool OptionFlag27 { get; set; }
        public bool OptionFlag28 { get; set; }
        public int ItemsCacheTimerInterval { get; set; }
        public int AccountGroupsCacheTimerInterval { get; set; }
        public bool OptionFlag29 { get; set; }
        public bool OptionFlag30 { get; set; }
        public bool OptionFlag31 { get; set; }
        public string OptionText4 { get; set; }
        public string OptionText5 { get; set; }
        public bool OptionFlag32 { get; set; }
        public bool OptionFlag33 { get; set; }
        public bool OptionFlag34 { get; set; }
        public bool OptionFlag35 { get; set; }
        public bool OptionFlag36 { get; set; }
        /// <summary>
        /// VchType and BodSerType start null rather than empty, so code that adds to or enumerates
        /// them must create or check the list first.
        /// </summary>
        public List<VchTypeDto> VchType { get; set; }
        public List<BDEntryDto> BodSerType { get; set; }

        // Members the screens read and write by these names.
        public long BranchCode { get; set; }
        /// <summary>
        /// SuperUser starts false, so an object built without setting it reads as not a super user.
        /// </summary>
        public bool SuperUser { get; set; }
    }
}
