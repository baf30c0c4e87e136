using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;

namespace Controller.Services
{
    /// <summary>
    /// Country masters (CountryMaster screen) over ICountryRepository: the DTO's code and name go
    /// to the master record; the repository reads a country back as its code and name.
    /// </summary>
    public class CountryService : ICountryService
    {
        private readonly ICountryRepository _repository;

        public CountryService() : this(ServiceRegistry.Resolve<ICountryRepository>()) { }

        public CountryService(ICountryRepository repository)
        {
            _repository = repository;
        }

        /// <summary>Creates the country, or renames the one with the DTO's code.</summary>
        public bool createCountry(CountryDTO itemCountryDTO, out string message)
        {
            var entity = new Master1Entity
            {
                Code = itemCountryDTO.Code,
                Name = itemCountryDTO.Name,
                PrintName = itemCountryDTO.Name
            };
            return _repository.createCountry(entity, out message);
        }

        /// <summary>The country of that name (code and name), or null.</summary>
        public CountryDTO getCountryByName(string strCountryName)
        {
            var dto = _repository.getCountryByName(strCountryName);
            if (dto == null) return null;
            dto.Code = dto.COUNTRYID;
            dto.Name = dto.COUNTRYNAME;
            dto.MasterType = Constants.MasterConstants.COUNTRY_MAST;
            return dto;
        }
    }
}
