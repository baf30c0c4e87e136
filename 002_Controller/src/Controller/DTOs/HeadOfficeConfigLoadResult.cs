/*
 * Returns a loaded head-office configuration: branch references, code and name, the sync settings
 * and the master and voucher grid rows. Every field except BranchName has a same-named, same-typed
 * counterpart in HeadOfficeConfigSaveRequest, so a loaded result can be copied into a save request
 * field by field.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class HeadOfficeConfigLoadResult
    {
        public long BranchRefId { get; set; }
        public string BranchCode { get; set; }
        public long MasterRefId { get; set; }
        public string BranchName { get; set; }
        public long CashRefId { get; set; }
        public bool DataSaved { get; set; }
        public HoBoSyncConfigDTO HoBoSyncConfig { get; set; }
        public List<MasterSyncGridRow> MasterSyncRows { get; set; }
        public List<VoucherSyncGridRow> VoucherSyncRows { get; set; }
    }
}
