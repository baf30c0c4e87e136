/*
 * Carries the input for an IMS tagging run. It holds a Guid string, branch ids, a prefix id,
 * voucher, party and previous-year voucher lists, transaction and ledger type lists, and the last
 * linked date. The three small classes below are the element types of those lists. Every list is
 * null until assigned, so an empty run must still supply empty lists to avoid null reads.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class IMSTaggingDataDTO
    {
        public string Guid { get; set; }
        public List<int> BranchIds { get; set; }
        public int Tally_IMSPrefixId { get; set; }
        public List<IMSVoucherInfoDTO> ImsVoucherInfo { get; set; }
        public List<IMSPartyInfoDTO> ImsPartyInfo { get; set; }
        public bool ImsPrevYear { get; set; }
        public List<int> ImsTranTypes { get; set; }
        public List<string> LedgerTypes { get; set; }
        public List<IMSPrevYrVchDTO> ImsPrevYrVch { get; set; }
        /// <summary>
        /// LastLinkedDate is not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastLinkedDate { get; set; }
    }

    public partial class IMSVoucherInfoDTO
    {
        public long ClientPurchaseVoucherInfoRowId { get; set; }
        public string VoucherNumber { get; set; }
        public string VoucherType { get; set; }
        public int IntrTxnTyp { get; set; }
    }

    public partial class IMSPartyInfoDTO
    {
        public string PartyGSTIN { get; set; }
        public string PartyName { get; set; }
    }

    public partial class IMSPrevYrVchDTO
    {
        public string VoucherNumber { get; set; }
        public DateTime VoucherDate { get; set; }
    }
}
