/*
 * Carries one cheque row of a bank reconciliation as private fields: long ids for the
 * reconciliation and row, cheque number and bank text, cheque and paid-in dates, a double value,
 * status as both text and int, a direction string and an int link to another row.
 */
using System;

namespace Controller.DTOs
{
    public class BankRecoChequeDTO
    {
        private long _BankRecoId;
        private long _BankRecoRowId;
        private string _ChequeNumber;
        private string _BankDesc;
        /// <summary>
        /// A long, so it holds whole numbers only, unlike the double cheque value.
        /// </summary>
        private long _Shortfall;
        private DateTime _ChequeDate;
        private DateTime _PaidInDate;
        private double _ChequeValue;
        private string _ChequeRead;
        private string _Status;
        private int _StatusNu;
        private string _Direction;
        private int _LinkedBankRecoRow;
    }
}
