/*
 * Exposes an account name and an amount through plain get/set properties for one line of an
 * approval voucher.
 */
#region


#endregion

namespace Controller.DTOs
{
    public class ApprovalAccountLineDTO
    {
        private string _accountName;
        private double _amount;
        private string _vchType;

        public string AccountName { get { return _accountName; } set { _accountName = value; } }
        public double Amount { get { return _amount; } set { _amount = value; } }
    }
}
