/*
 * Returns the outcome of tagging as two display strings plus rows, each linking an
 * IMSResponseRowId to a local voucher type and number.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class IMSTaggingResultDTO
    {
        public string LastLinkDateTimeDisplay { get; set; }
        public string ResultSummaryText { get; set; }
        public List<IMSTaggingRowResultDTO> Rows { get; set; }
    }

    public partial class IMSTaggingRowResultDTO
    {
        public long IMSResponseRowId { get; set; }
        public string LocalVoucherType { get; set; }
        public string LocalVoucherNumber { get; set; }
    }
}
