namespace Controller.Constants
{
    /// <summary>Commission (brokerage) modes, by the codes CommonFnc.getBrokerageType2Str names.</summary>
    public enum eBrokerage
    {
        Percentage = 0,
        Amount = 1,
        Qty = 2,
        AltQty = 3,
        PkgQty = 4
    }

    /// <summary>
    /// Voucher types under the names the broker details screen uses; codes of VoucherConstants. The second
    /// sale-return form is a sale return voucher too, so it carries the sale return code.
    /// </summary>
    public enum eVchTypes
    {
        SaleReturn = VoucherConstants.SALE_RETURN,
        SaleReturn2 = VoucherConstants.SALE_RETURN,
        CreditNote = VoucherConstants.CR_NOTE
    }
}
