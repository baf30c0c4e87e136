/*
 * Holds who created and last changed a master, and on which machine, for the master given by
 * MasterCode. Each property stores its field as given. MasterCode is non-nullable and reads 0 when
 * unset, while MasterType and CreatorCode can be null.
 */
namespace Domain.Entities
{
    public class MastFootPrintEntity
    {
        private int masterCode;
        private string createdBy;
        private short? masterType;
        private int? creatorCode;
        private string modifiedBy;
        private string machineName;

        // Public properties over the fields above, for EF and the repositories.
        public int MasterCode { get => masterCode; set => masterCode = value; }
        public string CreatedBy { get => createdBy; set => createdBy = value; }
        public short? MasterType { get => masterType; set => masterType = value; }
        public int? CreatorCode { get => creatorCode; set => creatorCode = value; }
        public string ModifiedBy { get => modifiedBy; set => modifiedBy = value; }
        public string MachineName { get => machineName; set => machineName = value; }
    }
}
