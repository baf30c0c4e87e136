/*
 * Holds one GST payment record as plain text, with no behaviour, so values keep whatever form the
 * caller assigns.
 */
namespace Presentation.ViewModels;

/// <summary>
/// No property parses or validates its value, and each starts as null, so callers must convert
/// amounts and dates themselves.
/// </summary>
public class GSTInfoData
{
    public string GSTPaymentType { get; set; }
    public string PeriodEnding { get; set; }
    /// <summary>
    /// Amounts form four groups of five: tax, interest, penalty and late fee, each split across
    /// CGST, SGST, IGST, Cess and AddlCess.
    /// </summary>
    public string TaxAmountCGST { get; set; }
    public string TaxAmountSGST { get; set; }
    public string TaxAmountIGST { get; set; }
    public string TaxAmountCess { get; set; }
    public string TaxAmountAddlCess { get; set; }
    public string InterestCGST { get; set; }
    public string InterestSGST { get; set; }
    public string InterestIGST { get; set; }
    public string InterestCess { get; set; }
    public string InterestAddlCess { get; set; }
    public string PenaltyCGST { get; set; }
    public string PenaltySGST { get; set; }
    public string PenaltyIGST { get; set; }
    public string PenaltyCess { get; set; }
    public string PenaltyAddlCess { get; set; }
    public string LateFeeCGST { get; set; }
    public string LateFeeSGST { get; set; }
    public string LateFeeIGST { get; set; }
    public string LateFeeCess { get; set; }
    public string LateFeeAddlCess { get; set; }
    /// <summary>
    /// Challan, cheque/DD and bank details are strings too, so no date or number format is
    /// enforced.
    /// </summary>
    public string ChallanNo { get; set; }
    public string ChallanDate { get; set; }
    public string ChequeDDNo { get; set; }
    public string ChequeDDDate { get; set; }
    public string BankName { get; set; }
    public string BankCode { get; set; }
}
