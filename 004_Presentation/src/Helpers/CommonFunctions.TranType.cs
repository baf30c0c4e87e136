namespace Presentation.Helpers
{
    public static partial class CommonFunctions
    {
        /// <summary>
        /// Voucher types the account-voucher screens compare their voucher type with (the engine's
        /// voucher type codes: receipt 14, contra 15, payment 19).
        /// </summary>
        public enum TranType : short
        {
            RECEIPT = 14,
            CASH_CONTRA = 15,
            PAYMENT = 19,
        }
    }
}
