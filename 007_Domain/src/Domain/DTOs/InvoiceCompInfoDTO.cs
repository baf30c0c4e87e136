/*
 * Holds the invoice layout settings read for a company: whether they exist, dozens of display
 * switches, captions and labels, and per-column pairs for the item table. The switches are ints
 * rather than bools, so a value other than 0 or 1 passes through unchecked and each reader decides
 * what it means. The second section pairs most column names with a ...Len int and a ...Str string.
 * All members start at zero, false or null.
 */
namespace Domain.DTOs
{
    public class InvoiceCompInfoDTO
    {
        /// <summary>
        /// Exists is one of only three bools in the class, with OptionFlag1 and RemGstCol; it is
        /// false on a new object, so the other members hold defaults until the object is filled.
        /// </summary>
        public bool Exists { get; set; }
        public int SalutationWish { get; set; }
        /// <summary>
        /// The Show... members are int switches: ShowMrp set to 2 is stored as 2, not folded to
        /// true, so a test must compare against the exact code it expects.
        /// </summary>
        public int ShowItemCode { get; set; }
        public int ShowOtherCharges { get; set; }
        public int ShowItemUdf { get; set; }
        public int ShowWarehouseWiseItemTotals { get; set; }
        public int ShowOwnExtInfoForSubTotal { get; set; }
        public int PrintNonTaxableTotals { get; set; }
        public int ShowSerialsWithItemNameRow { get; set; }
        public int ShowSingleItemBatchNoInList { get; set; }
        public int MultiBatchNosAsNone { get; set; }
        public int ShowQtyBelowItemDescription { get; set; }
        public int ShowJobNoLineItemWise { get; set; }
        public int TransportCompany1 { get; set; }
        public int PrintObjectTransportDetails { get; set; }
        public int DisplayMasterUdfInBody { get; set; }
        public int LabelsForLandscapePrintFormat { get; set; }
        public int ShowMrp { get; set; }
        public int GetDetailsFromMst { get; set; }
        public int ShowRemarks { get; set; }
        public int InvoiceUdfHeadingLocationTooltip { get; set; }
        public int ShowTaxDetailSetToZeroInPdf { get; set; }
        public int LetterPadType { get; set; }
        public int PrintTypeDeliveryInvoiceFullPage { get; set; }
        public int ShowExpandedTermsOfSales { get; set; }
        public int ShowStkJrnlPartyNameInHeader { get; set; }
        public int AddTaxAmountWithItemAmount { get; set; }
        public int MarginImageID { get; set; }
        public int TopMarginImage { get; set; }
        public int SecondaryCompanyMarginImg { get; set; }
        public int LabelsForLandscapePrintOrientation { get; set; }
        public int PrintTermsAndCondInSingleLineItemRow { get; set; }
        public int MarginImageLocation { get; set; }
        public int PrintZeroDiscountInInvoice { get; set; }
        public int ToWhomAddInvoice { get; set; }
        public int ShowTaxDetailAsZeroInPdf { get; set; }
        public int ShowPriceAsZeroInSCPurchaseInvoice { get; set; }
        public string SalutationValue { get; set; }
        public int A4PageType { get; set; }
        public string EmailLabelString { get; set; }
        public int ShowAreaInfoInInvoice { get; set; }
        /// <summary>
        /// DefaultInchToCm is an int like the other switches; no code here converts any measurement
        /// by it.
        /// </summary>
        public int DefaultInchToCm { get; set; }
        public int ShowItemMainWeight { get; set; }
        public int ShowItemMainWeightGross { get; set; }
        public int ShowAddressField { get; set; }
        public int PrePrinted { get; set; }
        public string transporter1 { get; set; }
        public string Kgs1 { get; set; }
        public string AuthorisedSignatoryDesig { get; set; }
        /// <summary>
        /// ToWhomAddInvoice is an int, while ToWhomAddInvoicevalue and the four
        /// ToWhomAddInvoiceColorCode members are strings; they share a prefix, but nothing here
        /// links them or checks that a colour string is well-formed.
        /// </summary>
        public string ToWhomAddInvoicevalue { get; set; }
        public string ChOthersDelLoc { get; set; }
        public string chOthers { get; set; }
        public string chOtherTransport { get; set; }
        public string transporter { get; set; }
        public string Kgs2 { get; set; }
        public string WarehouseLocation { get; set; }
        public string custom { get; set; }
        public string ToWhomAddInvoiceColorCode { get; set; }
        public string ToWhomAddInvoiceColorCodeE { get; set; }
        public string ToWhomAddInvoiceColorCodeF { get; set; }
        public string ToWhomAddInvoiceColorCodeG { get; set; }
        /// <summary>
        /// The caption members from Title to ED are strings stored as given and null when unset, so
        /// concatenating one adds nothing for it, while calling a method on it throws.
        /// </summary>
        public string Title { get; set; }
        public string OBLHeading { get; set; }
        public string RefAdd { get; set; }
        public string Vatdue { get; set; }
        public string VATpayment { get; set; }
        public string Template { get; set; }
        public string Look { get; set; }
        public string Pageh { get; set; }
        public string DisplayAmt { get; set; }
        public string SrNo { get; set; }
        public string body { get; set; }
        public string Vat { get; set; }
        public string Summary { get; set; }
        public string Tax { get; set; }
        public string Part { get; set; }
        public string heading { get; set; }
        public string TotalPreString { get; set; }
        public string TrdPass { get; set; }
        public string company { get; set; }
        public string placement { get; set; }
        public string Validate { get; set; }
        public string TextAdd { get; set; }
        public string logoTextStyle { get; set; }
        public string CstTaxPercent { get; set; }
        public string VatTax { get; set; }
        public string ST { get; set; }
        public bool OptionFlag1 { get; set; }
        /// <summary>
        /// MaxCharPerLine and MaxCharPerColumn sit beside MaxCharPerLineCounter and
        /// MaxCharPerColumnCounter, and all four are plain ints, so nothing stops a counter from
        /// going past its maximum or below zero.
        /// </summary>
        public int MaxCharPerLine { get; set; }
        public int MaxCharPerColumn { get; set; }
        public int MaxCharPerColumnCounter { get; set; }
        public int MaxCharPerLineCounter { get; set; }
        public string SW { get; set; }
        public int Recallinsepn { get; set; }
        public string ED { get; set; }

