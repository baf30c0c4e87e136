using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;

namespace Controller.Services
{
    /// <summary>
    /// Country masters (CountryMaster screen) over ICountryRepository: the DTO's code, name, TinDigit
    /// (in Alias) and AddInfo (in Option1) go to the master record, as for other short masters.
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
                PrintName = itemCountryDTO.Name,
                Alias = itemCountryDTO.TinDigit,
                Option1 = itemCountryDTO.AddInfo
            };
            return _repository.createCountry(entity, out message);
        }

        /// <summary>The country of that name (code, name, TinDigit and AddInfo), or null.</summary>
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
