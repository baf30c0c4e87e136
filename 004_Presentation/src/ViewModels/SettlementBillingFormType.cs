// How the settlement and billing details input is keyed (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum SettlementBillingFormType
    {
        AcWise,
        DateWise,
        VchWise
    }
}
