/*
 * Three int codes that choose both (0), name only (1) or alias only (2).
 */
namespace Controller.DTOs
{
	public static class NATypeConstants
	{
		public const int NA_BOTH = 0;

		public const int NA_NAME = 1;

		public const int NA_ALIAS = 2;
	}
}
