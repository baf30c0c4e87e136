namespace Domain.Entities
{
    /// <summary>
    /// Only private fields and no members, so values move in and out by reflection.
    /// </summary>
    public class Help2Entity
    {
        private short recordType;
        private short masterType;
        private int code;
        /// <summary>
        /// A null reference is the default when unset.
        /// </summary>
        private string value;

        // Public properties over the fields above, for EF and the repositories.
        public short RecordType { get => recordType; set => recordType = value; }
        public short MasterType { get => masterType; set => masterType = value; }
        public int Code { get => code; set => code = value; }
        public string Value { get => this.value; set => this.value = value; }
        // A name of a browse list (CBrHelp1 with RecType1 > 0: transport texts, transporters, optional field
        // values), which it reads by RECTYPE1..3; rows of no list leave them 0.
        public int RecType1 { get; set; }
        public int RecType2 { get; set; }
        public long RecType3 { get; set; }
        public string Name { get; set; }
    }
}
