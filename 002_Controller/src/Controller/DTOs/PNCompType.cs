/*
 * Int codes naming the fields a match can use: 1 to 4 for name, alias and group name and alias, 5
 * to 14 for optional fields, and 15 to 18 for item descriptions.
 */
namespace Controller.DTOs
{
	public static class PNCompType
	{
		public const int PN_NAME = 1;

		public const int PN_ALIAS = 2;

		public const int PN_GRPNAME = 3;

		public const int PN_GRPALIAS = 4;

		/// <summary>
		/// PN_OFn equals n + 4; for example, PN_OF3 is 7, and these count from one, unlike OF0 to
		/// OF9.
		/// </summary>
		public const int PN_OF1 = 5;

		public const int PN_OF2 = 6;

		public const int PN_OF3 = 7;

		public const int PN_OF4 = 8;

		public const int PN_OF5 = 9;

		public const int PN_OF6 = 10;

		public const int PN_OF7 = 11;

		public const int PN_OF8 = 12;

		public const int PN_OF9 = 13;

		public const int PN_OF10 = 14;

		public const int PN_ITEM_DESC1 = 15;

		public const int PN_ITEM_DESC2 = 16;

		public const int PN_ITEM_DESC3 = 17;

		public const int PN_ITEM_DESC4 = 18;
	}
}
