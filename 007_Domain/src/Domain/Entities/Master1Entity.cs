/*
 * Holds one master record: code, master type, name, alias, print name and parent group code, then
 * numbered slots of each kind (12 link codes, 26 numbers, 32 short options, 41 flags, 12 texts),
 * to which the class gives no fixed meaning. After them come source and branch codes, three notes,
 * creation, change, approval and sync details, lock, hidden and deleted markers, a record status,
 * six custom strings and an attached MasterAddressInfoEntity. Every property but I20 and I21 reads
 * and writes its private field with no check, so members can be set in any order. The class is
 * partial.
 */
using System;

namespace Domain.Entities
{
    public partial class Master1Entity
    {
        /// <summary>
        /// Code and MasterType are the only non-nullable value members, so a new instance reads
        /// them as 0 until they are set, while every other value member starts as null.
        /// </summary>
        private int code;
        private short masterType;
        /// <summary>
        /// Three separate strings. Nothing here copies Name into PrintName or Alias, so each must
        /// be set on its own, and any that is not set stays null.
        /// </summary>
        private string name;
        private string alias;
        private string printName;
        /// <summary>
        /// Nullable, so null means no parent is stored, which differs from a parent code of 0.
        /// </summary>
        private int? parentGroupCode;
        /// <summary>
        /// Twelve nullable int link slots, LinkCode1 to LinkCode12. The class gives no slot a fixed
        /// meaning, so which one holds what is decided by the code that fills and reads it.
        /// </summary>
        private int? linkCode1;
        private int? linkCode2;
        private int? linkCode3;
        private int? linkCode4;
        private int? linkCode5;
        private int? linkCode6;
        private int? linkCode7;
        private int? linkCode8;
        private int? linkCode9;
        private int? linkCode10;
        private int? linkCode11;
        private int? linkCode12;
        /// <summary>
        /// Twenty-six nullable double slots. A null slot is empty, and lifted addition gives null
        /// if any side is null, so Value1 = 5 plus an unset Value2 is null, not 5.
        /// </summary>
        private double? value1;
        private double? value2;
        private double? value3;
        private double? value4;
        private double? value5;
        private double? value6;
        private double? value7;
        private double? value8;
        private double? value9;
        private double? value10;
        private double? value11;
        private double? value12;
        private double? value13;
        private double? value14;
        private double? value15;
        private double? value16;
        private double? value17;
        private double? value18;
        private double? value19;
        private double? value20;
        private double? value21;
        private double? value22;
        private double? value23;
        private double? value24;
        private double? value25;
        private double? value26;
        /// <summary>
        /// Thirty-two nullable short slots. A value outside the short range, such as 40000, cannot
        /// be assigned without an explicit cast, which in an unchecked context wraps it to -25536.
        /// </summary>
        private short? option1;
        private short? option2;
        private short? option3;
        private short? option4;
        private short? option5;
        private short? option6;
        private short? option7;
        private short? option8;
        private short? option9;
        private short? option10;
        private short? option11;
        private short? option12;
        private short? option13;
        private short? option14;
        private short? option15;
        private short? option16;
        private short? option17;
        private short? option18;
        private short? option19;
        private short? option20;
        private short? option21;
        private short? option22;
        private short? option23;
        private short? option24;
        private short? option25;
        private short? option26;
        private short? option27;
        private short? option28;
        private short? option29;
        private short? option30;
        private short? option31;
        private short? option32;
        /// <summary>
        /// Forty-one nullable bool slots, each with three states. A test like Flag1 == true treats
        /// null as false, while Flag1 != false treats null as true, so the two tests disagree on an
        /// unset flag.
        /// </summary>
        private bool? flag1;
        private bool? flag2;
        private bool? flag3;
        private bool? flag4;
        private bool? flag5;
        private bool? flag6;
        private bool? flag7;
        private bool? flag8;
        private bool? flag9;
        private bool? flag10;
        private bool? flag11;
        private bool? flag12;
        private bool? flag13;
        private bool? flag14;
        private bool? flag15;
        private bool? flag16;
        private bool? flag17;
        private bool? flag18;
        private bool? flag19;
        private bool? flag20;
        private bool? flag21;
        private bool? flag22;
        private bool? flag23;
        private bool? flag24;
        private bool? flag25;
        private bool? flag26;
        private bool? flag27;
        private bool? flag28;
        private bool? flag29;
        private bool? flag30;
        private bool? flag31;
        private bool? flag32;
        private bool? flag33;
        private bool? flag34;
        private bool? flag35;
        private bool? flag36;
        private bool? flag37;
        private bool? flag38;
        private bool? flag39;
        private bool? flag40;
        private bool? flag41;
        /// <summary>
        /// Nullable codes, so null means no source or branch is recorded, which differs from a code
        /// of 0.
        /// </summary>
        private int? sourceCode;
        private int? branchCode;
        /// <summary>
        /// Three free note strings, null until set; this class puts no length limit on them.
        /// </summary>
        private string notes1;
        private string notes2;
        private string notes3;
        /// <summary>
        /// The audit names are strings and the times are nullable DateTime. The class fills none of
        /// them, so CreatedOn and ModifiedOn stay null until a caller sets them.
        /// </summary>
        private string createdBy;
        private DateTime? createdOn;
        private string modifiedBy;
        private DateTime? modifiedOn;
        /// <summary>
        /// Approval is held in several members at once: ApprovedBy, ApprovedOn, ApprovalStatus,
        /// IsApproved and ApprovalRemarks. Nothing here keeps them in step, so each reader sees
        /// only what its writer stored in that member.
        /// </summary>
        private string approvedBy;
        private DateTime? approvedOn;
        private short? approvalStatus;
        private bool? isApproved;
        private string approvalRemarks;
        /// <summary>
        /// Sync state is likewise split across SyncStatus, IsSynced and SyncRemarks, each set on
        /// its own.
        /// </summary>
        private short? syncStatus;
        private bool? isSynced;
        private string syncRemarks;
        /// <summary>
        /// Stored as a value only; no setter in this class reads it.
        /// </summary>
        private bool? isLocked;
        /// <summary>
        /// Twelve string slots, Text1 to Text12, as open in meaning as the numbered slots above;
        /// unset ones are null, not empty strings.
        /// </summary>
        private string text1;
        private string text2;
        private string text3;
        private string text4;
        private string text5;
        private string text6;
        private string text7;
        private string text8;
        private string text9;
        private string text10;
        private string text11;
        private string text12;
        /// <summary>
        /// Nullable flags stored next to RecordStatus, and none of the three is derived from
        /// another. A reader that filters hidden or deleted rows must decide how null is treated.
        /// </summary>
        private bool? isHidden;
        private bool? isDeleted;
        private short? recordStatus;
        /// <summary>
        /// Six more free strings, CustomField1 to CustomField6, stored as given.
        /// </summary>
        private string customField1;
        private string customField2;
        private string customField3;
        private string customField4;
        private string customField5;
        private string customField6;
        /// <summary>
        /// A reference to a MasterAddressInfoEntity, null until set. The getter returns the same
        /// object that was assigned, so changes made through it show up here.
        /// </summary>
        private MasterAddressInfoEntity addressInfo;

