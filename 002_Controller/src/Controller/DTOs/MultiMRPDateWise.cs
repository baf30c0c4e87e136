/*
 * Keeps 26 nullable double MRP values, mrp1 through mrp26, laid out like the slots in
 * MarkupsDateWise, so a missing value is null instead of 0.
 */
namespace Controller.DTOs
{
    public partial class MultiMRPDateWise
    {
		/// <summary>
		/// The slots are numbered from 1 and are separate fields rather than an array, so each one
		/// is read or set by name.
		/// </summary>
		private double? mrp1;

		private double? mrp2;

		private double? mrp3;

		private double? mrp4;

		private double? mrp5;

		private double? mrp6;

		private double? mrp7;

		private double? mrp8;

		private double? mrp9;

		private double? mrp10;

		private double? mrp11;

		private double? mrp12;

		private double? mrp13;

		private double? mrp14;

		private double? mrp15;

		private double? mrp16;

		private double? mrp17;

		private double? mrp18;

		private double? mrp19;

		private double? mrp20;

		private double? mrp21;

		private double? mrp22;

		private double? mrp23;

		private double? mrp24;

		private double? mrp25;

		private double? mrp26;
	}
}
