/*
 * Holds the ITDSMastRepository that the service works through, fixed once constructed.
 */
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class TDSMastService
    {
        private readonly ITDSMastRepository tdsMastRepository;
    }
}
