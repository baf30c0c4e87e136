/*
 * Holds one date-wise compound markup and markdown setup keyed by COMPOUNDMARKUPKEY. It has above,
 * round-off and below variants of amounts, percentages, values and ledgers.
 */
namespace Controller.DTOs
{
    /// <summary>
    /// All 26 properties are strings, so level, type and amount text is kept exactly as assigned,
    /// and any parsing falls to the caller.
    /// </summary>
    public class CompoundMarkupsDateWise
    {
        public string COMPOUNDLEVELS { get; set; }
        public string COMPOUNDABOVEAMT { get; set; }
        public string COMPOUNDROUNDOFFAMT { get; set; }
        public string COMPOUNDBELOWAMT { get; set; }
        public string COMPOUNDABOVEPER { get; set; }
        public string COMPOUNDROUNDOFFPER { get; set; }
        public string COMPOUNDBELOWPER { get; set; }
        public string COMPOUNDABOVEVALUES { get; set; }
        public string COMPOUNDROUNDOFFVALUES { get; set; }
        public string COMPOUNDBELOWVALUES { get; set; }
        public string COMPOUNDABOVELEDGER { get; set; }
        public string COMPOUNDROUNDOFFLEDGER { get; set; }
        public string COMPOUNDBELOWLEDGER { get; set; }
        public string COMPOUNDPRICELEVEL { get; set; }
        /// <summary>
        /// ISCOMPOUNDMARKUPPER looks like a yes/no switch but is a string, so its meaning depends
        /// on whatever text the filling code writes.
        /// </summary>
        public string ISCOMPOUNDMARKUPPER { get; set; }
        public string COMPOUNDTYPES { get; set; }
        public string COMPOUNDMARKUPKEY { get; set; }
        public string COMPOUNDMARKDOWNOPAMT { get; set; }
        public string COMPOUNDMARKDOWNRDFAMT { get; set; }
        public string COMPOUNDMARKDOWNBLAMT { get; set; }
        public string COMPOUNDMARKDOWNABOVEPER { get; set; }
        public string COMPOUNDMARKDOWNBELOWPER { get; set; }
        public string COMPOUNDMARKDOWNROUNDOFFPER { get; set; }
        public string COMPOUNDMARKDOWNABOVELEDGERS { get; set; }
        public string COMPOUNDMARKDOWNBELOWLEDGERS { get; set; }
        public string COMPOUNDMARKDOWNROUNDOFFLEDGERS { get; set; }
    }
}
