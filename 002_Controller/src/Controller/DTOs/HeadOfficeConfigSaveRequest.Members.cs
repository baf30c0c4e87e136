using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The HeadOfficeConfigSaveRequest members the program reads and sets.
    /// </summary>
    public partial class HeadOfficeConfigSaveRequest
    {
        public bool AccOpBalBO { get; set; }
        public bool AccOpBalHO { get; set; }
        public bool BankRecoBO { get; set; }
        public bool BankRecoHO { get; set; }
        public bool CCOpBalBO { get; set; }
        public bool CCOpBalHO { get; set; }
        public bool EnableDataSync { get; set; }
        public object ExistingBlob { get; set; }
        public bool ItemOpBalBO { get; set; }
        public bool ItemOpBalHO { get; set; }
        public HoBoSyncConfigDTO LoadedConfig { get => HoBoSyncConfig; set => HoBoSyncConfig = value; }
        public long Stamp { get; set; }
        public int VchSeriesGrpCode { get; set; }
        public List<MasterSyncGridRow> VisibleMasters { get => MasterSyncRows; set => MasterSyncRows = value; }
        public List<VoucherSyncGridRow> VisibleVouchers { get => VoucherSyncRows; set => VoucherSyncRows = value; }
    }

    public partial class HeadOfficeConfigSaveResult
    {
        public bool Success { get => Saved; set => Saved = value; }
        public string Error { get => Message; set => Message = value; }
    }
}
