// The voucher kind the TDS help is opened from (written for the build from the members its callers use).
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
