/*
 * Groups the sync settings: a UseHOBOSync switch, SyncRightDTO lists for masters and vouchers, and
 * four DirectionalFlagDTO settings. The lists and flag objects start as null, and nothing here
 * fills them when UseHOBOSync is true.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class HoBoSyncConfigDTO
    {
        public bool UseHOBOSync { get; set; }
        public List<SyncRightDTO> MasterSyncRights { get; set; }
        public List<SyncRightDTO> VoucherSyncRights { get; set; }
        public DirectionalFlagDTO OpRsIncoming { get; set; }
        public DirectionalFlagDTO OpRsOutgoing { get; set; }
        public DirectionalFlagDTO TransferLimitSyncFromHO { get; set; }
        public DirectionalFlagDTO DailyLicRenewalCheckFromHO { get; set; }
    }
}
