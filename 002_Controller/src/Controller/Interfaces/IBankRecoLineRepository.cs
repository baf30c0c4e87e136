using System.Collections.Generic;
using Controller.BankReco;

namespace Controller.Interfaces
{
    /// <summary>
    /// The reconciled statement lines kept per bank account for the AI bank reconciliation (BankRecoLineMemory).
    /// </summary>
    public interface IBankRecoLineRepository
    {
        List<ReconciledLine> GetReconciledLines(int bankAccountCode);

        /// <summary>Replaces the bank account's lines with the ones given.</summary>
        void SaveReconciledLines(int bankAccountCode, List<ReconciledLine> lines);
    }
}
