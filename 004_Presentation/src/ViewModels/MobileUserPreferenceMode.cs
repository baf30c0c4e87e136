// Which mobile-user preference page is shown (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum MobileUserPreferenceMode
    {
        AccountBookConfiguration,
        InventoryBook,
        OtherReportsConfiguration,
        OutstandingAnalysisReport,
        TopReportsConfiguration,
        VoucherListingRightsConfiguration
    }
}
