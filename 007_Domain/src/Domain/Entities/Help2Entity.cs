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
    }
}
