// Fields of the scheme screen focus moves between (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum SchemeField
    {
        None,
        SchemeName,
        Alias,
        SelectParty,
        Voucher,
        SchemeConfig,
        DetailGrid,
        TimeGrid
    }
}
