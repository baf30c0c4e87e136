/*
 * Holds four plain data classes in which every field is a private backing field with a public
 * get/set property that reads or writes it directly, with no checks, conversion or side effects.
 * None declares a constructor, so each gets the implicit parameterless one and every field starts
 * at its type's default. Three classes use nullable value types for most numbers, flags and dates,
 * so null and zero stay distinct. GSTR1InfoEntity uses non-nullable value types instead, so its
 * unset numbers read as zero, unset flags as false and unset dates as DateTime.MinValue. No class
 * overrides Equals or GetHashCode, so two instances with identical values are still unequal unless
 * they are the same object.
 */
namespace Domain.Entities
{
    /// <summary>
    /// A wide record of one int key-like number, one optional short, 150 optional doubles and 12
    /// optional booleans. A new instance has Number 0 and every other field null. The class keeps
    /// no rule linking its fields, so a caller can set any subset in any order and read back
    /// exactly what it stored.
    /// </summary>
    public class Folio1Entity
    {
        /// <summary>
        /// This is the only non-nullable field in the class, so it never reads as null and an
        /// instance that was never assigned a number reports 0, which callers cannot tell apart
        /// from an explicit 0.
        /// </summary>
        private int _number;
        /// <summary>
        /// Nullable, so null means "not set" rather than 0. A caller converting from int must cast,
        /// and in an unchecked context (short)40000 wraps to -25536 with no error.
        /// </summary>
        private short? _shortValue;
        /// <summary>
        /// First of 150 nullable doubles. Arithmetic on them uses C#'s lifted operators, so if
        /// Amount1 is null and Amount2 is 5.0, Amount1 + Amount2 is null, not 5.0. Code that totals
        /// these values must coalesce each one (for example with ?? 0) or the whole sum becomes
        /// null.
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
        /// <summary>
        /// Doubles are binary floating point, so money-like sums can drift. For example 0.1 + 0.2
        /// gives 0.30000000000000004, and comparing such totals with == can fail where a decimal
        /// type would not.
        /// </summary>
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
        /// <summary>
        /// Nothing stops NaN or infinity from being stored here. NaN compares unequal to
        /// everything, itself included, so a stored NaN makes any later == check on the field
        /// false.
        /// </summary>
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
        /// <summary>
        /// Last of the amount fields. The numbered names are the only ordering; the class has no
        /// array or indexer, so code that walks all 150 amounts must name each property or use
        /// reflection.
        /// </summary>
        private double? _amount150;
        /// <summary>
        /// First of 12 nullable booleans, each with three states: true, false and null. With the
        /// bool? &amp; operator, null &amp; false is false but null &amp; true is null, and an if
        /// statement cannot test a bool? directly, so callers must compare with == true or
        /// coalesce.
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
        /// <summary>
        /// Last flag field. Like the others it starts as null, so a fresh instance has no flag set
        /// to either true or false.
        /// </summary>
        private bool? _flag12;

