/*
 * Describes one charge definition that mixes nullable numeric codes with text fields; a null byte,
 * int or short lets an absent value be told apart from zero.
 */
namespace Controller.DTOs
{
    public class ChargesTable
    {
        public string ChargesName { get; set; }
        public string ModeFlag { get; set; }
        public string DocTypePic { get; set; }
        public byte? CalcType { get; set; }
        public int? POSTING { get; set; }
        public string CALCSTAGE { get; set; }
        public int? PRODCLASSREF { get; set; }
        public byte? Tax { get; set; }
        public byte? ITCFlag { get; set; }
        public byte? ITCNature { get; set; }
        /// <summary>
        /// PERCENTAGE, AMOUNT and CALCPERCENT are strings, not numbers, so they must be parsed
        /// before any calculation.
        /// </summary>
        public string PERCENTAGE { get; set; }
        public string AMOUNT { get; set; }
        public bool? OTHERCHARGE { get; set; }
        public byte? NatureTaxType { get; set; }
        public string ChargeType { get; set; }
        public int? CALCONCOLUMN { get; set; }
        public string CALCPERCENT { get; set; }
        public string TAXTABLE { get; set; }
        public short? BASEUOM { get; set; }
        public string ITCALLOCKEY { get; set; }
        public string ITCCLTYPE { get; set; }
    }
}
