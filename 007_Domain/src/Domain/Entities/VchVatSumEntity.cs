/*
 * Holds one row of fixed numeric values: an int, six doubles, a short and a bool, each behind a
 * get/set property that only reads or writes its own field.
 */
namespace Domain.Entities
{
	public class VchVatSumEntity
	{
		/// <summary>
		/// None of these fields is nullable, so a new instance reads 0, 0.0 and false, and an unset
		/// value looks the same as a stored zero.
		/// </summary>
		private int _intValue1;
		private double _doubleValue1;
		private double _doubleValue2;
		private double _doubleValue3;
		private double _doubleValue4;
		private double _doubleValue5;
		private short _shortValue1;
		private double _doubleValue6;
		private bool _boolValue1;

	    // Public properties over the fields above, for EF and the repositories.
	    public int IntValue1 { get => _intValue1; set => _intValue1 = value; }
	    public double DoubleValue1 { get => _doubleValue1; set => _doubleValue1 = value; }
	    public double DoubleValue2 { get => _doubleValue2; set => _doubleValue2 = value; }
	    public double DoubleValue3 { get => _doubleValue3; set => _doubleValue3 = value; }
	    public double DoubleValue4 { get => _doubleValue4; set => _doubleValue4 = value; }
	    public double DoubleValue5 { get => _doubleValue5; set => _doubleValue5 = value; }
	    public short ShortValue1 { get => _shortValue1; set => _shortValue1 = value; }
	    public double DoubleValue6 { get => _doubleValue6; set => _doubleValue6 = value; }
	    public bool BoolValue1 { get => _boolValue1; set => _boolValue1 = value; }
	}
}