        // Public properties over the fields above, for EF and the repositories.
        public int Number { get => _number; set => _number = value; }
        /// <summary>
        /// Returns the stored short? unchanged. Because short? is a value type, the getter hands
        /// back a copy and changing that copy does not touch the field.
        /// </summary>
        public short? ShortValue { get => _shortValue; set => _shortValue = value; }
        /// <summary>
        /// Amount properties pass the nullable value straight through with no rounding or range
        /// check, so whatever precision a caller sets is what a later reader gets.
        /// </summary>
        public double? Amount1 { get => _amount1; set => _amount1 = value; }
        public double? Amount2 { get => _amount2; set => _amount2 = value; }
        public double? Amount3 { get => _amount3; set => _amount3 = value; }
        public double? Amount4 { get => _amount4; set => _amount4 = value; }
        public double? Amount5 { get => _amount5; set => _amount5 = value; }
        public double? Amount6 { get => _amount6; set => _amount6 = value; }
        public double? Amount7 { get => _amount7; set => _amount7 = value; }
        public double? Amount8 { get => _amount8; set => _amount8 = value; }
        public double? Amount9 { get => _amount9; set => _amount9 = value; }
        public double? Amount10 { get => _amount10; set => _amount10 = value; }
        public double? Amount11 { get => _amount11; set => _amount11 = value; }
        public double? Amount12 { get => _amount12; set => _amount12 = value; }
        public double? Amount13 { get => _amount13; set => _amount13 = value; }
        public double? Amount14 { get => _amount14; set => _amount14 = value; }
        public double? Amount15 { get => _amount15; set => _amount15 = value; }
        public double? Amount16 { get => _amount16; set => _amount16 = value; }
        public double? Amount17 { get => _amount17; set => _amount17 = value; }
        public double? Amount18 { get => _amount18; set => _amount18 = value; }
        public double? Amount19 { get => _amount19; set => _amount19 = value; }
        public double? Amount20 { get => _amount20; set => _amount20 = value; }
        public double? Amount21 { get => _amount21; set => _amount21 = value; }
        public double? Amount22 { get => _amount22; set => _amount22 = value; }
        public double? Amount23 { get => _amount23; set => _amount23 = value; }
        public double? Amount24 { get => _amount24; set => _amount24 = value; }
        public double? Amount25 { get => _amount25; set => _amount25 = value; }
        public double? Amount26 { get => _amount26; set => _amount26 = value; }
        public double? Amount27 { get => _amount27; set => _amount27 = value; }
        public double? Amount28 { get => _amount28; set => _amount28 = value; }
        public double? Amount29 { get => _amount29; set => _amount29 = value; }
        public double? Amount30 { get => _amount30; set => _amount30 = value; }
        public double? Amount31 { get => _amount31; set => _amount31 = value; }
        public double? Amount32 { get => _amount32; set => _amount32 = value; }
        public double? Amount33 { get => _amount33; set => _amount33 = value; }
        public double? Amount34 { get => _amount34; set => _amount34 = value; }
        public double? Amount35 { get => _amount35; set => _amount35 = value; }
        public double? Amount36 { get => _amount36; set => _amount36 = value; }
        public double? Amount37 { get => _amount37; set => _amount37 = value; }
        public double? Amount38 { get => _amount38; set => _amount38 = value; }
        public double? Amount39 { get => _amount39; set => _amount39 = value; }
        public double? Amount40 { get => _amount40; set => _amount40 = value; }
        public double? Amount41 { get => _amount41; set => _amount41 = value; }
        public double? Amount42 { get => _amount42; set => _amount42 = value; }
        public double? Amount43 { get => _amount43; set => _amount43 = value; }
        public double? Amount44 { get => _amount44; set => _amount44 = value; }
        public double? Amount45 { get => _amount45; set => _amount45 = value; }
        public double? Amount46 { get => _amount46; set => _amount46 = value; }
        public double? Amount47 { get => _amount47; set => _amount47 = value; }
        public double? Amount48 { get => _amount48; set => _amount48 = value; }
        public double? Amount49 { get => _amount49; set => _amount49 = value; }
        public double? Amount50 { get => _amount50; set => _amount50 = value; }
        public double? Amount51 { get => _amount51; set => _amount51 = value; }
        public double? Amount52 { get => _amount52; set => _amount52 = value; }
        public double? Amount53 { get => _amount53; set => _amount53 = value; }
        public double? Amount54 { get => _amount54; set => _amount54 = value; }
        public double? Amount55 { get => _amount55; set => _amount55 = value; }
        public double? Amount56 { get => _amount56; set => _amount56 = value; }
        public double? Amount57 { get => _amount57; set => _amount57 = value; }
        public double? Amount58 { get => _amount58; set => _amount58 = value; }
        public double? Amount59 { get => _amount59; set => _amount59 = value; }
        public double? Amount60 { get => _amount60; set => _amount60 = value; }
        public double? Amount61 { get => _amount61; set => _amount61 = value; }
        public double? Amount62 { get => _amount62; set => _amount62 = value; }
        public double? Amount63 { get => _amount63; set => _amount63 = value; }
        public double? Amount64 { get => _amount64; set => _amount64 = value; }
        public double? Amount65 { get => _amount65; set => _amount65 = value; }
        public double? Amount66 { get => _amount66; set => _amount66 = value; }
        public double? Amount67 { get => _amount67; set => _amount67 = value; }
        public double? Amount68 { get => _amount68; set => _amount68 = value; }
        public double? Amount69 { get => _amount69; set => _amount69 = value; }
        public double? Amount70 { get => _amount70; set => _amount70 = value; }
        public double? Amount71 { get => _amount71; set => _amount71 = value; }
        public double? Amount72 { get => _amount72; set => _amount72 = value; }
        public double? Amount73 { get => _amount73; set => _amount73 = value; }
        public double? Amount74 { get => _amount74; set => _amount74 = value; }
        public double? Amount75 { get => _amount75; set => _amount75 = value; }
        public double? Amount76 { get => _amount76; set => _amount76 = value; }
        public double? Amount77 { get => _amount77; set => _amount77 = value; }
        public double? Amount78 { get => _amount78; set => _amount78 = value; }
        public double? Amount79 { get => _amount79; set => _amount79 = value; }
        public double? Amount80 { get => _amount80; set => _amount80 = value; }
        public double? Amount81 { get => _amount81; set => _amount81 = value; }
        public double? Amount82 { get => _amount82; set => _amount82 = value; }
        public double? Amount83 { get => _amount83; set => _amount83 = value; }
        public double? Amount84 { get => _amount84; set => _amount84 = value; }
        public double? Amount85 { get => _amount85; set => _amount85 = value; }
        public double? Amount86 { get => _amount86; set => _amount86 = value; }
        public double? Amount87 { get => _amount87; set => _amount87 = value; }
        public double? Amount88 { get => _amount88; set => _amount88 = value; }
        public double? Amount89 { get => _amount89; set => _amount89 = value; }
        public double? Amount90 { get => _amount90; set => _amount90 = value; }
        public double? Amount91 { get => _amount91; set => _amount91 = value; }
        public double? Amount92 { get => _amount92; set => _amount92 = value; }
        public double? Amount93 { get => _amount93; set => _amount93 = value; }
        public double? Amount94 { get => _amount94; set => _amount94 = value; }
        public double? Amount95 { get => _amount95; set => _amount95 = value; }
        public double? Amount96 { get => _amount96; set => _amount96 = value; }
        public double? Amount97 { get => _amount97; set => _amount97 = value; }
        public double? Amount98 { get => _amount98; set => _amount98 = value; }
        public double? Amount99 { get => _amount99; set => _amount99 = value; }
        public double? Amount100 { get => _amount100; set => _amount100 = value; }
        public double? Amount101 { get => _amount101; set => _amount101 = value; }
        public double? Amount102 { get => _amount102; set => _amount102 = value; }
        public double? Amount103 { get => _amount103; set => _amount103 = value; }
        public double? Amount104 { get => _amount104; set => _amount104 = value; }
        public double? Amount105 { get => _amount105; set => _amount105 = value; }
        public double? Amount106 { get => _amount106; set => _amount106 = value; }
        public double? Amount107 { get => _amount107; set => _amount107 = value; }
        public double? Amount108 { get => _amount108; set => _amount108 = value; }
        public double? Amount109 { get => _amount109; set => _amount109 = value; }
        public double? Amount110 { get => _amount110; set => _amount110 = value; }
        public double? Amount111 { get => _amount111; set => _amount111 = value; }
        public double? Amount112 { get => _amount112; set => _amount112 = value; }
        public double? Amount113 { get => _amount113; set => _amount113 = value; }
        public double? Amount114 { get => _amount114; set => _amount114 = value; }
        public double? Amount115 { get => _amount115; set => _amount115 = value; }
        public double? Amount116 { get => _amount116; set => _amount116 = value; }
        public double? Amount117 { get => _amount117; set => _amount117 = value; }
        public double? Amount118 { get => _amount118; set => _amount118 = value; }
        public double? Amount119 { get => _amount119; set => _amount119 = value; }
        public double? Amount120 { get => _amount120; set => _amount120 = value; }
        public double? Amount121 { get => _amount121; set => _amount121 = value; }
        public double? Amount122 { get => _amount122; set => _amount122 = value; }
        public double? Amount123 { get => _amount123; set => _amount123 = value; }
        public double? Amount124 { get => _amount124; set => _amount124 = value; }
        public double? Amount125 { get => _amount125; set => _amount125 = value; }
        public double? Amount126 { get => _amount126; set => _amount126 = value; }
        public double? Amount127 { get => _amount127; set => _amount127 = value; }
        public double? Amount128 { get => _amount128; set => _amount128 = value; }
        public double? Amount129 { get => _amount129; set => _amount129 = value; }
        public double? Amount130 { get => _amount130; set => _amount130 = value; }
        public double? Amount131 { get => _amount131; set => _amount131 = value; }
        public double? Amount132 { get => _amount132; set => _amount132 = value; }
        public double? Amount133 { get => _amount133; set => _amount133 = value; }
        public double? Amount134 { get => _amount134; set => _amount134 = value; }
        public double? Amount135 { get => _amount135; set => _amount135 = value; }
        public double? Amount136 { get => _amount136; set => _amount136 = value; }
        public double? Amount137 { get => _amount137; set => _amount137 = value; }
        public double? Amount138 { get => _amount138; set => _amount138 = value; }
        public double? Amount139 { get => _amount139; set => _amount139 = value; }
        public double? Amount140 { get => _amount140; set => _amount140 = value; }
        public double? Amount141 { get => _amount141; set => _amount141 = value; }
        public double? Amount142 { get => _amount142; set => _amount142 = value; }
        public double? Amount143 { get => _amount143; set => _amount143 = value; }
        public double? Amount144 { get => _amount144; set => _amount144 = value; }
        public double? Amount145 { get => _amount145; set => _amount145 = value; }
        public double? Amount146 { get => _amount146; set => _amount146 = value; }
        public double? Amount147 { get => _amount147; set => _amount147 = value; }
        public double? Amount148 { get => _amount148; set => _amount148 = value; }
        public double? Amount149 { get => _amount149; set => _amount149 = value; }
        /// <summary>
        /// Final amount accessor. It follows the same get/set pattern as the other 149, so renaming
        /// any field means changing both the field and its property by hand.
        /// </summary>
        public double? Amount150 { get => _amount150; set => _amount150 = value; }
        /// <summary>
        /// Flag properties return bool? rather than bool. Reading a null flag and writing it to a
        /// non-nullable bool needs .Value, which throws InvalidOperationException when the flag is
        /// null, or GetValueOrDefault, which gives false.
        /// </summary>
        public bool? Flag1 { get => _flag1; set => _flag1 = value; }
        public bool? Flag2 { get => _flag2; set => _flag2 = value; }
        public bool? Flag3 { get => _flag3; set => _flag3 = value; }
        public bool? Flag4 { get => _flag4; set => _flag4 = value; }
        public bool? Flag5 { get => _flag5; set => _flag5 = value; }
        public bool? Flag6 { get => _flag6; set => _flag6 = value; }
        public bool? Flag7 { get => _flag7; set => _flag7 = value; }
        public bool? Flag8 { get => _flag8; set => _flag8 = value; }
        public bool? Flag9 { get => _flag9; set => _flag9 = value; }
        public bool? Flag10 { get => _flag10; set => _flag10 = value; }
        public bool? Flag11 { get => _flag11; set => _flag11 = value; }
        /// <summary>
        /// Last member of Folio1Entity. After it the class has only these accessors, with no
        /// methods that check or combine the fields.
        /// </summary>
        public bool? Flag12 { get => _flag12; set => _flag12 = value; }
    }

