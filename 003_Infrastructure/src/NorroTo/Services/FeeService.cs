/*
 * Reads fee values by label and an agreement's daily penalty from the fee repository.
 */
using System.Threading.Tasks;
using NorroTo.Domain.Interface;

namespace NorroTo.Services
{
    public class FeeService : IFeeService
    {
        private readonly IFeeRepository _service;

        public FeeService(IFeeRepository service)
        {
            _service = service;
        }

        /// <summary>
        /// All three label methods make the identical repository call, so only the label the caller
        /// passes decides which fee comes back.
        /// </summary>
        public async Task<decimal> GetWhereLabelDelay(string label)
        {
            return await _service.GetWhereLabel(label);
        }
        
        public async Task<decimal> GetWhereLabelLoss(string label)
        {
            return await _service.GetWhereLabel(label);
        }
        
        public async Task<decimal> GetWhereLabelGLoss(string label)
        {
            return await _service.GetWhereLabel(label);
        }

        /// <summary>
        /// A missing penalty record gives 0 instead of null. For example, a record whose Penalty is
        /// 150 returns 150.
        /// </summary>
        public async Task<decimal> GetPenaltyDay(int agreementId)
        {
            var result = await _service.GetPenaltyDay(agreementId);

            return result != null ? result.Penalty : 0;
        }
    }
}
