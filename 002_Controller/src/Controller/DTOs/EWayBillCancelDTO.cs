/*
 * Describes one voucher's e-way bill cancellation record with voucher, party and e-way bill
 * fields, and pairs it with named integer status codes.
 */
using System;

namespace Controller.DTOs
{
    public class EWayBillCancelDTO
    {
        public long MstId { get; set; }
        public int VoucherTypeId { get; set; }
        public string VoucherTypeName { get; set; }
        public DateTime? Date { get; set; }
        public string VoucherNumber { get; set; }
        public int PartyLedgerId { get; set; }
        public string PartyLedgerName { get; set; }
        public DateTime? EwbDate { get; set; }
        public string EwbGenerateFrom { get; set; }
        public string EwbNumber { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// A plain int: the named values 1 and 2 come from EWayBillCancelStatus, and an unset
        /// Status stays 0.
        /// </summary>
        public int Status { get; set; }
    }

    public static class EWayBillCancelStatus
    {
        public const int Cancelled  = 1;
        public const int Reconciled = 2;
    }
}