    /// <summary>
    /// A record of two required ints and one required short, then optional ints, optional shorts,
    /// three optional dates, nine strings and fifteen optional doubles. On a new instance the
    /// required fields read 0 and every nullable field and string reads null. The name is used as
    /// it stands.
    /// </summary>
    public class GSTITCPendingVchDetEntity
    {
        /// <summary>
        /// Non-nullable, so a fresh instance reads 0 until set. Together with Number2 and
        /// ShortValue these are the only fields that can never be null.
        /// </summary>
        private int _number1;
        private int _number2;
        /// <summary>
        /// Unlike Folio1Entity.ShortValue, this short is not nullable, so the same property name
        /// holds a different type in the two classes and code that maps between them must handle
        /// null on the Folio1Entity side.
        /// </summary>
        private short _shortValue;
        /// <summary>
        /// First of the optional ints. OptionalNumber1 through 8 come before the optional shorts
        /// and OptionalNumber9 through 11 come after them, so field order is not the same as
        /// numeric order within a group.
        /// </summary>
        private int? _optionalNumber1;
        private int? _optionalNumber2;
        private int? _optionalNumber3;
        private int? _optionalNumber4;
        private int? _optionalNumber5;
        private int? _optionalNumber6;
        private int? _optionalNumber7;
        private int? _optionalNumber8;
        /// <summary>
        /// Optional shorts behave like the ints above. Null and 0 are distinct, and any value wider
        /// than 16 bits must be cast by the caller before it can be stored.
        /// </summary>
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
        /// <summary>
        /// Continues the optional int numbering after the short fields. The numbering picks up at
        /// 9, so the eleven optional ints are split across two blocks of declarations.
        /// </summary>
        private int? _optionalNumber9;
        private int? _optionalNumber10;
        private int? _optionalNumber11;
        /// <summary>
        /// Nullable dates. Null means no date, while a non-null value carries its own DateTimeKind,
        /// which this class neither sets nor checks, so Local, Utc and Unspecified values can all
        /// end up here.
        /// </summary>
        private System.DateTime? _date1;
        private System.DateTime? _date2;
        private System.DateTime? _date3;
        /// <summary>
        /// Strings default to null, not an empty string, so a reader that calls a method such as
        /// Trim or Length on an unset Text field gets a NullReferenceException.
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
        /// Fifteen optional doubles follow the same lifted-arithmetic rule as Folio1Entity's
        /// amounts: any null operand makes a sum null unless each term is coalesced first.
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

