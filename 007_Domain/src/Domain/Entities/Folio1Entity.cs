namespace Domain.Entities
{
    public class Folio1Entity
    {
        /// <summary>
        /// This number is a plain int and defaults to 0 when nothing sets it, unlike the nullable
        /// fields that follow.
        /// </summary>
        private int _number;
        /// <summary>
        /// Nullable short; a value left unset stays null rather than 0.
        /// </summary>
        private short? _shortValue;
        /// <summary>
        /// Every amount in this class is double?, so a figure that was never filled stays null
        /// rather than 0. Adding two of them with + gives null if either side is null, so totals
        /// need GetValueOrDefault or a null check before they are summed.
        /// </summary>
        private double? _amount1;
        private double? _amount2;
        private double? _amount3;
        private double? _amount4;
        private double? _amount5;
        private double? _amount6;
        private double? _amount7;
        private double? _amount8;
        private double? _amount9;
        private double? _amount10;
        private double? _amount11;
        private double? _amount12;
        private double? _amount13;
        private double? _amount14;
        private double? _amount15;
        private double? _amount16;
        private double? _amount17;
        private double? _amount18;
        private double? _amount19;
        private double? _amount20;
        private double? _amount21;
        private double? _amount22;
        private double? _amount23;
        private double? _amount24;
        private double? _amount25;
        private double? _amount26;
        private double? _amount27;
        private double? _amount28;
        private double? _amount29;
        private double? _amount30;
        private double? _amount31;
        private double? _amount32;
        private double? _amount33;
        private double? _amount34;
        private double? _amount35;
        private double? _amount36;
        private double? _amount37;
        private double? _amount38;
        private double? _amount39;
        private double? _amount40;
        private double? _amount41;
        private double? _amount42;
        private double? _amount43;
        private double? _amount44;
        private double? _amount45;
        private double? _amount46;
        private double? _amount47;
        private double? _amount48;
        private double? _amount49;
        private double? _amount50;
        private double? _amount51;
        private double? _amount52;
        private double? _amount53;
        private double? _amount54;
        private double? _amount55;
        private double? _amount56;
        private double? _amount57;
        private double? _amount58;
        private double? _amount59;
        private double? _amount60;
        private double? _amount61;
        private double? _amount62;
        private double? _amount63;
        private double? _amount64;
        private double? _amount65;
        private double? _amount66;
        private double? _amount67;
        private double? _amount68;
        private double? _amount69;
        private double? _amount70;
        private double? _amount71;
        private double? _amount72;
        private double? _amount73;
        private double? _amount74;
        private double? _amount75;
        private double? _amount76;
        private double? _amount77;
        private double? _amount78;
        private double? _amount79;
        private double? _amount80;
        private double? _amount81;
        private double? _amount82;
        private double? _amount83;
        private double? _amount84;
        private double? _amount85;
        private double? _amount86;
        private double? _amount87;
        private double? _amount88;
        private double? _amount89;
        private double? _amount90;
        private double? _amount91;
        private double? _amount92;
        private double? _amount93;
        private double? _amount94;
        private double? _amount95;
        private double? _amount96;
        private double? _amount97;
        private double? _amount98;
        private double? _amount99;
        private double? _amount100;
        private double? _amount101;
        private double? _amount102;
        private double? _amount103;
        private double? _amount104;
        private double? _amount105;
        private double? _amount106;
        private double? _amount107;
        private double? _amount108;
        private double? _amount109;
        private double? _amount110;
        private double? _amount111;
        private double? _amount112;
        private double? _amount113;
        private double? _amount114;
        private double? _amount115;
        private double? _amount116;
        private double? _amount117;
        private double? _amount118;
        private double? _amount119;
        private double? _amount120;
        private double? _amount121;
        private double? _amount122;
        private double? _amount123;
        private double? _amount124;
        private double? _amount125;
        private double? _amount126;
        private double? _amount127;
        private double? _amount128;
        private double? _amount129;
        private double? _amount130;
        private double? _amount131;
        private double? _amount132;
        private double? _amount133;
        private double? _amount134;
        private double? _amount135;
        private double? _amount136;
        private double? _amount137;
        private double? _amount138;
        private double? _amount139;
        private double? _amount140;
        private double? _amount141;
        private double? _amount142;
        private double? _amount143;
        private double? _amount144;
        private double? _amount145;
        private double? _amount146;
        private double? _amount147;
        private double? _amount148;
        private double? _amount149;
        private double? _amount150;
        /// <summary>
        /// These flags are bool?, which gives three states: true, false and null. A check written
        /// as "if (flag == true)" treats null the same as false, while reading .Value on a null
        /// flag throws InvalidOperationException.
        /// </summary>
        private bool? _flag1;
        private bool? _flag2;
        private bool? _flag3;
        private bool? _flag4;
        private bool? _flag5;
        private bool? _flag6;
        private bool? _flag7;
        private bool? _flag8;
        private bool? _flag9;
        private bool? _flag10;
        private bool? _flag11;
        private bool? _flag12;
    }

    public class GSTITCPendingVchDetEntity
    {
        /// <summary>
        /// These first three fields are not nullable and start at 0, while every field after them
        /// may hold null. Code that fills this object from a record has to supply these three.
        /// </summary>
        private int _number1;
        private int _number2;
        private short _shortValue;
        /// <summary>
        /// Optional numbers start as null; .Value on an unset one throws, so reads need HasValue or
        /// GetValueOrDefault.
        /// </summary>
        private int? _optionalNumber1;
        private int? _optionalNumber2;
        private int? _optionalNumber3;
        private int? _optionalNumber4;
        private int? _optionalNumber5;
        private int? _optionalNumber6;
        private int? _optionalNumber7;
        private int? _optionalNumber8;
        private short? _optionalShort1;
        private short? _optionalShort2;
        private short? _optionalShort3;
        private short? _optionalShort4;
        private short? _optionalShort5;
        private short? _optionalShort6;
        private short? _optionalShort7;
        private short? _optionalShort8;
        private short? _optionalShort9;
        private short? _optionalShort10;
        private short? _optionalShort11;
        private int? _optionalNumber9;
        private int? _optionalNumber10;
        private int? _optionalNumber11;
        /// <summary>
        /// Nullable dates; null stands for a date that was never set, not DateTime.MinValue.
        /// </summary>
        private System.DateTime? _date1;
        private System.DateTime? _date2;
        private System.DateTime? _date3;
        /// <summary>
        /// Text fields start as null, not as an empty string, so string work on them needs a null
        /// check first.
        /// </summary>
        private string _text1;
        private string _text2;
        private string _text3;
        private string _text4;
        private string _text5;
        private string _text6;
        private string _text7;
        private string _text8;
        private string _text9;
        /// <summary>
        /// Nullable amounts follow the same rule as the folio amounts: null spreads through
        /// arithmetic until a default is chosen.
        /// </summary>
        private double? _amount1;
        private double? _amount2;
        private double? _amount3;
        private double? _amount4;
        private double? _amount5;
        private double? _amount6;
        private double? _amount7;
        private double? _amount8;
        private double? _amount9;
        private double? _amount10;
        private double? _amount11;
        private double? _amount12;
        private double? _amount13;
        private double? _amount14;
        private double? _amount15;
    }

    public class GSTOnlineActivityLogEntity
    {
        /// <summary>
        /// Every text field in this log entry starts as null until it is assigned.
        /// </summary>
        private string _text1;
        private string _text2;
        private string _text3;
        private string _text4;
        /// <summary>
        /// This date is not nullable, so an entry that never sets it carries DateTime.MinValue
        /// rather than an empty value; anything that tests for a missing time has to compare
        /// against that value.
        /// </summary>
        private System.DateTime _date;
        private string _text5;
        private string _text6;
        private string _text7;
    }

    public class GSTR1InfoEntity
    {
        /// <summary>
        /// All the short, int, double and bool fields in this class are non-nullable and start at
        /// zero or false. Only the string fields can be null.
        /// </summary>
        private short _shortValue1;
        private short _shortValue2;
        private short _shortValue3;
        private string _text1;
        private short _shortValue4;
        private string _text2;
        private string _text3;
        /// <summary>
        /// Both dates here, and the two further groups below, are plain DateTime, so an unset date
        /// reads as DateTime.MinValue. Code that reads or stores these fields has to tell that
        /// default apart from a real date.
        /// </summary>
        private System.DateTime _date1;
        private string _text4;
        private System.DateTime _date2;
        private string _text5;
        private string _text6;
        private string _text7;
        private string _text8;
        /// <summary>
        /// These amounts are plain double, so an unset amount reads as 0 and cannot be told apart
        /// from a true zero. Sums over them count unset figures as zero.
        /// </summary>
        private double _amount1;
        private double _amount2;
        private double _amount3;
        private double _amount4;
        private double _amount5;
        private double _amount6;
        private double _amount7;
        private string _text9;
        /// <summary>
        /// Flags in this class are plain bool and start as false, so "not set" and "false" look the
        /// same.
        /// </summary>
        private bool _flag1;
        private string _text10;
        private string _text11;
        private bool _flag2;
        private bool _flag3;
        private string _text12;
        private double _amount8;
        private string _text13;
        private string _text14;
        private bool _flag4;
        private string _text15;
        private string _text16;
        /// <summary>
        /// Plain int counters default to 0 when nothing assigns them.
        /// </summary>
        private int _number1;
        private int _number2;
        private int _number3;
        private string _text17;
        private string _text18;
        private int _number4;
        private int _number5;
        private System.DateTime _date3;
        private string _text19;
        private short _shortValue5;
        private short _shortValue6;
        private bool _flag5;
        private bool _flag6;
        private bool _flag7;
        private bool _flag8;
        private bool _flag9;
        private int _number6;
        private int _number7;
        private int _number8;
        private int _number9;
        private int _number10;
        private System.DateTime _date4;
        private System.DateTime _date5;
        private string _text20;
        private string _text21;
        private string _text22;
        private short _shortValue7;
        private string _text23;
        private string _text24;
    }
}
