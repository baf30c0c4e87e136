/*
 * Holds one set of per-user preferences as plain public auto-properties: text values, on/off
 * switches and small numeric settings. It has no methods and no validation, and no member is
 * linked to another. A new instance has null in every string, false in every switch and 0 in every
 * number, so an unsaved or partly loaded object behaves as if every switch were off. No member
 * depends on another, so setters can run in any order.
 */
namespace Domain.Entities
{
    /// <summary>
    /// A mutable reference type: every member has a public getter and setter, so any holder of an
    /// instance can change a preference, and every other reference to the same object sees the
    /// change at once. Keeping an unchanged copy of a preference set means creating a new instance
    /// and assigning each member.
    /// </summary>
    public class UserPreferencesEntity
    {
        /// <summary>
        /// Free text, null until assigned; null and an empty string are different values, so a
        /// check for one does not catch the other.
        /// </summary>
        public string roundedOff_ExchagneLoss { get; set; }
        /// <summary>
        /// The switches start here and run through most of the class; each is a plain bool, not
        /// bool?, so a switch that was never set cannot be told apart from one set to false.
        /// </summary>
        public bool showPartyName { get; set; }
        public bool isPdfSigned { get; set; }
        public bool showVchDetailsInE { get; set; }
        public bool removeProdImgInstantSales { get; set; }
        public bool moveFocusToNextLineOnSelectItem { get; set; }
        public bool addCommaForDecimalPlaces { get; set; }
        public bool isPrefixPrinterType { get; set; }
        /// <summary>
        /// Any string or null is accepted; nothing here limits saleType to a fixed set of values,
        /// so a caller comparing it to known values has to handle anything else.
        /// </summary>
        public string saleType { get; set; }
        /// <summary>
        /// userText1 and userText2 are two separate free-text members with the short values
        /// declared between them; assigning one leaves the other untouched.
        /// </summary>
        public string userText1 { get; set; }
        /// <summary>
        /// minAge and maxAge are short, so each holds a whole number from -32768 to 32767. The
        /// class does not relate them: minAge 60 with maxAge 18 is stored as given, and any code
        /// that treats them as a range has to check the order itself.
        /// </summary>
        public short minAge { get; set; }
        public short maxAge { get; set; }
        /// <summary>
        /// Also short with no bounds check, so 0 or a negative number is stored unchanged; any code
        /// using len as a count or size has to guard against those.
        /// </summary>
        public short len { get; set; }
        public string userText2 { get; set; }
        public bool showGiftAndCommonHampers { get; set; }
        public bool showImageFullViewInTransactions { get; set; }
        public bool nonSaleItemInVchEntryAtMrp { get; set; }
        public bool displayFreeLocationAfterSearch { get; set; }
        public bool showAgeAfterDOB { get; set; }
        public bool autoSelectPatientByPhone { get; set; }
        public bool sendOrderToPharmacy { get; set; }
        /// <summary>
        /// The userOptionN switches are spread among the named ones rather than grouped, so their
        /// numbers skip over other members in declaration order; for example, userOption3 comes
        /// after addItemExitOnEscape. Each is an independent bool, and nothing in this class says
        /// what any of them controls.
        /// </summary>
        public bool userOption1 { get; set; }
        public bool userOption2 { get; set; }
        public bool showDeparments { get; set; }
        public bool IsIntegratedPharmacy { get; set; }
        public bool displayMRP { get; set; }
        public bool allowDrOrCrNote { get; set; }
        public bool displayWarning { get; set; }
        public bool addItemExitOnEscape { get; set; }
        public bool userOption3 { get; set; }
        public bool userOption4 { get; set; }
        /// <summary>
        /// showPatientInSales and showPatientInSales_IN further down are two distinct members;
        /// setting one leaves the other at its own value.
        /// </summary>
        public bool showPatientInSales { get; set; }
        public bool fixPartyType { get; set; }
        /// <summary>
        /// The showPartyFooterIn members give one switch per kind of document named in each
        /// property; they are independent, so enabling the footer for one kind changes nothing for
        /// the others.
        /// </summary>
        public bool showPartyFooterInMemo { get; set; }
        public bool showPartyFooterInPurchase { get; set; }
        public bool showPartyFooterInReceiveNote { get; set; }
        public bool showPartyFooterInGateway { get; set; }
        public bool showPartyFooterInDeliveryChallan { get; set; }
        public bool showPartyFooterInEstimateIN { get; set; }
        public bool showPartyFooterInOrder_IN { get; set; }
        public bool showPartyFooterInQuotation_IN { get; set; }
        public bool showPartyFooterInDeliveryNote_IN { get; set; }
        public bool showPartyFooterInReceiptNote_IN { get; set; }
        public bool showPatientInSales_IN { get; set; }
        public bool showNetAmount { get; set; }
        public bool allowNegativeStock { get; set; }
        public bool allowSelQtyToZero { get; set; }
        public bool skipDlgBoxColor { get; set; }
        public bool browseAfterSave { get; set; }
        public bool userOption5 { get; set; }
        public bool displayStockAndSalesMinimamQty { get; set; }
        public bool displayPriceRange { get; set; }
        public bool displayItemRemarks { get; set; }
        public bool displayItemLocation { get; set; }
        public bool displayItemCode { get; set; }
        public bool displayItemType { get; set; }
        public bool displayItemImageInSearchList { get; set; }
        public bool displayItemImgWithWhiteBack { get; set; }
        public bool displayImageMultilineGrid { get; set; }
        public bool displayImageFlatUI { get; set; }
        public bool displayBatchWindowAsModalVoucher { get; set; }
        public bool displayNameInPayment { get; set; }
        public bool displayPatientVisitType { get; set; }
        public bool displayBarcodeBtn { get; set; }
        public bool displayCustomerDeliveryOption { get; set; }
        public bool displayAddressCheckbox { get; set; }
        public bool displayLocationTokenSale { get; set; }
        public bool displaySalesmanDetails { get; set; }
        public bool displayShowImage { get; set; }
        public bool displayPatientType { get; set; }
        public bool displayIntegratedPharmacyInMobile { get; set; }
        public bool displayCustomerPaymentTypeAccount { get; set; }
        public bool ShowName { get; set; }
        public bool regular_hscode { get; set; }
        public bool showSupplier { get; set; }
        public bool showQtySumInVoucherList { get; set; }
        public bool showNetvalueInVoucherList { get; set; }
        public bool hideColorFilter { get; set; }
        public bool hideSORTextBox { get; set; }
        public bool hideAmount { get; set; }
        public bool userOption6 { get; set; }
        /// <summary>
        /// showSRNO and showSRNOField, declared later, are separate switches that each keep their
        /// own value.
        /// </summary>
        public bool showSRNO { get; set; }
        public bool userOption7 { get; set; }
        public bool userOption8 { get; set; }
        public bool displayHSCWiseFeaturesInVchEntry { get; set; }
        public bool userOption9 { get; set; }
        public bool showItemIDInVchEntry { get; set; }
        public bool showLastSoldRateAgainstCustomer { get; set; }
        public bool showRateHistory { get; set; }
        public bool displayAddAltValuesRows { get; set; }
        public bool userOption10 { get; set; }
        public bool userOption11 { get; set; }
        public bool userOption12 { get; set; }
        public bool userOption13 { get; set; }
        public bool allowBillWindowWiseFeatures { get; set; }
        public bool userOption14 { get; set; }
        public bool userOption15 { get; set; }
        public bool userOption16 { get; set; }
        public bool hideGroupField { get; set; }
        public bool userOption17 { get; set; }
        public bool displayAlterRateForPL { get; set; }
        public bool userOption18 { get; set; }
        public bool userOption19 { get; set; }
        public bool showFooterDetails { get; set; }
        public bool userOption20 { get; set; }
        public bool userOption21 { get; set; }
        public bool userOption22 { get; set; }
        public bool wordSort { get; set; }
        public bool displayHSCWiseGoodFeaturesInVchEntry { get; set; }
        public bool showSRNOField { get; set; }
        public bool userOption23 { get; set; }
        public bool userOption24 { get; set; }
        public bool userOption25 { get; set; }
        public bool userOption26 { get; set; }
        public bool userOption27 { get; set; }
        public bool isTokenTypeLocked { get; set; }
        public bool isPosReceiptStampingEnable { get; set; }
        public bool removePaymentGridStyling { get; set; }
        public bool addRoundOFFJournalTransaction { get; set; }
        /// <summary>
        /// C# names are case-sensitive, so SendOrderToPharmacy and sendOrderToPharmacy declared
        /// earlier are two separate properties with separate values; writing one never changes what
        /// the other returns.
        /// </summary>
        public bool SendOrderToPharmacy { get; set; }
        public bool userOption28 { get; set; }
        public bool userOption29 { get; set; }
        public bool autoFocusOnPendingSalesListItem { get; set; }
        public bool userOption30 { get; set; }
        public bool userOption31 { get; set; }
        public bool userOption32 { get; set; }
        public bool userOption33 { get; set; }
        public bool userOption34 { get; set; }
        public bool prefixTransIDWithBranchID { get; set; }
        public bool userOption35 { get; set; }
        public bool cannotSelectNextTenderWithoutSettlingPayment { get; set; }
        public bool userOption36 { get; set; }
        public bool userOption37 { get; set; }
        public bool userOption38 { get; set; }
        public bool userOption39 { get; set; }
        public bool VoucherLocking { get; set; }
        public bool userOption40 { get; set; }
        public bool userOption41 { get; set; }
        public bool userOption42 { get; set; }
        public bool userOption43 { get; set; }
        public bool showBillListOfCurrentDuty { get; set; }
        public bool showRoundAmountOfTax { get; set; }
        public bool twoTaxRates { get; set; }
        public bool showSalesman { get; set; }
        public bool showGridFilterValue { get; set; }
        public bool showBackUpFromSettings { get; set; }
        public bool showTax { get; set; }
        public bool userOption44 { get; set; }
        public bool userOption45 { get; set; }
        public bool userOption46 { get; set; }
        public bool showByDefaultInProductDesignInVchEntry { get; set; }
        public bool displayItemProperty { get; set; }
        public bool showBatchColourField { get; set; }
        public bool showAMCDatesAndCodeFromLT { get; set; }
        public bool showAMCDatesAndCodeFromEnt { get; set; }
        public bool autoSaveAndUpdateClientDataDatabase { get; set; }
        public bool autoSaveAndUpdateAccountDataDataBase { get; set; }
        public bool autoGenerateReminders { get; set; }
        public bool enterQtyAsDecimals { get; set; }
        public bool userOption47 { get; set; }
        public bool showTransIDInDupFormat { get; set; }
        public bool userOption48 { get; set; }
        public bool userOption49 { get; set; }
        public bool skipBrowseAfterEdit { get; set; }
        public bool userOption50 { get; set; }
        public bool userOption51 { get; set; }
        public bool enableMultiPayment { get; set; }
        public bool userOption52 { get; set; }
        public bool skipDispatchForm { get; set; }
        public bool displayItemsInColumnAsKeyValue { get; set; }
        public bool userOption53 { get; set; }
        public bool userOption54 { get; set; }
        public bool removeUnitRelatedWindows { get; set; }
        public bool userOption55 { get; set; }
        public bool fixQtyToOne { get; set; }
        public bool userOption56 { get; set; }
        public bool userOption57 { get; set; }
        public bool userOption58 { get; set; }
        public bool displayQtyRateFromTransactionOrSpecial { get; set; }
        public bool displayQtyInMultilineInReceiptvch { get; set; }
        public bool displayBalanceStockInTransMode { get; set; }
        public bool displayAmountInvoiceWise { get; set; }
        public bool displayBalanceQtyInvoiceWise { get; set; }
        public bool userOption59 { get; set; }
        public bool userOption60 { get; set; }
        public bool userOption61 { get; set; }
        public bool userOption62 { get; set; }
        public bool userOption63 { get; set; }
        public bool disallowWindowMinimize { get; set; }
        public bool userOption64 { get; set; }
        public bool openCartOnReload { get; set; }
        public bool userOption65 { get; set; }
        public bool userOption66 { get; set; }
        public bool removeQtyAndRateValidation { get; set; }
        public bool userOption67 { get; set; }
        public bool userOption68 { get; set; }
        public bool userOption69 { get; set; }
        public bool showAddnFields { get; set; }
        public bool digiBill { get; set; }
        public bool userOption70 { get; set; }
        public bool userOption71 { get; set; }
        public bool showBatchGridEvenWhenSingleBatch { get; set; }
        public bool userOption72 { get; set; }
        public bool userOption73 { get; set; }
        public bool userOption74 { get; set; }
        public bool userOption75 { get; set; }
        public bool userOption76 { get; set; }
        public bool userOption77 { get; set; }
        public bool userOption78 { get; set; }
        public bool displayExtraAmbPickListColumns { get; set; }
        public bool userOption79 { get; set; }
        public bool userOption80 { get; set; }
        public bool enableTrainingMode { get; set; }
        public bool displayTaxableTotal { get; set; }
        /// <summary>
        /// The numeric settings start here. setSchemePercent is a short with no clamping, so it
        /// stores whole numbers only and accepts values outside 0 to 100. A value of 150 or -5 is
        /// kept as given, and a fraction such as 12.5 cannot be stored.
        /// </summary>
        public short setSchemePercent { get; set; }
        /// <summary>
        /// The userValueN members are short, holding -32768 to 32767, unlike the int userNumberN
        /// members further down.
        /// </summary>
        public short userValue1 { get; set; }
        /// <summary>
        /// Declared as short rather than bool, so callers read a number: 0 until set, otherwise any
        /// whole number in the short range.
        /// </summary>
        public short removeBatchWiseAddQtyLimit { get; set; }
        public short day { get; set; }
        /// <summary>
        /// indentOrderDiscount and the two indentOrder values after it are short, so each is a
        /// whole number; nothing here ties them together or limits them to a percentage range.
        /// </summary>
        public short indentOrderDiscount { get; set; }
        public short indentOrderUptoQtyForMinimamDiscount { get; set; }
        public short indentOrderMinimamDiscounttoQtyPercentage { get; set; }
        public short userValue2 { get; set; }
        public short userValue3 { get; set; }
        public short userValue4 { get; set; }
        public short userValue5 { get; set; }
        public short userValue6 { get; set; }
        public short userValue7 { get; set; }
        public short userValue8 { get; set; }
        public short userValue9 { get; set; }
        public short userValue10 { get; set; }
        public short userValue11 { get; set; }
        public short userValue12 { get; set; }
        public short userValue13 { get; set; }
        /// <summary>
        /// collapseLeftPanel is a short, not a bool, so it can carry values other than 0 and 1.
        /// </summary>
        public short collapseLeftPanel { get; set; }
        /// <summary>
        /// set12HrTimeFormat and set24HrTimeFormat are separate ints. The class does not make them
        /// exclusive, so both can be non-zero or both zero at once, and code reading them decides
        /// which one wins.
        /// </summary>
        public int set12HrTimeFormat { get; set; }
        public int set24HrTimeFormat { get; set; }
        /// <summary>
        /// The userNumberN members are int, so each spans roughly -2.1 billion to 2.1 billion
        /// rather than the short range of the userValueN members.
        /// </summary>
        public int userNumber1 { get; set; }
        public int userNumber2 { get; set; }
        public int userNumber3 { get; set; }
        /// <summary>
        /// indentOrderQtyDays, showItemsHistory and showBatchHistory are plain ints with no bounds,
        /// so 0 and negative values are stored unchanged.
        /// </summary>
        public int indentOrderQtyDays { get; set; }
        public int showItemsHistory { get; set; }
        public int showBatchHistory { get; set; }
        public int userNumber4 { get; set; }
        public int userNumber5 { get; set; }
        public int userNumber6 { get; set; }
        public int userNumber7 { get; set; }
        public int userNumber8 { get; set; }
        public int userNumber9 { get; set; }
        public int userNumber10 { get; set; }
        public int userNumber11 { get; set; }
        public int userNumber12 { get; set; }
        public int userNumber13 { get; set; }
        public int userNumber14 { get; set; }
        public int userNumber15 { get; set; }
        /// <summary>
        /// autoLogoutTime is a short, so its largest value is 32767 and it is 0 until assigned; the
        /// unit is not stated in this class.
        /// </summary>
        public short autoLogoutTime { get; set; }
    }
}
