using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.BankReco
{
    /// <summary>
    /// The reconciled lines of one bank account, kept in the company's data through IBankRecoLineRepository, so a
    /// later statement that holds the same line gets its voucher back. Two statement rows are the same line when
    /// their LineKey is equal.
    /// </summary>
    public class BankRecoLineMemory : IReconciledLineStore
    {
        private readonly int bankCode;

        public BankRecoLineMemory(int bankCode)
        {
            this.bankCode = bankCode;
        }

        private static IBankRecoLineRepository repo => ServiceRegistry.Resolve<IBankRecoLineRepository>();

        /// <summary>
        /// The key of a statement line: the day it clears on, deposit or withdrawal, the amount (absolute, to two
        /// places) and the reference and narration with case, spaces and punctuation left out, so the same line
        /// read from another statement file gets the same key.
        /// </summary>
        public static string LineKey(DateTime clearDate, bool isDeposit, decimal amount, string narration, string refNo)
            => clearDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
               + "|" + (isDeposit ? "D" : "W")
               + "|" + Math.Round(Math.Abs(amount), 2).ToString("F2", CultureInfo.InvariantCulture)
               + "|" + plain(refNo) + "|" + plain(narration);

        private static string plain(string text)
        {
            var sb = new StringBuilder();
            foreach (char c in text ?? "")
                if (char.IsLetterOrDigit(c)) sb.Append(char.ToUpperInvariant(c));
            return sb.ToString();
        }

        public Dictionary<int, ReconciledLine> Load()
        {
            var lines = new Dictionary<int, ReconciledLine>();
            foreach (var line in repo.GetReconciledLines(bankCode))
                if (line != null) lines[line.VchCode] = line;
            return lines;
        }

        public void Remember(IEnumerable<ReconciledLine> lines)
        {
            var kept = Load();
            foreach (var line in lines ?? Enumerable.Empty<ReconciledLine>())
                if (line != null && line.VchCode != 0) kept[line.VchCode] = line;
            repo.SaveReconciledLines(bankCode, kept.Values.ToList());
        }

        public void Forget(IEnumerable<int> vchCodes)
        {
            var kept = Load();
            bool dropped = false;
            foreach (int code in vchCodes ?? Enumerable.Empty<int>())
                dropped |= kept.Remove(code);
            if (dropped) repo.SaveReconciledLines(bankCode, kept.Values.ToList());
        }
    }
}
