/*
 * Passes damage and nomenclature queries, keyed by agreement id or by type, through to the damage
 * repository and returns each result unchanged.
 */
using NorroTo.Domain.Extension;
using NorroTo.Domain.Interface;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorroTo.Services
{
    public class DamageService : IDamageService
    {
        private readonly IDamageRepository _service;

        public DamageService(IDamageRepository service)
        {
            _service = service;
        }

        /// <summary>
        /// The result is dynamic and is returned exactly as the repository gives it.
        /// </summary>
        public async Task<dynamic> GetDamageWhereAgreementId(int agreementId)
        {
            var res = await _service.GetDamageWhereAgreementId(agreementId);
            return res;
        }

        public async Task<dynamic> GetListNomenclatureWhereIdAgreement(int agreementId)
        {
            var res = await _service.GetListNomenclatureWhereIdAgreement(agreementId);
            return res;
        }

        /// <summary>
        /// The type argument goes to GetListNomenclatureWhereType; the name of this method leaves
        /// out the WhereType part.
        /// </summary>
        public async Task<IEnumerable<ListNomenclatureVM>> GetListNomenclature(int type)
        {
            var res = await _service.GetListNomenclatureWhereType(type);
            return res;
        }
    }
}
