/*
 * Asks the stock repository for the decimal value tied to an order start date and returns it
 * unchanged.
 */
using System;
using NorroTo.Domain.Interface;
using System.Threading.Tasks;

namespace NorroTo.Services
{
    public class StockService : IStockService
    {
        private readonly IStockRepository _service;

        public StockService(IStockRepository service)
        {
            _service = service;
        }

        public async Task<decimal> GetWhereDate(DateTime startOrder)
        {
            return await _service.GetWhereDate(startOrder);
        }
    }
}
