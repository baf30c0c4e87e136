namespace Controller.DTOs
{
    /// <summary>
    /// An account's multiple alias carries the alias's address: the account screens
    /// (FrmAccountOther, CustomerMast) copy every AddressDTO property onto a MultipleAlias and read
    /// the saved list back as AddressDTO rows, so MultipleAlias is an AddressDTO.
    /// </summary>
    public partial class MultipleAlias : AddressDTO
    {
    }
}
