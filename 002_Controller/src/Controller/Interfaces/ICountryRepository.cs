/*
 * Creates a country from a Master1Entity, with a message out, and fetches one by name as a
 * CountryDTO.
 */
using Domain.Entities;

namespace Controller.Interfaces
{
    public interface ICountryRepository
    {
        bool createCountry(Master1Entity inputEntity, out string message);
        Controller.DTOs.CountryDTO getCountryByName(string strCountryName);
    }
}
