/*
 * Holds one record of generic values as plain fields, each behind a get/set property: one int, 48
 * strings, two nullable dates, four nullable shorts, a nullable double, seven nullable bools and a
 * nullable int, 63 fields in all. Every property reads or writes its own field with no validation,
 * conversion or cross-field rule, so whatever a caller or mapper assigns is kept as it is. No
 * member depends on another, so any order of sets and gets works. The class is partial, so other
 * declarations of the same class may add members. System is imported for DateTime.
 */
using System;

namespace Domain.Entities
{
	public partial class VchOtherInfoEntity
	{
		/// <summary>
		/// The only value field that is not nullable. A new instance reads 0 here until it is set,
		/// so 0 cannot be told apart from an unset value.
		/// </summary>
		private int _intValue1;
		/// <summary>
		/// String fields start as null on a new instance. Nothing here trims them, limits their
		/// length or turns null into an empty string.
		/// </summary>
		private string _stringValue01;
		private string _stringValue02;
		private string _stringValue03;
		private string _stringValue04;
		private string _stringValue05;
		private string _stringValue06;
		private string _stringValue07;
		private string _stringValue08;
		private string _stringValue09;
		private string _stringValue10;
		private string _stringValue11;
		private string _stringValue12;
		private string _stringValue13;
		private string _stringValue14;
		private string _stringValue15;
		private string _stringValue16;
		private string _stringValue17;
		private string _stringValue18;
		private string _stringValue19;
		private string _stringValue20;
		private string _stringValue21;
		private string _stringValue22;
		private string _stringValue23;
		private string _stringValue24;
		/// <summary>
		/// Nullable date where null stands for no date, which is distinct from DateTime.MinValue.
		/// Assignment copies the whole DateTime, so its Kind is kept with no conversion to local or
		/// UTC time.
		/// </summary>
		private DateTime? _dateValue1;
		private string _stringValue25;
		/// <summary>
		/// Nullable short whose set values must fit in -32768 to 32767. An int such as 40000 needs
		/// an explicit cast, and in an unchecked context that cast wraps it to -25536.
		/// </summary>
		private short? _shortValue1;
		private string _stringValue26;
		private string _stringValue27;
		private string _stringValue28;
		private string _stringValue29;
		private string _stringValue30;
		private string _stringValue31;
		private string _stringValue32;
		private string _stringValue33;
		private string _stringValue34;
		private string _stringValue35;
		private string _stringValue36;
		/// <summary>
		/// Nullable double where null means no number and 0.0 is a real value. NaN and the
		/// infinities are also accepted, since nothing here checks the value.
		/// </summary>
		private double? _doubleValue1;
		/// <summary>
		/// Nullable bools are three-state: null, false and true are distinct. A test such as ==
		/// true treats null like false, while != false treats null like true.
		/// </summary>
		private bool? _boolValue1;
		private short? _shortValue2;
		private string _stringValue37;
		private DateTime? _dateValue2;
		private bool? _boolValue2;
		private short? _shortValue3;
		private short? _shortValue4;
		private bool? _boolValue3;
		private bool? _boolValue4;
		private bool? _boolValue5;
		private string _stringValue38;
		private string _stringValue39;
		private string _stringValue40;
		private string _stringValue41;
		private string _stringValue42;
		private string _stringValue43;
		private string _stringValue44;
		/// <summary>
		/// Unlike IntValue1, this int is nullable, so it can hold no value at all rather than 0.
		/// </summary>
		private int? _intValue2;
		private string _stringValue45;
		private bool? _boolValue6;
		private bool? _boolValue7;
		private string _stringValue46;
		private string _stringValue47;
		private string _stringValue48;

