namespace Domain.Entities
{
    /// <summary>
    /// Only private fields with no members, and the class is not partial, so these values are set
    /// and read only through reflection-based mapping.
    /// </summary>
    public class Help1Entity
    {
        private short recordType;
        private string nameAlias;
        private int code;
        private short masterType;
        private short status;
        private string name;
        /// <summary>
        /// Nullable codes can stay null when there is no link; the non-nullable fields above read 0
        /// when unset.
        /// </summary>
        private int? parentCode;
        private int? groupCode;
        private short? sortOrder;
        private int? linkCode;
        private string printName;
        private string alias;
        private string remarks;
        private string extraInfo;

        // Public properties over the fields above, for EF and the repositories. HELP1 is the name list the master
        // browse (CBrHelp1) reads: a row per master's name (NameOrAlias 1) and alias (2) under its browse record
        // type (RECTYPE, MasterConstants.H1_*) and master series, kept by Help1Store.
        [System.ComponentModel.DataAnnotations.Schema.Column("RecType")]
        public short RecordType { get => recordType; set => recordType = value; }
        public string NameAlias { get => nameAlias; set => nameAlias = value; }
        public int Code { get => code; set => code = value; }
        public short MasterType { get => masterType; set => masterType = value; }
        public short Status { get => status; set => status = value; }
        public string Name { get => name; set => name = value; }
        public int? ParentCode { get => parentCode; set => parentCode = value; }
        public int? GroupCode { get => groupCode; set => groupCode = value; }
        public short? SortOrder { get => sortOrder; set => sortOrder = value; }
        public int? LinkCode { get => linkCode; set => linkCode = value; }
        public string PrintName { get => printName; set => printName = value; }
        public string Alias { get => alias; set => alias = value; }
        public string Remarks { get => remarks; set => remarks = value; }
        public string ExtraInfo { get => extraInfo; set => extraInfo = value; }
        public int MasterSeries { get; set; }
        public short NameOrAlias { get; set; }
        /// <summary>The text the browse shows after the name (balances are put in at their places); blank when none.</summary>
        public string AdditionalInfo { get; set; }
        public int? DefaultMCCode { get; set; }
    }
}