        // Public properties over the fields above, for EF and the repositories.
        public int Number1 { get => _number1; set => _number1 = value; }
        /// <summary>
        /// The setter stores any int, negative or zero included. The class puts no bound or
        /// uniqueness rule on these numbers.
        /// </summary>
        public int Number2 { get => _number2; set => _number2 = value; }
        /// <summary>
        /// Returns the required short directly. It is never null, so a default instance reports 0.
        /// </summary>
        public short ShortValue { get => _shortValue; set => _shortValue = value; }
        /// <summary>
        /// Optional int accessors pass null through unchanged, so a caller can clear a value by
        /// setting it to null.
        /// </summary>
        public int? OptionalNumber1 { get => _optionalNumber1; set => _optionalNumber1 = value; }
        public int? OptionalNumber2 { get => _optionalNumber2; set => _optionalNumber2 = value; }
        public int? OptionalNumber3 { get => _optionalNumber3; set => _optionalNumber3 = value; }
        public int? OptionalNumber4 { get => _optionalNumber4; set => _optionalNumber4 = value; }
        public int? OptionalNumber5 { get => _optionalNumber5; set => _optionalNumber5 = value; }
        public int? OptionalNumber6 { get => _optionalNumber6; set => _optionalNumber6 = value; }
        public int? OptionalNumber7 { get => _optionalNumber7; set => _optionalNumber7 = value; }
        public int? OptionalNumber8 { get => _optionalNumber8; set => _optionalNumber8 = value; }
        /// <summary>
        /// Optional short accessors keep the same null-or-value behavior as the ints above, with
        /// only the width differing.
        /// </summary>
        public short? OptionalShort1 { get => _optionalShort1; set => _optionalShort1 = value; }
        public short? OptionalShort2 { get => _optionalShort2; set => _optionalShort2 = value; }
        public short? OptionalShort3 { get => _optionalShort3; set => _optionalShort3 = value; }
        public short? OptionalShort4 { get => _optionalShort4; set => _optionalShort4 = value; }
        public short? OptionalShort5 { get => _optionalShort5; set => _optionalShort5 = value; }
        public short? OptionalShort6 { get => _optionalShort6; set => _optionalShort6 = value; }
        public short? OptionalShort7 { get => _optionalShort7; set => _optionalShort7 = value; }
        public short? OptionalShort8 { get => _optionalShort8; set => _optionalShort8 = value; }
        public short? OptionalShort9 { get => _optionalShort9; set => _optionalShort9 = value; }
        public short? OptionalShort10 { get => _optionalShort10; set => _optionalShort10 = value; }
        public short? OptionalShort11 { get => _optionalShort11; set => _optionalShort11 = value; }
        public int? OptionalNumber9 { get => _optionalNumber9; set => _optionalNumber9 = value; }
        public int? OptionalNumber10 { get => _optionalNumber10; set => _optionalNumber10 = value; }
        public int? OptionalNumber11 { get => _optionalNumber11; set => _optionalNumber11 = value; }
        /// <summary>
        /// Date accessors return copies of the nullable struct. Calling methods such as AddDays on
        /// the result gives a new value and leaves the stored date unchanged until it is assigned
        /// back.
        /// </summary>
        public System.DateTime? Date1 { get => _date1; set => _date1 = value; }
        public System.DateTime? Date2 { get => _date2; set => _date2 = value; }
        public System.DateTime? Date3 { get => _date3; set => _date3 = value; }
        /// <summary>
        /// String accessors store the reference they are given, with no trimming or length limit.
        /// Strings are immutable, so sharing the reference cannot change this field's text from
        /// outside.
        /// </summary>
        public string Text1 { get => _text1; set => _text1 = value; }
        public string Text2 { get => _text2; set => _text2 = value; }
        public string Text3 { get => _text3; set => _text3 = value; }
        public string Text4 { get => _text4; set => _text4 = value; }
        public string Text5 { get => _text5; set => _text5 = value; }
        public string Text6 { get => _text6; set => _text6 = value; }
        public string Text7 { get => _text7; set => _text7 = value; }
        public string Text8 { get => _text8; set => _text8 = value; }
        public string Text9 { get => _text9; set => _text9 = value; }
        /// <summary>
        /// Amount accessors here work like those in Folio1Entity; a value set through one class is
        /// not linked to the other in any way.
        /// </summary>
        public double? Amount1 { get => _amount1; set => _amount1 = value; }
        public double? Amount2 { get => _amount2; set => _amount2 = value; }
        public double? Amount3 { get => _amount3; set => _amount3 = value; }
        public double? Amount4 { get => _amount4; set => _amount4 = value; }
        public double? Amount5 { get => _amount5; set => _amount5 = value; }
        public double? Amount6 { get => _amount6; set => _amount6 = value; }
        public double? Amount7 { get => _amount7; set => _amount7 = value; }
        public double? Amount8 { get => _amount8; set => _amount8 = value; }
        public double? Amount9 { get => _amount9; set => _amount9 = value; }
        public double? Amount10 { get => _amount10; set => _amount10 = value; }
        public double? Amount11 { get => _amount11; set => _amount11 = value; }
        public double? Amount12 { get => _amount12; set => _amount12 = value; }
        public double? Amount13 { get => _amount13; set => _amount13 = value; }
        public double? Amount14 { get => _amount14; set => _amount14 = value; }
        /// <summary>
        /// Last member of this class. Like the others it has no logic beyond storing and returning
        /// the field.
        /// </summary>
        public double? Amount15 { get => _amount15; set => _amount15 = value; }
    }

