/*
 * Links one alias, with its own code, to an item along with the prices and conversion factor
 * stored for that alias.
 */
namespace Controller.DTOs
{
	public partial class MultipleAlias
	{
		private string alias;

		private int itemCode;

		private string itemName;

		private double salePrice;

		private double purchasePrice;

		private double mrp;

		private double minSalePrice;

		private double conversionFactor;

		private long aliasCode;
	}
}
