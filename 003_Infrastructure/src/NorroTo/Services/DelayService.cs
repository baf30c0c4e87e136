/*
 * Reads an agreement's delay record from the repository and either returns it or reduces it to a
 * day count.
 */
using System;
using System.Threading.Tasks;
using NorroTo.Domain.Extension;
using NorroTo.Domain.Interface;

namespace NorroTo.Services
{
    public class DelayService : IDelayService
    {
        private readonly IDelayRepository _service;

        public DelayService(IDelayRepository service)
        {
            _service = service;
        }

        /// <summary>
        /// Returns an anonymous object with one property, delay_day. It counts the Delay entries,
        /// or is 0 when no record exists. For example, three entries give delay_day = 3.
        /// </summary>
        public async Task<object> GetScheduleNumberDelay(int agreementId)
        {
            var res = await _service.GetDelayWhereAgreementId(agreementId);

            var result = new
            {
                delay_day = (res != null) ? res.Delay.Count : 0
            };
         
            return result;
        }

        public async Task<Delay> GetDelayWhereAgreementId(int agreementId)
        {
            return await _service.GetDelayWhereAgreementId(agreementId);
        }
    }
}
