/*
 * Holds one row of parameter details for an item on a voucher. It carries the voucher date and
 * code, the item code and a serial number, then optional context (record, master and voucher
 * types, account, item and parameter serials, material centre, batch), 13 text and 13 numeric
 * parameter slots, remarks and audit fields. Each property stores into its private field with no
 * check. Date, VoucherCode, ItemCode and SerialNo are the only non-nullable value members, so they
 * read 0 or DateTime.MinValue when unset, while every other value-typed member can be null.
 */
using System;

namespace Domain.Entities
{
    public class ItemParamDetEntity
    {
        private DateTime date;
        private int voucherCode;
        private int itemCode;
        private short serialNo;
        /// <summary>
        /// Nullable, so null means nothing was stored, which differs from 0; the same holds for
        /// every short?, int? and double? member that follows.
        /// </summary>
        private short? recordType;
        private string batchNo;
        private short? masterType;
        private short? voucherType;
        private int? accountCode;
        private short? itemSrNo;
        private short? paramSrNo;
        private int? materialCentreCode;
        /// <summary>
        /// Thirteen text slots. The class keeps no link between ParamTextN and ParamValueN, so
        /// which slot carries which parameter is decided by the code that fills and reads them.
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
        /// Numeric slots are nullable doubles, so an empty slot reads as null. Lifted addition
        /// gives null if either side is null: ParamValue1 = 2.5 plus an unset ParamValue2 is null,
        /// not 2.5.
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
        /// The class does not fill the audit fields, so they stay null until a caller sets them.
        /// Only a creator code sits beside the modifier code and modified time; there is no
        /// creation time.
        /// </summary>
        private int? creatorCode;
        private DateTime? modifiedOn;
        private int? modifierCode;

        // Public properties over the fields above, for EF and the repositories.
        public DateTime Date { get => date; set => date = value; }
        public int VoucherCode { get => voucherCode; set => voucherCode = value; }
        public int ItemCode { get => itemCode; set => itemCode = value; }
        /// <summary>
        /// Held as a short, so it runs up to 32767; together with Date, VoucherCode and ItemCode it
        /// is one of the four members that can never be null.
        /// </summary>
        public short SerialNo { get => serialNo; set => serialNo = value; }
        public short? RecordType { get => recordType; set => recordType = value; }
        public string BatchNo { get => batchNo; set => batchNo = value; }
        public short? MasterType { get => masterType; set => masterType = value; }
        public short? VoucherType { get => voucherType; set => voucherType = value; }
        public int? AccountCode { get => accountCode; set => accountCode = value; }
        public short? ItemSrNo { get => itemSrNo; set => itemSrNo = value; }
        public short? ParamSrNo { get => paramSrNo; set => paramSrNo = value; }
        public int? MaterialCentreCode { get => materialCentreCode; set => materialCentreCode = value; }
        public string ParamText1 { get => paramText1; set => paramText1 = value; }
        public string ParamText2 { get => paramText2; set => paramText2 = value; }
        public string ParamText3 { get => paramText3; set => paramText3 = value; }
        public string ParamText4 { get => paramText4; set => paramText4 = value; }
        public string ParamText5 { get => paramText5; set => paramText5 = value; }
        public string ParamText6 { get => paramText6; set => paramText6 = value; }
        public string ParamText7 { get => paramText7; set => paramText7 = value; }
        public string ParamText8 { get => paramText8; set => paramText8 = value; }
        public string ParamText9 { get => paramText9; set => paramText9 = value; }
        public string ParamText10 { get => paramText10; set => paramText10 = value; }
        public string ParamText11 { get => paramText11; set => paramText11 = value; }
        public string ParamText12 { get => paramText12; set => paramText12 = value; }
        public string ParamText13 { get => paramText13; set => paramText13 = value; }
        public double? ParamValue1 { get => paramValue1; set => paramValue1 = value; }
        public double? ParamValue2 { get => paramValue2; set => paramValue2 = value; }
        public double? ParamValue3 { get => paramValue3; set => paramValue3 = value; }
        public double? ParamValue4 { get => paramValue4; set => paramValue4 = value; }
        public double? ParamValue5 { get => paramValue5; set => paramValue5 = value; }
        public double? ParamValue6 { get => paramValue6; set => paramValue6 = value; }
        public double? ParamValue7 { get => paramValue7; set => paramValue7 = value; }
        public double? ParamValue8 { get => paramValue8; set => paramValue8 = value; }
        public double? ParamValue9 { get => paramValue9; set => paramValue9 = value; }
        public double? ParamValue10 { get => paramValue10; set => paramValue10 = value; }
        public double? ParamValue11 { get => paramValue11; set => paramValue11 = value; }
        public double? ParamValue12 { get => paramValue12; set => paramValue12 = value; }
        public double? ParamValue13 { get => paramValue13; set => paramValue13 = value; }
        public string Remarks { get => remarks; set => remarks = value; }
        public int? CreatorCode { get => creatorCode; set => creatorCode = value; }
        public DateTime? ModifiedOn { get => modifiedOn; set => modifiedOn = value; }
        public int? ModifierCode { get => modifierCode; set => modifierCode = value; }
    }
}
