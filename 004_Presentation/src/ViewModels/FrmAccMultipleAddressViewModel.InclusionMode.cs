// The codes FrmAccMultipleAddressViewModel stores in AddressDTO.Mode for an account alias
// ("Mode '0' = None, '11' = Address, GSTIN and Contact Details", as the view model's own comment says).
namespace Presentation.ViewModels
{
    public enum AddressInclusionMode
    {
        None = 0,
        AddressWithGstnAndContact = 11
    }
}
