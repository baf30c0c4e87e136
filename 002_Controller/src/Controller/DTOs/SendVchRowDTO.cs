/*
 * Holds one voucher row as settable properties. VchDate is the only nullable value type here, so a
 * missing date stays null rather than DateTime.MinValue.
 */
using System;

namespace Controller.DTOs
{
    public partial class SendVchRowDTO
    {
        public int AcConfigID { get; set; }
        public string Code { get; set; }
        public DateTime? VchDate { get; set; }
        public long DelConfigID { get; set; }
        public long DelNetConfigID { get; set; }
        public long EntryID { get; set; }
        public long VchID { get; set; }
        public string VoucherNo { get; set; }
        public string VTypeCode { get; set; }
        public string Remarks { get; set; }
    }
}
