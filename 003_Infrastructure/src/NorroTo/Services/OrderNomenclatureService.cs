/*
 * Forwards order-nomenclature lookups, by agreement or by nomenclature id and order start date, to
 * the repository.
 */
using System;
using System.Collections.Generic;
using NorroTo.Controller;
using NorroTo.Domain.DTO;
using NorroTo.Domain.Extension;
using NorroTo.Domain.Interface;
using NorroTo.Properties;
using System.Threading.Tasks;

namespace NorroTo.Services
{
    public class OrderNomenclatureService : IOrderNomenclatureService
    {
        private readonly IOrderNomenclatureRepository _service;

        public OrderNomenclatureService(IOrderNomenclatureRepository service)
        {
            _service = service;
        }

        /// <summary>
        /// Returns view models for the agreement as the repository builds them.
        /// </summary>
        public async Task<IEnumerable<OrderNomenclatureViewModel>> GetByAgreementID(int agreementId)
        {
            return await _service.GetByAgreementID(agreementId);
        }

        /// <summary>
        /// The repository's result is returned unchanged, so any null it gives reaches the caller.
        /// </summary>
        public async Task<OrderNomenclature> GetWhereNomenclatureIdTrueOrder(int nomenclatureId, DateTime startOrder)
        {
            var result = await _service.GetWhereNomenclatureIdTrueOrder(nomenclatureId, startOrder);

            return result;
        }
    }
}
