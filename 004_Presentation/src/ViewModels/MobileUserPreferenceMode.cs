// Which mobile-user preference page is shown (written for the build from the members its callers use).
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
