// How the settlement and billing details input is keyed (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum SettlementBillingFormType
    {
        AcWise,
        DateWise,
        VchWise
    }
}
