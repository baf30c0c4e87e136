/*
 * Holds one multi-currency opening balance row: account, currency name, reference, order type,
 * amount, balance and two ids.
 */
namespace Controller.DTOs
{
    public partial class AccOpBalMultiCurrDTO
    {
        private string accountName;
        private string accountNameCurrency;
        private string referenceNo;
        private int orderType;
        private double amount;
        private double balanceAmount;
        private long OID;
        private long OrderOID;
    }
}
