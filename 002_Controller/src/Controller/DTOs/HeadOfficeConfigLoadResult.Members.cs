using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The HeadOfficeConfigLoadResult members the program reads and sets.
    /// </summary>
    public partial class HeadOfficeConfigLoadResult
    {
        public bool EnableDataSync { get; set; }
        public string Error { get; set; }
        public object ExistingBlob { get; set; }
        public HoBoSyncConfigDTO FullConfig { get => HoBoSyncConfig; set => HoBoSyncConfig = value; }
        public List<MasterSyncGridRow> Masters { get => MasterSyncRows; set => MasterSyncRows = value; }
        public long Stamp { get; set; }
        public bool Success { get; set; }
        public int VchSeriesGrpCode { get; set; }
        public List<VoucherSyncGridRow> Vouchers { get => VoucherSyncRows; set => VoucherSyncRows = value; }
    }
}
