using System;

namespace Domain.Entities
{
    /// <summary>
    /// Numbered slots (linkCode, value, option, flag, text, customField) carry meaning by position
    /// alone; renumbering or reordering them changes which data each holds.
    /// </summary>
    public class Master1Entity
    {
        /// <summary>
        /// code and masterType are the only non-nullable scalars; every other scalar field is
        /// nullable so a blank slot stays null.
        /// </summary>
        private int code;
        private short masterType;
        private string name;
        private string alias;
        private string printName;
        private int? parentGroupCode;
        /// <summary>
        /// Twelve link slots, all nullable; null means no link rather than code 0.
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
        /// Twenty-six nullable numeric slots; a null is distinct from a stored 0.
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
        /// Thirty-two nullable short options; the allowed values are not defined in this class.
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
        /// Forty-one tri-state flags: true, false, or null when never set.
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
        private int? sourceCode;
        private int? branchCode;
        private string notes1;
        private string notes2;
        private string notes3;
        private string createdBy;
        /// <summary>
        /// Each audit timestamp is nullable and paired by name with its "By" string; the class does
        /// not require both to be set together.
        /// </summary>
        private DateTime? createdOn;
        private string modifiedBy;
        private DateTime? modifiedOn;
        private string approvedBy;
        private DateTime? approvedOn;
        /// <summary>
        /// approvalStatus and isApproved are separate fields with no rule here keeping them in
        /// agreement.
        /// </summary>
        private short? approvalStatus;
        private bool? isApproved;
        private string approvalRemarks;
        /// <summary>
        /// syncStatus and isSynced are likewise stored independently.
        /// </summary>
        private short? syncStatus;
        private bool? isSynced;
        private string syncRemarks;
        private bool? isLocked;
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
        private bool? isHidden;
        /// <summary>
        /// isHidden, isDeleted and recordStatus are independent; nothing here orders or combines
        /// them.
        /// </summary>
        private bool? isDeleted;
        private short? recordStatus;
        private string customField1;
        private string customField2;
        private string customField3;
        private string customField4;
        private string customField5;
        private string customField6;
        /// <summary>
        /// A reference to another entity, null until assigned.
        /// </summary>
        private MasterAddressInfoEntity addressInfo;
    }
}