    /// <summary>
    /// Eight fields: seven strings and one required DateTime. A fresh instance has every string
    /// null and Date equal to DateTime.MinValue, since DateTime is a non-nullable struct.
    /// </summary>
    public class GSTOnlineActivityLogEntity
    {
        /// <summary>
        /// First string field. The class does not require it or any other string to be set, so a
        /// record can be built with only Date assigned.
        /// </summary>
        private string _text1;
        private string _text2;
        private string _text3;
        private string _text4;
        /// <summary>
        /// Non-nullable, so "never set" reads as DateTime.MinValue rather than null. A reader that
        /// needs to tell unset from set must compare against DateTime.MinValue or
        /// default(DateTime).
        /// </summary>
        private System.DateTime _date;
        private string _text5;
        private string _text6;
        private string _text7;

        // Public properties over the fields above, for EF and the repositories.
        public string Text1 { get => _text1; set => _text1 = value; }
        /// <summary>
        /// Stores the given reference as is, null included.
        /// </summary>
        public string Text2 { get => _text2; set => _text2 = value; }
        public string Text3 { get => _text3; set => _text3 = value; }
        public string Text4 { get => _text4; set => _text4 = value; }
        /// <summary>
        /// Because DateTime is a struct, this getter returns a copy and the setter replaces the
        /// whole value. There is no way to change part of the stored date in place.
        /// </summary>
        public System.DateTime Date { get => _date; set => _date = value; }
        public string Text5 { get => _text5; set => _text5 = value; }
        public string Text6 { get => _text6; set => _text6 = value; }
        /// <summary>
        /// Last accessor of GSTOnlineActivityLogEntity.
        /// </summary>
        public string Text7 { get => _text7; set => _text7 = value; }
    }

