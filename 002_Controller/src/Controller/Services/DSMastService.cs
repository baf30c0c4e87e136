using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Services
{
    /// <summary>
    /// Discount and markup structure masters (DiscountMaster screen) over IDSMastRepository, whose
    /// records are the JSON of a Master1Entity row. The structure is kept in that row: Option1 the
    /// type (0 simple, 1 compound same nature, 2 compound different nature), Option2 the number of
    /// discounts, Flag1 calculate on amount, Flag2-4 affect accounts in material issue, material
    /// receipt and stock transfer, Notes1 the natures as JSON.
    /// </summary>
    public partial class DSMastService
    {
        private readonly IDSMastRepository _repository;

        public DSMastService() : this(ServiceRegistry.Resolve<IDSMastRepository>()) { }

        public DSMastService(IDSMastRepository repository)
        {
            _repository = repository;
        }

        /// <summary>The structure named name of the given master type; null when there is none.</summary>
        public DSMastDTO getDSMastByName(short masterType, string name)
        {
            string json = _repository.getDSMastByName(masterType, name);
            if (string.IsNullOrWhiteSpace(json)) return null;
            var m = JsonConvert.DeserializeObject<Master1Entity>(json);
            if (m == null) return null;
            return new DSMastDTO
            {
                Name = m.Name,
                TmpCode = m.Code,
                DSType = m.Option1 ?? 0,
                NoOfDisc = m.Option2 ?? 0,
                CalculateDiscOnAmt = m.Flag1 ?? false,
                AccinMatIssue = m.Flag2 ?? false,
                AccInMatRcpt = m.Flag3 ?? false,
                AccInStkTransfer = m.Flag4 ?? false,
                DSNatures = string.IsNullOrWhiteSpace(m.Notes1)
                    ? new List<DSMastDTO.DSNature>()
                    : JsonConvert.DeserializeObject<List<DSMastDTO.DSNature>>(m.Notes1)
            };
        }

        /// <summary>Creates the structure, then writes its settings into the new record.</summary>
        public bool saveDSMast(short masterType, DSMastDTO dto, ref string errorMsg)
        {
            if (!_repository.createDSMast(masterType, dto.Name, ref errorMsg)) return false;
            return _repository.modifyDSMast(masterType, dto.Name, toJson(dto), ref errorMsg);
        }

        /// <summary>Rewrites the structure named oldName (its name may change).</summary>
        public bool modifyDSMast(short masterType, string oldName, DSMastDTO dto, ref string errorMsg)
            => _repository.modifyDSMast(masterType, oldName, toJson(dto), ref errorMsg);

        private static string toJson(DSMastDTO dto)
        {
            var m = new Master1Entity
            {
                Name = dto.Name,
                PrintName = dto.Name,
                Option1 = (short)dto.DSType,
                Option2 = (short)dto.NoOfDisc,
                Flag1 = dto.CalculateDiscOnAmt,
                Flag2 = dto.AccinMatIssue,
                Flag3 = dto.AccInMatRcpt,
                Flag4 = dto.AccInStkTransfer,
                Notes1 = JsonConvert.SerializeObject(dto.DSNatures ?? new List<DSMastDTO.DSNature>())
            };
            return JsonConvert.SerializeObject(m, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