        // Members the screens read and write by these names.
        public int AddCessAmtLen { get; set; }
        public string AddCessAmtStr { get; set; }
        public int AddCessLen { get; set; }
        public string AddCessStr { get; set; }
        public int AmountLen { get; set; }
        public string AmountStr { get; set; }
        /// <summary>
        /// The CGST, SGST, IGST, Cess, StateCess and AddCess columns each have a plain pair and a
        /// separate ...Amt pair, such as CGSTLen with CGSTStr and CGSTAmtLen with CGSTAmtStr.
        /// Nothing ties a Len to its Str: a Len of 10 neither trims nor pads the string.
        /// </summary>
        public int CGSTAmtLen { get; set; }
        public string CGSTAmtStr { get; set; }
        public int CGSTLen { get; set; }
        public string CGSTStr { get; set; }
        public int CessAmtLen { get; set; }
        public string CessAmtStr { get; set; }
        public int CessLen { get; set; }
        public string CessStr { get; set; }
        public int CommCodeLen { get; set; }
        public string CommCodeStr { get; set; }
        public int ConFactorLen { get; set; }
        public string ConFactorStr { get; set; }
        public int DiscAmtLen { get; set; }
        public string DiscAmtStr { get; set; }
        public int DiscountPercentLen { get; set; }
        public string DiscountPercentStr { get; set; }
        public int IGSTAmtLen { get; set; }
        public string IGSTAmtStr { get; set; }
        public int IGSTLen { get; set; }
        public string IGSTStr { get; set; }
        public int ItemAliasLen { get; set; }
        public string ItemAliasStr { get; set; }
        public int ItemGroupLen { get; set; }
        public string ItemGroupStr { get; set; }
        /// <summary>
        /// ItemLen's partner ItemStr comes later, after ItemPrintNameStr, so the Len and Str pairs
        /// are mostly but not strictly adjacent; look members up by name, not by position.
        /// </summary>
        public int ItemLen { get; set; }
        public int ItemMRPLen { get; set; }
        public string ItemMRPStr { get; set; }
        public int ItemMastSTPercentLen { get; set; }
        public string ItemMastSTPercentStr { get; set; }
        public int ItemOF1Len { get; set; }
        public string ItemOF1Str { get; set; }
        public int ItemOF2Len { get; set; }
        public string ItemOF2Str { get; set; }
        public int ItemPrintNameLen { get; set; }
        public string ItemPrintNameStr { get; set; }
        public string ItemStr { get; set; }
        public int ListPriceLen { get; set; }
        public string ListPriceStr { get; set; }
        public int MarkupAmtLen { get; set; }
        public string MarkupAmtStr { get; set; }
        public int MarkupPercentLen { get; set; }
        public string MarkupPercentStr { get; set; }
        public int PackingQtyLen { get; set; }
        public string PackingQtyStr { get; set; }
        public int PackingUnitLen { get; set; }
        public string PackingUnitStr { get; set; }
        public int PartyWiseItemCodeLen { get; set; }
        public string PartyWiseItemCodeStr { get; set; }
        public int PriceLen { get; set; }
        public string PriceStr { get; set; }
        /// <summary>
        /// PrnStyle and TotalLen have no Str partner, and RemGstCol is a bool, so not every member
        /// of this section follows the Len and Str pattern.
        /// </summary>
        public int PrnStyle { get; set; }
        public int QtyAltLen { get; set; }
        public string QtyAltStr { get; set; }
        public int QtyLen { get; set; }
        public string QtyStr { get; set; }
        public bool RemGstCol { get; set; }
        public int SGSTAmtLen { get; set; }
        public string SGSTAmtStr { get; set; }
        public int SGSTLen { get; set; }
        public string SGSTStr { get; set; }
        public int SNLen { get; set; }
        public string SNStr { get; set; }
        public int STAmtLen { get; set; }
        public string STAmtStr { get; set; }
        public int STPercentLen { get; set; }
        public string STPercentStr { get; set; }
        public int StateCessAmtLen { get; set; }
        public string StateCessAmtStr { get; set; }
        public int StateCessLen { get; set; }
        public string StateCessStr { get; set; }
        public int TaxableAmtLen { get; set; }
        public string TaxableAmtStr { get; set; }
        public int TotDiscAmtLen { get; set; }
        public string TotDiscAmtStr { get; set; }
        public int TotMarkupAmtLen { get; set; }
        public string TotMarkupAmtStr { get; set; }
        public int TotalLen { get; set; }
        public int UnitAltLen { get; set; }
        public string UnitAltStr { get; set; }
        public int UnitLen { get; set; }
        public string UnitStr { get; set; }
    }
}