        // Public properties over the fields above, for EF and the repositories.
        public int Code { get => code; set => code = value; }
        public short MasterType { get => masterType; set => masterType = value; }
        public string Name { get => name; set => name = value; }
        public string Alias { get => alias; set => alias = value; }
        public string PrintName { get => printName; set => printName = value; }
        /// <summary>
        /// Returns the nullable field as is, so a test of ParentGroupCode &gt; 0 is false for null
        /// as well as for 0 and negatives.
        /// </summary>
        public int? ParentGroupCode { get => parentGroupCode; set => parentGroupCode = value; }
        public int? LinkCode1 { get => linkCode1; set => linkCode1 = value; }
        public int? LinkCode2 { get => linkCode2; set => linkCode2 = value; }
        public int? LinkCode3 { get => linkCode3; set => linkCode3 = value; }
        public int? LinkCode4 { get => linkCode4; set => linkCode4 = value; }
        public int? LinkCode5 { get => linkCode5; set => linkCode5 = value; }
        public int? LinkCode6 { get => linkCode6; set => linkCode6 = value; }
        public int? LinkCode7 { get => linkCode7; set => linkCode7 = value; }
        public int? LinkCode8 { get => linkCode8; set => linkCode8 = value; }
        public int? LinkCode9 { get => linkCode9; set => linkCode9 = value; }
        public int? LinkCode10 { get => linkCode10; set => linkCode10 = value; }
        public int? LinkCode11 { get => linkCode11; set => linkCode11 = value; }
        public int? LinkCode12 { get => linkCode12; set => linkCode12 = value; }
        /// <summary>
        /// Passes the nullable value straight through; a reader that needs a plain number must
        /// choose a fallback, such as Value1 ?? 0.
        /// </summary>
        public double? Value1 { get => value1; set => value1 = value; }
        public double? Value2 { get => value2; set => value2 = value; }
        public double? Value3 { get => value3; set => value3 = value; }
        public double? Value4 { get => value4; set => value4 = value; }
        public double? Value5 { get => value5; set => value5 = value; }
        public double? Value6 { get => value6; set => value6 = value; }
        public double? Value7 { get => value7; set => value7 = value; }
        public double? Value8 { get => value8; set => value8 = value; }
        public double? Value9 { get => value9; set => value9 = value; }
        public double? Value10 { get => value10; set => value10 = value; }
        public double? Value11 { get => value11; set => value11 = value; }
        public double? Value12 { get => value12; set => value12 = value; }
        public double? Value13 { get => value13; set => value13 = value; }
        public double? Value14 { get => value14; set => value14 = value; }
        public double? Value15 { get => value15; set => value15 = value; }
        public double? Value16 { get => value16; set => value16 = value; }
        public double? Value17 { get => value17; set => value17 = value; }
        public double? Value18 { get => value18; set => value18 = value; }
        public double? Value19 { get => value19; set => value19 = value; }
        public double? Value20 { get => value20; set => value20 = value; }
        public double? Value21 { get => value21; set => value21 = value; }
        public double? Value22 { get => value22; set => value22 = value; }
        public double? Value23 { get => value23; set => value23 = value; }
        public double? Value24 { get => value24; set => value24 = value; }
        public double? Value25 { get => value25; set => value25 = value; }
        public double? Value26 { get => value26; set => value26 = value; }
        /// <summary>
        /// Stored as given, with no range check beyond what short allows.
        /// </summary>
        public short? Option1 { get => option1; set => option1 = value; }
        public short? Option2 { get => option2; set => option2 = value; }
        public short? Option3 { get => option3; set => option3 = value; }
        public short? Option4 { get => option4; set => option4 = value; }
        public short? Option5 { get => option5; set => option5 = value; }
        public short? Option6 { get => option6; set => option6 = value; }
        public short? Option7 { get => option7; set => option7 = value; }
        public short? Option8 { get => option8; set => option8 = value; }
        public short? Option9 { get => option9; set => option9 = value; }
        public short? Option10 { get => option10; set => option10 = value; }
        public short? Option11 { get => option11; set => option11 = value; }
        public short? Option12 { get => option12; set => option12 = value; }
        public short? Option13 { get => option13; set => option13 = value; }
        public short? Option14 { get => option14; set => option14 = value; }
        public short? Option15 { get => option15; set => option15 = value; }
        public short? Option16 { get => option16; set => option16 = value; }
        public short? Option17 { get => option17; set => option17 = value; }
        public short? Option18 { get => option18; set => option18 = value; }
        public short? Option19 { get => option19; set => option19 = value; }
        public short? Option20 { get => option20; set => option20 = value; }
        public short? Option21 { get => option21; set => option21 = value; }
        public short? Option22 { get => option22; set => option22 = value; }
        public short? Option23 { get => option23; set => option23 = value; }
        public short? Option24 { get => option24; set => option24 = value; }
        public short? Option25 { get => option25; set => option25 = value; }
        public short? Option26 { get => option26; set => option26 = value; }
        public short? Option27 { get => option27; set => option27 = value; }
        public short? Option28 { get => option28; set => option28 = value; }
        public short? Option29 { get => option29; set => option29 = value; }
        public short? Option30 { get => option30; set => option30 = value; }
        public short? Option31 { get => option31; set => option31 = value; }
        public short? Option32 { get => option32; set => option32 = value; }
        /// <summary>
        /// Three-state like its field; Flag1.GetValueOrDefault() reads null as false.
        /// </summary>
        public bool? Flag1 { get => flag1; set => flag1 = value; }
        public bool? Flag2 { get => flag2; set => flag2 = value; }
        public bool? Flag3 { get => flag3; set => flag3 = value; }
        public bool? Flag4 { get => flag4; set => flag4 = value; }
        public bool? Flag5 { get => flag5; set => flag5 = value; }
        public bool? Flag6 { get => flag6; set => flag6 = value; }
        public bool? Flag7 { get => flag7; set => flag7 = value; }
        public bool? Flag8 { get => flag8; set => flag8 = value; }
        public bool? Flag9 { get => flag9; set => flag9 = value; }
        public bool? Flag10 { get => flag10; set => flag10 = value; }
        public bool? Flag11 { get => flag11; set => flag11 = value; }
        public bool? Flag12 { get => flag12; set => flag12 = value; }
        public bool? Flag13 { get => flag13; set => flag13 = value; }
        public bool? Flag14 { get => flag14; set => flag14 = value; }
        public bool? Flag15 { get => flag15; set => flag15 = value; }
        public bool? Flag16 { get => flag16; set => flag16 = value; }
        public bool? Flag17 { get => flag17; set => flag17 = value; }
        public bool? Flag18 { get => flag18; set => flag18 = value; }
        public bool? Flag19 { get => flag19; set => flag19 = value; }
        public bool? Flag20 { get => flag20; set => flag20 = value; }
        public bool? Flag21 { get => flag21; set => flag21 = value; }
        public bool? Flag22 { get => flag22; set => flag22 = value; }
        public bool? Flag23 { get => flag23; set => flag23 = value; }
        public bool? Flag24 { get => flag24; set => flag24 = value; }
        public bool? Flag25 { get => flag25; set => flag25 = value; }
        public bool? Flag26 { get => flag26; set => flag26 = value; }
        public bool? Flag27 { get => flag27; set => flag27 = value; }
        public bool? Flag28 { get => flag28; set => flag28 = value; }
        public bool? Flag29 { get => flag29; set => flag29 = value; }
        public bool? Flag30 { get => flag30; set => flag30 = value; }
        public bool? Flag31 { get => flag31; set => flag31 = value; }
        public bool? Flag32 { get => flag32; set => flag32 = value; }
        public bool? Flag33 { get => flag33; set => flag33 = value; }
        public bool? Flag34 { get => flag34; set => flag34 = value; }
        public bool? Flag35 { get => flag35; set => flag35 = value; }
        public bool? Flag36 { get => flag36; set => flag36 = value; }
        public bool? Flag37 { get => flag37; set => flag37 = value; }
        public bool? Flag38 { get => flag38; set => flag38 = value; }
        public bool? Flag39 { get => flag39; set => flag39 = value; }
        public bool? Flag40 { get => flag40; set => flag40 = value; }
        public bool? Flag41 { get => flag41; set => flag41 = value; }
        public int? SourceCode { get => sourceCode; set => sourceCode = value; }
        public int? BranchCode { get => branchCode; set => branchCode = value; }
        public string Notes1 { get => notes1; set => notes1 = value; }
        public string Notes2 { get => notes2; set => notes2 = value; }
        public string Notes3 { get => notes3; set => notes3 = value; }
        public string CreatedBy { get => createdBy; set => createdBy = value; }
        /// <summary>
        /// Nullable, so an unset creation time reads as null instead of DateTime.MinValue.
        /// </summary>
        public DateTime? CreatedOn { get => createdOn; set => createdOn = value; }
        public string ModifiedBy { get => modifiedBy; set => modifiedBy = value; }
        public DateTime? ModifiedOn { get => modifiedOn; set => modifiedOn = value; }
        public string ApprovedBy { get => approvedBy; set => approvedBy = value; }
        public DateTime? ApprovedOn { get => approvedOn; set => approvedOn = value; }
        public short? ApprovalStatus { get => approvalStatus; set => approvalStatus = value; }
        /// <summary>
        /// Read on its own, it says nothing about ApprovalStatus, which is stored separately.
        /// </summary>
        public bool? IsApproved { get => isApproved; set => isApproved = value; }
        public string ApprovalRemarks { get => approvalRemarks; set => approvalRemarks = value; }
        public short? SyncStatus { get => syncStatus; set => syncStatus = value; }
        public bool? IsSynced { get => isSynced; set => isSynced = value; }
        public string SyncRemarks { get => syncRemarks; set => syncRemarks = value; }
        public bool? IsLocked { get => isLocked; set => isLocked = value; }
        public string Text1 { get => text1; set => text1 = value; }
        public string Text2 { get => text2; set => text2 = value; }
        public string Text3 { get => text3; set => text3 = value; }
        public string Text4 { get => text4; set => text4 = value; }
        public string Text5 { get => text5; set => text5 = value; }
        public string Text6 { get => text6; set => text6 = value; }
        public string Text7 { get => text7; set => text7 = value; }
        public string Text8 { get => text8; set => text8 = value; }
        public string Text9 { get => text9; set => text9 = value; }
        public string Text10 { get => text10; set => text10 = value; }
        public string Text11 { get => text11; set => text11 = value; }
        public string Text12 { get => text12; set => text12 = value; }
        public bool? IsHidden { get => isHidden; set => isHidden = value; }
        /// <summary>
        /// A row marked deleted is still an ordinary object here; leaving it out of a list is up to
        /// the reader.
        /// </summary>
        public bool? IsDeleted { get => isDeleted; set => isDeleted = value; }
        /// <summary>
        /// A nullable short kept apart from IsHidden and IsDeleted.
        /// </summary>
        public short? RecordStatus { get => recordStatus; set => recordStatus = value; }
        public string CustomField1 { get => customField1; set => customField1 = value; }
        public string CustomField2 { get => customField2; set => customField2 = value; }
        public string CustomField3 { get => customField3; set => customField3 = value; }
        public string CustomField4 { get => customField4; set => customField4 = value; }
        public string CustomField5 { get => customField5; set => customField5 = value; }
        public string CustomField6 { get => customField6; set => customField6 = value; }
        public MasterAddressInfoEntity AddressInfo { get => addressInfo; set => addressInfo = value; }

        // Integer columns the Schedule III tagging screen reads by these names.
        public int? I20 { get; set; }
        /// <summary>
        /// Like I20, an auto-property with a compiler-made field rather than one from the list
        /// above; it is nullable, so an unset value reads as null, not 0.
        /// </summary>
        public int? I21 { get; set; }
    }
}
