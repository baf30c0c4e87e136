/*
 * Carries one tax line: name, code, rate and amount, the account it posts to, and separate long
 * codes for the tax, surcharge and cess accounts and a party.
 */
namespace Controller.DTOs
{
	public partial class MultiTaxAccInfo
	{
		private string taxName;

		private int taxCode;

		private double taxRate;

		private double taxAmount;

		private int accountCode;

		private string accountName;

		private string accountAlias;

		private string taxType;

		private string taxCategory;

		private string remarks;

		private long masterCode1;

		private long masterCode2;

		private long taxAccountCode;

		private long surchargeAccountCode;

		private long cessAccountCode;

		private long partyCode;
	}
}
