/*
 * Carries one TDS line of a voucher. It records the voucher and line it sits on, the party,
 * section and the TDS and expense accounts, and the dates. It also holds the gross and taxable
 * amounts with each rate and amount pair, deduction and challan details, quarter and year, PAN,
 * and the TDS reference fields. Every member is a plain auto-property, so nothing is computed or
 * checked when values are set.
 */
using System;

namespace Domain.Entities
{
    public class TDSEntity
    {
        public short CompanyId
        {
            get;
            set;
        }
        
        public string VoucherType
        {
            get;
            set;
        }
        
        public int VoucherNo
        {
            get;
            set;
        }
        
        /// <summary>
        /// LineNo is Int16, so line numbers above 32767 cannot be stored.
        /// </summary>
        public short LineNo
        {
            get;
            set;
        }
        
        public int PartyId
        {
            get;
            set;
        }
        
        public short SectionId
        {
            get;
            set;
        }
        
        public int TdsAccountId
        {
            get;
            set;
        }
        
        public int ExpenseAccountId
        {
            get;
            set;
        }
        
        /// <summary>
        /// VoucherDate and DeductionDate are non-nullable, so an unset one reads DateTime.MinValue.
        /// ChallanDate, by contrast, stays null until assigned.
        /// </summary>
        public DateTime VoucherDate
        {
            get;
            set;
        }
        
        public DateTime DeductionDate
        {
            get;
            set;
        }
        
        public double GrossAmount
        {
            get;
            set;
        }
        
        public double TaxableAmount
        {
            get;
            set;
        }
        
        /// <summary>
        /// Each rate sits beside its amount, but nothing here multiplies one into the other. With
        /// TaxableAmount and TdsRate set, TdsAmount still reads 0 until it is assigned.
        /// </summary>
        public double TdsRate
        {
            get;
            set;
        }
        
        public double TdsAmount
        {
            get;
            set;
        }
        
        public double SurchargeRate
        {
            get;
            set;
        }
        
        public double SurchargeAmount
        {
            get;
            set;
        }
        
        public double CessRate
        {
            get;
            set;
        }
        
        public double CessAmount
        {
            get;
            set;
        }
        
        public double EducationCessAmount
        {
            get;
            set;
        }
        
        /// <summary>
        /// TotalTaxAmount and NetAmount are stored, not derived, so they keep their last value even
        /// when a rate or amount above changes.
        /// </summary>
        public double TotalTaxAmount
        {
            get;
            set;
        }
        
        public double NetAmount
        {
            get;
            set;
        }
        
        /// <summary>
        /// IsDeducted starts false and is independent of ChallanNo and ChallanDate; setting one
        /// leaves the others unchanged.
        /// </summary>
        public bool IsDeducted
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
        
        public string CertificateNo
        {
            get;
            set;
        }
        
        public string Remarks
        {
            get;
            set;
        }
        
        public DateTime? ChallanDate
        {
            get;
            set;
        }
        
        /// <summary>
        /// Quarter and FinancialYear are plain shorts with no range check in this class.
        /// </summary>
        public short Quarter
        {
            get;
            set;
        }
        
        public short FinancialYear
        {
            get;
            set;
        }
        
        public string PanNo
        {
            get;
            set;
        }

        // The TDS reference of the line (TDSRepository.Refs.cs): its code (a new reference's own; an
        // adjustment's: the reference it adjusts), its method (1 new, 2 adjustment), its number, and the
        // details the voucher's TDS screen gave (JSON).
        public int RefCode { get; set; }
        /// <summary>
        /// Method takes any short, and values other than 1 and 2 are stored as given.
        /// </summary>
        public short Method { get; set; }
        public string RefNo { get; set; }
        /// <summary>
        /// Details is kept as raw text; this class neither parses nor validates it as JSON.
        /// </summary>
        public string Details { get; set; }
    }
}
