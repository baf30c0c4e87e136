namespace Controller.Services
{
    public partial class OtherServicesExt
    {
        /// <summary>
        /// One mapped field of a voucher import format, as the import screens read it: the field's
        /// name and caption, its kind (FldType: 2 header, 3/10 body, 5 bill sundry), its order and
        /// the Excel column letter it is read from.
        /// </summary>
        public partial class ImportVchFormatField
        {
            public int SrNo { get; set; }
            public string FldName { get => fieldName; set => fieldName = value; }
            public string FldCaption { get => caption; set => caption = value; }
            public int FldType { get; set; }
            public string ExcelColValue { get; set; }
        }

        /// <summary>One mapped column of a bank statement import format (same members as the voucher import field).</summary>
        public partial class ImportBankStatementFormatField
        {
            public int SrNo { get; set; }
            public string FldName { get => fieldName; set => fieldName = value; }
            public string FldCaption { get => caption; set => caption = value; }
            public int FldType { get; set; }
            public string ExcelColValue { get; set; }
        }
    }
}
