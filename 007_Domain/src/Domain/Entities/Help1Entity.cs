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

        // Public properties over the fields above, for EF and the repositories.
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
    }
}
