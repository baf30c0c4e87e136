namespace Domain.Entities
{
    /// <summary>
    /// masterCode is the only non-nullable field; the rest may be missing.
    /// </summary>
    public class MastFootPrintEntity
    {
        private int masterCode;
        private string createdBy;
        private short? masterType;
        private int? creatorCode;
        private string modifiedBy;
        private string machineName;
    }
}
