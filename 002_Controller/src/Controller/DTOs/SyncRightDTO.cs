/*
 * Holds one app user's sync rights for an entity kind: a serial number, a mobile code, and
 * separate view, add, edit and delete flags.
 */
using Domain.Enums;

namespace Controller.DTOs
{
    public partial class SyncRightDTO
    {
        public SyncEntityKind EntityKind { get; set; }
        public int P_SrNo { get; set; }
        public string P_MobileCode { get; set; }
        public long F_AppUserID { get; set; }
        public bool F_ViewAll { get; set; }
        public bool F_AddAll { get; set; }
        public bool F_EditAll { get; set; }
        public bool F_DeleteAll { get; set; }
    }
}
