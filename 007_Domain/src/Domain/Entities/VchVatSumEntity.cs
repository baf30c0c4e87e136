namespace Domain.Entities
{
	/// <summary>
	/// The class name differs from the file name, so search by type name rather than by file.
	/// </summary>
	public class VchVatSumEntity
	{
		private int _intValue1;
		private double _doubleValue1;
		private double _doubleValue2;
		private double _doubleValue3;
		private double _doubleValue4;
		private double _doubleValue5;
		private short _shortValue1;
		private double _doubleValue6;
		/// <summary>
		/// Non-nullable fields here default to 0 and false, so an unset record cannot be told from
		/// a zero one.
		/// </summary>
		private bool _boolValue1;
	}
}
