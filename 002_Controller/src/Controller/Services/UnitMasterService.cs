/*
 * Holds the IUnitMastRepository that the service works through, fixed once constructed.
 */
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class UnitMasterService
    {
        private readonly IUnitMastRepository unitMastRepository;
    }
}
