// What frmGetText asks for (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum GetTextFormType
    {
        ApplyDataPatch,
        B2CQRCode,
        BillSundryAccount,
        CancellationNarration,
        CompShortName,
        CreateDefaultGSTMasters,
        DealerCode,
        EWBCancellationOnly,
        EWBEInvCancellation,
        Filter,
        HoldIdentifier,
        HoldRestorePicker,
        ItemAccount,
        LabelSearch,
        ModificationNarration,
        NoOfRows,
        OTP,
        PaymentQRCode,
        SchemeApplyList,
        SpecifyHSN,
        SpecifyTaxCategory,
        UserActivityLog,
        UserListing
    }
}
