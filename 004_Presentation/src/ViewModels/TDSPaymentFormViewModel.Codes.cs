using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Master types the TDS payment form looks names up in: the bank the tax is deposited in and the
    /// account of a new receipt reference are account masters, the category is the TDS master.
    /// </summary>
    public enum Tags : short
    {
        PaymentOrReceipt = MasterConstants.ACC_MAST,
        Bank = MasterConstants.ACC_MAST,
        TDSCategory = MasterConstants.TDS_MAST,
    }

    /// <summary>
    /// Reference methods of a TDS row (TDSInfoDTO.Method): a new reference and an adjustment of one, as the
    /// voucher reference methods number them; cancelling an adjustment takes the next code.
    /// </summary>
    public enum TDSRefType
    {
        GenerateNewRef = VoucherConstants.METHOD_NEWREF,
        Adjustment = VoucherConstants.METHOD_ADJUSTMENT,
        CancelAdjustment = VoucherConstants.METHOD_ADDREF,
    }

    /// <summary>
    /// Deductee (payee) categories as TDSService numbers them (1-based in its list); "Company" is the
    /// domestic company the challan's deductee filter asks for.
    /// </summary>
    public enum TDSPayeeCategory
    {
        DomesticCompany = 6,
    }
}
