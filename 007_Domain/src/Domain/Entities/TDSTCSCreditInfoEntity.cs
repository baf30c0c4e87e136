/*
 * Holds one tax credit record for a company, financial year and quarter, all as flat
 * auto-properties with no logic. It covers the deductor's TAN, PAN and name, section, transaction
 * date and booking status, and the paid, deducted and deposited amounts with surcharge, cess and
 * total. It also holds status flags, claimed, balance, interest, penalty and other amounts, linked
 * account, party, voucher, reference and user ids, audit times, and certificate, challan, BSR,
 * receipt and narration text. Each value is exactly what was last assigned.
 */
using System;

namespace Domain.Entities
{
    public class TDSTCSCreditInfoEntity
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
        
        public short Quarter
        {
            get;
            set;
        }
        
        /// <summary>
        /// Tan and Pan are plain strings, and no format or length is enforced here.
        /// </summary>
        public string Tan
        {
            get;
            set;
        }
        
        public string Pan
        {
            get;
            set;
        }
        
        public string DeductorName
        {
            get;
            set;
        }
        
        public string SectionCode
        {
            get;
            set;
        }
        
        public DateTime TransactionDate
        {
            get;
            set;
        }
        
        public string BookingStatus
        {
            get;
            set;
        }
        
        public double AmountPaid
        {
            get;
            set;
        }
        
        public string Remarks
        {
            get;
            set;
        }
        
        /// <summary>
        /// CreditType, EntryType and Status are short codes whose values this class does not
        /// restrict.
        /// </summary>
        public short CreditType
        {
            get;
            set;
        }
        
        public double TaxDeducted
        {
            get;
            set;
        }
        
        public double TaxDeposited
        {
            get;
            set;
        }
        
        public double Surcharge
        {
            get;
            set;
        }
        
        public double EducationCess
        {
            get;
            set;
        }
        
        /// <summary>
        /// TotalTax is stored, not summed from TaxDeducted, Surcharge and EducationCess, so it
        /// keeps its assigned value if those change.
        /// </summary>
        public double TotalTax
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
        
        /// <summary>
        /// IsMatched, IsClaimed, IsVerified, IsImported and IsDeleted are independent booleans that
        /// start false. Setting IsClaimed does not touch ClaimedAmount, and setting IsDeleted
        /// removes nothing by itself.
        /// </summary>
        public bool IsMatched
        {
            get;
            set;
        }
        
        public bool IsClaimed
        {
            get;
            set;
        }
        
        public bool IsVerified
        {
            get;
            set;
        }
        
        public bool IsImported
        {
            get;
            set;
        }
        
        public bool IsDeleted
        {
            get;
            set;
        }
        
        public double ClaimedAmount
        {
            get;
            set;
        }
        
        /// <summary>
        /// BalanceAmount is not computed from TotalTax and ClaimedAmount: after ClaimedAmount = 500
        /// it still reads 0 until assigned.
        /// </summary>
        public double BalanceAmount
        {
            get;
            set;
        }
        
        public double InterestAmount
        {
            get;
            set;
        }
        
        public double PenaltyAmount
        {
            get;
            set;
        }
        
        public double OtherAmount
        {
            get;
            set;
        }
        
        public int AccountId
        {
            get;
            set;
        }
        
        public int PartyId
        {
            get;
            set;
        }
        
        public int VoucherNo
        {
            get;
            set;
        }
        
        public int ReferenceNo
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
        /// CreatedOn and ModifiedOn are non-nullable, so an unset one reads DateTime.MinValue;
        /// nothing here stamps them automatically.
        /// </summary>
        public DateTime CreatedOn
        {
            get;
            set;
        }
        
        public DateTime ModifiedOn
        {
            get;
            set;
        }
        
        public string CertificateNo
        {
            get;
            set;
        }
        
        public string ChallanNo
        {
            get;
            set;
        }
        
        public string BsrCode
        {
            get;
            set;
        }
        
        public string ReceiptNo
        {
            get;
            set;
        }
        
        public string Narration
        {
            get;
            set;
        }
    }
}
