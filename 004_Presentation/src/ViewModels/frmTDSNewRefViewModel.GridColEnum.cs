namespace Presentation.ViewModels
{
    /// <summary>
    /// Column numbers of the TDS deduction grid (Views/frmtdsnewref.xaml.cs lays the grid out in this
    /// order). With the cess columns off the total tax sits in column 9 (totalTaxExCS), else in 13.
    /// </summary>
    public enum GridColEnum
    {
        SrNo = 0,
        refNo = 1,
        vchAmt = 2,
        entryDate = 3,
        dateOfCredit = 4,
        tdsRate = 5,
        tdsAmt = 6,
        surchargeRate = 7,
        surchargeAmt = 8,
        CessRate = 9,
        CessAmt = 10,
        SHECessRate = 11,
        SHECessAmt = 12,
        totalTax = 13,
        totalTaxExCS = 9
    }
}
