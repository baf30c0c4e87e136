using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>
    /// Clears the small balances of the parties listed by a receivable / payable report: one
    /// journal voucher per party against the adjustment account.
    /// </summary>
    public class ClearAccBalService
    {
        /// <summary>
        /// header: S1 journal series, S2 adjustment account for receivables, S3 for payables (one
        /// of them is set), S8 narration, Date1 voucher date, D5 the largest balance cleared.
        /// Each party of dataCol whose balance is not above D5 gets a journal voucher that brings
        /// it to nil. vchCount counts the vouchers saved; errMsg gets the first refusal and
        /// posting stops there.
        /// </summary>
        public void createVch(List<GeneralDTO> dataCol, GeneralDTO header, RepOptionsDTO repOptions, ref int vchCount, ref string errMsg)
        {
            if (dataCol == null || header == null) return;
            bool payable = string.IsNullOrEmpty(header.S2);
            string adjAcc = payable ? header.S3 : header.S2;
            var invoiceService = new InvoiceService();
            foreach (GeneralDTO row in dataCol)
            {
                double bal = Math.Round(row.D1, 2);
                if (bal == 0 || Math.Abs(bal) > header.D5) continue;
                string party = AutoJournalVch.rowAccName(row);
                if (string.IsNullOrEmpty(party)) continue;
                // A debit balance is cleared by crediting the party, a credit balance by debiting it.
                int partySide = bal > 0 ? AutoJournalVch.CR : AutoJournalVch.DR;
                int adjSide = partySide == AutoJournalVch.CR ? AutoJournalVch.DR : AutoJournalVch.CR;
                InvoiceDTO vch = AutoJournalVch.journal(header.S1, header.Date1, header.S8,
                    (party, partySide, Math.Abs(bal)), (adjAcc, adjSide, Math.Abs(bal)));
                string err = "";
                long code = 0;
                if (!invoiceService.createInvoice(vch, ref err, false, 0, ref code))
                {
                    errMsg = party + ": " + err;
                    return;
                }
                vchCount++;
            }
        }
    }
}
