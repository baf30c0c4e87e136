// Which configuration settings popup is shown (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum ConfigSettingsFormType
    {
        AccountingInPureInvVouchers,
        AlternateUnitOfItems,
        BillReferenceGroup,
        CalculateItemSalePrice,
        CostCentres,
        CreditLimitOptions,
        FreeQuantityInVoucher,
        MrpWiseDetails,
        MultipleAccountAliases,
        MultipleGodownInventory,
        MultipleItemAliases,
        OrderProcessing,
        PriceChangeConfig,
        PrintBillSundryDetails,
        PrintQuotationOrderChallanNo,
        PrintingOfDocuments,
        PrintingOptionsForPartyDetails,
        QuotationProcessing,
        SalePurchaseChallan,
        ShowLastTransactions,
        UpdateItemPriceFromVoucher
    }
}
