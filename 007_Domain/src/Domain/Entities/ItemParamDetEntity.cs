using System;

namespace Domain.Entities
{
    /// <summary>
    /// The first five fields are non-nullable and read 0 or DateTime.MinValue when unset; every
    /// field after them is nullable, so null can mean "not given".
    /// </summary>
    public class ItemParamDetEntity
    {
        private DateTime date;
        private int voucherCode;
        private int itemCode;
        private short serialNo;
        private short? recordType;
        private string batchNo;
        private short? masterType;
        private short? voucherType;
        private int? accountCode;
        private short? itemSrNo;
        private short? paramSrNo;
        private int? materialCentreCode;
        /// <summary>
        /// The 13 text slots pair by number with the 13 value slots below only by naming; the class
        /// does not enforce the pairing.
        /// </summary>
        private string paramText1;
        private string paramText2;
        private string paramText3;
        private string paramText4;
        private string paramText5;
        private string paramText6;
        private string paramText7;
        private string paramText8;
        private string paramText9;
        private string paramText10;
        private string paramText11;
        private string paramText12;
        private string paramText13;
        /// <summary>
        /// Nullable so an unused parameter stays null rather than reading as 0.
        /// </summary>
        private double? paramValue1;
        private double? paramValue2;
        private double? paramValue3;
        private double? paramValue4;
        private double? paramValue5;
        private double? paramValue6;
        private double? paramValue7;
        private double? paramValue8;
        private double? paramValue9;
        private double? paramValue10;
        private double? paramValue11;
        private double? paramValue12;
        private double? paramValue13;
        private string remarks;
        /// <summary>
        /// The audit fields are all nullable and may be absent on a row.
        /// </summary>
        private int? creatorCode;
        private DateTime? modifiedOn;
        private int? modifierCode;
    }
}
