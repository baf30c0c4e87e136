// The voucher kind the TDS help is opened from (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum TDSHelpMode
    {
        Payment,
        AdvancePayment,
        Purchase,
        Journal,
        MultipleSundryDrCrAdvance
    }
}