    /// <summary>
    /// A record whose fields are all non-nullable value types or strings: shorts, ints, doubles,
    /// bools and DateTimes mixed with 24 strings. Unset numbers therefore read as 0, unset bools as
    /// false and unset dates as DateTime.MinValue, so the class itself cannot record "no value" for
    /// anything but its strings.
    /// </summary>
    public class GSTR1InfoEntity
    {
        /// <summary>
        /// Non-nullable short. A fresh instance reports 0, and casting a larger int into it wraps
        /// silently in an unchecked context. For example (short)70000 becomes 4464.
        /// </summary>
        private short _shortValue1;
        private short _shortValue2;
        private short _shortValue3;
        private string _text1;
        private short _shortValue4;
        private string _text2;
        private string _text3;
        /// <summary>
        /// Non-nullable date. It starts at DateTime.MinValue, which can fall outside the range some
        /// stores or formats accept, so an instance saved without this being set may fail on write
        /// depending on the target.
        /// </summary>
        private System.DateTime _date1;
        private string _text4;
        private System.DateTime _date2;
        private string _text5;
        private string _text6;
        private string _text7;
        private string _text8;
        /// <summary>
        /// Non-nullable doubles. Summing Amount1 through Amount7 always gives a number, never null,
        /// because unset values count as 0.0.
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
        /// Plain bool, so unset and false are the same value. This differs from Folio1Entity's
        /// three-state flags.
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
        /// Non-nullable int that starts at 0. The class applies no range or uniqueness rule.
        /// </summary>
        private int _number1;
        private int _number2;
        private int _number3;
        private string _text17;
        private string _text18;
        private int _number4;
        private int _number5;
        /// <summary>
        /// Another non-nullable date that defaults to DateTime.MinValue, with the same
        /// unset-versus-set ambiguity as Date1.
        /// </summary>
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
        /// <summary>
        /// Date4 and Date5 are separate fields with no rule tying them, so nothing ensures that one
        /// comes before the other.
        /// </summary>
        private System.DateTime _date4;
        private System.DateTime _date5;
        private string _text20;
        private string _text21;
        private string _text22;
        private short _shortValue7;
        private string _text23;
        private string _text24;

