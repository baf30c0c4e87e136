/*
 * Holds one date-wise compound discount setup keyed by COMPOUNDKEY. It has parallel above,
 * round-off and below variants of values, amounts, percentages and ledgers, for both discounts and
 * charges.
 */
namespace Controller.DTOs
{
    /// <summary>
    /// All 26 properties are strings. A plural name such as COMPOUNDLEVELS does not give a list
    /// type, so splitting any value into parts is left to the caller.
    /// </summary>
    public class CompoundDiscountsDateWise
    {
        public string COMPOUNDKEY { get; set; }
        public string COMPOUNDLEVELS { get; set; }
        public string COMPOUNDTYPES { get; set; }
        public string COMPOUNDABOVEVALUES { get; set; }
        public string COMPOUNDROUNDOFFVALUES { get; set; }
        public string COMPOUNDBELOWVALUES { get; set; }
        public string COMPOUNDABOVEAMT { get; set; }
        public string COMPOUNDROUNDOFFAMT { get; set; }
        public string COMPOUNDBELOWAMT { get; set; }
        public string COMPOUNDDISCOUNTOPAMT { get; set; }
        public string COMPOUNDDISCOUNTRDFAMT { get; set; }
        public string COMPOUNDDISCOUNTBLAMT { get; set; }
        public string COMPOUNDDISCOUNTABOVEPER { get; set; }
        public string COMPOUNDDISCOUNTROUNDOFFPER { get; set; }
        /// <summary>
        /// Each above, round-off and below triple is three separate properties with no rule tying
        /// them together, so updating one leaves the other two unchanged.
        /// </summary>
        public string COMPOUNDDISCOUNTBELOWPER { get; set; }
        public string COMPOUNDDISCOUNTABOVELEDGERS { get; set; }
        public string COMPOUNDDISCOUNTROUNDOFFLEDGERS { get; set; }
        public string COMPOUNDDISCOUNTBELOWLEDGERS { get; set; }
        public string COMPOUNDDISCOUNTPRICELEVELS { get; set; }
        public string ISCOMPOUNDDISCOUNTPERAPPLICABLE { get; set; }
        public string COMPOUNDCHARGEOPAMT { get; set; }
        public string COMPOUNDCHARGERDFAMT { get; set; }
        public string COMPOUNDCHARGEBLAMT { get; set; }
        public string COMPOUNDCHARGEABOVEPER { get; set; }
        public string COMPOUNDCHARGEROUNDOFFPER { get; set; }
        public string COMPOUNDCHARGEBELOWPER { get; set; }
    }
}
