using System;

namespace Domain.Entities
{
	/// <summary>
	/// Every field is private and no member reads or writes them, so this class holds no data
	/// reachable from outside as shown.
	/// </summary>
	public class VchOtherInfoEntity
	{
		/// <summary>
		/// The one non-nullable field, so an unset instance still holds 0 here while every other
		/// value type stays null.
		/// </summary>
		private int _intValue1;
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
		/// Nullable date fields let an absent value stay null rather than default to
		/// DateTime.MinValue.
		/// </summary>
		private DateTime? _dateValue1;
		private string _stringValue25;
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
		private double? _doubleValue1;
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
		private int? _intValue2;
		private string _stringValue45;
		private bool? _boolValue6;
		private bool? _boolValue7;
		private string _stringValue46;
		private string _stringValue47;
		private string _stringValue48;
	}
}
