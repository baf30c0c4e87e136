/*
 * Gives, for one voucher type, int limits on items, accounts, bill sundries, rows, columns,
 * payments and narrations.
 */
namespace Controller.DTOs
{
    public partial class MaxElmtInGridDTO
    {
		private int voucherType;

		private int maxItems;

		private int maxAccounts;

		private int maxBillSundries;

		private int maxRows;

		private int maxColumns;

		private int maxPayments;

		private int maxNarrations;
	}
}
