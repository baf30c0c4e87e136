/*
 * Sub-ledger editing state over a mast-listing repository. It holds master and account codes, vch
 * type, narration, a modified flag, a row index and a debit flag. It also keeps a total amount
 * with separate debit and credit totals and a drCrType string.
 */
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class SubLedgerService
    {
        private readonly IMastListingRepository mastListingRepository;

        private int masterCode;

        private bool isModified;

        private double totalAmount;

        private string drCrType;

        private int vchType;

        private string narration;

        private int accountCode;

        private int rowIndex;

        private bool isDebit;

        private double debitTotal;

        private double creditTotal;
    }
}
