/*
 * Carries what goes out to save a head-office configuration and what comes back. The request
 * repeats the load result's fields except BranchName and adds eight bool log options, all false
 * unless set. HeadOfficeConfigSaveResult pairs a Saved flag with a Message string, which is null
 * when nothing assigns it.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class HeadOfficeConfigSaveRequest
    {
        public long BranchRefId { get; set; }
        public long MasterRefId { get; set; }
        public string BranchCode { get; set; }
        public long CashRefId { get; set; }
        public bool DataSaved { get; set; }
        public HoBoSyncConfigDTO HoBoSyncConfig { get; set; }
        public List<MasterSyncGridRow> MasterSyncRows { get; set; }
        public List<VoucherSyncGridRow> VoucherSyncRows { get; set; }
        public bool SetSystemSuccessLog { get; set; }
        public bool CanLogSyncInLogV3Tb { get; set; }
        public bool CanUseOldIngresTables { get; set; }
        public bool CreateIngressLog { get; set; }
        public bool FilterLogByVchType { get; set; }
        public bool SetSystemErrorLog { get; set; }
        public bool CreateEgressLog { get; set; }
        public bool FilterLogByMaster { get; set; }
    }

    public partial class HeadOfficeConfigSaveResult
    {
        public bool Saved { get; set; }
        public string Message { get; set; }
    }
}
