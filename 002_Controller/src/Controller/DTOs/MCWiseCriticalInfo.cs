/*
 * Stores min, max and reorder levels for one mc, both as double quantities and as int day counts,
 * keyed by a long mcCode.
 */
namespace Controller.DTOs
{
    public partial class MCWiseCriticalInfo
    {
		private string mcName;

		private double minQty;

		private double maxQty;

		private double reorderQty;

		private int minDays;

		private int maxDays;

		private int reorderDays;

		private long mcCode;
	}
}
