/*
 * Holds one int series setting for each of thirteen voucher kinds. These are sales, purchase, both
 * returns, receipt, payment, journal, contra, sale and purchase orders, quotation, stock transfer
 * and delivery note.
 */
namespace Controller.DTOs
{
	public partial class MobileAppSeriesDTO
	{
		private int salesSeries;

		private int purchaseSeries;

		private int saleReturnSeries;

		private int purchaseReturnSeries;

		private int receiptSeries;

		private int paymentSeries;

		private int journalSeries;

		private int contraSeries;

		private int saleOrderSeries;

		private int purchaseOrderSeries;

		private int quotationSeries;

		private int stockTransferSeries;

		private int deliveryNoteSeries;
	}
}
