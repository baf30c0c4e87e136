/*
 * Declares the same twenty-six nullable price fields as MultiPricesDateWiseDU, in the same order,
 * as a separate class with no code tying them together.
 */
namespace Controller.DTOs
{
	public class MultiPricesDateWisePU
	{
		/// <summary>
		/// Null means the price was not set, as distinct from zero.
		/// </summary>
		private double? salePrice;

		private double? purchasePrice;

		private double? mrp;

		private double? minSalePrice;

		private double? selfValPrice;

		private double? salePriceAlt;

		private double? purchasePriceAlt;

		private double? mrpAlt;

		private double? minSalePriceAlt;

		private double? selfValPriceAlt;

		private double? discount;

		private double? markup;

		/// <summary>
		/// highestSalePrice has no Alt field, while lowestSalePrice does.
		/// </summary>
		private double? lowestSalePrice;

		private double? highestSalePrice;

		private double? lowestSalePriceAlt;

		private double? costPrice;

		private double? costPriceAlt;

		private double? avgCostPrice;

		private double? lastPurchasePrice;

		private double? lastSalePrice;

		private double? fifoCostPrice;

		private double? fifoCostPriceAlt;

		private double? fifoValue;

		private double? calibratedValue;

		private double? calibratedRate;

		private double? calibratedRateAlt;
	}
}
