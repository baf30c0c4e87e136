/*
 * One sub-ledger grid row holding a code, name, amount, a drCr string and srNo.
 */
namespace Controller.Services
{
    public class SubLedgerGridItem
    {
        private int code;
        private string name;
        private double amount;
        private string drCr;
        private int srNo;
    }
}
