using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The DataSyncBOScreenResult members the program reads and sets.
    /// </summary>
    public partial class DataSyncBOScreenResult
    {
        public string ErrMsg { get; set; }
        public bool HasDataToReceive { get; set; }
        public bool HasDataToSend { get; set; }
        public Dictionary<int, int> MasterReceive { get; set; }
        public Dictionary<int, int> MasterSend { get; set; }
        public int RecvBankReco { get; set; }
        public int RecvClearedIndts { get; set; }
        public int RecvClearedOrders { get; set; }
        public int RecvClearedQtns { get; set; }
        public List<RejectedRowDTO> Rejected { get; set; }
        public int SendBankReco { get; set; }
        public int SendClearedIndts { get; set; }
        public int SendClearedOrders { get; set; }
        public int SendClearedQtns { get; set; }
        public List<DeletedVchRowDTO> SendDeletedVouchers { get; set; }
        public Dictionary<int, List<long>> SendMasterCodesByType { get; set; }
        public Dictionary<int, List<SendVchRowDTO>> SendVoucherRowsByType { get; set; }
        public List<SeriesCountRowDTO> UnApproved { get; set; }
        public List<SendVchRowDTO> UnNumbered { get; set; }
        public List<SeriesCountRowDTO> UnTagged { get; set; }
        public bool Validated { get; set; }
        public Dictionary<int, VoucherSyncCountDTO> VoucherReceive { get; set; }
        public Dictionary<int, VoucherSyncCountDTO> VoucherSend { get; set; }
    }
}
