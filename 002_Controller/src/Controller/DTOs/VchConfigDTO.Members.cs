using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchConfigDTO members the program reads and sets.
    /// </summary>
    public partial class VchConfigDTO
    {
        public string AfName { get; set; }
        public bool AllowSettlementDet { get; set; }
        public bool AskForRoundOff { get; set; }
        public bool AskToCopyVchAfterSaving { get; set; }
        public bool AutoRoundOff { get; set; }
        public int BillingDetailApplicable { get; set; }
        public int BillingDetailKeyField { get; set; }
        public int BillingDetailRepBasis { get; set; }
        public bool[] CanChangeNoOfCopyDoc { get; set; }
        public bool CanChangeNoOfCopyForFaVch { get; set; }
        public bool CanChangeNoOfCopyForInvVch { get; set; }
        public int ConsignmentType { get; set; }
        public bool ConsolidateItems { get; set; }
        public int DefaultDateType { get; set; }
        public int DefaultTranType { get; set; }
        public bool DisAllowZeroQtyAmt { get; set; }
        public DisAllowZeroQtyAmtConfigDTO DisAllowZeroQtyAmtConfig { get { return disallowZeroQtyAmtConfig; } set { disallowZeroQtyAmtConfig = value; } }
        public string DiscStructName { get; set; }
        public string DocFormatName { get; set; }
        public string[] DocFormatNames { get { return docFormatNames; } set { docFormatNames = value; } }
        public string[] EmailFormatName { get; set; }
        public bool EnablePackingDetails { get; set; }
        public string FaVchFormatName { get; set; }
        public bool FreezeEmailFormat { get; set; }
        public bool FreezeNotificationFormat { get; set; }
        public bool FreezePrintFormat { get; set; }
        public bool FreezeSmsFormat { get; set; }
        public bool GenerateEInv { get; set; }
        public bool GenerateEWayBill { get; set; }
        public bool InputMrp { get; set; }
        public string InvVchFormatName { get; set; }
        public ItemDescConfigDTO ItemDescConfig { get { return itemDescConfig; } set { itemDescConfig = value; } }
        public string ItemFilterStr { get; set; }
        public bool ItemWiseAf { get; set; }
        public bool ItemWiseDesc { get; set; }
        public bool ItemwiseDiscount { get; set; }
        public bool ItemwiseMarkup { get; set; }
        public bool MaintainInstrumentDetails { get; set; }
        public bool MaintainItemsInCallRcptVch { get; set; }
        public bool MaintainReportingTimeInCallRptVch { get; set; }
        public bool MaintainVchImageForSeries { get; set; }
        public string MarkupStructName { get; set; }
        public int[] NoOfCopyDoc { get; set; }
        public int NoOfCopyForFaVch { get; set; }
        public int NoOfCopyForInvVch { get; set; }
        public int NoOfEmailFormats { get; set; }
        public int NoOfFld { get; set; }
        public int NoOfFormats { get; set; }
        public int NoOfNotificationFormat { get; set; }
        public int NoOfSmsFormats { get; set; }
        public string[] NotificationFormatName { get; set; }
        public List<VchOFDetDTO> OfDet { get; set; }
        public string PackageWeightUnit { get; set; }
        public PackingDetailsConfigDTO PackingDetailsConfig { get { return packingDetailsConfig; } set { packingDetailsConfig = value; } }
        public string PartyFilterStr { get; set; }
        public string PdfFormatName { get; set; }
        public bool PrintBarCode { get; set; }
        public bool PrintDepositSlip { get; set; }
        public bool PrintDocument { get; set; }
        public bool PrintEInv { get; set; }
        public bool PrintEWayBill { get; set; }
        public bool PrintEmail { get; set; }
        public bool PrintFaVch { get; set; }
        public List<bool> PrintInDoc { get; set; }
        public List<bool> PrintInRep { get; set; }
        public List<bool> PrintInVch { get; set; }
        public bool PrintInvVch { get; set; }
        public bool PrintSms { get; set; }
        public bool[] PromptToPrintDoc { get; set; }
        public bool[] PromptToPrintEmail { get; set; }
        public bool PromptToPrintFaVch { get; set; }
        public bool PromptToPrintInvVch { get; set; }
        public bool[] PromptToPrintSms { get; set; }
        public bool[] PromptToSendNotification { get; set; }
        public long RoundOffBsCodeLower { get; set; }
        public long RoundOffBsCodeUpper { get; set; }
        public double RoundOffLimit { get { return roundOffLimit; } set { roundOffLimit = value; } }
        public int RoundOffNearestVal { get; set; }
        public bool SaveInvOnGd { get; set; }
        public int SaveToBdepAfterSaving { get; set; }
        public int SchemeConsideredAt { get; set; }
        public string[] SelfEmailId { get; set; }
        public string[] SelfNotificationNo { get; set; }
        public string[] SelfSmsNo { get; set; }
        public bool[] SendEmailToBroker { get; set; }
        public bool[] SendEmailToSelf { get; set; }
        public bool[] SendMailToParty { get; set; }
        public bool SendNotification { get; set; }
        public bool[] SendNotificationToBroker { get; set; }
        public bool[] SendNotificationToParty { get; set; }
        public bool[] SendNotificationToSelf { get; set; }
        public bool[] SendSmsToBroker { get; set; }
        public bool[] SendSmsToParty { get; set; }
        public bool[] SendSmsToSelf { get; set; }
        public bool SeperateBillingDetails { get; set; }
        public SettlementConfigDTO SettlementConfig { get { return settlementConfig; } set { settlementConfig = value; } }
        public bool[] ShowOptionToSendNotification { get; set; }
        public bool[] ShowPrintOptionsForDoc { get; set; }
        public bool[] ShowPrintOptionsForEmail { get; set; }
        public bool ShowPrintOptionsForFaVch { get; set; }
        public bool ShowPrintOptionsForInvVch { get; set; }
        public bool[] ShowPrintOptionsForSms { get; set; }
        public bool ShowTaxSummary { get; set; }
        public bool SkipItemQtyUnitPrice { get; set; }
        public bool SkipShortNarration { get; set; }
        public string[] SmsFormatName { get; set; }
        public int SortedType { get; set; }
        public bool SpecifyItemFilter { get; set; }
        public bool[] SpecifyNoOfCopyDoc { get; set; }
        public bool SpecifyNoOfCopyForFaVch { get; set; }
        public bool SpecifyNoOfCopyForInvVch { get; set; }
        public bool SpecifyPartyFilter { get; set; }
        public bool SpecifyVchTypeName { get; set; }
        public List<bool> TdPrintInDoc { get; set; }
        public List<bool> TdPrintInRep { get; set; }
        public List<bool> TdPrintInVch { get; set; }
        public int TmpDsCode { get; set; }
        public int TmpMsCode { get; set; }
        public int TranTypeModeInVch { get; set; }
        public bool TransportDetails { get; set; }
        public bool UploadPdfToBdep { get; set; }
        public string VchImageFolderPath { get; set; }
        public int VchType { get; set; }
        public string VchTypeLongName { get; set; }
        public string VchTypeShortName { get; set; }
        public long VsCode { get; set; }
    }
}
