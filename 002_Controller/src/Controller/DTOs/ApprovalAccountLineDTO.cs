#region


#endregion

namespace Controller.DTOs
{
    /// <summary>
    /// One account line, with its amount and voucher type, listed under a voucher awaiting
    /// approval.
    /// </summary>
    public class ApprovalAccountLineDTO
    {
        private string _accountName;
        private double _amount;
        private string _vchType;
    }
}
