namespace Controller.DTOs
{
    public partial class AddressDTO
    {
        /// <summary>Code of the address's country master (the _countryCode field).</summary>
        public long CountryCode { get => _countryCode; set => _countryCode = value; }
    }
}