	    // Public properties over the fields above, for EF and the repositories.
	    public int IntValue1 { get => _intValue1; set => _intValue1 = value; }
	    public string StringValue01 { get => _stringValue01; set => _stringValue01 = value; }
	    public string StringValue02 { get => _stringValue02; set => _stringValue02 = value; }
	    public string StringValue03 { get => _stringValue03; set => _stringValue03 = value; }
	    public string StringValue04 { get => _stringValue04; set => _stringValue04 = value; }
	    public string StringValue05 { get => _stringValue05; set => _stringValue05 = value; }
	    public string StringValue06 { get => _stringValue06; set => _stringValue06 = value; }
	    public string StringValue07 { get => _stringValue07; set => _stringValue07 = value; }
	    public string StringValue08 { get => _stringValue08; set => _stringValue08 = value; }
	    public string StringValue09 { get => _stringValue09; set => _stringValue09 = value; }
	    public string StringValue10 { get => _stringValue10; set => _stringValue10 = value; }
	    public string StringValue11 { get => _stringValue11; set => _stringValue11 = value; }
	    public string StringValue12 { get => _stringValue12; set => _stringValue12 = value; }
	    public string StringValue13 { get => _stringValue13; set => _stringValue13 = value; }
	    public string StringValue14 { get => _stringValue14; set => _stringValue14 = value; }
	    public string StringValue15 { get => _stringValue15; set => _stringValue15 = value; }
	    public string StringValue16 { get => _stringValue16; set => _stringValue16 = value; }
	    public string StringValue17 { get => _stringValue17; set => _stringValue17 = value; }
	    public string StringValue18 { get => _stringValue18; set => _stringValue18 = value; }
	    public string StringValue19 { get => _stringValue19; set => _stringValue19 = value; }
	    public string StringValue20 { get => _stringValue20; set => _stringValue20 = value; }
	    public string StringValue21 { get => _stringValue21; set => _stringValue21 = value; }
	    public string StringValue22 { get => _stringValue22; set => _stringValue22 = value; }
	    public string StringValue23 { get => _stringValue23; set => _stringValue23 = value; }
	    public string StringValue24 { get => _stringValue24; set => _stringValue24 = value; }
	    /// <summary>
	    /// Assigning null clears the date. Assigning default(DateTime) stores DateTime.MinValue as
	    /// a real value, not as null.
	    /// </summary>
	    public DateTime? DateValue1 { get => _dateValue1; set => _dateValue1 = value; }
	    public string StringValue25 { get => _stringValue25; set => _stringValue25 = value; }
	    public short? ShortValue1 { get => _shortValue1; set => _shortValue1 = value; }
	    public string StringValue26 { get => _stringValue26; set => _stringValue26 = value; }
	    public string StringValue27 { get => _stringValue27; set => _stringValue27 = value; }
	    public string StringValue28 { get => _stringValue28; set => _stringValue28 = value; }
	    public string StringValue29 { get => _stringValue29; set => _stringValue29 = value; }
	    public string StringValue30 { get => _stringValue30; set => _stringValue30 = value; }
	    public string StringValue31 { get => _stringValue31; set => _stringValue31 = value; }
	    public string StringValue32 { get => _stringValue32; set => _stringValue32 = value; }
	    public string StringValue33 { get => _stringValue33; set => _stringValue33 = value; }
	    public string StringValue34 { get => _stringValue34; set => _stringValue34 = value; }
	    public string StringValue35 { get => _stringValue35; set => _stringValue35 = value; }
	    public string StringValue36 { get => _stringValue36; set => _stringValue36 = value; }
	    public double? DoubleValue1 { get => _doubleValue1; set => _doubleValue1 = value; }
	    /// <summary>
	    /// GetValueOrDefault() on this bool? returns false when it is null, which hides the
	    /// difference between unset and false.
	    /// </summary>
	    public bool? BoolValue1 { get => _boolValue1; set => _boolValue1 = value; }
	    public short? ShortValue2 { get => _shortValue2; set => _shortValue2 = value; }
	    public string StringValue37 { get => _stringValue37; set => _stringValue37 = value; }
	    public DateTime? DateValue2 { get => _dateValue2; set => _dateValue2 = value; }
	    public bool? BoolValue2 { get => _boolValue2; set => _boolValue2 = value; }
	    public short? ShortValue3 { get => _shortValue3; set => _shortValue3 = value; }
	    public short? ShortValue4 { get => _shortValue4; set => _shortValue4 = value; }
	    public bool? BoolValue3 { get => _boolValue3; set => _boolValue3 = value; }
	    public bool? BoolValue4 { get => _boolValue4; set => _boolValue4 = value; }
	    public bool? BoolValue5 { get => _boolValue5; set => _boolValue5 = value; }
	    public string StringValue38 { get => _stringValue38; set => _stringValue38 = value; }
	    public string StringValue39 { get => _stringValue39; set => _stringValue39 = value; }
	    public string StringValue40 { get => _stringValue40; set => _stringValue40 = value; }
	    public string StringValue41 { get => _stringValue41; set => _stringValue41 = value; }
	    public string StringValue42 { get => _stringValue42; set => _stringValue42 = value; }
	    public string StringValue43 { get => _stringValue43; set => _stringValue43 = value; }
	    public string StringValue44 { get => _stringValue44; set => _stringValue44 = value; }
	    /// <summary>
	    /// HasValue tells whether a number was set. Value throws InvalidOperationException when
	    /// none was, while GetValueOrDefault() returns 0.
	    /// </summary>
	    public int? IntValue2 { get => _intValue2; set => _intValue2 = value; }
	    public string StringValue45 { get => _stringValue45; set => _stringValue45 = value; }
	    public bool? BoolValue6 { get => _boolValue6; set => _boolValue6 = value; }
	    public bool? BoolValue7 { get => _boolValue7; set => _boolValue7 = value; }
	    public string StringValue46 { get => _stringValue46; set => _stringValue46 = value; }
	    public string StringValue47 { get => _stringValue47; set => _stringValue47 = value; }
	    public string StringValue48 { get => _stringValue48; set => _stringValue48 = value; }
	}
}
