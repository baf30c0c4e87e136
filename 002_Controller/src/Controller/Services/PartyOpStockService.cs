/*
 * Holds the IPartyOpStockRepository that the service works through, fixed once constructed.
 */
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class PartyOpStockService
    {
        private readonly IPartyOpStockRepository partyOpStockRepository;
    }
}
