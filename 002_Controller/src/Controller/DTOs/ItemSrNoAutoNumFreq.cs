/*
 * Names the four int values 0 to 3 used as auto-numbering frequency: none, daily, monthly and
 * yearly.
 */
namespace Controller.DTOs
{
	public static class ItemSrNoAutoNumFreq
	{
		public const int ITEM_SRNO_AUTO_NUM_FREQ_NONE = 0;

		public const int ITEM_SRNO_AUTO_NUM_FREQ_DAILY = 1;

		public const int ITEM_SRNO_AUTO_NUM_FREQ_MONTHLY = 2;

		public const int ITEM_SRNO_AUTO_NUM_FREQ_YEARLY = 3;
	}
}
