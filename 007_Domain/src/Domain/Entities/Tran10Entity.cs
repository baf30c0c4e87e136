/*
 * Holds one voucher line as flat auto-properties. It covers company, financial year, branch and
 * voucher type ids, line number, entry type, status, voucher number and account. It also holds
 * quantity, rate, amount, discount, tax, charges, round-off and net figures, and text such as
 * reference, narration, cheque, bank, party and address. The rest are creator and modifier,
 * voucher date, user, the posted, cancelled and printed flags, and a transaction key. Every figure
 * is stored as assigned, and none is derived from another.
 */
using System;

namespace Domain.Entities
{
    public class Tran10Entity
    {
        public short CompanyId
        {
            get;
            set;
        }
        
        public short FinancialYear
        {
            get;
            set;
        }
        
        public short BranchId
        {
            get;
            set;
        }
        
        /// <summary>
        /// VoucherTypeId and the VoucherType string further down are separate members; setting one
        /// leaves the other unchanged.
        /// </summary>
        public short VoucherTypeId
        {
            get;
            set;
        }
        
        /// <summary>
        /// LineNo is Int16, which caps line numbers at 32767.
        /// </summary>
        public short LineNo
        {
            get;
            set;
        }
        
        public short EntryType
        {
            get;
            set;
        }
        
        public short Status
        {
            get;
            set;
        }
        
        public int VoucherNo
        {
            get;
            set;
        }
        
        public int AccountId
        {
            get;
            set;
        }
        
        /// <summary>
        /// Quantity, Rate and Amount are independent: with Quantity 3 and Rate 10, Amount stays 0
        /// until assigned, because nothing multiplies them.
        /// </summary>
        public double Quantity
        {
            get;
            set;
        }
        
        public double Rate
        {
            get;
            set;
        }
        
        public double Amount
        {
            get;
            set;
        }
        
        public double DiscountRate
        {
            get;
            set;
        }
        
        public double DiscountAmount
        {
            get;
            set;
        }
        
        public double TaxRate
        {
            get;
            set;
        }
        
        public double TaxAmount
        {
            get;
            set;
        }
        
        public double OtherCharges
        {
            get;
            set;
        }
        
        public double RoundOff
        {
            get;
            set;
        }
        
        /// <summary>
        /// NetAmount is not recalculated from Amount, DiscountAmount, TaxAmount, OtherCharges or
        /// RoundOff; it holds only what was last set.
        /// </summary>
        public double NetAmount
        {
            get;
            set;
        }
        
        public string VoucherType
        {
            get;
            set;
        }
        
        public string ReferenceNo
        {
            get;
            set;
        }
        
        public string Narration
        {
            get;
            set;
        }
        
        public string Remarks
        {
            get;
            set;
        }
        
        public string ChequeNo
        {
            get;
            set;
        }
        
        public string BankName
        {
            get;
            set;
        }
        
        public string PartyName
        {
            get;
            set;
        }
        
        public string Address
        {
            get;
            set;
        }
        
        public string CreatedBy
        {
            get;
            set;
        }
        
        public string ModifiedBy
        {
            get;
            set;
        }
        
        /// <summary>
        /// VoucherDate is non-nullable, so an unset date reads DateTime.MinValue.
        /// </summary>
        public DateTime VoucherDate
        {
            get;
            set;
        }
        
        public int UserId
        {
            get;
            set;
        }
        
        /// <summary>
        /// IsPosted, IsCancelled and IsPrinted start false and are independent, so this class lets
        /// a line be both posted and cancelled.
        /// </summary>
        public bool IsPosted
        {
            get;
            set;
        }
        
        public bool IsCancelled
        {
            get;
            set;
        }
        
        public bool IsPrinted
        {
            get;
            set;
        }
        
        public string TransactionKey
        {
            get;
            set;
        }
    }
}