        // Public properties over the fields above, for EF and the repositories.
        public short ShortValue1 { get => _shortValue1; set => _shortValue1 = value; }
        /// <summary>
        /// Accessors in this class expose the non-nullable field types directly, so a caller can
        /// never assign null to any value-typed property here.
        /// </summary>
        public short ShortValue2 { get => _shortValue2; set => _shortValue2 = value; }
        public short ShortValue3 { get => _shortValue3; set => _shortValue3 = value; }
        public string Text1 { get => _text1; set => _text1 = value; }
        public short ShortValue4 { get => _shortValue4; set => _shortValue4 = value; }
        public string Text2 { get => _text2; set => _text2 = value; }
        public string Text3 { get => _text3; set => _text3 = value; }
        /// <summary>
        /// Returns a copy of the stored DateTime. Changes need a full assignment through the
        /// setter.
        /// </summary>
        public System.DateTime Date1 { get => _date1; set => _date1 = value; }
        public string Text4 { get => _text4; set => _text4 = value; }
        public System.DateTime Date2 { get => _date2; set => _date2 = value; }
        public string Text5 { get => _text5; set => _text5 = value; }
        public string Text6 { get => _text6; set => _text6 = value; }
        public string Text7 { get => _text7; set => _text7 = value; }
        public string Text8 { get => _text8; set => _text8 = value; }
        /// <summary>
        /// Returns the stored double as is. NaN and infinity can be stored and read back unchanged.
        /// </summary>
        public double Amount1 { get => _amount1; set => _amount1 = value; }
        public double Amount2 { get => _amount2; set => _amount2 = value; }
        public double Amount3 { get => _amount3; set => _amount3 = value; }
        public double Amount4 { get => _amount4; set => _amount4 = value; }
        public double Amount5 { get => _amount5; set => _amount5 = value; }
        public double Amount6 { get => _amount6; set => _amount6 = value; }
        public double Amount7 { get => _amount7; set => _amount7 = value; }
        public string Text9 { get => _text9; set => _text9 = value; }
        /// <summary>
        /// A plain bool accessor. A value from a nullable source must be resolved, for example with
        /// ?? false, before it can be assigned.
        /// </summary>
        public bool Flag1 { get => _flag1; set => _flag1 = value; }
        public string Text10 { get => _text10; set => _text10 = value; }
        public string Text11 { get => _text11; set => _text11 = value; }
        public bool Flag2 { get => _flag2; set => _flag2 = value; }
        public bool Flag3 { get => _flag3; set => _flag3 = value; }
        public string Text12 { get => _text12; set => _text12 = value; }
        public double Amount8 { get => _amount8; set => _amount8 = value; }
        public string Text13 { get => _text13; set => _text13 = value; }
        public string Text14 { get => _text14; set => _text14 = value; }
        public bool Flag4 { get => _flag4; set => _flag4 = value; }
        public string Text15 { get => _text15; set => _text15 = value; }
        public string Text16 { get => _text16; set => _text16 = value; }
        /// <summary>
        /// Int accessors store any value, including negatives and 0.
        /// </summary>
        public int Number1 { get => _number1; set => _number1 = value; }
        public int Number2 { get => _number2; set => _number2 = value; }
        public int Number3 { get => _number3; set => _number3 = value; }
        public string Text17 { get => _text17; set => _text17 = value; }
        public string Text18 { get => _text18; set => _text18 = value; }
        public int Number4 { get => _number4; set => _number4 = value; }
        public int Number5 { get => _number5; set => _number5 = value; }
        public System.DateTime Date3 { get => _date3; set => _date3 = value; }
        public string Text19 { get => _text19; set => _text19 = value; }
        public short ShortValue5 { get => _shortValue5; set => _shortValue5 = value; }
        public short ShortValue6 { get => _shortValue6; set => _shortValue6 = value; }
        public bool Flag5 { get => _flag5; set => _flag5 = value; }
        public bool Flag6 { get => _flag6; set => _flag6 = value; }
        public bool Flag7 { get => _flag7; set => _flag7 = value; }
        public bool Flag8 { get => _flag8; set => _flag8 = value; }
        public bool Flag9 { get => _flag9; set => _flag9 = value; }
        public int Number6 { get => _number6; set => _number6 = value; }
        public int Number7 { get => _number7; set => _number7 = value; }
        public int Number8 { get => _number8; set => _number8 = value; }
        public int Number9 { get => _number9; set => _number9 = value; }
        public int Number10 { get => _number10; set => _number10 = value; }
        /// <summary>
        /// Date accessors pair with Date4 and Date5 above and share their default of
        /// DateTime.MinValue.
        /// </summary>
        public System.DateTime Date4 { get => _date4; set => _date4 = value; }
        public System.DateTime Date5 { get => _date5; set => _date5 = value; }
        public string Text20 { get => _text20; set => _text20 = value; }
        public string Text21 { get => _text21; set => _text21 = value; }
        public string Text22 { get => _text22; set => _text22 = value; }
        /// <summary>
        /// The last short accessor. Like the other shorts in this class, it is never null.
        /// </summary>
        public short ShortValue7 { get => _shortValue7; set => _shortValue7 = value; }
        public string Text23 { get => _text23; set => _text23 = value; }
        /// <summary>
        /// Final member of GSTR1InfoEntity. The string may be null, unlike the value-typed
        /// properties around it.
        /// </summary>
        public string Text24 { get => _text24; set => _text24 = value; }
    }
}
