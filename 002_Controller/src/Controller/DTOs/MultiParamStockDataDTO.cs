/*
 * Holds one stock row for an item identified by up to three parameter strings and their long
 * codes, with material centre, unit, date range, quantity, price and amount; the class carries
 * data only.
 */
namespace Controller.DTOs
{
	public partial class MultiParamStockDataDTO
	{
		private int itemCode;

		private string itemName;

		private System.DateTime fromDate;

		private System.DateTime toDate;

		private int materialCentreCode;

		private int unitCode;

		private string materialCentreName;

		private string unitName;

		private string parameter1;

		private string parameter2;

		private string parameter3;

		private double quantity;

		private double price;

		private double amount;

		private long parameterCode1;

		private long parameterCode2;

		private long parameterCode3;

		private long recordId;
	}
}
