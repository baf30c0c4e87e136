using System;
using Controller.Interfaces;

namespace Controller.Services
{
    // New-reference (bill-by-bill) lookups over the invoice repository.
    public partial class BillReferenceService
    {
        public BillReferenceService(IInvoiceRepository repository)
        {
            _repo = repository;
        }

        /// <summary>Code of the new reference refNo of the account (of the reference group when given; 0 when there is none).</summary>
        public long GetNewRefCodeFromRefNo(int refType, long accCode, long refGrpCode, string refNo) =>
            _repo.GetNewRefCodeFromRefNo(refType, accCode, refGrpCode, refNo);

        public DateTime GetNewRefDueDate(long refCode) => _repo.GetNewRefDueDate(refCode);

        public void GetNewRefValuesFromRefcode(long refCode, out double debit, out double credit) =>
            _repo.GetNewRefValuesFromRefcode(refCode, out debit, out credit);

        public void GetRefGrpNarrationFromRefcode(long refCode, out long groupCode, out string narration) =>
            _repo.GetRefGrpNarrationFromRefcode(refCode, out groupCode, out narration);

        /// <summary>
        /// True when the account (or item) already has a new reference with this number (of the second
        /// master when given: a bill's reference group, an order's party); the outs name the voucher that
        /// made it (code 0: an opening reference).
        /// </summary>
        public bool NewRefExist(int refType, long accCode, long masterCode2, string refNo,
            out long vchCode, out int vchType, out DateTime vchDate, out string vchNo) =>
            _repo.NewRefExist(refType, accCode, masterCode2, refNo, out vchCode, out vchType, out vchDate, out vchNo);
    }
}
