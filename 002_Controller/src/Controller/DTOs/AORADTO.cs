/*
 * Holds one account amount entry with voucher and account ids, original, buyer and current
 * amounts, reference text and a list of ReferenceDTO.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class AORADTO
    {
        private long referenceVoucherInfo;
        private long accOID;
        private double origAmt;
        private double buyerAmt;
        private double amt;
        private List<ReferenceDTO> referenceDTOList;
        private string accName;
        private string refNo;
        private string refDate;
        private string narration;
    }
}
