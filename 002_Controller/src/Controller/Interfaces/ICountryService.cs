using Controller.DTOs;

namespace Controller.Interfaces
{
    /// <summary>
    /// The DTO-level form: creates a country from a CountryDTO and looks one up by name.
    /// </summary>
    public interface ICountryService
    {
        bool createCountry(CountryDTO itemCountryDTO, out string message);

        CountryDTO getCountryByName(string strCountryName);
    }
}
