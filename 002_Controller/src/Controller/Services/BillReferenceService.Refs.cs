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

        /// <summary>Code of the new reference refNo of the account (0 when there is none).</summary>
        public long GetNewRefCodeFromRefNo(int refType, long accCode, long exclVchCode, string refNo) =>
            _repo.GetNewRefCodeFromRefNo(refType, accCode, exclVchCode, refNo);

        public DateTime GetNewRefDueDate(long refCode) => _repo.GetNewRefDueDate(refCode);

        public void GetNewRefValuesFromRefcode(long refCode, out double debit, out double credit) =>
            _repo.GetNewRefValuesFromRefcode(refCode, out debit, out credit);

        public void GetRefGrpNarrationFromRefcode(long refCode, out long groupCode, out string narration) =>
            _repo.GetRefGrpNarrationFromRefcode(refCode, out groupCode, out narration);

        /// <summary>True when the account already has a new reference with this number.</summary>
        public bool NewRefExist(int refType, long accCode, long exclVchCode, string refNo,
            out long refCode, out int vchType, out DateTime refDate, out string narration) =>
            _repo.NewRefExist(refType, accCode, exclVchCode, refNo, out refCode, out vchType, out refDate, out narration);
    }
}
