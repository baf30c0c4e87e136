/*
 * Holds the ISTPTMastRepository that the service works through, fixed once constructed.
 */
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class STPTMastService
    {
        private readonly ISTPTMastRepository stptMastRepository;
    }
}
