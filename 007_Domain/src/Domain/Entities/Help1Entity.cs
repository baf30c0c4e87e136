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
    }
}
