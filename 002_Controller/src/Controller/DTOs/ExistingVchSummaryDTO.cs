/*
 * Summarizes an existing voucher by id, number, type id and date, with the ids held as long.
 */
using System;

namespace Controller.DTOs
{
    public class ExistingVchSummaryDTO
    {
        public long VoucherId { get; set; }
        public string VoucherNumber { get; set; }
        public long VoucherTypeId { get; set; }
        public DateTime Date { get; set; }
    }
}
