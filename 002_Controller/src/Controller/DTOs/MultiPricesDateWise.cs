/*
 * Holds twenty-six nullable prices for an item on a date, covering sale, purchase, MRP, cost,
 * FIFO, calibrated and alternate-unit figures.
 */
namespace Controller.DTOs
{
	public class MultiPricesDateWise
	{
		/// <summary>
		/// Every price is a double?, so null marks a price that was never set, apart from a real
		/// zero.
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

		private double? lowestSalePrice;

		/// <summary>
		/// highestSalePrice has no Alt counterpart, though lowestSalePrice has one.
		/// </summary>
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

		private double? markup;

		private double? calibratedRate;

		private double? calibratedRateAlt;

		private double? calibratedValue;
	}
}
