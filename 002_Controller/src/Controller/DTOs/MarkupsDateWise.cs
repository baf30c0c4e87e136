/*
 * Holds 26 separate nullable double markup values, markup1 to markup26, so an unset slot stays
 * null rather than reading as 0.
 */
namespace Controller.DTOs
{
    public class MarkupsDateWise
    {
		/// <summary>
		/// Numbering starts at 1 and ends at markup26. No array ties the slots together, so each
		/// one is read or set through its own field.
		/// </summary>
		private double? markup1;

		private double? markup2;

		private double? markup3;

		private double? markup4;

		private double? markup5;

		private double? markup6;

		private double? markup7;

		private double? markup8;

		private double? markup9;

		private double? markup10;

		private double? markup11;

		private double? markup12;

		private double? markup13;

		private double? markup14;

		private double? markup15;

		private double? markup16;

		private double? markup17;

		private double? markup18;

		private double? markup19;

		private double? markup20;

		private double? markup21;

		private double? markup22;

		private double? markup23;

		private double? markup24;

		private double? markup25;

		private double? markup26;
	}
}
