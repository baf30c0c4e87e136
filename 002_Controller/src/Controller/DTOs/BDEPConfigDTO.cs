/*
 * Holds bank, UPI and cheque-bounce integration settings, mostly as strings, plus two lock IDs, a
 * locking password and two flags.
 */
#region


#endregion

namespace Controller.DTOs
{
    public partial class BDEPConfigDTO
    {
        private string _lastTok;
        private string _bankUIType;
        private string _customActionPostingVersion;
        /// <summary>
        /// Attempt counts, delays and timeouts are held as strings, so they are parsed to numbers
        /// before use; text such as "30s" would make int.Parse throw FormatException.
        /// </summary>
        private string _customActionMaxPostingAttempts;
        private string _customActionJobRetryDelayMs;
        private string _customActionRequestTimeoutMs;
        private string _customAccessToken;
        private string _upiCashDepositApiUrl;
        private string _upiCashWithdrawalApiUrl;
        private string _upiApiUserID;
        private string _upiApiPassword;
        private string _chequeBounceEncryptionKey;
        private string _chequeBounceDecryptionKey;
        private string _upiCashDepositCallbackUrl;
        private string _upiCashWithdrawCallbackUrl;
        private string _upiMerchantID;
        private long _autoLockID;
        private long _restoreAutoLockID;
        private string _lockingPassword;
        private bool _upiAutoLockDP;
    }
}
