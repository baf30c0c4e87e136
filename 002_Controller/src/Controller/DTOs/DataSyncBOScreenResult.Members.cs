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
        public object MasterReceive { get; set; }
        public object MasterSend { get; set; }
        public object RecvBankReco { get; set; }
        public object RecvClearedIndts { get; set; }
        public object RecvClearedOrders { get; set; }
        public object RecvClearedQtns { get; set; }
        public List<RejectedRowDTO> Rejected { get; set; }
        public object SendBankReco { get; set; }
        public object SendClearedIndts { get; set; }
        public object SendClearedOrders { get; set; }
        public object SendClearedQtns { get; set; }
        public List<object> SendDeletedVouchers { get; set; }
        public List<object> SendMasterCodesByType { get; set; }
        public List<object> SendVoucherRowsByType { get; set; }
        public List<object> UnApproved { get; set; }
        public List<object> UnNumbered { get; set; }
        public List<object> UnTagged { get; set; }
        public bool Validated { get; set; }
        public object VoucherReceive { get; set; }
        public object VoucherSend { get; set; }
    }
}
